/*
 * Lets code written for System.Drawing.Graphics draw on an IGraphics. CreateGraphics returns a
 * transparent proxy typed as System.Drawing.Graphics, so every call made on it arrives in Invoke.
 * Invoke first offers the call to Draw, which turns the Draw and Fill calls it recognizes into
 * IGraphics calls, using pens, brushes, fonts and images converted by Converted. A call that Draw
 * declines runs on a private Graphics backed by a 1x1 bitmap. Follow then passes any change in
 * that Graphics' world transform on to the IGraphics. Converted objects are cached, one for each
 * native object, for as long as the proxy lives.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Obmevel.Graphics
{
	/// <summary>
	/// Bridge from System.Drawing.Graphics calls to an IGraphics (used by Report.Canvas.CreateGraphics).
	/// System.Drawing.Graphics is a MarshalByRefObject, so a transparent proxy can stand for it: the drawing
	/// calls (lines, shapes, curves, paths, strings, images) go to the IGraphics with their pens, brushes and
	/// fonts, in points; every other call (measuring, transformations, properties) goes to a Graphics of its
	/// own, whose world transformation the IGraphics follows. Dispose takes the transformation back.
	/// </summary>
	internal class GraphicsProxy : RealProxy
	{
		private IGraphics _graphics;
		private System.Drawing.Bitmap _bitmap;
		private System.Drawing.Graphics _native;
		/// <summary>
		/// The native world transform as last passed on to the IGraphics; Follow compares against
		/// it so that only the change is sent.
		/// </summary>
		private System.Drawing.Drawing2D.Matrix _matrix;
		/// <summary>
		/// Keyed by the native pen, brush, font or image, so an object used in many calls is
		/// converted only once.
		/// </summary>
		private Dictionary<object, object> _converted;

		private GraphicsProxy(IGraphics graphics) : base(typeof(System.Drawing.Graphics))
		{
			_graphics = graphics;
			// The bitmap only gives the private Graphics a surface to be created from.
			_bitmap = new System.Drawing.Bitmap(1, 1);
			_native = System.Drawing.Graphics.FromImage(_bitmap);
			// Points make the private Graphics measure and transform in the units that Draw hands
			// to the IGraphics.
			_native.PageUnit = System.Drawing.GraphicsUnit.Point;
			_matrix = new System.Drawing.Drawing2D.Matrix();
			_converted = new Dictionary<object, object>();
		}

		public static System.Drawing.Graphics CreateGraphics(IGraphics graphics)
		{
			if (graphics == null)
				throw new ArgumentNullException("graphics");

			// The transparent proxy sends every member call through Invoke.
			return (System.Drawing.Graphics)new GraphicsProxy(graphics).GetTransparentProxy();
		}

		public override IMessage Invoke(IMessage msg)
		{
			IMethodCallMessage call = (IMethodCallMessage)msg;
			object[] args = call.Args;
			object result = null;
			try
			{
				// Resetting to identity before Follow sends the inverse of the whole accumulated
				// transform, so the IGraphics ends up back where it started.
				if (call.MethodName == "Dispose")
				{
					_native.ResetTransform();
					Follow();
					_native.Dispose();
					_bitmap.Dispose();
				}
				else if (!Draw(call.MethodName, args))
				{
					// Measured in world units (points here): Mono's libgdiplus measures a font sized in points too big
					for (int i = 0; i < args.Length; i++)
					{
						System.Drawing.Font font = args[i] as System.Drawing.Font;
						// Only point-sized fonts are replaced: a 12pt font becomes 12 world units,
						// which is 12 points under PageUnit Point with no transform.
						if (font != null && font.Unit == System.Drawing.GraphicsUnit.Point)
							args[i] = new System.Drawing.Font(font.FontFamily, font.Size, font.Style, System.Drawing.GraphicsUnit.World);
					}
					// MethodBase.Invoke wraps exceptions in TargetInvocationException, which is
					// unwrapped below so the caller sees the original exception.
					result = call.MethodBase.Invoke(_native, args);
					// This runs after every forwarded call, since calls such as TranslateTransform
					// or Restore can change the transform.
					Follow();
				}
			}
			catch (TargetInvocationException e)
			{
				// An exception put in the ReturnMessage is rethrown by the proxy to whoever made
				// the call.
				return new ReturnMessage(e.InnerException, call);
			}
			catch (Exception e)
			{
				return new ReturnMessage(e, call);
			}
			// args goes back as the out arguments, so ref and out parameters filled by the native
			// call reach the caller.
			return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
		}

		// The IGraphics takes the change of the world transformation since the last call.
		private void Follow()
		{
			// Transform returns a copy, so the stored _matrix is a snapshot that later calls
			// cannot change.
			System.Drawing.Drawing2D.Matrix matrix = _native.Transform;
			if (matrix.Equals(_matrix))
				return;

			System.Drawing.Drawing2D.Matrix change = matrix.Clone();
			System.Drawing.Drawing2D.Matrix inverse = _matrix.Clone();
			inverse.Invert();
			// change = new × inverse(old). For example, if the old transform translates by (10, 0)
			// and the new one by (30, 0), the change translates by (20, 0).
			change.Multiply(inverse, System.Drawing.Drawing2D.MatrixOrder.Append);
			_graphics.Transform(new Matrix(change));
			// Stored only after the IGraphics has taken the change, so a later call with no change
			// returns early.
			_matrix = matrix;
		}

		// Draws a call of System.Drawing.Graphics on the IGraphics; false for the calls that do not draw.
		private bool Draw(string name, object[] args)
		{
			// The && binds tighter than ||, so any call with fewer than two arguments goes to the
			// native Graphics, whatever its name.
			if (!name.StartsWith("Draw") && !name.StartsWith("Fill") || args.Length < 2)
				return false;

			// The numbers, points and rectangles of the call in a row, and its point array
			List<float> f = new List<float>();
			Point[] points = null;
			// Starting at index 1 skips the pen, brush, string or image in args[0]. Numbers and
			// the coordinates of points and rectangles are flattened into f in order, so
			// DrawLine(pen, 1, 2, 3, 4) and DrawLine(pen, new PointF(1, 2), new PointF(3, 4)) both
			// give [1, 2, 3, 4].
			for (int i = 1; i < args.Length; i++)
			{
				object a = args[i];
				// Only int and float count as numbers. A FillMode argument sets AlternateFill
				// right away, during this scan.
				if (a is int || a is float) f.Add(Convert.ToSingle(a));
				else if (a is System.Drawing.Point) { System.Drawing.Point p = (System.Drawing.Point)a; f.Add(p.X); f.Add(p.Y); }
				else if (a is System.Drawing.PointF) { System.Drawing.PointF p = (System.Drawing.PointF)a; f.Add(p.X); f.Add(p.Y); }
				else if (a is System.Drawing.Rectangle) { System.Drawing.Rectangle r = (System.Drawing.Rectangle)a; f.AddRange(new float[] { r.X, r.Y, r.Width, r.Height }); }
				else if (a is System.Drawing.RectangleF) { System.Drawing.RectangleF r = (System.Drawing.RectangleF)a; f.AddRange(new float[] { r.X, r.Y, r.Width, r.Height }); }
				else if (a is System.Drawing.Point[]) points = Array.ConvertAll((System.Drawing.Point[])a, p => new Point(p.X, p.Y));
				else if (a is System.Drawing.PointF[]) points = Array.ConvertAll((System.Drawing.PointF[])a, p => new Point(p.X, p.Y));
				else if (a is System.Drawing.Drawing2D.FillMode) _graphics.AlternateFill = (System.Drawing.Drawing2D.FillMode)a == System.Drawing.Drawing2D.FillMode.Alternate;
			}

			// f holds x and y, plus a width and height when the text goes into a rectangle.
			if (name == "DrawString" && args[0] is string && f.Count >= 2)
			{
				_graphics.Font = Converted(args[1]) as Font;
				_graphics.Brush = Converted(args[2]) as Brush;
				// Removing \r means both \r\n and \n break lines. Each line is drawn one font
				// height below the one before.
				string[] lines = ((string)args[0]).Replace("\r", "").Split('\n');
				System.Drawing.StringFormat format = args[args.Length - 1] as System.Drawing.StringFormat;
				float y = f[1];
				if (f.Count == 4 && format != null) // in a layout rectangle, aligned
					y += (f[3] - lines.Length * _graphics.FontMetrics.Height) * (int)format.LineAlignment / 2;
				foreach (string line in lines)
				{
					float x = f[0];
					if (f.Count == 4 && format != null)
						x += (f[2] - _graphics.StringWidth(line)) * (int)format.Alignment / 2;
					_graphics.DrawString(x, y, line);
					y += _graphics.FontMetrics.Height;
				}
				return true;
			}
			// Requiring points == null keeps the overloads that take a destination point array out
			// of this branch; they then fail the Pen/Brush test below and go to the native
			// Graphics.
			if (name == "DrawImage" && args[0] is System.Drawing.Image && f.Count >= 2 && points == null)
			{
				System.Drawing.Image image = (System.Drawing.Image)args[0];
				if (f.Count > 4) // after the destination, a source rectangle in pixels: the part of the image drawn
				{
					// Six numbers mean a destination point followed by a source rectangle. The
					// destination size is inserted at index 2, made from the source size in pixels
					// at the image's resolution, so 96 pixels at 96 dpi become 72 points.
					if (f.Count == 6)
						f.InsertRange(2, new float[] { f[4] * 72f / image.HorizontalResolution, f[5] * 72f / image.VerticalResolution });
					// The source is clipped to the image bounds; if nothing is left, nothing is
					// drawn, but the call still counts as handled.
					System.Drawing.RectangleF part = System.Drawing.RectangleF.Intersect(new System.Drawing.RectangleF(f[4], f[5], f[6], f[7]), new System.Drawing.RectangleF(0, 0, image.Width, image.Height));
					if (part.Width <= 0 || part.Height <= 0)
						return true;
					// The destination is shifted and scaled by the same amount the source was
					// clipped. For example, a source at x = -10, width 100, mapped onto 200 points
					// and clipped to x = 0, width 90, moves the destination by 10 * 200 / 100 = 20
					// and gives it width 200 * 90 / 100 = 180.
					f[0] += (part.X - f[4]) * f[2] / f[6];
					f[1] += (part.Y - f[5]) * f[3] / f[7];
					f[2] *= part.Width / f[6];
					f[3] *= part.Height / f[7];
					using (System.Drawing.Bitmap whole = new System.Drawing.Bitmap(image))
						image = whole.Clone(part, whole.PixelFormat);
					// This drops the source numbers, leaving x, y, width and height.
					f.RemoveRange(4, f.Count - 4);
				}
				// When only a position is given, the image is drawn at its natural size in points.
				if (f.Count < 4)
					f.AddRange(new float[] { image.Width * 72f / image.HorizontalResolution, image.Height * 72f / image.VerticalResolution });
				_graphics.DrawImage((Image)Converted(image), f[0], f[1], f[2], f[3]);
				return true;
			}

			PaintMode mode;
			// args[0] decides between stroke and fill, and the converted pen or brush becomes the
			// current one on the IGraphics.
			if (name.StartsWith("Draw") && args[0] is System.Drawing.Pen)
			{
				mode = PaintMode.Stroke;
				_graphics.Pen = (Pen)Converted(args[0]);
			}
			else if (name.StartsWith("Fill") && args[0] is System.Drawing.Brush)
			{
				mode = PaintMode.Fill;
				_graphics.Brush = (Brush)Converted(args[0]);
			}
			else
				return false;

			string shape = name.Substring(4);
			if (points != null)
			{
				// Point-array calls may carry only a tension; calls that add offset and count
				// numbers go to the native Graphics.
				if (f.Count > 1)
					return false;
				// 0.5 is the default tension of System.Drawing curves.
				float tension = f.Count == 1 ? f[0] : 0.5f;
				switch (shape)
				{
					case "Lines": _graphics.DrawLines(points); return true;
					case "Polygon": _graphics.DrawPolygon(points, mode); return true;
					case "Beziers": _graphics.DrawBeziers(points, mode); return true;
					case "Curve": _graphics.DrawCurve(points, tension); return true;
					case "ClosedCurve": _graphics.DrawClosedCurve(points, tension, mode); return true;
				}
				return false;
			}
			// A GraphicsPath is replayed between StartShape and EndShape, using the path's own
			// fill mode.
			if (shape == "Path" && args[1] is System.Drawing.Drawing2D.GraphicsPath)
			{
				Path path = new Path((System.Drawing.Drawing2D.GraphicsPath)args[1]);
				_graphics.AlternateFill = path.Mode == Path.FillMode.Alternate;
				_graphics.StartShape(mode);
				path.Playback(_graphics);
				_graphics.EndShape();
				return true;
			}
			if (f.Count == 4)
			{
				switch (shape)
				{
					case "Line": _graphics.DrawLine(f[0], f[1], f[2], f[3]); return true;
					case "Rectangle": _graphics.DrawRectangle(f[0], f[1], f[2], f[3], mode); return true;
					case "Ellipse": _graphics.DrawEllipse(f[0], f[1], f[2], f[3], mode); return true;
				}
			}
			if (f.Count == 6 && (shape == "Arc" || shape == "Pie"))
			{
				// start and sweep angles, to start and end angles running clockwise
				float start = Math.Min(f[4], f[4] + f[5]);
				// For example, a start of 90 with a sweep of -45 gives start 45 and end 90.
				float end = Math.Max(f[4], f[4] + f[5]);
				if (shape == "Arc") _graphics.DrawArc(f[0], f[1], f[2], f[3], start, end);
				else _graphics.DrawPie(f[0], f[1], f[2], f[3], start, end, mode);
				return true;
			}
			if (f.Count == 8 && shape == "Bezier")
			{
				_graphics.DrawBezier(f[0], f[1], f[2], f[3], f[4], f[5], f[6], f[7]);
				return true;
			}
			return false;
		}

		// The Obmevel pen, brush, font or image of a System.Drawing one, made once for each.
		private object Converted(object native)
		{
			object value;
			if (_converted.TryGetValue(native, out value))
				return value;

			// Each branch tests a different type. Any other kind throws NotSupportedException,
			// which Invoke hands back to the caller.
			if (native is System.Drawing.Pen) value = new Pen((System.Drawing.Pen)native);
			else if (native is System.Drawing.SolidBrush) value = new SolidColorBrush((System.Drawing.SolidBrush)native);
			else if (native is System.Drawing.Drawing2D.HatchBrush) value = new HatchBrush((System.Drawing.Drawing2D.HatchBrush)native);
			else if (native is System.Drawing.Drawing2D.LinearGradientBrush) value = new LinearGradientDirectBrush((System.Drawing.Drawing2D.LinearGradientBrush)native);
			else if (native is System.Drawing.Drawing2D.PathGradientBrush) value = new RadialGradientDirectBrush((System.Drawing.Drawing2D.PathGradientBrush)native);
			else if (native is System.Drawing.TextureBrush) value = new TextureBrush(new Image(((System.Drawing.TextureBrush)native).Image));
			else if (native is System.Drawing.Font) value = new Font((System.Drawing.Font)native);
			else if (native is System.Drawing.Image) value = new Image((System.Drawing.Image)native);
			else throw new NotSupportedException(native.GetType().Name + " on a canvas");

			_converted[native] = value;
			return value;
		}
	}
}
