using System;

namespace Obmevel.Graphics
{
	/// <summary>
	/// 表示间接纹理画刷。
	/// </summary>

	public partial class TextureBrush : IndirectBrush
	{
		/// <summary>
		/// 使用图像实例初始化一个间接纹理画刷实例。
		/// </summary>
		/// <param name="image">图像实例。</param>

		public TextureBrush(Image image) : this(image, 0, 1, 1, 0, 0)
		{
		}

		/// <summary>
		/// 使用图像实例、角度值、缩放比例初始化一个间接纹理画刷实例。
		/// </summary>
		/// <param name="image">图像实例。</param>
		/// <param name="angle">角度值。</param>
		/// <param name="scaleX">横向缩放比例。</param>
		/// <param name="scaleY">纵向缩放比例。</param>

		public TextureBrush(Image image, float angle, float scaleX, float scaleY) : this(image, angle, scaleX, scaleY, 0, 0)
		{
		}

		/// <summary>
		/// 使用图像实例、角度值、缩放比例、横向偏移、纵向偏移初始化一个间接纹理画刷实例。
		/// </summary>
		/// <param name="image">图像实例。</param>
		/// <param name="angle">角度值。</param>
		/// <param name="scaleX">横向缩放比例。</param>
		/// <param name="scaleY">纵向缩放比例。</param>
		/// <param name="offsetX">横向偏移。</param>
		/// <param name="offsetY">纵向偏移。</param>

		public TextureBrush(Image image, float angle, float scaleX, float scaleY, float offsetX, float offsetY)
		{
			if(image == null) throw new ArgumentNullException("image");
			_image = image;
			_angle = angle;
			_scaleX = scaleX;
			_scaleY = scaleY;
			_offsetX = offsetX;
			_offsetY = offsetY;
		}

		/// <summary>
		/// 获取画刷类型。
		/// </summary>

		public override BrushType Type
		{
			get { return BrushType.Texture; }
		}

		/// <summary>
		/// 获取或设置图像实例。
		/// </summary>

		public Image Image
		{
			get { return _image; }
			set
			{
				if(value == null) throw new ArgumentNullException();
				_image = value;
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
		/// 获取或设置横向缩放比例。
		/// </summary>

		public float ScaleX
		{
			get { return _scaleX; }
			set { _scaleX = value; }
		}

		/// <summary>
		/// 获取或设置纵向缩放比例。
		/// </summary>

		public float ScaleY
		{
			get { return _scaleY; }
			set { _scaleY = value; }
		}

		/// <summary>
		/// 获取或设置横向偏移。
		/// </summary>

		public float OffsetX
		{
			get { return _offsetX; }
			set { _offsetX = value; }
		}

		/// <summary>
		/// 获取或设置纵向偏移。
		/// </summary>

		public float OffsetY
		{
			get { return _offsetY; }
			set { _offsetY = value; }
		}

		public override DirectBrush Bound(float x, float y, float width, float height)
		{
			Matrix matrix = new Matrix();
			// The angle is converted with the same factor RadialGradientBrush uses, so both
			// brushes take it in the same unit.
			double angle = _angle * Obmevel.Utils.Defs.RadianFactor;
			float cos = (float)Math.Cos(angle);
			float sin = (float)Math.Sin(angle);
			// The order matters: scale, then rotate about the image origin, then translate.
			// Translating earlier would scale and rotate the offset as well.
			matrix.Multiply(new Matrix(_scaleX, 0, 0, _scaleY, 0, 0), MatrixOrder.Append);
			matrix.Multiply(new Matrix(cos, sin, -sin, cos, 0, 0), MatrixOrder.Append);
			// The offsets are added after scaling and rotation, so they stay in page units. With
			// the defaults the image sits at its own size on the top-left corner of the bounds.
			matrix.Multiply(new Matrix(1, 0, 0, 1, x + _offsetX, y + _offsetY), MatrixOrder.Append);
			return new TextureDirectBrush(_image, matrix);
		}
	}
}
