namespace Obmevel.Report.Flow
{
  using System;

  using Obmevel.Report.Flow;

  /// <summary>
  /// Pattern of <see cref="IFlow"/>.
  /// </summary>
  /// <remarks>Patterns may contain definitions of <see cref="IColumn"/>'s.</remarks>
  public partial class Pattern
  {
    private ContentAlignment _alignment;
    private Borders _borders;
    private Spacings _spacings;
    private Paddings _paddings;
    private Background _background;

    /// <summary>
    /// Initializes a new instance of the <see cref="Pattern"/> class.
    /// </summary>
    public Pattern()
    {
      // Every setting starts as a non-null instance, and the setters reject null. Apply therefore
      // never passes null to a flow.
      _alignment = new ContentAlignment();
      _borders = new Borders();
      _spacings = new Spacings();
      _paddings = new Paddings();
      _background = new Background();
      _column = new ColumnPattern();
    }

    /// <summary>
    /// Gets or sets the alignment for content to place inside <see cref="IFlow"/>.
    /// </summary>
    public ContentAlignment Alignment
    {
      get { return _alignment; }
      set
      {
        if (value == null)
          throw new ArgumentNullException();

        _alignment = value;
      }
    }

    /// <summary>
    /// Gets or sets the border settings.
    /// </summary>
    /// <value>Default: <see cref="Borders.All"/>None</value>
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

    /// <summary>
    /// Gets or sets the spaces between columns.
    /// </summary>
    /// <value>Default: <see cref="Spacings.All"/>None</value>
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

    /// <summary>
    /// Gets or sets the internal cell indentation.
    /// </summary>
    /// <value>Default: <see cref="Paddings.All"/>0pt</value>
    /// <remarks>Indentation should not exceed <see cref="Borders"/> width
    ///   to prevent incorrect calculation of cell content.</remarks>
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

    /// <summary>
    /// Gets or sets the background fill settings.
    /// </summary>
    /// <value>Default: <see cref="Background.None"/></value>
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

    /// <summary>
    /// Gets the collection of <see cref="Column"/> definitions.
    /// </summary>
    public Pattern.ColumnPattern Column
    {
      get { return _column; }
    }

    /// <summary>
    /// Applies this pattern to a given <see cref="IFlow"/> instance.
    /// </summary>
    public void Apply(IFlow flow)
    {
      if (flow == null)
        throw new ArgumentNullException("flow");

      // Flow-level settings are assigned first. Columns come last and need the cast below.
      flow.Alignment = _alignment;
      flow.Borders = _borders;
      flow.Spacings = _spacings;
      flow.Paddings = _paddings;
      flow.Background = _background;

      // The cast throws InvalidCastException for any IFlow that is not a Flow. Column settings are
      // applied after the flow-level settings, one column at a time, in the flow's column order.
      foreach (Column item in ((Flow)flow).Columns)
        _column.Apply(item);
    }
  }
}
