/*
 * Defines a polygon shape element that holds a pen, a brush and a point list of at least three
 * vertices, and takes part in report layout and visiting. Measure runs a short state machine that
 * puts one PolygonArea, sized to the composition's whole current scene, into that composition's
 * content. Process hands the element to a visitor; the shape has no children to walk.
 */
namespace Obmevel.Report.Shapes
{
    using System;

    using Obmevel.Graphics;
    using Obmevel.Report.Projection;
    using Obmevel.Report.Projection.Shapes;

    /// <summary>
    /// Of its three settable properties, only Points validates; Pen and Brush accept any value,
    /// including null.
    /// </summary>
    internal class Polygon : Element, IPolygon
    {
        private Pen    _pen;
        private Brush  _brush;
        /// <summary>
        /// Null until Points is first assigned; after that it always holds at least three entries.
        /// </summary>
        private Point[] _points;

        #region Constructor

        public Polygon(Report report) : base(report)
        {
        }

        #endregion

        #region Element - Interface

        public override ElementType Type
        {
            get { return ElementType.ShapesPolygon; }
        }

        #endregion

        #region IPolygon - Interface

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

        public Point[] Points
        {
            get { return _points; }
            // The array reference is stored as given, not copied, so later changes the caller
            // makes to its elements show through here.
            set
            {
                if (value == null) throw new ArgumentNullException();
                // A polygon needs at least three vertices, so shorter arrays are rejected; the
                // message string only states the allowed range.
                if (value.Length < 3) throw new ArgumentOutOfRangeException(null, "[3, ...]");
                _points = value;
            }
        }

        #endregion

        #region Element - Overrides

        /// <summary>
        /// From Start the loop goes to Create, then Layout, then End, and always returns Ok;
        /// graphics and mode are not read. _state is left at End, so a second call without a reset
        /// adds no further area.
        /// </summary>
        public override MeasureResult Measure(Composition composition, IGraphics graphics, MeasureMode mode)
        {
            PolygonArea area = null;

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
                    // The area covers the composition's full scene rather than the extent of the
                    // points, which are not read during measuring.
                    area        = new PolygonArea(this);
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
                    // Attaching happens one state after creation, so the area joins the
                    // composition only once its bounds are set and its scene has been reset.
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
        /// Process is followed straight by Exit because a shape has no child elements to visit in
        /// between.
        /// </summary>
        public override void Process(Visitor visitor)
        {
            visitor.Process(this);
            visitor.Exit(this);
        }

        #endregion
    }

}
