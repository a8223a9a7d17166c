/*
 * Draws one table-of-contents entry. It draws the item's text, cut with "..." when it is too wide,
 * then leader characters, then the target page number. The text and the number both link to the
 * item's destination. Font, brush and spacing come from the item's level style.
 */
using System;
using Obmevel;
using Obmevel.Graphics;
using Obmevel.Utils;

using Obmevel.Report.TOC;
using Obmevel.Report.Text;
using Obmevel.Report.Text.Atoms;

namespace Obmevel.Report.Projection.TOC
{
	#region - Item area -

	internal class ItemArea : Area
	{
		#region fields

		private Item _item;

		#endregion

		#region constructors

		public ItemArea(Item item)
		{
			_item = item;
		}

		#endregion

		#region methods

		public override void Draw(IGraphics graphics)
		{
			// check dimensions
			if (_width <= 0F || _height <= 0F)
				return;

			Style style = _item.Level.Style;

			graphics.Font = style.Font;
			graphics.Brush = style.Brush;
			graphics.CharSpacing = style.CharSpacing;

			Point pt = ClientToView(0F, 0F);
			float x = pt.X + _scene.Left;
			float y = pt.Y + _scene.Top;

			// draw content
			CharBuffer buffer = new CharBuffer();
			float width = 0F;
			float dotWidth = graphics.StringWidth(".");
			float ellipsisWidth = dotWidth * 3F;
			// Reserves room for a trailing "..."; with scene width 200 and a dot width of 3, text
			// may use up to 191.
			float cliping = _scene.Width - ellipsisWidth;

			if (_item.Text.Caption != null)
			{
				string caption = _item.Text.Caption;
				for (int i = 0; i < caption.Length; i++)
				{
					char c = caption[i];
					float w = graphics.CharWidth(c);
					width += w;
					if (width > cliping)
					{
						buffer.Add("...");
						// Swaps the overflowing character's width for the ellipsis width, so that
						// width matches what is actually drawn.
						width += ellipsisWidth - w;
						break;
					}
					buffer.Add(c);
				}
			}
			else
			{
				foreach (Atom atom in _item.Text.Atoms)
				{
					char c = ' ';
					// Non-character atoms and newlines or tabs become spaces, keeping the entry on
					// one line.
					if (atom.Type == AtomType.Char)
						c = ((Obmevel.Report.Text.Atoms.Char) atom).Value;
					if (c == '\n' || c == '\t')
						c = ' ';
					float w = graphics.CharWidth(c);
					width += w;
					if (width > cliping)
					{
						buffer.Add("...");
						width += ellipsisWidth - w;
						break;
					}
					buffer.Add(c);
				}
			}

			Destination destination = _item.Text.GetDestination();
			
			graphics.StartHyperlink(destination.Page.AbsoluteIndex, destination.X, destination.Y);
			graphics.DrawString(x, y, buffer.ToString());
			graphics.EndHyperlink();

			// draw leaders
			buffer = new CharBuffer();
			char leader = ' ';
			switch (_item.Level.Leader)
			{
				case Obmevel.Report.LeaderFormat.Dots:
					leader = '.';
					break;
				case Obmevel.Report.LeaderFormat.Dashes:
					leader = '-';
					break;
				case Obmevel.Report.LeaderFormat.Lines:
					leader = '_';
					break;
			}

			dotWidth = graphics.StringWidth(leader.ToString());
			// Counts the next leader in advance, so the loop stops before a leader would cross the
			// limit.
			width += dotWidth;
			// Gives back the ellipsis reserve, so leaders fill up to the full scene width.
			cliping += ellipsisWidth;

			while (width < cliping)
			{
				buffer.Add(leader);
				width += dotWidth;
			}

			graphics.DrawString(buffer.ToString());

			// The page number starts at the scene's right edge.
			x += _scene.Width;
			
			// draw page
			graphics.StartHyperlink(destination.Page.AbsoluteIndex, destination.X, destination.Y);
			graphics.DrawString(x, y, destination.Page.FormattedNumber());
			graphics.EndHyperlink();
		}

		#endregion
	}

	#endregion
}
