/*
 * Pulls numbers out of free text and pairs them into points. The collection is a plain list of
 * Point, with Add and Insert overloads that build the Point from two floats.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Obmevel.Utils;

namespace Obmevel.Graphics
{
	/// <summary>
	/// 用户空间中的点集
	/// </summary>
    public class PointCollection : List<Point>
    {
		#region Add/Insert

		/// <summary>
		/// 添加点
		/// </summary>
		/// <param name="x">横坐标</param>
		/// <param name="y">纵坐标</param>
        public void Add(float x, float y)
        {
            Add(new Point(x, y));
        }

		/// <summary>
		/// 添加点
		/// </summary>
		/// <param name="index">插入位置</param>
		/// <param name="x">横坐标</param>
		/// <param name="y">纵坐标</param>
        public void Insert(int index, float x, float y)
        {
            Insert(index, new Point(x, y));
        }

		#endregion

		/// <summary>
		/// 字符串描述解析
		/// </summary>
		/// <param name="data">字符串描述</param>
		/// <returns>点集</returns>
        public static PointCollection Parse(string data)
        {
            // Null or empty input gives null, while input with no usable numbers gives an empty
            // collection.
            if (data == null || data.Length == 0)
                return null;

            CharBuffer cbuf = new CharBuffer();
            List<float> fl = new List<float>();

            foreach (char ch in data)
            {
                // Digits and '.' extend the current number, and any other character ends it. A '-'
                // then starts the next number, so "1-2" gives 1 and -2, and letters act as
                // separators.
                if (char.IsDigit(ch) || ch == '.')
                {
                    cbuf.Add(ch);
                    continue;
                }

                if (cbuf.Count > 0)
                {
                    // A token such as "-" alone or "1..2" does not convert and throws here.
                    float v = Convert.ToSingle(cbuf.ToString(), Converter.NumberFormatInfo);
                    fl.Add(v);
                    cbuf.Clear();
                }

                if (ch == '-')
                    cbuf.Add(ch);
            }

            if (cbuf.Count > 0)
            {
                float v = Convert.ToSingle(cbuf.ToString(), Converter.NumberFormatInfo);
                fl.Add(v);
            }

            PointCollection pc = new PointCollection();

            int i = 0;
            // An odd count drops the last number: "10,-2.5 3" yields 10, -2.5 and 3, which makes
            // one point (10, -2.5).
            int n = (fl.Count / 2) * 2;
            while (i < n)
            {
                // Arguments are evaluated left to right, so the first index becomes X and the
                // second becomes Y.
                pc.Add(new Point(fl[i++], fl[i++]));
            }

            return pc;
        }
	}
}
