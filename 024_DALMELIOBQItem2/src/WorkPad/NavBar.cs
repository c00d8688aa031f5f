/*
 * Represents one tab of the bill viewer as a DataModel bound to a child node. The node's stored
 * values (FilePath, Ext, 是否导入, 项目名称 and others) decide what the tab shows and whether it can
 * import. Content falls back to a BQEmpty placeholder and keeps isEmpty and CanImport in step with
 * whether a real document is shown. ImportCommand lets the user pick a source file, produces a PDF
 * beside the configured FilePath, opens it as Content and records the import flags. The owning
 * model is held only through a weak reference, so the tab does not keep it alive.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using DALMELIO.Core.Commanding;
using DALMELIO.Core.ViewModels;
using System.IO;
using static DALMELIO.Core.GEB7ServiceManager;
using DALMELIO.Core.Util;
using DALMELIO.Core.Documents;
using DALMELIO.Core;
using System;
using DALMELIO.Core.Controls.MessageBox;

namespace DALMELIO.BQItem2.WorkPad
{
    public class NavBar : DataModel
    {
        /// <summary>
        /// parent should wrap the owning DataModel, because ImportCommand casts its Target to
        /// DataModel to reset ErrorCount.
        /// </summary>
        public NavBar(string path, WeakReference parent) : base(path)
        {
            Items = new ObservableCollection<NavBar>();
            _parent = parent;
        }
        public String Title { get; set; }

        public bool IsImportSuccess = false;
        public UserControl Content
        {
            get
            {
                // Any tab whose Title contains 清单 gets a BQEmpty placeholder the first time
                // Content is read without a document. Title must therefore be set before Content
                // is read.
                Boolean IsExist = Title.Contains("清单");
                if (_content == null
                    && IsExist)
                {
                    _content = new BQEmpty();
                    this.isEmpty = true;
                    CanImport = false;
                }
                // Every read re-derives isEmpty from the current content: a BQEmpty placeholder
                // sets it true, and anything else, including null for titles without 清单, sets it
                // false.
                if (_content != null && _content is BQEmpty)
                {
                    isEmpty = true;
                    CanImport = false;
                }
                else
                {
                    this.isEmpty = false;
                    CanImport = true;
                }

                string a = this.FilePath;
                return _content;

            }
            set
            {
                // Setting Content goes through SetProperty so bindings see the new document;
                // isEmpty is refreshed only on the next read.
                SetProperty<UserControl>(ref _content, value);
            }
        }

        private UserControl _content;

        /// <summary>
        /// Starts true, so CanImport reports false until Content has been read with a real
        /// document.
        /// </summary>
        private bool isEmpty=true;

        private bool _canImport = false;

        public bool CanImport
        {
            get
            {
                // The result comes from isEmpty and the node's stored CanImport value; a value
                // passed to the setter is kept in _canImport and is not read here.
                if (isEmpty) return false;
                return GetValueAsBoolean("CanImport");
            }
            set
            {
                SetProperty<bool>(ref _canImport, value);
            }
        }

        private WeakReference _parent;
        

        /// <summary>
        /// The path is relative to the solution's Word directory, and callers combine it with
        /// SlnService.CurrentSln.WordDir.
        /// </summary>
        public String FilePath
        {
            get
            {                
                return GetValueAsString("FilePath");
            }
            set
            {
                SetValue("FilePath", value);
            }
        }

        public Boolean ShowBookMark
        {
            get
            {
                return GetValue("ShowBookMark").ToSafeBoolean();
            }
        }

        public String Type { get { return GetValue("Type", "Type").ToSafeString(); } }

        public ObservableCollection<NavBar> Items
        {
            get;
            set;
        }

        public Boolean RefreshVisible
        {
            get
            {
                // The refresh prompt shows only when IsShowRefreshinfo is set and 项目名称 differs
                // from the 项目名称_BAK copy. Right after BQViewer2's refresh both hold the same name,
                // so the result is false.
                Boolean beRefresh = GetValueAsBoolean("IsShowRefreshinfo");
                Boolean change = GetValueAsString("项目名称_BAK").Equals(GetValueAsString("项目名称", "RefreshVisible")) ? false : true;

                return (beRefresh && change);
            }
        }

        public String ImportTitle
        {
            get { return "重新导入" + NodeName; }
        }

        /// <summary>
        /// Prefixes the stored Ext value with a label; an empty Ext yields only the label.
        /// </summary>
        public String ImportFileExt
        {
            get
            {
                String cmd= "支持导入文件格式：";
                String s = GetValueAsString("Ext");
                return cmd + s;
            }
        }

        void InitMoney(XmlDocument doc, XmlNode configNode)
        {
            String nodePath = configNode.GetValue("nodePath");

            String savePath = configNode.GetValue("SavePath");

            String expr = String.Empty;

            if (configNode.Attributes["ValueAttribute_Expr"] != null)
            {
                expr = Calucate(doc.SelectSingleNode(nodePath), configNode.GetValue("ValueAttribute_Expr"));
            }
            else if (doc.SelectSingleNode(nodePath) != null && doc.SelectSingleNode(nodePath).Attributes[configNode.GetValue("ValueAttribute")] != null)
            {
                expr = doc.SelectSingleNode(nodePath).Attributes[configNode.GetValue("ValueAttribute")].Value;
            }

            DataModel model1 = new DataModel(savePath);
            model1.SetValue("Value", expr);
        }

        /// <summary>
        /// Every read builds a new RelayCommand that can always execute. Titles other than the four
        /// list titles and 总说明 do nothing.
        /// </summary>
        public RelayCommand ImportCommand
        {
            get
            {
                return new RelayCommand(
                  (sender) =>
                  {
                      switch (Title)
                      {
                          case "招标清单":
                          case "投标清单":
                          case "工程量清单":
                          case "控制价清单":
                              String filename = Path.GetFileNameWithoutExtension(FilePath);

                              Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                              // When the node defines Ext, it replaces the default pattern list
                              // entirely.
                              openFileDialog.Filter = "清单文件|*.xml;*.zbs;*.tbs;*.kzj";
                              String ext = GetValueAsString("Ext");

                              if (!(String.IsNullOrEmpty(ext)))
                              {
                                  openFileDialog.Filter = "清单文件|" + ext;
                              }

                              // For the control-price list, import is refused while the matching
                              // tender quantity list is still marked 是否导入 = False.
                              if (Title.Equals("控制价清单"))
                              {
                                  //20200525提醒导入工程量清单
                                  String strZhaoBiao = String.Empty;
                                  String strZhaoBiaoRight = String.Empty;
                                  if (new DataModel("清单/控制价").Node.Attributes["Name"] != null)
                                  {
                                      strZhaoBiao = new DataModel("清单/控制价").GetValue("Name").ToSafeString();
                                      // Drops the last five characters of the 控制价 Name to get a
                                      // base name; for example, an 8-character name keeps its
                                      // first 3. The matching tender entry is the one named that
                                      // base plus 工程量清单.
                                      strZhaoBiaoRight = strZhaoBiao.Remove(strZhaoBiao.Length - 5, 5);
                                      if (strZhaoBiaoRight != null && new DataModel("清单/招标").Node.Attributes["Name"] != null)
                                      {
                                          // Looks up the tender entry named base name plus
                                          // "工程量清单"; if no such entry exists, the check is
                                          // skipped.
                                          XmlNode zhaoBiaoNode = new DataModel("清单").Node.SelectNodes("招标").Cast<XmlNode>().FirstOrDefault(n => n.Attributes != null && n.Attributes["Name"] != null && n.Attributes["Name"].Value == strZhaoBiaoRight + "工程量清单");
                                          if (zhaoBiaoNode != null && zhaoBiaoNode.SelectSingleNode("招标清单") != null && zhaoBiaoNode.SelectSingleNode("招标清单").GetValue("是否导入").Equals("False"))
                                          {
                                              MessageInfo.ShowWarningInfo("请先导入工程量清单");
                                              return;
                                          }
                                      }
                                      
                                  }
                                  else 
                                  {
                                      // When 清单/控制价 has no Name, the single 清单/招标/招标清单 node is
                                      // checked instead.
                                      if ((new DataModel("清单/招标/招标清单").GetValue("是否导入")).Equals("False"))
                                      {
                                          MessageInfo.ShowWarningInfo("请先导入工程量清单");
                                          return;
                                      }
                                  }
                              }

                              // Cancelling the dialog leaves the tab and its files unchanged.
                              var dialogResult1 = openFileDialog.ShowDialog();
                              if (dialogResult1 == true)
                              {
                                  String path = openFileDialog.FileName;

                                  String filePath = Path.Combine(SlnService.CurrentSln.WordDir, FilePath);
                                  // The target is the configured path with its extension text
                                  // replaced by .PDF, so 清单/a.xml becomes 清单/a.PDF. Any viewer
                                  // open on that PDF is closed before the old file is deleted.
                                  filePath = filePath.Replace(Path.GetExtension(filePath), ".PDF");
                                  DocumentHelper.CloseFile(filePath, DocType.PDF);
                                  DeleteFile(0, false, filePath);
                                  filePath = ImportHelper.Import(path, filePath, this);
                                  // Success depends only on the path returned by the import: it
                                  // must be non-empty and exist on disk.
                                  if (!String.IsNullOrEmpty(filePath) && File.Exists(filePath))
                                  {
                                      this.OnPropertyChanged("RefreshVisible");

                                      Content = DocumentHelper.OpenFile(filePath, true, null, this.ShowBookMark);
                                      // FilePath is rewritten to its .PDF form, so later opens and
                                      // refreshes use the converted file.
                                      SetValue("FilePath", FilePath.Replace(Path.GetExtension(FilePath), ".PDF"));
                                      SetValue("是否导入", true);
                                      SetValue("Validated", true);
                                  }
                                  else
                                  {
                                      // A failed import leaves the tab on the placeholder and
                                      // clears both flags.
                                      Content = Content = new BQEmpty();
                                      SetValue("是否导入", false);
                                      SetValue("Validated", false);
                                  }

                                  // The parent's ErrorCount is reset after every confirmed dialog,
                                  // whether or not the import succeeded. This is skipped if the
                                  // parent model has been collected.
                                  if (_parent.Target != null)
                                  {
                                      (_parent.Target as DataModel).SetValue("ErrorCount", 0, true);
                                  }
                              }
                              break;
                          case "总说明":
                              Microsoft.Win32.OpenFileDialog openFileDialog3 = new Microsoft.Win32.OpenFileDialog();
                              openFileDialog3.Filter = "总说明文件|*.pdf;*.doc;*.docx";

                              dialogResult1 = openFileDialog3.ShowDialog();
                              if (dialogResult1 == true)
                              {
                                  // FilePath is read again from the node before the target path is
                                  // built.
                                  FilePath = this.GetValue("FilePath").ToSafeString();
                                  String filePath = Path.Combine(SlnService.CurrentSln.WordDir, FilePath);
                                  DocumentHelper.CloseFile(filePath, DocType.PDF);
                                  DeleteFile(0, false, filePath);

                                  var path = openFileDialog3.FileName;

                                  String ext2 = Path.GetExtension(path).ToUpper();
                                  String pdfPath = filePath.Replace(Path.GetExtension(filePath), ".PDF");
                                  // The extension is compared in upper case, so .pdf and .PDF
                                  // sources are both copied directly. Word files are converted
                                  // with DocumentHelper.SaveAs, and the source document is closed
                                  // afterwards.
                                  if (ext2.Equals(".PDF"))
                                  {
                                      File.Copy(openFileDialog3.FileName, pdfPath, true);
                                  }
                                  else
                                  {
                                      DocumentHelper.SaveAs(path, pdfPath);
                                  }


                                  DocumentHelper.CloseFile(path);

                                  Content = DocumentHelper.OpenFile(pdfPath, true, null, false);
                                  SetValue("FilePath", FilePath.Replace(Path.GetExtension(FilePath), ".PDF"));
                                  SetValue("是否导入", true);
                                  new DataModel("签章/文件是否已转换").SetValue("Value","False");
                              }
                              break;
                      }
                  }, () => { return true; });
            }
        }

        /// <summary>
        /// Deletes the file and retries after exceptions, sleeping 80 ms before each attempt.
        /// Recursion stops once excuteCount exceeds 8, so there are at most nine attempts (counts 0
        /// through 8), and the last error is only logged. A missing file counts as success.
        /// </summary>
        private void DeleteFile(int excuteCount,Boolean isSuccess, String deleteFile)
        {
            if (excuteCount > 8|| isSuccess)
            {
                return;
            }

            excuteCount++;

            try
            {
                System.Threading.Thread.Sleep(80);

                if(File.Exists(deleteFile))
                {
                    File.Delete(deleteFile);
                }

                isSuccess = true;
            }
            catch (Exception e)
            {
                GEB7Logger.Error("BQItem2_DeleteFile:",e);

                
                DeleteFile(excuteCount, isSuccess, deleteFile);
            }            
        }
    }
}
