/*
 * A report block that places one image in a composition. Measure works out the size first: the
 * width is either the scene width less the side spacings or the image's pixel width in points, and
 * the height follows from the aspect ratio. It then steps through the inherited _state across
 * calls. If the image does not fit in the residual height, it returns BreakBefore and moves to
 * FreshBreak. Otherwise it builds an ImageArea, adds it to the composition content and grows
 * ActiveHeight.
 */
using System;

using Obmevel.Graphics;
using Obmevel.Report.Projection;
using Obmevel.Report.Projection.Image;
using Obmevel.Utils;


namespace Obmevel.Report
{
	internal class QuickImage : Block, IQuickImage
	{
		private Graphics.Image _value;
		private Color _transparentColor;
		private float _alpha;
		private bool _stretch;


		public QuickImage(Report report, Graphics.Image value)
			: base(report)
		{
			_value = value;
			// Alpha starts fully opaque. Its setter keeps it within 0 to 1.
			_alpha = 1F;
		}


		public override ElementType Type { get { return ElementType.QuickImage; } }
		public Graphics.Image Value { get { return _value; } }
		public Color TransparentColor
		{
			get { return _transparentColor; }
			set { _transparentColor = value; }
		}
		public float Alpha
		{
			get { return _alpha; }
			set
			{
				if (value < 0F || value > 1F) { throw new ArgumentOutOfRangeException(null, "[0.0, 1.0]"); }
				_alpha = value;
			}
		}
		public bool Stretch
		{
			get { return _stretch; }
			set { _stretch = value; }
		}


		public void SetTransparentColor(string value)
		{
			if (value == null) { throw new ArgumentNullException("value"); }
			// "Auto" uses the image's top-left pixel as the transparent colour. Any other text
			// goes to Color.Parse.
			if (value == "Auto") { _transparentColor = _value.GetPixel(0, 0); }
			else { _transparentColor = Color.Parse(value); }
		}

		public override Bounds GetBounds(Composition composition, IGraphics graphics)
		{
			float w = 0F;
			// Both values of the returned Bounds are the image width plus the side spacings. A
			// stretched image in a 500-point scene with 10-point spacings gives w = 480 and bounds
			// of 500, 500.
			float bounds = _spacings.Left + _spacings.Right;
			if (_stretch) { w = composition.Scene.Width - bounds; }
			else { w = Converter.PixelsToPoints(_value.Width); }
			return new Bounds(w + bounds, w + bounds);
		}
		public override MeasureResult Measure(Composition composition, IGraphics graphics, MeasureMode mode)
		{
			ImageArea area = null;
			float w = 0F;
			if (_stretch) { w = composition.Scene.Width - _spacings.Left - _spacings.Right; }
			else { w = Converter.PixelsToPoints(_value.Width); }
			if (w < 0F) { w = 0F; }
			float h = 0F;
			// The height keeps the image's shape: a 200 by 100 pixel image drawn 300 wide is 150
			// high. A zero-width image falls back to its pixel height in points.
			if (_value.Width != 0) { h = (float) _value.Height / (float) _value.Width * w; }
			else { h = Converter.PixelsToPoints(_value.Height); }
			if (h < 0F) { h = 0F; }
			while (true)
			{
				switch (_state)
				{
					case MeasureState.Start:
						_freshBreak = false;
						switch (mode)
						{
							case MeasureMode.Normal:
								_state = MeasureState.CheckOffset;
								continue;
							case MeasureMode.Flush:
								// Flush places the image only if some residual height remains;
								// otherwise it ends without adding anything. MasterFlush always
								// places it.
								if (composition.ResidualHeight > 0F) { _state = MeasureState.Create; }
								else { _state = MeasureState.End; }
								continue;
							case MeasureMode.MasterFlush:
								_state = MeasureState.Create;
								continue;
						}
						continue;
					case MeasureState.FreshBreak:
						_freshBreak = true;
						switch (mode)
						{
							case MeasureMode.Normal:
								_state = MeasureState.CheckOffset;
								continue;
							case MeasureMode.Flush:
								if (composition.ResidualHeight > 0F) { _state = MeasureState.Create; }
								else { _state = MeasureState.End; }
								continue;
							case MeasureMode.MasterFlush:
								_state = MeasureState.Create;
								continue;
						}
						continue;
					case MeasureState.CheckOffset:
						float height = h + _spacings.Top + _spacings.Bottom;
						// The check covers the image plus its top and bottom spacing. On a break,
						// the state becomes FreshBreak, so the next call records _freshBreak and
						// checks again.
						if (composition.ResidualHeight < height)
						{
							_state = MeasureState.FreshBreak;
							return MeasureResult.BreakBefore;
						}
						else { _state = MeasureState.Create; }
						continue;
					case MeasureState.Create:
						area = new ImageArea(_value, _transparentColor, _alpha, false);
						area.Fake = true;
						area.Parent = composition;
						area.Left = composition.Scene.Left + _spacings.Left;
						// The new area sits below the content already laid out, which ActiveHeight
						// measures.
						area.Top = composition.Scene.Top + composition.ActiveHeight + _spacings.Top;
						area.Width = w;
						area.Height = h;
						area.Spacings = _spacings;
						area.ResetScene();
						_state = MeasureState.Layout;
						continue;
					case MeasureState.Layout:
						composition.Content.Add(area);
						composition.ActiveHeight += h + _spacings.Top + _spacings.Bottom;
						_state = MeasureState.End;
						continue;
					case MeasureState.Flush:
						continue;
					case MeasureState.End:
						// _state stays End, so a further Measure call returns Ok at once without
						// adding a second area until _state is reset.
						return MeasureResult.Ok;
				}
			}
		}
		/// <summary>
		/// The image has no children, so Exit follows Process directly.
		/// </summary>
		public override void Process(Visitor visitor)
		{
			visitor.Process(this);
			visitor.Exit(this);
		}
	}
}
