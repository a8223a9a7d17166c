/*
 * Holds a brush record and turns it into a graphics brush. Load reads the style, then either a
 * color with a hatch index or an embedded bitmap. GetBrush picks the brush kind from that style
 * and reads the drawing state only for the hatch background.
 */
namespace Obmevel.WMF
{
	using Obmevel.Graphics;

	internal class Brush : Object
	{
		private short _style;
		private Color _color;
		private HatchStyle _hatch;
		private Obmevel.Graphics.Image _image;

		public Brush()
		{
			_style = (short)BrushStyle.Solid;
			_color = Colors.Black;
			_hatch = HatchStyle.Cross;
		}

		public override ObjectType Type
		{
			get
			{
				return ObjectType.Brush;
			}
		}

		public short Style
		{
			get { return _style; }
		}

		public Color Color
		{
			get { return _color; }
		}

		public HatchStyle Hatch
		{
			get { return _hatch; }
		}

		public Obmevel.Graphics.Image Image
		{
			get { return _image; }
		}

		public override void Load(Reader reader)
		{
			_style = reader.ReadShort();
			switch (_style)
			{
				case (short)BrushStyle.Solid:
				case (short)BrushStyle.Null:
				case (short)BrushStyle.Hatched:
					_color = reader.ReadRGBColor();
					// Hatch indices 0 to 5 map to a style. Any other value keeps the earlier
					// hatch, which is Cross by default.
					short hatch = reader.ReadShort();
					switch (hatch)
					{
						case 0: _hatch = HatchStyle.Horizontal; break;
						case 1: _hatch = HatchStyle.Vertical; break;
						case 2: _hatch = HatchStyle.ForwardDiagonal; break;
						case 3: _hatch = HatchStyle.BackwardDiagonal; break;
						case 4: _hatch = HatchStyle.Cross; break;
						case 5: _hatch = HatchStyle.DiagonalCross; break;
					}
					break;

				case (short)BrushStyle.Pattern:
				case (short)BrushStyle.DIBPattern:
					// Two bytes before the bitmap are skipped. The bitmap is then loaded through
					// Image and kept only as a graphics image.
					reader.Stream.Position += 2; // usage
					Obmevel.WMF.Image image = new Obmevel.WMF.Image();
					image.Load(reader);
					_image = image.GetImage();
					break;
			}
		}

		public Obmevel.Graphics.Brush GetBrush(State state)
		{
			if (_style == (byte)BrushStyle.Null)
			{
				return null;
			}

			if (_style == (byte)BrushStyle.Solid)
			{
				return new SolidColorBrush(_color);
			}

			if (_style == (byte)BrushStyle.Hatched)
			{
				// In transparent background mode the gaps between hatch lines are white. Otherwise
				// they take the state's back color.
				if (state.BackMode == (ushort)BkMode.Transparent)
				{
					return new HatchBrush(_hatch, _color, Colors.White);
				}
				else
				{
					return new HatchBrush(_hatch, _color, state.BackColor);
				}
			}

			if ((_style == (byte)BrushStyle.Pattern || _style == (byte)BrushStyle.DIBPattern) && _image != null)
			{
				return new TextureBrush(_image);
			}

			return null;
		}
	}
}
