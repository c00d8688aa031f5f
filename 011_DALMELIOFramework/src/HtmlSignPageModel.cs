/*
 * Adds a required sign-mark calculation to the HTML page model.
 */
using System.Xml.Serialization;

namespace DALMELIO.Framework
{
    public abstract class HtmlSignPageModel : HtmlPageModel
    {
        public abstract string CalcSignMark();
    }
}
