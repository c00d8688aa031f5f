/*
 * Node holds a step name, link and enabled flag. NodeValueConverter checks whether a bound value's
 * text equals the first element of an object[] parameter, and turns true back into that element's
 * text.
 */
using System;
using System.Windows.Data;

namespace DALMELIO.ViewModels
{
   public class Node
    {

        /// <summary>
        /// 工序名称
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// 工序连接
        /// </summary>
        public string Uri
        {
            get;
            set;
        }
        /// <summary>
        /// 工序使能
        /// </summary>
        public bool Enable
        {
            get;
            set;
        }
    }



    public class NodeValueConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null parameter gives false. For value 2 and parameter {"2"}, the string comparison
            // returns true.
            if (parameter == null) return false;
            return value.ToString().Equals(((object[])parameter)[0].ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // False converts back to null, so no value is written to the source.
            if ((bool)value) return ((object[])parameter)[0].ToString();
            return null;
        }
        #endregion
    }

    
}
