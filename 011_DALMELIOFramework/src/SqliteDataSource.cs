/*
 * Data source for a single DataRow that exposes the row's values as string parameters. The
 * constructor copies the given parameters into its own dictionary, then adds one entry per column
 * named Name.Column and a 1-based Name.Index, so nested blocks see both outer and current values.
 * GetValue reads a row column or, with a leading @, a parameter.
 */
namespace DALMELIO.Framework
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Odbc;

    public class SqliteDataSource : IDataSource
    {
        public DataRow Row { set; get; }
        public string Name { set; get; }
        public string Conn { set; get; }
        public Dictionary<string, string> Parameters { set; get; } = new Dictionary<string, string>();

        private Boolean disposed = false;

        public SqliteDataSource(System.Data.DataRow Row, Dictionary<string, string> Parameters, string Name, string Conn)
        {
            this.Row = Row;
            foreach (string item in Parameters.Keys)
            {
                if (!this.Parameters.ContainsKey(item))
                {
                    (this.Parameters).Add(item, Parameters[item]);
                }
                else this.Parameters[item] = Parameters[item];
                
            }
            this.Name = Name;
            this.Conn = Conn;
            for (int i = 0; i < Row.Table.Columns.Count; i++)
            {
                // Column entries overwrite inherited keys with the same name. Example: with Name
                // "Item", row 3 of a table whose Code column holds 7 gives Item.Code = "7" and
                // Item.Index = "3".
                if (!this.Parameters.ContainsKey(Name + "." + Row.Table.Columns[i].ToSafeString()))
                {
                    (this.Parameters).Add(Name + "." + Row.Table.Columns[i].ToSafeString(), Row[i].ToSafeString());
                }
                else
                {
                    this.Parameters[ Name + "." + Row.Table.Columns[i].ToSafeString()] = Row[i].ToSafeString();
                }
            }


            (this.Parameters)[Name + ".Index"] = Index.ToSafeString();

            
        }

        private string ID
        {
            get
            {
                return Row["ID"].ToSafeString();
            }
        }
        private int Index
        {
            get
            {

                // IndexOf scans the table's rows; a row that is not in the table gives -1, so
                // Index becomes 0.
                return this.Row.Table.Rows.IndexOf(Row) + 1;
            }
        }


        public string GetValue(string item)
        {
            if (item.StartsWith("@"))
            {
                if (item.Equals("@Index"))
                {
                    return this.Index.ToSafeString();
                }
                else
                {
                    var tmp = "";
                    if (this.Parameters.ContainsKey(item.TrimStart("@")))
                    {
                        tmp = this.Parameters[item.TrimStart("@")];
                    }
                    return tmp;
                }
            }
            else return this.Row[item].ToSafeString();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            // Disposing only clears the parameter dictionary; the row and its table are left
            // alone.
            Parameters.Clear();
        }

        ~SqliteDataSource()
        {
            if (!disposed) Dispose();
        }

    }
}
