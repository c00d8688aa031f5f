/*
 * List of row data sources over a DataTable that share a copy of the caller's parameters. The
 * indexer returns a stored item when one exists; otherwise it wraps the requested table row in a
 * new SqliteDataSource on each read. Count comes from the table, not from the stored items.
 * Disposing clears the parameters and disposes the table.
 */
namespace DALMELIO.Framework
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Odbc;

    public class SqliteListDataSource : IListDataSource
    {
        public System.Data.DataTable Table { set; get; }
        public string Conn { set; get; }
        private List<IDataSource> Items { get; set; } = new List<IDataSource>();
        public Dictionary<string, string> Parameters { set; get; } = new Dictionary<string, string>();

        private Boolean disposed = false;

        public SqliteListDataSource(System.Data.DataTable Table, Dictionary<string, string> parameters, string Name, string Conn)
        {
            this.Table = Table;

            foreach (string item in parameters.Keys)
            {
                if (!this.Parameters.ContainsKey(item))
                {
                    this.Parameters.Add(item, parameters[item]);
                }
                else this.Parameters[item] = parameters[item];
            }

            this.Name = Name;
            this.Conn = Conn;


        }

        public IDataSource this[int index]
        {
            get
            {
                // Reads past the stored items are not cached, so two reads of the same index
                // return different objects.
                IDataSource new_table = null;
                if (Items.Count > index)
                {
                    new_table = Items[index];
                }
                else
                {
                    if (new_table == null)
                    {
                        new_table = new SqliteDataSource(Table.Rows[index], Parameters, Name, Conn);
                    }

                }
                return new_table;
            }
            set
            {
                // Setting an index beyond the stored items first fills the gap with wrappers for
                // the matching table rows. Example: with nothing stored, setting [2] adds wrappers
                // for rows 0 and 1, then appends the value.
                while (Items.Count < index)
                {
                    Items.Add(new SqliteDataSource(Table.Rows[Items.Count], Parameters, Name, Conn));
                }
                if (Items.Count == index) Items.Add(value);
                else Items[index] = value;
            }
        }


        public int Count
        {
            get
            {
                return this.Table.Rows.Count;
            }
        }

        public string Name
        {
            get;
            set;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            Parameters.Clear();
            Table.Dispose();
            disposed = true;
        }

        ~SqliteListDataSource()
        {
            if (!disposed) Dispose();
        }

    }
}
