/*
 * A Label whose bool OnSetted reports whether Value lies between MinSetValue and MaxSetValue. The
 * constructor binds OnSetted through a MultiBinding over Value, MinSetValue, MaxSetValue and
 * ComparedMode with a private converter, so OnSetted is recomputed when any of the four changes.
 * ComparedMode chooses which end of the range is inclusive. The other properties are only stored
 * here, for XAML and styles to read.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Data;

namespace Norremex.Controls
{
    /// <summary>
    /// FlagLabel.xaml 的互動邏輯
    /// </summary>
    public partial class FlagLabel : Label
    {
        /// <summary>
        /// Maps [Value, Min, Max, Mode] to a bool that says whether Value is in range.
        /// </summary>
        private class ComparedConverter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // The non-short-circuit & evaluates all three type checks. If any of the first
                // three is not a double, this logs and returns false.
                if (!((values[0] is Double) & (values[1] is Double) & (values[2] is Double)))
                {
                    Log.ToConsole(LogMsgType.Error, "Norremex.Controls.FlagLabel.ComparedConverter: Error values type");
                    return false;
                }
                // The fourth value is unboxed without a check, so it must be a boxed int, which
                // ComparedModeProperty supplies.
                int ComparedMode = (int)values[3];

                // Mode 0 uses [Min, Max). With Min 10 and Max 20, a Value of 10 gives true and 20
                // gives false.
                if (ComparedMode == 0)  {
                    return  ( ((double)values[0]  >= (double)values[1]) && ((double)values[0]  <  (double)values[2]) );
                }
                else                    {
                    return  ( ((double)values[0]  >  (double)values[1]) && ((double)values[0]  <= (double)values[2]) );
                }
            }
            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
            {
                // Ignores the value and returns the same fixed array every time.
                return new object[3] { 0d, -1d, -1d };
            }
        }

        public FlagLabel()
        {
            InitializeComponent();


            MultiBinding bindings = new MultiBinding();


            // Source = this binds to the label's own properties rather than to its DataContext.
            bindings.Bindings.Add(new Binding("Value") { Source = this });
            bindings.Bindings.Add(new Binding("MinSetValue") { Source = this });
            bindings.Bindings.Add(new Binding("MaxSetValue") { Source = this });
            bindings.Bindings.Add(new Binding("ComparedMode") { Source = this });

            bindings.Converter = new ComparedConverter();
            
            // This binding feeds OnSetted. Assigning OnSetted directly later sets a local value
            // that replaces the binding.
            SetBinding(OnSettedProperty, bindings);
        }

        public static readonly DependencyProperty ComparedModeProperty  = DependencyProperty.Register("ComparedMode",   typeof(int),    typeof(FlagLabel), new PropertyMetadata(0));
        public int ComparedMode { get { return (int)GetValue(ComparedModeProperty); } set { SetValue(ComparedModeProperty, value); } }


        /// <summary>
        /// The default true holds only until the binding first evaluates.
        /// </summary>
        public static readonly DependencyProperty OnSettedProperty              = DependencyProperty.Register("OnSetted",  typeof(bool),   typeof(FlagLabel), new PropertyMetadata(true));
        public bool OnSetted                 { get { return (bool)    GetValue(OnSettedProperty);                } set { SetValue(OnSettedProperty, value);                } }
        

        public static readonly DependencyProperty SourceProperty                = DependencyProperty.Register("Source",     typeof(string),  typeof(FlagLabel), new PropertyMetadata(""));
        public string Source                 { get { return (string)  GetValue(SourceProperty);                  } set { SetValue(SourceProperty, value);                  } }
        
        
        public static readonly DependencyProperty ValueProperty                 = DependencyProperty.Register("Value",      typeof(double), typeof(FlagLabel), new PropertyMetadata(0.0));
        /// <summary>
        /// DefaultValue is designer metadata only; the real default is the 0.0 in the registration
        /// above.
        /// </summary>
        [Category("輸入設置"), DefaultValue(0), Description("數值")]
        public double Value                 { get { return (double)  GetValue(ValueProperty);                    } set { SetValue(ValueProperty, value); } }

        /// <summary>
        /// With the full double range as defaults, any finite Value below double.MaxValue counts as
        /// in range when no limits are set.
        /// </summary>
        public static readonly DependencyProperty MinSetValueProperty           = DependencyProperty.Register("MinSetValue",   typeof(double), typeof(FlagLabel), new PropertyMetadata(Double.MinValue));
        public double MinSetValue           { get { return (double)  GetValue(MinSetValueProperty);             } set { SetValue(MinSetValueProperty, value);             } }
        
        public static readonly DependencyProperty MaxSetValueProperty           = DependencyProperty.Register("MaxSetValue",   typeof(double), typeof(FlagLabel), new PropertyMetadata(Double.MaxValue));
        public double MaxSetValue           { get { return (double)  GetValue(MaxSetValueProperty);             } set { SetValue(MaxSetValueProperty, value);             } }


        public static readonly DependencyProperty CornerRadiusProperty          = DependencyProperty.Register("CornerRadius",typeof(CornerRadius), typeof(FlagLabel));
        public CornerRadius CornerRadius    { get { return (CornerRadius)GetValue(CornerRadiusProperty);        } set { SetValue(CornerRadiusProperty, value);            } }
        

        public static readonly DependencyProperty OnSetForegroundProperty       = DependencyProperty.Register("OnSetForeground",typeof(Brush), typeof(FlagLabel));
        public Brush OnSetForeground        { get { return (Brush)   GetValue(OnSetForegroundProperty);         } set { SetValue(OnSetForegroundProperty, value);         } }
        

        public static readonly DependencyProperty OnSetBackgroundProperty       = DependencyProperty.Register("OnSetBackground",typeof(Brush), typeof(FlagLabel));
        public Brush OnSetBackground        { get { return (Brush)   GetValue(OnSetBackgroundProperty);         } set { SetValue(OnSetBackgroundProperty, value);         } }
    }
}
