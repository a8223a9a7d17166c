/*
 * Defines a rectangle shape element with pen, brush, position, size, corner radius and angle, plus
 * a helper that returns the centre of its unrotated box. Width, Height and Radius reject negative
 * values, while X, Y and Angle take any float. Measure adds one RectangleArea, sized to the
 * composition's whole scene, to the composition, and Process visits the element as a leaf.
 */
using System;

namespace Obmevel.Report.Shapes
{
    using Obmevel.Graphics;
    using Obmevel.Report.Projection;
    using Obmevel.Report.Projection.Shapes;

    internal class Rectangle : Element, IRectangle
    {
        private Pen   _pen;
        private Brush _brush;
        /// <summary>
        /// X and Y default to 0 and may be negative, since their setters do no checks.
        /// </summary>
        private float _x;
        private float _y;
        /// <summary>
        /// Width, height and radius start at 0 and are never negative, because each setter rejects
        /// values below zero.
        /// </summary>
        private float _width;
        private float _height;
        private float _radius;
        /// <summary>
        /// Unchecked and not used by GetCenter, so the centre is that of the unrotated box.
        /// </summary>
        private float _angle;

        #region Constructor

        public Rectangle(Report report) : base(report)
        {
        }

        #endregion

        #region Element - Interface

        public override ElementType Type
        {
            get { return ElementType.ShapesRectangle; }
        }

        #endregion

        #region IRectangle - Interface

        public Pen Pen
        {
            get { return _pen; }
            set { _pen = value; }
        }

        public Brush Brush
        {
            get { return _brush; }
            set { _brush = value; }
        }

        public float X
        {
            get { return _x; }
            set { _x = value; }
        }

        public float Y
        {
            get { return _y; }
            set { _y = value; }
        }

        public float Width
        {
            get { return _width; }
            set
            {
                // Zero is allowed, so a degenerate rectangle with no width is accepted.
                if (value < 0f) throw new ArgumentOutOfRangeException(null, "[0.0, ...]");
                _width = value;
            }
        }

        public float Height
        {
            get { return _height; }
            set
            {
                if (value < 0f) throw new ArgumentOutOfRangeException(null, "[0.0, ...]");
                _height = value;
            }
        }

        public float Radius
        {
            get { return _radius; }
            set
            {
                // Only negative radii are refused; a radius larger than half the width or height
                // passes unchecked.
                if (value < 0f) throw new ArgumentOutOfRangeException(null, "[0.0, ...]");
                _radius = value;
            }
        }

        public float Angle
        {
            get { return _angle; }
            set { _angle = value; }
        }

        /// <summary>
        /// Returns the midpoint of the box from X, Y, Width and Height. For X=10, Y=20, Width=40,
        /// Height=30 it gives (30, 35).
        /// </summary>
        public Point GetCenter()
        {
            float x = _x + _width  / 2f;
            float y = _y + _height / 2f;
            return new Point(x, y);
        }

        #endregion

        #region Element - Overrides

        /// <summary>
        /// From Start it goes to Create, Layout and End and returns Ok, reading neither graphics
        /// nor mode. _state stays at End, so repeating the call before a reset adds nothing.
        /// </summary>
        public override MeasureResult Measure(Composition composition, IGraphics graphics, MeasureMode mode)
        {
            RectangleArea area = null;

            bool eof = false;
            while (!eof)
            {
                switch (_state)
                {
                #region MeasureState.Start
                case MeasureState.Start:
                    _state = MeasureState.Create;
                    break;
                #endregion
                #region MeasureState.FreshBreak
                case MeasureState.FreshBreak:
                    break;
                #endregion
                #region MeasureState.CheckOffset
                case MeasureState.CheckOffset:
                    break;
                #endregion
                #region MeasureState.Create
                case MeasureState.Create:
                    // The area spans the composition's whole scene; the rectangle's own X, Y and
                    // size are not used to size it.
                    area        = new RectangleArea(this);
                    area.Parent = composition;
                    area.Left   = composition.Scene.Left;
                    area.Top    = composition.Scene.Top;
                    area.Width  = composition.Scene.Width;
                    area.Height = composition.Scene.Height;
                    area.ResetScene();
                    _state = MeasureState.Layout;
                    break;
                #endregion
                #region MeasureState.Layout
                case MeasureState.Layout:
                    // The area is added to the composition only after its bounds and scene are
                    // set.
                    composition.Content.Add(area);
                    _state = MeasureState.End;
                    break;
                #endregion
                #region MeasureState.Flush
                case MeasureState.Flush:
                    break;
                #endregion
                #region MeasureState.End
                case MeasureState.End:
                    eof = true;
                    break;
                #endregion
                #region MeasureState.Bogus
                default:
                    break;
                    #endregion
                }
            }
            return MeasureResult.Ok;
        }

        /// <summary>
        /// No children, so Exit follows Process directly.
        /// </summary>
        public override void Process(Visitor visitor)
        {
            visitor.Process(this);
            visitor.Exit(this);
        }

        #endregion

    }
}
