using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Elsavex.Controls
{
    /// <summary>
    /// Colours of plugs and lines by datatype.
    /// </summary>
    public class LineBrushConverter : IValueConverter
    {
        /// <summary>
        /// One brush for every E_DATATYPE value, in the enumeration's order: enum, text, MIDI, float,
        /// bool, audio, double, unsigned enum, int, int64, blob.
        /// </summary>
        public static Brush[] plugColors =
        {
            Brushes.MediumPurple, Brushes.DarkOrange, Brushes.Magenta, Brushes.RoyalBlue, Brushes.Black, Brushes.ForestGreen,
            Brushes.SteelBlue, Brushes.Gray, Brushes.Crimson, Brushes.DarkRed, Brushes.SaddleBrown
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return plugColors[System.Convert.ToInt32(value)];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Array.IndexOf(plugColors, value);
        }
    }
}
