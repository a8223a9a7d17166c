namespace Obmevel.Report.Flow
{
  /// <summary>
  /// Row break
  /// </summary>
  internal class RowBreak : Element
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="RowBreak"/> class.
    /// </summary>
    /// <param name="report">The report.</param>
    public RowBreak(Report report)
      : base(report)
    {
    }

    /// <summary>
    /// Gets the element type.
    /// </summary>
    /// <value>The type.</value>
    public override ElementType Type
    {
      get { return ElementType.FlowRowBreak; }
    }

    /// <summary>
    /// Processes the specified processor class instance.
    /// </summary>
    /// <param name="visitor">The processor class instance.</param>
    public override void Process(Visitor visitor)
    {
      // A row break has no children, so the visitor gets Process and then Exit with nothing in
      // between.
      visitor.Process(this);
      visitor.Exit(this);
    }
  }
}
