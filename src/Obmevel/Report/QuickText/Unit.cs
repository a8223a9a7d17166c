/*
 * Defines the units that text is split into for composition: each has a width and an extra width,
 * and EOL is a unit of type EOL.
 */
using System;
using Obmevel.Graphics;

namespace Obmevel.Report.QuickText
{
  abstract class Unit
  {
    #region Properties

    public abstract UnitType Type { get; }
    
    public Single Width
    {
      get { return _width; }
      set { _width = value; }
    }

    public Single ExtraWidth
    {
      get { return _extraWidth; }
      set { _extraWidth = value; }
    }
    
    #endregion
    
    #region Fields

    protected Single _width;
    protected Single _extraWidth;
    
    #endregion
  }

  class EOL : Unit
  {
    #region Constructors

    public EOL()
    {
    }
    #endregion

    #region Type

    public override UnitType Type
    {
      get { return UnitType.EOL; }
    }

    #endregion
  }
}
