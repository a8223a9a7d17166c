/*
 * Declares a text element. Style, heading, caption, alignment, interval, indents, tabs, line
 * numbering, first letter, size, margins and background are settable, some also through string
 * setters. Content is appended piece by piece: characters, arrays and strings, images, rich
 * content, merge codes, date-times, page numbers, leaders and targets, most of them with optional
 * Style and Hyperlink overloads. Clear, ApplyPattern and Measure act on the element as a whole.
 */
using Obmevel.Graphics;

namespace Obmevel.Report.Text
{
	public interface IText
	{
		Style Style { get; set; }
		/// <summary>
		/// Heading takes a TextHeading and Caption takes a string; the interface does not link the
		/// two.
		/// </summary>
		TextHeading Heading { get; set; }
		string Caption { get; set; }

		/// <summary>
		/// The string setters cover alignment, size, margins and background, while Interval,
		/// Indents, Tabs, LineNumbering and FirstLetter are typed only.
		/// </summary>
		void SetAlignment(string value);
		void SetWidth(string value);
		void SetHeight(string value);
		void SetBorders(string value);
		void SetSpacings(string value);
		void SetPaddings(string value);
		void SetBackground(string value);

		/// <summary>
		/// Alignment is a TextAlignment here, unlike the ContentAlignment used by cells, segments
		/// and captions.
		/// </summary>
		TextAlignment Alignment { get; set; }
		float Interval { get; set; }
		Indents Indents { get; set; }
		Tabs Tabs { get; set; }

		LineNumbering LineNumbering { get; set; }

		FirstLetter FirstLetter { get; set; }

		/// <summary>
		/// Width and Height have string setters above, as do Borders, Spacings, Paddings and
		/// Background below.
		/// </summary>
		Width Width { get; set; }
		Height Height { get; set; }

		Borders Borders { get; set; }
		Spacings Spacings { get; set; }
		Paddings Paddings { get; set; }

		Background Background { get; set; }

		/// <summary>
		/// A read-write flag, also found on tables, rows, captions and tree nodes.
		/// </summary>
		bool KeepSolid { get; set; }

		/// <summary>
		/// Takes no arguments and returns nothing; it is separate from the AddContent overloads.
		/// </summary>
		void AddLineBreak();

		/// <summary>
		/// For each of char, char[] and string there are four overloads: plain, with a Style, with
		/// a Hyperlink, and with both.
		/// </summary>
		void AddContent(char ch);
		void AddContent(char ch, Style style);
		void AddContent(char ch, Hyperlink hyperlink);
		void AddContent(char ch, Style style, Hyperlink hyperlink);

		void AddContent(char[] text);
		void AddContent(char[] text, Style style);
		void AddContent(char[] text, Hyperlink hyperlink);
		void AddContent(char[] text, Style style, Hyperlink hyperlink);

		void AddContent(string text);
		void AddContent(string text, Style style);
		void AddContent(string text, Hyperlink hyperlink);
		void AddContent(string text, Style style, Hyperlink hyperlink);

		/// <summary>
		/// Image overloads combine an optional Size, Indents and ImageAlignment. A Hyperlink is
		/// accepted only in the two overloads that also take a Size and an alignment.
		/// </summary>
		void AddContent(Obmevel.Graphics.Image image);
		void AddContent(Obmevel.Graphics.Image image, Size size);
		/// <summary>
		/// Indents is qualified with its Obmevel.Report namespace here.
		/// </summary>
		void AddContent(Obmevel.Graphics.Image image, Obmevel.Report.Indents indents);
		void AddContent(Obmevel.Graphics.Image image, ImageAlignment alignment);

		void AddContent(Obmevel.Graphics.Image image, Obmevel.Report.Indents indents, ImageAlignment alignment);
		void AddContent(Obmevel.Graphics.Image image, Size size, ImageAlignment alignment);
		void AddContent(Obmevel.Graphics.Image image, Size size, Obmevel.Report.Indents indents, ImageAlignment alignment);
		
		void AddContent(Obmevel.Graphics.Image image, Size size, ImageAlignment alignment, Hyperlink hyperlink);
		void AddContent(Obmevel.Graphics.Image image, Size size, Obmevel.Report.Indents indents, ImageAlignment alignment, Hyperlink hyperlink);

		/// <summary>
		/// Rich content takes a char array or a string, with an optional normalize flag. The format
		/// of the text is decided by the implementation.
		/// </summary>
		void AddRichContent(char[] text);
		void AddRichContent(string text);
		void AddRichContent(char[] text, bool normalize);
		void AddRichContent(string text, bool normalize);

		/// <summary>
		/// Merge codes, date-times, page numbers and leaders each follow the same four-overload
		/// pattern of plain, Style, Hyperlink, and both.
		/// </summary>
		void AddMergeCode(string name);
		void AddMergeCode(string name, Style style);
		void AddMergeCode(string name, Hyperlink hyperlink);
		void AddMergeCode(string name, Style style, Hyperlink hyperlink);

		/// <summary>
		/// The format string is passed through as given; this interface does not define its syntax.
		/// </summary>
		void AddDateTime(string format);
		void AddDateTime(string format, Style style);
		void AddDateTime(string format, Hyperlink hyperlink);
		void AddDateTime(string format, Style style, Hyperlink hyperlink);

		void AddPageNumber(PageNumberFormat format);
		void AddPageNumber(PageNumberFormat format, Style style);
		void AddPageNumber(PageNumberFormat format, Hyperlink hyperlink);
		void AddPageNumber(PageNumberFormat format, Style style, Hyperlink hyperlink);

		void AddLeader(LeaderFormat format);
		void AddLeader(LeaderFormat format, Style style);
		void AddLeader(LeaderFormat format, Hyperlink hyperlink);
		void AddLeader(LeaderFormat format, Style style, Hyperlink hyperlink);

		/// <summary>
		/// A target takes a name and optionally a caption string, with no Style or Hyperlink
		/// overloads.
		/// </summary>
		void AddTarget(string name);
		void AddTarget(string name, string caption);

		/// <summary>
		/// Takes no arguments; this interface does not say which settings, if any, it resets
		/// besides content.
		/// </summary>
		void Clear();

		/// <summary>
		/// Takes a Pattern, as ITable.ApplyPattern does.
		/// </summary>
		void ApplyPattern(Pattern pattern);

		/// <summary>
		/// Returns a Size from Obmevel.Graphics, as ITable.Measure does.
		/// </summary>
		Obmevel.Graphics.Size Measure();
	}
}
