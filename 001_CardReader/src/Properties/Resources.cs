using System.Drawing;

namespace CardReader.Properties
{
    /// <summary>
    /// The program's images. The art is not in the project, so these are blank placeholders.
    /// </summary>
    internal class Resources
    {
        internal static Bitmap SpotImg
        {
            get { return new Bitmap(16, 16); }
        }

        internal static Bitmap Flag1
        {
            get { return new Bitmap(1, 1); }
        }
    }
}
