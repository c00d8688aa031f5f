using Newtonsoft.Json;
using System.Collections.ObjectModel;
using Xunit;

namespace DALMELIO.Core.Tests
{
    public class NavNodeTests
    {
        /// <summary>An add-in's NavStyle JSON read into navigation nodes bound to the open solution's data.</summary>
        [Fact]
        public void NavStyleJsonBindsNodesAndExpandsArrays()
        {
            using (var dir = new TempDir())
            {
                DataModelTests.OpenSolutionFolder(dir.Path,
                    "<DALMELIO><标段><Item GUID='g1' 名称='一标段'/><Item GUID='g2' 名称='二标段'/></标段><设置/></DALMELIO>");
                var json = "[{\"Header\":\"标段\",\"xpath\":\"标段/Item\",\"Uri\":\"/DALMELIO.X;component/UI/Pad.xaml\"," +
                           "\"Type\":\"投标\",\"OrderIndex\":2,\"IsCacheNav\":false," +
                           "\"Items\":[{\"Header\":\"设置\",\"xpath\":\"设置\",\"Uri\":\"/DALMELIO.X;component/UI/Set.xaml\"}]}," +
                           "{\"Header\":\"无数据\",\"IsRoot\":true}]";

                // Deserializing binds each node to the solution opened above. An xpath matching
                // two Items makes an array: the first match stays in this node, and the second is
                // chained through Next with the same Header and Uri.
                var navs = JsonConvert.DeserializeObject<ObservableCollection<NavNode>>(json);

                var first = navs[0];
                Assert.Equal(SlnEnum.投标, first.Type);
                Assert.False(first.IsCacheNav);
                Assert.True(first.IsArray);
                Assert.Equal("g1", first.GetValueAsString("GUID"));
                var next = first.Next as NavNode;
                Assert.NotNull(next);
                Assert.Equal("g2", next.GetValueAsString("GUID"));
                Assert.Equal("标段", next.Header);
                Assert.Equal(first.Uri, next.Uri);
                Assert.Null(next.Next);
                Assert.True(first.HasItems);
                // A child's relative xpath is resolved from the document root, so "设置" becomes
                // "/DALMELIO/设置".
                Assert.Equal("/DALMELIO/设置", first.Items[0].XPath);

                // A node with no data path stays on the root; it has no children and no errors.
                Assert.True(navs[1].IsRoot);
                Assert.False(navs[1].HasItems);
                Assert.Equal(0, navs[1].ErrorCount);
                // Copy keeps the data binding, so the copy still reads GUID g1.
                Assert.Equal("g1", navs[0].Copy().GetValueAsString("GUID"));
            }
        }
    }
}
