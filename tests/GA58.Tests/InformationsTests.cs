/*
 * Tests the value store and its value-to-UI mapping. Whole-array setters must refuse any length
 * but the exact one without touching stored values. Clear restores parameters and channels but
 * keeps calibrations. Property and RadioProperty map a stored value to a UI value by subtracting
 * an offset and dividing by a zoom, and back.
 */
using Norremex.GA58.Struct;
using Xunit;

namespace Norremex.Tests
{
    public class InformationsTests
    {
        static float[] Filled(int length, float value)
        {
            float[] values = new float[length];
            for (int i = 0; i < length; i++) values[i] = value;
            return values;
        }

        [Fact]
        public void SetAllRefusesAWrongLengthAndChangesNothing()
        {
            Informations info = new Informations();
            float[] before = info.GetAllParamDataValue();

            // Lengths both one short and one long are tried, and each setter returns false.
            Assert.False(info.SetAllParamDataValue(Filled(info.ParamLength - 1, 7f)));
            Assert.False(info.SetAllRadioValue(Filled(info.RadioLength + 1, 7f)));
            Assert.False(info.SetAllCalibrateValue(Filled(info.RadioCalibrateLength - 1, 7f)));

            Assert.Equal(before, info.GetAllParamDataValue());
            // A fresh store holds 1024 and 1984 here, so unchanged entries still read those
            // values.
            Assert.Equal(1024f, info.GetRadioValue(Radio.Ale));
            Assert.Equal(1984f, info.GetCalibrateValue(RadioCalibrate.AleMaximum));
        }

        [Fact]
        public void ClearResetsParametersAndChannelsButNotCalibrations()
        {
            Informations info = new Informations();
            float[] defaults = info.GetAllParamDataValue();
            Assert.True(info.SetAllParamDataValue(Filled(info.ParamLength, 7f)));
            Assert.True(info.SetAllRadioValue(Filled(info.RadioLength, 7f)));
            Assert.True(info.SetAllCalibrateValue(Filled(info.RadioCalibrateLength, 7f)));

            info.Clear();

            Assert.Equal(defaults, info.GetAllParamDataValue());
            Assert.Equal(1024f, info.GetRadioValue(Radio.Ale));
            // Refresh returns to 0 and Ale to 1024, while AleMaximum keeps the 7 written before
            // Clear.
            Assert.Equal(0f, info.GetRadioValue(Radio.Refresh));
            Assert.Equal(7f, info.GetCalibrateValue(RadioCalibrate.AleMaximum));
        }

        [Fact]
        public void PropertyMapsValueThroughZoomAndOffset()
        {
            Property property = new Property(64f, 1984f, 1024f, 6.4f, 1024f);

            property.Value = 64f;
            // (64 − 1024) / 6.4 = −150; going back, 1024 + 150 × 6.4 = 1984.
            Assert.Equal(-150f, property.UIValue, 3);

            property.UIValue = 150f;
            Assert.Equal(1984f, property.Value, 3);
        }

        [Fact]
        public void NegativeZoomSwapsTheUiBounds()
        {
            Property property = new Property(64f, 1984f, 1024f, -6.4f, 1024f);
            RadioProperty radio = new RadioProperty(64f, 1984f, 1024f, -6.4f, 1024f);

            // With zoom −6.4 the lower bound 64 maps to +150 and the upper bound 1984 to −150, so
            // the UI maximum comes from the lower bound.
            Assert.Equal(150f, property.UIMaxValue, 3);
            Assert.Equal(-150f, property.UIMinValue, 3);
            Assert.Equal(150f, radio.UIMaxValue, 3);
            Assert.Equal(-150f, radio.UIMinValue, 3);
        }

        [Fact]
        public void RadioPropertyRoundsAwayFromZero()
        {
            RadioProperty radio = new RadioProperty(0f, 100f, 0f, 0.5f, 10f);

            radio.Value = 11.25f;
            // (11.25 − 10) / 0.5 = 2.5 rounds to 3 and −2.5 rounds to −3, where banker's rounding
            // would give 2 and −2.
            Assert.Equal(3f, radio.UIValue);

            radio.Value = 8.75f;
            Assert.Equal(-3f, radio.UIValue);
        }
    }
}
