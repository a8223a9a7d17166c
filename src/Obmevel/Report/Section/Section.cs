/*
 * Models one section of a report: page setup, per-page headers, footers, stationeries and
 * decorations, and an ordered content list that each Add method appends a new element to. Measure
 * lays that content out into a projection. It opens a new page at each Page element, after such an
 * element, and whenever an element does not fit. The private static AddPage builds each projection
 * page, places its stationery, header, footer and decorations, and returns the inner area that
 * content is measured into. Measure numbers pages and lines starting from FirstPageNumber and
 * FirstLineNumber and leaves the final values in LastPageNumber and LastLineNumber. Process walks
 * the whole tree with a visitor.
 */
namespace Obmevel.Report.Section {
    using System;
    using System.Collections.Generic;
    using Obmevel.Report;
    /// <summary>
    /// Every setting with a null-checking setter starts non-null in the constructor, so Measure and
    /// AddPage read it without checks; PageNumbering and LineNumbering start null, and a null
    /// LineNumbering turns line numbering off in Measure.
    /// </summary>
    internal class Section : ISection {
        private Report _report;
        /// <summary>
        /// When true, AddPage uses the right spacing as the left offset on pages at an odd
        /// pageIndex (the second, fourth and so on), so facing pages mirror their margins.
        /// </summary>
        private bool _flip;
        private PageSize _pageSize;
        private PageOrientation _pageOrientation;
        private ContentAlignment _pageAlignment;
        private Borders _pageBorders;
        private Spacings _pageSpacings;
        private Paddings _pagePaddings;
        private Background _pageBackground;
        private PageNumbering _pageNumbering;
        private LineNumbering _lineNumbering;
        private HeaderCollection _headers;
        private FooterCollection _footers;
        private StationeryCollection _stationeries;
        private DecorationCollection _decorations;
        private ElementCollection _content;
        /// <summary>
        /// The first numbers are inputs read by Measure; the last numbers are recomputed by it, and
        /// each projection page is stamped with the LastPageNumber current at the moment it is
        /// built.
        /// </summary>
        private int _firstPageNumber;
        private int _lastPageNumber;
        private int _firstLineNumber;
        private int _lastLineNumber;
        /// <summary>
        /// The report is stored as given and passed to every element the Add methods create; the
        /// defaults are a Letter-sized portrait page with freshly built alignment, borders,
        /// spacings, paddings and background.
        /// </summary>
        public Section(Report report) {
            _report = report;
            _pageSize = PageSizes.Letter;
            _pageOrientation = PageOrientation.Portrait;
            _pageAlignment = new ContentAlignment();
            _pageBorders = new Borders();
            _pageSpacings = new Spacings();
            _pagePaddings = new Paddings();
            _pageBackground = new Background();
            _headers = new HeaderCollection();
            _footers = new FooterCollection();
            _stationeries = new StationeryCollection();
            _decorations = new DecorationCollection();
            _content = new ElementCollection();
        }
        public Report Report {
            get {
                return _report;
            }
        }
        public bool Flip {
            get {
                return _flip;
            }
            set {
                _flip = value;
            }
        }
        /// <summary>
        /// Width and height are read as for portrait; AddPage swaps them when PageOrientation is
        /// Landscape, and it does this for explicit Page elements too.
        /// </summary>
        public PageSize PageSize {
            get {
                return _pageSize;
            }
            set {
                if (value == null)
                    throw new ArgumentNullException();
                _pageSize = value;
            }
        }
        public PageOrientation PageOrientation {
            get {
                return _pageOrientation;
            }
            set {
                _pageOrientation = value;
            }
        }
        public ContentAlignment PageAlignment {
            get {
                return _pageAlignment;
            }
            set {
                if (value == null)
                    throw new ArgumentNullException();
                _pageAlignment = value;
            }
        }
        public Borders PageBorders {
            get {
                return _pageBorders;
            }
            set {
                if (value == null)
                    throw new ArgumentNullException();
                _pageBorders = value;
            }
        }
        public Spacings PageSpacings {
            get {
                return _pageSpacings;
            }
            set {
                if (value == null)
                    throw new ArgumentNullException();
                _pageSpacings = value;
            }
        }
        public Paddings PagePaddings {
            get {
                return _pagePaddings;
            }
            set {
                if (value == null)
                    throw new ArgumentNullException();
                _pagePaddings = value;
            }
        }
        public Background PageBackground {
            get {
                return _pageBackground;
            }
            set {
                if (value == null)
                    throw new ArgumentNullException();
                _pageBackground = value;
            }
        }
        /// <summary>
        /// Unlike the page settings above, this has no null check and starts null; Measure does not
        /// read it.
        /// </summary>
        public PageNumbering PageNumbering {
            get {
                return _pageNumbering;
            }
            set {
                _pageNumbering = value;
            }
        }
        /// <summary>
        /// Starts null; when set, Measure gives each Text element its own line numbering,
        /// continuing the count from the previous Text and copying these offsets and this style.
        /// </summary>
        public LineNumbering LineNumbering {
            get {
                return _lineNumbering;
            }
            set {
                _lineNumbering = value;
            }
        }
        public HeaderCollection Headers {
            get {
                return _headers;
            }
        }
        public FooterCollection Footers {
            get {
                return _footers;
            }
        }
        public StationeryCollection Stationeries {
            get {
                return _stationeries;
            }
        }
        public DecorationCollection Decorations {
            get {
                return _decorations;
            }
        }
        public ElementCollection Content {
            get {
                return _content;
            }
        }
        public int FirstPageNumber {
            get {
                return _firstPageNumber;
            }
            set {
                _firstPageNumber = value;
            }
        }
        public int LastPageNumber {
            get {
                return _lastPageNumber;
            }
            set {
                _lastPageNumber = value;
            }
        }
        public int FirstLineNumber {
            get {
                return _firstLineNumber;
            }
            set {
                _firstLineNumber = value;
            }
        }
        public int LastLineNumber {
            get {
                return _lastLineNumber;
            }
            set {
                _lastLineNumber = value;
            }
        }
        /// <summary>
        /// The string setters replace the value with the result of each type's Parse; whether null
        /// or malformed input is rejected is up to Parse.
        /// </summary>
        public void SetPageAlignment(string value) {
            _pageAlignment = ContentAlignment.Parse(value);
        }
        public void SetPageBorders(string value) {
            _pageBorders = Borders.Parse(value);
        }
        public void SetPageSpacings(string value) {
            _pageSpacings = Spacings.Parse(value);
        }
        public void SetPagePaddings(string value) {
            _pagePaddings = Paddings.Parse(value);
        }
        public void SetPageBackground(string value) {
            _pageBackground = Background.Parse(value);
        }
        /// <summary>
        /// Headers are picked by page position: in Measure the header at index n goes on the
        /// section's page n, and one with Repeat set is queued again for later pages (see the
        /// static AddPage). Footers and stationeries follow the same rule.
        /// </summary>
        public IHeader AddHeader() {
            Header header = new Header(_report);
            _headers.Add(header);
            return header;
        }
        public IFooter AddFooter() {
            Footer footer = new Footer(_report);
            _footers.Add(footer);
            return footer;
        }
        public IStationery AddStationery() {
            Stationery stationery = new Stationery(_report);
            _stationeries.Add(stationery);
            return stationery;
        }
        public IDecoration AddDecoration() {
            Decoration decoration = new Decoration(_report);
            _decorations.Add(decoration);
            return decoration;
        }
        /// <summary>
        /// Appends an explicit Page element with the default size; Measure gives it a projection
        /// page of its own, and it takes the section's current borders, spacings, paddings and
        /// background.
        /// </summary>
        public IPage AddPage() {
            return AddPage(_pageSize.Width, _pageSize.Height);
        }
        public IPage AddPage(PageSize size) {
            if (size == null)
                throw new ArgumentNullException("size");
            return AddPage(size.Width, size.Height);
        }
        /// <summary>
        /// Zero width or height is accepted; only negative values throw.
        /// </summary>
        public IPage AddPage(float width, float height) {
            if (width < 0.0f)
                throw new ArgumentOutOfRangeException ("width", "[0.0, ...]");
            if (height < 0.0f)
                throw new ArgumentOutOfRangeException ("height", "[0.0, ...]");
            Page page = new Page(_report);
            page.Width = width;
            page.Height = height;
            page.Borders = _pageBorders;
            page.Spacings = _pageSpacings;
            page.Paddings = _pagePaddings;
            page.Background = _pageBackground;
            _content.Add(page);
            return page;
        }
        public Obmevel.Report.Segment.ISegment AddSegment(){
           Obmevel.Report.Segment.Segment segment = new Obmevel.Report.Segment.Segment(_report);
            _content.Add(segment);
            return segment;
        }
        public Obmevel.Report.QuickText.IQuickText AddQuickText(string text) {
            if (text == null)
                throw new ArgumentNullException("text");
            Obmevel.Report.QuickText.QuickText quickText = new Obmevel.Report.QuickText.QuickText(_report, text);
            _content.Add(quickText);
            return quickText;
        }
        public IQuickImage AddQuickImage(Obmevel.Graphics.Image image) {
            if (image == null)
                throw new ArgumentNullException("image");
            QuickImage quickImage = new QuickImage(_report, image);
            _content.Add(quickImage);
            return quickImage;
        }
        public Obmevel.Report.QuickList.IQuickList AddQuickList() {
            Obmevel.Report.QuickList.QuickList quickList = new Obmevel.Report.QuickList.QuickList(_report);
            _content.Add(quickList);
            return quickList;
        }
        public Obmevel.Report.QuickTable.IQuickTable AddQuickTable() {
            Obmevel.Report.QuickTable.QuickTable quickTable = new Obmevel.Report.QuickTable.QuickTable(_report);
            _content.Add(quickTable);
            return quickTable;
        }
        public Obmevel.Report.Text.IText AddText() {
            Obmevel.Report.Text.Text text = new Obmevel.Report.Text.Text(_report);
            _content.Add(text);
            return text;
        }
        public IImage AddImage(Obmevel.Graphics.Image image) {
            if (image == null)
                throw new ArgumentNullException("image");
            Image element = new Image(_report, image);
            _content.Add(element);
            return element;
        }
        public IMetafile AddMetafile(Obmevel.Graphics.Metafile metafile) {
            if (metafile == null)
                throw new ArgumentNullException("metafile");
            Metafile element = new Metafile(_report, metafile);
            _content.Add(element);
            return element;
        }
        public IRule AddRule() {
            Rule rule = new Rule(_report);
            _content.Add(rule);
            return rule;
        }
        public IGap AddGap() {
            Gap gap = new Gap(_report);
            _content.Add(gap);
            return gap;
        }
        public IGroup AddGroup() {
            Group group = new Group(_report);
            _content.Add(group);
            return group;
        }
        public IChain AddChain() {
            Chain chain = new Chain(_report);
            _content.Add(chain);
            return chain;
        }
        public Obmevel.Report.Band.IBand AddBand() {
            Obmevel.Report.Band.Band band = new Obmevel.Report.Band.Band(_report);
            _content.Add(band);
            return band;
        }
        public Obmevel.Report.Table.ITable AddTable() {
            Obmevel.Report.Table.Table table = new Obmevel.Report.Table.Table(_report);
            _content.Add(table);
            return table;
        }
        public Obmevel.Report.Grid.IGrid AddGrid() {
            Obmevel.Report.Grid.Grid grid = new Obmevel.Report.Grid.Grid(_report);
            _content.Add(grid);
            return grid;
        }
        public Obmevel.Report.Flow.IFlow AddFlow() {
            Obmevel.Report.Flow.Flow flow = new Obmevel.Report.Flow.Flow(_report);
            _content.Add(flow);
            return flow;
        }
        public Obmevel.Report.List.IList AddList() {
            Obmevel.Report.List.List list = new Obmevel.Report.List.List(_report);
            _content.Add(list);
            return list;
        }
        public Obmevel.Report.Tree.ITree AddTree() {
            Obmevel.Report.Tree.Tree tree = new Obmevel.Report.Tree.Tree(_report);
            _content.Add(tree);
            return tree;
        }
        public ISite AddSite() {
            Site site = new Site(_report);
            _content.Add(site);
            return site;
        }
        public ICanvas AddCanvas() {
            Canvas canvas = new Canvas(_report);
            _content.Add(canvas);
            return canvas;
        }
        public IRotator AddRotator() {
            Rotator rotator = new Rotator(_report);
            _content.Add(rotator);
            return rotator;
        }
        public IContainer AddContainer(string name) {
            Container container = new Container(_report, name);
            _content.Add(container);
            return container;
        }
        /// <summary>
        /// The container is cast to the concrete Container class, so any other IContainer
        /// implementation throws InvalidCastException here; the new condition is registered with
        /// that container as well as appended to the content.
        /// </summary>
        public ICondition AddCondition(IContainer container, bool fit) {
            if (container == null)
                throw new ArgumentNullException("container");
            Container target = (Container)container;
            Condition condition = new Condition(_report, target, fit);
            target.Conditions.Add(condition);
            _content.Add(condition);
            return condition;
        }
        public IStretcher AddStretcher() {
            Stretcher stretcher = new Stretcher(_report);
            _content.Add(stretcher);
            return stretcher;
        }
        /// <summary>
        /// Breaks for MasterRange.All; the overload stores the range on a PageBreak element, which
        /// Measure handles like any other content element, by its measure result.
        /// </summary>
        public void AddPageBreak() {
            AddPageBreak(MasterRange.All);
        }
        public void AddPageBreak(MasterRange range) {
            PageBreak pageBreak = new PageBreak(_report);
            pageBreak.Range = range;
            _content.Add(pageBreak);
        }
        /// <summary>
        /// Only the first TOC of the report is appended to content and stored on the report; once
        /// the report has one, later calls return a new TOC that is added to neither.
        /// </summary>
        public Obmevel.Report.TOC.ITOC AddTOC() {
            Obmevel.Report.TOC.TOC toc = new Obmevel.Report.TOC.TOC(_report);
            if (_report.TOC == null) {
                _content.Add(toc);
                _report.TOC = toc;
            }
            return toc;
        }
        /// <summary>
        /// Follows the same once-per-report rule as AddTOC, using the report's Index.
        /// </summary>
        public Obmevel.Report.Index.IIndex AddIndex() {
            Obmevel.Report.Index.Index index = new Obmevel.Report.Index.Index(_report);
            if (_report.Index == null) {
                _content.Add(index);
                _report.Index = index;
            }
            return index;
        }
        /// <summary>
        /// Works through the content with an index that advances only when an element is finished,
        /// so an element that does not fit is measured again on the next page. The current page is
        /// the composition returned by AddPage; pageIndex counts pages within this section from 0
        /// and drives the choice of header, footer, stationery, decorations and flip.
        /// </summary>
        public void Measure(Obmevel.Report.Projection.Projection projection, Obmevel.Graphics.IGraphics graphics) {
            // Work on copies because AddPage appends repeating headers, footers and stationeries
            // to these lists; the section's own lists stay unchanged, so repeated Measure calls
            // start from the same lists.
            HeaderCollection headers = new HeaderCollection();
            foreach (Header header in _headers) {
                headers.Add(header);
            }
            FooterCollection footers = new FooterCollection();
            foreach (Footer footer in _footers) {
                footers.Add(footer);
            }
            StationeryCollection stationaries = new StationeryCollection();
            foreach (Stationery stationery in _stationeries) {
                stationaries.Add(stationery);
            }
            // first is true while the current page was opened by the section with its default
            // layout; only such pages get their content aligned by PageAlignment, just before the
            // next page replaces them or at the end.
            Obmevel.Report.Projection.Composition page = null;
            bool first = false;
            int pageIndex = 0;
            bool flush = true;
            // If the content begins with a Page element, no default page is opened here and that
            // element opens the first page itself; empty content still gets one default page.
            if (_content.Count > 0) {
                Element e = _content[0];
                if (e.Type == ElementType.Page)
                    flush = false;
            }
            // Example: with FirstPageNumber 5, a default first page gets number 5. If a Page
            // element comes first, the count drops to 4 here and that element raises it back to 5
            // before its page is built, so the first page is numbered 5 either way.
            _lastPageNumber = _firstPageNumber;
            _lastLineNumber = _firstLineNumber;
            if (flush) {
                page = AddPage(this, projection, graphics, headers, footers, stationaries, pageIndex, _pageSize.Width, _pageSize.Height, _pageBorders, _pageSpacings, _pagePaddings, _pageBackground, false);
                first = true;
                pageIndex++;
            }
            else
                _lastPageNumber--;
            // measureMode is the mode for the next Measure call; flash is true while the current
            // page holds no finished element; breaked is set after a Page element so the next
            // element starts on a new default page.
            MeasureMode measureMode = MeasureMode.Normal;
            bool flash = true;
            bool breaked = false;
            int elementIndex;
            int breakLineNumber = _firstLineNumber;
            int count = _content.Count;
            for (elementIndex = 0; elementIndex < count; ) {
                Element element = _content[elementIndex];
                // A Page element gets a projection page with its own size, borders, spacings,
                // paddings, background and blank flag, measures itself onto it in MasterFlush mode
                // and then forces a break, so no other content element shares that page.
                if (element.Type == ElementType.Page) {
                    Page pageElement = (Page)element;
                    _lastPageNumber++;
                    // Align the default page being left behind before it is replaced; pages from
                    // Page elements are never aligned.
                    if (first) {
                        Obmevel.Report.Projection.Composition.AlignHorizontal(page, _pageAlignment, Layout.Vertical);
                        Obmevel.Report.Projection.Composition.AlignVertical(page, _pageAlignment, Layout.Vertical);
                    }
                    page = AddPage(this, projection, graphics, headers, footers, stationaries, pageIndex, pageElement.Width, pageElement.Height, pageElement.Borders, pageElement.Spacings, pageElement.Paddings, pageElement.Background, pageElement.Blank);
                    first = false;
                    pageIndex++;
                    element.Measure(page, graphics, MeasureMode.MasterFlush);
                    breaked = true;
                    elementIndex++;
                    continue;
                }
                // First element after a Page element: open a new default page and treat it as
                // empty.
                if (breaked) {
                    _lastPageNumber++;
                    if (first) {
                        Obmevel.Report.Projection.Composition.AlignHorizontal(page, _pageAlignment, Layout.Vertical);
                        Obmevel.Report.Projection.Composition.AlignVertical(page, _pageAlignment, Layout.Vertical);
                    }
                    page = AddPage(this, projection, graphics, headers, footers, stationaries, pageIndex, _pageSize.Width, _pageSize.Height, _pageBorders, _pageSpacings, _pagePaddings, _pageBackground, false);
                    first = true;
                    pageIndex++;
                    breaked = false;
                    flash = true;
                }
                // A Text element gets a new line numbering before every attempt, starting at
                // breakLineNumber. That number only moves on once a Text measures Ok, so a retried
                // Text restarts from the same number.
                if (_lineNumbering != null) {
                    if (element.Type == ElementType.Text) {
                        Obmevel.Report.Text.Text text = (Obmevel.Report.Text.Text)element;
                        text.LineNumbering = new Obmevel.Report.Text.LineNumbering();
                        text.LineNumbering.First = breakLineNumber;
                        text.LineNumbering.OffsetX = _lineNumbering.OffsetX;
                        text.LineNumbering.OffsetY = _lineNumbering.OffsetY;
                        text.LineNumbering.Style = _lineNumbering.Style;
                    }
                }
                MeasureResult result = element.Measure(page, graphics, measureMode);
                if (result != MeasureResult.Ok) {
                    // PageBreak means the element itself is done, so the index moves past it
                    // before the page changes.
                    if (result == MeasureResult.PageBreak)
                        elementIndex++;
                    measureMode = MeasureMode.Normal;
                    // BreakBefore on a page where nothing has finished yet does not open a page:
                    // the same element is measured again on this page in Flush mode, and the page
                    // count stays the same.
                    if (flash && result == MeasureResult.BreakBefore)
                        measureMode = MeasureMode.Flush;
                    else {
                        // Every other case opens a new default page, after aligning the current
                        // one if it is a default page, and resets flash because the new page is
                        // empty; the loop then measures the same element, or the next one after a
                        // PageBreak, in Normal mode.
                        _lastPageNumber++;
                        if (first)
                        {
                            Obmevel.Report.Projection.Composition.AlignHorizontal(page, _pageAlignment, Layout.Vertical);
                            Obmevel.Report.Projection.Composition.AlignVertical(page, _pageAlignment, Layout.Vertical);
                        }
                        page = AddPage(this, projection, graphics, headers, footers, stationaries, pageIndex, _pageSize.Width, _pageSize.Height, _pageBorders, _pageSpacings, _pagePaddings, _pageBackground, false);
                        first = true;
                        pageIndex++;
                        flash = true;
                    }
                }
                else {
                    elementIndex++;
                    measureMode = MeasureMode.Normal;
                    flash = false;
                    if (_lineNumbering != null) {
                        if (element.Type == ElementType.Text) {
                            Obmevel.Report.Text.Text text = (Obmevel.Report.Text.Text)element;
                            breakLineNumber = text.LastLineNumber + 1;
                        }
                    }
                }
            }
            // Align the last page if it is a default page; a Page element's page is left as
            // measured.
            if (first) {
                Obmevel.Report.Projection.Composition.AlignHorizontal(page, _pageAlignment, Layout.Vertical);
                Obmevel.Report.Projection.Composition.AlignVertical(page, _pageAlignment, Layout.Vertical);
            }
            _lastLineNumber = breakLineNumber - 1;
        }
        /// <summary>
        /// Builds one projection page for Measure and returns its content area. The layers are,
        /// from the outside in: the page at full size; a composition inset by the spacings that
        /// holds stationery, header, footer, borders and background; and inside that the content
        /// composition, placed below the header, above the footer and inset by the paddings. A
        /// blank page gets no stationery, header, footer or decorations.
        /// </summary>
        private static Obmevel.Report.Projection.Composition AddPage(Section section, Obmevel.Report.Projection.Projection projection, Obmevel.Graphics.IGraphics graphics, HeaderCollection headers, FooterCollection footers, StationeryCollection stationeries, int pageIndex, float width, float height, Borders borders, Spacings spacings, Paddings paddings, Background background, bool blank) {
            // Sizes arrive in portrait terms; landscape swaps them, so 600 by 800 becomes 800 by
            // 600.
            if (section.PageOrientation == PageOrientation.Landscape) {
                float t = width;
                width = height;
                height = t;
            }
            Obmevel.Report.Projection.Page page = projection.AddPage(width, height);
            page.Section = section;
            page.RelativeIndex = pageIndex;
            // Measure has already advanced LastPageNumber for this page, so the page takes the
            // running number.
            page.Number = section.LastPageNumber;
            Obmevel.Report.Projection.Composition compositionPage = page.AddComposition();
            // Spacings act as the outer margins; from here on, width and height describe the area
            // inside them.
            width -= spacings.Left + spacings.Right;
            height -= spacings.Top + spacings.Bottom;
            // Example: with Flip on, left spacing 20 and right spacing 10, pageIndex 0 and 2 start
            // at 20 and pageIndex 1 and 3 start at 10.
            if (section.Flip && (pageIndex + 1) % 2 == 0)
                compositionPage.Left = spacings.Right;
            else
                compositionPage.Left = spacings.Left;
            compositionPage.Top = spacings.Top;
            compositionPage.Width = width;
            compositionPage.Height = height;
            compositionPage.ResetScene();
            // Items are picked by pageIndex from the working copy. A blank page skips the item at
            // its index entirely, so that item is neither placed nor queued again.
            Stationery stationery = null;
            if (!blank) {
                if (pageIndex < stationeries.Count) {
                    stationery = stationeries[pageIndex];
                    // Repeat appends the same item to the end of the copy so a later page index
                    // reaches it again. Example: with [A repeating, B not], page 0 takes A (list
                    // A,B,A), page 1 takes B, page 2 takes A (list A,B,A,A), and every later page
                    // takes A. A single repeating item covers every page.
                    if (stationery.Repeat)
                        stationeries.Add(stationery);
                    stationery.Reset();
                    stationery.Measure(compositionPage, graphics, MeasureMode.MasterFlush);
                }
            }
            Header header = null;
            if (!blank) {
                if (pageIndex < headers.Count) {
                    header = headers[pageIndex];
                    if (header.Repeat)
                        headers.Add(header);
                    // The header is measured into the top strip of the page composition, limited
                    // to its own height.
                    compositionPage.Scene.Height = header.Height;
                    header.Reset();
                    header.Measure(compositionPage, graphics, MeasureMode.MasterFlush);
                }
            }
            Footer footer = null;
            if (!blank) {
                if (pageIndex < footers.Count)
                {
                    footer = footers[pageIndex];
                    if (footer.Repeat)
                        footers.Add(footer);
                    compositionPage.ResetScene();
                    // Move the scene down to the bottom strip. Example: with scene height 750 and
                    // footer height 30, the top grows by 720 and the height becomes 30.
                    compositionPage.Scene.Top += compositionPage.Scene.Height - footer.Height;
                    compositionPage.Scene.Height = footer.Height;
                    footer.Reset();
                    footer.Measure(compositionPage, graphics, MeasureMode.MasterFlush);
                }
            }
            // Borders and background go on the spacing-inset composition, not on the content area.
            compositionPage.Borders = borders;
            compositionPage.Background = background;
            compositionPage.ResetScene();
            // Example: with an inner area of 570 by 750, header 40, footer 30 and paddings of 10
            // on every side, the content left and top grow by 10 and 50, the width becomes 550 and
            // the height 660.
            Obmevel.Report.Projection.Composition compositionContent = new Obmevel.Report.Projection.Composition();
            compositionContent.Parent = compositionPage;
            compositionContent.Width = width;
            compositionContent.Height = height;
            if (!blank && header != null) {
                compositionContent.Top += header.Height;
                compositionContent.Height -= header.Height;
            }
            if (!blank && footer != null)
                compositionContent.Height -= footer.Height;
            compositionContent.Left += paddings.Left;
            compositionContent.Top += paddings.Top;
            compositionContent.Width -= paddings.Left + paddings.Right;
            compositionContent.Height -= paddings.Top + paddings.Bottom;
            compositionContent.ResetScene();
            compositionPage.Content.Add(compositionContent);
            // Each decoration whose InRange accepts this pageIndex gets its own composition
            // covering the whole page, outside the spacings.
            if (!blank) {
                foreach (Decoration decoration in section.Decorations) {
                    if (decoration.InRange(pageIndex)) {
                        Obmevel.Report.Projection.Composition compositionDecoration = new Obmevel.Report.Projection.Composition();
                        compositionDecoration.Page = page;
                        // Rear decorations go to the front of page.Compositions and the others go
                        // to its end.
                        if (decoration.Rear)
                            page.Compositions.Insert(0, compositionDecoration);
                        else
                            page.Compositions.Add(compositionDecoration);
                        compositionDecoration.Width = page.Width;
                        compositionDecoration.Height = page.Height;
                        compositionDecoration.ResetScene();
                        decoration.Reset();
                        decoration.Measure(compositionDecoration, graphics, MeasureMode.MasterFlush);
                    }
                }
            }
            // Measure places elements into this content composition.
            return compositionContent;
        }
        /// <summary>
        /// Resets content elements only; AddPage resets headers, footers, stationeries and
        /// decorations each time it places one.
        /// </summary>
        public void Reset() {
            foreach (Element element in _content) {
                element.Reset();
            }
        }
        /// <summary>
        /// Visit order: the section, then headers, footers, stationeries, decorations and content
        /// elements, then Exit for the section.
        /// </summary>
        internal void Process(Visitor visitor) {
            visitor.Process(this);
            foreach (Header header in _headers) {
                header.Process(visitor);
            }
            foreach (Footer footer in _footers) {
                footer.Process(visitor);
            }
            foreach (Stationery stationery in _stationeries) {
                stationery.Process(visitor);
            }
            foreach (Decoration decoration in _decorations) {
                decoration.Process(visitor);
            }
            foreach (Element element in _content) {
                element.Process(visitor);
            }
            visitor.Exit(this);
        }
    }
}
