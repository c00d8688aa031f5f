/*
 * Hosts a navigation tree of document nodes beside a viewer for the selected node's file, which is
 * a Word, PDF or HTML template. Selecting a node resolves its file through GetTemplatePath and
 * opens it with OpenFile; tender-format nodes are routed to a TenderFileFormat view instead.
 * Import, replace, delete, rename and move actions change both the files on disk and the node XML.
 * Each of these actions then calls ChangeSignatureFlag. The _WordPath field is shared state: most
 * methods read it as the current document and several rewrite it, so the order of calls that touch
 * it matters.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;

using DALMELIO.Core;
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.Documents;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using DALMELIO.Core.WinAPI;
using DALMELIO.Template.Models;

using Microsoft.Win32;


namespace DALMELIO.Template.WorkPad
{
	/// <summary>
	/// CommonViewer.xaml 的交互逻辑
	/// </summary>
	public partial class CommonViewer : UserControl
	{
		/// <summary>
		/// Full path of the document currently shown. OpenFile, Import and ReplaceCurrentFile
		/// rewrite it, and the export, backup, delete and save code all derive their file names
		/// from it.
		/// </summary>
		private String _WordPath = string.Empty;
		private String _WordName = string.Empty;
		private String _FilePath = string.Empty;
		private String _DataPath = string.Empty;
		private String _Type = string.Empty;
		/// <summary>
		/// View model bound as DataContext; it owns the node list and ReadViewer, the viewer object
		/// the right-hand pane shows.
		/// </summary>
		private MenuCommonModel model;
		private string _OldContent = string.Empty;
		/// <summary>
		/// GUID attribute of the node last opened, passed to the document helper together with the
		/// data model.
		/// </summary>
		private string _GUID = string.Empty;
		/// <summary>
		/// Counts left clicks for the hand-made double-click check in TreeView_MouseLeftButtonDown;
		/// a 300 ms timer resets it to zero.
		/// </summary>
		private int indexForMousuDoubleClick = 0;
		/// <summary>
		/// 构造
		/// </summary>
		/// <param name="filePath"></param>
		/// <param name="dataPath"></param>
		public CommonViewer(String filePath, String dataPath, String type)
		{
			InitializeComponent();
			this._FilePath = filePath;
			this._DataPath = dataPath;
			this._Type = type;
			// Nodes are read from WordDir combined with the relative file path, and the data path
			// gets "/Nodes" appended; GetTemplatePath uses the same WordDir/filePath root.
			this.model = new MenuCommonModel(Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, this._FilePath), dataPath + @"/Nodes");
			this.DataContext = model;
		}

		#region 事件及方法
		/// <summary>
		/// Runs when the tree selection changes. It queues the right-pane update on the dispatcher
		/// and sets the context-menu visibility straight away. Because of that order, the menu code
		/// below reads Node before the queued action can reassign it to a bookmark's parent.
		/// </summary>
		private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			try
			{
				NavTreeNode Node = TreeView.SelectedItem as NavTreeNode;
				if (Node == null)
				{
					return;
				}

				//右侧显示
				this.Dispatcher.BeginInvoke(new Action(() =>
				{
					btn_ImportFile.Visibility = Visibility.Hidden;
					btn_ImportEnclosure.Visibility = Visibility.Hidden;
					btn_Export.Visibility = Visibility.Hidden;
					WordViewer.SetValue(Grid.RowSpanProperty, 2);
					if (Node.GetValue("IsImportEnclosure", null, null, null).ToSafeBoolean(false))
					{
						btn_ImportEnclosure.Visibility = Visibility.Visible;
						WordViewer.SetValue(Grid.RowSpanProperty, 1);
					}
					if (Node.GetValue("IsImportWord", null, null, null).ToSafeBoolean(false))
					{
						btn_ImportFile.Visibility = Visibility.Visible;
						btn_Export.Visibility = Visibility.Visible;
						WordViewer.SetValue(Grid.RowSpanProperty, 1);
					}
					// Tender-format nodes show their own view and skip opening a file.
					if (this.LoadTenderFileFormat(Node))
					{
						return;
					}
					String bookmark = string.Empty;
					// A bookmark node has no file of its own. Its Value is the bookmark name, and
					// the file comes from the nearest ancestor that is not a bookmark. Other nodes
					// use their Name as the bookmark to jump to.
					if (Node.GetValue("IsBookMark", null, null, null).ToSafeBoolean(false))
					{
						bookmark = Node.GetValue("Value", null, null, null).ToSafeString();
						Node = this.GetBookMarkWordNodeBySonNode(Node);
						this.OpenFile(Node, bookmark);
					}
					else
					{
						bookmark = Node.GetValue("Name", null, null, null).ToSafeString();
						this.OpenFile(Node, bookmark);
					}
				}));

				e.Handled = true;

				//右键菜单
				String Type = Node.GetValue("Value", null, null, null).ToString();
				bool DevelopFlag = GEB7ServiceManager.SlnService.SlnType == SlnEnum.Develop;
				// Add, delete and move items are offered only for PDF or HTML nodes.
				// EnabledRightMenuImport decides, and a node without that attribute falls back to
				// whether the solution is a Develop solution.
				if (Type.ToLower().Contains(@".pdf") || Type.ToLower().Contains(@".html"))
				{
					if (Node.GetValue("EnabledRightMenuImport", null, null, null).ToSafeBoolean(DevelopFlag))
					{
						this.MenuDetail_del.Visibility = Visibility.Visible;
						this.MenuDetail_add.Visibility = Visibility.Visible;
						this.MenuDetail_addChild.Visibility = Visibility.Visible;
						this.MenuDetail_moveUp.Visibility = Visibility.Visible;
						this.MenuDetail_moveDown.Visibility = Visibility.Visible;
					}
					else
					{
						this.MenuDetail_del.Visibility = Visibility.Hidden;
						this.MenuDetail_add.Visibility = Visibility.Hidden;
						this.MenuDetail_addChild.Visibility = Visibility.Hidden;
						this.MenuDetail_moveUp.Visibility = Visibility.Hidden;
						this.MenuDetail_moveDown.Visibility = Visibility.Hidden;
					}
				}
				else
				{
					this.MenuDetail_del.Visibility = Visibility.Hidden;
					this.MenuDetail_add.Visibility = Visibility.Hidden;
					this.MenuDetail_addChild.Visibility = Visibility.Hidden;
					this.MenuDetail_moveUp.Visibility = Visibility.Hidden;
					this.MenuDetail_moveDown.Visibility = Visibility.Hidden;
				}
				//自带节点
				var isSelfNode = Node.GetValue("IsSelfNode").ToString();
				if (isSelfNode == "true")
				{
					this.MenuDetail_moveUp.Visibility = Visibility.Visible;
					this.MenuDetail_moveDown.Visibility = Visibility.Visible;
				}
				else
				{
					this.MenuDetail_moveUp.Visibility = Visibility.Hidden;
					this.MenuDetail_moveDown.Visibility = Visibility.Hidden;
				}
			}
			catch (Exception ex)
			{
				GEB7Logger.Error("树选择改变事件TreeView_SelectedItemChanged:" + ex.Message);
			}
		}

		/// <summary>
		/// 导出格式化文档
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Export_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				string extension = string.Empty;
				// The path is uppercased before "PDF" is replaced, so the check also matches a
				// lowercase .pdf path. Each "PDF" in the whole path is replaced, not only the
				// extension.
				if (File.Exists(_WordPath.ToUpper().Replace("PDF", "DOCX")))
				{
					extension = "DOCX";
				}
				else
				{
					extension = "DOC";
				}
				string defaultFileName = Path.GetFileName(_WordPath).ToUpper().Replace("PDF", extension);
				String destWordPath = _WordPath.ToUpper().Replace("PDF", extension);
				String templateWordPath = _WordPath.Replace("pdf", "Template.docx").Replace("PDF", "Template.docx");
				if (File.Exists(templateWordPath))
				{
					destWordPath = templateWordPath;
				}

				if (!File.Exists(destWordPath))
				{
					MessageInfo.Success("不存在文件模板，不可以导出！");
					return;
				}

				System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
				saveFileDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
				saveFileDialog.Filter = "范本文件(*." + extension + ")|*." + extension;
				saveFileDialog.FileName = defaultFileName;
				if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
				{
					return;
				}

				Thread.Sleep(1000);
				File.Copy(destWordPath, saveFileDialog.FileName, true);
				MessageInfo.Success("文件导出成功");
			}
			catch (Exception ex)
			{
				MessageInfo.Fail("文件导出失败");
			}
		}

		/// <summary>
		/// 备份格式化Word
		/// </summary>
		private void BackupTemplateFile()
		{
			string Template_Path = this._WordPath.Replace("PDF", "Template.docx").Replace("pdf", "Template.docx");
			if (File.Exists(Template_Path))
			{
				return;
			}
			string path = this._WordPath.Replace("PDF", "docx").Replace("pdf", "docx");
			if (File.Exists(path))
			{
				CopyFile(0, false, path, Template_Path);
				return;
			}
			path = this._WordPath.Replace("PDF", "doc").Replace("pdf", "doc");
			if (File.Exists(path))
			{
				CopyFile(0, false, path, Template_Path);
				return;
			}
		}


		/// <summary>
		/// Re-reads the nodes, then restores the previous selection by matching XPath if that node
		/// was visible. If nothing ends up selected, it picks the first node whose IsVisible is
		/// missing or true. If a selection survived, the queued action below refreshes the open
		/// document instead.
		/// </summary>
		private void control_Loaded(object sender, RoutedEventArgs e)
		{
			NavTreeNode selNode = TreeView.SelectedItem as NavTreeNode;
			model.InitNodes();
			if (selNode != null && selNode.GetValue("IsVisible", null, null, null).ToSafeBoolean(false))
			{
				NavTreeNode node = model.Nodes.FirstOrDefault(p => p.XPath == selNode.XPath);
				if (node != null)
				{
					node.IsSelected = true;
					// Only the TreeViewItem container generated for a top-level item is found
					// here, so tree.IsSelected is set only when the node is a direct item of the
					// tree.
					var tree = TreeView.ItemContainerGenerator.ContainerFromItem(node) as TreeViewItem;
					if (tree != null)
					{
						tree.IsSelected = true;
					}
				}
			}
			if (TreeView.SelectedItem == null)
			{
				NavTreeNode node = model.Nodes.FirstOrDefault(p =>
				{
					String visible = p.GetValue("IsVisible").ToSafeString();
					if (string.IsNullOrEmpty(visible) || visible.ToSafeBoolean(false))
					{
						return true;
					}
					return false;
				});

				if (node != null)
				{
					node.IsSelected = true;
					var tree = TreeView.ItemContainerGenerator.ContainerFromItem(node) as TreeViewItem;
					if (tree != null)
					{
						tree.IsSelected = true;
					}
				}
			}
			else
			{
				#region 编制打开Word文件
				// Queued at Loaded priority so the tree has finished building before SelectedItem
				// is read again.
				this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
				{
					NavTreeNode node = TreeView.SelectedItem as NavTreeNode;
					if (node == null)
					{
						// With no selected node the current document is reloaded and then closed.
						DocumentHelper.ReLoad(_WordPath);
						DocumentHelper.CloseFile(_WordPath);
						return;
					}

					//先判断是否是编制投标格式文件
					if (IsTenderFileFormat(node) && node.GetValue("IsVisible", null, null, null).ToSafeBoolean(false))
					{
						model.ReadViewer = new TenderFileFormat(node);
						return;
					}
					if (this.LoadTenderFileFormat(node))
					{
						return;
					}
					if (!node.GetValue("IsVisible", null, null, null).ToSafeBoolean(false))
					{
						DocumentHelper.CloseFile(_WordPath);
						return;
					}
					// A visible ordinary node keeps its document, which is reloaded from disk.
					DocumentHelper.ReLoad(_WordPath);

				}));
				#endregion
			}

		}

		/// <summary>
		/// Returns true whenever the node's WordType or Type is 投标文件格式, telling callers not to open
		/// a file. A visible node gets its own TenderFileFormat view. A hidden one is replaced by
		/// the first visible tender node in the list. If none is visible, it still returns true and
		/// leaves the current viewer as it was.
		/// </summary>
		private bool LoadTenderFileFormat(NavTreeNode node)
		{
			if (this.IsTenderFileFormat(node) && node.GetValue("IsVisible", null, null, null).ToSafeBoolean(false))
			{
				this.model.ReadViewer = new TenderFileFormat(node);
				return true;
			}
			else if (this.IsTenderFileFormat(node))
			{
				NavTreeNode item = this.model.Nodes.Where(p =>
				{
					return p.GetValue("IsVisible", null, null, null).ToSafeBoolean(false)
						   && (p.GetValue("Type", null, null, null).ToSafeString() == "投标文件格式"
						   || p.GetValue("WordType", null, null, null).ToSafeString() == "投标文件格式");
				}).FirstOrDefault();

				if (item == null)
				{
					return true;
				}
				this.model.ReadViewer = new TenderFileFormat(item);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Deletion and the flag reset run only inside the confirmation callback. The try block
		/// covers showing the question, not work done later in the callback.
		/// </summary>
		private void MenuItemDelete_OnClick(object sender, RoutedEventArgs e)
		{
			try
			{
				MessageInfo.Question("您确定要删除选中节点吗？", () =>
				{
					this.DeleteNode();
					this.ChangeSignatureFlag();
				});
			}
			catch (Exception ex)
			{
				MessageInfo.ShowWarningInfo("删除节点失败，原因：" + ex.Message);
			}
		}

		private void MenuUpItem_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Flag 0 means move up; MoveNodeByFlag treats every other value, here -1, as move
				// down.
				this.MoveNodeByFlag(0);
				this.ChangeSignatureFlag();
			}
			catch (Exception ex)
			{
				MessageInfo.ShowWarningInfo("节点上移失败，原因：" + ex.Message);
			}
		}

		private void MenuDownItem_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				this.MoveNodeByFlag(-1);
				this.ChangeSignatureFlag();
			}
			catch (Exception ex)
			{
				MessageInfo.ShowWarningInfo("节点下移失败，原因：" + ex.Message);
			}
		}

		/// <summary>
		/// Detects a double click by counting clicks. Each click starts a new 300 ms timer that
		/// resets the count. When the count reaches an even number the second click came in time,
		/// and the text block enters edit mode if it is editable and the node allows CanReName.
		/// </summary>
		private void TreeView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.indexForMousuDoubleClick = this.indexForMousuDoubleClick + 1;
			DispatcherTimer timer = new DispatcherTimer();
			timer.Interval = new TimeSpan(0, 0, 0, 0, 300);
			timer.Tick += delegate (Object s, EventArgs e1) { timer.IsEnabled = false; indexForMousuDoubleClick = 0; };
			timer.IsEnabled = true;
			if (this.indexForMousuDoubleClick % 2 == 0)
			{
				timer.IsEnabled = false;
				this.indexForMousuDoubleClick = 0;
				EditableTextBlock textBlock = sender as EditableTextBlock;
				NavTreeNode Node = this.TreeView.SelectedItem as NavTreeNode;
				if (textBlock.IsEditable && Node.GetValue("CanReName", null, null, null).ToSafeBoolean(false))
				{
					textBlock.IsInEditMode = true;
				}
			}
		}

		/// <summary>
		/// Leaving the editor writes the text into the selected node's Name, so renaming works
		/// through the text block, not through the tree.
		/// </summary>
		private void EditableTextBlock_LostFocus(object sender, RoutedEventArgs e)
		{
			EditableTextBlock textBlock = sender as EditableTextBlock;
			if (textBlock.IsEditable)
			{
				textBlock.IsInEditMode = false;
			}
			var Node = this.TreeView.SelectedItem as NavTreeNode;
			Node.SetValue("Name", textBlock.Text, false);
			this.ChangeSignatureFlag();
		}

		/// <summary>
		/// Saves the current document to _WordPath whenever the control leaves the visual tree.
		/// </summary>
		private void control_Unloaded(object sender, RoutedEventArgs e)
		{
			DocumentHelper.Save(_WordPath);
		}
		/// <summary>
		/// 插入章节
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MenuInsertNode_Click(object sender, RoutedEventArgs e)
		{
			if (this.TreeView.SelectedItem == null)
			{
				MessageInfo.ShowWarningInfo("请选择要插入的节点！");
				return;
			}
			try
			{
				this.ImportFile();
				this.ChangeSignatureFlag();
			}
			catch (Exception ex)
			{
				MessageInfo.ShowWarningInfo("插入章节失败，原因：" + ex.Message);
			}
		}

		/// <summary>
		/// 插入附件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MenuInsertSonNode_Click(object sender, RoutedEventArgs e)
		{
			if (this.TreeView.SelectedItem == null)
			{
				MessageInfo.ShowWarningInfo("请选择要插入的节点！");
				return;
			}
			try
			{
				this.ImprotEnclosure();
				this.ChangeSignatureFlag();
			}
			catch (Exception ex)
			{
				MessageInfo.ShowWarningInfo("插入附件节点失败，原因：" + ex.Message);
			}
		}

		/// <summary>
		/// 打印文档
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Print_Click(object sender, RoutedEventArgs e)
		{
			// The copy goes to a GUID-named PDF in the temp folder, so the working file is not
			// touched. It is then opened with the shell "open" verb, which leaves printing to
			// whatever program handles PDFs.
			String saveWordPath = Path.Combine(Path.GetTempPath(), GuidHepler.GetGuid() + ".pdf");
			if (!DocumentHelper.CheckFileType(this._WordPath))
			{
				MessageInfo.ShowFailInfo("失败，文件被其他软件占用或者不是有效的doc、docx、pdf格式！");
				return;
			}
			DocumentHelper.SaveAs(this._WordPath, saveWordPath);
			Shell32.ShellExecute(IntPtr.Zero, "open", saveWordPath, null, null, Shell32.ShowWindowCommands.SwShow);
		}

		private void ImportEnclosure_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				this.ImprotEnclosure();
				this.ChangeSignatureFlag();
			}
			catch (Exception ex)
			{
				MessageInfo.ShowWarningInfo("插入附件节点失败，原因：" + ex.Message);
			}
		}

		private void ImportFile_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				this.ReplaceCurrentFile();
				this.ChangeSignatureFlag();
			}
			catch (Exception ex)
			{
				MessageInfo.ShowWarningInfo("范本导入失败，原因：" + ex.Message);
			}
		}

		private void TreeViewItem_PreviewMouseRightButtonDown(Object sender, MouseButtonEventArgs e)
		{
			// In WPF, focusing a TreeViewItem also selects it. So a right click moves SelectedItem
			// to the clicked node before the context menu's handlers read it.
			TreeViewItem treeViewItem = VisualUpwardSearch<TreeViewItem>(e.OriginalSource as DependencyObject) as TreeViewItem;
			if (treeViewItem != null)
			{
				treeViewItem.Focus();
				e.Handled = true;
			}
		}

		/// <summary>
		/// Walks up the visual tree to the first ancestor whose type is exactly T, so subclasses of
		/// T do not match. Returns null at the root if none is found.
		/// </summary>
		private static DependencyObject VisualUpwardSearch<T>(DependencyObject source)
		{
			while (source != null && source.GetType() != typeof(T))
				source = VisualTreeHelper.GetParent(source);

			return source;
		}
		#endregion

		#region 新方法

		private void ImprotEnclosure()
		{
			this.Import(true);
		}

		private void ImportFile()
		{
			this.Import(false);
		}

		/// <summary>
		/// Shared import path. The chosen file is copied under a GUID name and converted to PDF if
		/// it is Word, and a new node pointing at it is created. With IsImportSonFile the node
		/// becomes a child of the selection; otherwise it goes right after the selection.
		/// </summary>
		private void Import(bool IsImportSonFile)
		{
			NavTreeNode Node = TreeView.SelectedItem as NavTreeNode;
			if (Node == null)
			{
				MessageInfo.ShowFailInfo("未选中任何节点!");
				return;
			}
			string Extension = string.Empty;
			// A node's Extension attribute narrows the open-dialog filter; without it, DOC, DOCX
			// and PDF are offered.
			if (Node.Node.Attributes["Extension"] != null)
			{
				Extension = Node.Node.GetValue("Extension");
			}
			string title = "范本文件(*.doc;*.docx;*.pdf;*.PDF)|*.doc;*.docx;*.pdf;*.PDF";
			if (!string.IsNullOrEmpty(Extension))
			{
				title = "范本文件(" + Extension + ")|" + Extension;
			}
			OpenFileDialog dialog = new OpenFileDialog()
			{
				Filter = title,
			};
			var result = dialog.ShowDialog();
			Thread.Sleep(1000);
			if (result == true)
			{
				String InputFilePath = dialog.FileName;
				if (!DocumentHelper.CheckFileType(InputFilePath))
				{
					MessageInfo.ShowFailInfo("导入失败，文件被其他软件占用或者不是有效的doc、docx、pdf格式！");
					return;
				}
				String InputFileExtension = Path.GetExtension(InputFilePath);
				// Signed PDFs are refused unless the node sets NoCheckSignature.
				if (InputFileExtension.ToUpper().Equals(".PDF") && !Node.GetValue("NoCheckSignature", null, null, null).ToSafeBoolean(false) && PDFHelper.isSignature(InputFilePath))
				{
					MessageInfo.ShowFailInfo("导入失败，在文件中检测到签章，禁止导入！");
					return;
				}
				ProgressBarWin BarWorkbenchPad = new ProgressBarWin(InputFileExtension.ToUpper() == ".PDF" ? 3 : 10);
				BarWorkbenchPad.Start(() =>
				{
					try
					{
						// The GUID and the original name are joined by the 縣 character so the
						// display name can be split back out later. Example: Report.docx becomes
						// <guid>縣Report.docx.
						String destFileName = GuidHepler.GetGuid() + "縣" + Path.GetFileName(InputFilePath);
						// GetTemplatePath("") never finds a file, since an empty value names a
						// folder, so it falls through to the WordDir/filePath root. Imported files
						// therefore land directly in that root.
						_WordPath = this.GetTemplatePath("") + "\\" + destFileName;
						CopyFile(0, false, InputFilePath, _WordPath);
						BarWorkbenchPad.SetProssBar(10);

						if (InputFileExtension.ToUpper().Equals(".DOCX") || InputFileExtension.ToUpper().Equals(".DOC"))
						{
							BarWorkbenchPad.SetProssBar(20);
							String changeImportWordColor = Node.Node.Attributes["ChangeImportWordColor"] != null ? Node.Node.GetValue("ChangeImportWordColor") : "";
							// Word input is converted into a PDF beside it, passing the node's
							// ChangeImportWordColor setting if present. The viewer then works on
							// the PDF, so _WordPath switches to the .PDF name.
							DocumentHelper.SaveAs(_WordPath, _WordPath.Replace(Path.GetExtension(_WordPath), ".PDF"), DocType.Bidding, null, null, changeImportWordColor);
							BarWorkbenchPad.SetProssBar(70);
							DocumentHelper.CloseFile(_WordPath);
							_WordPath = _WordPath.Replace(Path.GetExtension(_WordPath), ".PDF");
						}
						BarWorkbenchPad.SetProssBar(80);
						System.Xml.XmlElement newChildNode = new DataModel(null).GDoc().CreateElement("Node") as System.Xml.XmlElement;
						newChildNode.SetAttribute("IsChangedPDF", "true");
						// Example: <guid>縣Report.PDF gives the node name Report. Only the text
						// between the first and the second 縣 is used.
						newChildNode.SetAttribute("Name", Path.GetFileNameWithoutExtension(_WordPath).Split('縣')[1]);
						newChildNode.SetAttribute("Value", Path.GetFileName(_WordPath));
						newChildNode.SetAttribute("IsVisible", "true");
						newChildNode.SetAttribute("IsImportWord", "true");
						newChildNode.SetAttribute("Extension", "*.doc;*.docx;*.pdf");
						newChildNode.SetAttribute("CanDelete", "true");
						// IsSelfNode and CanDelete mark the node as user-imported. The move and
						// delete handlers check these attributes before acting.
						newChildNode.SetAttribute("IsSelfNode", "true");
						newChildNode.SetAttribute("CanReName", "true");
						BarWorkbenchPad.SetProssBar(90);
						if (Node != null)
						{
							if (IsImportSonFile)
							{
								Node.Add(newChildNode);
							}
							else
							{
								Node.ParentNode.AddAfterNode(newChildNode, Node);
							}
						}

						model.ReadViewer = DocumentHelper.OpenFile(_WordPath);
					}
					finally
					{
						var iii = this.model.ErrorCount;
						GEB7ServiceManager.WorkBenchService.ModelWorkbenchPadVisible = false;
					}
				});
				// Handing the progress window to the workbench service is what shows it; the
				// import itself runs through the Start callback above.
				GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad = BarWorkbenchPad;
			}
		}

		/// <summary>
		/// 获取扩展模板路径
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		private String GetTemplatePath(String value)
		{
			String FilePath = string.Empty;
			var cpStyle = new DataModel("基本信息").GetValue("项目情况/评标办法", null, null, null);
			String root = System.IO.Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, this._FilePath);

			if (cpStyle != null)
			{
				FilePath = root + "\\" + cpStyle + "\\" + value;
			}
			if (!System.IO.File.Exists(FilePath))
			{
				FilePath = root + "\\common\\" + value;
			}
			if (!System.IO.File.Exists(FilePath))
			{
				FilePath = System.IO.Path.Combine(root, value);
			}
			return FilePath;
		}

		/// <summary>
		/// WordType is checked first, then Type; either equal to 投标文件格式 makes the node a
		/// tender-format node.
		/// </summary>
		private bool IsTenderFileFormat(NavTreeNode node)
		{
			if (node.GetValue("WordType", null, null, null).ToSafeString().Equals("投标文件格式"))
			{
				return true;
			}
			else if (node.GetValue("Type", null, null, null).ToSafeString().Equals("投标文件格式"))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Sets _WordPath from the node's Value and opens it. An extension outside HTML, PDF, DOCX
		/// and DOC clears the viewer and returns.
		/// </summary>
		private void OpenFile(NavTreeNode Node, String bookmark)
		{
			this._GUID = Node.GetValueAsString("GUID");
			this._WordPath = Path.GetFullPath(GetTemplatePath(Node.GetValue("Value", null, null, null).ToSafeString()));
			//根据文件类型(HTML,DOCX，PDF)，打开不同的文件

			String extension = Path.GetExtension(_WordPath).ToUpper();
			// These are substring checks on the uppercased extension, so .DOCX also matches "DOC".
			if (!extension.Contains("HTML")
				&& !extension.Contains("PDF")
				&& !extension.Contains("DOCX")
				&& !extension.Contains("DOC"))
			{
				model.ReadViewer = null;
				this._WordName = string.Empty;
				return;
			}

			if (extension.Contains("HTML"))
			{
				// HTML opens read-only through Options with the bookmark passed in. The bookmark
				// list is hidden, and the data model supplies field values.
				Options options = new Options();
				options.FileName = _WordPath;
				options.Bookmark = bookmark;
				options.ReadOnly = true;
				options.model = new DataModel(_DataPath);
				options.ShowBookMark = false;
				options.GUID = this._GUID;
				model.ReadViewer = DocumentHelper.OpenFile(options);
				this._WordName = _WordPath;
				return;
			}
			else
			{
				model.ReadViewer = DocumentHelper.OpenFile(_WordPath, true, new DataModel(_DataPath), false, this._GUID);
				this._WordName = _WordPath;

				// For PDF and Word the file is opened first, then the viewer jumps to the
				// bookmark.
				DocumentHelper.GoTo(_WordPath, bookmark, DocType.Bidding);
			}
		}

		/// <summary>
		/// Copies the current file and its uppercased DOCX and DOC siblings to matching .bak files,
		/// skipping any that do not exist. RecoveryFiles reverses each copy.
		/// </summary>
		private void BackupFiles()
		{
			String backupWordPath = _WordPath;
			String backupWordPath_bak = String.Format("{0}.bak", backupWordPath);
			if (File.Exists(backupWordPath))
			{
				CopyFile(0, false, backupWordPath, backupWordPath_bak);
			}
			backupWordPath = _WordPath.ToUpper().Replace("PDF", "DOCX");
			backupWordPath_bak = String.Format("{0}.bak", backupWordPath);
			if (File.Exists(backupWordPath))
			{
				CopyFile(0, false, backupWordPath, backupWordPath_bak);
			}
			backupWordPath = _WordPath.ToUpper().Replace("PDF", "DOC");
			backupWordPath_bak = String.Format("{0}.bak", backupWordPath);
			if (File.Exists(backupWordPath))
			{
				CopyFile(0, false, backupWordPath, backupWordPath_bak);
			}
		}

		private void RecoveryFiles()
		{
			String backupWordPath = _WordPath;
			String backupWordPath_bak = String.Format("{0}.bak", backupWordPath);
			if (File.Exists(backupWordPath_bak))
			{
				CopyFile(0, false, backupWordPath_bak, backupWordPath);
			}
			backupWordPath = _WordPath.ToUpper().Replace("PDF", "DOCX");
			backupWordPath_bak = String.Format("{0}.bak", backupWordPath);
			if (File.Exists(backupWordPath_bak))
			{
				CopyFile(0, false, backupWordPath_bak, backupWordPath);
			}
			backupWordPath = _WordPath.ToUpper().Replace("PDF", "DOC");
			backupWordPath_bak = String.Format("{0}.bak", backupWordPath);
			if (File.Exists(backupWordPath_bak))
			{
				CopyFile(0, false, backupWordPath_bak, backupWordPath);
			}
		}

		/// <summary>
		/// Replaces the selected node's file with a user-chosen one. Children of the node are
		/// removed and its Value is pointed at the new PDF. PDF input is copied in place; Word
		/// input is copied and converted to PDF.
		/// </summary>
		private void ReplaceCurrentFile()
		{
			NavTreeNode Node = TreeView.SelectedItem as NavTreeNode;
			if (Node == null)
			{
				MessageInfo.ShowFailInfo("未选中任何节点!");
				return;
			}
			string Extension = string.Empty;
			string ImportDefaultPath = string.Empty;
			if (Node.Node.Attributes["Extension"] != null)
			{
				Extension = Node.Node.GetValue("Extension");
			}
			string title = "范本文件(*.doc;*.docx;*.pdf;*.PDF)|*.doc;*.docx;*.pdf;*.PDF";
			if (!string.IsNullOrEmpty(Extension))
			{
				title = "范本文件(" + Extension + ")|" + Extension;
			}
			if (Node.Node.Attributes["ImportDefaultPath"] != null)
			{
				ImportDefaultPath = Node.Node.GetValue("ImportDefaultPath");
			}
			OpenFileDialog dialog = new OpenFileDialog()
			{
				Filter = title,
			};
			string dfaultFilePath = Path.GetFullPath(GetTemplatePath(Node.GetValue("Value", null, null, null).ToSafeString()));
			if (!string.IsNullOrEmpty(ImportDefaultPath))
			{
				// ImportDefaultPath is relative to the folder of the node's current file, the text
				// up to and including the last backslash.
				dialog.InitialDirectory = dfaultFilePath.Substring(0, dfaultFilePath.LastIndexOf("\\") + 1) + ImportDefaultPath;
			}
			var result = dialog.ShowDialog();
			Thread.Sleep(1000);
			if (result == true)
			{
				String InputFilePath = dialog.FileName;
				if (!DocumentHelper.CheckFileType(InputFilePath))
				{
					MessageInfo.ShowFailInfo("导入失败，文件被其他软件占用或者不是有效的doc、docx、pdf格式！");
					return;
				}
				String InputFileExtension = Path.GetExtension(InputFilePath);
				if (InputFileExtension.ToUpper().Equals(".PDF") && !Node.GetValue("NoCheckSignature", null, null, null).ToSafeBoolean(false) && PDFHelper.isSignature(InputFilePath))
				{
					MessageInfo.ShowFailInfo("导入失败，在文件中检测到签章，禁止导入！");
					return;
				}
				// The Word source is backed up as a template first, so Export_Click can still
				// offer the pre-replacement source.
				this.BackupTemplateFile();

				DocumentHelper.CloseFile(_WordPath, DocType.Tender);
				if (InputFileExtension.ToUpper().Equals(".PDF"))
				{
					ProgressBarWin BarWorkbenchPad = new ProgressBarWin(3);
					BarWorkbenchPad.Start(() =>
					{
						try
						{
							// DeleteFile with type 1 deletes _WordPath itself, the PDF being
							// replaced.
							DeleteFile(0, false, 1);
							if (!string.IsNullOrEmpty(Path.GetExtension(_WordPath)))
							{
								// Replace swaps every occurrence of the extension text in the
								// path, not only the final one.
								_WordPath = _WordPath.Replace(Path.GetExtension(_WordPath), Path.GetExtension(InputFilePath));
							}
							else
							{
								_WordPath = _WordPath + Path.GetExtension(InputFilePath);
							}
							CopyFile(0, false, InputFilePath, _WordPath);
							XmlNodeList ChildrenNodes = Node.Node.ChildNodes;
							// The outer loop keeps making passes until ChildNodes reports no
							// children, so a pass that leaves some nodes behind is followed by
							// another.
							while (ChildrenNodes.Count > 0)
							{
								for (int index = 0; index < ChildrenNodes.Count; ++index)
								{
									Node.DeleteSonNodeWithNoUpdate(ChildrenNodes[index]);
								}
							}
							BarWorkbenchPad.SetProssBar(50);
							this.model.ReadViewer = DocumentHelper.OpenFile(_WordPath);
							Node.SetValue("Value", Path.GetFileName(_WordPath));
						}
						finally
						{
							var iii = this.model.ErrorCount;
							GEB7ServiceManager.WorkBenchService.ModelWorkbenchPadVisible = false;
						}
					});

					GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad = BarWorkbenchPad;

				}
				else if (InputFileExtension.ToUpper().Equals(".DOCX") || InputFileExtension.ToUpper().Equals(".DOC"))
				{
					String changeImportWordColor = Node.Node.Attributes["ChangeImportWordColor"] != null ? Node.Node.GetValue("ChangeImportWordColor") : "";
					ProgressBarWin BarWorkbenchPad = new ProgressBarWin(String.IsNullOrEmpty(changeImportWordColor) ? 10 : 18);
					BarWorkbenchPad.Start(() =>
					{
						try
						{
							DeleteFile(0, false, 1);
							string wordExtension = string.Empty;
							// The old Word source is found by checking for a DOCX sibling, with
							// DOC as the fallback; that file is closed and deleted before the new
							// one takes its extension.
							if (File.Exists(_WordPath.ToUpper().Replace("PDF", "DOCX")))
							{
								wordExtension = ".DOCX";
							}
							else
							{
								wordExtension = ".DOC";
							}
							if (!string.IsNullOrEmpty(Path.GetExtension(_WordPath)))
							{
								_WordPath = _WordPath.Replace(Path.GetExtension(_WordPath), wordExtension);
								DocumentHelper.CloseFile(_WordPath);
								// Type 0 tells DeleteFile to delete the DOCX or DOC sibling of
								// _WordPath rather than _WordPath itself.
								DeleteFile(0, false, 0);
								_WordPath = _WordPath.Replace(Path.GetExtension(_WordPath), InputFileExtension);
							}
							else
							{
								_WordPath = _WordPath + InputFileExtension;
							}
							//先复制文件到目标文件
							BarWorkbenchPad.SetProssBar(10);
							CopyFile(0, false, InputFilePath, _WordPath);
							BarWorkbenchPad.SetProssBar(15);
							if (string.IsNullOrEmpty(changeImportWordColor))
							{
								DocumentHelper.SaveAs(_WordPath, _WordPath.Replace(Path.GetExtension(_WordPath), ".PDF"), DocType.Bidding, null, null, null);
								BarWorkbenchPad.SetProssBar(60);
								DocumentHelper.CloseFile(_WordPath);
								BarWorkbenchPad.SetProssBar(70);
							}
							else
							{
								// With a colour change, an unaltered copy is saved as
								// .original.PDF before the coloured .PDF. The input is then copied
								// over the Word file again to restore its original content.
								DocumentHelper.SaveAs(_WordPath, _WordPath.Replace(Path.GetExtension(_WordPath), ".original.PDF"), DocType.Bidding, null, null, null);
								DocumentHelper.CloseFile(_WordPath);
								BarWorkbenchPad.SetProssBar(50);
								DocumentHelper.SaveAs(_WordPath, _WordPath.Replace(Path.GetExtension(_WordPath), ".PDF"), DocType.Bidding, null, null, changeImportWordColor);
								DocumentHelper.CloseFile(_WordPath);
								BarWorkbenchPad.SetProssBar(65);
								CopyFile(0, false, InputFilePath, _WordPath);
								BarWorkbenchPad.SetProssBar(70);
							}
							// The viewer and the node's Value both use the PDF produced above, not
							// the Word file.
							_WordPath = _WordPath.Replace(Path.GetExtension(_WordPath), ".PDF");
							XmlNodeList ChildrenNodes = Node.Node.ChildNodes;
							while (ChildrenNodes.Count > 0)
							{
								for (int index = 0; index < ChildrenNodes.Count; ++index)
								{
									Node.DeleteSonNodeWithNoUpdate(ChildrenNodes[index]);
								}
							}
							BarWorkbenchPad.SetProssBar(80);
							model.ReadViewer = DocumentHelper.OpenFile(_WordPath);
							Node.SetValue("Value", Path.GetFileName(_WordPath));
							BarWorkbenchPad.SetProssBar(90);
						}
						finally
						{
							var iii = this.model.ErrorCount;
							GEB7ServiceManager.WorkBenchService.ModelWorkbenchPadVisible = false;
						}
					});

					GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad = BarWorkbenchPad;
				}
			}
		}

		/// <summary>
		/// 复制文件
		/// </summary>
		/// <param name="excuteCount">次数</param>
		/// <param name="isSuccess">是否成功</param>
		/// <param name="sourceFile">源文件</param>
		/// <param name="destFile">目标文件</param>
		private void CopyFile(int excuteCount, bool isSuccess, String sourceFile, String destFile)
		{
			if (excuteCount > 5 | isSuccess)
			{
				return;
			}
			excuteCount = excuteCount + 1;
			try
			{
				Thread.Sleep(80);
				File.Copy(sourceFile, destFile, true);
				isSuccess = true;
			}
			catch (Exception ex)
			{
				CopyFile(excuteCount, isSuccess, sourceFile, destFile);
			}
		}

		/// <summary>
		/// Deletes either _WordPath (extensionType 1) or its DOCX or DOC sibling (extensionType 0).
		/// It retries up to six times like CopyFile and swallows the final failure. A missing file
		/// counts as done.
		/// </summary>
		private void DeleteFile(int excuteCount, bool isSuccess, int extensionType)
		{
			String currentWordPath = _WordPath;
			if (excuteCount > 5 | isSuccess)
			{
				return;
			}
			excuteCount = excuteCount + 1;
			try
			{
				Thread.Sleep(80);
				if (extensionType == 0)
				{
					currentWordPath = _WordPath.Replace(Path.GetExtension(_WordPath), File.Exists(_WordPath.ToUpper().Replace(Path.GetExtension(_WordPath), ".DOCX")) ? ".DOCX" : ".DOC");
				}
				if (File.Exists(currentWordPath))
				{
					File.Delete(currentWordPath);
				}
				isSuccess = true;
			}
			catch (Exception ex)
			{
				DeleteFile(excuteCount, isSuccess, extensionType);
			}
		}

		/// <summary>
		/// Climbs parent nodes until one is not a bookmark and returns it. Any exception on the way
		/// gives null.
		/// </summary>
		private NavTreeNode GetBookMarkWordNodeBySonNode(NavTreeNode SonNode)
		{
			NavTreeNode retNode = null;
			try
			{
				NavTreeNode node = SonNode.ParentNode;
				if (!node.GetValue("IsBookMark", null, null, null).ToSafeBoolean(false))
				{
					return node;
				}
				return GetBookMarkWordNodeBySonNode(node);
			}
			catch (Exception ex)
			{
				retNode = null;
			}
			return retNode;
		}

		/// <summary>
		/// Moves the selected node one place up (flag 0) or down (other values). It swaps only with
		/// a neighbour whose IsSelfNode is "true". The node is removed from its parent and
		/// re-inserted before or after that neighbour.
		/// </summary>
		private void MoveNodeByFlag(int upOrDownFlag)
		{
			NavTreeNode Node = TreeView.SelectedItem as NavTreeNode;
			if (Node != null)
			{
				System.Xml.XmlNode SelectedNode = Node.Node;
				if (upOrDownFlag.Equals(0))
				{
					NavTreeNode PreNode = Node.PreviewNode;
					if (PreNode != null)
					{
						var isSelfNode = PreNode.GetValue("IsSelfNode").ToString();
						if (isSelfNode == "true")
						{
							Node.ParentNode.DeleteSonNode(SelectedNode);
							Node.ParentNode.AddBeforeNode(SelectedNode, PreNode);
						}
						else
						{
							MessageInfo.ShowWarningInfo("只能在自己新导入的章节之间移动！");
							return;
						}
					}
					else
					{
						MessageInfo.ShowWarningInfo("已经为第一个节点，不可以上移！");
						return;
					}
				}
				else
				{
					NavTreeNode NextNode = Node.NextNode;
					if (NextNode != null)
					{
						var isSelfNode = NextNode.GetValue("IsSelfNode").ToString();
						if (isSelfNode == "true")
						{

							Node.ParentNode.DeleteSonNode(SelectedNode);
							Node.ParentNode.AddAfterNode(SelectedNode, NextNode);
						}
						else
						{
							MessageInfo.ShowWarningInfo("只能在自己新导入的章节之间移动！");
							return;
						}
					}
					else
					{
						MessageInfo.ShowWarningInfo("已经为最后一个节点，不可以下移！");
						return;
					}
				}
			}
			else
			{
				MessageInfo.ShowWarningInfo("未选中任何节点！");
			}

		}

		/// <summary>
		/// 修改编制签章及pdf转换标记
		/// </summary>
		private void ChangeSignatureFlag()
		{
			var model = new DataModel("签章/文件是否已转换");
			model.SetValue("Value", "False", false);
		}

		/// <summary>
		/// 删除节点
		/// </summary>
		private void DeleteNode()
		{
			NavTreeNode Node = TreeView.SelectedItem as NavTreeNode;
			if (Node != null)
			{
				if (Node.GetValue("CanDelete", null, null, null).ToSafeBoolean(false))
				{
					DocumentHelper.CloseFile(_WordPath);
					System.Xml.XmlNode SelectedNode = Node.Node;
					Node.ParentNode.DeleteSonNode(SelectedNode);
					DeleteFile(0, false, 1);
					model.ReadViewer = null;
				}
				else
				{
					MessageInfo.ShowWarningInfo("此文件不可删除");
				}
			}
			else
			{
				MessageInfo.ShowWarningInfo("未选中任何节点！");
			}
		}

		/// <summary>
		/// Appends a change record to the change list of the last item under 编制答疑/答疑列表. The row is
		/// cloned from that list's NewRowTemplate. Nodes named ErrorCount are ignored, and any
		/// exception is swallowed.
		/// </summary>
		private void AddChangeToAnswerList(XmlNode node, String oldValue, String value, int Type)
		{
			try
			{

				if (node.Name.Equals("ErrorCount"))
				{
					return;
				}

				DataModel listModel = new DataModel("编制答疑/答疑列表");
				if (listModel == null)
				{
					return;
				}

				int count = listModel.Node.SelectNodes("Item").Count;
				if (count > 0)
				{
					XmlNode parentNode = node.ParentNode;
					// XPath positions start at 1, so Item[count] is the last existing item.
					// Example: with three items it addresses Item[3].
					DataModel model = new DataModel(@"编制答疑/答疑列表/Item[" + count + "]/答疑对比表/修改变更列表");
					if (model != null && model.Node != null)
					{
						XmlNode templateNode = model.Node.SelectSingleNode(@"Extension/Controls/NewRowTemplate/Item");
						if (templateNode != null)
						{
							String parentName = string.Empty;
							String currentName = string.Empty;
							if (parentNode != null && parentNode.Attributes["Name"] != null)
							{
								parentName = parentNode.GetValue("Name");
							}
							else
							{
								parentName = parentNode.Name;
							}

							if (node != null && node.Attributes["Name"] != null)
							{
								currentName = node.GetValue("Name");
							}
							else
							{
								currentName = node.Name;
							}
							String vvv = string.Empty;

							// Type codes: 1 new chapter, 2 new child chapter, 3 delete, 4 rename,
							// 5 re-import, 6 move up, 7 move down. For codes 1, 3, 4, 6 and 7 the
							// row's name is the parent's name instead of the node's own.
							switch (Type)
							{
								case 1:
									vvv = "新增章节:" + value;
									currentName = parentName;

									break;

								case 2:
									vvv = "新增子章节:" + value;
									break;

								case 3:
									vvv = "删除章节:" + value;
									currentName = parentName;
									break;

								case 4:
									vvv = "重命名为:" + value;
									currentName = parentName;
									break;

								case 5:
									vvv = "重新导入文件";
									break;

								case 6:
									vvv = "上移章节:" + value;
									currentName = parentName;
									break;

								case 7:
									vvv = "下移章节:" + value;
									currentName = parentName;
									break;
							}

							XmlNode tmpNode = templateNode.Clone();
							(tmpNode as XmlElement).SetAttribute("Name", parentName);
							// The 章节 cell takes the Name of the view model's first Node child and
							// falls back to 示范文本 when it is missing or empty.
							if (this.model.Node.SelectSingleNode("Node") != null && !string.IsNullOrEmpty(this.model.Node.SelectSingleNode("Node").GetValue("Name")))
							{
								(tmpNode.SelectSingleNode("章节") as XmlElement).SetAttribute("Value", this.model.Node.SelectSingleNode("Node").GetValue("Name"));
							}
							else
							{
								(tmpNode.SelectSingleNode("章节") as XmlElement).SetAttribute("Value", "示范文本");
							}
							(tmpNode.SelectSingleNode("名称") as XmlElement).SetAttribute("Value", currentName);
							(tmpNode.SelectSingleNode("变更原内容") as XmlElement).SetAttribute("Value", oldValue);
							(tmpNode.SelectSingleNode("变更后内容") as XmlElement).SetAttribute("Value", vvv);
							// The row is appended to the list node of the local DataModel, not to
							// this control's view model.
							model.Node.AppendChild(tmpNode);
						}
					}
				}

			}
			catch (Exception ex)
			{

			}


		}
		#endregion
	}
}
