using DALMELIO.Core.Command;
using ICSharpCode.Core;
using System.Linq;
using Xunit;

namespace DALMELIO.Core.Tests
{
    /// <summary>A launch command an add-in names in its .addin file.</summary>
    public class TestLaunchCmd : CommonCommand
    {
        public static int Runs;

        public override void Run()
        {
            Runs++;
        }
    }

    public class AddInTreeTests
    {
        [Fact]
        public void TreeBuildsNavToolAndCommandItemsFromTwoAddins()
        {
            using (var dir = new TempDir())
            {
                var a = dir.File("addins/DALMELIO.A/DALMELIO.A.addin",
                    "<AddIn name='DALMELIO.A'><Manifest><Identity name='DALMELIO.A'/></Manifest>" +
                    "<Runtime><Import assembly='DALMELIO.Core.Tests.dll'/></Runtime>" +
                    "<Path name='DALMELIO/Mainframe/Launch'><Class id='A.Launch' class='DALMELIO.Core.Tests.TestLaunchCmd'/></Path>" +
                    "<Path name='DALMELIO/Bidder/Mainframe/NavPad'><NavPad id='A' NavStyle='NavStyle.json'/></Path>" +
                    "<Path name='DALMELIO/Bidder/Mainframe/ToolPad'><ToolPad id='A' ToolStyle='ToolStyle.json' class='DALMELIO.A.Commands'/></Path>" +
                    "</AddIn>");
                var b = dir.File("addins/DALMELIO.B/DALMELIO.B.addin",
                    "<AddIn name='DALMELIO.B'><Runtime><Import assembly='DALMELIO.B.dll'/></Runtime>" +
                    "<Path name='DALMELIO/Mainframe/NavPad'><NavPad id='B' NavStyle='UI/Nav.json'/></Path>" +
                    "<Path name='DALMELIO/Bidder/Mainframe/NavPad'><NavPad id='B2' NavStyle='Nav2.json'/></Path>" +
                    "</AddIn>");

                // The NavPad and ToolPad doozers are registered when the service manager is first used.
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(GEB7ServiceManager).TypeHandle);
                AddInTree.Load(new[] { a, b });
                try
                {
                    var navs = AddInTree.BuildItems<NavPadDiscriptor>("DALMELIO/Bidder/Mainframe/NavPad", null, false);
                    Assert.Equal(new[] { "A", "B2" }, navs.Select(n => n.Codon.Id));
                    Assert.Equal("NavStyle.json", navs[0].Codon.Properties["NavStyle"]);
                    Assert.Equal("DALMELIO.A", navs[0].Codon.AddIn.Name);
                    Assert.EndsWith("DALMELIO.A.addin", navs[0].Codon.AddIn.FileName);
                    Assert.False(navs[0].Codon.AddIn.Paths.ContainsKey("DALMELIO/Mainframe/NavPad"));
                    Assert.True(navs[1].Codon.AddIn.Paths.ContainsKey("DALMELIO/Mainframe/NavPad"));

                    var tools = AddInTree.BuildItems<ToolPadDiscriptor>("DALMELIO/Bidder/Mainframe/ToolPad", null, false);
                    Assert.Equal("DALMELIO.A.Commands", tools.Single().Codon.Properties["class"]);
                    Assert.Empty(AddInTree.BuildItems<NavPadDiscriptor>("DALMELIO/Tender/Mainframe/NavPad", null, false));

                    var launch = AddInTree.BuildItems<CommonCommand>(GEB7ServiceManager.LaunchPath, null, false);
                    var before = TestLaunchCmd.Runs;
                    launch.Single().Run();
                    Assert.Equal(before + 1, TestLaunchCmd.Runs);
                }
                finally
                {
                    AddInTree.Unload(new[] { a, b });
                }
                Assert.Empty(AddInTree.BuildItems<NavPadDiscriptor>("DALMELIO/Bidder/Mainframe/NavPad", null, false));
            }
        }
    }
}
