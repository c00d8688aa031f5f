/*
 * Two multi-value converters decide from a column header whether a cell's editability is switched
 * off, and a third maps strings to booleans and back. Both header converters take the header name
 * and the row's DataModel. They look the name up under the Header element of the parent node's
 * Controls extension, then combine the header's Editable and Exclude settings with an Editable
 * setting on the row's own child node. Both return the negation of the computed editability, and
 * each returns a fixed result at once when the solution type is AnswerFile.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DALMELIO.Core;
using System.Xml;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;

namespace DALMELIO.AnswerFile.Converts
{
    /// <summary>
    /// Expects values[0] to be the header name string and values[1] the row DataModel; the result
    /// is the inverse of editability, so true means the computed editability was false.
    /// </summary>
    public class HeaderToEditableConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // In an answer-file solution the header lookup is skipped entirely and true is
            // returned.
            if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.AnswerFile)
            {
                return true;
            }

            string value = (string)values[0];
            DataModel model = (DataModel)values[1];

            bool _editable = true;

            // An empty header name leaves editability at its default true, so the converter
            // returns false.
            if (!string.IsNullOrEmpty(value))
            {
                var _fhelp = model.Node.ParentNode.GetExtensionNode("Controls").SelectSingleNode("Header");
                XmlNode _help = _fhelp.SelectSingleNode(value);

                if (_help != null)
                {
                    string _attrvalue = _help.GetValue("Editable");
                    if (!string.IsNullOrEmpty(_attrvalue))
                    {
                        // Header-level Editable can only narrow the default, e.g. Editable="false"
                        // turns true into false.
                        _editable = _editable && System.Convert.ToBoolean(_attrvalue);
                    }
                    string _exlude = _help.GetValue("Exclude");
                    // When the Exclude expression evaluates true for this row, the header result
                    // flips, so Exclude can make a non-editable header editable for that row or
                    // the reverse.
                    if (!string.IsNullOrEmpty(_exlude) && model.EvalExpression(_exlude))
                    {
                        _editable = !_editable;
                    }

                    var curmodel = model as DataModel;
                    if (curmodel != null)
                    {
                        // A row-level Editable attribute on the child named like the header
                        // overrides both header rules outright, e.g. header false plus row "true"
                        // gives true.
                        var _attr = curmodel.Node.SelectSingleNode(value).GetValue("Editable");
                        if (!string.IsNullOrEmpty(_attr))
                        {
                            _editable = System.Convert.ToBoolean(_attr);
                        }
                    }

                }
            }
            // Inverted on return, so editable true yields false.
            return !_editable;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Runs the same lookup as HeaderToEditableConverter, but returns false at once in an
    /// answer-file solution.
    /// </summary>
    public class HeaderToReadOnlyConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.AnswerFile)
            {
                return false;
            }

            string value = (string)values[0];
            DataModel model = (DataModel)values[1];

            bool _editable = true;

            if (!string.IsNullOrEmpty(value))
            {
                var _fhelp = model.Node.ParentNode.GetExtensionNode("Controls").SelectSingleNode("Header");
                XmlNode _help = _fhelp.SelectSingleNode(value);

                if (_help != null)
                {
                    string _attrvalue = _help.GetValue("Editable");
                    if (!string.IsNullOrEmpty(_attrvalue))
                    {
                        _editable = _editable && System.Convert.ToBoolean(_attrvalue);
                    }
                    string _exlude = _help.GetValue("Exclude");
                    if (!string.IsNullOrEmpty(_exlude) && model.EvalExpression(_exlude))
                    {
                        _editable = !_editable;
                    }

                    var curmodel = model as DataModel;
                    if (curmodel != null)
                    {
                        var _attr = curmodel.Node.SelectSingleNode(value).GetValue("Editable");
                        if (!string.IsNullOrEmpty(_attr))
                        {
                            _editable = System.Convert.ToBoolean(_attr);
                        }
                    }

                }
            }
            return !_editable;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    public class StringToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value.ToSafeBoolean();
        }

        /// <summary>
        /// Writes back the value's ToString form, so true goes back to the source as "True".
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value.ToString();
        }
    }
}
