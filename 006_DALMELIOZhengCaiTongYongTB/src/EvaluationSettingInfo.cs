/*
 * Holds four evaluation settings as plain strings on a change-notifying model, with no validation
 * of its own. Each setter compares the old and new values ordinally and returns early when they
 * match. Otherwise it stores the value and raises a notification named after the property, so
 * bound views refresh only on real changes.
 */
using DALMELIO.Framework;
using System;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Xaml;
using System.Xml.Serialization;

namespace DALMELIO.ZhengCai.TongYong.TB
{
    public class EvaluationSettingInfo : NotifyModel
    {
        private string singleItemST1;
        private string singleItemST2;
        private string singleItemST3;
        private string singleItemST4;

        /// <summary>
        /// Values are free text: nothing here limits them to a fixed set of answers, so any string
        /// a binding supplies is stored.
        /// </summary>
        public string 是否专门面向中小企业
        {
            get => singleItemST1;
            set
            {
                if (string.Equals(singleItemST1, value, StringComparison.Ordinal)) return;
                singleItemST1 = value;
                RaisePropertyChanged("是否专门面向中小企业");
            }
        }
        

        public string 是否接受联合体
        {
            get => singleItemST2;
            set
            {
                if (string.Equals(singleItemST2, value, StringComparison.Ordinal)) return;
                singleItemST2 = value;
                RaisePropertyChanged("是否接受联合体");
            }
        }


        public string 报价评审
        {
            get => singleItemST3;
            set
            {
                if (string.Equals(singleItemST3, value, StringComparison.Ordinal)) return;
                singleItemST3 = value;
                RaisePropertyChanged("报价评审");
            }
        }

        public string 报价方式
        {
            get => singleItemST4;
            set
            {
                if (string.Equals(singleItemST4, value, StringComparison.Ordinal)) return;
                singleItemST4 = value;
                RaisePropertyChanged("报价方式");
            }
        }

    }
}
