/*
 * Lets a tooltip component track a Panel: Show and Hide raise the display and hide events for any
 * subscriber.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace CardReader
{
	public class SuperTooltipProvider : System.ComponentModel.Component, DevComponents.DotNetBar.ISuperTooltipInfoProvider
	{
		private Panel m_Node;

		public SuperTooltipProvider(Panel  p)
		{
			m_Node=p;
		}

		public void Show()
		{
			if(DisplayTooltip!=null)
				DisplayTooltip(this,new EventArgs());
		}

		public void Hide()
		{
			if(HideTooltip!=null)
				HideTooltip(this,new EventArgs());
		}

		public Rectangle ComponentRectangle
		{
			get
			{
				Rectangle r=m_Node.Bounds;
				// Keeps the panel's size but converts its location from parent client coordinates
				// to screen coordinates, so the panel must have a Parent.
				r.Location=m_Node.Parent.PointToScreen(m_Node.Location);
				return r;
			}
		}

		public event EventHandler DisplayTooltip;
		public event EventHandler HideTooltip;

	}
}
