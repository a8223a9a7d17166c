/*
 * Holds a drawing pen's settings (color, width, dash style, cap, join and miter limit) as a plain
 * object. A pen can be built from arguments, copied from a System.Drawing.Pen, or parsed from a
 * delimited text list, and it converts back to a native pen on demand. ToNative builds the
 * System.Drawing.Pen lazily and keeps it in a cache field, and every property setter clears that
 * cache so the next call reflects the change. Equals and GetHashKey use the same six settings and
 * leave the cached native pen out. Dash styles also map to fixed float arrays in DashStylePattern,
 * and PenCollection is a plain list of pens.
 */
using System;
using System.Collections.Generic;

using Obmevel.Utils;

namespace Obmevel.Graphics
{
    /// <summary>
    /// 定义画笔类型。
    /// </summary>
    public partial class Pen
    {
        /// <summary>
        /// These six settings are the pen's whole identity: Equals compares exactly these,
        /// GetHashKey packs exactly these, and ToNative copies them into the native pen.
        /// </summary>
        private Color _color;
        private float _width;
        private DashStyle _style;
        private LineCap _cap;
        private LineJoin _join;
        private float _miterLimit;

        /// <summary>
        /// Cached native pen, where null means ToNative must rebuild it. Setters reset it to null,
        /// and the System.Drawing.Pen constructor stores the caller's object here, so ToNative then
        /// returns that very instance instead of a new one.
        /// </summary>
        private System.Drawing.Pen _nativePen;

        #region Constructors
        /// <summary>
        /// 从<see cref="Obmevel.Graphics.Color"/>值初始化<see cref="Obmevel.Graphics.Pen"/>的新实例。
        /// </summary>
        /// <param name="color">定义<see cref="Obmevel.Graphics.Pen"/>的色彩值。</param>
        public Pen(Color color) : this(color, 1f, DashStyle.Solid) { }
        /// <summary>
        /// 从<see cref="Obmevel.Graphics.Color"/>和浮点型数值初始化<see cref="Obmevel.Graphics.Pen"/>的新实例。
        /// </summary>
        /// <param name="color">定义<see cref="Obmevel.Graphics.Pen"/>的色彩值。</param>
        /// <param name="width">定义笔的宽度的浮点型数值。</param>
        public Pen(Color color, float width) : this(color, width, DashStyle.Solid) { }
        /// <summary>
        /// 从<see cref="Obmevel.Graphics.Color"/>和<see cref="Obmevel.Graphics.DashStyle"/>值初始化<see cref="Obmevel.Graphics.Pen"/>的新实例。
        /// </summary>
        /// <param name="color">定义<see cref="Obmevel.Graphics.Pen"/>的色彩值。</param>
        /// <param name="style">定义笔的线段图案的<see cref="Obmevel.Graphics.DashStyle"/>值。</param>
        public Pen(Color color, DashStyle style) : this(color, 1f, style) { }
        /// <summary>
        /// 从<see cref="Obmevel.Graphics.Color"/>、浮点型数值和<see cref="Obmevel.Graphics.DashStyle"/>值初始化<see cref="Obmevel.Graphics.Pen"/>的新实例。
        /// </summary>
        /// <param name="color">定义<see cref="Obmevel.Graphics.Pen"/>的色彩值。</param>
        /// <param name="width">定义笔的宽度的浮点型数值。</param>
        /// <param name="style">定义笔的线段图案的<see cref="Obmevel.Graphics.DashStyle"/>值。</param>
        public Pen(Color color, float width, DashStyle style)
        {
            // The shorter constructors all funnel here, so these checks also guard Pen(color),
            // Pen(color, width) and Pen(color, style), which pass a width of 1.
            if(color == null) {
                throw new ArgumentNullException("color");
            }
            // Zero is rejected along with negatives; the message text gives the allowed range,
            // open at zero.
            if(width <= 0) {
                throw new ArgumentOutOfRangeException("width", "(0.0, ...]");
            }
            _color = color;
            _width = width;
            _style = style;

            // These defaults apply whenever cap, join and limit are not given, and Parse uses the
            // same Flat, Miter and 10 fallbacks for its shorter inputs.
            _cap = LineCap.Flat;
            _join = LineJoin.Miter;
            _miterLimit = 10f;
        }
        /// <summary>
        /// 从<see cref="Obmevel.Graphics.Color"/>和浮点型数值初始化<see cref="Obmevel.Graphics.Pen"/>的新实例。
        /// </summary>
        /// <param name="color">定义<see cref="Obmevel.Graphics.Pen"/>的色彩值。</param>
        /// <param name="width">定义笔的宽度的浮点型数值。</param>
        public Pen(Color color, float width, DashStyle style, LineCap cap,
            LineJoin join, float miterLimit)
        {
            // Same color and width checks as the three-setting constructor; cap, join and
            // miterLimit are stored exactly as passed.
            if(color == null) {
                throw new ArgumentNullException("color");
            }
            if(width <= 0) {
                throw new ArgumentOutOfRangeException("width", "(0.0, ...]");
            }
            _color = color;
            _width = width;
            _style = style;
            _cap = cap;
            _join = join;
            _miterLimit = miterLimit;
        }
        /// <summary>
        /// 从System.Drawing.Pen初始化<see cref="Obmevel.Graphics.Pen"/>的新实例。
        /// </summary>
        /// <param name="pen">定义<see cref="Obmevel.Graphics.Pen"/>的System.Drawing.Pen。</param>
        public Pen(System.Drawing.Pen pen)
        {
            if(pen == null) {
                throw new ArgumentNullException("pen");
            }
            // The color is wrapped in a new Color, width and miter limit are copied straight
            // across, and each enum is mapped case by case.
            _color = new Color(pen.Color);
            _width = pen.Width;
            // Only the five shared dash styles are mapped; any other native style matches no case
            // and leaves _style at its field default.
            switch(pen.DashStyle) {
                case System.Drawing.Drawing2D.DashStyle.Solid:
                    _style = DashStyle.Solid;
                    break;
                case System.Drawing.Drawing2D.DashStyle.Dash:
                    _style = DashStyle.Dash;
                    break;
                case System.Drawing.Drawing2D.DashStyle.DashDot:
                    _style = DashStyle.DashDot;
                    break;
                case System.Drawing.Drawing2D.DashStyle.DashDotDot:
                    _style = DashStyle.DashDotDot;
                    break;
                case System.Drawing.Drawing2D.DashStyle.Dot:
                    _style = DashStyle.Dot;
                    break;
            }
            // Only the start cap is read, because ToNative always writes one cap to both ends. A
            // native pen with different ends keeps only its start cap here, and caps other than
            // Flat, Round and Square leave _cap at its field default.
            switch(pen.StartCap) {
                case System.Drawing.Drawing2D.LineCap.Flat:
                    _cap = LineCap.Flat;
                    break;
                case System.Drawing.Drawing2D.LineCap.Round:
                    _cap = LineCap.Round;
                    break;
                case System.Drawing.Drawing2D.LineCap.Square:
                    _cap = LineCap.Square;
                    break;
            }
            // Joins other than Miter, Round and Bevel match no case and leave _join at its field
            // default.
            switch(pen.LineJoin) {
                case System.Drawing.Drawing2D.LineJoin.Miter:
                    _join = LineJoin.Miter;
                    break;
                case System.Drawing.Drawing2D.LineJoin.Round:
                    _join = LineJoin.Round;
                    break;
                case System.Drawing.Drawing2D.LineJoin.Bevel:
                    _join = LineJoin.Bevel;
                    break;
            }
            _miterLimit = pen.MiterLimit;
            // Because the source pen becomes the cache, ToNative hands back the caller's own
            // object until a setter clears it.
            _nativePen = pen;
        }
        #endregion Constructors

        /// <summary>
        /// 获取或设置或<see cref="Obmevel.Graphics.Pen"/>的颜色。
        /// </summary>
        public Color Color
        {
            get { return _color; }
            set {
                // Setting null throws just as the constructors do, so _color stays non-null after
                // construction.
                if(value == null) {
                    throw new ArgumentNullException();
                }
                _color = value;
                // Clearing the cache makes the next ToNative call build a fresh native pen with
                // the new color; the previous native object is simply dropped from this field.
                _nativePen = null;
            }
        }
        /// <summary>
        /// 获取或设置或<see cref="Obmevel.Graphics.Pen"/>的宽度。
        /// </summary>
        public float Width
        {
            get { return _width; }
            set {
                // Same rule as the constructors: width must be greater than zero.
                if(value <= 0) {
                    throw new ArgumentOutOfRangeException(null, "(0.0, ...]");
                }
                _width = value;
                _nativePen = null;
            }
        }
        /// <summary>
        /// 获取或设置或<see cref="Obmevel.Graphics.Pen"/>的线段图案样式。
        /// </summary>
        public DashStyle Style
        {
            get { return _style; }
            set {
                // Like every setter, this invalidates the cached native pen even when the new
                // value equals the old one.
                _style = value;
                _nativePen = null;
            }
        }

        /// <summary>
        /// 获取或设置或<see cref="Obmevel.Graphics.Pen"/>的线段始末端图案。
        /// </summary>
        public LineCap Cap
        {
            get { return _cap; }
            set {
                _cap = value;
                _nativePen = null;
            }
        }

        /// <summary>
        /// 获取或设置或<see cref="Obmevel.Graphics.Pen"/>的线段连续偏差段。
        /// </summary>
        public LineJoin Join
        {
            get { return _join; }
            set {
                _join = value;
                _nativePen = null;
            }
        }
        /// <summary>
        /// 获取或设置或<see cref="Obmevel.Graphics.Pen"/>的密末限制。
        /// </summary>
        public float MiterLimit
        {
            get { return _miterLimit; }
            set {
                // The value is passed on unchanged to the native pen's MiterLimit the next time
                // ToNative builds it.
                _miterLimit = value;
                _nativePen = null;
            }
        }

        /// <summary>
        /// 确定指定的<see cref="Obmevel.Graphics.Pen"/>是否等于当前的<see cref="Obmevel.Graphics.Pen"/>。
        /// </summary>
        /// <param name="pen">指定的<see cref="Obmevel.Graphics.Pen"/>。</param>
        public bool Equals(Pen pen)
        {
            // Null is never equal, and the same reference is equal without any field checks.
            if(pen == null) {
                return false;
            }
            if(object.ReferenceEquals(pen, this)) {
                return true;
            }
            // The six settings are compared field by field. Floats use exact ==, so widths 1.0 and
            // 1.0000001 differ, and color equality depends on Color.Equals. The cache is ignored,
            // so a pen copied from a native pen equals one built from arguments with the same
            // settings.
            if(_color.Equals(pen.Color)
                            && _width == pen.Width
                            && _style == pen.Style
                            && _cap == pen.Cap
                            && _join == pen.Join
                            && _miterLimit == pen.MiterLimit) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 将当前<see cref="Obmevel.Graphics.Pen"/>转换为<see cref="System.Drawing.Pen"/>对象。
        /// </summary>
        public System.Drawing.Pen ToNative()
        {
            // The cached object is returned when present, so repeated calls with no setter in
            // between give the same instance.
            if(_nativePen != null) {
                return _nativePen;
            }
            // The width passes straight through, while the color goes through Color.ToNative.
            _nativePen = new System.Drawing.Pen(_color.ToNative(), _width);

            // A style outside the five known values matches no case and leaves the new native
            // pen's default dash style.
            switch(_style) {
                case DashStyle.Solid:
                    _nativePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                    break;
                case DashStyle.Dash:
                    _nativePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    break;
                case DashStyle.DashDot:
                    _nativePen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
                    break;
                case DashStyle.DashDotDot:
                    _nativePen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDotDot;
                    break;
                case DashStyle.Dot:
                    _nativePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                    break;
            }
            switch(_cap) {
                case LineCap.Flat:
                    // One cap value sets both the start and the end, which is why the native-pen
                    // constructor reads only StartCap.
                    _nativePen.StartCap = _nativePen.EndCap = System.Drawing.Drawing2D.LineCap.Flat;
                    break;
                case LineCap.Round:
                    _nativePen.StartCap = _nativePen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                    break;
                case LineCap.Square:
                    _nativePen.StartCap = _nativePen.EndCap = System.Drawing.Drawing2D.LineCap.Square;
                    break;
            }
            switch(_join) {
                case LineJoin.Miter:
                    _nativePen.LineJoin = System.Drawing.Drawing2D.LineJoin.Miter;
                    break;
                case LineJoin.Round:
                    _nativePen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
                    break;
                case LineJoin.Bevel:
                    _nativePen.LineJoin = System.Drawing.Drawing2D.LineJoin.Bevel;
                    break;
            }
            // The miter limit is copied last, and the finished object stays cached for later
            // calls.
            _nativePen.MiterLimit = _miterLimit;
            return _nativePen;
        }
        /// <summary>
        /// 从字符串初始化Pen类型。
        /// </summary>
        public static Pen Parse(string value)
        {
            //色彩,宽度,图案,始末端,偏差,密末限制
            //如Tomato,8,Solid,Round,Round,100
            if(value == null) {
                // Null input throws, while an empty split result yields Pens.Black instead.
                throw new ArgumentNullException("value");
            }
            // Fields are positional and each later one is optional. The number of pieces decides
            // which constructor runs, and missing trailing settings fall back to the constructor
            // defaults.
            string[] spans = Converter.Split(value);
            int length = spans.Length;
            if(length == 0) {
                return Pens.Black;
            }
            // Example: "Red,2,Dash" splits into three pieces, so the color and width are read and
            // the style is parsed by name to Dash. The length-3 branch then returns Pen(color,
            // width, Dash) with a Flat cap, Miter join and limit 10.
            Color color = Color.Parse(spans[0]);
            if(length == 1) {
                return new Pen(color);
            }
            // The width goes through Converter.ToPoints; a result of zero or less makes the chosen
            // constructor throw.
            float width = Converter.ToPoints(spans[1]);
            if(length == 2) {
                return new Pen(color, width);
            }
            // Enum.Parse with no ignoreCase argument is case-sensitive and throws
            // ArgumentException for a name that is not a member; the cap and join fields below
            // follow the same rule.
            DashStyle style = (DashStyle)Enum.Parse(typeof(DashStyle), spans[2]);
            if(length == 3) {
                return new Pen(color, width, style);
            }
            LineCap cap = (LineCap)Enum.Parse(typeof(LineCap), spans[3]);
            if(length == 4) {
                return new Pen(color, width, style, cap, LineJoin.Miter, 10f);
            }
            LineJoin join = (LineJoin)Enum.Parse(typeof(LineJoin), spans[4]);
            if(length == 5) {
                return new Pen(color, width, style, cap, join, 10f);
            }
            else { // Length >= 6
                // Pieces beyond the sixth are ignored. The limit is read with Converter's number
                // format rather than the current culture.
                float miterLimit = Convert.ToSingle(spans[5], Converter.NumberFormatInfo);
                return new Pen(color, width, style, cap, join, miterLimit);
            }
        }

        #region 获取散列哈希
        /// <summary>
        /// 返回一个特殊的哈希对象, 用于字典的键。
        /// </summary>
        public HashKey GetHashKey()
        {
            // Bundles the same six settings that Equals compares, so pens that are Equals build
            // keys from equal inputs; the native cache is not part of the key.
            return new HashKey(_color, _width, _style, _cap, _join, _miterLimit);
        }
        #endregion 获取散列哈希

        #region 获取样式
        /// <summary>
        /// 获取笔刷的样式，若为虚线，则返回虚线样式。
        /// </summary>
        public float[] GetStylePattern()
        {
            // Delegates to the static overload, so both forms return the same shared arrays.
            return GetStylePattern(this);
        }
        /// <summary>
        /// 获取笔刷的样式，若为虚线，则返回虚线样式。
        /// </summary>
        /// <param name="pen">当前笔刷对象。</param>
        public static float[] GetStylePattern(Pen pen)
        {
            // Solid, an empty array, is the starting value, so a style that matches no case yields
            // the solid pattern.
            float[] style = DashStylePattern.Solid;
            switch(pen.Style) {
                case DashStyle.Solid:
                    style = DashStylePattern.Solid;
                    break;
                case DashStyle.Dash:
                    style = DashStylePattern.Dash;
                    break;
                case DashStyle.DashDot:
                    style = DashStylePattern.DashDot;
                    break;
                case DashStyle.DashDotDot:
                    style = DashStylePattern.DashDotDot;
                    break;
                case DashStyle.Dot:
                    style = DashStylePattern.Dot;
                    break;
            }
            // The shared static array itself is returned, not a copy, so writing into it changes
            // the pattern for every pen and every later caller.
            return style;
        }
        #endregion 获取样式
    }
    /// <summary>
    /// 定义线条的模式
    /// </summary>
    public static class DashStylePattern
    {
        /// <summary>
        /// 实线模式
        /// </summary>
        public static float[] Solid = new float[0];
        /// <summary>
        /// 虚线模式
        /// </summary>
        public static float[] Dash = new float[] { 10, 4 };
        /// <summary>
        /// 虚点线模式
        /// </summary>
        public static float[] DashDot = new float[] { 10, 4, 1, 4 };
        /// <summary>
        /// 虚点点线模式
        /// </summary>
        public static float[] DashDotDot = new float[] { 10, 4, 1, 2, 1, 4 };
        /// <summary>
        /// 点线模式
        /// </summary>
        public static float[] Dot = new float[] { 1, 2 };
    }
    /// <summary>
    /// 一组<see cref="Obmevel.Graphics.Pen"/>对象。
    /// </summary>
    public class PenCollection : List<Pen>
    {
        /// <summary>
        /// 初始化<see cref="Obmevel.Graphics.PenCollection"/>的新实例。
        /// </summary>
        public PenCollection()
        {
        }
    }
}
