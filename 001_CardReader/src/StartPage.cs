/*
 * Start page form whose panel and link items come from InitializeComponent. On load it builds, in
 * a local string, a path to a bitmap under the application's startup folder.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;
using DevComponents.DotNetBar;

namespace CardReader
{
    public partial class StartPage : Office2007Form
    {
        public StartPage()
        {
            InitializeComponent();
        }

        private void StartPage_Load(object sender, EventArgs e)
        {
            string X = new string('"', 1);
            X = System.Windows.Forms.Application.StartupPath;
            X += "\\Image\\login5.bmp";
        }

        private void labelItem1_MarkupLinkClick(object sender, DevComponents.DotNetBar.MarkupLinkClickEventArgs e)
        {
        }
    }
}
