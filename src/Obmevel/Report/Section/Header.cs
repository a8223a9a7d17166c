/*
 * Header mirrors Footer: a panel with a height and a repeat flag that starts true. Process visits
 * the header, each child, then exits.
 */
using System;
using System.Collections.Generic;

namespace Obmevel.Report.Section
{
	internal class Header : Panel, IHeader
	{
		private bool _repeat;
		private float _height;

		public Header(Report report)
			: base(report)
		{
			// Repeat defaults to true, while Height stays at zero until set.
			_repeat = true;
		}

		public override ElementType Type
		{
			get { return ElementType.Header; }
		}

		public bool Repeat
		{
			get { return _repeat; }
			set { _repeat = value; }
		}

		public float Height
		{
			get { return _height; }
			set { _height = value; }
		}

		public override void Process(Visitor visitor)
		{
			visitor.Process(this);
			foreach (var item in _content)
				item.Process(visitor);
			visitor.Exit(this);
		}
	}

	internal class HeaderCollection : List<Header>
	{
		public HeaderCollection()
		{ }
	}
}
