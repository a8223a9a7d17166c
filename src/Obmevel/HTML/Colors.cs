/*
 * A fixed table maps lower-case color names to Color values. The static constructor fills it once,
 * and only GetColor reads it, returning null for unknown names. The key comparison is the
 * dictionary's default, so it is case-sensitive.
 */
using System.Collections.Generic;
using Obmevel.Graphics;

namespace Obmevel.HTML
{
	/// <summary>
	/// 色彩集
	/// </summary>
    public static class Colors
    {
		#region 成员定义

        static Dictionary<string, Color> _colors;

		#endregion

		#region 构造函数

		/// <summary>
		/// 构造函数
		/// </summary>
        static Colors()
        {
            // Runs once before the class is first used. The capacity of 100 covers the fifty
            // entries below. Every key must be distinct, because Dictionary.Add throws on a
            // repeated key.
            _colors = new Dictionary<string, Color>(100);

            // Each Color is built from a 32-bit constant. To add a color, add another line here
            // with a new lower-case name.
            _colors.Add("aqua", new Color(0xFF00FFFF));
            _colors.Add("azure", new Color(0xFFF0FFFF));
            _colors.Add("beige", new Color(0xFFF5F5DC));
            _colors.Add("bisque", new Color(0xFFFFE4C4));
            _colors.Add("black", new Color(0xFF000000));
            _colors.Add("blue", new Color(0xFF0000FF));
            _colors.Add("brown", new Color(0xFFA52A2A));
            _colors.Add("coral", new Color(0xFFFF7F50));
            _colors.Add("cornsilk", new Color(0xFFFFF8DC));
            _colors.Add("crimson", new Color(0xFFDC143C));
            _colors.Add("cyan", new Color(0xFF00FFFF));
            _colors.Add("firebrick", new Color(0xFFB22222));
            _colors.Add("fuchsia", new Color(0xFFFF00FF));
            _colors.Add("gainsboro", new Color(0xFFDCDCDC));
            _colors.Add("gold", new Color(0xFFFFD700));
            _colors.Add("goldenrod", new Color(0xFFDAA520));
            _colors.Add("gray", new Color(0xFF808080));
            _colors.Add("green", new Color(0xFF008000));
            _colors.Add("honeydew", new Color(0xFFF0FFF0));
            _colors.Add("indigo", new Color(0xFF4B0082));
            _colors.Add("ivory", new Color(0xFFFFFFF0));
            _colors.Add("khaki", new Color(0xFFF0E68C));
            _colors.Add("lavender", new Color(0xFFE6E6FA));
            _colors.Add("lime", new Color(0xFF00FF00));
            _colors.Add("linen", new Color(0xFFFAF0E6));
            _colors.Add("magenta", new Color(0xFFFF00FF));
            _colors.Add("maroon", new Color(0xFF800000));
            _colors.Add("moccasin", new Color(0xFFFFE4B5));
            _colors.Add("navy", new Color(0xFF000080));
            _colors.Add("olive", new Color(0xFF808000));
            _colors.Add("orange", new Color(0xFFFFA500));
            _colors.Add("orchid", new Color(0xFFDA70D6));
            _colors.Add("peru", new Color(0xFFCD853F));
            _colors.Add("pink", new Color(0xFFFFC0CB));
            _colors.Add("plum", new Color(0xFFDDA0DD));
            _colors.Add("purple", new Color(0xFF800080));
            _colors.Add("red", new Color(0xFFFF0000));
            _colors.Add("salmon", new Color(0xFFFA8072));
            _colors.Add("sienna", new Color(0xFFA0522D));
            _colors.Add("silver", new Color(0xFFC0C0C0));
            _colors.Add("snow", new Color(0xFFFFFAFA));
            _colors.Add("tan", new Color(0xFFD2B48C));
            _colors.Add("teal", new Color(0xFF008080));
            _colors.Add("thistle", new Color(0xFFD8BFD8));
            _colors.Add("tomato", new Color(0xFFFF6347));
            _colors.Add("turquoise", new Color(0xFF40E0D0));
            _colors.Add("violet", new Color(0xFFEE82EE));
            _colors.Add("wheat", new Color(0xFFF5DEB3));
            _colors.Add("white", new Color(0xFFFFFFFF));
            _colors.Add("yellow", new Color(0xFFFFFF00));
        }

		#endregion

		#region 方法

		/// <summary>
		/// 搜索色彩
		/// </summary>
		/// <param name="name">色彩名称</param>
		/// <returns>色彩,或null,如果不存在</returns>
        public static Color GetColor(string name)
        {
            // Lookup is exact, so callers must lower-case the name first, as StartTag.GetAttribute
            // does. Null and unknown names both return null rather than throwing.
            if (name == null)
                return null;

            if (_colors.ContainsKey(name))
                return _colors[name];

            return null;
        }

		#endregion
    }
}
