/*
 * Imports a zip archive. The archive is extracted into a fixed folder under the solution's
 * WordDir, and it must hold exactly one top-level XML file. That XML file and the archive itself
 * are copied beside the destination, and the XML is converted into a SQLite database. The database
 * is checked against the schema and the model's Checks, then synced into the project and rendered
 * as a PDF. Check and Import share two instance message lists. Import clears them, Check fills
 * them, and Import then chooses between stopping, asking the user, and continuing.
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
    public class ZipImportHandle : IImportHandler
    {
        /// <summary>
        /// Check appends to these lists and never clears them. Import clears them before each
        /// check, since they outlive a single call.
        /// </summary>
        private List<string> listErrMsgs = new List<string>();
        private List<string> listWarningMsgs = new List<string>();
        /// <summary>
        /// For each table row, compares column i with the Value at path i, pairing ';'-separated
        /// entries by position. Mismatches add messages and give false. An unreadable table gives
        /// one message and false, and an empty table gives true.
        /// </summary>
        private bool CheckProjectInfo(DBConnHelper conn, XmlNode item, ref List<string> lstMsg)
        {
            bool flag = true;
            string dataPaths = item.GetValue("DataPath");
            string tableName = item.GetValue("表名");
            string dataColumns = item.GetValue("数据字段");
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
                        lstMsg.Add("导入的ZIP文件里XML中的" + model.NodeName + "【" + srcData + "】与本项目中的" + model.NodeName + "【" + destData + "】不一致！");
                    }
                }
            }
            return flag;
        }


        /// <summary>
        /// Writes imported values into the project. For each sync entry, every row's column i
        /// becomes the Value of the node at path i, and paths with no node are skipped.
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
                    // Returning here also skips any sync entries that follow the unreadable table.
                    if (resultSource == null)
                    {
                        return;
                    }

                    // Rows write to the same paths one after another, so the final row's values
                    // remain.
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
        /// Size-based estimate for the progress window and RunSync, with the size rounded up to
        /// whole megabytes. Files of at most 1 MB, or a missing file, give 24. Otherwise the result
        /// is 6 times the megabytes: 2.5 MB rounds to 3 and gives 18.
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
        /// A schema failure returns false before any configured check runs. Otherwise every child
        /// of Checks is evaluated against one connection to the .sqlite file beside filePath.
        /// </summary>
        public bool Check(string filePath, DataModel model, ref string errMsg)
        {
            errMsg = string.Empty;
            //校验XSD格式
            bool success = true;
            string xsdPath = model.GetValue("Schema").ToString();
            string shcemaFilePath = model.GetValue("Schema/@FilePath").ToString();
            // The schema path is joined from the solution's WordDir, the Schema node's FilePath
            // attribute, and the Schema node's value.
            xsdPath = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, shcemaFilePath, xsdPath);
            success = success && XmlHelper.CheckXmlValidate(Path.ChangeExtension(filePath, ".xml"), xsdPath, ref errMsg);
            if (!success)
            {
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
                            // Calling CheckProjectInfo before testing success keeps later
                            // agreement checks running and collecting messages after a failure.
                            if (item.GetValue("ErrorType") == "Warning")
                                success = CheckProjectInfo(conn, item, ref listWarningMsgs) && success;
                            else
                                success = CheckProjectInfo(conn, item, ref listErrMsgs) && success;
                            break;
                        case "Extention":
                            // The first business command in the named group that returns false
                            // ends Check with false.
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
            // The folder is deleted before extraction, so files left from an earlier import cannot
            // be counted below.
            string extDir = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, "清单", "投标", "工程量清单");
            FileHelper.DelFolder(extDir);
            ZipHelper.UnZipFile(src, extDir);
            // GetFiles searches only the top level. Zero XML files, or more than one, rejects the
            // archive.
            string[] fileArray = Directory.GetFiles(extDir, "*.xml");
            if (fileArray == null || fileArray.Length != 1)
            {
                MessageInfo.ShowFailInfo("清单文件结构不正确，请检查清单后重新导入！");
                return string.Empty;
            }

            string newFile = fileArray[0];
            string xmlPath = Path.ChangeExtension(dest, ".xml");
            // Both copies overwrite earlier ones. The archive is kept beside dest with a .zip
            // extension, next to the .xml and .sqlite files.
            File.Copy(newFile, xmlPath, true);
            File.Copy(src, Path.ChangeExtension(dest, ".zip"), true);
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

            // Check finds the converted files through dest, so it has to run after the conversion
            // above.
            if (!Check(dest, model, ref msg))
            {
                msg = string.Empty;
                // Any error message stops the import even if warnings are present. Messages are
                // concatenated with no separator.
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
                    MessageInfo.Question("温馨提示：" + msg + " 是否继续导入？", () => result = true);
                    // If the user declines, the import stops without a sync or PDF being
                    // produced.
                    if (result)
                    {
                        ProgressBarWin win = new ProgressBarWin();
                        GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad = win;
                        win.SetMsgBody("清单文件导入可能需要时间较长，活动休息一下吧");
                        int cost = GetCostTime(xmlPath);
                        win.ConsumingTime = cost;
                        // The sync and PDF step runs under RunSync with the same estimate shown in
                        // the progress window. The pad is hidden afterwards.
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
                    // Check failed without recording a message, for example when a business
                    // command returned false. The import ends with an empty result and no notice.
                    return string.Empty;
                }
            }
            else
            {
                SynFields(dbSource, model);
                ConvertToPDF.Run(dbSource, dest, model);
            }
            // The caller gets dest unchanged on success and an empty string on every failure path.
            return dest;
        }
    }
}
