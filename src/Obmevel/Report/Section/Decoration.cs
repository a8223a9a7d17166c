/*
 * Decoration is a panel whose content applies only on selected pages. InRange first filters by odd
 * or even page number, then by the added ranges. Process visits the decoration, then each child,
 * then exits.
 */
using System;
using System.Collections.Generic;

namespace Obmevel.Report.Section
{
	internal class Decoration : Panel, IDecoration
	{
		private bool _rear;
		private MasterRange _masterRange;
		private RangeCollection _ranges;

		public Decoration(Report report)
			: base(report)
		{
			_masterRange = MasterRange.All;
			_ranges = new RangeCollection();
		}

		public override ElementType Type
		{
			get { return ElementType.Decoration; }
		}

		public bool Rear
		{
			get { return _rear; }
			set { _rear = value; }
		}

		public MasterRange MasterRange
		{
			get { return _masterRange; }
			set { _masterRange = value; }
		}

		public RangeCollection Ranges
		{
			get { return _ranges; }
			set { _ranges = value; }
		}

		public IRange AddRange()
		{
			var result = new Range();
			_ranges.Add(result);
			return result;
		}

		public IRange AddRange(int start, int end)
		{
			var result = new Range(start, end);
			_ranges.Add(result);
			return result;
		}

		/// <summary>
		/// Converts the zero-based index to a one-based page number before testing, so pageIndex 1
		/// is page 2, which fails an Odd filter. When no ranges have been added, every page that
		/// passes the parity filter is in range.
		/// </summary>
		public bool InRange(int pageIndex)
		{
			int page = pageIndex + 1;
			switch (_masterRange)
			{
				case MasterRange.Even:
					if (page % 2 != 0)
						return false;
					break;
				case MasterRange.Odd:
					if (page % 2 == 0)
						return false;
					break;
			}

			if (_ranges.Count == 0)
				return true;

			foreach (Range r in _ranges)
				if (r.Contains(page))
					return true;

			return false;
		}

		public override void Process(Visitor visitor)
		{
			visitor.Process(this);
			foreach (var item in _content)
				item.Process(visitor);
			visitor.Exit(this);
		}
	}

	internal class DecorationCollection : List<Decoration>
	{
		public DecorationCollection()
		{ }
	}
}
