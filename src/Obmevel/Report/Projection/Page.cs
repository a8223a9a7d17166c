/*
 * Represents one laid-out page: its size, its index and number, and the compositions placed on it.
 * Draw renders every composition in insertion order and then the page number, which DrawPageNumber
 * positions from the section's PageNumbering settings. The FormattedNumber overloads turn three
 * numbers into text using the chosen format and template: this page's number, the section's last
 * page number, and the last page number of the report's final section. Section must be assigned
 * before drawing or formatting, since both read it without a null check.
 */
using System;
using Obmevel;
using Obmevel.Utils;
using Obmevel.Graphics;

using Obmevel.Report.Section;

namespace Obmevel.Report.Projection
{
	#region - Page -

	internal class Page : IPage
	{
		#region fields

		private Obmevel.Report.Section.Section _section;

		private int _absoluteIndex;
		/// <summary>
		/// RelativeIndex 0 marks the section's first page, which SkipFirst can leave unnumbered;
		/// its parity also picks mirrored placement when the section flips.
		/// </summary>
		private int _relativeIndex;
		
		private int _number;
		
		private float _width;
		private float _height;

		private CompositionCollection _compositions;

		#endregion

		#region constructors

		/// <summary>
		/// Initialization
		/// </summary>
		/// <param name="width">Width</param>
		/// <param name="height">Height</param>
		public Page(float width, float height)
		{
			_width = width;
			_height = height;

			_compositions = new CompositionCollection();
		}

		#endregion

		#region properties

		public Obmevel.Report.Section.Section Section
		{
			get { return _section; }
			set { _section = value; }
		}

		public int AbsoluteIndex
		{
			get { return _absoluteIndex; }
			set { _absoluteIndex = value; }
		}

		public int RelativeIndex
		{
			get { return _relativeIndex; }
			set { _relativeIndex = value; }
		}

		public int Number
		{
			get { return _number; }
			set { _number = value; }
		}

		public float Width
		{
			get { return _width; }
		}

		public float Height
		{
			get { return _height; }
		}

		public CompositionCollection Compositions
		{
			get { return _compositions; }
		}

		#endregion

		#region methods

		/// <summary>
		/// Sets the back-link to this page before appending, so the composition is drawn in the
		/// order it was added.
		/// </summary>
		public Composition AddComposition()
		{
			Composition comp = new Composition();
			comp.Page = this;
			_compositions.Add(comp);

			return comp;
		}

		public void Draw(IGraphics graphics)
		{
			foreach (Composition composition in _compositions)
				composition.Draw(graphics);

			// Drawn after all compositions so the number is painted over any content at the same
			// spot.
			DrawPageNumber(graphics);
		}

		#region page number

		private void DrawPageNumber(IGraphics graphics)
		{
			PageNumbering numbering = _section.PageNumbering;

			if (numbering == null)
				return;

			// The first page of a section gets no number when SkipFirst is set.
			if (_relativeIndex == 0 && numbering.SkipFirst)
				return;

			Alignment vertical = numbering.Alignment.Vertical;
			Alignment horizontal = numbering.Alignment.Horizontal;

			graphics.Font = numbering.Style.Font;
			graphics.Brush = numbering.Style.Brush;

			// Uses the advanced form so the numbering template, and not just the bare number, is
			// drawn.
			string buffer = this.FormattedNumber(true);

			float offsetX = numbering.OffsetX;
			float offsetY = numbering.OffsetY;

			switch (horizontal)
			{
				case Alignment.Left:
					// With Flip, pages whose RelativeIndex is odd (the 2nd, 4th and so on of the
					// section) mirror left placement to the right edge. With width 600, offset 10
					// and text width 30, the result is 10 + 600 - 20 - 30 - 20 = 540, so the text
					// ends 30 from the right, just as it would start 30 from the left on an
					// unflipped page.
					if (_section.Flip && (_relativeIndex + 1) % 2 == 0)
						offsetX += _width - 20F - graphics.StringWidth(buffer) - (offsetX * 2);
					else
						offsetX += 20F;
					break;
				case Alignment.Center:
					// Centers the text across the full page width, then shifts it by OffsetX.
					offsetX += ((_width - graphics.StringWidth(buffer)) / 2F);
					break;
				case Alignment.Right:
					// Mirrored right placement: with offset 10 the text starts at 10 + 20 - 20 =
					// 10 from the left, matching the 10-unit gap it would leave from the right
					// edge unmirrored.
					if (_section.Flip && (_relativeIndex + 1) % 2 == 0)
						offsetX += 20F - (offsetX * 2); 
					else
						offsetX += _width - 20F - graphics.StringWidth(buffer);
					break;
			}
			// Top and Bottom keep a 20-unit margin from the page edge; any other vertical value
			// leaves only OffsetY.
			switch (vertical)
			{
				case Alignment.Top:
					offsetY += 20F;
					break;
				case Alignment.Bottom:
					offsetY += _height - 20F;
					break;
			}

			// Lifts the text by the font ascent before drawing.
			offsetY -= graphics.FontMetrics.Ascent;
			
			graphics.DrawString(offsetX, offsetY, buffer);
		}

		/// <summary>
		/// Plain form: no template, so only the page number itself is produced.
		/// </summary>
		public string FormattedNumber()
		{
			return FormattedNumber(false);
		}

		/// <summary>
		/// Without PageNumbering on the section, the result falls back to a decimal number with no
		/// template.
		/// </summary>
		public string FormattedNumber(bool advanced)
		{
			PageNumbering numbering = _section.PageNumbering;

			if (numbering != null)
			{
				if (advanced)
					return FormattedNumber(numbering.Format, numbering.Template);
				else
					return FormattedNumber(numbering.Format, null);
			}
			else
			{
				return FormattedNumber(PageNumberFormat.Decimal, null);
			}
		}

		/// <summary>
		/// The template can reference {0} page, {1} section last page and {2} report last page. For
		/// example, "{0} / {2}" on page 3 of a 10-page report gives "3 / 10". The report needs at
		/// least one section.
		/// </summary>
		public string FormattedNumber(PageNumberFormat format, string template)
		{
			int n0 = _number;
			int n1 = _section.LastPageNumber;
			int n2 = _section.Report.Sections[_section.Report.Sections.Count - 1].LastPageNumber;

			return FormattedNumber(format, template, n0, n1, n2);
		}
		/// <summary>
		/// A null template becomes "{0}", so only the page number shows. A format not matched below
		/// yields an empty string; the Big variants upper-case the converted text.
		/// </summary>
		private static string FormattedNumber(PageNumberFormat format, string template, int v0, int v1, int v2)
		{
			string buffer = "";
			if (template == null)
                template = "{0}";
            switch (format)
			{
				case PageNumberFormat.Decimal:
					buffer = string.Format(template, v0.ToString(), v1.ToString(), v2.ToString());
					break;
				case PageNumberFormat.SmallLetters:
					buffer = string.Format(template, Converter.ToLetterNumber(v0), Converter.ToLetterNumber(v1), Converter.ToLetterNumber(v2));
					break;
				case PageNumberFormat.BigLetters:
                    buffer = string.Format(template, Converter.ToLetterNumber(v0).ToUpper(), Converter.ToLetterNumber(v1).ToUpper(), Converter.ToLetterNumber(v2).ToUpper());
					break;
				case PageNumberFormat.SmallRoman:
					buffer = string.Format(template, Converter.ToRomanNumber(v0), Converter.ToRomanNumber(v1), Converter.ToRomanNumber(v2));
					break;
				case PageNumberFormat.BigRoman:
                    buffer = string.Format(template, Converter.ToRomanNumber(v0).ToUpper(), Converter.ToRomanNumber(v1).ToUpper(), Converter.ToRomanNumber(v2).ToUpper());
					break;
			}

			return buffer;
		}
		#endregion

		#endregion
	}

	#endregion
}
