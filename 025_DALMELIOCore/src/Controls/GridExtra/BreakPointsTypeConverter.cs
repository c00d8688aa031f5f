/*
 * Converts a comma-separated string of exactly three integers into a BreakPoints value, so the
 * value can be written as text wherever this type converter is used.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace DALMELIO.Core.Controls.GridExtra
{
    public class BreakPointsTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Each piece is trimmed and passed to int.Parse, so "480, 768, 1024" gives XS_SM 480,
            // SM_MD 768 and MD_LG 1024; a non-integer piece throws before the count is checked.
            var array = ((string) value).Split(',').Select(o=> o.Trim()).Select(o => int.Parse(o)).ToList();
            if (array.Count() != 3)
            {
                throw new ArgumentException(string.Format("'{0}' Invalid value. BreakPoints must contains 3 items.", value));
            }

            return new BreakPoints {XS_SM = array[0], SM_MD = array[1], MD_LG = array[2]};
        }
    }
}
