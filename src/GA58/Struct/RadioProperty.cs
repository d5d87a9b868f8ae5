/*
 * Holds one numeric device setting with its default, limits and a linear scale, and raises change
 * notifications so WPF bindings can display it. Value is the stored device-side number. UIValue,
 * UIMaxValue and UIMinValue are derived from it through zoom and offset, and every Value
 * assignment notifies both Value and UIValue.
 */
using System.ComponentModel;

namespace Norremex.GA58.Struct
{
    public class RadioProperty : INotifyPropertyChanged
    {
        #region Declaration

        //Notify
        public event PropertyChangedEventHandler PropertyChanged;

        float value;
        public readonly float defaultValue;
        public readonly float minValue;
        public readonly float maxValue;
        public readonly float zoom; // = Value * zoom + offset
        public readonly float offset;

        #endregion

        #region Constructs

        public RadioProperty(float minValue, float maxValue, float defaultValue, float zoom, float offset)
        {
            this.value = defaultValue;
            this.defaultValue = defaultValue;
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.zoom = zoom;
            this.offset = offset;
        }
        #endregion

        #region Properties

        public float Value //The true value, UI value will issue an error.
        {
            get { return value; }
            set
            {
                // Stored as given; within this class minValue and maxValue only feed UIMaxValue
                // and UIMinValue.
                this.value = value;

                // Without subscribers the value still changes, but no event is raised.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Value"));
                    PropertyChanged(this, new PropertyChangedEventArgs("UIValue"));
                }
            }
        }

        public float UIValue
        {
            get
            {
                // Inverts the scale and rounds away from zero to an integer: zoom 0.5, offset 10
                // and Value 13 give (13 - 10) / 0.5 = 6. A Value of exactly 0 returns 0 whatever
                // the offset.
                return value == 0 ? 0 : (int)System.Math.Round((Value - offset) / zoom, 0, System.MidpointRounding.AwayFromZero);
            }
        }

        public float UIMaxValue
        {
            get
            {
                // A negative zoom reverses the order, so the opposite limit gives the largest UI
                // value. With zoom -2, offset 0, min 0 and max 10, UIMaxValue is 0 and UIMinValue
                // is -5.
                return (((zoom >= 0) ? maxValue : minValue) - offset) / zoom;
            }
        }

        public float UIMinValue
        {
            get
            {
                return (((zoom >= 0) ? minValue : maxValue) - offset) / zoom;
            }
        }
        #endregion

        #region Function
        public void Clear()
        {
            // Goes through the Value setter, so subscribers are notified of the reset.
            Value = defaultValue;
        }

        /// <summary>
        /// Only Value is compared; limits, scale and default are ignored.
        /// </summary>
        public bool Equals(RadioProperty p)
        {
            if (p == null) return false;

            return Value.Equals(p.Value);
        }
        #endregion
    }
}
