/*
 * Holds one composed line of text units, with its indent, active width, active unit count and a
 * wrapped flag, for the text composition code to fill and read.
 */
using System;
using System.Collections.Generic;
using Obmevel.Graphics;
using Obmevel.Report.Projection;

namespace Obmevel.Report.QuickText
{
  class Line
  {
    #region Constructors

    /// <summary>
    /// Each line starts with an empty unit list, so Units is never null.
    /// </summary>
    public Line()
    {
      _units = new UnitCollection();
    }
    
    #endregion

    #region Properties

    public UnitCollection Units
    {
      get { return _units; }
    }
    
    public float Indent
    {
      get { return _indent; }
      set { _indent = value; }
    }

    public float ActiveWidth
    {
      get { return _activeWidth; }
      set { _activeWidth = value; }
    }
    
    public int ActiveCount
    {
      get { return _activeCount; }
      set { _activeCount = value; }
    }

    public bool Wrapped
    {
      get { return _wrapped; }
      set { _wrapped = value; }
    }
    
    #endregion
    
    #region Fields

    private UnitCollection _units;
    private Single _indent;
    private Single _activeWidth;
    private Int32 _activeCount;
    private Boolean _wrapped;
    
    #endregion
  }
  
  class LineCollection : List<Line>
  {
    #region Constructors

    public LineCollection()
    {
    }
    
    #endregion
  }
}
