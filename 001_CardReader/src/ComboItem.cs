/*
 * Pairs a display text with an ID of any type so that it can be added to a list control, which
 * shows the ToString result.
 */
namespace CardReader
{
    public class ComboItem
    {
        private string m_Text;
        private object m_ID;

        public ComboItem() { }

        public ComboItem(string sName, object iID)
        {
            m_Text = sName;
            m_ID = iID;
        }

        public void setValue(string sName, object iID)
        {
            m_Text = sName;
            m_ID = iID;
        }

        internal string Text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }

        internal object ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }

        public override string ToString()
        {
            // Returns null when the parameterless constructor was used and no text was set.
            return m_Text;
        }
        
    }
}
