/*
 * Records a position in a text block as a unit index and a line index, both settable from outside,
 * with Reset putting both back to zero.
 */
using Obmevel.Utils;
using Obmevel.Graphics;
using Obmevel.Report;
using Obmevel.Report.Text;
using Obmevel.Report.Text.Blocks;
using Obmevel.Report.Projection;

namespace Obmevel.Report.Text
{
  /// <summary>
  /// Represent a text block
  /// </summary>
  partial class Text : DecoratedBlock, IText
  {
    partial class Marker
    {
      public Marker()
      {
      }
      public Marker(int unitIndex, int lineIndex)
      {
        _unitIndex = unitIndex;
        _lineIndex = lineIndex;
      }

      public int UnitIndex
      {
        get { return _unitIndex; }
        set { _unitIndex = value; }
      }
      public int LineIndex
      {
        get { return _lineIndex; }
        set { _lineIndex = value; }
      }

      /// <summary>
      /// After Reset the marker holds the same values as one built with (0, 0).
      /// </summary>
      public void Reset()
      {
        _unitIndex = 0;
        _lineIndex = 0;
      }
    }
  }
}
