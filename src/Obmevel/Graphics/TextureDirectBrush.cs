/*
 * Pairs an image with a transform matrix and converts them to a System.Drawing.TextureBrush,
 * caching the result until Image or Transform is set.
 */
using System;

namespace Obmevel.Graphics
{
	/// <summary>
	/// 表示纹理直接画刷。
	/// </summary>

	public partial class TextureDirectBrush : DirectBrush
	{
		/// <summary>
		/// 使用图像实例和矩阵初始化一个纹理直接画刷实例。
		/// </summary>
		/// <param name="image">图像实例。</param>
		/// <param name="transform">矩阵。</param>

		public TextureDirectBrush(Image image, Matrix transform)
		{
			if(image == null) throw new ArgumentNullException("image");
			if(transform == null) throw new ArgumentNullException("transform");
			_image = image;
			_transform = transform;
		}

		/// <summary>
		/// 使用 .NET 纹理画刷实例初始化一个本文档对象模型的纹理直接画刷实例。
		/// </summary>

		public TextureDirectBrush(System.Drawing.TextureBrush brush)
		{
			if(brush == null) throw new ArgumentNullException("brush");
			// This constructor does not keep the supplied brush, so the first ToNative call builds
			// a new TextureBrush.
			_image = new Image(brush.Image);
			_transform = new Matrix(brush.Transform);
		}

		/// <summary>
		/// 获取画刷类型。
		/// </summary>

		public override BrushType Type
		{
			get { return BrushType.TextureDirect; }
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
		/// 将本文档对象模型的纹理直接画刷实例转换为 .NET 画刷实例。
		/// </summary>
		/// <returns> .NET 画刷实例。</returns>

		public override System.Drawing.Brush ToNative()
		{
			if(_nativeBrush != null) return _nativeBrush;
			// The transform is applied after construction, so the image tiles under the stored
			// matrix. TextureBrush.Bound builds that matrix from scale, rotation and offset.
			_nativeBrush = new System.Drawing.TextureBrush(_image.ToNative());
			_nativeBrush.Transform = _transform.ToNative();
			return _nativeBrush;
		}
	}
}
