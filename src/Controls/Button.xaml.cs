/*
 * Extends the WPF Button with dependency properties for extra visual settings: an integer corner
 * radius, brushes for mouse-over, pressed and "in use" looks, in-use border, padding and margin,
 * and an IsInUse flag. Because they are dependency properties, they can be set from XAML, styles,
 * triggers and bindings. The code here only stores them and loads the control's XAML part in the
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Norremex.Controls
{
    /// <summary>
    /// Button.xaml 的互動邏輯
    /// </summary>
    public partial class Button : System.Windows.Controls.Button
    {
        /// <summary>
        /// An int, not a WPF CornerRadius, and with no metadata, so it defaults to 0.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty            = DependencyProperty.Register("CornerRadius",       typeof(int),            typeof(Button));
        public int CornerRadius             { get { return (int)GetValue(CornerRadiusProperty);                 } set { SetValue(CornerRadiusProperty, value);     } }

        // 滑鼠在按鈕上的背景色
        public static readonly DependencyProperty MouseOverBackgroundProperty     = DependencyProperty.Register("MouseOverBackground",typeof(Brush), typeof(Button));
        /// <summary>
        /// Brush properties registered without metadata default to null, so a look left unset
        /// supplies no brush.
        /// </summary>
        public Brush MouseOverBackground    { get { return (Brush)GetValue(MouseOverBackgroundProperty);        } set { SetValue(MouseOverBackgroundProperty, value); } }

        // 滑鼠按下按鈕時的背景色
        public static readonly DependencyProperty PressedBackgroundProperty       = DependencyProperty.Register("PressedBackground",typeof(Brush), typeof(Button));
        public Brush PressedBackground      { get { return (Brush)GetValue(PressedBackgroundProperty);          } set { SetValue(PressedBackgroundProperty, value);   } }
        

        // 按鈕 在 Enable = false 時 ("鎖住", "disable") 的背景色
        public static readonly DependencyProperty InUseBackgroundProperty         = DependencyProperty.Register("InUseBackground",typeof(Brush), typeof(Button));
        public Brush InUseBackground        { get { return (Brush)GetValue(InUseBackgroundProperty);            } set { SetValue(InUseBackgroundProperty, value);     } }
        
        // 滑鼠在按鈕上的前景色
        public static readonly DependencyProperty MouseOverForegroundProperty     = DependencyProperty.Register("MouseOverForeground",typeof(Brush), typeof(Button));
        public Brush MouseOverForeground    { get { return (Brush)GetValue(MouseOverForegroundProperty);        } set { SetValue(MouseOverForegroundProperty, value); } }

        // 滑鼠按下按鈕時的前景色
        public static readonly DependencyProperty PressedForegroundProperty       = DependencyProperty.Register("PressedForeground",typeof(Brush), typeof(Button));
        public Brush PressedForeground      { get { return (Brush)GetValue(PressedForegroundProperty);          } set { SetValue(PressedForegroundProperty, value);   } }

        // 按鈕 在 Enable = false 時 ("鎖住", "disable") 的前景色
        public static readonly DependencyProperty InUseForegroundProperty         = DependencyProperty.Register("InUseForeground",typeof(Brush), typeof(Button), new PropertyMetadata(Brushes.Gray));
        public Brush InUseForeground        { get { return (Brush)GetValue(InUseForegroundProperty);            } set { SetValue(InUseForegroundProperty, value);     } }


        public static readonly DependencyProperty InUseBorderBrushProperty        = DependencyProperty.Register("InUseBorderBrush", typeof(Brush),     typeof(Button));
        public Brush InUseBorderBrush       { get { return (Brush)GetValue(InUseBorderBrushProperty);           } set { SetValue(InUseBorderBrushProperty, value);     } }
        

        /// <summary>
        /// The Thickness properties have no metadata, so they default to zero on every side.
        /// </summary>
        public static readonly DependencyProperty InUseBorderThicknessProperty    = DependencyProperty.Register("InUseBorderThickness", typeof(Thickness), typeof(Button));
        public Thickness InUseBorderThickness { get { return (Thickness)GetValue(InUseBorderThicknessProperty); } set { SetValue(InUseBorderThicknessProperty, value);     } }
        

        public static readonly DependencyProperty InUsePaddingProperty            = DependencyProperty.Register("InUsePadding", typeof(Thickness), typeof(Button));
        public Thickness InUsePadding { get { return (Thickness)GetValue(InUsePaddingProperty); } set { SetValue(InUsePaddingProperty, value);     } }
        

        public static readonly DependencyProperty InUseMarginProperty             = DependencyProperty.Register("InUseMargin", typeof(Thickness),      typeof(Button));
        public Thickness InUseMargin          { get { return (Thickness)GetValue(InUseMarginProperty);              } set { SetValue(InUseMarginProperty, value);     } }


        /// <summary>
        /// Defaults to false. Nothing in this class links it to IsEnabled; it changes only when set
        /// or bound.
        /// </summary>
        public static readonly DependencyProperty IsInUseProperty                 = DependencyProperty.Register("IsInUse", typeof(bool),   typeof(Button), new PropertyMetadata(false));

        public bool IsInUse { get { return (bool)GetValue(IsInUseProperty); } set { SetValue(IsInUseProperty, value);     } }

        public Button()
        {
            // Loads the markup paired with this class; the control has no template content until
            // this runs.
            InitializeComponent();
        }
    }
}
