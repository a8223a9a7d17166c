/*
 * Lays out an ordered list of report elements one after another in a shared Composition, and can
 * resume that layout across several calls. The Add methods build each child against the same
 * report and append it. Measure then walks the list from a saved marker, using the inherited
 * _state and _freshBreak fields as a state machine that the caller re-enters after each
 * BreakBefore or ContentBreak result. Children measured together as a run are rolled back and
 * reset as a unit when a later one does not fit. Reset rewinds to the first child, and Process
 * visits the chain before and after its children.
 */
using System;
using Obmevel.Graphics;
using Obmevel.Report.Projection;
using Obmevel.Report.QuickText;
using Obmevel.Report.QuickList;
using Obmevel.Report.QuickTable;
using Obmevel.Report.Text;
using Obmevel.Report.Band;
using Obmevel.Report.Table;
using Obmevel.Report.Grid;
using Obmevel.Report.Flow;
using Obmevel.Report.List;
using Obmevel.Report.Tree;

namespace Obmevel.Report
{
    /// <summary>
    /// Children are measured straight into the caller's composition, so the chain adds no box of
    /// its own; composition.Mark and Rollback are what undo a partly placed run.
    /// </summary>
    internal class Chain: Element, IChain
    {
        /// <summary>
        /// Children in insertion order; Measure, Reset and Process all walk it front to back, and
        /// the Add methods only append.
        /// </summary>
        ElementCollection _content;

        /// <summary>
        /// Index of the first child not yet fully placed, kept between Measure calls so a resumed
        /// layout continues there; Layout stores where it stopped, Flush sets it to the child count
        /// and Reset sets it to 0.
        /// </summary>
        int _marker;

        public Chain(Report report): base(report) 
        {
            _content = new ElementCollection();
        }

        public override ElementType Type
        {
            get { return ElementType.Chain; }
        }

        public ElementCollection Content
        {
            get { return _content; }
        }

        /// <summary>
        /// Each Add method validates its required argument, creates the element for this chain's
        /// report, appends it after the existing children and returns it through its interface for
        /// the caller to configure; a null argument throws ArgumentNullException before anything is
        /// added.
        /// </summary>
        public IQuickText AddQuickText(string text)
        {
            if (text == null)
                throw new ArgumentNullException("text");
            QuickText.QuickText q = new QuickText.QuickText(_report, text);
            _content.Add(q);
            return q;
        }

        public IQuickImage AddQuickImage(Obmevel.Graphics.Image image)
        {
            if (image == null)
                throw new ArgumentNullException("image");
            QuickImage q = new QuickImage(_report, image);
            _content.Add(q);
            return q;
        }

        public IQuickList AddQuickList()
        {
            QuickList.QuickList q = new QuickList.QuickList(_report);
            _content.Add(q);
            return q;
        }

        public IQuickTable AddQuickTable()
        {
            Obmevel.Report.QuickTable.QuickTable q = new Obmevel.Report.QuickTable.QuickTable(_report);
            _content.Add(q);
            return q;
        }

        public IText AddText()
        {
            Text.Text t = new Text.Text(_report);
            _content.Add(t);
            return t;
        }

        public IImage AddImage(Obmevel.Graphics.Image image)
        {
            if (image == null)
                throw new ArgumentNullException("image");
            Image i = new Image(_report, image);
            _content.Add(i);
            return i;
        }

        public IMetafile AddMetafile(Obmevel.Graphics.Metafile metafile)
        {
            if (metafile == null)
                throw new ArgumentNullException("metafile");
            Metafile m = new Metafile(_report, metafile);
            _content.Add(m);
            return m;
        }

        public IRule AddRule()
        {
            Rule r = new Rule(_report);
            _content.Add(r);
            return r;
        }

        public IGap AddGap()
        {
            Gap g = new Gap(_report);
            _content.Add(g);
            return g;
        }

        public IGroup AddGroup()
        {
            Group g = new Group(_report);
            _content.Add(g);
            return g;
        }

        public IBand AddBand()
        {
            Band.Band b = new Band.Band(_report);
            _content.Add(b);
            return b;
        }

        public ITable AddTable()
        {
            Table.Table t = new Table.Table(_report);
            _content.Add(t);
            return t;
        }

        public IGrid AddGrid()
        {
            Grid.Grid g = new Grid.Grid(_report);
            _content.Add(g);
            return g;
        }

        public IFlow AddFlow()
        {
            Flow.Flow f = new Flow.Flow(_report);
            _content.Add(f);
            return f;
        }

        public IList AddList()
        {
            List.List l = new List.List(_report);
            _content.Add(l);
            return l;
        }

        public ITree AddTree()
        {
            Tree.Tree t = new Tree.Tree(_report);
            _content.Add(t);
            return t;
        }

        public ISite AddSite()
        {
            Site s = new Site(_report);
            _content.Add(s);
            return s;
        }

        public ICanvas AddCanvas()
        {
            Canvas c = new Canvas(_report);
            _content.Add(c);
            return c;
        }

        public IContainer AddContainer(string name)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            Container c = new Container(_report, name);
            _content.Add(c);
            return c;
        }

        /// <summary>
        /// The new condition is registered in the container's Conditions list and also appended
        /// here. The cast requires the concrete Container class, so any other IContainer
        /// implementation throws InvalidCastException.
        /// </summary>
        public ICondition AddCondition(IContainer container, bool fit)
        {
            if (container == null)
                throw new ArgumentNullException("container");
            Container c = (Container)container;
            Condition co = new Condition(_report, c, fit);
            c.Conditions.Add(co);
            _content.Add(co);
            return co;
        }

        public IStretcher AddStretcher()
        {
            Stretcher s = new Stretcher(_report);
            _content.Add(s);
            return s;
        }

        /// <summary>
        /// Only the first table of contents is kept: once _report.TOC is set, later calls still
        /// create and return a TOC, but it is neither appended nor registered, so this chain never
        /// measures or visits it.
        /// </summary>
        public TOC.ITOC AddTOC()
        {
            TOC.TOC t = new TOC.TOC(_report);
            if (_report.TOC == null)
            {
                _content.Add(t);
                _report.TOC = t;
            }
            return t;
        }

        /// <summary>
        /// Same first-one-wins rule as AddTOC, applied to _report.Index.
        /// </summary>
        public Index.IIndex AddIndex()
        {
            Index.Index i = new Index.Index(_report);
            if (_report.Index == null)
            {
                _content.Add(i);
                _report.Index = i;
            }
            return i;
        }

        /// <summary>
        /// Ok means every remaining child is placed. BreakBefore is passed up when the child at
        /// _marker reports BreakBefore outside a fresh break. ContentBreak means the call stopped
        /// partway; the next call resumes from _marker with _freshBreak set.
        /// </summary>
        public override MeasureResult Measure(Composition composition, IGraphics graphics, MeasureMode mode)
        {
            for (; ; )
            {
                switch (_state)
                {
                    // A first entry clears _freshBreak and picks the next state from the mode;
                    // FreshBreak below branches the same way but sets the flag.
                    case MeasureState.Start:
                        _freshBreak = false;
                        switch (mode)
                        {
                            case MeasureMode.Normal:
                                _state = MeasureState.Layout;
                                continue;
                            // Flush only forces out the remaining children while the composition
                            // has room; with ResidualHeight 0 or less the chain ends at once and
                            // _marker is left unchanged.
                            case MeasureMode.Flush:
                                if (composition.ResidualHeight > 0)
                                    _state = MeasureState.Flush;
                                else
                                    _state = MeasureState.End;
                                continue;
                            // MasterFlush forces the remaining children out whatever the residual
                            // height.
                            case MeasureMode.MasterFlush:
                                _state = MeasureState.Flush;
                                continue;

                        }
                        continue;
                    case MeasureState.FreshBreak:
                        _freshBreak = true;
                        switch (mode)
                        {
                            case MeasureMode.Normal:
                                _state = MeasureState.Layout;
                                continue;
                            case MeasureMode.Flush:
                                if (composition.ResidualHeight > 0)
                                    _state = MeasureState.Flush;
                                else
                                    _state = MeasureState.End;
                                continue;
                            case MeasureMode.MasterFlush:
                                _state = MeasureState.Flush;
                                continue;

                        }
                        continue;
                    case MeasureState.Layout:
                        bool contentBreak = false;
                        // Local copy of the fresh flag, cleared as soon as one child fits, so only
                        // the first child of a fresh start can be forced.
                        bool freshBreak = _freshBreak;
                        // Index where the current run began, or -1 when no run is open;
                        // composition.Mark saves the point that Rollback returns to.
                        int mark = -1;
                        int i = _marker;
                        int count = _content.Count;
                        while (!contentBreak && i < count)
                        {
                            Element e = _content[i];
                            // Outside a fresh break the run opens at the first child measured.
                            // After a fresh break it opens at the second, so the first child stays
                            // placed even if a later one fails.
                            if (!freshBreak && mark == -1)
                            {
                                mark = i;
                                composition.Mark();
                            }
                            MeasureResult r = e.Measure(composition, graphics, MeasureMode.Normal);
                            if (r != MeasureResult.Ok)
                                if (freshBreak && r == MeasureResult.BreakBefore)
                                {
                                    // A child that reports BreakBefore right after a fresh break
                                    // is re-measured in Flush mode so the chain still moves
                                    // forward; the loop then stops with ContentBreak if children
                                    // remain, or finishes if it was the last.
                                    e.Measure(composition, graphics, MeasureMode.Flush);
                                    mark = -1;
                                    if (++i < count)
                                        contentBreak = true;
                                }
                                else
                                {
                                    // When the child this call began with cannot start and this is
                                    // not a fresh break, the chain reports BreakBefore itself. It
                                    // returns before _marker is updated, so the next call begins
                                    // with that child in FreshBreak state.
                                    if (_marker == i && r == MeasureResult.BreakBefore)
                                    {
                                        _state = MeasureState.FreshBreak;
                                        return MeasureResult.BreakBefore;
                                    }
                                    // Example: from _marker 3, children 3 and 4 fit and child 5
                                    // returns ContentBreak. The composition is rolled back to the
                                    // mark taken at 3, children 3 to 5 are reset, and _marker
                                    // becomes 3, so all three are laid out again together. After a
                                    // fresh break the same failure would roll back only to 4.
                                    if (r == MeasureResult.BreakBefore || r == MeasureResult.ContentBreak)
                                    {
                                        if (mark >= 0)
                                        {
                                            composition.Rollback();
                                            for (int j = mark; j <= i; j++)
                                            {
                                                e = _content[j];
                                                e.Reset();
                                            }
                                            i = mark;
                                            mark = -1;
                                        }
                                    }
                                    else
                                        mark = -1;
                                    // A PageBreak result consumes that child so the next call
                                    // resumes after it; other failures leave i on the child to
                                    // retry.
                                    if (r == MeasureResult.PageBreak)
                                        i++;
                                    contentBreak = true;
                                }
                            else
                            {
                                i++;
                                freshBreak = false;
                            }
                        }
                        _marker = i;
                        // Leaving in FreshBreak state lets the next call force its first child.
                        if (contentBreak)
                        {
                            _state = MeasureState.FreshBreak;
                            return MeasureResult.ContentBreak;
                        }
                        _state = MeasureState.End;
                        continue;
                    // Forces every remaining child with MasterFlush, ignoring their results, and
                    // marks them all placed.
                    case MeasureState.Flush:
                        {
                            int i2 = _marker;
                            int count2 = _content.Count;
                            while (i2 < count2)
                            {
                                Element e = _content[i2];
                                e.Measure(composition, graphics, MeasureMode.MasterFlush);
                                i2++;
                            }
                            _marker = i2;
                        }
                        _state = MeasureState.End;
                        continue;
                    case MeasureState.End:
                        return MeasureResult.Ok;
                }
                break;
            }
            return MeasureResult.Ok;
        }

        /// <summary>
        /// Resets every child, not only unplaced ones, so a later layout starts again from the
        /// first child.
        /// </summary>
        public override void Reset()
        {
            foreach (Element e in _content)
                e.Reset();
            _marker = 0;
            base.Reset();
        }

        /// <summary>
        /// The visitor sees each child, in order, between the Process and Exit calls for the chain.
        /// </summary>
        public override void Process(Visitor visitor)
        {
            visitor.Process(this);
            foreach (Element e in _content)
                e.Process(visitor);
            visitor.Exit(this);
        }
    }
}
