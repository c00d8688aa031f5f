using DALMELIO.Framework;

namespace DALMELIO.MultipleBQItem
{
    /// <summary>
    /// Menu item of a bill-of-quantities page; its commands are BQMenuCommand handlers that receive it.
    /// </summary>
    public class BQNavMenu : NavMenu
    {
        public BQNavMenu(string path, PageModelBase pagemodel = null, string header = "")
            : base(path, pagemodel, header)
        {
        }
    }
}
