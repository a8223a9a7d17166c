using System;

using Obmevel.Graphics;
using Obmevel.Report.Band;
using Obmevel.Report.Projection;
using Obmevel.Report.QuickList;
using Obmevel.Report.QuickTable;
using Obmevel.Report.QuickText;
using Obmevel.Report.Table;
using Obmevel.Report.Text;

namespace Obmevel.Report.Grid
{

  /// <summary>
  /// A grid cell that holds content elements in insertion order. Measure is a resumable state
  /// machine: it can return a break, and the next call continues from the saved state and _marker.
  /// </summary>
  internal class Cell : Element, ICell
  {

    private Row _row;
    private ContentAlignment _alignment;
    private int _colSpan;
    private int _rowSpan;
    private Height _height;
    private Borders _borders;
    private Paddings _paddings;
    private Background _background;
    private ElementCollection _content;

    private float _activeWidth;
    /// <summary>
    /// Index of the first content element not yet placed. Layout and Flush start from it, and Reset
    /// sets it back to 0.
    /// </summary>
    private int _marker;

    /// <summary>
    /// Initializes a new instance of the <see cref="Cell"/> class.
    /// </summary>
    public Cell(Report report, Row row)
      : base(report)
    {
      _row = row;
      _alignment = new ContentAlignment();
      // Spans start at one column and one row, and the setters keep them at 1 or more.
      _colSpan = 1;
      _rowSpan = 1;
      _height = new AutoHeight();
      _borders = new Borders();
      _paddings = new Paddings();
      _background = new Background();
      _content = new ElementCollection();
    }

    /// <summary>
    /// Gets the element type.
    /// </summary>
    public override ElementType Type
    {
      get { return ElementType.GridCell; }
    }

    /// <summary>
    /// Gets the parent row.
    /// </summary>
    /// <value>The parent row.</value>
    public Row Row
    {
      get { return _row; }
    }

    /// <summary>
    /// Gets or sets the alignment for cell content.
    /// </summary>
    public ContentAlignment Alignment
    {
      get { return _alignment; }
      set
      {
        if (value == null)
          throw new ArgumentNullException();

        _alignment = value;
      }
    }

    /// <summary>
    /// Gets or sets the horizontal span of cell, specified by number of columns.
    /// </summary>
    /// <value>The width span.</value>
    public int ColSpan
    {
      get { return _colSpan; }
      set
      {
        // A span of zero or less is rejected. The message states the accepted range.
        if (value < 1)
          throw new ArgumentOutOfRangeException(null, "[1, ...]");

        _colSpan = value;
      }
    }

    /// <summary>
    /// Gets or sets the vertical span of cell, specified by number of rows.
    /// </summary>
    /// <value>The height span.</value>
    public int RowSpan
    {
      get { return _rowSpan; }
      set
      {
        if (value < 1)
          throw new ArgumentOutOfRangeException(null, "[1, ...]");

        _rowSpan = value;
      }
    }

    /// <summary>
    /// Gets or sets the height for this cell.
    /// </summary>
    /// <value>The height.</value>
    /// <remarks>Default - auto height.</remarks>
    public Height Height
    {
      get { return _height; }
      set
      {
        if (value == null)
          throw new ArgumentNullException();

        _height = value;
      }
    }

    /// <summary>
    /// Gets or sets the border settings.
    /// </summary>
    /// <value>Default: Borders.All.None</value>
    public Borders Borders
    {
      get { return _borders; }
      set
      {
        if (value == null)
          throw new ArgumentNullException();

        _borders = value;
      }
    }

    /// <summary>
    /// Gets or sets the internal cell indentation.
    /// </summary>
    /// <value>Default: Paddings.All - 0pt</value>
    /// <remarks>Indentation should not exceed border width
    ///	to prevent incorrect calculation of cell content.</remarks>
    public Paddings Paddings
    {
      get { return _paddings; }
      set
      {
        if (value == null)
          throw new ArgumentNullException();

        _paddings = value;
      }
    }

    /// <summary>
    /// Gets or sets the background settings.
    /// </summary>
    /// <value>Default: None.</value>
    public Background Background
    {
      get { return _background; }
      set
      {
        if (value == null)
          throw new ArgumentNullException();

        _background = value;
      }
    }

    /// <summary>
    /// Gets the content of this cell.
    /// </summary>
    /// <value>The content.</value>
    public ElementCollection Content
    {
      get { return _content; }
    }

    /// <summary>
    /// Gets or sets active width for cell.
    /// </summary>
    /// <value>The width.</value>
    /// <remarks>Active width is calculated by Grid measure phase and
    /// represents width for drawing on a device.</remarks>
    public float ActiveWidth
    {
      get { return _activeWidth; }
      set { _activeWidth = value; }
    }


    /// <summary>
    /// Sets the alignment.
    /// </summary>
    /// <param name="value">The value.</param>
    public void SetAlignment(string value)
    {
      _alignment = ContentAlignment.Parse(value);
    }

    /// <summary>
    /// Sets the height.
    /// </summary>
    /// <param name="value">The value.</param>
    public void SetHeight(string value)
    {
      _height = Obmevel.Report.Height.Parse(value);
    }

    /// <summary>
    /// Sets the borders.
    /// </summary>
    /// <param name="value">The value.</param>
    public void SetBorders(string value)
    {
      _borders = Obmevel.Report.Borders.Parse(value);
    }

    /// <summary>
    /// Sets the paddings.
    /// </summary>
    /// <param name="value">The value.</param>
    public void SetPaddings(string value)
    {
      _paddings = Obmevel.Report.Paddings.Parse(value);
    }

    /// <summary>
    /// Sets the background.
    /// </summary>
    /// <param name="value">The value.</param>
    public void SetBackground(string value)
    {
      _background = Obmevel.Report.Background.Parse(value);
    }

    /// <summary>
    /// Adds a <see cref="IQuickText"/> instance to this cell.
    /// </summary>
    /// <param name="text">The text.</param>
    /// <returns>
    /// A new instance of <see cref="IQuickText"/>.
    /// </returns>
    public IQuickText AddQuickText(string text)
    {
      if (text == null)
        throw new ArgumentNullException("text");

      QuickText.QuickText quickText = new QuickText.QuickText(_report, text);
      _content.Add(quickText);
      return quickText;
    }

    /// <summary>
    /// Adds an <see cref="IQuickImage"/> instance to this cell.
    /// </summary>
    /// <param name="image">The image.</param>
    /// <returns>
    /// A new instance of <see cref="IQuickImage"/>.
    /// </returns>
    public IQuickImage AddQuickImage(Obmevel.Graphics.Image image)
    {
      if (image == null)
        throw new ArgumentNullException("image");

      QuickImage quickImage = new QuickImage(_report, image);
      _content.Add(quickImage);
      return quickImage;
    }

    /// <summary>
    /// Adds an <see cref="IQuickList"/> instance to this cell.
    /// </summary>
    /// <returns>
    /// A new instance of <see cref="IQuickList"/>.
    /// </returns>
    public IQuickList AddQuickList()
    {
      QuickList.QuickList quickList = new QuickList.QuickList(_report);
      _content.Add(quickList);
      return quickList;
    }

    /// <summary>
    /// Adds an <see cref="IQuickTable"/> instance to this cell.
    /// </summary>
    /// <returns>
    /// A new instance of <see cref="IQuickTable"/>.
    /// </returns>
    public IQuickTable AddQuickTable()
    {
      QuickTable.QuickTable quickTable = new QuickTable.QuickTable(_report);
      _content.Add(quickTable);
      return quickTable;
    }

    /// <summary>
    /// Adds a <see cref="IText"/> instance to this cell.
    /// </summary>
    /// <returns>
    /// A new instance of <see cref="IText"/>.
    /// </returns>
    public Obmevel.Report.Text.IText AddText()
    {
      Obmevel.Report.Text.Text text = new Obmevel.Report.Text.Text(_report);
      _content.Add(text);
      return text;
    }

    /// <summary>
    /// Adds an <see cref="IImage"/> instance to this cell.
    /// </summary>
    /// <param name="image">The image.</param>
    /// <returns>
    /// A new instance of <see cref="IImage"/>.
    /// </returns>
    public IImage AddImage(Obmevel.Graphics.Image image)
    {
      if (image == null)
        throw new ArgumentNullException("image");

      Image img = new Image(_report, image);
      _content.Add(img);
      return img;
    }

    /// <summary>
    /// Adds an <see cref="IMetafile"/> instance to this cell.
    /// </summary>
    /// <param name="metafile">The metafile.</param>
    /// <returns>
    /// A new instance of <see cref="IMetafile"/>.
    /// </returns>
    public IMetafile AddMetafile(Obmevel.Graphics.Metafile metafile)
    {
      if (metafile == null)
        throw new ArgumentNullException("metafile");

      Metafile meta = new Metafile(_report, metafile);
      _content.Add(meta);
      return meta;
    }

    /// <summary>
    /// Adds a <see cref="IRule"/> instance to this cell.
    /// </summary>
    /// <returns>
    /// A new instance of <see cref="IRule"/>.
    /// </returns>
    public IRule AddRule()
    {
      Rule rule = new Rule(_report);
      _content.Add(rule);
      return rule;
    }

    /// <summary>
    /// Adds a <see cref="IGap"/> instance to this cell.
    /// </summary>
    /// <returns>
    /// A new instance of <see cref="IGap"/>.
    /// </returns>
    public IGap AddGap()
    {
      Gap gap = new Gap(_report);
      _content.Add(gap);
      return gap;
    }

    /// <summary>
    /// Adds a <see cref="IGroup"/> instance to this cell.
    /// </summary>
    /// <returns>
    /// A new instance of <see cref="IGroup"/>.
    /// </returns>
    public IGroup AddGroup()
    {
      Group grp = new Group(_report);
      _content.Add(grp);
      return grp;
    }

    /// <summary>
    /// Adds a <see cref="IChain"/> instance to this cell.
    /// </summary>
    /// <returns>
    /// A new instance of <see cref="IChain"/>.
    /// </returns>
    public IChain AddChain()
    {
      Chain chain = new Chain(_report);
      _content.Add(chain);
      return chain;
    }

    /// <summary>
    /// Adds a <see cref="IBand"/> instance to this cell.
    /// </summary>
    /// <returns>
    /// A new instance of <see cref="IBand"/>.
    /// </returns>
    public IBand AddBand()
    {
      Band.Band band = new Band.Band(_report);
      _content.Add(band);
      return band;
    }

    /// <summary>
    /// Adds a <see cref="ITable"/> instance to this cell.
    /// </summary>
    /// <returns>
    /// A new instance of <see cref="ITable"/>.
    /// </returns>
    public ITable AddTable()
    {
      Table.Table table = new Table.Table(_report);
      _content.Add(table);
      return table;
    }

    /// <summary>
    /// Adds a <see cref="IGrid"/> instance to this cell.
    /// </summary>
    /// <returns>
    /// A new instance of <see cref="IGrid"/>.
    /// </returns>
    public IGrid AddGrid()
    {
      Grid grid = new Grid(_report);
      _content.Add(grid);
      return grid;
    }

    /// <summary>
    /// Adds a <see cref="IFlow"/> instance to this cell.
    /// </summary>
    /// <returns>
    /// A new instance of <see cref="IFlow"/>.
    /// </returns>
    public Flow.IFlow AddFlow()
    {
      Obmevel.Report.Flow.Flow flow = new Obmevel.Report.Flow.Flow(_report);
      _content.Add(flow);
      return flow;
    }

    /// <summary>
    /// Adds a <see cref="IList"/> instance to this cell.
    /// </summary>
    /// <returns>
    /// A new instance of <see cref="IList"/>.
    /// </returns>
    public List.IList AddList()
    {
      Obmevel.Report.List.List list = new Obmevel.Report.List.List(_report);
      _content.Add(list);
      return list;
    }

    /// <summary>
    /// Adds a <see cref="ITree"/> instance to this cell.
    /// </summary>
    /// <returns>
    /// A new instance of <see cref="ITree"/>.
    /// </returns>
    public Tree.ITree AddTree()
    {
      Obmevel.Report.Tree.Tree tree = new Obmevel.Report.Tree.Tree(_report);
      _content.Add(tree);
      return tree;
    }

    /// <summary>
    /// Adds a <see cref="ISite"/> instance to this cell.
    /// </summary>
    /// <returns>
    /// A new instance of <see cref="ISite"/>.
    /// </returns>
    public ISite AddSite()
    {
      Site site = new Site(_report);
      _content.Add(site);
      return site;
    }

    /// <summary>
    /// Adds a <see cref="ICanvas"/> instance to this cell.
    /// </summary>
    /// <returns>
    /// A new instance of <see cref="ICanvas"/>.
    /// </returns>
    public ICanvas AddCanvas()
    {
      Canvas canvas = new Canvas(_report);
      _content.Add(canvas);
      return canvas;
    }

    /// <summary>
    /// Adds a <see cref="IRotator"/> instance to this cell.
    /// </summary>
    /// <returns>
    /// A new instance of <see cref="IRotator"/>.
    /// </returns>
    public IRotator AddRotator()
    {
      Rotator rotator = new Rotator(_report);
      _content.Add(rotator);
      return rotator;
    }

    /// <summary>
    /// Adds a <see cref="IContainer"/> instance to this cell.
    /// </summary>
    /// <returns>
    /// A new instance of <see cref="IContainer"/>.
    /// </returns>
    public IContainer AddContainer(string name)
    {
      if (name == null)
        throw new ArgumentNullException("name");

      Container container = new Container(_report, name);
      _content.Add(container);
      return container;
    }

    /// <summary>
    /// Adds a <see cref="ICondition"/> instance to this cell.
    /// </summary>
    /// <returns>
    /// A new instance of <see cref="ICondition"/>.
    /// </returns>
    public ICondition AddCondition(IContainer container, bool fit)
    {
      if (container == null)
        throw new ArgumentNullException("container");

      // The cast throws InvalidCastException for any IContainer that is not a Container. The
      // condition is registered on the container and also placed in this cell's content.
      Container cnt = (Container)container;
      Condition cnd = new Condition(_report, cnt, fit);
      cnt.Conditions.Add(cnd);
      _content.Add(cnd);
      return cnd;
    }

    /// <summary>
    /// Adds a <see cref="IStretcher"/> instance to this cell.
    /// </summary>
    /// <returns>
    /// A new instance of <see cref="IStretcher"/>.
    /// </returns>
    public IStretcher AddStretcher()
    {
      Stretcher stretcher = new Stretcher(_report);
      _content.Add(stretcher);
      return stretcher;
    }

    /// <summary>
    /// Adds a <see cref="IDummy"/> instance to this cell.
    /// </summary>
    public void AddDummy()
    {
      _content.Add(new Dummy(_report));
    }

    /// <summary>
    /// Adds a <see cref="IPageBreak"/> instance to this cell.
    /// </summary>
    public void AddPageBreak()
    {
      _content.Add(new PageBreak(_report));
    }

    /// <summary>
    /// Adds a <see cref="ITOC"/> instance to this cell.
    /// </summary>
    /// <returns>
    /// A new instance of <see cref="ITOC"/>.
    /// </returns>
    public Obmevel.Report.TOC.ITOC AddTOC()
    {
      Obmevel.Report.TOC.TOC value = new Obmevel.Report.TOC.TOC(_report);
      // Only the first TOC in the report is added to this cell and registered on the report. Later
      // calls return a new TOC that is attached to nothing.
      if (_report.TOC == null)
      {
        _content.Add(value);
        _report.TOC = value;
      }
      return value;
    }

    /// <summary>
    /// Adds a <see cref="IIndex"/> instance to this cell.
    /// </summary>
    /// <returns>
    /// A new instance of <see cref="IIndex"/>.
    /// </returns>
    public Obmevel.Report.Index.IIndex AddIndex()
    {
      Obmevel.Report.Index.Index value = new Obmevel.Report.Index.Index(_report);
      // Same rule as AddTOC: only the first index is added and registered, and later calls return
      // an unattached instance.
      if (_report.Index == null)
      {
        _content.Add(value);
        _report.Index = value;
      }
      return value;
    }

    /// <summary>
    /// Retrieves a <see cref="Bounds"/> object that corresponds to 
    /// the constraints of element.
    /// </summary>
    /// <param name="composition">Owner composition.</param>
    /// <param name="graphics">Instance of device context.</param>
    public override Bounds GetBounds(Composition composition,
      IGraphics graphics)
    {
      // Both limits start at 0, so an empty cell's bounds are just its horizontal padding plus
      // half of each border pen.
      float min = 0;
      float max = 0;

      foreach (Element element in _content)
      {
        Bounds bounds = element.GetBounds(composition, graphics);

        if (min < bounds.Min)
          min = bounds.Min;

        if (max < bounds.Max)
          max = bounds.Max;
      }

      // Example: paddings 2 and 2, left and right pens of width 1, content bounds (10, 40). That
      // gives pw = 5 and bounds (15, 45).
      float pw = _paddings.Left + _paddings.Right;
      if (_borders.Left.Pen != null)
        pw += _borders.Left.Pen.Width / 2;
      if (_borders.Right.Pen != null)
        pw += _borders.Right.Pen.Width / 2;

      return new Bounds(min + pw, max + pw);
    }

    /// <summary>
    /// Measures the element and places it on the scene.
    /// </summary>
    /// <param name="composition">The parent composition, initially the current scene.</param>
    /// <param name="graphics">The graphics.</param>
    /// <param name="mode">The measure mode.</param>
    public override MeasureResult Measure(Composition composition,
      IGraphics graphics, MeasureMode mode)
    {
      Composition comp = null;
      float cellHeight = 0;
      float compHeight = 0;

      // Fixed takes its value. Relative is a percentage of the scene height: 25 on a scene of 400
      // gives 100, then the constraint applies. Max and Auto take the whole scene height, and Auto
      // is shrunk later.
      switch (_height.Type)
      {
        case HeightType.Fixed:
          cellHeight = ((FixedHeight)_height).Value;
          break;
        case HeightType.Relative:
          RelativeHeight r = (RelativeHeight)_height;
          cellHeight = composition.Scene.Height * r.Value / 100;
          if (r.Constraint != null)
            cellHeight = r.Constraint.Apply(cellHeight);
          break;
        case HeightType.Max:
        case HeightType.Auto:
          cellHeight = composition.Scene.Height;
          break;
      }

      // A fixed value or a constrained result below zero is clamped, so a composition never gets a
      // negative height.
      if (cellHeight < 0)
        cellHeight = 0;

      // Each state either sets the next state and loops, or returns. _state survives between
      // calls, so after a break the next call resumes at FreshBreak.
      while (true)
      {
        switch (_state)
        {
          case MeasureState.End:
            return MeasureResult.Ok;

          // Start and FreshBreak differ only in _freshBreak. Flush modes skip the space check and
          // go straight to Create.
          case MeasureState.Start:
            _freshBreak = false;
            switch (mode)
            {
              case MeasureMode.Normal:
                _state = MeasureState.CheckOffset;
                break;
              case MeasureMode.Flush:
                _state = MeasureState.Create;
                break;
              case MeasureMode.MasterFlush:
                _state = MeasureState.Create;
                break;
            }
            break;

          case MeasureState.FreshBreak:
            _freshBreak = true;
            switch (mode)
            {
              case MeasureMode.Normal:
                _state = MeasureState.CheckOffset;
                break;
              case MeasureMode.Flush:
                _state = MeasureState.Create;
                break;
              case MeasureMode.MasterFlush:
                _state = MeasureState.Create;
                break;
            }
            break;

          case MeasureState.CheckOffset:
            // Auto adds nothing, so it always passes this check. Max equals the scene height and
            // also passes. A fixed height of 120 on a scene of 100 returns BreakBefore.
            switch (_height.Type)
            {
              case HeightType.Fixed:
                compHeight += cellHeight;
                break;
              case HeightType.Relative:
                compHeight += cellHeight;
                break;
              case HeightType.Max:
                compHeight += cellHeight;
                break;
            }

            if (composition.Scene.Height < compHeight)
            {
              _state = MeasureState.FreshBreak;
              return MeasureResult.BreakBefore;
            }

            _state = MeasureState.Create;
            break;

          // The composition sits at the scene's top-left corner. Its width is the ActiveWidth set
          // by the grid, and its height is the cellHeight computed above.
          case MeasureState.Create:
            comp = new Composition();
            comp.Parent = composition;

            comp.Left = composition.Scene.Left;
            comp.Top = composition.Scene.Top;

            comp.Width = _activeWidth;
            comp.Height = cellHeight;

            comp.Borders = _borders;
            comp.Paddings = _paddings;
            comp.Background = _background;

            comp.ResetScene();

            // Only Normal mode with Auto height lays content out with breaks. Fixed, relative and
            // max heights, and every flush mode, place all remaining content in Flush.
            if (mode == MeasureMode.Normal &&
              _height.Type == HeightType.Auto)
            {
              _state = MeasureState.Layout;
              break;
            }

            _state = MeasureState.Flush;
            break;

          case MeasureState.Layout:
            {
              bool inflow = false;

              int index = _marker;
              int count = _content.Count;

              // Stays true until some element fits. An element that reports BreakBefore at the top
              // of a fresh piece is forced in with Flush and passed over, rather than breaking
              // again.
              bool freshBreakCell = _freshBreak;

              while ((!inflow) && (index < count))
              {
                Element element = _content[index];

                MeasureResult result = element.Measure(comp, graphics, MeasureMode.Normal);

                if (result != MeasureResult.Ok)
                {
                  if (freshBreakCell && (result == MeasureResult.BreakBefore))
                  {
                    element.Measure(comp, graphics, MeasureMode.Flush);
                    index += 1;

                    // After a forced element, any remaining content is left for the next piece.
                    if (index < count)
                      inflow = true;
                  }
                  else if ((_marker == index) && (result == MeasureResult.BreakBefore))
                  {
                    _state = MeasureState.FreshBreak;
                    return MeasureResult.BreakBefore;
                  }

                  else
                  {
                    // A page break counts as consumed so it is not measured again. Any other break
                    // leaves index on that element so the next piece resumes there.
                    if (result == MeasureResult.PageBreak)
                      index += 1;

                    inflow = true;
                  }
                }
                else
                {
                  index += 1;
                  freshBreakCell = false;
                }

              }

              // The composition is added even when breaking, so each piece of a split cell becomes
              // its own composition.
              composition.Content.Add(comp);

              // Shrinks the cell to the height actually used: a height of 400 with 320 residual
              // becomes 80.
              if (comp.ResidualHeight > 0)
                comp.Height -= comp.ResidualHeight;

              if (comp.Content.Count == 0)
                comp.Empty = true;

              // Saved so the next call continues after the last placed element.
              _marker = index;

              if (inflow)
              {
                _state = MeasureState.FreshBreak;
                return MeasureResult.ContentBreak;
              }
            }

            _state = MeasureState.End;
            break;

          case MeasureState.Flush:
            {
              int index = _marker;
              int count = _content.Count;

              // Each remaining element is measured with MasterFlush and its result is ignored. The
              // marker ends at the content count.
              for (; index < count; index++)
              {
                Element element = _content[index];
                element.Measure(comp, graphics, MeasureMode.MasterFlush);
              }

              composition.Content.Add(comp);

              // Only Auto height shrinks to its content. Fixed, relative and max cells keep their
              // computed height.
              if (_height.Type == HeightType.Auto)
                if (comp.ResidualHeight > 0)
                  comp.Height -= comp.ResidualHeight;

              if (comp.Content.Count == 0)
                comp.Empty = true;

              _marker = index;
            }
            _state = MeasureState.End;
            break;

        }
      }
    }

    /// <summary>
    /// Resets the element.
    /// </summary>
    public override void Reset()
    {
      // Children, active width and marker are cleared so the cell can be measured again from its
      // first element.
      foreach (Element element in _content)
        element.Reset();

      _activeWidth = 0;
      _marker = 0;

      base.Reset();
    }

    /// <summary>
    /// Processes the specified processor class instance.
    /// </summary>
    /// <param name="visitor">The processor class instance.</param>
    public override void Process(Visitor visitor)
    {
      // Visit order: the cell, then its content in insertion order, then Exit.
      visitor.Process(this);

      foreach (Element element in _content)
        element.Process(visitor);

      visitor.Exit(this);
    }
  }
}
