/*
 * Holds the main window's bindable title and the user control shown as its main pad, starting with
 * a fixed title and a StartUp control.
 */
using System;
using System.Windows.Controls;
using DALMELIO.Framework;

namespace DALMELIO.Bidder
{
    public class MainWindowPageModel : NotifyModel
    {
        private string _title;

        public string Title
        {
            get { return _title; }
            set
            {
                // An unchanged title, including null replaced by null, returns early so no change
                // notification is raised.
                if (string.Equals(_title, value, StringComparison.Ordinal)) return;
                _title = value;
                RaisePropertyChanged();
            }
        }
        private UserControl _mainPad;

        public UserControl MainPad
        {
            get { return _mainPad; }
            set
            {
                // Static Equals tolerates a null current pad, so the constructor's first
                // assignment still notifies.
                if (Equals(_mainPad, value)) return;
                _mainPad = value;
                RaisePropertyChanged();
            }
        }

        public MainWindowPageModel()
        {
            Title = "电子投标书编制工具";
            MainPad = new StartUp();
        }
    }
}
