namespace DALMELIO.BidDocument.WorkPad
{
    using System.Windows.Controls;

    using DALMELIO.Core.ViewModels;

    /// <summary>
    /// Defines the <see cref="NavBar" />.
    /// </summary>
    public class NavBar : DataModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NavBar"/> class.
        /// </summary>
        /// <param name="path">The path<see cref="string"/>.</param>
        public NavBar(string path)
            : base(null)
        {
            // Path is stored unchecked; callers test File.Exists before opening it. Title has no
            // change notification, so editing it after the tab is shown does not update the
            // header.
            this.FilePath = path;
        }

        /// <summary>
        /// Gets or sets Title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets 选中状态
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this.isselected;
            }
            set
            {
                // Bound two-way to TabItem.IsSelected: setting it selects the tab, and clicking a
                // tab writes it back.
                this.SetProperty(ref this.isselected, value, "IsSelected");
            }
        }

        /// <summary>
        /// Defines the isselected.
        /// </summary>
        private bool isselected;

        /// <summary>
        /// Defines the _viewer.
        /// </summary>
        private UserControl _viewer = new UserControl();

        /// <summary>
        /// 左侧视图
        /// </summary>
        public UserControl Viewer
        {
            get
            {
                return this._viewer;
            }
            set
            {
                // Notifies, so the tab's ContentControl swaps to the newly opened document.
                this.SetProperty(ref this._viewer, value, "Viewer");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether ReadOnly
        /// </summary>
        public bool ReadOnly { get; set; }

        /// <summary>
        /// Gets or sets FilePath.
        /// </summary>
        public string FilePath { get; set; }
    }
}
