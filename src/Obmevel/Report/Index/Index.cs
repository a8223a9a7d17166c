/*
 * An index element that owns an alphabet style, a list of levels and a flat content list of
 * markers and items, kept in the order they were added. Measure lays that content out inside a
 * fake wrapper Composition that takes the parent's remaining height. It resumes from _marker after
 * each break, so an index can run over many pages. The wrapper is then trimmed to the height used
 * and added to the parent. Reset rewinds the children and _marker so layout can start again.
 */
using System;

namespace Obmevel.Report.Index 
{
    internal class Index : Element, IIndex 
    {
        private Alphabet            _alphabet;
        private LevelCollection     _levels;
        private ElementCollection   _content;

        /// <summary>
        /// Position in _content of the first element not yet finished; Layout and Flush start from
        /// it, and it is saved after each pass so the next call resumes on the new page.
        /// </summary>
        private int                 _marker;

        public Index(Report report) : base(report)
        {
            _alphabet = new Alphabet();
            _levels   = new LevelCollection();
            _content  = new ElementCollection();
        }

        public override ElementType Type 
        {
            get { return ElementType.Index; }
        }

        public IAlphabet Alphabet 
        {
            get { return _alphabet; }
        }

        public LevelCollection Levels 
        {
            get { return _levels; }
        }

        public ElementCollection Content  
        {
            get { return _content; }
        }

        #region IIndex members

        /// <summary>
        /// The new level gets default style and indents and is appended; items refer to the level
        /// object itself, not to its position.
        /// </summary>
        public ILevel AddLevel() 
        {
            Level level = new Level();
            _levels.Add(level);
            return level;
        }

        /// <summary>
        /// Markers and items go into one list in call order, and Measure lays them out in that
        /// order with no sorting.
        /// </summary>
        public Marker AddMarker(char letter) 
        {
            Marker marker = new Marker(_report, this, letter);
            _content.Add(marker);
            return marker;
        }

        public Item AddItem(Level level, string caption, Targets.TargetCollection targets) 
        {
            Item item = new Item(_report, this, level, caption, targets);
            _content.Add(item);
            return item;
        }

        #endregion

        public override MeasureResult Measure(Projection.Composition composition, 
            Graphics.IGraphics graphics, MeasureMode mode)
        {
            Projection.Composition wrapper = null;

            while(true) 
            {
                switch(_state) 
                {
                    // Unlike Item and Marker, MasterFlush always builds the wrapper even with no
                    // room left, while Flush does so only when some height remains.
                    case MeasureState.Start : 
                        _freshBreak = false; 
                        switch(mode) 
                        {
                            case MeasureMode.Normal      : _state = MeasureState.CheckOffset; break;
                            case MeasureMode.Flush       : 
                                if (composition.ResidualHeight > 0) 
                                    _state = MeasureState.Create;
                                else
                                    _state = MeasureState.End;
                                break;
                            case MeasureMode.MasterFlush : _state = MeasureState.Create; break;
                        }
                        break;
                    case MeasureState.FreshBreak : 
                        _freshBreak = true; 
                        switch(mode) 
                        {
                            case MeasureMode.Normal      : _state = MeasureState.CheckOffset; break;
                            case MeasureMode.Flush       : 
                                if (composition.ResidualHeight > 0) 
                                    _state = MeasureState.Create;
                                else
                                    _state = MeasureState.End;
                                break;
                            case MeasureMode.MasterFlush : _state = MeasureState.Create; break;
                        }
                        break;
                    case MeasureState.CheckOffset : 
                        // The index breaks before itself only when the parent has already
                        // overflowed; with zero or more room it goes on, and each child decides
                        // whether it fits.
                        if (composition.ResidualHeight < 0) 
                        {
                            _state = MeasureState.FreshBreak;
                            return MeasureResult.BreakBefore;
                        }
                        else 
                        {
                            _state = MeasureState.Create;
                        }
                        break;
                    case MeasureState.Create : 
                        // The fake wrapper sits right below the parent's current content, with the
                        // parent's width and all of its remaining height. Normal mode then lays
                        // out children one by one, while flush modes go straight to Flush.
                        wrapper = new Projection.Composition();
                        wrapper.Fake   = true;
                        wrapper.Parent = composition;
                        wrapper.Left   = composition.Scene.Left;
                        wrapper.Top    = composition.Scene.Top + composition.ActiveHeight;
                        wrapper.Width  = composition.Scene.Width;
                        wrapper.Height = composition.ResidualHeight;
                        wrapper.ResetScene();
                        if (mode == MeasureMode.Normal) 
                        {
                            _state = MeasureState.Layout;
                        }
                        else 
                        {
                            _state = MeasureState.Flush;
                        }
                        break;
                    case MeasureState.Layout :
                        // fb starts as true only when this call follows a break, and it is cleared
                        // after the first success, so it marks the first element on a fresh page.
                        bool stop = false;
                        int index = _marker;
                        int count = _content.Count;
                        bool fb = _freshBreak;

                        while(!stop && index < count) 
                        {
                            Element element = _content[index];

                            MeasureResult result = element.Measure(wrapper, graphics, MeasureMode.Normal);
                            if (result != MeasureResult.Ok) 
                            {
                                // On a fresh page a child that still does not fit is forced in
                                // with Flush, because breaking again would only repeat the same
                                // failure. If more elements remain, the pass stops so they go to
                                // the next page.
                                if (fb && result == MeasureResult.BreakBefore) 
                                {
                                    element.Measure(wrapper, graphics, MeasureMode.Flush);
                                    index++;
                                    if (index < count) 
                                        stop = true;
                                    continue;
                                }
                                // If the very first element of this pass fails on a page that was
                                // not fresh, nothing has been placed, so the whole index asks for
                                // a break before itself and keeps _marker as it was.
                                if (_marker == index && result == MeasureResult.BreakBefore) 
                                {
                                    _state = MeasureState.FreshBreak;
                                    return MeasureResult.BreakBefore;
                                }
                                // A PageBreak result counts the child as done, so resuming starts
                                // at the next one; any other failure keeps index on that child, so
                                // it is measured again next time.
                                if (result == MeasureResult.PageBreak) 
                                    index++;
                                stop = true;
                                continue;
                            }
                            index++;
                            fb = false;
                        }
                        // Поместим сгенерированный материал в основное поле контента
                        if (wrapper.Content.Count > 0) 
                        {
                            composition.Content.Add(wrapper);
                            // The wrapper is cut down to the height its children used; with Height
                            // 500 and 120 left over, it becomes 380, and the parent's ActiveHeight
                            // grows by 380.
                            if (wrapper.ResidualHeight > 0) 
                                wrapper.Height -= wrapper.ResidualHeight;
                            composition.ActiveHeight += wrapper.Height;
                        }
                        // Saving index here is what makes the next call pick up exactly where this
                        // pass stopped.
                        _marker = index;
                        // Stopping early returns ContentBreak and parks in FreshBreak, so the next
                        // call lays out the remaining children with fb set.
                        if (stop) 
                        {
                            _state = MeasureState.FreshBreak;
                            return MeasureResult.ContentBreak;
                        }
                        _state = MeasureState.End;
                        break;
                    // Every remaining child is measured in MasterFlush whatever room is left, the
                    // wrapper is added even if empty, and _marker moves to the end of the content.
                    case MeasureState.Flush :
                        int i = _marker;
                        int c = _content.Count;
                        for(; i < c; i++) 
                        {
                            Element element = _content[i];
                            element.Measure(wrapper, graphics, MeasureMode.MasterFlush);
                        }
                        // Поместим сгенерированный материал в основное поле контента
                        composition.Content.Add(wrapper);
                        if (wrapper.ResidualHeight > 0) 
                            wrapper.Height -= wrapper.ResidualHeight;
                        composition.ActiveHeight += wrapper.Height;
                        _marker = i;
                        _state = MeasureState.End;
                        break;
                    case MeasureState.End :
                        return MeasureResult.Ok;
                }
            }
        }

        /// <summary>
        /// Children are reset first, then _marker goes back to 0, so the next Measure lays out the
        /// content again from the first element.
        /// </summary>
        public override void Reset() 
        {
            foreach(Element element in _content)
                element.Reset();
            _marker = 0;
            base.Reset();
        }

        /// <summary>
        /// The visitor enters the index, then each marker and item in content order, and exits the
        /// index last.
        /// </summary>
        public override void Process(Visitor visitor) 
        {
            visitor.Process(this);
            foreach(Element element in _content)
                element.Process(visitor);
            visitor.Exit(this);
        }
    }
}
