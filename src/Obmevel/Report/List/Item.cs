/*
 * Represents one entry of a list: an ordered collection of child elements plus the logic that lays
 * them out into the parent list's composition, possibly over several calls when the content does
 * not fit. The Add methods append new elements, all bound to the same report, in call order.
 * Measure runs a state machine over those children, remembering in _marker which child the next
 * portion starts from and in _showBullet whether the bullet has been placed yet; Reset rewinds
 * both so the item can be measured again from the start. GetBounds and Process walk the same
 * children for width calculation and visiting.
 */
using System;

using Obmevel.Graphics;
using Obmevel.Report.Band;
using Obmevel.Report.Flow;
using Obmevel.Report.Grid;
using Obmevel.Report.Index;
using Obmevel.Report.Projection;
using Obmevel.Report.Projection.List;
using Obmevel.Report.QuickList;
using Obmevel.Report.QuickTable;
using Obmevel.Report.QuickText;
using Obmevel.Report.Table;
using Obmevel.Report.TOC;
using Obmevel.Report.Text;
using Obmevel.Report.Tree;

namespace Obmevel.Report.List
{
    internal class Item : Element, IItem
    {
        #region Private fields

        // Параметры элемента списка
        private List _list;                     // Список, содержащий элемент
        private ElementCollection _content;     // Содержимое элемента
        private bool _keepSolid;                // нельзя разбивать на части при переносе
        private bool _keepWithNext;             // нельзя отделять следующий элемент или его часть при разбиении
        private int _index;                     // индекс элемента в списке

        // Рабочие атрибуты
        private bool _showBullet;               // выводить маркер в компоновке
        private int _marker;                    // индекс контейнера содержимого, который выводит очередную компоновку

        #endregion

        #region Construction
        public Item(Report report, List list)
            : base(report)
        {
            _list = list;
            _content = new ElementCollection();
            // The bullet stays pending until the first non-empty part of the item is added to a
            // composition.
            _showBullet = true;
        }
        #endregion

        #region Properties
        public override ElementType Type
        {
            get { return ElementType.ListItem; }
        }

        public List List
        {
            get { return _list; }
        }

        public ElementCollection Content
        {
            get { return _content; }
        }

        public bool KeepSolid
        {
            get { return _keepSolid; }
            set { _keepSolid = value; }
        }

        public bool KeepWithNext
        {
            get { return _keepWithNext; }
            set { _keepWithNext = value; }
        }

        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Every Add method creates its element with this item's report, appends it at the end of
        /// the content and returns it; the null checks here and below throw before anything is
        /// added.
        /// </summary>
        public IQuickText AddQuickText(string text)
        {
            if (text == null)
                throw new ArgumentNullException("text");

            QuickText.QuickText e = new QuickText.QuickText(_report, text);
            _content.Add(e);
            return e;
        }

        public IQuickImage AddQuickImage(Obmevel.Graphics.Image image)
        {
            if (image == null)
                throw new ArgumentNullException("image");

            QuickImage e = new QuickImage(_report, image);
            _content.Add(e);
            return e;
        }

        public IQuickList AddQuickList()
        {
            QuickList.QuickList e = new QuickList.QuickList(_report);
            _content.Add(e);
            return e;
        }

        public IQuickTable AddQuickTable()
        {
            QuickTable.QuickTable e = new QuickTable.QuickTable(_report);
            _content.Add(e);
            return e;
        }

        public IText AddText()
        {
            Text.Text e = new Text.Text(_report);
            _content.Add(e);
            return e;
        }

        public IImage AddImage(Obmevel.Graphics.Image image)
        {
            if (image == null)
                throw new ArgumentNullException("image");

            Image e = new Image(_report, image);
            _content.Add(e);
            return e;
        }

        public IMetafile AddMetafile(Obmevel.Graphics.Metafile metafile)
        {
            if (metafile == null)
                throw new ArgumentNullException("metafile");

            Metafile e = new Metafile(_report, metafile);
            _content.Add(e);
            return e;
        }

        public IRule AddRule()
        {
            Rule e = new Rule(_report);
            _content.Add(e);
            return e;
        }

        public IGap AddGap()
        {
            Gap e = new Gap(_report);
            _content.Add(e);
            return e;
        }

        public IGroup AddGroup()
        {
            Group e = new Group(_report);
            _content.Add(e);
            return e;
        }

        public IChain AddChain()
        {
            Chain e = new Chain(_report);
            _content.Add(e);
            return e;
        }

        public IBand AddBand()
        {
            Band.Band e = new Band.Band(_report);
            _content.Add(e);
            return e;
        }

        public ITable AddTable()
        {
            Table.Table e = new Table.Table(_report);
            _content.Add(e);
            return e;
        }

        public IGrid AddGrid()
        {
            Grid.Grid e = new Grid.Grid(_report);
            _content.Add(e);
            return e;
        }

        public IFlow AddFlow()
        {
            Flow.Flow e = new Flow.Flow(_report);
            _content.Add(e);
            return e;
        }

        public IList AddList()
        {
            List e = new List(_report);
            _content.Add(e);
            return e;
        }

        public ITree AddTree()
        {
            Tree.Tree e = new Tree.Tree(_report);
            _content.Add(e);
            return e;
        }

        public ISite AddSite()
        {
            Site e = new Site(_report);
            _content.Add(e);
            return e;
        }

        public ICanvas AddCanvas()
        {
            Canvas e = new Canvas(_report);
            _content.Add(e);
            return e;
        }

        public IRotator AddRotator()
        {
            Rotator e = new Rotator(_report);
            _content.Add(e);
            return e;
        }

        public IContainer AddContainer(string name)
        {
            if (name == null)
                throw new ArgumentNullException("name");

            Container e = new Container(_report, name);
            _content.Add(e);
            return e;
        }

        /// <summary>
        /// The cast requires a Container created by this library, so any other IContainer
        /// implementation throws InvalidCastException. The condition is registered with its
        /// container before it is appended here, so both refer to the same object.
        /// </summary>
        public ICondition AddCondition(IContainer container, bool fit)
        {
            if (container == null)
                throw new ArgumentNullException("container");

            Container c = (Container)container;

            Condition e = new Condition(_report, c, fit);
            c.Conditions.Add(e);

            _content.Add(e);
            return e;
        }

        public IStretcher AddStretcher()
        {
            Stretcher e = new Stretcher(_report);
            _content.Add(e);
            return e;
        }

        public void AddDummy()
        {
            _content.Add(new Dummy(_report));
        }

        public void AddPageBreak()
        {
            _content.Add(new PageBreak(_report));
        }

        /// <summary>
        /// Only the first table of contents in the report is placed: if the report already has one,
        /// the new object is returned but neither added to this item's content nor registered with
        /// the report.
        /// </summary>
        public ITOC AddTOC()
        {
            TOC.TOC e = new TOC.TOC(_report);
            if (_report.TOC == null)
            {
                _content.Add(e);
                _report.TOC = e;
            }
            return e;
        }

        /// <summary>
        /// Same rule as AddTOC, applied to the report's single index.
        /// </summary>
        public IIndex AddIndex()
        {
            Index.Index e = new Index.Index(_report);
            if (_report.Index == null)
            {
                _content.Add(e);
                _report.Index = e;
            }
            return e;
        }
        #endregion

        #region Composition
        /// <summary>
        /// Takes the largest minimum and the largest maximum over all children, starting from zero;
        /// for example children with bounds (20, 80) and (50, 60) give (50, 80), and an item with
        /// no content gives (0, 0). The bullet indent is not added here.
        /// </summary>
        public override Bounds GetBounds(Projection.Composition composition, IGraphics graphics)
        {
            float min = 0f;
            float max = 0f;

            foreach (Element element in _content)
            {
                Bounds bounds = element.GetBounds(composition, graphics);
                if (min < bounds.Min)
                    min = bounds.Min;
                if (max < bounds.Max)
                    max = bounds.Max;
            }

            return new Bounds(min, max);
        }
        #endregion
        #region Measure
        /// <summary>
        /// Lays out the next portion of the content and reports the outcome: Ok when everything
        /// remaining was placed, BreakBefore when nothing was placed and the item should be tried
        /// on a fresh area, ContentBreak when some children were placed and the rest waits. The
        /// inherited state, the fresh-break flag and _marker persist between calls, so the next
        /// call resumes where this one stopped.
        /// </summary>
        public override MeasureResult Measure(Projection.Composition composition, IGraphics graphics, MeasureMode mode)
        {
            #region Declarations
            ItemComposition ic = null;
            #endregion
            #region Automaton diagram
            // Each case either sets the next state and continues the loop or returns; falling out
            // of the switch ends the loop with Ok, which is what End does, so a finished item
            // returns Ok without adding anything until Reset.
            for (;;)
            {
                switch (_state)
                {
                    // Конечное состояние машины
                    case MeasureState.End:
                        break;
                    // Начальное состояние машины
                    case MeasureState.Start:
                        // Start and FreshBreak route identically; they differ only in whether the
                        // coming layout is marked as running on an area the item was just moved
                        // to.
                        _freshBreak = false;

                        // Нормальная компоновка
                        switch (mode)
                        {
                            case MeasureMode.Normal:
                                _state = MeasureState.CheckOffset;
                                continue;
                            // Нормальный или принудительный вывод
                            case MeasureMode.Flush:
                            case MeasureMode.MasterFlush:
                                _state = MeasureState.Create;
                                continue;
                        }
                        break;
                    // Состояние чистого начала
                    case MeasureState.FreshBreak:
                        _freshBreak = true;

                        // Нормальная компоновка
                        switch (mode)
                        {
                            case MeasureMode.Normal:
                                _state = MeasureState.CheckOffset;
                                continue;
                            // Нормальный или принудительный вывод
                            case MeasureMode.Flush:
                            case MeasureMode.MasterFlush:
                                _state = MeasureState.Create;
                                continue;
                        }
                        break;
                    // Проверка наличия свободного места
                    case MeasureState.CheckOffset:
                        // Only a negative residual height sends the item away; zero still lets
                        // layout start so the children decide.
                        if (composition.ResidualHeight < 0)
                        {
                            _state = MeasureState.FreshBreak;
                            return MeasureResult.BreakBefore;
                        }

                        _state = MeasureState.Create;
                        continue;
                    // Создание композиции
                    case MeasureState.Create:
                        // The item's composition starts at the parent's current write position and
                        // may use the whole remaining width and height; it is trimmed to the used
                        // height after layout.
                        ic = new ItemComposition(this);
                        ic.Parent = composition;
                        ic.Left = composition.Scene.Left;
                        ic.Top = composition.Scene.Top + composition.ActiveHeight;
                        ic.Width = composition.Scene.Width;
                        ic.Height = composition.ResidualHeight;
                        ic.ResetScene();

                        // Flush and MasterFlush skip the break logic and place every remaining
                        // child.
                        if (mode == MeasureMode.Normal)
                            _state = MeasureState.Layout;
                        else
                            _state = MeasureState.Flush;
                        continue;
                    // Компоновка
                    case MeasureState.Layout:
                        {
                            #region Compute measure values
                            bool breaked = false;
                            int index = _marker;
                            int count = _content.Count;
                            #endregion
                            #region Keep solid
                            if (_keepSolid)
                            {
                                while (!breaked && index < count)
                                {
                                    Element element = _content[index];
                                    MeasureResult result = element.Measure(ic, graphics, MeasureMode.Normal);

                                    if (result == MeasureResult.BreakBefore || result == MeasureResult.ContentBreak)
                                    {
                                        // On an area that was not fresh, every child measured in
                                        // this call is reset and the whole item asks to move, so
                                        // it can start again as one piece on the next area.
                                        if (!_freshBreak)
                                        {
                                            for (int n = _marker; n <= index; n++)
                                            {
                                                element = _content[n];
                                                element.Reset();
                                            }

                                            _state = MeasureState.FreshBreak;
                                            return MeasureResult.BreakBefore;
                                        }

                                        // Even a fresh area cannot hold the first child of this
                                        // portion, so a move is reported again.
                                        if (_marker == index && result == MeasureResult.BreakBefore)
                                        {
                                            _state = MeasureState.FreshBreak;
                                            return MeasureResult.BreakBefore;
                                        }

                                        // On a fresh area a break after at least one child, or a
                                        // content break inside a child, keeps what fits; index is
                                        // not advanced, so the breaking child is resumed next
                                        // time.
                                        breaked = true;
                                    }
                                    else if (result == MeasureResult.Ok || result == MeasureResult.PageBreak)
                                        index++;
                                }
                            }
                            #endregion
                            #region Simple break
                            else
                            {
                                // fresh stays true until a child lays out Ok, so only children at
                                // the very top of a fresh area get forced placement.
                                bool fresh = _freshBreak;
                                while (!breaked && index < count)
                                {
                                    Element element = _content[index];
                                    MeasureResult result = element.Measure(ic, graphics, MeasureMode.Normal);

                                    if (result != MeasureResult.Ok)
                                    {
                                        // A child that does not fit even at the top of a fresh
                                        // area is forced out with Flush so layout cannot stall;
                                        // the portion then ends only if more children follow.
                                        if (fresh && result == MeasureResult.BreakBefore)
                                        {
                                            element.Measure(ic, graphics, MeasureMode.Flush);
                                            index++;
                                            if (index < count)
                                                breaked = true;
                                        }
                                        else
                                        {
                                            // On a non-fresh area, if the first child of this
                                            // portion does not fit at all, the whole remaining
                                            // item is moved to the next area.
                                            if (_marker == index && result == MeasureResult.BreakBefore)
                                            {
                                                _state = MeasureState.FreshBreak;
                                                return MeasureResult.BreakBefore;
                                            }

                                            // A page break counts as placed, so the next portion
                                            // starts after it; a content break leaves index on the
                                            // child so it continues next time.
                                            if (result == MeasureResult.PageBreak)
                                                index++;

                                            breaked = true;
                                        }
                                    }
                                    else
                                    {
                                        index++;
                                        fresh = false;
                                    }
                                }
                            }
                            #endregion

                            // A portion that placed nothing adds no composition. The bullet is
                            // flagged only on the first non-empty composition, so an item split
                            // over several areas shows it once. Trimming by ResidualHeight shrinks
                            // the composition to its content before the parent advances; for
                            // example a 300-high area with 180 residual ends 120 high and moves
                            // the parent down by 120.
                            if (ic.Content.Count > 0)
                            {
                                composition.Content.Add(ic);
                                if (_showBullet && !ic.Empty)
                                {
                                    ic.ShowBullet = true;
                                    _showBullet = false;
                                }
                                if (ic.ResidualHeight > 0)
                                    ic.Height -= ic.ResidualHeight;
                                composition.ActiveHeight += ic.Height;
                            }

                            _marker = index;

                            if (breaked)
                            {
                                // After a content break the next call starts in FreshBreak, since
                                // the rest goes onto a new area.
                                _state = MeasureState.FreshBreak;
                                return MeasureResult.ContentBreak;
                            }

                            _state = MeasureState.End;
                            continue;
                        }
                    // Компоновка с принудительным выводом
                    case MeasureState.Flush:
                        {
                            #region Compute measure values
                            // Places all remaining children in MasterFlush mode regardless of
                            // space, and adds the composition even when it holds no content.
                            int index = _marker;
                            int count = _content.Count;
                            #endregion
                            #region Simple flush
                            while (index < count)
                            {
                                Element element = _content[index];
                                element.Measure(ic, graphics, MeasureMode.MasterFlush);
                                index++;
                            }
                            #endregion

                            composition.Content.Add(ic);
                            if (_showBullet && !ic.Empty)
                            {
                                ic.ShowBullet = true;
                                _showBullet = false;
                            }
                            if (ic.ResidualHeight > 0)
                                ic.Height -= ic.ResidualHeight;
                            composition.ActiveHeight += ic.Height;

                            _marker = index;
                            _state = MeasureState.End;
                            continue;
                        }
                }
                break;
            }
            #endregion

            return MeasureResult.Ok;
        }

        /// <summary>
        /// Rewinds the item for a new pass: every child is reset, the bullet becomes pending again
        /// and layout restarts from the first child, after which the base class's reset runs.
        /// </summary>
        public override void Reset()
        {
            foreach (Element element in _content)
            {
                element.Reset();
            }

            _showBullet = true;
            _marker = 0;
            base.Reset();
        }
        #endregion

        /// <summary>
        /// Visits the item before its children and calls Exit after them, so a visitor sees the
        /// content nested inside the item.
        /// </summary>
        public override void Process(Visitor visitor)
        {
            visitor.Process(this);

            foreach (Element element in _content)
            {
                element.Process(visitor);
            }

            visitor.Exit(this);
        }
    }
}
