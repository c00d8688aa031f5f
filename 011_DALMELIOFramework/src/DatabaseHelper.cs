/*
 * Runs SQL against SQLite database files through System.Data.SQLite in two ways: static methods
 * that take a connection from the caller, and an SQLiteService instance that opens one connection
 * in its constructor and keeps it, along with an optional transaction, until Close. Queries return
 * filled DataTables, non-queries return affected row counts, and scalars return the first column
 * of the first row. Values passed positionally as object arrays go through AttachParameters, which
 * reads the @names out of the SQL text in order and pairs each with a value. ExecuteQuery logs a
 * failure and its SQL through ServiceManager and then rethrows it.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace DALMELIO.Framework
{
    public static class SQLiteHelper
    {
        /// <summary>
        /// Returns an open connection to the file named by db, or null when creating or opening it
        /// throws. The error goes to ServiceManager.LogError and is not rethrown, so callers must
        /// test the result for null rather than catch.
        /// </summary>
        public static System.Data.SQLite.SQLiteConnection ConnectToDatabase(string db)
        {
            System.Data.SQLite.SQLiteConnection conn = null;
            try
            {
                // db is pasted into the connection string unchanged, so a path containing ';'
                // would be read as further connection-string keys. Version=3 selects the SQLite 3
                // file format.
                conn = new System.Data.SQLite.SQLiteConnection("Data Source=" + db + ";Version=3;");
                conn.Open();
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
                // conn is null here only when the constructor itself threw. A connection that was
                // created but failed in Open is disposed before null is returned.
                if (conn != null)
                    conn.Dispose();
                conn = null;
            }
            return conn;
        }

        private static System.Data.SQLite.SQLiteParameterCollection AttachParameters(System.Data.SQLite.SQLiteCommand cmd,
                string commandText, params object[] paramList)
        {
            if ((paramList == null) || (paramList.Length == 0))
                return null;

            System.Data.SQLite.SQLiteParameterCollection coll = cmd.Parameters;
            // Everything before the first @ is dropped. If the SQL has no @ at all, IndexOf gives
            // -1 and Substring throws ArgumentOutOfRangeException.
            string stringToSplit = commandText.Substring(commandText.IndexOf("@"));
            // The added space stops \S* from running across a comma into the next name. In
            // "VALUES(@a,@b)" the tail "@a,@b)" becomes "@a ,@b)", which yields the two matches
            // "@a" and "@b" instead of one match "@a,@b".
            stringToSplit = stringToSplit.Replace(",", " ,");
            // Matches an @, then non-space characters, up to a word boundary. For "@a AND b=@b"
            // the matches are "@a" and "@b", and each keeps its leading @ as the parameter name.
            string pattern = @"(@)\S*(.*?)\b";
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            System.Text.RegularExpressions.MatchCollection m = r.Matches(stringToSplit);
            // arrPara lists the names in the order they appear in the SQL. A name written twice,
            // as in "@a OR x=@a", is listed twice and so takes up two values.
            string[] arrPara = new string[m.Count];
            int j = 0;
            foreach (System.Text.RegularExpressions.Match s in m)
            {
                arrPara[j] = s.Value;
                j++;
            }

            int i = 0;
            Type paramType = null;
            foreach (object v in paramList)
            {
                paramType = v.GetType();
                System.Data.SQLite.SQLiteParameter parameter = new System.Data.SQLite.SQLiteParameter();
                // Type.ToString gives the full type name, e.g. "System.Int32", so the value's
                // exact runtime type picks the branch. Each branch sets the DbType, the name
                // arrPara[i] and the value, then adds the parameter to the command.
                switch (paramType.ToString())
                {
                    case "DBNull":
                    case "Char":
                    case "SByte":
                    case "UInt16":
                    case "UInt32":
                    case "UInt64":

                        throw new SystemException("Invalid data type");

                    case "System.String":
                        (parameter as System.Data.Common.DbParameter).DbType = DbType.String;
                        (parameter as System.Data.Common.DbParameter).ParameterName = arrPara[i];
                        (parameter as System.Data.Common.DbParameter).Value = (string)paramList[i];
                        coll.Add(parameter);

                        break;

                    case "System.Byte[]":
                        (parameter as System.Data.Common.DbParameter).DbType = DbType.Binary;
                        (parameter as System.Data.Common.DbParameter).ParameterName = arrPara[i];
                        (parameter as System.Data.Common.DbParameter).Value = (byte[])paramList[i];
                        coll.Add(parameter);

                        break;

                    case "System.Int32":
                        (parameter as System.Data.Common.DbParameter).DbType = DbType.Int32;
                        (parameter as System.Data.Common.DbParameter).ParameterName = arrPara[i];
                        (parameter as System.Data.Common.DbParameter).Value = (int)paramList[i];
                        coll.Add(parameter);
                        break;

                    case "System.Boolean":
                        (parameter as System.Data.Common.DbParameter).DbType = DbType.Boolean;
                        (parameter as System.Data.Common.DbParameter).ParameterName = arrPara[i];
                        (parameter as System.Data.Common.DbParameter).Value = (bool)paramList[i];
                        coll.Add(parameter);
                        break;

                    case "System.DateTime":
                        (parameter as System.Data.Common.DbParameter).DbType = DbType.DateTime;
                        (parameter as System.Data.Common.DbParameter).ParameterName = arrPara[i];
                        (parameter as System.Data.Common.DbParameter).Value = Convert.ToDateTime(paramList[i]);
                        coll.Add(parameter);
                        break;

                    case "System.Double":
                        (parameter as System.Data.Common.DbParameter).DbType = DbType.Double;
                        (parameter as System.Data.Common.DbParameter).ParameterName = arrPara[i];
                        (parameter as System.Data.Common.DbParameter).Value = Convert.ToDouble(paramList[i]);
                        coll.Add(parameter);
                        break;

                    case "System.Decimal":
                        (parameter as System.Data.Common.DbParameter).DbType = DbType.Decimal;
                        (parameter as System.Data.Common.DbParameter).ParameterName = arrPara[i];
                        (parameter as System.Data.Common.DbParameter).Value = Convert.ToDecimal(paramList[i]);
                        coll.Add(parameter);
                        break;
                    case "System.Guid":
                        (parameter as System.Data.Common.DbParameter).DbType = DbType.Guid;
                        (parameter as System.Data.Common.DbParameter).ParameterName = arrPara[i];
                        (parameter as System.Data.Common.DbParameter).Value = (Guid)paramList[i];
                        coll.Add(parameter);
                        break;

                    // Only an instance of plain System.Object lands here, because any other type
                    // reports its own name.
                    case "System.Object":
                        (parameter as System.Data.Common.DbParameter).DbType = DbType.Object;
                        (parameter as System.Data.Common.DbParameter).ParameterName = arrPara[i];
                        (parameter as System.Data.Common.DbParameter).Value = paramList[i];
                        coll.Add(parameter);
                        break;

                    // A type with no branch, such as System.Int64 or System.Single, throws here.
                    // Parameters already added for earlier values stay in cmd.Parameters.
                    default:
                        throw new SystemException("Value is of unknown data type");
                }//end switch

                // i moves in step with the foreach, so it indexes both paramList and arrPara.
                i++;
            } //end foreach

            return coll;
        }

        /// <summary>
        ///  执行查询语句,返回 DataTable
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <param name="parameters">可变参数</param>
        /// <returns></returns>
        public static System.Data.DataTable ExecuteQuery(System.Data.SQLite.SQLiteConnection conn, string sql, params System.Data.SQLite.SQLiteParameter[] parameters)
        {

            using (System.Data.SQLite.SQLiteCommand commd = new System.Data.SQLite.SQLiteCommand(sql, conn))
            {
                // Ready-made SQLiteParameter objects are added as they are. Their ParameterName
                // values must already match the @names in sql, because this overload does no
                // pairing by position.
                if (parameters != null && parameters.Length > 0)
                {
                    commd.Parameters.AddRange(parameters);
                }
                // Fill runs the command on conn and loads the returned rows into dtRes. The
                // table's columns come from the result.
                System.Data.SQLite.SQLiteDataAdapter adapter = new System.Data.SQLite.SQLiteDataAdapter(commd);
                System.Data.DataTable dtRes = new System.Data.DataTable();
                // A failed query is logged together with its SQL and then rethrown, so a caller
                // inside a transaction can roll back.
                try
                {
                    adapter.Fill(dtRes);
                }
                catch (Exception ex)
                {
                    ServiceManager.LogDebug(sql);
                    ServiceManager.LogError(ex);
                    throw;
                }
                return dtRes;
            }
        }

        /// <summary>
        ///  执行查询语句,返回 DataTable
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <param name="parameters">可变参数</param>
        /// <returns></returns>
        public static System.Data.DataTable ExecuteQuery(System.Data.SQLite.SQLiteConnection conn, string sql, params object[] parameters)
        {

            using (System.Data.SQLite.SQLiteCommand commd = new System.Data.SQLite.SQLiteCommand(sql, conn))
            {
                if (parameters.Length > 0)
                {
                    // Positional values become named parameters here. For example,
                    // ExecuteQuery(conn, "SELECT * FROM t WHERE id=@id", 5) binds @id to 5 as
                    // DbType.Int32.
                    AttachParameters(commd, sql, parameters);
                }
                System.Data.SQLite.SQLiteDataAdapter adapter = new System.Data.SQLite.SQLiteDataAdapter(commd);
                System.Data.DataTable dtRes = new System.Data.DataTable();
                try
                {
                    adapter.Fill(dtRes);
                }
                catch (Exception ex)
                {
                    // The SQL text is logged at debug level before the exception, and the
                    // exception is then rethrown unchanged, as in the overload above.
                    ServiceManager.LogDebug(sql);
                    ServiceManager.LogError(ex);
                    throw;
                }
                return dtRes;
            }
        }
        /// <summary>
        /// 执行non sql语句  返回受影响的行数 
        /// </summary>
        /// <param name="conn">连接对象</param>
        /// <param name="commandText">sql语句</param>
        /// <returns>影响的行数</returns>
        public static int ExecuteNonQuery(System.Data.SQLite.SQLiteConnection conn, string commandText)
        {
            // Runs commandText with no parameters on conn and returns the affected row count.
            // Unlike ExecuteQuery, this method neither logs nor catches exceptions.
            using (System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand())
            {
                cmd.Connection = conn;
                cmd.CommandText = commandText;
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 执行non sql语句 返回查询结果集中的第一行第一列
        /// </summary>
        /// <param name="conn">连接对象</param>
        /// <param name="commandText">sql语句</param>
        /// <returns>object</returns>
        public static object ExecuteScalar(System.Data.SQLite.SQLiteConnection conn, string commandText)
        {
            using (System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand())
            {
                cmd.Connection = conn;
                cmd.CommandText = commandText;
                // ExecuteScalar gives the first column of the first row, null when there are no
                // rows, and DBNull.Value when that cell is SQL NULL.
                return cmd.ExecuteScalar();
            }
        }
    }

    /// <summary>
    /// 执行SQL工具类
    /// </summary>
    public class SQLiteService
    {

        /// <summary>
        /// Opened in the constructor and shared by every command this instance runs until Close.
        /// </summary>
        private System.Data.SQLite.SQLiteConnection connection = null; // 连接
        /// <summary>
        /// Set by BeginTransaction. Commit and Rollback call through it, so calling either before
        /// any BeginTransaction throws a NullReferenceException.
        /// </summary>
        private System.Data.Common.DbTransaction transK = null; // 事物

        /// <summary>
        /// Opens the connection immediately. Unlike SQLiteHelper.ConnectToDatabase, this does not
        /// catch a failure, so the exception reaches the caller and no instance is produced.
        /// </summary>
        public SQLiteService(string db)
        {
            connection = new System.Data.SQLite.SQLiteConnection("Data Source=" + db + ";Version=3;");
            connection.Open();
        }
        /// <summary>
        /// 开启事物
        /// </summary>
        public void BeginTransaction()
        {
            // Expected order: BeginTransaction, then the commands, then exactly one of Commit or
            // Rollback.
            transK = connection.BeginTransaction();
        }
        /// <summary>
        ///启动提交
        /// </summary>
        public void Commit()
        {
            // transK still holds the finished transaction after Commit or Rollback. The next unit
            // of work needs a fresh BeginTransaction, because ADO.NET does not allow a completed
            // transaction to be committed or rolled back again.
            transK.Commit();
        }
        /// <summary>
        /// 回滚事物
        /// </summary>
        public void Rollback()
        {

            transK.Rollback();
        }

        /// <summary>
        /// 关闭链接
        /// </summary>
        public void Close()
        {
            // An error from closing is logged and not rethrown. connection keeps its closed object
            // afterwards.
            try
            {
                if (connection != null)
                    // 关闭数据库连接
                    connection.Close();
            }
            catch(Exception ex)
            {
                ServiceManager.LogError(ex);
            }
        }

        /// <summary>
        /// Same pairing of names and values as SQLiteHelper.AttachParameters: names come from the @
        /// tokens in commandText and are matched to the values by position, and the exact runtime
        /// type picks the DbType.
        /// </summary>
        private System.Data.SQLite.SQLiteParameterCollection AttachParameters(System.Data.SQLite.SQLiteCommand cmd,
                string commandText, params object[] paramList)
        {
            if ((paramList == null) || (paramList.Length == 0))
                return null;

            System.Data.SQLite.SQLiteParameterCollection coll = cmd.Parameters;
            string stringToSplit = commandText.Substring(commandText.IndexOf("@"));
            stringToSplit = stringToSplit.Replace(",", " ,");
            string pattern = @"(@)\S*(.*?)\b";
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            System.Text.RegularExpressions.MatchCollection m = r.Matches(stringToSplit);
            string[] arrPara = new string[m.Count];
            int j = 0;
            foreach (System.Text.RegularExpressions.Match s in m)
            {
                arrPara[j] = s.Value;
                j++;
            }

            int i = 0;
            Type paramType = null;
            foreach (object v in paramList)
            {
                paramType = v.GetType();
                System.Data.SQLite.SQLiteParameter parameter = new System.Data.SQLite.SQLiteParameter();
                switch (paramType.ToString())
                {
                    case "DBNull":
                    case "Char":
                    case "SByte":
                    case "UInt16":
                    case "UInt32":
                    case "UInt64":

                        throw new SystemException("Invalid data type");

                    case "System.String":
                        (parameter as System.Data.Common.DbParameter).DbType = DbType.String;
                        (parameter as System.Data.Common.DbParameter).ParameterName = arrPara[i];
                        (parameter as System.Data.Common.DbParameter).Value = (string)paramList[i];
                        coll.Add(parameter);

                        break;

                    case "System.Byte[]":
                        (parameter as System.Data.Common.DbParameter).DbType = DbType.Binary;
                        (parameter as System.Data.Common.DbParameter).ParameterName = arrPara[i];
                        (parameter as System.Data.Common.DbParameter).Value = (byte[])paramList[i];
                        coll.Add(parameter);

                        break;

                    case "System.Int32":
                        (parameter as System.Data.Common.DbParameter).DbType = DbType.Int32;
                        (parameter as System.Data.Common.DbParameter).ParameterName = arrPara[i];
                        (parameter as System.Data.Common.DbParameter).Value = (int)paramList[i];
                        coll.Add(parameter);
                        break;

                    case "System.Boolean":
                        (parameter as System.Data.Common.DbParameter).DbType = DbType.Boolean;
                        (parameter as System.Data.Common.DbParameter).ParameterName = arrPara[i];
                        (parameter as System.Data.Common.DbParameter).Value = (bool)paramList[i];
                        coll.Add(parameter);
                        break;

                    case "System.DateTime":
                        (parameter as System.Data.Common.DbParameter).DbType = DbType.DateTime;
                        (parameter as System.Data.Common.DbParameter).ParameterName = arrPara[i];
                        (parameter as System.Data.Common.DbParameter).Value = Convert.ToDateTime(paramList[i]);
                        coll.Add(parameter);
                        break;

                    case "System.Double":
                        (parameter as System.Data.Common.DbParameter).DbType = DbType.Double;
                        (parameter as System.Data.Common.DbParameter).ParameterName = arrPara[i];
                        (parameter as System.Data.Common.DbParameter).Value = Convert.ToDouble(paramList[i]);
                        coll.Add(parameter);
                        break;

                    case "System.Decimal":
                        (parameter as System.Data.Common.DbParameter).DbType = DbType.Decimal;
                        (parameter as System.Data.Common.DbParameter).ParameterName = arrPara[i];
                        (parameter as System.Data.Common.DbParameter).Value = Convert.ToDecimal(paramList[i]);
                        coll.Add(parameter);
                        break;
                    case "System.Guid":
                        (parameter as System.Data.Common.DbParameter).DbType = DbType.Guid;
                        (parameter as System.Data.Common.DbParameter).ParameterName = arrPara[i];
                        (parameter as System.Data.Common.DbParameter).Value = (Guid)paramList[i];
                        coll.Add(parameter);
                        break;

                    case "System.Object":
                        (parameter as System.Data.Common.DbParameter).DbType = DbType.Object;
                        (parameter as System.Data.Common.DbParameter).ParameterName = arrPara[i];
                        (parameter as System.Data.Common.DbParameter).Value = paramList[i];
                        coll.Add(parameter);
                        break;

                    default:
                        // As in the static version, an unlisted runtime type stops binding here,
                        // and parameters already added for earlier values remain.
                        throw new SystemException("Value is of unknown data type");
                }//end switch

                i++;
            } //end foreach

            return coll;
        }

        /// <summary>
        ///  执行查询语句,返回 DataTable
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <param name="parameters">可变参数</param>
        /// <returns></returns>
        public System.Data.DataTable ExecuteQuery(string sql, params object[] parameters)
        {

            // Every command runs on the instance's shared connection.
            using (System.Data.SQLite.SQLiteCommand commd = new System.Data.SQLite.SQLiteCommand(sql, connection))
            {
                // A null or empty parameters array skips binding, so sql runs as written.
                if (parameters != null && parameters.Length > 0)
                {
                    AttachParameters(commd, sql, parameters);
                }
                System.Data.SQLite.SQLiteDataAdapter adapter = new System.Data.SQLite.SQLiteDataAdapter(commd);
                System.Data.DataTable dtRes = new System.Data.DataTable();
                // Failures are logged and then rethrown so that a caller inside a transaction can roll back.
                try
                {
                    adapter.Fill(dtRes);
                }
                catch (Exception ex)
                {
                    ServiceManager.LogDebug(sql);
                    ServiceManager.LogError(ex);
                    throw;
                }
                return dtRes;
            }
        }
        /// <summary>
        /// 执行non sql语句  返回受影响的行数 
        /// </summary>
        /// <param name="commandText">sql语句</param>
        /// <returns>影响的行数</returns>
        public int ExecuteNonQuery(string commandText)
        {
            // Runs without parameters or logging. Any exception reaches the caller, who can then
            // call Rollback if a transaction was begun.
            using (System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand())
            {
                cmd.Connection = connection;
                cmd.CommandText = commandText;
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 执行non sql语句 返回查询结果集中的第一行第一列
        /// </summary>
        /// <param name="commandText">sql语句</param>
        /// <returns>object</returns>
        public object ExecuteScalar(string commandText)
        {
            // Same result rules as SQLiteHelper.ExecuteScalar, but on the instance's shared
            // connection.
            using (System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand())
            {
                cmd.Connection = connection;
                cmd.CommandText = commandText;
                return cmd.ExecuteScalar();
            }
        }
    }
}
