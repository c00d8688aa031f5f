/*
 * View model for a page that shows the shared bid list and checks that exactly one entry is
 * selected. On every DataModel.DataChanged event, it recounts the selected entries and updates
 * ErrorMsg and 是否已经选择 together.
 */
using DALMELIO.Framework;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB
{
    public class StartUpPageModel : WpfPageModel
    {
        private string errorMsg;

        private bool 是否已经选择Field;

        public string ErrorMsg
        {
            get
            {
                return this.errorMsg;
            }
            set
            {
                if (string.Equals(this.errorMsg, value, StringComparison.Ordinal))
                    return;
                this.errorMsg = value;
                this.RaisePropertyChanged("ErrorMsg");
            }
        }



        public bool 是否已经选择
        {
            get { return 是否已经选择Field; }
            set
            {
                if (是否已经选择Field == value) return;
                this.是否已经选择Field = value;
                RaisePropertyChanged("是否已经选择");
            }
        }

        public ObservableCollection<BidInfo> DataSource
        {
            get
            {
                // The list lives on the shared DataModel<Model>.Current instance, so both the
                // getter and the setter act on that instance.
                return DataModel<Model>.Current.标段信息列表;
            }
            set
            {
                if (object.Equals(this.DataSource, value))
                    return;
                DataModel<Model>.Current.标段信息列表 = value;
                this.RaisePropertyChanged("DataSource");
            }
        }

        public StartUpPageModel()
        {
            DataModel.DataChanged += delegate (object sender)
            {
                // Clearing first means a valid selection leaves no stale message behind.
                this.ErrorMsg = "";
                // Example: with two rows where 选择状态 is true, num is 2, so the message is set and
                // 是否已经选择 becomes false. Zero rows give the same result.
                int num = this.DataSource.Count((BidInfo p) => p.选择状态);
                if (num != 1)
                    this.ErrorMsg = "请选择一个标段（包），并且只能选择一个！";
                this.是否已经选择 = (num == 1);
            };
        }

       

        public override int SumErrorCount()
        {
            // Always zero, so the one-selection rule is signalled only through ErrorMsg and
            // 是否已经选择.
            return 0;
        }
    }
}
