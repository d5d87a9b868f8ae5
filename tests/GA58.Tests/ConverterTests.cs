/*
 * Checks the float and byte conversion helpers: four bytes per float in each direction, a partial
 * float at the end dropped, and the hex text format.
 */
using Xunit;

namespace Norremex.Tests
{
    public class ConverterTests
    {
        [Fact]
        public void FloatsRoundTripThroughBytes()
        {
            float[] values = { 1.5f, -2f, 325000f };

            byte[] bytes = Converter.FloatArrayToByteArray(values);

            Assert.Equal(12, bytes.Length);
            Assert.Equal(values, Converter.ByteArrayToFloatArray(bytes));
        }

        [Fact]
        public void TrailingBytesAreDropped()
        {
            // Ten bytes hold two whole floats, so the last two bytes are ignored.
            Assert.Equal(2, Converter.ByteArrayToFloatArray(new byte[10]).Length);
        }

        [Fact]
        public void HexStringIsUppercasePairsWithSpaces()
        {
            Assert.Equal("0A FF ", Converter.ByteArrayToHexString(new byte[] { 0x0A, 0xFF }));
        }
    }
}
