using System;
using Obmevel.Graphics;

namespace Obmevel.Report.Projection
{
  /// <summary>
  /// Class <b>Composition</b> implements the basic structure of classes which contain compositions of nested areas using flow layout strategy.
  /// </summary>
  partial class Composition : Area
  {
    protected partial class Marker
    {
      /// <summary>
      /// Both values are fixed at construction and have no setters, so a marker never changes.
      /// </summary>
      public Marker(int index, float activeHeight)
      {
        _index = index;
        _activeHeight = activeHeight;
      }

      public int Index
      {
        get { return _index; }
      }
      public float ActiveHeight
      {
        get { return _activeHeight; }
      }
    }
  }
}
