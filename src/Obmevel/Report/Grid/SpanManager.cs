using Obmevel.Report.Projection;

namespace Obmevel.Report.Grid
{
  /// <summary>
  /// Keeps track of cells spanning several rows
  /// </summary>
  partial class SpanManager
  {
    /// <summary>
    /// Represent a spanned cell entry
    /// </summary>
    public partial class Entry
    {
      /// <summary>
      /// Leaves Cell and Area null and SkipCounter at zero until the setters fill them.
      /// </summary>
      public Entry()
      {
      }
      /// <summary>
      /// Stores the arguments as given; none is checked for null or range.
      /// </summary>
      public Entry(int skipCounter, Cell cell, Area area)
      {
        _skipCounter = skipCounter;
        _cell = cell;
        _area = area;
      }

      public int SkipCounter
      {
        get { return _skipCounter; }
        set { _skipCounter = value; }
      }
      public Cell Cell
      {
        get { return _cell; }
        set { _cell = value; }
      }
      public Area Area
      {
        get { return _area; }
        set { _area = value; }
      }
    }
  }
}
