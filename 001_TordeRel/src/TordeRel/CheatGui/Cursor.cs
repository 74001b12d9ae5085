using UnityEngine;

namespace TordeRel.CheatGui
{
	// Lays out the cheat window from top to bottom: Allocate hands out the next row.
	public struct Cursor
	{
		public float x;
		public float y;
		public float width;

		public Cursor(float x, float y, float width)
		{
			this.x = x;
			this.y = y;
			this.width = width;
		}

		public Rect Allocate(float height)
		{
			var rect = new Rect(x, y, width, height);
			y += height;
			return rect;
		}

		public void Indent(float dx)
		{
			x += dx;
			width -= dx;
		}
	}
}
