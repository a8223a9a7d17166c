/*
 * Lays out a cell's text inside a table row with the same resumable state machine as the table.
 * The text is split into units once, and each Measure call composes as many units as fit into a
 * new text composition, keeping the index of the next unit in _marker. Each area is flagged with
 * whether it begins and ends the text, and Align passes these flags on when aligning lines.
 */
using Obmevel.Graphics;
using Obmevel.Report.Projection;
using Obmevel.Report.Projection.QuickText;
using Obmevel.Report.QuickText;

namespace Obmevel.Report.QuickTable
{
  internal class TextCell : Cell, ITextCell
  {
    #region Constructors

    public TextCell(Report report, Row row, string content) : base(report, row)
    {
      _font = Fonts.Arial;
      _brush = Brushes.Black;
      _content = content;
    }
    #endregion

    #region Measuring
    public override MeasureResult Measure(Composition composition, IGraphics graphics, MeasureMode mode)
    {
      QuickTextComposition area = null;

      // The font and char spacing are set before any state runs, so units and lines are always
      // composed with this cell's font.
      graphics.Font = _font;
      graphics.CharSpacing = 0;
      
      while (true)
      {
        switch (_state)
        {
          case MeasureState.End:
              // _units is dropped once the text is done; _marker is not cleared here, only by
              // Reset.
              _units = null;
              return MeasureResult.Ok;

            #region Start
          
          case MeasureState.Start:

            _freshBreak = false;

            switch (mode)
            {
              case MeasureMode.Normal:
                _state = MeasureState.CheckOffset;
                break;

              case MeasureMode.Flush:
              case MeasureMode.MasterFlush:
                _state = MeasureState.Create;
                break;
            }

            // Units are composed only when missing, so calls after a break reuse the same list and
            // _marker still indexes into it.
            if (_units == null)
              _units = QuickText.QuickText.ComposeUnits(_content, graphics);

            break;
            #endregion

            #region Fresh break
          
          case MeasureState.FreshBreak:
              
              _freshBreak = true;

            switch (mode)
            {
              case MeasureMode.Normal:
                _state = MeasureState.CheckOffset;
                break;

              case MeasureMode.Flush:
              case MeasureMode.MasterFlush:
                _state = MeasureState.Create;     
                break;       
            }
            
            break;
          #endregion

          #region Check offset
          
          case MeasureState.CheckOffset:

            float voidHeight = _spacings.Top + _spacings.Bottom;
            // Unlike the table, this check uses the composition's Scene.Height rather than its
            // ResidualHeight.
            if (composition.Scene.Height < voidHeight)
            {
              _state = MeasureState.FreshBreak; 
                
              return MeasureResult.BreakBefore;
            }

            _state = MeasureState.Create;
            
            break;
          #endregion

          #region Create

          case MeasureState.Create:

            area = new QuickTextComposition(_font, _brush);
            area.Parent = composition;
            area.Left = composition.Scene.Left + _spacings.Left;
            area.Top = composition.Scene.Top + _spacings.Top;
            // _activeWidth is not set in this class; the area gets it less the horizontal
            // spacings.
            area.Width = _activeWidth - _spacings.Left - _spacings.Right;
            area.Height = composition.Scene.Height - _spacings.Top - _spacings.Bottom;
            area.Borders = _borders;
            area.Spacings = _spacings;
            area.Paddings = _paddings;
            area.Background = _background;
            area.ResetScene();

            if (mode == MeasureMode.Normal)
              _state = MeasureState.Layout;
            else
              _state = MeasureState.Flush;

            break;
          #endregion

          #region Layout      
          
          case MeasureState.Layout:

            bool contentBreak = false;
            int beginning = _marker;

            // ComposeBody advances beginning past the units it placed; any result other than Ok
            // means the text did not fit.
            MeasureResult result = QuickText.QuickText.ComposeBody(area, graphics, _units, _indent, _interval, ref beginning, false);
            if (result != MeasureResult.Ok) // разрыв страницы
            {
              // On a fresh page with nothing fitting, the lines are cleared and recomposed with
              // the last argument true, as the Flush state does, and the cell then ends with Ok
              // instead of breaking again.
              if (_freshBreak && result == MeasureResult.BreakBefore)
              {
                area.Lines.Clear();
                QuickText.QuickText.ComposeBody(area, graphics, _units, _indent, _interval, ref beginning, true);
              }
              else
              {
                if (result == MeasureResult.BreakBefore)
                {
                  _state = MeasureState.FreshBreak;
                  return MeasureResult.BreakBefore; // запросить разрыв страницы
                }
                
                contentBreak = true; // выгрузить страницу с контентом
              }
            }

            composition.Content.Add(area);

            if (area.ResidualHeight > 0)
              area.Height -= area.ResidualHeight;

            area.ResetScene();
            // First is true when this area starts at unit 0 and Last when it reaches the end of
            // the units; Align reads both from the area.
            area.First = _marker == 0;
            area.Last = beginning == _units.Count;

            _marker = beginning;

            if (contentBreak)
            {
              _state = MeasureState.FreshBreak; // с разрывом
              return MeasureResult.ContentBreak;
            }

            _state = MeasureState.End;

            break;  
          #endregion

          #region Flush (master director)
          
          case MeasureState.Flush:

            int beginningForFlush = _marker;
            QuickText.QuickText.ComposeBody(area, graphics, _units, _indent, _interval, ref beginningForFlush, true);

            composition.Content.Add(area);

            if (area.ResidualHeight > 0)
              area.Height -= area.ResidualHeight;

            area.ResetScene();
            area.First = _marker == 0;
            area.Last = beginningForFlush == _units.Count;
            
            _marker = beginningForFlush;

            _state = MeasureState.End;

            break;
          #endregion
        }
      }
    }
    
    #endregion

    #region Alignment
    public override void Align(Area area)
    {
      if (area is QuickTextComposition)
      {
        QuickTextComposition qtc = (QuickTextComposition) area;
        // Only text compositions are aligned, using this cell's indent, interval, alignment and
        // the First and Last flags stored on the area.
        QuickText.QuickText.Align(qtc, _indent, _interval, _alignment.Horizontal, _alignment.Vertical, qtc.First, qtc.Last);

        #region Embedded
        // The composition is attached to the report's file buffer only when one exists.
        if (_report.FileBuffer != null)
          qtc.Attach(_report.FileBuffer);
        #endregion

      }
    }
    #endregion

    #region Reset

    public override void Reset()
    {
      // Clearing _units makes the next Measure compose the text again from its start.
      _units = null;
      _marker = 0;
      base.Reset(); // for state reset
    }
    #endregion

    #region Process

    public override void Process(Visitor visitor)
    {
      visitor.Process(this);
      visitor.Exit(this);
    }

    #endregion

    #region Type

    public override ElementType Type
    {
      get { return ElementType.QuickTableTextCell; }
    }

    #endregion

    #region ITextCell definition

    public string Content
    {
      get { return _content; }
    }

    public Font Font
    {
      get { return _font; }
      set
      {
        // Font and Brush reject null, so Measure can always set and pass them.
        if (value == null)
          throw new System.ArgumentNullException();

        _font = value;
      }
    }

    public Brush Brush
    {
      get { return _brush; }
      set
      {
        if (value == null)
          throw new System.ArgumentNullException();

        _brush = value;
      }
    }

    public float Indent
    {
      get { return _indent; }
      set { _indent = value; }
    }

    public float Interval
    {
      get { return _interval; }
      set { _interval = value; }
    }

    #endregion

    #region Fields

    private string _content;
    private Font _font;
    private Brush _brush;
    private float _indent;
    private float _interval;
    private UnitCollection _units;
    private int _marker;
    
    #endregion
  }
}
