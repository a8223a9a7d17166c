/*
 * An index line with a caption and targets, styled by its Level and laid out as one area of fixed
 * height. Measure is a resumable state machine in _state: a Normal call either returns BreakBefore
 * when the line does not fit, or places it. A flush call places it whenever any height is left.
 * Once placed it stays at End.
 */
using System;
using Obmevel.Graphics;

namespace Obmevel.Report.Index 
{
    internal class Item : Element 
    {
        private Index               _index;
        private Level               _level;

        private string              _caption;
        private Targets.TargetCollection      _targets;

        public Item(Report report, Index index, Level level, 
            string caption, Targets.TargetCollection targets) : base(report)
        {
            _index   = index;
            _level   = level;
            _caption  = caption;
            _targets = targets;
        }

        public override ElementType Type 
        {
            get { return ElementType.IndexItem; }
        }

        public Index Index 
        {
            get { return _index; }
        }

        public Level Level 
        {
            get { return _level; }
        }

        public string Caption 
        {
            get { return _caption; }
        }

        public Targets.TargetCollection Targets 
        {
            get { return _targets; }
        }

        public override MeasureResult Measure(Projection.Composition composition, 
            IGraphics graphics, MeasureMode mode) 
        {
            Projection.Index.ItemArea area = null;

            // Вычислим высоту элемента
            graphics.Font = _level.Style.Font;
            // The line's height is the font height plus the top and bottom indents; with a 12-unit
            // font, top 2 and bottom 3 this gives 17.
            float height = graphics.FontMetrics.Height + _level.Indents.Top + _level.Indents.Bottom;

            // Each case sets the next state and loops again; the loop is left only by returning
            // BreakBefore or Ok.
            while(true) 
            {
                switch(_state) 
                {
                    // Normal mode must check the room first; both flush modes skip that check and
                    // place the line whenever any height remains, even less than the line needs,
                    // and otherwise end without placing it.
                    case MeasureState.Start : 
                        _freshBreak = false; 
                        switch(mode) 
                        {
                            case MeasureMode.Normal      : _state = MeasureState.CheckOffset; break;
                            case MeasureMode.Flush       :
                            case MeasureMode.MasterFlush : 
                                if (composition.ResidualHeight > 0) 
                                    _state = MeasureState.Create;
                                else
                                    _state = MeasureState.End;
                                break;
                        }
                        break;
                    // Reached on the call after a BreakBefore. It sets _freshBreak to record that
                    // this attempt follows a break, then branches exactly as Start does.
                    case MeasureState.FreshBreak : 
                        _freshBreak = true; 
                        switch(mode) 
                        {
                            case MeasureMode.Normal      : _state = MeasureState.CheckOffset; break;
                            case MeasureMode.Flush       :
                            case MeasureMode.MasterFlush : 
                                if (composition.ResidualHeight > 0) 
                                    _state = MeasureState.Create;
                                else
                                    _state = MeasureState.End;
                                break;
                        }
                        break;
                    case MeasureState.CheckOffset : 
                        // If the room left is below the line height, for example 10 left against
                        // 17 needed, it asks for a break before itself and parks in FreshBreak so
                        // the next call resumes there.
                        if (composition.ResidualHeight < height) 
                        {
                            _state = MeasureState.FreshBreak;
                            return MeasureResult.BreakBefore;
                        }
                        else 
                        {
                            _state = MeasureState.Create;
                        }
                        break;
                    // The area starts at the scene's left edge, just below what the composition
                    // already holds, and spans the full width; the level's indents become its
                    // paddings.
                    case MeasureState.Create : 
                        area = new Projection.Index.ItemArea(this);
                        area.Parent   = composition;
                        area.Left     = composition.Scene.Left;
                        area.Top      = composition.Scene.Top + composition.ActiveHeight;
                        area.Width    = composition.Scene.Width;
                        area.Height   = height;
                        area.Paddings = new Paddings(_level.Indents.Left, _level.Indents.Right, 
                            _level.Indents.Top, _level.Indents.Bottom);
                        area.ResetScene();
                        _state = MeasureState.Layout;
                        break;
                    case MeasureState.Layout :
                        // Поместим сгенерированный материал в основное поле контента
                        composition.Content.Add(area);
                        // Raising ActiveHeight makes the next sibling start below this line, and
                        // lowers the room the next CheckOffset sees.
                        composition.ActiveHeight += height;
                        _state = MeasureState.End;
                        break;
                    // While _state stays End, each further call returns Ok at once without placing
                    // the line again.
                    case MeasureState.End :
                        return MeasureResult.Ok;
                }
            }
        }

        /// <summary>
        /// An item has no children, so the visitor gets Process and then Exit with nothing in
        /// between.
        /// </summary>
        public override void Process(Visitor visitor) 
        {
            visitor.Process(this);
            visitor.Exit(this);
        }
    }
}
