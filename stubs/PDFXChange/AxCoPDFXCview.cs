// Stand-in for the PDF-XChange Viewer ActiveX control (AxPDFXCviewAxLib.AxCoPDFXCview): a plain WinForms
// control that keeps the open documents by id; it renders nothing and ignores display properties.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace AxPDFXCviewAxLib
{
    public class AxCoPDFXCview : Control, ISupportInitialize
    {
        readonly Dictionary<int, string> documents = new Dictionary<int, string>();
        int nextId = 1;
        int activeId;

        public bool ReadOnly { get; set; }

        public AxHost.State OcxState { get; set; }

        public void BeginInit() { }

        public void EndInit() { }

        public void SetDevInfo(string devKey, string devCode) { }

        public void OpenDocument(string path, object password, out int docId, int flags)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException("PDF not found", path);
            docId = nextId++;
            documents[docId] = path;
            activeId = docId;
        }

        public void GetActiveDocument(out int docId)
        {
            docId = activeId;
        }

        public void PrintDocument(int docId, int flags)
        {
            CheckDocument(docId);
        }

        public void ExportDocument(int docId, int flags)
        {
            CheckDocument(docId);
        }

        public void CloseDocument(int docId, int flags)
        {
            CheckDocument(docId);
            documents.Remove(docId);
            if (activeId == docId)
                activeId = 0;
        }

        public void CloseAllDocuments()
        {
            documents.Clear();
            activeId = 0;
        }

        public void SetProperty(string name, object value, int flags) { }

        public void GetTextFromResult(int hResult, out string text)
        {
            text = string.Format("0x{0:X8}", hResult);
        }

        void CheckDocument(int docId)
        {
            if (!documents.ContainsKey(docId))
                throw new ArgumentException("No such document: " + docId);
        }
    }
}
