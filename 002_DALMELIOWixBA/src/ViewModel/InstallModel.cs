using System.Windows.Input;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace DALMELIO.WixBA.ViewModel
{
    /// <summary>
    /// Welcome page model: the bundle's name and version, the install and license commands, and the
    /// detect -> plan -> apply sequence that moves the root view model's DetectState and InstallState.
    /// </summary>
    public class InstallModel : BaseModel
    {
        private readonly RootViewModel root;
        private ICommand installCommand;
        private ICommand licenseCommand;

        /// <summary>
        /// The engine handlers are attached in the constructor and never removed, so each instance
        /// adds its own set.
        /// </summary>
        public InstallModel(RootViewModel root)
        {
            this.root = root;
            BootstrapperApplication ba = WixBA.Model.Bootstrapper;
            ba.DetectBegin += this.DetectBegin;
            ba.DetectRelatedBundle += this.DetectRelatedBundle;
            ba.DetectComplete += this.DetectComplete;
            ba.PlanBegin += this.PlanBegin;
            ba.PlanComplete += this.PlanComplete;
            ba.ApplyComplete += this.ApplyComplete;
        }

        public string ProductName
        {
            get { return WixBA.Model.Engine.StringVariables["WixBundleName"]; }
        }

        public string Version
        {
            get { return WixBA.Model.Engine.StringVariables["WixBundleVersion"]; }
        }

        public ICommand InstallCommand
        {
            get
            {
                if (installCommand == null)
                {
                    // Install can run only while root.InstallEnabled is true.
                    installCommand = new RelayCommand(param => WixBA.Plan(LaunchAction.Install), param => root.InstallEnabled);
                }
                return installCommand;
            }
        }

        public ICommand LicenseCommand
        {
            get
            {
                if (licenseCommand == null)
                {
                    licenseCommand = new RelayCommand(param => root.LicenseEnabled = true);
                }
                return licenseCommand;
            }
        }

        private void DetectBegin(object sender, DetectBeginEventArgs e)
        {
            root.InstallState = InstallationState.Detecting;
            // Records whether this bundle is installed. DetectRelatedBundle may later replace this
            // with Newer.
            root.DetectState = e.Installed ? DetectionState.Present : DetectionState.Absent;
        }

        private void DetectRelatedBundle(object sender, DetectRelatedBundleEventArgs e)
        {
            if (e.Operation == RelatedOperation.Downgrade)
            {
                // A downgrade relation means a newer version is already installed.
                root.DetectState = DetectionState.Newer;
            }
        }

        /// <summary>
        /// A failed detect sets Failed and finishes without planning. Layout plans a layout. With a
        /// full display and any other action, the run waits for the user's command.
        /// </summary>
        private void DetectComplete(object sender, DetectCompleteEventArgs e)
        {
            if (!Hresult.Succeeded(e.Status))
            {
                WixBA.Model.Result = e.Status;
                root.InstallState = InstallationState.Failed;
                Finish();
                return;
            }

            root.InstallState = InstallationState.Waiting;
            LaunchAction action = WixBA.Model.Command.Action;
            if (LaunchAction.Layout == action)
            {
                WixBA.PlanLayout();
            }
            else if (LaunchAction.Uninstall == action || Display.Full != WixBA.Model.Command.Display)
            {
                // Uninstall (from Programs and Features or /uninstall) and passive or quiet runs plan at once.
                WixBA.Plan(action);
            }
        }

        private void PlanBegin(object sender, PlanBeginEventArgs e)
        {
            root.InstallState = InstallationState.Planning;
        }

        private void PlanComplete(object sender, PlanCompleteEventArgs e)
        {
            if (Hresult.Succeeded(e.Status))
            {
                // Keeps the state current when planning ended, before switching to Applying.
                root.PreApplyState = root.InstallState;
                root.InstallState = InstallationState.Applying;
                // The view's window handle is passed to the engine as its parent window.
                WixBA.Model.Engine.Apply(root.ViewWindowHandle);
            }
            else
            {
                WixBA.Model.Result = e.Status;
                root.InstallState = InstallationState.Failed;
                Finish();
            }
        }

        private void ApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            // Result always takes the apply status, whether it succeeded or not.
            WixBA.Model.Result = e.Status;
            root.InstallState = Hresult.Succeeded(e.Status) ? InstallationState.Applied : InstallationState.Failed;
            Finish();
        }

        /// <summary>
        /// With a full display the finish page stays until the user closes it; otherwise the run ends here.
        /// </summary>
        private static void Finish()
        {
            // Without a dispatcher there is no UI loop to end.
            if (Display.Full == WixBA.Model.Command.Display || WixBA.Dispatcher == null)
            {
                return;
            }
            if (WixBA.View != null)
            {
                // With a view, the window is closed on the UI thread. With no view, the dispatcher
                // is shut down directly.
                WixBA.Dispatcher.Invoke(new System.Action(() => WixBA.View.Close()));
            }
            else
            {
                WixBA.Dispatcher.InvokeShutdown();
            }
        }
    }
}
