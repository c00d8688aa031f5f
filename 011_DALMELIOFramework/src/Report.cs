using System.Collections.Generic;

namespace DALMELIO.Framework
{
    public class Report : IReport
    {
        private string _name;
        private string _title;
        private string _description;
        private string _connection;
        private float _marginTop;
        private float _marginBottom;        
        private float _marginLeft;    
        private float _marginRight;
        private iText.Kernel.Geom.PageSize _pageSize;
        private List<IReportItem> _reportItems;
		private DALMELIO.Framework.Reports2.DBPool _pool;

        private string _Orientation;
        private PageEventsManger _PageEvents;
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        private string _PageEvent = "";

        public Report()
        {
			// Each report gets its own DBPool, so all DBConnHelpers built for the same report
			// share connections.
			_pool = new DALMELIO.Framework.Reports2.DBPool();
		}

        /// <summary>
        /// Gets or sets the instance of Report class's
        /// store place.
        /// </summary>
		public DALMELIO.Framework.Reports2.DBPool DBPool
		{
			get { return _pool; }
            set { _pool = value; }
		}

        /// <summary>
        /// Gets or sets the name of the report.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Gets or sets the title of the report
        /// which will be exported to the PDF file.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// Gets or sets the document margin
        /// in the top.
        /// </summary>
        public float MarginTop
        {
            get { return _marginTop; }
            set { _marginTop = value; }
        }

        /// <summary>
        /// Gets or sets the document margin
        /// in the bottom.
        /// </summary>
        public float MarginBottom
        {
            get { return _marginBottom; }
            set { _marginBottom = value; }
        }

        /// <summary>
        /// Gets or sets the document margin
        /// in the left.
        /// </summary>
        public float MarginLeft
        {
            get { return _marginLeft; }
            set { _marginLeft = value; }
        }

        public float MarginRight
        {
            get { return _marginRight; }
            set { _marginRight = value; }
        }

        /// <summary>
        /// The page size for Portrait; Landscape uses it rotated.
        /// </summary>
        public iText.Kernel.Geom.PageSize PageSize
        {
            get { return _pageSize; }
            set { _pageSize = value; }
        }

        /// <summary>
        /// Null until assigned.
        /// </summary>
        public iText.Kernel.Font.PdfFont BaseFont
        {
            get;
            set;
        }

        /// <summary>
        /// Null until assigned.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> Parameters
        {
            get;
            set;
        }

        public string Connection
        {
            get { return _connection; }
            set { _connection = value; }
        }

        public string ConnType
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the items which are
        /// in the report.
        /// </summary>
        public List<IReportItem> ReportItems
        {
            // Null by default. It must be set before CreatePDF, otherwise that call returns false.
            get { return _reportItems; }
            set { _reportItems = value; }
        }

        /// <summary>
        /// Compared case-sensitively with "Portrait" and "Landscape". Any other value leaves
        /// iText's default page size.
        /// </summary>
        public string Orientation
        {
            get { return _Orientation; }
            set {_Orientation = value;}
        }

        public string PageEvent
        {
            get { return _PageEvent; }
            set { _PageEvent = value; }
        }

        /// <summary>
        /// Null until set. CreatePDF creates one if it is missing.
        /// </summary>
        public PageEventsManger PageEvents
        {
            get { return _PageEvents; }
            set { _PageEvents = value; }
        }

    }
}
