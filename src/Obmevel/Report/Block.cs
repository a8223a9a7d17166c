/*
 * Base types for report layout elements. Element tracks a measure state: Measure sets it to End
 * and Reset sets it back to Start. The parameterless Measure lays the element out in a throwaway
 * Letter-sized projection using virtual graphics, reads the size of the first area, then resets.
 * Block adds spacings. DecoratedBlock adds width, height, borders, paddings and background, with
 * max width and auto height as defaults. Property setters reject null, and the Set methods take
 * strings through each type's Parse.
 */
using System;

using Obmevel.Graphics;
using Obmevel.Report.Projection;

namespace Obmevel.Report
{
 internal abstract class Element
 {
  protected Report _report;
  protected IPanel _panel;
  protected bool _freshBreak;
  // for measure states
  protected MeasureState _state;

  public Element(Report report)
  {
   _report=report;
   _state=MeasureState.Start;
  }

  public abstract ElementType Type
  {
   get;
  }

  public virtual Report Report
  {
   get{return _report;}
  }

  public virtual IPanel Panel
  {
   get{return _panel;}
   set{_panel=value;}
  }

  public bool Measured
  {
   get
   {
    if(_state==MeasureState.End) return true;
    return false;
   }
  }

  public virtual Bounds GetBounds(Composition composition,Obmevel.Graphics.IGraphics graphics)
  {
   // By default an element spans the whole scene width, starting at 0.
   return new Bounds(0,composition.Scene.Width);
  }

  public Obmevel.Graphics.Size Measure()
  {
   // Creating virtual context for measurement
   Projection.Projection pj=new Projection.Projection();
   // The Letter page exists only as a measuring context and is never kept.
   Projection.Page page=pj.AddPage(PageSizes.Letter.Width,PageSizes.Letter.Height);
   Projection.Composition composition=page.AddComposition();
   composition.Width=PageSizes.Letter.Width;
   composition.Height=PageSizes.Letter.Height;
   composition.ResetScene();
   VirtualGraphics vg=new VirtualGraphics(_report.TTFonts);
   //Measure
   Measure(composition,vg,MeasureMode.MasterFlush);

   float w=0,h=0;
   // When the layout produced no area, the measured size is 0 by 0.
   if(composition.Content.Count>0)
   {
    Area area=composition.Content[0];
    w=area.Width;
    h=area.Height;
   }
   // The reset lets the element be laid out again for real, and Measured reads false afterwards.
   Reset();
   return new Obmevel.Graphics.Size(w,h);
  }

  public virtual MeasureResult Measure(Composition composition,IGraphics graphics,MeasureMode mode)
  {
   // The base version places nothing. It only marks the element as measured and reports Ok.
   _state=MeasureState.End;
   return MeasureResult.Ok;
  }

  public virtual void Reset()
  {
   _state=MeasureState.Start;
  }

  public virtual void Process(Visitor visitor)
  {
  }
 }

 internal abstract class Block : Element,IBlock
 {
  protected Spacings _spacings;

  public Block(Report report):base(report)
  {
   _spacings=new Spacings();
  }

  public Spacings Spacings
  {
   get{return _spacings;}
   set
   {
    if(value==null) throw new ArgumentNullException();
    _spacings=value;
   }
  }

  public void SetSpacings(string value)
  {
   _spacings=Obmevel.Report.Spacings.Parse(value);
  }
 }

 internal abstract class DecoratedBlock : Block
 {
  protected Width _width;
  protected Height _height;
  protected Borders _borders;
  protected Paddings _paddings;
  protected Background _background;

  public DecoratedBlock(Report report):base(report)
  {
   // New decorated blocks default to max width, auto height and fresh borders, paddings and
   // background.
   _width=new MaxWidth();
   _height=new AutoHeight();
   _borders=new Borders();
   _paddings=new Paddings();
   _background=new Background();
  }

  public Width Width
  {
   get{return _width;}
   set
   {
    if(value==null) throw new ArgumentNullException();
    _width=value;
   }
  }

  public Height Height
  {
   get{return _height;}
   set
   {
    if(value==null) throw new ArgumentNullException();
    _height=value;
   }
  }

  public Borders Borders
  {
   get{return _borders;}
   set
   {
    if(value==null) throw new ArgumentNullException();
    _borders=value;
   }
  }

  public Paddings Paddings
  {
   get{return _paddings;}
   set
   {
    if(value==null) throw new ArgumentNullException();
    _paddings=value;
   }
  }

  public Background Background
  {
   get{return _background;}
   set
   {
    if(value==null) throw new ArgumentNullException();
    _background=value;
   }
  }

  public void SetWidth(string value)
  {
   _width=Obmevel.Report.Width.Parse(value);
  }

  public void SetHeight(string value)
  {
   _height=Obmevel.Report.Height.Parse(value);
  }

  public void SetBorders(string value)
  {
   _borders=Obmevel.Report.Borders.Parse(value);
  }

  public void SetPaddings(string value)
  {
   _paddings=Obmevel.Report.Paddings.Parse(value);
  }

  public void SetBackground(string value)
  {
   _background=Obmevel.Report.Background.Parse(value);
  }
 }
}
