namespace CardReader
{
    /// <summary>
    /// Card class is defined for your reference. It's a simple class where you can add/get user card data between your inner cas and local cas.
    /// </summary>
    public class CCard
    {
        /// <summary>
        /// Card number as text, kept apart from the numeric ID.
        /// </summary>
        public string CardID;
        public long ID;
        public string CardName;
        public int CardType;

    }  
    
    
}
