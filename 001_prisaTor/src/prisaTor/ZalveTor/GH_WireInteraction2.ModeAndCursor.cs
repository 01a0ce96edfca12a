using System.Drawing;
using System.Windows.Forms;

namespace prisaTor.ZalveTor
{
	public partial class GH_WireInteraction2
	{
		/// <summary>
		/// The wire modes picked by the modifier keys: none replaces the sources, Shift adds one and
		/// Control removes one.
		/// </summary>
		private enum OptionStyle { MOVING, POINT_JOIN, POINTS_JOIN_ALPHA }

		/// <summary>
		/// A right-drag pan that reaches the edge of the screen goes on from the opposite edge: the
		/// cursor jumps across and the pan start moves by the same amount, so the offset is kept.
		/// </summary>
		private void WrapCursor()
		{
			Point cursor = Cursor.Position;
			Rectangle screen = Screen.FromPoint(cursor).Bounds;
			int dx = cursor.X <= screen.Left ? screen.Width - 2 : cursor.X >= screen.Right - 1 ? 2 - screen.Width : 0;
			int dy = cursor.Y <= screen.Top ? screen.Height - 2 : cursor.Y >= screen.Bottom - 1 ? 2 - screen.Height : 0;
			if (dx == 0 && dy == 0)
			{
				return;
			}
			Cursor.Position = new Point(cursor.X + dx, cursor.Y + dy);
			this.m_panStart = new Point(this.m_panStart.X + dx, this.m_panStart.Y + dy);
		}
	}
}
