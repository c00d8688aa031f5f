/*
 * Imports an XML file in several steps. The file is copied beside the destination and converted
 * into a SQLite database. It is then validated against an XSD schema and the model's configured
 * checks. Finally its values are synced into the project model and a PDF is produced. Check reads
 * the .xml and .sqlite files that Import has just written, so the conversion must come first.
 * Problems are passed back through two instance lists, which Import reads to decide whether to
 * stop, ask the user, or continue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DALMELIO.Core;
using DALMELIO.Core.Documents;
using DALMELIO.Core.Import;
using DALMELIO.Core.Reports2;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.Controls;
using Microsoft.Win32;
using System.Data.SQLite;
using DALMELIO.Core.Command;
using WinForms = System.Windows.Forms;
using DALMELIO.BQItem2.Generate;

namespace DALMELIO.BQItem2.Command
{
    public class XmlImportHandle : IImportHandler
    {
        /// <summary>
        /// Check fills these lists. Entries in listErrMsgs make Import stop, while entries in
        /// listWarningMsgs can be accepted by the user. They persist on the instance until Import
        /// clears them.
        /// </summary>
        private List<string> listErrMsgs = new List<string>();
        private List<string> listWarningMsgs = new List<string>();
        /// <summary>
        /// Compares imported rows with values already in the project. For every row, the column at
        /// position i is checked against the Value of the DataModel at path i. Each mismatch adds a
        /// message and makes the result false. An unreadable table adds one message and returns
        /// false, and an empty table returns true.
        /// </summary>
        private bool CheckProjectInfo(DBConnHelper conn, XmlNode item, ref List<string> lstMsg)
        {
            bool flag = true;
            string dataPaths = item.GetValue("DataPath");
            string tableName = item.GetValue("表名");
            string dataColumns = item.GetValue("数据字段");
            // After splitting on ';', paths and columns pair by position: paths "a;b" with columns
            // "x;y" compare column x against path a and column y against path b.
            string[] arrDataPaths = dataPaths.Split(';');
            string[] arrDataColumnis = dataColumns.Split(';');
            IListDataSource resultSource = conn.CreateListDataSource(tableName);
            if (resultSource == null)
            {
                lstMsg.Add("SQLite获取表格" + tableName + "数据出错");
                return false;
            }

            DataModel model;
            string srcData = string.Empty;
            string destData = string.Empty;
            for (int index = 0; index < resultSource.Count; index++)
            {
                for (int i = 0; i < arrDataPaths.Length; i++)
                {
                    srcData = resultSource[index].GetValue(arrDataColumnis[i]).ToString();
                    model = new DataModel(arrDataPaths[i]);
                    if (model.Node != null)
                    {
                        destData = model.GetValue("Value").ToSafeString();
                    }
                    if (srcData != destData)
                    {
                        flag = false;
                        lstMsg.Add("导入的XML中的" + model.NodeName + "【" + srcData + "】与本项目中的" + model.NodeName + "【" + destData + "】不一致！");
                    }
                }
            }
            return flag;
        }


        /// <summary>
        /// Copies values from the imported SQLite file into the project. Each child of the model's
        /// sync node names a table and position-paired paths and columns. Every row's value is
        /// written as the Value of the node at the matching path, and paths with no node are passed
        /// over.
        /// </summary>
        private void SynFields(string dbSource, DataModel model)
        {
            DBConnHelper conn = new DBConnHelper(dbSource, new List<IParameter>(), "SQLITE");
            XmlNode syncNode = model.Node.SelectSingleNode("数据同步");
            if (syncNode != null)
            {
                foreach (XmlNode node in syncNode.ChildNodes)
                {
                    string dataPaths = node.GetValue("保存路径");
                    string tableName = node.GetValue("表名");
                    string dataColumns = node.GetValue("数据字段");
                    string[] arrDataPaths = dataPaths.Split(';');
                    string[] arrDataColumnis = dataColumns.Split(';');
                    IListDataSource resultSource = conn.CreateListDataSource(tableName);
                    DataModel dmModel;
                    string value = string.Empty;
                    // An unreadable table ends the whole method, so later sync entries are not
                    // processed.
                    if (resultSource == null)
                    {
                        return;
                    }

                    // Each row writes to the same paths in turn, so the last row's values are the
                    // ones kept.
                    for (int index = 0; index < resultSource.Count; index++)
                    {
                        for (int i = 0; i < arrDataPaths.Length; i++)
                        {
                            value = resultSource[index].GetValue(arrDataColumnis[i]).ToString();
                            dmModel = new DataModel(arrDataPaths[i]);
                            if (dmModel.Node != null)
                            {
                                dmModel.SetValue("Value", value);
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Estimates the duration given to the progress window and RunSync from the XML size,
        /// rounded up to whole megabytes. A missing file, or one of at most 1 MB, gives 24. Larger
        /// files give 6 per megabyte, so 3.2 MB rounds to 4 and gives 24, and 10 MB gives 60.
        /// </summary>
        private int GetCostTime(string path)
        {
            int minute = 24;
            if (File.Exists(path))
            {
                FileInfo fileInfo = new FileInfo(path);
                double fileSizeMb = Math.Ceiling(((double)fileInfo.Length) / 1048576);

                if (fileSizeMb <= 1)
                {
                    minute = 24;
                }
                else
                {
                    minute = 6 * Convert.ToInt32(fileSizeMb);
                }
            }
            return minute;
        }

        /// <summary>
        /// Validates in two stages, using the .xml and .sqlite files that share filePath's name. A
        /// schema failure returns false at once. Otherwise each child of the model's Checks node
        /// runs, and its messages go to the two lists rather than to errMsg.
        /// </summary>
        public bool Check(string filePath, DataModel model, ref string errMsg)
        {
            errMsg = string.Empty;
            //校验XSD格式
            bool success = true;
            string xsdPath = model.GetValue("Schema").ToString();
            string shcemaFilePath = model.GetValue("Schema/@FilePath").ToString();
            xsdPath = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, shcemaFilePath, xsdPath);
            success = success && XmlHelper.CheckXmlValidate(Path.ChangeExtension(filePath, ".xml"), xsdPath, ref errMsg);
            if (!success)
            {
                // The validator's message is replaced by a fixed one and recorded in listErrMsgs
                // so that Import shows it.
                errMsg = "XSD校验错误，请联系当地计价公司查看。";
                listErrMsgs.Add(errMsg);
                return success;
            }
            string dbSource = Path.ChangeExtension(filePath, ".sqlite");

            XmlNode node = model.Node.SelectSingleNode("Checks");
            if (node != null)
            {
                DBConnHelper conn = new DBConnHelper(dbSource, new List<IParameter>(), "SQLITE");
                foreach (XmlNode item in node.ChildNodes)
                {
                    DataModel dmCheckItem = new DataModel(item);
                    string checkType = item.GetValue("Type");
                    switch (checkType)
                    {
                        case "CountIn":
                            string table = dmCheckItem.GetValue("Table").ToSafeString();
                            string data = conn.CreateDataSource(table).GetValue(dmCheckItem.GetValue("Data").ToSafeString());
                            string restrict = dmCheckItem.GetValue("Restriction").ToSafeString();
                            restrict = restrict.Replace("@Value", data);
                            bool result = dmCheckItem.Calucate(restrict).ToSafeBoolean();
                            break;
                        case "IsAgreement":
                            // CheckProjectInfo is evaluated before success, so every agreement
                            // check runs and records its messages even after an earlier failure.
                            // ErrorType Warning routes messages to the warning list; any other
                            // value routes them to the error list.
                            if (item.GetValue("ErrorType") == "Warning")
                                success = CheckProjectInfo(conn, item, ref listWarningMsgs) && success;
                            else
                                success = CheckProjectInfo(conn, item, ref listErrMsgs) && success;
                            break;
                        case "Extention":
                            // Each business command built for the named add-in group receives the
                            // .xml path. The first one that returns false ends Check with false.
                            List<BusinessCommand> commandLst = AddInHelper.BuildBusinessItems("清单检查");
                            foreach (BusinessCommand cmd in commandLst)
                            {
                                success = cmd.Excute(Path.ChangeExtension(filePath, ".xml"));
                                if (!success)
                                    return success;
                            }
                            break;

                    }
                }
            }
            return success;
        }

        public string Import(string src, string dest, DataModel model)
        {
            #region 直接复制XML文件

            // The source is copied beside dest as .xml and converted into a .sqlite file of the
            // same name. If the conversion fails, a message is shown and the result is empty.
            string xmlPath = Path.ChangeExtension(dest, ".xml");
            File.Copy(src, xmlPath, true);
            string dbSource = Path.ChangeExtension(dest, ".sqlite");
            if (!SQLiteHelper.ConverXml2DB(xmlPath, dbSource))
            {
                MessageInfo.ShowFailInfo("转换为SQLite数据失败，请检查清单后重新导入！");
                return string.Empty;
            }

            //数据校验
            string msg = string.Empty;
            listErrMsgs.Clear();
            listWarningMsgs.Clear();

            // dest is passed so that Check finds the .xml and .sqlite files written just above.
            if (!Check(dest, model, ref msg))
            {
                msg = string.Empty;
                // Errors take priority and block the import even when warnings also exist.
                // Messages are joined with no separator.
                if (listErrMsgs.Count > 0)
                {
                    foreach (string item in listErrMsgs)
                    {
                        msg += item;

                    }
                    MessageInfo.ShowFailInfo(msg);
                    return string.Empty;
                }
                else if (listWarningMsgs.Count > 0)
                {
                    msg = string.Empty;
                    foreach (string item in listWarningMsgs)
                    {
                        msg += item;
                    }
                    bool result = false;
                    // result is read straight after Question returns, so continuing takes effect
                    // only if the callback has run by then.
                    MessageInfo.Question("温馨提示：" + msg + " 是否继续导入？", () => result = true);
                    // Declining returns an empty result, with no sync or PDF.
                    if (result)
                    {
                        ProgressBarWin win = new ProgressBarWin();
                        GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad = win;
                        win.SetMsgBody("清单文件导入可能需要时间较长，活动休息一下吧");
                        int cost = GetCostTime(xmlPath);
                        win.ConsumingTime = cost;
                        AsyncHelper.RunSync(() =>
                        {
                            SynFields(dbSource, model);
                            ConvertToPDF.Run(dbSource, dest, model);
                        }, cost);
                        GEB7ServiceManager.WorkBenchService.ModelWorkbenchPadVisible = false;
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                else
                {
                    // Reached when Check fails without recording a message, for example when an
                    // extension command returns false. The import ends empty and nothing is shown.
                    return string.Empty;
                }
            }
            else
            {
                SynFields(dbSource, model);
                ConvertToPDF.Run(dbSource, dest, model);
            }
            #endregion
            return dest;
        }
    }
}
