/*
 * Page base that, once loaded, lets each ComponentBase found under it replace its texts from the
 * shared GCache.Resources table.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Framework
{
    public class Page: UserControl
    {
        static Page()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Page), new FrameworkPropertyMetadata(typeof(Page)));

        }
        public Page()
        {
            this.Loaded += Page_Loaded;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // With no table loaded, components keep the texts they already have.
            if (GCache.Resources!=null)
            {
                foreach (var item in this.FindAllChildren<ComponentBase>())
                {
                    item.LoadResourcesFromFile(ItemResourceReader);
                }
            }
        }

        private string ItemResourceReader(string itemkey,string def)
        {
            // Keys are prefixed with the runtime page type name; a missing key is seeded with the
            // fallback, which is then returned.
            var key = $"{GetType().Name}.{itemkey}";
            if (!GCache.Resources.ContainsKey(key))
                GCache.Resources.Add(key, def);
            return GCache.Resources[key];
        }
    }
}
