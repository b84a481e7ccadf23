/*
 * Binds a string source to an integer target: Convert parses the text, turning null or unparsable
 * text into 0, and ConvertBack gives the decimal string of an int and an empty string for anything
 * else.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Globalization;

namespace CalviVia
{
    public class StringToIntConverter : IValueConverter
    {

        #region IValueConverter Members
        //Convert from string to int
        public object Convert(object value, Type typeTarget, object param, CultureInfo culture)
        {
            Int32 result = 0;
            // Parsing uses the thread's current culture rather than the culture argument; on
            // failure TryParse leaves result at 0.
            Int32.TryParse((String)value, out result);
            return result;
        }

        //Convert from int to string
        public object ConvertBack(object value, Type typeTarget, object param, CultureInfo culture)
        {
            if (value is Int32)
            {
                return ((Int32)value).ToString();
            }
            return "";
        }
        #endregion
    }
}
