namespace Obmevel.WMF
{
	using Obmevel.Graphics;

	/// <summary>
	/// Device context state of a metafile playback: the selected objects, the colours and modes the
	/// records set, and the mapping of logical units (map mode, window, viewport) onto the output in points.
	/// SaveDC keeps a copy (Clone), RestoreDC goes back to it.
	/// </summary>
	internal class State
	{
		private ushort _backMode = (ushort)BkMode.Opaque;
		private Color _backColor = Colors.White;
		private Color _textColor = Colors.Black;
		private ushort _textAlign;
		private bool _alternateFill = true;
		private float _scaleY = 1.0f;
		private float _extentY = 1.0f;

		private Pen _pen;
		private Brush _brush;
		private Font _font;
		private float _posX;
		private float _posY;

		// Map mode, window and viewport (logical and device units)
		private short _mapMode = 8; // MM_ANISOTROPIC, as a placeable metafile is played: its window fills the frame
		private float _windowOrgX, _windowOrgY, _windowExtX, _windowExtY;
		private float _viewportOrgX, _viewportOrgY, _viewportExtX, _viewportExtY;

		// The frame: device units of the placeable header, placed at (_x, _y) with _unit points per device unit
		private float _x, _y, _left, _top, _unit, _inch;
		private float _sx = 1.0f, _sy = 1.0f;

		/// <summary>The window and the viewport both start as the placeable bounds, which the output frame shows.</summary>
		public State(float x, float y, float left, float top, float width, float height, float inch, float scale)
		{
			_x = x;
			_y = y;
			_left = _windowOrgX = _viewportOrgX = left;
			_top = _windowOrgY = _viewportOrgY = top;
			_windowExtX = _viewportExtX = width;
			_windowExtY = _viewportExtY = height;
			_inch = inch;
			// Points per device unit: 72 over the device units per inch, times scale as a
			// percentage. E.g. inch 1440 and scale 100 give 0.05.
			_unit = 72.0f / inch * scale / 100.0f;
			// Window and viewport are equal here, so the first Update gives a scale of 1 on both
			// axes.
			Update();
		}

		public ushort BackMode
		{
			get { return _backMode; }
			set { _backMode = value; }
		}

		public Color BackColor
		{
			get { return _backColor; }
			set { _backColor = value; }
		}

		public Color TextColor
		{
			get { return _textColor; }
			set { _textColor = value; }
		}

		public ushort TextAlign
		{
			get { return _textAlign; }
			set { _textAlign = value; }
		}

		public bool AlternateFill
		{
			get { return _alternateFill; }
			set { _alternateFill = value; }
		}

		/// <summary>Output points for ExtentY logical units along y (font heights, pen widths).</summary>
		public float ScaleY
		{
			get { return _scaleY; }
		}

		public float ExtentY
		{
			get { return _extentY; }
		}

		public Pen Pen
		{
			get { return _pen; }
			set { _pen = value; }
		}

		public Brush Brush
		{
			get { return _brush; }
			set { _brush = value; }
		}

		public Font Font
		{
			get { return _font; }
			set { _font = value; }
		}

		/// <summary>Current position (MoveTo, LineTo, TA_UPDATECP), logical units.</summary>
		public float PosX
		{
			get { return _posX; }
			set { _posX = value; }
		}

		public float PosY
		{
			get { return _posY; }
			set { _posY = value; }
		}

		/// <summary>True when the mapping turns one axis over, so that arcs run the other way on the output.</summary>
		public bool Mirrored
		{
			get { return _sx * _sy < 0; }
		}

		public void SetMapMode(short mode)
		{
			_mapMode = mode;
			Update();
		}

		/// <summary>
		/// Origins do not enter the scale, so the origin setters need no Update; X and Y read them
		/// directly.
		/// </summary>
		public void SetWindowOrg(float x, float y)
		{
			_windowOrgX = x;
			_windowOrgY = y;
		}

		public void OffsetWindowOrg(float x, float y)
		{
			SetWindowOrg(_windowOrgX + x, _windowOrgY + y);
		}

		public void SetWindowExt(float x, float y)
		{
			// A zero extent would divide by zero in Update, so such a call keeps the old extents.
			if (x == 0 || y == 0) return;
			_windowExtX = x;
			_windowExtY = y;
			Update();
		}

		public void ScaleWindowExt(float xNum, float xDenom, float yNum, float yDenom)
		{
			if (xDenom == 0 || yDenom == 0) return;
			SetWindowExt(_windowExtX * xNum / xDenom, _windowExtY * yNum / yDenom);
		}

		public void SetViewportOrg(float x, float y)
		{
			_viewportOrgX = x;
			_viewportOrgY = y;
		}

		public void OffsetViewportOrg(float x, float y)
		{
			SetViewportOrg(_viewportOrgX + x, _viewportOrgY + y);
		}

		public void SetViewportExt(float x, float y)
		{
			if (x == 0 || y == 0) return;
			_viewportExtX = x;
			_viewportExtY = y;
			Update();
		}

		public void ScaleViewportExt(float xNum, float xDenom, float yNum, float yDenom)
		{
			if (xDenom == 0 || yDenom == 0) return;
			SetViewportExt(_viewportExtX * xNum / xDenom, _viewportExtY * yNum / yDenom);
		}

		/// <summary>Output x (points) of a logical x.</summary>
		public float X(float x)
		{
			// E.g. with both origins and _left at 0, _sx 2, _unit 0.05 and _x 10, logical x 100
			// gives 10 + 200 × 0.05 = 20.
			return _x + (_viewportOrgX + (x - _windowOrgX) * _sx - _left) * _unit;
		}

		/// <summary>Output y (points) of a logical y.</summary>
		public float Y(float y)
		{
			return _y + (_viewportOrgY + (y - _windowOrgY) * _sy - _top) * _unit;
		}

		/// <summary>Output length (points) of a logical width.</summary>
		public float Width(float width)
		{
			// Abs keeps lengths positive when the mapping turns an axis over.
			return System.Math.Abs(width * _sx * _unit);
		}

		/// <summary>Output length (points) of a logical height.</summary>
		public float Height(float height)
		{
			return System.Math.Abs(height * _sy * _unit);
		}

		public State Clone()
		{
			// This is a shallow copy, so the saved state shares the selected Pen, Brush and Font
			// objects.
			return (State)MemberwiseClone();
		}

		// Device units per logical unit for the map mode (SetMapMode: MM_TEXT 1 ... MM_ANISOTROPIC 8).
		private void Update()
		{
			float inches = 0;
			switch (_mapMode)
			{
				case 2: inches = 1 / 254.0f; break;   // MM_LOMETRIC
				case 3: inches = 1 / 2540.0f; break;  // MM_HIMETRIC
				case 4: inches = 1 / 100.0f; break;   // MM_LOENGLISH
				case 5: inches = 1 / 1000.0f; break;  // MM_HIENGLISH
				case 6: inches = 1 / 1440.0f; break;  // MM_TWIPS
			}

			// Here the scale is viewport extent over window extent. The extent setters never store
			// zero.
			if (_mapMode == 7 || _mapMode == 8)
			{
				_sx = _viewportExtX / _windowExtX;
				_sy = _viewportExtY / _windowExtY;
				if (_mapMode == 7) // MM_ISOTROPIC: the same scale on both axes
				{
					// E.g. viewport 100 by -50 over window 10 by 10 gives 10 and -5. Both shrink
					// to 5 with their signs kept: 5 and -5.
					float s = System.Math.Min(System.Math.Abs(_sx), System.Math.Abs(_sy));
					_sx = _sx < 0 ? -s : s;
					_sy = _sy < 0 ? -s : s;
				}
			}
			else if (inches > 0)
			{
				// Unit size in inches times device units per inch; e.g. MM_TWIPS at inch 1440
				// gives 1.
				_sx = inches * _inch;
				_sy = -_sx; // y runs up
			}
			else
			{
				// MM_TEXT and unknown modes map one logical unit to one device unit, with y
				// running down.
				_sx = _sy = 1.0f;
			}

			// Recomputed on every mapping change, so font heights and pen widths follow the
			// current scale.
			_scaleY = System.Math.Abs(_sy * _unit);
			_extentY = 1.0f;
		}
	}
}
