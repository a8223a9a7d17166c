/*
 * Separator for a tab, with a settable leader format and a fixed width. The leader format starts
 * as LeaderFormat.Spaces, and the tab is reported as SeparatorType.Tab only through ISeparator.
 */
using System;
using Obmevel.Utils;

namespace Obmevel.Report.Text.Blocks
{
	//=================================================================================
	internal class TabSeparator: Separator, ISeparator
	{
		public TabSeparator(Style style, Hyperlink hyperlink): base(style, hyperlink)
		{
			_leader= LeaderFormat.Spaces; // Отмечаем по умолчанию, что лидеры не нужны
		}

		//=========================================================================
		#region ISeparator Members
		SeparatorType ISeparator.Type {
			get { return SeparatorType.Tab; }
		}
		#endregion // ISeparator Members

		public LeaderFormat Leader {
			get { return _leader; }
			set { _leader= value; }
		}
		public float FixedWidth {
			get { return _fixedWidth; }
			set { _fixedWidth= value; }
		}

		//=========================================================================
		public override void Reset()
		{
			// As with Leader, resetting restores the width to FixedWidth, which is 0 unless set.
			_width= _fixedWidth;
		}

		//=========================================================================
		private LeaderFormat _leader;
		private float _fixedWidth;
	}
}
