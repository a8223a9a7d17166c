/*
 * A letter heading in the index, laid out like an Item but styled by the owning index's Alphabet
 * instead of a Level. Every marker of one index therefore shares a single font and set of indents.
 * Measure is the same resumable state machine: it asks for a break before itself when it does not
 * fit in Normal mode, and places itself in flush modes whenever any height is left.
 */
using System;
using Obmevel.Graphics;

namespace Obmevel.Report.Index 
{
    internal class Marker : Element 
    {
        private Index index;
        private char  _letter;

        public Marker(Report report, Index index, char letter) : base(report)
        {
            this.index = index;
            _letter    = letter;
        }

        public override ElementType Type 
        {
            get { return ElementType.IndexMarker; }
        }

        public Index Index 
        {
            get { return index; }
        }

        public char Letter 
        {
            get { return _letter; }
        }

        public override MeasureResult Measure(Projection.Composition composition, 
            IGraphics graphics, MeasureMode mode) 
        {
            Projection.Index.MarkerArea area = null;

            // Вычислим высоту маркера
            graphics.Font = index.Alphabet.Style.Font;
            // The height is read fresh from the Alphabet on each call, so changing the alphabet's
            // font or top and bottom indents changes the height of every marker not yet placed.
            float height = graphics.FontMetrics.Height + index.Alphabet.Indents.Top + index.Alphabet.Indents.Bottom;

            while(true) 
            {
                switch(_state) 
                {
                    // In Normal mode the marker goes to the fit check; in Flush or MasterFlush it
                    // skips that check and is placed if any room is left, or ends unplaced if none
                    // is.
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
                    // Sets _freshBreak so the owning Index can tell this attempt follows a break,
                    // then branches exactly as Start does.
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
                        // A marker that is taller than the room left returns BreakBefore and waits
                        // in FreshBreak; for example, 8 units left against a marker 20 high causes
                        // a break.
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
                    // The area is placed at the current bottom of the composition's content, spans
                    // the scene's full width and takes the alphabet's four indents as paddings.
                    case MeasureState.Create : 
                        area = new Projection.Index.MarkerArea(this);
                        area.Parent   = composition;
                        area.Left     = composition.Scene.Left;
                        area.Top      = composition.Scene.Top + composition.ActiveHeight;
                        area.Width    = composition.Scene.Width;
                        area.Height   = height;
                        area.Paddings = new Paddings(
                            index.Alphabet.Indents.Left, 
                            index.Alphabet.Indents.Right, 
                            index.Alphabet.Indents.Top, 
                            index.Alphabet.Indents.Bottom);
                        area.ResetScene();
                        _state = MeasureState.Layout;
                        break;
                    case MeasureState.Layout :
                        // Поместим сгенерированный материал в основное поле контента
                        composition.Content.Add(area);
                        // Advancing ActiveHeight by the marker height pushes the next item below
                        // the letter heading.
                        composition.ActiveHeight += height;
                        _state = MeasureState.End;
                        break;
                    case MeasureState.End :
                        return MeasureResult.Ok;
                }
            }
        }

        /// <summary>
        /// Markers have no children, so the visitor sees only Process followed by Exit.
        /// </summary>
        public override void Process(Visitor visitor) 
        {
            visitor.Process(this);
            visitor.Exit(this);
        }
    }
}
