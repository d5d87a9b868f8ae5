/*
 * Represents one numeric setting, holding a raw value together with its fixed range, default, zoom
 * and offset. Value is the raw form. UIValue exposes the same number as (value - offset) / zoom
 * for display, and its setter converts back, so both views describe one stored float. Either
 * setter raises PropertyChanged for both Value and UIValue, keeping bindings to either in step.
 * UIMinValue and UIMaxValue give the range in UI units.
 */
namespace Norremex.GA58.Struct
{
    using System;
    using System.ComponentModel;
    using System.Threading;

    public class Property : INotifyPropertyChanged
    {
        private PropertyChangedEventHandler PropertyChangedEvent;
        private float value;
        public readonly float minValue;
        public readonly float maxValue;
        public readonly float defaultValue;
        public readonly float zoom;
        public readonly float offset;

        /// <summary>
        /// Uses the same lock-free subscription loop as Informations: it retries until the field
        /// still holds the snapshot the new delegate was built from.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler seen;
                PropertyChangedEventHandler handler = this.PropertyChangedEvent;
                do
                {
                    seen = handler;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler) Delegate.Combine(seen, value);
                    handler = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.PropertyChangedEvent, newHandler, seen);
                }
                while (handler != seen);
            }
            remove
            {
                PropertyChangedEventHandler seen;
                PropertyChangedEventHandler handler = this.PropertyChangedEvent;
                do
                {
                    seen = handler;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler) Delegate.Remove(seen, value);
                    handler = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.PropertyChangedEvent, newHandler, seen);
                }
                while (handler != seen);
            }
        }

        public Property(float minValue, float maxValue, float defaultValue, float zoom, float offset)
        {
            // The value starts at the default, which Clear restores.
            this.value = defaultValue;
            this.defaultValue = defaultValue;
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.zoom = zoom;
            this.offset = offset;
        }

        public void Clear()
        {
            // Goes through the Value setter so listeners see the reset.
            this.Value = this.defaultValue;
        }

        public bool Equals(Property p)
        {
            if (p == null)
            {
                return false;
            }
            // Compares only the current value; range, zoom and offset are ignored. float.Equals
            // treats two NaN values as equal.
            return this.Value.Equals(p.Value);
        }

        public float Value
        {
            get
            {
                return this.value;
            }
            set
            {
                // Neither setter clamps the value to minValue or maxValue.
                this.value = value;
                if (this.PropertyChangedEvent != null)
                {
                    this.PropertyChangedEvent(this, new PropertyChangedEventArgs("Value"));
                    this.PropertyChangedEvent(this, new PropertyChangedEventArgs("UIValue"));
                }
            }
        }

        public float UIValue
        {
            get
            {
                // With a zoom of 0, float division gives an infinity or NaN instead of throwing.
                return ((this.value - this.offset) / this.zoom);
            }
            set
            {
                // Inverse of the getter. Example: with zoom 6.4 and offset 1024, a UI value of 50
                // stores 50 * 6.4 + 1024 = 1344.
                this.value = (value * this.zoom) + this.offset;
                if (this.PropertyChangedEvent != null)
                {
                    this.PropertyChangedEvent(this, new PropertyChangedEventArgs("Value"));
                    this.PropertyChangedEvent(this, new PropertyChangedEventArgs("UIValue"));
                }
            }
        }

        public float UIMaxValue
        {
            get
            {
                // A negative zoom reverses the scale, so the raw minimum becomes the UI maximum.
                // Example: with min 64, max 1984, zoom -6.4 and offset 1024, UIMaxValue is (64 -
                // 1024) / -6.4 = 150 and UIMinValue is (1984 - 1024) / -6.4 = -150.
                if (this.zoom >= 0f)
                {
                    return ((this.maxValue - this.offset) / this.zoom);
                }
                return ((this.minValue - this.offset) / this.zoom);
            }
        }

        public float UIMinValue
        {
            get
            {
                if (this.zoom >= 0f)
                {
                    return ((this.minValue - this.offset) / this.zoom);
                }
                return ((this.maxValue - this.offset) / this.zoom);
            }
        }
    }
}
