/*
 * Holds a linear gradient already fixed to a rectangle and a transform, and converts it to and
 * from System.Drawing.Drawing2D.LinearGradientBrush. ToNative caches the GDI+ brush in
 * _nativeBrush, and each setter clears it so the next call rebuilds the brush from current values.
 */
using System;

namespace Obmevel.Graphics
{
	/// <summary>
	/// 表示直线渐变直接画刷。
	/// </summary>

	public partial class LinearGradientDirectBrush : DirectBrush
	{
		/// <summary>
		/// 使用颜色调和数组、矩形和矩阵初始化一个直线渐变直接画刷实例。
		/// </summary>
		/// <param name="blend">颜色调和数组。</param>
		/// <param name="rectangle">渐变矩形。</param>
		/// <param name="transform">变换矩阵。</param>

		public LinearGradientDirectBrush(ColorBlend blend, Rectangle rectangle, Matrix transform)
		{
			if(blend == null) throw new ArgumentNullException("blend");
			if(rectangle == null) throw new ArgumentNullException("rectangle");
			if(transform == null) throw new ArgumentNullException("transform");

			_blend = blend;
			_rectangle = rectangle;
			_transform = transform;
		}

		/// <summary>
		/// 使用 .NET 直线渐变画刷实例初始化一个本文档对象模型的直线渐变直接画刷实例。
		/// </summary>

		public LinearGradientDirectBrush(System.Drawing.Drawing2D.LinearGradientBrush brush)
		{
			if(brush == null) throw new ArgumentNullException("brush");

			// Reading InterpolationColors throws when the GDI+ brush has only its two linear
			// colours. In that case the catch rebuilds a two-stop blend from LinearColors at
			// offsets 0 and 1.
			try{_blend = new ColorBlend(brush.InterpolationColors);}
			catch
			{
				_blend = new ColorBlend();
				_blend.Add(new Color(brush.LinearColors[0]), 0.0F);
				_blend.Add(new Color(brush.LinearColors[1]), 1.0F);
			}
			_rectangle = new Rectangle(brush.Rectangle);
			_transform = new Matrix(brush.Transform);
		}

		/// <summary>
		/// 获取画刷类型。
		/// </summary>

		public override BrushType Type
		{
			get { return BrushType.LinearGradientDirect; }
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
				_nativeBrush = null;
			}
		}

		/// <summary>
		/// 获取或设置渐变矩形。
		/// </summary>

		public Rectangle Rectangle
		{
			get { return _rectangle; }
			set
			{
				if(value == null) throw new ArgumentNullException();
				_rectangle = value;
				_nativeBrush = null;
			}
		}

		/// <summary>
		/// 获取或设置变换矩阵。
		/// </summary>

		public Matrix Transform
		{
			get { return _transform; }
			set
			{
				if(value == null) throw new ArgumentNullException();
				_transform = value;
				_nativeBrush = null;
			}
		}

		/// <summary>
		/// 将本文档对象模型的直线渐变直接画刷实例转换为 .NET 画刷实例。
		/// </summary>
		/// <returns> .NET 画刷实例。</returns>

		public override System.Drawing.Brush ToNative()
		{
			if(_nativeBrush != null) return _nativeBrush;

			int count = _blend.Count;
			// With fewer than two stops, a fresh SolidBrush is returned on each call and nothing
			// is cached.
			if(count == 0) return new System.Drawing.SolidBrush(System.Drawing.Color.Black);
			else if(count == 1) return new System.Drawing.SolidBrush(_blend[0].Color.ToNative());

			// The constructor needs two colours and an angle. Angle 0 keeps the gradient
			// horizontal across the rectangle, because rotation comes only from the transform set
			// below.
			_nativeBrush = new System.Drawing.Drawing2D.LinearGradientBrush(
				_rectangle.ToNative(),
				_blend[0].Color.ToNative(),
				_blend[1].Color.ToNative(),
				0.0F);
			// The interpolation colours from the completed blend take precedence over the two
			// colours given to the constructor.
			_nativeBrush.InterpolationColors = _blend.Complete().ToNative();
			_nativeBrush.Transform = _transform.ToNative();
			return _nativeBrush;
		}
	}
}
