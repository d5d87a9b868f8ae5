/*
 * One-way WPF converter that turns a byte, float or bool into a Visibility by comparing it with a
 * configured match value. It returns TrueFor on a match and FalseFor otherwise. Each constructor
 * sets the match value for one input type and leaves the others at their defaults of 1 and true.
 * Only the three-argument constructors change which Visibility values come back.
 */
namespace Norremex.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    public class VisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Left at the enum default, Visibility.Visible, unless a three-argument constructor sets
        /// it.
        /// </summary>
        private Visibility TrueFor;
        private Visibility FalseFor = Visibility.Collapsed;
        /// <summary>
        /// Stored as float, so a byte input is widened to float before the comparison.
        /// </summary>
        private float VisibleByteValue = 1f;
        private float VisiblefloatValue = 1f;
        private bool VisibleBoolValue = true;

        public VisibilityConverter(byte VisibleByteValue)
        {
            this.VisibleByteValue = VisibleByteValue;
        }

        public VisibilityConverter(bool VisibleBoolValue)
        {
            this.VisibleBoolValue = VisibleBoolValue;
        }

        public VisibilityConverter(float VisibleValue)
        {
            this.VisiblefloatValue = VisibleValue;
        }

        public VisibilityConverter(bool VisibleBoolValue, Visibility TrueFor, Visibility FalseFor)
        {
            this.VisibleBoolValue = VisibleBoolValue;
            this.TrueFor = TrueFor;
            this.FalseFor = FalseFor;
        }

        public VisibilityConverter(float VisibleValue, Visibility TrueFor, Visibility FalseFor)
        {
            this.VisiblefloatValue = VisibleValue;
            this.TrueFor = TrueFor;
            this.FalseFor = FalseFor;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Checks run in the order byte, float, bool, and the boxed runtime type must be
            // exactly one of these; an int or double input falls through to the warning. Example
            // with the bool constructor given false: input false gives Visible, true gives
            // Collapsed, and a byte 1 still gives Visible because the byte match value stays 1.
            if (value is byte)
            {
                if (((byte)value) == this.VisibleByteValue)
                {
                    return this.TrueFor;
                }
                return this.FalseFor;
            }
            if (value is float)
            {
                if (((float)value) == this.VisiblefloatValue)
                {
                    return this.TrueFor;
                }
                return this.FalseFor;
            }
            if (value is bool)
            {
                if (((bool)value) == this.VisibleBoolValue)
                {
                    return this.TrueFor;
                }
                return this.FalseFor;
            }
            Norremex.Log.ToConsole(LogMsgType.Warning, "Norremex.Converters.VisibilityConverter.Convert: Error values type");
            // Unknown types and null give Collapsed whatever FalseFor is set to.
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
