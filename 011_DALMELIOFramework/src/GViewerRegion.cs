/*
 * Abstract viewer region whose subclasses list the extensions they handle and open a file path
 * into a page model.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DALMELIO.Framework
{
    public abstract class GViewerRegion : IRegionModule
    {
        public abstract List<string> Exts { get; }
        public abstract WpfPageModel AcceptAndOpen(string filepath);
    }
}
