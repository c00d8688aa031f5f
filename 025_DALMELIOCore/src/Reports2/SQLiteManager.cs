/*
 * Exposes SQLite tables as report data sources. SQLiteListDataSource wraps a DataTable and hands
 * out one SQLiteDataSource per row, each linked to a parent so row positions can be found up the
 * chain. A row source answers template text through GetValue, which fills in 1-based positions and
 * passes the text to Calucate. Calucate resolves each token to a parameter, a column of the
 * current row, or a lookup or aggregate that Expr turns into a SELECT. That SELECT runs over a
 * table whose name is a slash path, and tables are joined through a column named after the shared
 * path segment.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text.RegularExpressions;
using DALMELIO.Core.Util;
using DocumentFormat.OpenXml.Office.CustomUI;

namespace DALMELIO.Core.Reports2
{
    public static class SQLiteManager
    {
        public static Dictionary<string, SQLiteConnection> Connections=new Dictionary<string, SQLiteConnection>();

        /// <summary>
        /// Opens through SQLiteHelper.ConnectToDatabase on each call and neither reads nor fills
        /// Connections.
        /// </summary>
        public static SQLiteConnection GetConnection(string db)
        {
            return SQLiteHelper.ConnectToDatabase(db);
        }
    }

    /// <summary>
    /// Row source over one DataRow. TableName is a slash path that also serves as the SQLite table
    /// name, and Parent links to the list or row that produced this one.
    /// </summary>
    public class SQLiteDataSource : IDataSource
    {
        public SQLiteDataSource(string connection,DataRow row, string tableName, List<IParameter> parameters, IBaseDataSource parent)
        {
            this.Connection = connection;
            this.Row = row;
            this.TableName = tableName;

            this.Parameters = parameters;
            this.Parent = parent;
        }

        public DataRow Row { get; set; }

        public List<IParameter> Parameters { get; set; }

        public string Connection { get; set; }

        public string TableName { get; set; }

        public int Index { get; set; }



        public IBaseDataSource Parent { get; set; }


        public string PIndexFilter { get; set; }

        /// <summary>
        /// Walks up Parent, skipping list sources, to the nearest row source and returns its Index,
        /// or 0 when there is none. A row whose list hangs under a row with Index 2 gets 2.
        /// </summary>
        public int PIndex
        {
            get
            {
                IBaseDataSource parent = this.Parent;
                while (parent != null && !(parent is IDataSource))
                {
                    parent = parent.Parent;
                }
                if (parent != null)
                {
                    return ((IDataSource)parent).Index;
                }
                return 0;
            }
        }

        /// <summary>
        /// Row key read from the ID column; SetValue and Expr match rows on it.
        /// </summary>
        public int ID
        {
            get
            {
                return Row["ID"].ToSafeInt();
            }
        }

        /// <summary>
        /// Updates the in-memory row first, then the database column named item on the row whose ID
        /// equals this row's ID, so both copies hold the same value.
        /// </summary>
        public void SetValue(string item, string value)
        {
            var dbConn = new DBConnHelper(Connection, Parameters, "SQLITE");
            Row[item] = value;
            SQLiteHelper.Update(Connection, TableName, item, value, "ID", this.ID);
        }

        public string Key
        {
            get
            {
                return Row["Key"].ToSafeString();
            }
        }

        /// <summary>
        /// Resolves a path expression relative to this row and applies fun to it in SQL, returning
        /// the first result as text; an empty fun returns the raw column value. An expression
        /// starting with .// adds this row's own result to that of every item in the list
        /// CreateListDataSource builds for the last TableName segment, with this row as parent.
        /// </summary>
        private string Expr(string expr, string fun)
        {
            if (expr.StartsWith(".//"))
            {
                var e = expr.Replace(".//", "");
                var group = new DBConnHelper(Connection, Parameters, "SQLITE");


                var listDataSource = group.CreateListDataSource(TableName.Substring(TableName.LastIndexOf("/") + 1), this);

                // Every .// is removed for this row's own part, while the list items get the
                // original text, so each of them descends again and the whole subtree is added up.
                var result = Expr(e, fun).ToSafeDouble();
                for (int i = 0; i < listDataSource.Count; i++)
                {
                    var item = listDataSource[i] as SQLiteDataSource;
                    result = result + item.Expr(expr, fun).ToSafeDouble();
                }

                return result.ToSafeString();

            }




            var path = this.TableName;
            var expression = PathHelper.FormatPath(path + "/" + expr, '/');


            var colName = "ID";
            var rowID = Row[colName].ToSafeInt();
            bool withID = false;
            int tid = -1;
            // When expr is a tail of TableName, the expression is rebuilt from TableName alone and
            // withID is set. If the parsed path then equals TableName, the key becomes PID, which
            // selects rows whose PID is this row's ID.
            if (path.EndsWith(expr))
            {
                expression = PathHelper.FormatPath(path, '\\');
                tid = ID;
                withID = true;
            }

            string filter = "";
            string exprPath = "";
            var sp = expression.Split('/');
            for (int index = 0; index < sp.Length; index++)
            {
                // Bracketed filters become conditions on alias t. For example, segment
                // Item[@Type='A'] is reduced to Item and appends and (t.Type='A'); conditions from
                // all segments are chained together.
                var filterExpr = _filter_regex.Match(sp[index]).Value;
                if (!string.IsNullOrEmpty(filterExpr))
                {
                    var column = sp[index].Replace(filterExpr, "");
                    column = column.TrimEnd(new char[] { ' ', '[', ']' });
                    filter = filter + "and (" + filterExpr.Replace("@", "t.") + ")";
                    sp[index] = column;
                }

            }
            exprPath = string.Join("/", sp);

            // A last segment containing @ names a column, so A/B/@Price gives table A/B and column
            // Price; otherwise fun runs over *.
            var cname = exprPath.Substring(exprPath.LastIndexOf("/") + 1);
            if (cname.Contains("@"))
            {
                exprPath = exprPath.Substring(0, exprPath.LastIndexOf("/"));
                cname = cname.Replace("@", "");
            }
            else
            {
                cname = "*";
            }

            // A missing table yields a single space, not the empty string returned when the query
            // gives no row.
            if(!DBConnHelper.ExistsSQLiteTable(Connection, exprPath))
            {
                return " ";
            }
            // The key comes from the common character prefix of the two paths, minus any trailing
            // slash. With path A/B and target A/B/C, child rows are matched on column B equal to
            // this row's ID. With A/B/C and A/B, the parent ID read from this row's B column is
            // matched against ID. With A/B and A/C, rows are matched on column A equal to this
            // row's A value.
            if (!path.Equals(exprPath))
            {
                var len = path.Length > exprPath.Length ? exprPath.Length : path.Length;
                var c = string.Empty;
                for (int i = 0; i < len; i++)
                {
                    if (!path[i].Equals(exprPath[i]))
                    {
                        break;
                    }
                    c = c + path[i].ToString();
                }
                c = c.TrimEnd("/", StringComparison.Ordinal);
                if (!c.Equals(path) && !c.Equals(exprPath))
                {
                    colName = c.Substring(c.LastIndexOf("/") + 1);
                    rowID = Row[colName].ToSafeInt();
                }
                else if (c.Equals(path))
                {
                    colName = c.Substring(c.LastIndexOf("/") + 1);

                }
                else if (c.Equals(exprPath))
                {

                    colName = c.Substring(c.LastIndexOf("/") + 1);
                    rowID = Row[colName].ToSafeInt();

                    colName = "ID";
                }
            }
            else if (withID)
            {
                colName = "PID";
            }

            // If FormatPath leaves A/B/C/@Price unchanged, sum over it from a row of A/B with ID 7
            // becomes select sum(Price) as result from "A/B/C" t where B=7, followed by any
            // filters.
            var exprSql = string.Format("select {0}({1})  as result from \"{2}\" t where {3}={4} {5}", fun, cname, exprPath, colName, rowID, filter, tid);
            var dataTable = SQLiteHelper.ExecuteQuery(Connection, exprSql);
            if (dataTable.Rows.Count == 0)
            {
                return string.Empty;
            }
            return dataTable.Rows[0]["result"].ToSafeString();
        }

        private string Calucate(string expression)
        {
            try
            {
                return expression.Evaluate((value, args) =>
                {
                    if (value.StartsWith("@"))
                    {
                        value = value.Replace("@", "");
                        // Every @ is removed, and the first parameter with exactly that name
                        // supplies the value.
                        return Parameters.FirstOrDefault(p => p.Name.Equals(value)).Value.ToSafeString();
                    }
                    else
                    {
                        // The regexes capture the text from just after sum( or count( up to the
                        // last closing parenthesis, so sum(A/@B) passes A/@B to Expr.
                        var m1 = _sum_regex.Match(value);

                        if (m1.Success)
                        {
                            return Expr(m1.Value, "sum");
                        }
                        var m2 = _count_regex.Match(value);
                        if (m2.Success)
                        {
                            return Expr(m2.Value, "count");
                        }
                        if (value.IndexOf("/") > 0)
                        {
                            return Expr(value, "");

                        }
                        return Row[value].ToSafeString();
                    }
                });
            }
            catch
            {
            }
            return string.Empty;
        }
        public string GetValue(string pro)
        {
            if (string.IsNullOrEmpty(pro))
            {
                return "";
            }
            if (pro.Contains("@Index"))
            {
                pro = pro.Replace("@Index", (this.Index + 1).ToSafeString());
            }
            if (pro.Contains("@PIndex"))
            {
                pro = pro.Replace("@PIndex", (this.PIndex + 1).ToSafeString());
            }
            return Calucate(pro).ToSafeString();
        }

        public string GetValues(string path, string atr)
        {
            return string.Empty;
        }


        /// <summary>
        /// Counts the rows reached through item with the same expression machinery and converts the
        /// comparison result with ToSafeBoolean.
        /// </summary>
        public bool CanRecursive(string item)
        {
            return Calucate("{$count(" + item + ")}>0").ToSafeString().ToSafeBoolean();
        }

        private static Regex _filter_regex = new Regex(@"(?<=\[).*?(?=\])");

        private static Regex _sum_regex = new Regex(@"(?<=sum\().*(?=\))");
        private static Regex _count_regex = new Regex(@"(?<=count\().*(?=\))");
    }

    /// <summary>
    /// List source over a DataTable; its rows become SQLiteDataSource objects on demand, with this
    /// list as their parent.
    /// </summary>
    public class SQLiteListDataSource : IListDataSource
    {

        public SQLiteListDataSource(string connection, DataTable table, string tableName, List<IParameter> parameters, IBaseDataSource parent)
        {
            this.Connection = connection;
            this.Table = table;
            this.TableName = tableName;
            this.Items = new List<IDataSource>();

            this.Parameters = parameters;
            this.Parent = parent;
        }
        /// <summary>
        /// 支持参数
        /// </summary>
        public List<IParameter> Parameters { get; set; }
        /// <summary>
        /// 数据表
        /// </summary>
        public DataTable Table { get; set; }


        public string TableName { get; set; }

        public string Connection { get; set; }

        private List<IDataSource> Items { get; set; }

        public IBaseDataSource Parent { get; set; }

        /// <summary>
        /// Returns an item stored through the setter when one is present. Otherwise it builds a new
        /// row source on every call, so values such as Index set on it are lost unless that source
        /// is stored back.
        /// </summary>
        public IDataSource this[int index]
        {
            get
            {
                IDataSource source = null;
                if (Items.Count > index)
                {
                    source = Items[index];
                }
                if (source == null)
                {
                    source = new SQLiteDataSource(this.Connection, Table.Rows[index],this.TableName, this.Parameters, this);

                }
                return source;
            }
            // Pads Items with nulls so any index can be stored; padded slots fall back to fresh
            // row sources in the getter.
            set
            {
                while (Items.Count <= index)
                {
                    Items.Add(null);
                }
                Items[index] = value;
            }
        }

        /// <summary>
        /// Counts the table's rows, not the stored items.
        /// </summary>
        public int Count
        {
            get { return Table.Rows.Count; }
        }
    }



    /// <summary>
    /// Plain holder of a style name, property and value; ClassStyle below has the same shape.
    /// </summary>
    public class TagStyle:IStyle
    {
        private string _Name;

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        private string _Property;

        public string Property
        {
            get { return _Property; }
            set { _Property = value; }
        }
        private string _Value;

        public string Value
        {
            get { return _Value; }
            set { _Value = value; }
        }
    }

    public class ClassStyle : IStyle
    {

        private string _Name;

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        private string _Property;

        public string Property
        {
            get { return _Property; }
            set { _Property = value; }
        }
        private string _Value;

        public string Value
        {
            get { return _Value; }
            set { _Value = value; }
        }
    }
}
