/*
 * Lays out a table of rows, with an optional header, footer and divider, across page breaks.
 * Measure is a resumable state machine that the parent calls repeatedly. Each call runs from the
 * persisted _state until it returns BreakBefore (nothing placed, move to a new page), ContentBreak
 * (a page of rows placed, call again on the next page) or Ok. _marker keeps the index of the first
 * unfinished row between calls. Each call builds a fresh area holding header, body and footer
 * compositions, and the header, footer and divider are measured into fake compositions first so
 * their heights can be reserved from the body.
 */
using System;
using System.Collections.Generic;
using Obmevel.Graphics;
using Obmevel.Report.Projection;
using Obmevel.Report.Projection.QuickText;
using Obmevel.Report.QuickText;

namespace Obmevel.Report.QuickTable
{
  /// <summary>
  /// Fields such as _state, _freshBreak, _spacings, _borders, _paddings, _background, _height and
  /// _panel are used here but not declared here, so they come from the base class, and Measure
  /// depends on all of them.
  /// </summary>
  internal class QuickTable : DecoratedBlock, IQuickTable
  {
    #region Constructors

    /// <summary>
    /// Header, footer and divider start empty and bound to this table; Measure skips any of them
    /// that has no cells.
    /// </summary>
    public QuickTable(Report report)
      : base(report)
    {
      _header = new Header(_report, this);
      _footer = new Footer(_report, this);
      _divider = new Divider(_report, this);
      _columns = new List<Single>();
      _rows = new RowCollection();
    }

    #endregion

    #region Measuring

    /// <summary>
    /// The local areas live only within one call, so every call that places content passes through
    /// Create again. Normal allows breaks, Flush places the remaining rows only if the composition
    /// still has height left, and MasterFlush places them unconditionally.
    /// </summary>
    public override MeasureResult Measure(Composition composition, IGraphics graphics, MeasureMode mode)
    {
      Composition area = null;
      Composition bodyArea = null;
      Composition headerArea = null;
      Composition footerArea = null;
      Composition dividerArea = null;

      while (true)
      {
        switch (_state)
        {
          case MeasureState.End:
            return MeasureResult.Ok;
            
          #region Start
          
          // Entered on the first call after Reset; _freshBreak is false because the table starts
          // below whatever else is already on the current page.
          case MeasureState.Start:

            _freshBreak = false;

            switch (mode)
            {
              case MeasureMode.Normal:

                _state = MeasureState.CheckOffset;

                break;

              case MeasureMode.Flush:
                
                if (composition.ResidualHeight > 0)
                  _state = MeasureState.Create;
                else
                  _state = MeasureState.End;

                break;

              case MeasureMode.MasterFlush:

                _state = MeasureState.Create;

                break;
            }

            break;
          
          #endregion

          #region Fresh break
          
          // Entered on the call after this method returned a break, so the composition is a new
          // page; _freshBreak lets Layout force content onto it instead of requesting yet another
          // break.
          case MeasureState.FreshBreak:

            _freshBreak = true;

            switch (mode)
            {
              case MeasureMode.Normal:

                _state = MeasureState.CheckOffset;

                break;

              case MeasureMode.Flush:
                
                if (composition.ResidualHeight > 0)
                  _state = MeasureState.Create;
                else
                  _state = MeasureState.End;

                break;

              case MeasureMode.MasterFlush:

                _state = MeasureState.Create;

                break;
            }

            break;
          #endregion

          #region Check offset
          
          case MeasureState.CheckOffset:

            // The page must at least hold the vertical spacings, e.g. with spacings 6 and 4 and
            // only 8 left, 8 < 10 gives BreakBefore.
            float voidHeight = _spacings.Top + _spacings.Bottom;
            if (composition.ResidualHeight < voidHeight)
            {
              _state = MeasureState.FreshBreak; 

              return MeasureResult.BreakBefore;
            }

            _state = MeasureState.Create;

            break;
          #endregion

          #region Create

          case MeasureState.Create:

            // The outer area sits below what the parent has already placed (its ActiveHeight) and
            // takes all remaining height; it is trimmed to the height actually used once the
            // content is known.
            area = new Composition();
            area.Parent = composition;
            area.Left = composition.Scene.Left + _spacings.Left;
            area.Top = composition.Scene.Top + composition.ActiveHeight + _spacings.Top;
            area.Width = GetBounds(composition, graphics).Max - _spacings.Left - _spacings.Right;
            area.Height = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
            area.Borders = _borders;
            area.Spacings = _spacings;
            area.Paddings = _paddings;
            area.Background = _background;
            area.ResetScene();

            // The body starts with the whole inner scene of area; the reserved header, footer and
            // divider heights are subtracted below before its scene is reset.
            bodyArea = new Composition();
            bodyArea.Parent = area;
            bodyArea.Left = area.Scene.Left;
            bodyArea.Top = area.Scene.Top;
            bodyArea.Width = area.Scene.Width;
            bodyArea.Height = area.Scene.Height;

            // _state is set here, before the footer check, because that check reads it to tell
            // whether this pass is a flush.
            if (mode == MeasureMode.Normal)
              _state = MeasureState.Layout;
            else
              _state = MeasureState.Flush;  

            // Without Repeat, the header is reserved only for the first area this table emits,
            // since _bodyCounter stays zero until an area is added.
            if (_header.Cells.Count > 0)
              if (_header.Repeat || _bodyCounter == 0)
              {
                headerArea = new Composition();
                headerArea.Parent = area;
                headerArea.Fake = true;
                headerArea.Left = area.Scene.Left;
                headerArea.Top = area.Scene.Top;
                headerArea.Width = area.Scene.Width;
                headerArea.Height = area.Scene.Height;
                headerArea.ResetScene();

                _header.Reset();
                // MasterFlush lays out the whole section so its ActiveHeight gives the full
                // height, which is then taken from the body; the section area is added to area
                // later only if the body gets content.
                _header.Measure(headerArea, graphics, MeasureMode.MasterFlush);
                headerArea.Height = _header.ActiveHeight;
                bodyArea.Height -= headerArea.Height;
              }

            // In Normal mode a non-repeating footer is not reserved here but in Layout, just
            // before the last row is measured.
            if (_footer.Cells.Count > 0)
              if (_footer.Repeat || _state == MeasureState.Flush) // если страница финализируется, footer выводится принудительно
              {
                footerArea = new Composition();   
                footerArea.Parent = area;
                footerArea.Fake = true;
                footerArea.Left = area.Scene.Left;
                footerArea.Top = area.Scene.Top;
                footerArea.Width = area.Scene.Width; 
                footerArea.Height = area.Scene.Height;
                footerArea.ResetScene();

                _footer.Reset();
                _footer.Measure(footerArea, graphics, MeasureMode.MasterFlush);
                footerArea.Height = _footer.ActiveHeight;
                bodyArea.Height -= footerArea.Height;
              }

            // The divider is reserved on every Layout pass because whether a break happens is only
            // known after the rows are measured.
            if (_divider.Cells.Count > 0 && _state == MeasureState.Layout) // divider проходит в flush без измерения
            {
              dividerArea = new Composition();
              dividerArea.Parent = area;
              dividerArea.Fake = true;
              dividerArea.Left = area.Scene.Left;
              dividerArea.Top = area.Scene.Top;
              dividerArea.Width = area.Scene.Width;
              dividerArea.Height = area.Scene.Height;
              dividerArea.ResetScene();

              _divider.Reset();
              _divider.Measure(dividerArea, graphics, MeasureMode.MasterFlush);
              dividerArea.Height = _divider.ActiveHeight;
              bodyArea.Height -= dividerArea.Height;
            }
            
            bodyArea.ResetScene();

            break; 
          #endregion

          #region Layout      
          
          // marker walks forward from _marker and tail is fixed at the row count for this call;
          // stretchedRow tracks the last row that took space so it can be stretched over the body.
          case MeasureState.Layout:

            bool contentBreak = false;
            Row stretchedRow = null;
            int marker = _marker; // left border of body
            int tail = _rows.Count; // right border of body

            #region Solid
            
            // Keeps the remaining rows together: if any row breaks while the table shares its page
            // with earlier content, every row measured in this call is reset and the whole
            // remainder moves to the next page.
            if (_keepSolid)
            {
              while (contentBreak == false && marker < tail)
              {
                Row row = _rows[marker]; // current row

                // A non-repeating footer is reserved just before the last row so it lands with the
                // final row; Scene.Height shrinks too because the body scene was already reset,
                // and both values are clamped at zero.
                if (marker == tail - 1)
                  if (_footer.Cells.Count > 0 && _footer.Repeat == false)
                  {
                    footerArea = new Composition();
                    footerArea.Parent = area;
                    footerArea.Fake = true;
                    footerArea.Left = area.Scene.Left;
                    footerArea.Top = area.Scene.Top;
                    footerArea.Width = area.Scene.Width; 
                    footerArea.Height = area.Scene.Height;
                    footerArea.ResetScene();

                    _footer.Reset();
                    _footer.Measure(footerArea, graphics, MeasureMode.MasterFlush);
                    footerArea.Height = _footer.ActiveHeight;
                    bodyArea.Height -= footerArea.Height;
                    bodyArea.Scene.Height -= footerArea.Height;

                    if (bodyArea.Height < 0)
                      bodyArea.Height = 0;

                    if (bodyArea.Scene.Height < 0)
                      bodyArea.Scene.Height = 0;
                  }

                MeasureResult result = row.Measure(bodyArea, graphics, MeasureMode.Normal);

                if (result != MeasureResult.BreakBefore)
                   stretchedRow = row;

                if (result == MeasureResult.BreakBefore || result == MeasureResult.ContentBreak) // разрыв страницы
                {
                  if (_freshBreak == false)
                  {
                    for (int i = _marker; i <= marker; i++)
                    {
                      row = _rows[i];
                      row.Reset();                     
                    }

                      
                    _state = MeasureState.FreshBreak;
                    return MeasureResult.BreakBefore; // запросить разрыв страницы
                  }
                  
                  // On a fresh page, if the first row of this call fits nothing, another break is
                  // requested; a later row ends the page with contentBreak, and marker stays on
                  // that row so it resumes on the next call.
                  if (_marker == marker && result == MeasureResult.BreakBefore)
                  {
                    _state = MeasureState.FreshBreak;
                    return MeasureResult.BreakBefore; // запросить разрыв страницы         
                  }

                  contentBreak = true; // выгрузить страницу с контентом
                }
                else if (result == MeasureResult.Ok)
                  marker++;
              }
            }
            #endregion

            #region ContentBreak (else KeepSolid)
            
            else 
            {
              // newPage stays true until a row fits completely, meaning the rows placed so far are
              // the first on a fresh page; lastWithNext is the index where the current
              // KeepWithNext chain began, or -1.
              bool newPage = _freshBreak;
              int lastWithNext = -1;

              while (contentBreak == false && marker < tail)
              {
                Row row = _rows[marker]; // current row

                if (marker == tail - 1)
                  if (_footer.Cells.Count > 0 && _footer.Repeat == false)
                  {
                    footerArea = new Composition();
                    footerArea.Parent = area;
                    footerArea.Fake = true;
                    footerArea.Left = area.Scene.Left;
                    footerArea.Top = area.Scene.Top;
                    footerArea.Width = area.Scene.Width; 
                    footerArea.Height = area.Scene.Height;
                    footerArea.ResetScene();
                    
                    _footer.Reset();
                    _footer.Measure(footerArea, graphics, MeasureMode.MasterFlush);
                    footerArea.Height = _footer.ActiveHeight;
                    bodyArea.Height -= footerArea.Height;
                    bodyArea.Scene.Height -= footerArea.Height;
                    
                    if (bodyArea.Height < 0)
                      bodyArea.Height = 0;

                    if (bodyArea.Scene.Height < 0)
                      bodyArea.Scene.Height = 0;
                  }

                // Mark records the body state at the start of a chain so it can be rolled back. On
                // a fresh page a chain can begin only after a row has fit, so a rollback there
                // keeps the rows placed before the chain.
                if (newPage == false && row.KeepWithNext && lastWithNext == -1)
                {
                  lastWithNext = marker;
                  bodyArea.Mark();
                }
                
                MeasureResult result = row.Measure(bodyArea, graphics, MeasureMode.Normal);

                if (result != MeasureResult.BreakBefore)
                  stretchedRow = row;

                if (result != MeasureResult.Ok)
                {
                  // On a fresh page, a first row that fits nothing is forced in with Flush so the
                  // table advances; the loop then ends, and contentBreak is set only if rows
                  // remain.
                  if (newPage && result == MeasureResult.BreakBefore) // принудительное форсирование строк на страницу
                  {
                    row.Measure(bodyArea, graphics, MeasureMode.Flush);
                    lastWithNext = -1;

                    marker++;
                    if (marker < tail)
                      contentBreak = true;
                    
                    break;
                  }
                  
                  // On a page shared with earlier content, a first row that fits nothing makes the
                  // whole table wait for the next page.
                  if (_marker == marker && result == MeasureResult.BreakBefore)
                  {
                    _state = MeasureState.FreshBreak; // запросить разрыв страницы      
                    return MeasureResult.BreakBefore;
                  }

                  if (result == MeasureResult.BreakBefore || result == MeasureResult.ContentBreak) // с разрывом
                  {
                    // The chain moves together to the next page when the breaking row is itself
                    // KeepWithNext or fits nothing, e.g. rows 3 and 4 keep with next and row 5
                    // returns BreakBefore, so rows 3 to 5 are reset and marker goes back to 3. A
                    // row that is not KeepWithNext and splits with ContentBreak stays split.
                    if (lastWithNext >= 0) 
                      if (row.KeepWithNext || result == MeasureResult.BreakBefore)
                      {
                        bodyArea.Rollback();

                        for (int i = lastWithNext; i <= marker; i++) // переотметка единого блока на следующую страницу
                        {
                          row = _rows[i];
                          row.Reset();
                        }

                        marker = lastWithNext;
                        lastWithNext = -1;

                        // After a rollback, the row to stretch is the last one still on this page,
                        // or none if the chain began at row 0.
                        if (marker > 0)
                          stretchedRow = _rows[marker - 1];
                        else
                          stretchedRow = null;
                      }
                  }
                  else
                  {
                    lastWithNext = -1; 
                  }

                  contentBreak = true;  
                }
                else
                {
                  marker++;
                  newPage = false;
                }

                // A row without KeepWithNext closes any open chain.
                if (row.KeepWithNext == false)
                  lastWithNext = -1; 
              }
            }
            #endregion

            #region Content processing
            
            // An area is emitted only if the body got content; _marker is updated below either
            // way.
            if (bodyArea.Content.Count > 0)
            {
              composition.Content.Add(area);
              _bodyCounter++;

              if (headerArea != null)
              {
                area.Content.Add(headerArea); // Content.Add before Parent.Top
                headerArea.Parent = area;
                headerArea.Top = area.Scene.Top + area.ActiveHeight;
                area.ActiveHeight += headerArea.Height;
              }
                              
              area.Content.Add(bodyArea); // Content.Add before Parent.Top
              bodyArea.Parent = area;

              // Without Stretch the body shrinks to what its rows used; with Stretch the last
              // placed row is stretched over the whole body instead.
              if (_stretch == false)
              {
                if (bodyArea.ResidualHeight > 0)
                  bodyArea.Height -= bodyArea.ResidualHeight;
              }
              else if (stretchedRow != null)
              {
                // When the table finishes, the divider reserved in Create is not emitted, so its
                // height goes back to the body before stretching.
                if (dividerArea != null && contentBreak == false)
                {
                  bodyArea.Height += dividerArea.Height;
                  bodyArea.Scene.Height += dividerArea.Height;
                }

                stretchedRow.Stretch(bodyArea);
              }
                                    
              bodyArea.Top = area.Scene.Top + area.ActiveHeight;
              area.ActiveHeight += bodyArea.Height;
              bodyArea.ResetScene();

              // An inner divider goes between body and footer and an outer one after the footer;
              // either is emitted only when the table continues on the next page.
              if (_divider.Inner && dividerArea != null)
                if (contentBreak)
                {
                  area.Content.Add(dividerArea);
                  dividerArea.Parent = area;
                  dividerArea.Top = area.Scene.Top + area.ActiveHeight;
                  area.ActiveHeight += dividerArea.Height;
                }

              // A non-repeating footer appears only in the area where the table ends.
              if (footerArea != null)
                if (_footer.Repeat || contentBreak == false)
                {
                  area.Content.Add(footerArea);
                  footerArea.Parent = area;
                  footerArea.Top = area.Scene.Top + area.ActiveHeight;
                  area.ActiveHeight += footerArea.Height;
                }

              if (_divider.Inner == false && dividerArea != null)
                if (contentBreak)
                {
                  area.Content.Add(dividerArea);
                  dividerArea.Parent = area;
                  dividerArea.Top = area.Scene.Top + area.ActiveHeight;
                  area.ActiveHeight += dividerArea.Height;
                }
                    
              if (area.ResidualHeight > 0) // not needed in case of contentBreak, but needed in case marker == tail
                area.Height -= area.ResidualHeight;

              // The parent's ActiveHeight is advanced only when _panel is null, and the spacings
              // outside area are included.
              if (_panel == null)
                composition.ActiveHeight += area.Height + _spacings.Top + _spacings.Bottom;
            }

            #endregion

            _marker = marker;

            // With the state set to FreshBreak, the next call starts on a new page from _marker.
            if (contentBreak)
            {
              _state = MeasureState.FreshBreak;
              return MeasureResult.ContentBreak;
            }

            _state = MeasureState.End;

            break;  
          #endregion

          #region Flush (from master)
          
          // All remaining rows are measured with MasterFlush and an area is always added; the
          // divider is not used because the table ends here.
          case MeasureState.Flush:

            int localMarker = _marker;
            int localTail = _rows.Count;

            while (localMarker < localTail)
            {
              Row row = _rows[localMarker]; // current row
              row.Measure(bodyArea, graphics, MeasureMode.MasterFlush);
              localMarker++;
            }

            composition.Content.Add(area);
            _bodyCounter++;

            if (headerArea != null)
            {
              area.Content.Add(headerArea); // Content.Add before Parent.Top
              headerArea.Parent = area;
              headerArea.Top = area.Scene.Top + area.ActiveHeight;
              area.ActiveHeight += headerArea.Height;
            }

            // With Auto height the body shrinks to its content. Otherwise it fills what is left of
            // area less the footer, e.g. an area 320 high with a 20 high header leaves a residual
            // of 300, and a 30 high footer gives a body of 270.
            if (_height.Type == HeightType.Auto)
            {
              if (bodyArea.ResidualHeight > 0)
                bodyArea.Height -= bodyArea.ResidualHeight;
            }
            else if (footerArea != null)
            {
              bodyArea.Height = area.ResidualHeight - footerArea.Height;
            }
            else
            {
              bodyArea.Height = area.ResidualHeight;
            }
            
            // A body with no height left is not added, but header and footer still are.
            if (bodyArea.Height > 0)
            {
              area.Content.Add(bodyArea); // Content.Add before Parent.Top
              bodyArea.Parent = area;
              bodyArea.Top = area.Scene.Top + area.ActiveHeight;
              area.ActiveHeight += bodyArea.Height;
              bodyArea.ResetScene();
            }
            
            if (footerArea != null)
            {
              area.Content.Add(footerArea); // Content.Add before Parent.Top
              footerArea.Parent = area;
              footerArea.Top = area.Scene.Top + area.ActiveHeight;
              area.ActiveHeight += footerArea.Height;
            }

            if (_height.Type == HeightType.Auto)
              if (area.ResidualHeight > 0)
                area.Height -= area.ResidualHeight;

            if (_panel == null)
              composition.ActiveHeight += area.Height + _spacings.Top + _spacings.Bottom;
  
            // localMarker ends at the row count, so a later call finds no rows left to lay out.
            _marker = localMarker;
            _state = MeasureState.End;
            
            break;
          #endregion
        }
      }
    }
    
    #endregion

    #region Reset

    /// <summary>
    /// _bodyCounter returns to zero so a non-repeating header is shown again on the next layout
    /// pass.
    /// </summary>
    public override void Reset()
    {
      foreach (Row row in _rows)
        row.Reset();

      _bodyCounter = 0;
      _marker = 0;
      base.Reset();
    }

    #endregion

    #region Process

    public override void Process(Visitor visitor)
    {
      // The visitor sees the table first, then header, footer, divider and every row, and finally
      // Exit.
      visitor.Process(this);

      _header.Process(visitor);
      _footer.Process(visitor);
      _divider.Process(visitor);

      foreach (Row row in _rows)
        row.Process(visitor);

      visitor.Exit(this);
    }

    #endregion

    #region Interfaces

    public override ElementType Type
    {
      get { return ElementType.QuickTable;  }
    }

    #endregion

    #region IQuickTable definition

    public IHeader Header
    {
      get { return _header; }
    }

    public IFooter Footer
    {
      get { return _footer; }
    }
    
    public IDivider Divider
    {
      get { return _divider; }
    }

    public List<Single> Columns
    {
      get { return _columns; }
    }

    public RowCollection Rows
    {
      get { return _rows; }
    }

    public Boolean KeepSolid
    {
      get { return _keepSolid; }
      set { _keepSolid = value; }
    }

    public Boolean Stretch
    {
      get { return _stretch; }
      set { _stretch = value; }
    }

    public void AddColumn(Single width)
    {
      _columns.Add(width);
    }

    public IRow AddRow()
    {
      Row result = new Row(_report, this);
      _rows.Add(result);

      return result;
    }

    #endregion

    #region Additional

    public override Bounds GetBounds(Composition composition, IGraphics graphics)
    {
      // Minimum and maximum width are the same fixed total, e.g. spacings 2 and 2, paddings 3 and
      // 3, columns 50 and 70, and border pens 1 and 1 give 4 + 6 + 120 + 0.5 + 0.5 = 131; Create
      // then subtracts the spacings for an area 127 wide.
      float total = _spacings.Left + _spacings.Right + _paddings.Left + _paddings.Right;
      
      foreach (Single width in _columns)
        total += width;

      if (_borders.Left.Pen != null)
        total += _borders.Left.Pen.Width / 2f;

      if (_borders.Right.Pen != null)
        total += _borders.Right.Pen.Width / 2f;
      
      return new Bounds(total, total);
    }

    #endregion

    #region Fields

    private Header _header;
    private Footer _footer;
    private Divider _divider;
    private List<Single> _columns;
    private RowCollection _rows;
    private Boolean _keepSolid;
    private Boolean _stretch;

    /// <summary>
    /// Counts the areas emitted since Reset; zero means the next area is the table's first and gets
    /// a non-repeating header.
    /// </summary>
    private Int32 _bodyCounter;
    /// <summary>
    /// Index of the first row not yet fully placed, carried across calls that end in a break.
    /// </summary>
    private Int32 _marker;
    
    #endregion
  }

  internal class RowCollection : List<Row>
  {
    #region Constructors

    public RowCollection()
    {
    }
    
    #endregion
  }
}
