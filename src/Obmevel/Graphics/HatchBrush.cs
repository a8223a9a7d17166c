/*
 * Represents a two-colour hatch fill in the document model and converts it to and from
 * System.Drawing.Drawing2D.HatchBrush. The style enum of this model is mapped member by member
 * onto the GDI+ style enum in both directions. A third mapping picks a byte pattern from
 * HatchStylePattern for the same style. ToNative builds the GDI+ brush once and keeps it in
 * _nativeBrush, and every setter clears that field, so the next ToNative call rebuilds it from the
 * current style and colours. A brush created from a GDI+ brush starts with that very object
 * cached, so ToNative hands it back until a property is changed.
 */
using System;

namespace Obmevel.Graphics
{
	/// <summary>
	/// 表示阴影画刷。
	/// </summary>

	public partial class HatchBrush : DirectBrush
	{
		/// <summary>
		/// 使用阴影样式、前景色和背景色初始化一个阴影画刷实例。
		/// </summary>
		/// <param name="style">阴影样式。</param>
		/// <param name="foreColor">前景色。</param>
		/// <param name="backColor">背景色。</param>

		public HatchBrush(HatchStyle style, Color foreColor, Color backColor)
		{
			// Both colours are required up front because ToNative calls ToNative on each of them.
			// The ForeColor and BackColor setters enforce the same non-null rule afterwards.
			if(foreColor == null) throw new ArgumentNullException("foreColor");
			if(backColor == null) throw new ArgumentNullException("backColor");

			// No cached native brush exists yet, so the first ToNative call builds one from these
			// three fields.
			_style = style;
			_foreColor = foreColor;
			_backColor = backColor;
		}

		/// <summary>
		/// 使用 .NET 阴影画刷实例初始化一个本文档对象模型的阴影画刷实例。
		/// </summary>

		public HatchBrush(System.Drawing.Drawing2D.HatchBrush brush)
		{
			// A null brush is rejected before any of its properties are read.
			if(brush == null) throw new ArgumentNullException("brush");

			// Copies the GDI+ style by name into this model's enum. GDI+ defines more hatch styles
			// than the cases listed here. For an unlisted style no case runs and _style keeps the
			// value it had before this constructor, while the colours and the cached brush below
			// are still taken from the argument.
			switch(brush.HatchStyle)
			{
			case System.Drawing.Drawing2D.HatchStyle.BackwardDiagonal:
				_style = HatchStyle.BackwardDiagonal;
				break;
			case System.Drawing.Drawing2D.HatchStyle.Cross:
				_style = HatchStyle.Cross;
				break;
			case System.Drawing.Drawing2D.HatchStyle.DiagonalBrick:
				_style = HatchStyle.DiagonalBrick;
				break;
			case System.Drawing.Drawing2D.HatchStyle.DiagonalCross:
				_style = HatchStyle.DiagonalCross;
				break;
			case System.Drawing.Drawing2D.HatchStyle.Divot:
				_style = HatchStyle.Divot;
				break;
			case System.Drawing.Drawing2D.HatchStyle.ForwardDiagonal:
				_style = HatchStyle.ForwardDiagonal;
				break;
			case System.Drawing.Drawing2D.HatchStyle.Horizontal:
				_style = HatchStyle.Horizontal;
				break;
			case System.Drawing.Drawing2D.HatchStyle.HorizontalBrick:
				_style = HatchStyle.HorizontalBrick;
				break;
			case System.Drawing.Drawing2D.HatchStyle.OutlinedDiamond:
				_style = HatchStyle.OutlinedDiamond;
				break;
			case System.Drawing.Drawing2D.HatchStyle.Percent05:
				_style = HatchStyle.Percent05;
				break;
			case System.Drawing.Drawing2D.HatchStyle.Percent10:
				_style = HatchStyle.Percent10;
				break;
			case System.Drawing.Drawing2D.HatchStyle.Percent20:
				_style = HatchStyle.Percent20;
				break;
			case System.Drawing.Drawing2D.HatchStyle.Percent25:
				_style = HatchStyle.Percent25;
				break;
			case System.Drawing.Drawing2D.HatchStyle.Percent30:
				_style = HatchStyle.Percent30;
				break;
			case System.Drawing.Drawing2D.HatchStyle.Percent40:
				_style = HatchStyle.Percent40;
				break;
			case System.Drawing.Drawing2D.HatchStyle.Percent50:
				_style = HatchStyle.Percent50;
				break;
			case System.Drawing.Drawing2D.HatchStyle.Percent60:
				_style = HatchStyle.Percent60;
				break;
			case System.Drawing.Drawing2D.HatchStyle.Percent70:
				_style = HatchStyle.Percent70;
				break;
			case System.Drawing.Drawing2D.HatchStyle.Percent75:
				_style = HatchStyle.Percent75;
				break;
			case System.Drawing.Drawing2D.HatchStyle.Percent80:
				_style = HatchStyle.Percent80;
				break;
			case System.Drawing.Drawing2D.HatchStyle.Percent90:
				_style = HatchStyle.Percent90;
				break;
			case System.Drawing.Drawing2D.HatchStyle.Shingle:
				_style = HatchStyle.Shingle;
				break;
			case System.Drawing.Drawing2D.HatchStyle.SolidDiamond:
				_style = HatchStyle.SolidDiamond;
				break;
			case System.Drawing.Drawing2D.HatchStyle.Sphere:
				_style = HatchStyle.Sphere;
				break;
			case System.Drawing.Drawing2D.HatchStyle.Trellis:
				_style = HatchStyle.Trellis;
				break;
			case System.Drawing.Drawing2D.HatchStyle.Vertical:
				_style = HatchStyle.Vertical;
				break;
			case System.Drawing.Drawing2D.HatchStyle.Wave:
				_style = HatchStyle.Wave;
				break;
			case System.Drawing.Drawing2D.HatchStyle.Weave:
				_style = HatchStyle.Weave;
				break;
			case System.Drawing.Drawing2D.HatchStyle.ZigZag:
				_style = HatchStyle.ZigZag;
				break;
			}
			// The GDI+ colours are wrapped as this model's Color objects, which ToNative converts
			// back whenever the brush has to be rebuilt.
			_foreColor = new Color(brush.ForegroundColor);
			_backColor = new Color(brush.BackgroundColor);
			// The supplied GDI+ brush becomes the cache, so ToNative returns that same object
			// until Style, ForeColor or BackColor is set.
			_nativeBrush = brush;
		}

		/// <summary>
		/// 获取画刷类型。
		/// </summary>

		public override BrushType Type
		{
			get { return BrushType.Hatch; }
		}

		/// <summary>
		/// 获取或设置阴影样式。
		/// </summary>

		public HatchStyle Style
		{
			get { return _style; }
			set
			{
				_style = value;
				// Clearing the cache is what makes the new style take effect, because ToNative
				// would otherwise keep returning the brush built with the old one.
				_nativeBrush = null;
			}
		}

		/// <summary>
		/// 获取或设置阴影前景色。
		/// </summary>

		public Color ForeColor
		{
			get { return _foreColor; }
			set
			{
				// Null is refused here as in the constructor, since ToNative dereferences this
				// colour when it rebuilds the brush.
				if(value == null) throw new ArgumentNullException();
				_foreColor = value;
				_nativeBrush = null;
			}
		}

		/// <summary>
		/// 获取或设置阴影背景色。
		/// </summary>

		public Color BackColor
		{
			get { return _backColor; }
			set
			{
				// Same null rule and cache reset as ForeColor.
				if(value == null) throw new ArgumentNullException();
				_backColor = value;
				_nativeBrush = null;
			}
		}

		/// <summary>
		/// 将本文档对象模型的阴影画刷实例转换为 .NET 阴影画刷实例。
		/// </summary>
		/// <returns> 阴影 .NET 画刷实例。</returns>

		public override System.Drawing.Brush ToNative()
		{
			// Returns the cached brush while no setter has run since it was built or supplied, so
			// repeated calls share one GDI+ object.
			if(_nativeBrush != null) return _nativeBrush;

			// Cross is the fallback, so a style value that matches no case below yields a Cross
			// hatch instead of an error.
			System.Drawing.Drawing2D.HatchStyle style = System.Drawing.Drawing2D.HatchStyle.Cross;
			switch(_style)
			{
			case HatchStyle.BackwardDiagonal:
				style = System.Drawing.Drawing2D.HatchStyle.BackwardDiagonal;
				break;
			case HatchStyle.Cross:
				style = System.Drawing.Drawing2D.HatchStyle.Cross;
				break;
			case HatchStyle.DiagonalBrick:
				style = System.Drawing.Drawing2D.HatchStyle.DiagonalBrick;
				break;
			case HatchStyle.DiagonalCross:
				style = System.Drawing.Drawing2D.HatchStyle.DiagonalCross;
				break;
			case HatchStyle.Divot:
				style = System.Drawing.Drawing2D.HatchStyle.Divot;
				break;
			case HatchStyle.ForwardDiagonal:
				style = System.Drawing.Drawing2D.HatchStyle.ForwardDiagonal;
				break;
			case HatchStyle.Horizontal:
				style = System.Drawing.Drawing2D.HatchStyle.Horizontal;
				break;
			case HatchStyle.HorizontalBrick:
				style = System.Drawing.Drawing2D.HatchStyle.HorizontalBrick;
				break;
			case HatchStyle.OutlinedDiamond:
				style = System.Drawing.Drawing2D.HatchStyle.OutlinedDiamond;
				break;
			case HatchStyle.Percent05:
				style = System.Drawing.Drawing2D.HatchStyle.Percent05;
				break;
			case HatchStyle.Percent10:
				style = System.Drawing.Drawing2D.HatchStyle.Percent10;
				break;
			case HatchStyle.Percent20:
				style = System.Drawing.Drawing2D.HatchStyle.Percent20;
				break;
			case HatchStyle.Percent25:
				style = System.Drawing.Drawing2D.HatchStyle.Percent25;
				break;
			case HatchStyle.Percent30:
				style = System.Drawing.Drawing2D.HatchStyle.Percent30;
				break;
			case HatchStyle.Percent40:
				style = System.Drawing.Drawing2D.HatchStyle.Percent40;
				break;
			case HatchStyle.Percent50:
				style = System.Drawing.Drawing2D.HatchStyle.Percent50;
				break;
			case HatchStyle.Percent60:
				style = System.Drawing.Drawing2D.HatchStyle.Percent60;
				break;
			case HatchStyle.Percent70:
				style = System.Drawing.Drawing2D.HatchStyle.Percent70;
				break;
			case HatchStyle.Percent75:
				style = System.Drawing.Drawing2D.HatchStyle.Percent75;
				break;
			case HatchStyle.Percent80:
				style = System.Drawing.Drawing2D.HatchStyle.Percent80;
				break;
			case HatchStyle.Percent90:
				style = System.Drawing.Drawing2D.HatchStyle.Percent90;
				break;
			case HatchStyle.Shingle:
				style = System.Drawing.Drawing2D.HatchStyle.Shingle;
				break;
			case HatchStyle.SolidDiamond:
				style = System.Drawing.Drawing2D.HatchStyle.SolidDiamond;
				break;
			case HatchStyle.Sphere:
				style = System.Drawing.Drawing2D.HatchStyle.Sphere;
				break;
			case HatchStyle.Trellis:
				style = System.Drawing.Drawing2D.HatchStyle.Trellis;
				break;
			case HatchStyle.Vertical:
				style = System.Drawing.Drawing2D.HatchStyle.Vertical;
				break;
			case HatchStyle.Wave:
				style = System.Drawing.Drawing2D.HatchStyle.Wave;
				break;
			case HatchStyle.Weave:
				style = System.Drawing.Drawing2D.HatchStyle.Weave;
				break;
			case HatchStyle.ZigZag:
				style = System.Drawing.Drawing2D.HatchStyle.ZigZag;
				break;
			}

			// Builds the GDI+ brush from the mapped style and the native forms of both colours,
			// and stores it so later calls skip the mapping.
			_nativeBrush = new System.Drawing.Drawing2D.HatchBrush(style, _foreColor.ToNative(), _backColor.ToNative());
			return _nativeBrush;
		}

		/// <summary>
		/// Instance shortcut for the static overload, passing this brush.
		/// </summary>
		public byte[] GetStylePattern()
		{
			return GetStylePattern(this);
		}

		/// <summary>
		/// Looks up the byte pattern that HatchStylePattern holds for the brush's Style. Unlike
		/// ToNative, it reads only the style and caches nothing.
		/// </summary>
		public static byte[] GetStylePattern(HatchBrush brush)
		{
			// Cross is again the fallback for a style without a case, matching the default in
			// ToNative.
			byte[] pattern = HatchStylePattern.Cross;
			switch(brush.Style)
			{
			case HatchStyle.BackwardDiagonal:
				pattern = HatchStylePattern.BackwardDiagonal;
				break;
			case  HatchStyle.Cross:
				pattern = HatchStylePattern.Cross;
				break;
			case HatchStyle.DiagonalBrick:
				pattern = HatchStylePattern.DiagonalBrick;
				break;
			case HatchStyle.DiagonalCross:
				pattern = HatchStylePattern.DiagonalCross;
				break;
			case HatchStyle.Divot:
				pattern = HatchStylePattern.Divot;
				break;
			case HatchStyle.ForwardDiagonal:
				pattern = HatchStylePattern.ForwardDiagonal;
				break;
			case HatchStyle.Horizontal:
				pattern = HatchStylePattern.Horizontal;
				break;
			case HatchStyle.HorizontalBrick:
				pattern = HatchStylePattern.HorizontalBrick;
				break;
			case HatchStyle.OutlinedDiamond:
				pattern = HatchStylePattern.OutlinedDiamond;
				break;
			case HatchStyle.Percent05:
				pattern = HatchStylePattern.Percent05;
				break;
			case HatchStyle.Percent10:
				pattern = HatchStylePattern.Percent10;
				break;
			case HatchStyle.Percent20:
				pattern = HatchStylePattern.Percent20;
				break;
			case HatchStyle.Percent25:
				pattern = HatchStylePattern.Percent25;
				break;
			case HatchStyle.Percent30:
				pattern = HatchStylePattern.Percent30;
				break;
			case HatchStyle.Percent40:
				pattern = HatchStylePattern.Percent40;
				break;
			case HatchStyle.Percent50:
				pattern = HatchStylePattern.Percent50;
				break;
			case HatchStyle.Percent60:
				pattern = HatchStylePattern.Percent60;
				break;
			case HatchStyle.Percent70:
				pattern = HatchStylePattern.Percent70;
				break;
			case HatchStyle.Percent75:
				pattern = HatchStylePattern.Percent75;
				break;
			case HatchStyle.Percent80:
				pattern = HatchStylePattern.Percent80;
				break;
			case HatchStyle.Percent90:
				pattern = HatchStylePattern.Percent90;
				break;
			case HatchStyle.Shingle:
				pattern = HatchStylePattern.Shingle;
				break;
			case HatchStyle.SolidDiamond:
				pattern = HatchStylePattern.SolidDiamond;
				break;
			case HatchStyle.Sphere:
				pattern = HatchStylePattern.Sphere;
				break;
			case HatchStyle.Trellis:
				pattern = HatchStylePattern.Trellis;
				break;
			case HatchStyle.Vertical:
				pattern = HatchStylePattern.Vertical;
				break;
			case HatchStyle.Wave:
				pattern = HatchStylePattern.Wave;
				break;
			case HatchStyle.Weave:
				pattern = HatchStylePattern.Weave;
				break;
			case HatchStyle.ZigZag:
				pattern = HatchStylePattern.ZigZag;
				break;
			}

			// Returns whatever array HatchStylePattern exposes for that style, and no copy is made
			// here.
			return pattern;
		}
	}
}
