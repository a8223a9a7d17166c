/*
 * Places one picture as a table cell sized to the width its row assigns. Each Measure call first
 * derives the drawn height from the image's aspect ratio, then runs the resumable state machine:
 * in normal mode it breaks before when height plus spacings won't fit, otherwise it builds one
 * ImageArea and adds it to the parent composition. Align later shifts the picture vertically
 * inside that area.
 */
using System;
using Obmevel.Graphics;
using Obmevel.Report.Projection;
using Obmevel.Report.Projection.Image;

namespace Obmevel.Report.QuickTable
{
	internal class ImageCell : Cell, IImageCell
	{
		private Graphics.Image _image;
		private Color _transparentColor;
		/// <summary>
		/// Opacity, kept within 0 to 1 by the Alpha setter; the constructor starts it at fully
		/// opaque 1.0.
		/// </summary>
		private float _alpha;

		public ImageCell(Report report, Row row, Graphics.Image image)
			: base(report, row)
		{
			_image = image;
			_alpha = 1.0f;
		}

		public override ElementType Type
		{
			get
			{
				return ElementType.QuickTableImageCell;
			}
		}

		public Graphics.Image Image
		{
			get
			{
				return _image;
			}
		}

		public Color TransparentColor
		{
			get
			{
				return _transparentColor;
			}
			set
			{
				_transparentColor = value;
			}
		}

		public float Alpha
		{
			get
			{
				return _alpha;
			}
			set
			{
				if (value < 0.0f || value > 1.0f)
				{
					throw new ArgumentOutOfRangeException(null, "[0.0, 1.0]");
				}
				_alpha = value;
			}
		}

		public void SetTransparentColor(string value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			// The value Auto takes the top-left pixel's colour as the transparent colour; any
			// other text goes through Color.Parse.
			if (value == "Auto")
			{
				_transparentColor = _image.GetPixel(0, 0);
			}
			else
			{
				_transparentColor = Color.Parse(value);
			}
		}

		public override MeasureResult Measure(Composition composition, IGraphics graphics, MeasureMode mode)
		{
			ImageArea localImage = null;

			// Width from the row minus left and right spacings, clamped so a negative result
			// becomes zero.
			float width = _activeWidth - _spacings.Left - _spacings.Right;
			if (width < 0)
			{
				width = 0;
			}
			float height = 0;
			// Height follows the aspect ratio over the width left after paddings and half of each
			// side border. Example: width 100, paddings 5, side pens 2 gives 88; a 200 by 100
			// image gives 44, plus paddings 10 and half pens 2, so 56.
			if (_image.Width != 0)
			{
				float f2 = width - _paddings.Left - _paddings.Right;
				if (_borders.Left.Pen != null)
				{
					f2 -= (_borders.Left.Pen.Width / 2);
				}
				if (_borders.Right.Pen != null)
				{
					f2 -= (_borders.Right.Pen.Width / 2);
				}

				height = (((float)_image.Height) / ((float)_image.Width)) * f2;
				height += _paddings.Top + _paddings.Bottom;
				if (_borders.Top.Pen != null)
				{
					height += (_borders.Top.Pen.Width / 2);
				}
				if (_borders.Bottom.Pen != null)
				{
					height += (_borders.Bottom.Pen.Width / 2);
				}
			}
			else
			{
				// With zero image width no ratio exists, so the pixel height converted to points
				// is used.
				height = Obmevel.Utils.Converter.PixelsToPoints(_image.Height);
			}
			if (height < 0)
			{
				height = 0;
			}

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
					case MeasureMode.MasterFlush:
						_state = MeasureState.Create;
						continue;
					}
					break;

				case MeasureState.FreshBreak:
					_freshBreak = true;
					switch (mode)
					{
					case MeasureMode.Normal:
						_state = MeasureState.CheckOffset;
						continue;
					case MeasureMode.Flush:
					case MeasureMode.MasterFlush:
						_state = MeasureState.Create;
						continue;
					}
					break;

				// Only reached in normal mode; flush modes go straight to Create, so there the
				// image is placed even when taller than the scene.
				case MeasureState.CheckOffset:
					float h2 = height + _spacings.Top + _spacings.Bottom;
					if (composition.Scene.Height < h2)
					{
						// Restart on next composition
						_state = MeasureState.FreshBreak;
						return MeasureResult.BreakBefore;
					}
					_state = MeasureState.Create;
					continue;

				case MeasureState.Create:
					// Create new image
					localImage = new ImageArea(_image, _transparentColor, _alpha, true);
					localImage.Parent = composition;
					localImage.Left = composition.Scene.Left + _spacings.Left;
					localImage.Top = composition.Scene.Top + _spacings.Top;
					localImage.Width = width;
					localImage.Height = height;
					localImage.Borders = _borders;
					localImage.Spacings = _spacings;
					localImage.Paddings = _paddings;
					localImage.Background = _background;
					localImage.ResetScene();

					_state = MeasureState.Layout;
					continue;

				case MeasureState.Layout:
					// Add composition to parent
					composition.Content.Add(localImage);

					_state = MeasureState.End;
					continue;

				case MeasureState.End:
					return MeasureResult.Ok;
				}
			}
		}

		public override void Align(Area area)
		{
			// Offsets use the height the picture takes at the area's width: scene 60 high, 80
			// wide, ratio 0.5 gives 40, so Middle offsets by 10 and Bottom by 20; Top leaves the
			// offset unchanged.
			if (area is ImageArea && _image.Width > 0 && _image.Height > 0)
			{
				switch (_alignment.Vertical)
				{
				case Obmevel.Report.Alignment.Middle:
					((ImageArea)area).OffsetY = (area.Scene.Height - (((float)_image.Height) / ((float)_image.Width)) * area.Scene.Width) / 2;
					break;
				case Obmevel.Report.Alignment.Bottom:
					((ImageArea)area).OffsetY = area.Scene.Height - (((float)_image.Height) / ((float)_image.Width)) * area.Scene.Width;
					break;
				}
			}
		}

		public override void Process(Visitor visitor)
		{
			visitor.Process(this);
			visitor.Exit(this);
		}
	}
}
