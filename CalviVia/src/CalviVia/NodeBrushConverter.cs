/*
 * Turns a node's selection and emphasis into its fill brush for a multi-binding. The caller must
 * pass Selected as a bool first and Emphasize as a double second.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace CalviVia
{
    public class NodeBrushConverter : IMultiValueConverter
    {
        
        static public Brush highlightBrush;
        static public Brush moduleFillBrushLite;

        /// <summary>
        /// Emphasis wins over selection. Emphasize above 0 gives green; otherwise selected is
        /// yellow and unselected is white.
        /// </summary>
        public object Convert(object[] value, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            // Unboxing throws if value[1] is not a boxed double.
            var emphasis = (double)value[1];
            // Example: 1.0 gives green even when selected, while 0.0 or a negative value falls
            // through to the selection check.
            if (emphasis > 0)
                return Brushes.LawnGreen;

            if ((bool)value[0])
                return Brushes.Yellow;
            else
                return Brushes.White;
        }

        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
