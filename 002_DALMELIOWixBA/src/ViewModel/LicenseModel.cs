using System.Windows.Input;

namespace DALMELIO.WixBA.ViewModel
{
    /// <summary>
    /// License page model: going back hides the page again.
    /// </summary>
    public class LicenseModel : BaseModel
    {
        private readonly RootViewModel root;
        private ICommand backCommand;

        public LicenseModel(RootViewModel root)
        {
            this.root = root;
        }

        /// <summary>
        /// Created once. Back only clears the LicenseEnabled flag that LicenseCommand sets.
        /// </summary>
        public ICommand BackCommand
        {
            get
            {
                if (backCommand == null)
                {
                    backCommand = new RelayCommand(param => root.LicenseEnabled = false);
                }
                return backCommand;
            }
        }
    }
}
