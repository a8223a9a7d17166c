/*
 * Declares the private state of each brush class as partial parts kept apart from their behaviour.
 * The Direct kinds, the solid brush and the hatch brush each keep a System.Drawing brush field
 * beside their own data, and the Direct kinds keep a Matrix transform. The other gradient and
 * texture kinds keep an angle and, for textures, a scale and an offset.
 */
namespace Obmevel.Graphics
{
	public partial class SolidColorBrush
	{
		private Color _color;
		private System.Drawing.SolidBrush _nativeBrush;

		private partial class SolidColorHashKey
		{
			/// <summary>
			/// SolidColorHashKey keeps a colour of its own, not a brush.
			/// </summary>
			private Color _color;
		}
	}

	public partial class HatchBrush
	{
		private HatchStyle _style;
		private Color _foreColor;
		private Color _backColor;
		private System.Drawing.Drawing2D.HatchBrush _nativeBrush;
	}

	public partial class LinearGradientBrush
	{
		private ColorBlend _blend;
		private float _angle;
	}

	public partial class LinearGradientDirectBrush
	{
		private ColorBlend _blend;
		private Rectangle _rectangle;
		private Matrix _transform;
		private System.Drawing.Drawing2D.LinearGradientBrush _nativeBrush;
	}

	public partial class RadialGradientBrush
	{
		private ColorBlend _blend;
		private float _angle;
		private Point _center;
		private float _radiusX;
		private float _radiusY;
		private Point _focus;
	}

	public partial class RadialGradientDirectBrush
	{
		private ColorBlend _blend;
		private Point _center;
		private float _radiusX;
		private float _radiusY;
		private Point _focus;
		private Matrix _transform;
		private System.Drawing.Drawing2D.PathGradientBrush _nativeBrush;
	}

	public partial class TextureBrush
	{
		private Image _image;
		private float _angle;
		private float _scaleX;
		private float _scaleY;
		private float _offsetX;
		private float _offsetY;
	}

	public partial class TextureDirectBrush
	{
		private Image _image;
		private Matrix _transform;
		private System.Drawing.TextureBrush _nativeBrush;
	}
}
