/*
 * Describes a linear gradient by a colour blend and an angle, without reference to any area. Bound
 * turns it into a LinearGradientDirectBrush fitted to a given rectangle. The blend and angle are
 * read only when Bound runs, so each call reflects their current values.
 */
using System;

namespace Obmevel.Graphics
{
	/// <summary>
	/// 表示间接直线渐变画刷。
	/// </summary>

	public partial class LinearGradientBrush : IndirectBrush
	{
		/// <summary>
		/// 初始化一个间接直线渐变画刷实例。
		/// </summary>

		public LinearGradientBrush() : this(0.0F)
		{
		}

		/// <summary>
		/// 使用角度值初始化一个间接直线渐变画刷实例。
		/// </summary>
		/// <param name="angle">角度值。</param>

		public LinearGradientBrush(float angle)
		{
			// The parameterless and angle-only constructors start with an empty blend, which Bound
			// renders as solid black until colours are added.
			_blend = new ColorBlend();
			_angle = angle;
		}

		/// <summary>
		/// 使用开始颜色和结束颜色初始化一个间接直线渐变画刷实例。
		/// </summary>
		/// <param name="startColor">开始颜色。</param>
		/// <param name="endColor">结束颜色。</param>

		public LinearGradientBrush(Color startColor, Color endColor) : this(startColor, endColor, 0.0F)
		{
		}

		/// <summary>
		/// 使用开始颜色、结束颜色和角度值初始化一个间接直线渐变画刷实例。
		/// </summary>
		/// <param name="startColor">开始颜色。</param>
		/// <param name="endColor">结束颜色。</param>
		/// <param name="angle">角度值。</param>

		public LinearGradientBrush(Color startColor, Color endColor, float angle) : this(angle)
		{
			if(startColor == null) throw new ArgumentNullException("startColor");
			if(endColor == null) throw new ArgumentNullException("endColor");
			// The two colours sit at offsets 0 and 1, the two ends of the gradient axis.
			_blend.Add(startColor, 0.0F);
			_blend.Add(endColor, 1.0F);
		}

		/// <summary>
		/// 使用颜色调和数组和角度值初始化一个间接直线渐变画刷实例。
		/// </summary>
		/// <param name="blend">颜色调和数组。</param>
		/// <param name="angle">角度值。</param>

		public LinearGradientBrush(ColorBlend blend, float angle)
		{
			if(blend == null) throw new ArgumentNullException("blend");
			_blend = blend;
			_angle = angle;
		}

		/// <summary>
		/// 获取画刷类型。
		/// </summary>

		public override BrushType Type
		{
			get { return BrushType.LinearGradient; }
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

		public override DirectBrush Bound(float x, float y, float width, float height)
		{
			int count = _blend.Count;
			// There are too few stops for a gradient: no stops gives black, and one stop gives
			// that colour as a solid brush.
			if(count == 0) return new SolidColorBrush(Colors.Black);
			if(count == 1) return new SolidColorBrush(_blend[0].Color);

			float xCenter = x + width / 2;
			float yCenter = y + height / 2;
			double angle = _angle * Obmevel.Utils.Defs.RadianFactor;
			float cos = (float)Math.Cos(angle);
			float sin = (float)Math.Sin(angle);
			// scaleX and scaleY stretch the box so that, after rotation, the gradient axis spans
			// the rectangle's extent along the angle. For example, width 100, height 50 and an
			// angle whose cosine is 0 and sine is 1 give scaleX 50/100 = 0.5 and scaleY 100/50 =
			// 2.
			float scaleX = (float)(width * Math.Abs(cos) + height * Math.Abs(sin)) / width;
			float scaleY = (float)(width * Math.Abs(sin) + height * Math.Abs(cos)) / height;

			Matrix matrix = new Matrix();
			// With Append each step follows the previous one: move the centre to the origin,
			// scale, rotate, then move back. The stretch and turn therefore happen about the
			// rectangle's centre.
			matrix.Multiply(new Matrix(1.0F, 0.0F, 0.0F, 1.0F, -xCenter, -yCenter), MatrixOrder.Append);
			matrix.Multiply(new Matrix(scaleX, 0.0F, 0.0F, scaleY, 0.0F, 0.0F), MatrixOrder.Append);
			matrix.Multiply(new Matrix(cos, sin, -sin, cos, 0.0F, 0.0F), MatrixOrder.Append);
			matrix.Multiply(new Matrix(1.0F, 0.0F, 0.0F, 1.0F, xCenter, yCenter), MatrixOrder.Append);
			return new LinearGradientDirectBrush(_blend, new Rectangle(x, y, width, height), matrix);
		}
	}
}
