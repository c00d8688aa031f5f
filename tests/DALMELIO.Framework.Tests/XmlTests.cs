using System;
using System.Collections.Generic;
using Xunit;

namespace DALMELIO.Framework.Tests
{
    // The data-interface XML comes from a template (XmlEngineHelper): v-for loops, v-if conditions, {path} values.
    public class XmlTests
    {
        public class Item { public string Name { get; set; } public decimal Price { get; set; } }
        public class Model { public List<Item> Items { get; set; } public string Title { get; set; } public string Unit { get; set; } }

        [Fact]
        public void TemplateLoopsAndConditions()
        {
            using (var dir = new TempDir())
            {
                var tpl = dir.File("t.xml",
                    "<root title=\"{M.Title}\">" +
                    "<item v-for=\"x in {M.Items}\" v-if=\"{x.Price} &gt; 10 &amp;&amp; {x.Name} != 'b'\" name=\"{x.Name}\" no=\"{x.@idx}\"/>" +
                    "<none v-if=\"!({M.Title} == 'T')\"/>" +
                    "<unit code=\"m2\">m2</unit>" +
                    "<title unit=\"{M.Title.Contains(Unit)}\"/>" +
                    "</root>");
                var model = new Model
                {
                    Title = "T",
                    Items = new List<Item> { new Item { Name = "a", Price = 11 }, new Item { Name = "b", Price = 20 }, new Item { Name = "c", Price = 5 }, new Item { Name = "d", Price = 10.5m } }
                };
                var xml = XmlEngineHelper.RunCompile(tpl, null, model);
                Assert.Contains("<root title=\"T\">", xml);
                Assert.Contains("name=\"a\" no=\"1\"", xml);
                Assert.Contains("name=\"d\" no=\"2\"", xml);
                Assert.DoesNotContain("name=\"b\"", xml);
                Assert.DoesNotContain("name=\"c\"", xml);
                Assert.DoesNotContain("<none", xml);
                // An attribute holding the same text as the element keeps it.
                Assert.Contains("<unit code=\"m2\">m2</unit>", xml);
                // A method's argument without a value is passed as "".
                Assert.Contains("<title unit=\"True\" />", xml);
            }
        }

        /// <summary>XmlReaderHelper.ForEach numbers each run of same-named siblings from 0 in the paths it gives.</summary>
        [Fact]
        public void ReaderPathsNumberSameNamedSiblings()
        {
            var paths = new List<string>();
            using (var reader = System.Xml.XmlReader.Create(new System.IO.StringReader("<r><a/><a><c/></a><b/></r>")))
                reader.ForEach(x => paths.Add(x.XPath));
            Assert.Equal(new[] { "/r[0]", "/r[0]/a[0]", "/r[0]/a[1]", "/r[0]/a[1]/c[0]", "/r[0]/b[0]" }, paths);
        }
    }
}
