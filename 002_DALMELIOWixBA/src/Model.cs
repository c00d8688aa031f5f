using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace DALMELIO.WixBA
{
    /// <summary>
    /// State shared by the bootstrapper and its pages: the engine, the command line, the planned
    /// action, the folders kept in Burn variables, and the result handed to Engine.Quit.
    /// </summary>
    public class Model
    {
        private const string BurnBundleInstallDirectoryVariable = "InstallFolder";
        private const string BurnBundleLayoutDirectoryVariable = "WixBundleLayoutDirectory";

        public Model(BootstrapperApplication bootstrapper)
        {
            this.Bootstrapper = bootstrapper;
        }

        public BootstrapperApplication Bootstrapper { get; private set; }

        public Engine Engine
        {
            get { return this.Bootstrapper.Engine; }
        }

        public Command Command
        {
            get { return this.Bootstrapper.Command; }
        }

        public LaunchAction PlannedAction { get; set; }

        /// <summary>
        /// Status of the last phase (0 on success, else an HRESULT or Win32 error).
        /// </summary>
        public int Result { get; set; }

        public string InstallDirectory
        {
            get { return this.GetVariable(BurnBundleInstallDirectoryVariable); }
            set { this.Engine.StringVariables[BurnBundleInstallDirectoryVariable] = value; }
        }

        public string LayoutDirectory
        {
            get { return this.GetVariable(BurnBundleLayoutDirectoryVariable); }
            set { this.Engine.StringVariables[BurnBundleLayoutDirectoryVariable] = value; }
        }

        private string GetVariable(string name)
        {
            return this.Engine.StringVariables.Contains(name) ? this.Engine.StringVariables[name] : null;
        }
    }
}
