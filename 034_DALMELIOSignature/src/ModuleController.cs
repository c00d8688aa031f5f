/*
 * Holds a command whose Run does nothing and a DataModel subclass whose reads and writes go
 * through a DataModel for "基本信息". A read takes its value from that model and is marked handled
 * only when the value is non-empty. After each write, the written value is also copied into that
 * model.
 */
using System;
using DALMELIO.Core.ViewModels;
using System.Windows.Controls;

namespace DALMELIO.Signature
{
    public class LaunchCmd : DALMELIO.Core.Command.CommonCommand
    {
        public override void Run()
        {
        }
    }

    public class DataModelFromBase : DALMELIO.Core.ViewModels.DataModel
    {
        public DataModelFromBase(string path)
            : base(path)
        {
            this.BeforeGetValue += delegate(string item, ref object value, ref bool handler)
            {
                var dm = new DataModel("基本信息");
                dm.IsAddWhenNull = false;
                value = dm.GetValue(item);
                // An empty or null result leaves handler false, so the read is not marked handled.
                if (!string.IsNullOrEmpty(value.ToSafeString()))
                {
                    handler = true;
                }
            };
            this.AfterSetValue += delegate(string item, ref object value, ref bool handler)
            {
                var dm = new DataModel("基本信息");
                dm.IsAddWhenNull = false;
                dm.SetValue(item, value);
            };
        }
    }
}
