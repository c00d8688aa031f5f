/*
 * The central view model for the installer window. It builds one instance of each page view and
 * passes itself to each, so the pages share its state, and exposes them as bindable properties.
 * Detection and installation state drive a group of computed Enabled flags. Whenever either state
 * changes, the view model raises change notifications for those flags again so bindings re-read
 * them. The install directory is read from and written to the shared WixBA.Model.
 */
using System;
using System.ComponentModel;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using DALMELIO.WixBA.ViewModel;
using DALMELIO.WixBA.PageView;

namespace DALMELIO.WixBA
{
    public class RootViewModel : BaseModel
    {
        /// <summary>
        /// These page views are created once in the constructor. Their setters raise change
        /// notifications, so bindings follow a replaced page.
        /// </summary>
        UserControl _welcome;
        UserControl _uninstall;
        UserControl _license;
        UserControl _progess;
        UserControl _finish;
        
        private ICommand cancelCommand;
        private ICommand closeCommand;
        private bool canceled;
        private InstallationState installState;
        private DetectionState detectState;
        private bool _licenseEnabled;

        public UserControl Welcome
        {
            get { return _welcome; }
            set { this.SetProperty(ref _welcome, value, "Welcome"); }
        }
        public UserControl UnInstall
        {
            get { return _uninstall; }
            set { this.SetProperty(ref _uninstall, value, "UnInstall"); }
        }

        public UserControl License
        {
            get { return _license; }
            set { this.SetProperty(ref _license, value, "License"); }
        }

        public UserControl Progess
        {
            get { return _progess; }
            set { this.SetProperty(ref _progess, value, "Progess"); }
        }

        public UserControl Finish
        {
            get { return _finish; }
            set { this.SetProperty(ref _finish, value, "Finish"); }
        }

        /// <summary>
        /// Holds the last value assigned to DetectState, refreshed on every assignment even when
        /// the value is unchanged. It can be read without a RootViewModel reference.
        /// </summary>
        public static DetectionState DetectStateCache { get; set; }
        public RootViewModel()
        {
            _welcome = new WelcomeView(this);
            _uninstall = new UnInstallView(this);
            _license = new LicenseView(this);
            _progess = new ProgressView(this);
            _finish = new FinishView(this);
            // Listens to its own PropertyChanged so the derived flags are announced again when the
            // states they depend on change.
            PropertyChanged += RootPropertyChanged;
            
        }

        private void RootPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Example: InstallState going from Waiting to Applying raises InstallState, and this
            // handler then raises the eight names below. ProgressEnabled becomes true and
            // ExitEnabled becomes false in bound controls.
            if ("DetectState" == e.PropertyName || "InstallState" == e.PropertyName)
            {
                this.OnPropertyChanged("Title");
                this.OnPropertyChanged("CompleteEnabled");
                this.OnPropertyChanged("ExitEnabled");
                this.OnPropertyChanged("RepairEnabled");
                this.OnPropertyChanged("InstallEnabled");
                this.OnPropertyChanged("TryAgainEnabled");
                this.OnPropertyChanged("UninstallEnabled");
                this.OnPropertyChanged("ProgressEnabled");
            }
        }

        public IntPtr ViewWindowHandle { get; set; }


        public ICommand CloseCommand
        {
            get
            {
                if (closeCommand == null)
                {
                    // Created on first read and reused after that. It has no predicate, so it can
                    // always execute.
                    closeCommand = new RelayCommand(param => WixBA.View.Close());
                }
                return closeCommand;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    // Enabled only while InstallState is Applying. CommandManager drives its
                    // CanExecuteChanged, so the state setters also raise CancelEnabled themselves.
                    cancelCommand = new RelayCommand(
                        param =>
                        {
                            // Canceled becomes true only if the user answers Yes; a No answer sets
                            // it back to false.
                            lock (this)
                            {
                                this.Canceled = MessageBoxResult.Yes == MessageBox.Show(
                                        WixBA.View,
                                        "Are you sure you want to cancel?",
                                        "WiX Toolset",
                                        MessageBoxButton.YesNo,
                                        MessageBoxImage.Stop);
                            }
                        },
                        param => InstallState == InstallationState.Applying);
                }
                return cancelCommand;
            }
        }

        public bool CancelEnabled
        {
            // Evaluates the cancel predicate, so this is true only during Applying.
            get { return this.CancelCommand.CanExecute(this); }
        }

        public bool Canceled
        {
            get { return this.canceled; }
            set
            {
                // Notifies only on a real change, so assigning the same value again raises
                // nothing.
                if (this.canceled != value)
                {
                    this.canceled = value;
                    this.OnPropertyChanged("Canceled");
                }
            }
        }

        public DetectionState DetectState
        {
            get { return this.detectState; }

            set
            {
                if (this.detectState != value)
                {
                    this.detectState = value;
                    this.OnPropertyChanged("DetectState");
                    this.OnPropertyChanged("CancelEnabled");
                }
                DetectStateCache = value;
            }
        }

        public InstallationState InstallState
        {
            get
            {
                return this.installState;
            }
            set
            {
                if (this.installState != value)
                {
                    this.installState = value;
                    this.OnPropertyChanged("InstallState");
                    this.OnPropertyChanged("CancelEnabled");
                }
            }
        }

        /// <summary>
        /// A plain auto-property with no change notification, so bindings do not see updates to it.
        /// </summary>
        public InstallationState PreApplyState { get; set; }

        public string InstallDirectory
        {
            get
            {
                // There is no local backing field: the value lives in WixBA.Model, and the setter
                // notifies only when the new value differs.
                return WixBA.Model.InstallDirectory;
            }
            set
            {
                if (WixBA.Model.InstallDirectory != value)
                {
                    WixBA.Model.InstallDirectory = value;
                    this.OnPropertyChanged("InstallDirectory");
                }
            }
        }
        public bool InstallEnabled
        {
            // True when detection found Absent, Newer or Present and nothing has been applied yet.
            // For example, Present with Waiting gives true, and Present with Applying gives false.
            get { return (DetectionState.Absent == this.DetectState || DetectionState.Newer == this.DetectState || DetectionState.Present == this.DetectState) && InstallationState.Waiting == this.InstallState; }
        }

       

        public bool LicenseEnabled
        {
            get
            {
                return _licenseEnabled;
            }
            set
            {
                // Unlike the other setters, this raises LicenseEnabled on every assignment, even
                // when the value is unchanged.
                this._licenseEnabled = value;
                this.OnPropertyChanged("LicenseEnabled");
            }
        }
        public bool ProgressEnabled
        {
            get
            {
                // Each flag from here down is computed from InstallState when read and depends on
                // RootPropertyChanged for its notifications.
                return InstallationState.Applying == this.InstallState;
            }
        }
        public bool CompleteEnabled
        {
            get { return InstallationState.Applied == this.InstallState; }
        }
        public bool UninstallEnabled
        {
            // Always false, so controls bound to it stay disabled in every state.
            get { return false; }
        }
        public bool ExitEnabled
        {
            // Exit is allowed in every state except Applying.
            get { return InstallationState.Applying != this.InstallState; }
        }
    }
}
