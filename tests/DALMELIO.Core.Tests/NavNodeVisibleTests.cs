using DALMELIO.Core.ViewModels;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xunit;

namespace DALMELIO.Core.Tests
{
    public class NavNodeVisibleTests
    {
        /// <summary>
        /// A nav node shows or hides as its data node's Visible says: the template's 清单抽取 stays hidden, and
        /// BIM文件 follows the value the new-bid step writes (setNodeValueByPath("Visible", "BIM文件", ...)).
        /// </summary>
        [Fact]
        public void NavNodeFollowsItsDataNodesVisible()
        {
            using (var dir = new TempDir())
            {
                DataModelTests.OpenSolutionFolder(dir.Path,
                    "<DALMELIO><清单 /><清单抽取 Visible='False' /><BIM文件 Visible='True' 是否导入='False' /></DALMELIO>");
                var navs = JsonConvert.DeserializeObject<ObservableCollection<NavNode>>(
                    "[{\"Header\":\"工程量清单\",\"xpath\":\"清单\"},{\"Header\":\"清单抽取\",\"xpath\":\"清单抽取\"}," +
                    "{\"Header\":\"BIM文件\",\"xpath\":\"BIM文件\"}]");

                Assert.True(navs[0].Visible);
                Assert.False(navs[1].Visible);
                var bim = navs[2];
                Assert.True(bim.Visible);

                var changed = new List<string>();
                bim.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
                new DataModel("BIM文件").SetValue("Visible", false);

                Assert.False(bim.Visible);
                Assert.Contains("Visible", changed);
            }
        }
    }
}
