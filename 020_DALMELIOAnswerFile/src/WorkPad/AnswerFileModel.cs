/*
 * View model for one entry of the answer-file list, bound to the XML node at the given path.
 * IsEnableEidite and IsSelected raise change notifications. Title, CreatTime, FilePath and
 * FileInfoPath are plain fields that hold only what callers assign.
 */
using System;
using DALMELIO.Core;
using DALMELIO.Core.ViewModels;

namespace DALMELIO.AnswerFile.WorkPad
{
    public class AnswerFileModel : DataModel
    {
        public AnswerFileModel(string path) : base(path)
        {
            this.NodePath = path;
        }
        bool isEnableEidite;
        public bool IsEnableEidite
        {
            get
            {
                // Re-read from this node's isEnableEidite value on every get, so a value set
                // through the setter is replaced by the stored one at the next read.
                isEnableEidite = GetValue("isEnableEidite").ToSafeBoolean();
                return isEnableEidite;
            }
            set
            {
                SetProperty(ref isEnableEidite, value, "IsEnableEidite");
            }
        }
        string title;
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                // Assignments do not raise PropertyChanged, so bindings see later changes only if
                // they are refreshed some other way.
                this.title = value;
            }
        }

        string creatTime;
        public string CreatTime
        {
            get
            {
                return creatTime;
            }
            set { creatTime = value; }
        }

        bool _isSelected=false;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                SetProperty(ref _isSelected, value, "IsSelected");
            }
        }
        string filePath;
        public string FilePath
        {

            get
            {
                return filePath;
            }
            set
            {
                filePath = value;
            }
        }
        string fileInfoPath;
        public string FileInfoPath
        {

            get
            {
                return fileInfoPath;
            }
            set
            {
                fileInfoPath = value;
            }
        }
        /// <summary>
        /// 当前节点绑定路径
        /// </summary>
        public string NodePath { get; set; }
        public int NodeIndex { get; set; }
    }
}
