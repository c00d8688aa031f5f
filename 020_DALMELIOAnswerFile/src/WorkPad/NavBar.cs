/*
 * Tab entry of the answer-file work pad, backed by a DataModel path. ViewContent picks the view by
 * node name and caches it, so raising ViewContent from AnswerFile refreshes the same control
 * instead of building a new one.
 */
using DALMELIO.Core;
using DALMELIO.Core.Commanding;
using DALMELIO.Core.Documents;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace DALMELIO.AnswerFile.WorkPad
{
    public class NavBar : DataModel
    {

        public string Title { get; set; }

        private AnswerFilsList answerFilsList;
        private AnswerFileInfo answerFileInfo;
        private UserControl _ViewContent;
        public UserControl ViewContent
        {
            get
            {
                // The 答疑对比表 node gets an AnswerFilsList and every other node gets an
                // AnswerFileInfo, each created once per NavBar from NodePath. NodePath must
                // therefore be set before the first read, as AnswerFile.Model.InitNodes does.
                if (NodeName.Equals("答疑对比表"))
                {
                    if (null == answerFilsList)
                    {
                        answerFilsList = new AnswerFilsList(NodePath);
                    }
                    _ViewContent = answerFilsList;
                }
                else
                {
                    if (null == answerFileInfo)
                    {
                        answerFileInfo = new AnswerFileInfo(NodePath);
                    }
                    _ViewContent= answerFileInfo;
                }
                return _ViewContent;
            }
            set { SetProperty(ref _ViewContent, value, "ViewContent"); }
        }
        public string AnswerFileName { get; set; }
        /// <summary>
        /// The value is not stored in this object: it reads and writes the FilePath value of the
        /// backing node.
        /// </summary>
        public string FilePath { get { return GetValueAsString("FilePath"); } set { this.SetValue("FilePath", value, false); } }
        public int NodeIndex { get; set; }
        public string NodePath { get; set; }
        public object Props { get; set; }
        public ObservableCollection<NavBar> Items { get; set; }
        public NavBar Parent { get; set; }
        public NavBar(string path, string filepath) : base(path)
        {
            Items = new ObservableCollection<NavBar>();
        }
        public string ImportTitle
        {
            get
            {
                // The caption is the node name with a re-import prefix, e.g. node name X gives
                // "重新导入X".
                return "重新导入" + NodeName;
            }
        }

        public RelayCommand ImportCommand
        {
            get
            {
                return new RelayCommand(sender =>
                {
                },()=> true
                );
            }
        }

    }
}
