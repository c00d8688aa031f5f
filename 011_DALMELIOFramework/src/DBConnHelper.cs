/*
 * Runs parameterized SQLite queries for a report and shares one connection per connection string
 * through the report's DBPool. The constructor copies the parameters and opens or reuses the
 * connection. CanRecursive and CreateListDataSource then bind values from that copy into their SQL
 * before executing it. Dispose only clears the copy, and the connection stays in the pool.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;


namespace DALMELIO.Framework
{
    #region SqliteHelper
    public class DBConnHelper
    {
        private string _connection;
		private string _connType;
        private SQLiteConnection _conn;
        private Dictionary<string, string> _parameters = new Dictionary<string, string>();

        public DBConnHelper(IReport report, string conn, Dictionary<string, string> parameters,string connType)
		{
			_connection = conn;
            _connType = connType;

			// The caller's dictionary is copied, not kept, so later changes to it are not seen
			// here.
			foreach (string name in parameters.Keys)
			{
				if (!_parameters.ContainsKey(name))
				{
					_parameters.Add(name, parameters[name]);
				}
				else
					_parameters[name] = parameters[name];
			}

            // The pool is keyed by the raw connection string, so helpers built with the same
            // string share one SQLiteConnection. The first helper creates that connection and
            // registers it.
            if (report.DBPool.get(conn) != null)
            {
                _conn = (SQLiteConnection)report.DBPool.get(conn);
            }
			else
			{
                _conn = SQLiteHelper.ConnectToDatabase(conn);
                report.DBPool.add(conn, _conn);
			}
		}

        public bool CanRecursive(string sql,string parameterstr)
        {
            SQLiteParameter[] p = new SQLiteParameter[0];
            if (!parameterstr.IsNullOrEmpty())
            {
                string[] ps = parameterstr.Split(';');
                // Each item between ';' separators is looked up by its TrimStart("@") form, and
                // unknown items add no parameter. A found item loses its dots both in the SQL text
                // and in the parameter name, so "@a.b" becomes "@ab" and carries the value stored
                // under "a.b".
                foreach (string item in ps)
                {
                    if (_parameters.ContainsKey(item.TrimStart("@")))
                    {
                        Array.Resize(ref p, p.Length + 1);
                        string param = item.Replace(".", "");
                        sql = sql.Replace(item, param);
                        p[p.Length - 1] = new SQLiteParameter(param, _parameters[item.TrimStart("@")]);
                    }
                }
            }
            DataTable dt = SQLiteHelper.ExecuteQuery(_conn, sql, p);
            // True when the query returns at least one row.
            if (dt.Rows.Count > 0) return true;
            else return false;
        }

        public IDataSource CreateDataSource(string datastring,IDataSource parent=null)
        {
            return null;
        }

        public IListDataSource CreateListDataSource(string datastring, IDataSource parent,string Name, string parameterstr)
        {
            SQLiteParameter[] p = new SQLiteParameter[0];
            if (!parameterstr.IsNullOrEmpty())
			{
				string[] ps = parameterstr.Split(';');
				// Parameters are bound the same way as in CanRecursive, here applied to
				// datastring.
				foreach (string item in ps)
				{
					if (_parameters.ContainsKey(item.TrimStart("@")))
					{
						Array.Resize(ref p, p.Length + 1);
						string param = item.Replace(".", "");
                        datastring = datastring.Replace(item, param);
						p[p.Length - 1] = new SQLiteParameter(param, _parameters[item.TrimStart("@")]);
					}
				}
			}
			DataTable dt = SQLiteHelper.ExecuteQuery(_conn,datastring, p);          
            // Wraps the result table together with the parameter copy, the row name and the
            // connection string.
            return new SqliteListDataSource(dt, _parameters, Name,_connection);
        }

		#region Dispose

        public void Dispose()
        {
			Dispose(true);
        }

		protected virtual void Dispose(bool disposing)
		{
            _parameters.Clear();
        }

        private bool disposed = false;
        ~DBConnHelper()
        {
            if(!disposed)
				Dispose();
        }
		#endregion
    }
    #endregion
}
