/*
 * Holds an elliptical gradient already fixed to absolute coordinates and converts it to and from
 * System.Drawing.Drawing2D.PathGradientBrush. The ellipse is given by a centre and two radii, the
 * focus becomes the GDI+ CenterPoint, and the blend is passed as interpolation colours. ToNative
 * caches the GDI+ brush in _nativeBrush, and every setter clears it so the next call rebuilds the
 * brush from current values.
 */
using System;

namespace Obmevel.Graphics
{
	/// <summary>
	/// 表示环形渐变直接画刷。
	/// </summary>

	public partial class RadialGradientDirectBrush : DirectBrush
	{
		/// <summary>
		/// 使用颜色调和数组、中心点、水平半径、竖直半径、焦点和变换矩阵初始化一个环形渐变直接画刷实例。
		/// </summary>
		/// <param name="blend">颜色调和数组。</param>
		/// <param name="center">中心点。</param>
		/// <param name="radiusX">水平半径。</param>
		/// <param name="radiusY">竖直半径。</param>
		/// <param name="focus">焦点。</param>
		/// <param name="transform">变换矩阵。</param>

		public RadialGradientDirectBrush(ColorBlend blend, Point center, float radiusX, float radiusY, Point focus, Matrix transform)
		{
			if(blend == null) throw new ArgumentNullException("blend");
			if(center == null) throw new ArgumentNullException("center");
			if(focus == null) throw new ArgumentNullException("focus");
			if(transform == null) throw new ArgumentNullException("transform");

			_blend = blend;
			_center = center;
			_radiusX = radiusX;
			_radiusY = radiusY;
			_focus = focus;
			_transform = transform;
		}

		/// <summary>
		/// 使用 .NET 环形渐变画刷实例初始化一个本文档对象模型的环形渐变直接画刷实例。
		/// </summary>

		public RadialGradientDirectBrush(System.Drawing.Drawing2D.PathGradientBrush brush)
		{
			if(brush == null) throw new ArgumentNullException("brush");

			// When the GDI+ brush has no interpolation colours, reading them throws. The catch
			// then builds a two-stop blend from the centre colour at 0 and the first surround
			// colour at 1.
			try{_blend = new ColorBlend(brush.InterpolationColors);}
			catch
			{
				_blend = new ColorBlend();
				_blend.Add(new Color(brush.CenterColor), 0.0F);
				_blend.Add(new Color(brush.SurroundColors[0]), 1.0F);
			}
			// The radii are half the sides of the brush rectangle, and the centre is that
			// rectangle's middle. For example, a 40 by 20 rectangle at (10, 10) gives radii 20 and
			// 10 and centre (30, 20).
			_radiusX = (brush.Rectangle.Width / 2);
			_radiusY = (brush.Rectangle.Height / 2);
			_center = new Point(brush.Rectangle.Left + _radiusX, brush.Rectangle.Top + _radiusY);
			_focus = new Point(brush.CenterPoint.X, brush.CenterPoint.Y);
			_transform = new Matrix(brush.Transform);
		}

		/// <summary>
		/// 获取画刷类型。
		/// </summary>

		public override BrushType Type
		{
			get { return BrushType.RadialGradientDirect; }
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
		/// 获取或设置中心点。
		/// </summary>

		public Point Center
		{
			get { return _center; }
			set
			{
				if(value == null) throw new ArgumentNullException();
				_center = value;
				_nativeBrush = null;
			}
		}

		/// <summary>
		/// 获取或设置水平半径。
		/// </summary>

		public float RadiusX
		{
			get { return _radiusX; }
			set
			{
				_radiusX = value;
				_nativeBrush = null;
			}
		}

		/// <summary>
		/// 获取或设置竖直半径。
		/// </summary>

		public float RadiusY
		{
			get { return _radiusY; }
			set
			{
				_radiusY = value;
				_nativeBrush = null;
			}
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
		/// 将本文档对象模型的环形渐变直接画刷实例转换为 .NET 画刷实例。
		/// </summary>
		/// <returns> .NET 画刷实例。</returns>

		public override System.Drawing.Brush ToNative()
		{
			if(_nativeBrush != null) return _nativeBrush;

			int count = _blend.Count;
			// Fewer than two stops yield a new SolidBrush on each call, and it is not cached.
			if(count == 0) return new System.Drawing.SolidBrush(System.Drawing.Color.Black);
			else if(count == 1) return new System.Drawing.SolidBrush(_blend[0].Color.ToNative());

			System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
			// The ellipse's bounding box starts at the centre minus the radius on each axis and
			// has twice the radius as its size.
			path.AddEllipse(new System.Drawing.RectangleF(_center.X - _radiusX, _center.Y - _radiusY, _radiusX * 2.0F, _radiusY * 2.0F));
			_nativeBrush = new System.Drawing.Drawing2D.PathGradientBrush(path);
			_nativeBrush.InterpolationColors = _blend.Complete().ToNative();
			// The focus overrides where the centre colour sits, which would otherwise be the
			// middle of the path.
			_nativeBrush.CenterPoint = new System.Drawing.PointF(_focus.X, _focus.Y);
			_nativeBrush.Transform = _transform.ToNative();
			return _nativeBrush;
		}
	}
}
