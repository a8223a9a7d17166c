namespace Obmevel.Report.Grid
{
  internal partial class BoundsManager
  {

    /// <summary>
    /// Initializes a new instance of the <see cref="BoundsManager"/> class.
    /// </summary>
    public BoundsManager(int capacity)
    {
      // Every slot gets its own Entry, so Reset and Next never meet an empty slot. A capacity of
      // zero gives an empty buffer, and a negative one throws OverflowException.
      _buffer = new Entry[capacity];
      for (int index = 0; index < capacity; index++)
        _buffer[index] = new Entry();
    }

    /// <summary>
    /// Gets the entry with the specified index.
    /// </summary>
    public Entry this[int index]
    {
      get { return _buffer[index]; }
      set { _buffer[index] = value; }
    }


    /// <summary>
    /// Resets this instance.
    /// </summary>
    public void Reset()
    {
      foreach (Entry entry in _buffer)
      {
        entry.SkipCounter = 0;
        entry.Cell = null;
      }
    }

    /// <summary>
    /// Move in next state.
    /// </summary>
    public void Next()
    {
      foreach (Entry entry in _buffer)
      {
        // The counter stops at zero and never goes negative. A counter set to n clears after n
        // calls to Next.
        if (entry.SkipCounter > 0)
          entry.SkipCounter--;
      }
    }
  }
}
