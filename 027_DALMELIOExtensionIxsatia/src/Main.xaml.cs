/*
 * Builds a view model that holds one PDF control, chosen by certificate type, and binds it to the
 * Main user control. PdfModel's constructor creates one of three controls and raises the matching
 * visibility flag, leaving the other two controls null and their flags false. Main then sets that
 * model as its DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using DALMELIO.Extension.Ixsatia;
using DALMELIO.Core.ViewModels;

namespace DALMELIO.Extension.Ixsatia
{
    public class PdfModel : ViewModel
    {
        private Plugin.Controls.PDFReader _view;

        private Plugin.Controls.BJCAPdfSeal _viewTel;

        private Plugin.Controls.PDFViewers _viewGALMEVAN;
        public Plugin.Controls.PDFReader View
        {
            get { return _view; }
            set { SetProperty(ref _view, value); }
        }
        public Plugin.Controls.BJCAPdfSeal ViewTel
        {
            get { return _viewTel; }
            set { SetProperty(ref _viewTel, value); }
        }
        public Plugin.Controls.PDFViewers ViewGALMEVAN
        {
            get { return _viewGALMEVAN; }
            set { SetProperty(ref _viewGALMEVAN, value); }
        }
        public bool IsViewVisibility { get; private set; }
        public bool IsViewTelVisibility { get; private set; }
        public bool IsViewGALMEVANVisibility { get; private set; }
        /// <summary>
        /// Example: 全国共享互认CA gives a PDFViewers with IsViewGALMEVANVisibility true, while 空 and CA锁
        /// both fall to default and get a PDFReader.
        /// </summary>
        public PdfModel(SelectCA.CA方式类型 caType)
        {
            switch (caType)
            {
                case SelectCA.CA方式类型.全国共享互认CA:
                    ViewGALMEVAN = new Plugin.Controls.PDFViewers();
                    IsViewGALMEVANVisibility = true;
                    break;
                case SelectCA.CA方式类型.手机移动证书:
                    _viewTel = new Plugin.Controls.BJCAPdfSeal();
                    IsViewTelVisibility = true;
                    break;
                default:
                    _view = new Plugin.Controls.PDFReader();
                    IsViewVisibility = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Main.xaml 的交互逻辑
    /// </summary>
    public partial class Main : UserControl
    {
        public PdfModel Model;
        public Main(SelectCA.CA方式类型 catype)
        {
            InitializeComponent();
            // The model is fully built before DataContext is assigned, so the flags, which have no
            // change notification, are already final when bindings first read them.
            Model = new PdfModel(catype);
            this.DataContext = Model;
        }

    }
}
