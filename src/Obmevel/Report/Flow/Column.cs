// Flow element: column marker

using System;

namespace Obmevel.Report.Flow
{
	/// <summary>
	/// Column marker inside a flow. It holds layout settings (alignment, width, borders, spacings,
	/// paddings, background) plus a working width that Reset clears.
	/// </summary>
	internal class Column : Element, IColumn
	{
		#region Fields (8) 

		private Flow _flow;
		private ContentAlignment _alignment;
		private Width _width;
		private Borders _borders;
		private Spacings _spacings;
		private Paddings _paddings;
		private Background _background;
		
		private float _activeWidth;

		#endregion Fields 

		#region Constructors (1) 

		public Column(Report report, Flow flow)
		: base(report)
		{
			_flow = flow;
			_alignment = new ContentAlignment();
			// A new column starts with a MaxWidth width and default values for the other settings.
			_width = new MaxWidth();
			_borders = new Borders();
			_spacings = new Spacings();
			_paddings = new Paddings();
			_background = new Background();
		}

		#endregion Constructors 

		#region Properties (9) 

		public override ElementType Type
		{
			get { return ElementType.FlowColumn; }
		} 

		public Flow Flow
		{
			get { return _flow; }
		} 

		public ContentAlignment Alignment
		{
			get { return _alignment; }
			set { _alignment = value; }
		} 

		public Width Width
		{
			get { return _width; }
			// Width and the other setters below reject null with ArgumentNullException; the
			// Alignment setter has no such check.
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				_width = value;
			}
		} 

		public Borders Borders
		{
			get { return _borders; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				_borders = value;
			}
		} 

		public Spacings Spacings
		{
			get { return _spacings; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				_spacings = value;
			}
		} 

		public Paddings Paddings
		{
			get { return _paddings; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				_paddings = value;
			}
		} 

		public Background Background
		{
			get { return _background; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				_background = value;
			}
		} 

		/// <summary>
		/// Working width held between layout passes. Only this setter writes it, and Reset sets it
		/// back to 0.
		/// </summary>
		public float ActiveWidth
		{
			get { return _activeWidth; }
			set { _activeWidth = value; }
		} 

		#endregion Properties 

		#region Methods (8) 

		// Public Methods (8) 

		public void SetAlignment(string value)
		{
			// Each Set method parses a textual value with that type's Parse and assigns the field
			// directly, bypassing the property setter.
			_alignment = ContentAlignment.Parse(value);
		} 

		public void SetWidth(string value)
		{
			_width = Width.Parse(value);
		} 

		public void SetBorders(string value)
		{
			_borders = Borders.Parse(value);
		} 

		public void SetSpacings(string value)
		{
			_spacings = Spacings.Parse(value);
		} 

		public void SetPaddings(string value)
		{
			_paddings = Paddings.Parse(value);
		} 

		public void SetBackground(string value)
		{
			_background = Background.Parse(value);
		} 


		/// <summary>
		/// Only the working width is reset; the configured layout settings are kept.
		/// </summary>
		public override void Reset()
		{
			_activeWidth = 0;
		} 

		public override void Process(Visitor visitor)
		{
			// The column has no children, so Exit follows Process directly.
			visitor.Process(this);
			visitor.Exit(this);
		} 

		#endregion Methods 
	}

	/// <summary>
	/// Marker element that only reports its type and visits itself; it carries no data.
	/// </summary>
	internal class ColumnBreak : Element
	{
		#region Constructors (1) 

		public ColumnBreak(Report report)
		: base(report)
		{ }

		#endregion Constructors 

		#region Properties (1) 

		public override ElementType Type
		{
			get { return ElementType.FlowColumnBreak; }
		}

		#endregion Properties 

		#region Methods (1) 

		// Public Methods (1) 

		public override void Process(Visitor visitor)
		{
			visitor.Process(this);
			visitor.Exit(this);
		} 

		#endregion Methods 
	}


	/// <summary>
	/// Plain list of columns with no added behavior.
	/// </summary>
	internal class ColumnCollection : System.Collections.Generic.List<Column>
	{ }
}
