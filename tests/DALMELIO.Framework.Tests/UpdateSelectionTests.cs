using System.Collections.Generic;
using Xunit;

namespace DALMELIO.Framework.Tests
{
    // The packages AutoUpdater found go to the select-update page: it lists the region packages (the framework
    // package is installed without asking), lets them be chosen only when none is a must, and enables 立即更新
    // (是否已选更新) while at least one is chosen.
    public class UpdateSelectionTests
    {
        static PackageItem Item(string vers, bool must, bool framework) =>
            new PackageItem("GTB", new UpdatePackage { vers = vers, must = must }, null, framework);

        [Fact]
        public void RegionPackagesAreListedAndTheirChoiceEnablesInstall()
        {
            var app = Item("7.1.0.0", true, true);
            var a = Item("1.0.0.1", false, false);
            var b = Item("1.0.0.2", false, false);
            var model = new SelectUpdatePageModel(new List<PackageItem> { app, a, b });

            Assert.Equal(new[] { a, b }, model.更新列表);
            Assert.True(model.可选更新);
            Assert.True(model.是否已选更新);

            a.选择状态 = false;
            Assert.True(model.是否已选更新);
            b.选择状态 = false;
            Assert.False(model.是否已选更新);
            b.选择状态 = true;
            Assert.True(model.是否已选更新);

            Assert.False(new SelectUpdatePageModel(new List<PackageItem> { app, a, Item("1.0.0.3", true, false) }).可选更新);
        }
    }
}
