using System;

namespace Obmevel.Report.Grid
{

  /// <summary>
  /// Column definition of a grid. Width and Spacings are configured, while ActiveWidth is filled in
  /// during the grid measure phase.
  /// </summary>
  internal class Column : Element, IColumn
  {

    private Grid _grid;
    private Width _width;
    private HorizontalSpacings _spacings;

    private float _activeWidth;

    /// <summary>
    /// Initializes a new instance of the <see cref="Column"/> class.
    /// </summary>
    public Column(Report report, Grid grid)
      : base(report)
    {
      _grid = grid;
      // Default width is a MaxWidth instance, and the default spacings are a fresh
      // HorizontalSpacings.
      _width = new MaxWidth();
      _spacings = new HorizontalSpacings();
    }

    /// <summary>
    /// Gets the element type.
    /// </summary>
    public override ElementType Type
    {
      get { return ElementType.GridColumn; }
    }

    /// <summary>
    /// Gets an instance of <see cref="Grid"/> to which
    /// this column belongs.
    /// </summary>
    public Grid Grid
    {
      get { return _grid; }
    }

    /// <summary>
    /// Gets or sets width for this column.
    /// </summary>
    /// <value>The width.</value>
    /// <remarks>Default - auto width.</remarks>
    public Width Width
    {
      get { return _width; }
      set
      {
        if (value == null)
          throw new ArgumentNullException();

        _width = value;
      }
    }

    /// <summary>
    /// Gets or sets the spaces between two adjacent cells within a row.
    /// </summary>
    /// <value>Default: Spacings.All - 0pt</value>
    public HorizontalSpacings Spacings
    {
      get { return _spacings; }
      set
      {
        if (value == null)
          throw new ArgumentNullException();

        _spacings = value;
      }
    }

    /// <summary>
    /// Gets or sets active width for column.
    /// </summary>
    /// <value>The width.</value>
    /// <remarks>Active width is calculated by Grid measure phase 
    /// and represents width for drawing on a certain device.</remarks>
    public float ActiveWidth
    {
      get { return _activeWidth; }
      set { _activeWidth = value; }
    }

    /// <summary>
    /// Implementation of IColumn.SetWidth
    /// </summary>
    public void SetWidth(string value)
    {
      _width = Obmevel.Report.Width.Parse(value);
    }

    /// <summary>
    /// Implementation of IColumn.SetSpacings
    /// </summary>
    public void SetSpacings(string value)
    {
      _spacings = HorizontalSpacings.Parse(value);
    }

    /// <summary>
    /// Resets the element.
    /// </summary>
    public override void Reset()
    {
      // Only the measured width is cleared. The configured Width and Spacings stay, so the column
      // can be measured again with the same settings.
      _activeWidth = 0;
    }

    /// <summary>
    /// Processes the specified processor class instance.
    /// </summary>
    /// <param name="visitor">The processor class instance.</param>
    public override void Process(Visitor visitor)
    {
      // A column has no children, so the visitor gets Process and then Exit directly.
      visitor.Process(this);
      visitor.Exit(this);
    }
  }
}
