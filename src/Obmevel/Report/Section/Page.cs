/*
 * Page is a panel with its size, a blank flag, borders, spacings, paddings and a background.
 * Process visits the page, each child in order, then exits.
 */
using System;

namespace Obmevel.Report.Section
{
	internal class Page : Panel, IPage
	{
		private bool _blank;
		private float _width;
		private float _height;
		private Borders _borders;
		private Spacings _spacings;
		private Paddings _paddings;
		private Background _background;

		/// <summary>
		/// Borders, Spacings, Paddings and Background stay null until set, even though their
		/// setters reject null.
		/// </summary>
		public Page(Report report)
			: base(report)
		{ }

		public override ElementType Type
		{
			get { return ElementType.Page; }
		}

		public bool Blank
		{
			get { return _blank; }
			set { _blank = value; }
		}

		public float Width
		{
			get { return _width; }
			set { _width = value; }
		}

		public float Height
		{
			get { return _height; }
			set { _height = value; }
		}

		public Borders Borders
		{
			get { return _borders; }
			set
			{
				if (value == null)
					throw new ArgumentNullException();
				_borders = value;
			}
		}

		public Spacings Spacings
		{
			get { return _spacings; }
			set
			{
				if (value == null)
					throw new ArgumentNullException();
				_spacings = value;
			}
		}

		public Paddings Paddings
		{
			get { return _paddings; }
			set
			{
				if (value == null)
					throw new ArgumentNullException();
				_paddings = value;
			}
		}

		public Background Background
		{
			get { return _background; }
			set
			{
				if (value == null)
					throw new ArgumentNullException();
				_background = value;
			}
		}

		public override void Process(Visitor visitor)
		{
			visitor.Process(this);
			foreach (var item in _content)
				item.Process(visitor);
			visitor.Exit(this);
		}
	}
}
