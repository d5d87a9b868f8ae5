/*
 * Pairs a serial port name with a description, and ToString joins them as "name : description" for
 * display; MainWindow opens the port by its name.
 */
namespace Norremex.Communication
{
    internal class SerialDevice
    {
        public string PortName { get; set; }
        public string Describe { get; set; }

        //******* Public Method *******
        public SerialDevice(string portName, string describe)
        {
            PortName = portName;
            this.Describe = describe;
        }

        //******* Overrides *******
        public override string ToString()
        {
            return PortName + " : " + Describe;
        }
    }
}
