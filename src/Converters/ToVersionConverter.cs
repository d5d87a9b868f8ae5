/*
 * One-way WPF value converter that turns an int array of version parts into display text: an
 * optional prefix, then "major.minor", and a third part when configured for three.
 */
namespace Norremex.Converters
{
    using Norremex;
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public class ToVersionConverter : IValueConverter
    {
        private string preText;
        /// <summary>
        /// Number of parts to show. Only the value 3 adds the third element; any other value yields
        /// two parts.
        /// </summary>
        private int n;

        /// <summary>
        /// Defaults: no prefix and two parts.
        /// </summary>
        public ToVersionConverter() : this("", 2)
        {
        }

        public ToVersionConverter(string preText) : this(preText, 2)
        {
        }

        public ToVersionConverter(string preText, int n)
        {
            this.preText = preText;
            this.n = n;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any input that is not an int[] is logged as a warning and shown as "N/A" instead of
            // throwing. Null is one such input.
            if (!(value is int[]))
            {
                Norremex.Log.ToConsole(LogMsgType.Warning, "Norremex.Converters.ToVersionConverter: Error values type");
                return "N/A";
            }
            int[] version = (int[])value;
            // The array needs at least two elements, or three when n is 3. Example: prefix "V" and
            // {1, 0, 19} give "V1.0", or "V1.0.19" when n is 3.
            string text = this.preText + version[0] + "." + version[1];
            if (this.n == 3)
            {
                text = text + "." + version[2];
            }
            return text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                return 1;
            }
            return 0;
        }
    }
}
