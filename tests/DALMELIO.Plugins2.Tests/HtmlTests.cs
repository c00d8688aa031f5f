using System.Xml;
using DALMELIO.Core.ViewModels;
using DALMELIO.Html;
using Xunit;

namespace DALMELIO.Plugins2.Tests
{
    /// <summary>029: the page's JavaScript bridge (jsObj) writing form inputs back into the project data.</summary>
    public class HtmlTests
    {
        [Fact]
        public void Bridge_writes_inputs_back_and_marks_the_control_validated()
        {
            // Choosing 独立投标 for 投标方式 is expected to clear 联合体成员. The Control entry for 投标人名称
            // starts with Validated='False'.
            const string data =
                "<DALMELIO><投标函><投标人名称 Value=''/><投标方式 Value='' CheckIsValidated='联合体成员=独立投标'/><联合体成员 Value='甲公司'/>" +
                "<Extension><Controls><Control ControlName='投标人名称' Validated='False'/></Controls></Extension></投标函></DALMELIO>";
            using (new Solution(data))
            {
                var bridge = new SynchroDataEvent(new DataModel("投标函"));

                // The third argument names the control kind, Input or Radio.
                bridge.synchroDataToDataModel("投标人名称", "示例公司", "Input");
                bridge.synchroDataToDataModel("投标方式", "独立投标", "Radio");

                // A fresh DataModel reads the values back, so the bridge must have written them
                // into the project data.
                var form = new DataModel("投标函");
                Assert.Equal("示例公司", form.GetValue("投标人名称").ToString());
                Assert.Equal("独立投标", form.GetValue("投标方式").ToString());
                // 联合体成员 was 甲公司 before and is now empty after the Radio choice.
                Assert.Equal("", form.GetValue("联合体成员").ToString());
                Assert.Equal("True", ((XmlElement)form.Node.SelectSingleNode("Extension/Controls/Control")).GetAttribute("Validated"));
            }
        }
    }
}
