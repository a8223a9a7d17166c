/*
 * Builds a named report container: child elements are appended to an ordered content list through
 * the Add methods or an XML load, and layout happens in Measure. Measure is a resumable state
 * machine. It keeps its place in _state and _marker across calls, so a container that does not fit
 * on one page continues from the first unplaced child on the next. Measure asks each child to
 * measure itself inside a nested composition, then adds that composition to the parent and
 * advances the parent's ActiveHeight. Conditions registered on the container are switched on
 * depending on whether all of its content fit. Reset returns the container and its children to the
 * start so the layout can be rerun.
 */
using System;
using System.IO;
using System.Xml;
using Obmevel.Graphics;
using Obmevel.Report.IO.XML;
using Obmevel.Report.Projection;

namespace Obmevel.Report
{
    /// <summary>
    /// Контейнер.
    /// </summary>
    internal class Container : DecoratedBlock, IContainer
    {
        private string _name;
        private ContentAlignment _alignment;
        /// <summary>
        /// Conditions whose Active flag Measure sets after layout, and which Reset clears;
        /// AddCondition fills this list on the parent container it is given.
        /// </summary>
        private ConditionCollection _conditions;
        private ElementCollection _content;
        /// <summary>
        /// Index in _content of the first child not yet placed; Layout and Flush start from it, so
        /// a container split across pages resumes where it stopped, and Reset sets it back to 0.
        /// </summary>
        private int _marker;

        /// <summary>
        /// Initializes a new instance of the <see cref="Container"/> class.
        /// </summary>
        /// <param name="report">Отчет.</param>
        /// <param name="name">Имя контейнера.</param>
        public Container(Report report, string name)
            : base(report)
        {
            _name = name;
            // The parameterless ContentAlignment starts as Left horizontally and Top vertically.
            _alignment = new ContentAlignment();
            _conditions = new ConditionCollection();
            _content = new ElementCollection();
        }

        /// <summary>
        /// Gets the type of the <see cref="Container"/> element.
        /// </summary>
        /// <value>Тип элемента <see cref="Container"/>.</value>
        public override ElementType Type
        {
            get
            {
                return ElementType.Container;
            }
        }

        /// <summary>
        /// Gets the name container.
        /// </summary>
        /// <value>Имя контейнера.</value>
        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// Gets or sets the alignment contained within a container element.
        /// </summary>
        /// <value>Выравнивание содержимого элемента контейнера.</value>
        public ContentAlignment Alignment
        {
            get
            {
                return _alignment;
            }

            set
            {
                // A null alignment is rejected because Measure passes _alignment to the
                // Composition align calls without checking it.
                if (value == null)
                {
                    throw new ArgumentNullException();
                }

                _alignment = value;
            }
        }

        /// <summary>
        /// Gets the collection of conditions container.
        /// </summary>
        /// <value>Коллекция условий.</value>
        public ConditionCollection Conditions
        {
            get
            {
                return _conditions;
            }
        }

        /// <summary>
        /// Gets the collection contained within a container element.
        /// </summary>
        /// <value>Коллекция содержимого элемента контейнера.</value>
        public ElementCollection Content
        {
            get
            {
                return _content;
            }
        }

        /// <summary>
        /// Makes setting the contained presence in the form of a string.
        /// </summary>
        /// <param name="value">Строковое представление содержимого.</param>
        public void SetAlignment(string value)
        {
            // Parse throws on null and returns the default Left/Top alignment when the string
            // splits into no parts; one part sets only the horizontal value, and two parts set
            // horizontal then vertical.
            _alignment = ContentAlignment.Parse(value);
        }

        /// <summary>
        /// Creates quick text.
        /// </summary>
        /// <param name="text">Текст.</param>
        /// <returns>Быстрый текст.</returns>
        public QuickText.IQuickText AddQuickText(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            // Every Add method follows this pattern: it builds the child with the same report,
            // appends it to the end of _content and returns it so the caller can configure it;
            // content order is the vertical layout order.
            var item = new QuickText.QuickText(_report, text);
            _content.Add(item);
            return item;
        }

        /// <summary>
        /// Creates quick image.
        /// </summary>
        /// <param name="image">Изображение.</param>
        /// <returns>Быстрое изображение.</returns>
        public IQuickImage AddQuickImage(Graphics.Image image)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            var item = new QuickImage(_report, image);
            _content.Add(item);
            return item;
        }

        /// <summary>
        /// Creates quick list.
        /// </summary>
        /// <returns>Быстрый список.</returns>
        public QuickList.IQuickList AddQuickList()
        {
            var item = new QuickList.QuickList(_report);
            _content.Add(item);
            return item;
        }

        /// <summary>
        /// Creates quick table.
        /// </summary>
        /// <returns>Быстрая таблица.</returns>
        public QuickTable.IQuickTable AddQuickTable()
        {
            var item = new QuickTable.QuickTable(_report);
            _content.Add(item);
            return item;
        }

        /// <summary>
        /// Creates text.
        /// </summary>
        /// <returns>Текст.</returns>
        public Text.IText AddText()
        {
            var item = new Text.Text(_report);
            _content.Add(item);
            return item;
        }

        /// <summary>
        /// Creates image.
        /// </summary>
        /// <param name="image">Изображение.</param>
        /// <returns>Изображение.</returns>
        public IImage AddImage(Graphics.Image image)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            var item = new Image(_report, image);
            _content.Add(item);
            return item;
        }

        /// <summary>
        /// Same pattern as AddImage: a null metafile throws before anything is appended.
        /// </summary>
        public IMetafile AddMetafile(Graphics.Metafile metafile)
        {
            if (metafile == null)
            {
                throw new ArgumentNullException("metafile");
            }

            var item = new Metafile(_report, metafile);
            _content.Add(item);
            return item;
        }

        /// <summary>
        /// Creates rule.
        /// </summary>
        /// <returns>Правило.</returns>
        public IRule AddRule()
        {
            var item = new Rule(_report);
            _content.Add(item);
            return item;
        }

        /// <summary>
        /// Creates gap.
        /// </summary>
        /// <returns>Разрыв.</returns>
        public IGap AddGap()
        {
            var item = new Gap(_report);
            _content.Add(item);
            return item;
        }

        /// <summary>
        /// Creates group.
        /// </summary>
        /// <returns>Группа.</returns>
        public IGroup AddGroup()
        {
            var item = new Group(_report);
            _content.Add(item);
            return item;
        }

        /// <summary>
        /// Creates chain.
        /// </summary>
        /// <returns>Цепь.</returns>
        public IChain AddChain()
        {
            var item = new Chain(_report);
            _content.Add(item);
            return item;
        }

        /// <summary>
        /// Creates band.
        /// </summary>
        /// <returns>Полоса.</returns>
        public Band.IBand AddBand()
        {
            var item = new Band.Band(_report);
            _content.Add(item);
            return item;
        }

        /// <summary>
        /// Creates table.
        /// </summary>
        /// <returns>Таблица.</returns>
        public Table.ITable AddTable()
        {
            var item = new Table.Table(_report);
            _content.Add(item);
            return item;
        }

        /// <summary>
        /// Creates grid.
        /// </summary>
        /// <returns>Сетка.</returns>
        public Grid.IGrid AddGrid()
        {
            var item = new Grid.Grid(_report);
            _content.Add(item);
            return item;
        }

        /// <summary>
        /// Creates flow.
        /// </summary>
        /// <returns>Фиксированный список.</returns>
        public Flow.IFlow AddFlow()
        {
            var item = new Flow.Flow(_report);
            _content.Add(item);
            return item;
        }

        /// <summary>
        /// Creates lists.
        /// </summary>
        /// <returns>Список.</returns>
        public List.IList AddList()
        {
            var item = new List.List(_report);
            _content.Add(item);
            return item;
        }

        /// <summary>
        /// Creates trees.
        /// </summary>
        /// <returns>Дерево.</returns>
        public Tree.ITree AddTree()
        {
            var item = new Tree.Tree(_report);
            _content.Add(item);
            return item;
        }

        /// <summary>
        /// Creates site.
        /// </summary>
        /// <returns>Сайт.</returns>
        public ISite AddSite()
        {
            var item = new Site(_report);
            _content.Add(item);
            return item;
        }

        /// <summary>
        /// Creates canvas.
        /// </summary>
        /// <returns>Холст.</returns>
        public ICanvas AddCanvas()
        {
            var item = new Canvas(_report);
            _content.Add(item);
            return item;
        }

        /// <summary>
        /// Creates rotators.
        /// </summary>
        /// <returns>Ротатор.</returns>
        public IRotator AddRotator()
        {
            var item = new Rotator(_report);
            _content.Add(item);
            return item;
        }

        /// <summary>
        /// Creates container.
        /// </summary>
        /// <param name="name">Имя контейнера.</param>
        /// <returns>Контейнер.</returns>
        public IContainer AddContainer(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            var item = new Container(_report, name);
            _content.Add(item);
            return item;
        }

        /// <summary>
        /// Creates condition.
        /// </summary>
        /// <param name="container">Родительский контейнер.</param>
        /// <param name="fit">True, если это fit условие.</param>
        /// <returns>Условие.</returns>
        public ICondition AddCondition(IContainer container, bool fit)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            // The cast needs the argument to be a Container instance, so any other IContainer
            // implementation throws InvalidCastException here.
            var parent = (Container)container;
            var item = new Condition(_report, parent, fit);
            // The condition is registered twice on purpose: in the parent's Conditions, so the
            // parent's Measure can activate it, and in this container's content, so it is laid out
            // and visited here.
            parent.Conditions.Add(item);
            _content.Add(item);
            return item;
        }

        /// <summary>
        /// Creates stretcher.
        /// </summary>
        /// <returns>Распорка.</returns>
        public IStretcher AddStretcher()
        {
            var item = new Stretcher(_report);
            _content.Add(item);
            return item;
        }

        /// <summary>
        /// Creates page break.
        /// </summary>
        public void AddPageBreak()
        {
            _content.Add(new PageBreak(_report));
        }

        /// <summary>
        /// Creates TOC.
        /// </summary>
        /// <returns>TOC.</returns>
        public TOC.ITOC AddTOC()
        {
            var item = new TOC.TOC(_report);

            // Only the first TOC for a report is attached. Later calls still return a new TOC, but
            // it is not added to content and not stored on the report.
            if (_report.TOC == null)
            {
                _content.Add(item);
                _report.TOC = item;
            }

            return item;
        }

        /// <summary>
        /// Creates index.
        /// </summary>
        /// <returns>Индекс.</returns>
        public Index.IIndex AddIndex()
        {
            var item = new Index.Index(_report);

            // Same rule as AddTOC: the first Index per report is added and stored, and later calls
            // return an unattached instance.
            if (_report.Index == null)
            {
                _content.Add(item);
                _report.Index = item;
            }

            return item;
        }

        /// <summary>
        /// Loads the specified file.
        /// </summary>
        /// <param name="fileName">Имя файла.</param>
        public void Load(string fileName)
        {
            var reader = new XmlTextReader(fileName);
            // With a null resolver, external DTDs and entities referenced by the XML are not
            // fetched while it is read.
            reader.XmlResolver = null;
            Load(reader);
            reader.Close();
        }

        /// <summary>
        /// Loads the specified stream.
        /// </summary>
        /// <param name="stream">Поток.</param>
        public void Load(Stream stream)
        {
            var reader = new XmlTextReader(stream);
            reader.XmlResolver = null;
            Load(reader);
            reader.Close();
        }

        /// <summary>
        /// Loads the specified reader.
        /// </summary>
        /// <param name="reader">Читатель.</param>
        public void Load(TextReader reader)
        {
            var r = new XmlTextReader(reader);
            r.XmlResolver = null;
            Load(r);
            r.Close();
        }

        /// <summary>
        /// Loads the specified reader.
        /// </summary>
        /// <param name="reader">Читатель.</param>
        public void Load(XmlTextReader reader)
        {
            // The reader fills this container's content through the Add methods. This overload
            // does not close the XmlTextReader, so the caller keeps ownership; the other Load
            // overloads close the reader they create.
            var xml = new Reader(_report, this);
            xml.Read(reader);
        }

        /// <summary>
        /// Calculates the size of an element.
        /// </summary>
        /// <param name="composition">Композиция внутри которой происходит расчет.</param>
        /// <param name="graphics">Графика для расчетов размеров.</param>
        /// <returns>Размер элемента.</returns>
        public override Bounds GetBounds(Composition composition, IGraphics graphics)
        {
            // Returns the minimum and maximum width the container can take. Child sizes are
            // consulted only in Auto mode; the other modes use the width setting and the scene
            // width.
            var min = 0.0f;
            var max = 0.0f;
            // Horizontal spacings are always included in the result; paddings and borders are
            // added only in the Auto case below.
            var c = _spacings.Left + _spacings.Right;

            switch (_width.Type)
            {
                case WidthType.Fixed:
                    {
                        // A fixed width has no range: min and max are equal, for example 120 gives
                        // Bounds(120 + c, 120 + c).
                        min = ((FixedWidth)_width).Value;
                        max = min;
                    }

                    break;

                case WidthType.Relative:
                    {
                        var width = (RelativeWidth)_width;
                        // Example: scene width 500, spacings 10 and 10, 50 percent gives max = 480
                        // * 0.5 = 240, and the result is Bounds(20, 260).
                        max = composition.Scene.Width - c;
                        max *= width.Value / 100.0f;

                        if (width.Constraint != null)
                        {
                            // The constraint is applied to both ends, so a constraint that lifts
                            // small values can raise min above its starting 0.
                            min = width.Constraint.Apply(min);
                            max = width.Constraint.Apply(max);
                        }
                    }

                    break;

                case WidthType.Max:
                    // min stays 0, so the result runs from c up to the full scene width.
                    max = composition.Scene.Width - c;
                    break;

                case WidthType.Auto:
                    // The container's range is the widest child minimum and the widest child
                    // maximum; with no children both stay 0 and only the extras remain.
                    foreach (var item in _content)
                    {
                        var size = item.GetBounds(composition, graphics);

                        if (min < size.Min)
                        {
                            min = size.Min;
                        }

                        if (max < size.Max)
                        {
                            max = size.Max;
                        }
                    }

                    // In Auto mode the content width must also cover inner paddings and half of
                    // each side border's pen width. Example: padding 4 and 4 plus border pens of
                    // width 2 add 4 + 4 + 1 + 1 = 10 to c.
                    c += _paddings.Left + _paddings.Right;

                    if (_borders.Left.Pen != null)
                    {
                        c += _borders.Left.Pen.Width / 2.0f;
                    }

                    if (_borders.Right.Pen != null)
                    {
                        c += _borders.Right.Pen.Width / 2.0f;
                    }

                    break;
            }

            // Both ends get the same additions, so the gap between min and max comes only from the
            // width setting or from the children.
            return new Bounds(min + c, max + c);
        }

        /// <summary>
        /// Calculates the measurement of an element.
        /// Creates a composition and displays content.
        /// </summary>
        /// <param name="composition">Композиция внутри которой происходит расчет.</param>
        /// <param name="graphics">Графика для расчетов размеров.</param>
        /// <param name="mode">Режим обработки элемента.</param>
        /// <returns>Результат расчета при текущем состоянии элемента.</returns>
        public override MeasureResult Measure(Composition composition, IGraphics graphics, MeasureMode mode)
        {
            Composition local = null;
            var width = 0.0f;
            // For Auto height in MasterFlush mode nothing below overwrites 65535, so the local
            // composition starts that tall and the Flush step shrinks it to the real content.
            var height = 65535.0f;

            switch (_width.Type)
            {
                case WidthType.Fixed:
                    width = ((FixedWidth)_width).Value;
                    break;

                case WidthType.Relative:
                    {
                        var w = (RelativeWidth)_width;
                        width = composition.Scene.Width - _spacings.Left - _spacings.Right;
                        width *= w.Value / 100.0f;

                        if (w.Constraint != null)
                        {
                            width = w.Constraint.Apply(width);
                        }
                    }

                    break;

                case WidthType.Max:
                    width = composition.Scene.Width - _spacings.Left - _spacings.Right;
                    break;

                case WidthType.Auto:
                    // Auto width fits the container's own bounds into the scene width and then
                    // removes the spacings, because the local composition is placed inside them.
                    width = GetBounds(composition, graphics).Fit(composition.Scene.Width) - _spacings.Left - _spacings.Right;
                    break;
            }

            // Spacings wider than the scene would make the width negative, so it is clamped to 0.
            if (width < 0.0f)
            {
                width = 0.0f;
            }

            switch (_height.Type)
            {
                case HeightType.Fixed:
                    height = ((FixedHeight)_height).Value;
                    break;

                case HeightType.Relative:
                    {
                        var h = (RelativeHeight)_height;
                        // Relative height is taken from the space left in the parent, not from the
                        // full page, so the same percentage gives less height further down a page.
                        height = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
                        height *= h.Value / 100.0f;

                        if (h.Constraint != null)
                        {
                            height = h.Constraint.Apply(height);
                        }
                    }

                    break;

                case HeightType.Max:
                    height = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
                    break;

                case HeightType.Auto:
                    // Outside MasterFlush, Auto height is capped by the remaining space so
                    // children can report breaks. In MasterFlush it stays at the large default so
                    // everything is forced in.
                    if (mode != MeasureMode.MasterFlush)
                    {
                        height = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
                    }

                    break;
            }

            if (height < 0.0f)
            {
                height = 0.0f;
            }

            // The state survives between calls. A return of BreakBefore or ContentBreak leaves it
            // at FreshBreak, and the next call, normally on a new page, resumes from there. Create
            // always runs in the same call before Layout or Flush, which is why the local
            // composition is valid in those steps.
            while (_state != MeasureState.End)
            {
                switch (_state)
                {
                    case MeasureState.Start:
                        // Start and FreshBreak share the same routing and differ only in this
                        // flag. It records whether this pass follows a break the container itself
                        // reported.
                        _freshBreak = false;

                        switch (mode)
                        {
                            case MeasureMode.Normal:
                                _state = MeasureState.CheckOffset;
                                continue;

                            // In Flush mode a parent with no height left makes the container
                            // finish without placing anything and still return Ok.
                            case MeasureMode.Flush:
                                if (composition.ResidualHeight > 0.0f)
                                {
                                    _state = MeasureState.Create;
                                }
                                else
                                {
                                    _state = MeasureState.End;
                                }

                                continue;

                            case MeasureMode.MasterFlush:
                                _state = MeasureState.Create;
                                continue;
                        }

                        break;

                    case MeasureState.FreshBreak:
                        // Being on a fresh page lets Layout force a first child that would not fit
                        // even here, instead of breaking forever.
                        _freshBreak = true;

                        switch (mode)
                        {
                            case MeasureMode.Normal:
                                _state = MeasureState.CheckOffset;
                                continue;

                            case MeasureMode.Flush:
                                if (composition.ResidualHeight > 0.0f)
                                {
                                    _state = MeasureState.Create;
                                }
                                else
                                {
                                    _state = MeasureState.End;
                                }

                                continue;

                            case MeasureMode.MasterFlush:
                                _state = MeasureState.Create;
                                continue;
                        }

                        break;

                    case MeasureState.CheckOffset:
                        // Example: remaining height 30, spacings 5 and 5, fixed height 40 gives an
                        // offset of 50, which is more than 30, so the container asks to be moved
                        // to the next page whole. With Auto height only the spacings are checked.
                        var offset = _spacings.Top + _spacings.Bottom;

                        if (_height.Type != HeightType.Auto)
                        {
                            offset += height;
                        }

                        if (composition.ResidualHeight < offset)
                        {
                            _state = MeasureState.FreshBreak;
                            return MeasureResult.BreakBefore;
                        }

                        _state = MeasureState.Create;
                        continue;

                    case MeasureState.Create:
                        // The local composition sits below what the parent has already placed
                        // (ActiveHeight) and inside the left and top spacings; borders, paddings
                        // and background go with it for later drawing.
                        local = new Composition();
                        local.Parent = composition;
                        local.Left = composition.Scene.Left + _spacings.Left;
                        local.Top = composition.Scene.Top + composition.ActiveHeight + _spacings.Top;
                        local.Width = width;
                        local.Height = height;
                        local.Borders = _borders;
                        local.Spacings = _spacings;
                        local.Paddings = _paddings;
                        local.Background = _background;
                        local.ResetScene();

                        // Only Normal mode with Auto height lets children break across pages.
                        // Fixed, relative or max heights, and the flush modes, place all remaining
                        // children at once.
                        if (mode == MeasureMode.Normal && _height.Type == HeightType.Auto)
                        {
                            _state = MeasureState.Layout;
                        }
                        else
                        {
                            _state = MeasureState.Flush;
                        }

                        continue;

                    case MeasureState.Layout:
                        var contentBreak = false;
                        // A local copy so that only the first child laid out on a fresh page gets
                        // special treatment; the first child that fits clears it.
                        var freshBreak = _freshBreak;
                        var cpt = _marker;
                        var count = _content.Count;

                        while (!contentBreak && cpt < count)
                        {
                            var item = _content[cpt];
                            var result = item.Measure(local, graphics, MeasureMode.Normal);

                            if (result != MeasureResult.Ok)
                            {
                                // A child that asks to break before, even on a fresh page, can
                                // never fit, so it is forced in with Flush mode and skipped. If
                                // more children remain, the container breaks after it.
                                if (freshBreak && result == MeasureResult.BreakBefore)
                                {
                                    item.Measure(local, graphics, MeasureMode.Flush);
                                    cpt++;

                                    if (cpt < count)
                                    {
                                        contentBreak = true;
                                    }

                                    continue;
                                }

                                // If the very first child this pass asks to break before, nothing
                                // was placed, so the whole container breaks before and keeps
                                // _marker unchanged.
                                if (_marker == cpt && result == MeasureResult.BreakBefore)
                                {
                                    _state = MeasureState.FreshBreak;
                                    return MeasureResult.BreakBefore;
                                }

                                // A page break result means the child is finished, so the next
                                // pass starts after it. Any other non-Ok result keeps cpt on that
                                // child so it can resume its own split.
                                if (result == MeasureResult.PageBreak)
                                {
                                    cpt++;
                                }

                                // Any non-Ok result ends this pass; the children after it wait for
                                // the next page.
                                contentBreak = true;
                            }
                            else
                            {
                                cpt++;
                                freshBreak = false;
                            }
                        }

                        // Without conditions, whatever fit is committed even when the content was
                        // cut short.
                        if (_conditions.Count == 0)
                        {
                            var empty = local.Content.Count == 0;

                            if (!empty)
                            {
                                composition.Content.Add(local);

                                // Removing the unused remaining height makes the local composition
                                // only as tall as its content, so ActiveHeight below advances by
                                // the real height.
                                if (local.ResidualHeight > 0.0f)
                                {
                                    local.Height -= local.ResidualHeight;
                                    local.ResetScene();
                                }

                                // The parent's used height grows by the content height plus the
                                // top and bottom spacings, which reserves the container's outer
                                // margin on the page.
                                composition.ActiveHeight += local.Height + _spacings.Top + _spacings.Bottom;

                                // Alignment runs after the height is trimmed, so vertical
                                // alignment works within the final box.
                                Composition.AlignHorizontal(local, _alignment, Layout.Vertical);
                                Composition.AlignVertical(local, _alignment, Layout.Vertical);
                            }

                            // An empty pass still records cpt, so a PageBreak child consumed alone
                            // is not repeated.
                            _marker = cpt;

                            // ContentBreak tells the caller that part of the container was placed
                            // and the rest continues on the next page.
                            if (contentBreak)
                            {
                                _state = MeasureState.FreshBreak;
                                return MeasureResult.ContentBreak;
                            }
                        }
                        else
                        {
                            // With conditions, content is committed only if all of it fit; on a
                            // break nothing is added and _marker stays put.
                            if (!contentBreak)
                            {
                                var empty = local.Content.Count == 0;

                                if (!empty)
                                {
                                    composition.Content.Add(local);

                                    if (local.ResidualHeight > 0.0f)
                                    {
                                        local.Height -= local.ResidualHeight;
                                        local.ResetScene();
                                    }

                                    composition.ActiveHeight += local.Height + _spacings.Top + _spacings.Bottom;

                                    Composition.AlignHorizontal(local, _alignment, Layout.Vertical);
                                    Composition.AlignVertical(local, _alignment, Layout.Vertical);
                                }

                                _marker = cpt;
                            }

                            foreach (var condition in _conditions)
                            {
                                // Fit conditions turn on when everything fit, and the others turn
                                // on when content broke. Example: a break makes contentBreak true,
                                // so only conditions with Fit false are activated. Either way
                                // Measure then returns Ok.
                                if (condition.Fit != contentBreak)
                                {
                                    condition.Active = true;
                                }
                            }
                        }

                        _state = MeasureState.End;
                        continue;

                    case MeasureState.Flush:
                        // Flush places every remaining child in MasterFlush mode regardless of the
                        // height left, and ignores their results.
                        var i = _marker;
                        var total = _content.Count;

                        while (i < total)
                        {
                            var item = _content[i];
                            item.Measure(local, graphics, MeasureMode.MasterFlush);
                            i++;
                        }

                        // Unlike Layout, the local composition is added even when it received no
                        // content.
                        composition.Content.Add(local);

                        // Fixed, relative and max heights keep their full size; only Auto height
                        // is trimmed to its content.
                        if (_height.Type == HeightType.Auto && local.ResidualHeight > 0.0f)
                        {
                            local.Height -= local.ResidualHeight;
                            local.ResetScene();
                        }

                        composition.ActiveHeight += local.Height + _spacings.Top + _spacings.Bottom;

                        Composition.AlignHorizontal(local, _alignment, Layout.Vertical);
                        Composition.AlignVertical(local, _alignment, Layout.Vertical);

                        _marker = i;

                        // A flush counts as everything fitting, so only Fit conditions are
                        // activated.
                        foreach (var condition in _conditions)
                        {
                            if (condition.Fit)
                            {
                                condition.Active = true;
                            }
                        }

                        _state = MeasureState.End;
                        continue;
                }
            }

            return MeasureResult.Ok;
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public override void Reset()
        {
            // Reset clears conditions, resets every child and moves _marker back to the first
            // child, then defers to the base reset, so a fresh layout run starts from the
            // beginning.
            foreach (var item in _conditions)
            {
                item.Active = false;
            }

            foreach (var item in _content)
            {
                item.Reset();
            }

            _marker = 0;
            base.Reset();
        }

        /// <summary>
        /// Processes the specified visitor.
        /// </summary>
        /// <param name="visitor">A object of class.</param>
        public override void Process(Visitor visitor)
        {
            // The visitor sees the container before its children and gets Exit after all of them,
            // in content order.
            visitor.Process(this);

            foreach (var item in _content)
            {
                item.Process(visitor);
            }

            visitor.Exit(this);
        }
    }
}
