/*
 * Holds the in-memory state of one device: a table of configuration parameters, radio channel
 * values, calibration values, version numbers and a calibrating flag. Each parameter is a Property
 * carrying its raw value plus range, default, zoom and offset. Channels and calibration entries
 * use RadioProperty, built from the same five numbers. Array sizes come from the Length members of
 * the Param, Radio and RadioCalibrate enums, and the bulk setters accept only arrays of exactly
 * those lengths. FwVersion, BLVersion and InCalibrating raise PropertyChanged when assigned; the
 * other members do not.
 */
namespace Norremex.GA58.Struct
{
    using Norremex;
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;

    public class Informations : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing delegate for PropertyChanged. The notifying setters below invoke it directly
        /// after a null check.
        /// </summary>
        private PropertyChangedEventHandler PropertyChangedEvent;
        public byte Page;
        private bool inCalibrating;
        private readonly Property[] paramData;
        private readonly RadioProperty[] radios;
        private readonly RadioProperty[] radioCalibrates;
        /// <summary>
        /// Position i gives the Radio member for channel i, covering 13 channels. The extra channel
        /// slots 13 and 14 in radios have no entry here.
        /// </summary>
        private Radio[] radioMapping;
        private string[] usbID = new string[] { "USB\\\\VID_2A74&PID_4799", "VID&00022A74_PID&4799" };
        private byte deviceID = 152;
        /// <summary>
        /// Fixed at 1.0.19. Unlike the firmware and bootloader versions, replacing it raises no
        /// notification.
        /// </summary>
        private int[] _SwVersion = new int[] { 1, 0, 19 };
        /// <summary>
        /// Firmware and bootloader versions start as three zeros until a setter replaces the whole
        /// array. Changing an element in place raises no notification.
        /// </summary>
        private int[] _FwVersion = new int[3];
        private int[] _BLVersion = new int[3];
        public byte SourceID = 1;

        /// <summary>
        /// Add and remove update the delegate without a lock. Each pass combines or removes the
        /// handler against the snapshot it read. CompareExchange stores the result only if the
        /// field still holds that snapshot; otherwise the loop retries with the newer value, so no
        /// concurrent subscription is lost.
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

        public Informations()
        {
            // Entries are filled by index, so their meaning follows the Param enum's integer
            // values. Any slot not filled below stays null, and the bulk methods handle that by
            // skipping it or reading 0.
            this.paramData = new Property[this.ParamLength];
            // Arguments are minimum, maximum, default, zoom and offset. For example, entry 0
            // accepts 0 to 5 and starts at 0.
            this.paramData[0] = new Property(0f, 5f, 0f, 1f, 0f);
            this.paramData[1] = new Property(0f, 2f, 0f, 1f, 0f);
            this.paramData[2] = new Property(0f, 1f, 0f, 1f, 0f);
            this.paramData[3] = new Property(0f, 2f, 0f, 1f, 0f);
            this.paramData[4] = new Property(0f, 2f, 0f, 1f, 0f);
            this.paramData[5] = new Property(0f, 2f, 0f, 1f, 0f);
            this.paramData[6] = new Property(1f, 4f, 1f, 1f, 0f);
            this.paramData[7] = new Property(1f, 4f, 2f, 1f, 0f);
            this.paramData[8] = new Property(1f, 4f, 3f, 1f, 0f);
            this.paramData[9] = new Property(1f, 4f, 4f, 1f, 0f);
            // Entries 10 to 14 share the range 5 to 12 but start at 5 through 9, one step apart.
            // Entries 6 to 9 follow the same pattern, starting at 1 through 4.
            this.paramData[10] = new Property(5f, 12f, 5f, 1f, 0f);
            this.paramData[11] = new Property(5f, 12f, 6f, 1f, 0f);
            this.paramData[12] = new Property(5f, 12f, 7f, 1f, 0f);
            this.paramData[13] = new Property(5f, 12f, 8f, 1f, 0f);
            this.paramData[14] = new Property(5f, 12f, 9f, 1f, 0f);
            // Entries 15 to 17 default to 4800 and entries 18 to 20 to -4800, both inside ±5120.
            for (int i = 15; i <= 17; i++)
            {
                this.paramData[i] = new Property(-5120f, 5120f, 4800f, 1f, 0f);
            }
            for (int i = 18; i <= 20; i++)
            {
                this.paramData[i] = new Property(-5120f, 5120f, -4800f, 1f, 0f);
            }
            for (int i = 21; i <= 36; i++)
            {
                this.paramData[i] = new Property(-1f, 1f, 1f, 1f, 0f);
            }
            for (int i = 37; i <= 49; i++)
            {
                // A zoom of -1 at indices 39 and 40 makes the UI value the negation of the raw
                // value, so raw 30 shows as -30. It also swaps UIMinValue and UIMaxValue.
                float zoom = ((i == 39) || (i == 40)) ? -1f : 1f;
                this.paramData[i] = new Property(-100f, 100f, 0f, zoom, 0f);
            }
            this.paramData[50] = new Property(0f, 1f, 1f, 1f, 0f);
            this.paramData[51] = new Property(0f, 100f, 50f, 1f, 0f);
            for (int i = 52; i <= 54; i++)
            {
                this.paramData[i] = new Property(784f, 1264f, 1024f, 1f, 0f);
            }
            for (int i = 55; i <= 68; i++)
            {
                this.paramData[i] = new Property(50f, 150f, 100f, 1f, 0f);
            }
            this.paramData[69] = new Property(70f, 330f, 70f, 1f, 0f);
            this.paramData[70] = new Property(70f, 330f, 330f, 1f, 0f);
            for (int i = 71; i <= 74; i++)
            {
                this.paramData[i] = new Property(-1f, 1f, 1f, 1f, 0f);
            }

            this.radios = new RadioProperty[this.RadioLength];
            for (int i = 0; i <= 12; i++)
            {
                // Channels use raw values 64 to 1984 centred on 1024 with zoom 6.4, so the UI
                // value is (raw - 1024) / 6.4: 64 gives -150, 1024 gives 0 and 1984 gives 150.
                // Channel 2 uses -6.4, which reverses the direction, so raw 1984 shows as -150.
                float zoom = (i == 2) ? -6.4f : 6.4f;
                this.radios[i] = new RadioProperty(64f, 1984f, 1024f, zoom, 1024f);
            }
            // The two extra channels are plain 0/1 values with no scaling.
            this.radios[13] = new RadioProperty(0f, 1f, 0f, 1f, 0f);
            this.radios[14] = new RadioProperty(0f, 1f, 0f, 1f, 0f);

            this.radioCalibrates = new RadioProperty[this.RadioCalibrateLength];
            // Calibration entries come in pairs that start at the top (1984) and bottom (64) of
            // the channel range. The second pair uses the inverted zoom, like channel 2.
            this.radioCalibrates[0] = new RadioProperty(64f, 1984f, 1984f, 6.4f, 1024f);
            this.radioCalibrates[1] = new RadioProperty(64f, 1984f, 64f, 6.4f, 1024f);
            this.radioCalibrates[2] = new RadioProperty(64f, 1984f, 1984f, -6.4f, 1024f);
            this.radioCalibrates[3] = new RadioProperty(64f, 1984f, 64f, -6.4f, 1024f);
            this.radioCalibrates[4] = new RadioProperty(64f, 1984f, 1984f, 6.4f, 1024f);
            this.radioCalibrates[5] = new RadioProperty(64f, 1984f, 64f, 6.4f, 1024f);

            this.radioMapping = new Radio[] {
                Radio.R0, Radio.Ale, Radio.Ele, Radio.Thr, Radio.Rud, Radio.R5, Radio.R6,
                Radio.R7, Radio.R8, Radio.R9, Radio.R10, Radio.R11, Radio.R12
            };
        }

        public string[] UsbID
        {
            get
            {
                return this.usbID;
            }
        }

        public byte DeviceID
        {
            get
            {
                return this.deviceID;
            }
        }

        public int[] SwVersion
        {
            get
            {
                return this._SwVersion;
            }
            set
            {
                this._SwVersion = value;
            }
        }

        public int[] FwVersion
        {
            get
            {
                return this._FwVersion;
            }
            set
            {
                this._FwVersion = value;
                if (this.PropertyChangedEvent != null)
                {
                    this.PropertyChangedEvent(this, new PropertyChangedEventArgs("FwVersion"));
                }
            }
        }

        public int[] BLVersion
        {
            get
            {
                return this._BLVersion;
            }
            set
            {
                this._BLVersion = value;
                if (this.PropertyChangedEvent != null)
                {
                    this.PropertyChangedEvent(this, new PropertyChangedEventArgs("BLVersion"));
                }
            }
        }

        public bool InCalibrating
        {
            get
            {
                return this.inCalibrating;
            }
            set
            {
                this.inCalibrating = value;
                if (this.PropertyChangedEvent != null)
                {
                    this.PropertyChangedEvent(this, new PropertyChangedEventArgs("InCalibrating"));
                }
            }
        }

        /// <summary>
        /// Array sizes follow the integer value of Param.Length, and the constructor's hard-coded
        /// indices must stay below it.
        /// </summary>
        public int ParamLength
        {
            get
            {
                return (int)Param.Length;
            }
        }

        public int RadioLength
        {
            get
            {
                return (int)Radio.Length;
            }
        }

        public int RadioCalibrateLength
        {
            get
            {
                return (int)RadioCalibrate.Length;
            }
        }

        /// <summary>
        /// Returns the internal array itself, not a copy, so callers can change or replace entries
        /// directly.
        /// </summary>
        public RadioProperty[] Radios
        {
            get
            {
                return this.radios;
            }
        }

        public RadioProperty[] RadioCalibrates
        {
            get
            {
                return this.radioCalibrates;
            }
        }

        public Radio[] RadioMapping
        {
            get
            {
                return this.radioMapping;
            }
        }

        /// <summary>
        /// Indexes the table by the enum's integer value and returns the raw value, not the
        /// UI-scaled one.
        /// </summary>
        public float GetParamDataValue(Param param)
        {
            return this.paramData[(int) param].Value;
        }

        public void SetParamDataValue(Param param, float value)
        {
            // There is no range check: values outside minValue..maxValue are stored as given. The
            // Property raises its own change notifications.
            this.paramData[(int) param].Value = value;
        }

        /// <summary>
        /// Returns a fresh snapshot in Param order, with null slots read as 0.
        /// </summary>
        public float[] GetAllParamDataValue()
        {
            float[] values = new float[this.ParamLength];
            for (int i = 0; i < this.ParamLength; i++)
            {
                values[i] = (this.paramData[i] == null) ? 0f : this.paramData[i].Value;
            }
            return values;
        }

        public bool SetAllParamDataValue(float[] values)
        {
            // On a length mismatch nothing is written: the error is logged and false is returned.
            if (values.Length != this.ParamLength)
            {
                Log.ToConsole(LogMsgType.Error, "Norremex.GA58.Struct.Information.SetAllParamDataValue：資料長度錯誤。");
                return false;
            }
            for (int i = 0; i < this.ParamLength; i++)
            {
                if (this.paramData[i] != null)
                {
                    // Assigning through Value raises each Property's notifications, so bound
                    // controls update one by one during the loop.
                    this.paramData[i].Value = values[i];
                }
            }
            Log.ToConsole(LogMsgType.Normal, "************************" + this.paramData[1].Value + "  " + this.paramData[2].Value);
            return true;
        }

        public Property GetParamDataProperty(Param param)
        {
            return this.paramData[(int) param];
        }

        public float GetRadioValue(Radio radio)
        {
            return this.radios[(int) radio].Value;
        }

        /// <summary>
        /// Same contract as SetAllParamDataValue: the length must match exactly or nothing changes,
        /// and null channel slots are skipped.
        /// </summary>
        public bool SetAllRadioValue(float[] values)
        {
            if (values.Length != this.RadioLength)
            {
                Log.ToConsole(LogMsgType.Error, "Norremex.GA58.Struct.Information.SetAllRadioValue：資料長度錯誤。");
                return false;
            }
            for (int i = 0; i < this.RadioLength; i++)
            {
                if (this.radios[i] != null)
                {
                    this.radios[i].Value = values[i];
                }
            }
            return true;
        }

        public RadioProperty GetRadioProperty(Radio radio)
        {
            return this.radios[(int) radio];
        }

        public float GetCalibrateValue(RadioCalibrate radioCalibrate)
        {
            return this.radioCalibrates[(int) radioCalibrate].Value;
        }

        public bool SetAllCalibrateValue(float[] values)
        {
            if (values.Length != this.RadioCalibrateLength)
            {
                Log.ToConsole(LogMsgType.Error, "Norremex.GA58.Struct.Information.SetAllCalibrateValue：資料長度錯誤。");
                return false;
            }
            for (int i = 0; i < this.RadioCalibrateLength; i++)
            {
                if (this.radioCalibrates[i] != null)
                {
                    this.radioCalibrates[i].Value = values[i];
                }
            }
            // Reads values[0] to values[5] for the log, so this relies on the calibration array
            // holding at least the six entries the constructor fills.
            Log.ToConsole(LogMsgType.Error, values[0] + " " + values[1] + " " + values[2] + " " + values[3] + " " + values[4] + " " + values[5]);
            return true;
        }

        public RadioProperty GetCalibrateValueProperty(RadioCalibrate radioCalibrate)
        {
            return this.radioCalibrates[(int) radioCalibrate];
        }

        public void ClearParamDatas()
        {
            foreach (Property property in this.paramData)
            {
                if (property != null)
                {
                    property.Clear();
                }
            }
        }

        /// <summary>
        /// Resets parameters and radio channels to their defaults through their Clear methods.
        /// Calibration values, versions and the calibrating flag are left unchanged.
        /// </summary>
        public void Clear()
        {
            this.ClearParamDatas();
            foreach (RadioProperty radio in this.radios)
            {
                if (radio != null)
                {
                    radio.Clear();
                }
            }
        }

        /// <summary>
        /// Compares only the parameter tables, element by element in Param order; radios,
        /// calibrations and versions are ignored, so two instances that differ only in a channel
        /// value compare equal. This is an overload, so object.Equals and == keep reference
        /// comparison.
        /// </summary>
        public bool Equals(Informations p)
        {
            if (p == null)
            {
                return false;
            }
            return this.GetAllParamDataValue().SequenceEqual(p.GetAllParamDataValue());
        }
    }
}
