/*
 * Loads an XML file into a SQLite database, one table per element path, and offers helpers to
 * create, open, query, update and drop tables. ConverXml2DB empties or creates the database, opens
 * one connection and transaction, and hands the reader to ParseXmlNode, which recurses element by
 * element. While parsing, the static ParseXmlNodeAttrs holds the column values of the element
 * being inserted, and the nodes dictionary passed down the recursion maps each open ancestor's
 * name to its row ID. The other helpers open their own connection from the path on each call.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Data;
using System.Data.SQLite;

namespace DALMELIO.Core.Util
{

    public static class SQLiteHelper
    {
        /// <summary>
        /// Starts with an empty handler, so raising it needs no null check; subscribers get the
        /// database path after a conversion reaches the parsing stage.
        /// </summary>
        public static event Action<string> PostConverXml2DB = (a) => { };

        /// <summary>
        /// 创建新数据库
        /// </summary>
        public static bool CreateNewDatabase(string db)
        {
            bool ret = true;
            try
            {
                SQLiteConnection.CreateFile(db);
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// 打开数据库连接
        /// </summary>
        public static SQLiteConnection ConnectToDatabase(string db)
        {

            // The connection is returned open; the caller owns it and must close and dispose it.
            var conn = new SQLiteConnection(string.Format("Data Source={0};Version=3;", db));
            conn.Open();
            return conn;
        }


        /// <summary>
        /// 修改单条数据
        /// </summary>
        public static void Update(string db, string table, string item, string value, string key, int id)
        {
            // Only value and id are parameters; table goes in single quotes while item and key are
            // spliced in as written, e.g. Update(db, "T", "Name", v, "ID", 3) runs UPDATE 'T' SET
            // Name = @value WHERE ID = @id.
            var query = string.Format("UPDATE '{0}' SET {1} = @value WHERE {2} = @id", table, item, key);
            using (var conn = new SQLiteConnection("Data Source = " + db + "; Version = 3;"))
            {
                conn.Open();
                // Errors are swallowed, so a bad table or column name leaves the data unchanged
                // with no signal.
                try
                {
                    using (var updateCmd = new SQLiteCommand(query, conn))
                    {
                        // A null value is stored as an empty string, and the id is bound as text.
                        updateCmd.Parameters.AddWithValue("@value", value ?? string.Empty);
                        updateCmd.Parameters.AddWithValue("@id", id.ToString());
                        updateCmd.ExecuteNonQuery();
                    }
                }
                catch
                {

                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 相当于执行多个DataReader
        /// </summary>
        public static DataTable ExecuteQuery(string db, string sql)
        {
            return ExecuteQuery(db, sql, new SQLiteParameter[] { });
        }

        /// <summary>
        /// 相当于执行多个DataReader
        /// </summary>
        public static DataTable ExecuteQuery(string db, string sql, params SQLiteParameter[] parameters)
        {
            using (var conn = new SQLiteConnection("Data Source = " + db + "; Version = 3;"))
            {
                using (var command = new SQLiteCommand(sql, conn))
                {
                    if (parameters.Length > 0)
                    {
                        command.Parameters.AddRange(parameters);
                    }


                    // The adapter opens the closed connection for Fill and closes it again, so
                    // conn is never opened here.
                    var ada = new SQLiteDataAdapter(command);

                    var dt = new DataTable();
                    try
                    {
                        // A failing statement prints the SQL to the console and returns whatever
                        // rows were filled, often an empty table; DropDB also runs its DROP
                        // statements through here, which return no rows.
                        ada.Fill(dt);
                    }
                    catch (Exception)
                    {
                        Console.WriteLine(sql);
                    }

                    return dt;
                }
            }
        }

        public static bool ExistsTable(string db, string table)
        {
            using (var conn = new SQLiteConnection("Data Source = " + db + "; Version = 3;"))
            {
                using (var command =
                    new SQLiteCommand("SELECT COUNT(*) FROM sqlite_master where type = 'table' and name = @name", conn))
                {
                    command.Parameters.AddWithValue("@name", table ?? string.Empty);
                    try
                    {
                        conn.Open();
                        if (Convert.ToInt32(command.ExecuteScalar()) == 0)
                            return false;
                        return true;
                    }
                    finally
                    {
                        conn.Close();
                        conn.Dispose();
                    }
                }
            }
        }

        public static bool DropDB(string db)
        {
            bool ret = true;
            // Lists every table and drops each by name; sqlite_sequence, which SQLite keeps for
            // AUTOINCREMENT counters, is skipped since it cannot be dropped.
            var sql = "select name from sqlite_master where type='table'";
            var dt = ExecuteQuery(db, sql);
            // Failed drops are caught inside ExecuteQuery, so they do not make this return false.
            try
            {
                foreach (DataRow row in dt.Rows)
                {
                    if (!row["name"].Equals("sqlite_sequence"))
                    {
                        sql = "Drop TABLE '" + row["name"] + "'";
                        ExecuteQuery(db, sql);
                    }
                }
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        public static bool DropDB(string db, string table)
        {
            bool ret = true;
            try
            {
                // Single quotes in the name are doubled, so a'b is dropped as 'a''b'; a null name
                // becomes an empty one.
                var sql = "Drop TABLE '" + (table ?? string.Empty).Replace("'", "''") + "'";
                ExecuteQuery(db, sql);
            }
            catch
            {

                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// 将XML数据库导入到sqlite数据库中
        /// </summary>
        public static bool ConverXml2DB(string xml, string db)
        {
            bool ret = true;
            try
            {

                // A missing database file is created; an existing one keeps the file but loses
                // every table, so the result holds only this XML's data.
                if (!File.Exists(db))
                {
                    CreateNewDatabase(db);
                }
                else
                {
                    DropDB(db);
                }

                var conn = SQLiteHelper.ConnectToDatabase(db);
                var xmlReader = new XmlTextReader(xml);
                // With no resolver the reader does not fetch external resources such as a DTD or
                // external entities.
                xmlReader.XmlResolver = null;

                //开启事物
                var trans = conn.BeginTransaction();

                try
                {
                    // All tables, indexes and rows for the document go through this one
                    // connection, so they are committed together or rolled back together when any
                    // element fails.
                    ParseXmlNode(xmlReader, conn, new System.Collections.Generic.Dictionary<string, string>());
                    trans.Commit();
                }
                catch (Exception)
                {
                    trans.Rollback();
                    ret = false;
                }
                finally
                {
                    xmlReader.Close();
                    conn.Close();
                    conn.Dispose();
                    // Raised whether the parse committed or rolled back, but not when opening the
                    // connection throws first.
                    PostConverXml2DB(db);
                }
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Copies src to dest node by node, and only when the database file exists: elements with
        /// attributes, text, end tags, processing instructions, the XML declaration and significant
        /// whitespace are written, while comments, CDATA and other whitespace are not.
        /// </summary>
        public static bool UpdateDB2Xml(string src, string dest, string db, XmlNode config)
        {

            bool ret = true;
            try
            {
                if (!File.Exists(db))
                    return false;

                var xmlReader = new XmlTextReader(src);
                xmlReader.XmlResolver = null;
                var xmlWriter = new XmlTextWriter(dest, null);
                using (var conn = ConnectToDatabase(db))
                {
                    while (xmlReader.Read())
                    {
                        switch (xmlReader.NodeType)
                        {
                            case XmlNodeType.Element:
                                xmlWriter.WriteStartElement(xmlReader.Prefix, xmlReader.Name, xmlReader.NamespaceURI);
                                // The second argument also copies attributes that come from
                                // defaults rather than the source text.
                                xmlWriter.WriteAttributes(xmlReader, true);
                                // An empty element such as <a/> yields no EndElement node from the
                                // reader, so it is closed here at once.
                                if (xmlReader.IsEmptyElement)
                                    xmlWriter.WriteEndElement();
                                break;
                            case XmlNodeType.Text:
                                xmlWriter.WriteString(xmlReader.Value);
                                break;
                            case XmlNodeType.EndElement:
                                // Full end tags are written, so <a></a> keeps that form instead of
                                // becoming <a/>.
                                xmlWriter.WriteFullEndElement();
                                break;
                            case XmlNodeType.ProcessingInstruction:
                            case XmlNodeType.XmlDeclaration:
                                xmlWriter.WriteProcessingInstruction(xmlReader.Name, xmlReader.Value);
                                break;
                            case XmlNodeType.SignificantWhitespace:
                                xmlWriter.WriteWhitespace(xmlReader.Value);
                                break;
                        }
                    }
                }
                xmlWriter.Close();
                xmlReader.Close();
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Column name to SQL literal for the element being inserted; shared by every level of the
        /// recursion and cleared at the start of each element, so its contents hold only until the
        /// recursive call.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, string> ParseXmlNodeAttrs =
            new System.Collections.Generic.Dictionary<string, string>();

        /// <summary>
        /// Makes a double-quoted SQLite identifier with inner quotes doubled: a"b becomes "a""b",
        /// and null gives an empty quoted name.
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "\"" + (name ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Stores each element read from reader as a row in a table named by its ancestor path,
        /// then recurses into its subtree; non-element nodes, text included, are skipped. Each
        /// element adds its entry to nodes and puts it back the way it found it before the next
        /// sibling is read.
        /// </summary>
        public static void ParseXmlNode(XmlReader reader, SQLiteConnection conn, System.Collections.Generic.Dictionary<string, string> nodes)
        {
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        var subTree = reader.ReadSubtree();
                        if (subTree.Read())
                        {
                            var cmd = new SQLiteCommand();
                            cmd.Connection = conn;

                            ParseXmlNodeAttrs.Clear();

                            var tableName = subTree.Name;

                            var pNodeName = subTree.Name;

                            var dbColumns = string.Empty;

                            dbColumns += "Key Text";
                            // Every row records its element name in Key as a quoted literal and
                            // its parent in PID, -1 when there is none; both are set right after
                            // the clear, so the insert below always has columns.
                            ParseXmlNodeAttrs["Key"] = "'" + subTree.Name.Replace("'", "''") + "'";

                            dbColumns += ", PID integer";
                            ParseXmlNodeAttrs["PID"] = "-1";

                            // Only an ancestor with this element's own name sets PID: its ID
                            // becomes the parent link and its entry is dropped, so no column or
                            // path segment repeats the name. For <a><a/></a> the inner a goes into
                            // table a with PID 1, the outer row's ID.
                            if (nodes.ContainsKey(subTree.Name))
                            {
                                //记录上一个节点ID
                                ParseXmlNodeAttrs["PID"] = nodes[subTree.Name];

                                //去掉自身
                                nodes.Remove(subTree.Name);
                            }

                            //创建数据库

                            foreach (var item in nodes)
                            {
                                // Each remaining ancestor becomes an integer column named after it
                                // holding that ancestor's row ID, e.g. an item inside root gets a
                                // column "root" with root's ID.
                                dbColumns += "," + QuoteIdentifier(item.Key) + " integer";
                                ParseXmlNodeAttrs[item.Key] = item.Value;
                            }

                            //添加属性
                            while (subTree.MoveToNextAttribute()) // Read the attributes.
                            {
                                if (subTree.Name.Equals("xmlns:xsi") || subTree.Name.Equals("xsi:noNamespaceSchemaLocation"))
                                    continue;

                                dbColumns = dbColumns + "," + QuoteIdentifier(subTree.Name) + " Text";

                                // An empty attribute is stored as SQL null; any other is written
                                // as a single-quoted literal with inner single quotes doubled.
                                if (string.IsNullOrEmpty(subTree.Value))
                                {
                                    ParseXmlNodeAttrs[subTree.Name] = "null";
                                }
                                else
                                {
                                    ParseXmlNodeAttrs[subTree.Name] = "'" + reader.Value.Replace("'", "''") + "'";
                                }

                            }
                            subTree.MoveToElement(); // Moves the reader back to the element node.


                            // The ancestor names joined by '/' precede this element's name, so
                            // item inside root goes to table root/item, while a top-level
                            // element's table is just its name.
                            if (nodes.Count > 0)
                            {
                                tableName = string.Join("/", nodes.Keys) + "/" + tableName;
                            }


                            dbColumns += ", __Select integer default 0";

                            // IF NOT EXISTS keeps the columns of the first element seen for a
                            // path. A later element with an attribute outside that set makes the
                            // insert throw.
                            // ExecuteNonQuery of the CREATE below answers the changes of the last insert, not
                            // whether the table was made, so whether it is new is asked first.
                            cmd.CommandText = "SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = @name";
                            cmd.Parameters.AddWithValue("@name", tableName);
                            bool isNewTable = Convert.ToInt32(cmd.ExecuteScalar()) == 0;
                            cmd.Parameters.Clear();

                            cmd.CommandText = string.Format(@"CREATE TABLE IF NOT EXISTS {0}(ID integer PRIMARY KEY autoincrement,{1});", QuoteIdentifier(tableName), dbColumns);

                            //创建表
                            cmd.ExecuteNonQuery();
                            // Indexes on the ancestor ID columns are made only with a new table,
                            // since CREATE INDEX without IF NOT EXISTS would fail on the next
                            // element with the same path; each is named table_ancestor, e.g.
                            // root/item_root.
                            if (isNewTable)
                            {
                                foreach (var item in nodes)
                                {
                                    cmd.CommandText =
                                        string.Format("CREATE INDEX {0} ON {1}({2})", QuoteIdentifier(tableName + "_" + item.Key),
                                            QuoteIdentifier(tableName), QuoteIdentifier(item.Key));
                                    cmd.ExecuteNonQuery();
                                }
                            }

                            if (ParseXmlNodeAttrs.Count > 0)
                            {
                                // The batch ends with select last_insert_rowid(), so ExecuteScalar
                                // returns the new row's ID, which is recorded under the element
                                // name for its descendants.
                                cmd.CommandText = string.Format("insert into {0} ({1}) values ({2}); select last_insert_rowid(); ", QuoteIdentifier(tableName), string.Join(",", ParseXmlNodeAttrs.Keys.Select(QuoteIdentifier)), string.Join(",", ParseXmlNodeAttrs.Values));
                                var id = cmd.ExecuteScalar();
                                nodes[subTree.Name] = id.ToSafeString();
                            }

                            //保存父节点ID，遍历完成之后重置
                            var lastNodeId = ParseXmlNodeAttrs["PID"];

                            // The recursion reads only the subtree reader, so it sees just this
                            // element's descendants; lastNodeId is taken before it because the
                            // children clear and refill ParseXmlNodeAttrs.
                            ParseXmlNode(subTree, conn, nodes);

                            // A name that had no same-named ancestor is removed, otherwise that
                            // ancestor's ID is restored; in <a><a/></a> the inner a sets a back to
                            // 1, then the outer a removes it.
                            if (lastNodeId == "-1")
                            {
                                nodes.Remove(pNodeName);
                            }
                            else
                            {
                                nodes[pNodeName] = lastNodeId;
                            }
                            // The subtree has been read to its end, so the reader is already on
                            // this element's end; the loop's Read moves on to the next sibling.
                            cmd.Dispose();
                        }
                        break;
                }
            }
        }
    }
}
