/*
 * Holds a map image, a container image to draw on and a list of CheckSpot points, and paints the
 * map onto the container at an integer zoom factor. Both constructors are private, so instances
 * can only be created inside Map. CheckSpot carries a point plus spot, route and name strings.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using S = System;
using Systemds = System.Data.SqlClient;
using DevComponents.DotNetBar.Controls;

namespace CardReader
{
    internal class Map
    {
        System.Drawing.Image m_Img;
        System.Drawing.Image m_Con;
        /// <summary>
        /// Integer multiplier for the drawn size: with zoom 2, a 400 by 300 map is drawn as 800 by
        /// 600 at the container's top-left corner.
        /// </summary>
        private int CurrentZoom = 1;//zoom level 1=100%

        private List<CheckSpot> Spots=new List<CheckSpot>();
        #region Constructors
        private Map(Image map, Image Container)
        {
            m_Img = map;
            m_Con = Container;
        }
        private Map(Bitmap map, Image Container)
        {
            m_Img = map;
            m_Con = Container;
        }
        #endregion
        #region Properties
        private List<CheckSpot> SpotList 
        {
            get
            {
                return Spots;
            }
        }
        #endregion
        #region Methods
        void Draw()
        {
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(m_Con);
            g.DrawImage(m_Img, 0, 0, m_Img.Width * CurrentZoom, m_Img.Height * CurrentZoom);
            for (int i = 0; i < SpotList.Count; i++)
            {
            }
            g.Dispose();
        }

        /// <summary>
        /// Only the map image is disposed; the container reference is dropped but not disposed, so
        /// whoever supplied it must release it.
        /// </summary>
        private void Dispose()
        {
            Spots.Clear();
            m_Img.Dispose();
            m_Con = null;
        }
        #endregion
    }

    internal class CheckSpot
    {
        private Point m_Pos;
        private string m_Name = "";
        private string m_SpotID = "";
        private string m_RouteID = "";

        internal CheckSpot(Point pos)
        {
            // Copies the coordinates into the point field, which starts as (0,0).
            m_Pos.X = pos.X;
            m_Pos.Y = pos.Y;
        }
        internal CheckSpot(int x, int y)
        {
            m_Pos.X = x;
            m_Pos.Y = y;
        }
        internal Point Position
        {
            get { return m_Pos; }
            set { m_Pos = value; }
        }

        internal string SpotID
        {
            get { return m_SpotID; }
            set { m_SpotID = value; }
        }
        internal string RouteID
        {
            get { return m_RouteID; }
            set { m_RouteID = value; }
        }
        internal string SpotName
        {
            get { return m_Name; }
            set { m_Name = value; }
        }
    }
}
