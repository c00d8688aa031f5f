/*
 * A data model tied to the "基本信息" model: every read consults that model first, and every write is
 * copied into it afterwards.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using DALMELIO.Core.ViewModels;
using DALMELIO.Core;

namespace DALMELIO.BidDocument
{
    public class DataModelFromBase : DataModel
    {
        public DataModelFromBase(string path) : base(path)
        {
            BeforeGetValue += (string item, ref object value, ref bool handler) =>
            {

                DataModel dataModel = new DataModel("基本信息");
                dataModel.IsAddWhenNull = false;
                // The value is replaced even when the lookup yields nothing; handler is set only
                // when the result is a non-empty string.
                value = dataModel.GetValue(item);

                if (!string.IsNullOrEmpty(value.ToSafeString()))
                {
                        handler = true;
                }
          
            };
            AfterSetValue += (string item, ref object value, ref bool handler) =>
            {
                    // Each write is copied to a new "基本信息" model, with IsAddWhenNull off, as on
                    // reads.
                    BaseDataModel baseDataModel = new DataModel("基本信息");
                    baseDataModel.IsAddWhenNull = false;
                    baseDataModel.SetValue(item, value);
            };
        }
    }
}
