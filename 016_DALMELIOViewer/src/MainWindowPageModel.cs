/*
 * Holds the main window's title and the page shown in its main pad. Each setter raises a change
 * notification through the base class only when its value actually changes. The constructor sets
 * the initial title and makes an OpenSolutionPage the starting pad.
 */
using System;
using System.Windows.Controls;
using DALMELIO.Framework;

namespace DALMELIO.Viewer
{
    public class MainWindowPageModel : NotifyModel
    {
        private string _title;
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                // The ordinal comparison returns early on an equal value, so no notification fires
                // for it.
                if (string.Equals(_title, value, StringComparison.Ordinal))
                {
                    return;
                }
                _title = value;
                RaisePropertyChanged("Title");
            }
        }

        private UserControl _mainPad;
        public UserControl MainPad
        {
            get
            {
                return _mainPad;
            }
            set
            {
                if (Equals(_mainPad, value))
                {
                    return;
                }
                _mainPad = value;
                RaisePropertyChanged("MainPad");
            }
        }

        public MainWindowPageModel()
        {
            Title = "电子标书查看工具";
            MainPad = new OpenSolutionPage();
        }
    }
}
