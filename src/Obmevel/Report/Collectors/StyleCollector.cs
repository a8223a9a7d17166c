// Collects styles from report and assigns ids

using System;
using System.Collections.Generic;
using Obmevel.Report;
using Obmevel.Report.Text;
using Obmevel.Report.List;
using Obmevel.Report.TOC;
using Obmevel.Report.Index;

namespace Obmevel.Report.Collectors
{
	internal partial class StyleCollector : Visitor
	{
		#region Fields (1) 

		/// <summary>
		/// Distinct styles in order of first encounter; a style's position plus one equals its id.
		/// </summary>
		private StyleCollection _styles;

		#endregion Fields 

		#region Constructors (1) 

		public StyleCollector()
		{
			_styles = new StyleCollection();
			_ids = new Dictionary<Style.HashKey, int>(25);
		}

		#endregion Constructors 

		#region Properties (1) 

		public StyleCollection Styles
		{
			get { return _styles; }
		}

		#endregion Properties 

		#region Methods (5) 

		// Public Methods (5) 

		public override void Process(Section.Section section)
		{
			if (section.PageNumbering != null)
			{
				ProcessStyle(section.PageNumbering.Style);
			}
			if (section.LineNumbering != null)
			{
				ProcessStyle(section.LineNumbering.Style);
			}
		} 

		public override void Process(Text.Text text)
		{
			// An atom's style is processed only when it is a different object from the previous
			// one, starting from the text's own style.
			Style prev = text.Style;
			if (prev != null)
			{
				ProcessStyle(prev);
			}
			if (text.LineNumbering != null)
			{
				ProcessStyle(text.LineNumbering.Style);
			}
			if (text.FirstLetter != null)
			{
				ProcessStyle(text.FirstLetter.Style);
			}
			for (int i = 0; i < text.Atoms.Count; i++)
			{
				if (!ReferenceEquals(prev, text.Atoms[i].Style))
				{
					prev = text.Atoms[i].Style;
					ProcessStyle(prev);
				}
			}
		} 

		public override void Process(List.List list)
		{
			ProcessStyle(list.Bullets.Style);
		} 

		public override void Process(TOC.TOC toc)
		{
			for (int i = 0; i < toc.Levels.Count; i++)
			{
				ProcessStyle(toc.Levels[i].Style);
			}
		} 

		public override void Process(Index.Index index)
		{
			ProcessStyle(index.Alphabet.Style);
			for (int i = 0; i < index.Levels.Count; i++)
			{
				ProcessStyle(index.Levels[i].Style);
			}
		} 

		#endregion Methods 

		#region Utility (1) 

		void ProcessStyle(Style style)
		{
			// Null styles, such as an atom without a style, are skipped.
			if (style == null)
			{
				return;
			}
			// Styles are deduplicated by their hash key, not by reference. Distinct style objects
			// with equal keys share the id of the first one stored.
			Style.HashKey key = style.GetHashKey();

			if (!_ids.ContainsKey(key))
			{
				_styles.Add(style);
				// The id is the count after adding, so ids start at 1.
				_ids.Add(key, _styles.Count);
			}
		}

		#endregion Utility 

		/// <summary>
		/// Returns the id of any style whose hash key matches a collected one, or -1 for null or an
		/// unmatched key.
		/// </summary>
		public int GetId(Style style)
		{
			if (style == null)
			{
				return -1;
			}
			else
			{
				Style.HashKey key = style.GetHashKey();
				if (_ids.ContainsKey(key))
				{
					return _ids[key];
				}
				else
				{
					return -1;
				}
			}
		}
	}
}
