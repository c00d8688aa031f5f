/*
 * Page model for choosing exactly one bid package from the shared model's list. Whenever the data
 * model signals a change, it counts the packages marked 选择状态 and publishes the result through
 * ErrorMsg and 是否已经选择. SumErrorCount always reports zero.
 */
using DALMELIO.Framework;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;

namespace DALMELIO.ZhengCai.TongYong.TB
{
    public class StartUpPageModel : WpfPageModel
    {
        private string singleItemST1;
        private bool singleItemBl1;

        public string ErrorMsg
        {
            get => singleItemST1;
            set
            {
                if (string.Equals(singleItemST1, value, StringComparison.Ordinal)) return;
                singleItemST1 = value;
                RaisePropertyChanged("ErrorMsg");
            }
        }

        public bool 是否已经选择
        {
            get => singleItemBl1;
            set
            {
                if (singleItemBl1 == value) return;
                singleItemBl1 = value;
                RaisePropertyChanged("是否已经选择");
            }
        }

        /// <summary>
        /// Reads and writes the shared model's list directly, so this page and every other user of
        /// 标包信息列表 see the same collection.
        /// </summary>
        public ObservableCollection<BidInfo> DataSource
        {
            get { return DataModel<Model>.Current.标包信息列表; }
            set
            {
                if (Equals(DataSource, value)) return;
                DataModel<Model>.Current.标包信息列表 = value;
                RaisePropertyChanged("DataSource");
            }
        }





        public StartUpPageModel()
        {
            DataModel.DataChanged += sender =>
            {
                ErrorMsg = "";
                // Example: with none or two selected, count is 0 or 2, giving the message and
                // false; with exactly one, the message stays empty and the flag is true.
                int count = DataSource.Count(p => p.选择状态);
                if (count != 1)
                {
                    ErrorMsg = "请选择一个标包，并且只能选择一个！";
                }

                是否已经选择 = count == 1;
            };
        }



        public override int SumErrorCount()
        {
            return 0;
        }

    }
}
