using DALMELIO.Core.Util;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text.RegularExpressions;

namespace DALMELIO.Core.Reports2
{
    /// <summary>
    /// Reads report data from a database made by SQLiteHelper.ConverXml2DB: one table per element
    /// path ("root/list/item"), each row holding the IDs of its ancestor rows in columns named
    /// after them, and PID for a same-named ancestor.
    /// A data string is a table path, or under a parent record a child name; "[...]" filters with
    /// "@column" for a column and "@name" of a parameter for its value.
    /// </summary>
    public class DBConnHelper
    {
        readonly string _connection;
        readonly List<IParameter> _parameters;

        /// <summary>connType names the database kind; SQLite is the only one.</summary>
        public DBConnHelper(string connection, List<IParameter> parameters, string connType)
        {
            _connection = connection;
            _parameters = parameters ?? new List<IParameter>();
        }

        public static bool ExistsSQLiteTable(string connection, string table)
        {
            return SQLiteHelper.ExistsTable(connection, table);
        }

        static readonly Regex _filter = new Regex(@"\[(.*)\]\s*$");

        /// <summary>The records of the data string; null when its table does not exist.</summary>
        public IListDataSource CreateListDataSource(string datastring, IDataSource parent = null)
        {
            if (string.IsNullOrEmpty(datastring))
                return null;
            string filter = string.Empty;
            var m = _filter.Match(datastring);
            if (m.Success)
            {
                filter = m.Groups[1].Value;
                datastring = datastring.Substring(0, m.Index).Trim();
            }
            var sqlParameters = new List<SQLiteParameter>();
            string where = string.Empty;
            string table = datastring;
            var parentSource = parent as SQLiteDataSource;
            if (parentSource != null && !ExistsSQLiteTable(_connection, datastring))
            {
                string parentName = parentSource.TableName.Substring(parentSource.TableName.LastIndexOf('/') + 1);
                if (parentName == datastring)
                {
                    // The same element nested in itself: the rows whose PID is the parent record.
                    table = parentSource.TableName;
                    where = "PID = @__pid";
                }
                else
                {
                    table = parentSource.TableName + "/" + datastring;
                    where = "\"" + parentName.Replace("\"", "\"\"") + "\" = @__pid";
                }
                sqlParameters.Add(new SQLiteParameter("@__pid", parentSource.ID));
            }
            if (!ExistsSQLiteTable(_connection, table))
                return null;
            if (!string.IsNullOrEmpty(filter))
            {
                filter = Regex.Replace(filter, @"@([\w\u4e00-\u9fa5\.]+)", match =>
                {
                    var name = match.Groups[1].Value;
                    var p = _parameters.FirstOrDefault(x => x.Name == name);
                    if (p == null)
                        return "t.\"" + name + "\"";
                    var pname = "@__p" + sqlParameters.Count;
                    sqlParameters.Add(new SQLiteParameter(pname, p.Value));
                    return pname;
                });
                where = string.IsNullOrEmpty(where) ? "(" + filter + ")" : where + " and (" + filter + ")";
            }
            string sql = "select * from \"" + table.Replace("\"", "\"\"") + "\" t" + (string.IsNullOrEmpty(where) ? "" : " where " + where) + " order by t.ID";
            DataTable dt = SQLiteHelper.ExecuteQuery(_connection, sql, sqlParameters.ToArray());
            return new SQLiteListDataSource(_connection, dt, table, _parameters, parent);
        }

        /// <summary>The first record of the data string; null when there is none.</summary>
        public IDataSource CreateDataSource(string datastring, IDataSource parent = null)
        {
            var list = CreateListDataSource(datastring, parent);
            if (list == null || list.Count == 0)
                return null;
            return list[0];
        }
    }
}
