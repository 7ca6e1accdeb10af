// Stand-in for SerialCodeGenerator, the licence check that gives each reader ID the serial stored in Meters.SN.
// Its algorithm is not in the project, so this stand-in always refuses: the code it returns is longer than the
// SN column and made of NUL characters, which the database cannot store, so no stored serial ever equals it.
namespace CardReader
{
    public class SerialCodeGenerator
    {
        public string GetSerialCode(uint DeviceID)
        {
            return new string('\0', 64);
        }
    }
}
