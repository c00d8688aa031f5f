/*
 * Represents one document tab: a bindable title, file path, read-only flag, selection state and
 * the viewer control that displays the file.
 */
using DALMELIO.Core.ViewModels;
using System.Windows.Controls;

namespace DALMELIO.Signature.WorkPad
{
    public class NavBar : DataModel
    {
        private bool isselected;
        public string Title { get; set; }

        public bool IsSelected
        {
            get { return this.isselected; }
            // IsSelected and Viewer raise change notifications through SetProperty, while Title,
            // ReadOnly and FilePath are plain properties that the view does not hear about when
            // they change later.
            set { this.SetProperty(ref this.isselected, value, "IsSelected"); }
        }

        /// <summary>
        /// Starts as an empty control, so a tab can be bound before its document is opened.
        /// </summary>
        private UserControl _viewer = new UserControl();

        public UserControl Viewer
        {
            get { return _viewer; }
            set
            {
                base.SetProperty(ref _viewer, value, "Viewer");
            }
        }


        public bool ReadOnly { get; set; }
        public string FilePath { get; set; }


        public NavBar(string path) : base(null)
        {
            FilePath = path;
        }


    }
}
