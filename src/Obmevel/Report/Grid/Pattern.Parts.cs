using System;
using Obmevel;
using Obmevel.Utils;
using Obmevel.Graphics;
using Obmevel.Report;
using Obmevel.Report.IO;

namespace Obmevel.Report.Grid
{
  /// <summary>
  /// Represent report grid auto-formatting patterns
  /// </summary>
  public partial class Pattern
  {
    /// <summary>
    /// Represent a column formatting pattern
    /// </summary>
    public partial class ColumnPattern
    {
      /// <summary>
      /// Create a new instance of ColumnPattern class
      /// </summary>
      public ColumnPattern()
      {
        // The setter rejects null, so starting from a default instance keeps Spacings non-null for
        // the life of the pattern, and Apply never hands null to a column.
        _spacings = new HorizontalSpacings();
      }

      /// <summary>
      /// Gets and sets spacings
      /// </summary>
      public HorizontalSpacings Spacings
      {
        get { return _spacings; }
        set 
        {
          if (value == null) throw new ArgumentNullException();
          _spacings = value; 
        }
      }
      /// <summary>
      /// Apply formatting
      /// </summary>
      /// <param name="column">Reference to report column</param>
      public void Apply(IColumn column)
      {
        if (column == null) throw new ArgumentNullException("column");
        // Assigns the instance this pattern holds, so applying one pattern to several columns
        // gives each column the same object.
        column.Spacings = _spacings;
      }
    }

    /// <summary>
    /// Represent a cell formatting pattern
    /// </summary>
    public partial class CellPattern
    {
      /// <summary>
      /// Create a new instance of CellPattern class
      /// </summary>
      public CellPattern()
      {
        // All four parts start non-null and each setter rejects null, so Apply always passes
        // non-null values to the cell.
        _alignment = new Obmevel.Report.ContentAlignment();
        _borders = new Borders();
        _paddings = new Paddings();
        _background = new Background();
      }

      /// <summary>
      /// Gets and sets content alignment
      /// </summary>
      public ContentAlignment Alignment
      {
        get { return _alignment; }
        set
        {
          if (value == null) throw new ArgumentNullException();
          _alignment = value;
        }
      }
      /// <summary>
      /// Gets borders
      /// </summary>
      public Borders Borders
      {
        get { return _borders; }
        set
        {
          if (value == null) throw new ArgumentNullException();
          _borders = value;
        }
      }
      /// <summary>
      /// Gets paddings
      /// </summary>
      public Paddings Paddings
      {
        get { return _paddings; }
        set 
        {
          if (value == null) throw new ArgumentNullException();
          _paddings = value; 
        }
      }
      /// <summary>
      /// Gets background
      /// </summary>
      public Background Background
      {
        get { return _background; }
        set 
        {
          if (value == null) throw new ArgumentNullException();
          _background = value; 
        }
      }
      /// <summary>
      /// Apply formatting to a cell
      /// </summary>
      /// <param name="cell">Reference to report cell</param>
      public void Apply(ICell cell)
      {
        if (cell == null) throw new ArgumentNullException("cell");
        // Every cell receives this pattern's own four instances, so all cells formatted by one
        // pattern are handed the same objects.
        cell.Alignment = _alignment;
        cell.Borders = _borders;
        cell.Paddings = _paddings;
        cell.Background = _background;
      }
    }

    /// <summary>
    /// Represent a header formatting pattern
    /// </summary>
    public partial class HeaderPattern
    {
      /// <summary>
      /// Create a new instance of HeaderPattern class
      /// </summary>
      public HeaderPattern()
      {
        // Cell has no setter, so the nested cell pattern stays the same object for the life of
        // this pattern; change its properties in place.
        _spacings = new VerticalSpacings();
        _cell = new Pattern.CellPattern();
      }

      /// <summary>
      /// Gets and sets a value indicates whether header should be placed on a top of each page (if it exceeds page height)
      /// </summary>
      public bool Repeat
      {
        // Defaults to false, because the constructor never sets it.
        get { return _repeat; }
        set { _repeat = value; }
      }
      /// <summary>
      /// gets and sets spacings
      /// </summary>
      public VerticalSpacings Spacings
      {
        get { return _spacings; }
        set 
        {
          if (value == null) throw new ArgumentNullException();
          _spacings = value; 
        }
      }
      /// <summary>
      /// Gets descendant cell formatting pattern
      /// </summary>
      public Pattern.CellPattern Cell
      {
        get { return _cell; }
      }
      /// <summary>
      /// Apply formatting to header
      /// </summary>
      /// <param name="header">Reference to report header</param>
      public void Apply(IHeader header)
      {
        if (header == null) throw new ArgumentNullException("header");
        header.Repeat = _repeat;
        header.Spacings = _spacings;
        // The header must be a Header instance. Any other IHeader makes this cast throw
        // InvalidCastException after Repeat and Spacings are already assigned. With no cells, the
        // loop does nothing.
        foreach (Cell cell in ((Header) header).Cells)
          _cell.Apply(cell);
      }
    }

    /// <summary>
    /// Represent a footer formatting pattern
    /// </summary>
    public partial class FooterPattern
    {
      /// <summary>
      /// Create a new instance of FooterPattern class
      /// </summary>
      public FooterPattern()
      {
        _spacings = new VerticalSpacings();
        _cell = new Pattern.CellPattern();
      }

      /// <summary>
      /// Gets and sets a value indicates whether footer should be placed on a bottom of each page (if it exceeds page height)
      /// </summary>
      public bool Repeat 
      {
        get { return _repeat; }
        set { _repeat = value; }
      }
      /// <summary>
      /// gets and sets spacings
      /// </summary>
      public VerticalSpacings Spacings
      {
        get { return _spacings; }
        set 
        {
          if (value == null) throw new ArgumentNullException();
          _spacings = value; 
        }
      }
      /// <summary>
      /// Gets descendant cell formatting pattern
      /// </summary>
      public Pattern.CellPattern Cell
      {
        get { return _cell; }
      }
      /// <summary>
      /// Apply formatting to footer
      /// </summary>
      /// <param name="footer">Reference to report footer</param>
      public void Apply(IFooter footer)
      {
        if (footer == null) throw new ArgumentNullException("footer");
        footer.Repeat = _repeat;
        footer.Spacings = _spacings;
        // Requires a Footer instance, as for headers; a failed cast leaves Repeat and Spacings
        // already changed.
        foreach (Cell cell in ((Footer) footer).Cells)
          _cell.Apply(cell);
      }
    }

    /// <summary>
    /// Represent a divider formatting pattern
    /// </summary>
    public partial class DividerPattern
    {
      /// <summary>
      /// Create a new instance of DividerPattern class
      /// </summary>
      public DividerPattern()
      {
        _spacings = new VerticalSpacings();
        _cell = new Pattern.CellPattern();
      }

      /// <summary>
      /// Gets and sets a value indicates whether divider should be placed inside the left margin.
      /// </summary>
      public bool Inner
      {
        // Defaults to false, because the constructor never sets it.
        get { return _inner; }
        set { _inner = value; }
      }
      /// <summary>
      /// gets and sets spacings
      /// </summary>
      public VerticalSpacings Spacings
      {
        get { return _spacings; }
        set 
        {
          if (value == null) throw new ArgumentNullException();
          _spacings = value; 
        }
      }
      /// <summary>
      /// Gets descendant cell formatting pattern
      /// </summary>
      public Pattern.CellPattern Cell
      {
        get { return _cell; }
      }
      /// <summary>
      /// Apply formatting to divider
      /// </summary>
      /// <param name="divider">Reference to report divider</param>
      public void Apply(IDivider divider)
      {
        if (divider == null) throw new ArgumentNullException("divider");
        divider.Inner = _inner;
        divider.Spacings = _spacings;
        // Requires a Divider instance; a failed cast leaves Inner and Spacings already changed.
        foreach (Cell cell in ((Divider) divider).Cells)
          _cell.Apply(cell);
      }
    }

    /// <summary>
    /// Represent a row formatting pattern
    /// </summary>
    public partial class RowPattern
    {
      /// <summary>
      /// Create a new instance of RowPattern class
      /// </summary>
      public RowPattern()
      {
        // Rows have no Repeat flag, so only spacings and the nested cell pattern are applied.
        _spacings = new VerticalSpacings();
        _cell = new Pattern.CellPattern();
      }

      /// <summary>
      /// gets and sets spacings
      /// </summary>
      public VerticalSpacings Spacings
      {
        get { return _spacings; }
        set 
        {
          if (value == null) throw new ArgumentNullException();
          _spacings = value; 
        }
      }
      /// <summary>
      /// Gets descendant cell formatting pattern
      /// </summary>
      public Pattern.CellPattern Cell
      {
        get { return _cell; }
      }
      /// <summary>
      /// Apply formatting to row
      /// </summary>
      /// <param name="row">Reference to report row</param>
      public void Apply(IRow row)
      {
        if (row == null) throw new ArgumentNullException("row");
        row.Spacings = _spacings;
        // Requires a Row instance; a failed cast leaves Spacings already changed. Each cell is
        // formatted by the same nested cell pattern.
        foreach (Cell cell in ((Row) row).Cells)
          _cell.Apply(cell);
      }
    }
  }
}
