/*
 * Imports XML data into SQLite tables using rules read from a rule file, checks XML files against
 * a schema and an optional external checker, and matches rows between two SQLite databases by
 * writing MatchID values. Import loads RecordRule objects with LoadRule and walks the XML nodes.
 * It tests each node path against each rule's path patterns through MatchXPath and inserts one row
 * per matching rule, linking child rows to ancestor rows through KeyNodes, a map from node path to
 * inserted row ID. CheckZTQB and the matching cases of CheckBQByDBConfig read rows from one
 * database, look up counterparts in the other and record matches in MatchID, inside transactions
 * that roll back on an exception. The public ErrString field is shared state: schema validation
 * appends to it, while CheckZTQB and failed imports overwrite it. The small query helpers each
 * open a connection for one statement and close it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Schema;

namespace DALMELIO.Framework
{


    /// <summary>
    /// Holds per-instance state: KeyNodes and the regex cache live as long as the instance, so
    /// repeated Import calls on one instance share the path-to-ID map and the compiled patterns.
    /// </summary>
    public class XmlImportService
    {
        /// <summary>
        /// XML导入规则处理参数
        /// </summary>
        public class RecordRule
        {
            /// <summary>
            /// Target table for every row this rule produces; Import wraps it in double quotes in
            /// the insert statement, so it is used exactly as written in the rule file.
            /// </summary>
            public string TableName
            {
                get;
                set;
            }
            /// <summary>
            /// Column mappings evaluated for each matching node; entries whose SourceExprType is
            /// neither 'Attribute' nor 'Const' contribute no column.
            /// </summary>
            public List<FieldRule> FieldRules
            {
                get;
                set;
            } = new List<FieldRule>();
            /// <summary>
            /// Parent links; each one that resolves adds a column holding the row ID inserted
            /// earlier for an ancestor node, and one that does not resolve adds no column at all.
            /// </summary>
            public List<ForeignKeyRule> ForeignKeyRules
            {
                get;
                set;
            } = new List<ForeignKeyRule>();
            /// <summary>
            /// Path patterns in which '//' stands for any run of intermediate segments; a node
            /// matches the rule when any one of them matches its full path.
            /// </summary>
            public List<string> XPaths
            {
                get;
                set;
            } = new List<string>();
        }

        /// <summary>
        /// One column mapping: FieldName names the column, and Source is either an attribute name
        /// to read from the node or a literal value, depending on SourceExprType.
        /// </summary>
        public class FieldRule
        {
            /// <summary>
            /// Used as a column name wrapped in single quotes in the insert; two mappings in one
            /// RecordRule with the same FieldName make the per-node dictionary Add throw and abort
            /// the whole import.
            /// </summary>
            public string FieldName
            {
                get;
                set;
            }
            /// <summary>
            /// Attribute name when SourceExprType is 'Attribute', literal text when it is 'Const';
            /// an empty result becomes SQL null in either case.
            /// </summary>
            public string Source
            {
                get;
                set;
            }
            /// <summary>
            /// Compared case-sensitively with 'Attribute' and 'Const'; an absent attribute in the
            /// rule file leaves it empty, and any other value makes Import skip the mapping.
            /// </summary>
            public string SourceExprType
            {
                get;
                set;
            }
        }
        /// <summary>
        /// Links an inserted row to the row created for one of its ancestor nodes.
        /// </summary>
        public class ForeignKeyRule
        {
            /// <summary>
            /// Column that receives the ancestor's inserted row ID, written as a quoted string
            /// literal.
            /// </summary>
            public string ForeignKeyFieldName
            {
                get;
                set;
            }
            /// <summary>
            /// Semicolon-separated candidate ancestor element names, tried left to right; the first
            /// one that resolves to a path already in KeyNodes supplies the value.
            /// </summary>
            public string AncestorNodeName
            {
                get;
                set;
            }
        }

        /// <summary>
        /// 错误信息生成
        /// </summary>
        public string ErrString;

        #region 匹配 XPath 表达式，替换双斜线加方括号的执行效率，3000条记录可以快10余秒，有点东西

        /// <summary>
        /// Xpath匹配，限定只能是双斜杠和*
        /// </summary>
        /// <param name="simpleXPath"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        private bool MatchXPath(string simpleXPath, string source)
        {
            // Each '//' in the rule pattern becomes '/(.+)?', so '/a//b' turns into '/a/(.+)?/b':
            // '/a/x/y/b' matches with 'x/y' in the group, while '/a/b' does not, because both
            // slashes around the group remain. Every other character keeps its regular-expression
            // meaning.
            source = source.Replace("//", "/(.+)?"); // "/sln/单项工程清单/{sxid}/单位工程清单/{dwid}/RCJsConsum"
            Regex r = null;
            // Regexes are cached under the converted pattern, so each distinct pattern is compiled
            // once per instance even though Import calls this for every node and every rule path.
            if (__staticRegexs.ContainsKey(source))
            {
                r = __staticRegexs[source];
            }
            else
            {
                // Built without RegexOptions, so matching is case-sensitive and culture defaults
                // apply.
                r = new Regex(source); //"/C1EResult//*///  "/sln/单项工程清单/{sxid}/单位工程清单/{dwid}/RCJsConsum"
                __staticRegexs.Add(source, r);
            }
            // The pattern is not anchored, so Match returns the first match found from the left,
            // which may start after position zero.
            var match = r.Match(simpleXPath);  //"/C1EResult/Areas/WTcQdSingleQdRoot/SubDatas/WTcQdSingleQd/SubDatas/WTcQdUnitQd/SubDatas/WTcQdSectionItemQds/WTcQdSectionItemQd[2]/SubDatas/WTcQdBillRcjBases/WTcQdBillRcjBas  "/sys/单项工程清单/单位工程清单/RCJsConsum"
            // The path counts as matched only if that first match spans the whole path string; a
            // match that covers only a prefix or an inner section returns false.
            if (match.Success && simpleXPath.CompareTo(match.Groups[0].Value) == 0)
            {
                return true;
            }
            return false;
        }

        #endregion


        /// <summary>
        /// Maps a node's SimpleXPath to the row ID inserted for it, so later descendant nodes can
        /// fill foreign-key columns; a later node with the same path replaces the entry, and this
        /// class never clears it.
        /// </summary>
        private Dictionary<string, int> KeyNodes = new Dictionary<string, int>();

        /// <summary>
        /// 检查XML文件是否合法
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="schema"></param>
        /// <returns></returns>
        public bool CheckXmlValidate(string xml, string schema, ref string errMsg)
        {
            // Returns false with errMsg untouched when either file is missing; ErrString is reset
            // only after this check, so in that case it keeps whatever an earlier call left in it.
            if (!File.Exists(xml) || !File.Exists(schema)) return false;
            // ValidationEventCallBack appends to ErrString, so it must be emptied before
            // validation or messages from an earlier call would make this call fail.
            ErrString = string.Empty;
            XmlReader reader = null;
            try
            {
                try
                {
                    // 创建XML验证用的Schema对象
                    XmlSchemaSet schemas = new XmlSchemaSet();
                    //弹出格式化文件的程序，显示检查结果
                    string strQDCheck = Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir, @"示范文本\获取签章信息程序\QDCheckerTool.exe");
                    // The external checker is optional: when its program is absent under the
                    // current solution's work directory, only schema validation runs.
                    if (File.Exists(strQDCheck))
                    {
                        //弹出清单检查工具，传入获取清单的路径
                        using (Process ps = System.Diagnostics.Process.Start(strQDCheck, "\"" + xml + "\""))
                        {
                            // Blocks until the checker exits, so the result file is read only
                            // after the checker has finished.
                            ps.WaitForExit();
                        }
                        //检查结果文件路径
                        string strQDResult = Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir, @"示范文本\获取签章信息程序\Result.txt");
                        // A missing result file is not an error; validation continues with the
                        // schema.
                        if (File.Exists(strQDResult))
                        {
                            string strResult = File.ReadAllText(strQDResult);
                            // Any occurrence of the lowercase substring 'false' anywhere in the
                            // result text rejects the file before schema validation runs.
                            if (strResult.Contains("false"))
                            {
                                errMsg = "文件格式错误，无法导入";
                                return false;
                            }
                        }
                    }

                    // A null namespace argument makes the schema set use the target namespace
                    // declared inside the schema file; loading happens here, before any reader
                    // over the XML exists.
                    schemas.Add(null, schema);
                    // 获取并校验XML文件
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.CheckCharacters = false;  //xml加密后再解密时, 格式化报错
                    // With a handler attached, schema warnings and errors are routed to
                    // ValidationEventCallBack instead of being thrown, so they accumulate in
                    // ErrString rather than stopping the read.
                    settings.ValidationEventHandler += new ValidationEventHandler(ValidationEventCallBack);
                    settings.ValidationType = ValidationType.Schema;
                    settings.Schemas = schemas;
                    // reader is assigned here so the finally block can close it on every path that
                    // gets past this line.
                    reader = XmlReader.Create(xml, settings);

                    //遍历节点，验证文档合法性
                    try
                    {
                        while (reader.Read()) ;
                    }
                    catch (XmlException)
                    {
                        // Malformed XML, as opposed to schema violations, stops the read with
                        // XmlException and gets a fixed message; ErrString is not copied to errMsg
                        // in this case.
                        errMsg = "文件格式错误，无法导入";
                        return false;
                    }
                    // errMsg receives every collected message, warnings included.
                    errMsg = ErrString;
                    // Only a completely empty message string counts as valid, so a file that
                    // produced nothing but warnings still returns false.
                    if (ErrString.ToString() == string.Empty)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                }
                catch (XmlException XmlX)
                {
                    // Reached for an XmlException thrown outside the read loop, such as while
                    // loading the schema; the message goes only to the console, errMsg keeps its
                    // previous value and execution falls through to return false. Other exception
                    // types propagate to the caller after the finally block.
                    Console.WriteLine(XmlX.Message);
                }
            }
            finally
            {
                if (reader != null)
                {
                    // Closing here releases the XML file whether validation returned true,
                    // returned false or threw.
                    reader.Close();
                }
            }
            // Only the console-logged XmlException path arrives here.
            return false;
        }


        /// <summary>
        /// Xml文档校验回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ValidationEventCallBack(object sender, ValidationEventArgs e)
        {
            // Warnings get a success-plus-warning prefix and errors get 'Err:'; both are appended
            // with no separator, so several messages run together in one string.
            if (e.Severity == XmlSeverityType.Warning)
            {
                ErrString += "验证成功!警告：" + e.Message;
            }
            else
            {
                ErrString += "Err:" + e.Message;
            }
        }

        /// <summary>
        /// 按单位工程ID、编码、名称查询的参数
        /// </summary>
        private static SQLiteParameter[] CodeNameParameters(object unitId, DataRow row)
        {
            // Values are appended to an empty string, so a null ID and DBNull cells become '' and
            // the lookup compares against empty text rather than SQL NULL.
            return new SQLiteParameter[]
            {
                new SQLiteParameter("@unitId", unitId + ""),
                new SQLiteParameter("@code", row["编码"] + ""),
                new SQLiteParameter("@name", row["名称"] + "")
            };
        }

        /// <summary>
        /// 执行带参数的更新语句
        /// </summary>
        private static int ExecuteUpdate(SQLiteConnection conn, string sql, params SQLiteParameter[] parameters)
        {
            // Runs one statement on the given connection and returns the affected-row count;
            // callers treat a count of at least one as success.
            using (var cmd = new SQLiteCommand(sql, conn))
            {
                cmd.Parameters.AddRange(parameters);
                return cmd.ExecuteNonQuery();
            }
        }

        public void CheckZTQB(string ZBDB, string TBDB)
        {
            // Both connections stay open for the whole method and are closed only in the finally
            // block at the end.
            SQLiteConnection tbconn = SQLiteHelper.ConnectToDatabase(TBDB);
            SQLiteConnection zbconn = SQLiteHelper.ConnectToDatabase(ZBDB);
            // Ordering by PID then ID processes rows grouped by parent; each row is matched on its
            // own, so the order only decides which message is left in ErrString.
            string sql = "select * from 标段结构 order by PID, ID";
            DataTable tb = SQLiteHelper.ExecuteQuery(tbconn, sql, null);
            int result = 0;
            // Each database gets a transaction; all MatchID writes stay inside them until the
            // commits after the loop or the rollbacks in the catch block.
            var trant = tbconn.BeginTransaction();
            var tranz = zbconn.BeginTransaction();
            try
            {
                // The foreach captures tb.Rows once; tb is reassigned to child-table results
                // further down, but the loop keeps walking the 标段结构 rows it started with.
                foreach (DataRow row in tb.Rows)
                {
                    // Matching is by 编码 and 名称 only, across the whole ZB table regardless of
                    // parent or 类型.
                    string sqlz = "select * from 标段结构 where 编码=@code and 名称=@name ";
                    DataTable zb = SQLiteHelper.ExecuteQuery(zbconn, sqlz, new SQLiteParameter[]
                    {
                        new SQLiteParameter("@code", row["编码"] + ""),
                        new SQLiteParameter("@name", row["名称"] + "")
                    });
                    // Zero or several candidates only set ErrString and leave MatchID untouched;
                    // the row then reaches the type check below, which skips its children.
                    if (zb.Rows.Count <= 0)
                    {
                        // ErrString is overwritten, not appended, throughout this method, so after
                        // the loop it holds only the last message set.
                        ErrString = "投标清单中的 " + row["类型"] + " " + row["编码"] + " " + row["名称"] + " 招标清单中不存在！";
                    }
                    else if (zb.Rows.Count > 1)
                    {
                        ErrString = "招标中清单重复！";
                    }
                    else
                    {
                        // The TB row records the ID of its single ZB counterpart.
                        sql = "update 标段结构 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(tbconn, sql, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", row["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }

                        sqlz = "update 标段结构 set MatchID = @matchId where ID = @id ";
                        // On the ZB side MatchID is set to the row's own ID, marking it as
                        // matched; both updates write the same value, so a matched pair shares one
                        // MatchID.
                        result = ExecuteUpdate(zbconn, sqlz, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", zb.Rows[0]["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }
                    }

                    // Child tables are matched only for rows whose 类型 is '单位工程' and that found
                    // exactly one counterpart, because every child lookup needs that counterpart's
                    // ID.
                    if ((row["类型"] + "") != "单位工程" || zb.Rows.Count != 1)
                        continue;
                    // Captured before zb is reused for the child-table lookups; every child query
                    // below scopes the ZB side to this unit ID while the TB side uses row["ID"].
                    object zbUnitId = zb.Rows[0]["ID"];


                    #region 771/981
                    //机械 sb/clj/zcgljbf/zcgljbfhj  
                    sql = "select * from 人材机 where 单位工程ID = @unitId ";
                    // Loads every 人材机 row of this TB unit; an empty result skips the whole block.
                    tb = SQLiteHelper.ExecuteQuery(tbconn, sql, new SQLiteParameter[] { new SQLiteParameter("@unitId", row["ID"] + "") });
                    foreach (DataRow rowg in tb.Rows)
                    {
                        // 人材机 rows must agree on 编码, 名称, 规格型号, 单位 and 数量, while every later table
                        // matches on 编码 and 名称 only.
                        sqlz = "select * from 人材机 where 单位工程ID = @unitId and 编码 = @code"
                        + " and 名称 = @name and 规格型号 = @spec"
                        + " and 单位 = @unit and 数量 = @qty ";
                        // Values go through '+ ""' like CodeNameParameters, so null cells are
                        // compared as empty strings.
                        zb = SQLiteHelper.ExecuteQuery(zbconn, sqlz, new SQLiteParameter[]
                        {
                            new SQLiteParameter("@unitId", zbUnitId + ""),
                            new SQLiteParameter("@code", rowg["编码"] + ""),
                            new SQLiteParameter("@name", rowg["名称"] + ""),
                            new SQLiteParameter("@spec", rowg["规格型号"] + ""),
                            new SQLiteParameter("@unit", rowg["单位"] + ""),
                            new SQLiteParameter("@qty", rowg["数量"] + "")
                        });
                        // A missing or ambiguous 人材机 match skips both updates for that row only;
                        // the remaining rows and tables are still processed.
                        if (zb.Rows.Count <= 0)
                        {
                            ErrString = "投标清单中的人材机 " + rowg["编码"] + " " + rowg["名称"] + " " + rowg["规格型号"] + " " + rowg["单位"] + " " + rowg["数量"] + " 招标清单中不存在！";
                            continue;
                        }

                        if (zb.Rows.Count > 1)
                        {
                            ErrString = "招标中清单重复！";
                            continue;
                        }

                        // Same two-sided write as for 标段结构: the TB row gets the ZB ID, and the ZB
                        // row gets its own ID.
                        sql = "update 人材机 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(tbconn, sql, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", rowg["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }

                        sqlz = "update 人材机 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(zbconn, sqlz, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", zb.Rows[0]["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }


                    }

                    //其它 sb/qtxm/subdatas/single
                    sql = "select * from 其它项目 where 单位工程ID = @unitId ";
                    // 其它项目 and every table after it use CodeNameParameters, which binds @unitId to
                    // the ZB unit's ID captured above.
                    tb = SQLiteHelper.ExecuteQuery(tbconn, sql, new SQLiteParameter[] { new SQLiteParameter("@unitId", row["ID"] + "") });
                    foreach (DataRow rowg in tb.Rows)
                    {
                        sqlz = "select * from 其它项目 where 单位工程ID = @unitId and 编码 = @code"
                        + " and 名称 = @name ";
                        zb = SQLiteHelper.ExecuteQuery(zbconn, sqlz, CodeNameParameters(zbUnitId, rowg));
                        if (zb.Rows.Count <= 0)
                        {
                            ErrString = "投标清单中的其它项目 " + row["编码"] + " " + row["名称"] + " 招标清单中不存在！";
                            continue;
                        }

                        if (zb.Rows.Count > 1)
                        {
                            ErrString = "招标中清单重复！";
                            continue;
                        }

                        sql = "update 其它项目 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(tbconn, sql, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", rowg["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }

                        sqlz = "update 其它项目 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(zbconn, sqlz, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", zb.Rows[0]["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }


                    }

                    //分部分项标题 sb/fb/subdatas/pd  gc/unitprjqd/subdatas/prjtr  gc/PrjExQuotePrice/wTcQdUnitPrj/WTcQdUnitPrjTrs/WTcQdUnitPrjTr
                    sql = "select * from 分部分项标题 where 单位工程ID = @unitId ";
                    // 分部分项标题 rows are matched within the unit on 编码 and 名称; two ZB titles sharing
                    // both values count as a duplicate and leave the TB row unmatched.
                    tb = SQLiteHelper.ExecuteQuery(tbconn, sql, new SQLiteParameter[] { new SQLiteParameter("@unitId", row["ID"] + "") });
                    foreach (DataRow rowg in tb.Rows)
                    {
                        sqlz = "select * from 分部分项标题 where 单位工程ID = @unitId and 编码 = @code"
                        + " and 名称 = @name ";
                        zb = SQLiteHelper.ExecuteQuery(zbconn, sqlz, CodeNameParameters(zbUnitId, rowg));
                        if (zb.Rows.Count <= 0)
                        {
                            ErrString = "投标清单中的分部分项标题 " + row["编码"] + " " + row["名称"] + " 招标清单中不存在！";
                            continue;
                        }

                        if (zb.Rows.Count > 1)
                        {
                            ErrString = "招标中清单重复！";
                            continue;
                        }

                        sql = "update 分部分项标题 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(tbconn, sql, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", rowg["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }

                        sqlz = "update 分部分项标题 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(zbconn, sqlz, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", zb.Rows[0]["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }


                    }

                    //分部分项清单
                    sql = "select * from 分部分项清单 where 单位工程ID = @unitId ";
                    // Each table runs one select plus up to two updates per TB row, all on
                    // connections with open transactions, so other connections see none of these
                    // writes before the commits at the end.
                    tb = SQLiteHelper.ExecuteQuery(tbconn, sql, new SQLiteParameter[] { new SQLiteParameter("@unitId", row["ID"] + "") });
                    foreach (DataRow rowg in tb.Rows)
                    {
                        sqlz = "select * from 分部分项清单 where 单位工程ID = @unitId and 编码 = @code"
                        + " and 名称 = @name ";
                        zb = SQLiteHelper.ExecuteQuery(zbconn, sqlz, CodeNameParameters(zbUnitId, rowg));
                        if (zb.Rows.Count <= 0)
                        {
                            ErrString = "投标清单中的分部分项清单 " + row["编码"] + " " + row["名称"] + " 招标清单中不存在！";
                            continue;
                        }

                        if (zb.Rows.Count > 1)
                        {
                            ErrString = "招标中清单重复！";
                            continue;
                        }

                        sql = "update 分部分项清单 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(tbconn, sql, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", rowg["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }

                        sqlz = "update 分部分项清单 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(zbconn, sqlz, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", zb.Rows[0]["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }


                    }

                    //分部分项清单子目
                    sql = "select * from 分部分项清单子目 where 单位工程ID = @unitId ";
                    // 分部分项清单子目 is matched on unit, 编码 and 名称, not on its parent item, so identical
                    // sub-items under different items of one ZB unit show up as duplicates.
                    tb = SQLiteHelper.ExecuteQuery(tbconn, sql, new SQLiteParameter[] { new SQLiteParameter("@unitId", row["ID"] + "") });
                    foreach (DataRow rowg in tb.Rows)
                    {
                        sqlz = "select * from 分部分项清单子目 where 单位工程ID = @unitId and 编码 = @code"
                        + " and 名称 = @name ";
                        zb = SQLiteHelper.ExecuteQuery(zbconn, sqlz, CodeNameParameters(zbUnitId, rowg));
                        if (zb.Rows.Count <= 0)
                        {
                            ErrString = "投标清单中的分部分项清单子目 " + row["编码"] + " " + row["名称"] + " 招标清单中不存在！";
                            continue;
                        }

                        if (zb.Rows.Count > 1)
                        {
                            ErrString = "招标中清单重复！";
                            continue;
                        }

                        sql = "update 分部分项清单子目 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(tbconn, sql, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", rowg["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }

                        sqlz = "update 分部分项清单子目 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(zbconn, sqlz, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", zb.Rows[0]["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }


                    }

                    //分部分项清单人材机
                    sql = "select * from 分部分项清单人材机 where 单位工程ID = @unitId ";
                    // 分部分项清单人材机 is matched on 编码 and 名称 alone, unlike the unit-level 人材机 block
                    // that also compares 规格型号, 单位 and 数量.
                    tb = SQLiteHelper.ExecuteQuery(tbconn, sql, new SQLiteParameter[] { new SQLiteParameter("@unitId", row["ID"] + "") });
                    foreach (DataRow rowg in tb.Rows)
                    {
                        sqlz = "select * from 分部分项清单人材机 where 单位工程ID = @unitId and 编码 = @code"
                        + " and 名称 = @name ";
                        zb = SQLiteHelper.ExecuteQuery(zbconn, sqlz, CodeNameParameters(zbUnitId, rowg));
                        if (zb.Rows.Count <= 0)
                        {
                            ErrString = "投标清单中的分部分项清单人材机 " + row["编码"] + " " + row["名称"] + " 招标清单中不存在！";
                            continue;
                        }

                        if (zb.Rows.Count > 1)
                        {
                            ErrString = "招标中清单重复！";
                            continue;
                        }

                        sql = "update 分部分项清单人材机 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(tbconn, sql, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", rowg["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }

                        sqlz = "update 分部分项清单人材机 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(zbconn, sqlz, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", zb.Rows[0]["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }


                    }

                    //措施项目标题 sb/QDSinglePrj/sublist/CSfb/subdatas/pd CSFBItem/WCSQdCsHierarchy/SubDatas/WCSQdCsPrjFbQd/SubDatas/WCSQdCsPrjFbGroups
                    sql = "select * from 措施项目标题 where 单位工程ID = @unitId ";
                    // The 措施项目 blocks from here on follow the same pattern as the 分部分项 blocks
                    // above, title, item, sub-item and resource table in turn.
                    tb = SQLiteHelper.ExecuteQuery(tbconn, sql, new SQLiteParameter[] { new SQLiteParameter("@unitId", row["ID"] + "") });
                    foreach (DataRow rowg in tb.Rows)
                    {
                        sqlz = "select * from 措施项目标题 where 单位工程ID = @unitId and 编码 = @code"
                        + " and 名称 = @name ";
                        zb = SQLiteHelper.ExecuteQuery(zbconn, sqlz, CodeNameParameters(zbUnitId, rowg));
                        if (zb.Rows.Count <= 0)
                        {
                            ErrString = "投标清单中的措施项目标题 " + row["编码"] + " " + row["名称"] + " 招标清单中不存在！";
                            continue;
                        }

                        if (zb.Rows.Count > 1)
                        {
                            ErrString = "招标中清单重复！";
                            continue;
                        }

                        sql = "update 措施项目标题 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(tbconn, sql, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", rowg["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }

                        sqlz = "update 措施项目标题 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(zbconn, sqlz, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", zb.Rows[0]["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }


                    }

                    //措施项目清单
                    sql = "select * from 措施项目清单 where 单位工程ID = @unitId ";
                    // A TB 措施项目清单 row whose counterpart appears twice in the ZB unit keeps
                    // whatever MatchID it already had, since both updates are skipped.
                    tb = SQLiteHelper.ExecuteQuery(tbconn, sql, new SQLiteParameter[] { new SQLiteParameter("@unitId", row["ID"] + "") });
                    foreach (DataRow rowg in tb.Rows)
                    {
                        sqlz = "select * from 措施项目清单 where 单位工程ID = @unitId and 编码 = @code"
                        + " and 名称 = @name ";
                        zb = SQLiteHelper.ExecuteQuery(zbconn, sqlz, CodeNameParameters(zbUnitId, rowg));
                        if (zb.Rows.Count <= 0)
                        {
                            ErrString = "投标清单中的措施项目清单 " + row["编码"] + " " + row["名称"] + " 招标清单中不存在！";
                            continue;
                        }

                        if (zb.Rows.Count > 1)
                        {
                            ErrString = "招标中清单重复！";
                            continue;
                        }

                        sql = "update 措施项目清单 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(tbconn, sql, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", rowg["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }

                        sqlz = "update 措施项目清单 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(zbconn, sqlz, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", zb.Rows[0]["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }


                    }

                    //措施项目清单子目
                    sql = "select * from 措施项目清单子目 where 单位工程ID = @unitId ";
                    // An exception from any query in these blocks, such as one for a missing
                    // table, rolls back every MatchID written so far in both databases.
                    tb = SQLiteHelper.ExecuteQuery(tbconn, sql, new SQLiteParameter[] { new SQLiteParameter("@unitId", row["ID"] + "") });
                    foreach (DataRow rowg in tb.Rows)
                    {
                        sqlz = "select * from 措施项目清单子目 where 单位工程ID = @unitId and 编码 = @code"
                        + " and 名称 = @name ";
                        zb = SQLiteHelper.ExecuteQuery(zbconn, sqlz, CodeNameParameters(zbUnitId, rowg));
                        if (zb.Rows.Count <= 0)
                        {
                            ErrString = "投标清单中的措施项目清单子目 " + row["编码"] + " " + row["名称"] + " 招标清单中不存在！";
                            continue;
                        }

                        if (zb.Rows.Count > 1)
                        {
                            ErrString = "招标中清单重复！";
                            continue;
                        }

                        sql = "update 措施项目清单子目 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(tbconn, sql, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", rowg["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }

                        sqlz = "update 措施项目清单子目 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(zbconn, sqlz, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", zb.Rows[0]["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }


                    }

                    //措施项目清单人材机
                    sql = "select * from 措施项目清单人材机 where 单位工程ID = @unitId ";
                    // Each iteration builds a new parameter array, so no SQLiteParameter object is
                    // shared between commands.
                    tb = SQLiteHelper.ExecuteQuery(tbconn, sql, new SQLiteParameter[] { new SQLiteParameter("@unitId", row["ID"] + "") });
                    foreach (DataRow rowg in tb.Rows)
                    {
                        sqlz = "select * from 措施项目清单人材机 where 单位工程ID = @unitId and 编码 = @code"
                        + " and 名称 = @name ";
                        zb = SQLiteHelper.ExecuteQuery(zbconn, sqlz, CodeNameParameters(zbUnitId, rowg));
                        if (zb.Rows.Count <= 0)
                        {
                            ErrString = "投标清单中的措施项目清单人材机 " + row["编码"] + " " + row["名称"] + " 招标清单中不存在！";
                            continue;
                        }

                        if (zb.Rows.Count > 1)
                        {
                            ErrString = "招标中清单重复！";
                            continue;
                        }

                        sql = "update 措施项目清单人材机 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(tbconn, sql, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", rowg["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }

                        sqlz = "update 措施项目清单人材机 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(zbconn, sqlz, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", zb.Rows[0]["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }


                    }

                    //暂估材料 sb/zgcl/zgcl/subdatas/single zgClByTr gc/ForeSeeMaters/wTcQdForeSeeMater  
                    sql = "select * from 暂估材料 where 单位工程ID = @unitId ";
                    // A TB 暂估材料 row with an empty 编码 matches only ZB rows whose 编码 is the empty
                    // string, since the value is bound as '' rather than NULL.
                    tb = SQLiteHelper.ExecuteQuery(tbconn, sql, new SQLiteParameter[] { new SQLiteParameter("@unitId", row["ID"] + "") });
                    foreach (DataRow rowg in tb.Rows)
                    {
                        sqlz = "select * from 暂估材料 where 单位工程ID = @unitId and 编码 = @code"
                        + " and 名称 = @name ";
                        zb = SQLiteHelper.ExecuteQuery(zbconn, sqlz, CodeNameParameters(zbUnitId, rowg));
                        if (zb.Rows.Count <= 0)
                        {
                            ErrString = "投标清单中的暂估材料 " + row["编码"] + " " + row["名称"] + " 招标清单中不存在！";
                            continue;
                        }

                        if (zb.Rows.Count > 1)
                        {
                            ErrString = "招标中清单重复！";
                            continue;
                        }

                        sql = "update 暂估材料 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(tbconn, sql, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", rowg["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }

                        sqlz = "update 暂估材料 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(zbconn, sqlz, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", zb.Rows[0]["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }


                    }

                    //暂列金额 sb/zlje/zlhj/subdatas/single zlje/subdatas/ProvisionalCost wTcQdProvisionalCost 
                    sql = "select * from 暂列金额 where 单位工程ID = @unitId ";
                    // The update count only chooses a message; a zero count neither stops the loop
                    // nor rolls anything back.
                    tb = SQLiteHelper.ExecuteQuery(tbconn, sql, new SQLiteParameter[] { new SQLiteParameter("@unitId", row["ID"] + "") });
                    foreach (DataRow rowg in tb.Rows)
                    {
                        sqlz = "select * from 暂列金额 where 单位工程ID = @unitId and 编码 = @code"
                        + " and 名称 = @name ";
                        zb = SQLiteHelper.ExecuteQuery(zbconn, sqlz, CodeNameParameters(zbUnitId, rowg));
                        if (zb.Rows.Count <= 0)
                        {
                            ErrString = "投标清单中的暂列金额 " + row["编码"] + " " + row["名称"] + " 招标清单中不存在！";
                            continue;
                        }

                        if (zb.Rows.Count > 1)
                        {
                            ErrString = "招标中清单重复！";
                            continue;
                        }

                        sql = "update 暂列金额 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(tbconn, sql, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", rowg["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }

                        sqlz = "update 暂列金额 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(zbconn, sqlz, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", zb.Rows[0]["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }


                    }

                    //甲方评标材料 //sb/jfpbclj/jfpbclj/subdatas/single   pbFactorGroup/subdatas/pbFactor  wTcQdPbFactor
                    sql = "select * from 甲方评标材料 where 单位工程ID = @unitId ";
                    // 甲方评标材料 rows are paired inside the matched unit exactly like the tables
                    // before it.
                    tb = SQLiteHelper.ExecuteQuery(tbconn, sql, new SQLiteParameter[] { new SQLiteParameter("@unitId", row["ID"] + "") });
                    foreach (DataRow rowg in tb.Rows)
                    {
                        sqlz = "select * from 甲方评标材料 where 单位工程ID = @unitId and 编码 = @code"
                        + " and 名称 = @name ";
                        zb = SQLiteHelper.ExecuteQuery(zbconn, sqlz, CodeNameParameters(zbUnitId, rowg));
                        if (zb.Rows.Count <= 0)
                        {
                            ErrString = "投标清单中的甲方评标材料 " + row["编码"] + " " + row["名称"] + " 招标清单中不存在！";
                            continue;
                        }

                        if (zb.Rows.Count > 1)
                        {
                            ErrString = "招标中清单重复！";
                            continue;
                        }

                        sql = "update 甲方评标材料 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(tbconn, sql, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", rowg["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }

                        sqlz = "update 甲方评标材料 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(zbconn, sqlz, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", zb.Rows[0]["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }


                    }

                    //计日工标题 sb/jrg/jrg/subdatas/pd  DayWorkClasses/subdatas/DayWorkType  wTcQdDayWorkType
                    sql = "select * from 计日工标题 where 单位工程ID = @unitId ";
                    // 计日工标题 and 计日工 are separate tables, so a title and an entry sharing 编码 and 名称
                    // never compete as duplicates.
                    tb = SQLiteHelper.ExecuteQuery(tbconn, sql, new SQLiteParameter[] { new SQLiteParameter("@unitId", row["ID"] + "") });
                    foreach (DataRow rowg in tb.Rows)
                    {
                        sqlz = "select * from 计日工标题 where 单位工程ID = @unitId and 编码 = @code"
                        + " and 名称 = @name ";
                        zb = SQLiteHelper.ExecuteQuery(zbconn, sqlz, CodeNameParameters(zbUnitId, rowg));
                        if (zb.Rows.Count <= 0)
                        {
                            ErrString = "投标清单中的计日工标题 " + row["编码"] + " " + row["名称"] + " 招标清单中不存在！";
                            continue;
                        }

                        if (zb.Rows.Count > 1)
                        {
                            ErrString = "招标中清单重复！";
                            continue;
                        }

                        sql = "update 计日工标题 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(tbconn, sql, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", rowg["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }

                        sqlz = "update 计日工标题 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(zbconn, sqlz, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", zb.Rows[0]["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }


                    }

                    //计日工 sb/jrg/jrg/subdatas/pd gc/DayWorks/wTcQdDayWork
                    sql = "select * from 计日工 where 单位工程ID = @unitId ";
                    tb = SQLiteHelper.ExecuteQuery(tbconn, sql, new SQLiteParameter[] { new SQLiteParameter("@unitId", row["ID"] + "") });
                    foreach (DataRow rowg in tb.Rows)
                    {
                        sqlz = "select * from 计日工 where 单位工程ID = @unitId and 编码 = @code"
                        + " and 名称 = @name ";
                        zb = SQLiteHelper.ExecuteQuery(zbconn, sqlz, CodeNameParameters(zbUnitId, rowg));
                        if (zb.Rows.Count <= 0)
                        {
                            ErrString = "投标清单中的计日工 " + row["编码"] + " " + row["名称"] + " 招标清单中不存在！";
                            continue;
                        }

                        if (zb.Rows.Count > 1)
                        {
                            ErrString = "招标中清单重复！";
                            continue;
                        }

                        sql = "update 计日工 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(tbconn, sql, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", rowg["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }

                        sqlz = "update 计日工 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(zbconn, sqlz, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", zb.Rows[0]["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }


                    }

                    //设备及价格 sb/sbjjjg/sbjjjg/subdatas/single gc/MachinePrices/wTcQdMachinePrice 
                    sql = "select * from 设备及价格 where 单位工程ID = @unitId ";
                    // 设备及价格 rows are paired inside the matched unit on 编码 and 名称 as well.
                    tb = SQLiteHelper.ExecuteQuery(tbconn, sql, new SQLiteParameter[] { new SQLiteParameter("@unitId", row["ID"] + "") });
                    foreach (DataRow rowg in tb.Rows)
                    {
                        sqlz = "select * from 设备及价格 where 单位工程ID = @unitId and 编码 = @code"
                        + " and 名称 = @name ";
                        zb = SQLiteHelper.ExecuteQuery(zbconn, sqlz, CodeNameParameters(zbUnitId, rowg));
                        if (zb.Rows.Count <= 0)
                        {
                            ErrString = "投标清单中的设备及价格 " + row["编码"] + " " + row["名称"] + " 招标清单中不存在！";
                            continue;
                        }

                        if (zb.Rows.Count > 1)
                        {
                            ErrString = "招标中清单重复！";
                            continue;
                        }

                        sql = "update 设备及价格 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(tbconn, sql, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", rowg["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }

                        sqlz = "update 设备及价格 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(zbconn, sqlz, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", zb.Rows[0]["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }


                    }

                    //费用汇总表 gc/TotalSumTb
                    sql = "select * from 费用汇总表 where 单位工程ID = @unitId ";
                    // 费用汇总表 is the last table; after it the outer loop moves on to the next 标段结构
                    // row.
                    tb = SQLiteHelper.ExecuteQuery(tbconn, sql, new SQLiteParameter[] { new SQLiteParameter("@unitId", row["ID"] + "") });
                    foreach (DataRow rowg in tb.Rows)
                    {
                        sqlz = "select * from 费用汇总表 where 单位工程ID = @unitId and 编码 = @code"
                        + " and 名称 = @name ";
                        zb = SQLiteHelper.ExecuteQuery(zbconn, sqlz, CodeNameParameters(zbUnitId, rowg));
                        if (zb.Rows.Count <= 0)
                        {
                            ErrString = "投标清单中的费用汇总表 " + row["编码"] + " " + row["名称"] + " 招标清单中不存在！";
                            continue;
                        }

                        if (zb.Rows.Count > 1)
                        {
                            ErrString = "招标中清单重复！";
                            continue;
                        }

                        sql = "update 费用汇总表 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(tbconn, sql, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", rowg["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }

                        sqlz = "update 费用汇总表 set MatchID = @matchId where ID = @id ";
                        result = ExecuteUpdate(zbconn, sqlz, new SQLiteParameter("@matchId", zb.Rows[0]["ID"] + ""), new SQLiteParameter("@id", zb.Rows[0]["ID"] + ""));
                        if (result >= 1)
                        {
                            ErrString = "更新成功！";
                        }
                        else
                        {
                            ErrString = "更新失败！";
                        }


                    }
                    #endregion

                }
                // Committed only after every 标段结构 row has been processed; the ZB side commits
                // first.
                tranz.Commit();
                trant.Commit();
            }
            catch (Exception ex)
            {
                // Any exception discards all MatchID changes in both databases and leaves the
                // exception message in ErrString; nothing is rethrown.
                ErrString = ex.Message;
                tranz.Rollback();
                trant.Rollback();
            }
            finally
            {
                // Connections are closed and disposed on every path, after the commit or rollback
                // above.
                zbconn?.Close();
                tbconn?.Close();
                zbconn?.Dispose();
                tbconn?.Dispose();
            }

        }

        /// <summary>
        /// 将指定数据导入数据库
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="rulesfile"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public bool Import(string filename, string rulesfile, string db)
        {
            // LoadRule runs outside the try, so a malformed rules file throws to the caller, while
            // a missing one yields no rules and a false return without opening the database.
            var rules = LoadRule(rulesfile);
            if (rules.Count > 0)
            {
                SQLiteConnection conn = SQLiteHelper.ConnectToDatabase(db);
                // One transaction covers the whole file: either every inserted row is committed
                // or, on any exception, none are.
                var tran = (SQLiteTransaction)conn.BeginTransaction();
                XmlTextReader reader = new XmlTextReader(filename);
                // With no resolver, external resources referenced by the document, such as an
                // external DTD, are not fetched.
                reader.XmlResolver = null;
                try
                {

                    // The callback receives one node at a time with its SimpleXPath; a foreign key
                    // resolves only if the ancestor's row was inserted before the descendant
                    // reaches the callback.
                    XmlReaderHelper.ForEach(reader, (x) =>
                    {
                        // Rules are tried in rule-file order and all of them are checked, so one
                        // node can produce rows in several tables.
                        foreach (var rule in rules)
                        {
                            foreach (var rulexpath in rule.XPaths)
                            {
                                // The first matching path of a rule produces the insert; the break
                                // below leaves only this rule's path loop, not the rule loop.
                                if (MatchXPath(x.SimpleXPath, rulexpath))
                                {
                                    // Keys are column names in single quotes and values are ready
                                    // SQL literals, built afresh for each matching rule.
                                    Dictionary<String, String> kv = new Dictionary<String, String>();
                                    foreach (var fieldRule in rule.FieldRules)
                                    {
                                        if (fieldRule.SourceExprType.Equals("Attribute"))
                                        {
                                            string value = x.GetAttribute(fieldRule.Source);
                                            // Empty or absent attributes become the SQL literal
                                            // null; other values are wrapped in single quotes with
                                            // embedded quotes doubled, so a'b becomes 'a''b'.
                                            value = string.IsNullOrEmpty(value) ? "null" : "'" + value.Replace("'", "''") + "'";
                                            kv.Add("'" + fieldRule.FieldName + "'", value);
                                        }
                                        else if (fieldRule.SourceExprType.Equals("Const"))
                                        {
                                            string value = fieldRule.Source;
                                            value = string.IsNullOrEmpty(value) ? "null" : "'" + value.Replace("'", "''") + "'";
                                            // A duplicate column in one rule makes Add throw,
                                            // which aborts the import and rolls back every row.
                                            kv.Add("'" + fieldRule.FieldName + "'", value);
                                        }

                                    }
                                    foreach (var refKey in rule.ForeignKeyRules)
                                    {
                                        // parentPath is the node's path with the trailing '/'+Name
                                        // text trimmed, the starting point of the ancestor search.
                                        string parentPath = x.SimpleXPath.TrimEnd("/" + x.Name, StringComparison.Ordinal);
                                        // Semicolon-separated alternatives are tried left to
                                        // right.
                                        var posName = refKey.AncestorNodeName.Split(';');
                                        foreach (string pos in posName)
                                        {
                                            // Contains is a plain substring test and can pass on
                                            // part of a longer segment name; getRootPath then
                                            // requires an exact segment and returns empty when
                                            // none exists.
                                            if (parentPath.Contains(pos))
                                            {
                                                string rootPath = getRootPath(parentPath, pos);
                                                // If the ancestor path has no inserted row yet, this
                                                // candidate is skipped and the next one is tried; if
                                                // none resolves, the column is simply absent from
                                                // the insert.
                                                if (!string.IsNullOrEmpty(rootPath) && KeyNodes.ContainsKey(rootPath))
                                                {
                                                    // The first resolved candidate wins; break stops
                                                    // trying the remaining names for this foreign key.
                                                    kv.Add("'" + refKey.ForeignKeyFieldName + "'", "'" + KeyNodes[rootPath] + "'");
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    // The table name goes in double quotes; the trailing select
                                    // returns the rowid of this insert on the same connection.
                                    var sql = string.Format("insert into \"{0}\" ({1}) values ({2}); select last_insert_rowid(); ",
                                        rule.TableName, string.Join(",", kv.Keys), string.Join(",", kv.Values));
                                    // ExecuteScalar runs both statements and returns the value of
                                    // last_insert_rowid.
                                    var lastInsertRowId = SQLiteHelper.ExecuteScalar(conn, sql);
                                    // The returned row ID, converted with ToSafeInt, is stored
                                    // under the node's own path so deeper nodes naming this
                                    // element as ancestor can find it.
                                    KeyNodes[x.SimpleXPath] = lastInsertRowId.ToSafeInt(0);
                                    break;
                                }
                            }
                        }
                    });
                    // Reached only if every node was processed without an exception.
                    tran.Commit();
                    return true;
                }
                catch (Exception ex)
                {
                    // Rolls back every row inserted from this file; ErrString gets the exception
                    // message and the method returns false.
                    tran.Rollback();
                    ErrString = ex.Message;
                }
                finally
                {
                    // The reader and the connection are released on every path, after the commit
                    // or rollback.
                    reader.Close();
                    conn?.Close();
                    conn?.Dispose();
                }
            }

            // Also the result when the rules file is missing or defines no RecordRule elements.
            return false;
        }

        /// <summary>
        /// Walks up parentPath one segment at a time and returns the prefix ending in the nearest
        /// segment exactly equal to AncestorNodeName. Example: '/sln/A/B/C' with 'A' drops 'C',
        /// then 'B', and returns '/sln/A'; with 'X' it reaches the empty string and returns ''.
        /// </summary>
        private string getRootPath(string parentPath, string AncestorNodeName)
        {
            string result = string.Empty;
            // lstIndex is computed before the length check; on an empty path it is -1 and is not
            // used.
            int lstIndex = parentPath.LastIndexOf("/");
            if (parentPath.Length > 0)
            {
                string parentName = parentPath.Substring(lstIndex + 1, parentPath.Length - (lstIndex + 1));
                // Here lstIndex + 1 + AncestorNodeName.Length equals the path length, so the
                // result is parentPath itself.
                if (parentName.Equals(AncestorNodeName)) result = parentPath.Substring(0, lstIndex + AncestorNodeName.Length + 1);
                else result = getRootPath(parentPath.Substring(0, lstIndex), AncestorNodeName);
            }
            // Empty when the path runs out without an exact segment match; Import treats that as
            // not found.
            return result;
        }

        /// <summary>
        /// 根据SQL命令查询数据
        /// </summary>
        /// <param name="dbPath"></param>
        /// <param name="sqlCmd"></param>
        /// <returns></returns>
        public DataTable InitDataBySql(string dbPath, string sqlCmd)
        {
            // Starts as an empty table so callers get zero rows when the query throws.
            DataTable dt = new DataTable();
            var conn = SQLiteHelper.ConnectToDatabase(dbPath);
            try
            {
                // Any exception from the query is swallowed; callers cannot tell a failed query
                // from one that returned nothing.
                dt = SQLiteHelper.ExecuteQuery(conn, sqlCmd, null);
            }
            catch (Exception)
            {
            }
            finally
            {
                // Closed in finally whether the query succeeded or not.
                conn?.Close();
                conn?.Dispose();
            }
            return dt;
        }
        /// <summary>
        /// 更新表数据
        /// </summary>
        /// <param name="dbPath"></param>
        /// <param name="sqlCmd"></param>
        /// <returns></returns>
        public bool ExecuteNonQuery(string dbPath, string sqlCmd)
        {
            bool result = false;
            var conn = SQLiteHelper.ConnectToDatabase(dbPath);
            try
            {
                // Success means at least one row changed; a valid statement that changes no rows
                // returns false, which is the difference from updateNonQuery.
                result = SQLiteHelper.ExecuteNonQuery(conn, sqlCmd) >= 1;
                
            }
            catch (Exception)
            {
                // Exceptions are reported only as false; the message is not kept.
                result = false;
            }
            finally
            {
                conn?.Close();
                conn?.Dispose();
            }
            return result;
        }

        /// <summary>
        /// 执行非查询命令
        /// </summary>
        /// <param name="dbPath"></param>
        /// <param name="sqlCmd"></param>
        /// <returns></returns>
        public bool updateNonQuery(string dbPath, string sqlCmd)
        {
            bool result = false;
            var conn = SQLiteHelper.ConnectToDatabase(dbPath);
            try
            {
                // Any non-negative count is success, so an update that matches no rows still
                // returns true; only an exception gives false.
                result = SQLiteHelper.ExecuteNonQuery(conn, sqlCmd) >= 0;

            }
            catch (Exception)
            {
                result = false;
            }
            finally
            {
                conn?.Close();
                conn?.Dispose();
            }
            return result;
        }

        /// <summary>
        /// 检查签名版本信息
        /// </summary>
        /// <param name="dbPath">当次出入的本地数据库路径</param>
        /// <param name="sqlCmd">一般用于查询版本号数据</param>
        /// <returns></returns>
        public string ExecuteQueryData(string dbPath, string sqlCmd)
        {
            // Stays empty when the query returns no rows or throws.
            string VersionData = "";
            var conn = SQLiteHelper.ConnectToDatabase(dbPath);
            try
            {
                DataTable dt = SQLiteHelper.ExecuteQuery(conn, sqlCmd, null);
                if (dt.Rows.Count > 0)
                {
                    var row = dt.Rows[0];
                    // Only the first column of the first row is read; a DBNull cell yields an
                    // empty string.
                    VersionData = row[0].ToString();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                conn?.Close();
                conn?.Dispose();
            }
            return VersionData;
        }

        /// <summary>
        /// 检查清单文件
        /// </summary>
        /// <param name="sourceDB">被检查清单源树</param>
        /// <param name="_listTableError">出入错误信息集合</param>
        /// <param name="_listResultInfo">入错误信息集合</param>
        /// <param name="checkDB">异常检查数据源</param>
        /// <returns></returns>
        public bool CheckBQByDBConfig(string sourceDB, ref List<DataTable> _listTableError, ref List<string> _listResultInfo, string checkDB = "")
        {
            // Starts true and is set false by any failing rule or exception; every rule still
            // runs, so all problems are collected into the two lists.
            bool result = true;
            #region
            try
            {
                // This connection reads the rule table and serves the 空值检查 queries; the matching
                // cases open their own connections.
                var conn = SQLiteHelper.ConnectToDatabase(sourceDB);
                // Each 单表检查表 row is one rule whose 类型 picks a case below; 类型 values not listed in
                // the switch are skipped.
                string sql = "select * from 单表检查表 ";
                DataTable dt = SQLiteHelper.ExecuteQuery(conn, sql, null);

                foreach (DataRow drInfo in dt.Rows)
                {
                    switch (drInfo["类型"].ToString())
                    {
                        case "空值检查":
                            {
                                // The query is assembled from the rule row's 查询显示字段, 表名 and 条件
                                // columns, so 条件 must be a complete SQL condition here.
                                sql = "select " + drInfo["查询显示字段"] + " from " + drInfo["表名"] + " where " + drInfo["条件"] + "";
                                DataTable dtValue = SQLiteHelper.ExecuteQuery(conn, sql, null);
                                // The condition describes bad data: any returned row fails the
                                // check, and the rows themselves are kept for display next to the
                                // message.
                                if (dtValue.Rows.Count > 0)
                                {
                                    result = false;
                                    _listTableError.Add(dtValue);
                                    _listResultInfo.Add("清单项 ： " + drInfo["表名"] + "信息：" + drInfo["错误信息"] + "");
                                }
                            }
                            break;
                        case "单项单位工程结构检查":
                            {
                                #region SQL
                                // Source and check databases each get their own connection and
                                // transaction; checkDB is passed to ConnectToDatabase as given,
                                // even when left at its empty default.
                                SQLiteConnection connSource = SQLiteHelper.ConnectToDatabase(sourceDB);
                                SQLiteConnection connCheck = SQLiteHelper.ConnectToDatabase(checkDB);
                                var tranSource = (SQLiteTransaction)connSource.BeginTransaction();
                                var tranCheck = (SQLiteTransaction)connCheck.BeginTransaction();
                                try
                                {
                                    // Only 单项工程 and 单位工程 rows take part in this check.
                                    string sqlSource = ("select * from 标段结构 where 类型 in('单项工程','单位工程') order by PID, ID");
                                    DataTable dtSource = SQLiteHelper.ExecuteQuery(connSource, sqlSource, null);

                                    foreach (DataRow drSourceRow in dtSource.Rows)
                                    {
                                        // A match needs equal 编码, 名称, 类型 and PID; PID is bound
                                        // with its raw value, while the other three are converted
                                        // to text.
                                        string sqlMatch = ("select * from 标段结构 where 类型 in('单项工程','单位工程') and 编码=@code and 名称=@name and 类型=@type and PID=@pid");
                                        DataTable dtMatch = SQLiteHelper.ExecuteQuery(connCheck, sqlMatch, new SQLiteParameter[]
                                        {
                                            new SQLiteParameter("@code", drSourceRow["编码"] + ""),
                                            new SQLiteParameter("@name", drSourceRow["名称"] + ""),
                                            new SQLiteParameter("@type", drSourceRow["类型"] + ""),
                                            new SQLiteParameter("@pid", drSourceRow["PID"])
                                        });
                                        // Zero or several check rows leave the source row's
                                        // MatchID unchanged.
                                        if (dtMatch.Rows.Count == 1)
                                        {
                                            string sqlUpdate = "update 标段结构  set MatchID=@matchId where ID=@id";
                                            // The source row's MatchID is set to its own ID, used
                                            // as a matched flag rather than a link to the check
                                            // row; an update that changes no row throws, which
                                            // rolls back both transactions.
                                            if (!(ExecuteUpdate(connSource, sqlUpdate, new SQLiteParameter("@matchId", drSourceRow["ID"]), new SQLiteParameter("@id", drSourceRow["ID"])) > 0))
                                            {
                                                throw new Exception("状态更新失败!");
                                            }
                                        }
                                    }
                                    // Rows still having a null MatchID are the unmatched ones;
                                    // this method does not clear MatchID first, so a value written
                                    // by an earlier run counts as matched.
                                    string sqlGet = "select 编码,名称,类型 from  标段结构 where 类型 in('单项工程','单位工程') and MatchID is null";
                                    DataTable dtResult = SQLiteHelper.ExecuteQuery(connSource, sqlGet, null);
                                    // Only 编码, 名称 and 类型 are returned for the report table.
                                    if (dtResult.Rows.Count > 0)
                                    {
                                        result = false;
                                        _listTableError.Add(dtResult);
                                        _listResultInfo.Add("控制价清单的标段结构与清单的标段结构不一致! 详情请导出Excel查看");
                                    }
                                    // Committing keeps the MatchID flags in the source database
                                    // after the check; the check database only receives reads.
                                    tranCheck.Commit();
                                    tranSource.Commit();
                                }
                                catch (Exception ex)
                                {
                                    // A failure in this case is recorded and both transactions are
                                    // rolled back; the remaining rules still run.
                                    result = false;
                                    _listResultInfo.Add(ex.Message);
                                    tranCheck.Rollback();
                                    tranSource.Rollback();
                                }
                                finally
                                {
                                    // Both connections are closed per rule, so each matching rule
                                    // opens fresh ones.
                                    connSource.Close();
                                    connCheck.Close();
                                    connSource.Dispose();
                                    connCheck.Dispose();
                                }
                                #endregion
                            }
                            break;
                        case "五统一匹配检查":
                            {
                                #region SQL
                                SQLiteConnection connSource = SQLiteHelper.ConnectToDatabase(sourceDB);
                                SQLiteConnection connCheck = SQLiteHelper.ConnectToDatabase(checkDB);
                                var tranSource = (SQLiteTransaction)connSource.BeginTransaction();
                                var tranCheck = (SQLiteTransaction)connCheck.BeginTransaction();
                                try
                                {
                                    // Every source 分部分项清单 row is checked against the whole check
                                    // table, not only the rows of the same unit.
                                    string sqlSource = ("select * from 分部分项清单 order by 单位工程ID, ID");
                                    DataTable dtSource = SQLiteHelper.ExecuteQuery(connSource, sqlSource, null);

                                    foreach (DataRow drSourceRow in dtSource.Rows)
                                    {
                                        // Parameters are collected per row, since InitWhere
                                        // numbers them from the list's current count.
                                        List<SQLiteParameter> whereParams = new List<SQLiteParameter>();
                                        // Here 条件 is a comma-separated list of column names, not a
                                        // SQL condition as in 空值检查; InitWhere turns it into
                                        // and-clauses over this row's values.
                                        string sqlMatch = "select * from 分部分项清单 where 1=1 " + InitWhere((drInfo["条件"].ToString()), drSourceRow, whereParams) + "";
                                        DataTable dtMatch = SQLiteHelper.ExecuteQuery(connCheck, sqlMatch, whereParams.ToArray());
                                        if (dtMatch.Rows.Count == 1)
                                        {
                                            string sqlUpdate = "update 分部分项清单  set MatchID=@matchId where ID=@id";
                                            // As above, the flag is the row's own ID, and an
                                            // update that changes no row aborts the whole case.
                                            if (!(ExecuteUpdate(connSource, sqlUpdate, new SQLiteParameter("@matchId", drSourceRow["ID"]), new SQLiteParameter("@id", drSourceRow["ID"])) > 0))
                                            {
                                                throw new Exception("状态更新失败!");
                                            }
                                        }
                                    }
                                    // Columns are renamed for the report; unmatched rows are those
                                    // whose MatchID is still null.
                                    string sqlGet = "select 编码 as 项目编码,名称 as 项目名称,项目特征,单位,工程量 from  分部分项清单 where MatchID is null";
                                    DataTable dtResult = SQLiteHelper.ExecuteQuery(connSource, sqlGet, null);
                                    if (dtResult.Rows.Count > 0)
                                    {
                                        result = false;
                                        _listTableError.Add(dtResult);
                                        // The rule row supplies the message text for this case.
                                        _listResultInfo.Add(drInfo["错误信息"].ToString());
                                    }
                                    tranCheck.Commit();
                                    tranSource.Commit();
                                }
                                catch (Exception ex)
                                {
                                    result = false;
                                    _listResultInfo.Add(ex.Message);
                                    tranCheck.Rollback();
                                    tranSource.Rollback();
                                }
                                finally
                                {
                                    connSource.Close();
                                    connCheck.Close();
                                    connSource.Dispose();
                                    connCheck.Dispose();
                                }
                                #endregion
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
                _listResultInfo.Add(ex.Message);
            }

            #endregion

            return result;
        }


        /// <summary>
        /// 生成where条件
        /// </summary>
        /// <param name="fields"></param>
        /// <param name="drOfData"></param>
        /// <param name="parameters">条件值参数</param>
        /// <returns></returns>
        private string InitWhere(string fields, DataRow drOfData, List<SQLiteParameter> parameters)
        {
            // Returns clauses that each start with ' and ', ready to append after 'where 1=1'.
            // Example: fields '编码,名称' with 编码 'A1' and 名称 empty give ' and 编码=@p0 and 名称 is null'
            // plus one parameter @p0 = 'A1'.
            string result = string.Empty;
            try
            {
                // Names are split on commas without trimming, so a space after a comma becomes
                // part of the column name looked up in the row.
                foreach (var item in fields.Split(','))
                {
                    // Both DBNull and an empty string count as missing and become 'is null', so a
                    // stored '' in the check table does not match.
                    if (string.IsNullOrEmpty(drOfData[item].ToString()))
                    {
                        result += " and " + item + " is null";
                    }
                    else
                    {
                        // Names continue from the list's count, so they stay unique when the list
                        // already holds parameters.
                        string paramName = "@p" + parameters.Count;
                        result += " and " + item + "=" + paramName;
                        parameters.Add(new SQLiteParameter(paramName, drOfData[item].ToString()));
                    }
                }
            }
            catch
            {
                // A missing key column fails the check: an empty clause would match every row.
                throw;
            }
            return result;
        }

        private List<RecordRule> LoadRule(string file)
        {
            // A missing file returns an empty list, which Import treats as nothing to do.
            List<RecordRule> rules = new List<RecordRule>();
            XmlDocument xmldoc = new XmlDocument();
            if (File.Exists(file))
            {
                // A malformed rules file makes Load throw to the caller.
                xmldoc.Load(file);
                XmlElement docElem = xmldoc.DocumentElement;
                // Only RecordRule elements directly under the root element are read.
                var ruleNodes = docElem.SelectNodes("RecordRule");
                foreach (XmlElement ruleNode in ruleNodes)
                {
                    RecordRule rule = new RecordRule();
                    // GetAttribute returns an empty string for an absent attribute, so every
                    // property filled here is non-null.
                    rule.TableName = ruleNode.GetAttribute("TableName");

                    // Without XMLNodeName the paths come from XPathRules/XPath children; with it,
                    // the single XPath attribute is used, and XMLNodeName's own value is not
                    // stored.
                    if (ruleNode.GetAttribute("XMLNodeName").IsNullOrEmpty())
                    {
                        var xpaths = ruleNode.SelectNodes("XPathRules/XPath");
                        foreach (XmlElement xpath in xpaths)
                        {
                            // InnerText is taken as written, surrounding whitespace included, and
                            // becomes part of the regex.
                            rule.XPaths.Add(xpath.InnerText);
                        }
                    }
                    else
                    {
                        // An absent XPath attribute adds an empty pattern; its empty match never
                        // equals a non-empty node path, so it matches no node.
                        rule.XPaths.Add(ruleNode.GetAttribute("XPath"));
                    }
                    var fieldRules = ruleNode.SelectNodes("FieldRules/FieldRule");
                    foreach (XmlElement fieldRule in fieldRules)
                    {
                        // Attributes are copied unchanged; SourceExpr ends up in Source.
                        rule.FieldRules.Add(new FieldRule()
                        {
                            FieldName = fieldRule.GetAttribute("FieldName"),
                            Source = fieldRule.GetAttribute("SourceExpr"),
                            SourceExprType = fieldRule.GetAttribute("SourceExprType"),

                        });


                    }

                    var keyRule = ruleNode.SelectNodes("ForeignKeyRules/ForeignKeyRule");
                    foreach (XmlElement refKey in keyRule)
                    {
                        // Both attributes are copied unchanged; an empty AncestorNodeName makes
                        // the ancestor search test an empty name.
                        rule.ForeignKeyRules.Add(new ForeignKeyRule()
                        {
                            ForeignKeyFieldName = refKey.GetAttribute("ForeignKeyFieldName"),
                            AncestorNodeName = refKey.GetAttribute("AncestorNodeName")
                        });
                    }

                    // Rules keep file order, which is the order Import tries them in.
                    rules.Add(rule);
                }
            }
            return rules;
        }

        /// <summary>
        /// Maps a converted pattern to its compiled Regex; shared by every MatchXPath call on this
        /// instance, it only grows, since entries are never removed.
        /// </summary>
        private Dictionary<string, Regex> __staticRegexs = new Dictionary<string, Regex>();

    }


}
