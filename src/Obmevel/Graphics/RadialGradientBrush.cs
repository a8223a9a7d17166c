/*
 * Describes an elliptical gradient in coordinates relative to the area it will fill. Centre, focus
 * and radii default to 0.5, which is the middle and half the size of that area. Bound turns these
 * fractions into absolute values for one rectangle and enlarges the ellipse so it reaches the
 * area's far corner. It then reverses the blend into the boundary-to-centre order that
 * PathGradientBrush uses and returns a RadialGradientDirectBrush.
 */
using System;

namespace Obmevel.Graphics
{
	/// <summary>
	/// 表示间接环形渐变画刷。
	/// </summary>

	public partial class RadialGradientBrush : IndirectBrush
	{
		/// <summary>
		/// 初始化一个间接环形渐变画刷实例。
		/// </summary>

		public RadialGradientBrush() : this(0.0F)
		{
		}

		/// <summary>
		/// 使用角度值初始化一个间接环形渐变画刷实例。
		/// </summary>
		/// <param name="angle">角度值。</param>

		public RadialGradientBrush(float angle)
		{
			_blend = new ColorBlend();
			_angle = angle;
			// Centre, radii and focus are fractions of the box that Bound computes, so 0.5 places
			// them at its middle and at half its size.
			_center = new Point(0.5F, 0.5F);
			_radiusX = 0.5F;
			_radiusY = 0.5F;
			_focus = new Point(0.5F, 0.5F);
		}

		/// <summary>
		/// 使用开始颜色和结束颜色初始化一个间接环形渐变画刷实例。
		/// </summary>
		/// <param name="startColor">开始颜色。</param>
		/// <param name="endColor">结束颜色。</param>

		public RadialGradientBrush(Color startColor, Color endColor) : this(startColor, endColor, 0.0F)
		{
		}

		/// <summary>
		/// 使用开始颜色、结束颜色和角度值初始化一个间接环形渐变画刷实例。
		/// </summary>
		/// <param name="startColor">开始颜色。</param>
		/// <param name="endColor">结束颜色。</param>
		/// <param name="angle">角度值。</param>

		public RadialGradientBrush(Color startColor, Color endColor, float angle) : this(angle)
		{
			if(startColor == null) throw new ArgumentNullException("startColor");
			if(endColor == null) throw new ArgumentNullException("endColor");
			_blend.Add(startColor, 0.0F);
			_blend.Add(endColor, 1.0F);
		}

		/// <summary>
		/// 使用颜色调和数组和角度值初始化一个间接环形渐变画刷实例。
		/// </summary>
		/// <param name="blend">颜色调和数组。</param>
		/// <param name="angle">角度值。</param>

		public RadialGradientBrush(ColorBlend blend, float angle)
		{
			if(blend == null) throw new ArgumentNullException("blend");
			_blend = blend;
			_angle = angle;
			_center = new Point(0.5F, 0.5F);
			_radiusX = 0.5F;
			_radiusY = 0.5F;
			_focus = new Point(0.5F, 0.5F);
		}

		/// <summary>
		/// 获取画刷类型。
		/// </summary>

		public override BrushType Type
		{
			get { return BrushType.RadialGradient; }
		}

		/// <summary>
		/// 获取或设置颜色调和数组。
		/// </summary>

		public ColorBlend Blend
		{
			get { return _blend; }
			set
			{
				if(value == null) throw new ArgumentNullException();
				_blend = value;
			}
		}

		/// <summary>
		/// 获取或设置角度值。
		/// </summary>

		public float Angle
		{
			get { return _angle; }
			set { _angle = value; }
		}

		/// <summary>
		/// 获取或设置中心点。
		/// </summary>

		public Point Center
		{
			get { return _center; }
			set
			{
				if(value == null) throw new ArgumentNullException();
				_center = value;
			}
		}

		/// <summary>
		/// 获取或设置水平半径。
		/// </summary>

		public float RadiusX
		{
			get { return _radiusX; }
			set { _radiusX = value; }
		}

		/// <summary>
		/// 获取或设置竖直半径。
		/// </summary>

		public float RadiusY
		{
			get { return _radiusY; }
			set { _radiusY = value; }
		}

		/// <summary>
		/// 获取或设置焦点。
		/// </summary>

		public Point Focus
		{
			get { return _focus; }
			set
			{
				if(value == null) throw new ArgumentNullException();
				_focus = value;
			}
		}

		public override DirectBrush Bound(float x, float y, float width, float height)
		{
			int count = _blend.Count;
			if(count == 0) return new SolidColorBrush(Colors.Black);
			else if(count == 1) return new SolidColorBrush(_blend[0].Color);

			double angle = _angle * Obmevel.Utils.Defs.RadianFactor;
			float cos = (float)Math.Cos(angle);
			float sin = (float)Math.Sin(angle);
			// w and h are the sides of the box that holds the rectangle rotated by the angle. x
			// and y are then moved back so that this box stays centred on the original rectangle.
			float w = (float)(width * Math.Abs(cos) + height * Math.Abs(sin));
			float h = (float)(width * Math.Abs(sin) + height * Math.Abs(cos));
			x -= (w - width) / 2.0F;
			y -= (h - height) / 2.0F;
			Point center = new Point(x + w * _center.X, y + h * _center.Y);
			Point focus = new Point(x + w * _focus.X, y + h * _focus.Y);

			// ww and hh are the nominal radii, and dx and dy are the largest distances from the
			// centre to the box edges. r is the horizontal radius of an ellipse with the same
			// shape that passes through that far corner, and rr is its vertical radius. For
			// example, a 100 by 100 box with defaults gives ww 50, ratio 1, dx and dy 50, and r
			// and rr of about 70.71.
			float ww = w * _radiusX;
			float hh = h * _radiusY;
			float ratio = hh / ww;
			float dx = Math.Max(x + w - center.X, center.X - x);
			float dy = Math.Max(y + h - center.Y, center.Y - y);
			float ny = dy / ratio;
			float r = (float)Math.Sqrt(dx * dx + ny * ny);
			float rr = r * ratio;

			ColorBlend blend = new ColorBlend();
			var completeBlend = _blend.Complete();
			int i = completeBlend.Count - 1;
			// The native blend runs from the boundary at 0 to the centre at 1, so stops are added
			// in reverse. The last colour also fills offset 0, the band between the enlarged
			// ellipse and the nominal one.
			blend.Add(completeBlend[i].Color, 0.0F);
			float ratio1 = ww / r;
			float ratio2 = 1.0F - ratio1;
			for(; i >= 0; i--)
			{
				ColorBlend.Entry entry = completeBlend[i];
				// Offset o maps to (1 - o) * ww/r + (1 - ww/r). With ww/r about 0.707, offset 1
				// lands at about 0.293 and offset 0 lands at 1.
				blend.Add(entry.Color, (1.0F - entry.Offset) * ratio1 + ratio2);
			}

			Matrix matrix = new Matrix();
			matrix.Multiply(new Matrix(1.0F, 0.0F, 0.0F, 1.0F, -center.X, -center.Y), MatrixOrder.Append);
			matrix.Multiply(new Matrix(cos, sin, -sin, cos, 0.0F, 0.0F), MatrixOrder.Append);
			matrix.Multiply(new Matrix(1.0F, 0.0F, 0.0F, 1.0F, center.X, center.Y), MatrixOrder.Append);
			return new RadialGradientDirectBrush(blend, center, r, rr, focus, matrix);
		}
	}
}
