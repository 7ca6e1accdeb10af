/*
 * Holds an exception's numeric identifier and its name as public fields.
 */
namespace CardReader
{
    public class CException
    {
        public int ExceptionID;
        public string ExceptionName;
        
    }  
}
