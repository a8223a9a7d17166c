/*
 * Abstract width spec whose Type tells the subclasses apart. Parse turns a string into a MaxWidth,
 * an AutoWidth, a RelativeWidth, or a FixedWidth read with Converter.ToPoints.
 */
using System;
using Obmevel.Utils;

namespace Obmevel.Report
{
	public abstract class Width
	{
		internal abstract WidthType Type
		{
			get;
		}

		public static Width Parse(string value)
		{
			if (value == null) throw new ArgumentNullException("value");

			// Keywords match exactly and case-sensitively. The bracket test runs before the plain
			// % test.
			if (value.Equals("Max"))
				return new MaxWidth();
			else if (value.Equals("Auto"))
				return new AutoWidth();
			else if (value.EndsWith("]"))
			{
				// For "50% [10, 200]", part1 is "50" and part2 is "10, 200", and its first two
				// split parts follow the percentage into RelativeWidth. Without a '%', Substring
				// throws.
				int index1 = value.IndexOf('%');
				int index2 = value.IndexOf('[');
				string part1 = value.Substring(0, index1).Trim();
				string part2 = value.Substring(index2 + 1, value.Length - index2 - 2).Trim();
				string[] args = Converter.Split(part2);
				return new RelativeWidth(Convert.ToSingle(part1, Converter.NumberFormatInfo), Converter.ToPoints(args[0]), Converter.ToPoints(args[1]));
			}
			else if (value.EndsWith("%"))
			{
				// The trailing % is stripped and the rest is parsed with
				// Converter.NumberFormatInfo.
				value = value.Substring(0, value.Length - 1);
				value = value.Trim();
				return new RelativeWidth(Convert.ToSingle(value, Converter.NumberFormatInfo));
			}
			else
				return new FixedWidth(Converter.ToPoints(value));
		}
	}
}
