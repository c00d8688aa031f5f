using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace DALMELIO.WixBA.ViewModel
{
    /// <summary>
    /// Progress page model: the overall percentage from the engine, and the user's cancel handed
    /// back to the engine through each progress callback.
    /// </summary>
    public class ProgressModel : BaseModel
    {
        private readonly RootViewModel root;
        private int progress;

        public ProgressModel(RootViewModel root)
        {
            this.root = root;
            BootstrapperApplication ba = WixBA.Model.Bootstrapper;
            ba.CacheAcquireProgress += (sender, e) => e.Result = this.Report(e.OverallPercentage);
            ba.ExecuteProgress += (sender, e) => e.Result = this.Report(e.OverallPercentage);
            ba.Progress += (sender, e) => e.Result = this.Report(e.OverallPercentage);
        }

        public int Progress
        {
            get { return progress; }
            set { this.SetProperty(ref progress, value, "Progress"); }
        }

        private Result Report(int overallPercentage)
        {
            this.Progress = overallPercentage;
            return root.Canceled ? Result.Cancel : Result.Ok;
        }
    }
}
