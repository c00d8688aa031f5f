/*
 * View model that creates one PDFXCview when constructed and exposes it as View; replacing the
 * view goes through the base SetProperty.
 */
using DALMELIO.Core;
using DALMELIO.Core.ViewModels;
using DALMELIO.BidViewer.Plugin.Controls;

namespace DALMELIO.BidViewer
{
    public class PdfModel : ViewModel
    {
    	#region Fields & Properties

    	private PDFXCview _view;

        public PDFXCview View
    	{
    		get { return _view; }
            set { SetProperty(ref _view, value); }
    	}

    	#endregion

        public PdfModel()
    	{
            _view = new PDFXCview();
    	}
    }
}
