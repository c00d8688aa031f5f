/*
 * Builds the list of answer entries for the current solution's project and rolls their error
 * counts upward. AnswerListPageModel creates one AnswerPageModel per project answer, highest No
 * first. Each AnswerPageModel holds a single TabPageModel, which pairs an AnswerNotePageModel with
 * a view found by ViewLocator. The note model points at a fixed PDF path under the answer's
 * folder, shows that PDF in a PdfBrowser when it exists, and lets the user import a .doc, .docx or
 * .pdf to that path. SumErrorCount runs list → answer → tab → note, and the only source of an
 * error is a missing note file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace DALMELIO.Framework
{
    /// <summary>
    /// Page for one answer's note document; the edit flag it receives decides whether the note may
    /// be replaced.
    /// </summary>
    public class AnswerNotePageModel : WpfPageModel
    {
        private bool _canEdit;
        public bool CanEdit
        {
            get { return _canEdit; }
            set
            {
                // Every setter in this document returns early on an unchanged value, so
                // PropertyChanged fires only on a real change; strings are compared ordinally.
                if (_canEdit == value)
                    return;
                _canEdit = value;
                RaisePropertyChanged("CanEdit");
            }
        }

        private string folder;
        public string Folder
        {
            get { return folder; }
            set
            {
                if (string.Equals(folder, value, StringComparison.Ordinal))
                    return;
                folder = value;
                RaisePropertyChanged("Folder");
            }
        }

        private string _file;
        public string NoteFile
        {
            get { return _file; }
            set
            {
                if (string.Equals(_file, value, StringComparison.Ordinal))
                    return;
                _file = value;
                RaisePropertyChanged("NoteFile");
            }
        }

        private string btnText;
        public string BtnText
        {
            get { return btnText; }
            set
            {
                if (string.Equals(btnText, value, StringComparison.Ordinal))
                    return;
                btnText = value;
                RaisePropertyChanged("BtnText");
            }
        }

        private PdfBrowser fileBrowser;
        public PdfBrowser FileBrowser
        {
            get { return fileBrowser; }
            set
            {
                if (object.Equals(fileBrowser, value))
                    return;
                fileBrowser = value;
                RaisePropertyChanged("FileBrowser");
            }
        }

        private ICommand _importCommand;
        public ICommand ImportCommand
        {
            get { return _importCommand; }
            set
            {
                if (object.Equals(_importCommand, value))
                    return;
                _importCommand = value;
                RaisePropertyChanged("ImportCommand");
            }
        }
        public AnswerNotePageModel(Answer answer, bool edit)
        {
            // The caller passes AnswerPageModel.CanDelete here, so only the highest-numbered
            // answer gets an editable note.
            CanEdit = edit;
            FileBrowser = new PdfBrowser();
            Folder = answer.Folder;
            BtnText = "导入答疑说明";
            // The note always sits at WorkRoot, then Folder, then a fixed subfolder and file name;
            // e.g. WorkRoot D:\w and Folder A1 give a path under D:\w\A1. Both import and error
            // counting use this same path.
            NoteFile = Path.Combine(ServiceManager.SlnService.CurrentSln.WorkRoot, Folder, "答疑", "答疑说明.pdf");
            // Only an existing note is loaded into the browser and switches the caption to the
            // re-import text; otherwise the caption set just above stays.
            if (File.Exists(NoteFile))
            {
                BtnText = "重新导入答疑说明";
                FileBrowser.LoadFile(NoteFile, true);
            }

            ImportCommand = new RelayCommand(ImportFileHandler);
        }
        /// <summary>
        /// Lets the user pick a .doc, .docx or .pdf file and passes NoteFile to GFileHelper as the
        /// import target; the callback then updates the caption and the viewer.
        /// </summary>
        private void ImportFileHandler(object sender)
        {
            try
            {
                string filter = "*.doc;*.docx;*.pdf";
                GFileHelper.SelectAndImportFile(NoteFile, filter, true, (succeed, extensionOfSource) =>
                {
                    // The caption changes only on success, but the viewer reloads whenever the
                    // target file exists, so an earlier note stays visible after a failed import.
                    if (succeed)
                        BtnText = "重新导入答疑说明";
                    if (File.Exists(NoteFile))
                        FileBrowser.LoadFile(NoteFile, true);
                });
            }
            catch (Exception ex)
            {
                // Exceptions raised during this call are logged and shown to the user instead of
                // reaching the command that invoked the handler.
                ServiceManager.LogAndShow("导入失败", ex);
            }
        }
        /// <summary>
        /// Reports one error when the note PDF is missing and zero otherwise, and stores that value
        /// in ErrorCount for the totals above it.
        /// </summary>
        public override int SumErrorCount()
        {
            int number = 0;
            if (!File.Exists(NoteFile))
                number += 1;
            ErrorCount = number;
            return ErrorCount;
        }
    }
    /// <summary>
    /// Wraps one page model as a tab: a title, the model and a view that displays it.
    /// </summary>
    public class TabPageModel : WpfPageModel
    {
        private string title;

        public string Title
        {
            get { return title; }
            set
            {
                if (string.Equals(title, value, StringComparison.Ordinal))
                    return;
                title = value;
                RaisePropertyChanged("Title");
            }
        }

        private WpfPageModel pagemodel;
        public WpfPageModel PageModel
        {
            get { return pagemodel; }
            // Only the constructor assigns this, so a tab's model stays paired with the view built
            // for it.
            private set
            {
                if (object.Equals(pagemodel, value))
                    return;
                pagemodel = value;
                RaisePropertyChanged("PageModel");
            }
        }

        private System.Windows.Controls.UserControl contentViewer;
        public System.Windows.Controls.UserControl ContentViewer
        {
            get { return contentViewer; }
            set
            {
                if (object.Equals(contentViewer, value))
                    return;
                contentViewer = value;
                RaisePropertyChanged("ContentViewer");
            }           
        }
        public TabPageModel(WpfPageModel pagemodel)
        {
            // A null model is rejected at once because the view lookup and SumErrorCount both
            // dereference it.
            if(pagemodel == null)
                throw new Exception("pagemodel不能为Null");
            PageModel = pagemodel;
            // ViewLocator picks a view for the model; setting DataContext afterwards makes that
            // view bind to this exact model instance.
            ContentViewer = ViewLocator.AutoWireViewModel(PageModel) as System.Windows.Controls.UserControl;
            ContentViewer.DataContext = PageModel;
        }
        /// <summary>
        /// A tab adds no errors of its own and only forwards its wrapped model's count.
        /// </summary>
        public override int SumErrorCount()
        {
            return PageModel.SumErrorCount();
        }
    }
    /// <summary>
    /// One answer entry in the list: its caption, date, delete right and tabs.
    /// </summary>
    public class AnswerPageModel : WpfPageModel
    {
        private string title;

        public string Title
        {
            get { return title; }
            set
            {
                if (string.Equals(title, value, StringComparison.Ordinal))
                    return;
                title = value;
                RaisePropertyChanged("Title");
            }
        }

        private string createTime;

        public string CreateTime
        {
            get { return createTime; }
            set
            {
                if (string.Equals(createTime, value, StringComparison.Ordinal))
                    return;
                createTime = value;
                RaisePropertyChanged("CreateTime");
            }
        }

        private bool _canDelete;

        public bool CanDelete
        {
            get { return _canDelete; }
            private set
            {
                if (_canDelete == value)
                    return;
                _canDelete = value;
                RaisePropertyChanged("CanDelete");
            }
        }

        private List<TabPageModel> pages;
        public List<TabPageModel> Pages
        {
            get { return pages; }
            set
            {
                if (object.Equals(pages, value))
                    return;
                pages = value;
                RaisePropertyChanged("Pages");
            }
        }

        private int selectedIndex;
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (selectedIndex == value)
                    return;
                selectedIndex = value;
                RaisePropertyChanged("SelectedIndex");
            }
        }
        public AnswerPageModel(Answer answer)
        {
            Title = string.Format("答疑文件{0}", answer.No);
            // The date shows as a four-digit year, month and day separated by dots.
            CreateTime = string.Format("{0}", answer.Time.ToString("yyyy.MM.dd"));
            // The Count check stops Max from throwing on an empty list. Only the answer whose No
            // equals the project's highest No may be deleted; e.g. with Nos 1, 2 and 3, only
            // answer 3 qualifies.
            CanDelete = ServiceManager.SlnService.CurrentSln.Project.Answers.Count > 0
                        && ServiceManager.SlnService.CurrentSln.Project.Answers.Max(p => p.No) == answer.No;
            Pages = new List<TabPageModel>();
           // The same flag grants edit rights on the note page.
           var answerNote = new AnswerNotePageModel(answer, CanDelete);
            Pages.Add(new TabPageModel(answerNote) { Title = "答疑说明" });
            // Selects the first tab, which is the note page.
            SelectedIndex = 0;

        }
        /// <summary>
        /// Sums the counts of all tabs, which currently means the single note tab.
        /// </summary>
        public override int SumErrorCount()
        {
            int number = 0;
            foreach (TabPageModel item in Pages)
            {
                number += item.SumErrorCount();
            }
            ErrorCount = number;
            return ErrorCount;
        }
    }
    /// <summary>
    /// Top-level list of answers, with delete handling and the overall error total.
    /// </summary>
    public class AnswerListPageModel : WpfPageModel
    {
        private List<AnswerPageModel> answerList;
        public List<AnswerPageModel> AnswerList
        {
            get { return answerList; }
            set
            {
                if (object.Equals(answerList, value))
                    return;
                answerList = value;
                RaisePropertyChanged("AnswerList");
            }
        }

        private System.Windows.Controls.UserControl selectedPage;
        public System.Windows.Controls.UserControl SelectedPage
        {
            get { return selectedPage; }
            set
            {
                if (object.Equals(selectedPage, value))
                    return;
                selectedPage = value;
                RaisePropertyChanged("SelectedPage");
            }
        }

        /// <summary>
        /// Reads the current solution's project during construction, so that project must already
        /// be available.
        /// </summary>
        public AnswerListPageModel()
        {
            LoadAnswers();
        }
        private void LoadAnswers()
        {
            AnswerList = new List<AnswerPageModel>();
            // Sorting by descending No puts the newest answer first; e.g. Nos 1, 3, 2 become 3, 2,
            // 1.
            foreach (var item in ServiceManager.SlnService.CurrentSln.Project.Answers.OrderByDescending(p => p.No))
            {
                AnswerList.Add(new AnswerPageModel(item));
            }
            // The Count check avoids indexing an empty list; the first entry, the highest-numbered
            // one, is preselected.
            if (AnswerList.Count > 0)
                AnswerList[0].IsSelected = true;
        }
        /// <summary>
        /// Deletes only after the user confirms the warning; the deletion itself is left to
        /// WorkBenchService, and this handler does not rebuild AnswerList.
        /// </summary>
        public void DeleteHandler(object sender)
        {
            try
            {
                if (GMessageHelper.Question("删除后，该文件将不可恢复。\r\n是否确定删除？"))
                {
                    ServiceManager.WorkBenchService.DeleteAnswerFile();
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex, "");
            }
        }

        /// <summary>
        /// LoadAnswers always assigns AnswerList in the constructor, so the loop never meets a null
        /// list.
        /// </summary>
        public override int SumErrorCount()
        {
            int number = 0;
            foreach (var item in AnswerList)
                number += item.SumErrorCount();
            ErrorCount = number;
            return ErrorCount;
        }
    }
}
