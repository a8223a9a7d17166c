namespace Obmevel.WMF
{
	using Obmevel.Graphics;

	/// <summary>
	/// LOGPEN of a CreatePenIndirect record: style (PS_* with end cap and join bits), width, colour.
	/// </summary>
	internal class Pen : Object
	{
		private ushort _style;
		private short _width;
		private Color _color = Colors.Black;

		public override ObjectType Type
		{
			get { return ObjectType.Pen; }
		}

		public override void Load(Reader reader)
		{
			// Style bits: the low nibble picks the dash, 0x0F00 the end cap and 0xF000 the join.
			_style = (ushort)reader.ReadShort();
			_width = reader.ReadShort();
			reader.ReadShort(); // the y of the width POINT is not used
			_color = reader.ReadRGBColor();
		}

		/// <summary>The pen on the output, or null for PS_NULL. Width 0 is the thinnest line, one logical unit.</summary>
		public Obmevel.Graphics.Pen GetPen(State state)
		{
			DashStyle dash;
			// Dash values 0 and 6 to 15 fall to the default and draw solid; only 5 draws nothing.
			switch (_style & 0x0F)
			{
				case 1: dash = DashStyle.Dash; break;
				case 2: dash = DashStyle.Dot; break;
				case 3: dash = DashStyle.DashDot; break;
				case 4: dash = DashStyle.DashDotDot; break;
				case 5: return null; // PS_NULL
				default: dash = DashStyle.Solid; break;
			}

			LineCap cap = LineCap.Round;
			if ((_style & 0x0F00) == 0x0100) cap = LineCap.Square;
			if ((_style & 0x0F00) == 0x0200) cap = LineCap.Flat;
			LineJoin join = LineJoin.Round;
			if ((_style & 0xF000) == 0x1000) join = LineJoin.Bevel;
			if ((_style & 0xF000) == 0x2000) join = LineJoin.Miter;

			// Widths of 0 or below are drawn as one logical unit; e.g. width 0 with _sx 1 and 0.05
			// points per unit gives 0.05 points.
			float width = state.Width(System.Math.Max((short)1, _width));
			return new Obmevel.Graphics.Pen(_color, width, dash, cap, join, 10.0f);
		}
	}
}
