/*
 * One-way WPF converter that maps a bound value to one of two fixed results, depending on whether
 * it equals a configured value.
 */
namespace Norremex.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public class TransformConverter : IValueConverter
    {
        private object TrueReturn;
        private object Value;
        private object FalseReturn;

        public TransformConverter(object Value, object TrueReturn, object FalseReturn)
        {
            this.Value = Value;
            this.TrueReturn = TrueReturn;
            this.FalseReturn = FalseReturn;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The comparison uses the configured object's Equals, so the boxed types must match: a
            // configured int 1 does not equal a bound byte 1. The configured Value is dereferenced
            // here, so it must be non-null.
            if (this.Value.Equals(value))
            {
                return this.TrueReturn;
            }
            return this.FalseReturn;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back to the source is not supported, and null is returned.
            return null;
        }
    }
}
