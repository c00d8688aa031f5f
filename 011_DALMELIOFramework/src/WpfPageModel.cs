/*
 * Base page model for WPF pages. Subclasses that override ListenDataChanged receive every
 * DataModel property change on the UI thread. It also exposes a selection flag and three flags,
 * read live from the current solution or from debug mode, for binding.
 */
namespace DALMELIO.Framework
{
    using Newtonsoft.Json;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml.Serialization;

    public abstract class WpfPageModel : PageModelBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isSelected;

        public WpfPageModel()
        {
            // GetMethod returns the most derived override, so its declaring type differs from
            // WpfPageModel only when a subclass overrides the method; otherwise no handler is
            // attached. DataModel must already exist when this constructor runs.
            if (GetType().GetMethod("ListenDataChanged").DeclaringType != typeof(WpfPageModel))
            {
                DataModel.PropertyChanged += delegate (object sender, PropertyChangedEventArgs e) 
                {
                    try
                    {
                        // Invoke blocks the raising thread until the handler has run on the UI
                        // dispatcher. An exception is logged and shown instead of being thrown to
                        // the code that raised the change.
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => { this.ListenDataChanged(e); }));
                    }
                    catch (Exception exception)
                    {
                        ServiceManager.LogAndShow(exception);
                    }
                };
            }
        }

        public virtual void ListenDataChanged(PropertyChangedEventArgs e)
        {
        }

        [JsonIgnore, XmlIgnore]
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                if (this.isSelected != value)
                {
                    this.isSelected = value;
                    this.RaisePropertyChanged("IsSelected");
                }
            }
        }

        [JsonIgnore, XmlIgnore]
        public bool 答疑阶段不可编辑
        {
            get
            {
                // The getter always reads the current solution, while the setter stores nothing
                // and only raises when the assigned value differs, so bindings re-read the live
                // value. Example: with IsAnswer true, assigning false raises the notification, and
                // the binding still reads true.
                return ServiceManager.SlnService.CurrentSln.IsAnswer;
            }
            set
            {
                if (this.答疑阶段不可编辑 != value)
                {
                    this.RaisePropertyChanged("答疑阶段不可编辑");
                }
            }
        }

        [JsonIgnore, XmlIgnore]
        public bool 答疑阶段不可用
        {
            get
            {
                return !ServiceManager.SlnService.CurrentSln.IsAnswer;
            }
            set
            {
                if (this.答疑阶段不可用 != value)
                {
                    this.RaisePropertyChanged("答疑阶段不可用");
                }
            }
        }

        [JsonIgnore, XmlIgnore]
        public bool 仅调试模式可见
        {
            get
            {
                return ServiceManager.IsDebug;
            }
            set
            {
                if (this.仅调试模式可见 != value)
                {
                    this.RaisePropertyChanged("仅调试模式可见");
                }
            }
        }
    }
}
