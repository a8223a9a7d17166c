/*
 * Positions a rectangular box within a tree of Composition parents and paints its frame. Left and
 * Top are relative to the parent; LeftOffset and TopOffset add up every ancestor's position, and
 * ClientToView and ViewToClient use them to convert between the box's own coordinates and absolute
 * view coordinates. ResetScene derives the inner content rectangle from the size, half of each
 * border pen width and the paddings. Draw finds the absolute top-left, clips to the box outline,
 * fills the background and strokes the borders through the static ClipBounds, DrawBackground and
 * DrawBorders, which build each rounded corner from one cubic Bézier curve.
 */
using System;
using Obmevel.Graphics;

namespace Obmevel.Report.Projection
{
    internal class Area
    {
        public const int MaxHeight = 65535;

        /// <summary>
        /// Read by the Page getter only while _parent is null; once a parent is set, the page comes
        /// from the top of the parent chain and this value is ignored.
        /// </summary>
        protected Page _page;
        protected Composition _parent;
        /// <summary>
        /// Content rectangle in this area's own coordinates, created once in the constructor and
        /// recalculated by ResetScene.
        /// </summary>
        protected Scene _scene;

        /// <summary>
        /// Left and Top are relative to the parent's client origin, not absolute. For an area
        /// without a parent the offsets are 0, so they are used as they are.
        /// </summary>
        protected float _left;
        protected float _top;
        protected float _width;
        protected float _height;
        protected float _rotationAngle;

        protected Borders _borders;
        protected Spacings _spacings;
        protected Paddings _paddings;
        protected Background _background;

        protected bool _empty;
        /// <summary>
        /// When _fake is set, Draw paints nothing for this area, though its Left and Top still
        /// shift any children through LeftOffset and TopOffset.
        /// </summary>
        protected bool _fake;

        /// <summary>
        /// Created once per type and assigned to every new Area by the constructor. If these are
        /// reference types, all areas not given their own instance share one object, so changing a
        /// member of a default, such as a border pen, would show on every such area, while
        /// replacing the whole object through the setter affects only this area.
        /// </summary>
        protected static Borders _defaultBorders = new Borders();
        protected static Spacings _defaultSpacings = new Spacings();
        protected static Paddings _defaultPaddings = new Paddings();
        protected static Background _defaultBackground = new Background();

        public Area()
        {
            _scene = new Scene();
            _borders = _defaultBorders;
            _spacings = _defaultSpacings;
            _paddings = _defaultPaddings;
            _background = _defaultBackground;
        }

        /// <summary>
        /// Walks up the parent chain recursively, so a nested area reports its root's page. Setting
        /// Page on an area that has a parent does not change what this getter returns.
        /// </summary>
        public Page Page
        {
            get 
            {
                if (_parent != null)
                {
                    return _parent.Page;
                }
                return _page;
            }
            set { _page = value; }
        }

        public Composition Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        public Scene Scene
        {
            get { return _scene; }
        }

        public float Left
        {
            get { return _left; }
            set { _left = value; }
        }

        public float Top
        {
            get { return _top; }
            set { _top = value; }
        }

        public float Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public float Height
        {
            get { return _height; }
            set { _height = value; }
        }

        public float RotationAngle
        {
            get { return _rotationAngle; }
            set { _rotationAngle = value; }
        }

        public Borders Borders
        {
            get { return _borders; }
            set { _borders = value; }
        }

        public Spacings Spacings
        {
            get { return _spacings; }
            set { _spacings = value; }
        }

        public Paddings Paddings
        {
            get { return _paddings; }
            set { _paddings = value; }
        }

        public Background Background
        {
            get { return _background; }
            set { _background = value; }
        }

        public virtual bool Empty
        {
            get { return _empty; }
            set { _empty = value; }
        }

        public bool Fake
        {
            get { return _fake; }
            set { _fake = value; }
        }

        /// <summary>
        /// Absolute x of the parent's client origin: each level adds its parent's Left plus that
        /// parent's own offset. For a child of a box at Left 10, whose own parent sits at Left 5
        /// and has no parent, this gives 10 + (5 + 0) = 15.
        /// </summary>
        public float LeftOffset
        {
            get 
            {
                if (_parent != null)
                {
                    return _parent.Left + _parent.LeftOffset;
                }
                return 0.0f;
            }
        }

        /// <summary>
        /// Same recursion as LeftOffset, summing the Top of every ancestor.
        /// </summary>
        public float TopOffset
        {
            get 
            {
                if (_parent != null)
                {
                    return _parent.Top + _parent.TopOffset;
                }
                return 0.0f;
            }
        }

        /// <summary>
        /// Adds the ancestors' offset and this area's own Left/Top to a local point. With
        /// LeftOffset 15 and Left 20, local x 3 maps to view x 38.
        /// </summary>
        public Point ClientToView(float x, float y)
        {
            return new Point(x + this.LeftOffset + _left, y + this.TopOffset + _top);
        }

        public Point ClientToView(Point position)
        {
            return new Point(position.X + this.LeftOffset + _left, position.Y + this.TopOffset + _top);
        }

        /// <summary>
        /// Exact inverse of ClientToView: view x 38 with LeftOffset 15 and Left 20 gives back 3.
        /// </summary>
        public Point ViewToClient(float x, float y)
        {
            return new Point(x - this.LeftOffset - _left, y - this.TopOffset - _top);
        }

        public Point ViewToClient(Point position)
        {
            return new Point(position.X - this.LeftOffset - _left, position.Y - this.TopOffset - _top);
        }

        /// <summary>
        /// Recomputes the inner content box relative to the area's top-left: the full width and
        /// height, less half of each border pen that is present, less the paddings. For width 100,
        /// left pen 2, right pen 4 and left/right padding 5, Scene.Left is 1 + 5 = 6 and
        /// Scene.Width is 100 - 1 - 2 - 10 = 87. The result can go negative for small areas. It
        /// reads Borders and Paddings at call time, so it has to run again after size, borders or
        /// paddings change.
        /// </summary>
        public virtual void ResetScene()
        {
            _scene.Left = 0.0f;
            _scene.Top = 0.0f;
            _scene.Width = _width;
            _scene.Height = _height;

            // Only half of each pen is removed because borders are stroked along the area's outer
            // edge, so only the inner half of a stroke overlaps the content.
            if (_borders.Left.Pen != null)
            {
                _scene.Left += _borders.Left.Pen.Width / 2.0f;
                _scene.Width -= _borders.Left.Pen.Width / 2.0f;
            }
            if (_borders.Top.Pen != null)
            {
                _scene.Top += _borders.Top.Pen.Width / 2.0f;
                _scene.Height -= _borders.Top.Pen.Width / 2.0f;
            }
            if (_borders.Right.Pen != null)
            {
                _scene.Width -= _borders.Right.Pen.Width / 2.0f;
            }
            if (_borders.Bottom.Pen != null)
            {
                _scene.Height -= _borders.Bottom.Pen.Width / 2.0f;
            }

            // Paddings are applied after the border insets, so they are measured from the inner
            // side of each border.
            _scene.Left += _paddings.Left;
            _scene.Top += _paddings.Top;
            _scene.Width -= _paddings.Left + _paddings.Right;
            _scene.Height -= _paddings.Top + _paddings.Bottom;
        }

        /// <summary>
        /// In this class Draw paints only the frame (background and borders), not any content.
        /// </summary>
        public virtual void Draw(IGraphics graphics)
        {
            // A zero or negative size draws nothing and leaves the graphics state untouched.
            if (_width <= 0.0f || _height <= 0.0f)
            {
                return;
            }

            // If can be eyed
            if (!_fake)
            {
                // Clip content
                graphics.SaveState();
                // ClientToView(0, 0) is the area's absolute top-left corner; every helper below
                // receives it together with the area's width and height.
                Point clientPosition = this.ClientToView(0.0f, 0.0f);
                float left = clientPosition.X;
                float top = clientPosition.Y;
                // Clipping comes first so that both the fill and the border strokes are cut to the
                // possibly rounded outline. This keeps the background from spilling past rounded
                // corners and trims the outer part of each stroke.
                ClipBounds(graphics, left, top, _width, _height, _borders);

                // Draw background fill color
                DrawBackground(graphics, left, top, _width, _height, _background);

                // Draw borders
                DrawBorders(graphics, left, top, _width, _height, _borders);
                // Restoring here drops the clip set above, so it does not carry over to whatever
                // is drawn next.
                graphics.RestoreState();
            }
        }

        /// <summary>
        /// Adds the area outline as a clipping path. It is a plain rectangle when all four corner
        /// radii are zero; otherwise it is a rounded rectangle with each corner using its own
        /// radius from borders.Corners. Draw wraps the call in SaveState and RestoreState so the
        /// clip does not outlive it.
        /// </summary>
        public static void ClipBounds(
            IGraphics graphics,
            float left,
            float top,
            float width,
            float height,
            Borders borders)
        {
            Corners corners = borders.Corners;
            float tlr = 0.0f;
            float trr = 0.0f;
            float brr = 0.0f;
            float blr = 0.0f;
            tlr = corners.TopLeft.Radius;
            trr = corners.TopRight.Radius;
            brr = corners.BottomRight.Radius;
            blr = corners.BottomLeft.Radius;

            // Start clipping
            graphics.StartShape(PaintMode.Clip);
            // With no rounding, the outline is just the four box corners, traced top-left,
            // top-right, bottom-right, bottom-left.
            if (tlr == 0.0f && trr == 0.0f && brr == 0.0f && blr == 0.0f)
            {
                // Predefine Rectangle corners
                float x1 = left;
                float y1 = top;
                float x2 = x1 + width;
                float y2 = y1 + height;

                // Draw rectangle
                graphics.MoveTo(x1, y1);
                graphics.LineTo(x2, y1);
                graphics.LineTo(x2, y2);
                graphics.LineTo(x1, y2);
                graphics.ClosePath();

                // End clipping
                graphics.EndShape();
                return;
            }

            // Predefine rounded rectangle corners
            float p1x = left;
            // p1 is the box's top-left corner and is not on the path itself. p2 to p9 are where
            // the straight edges meet the corner arcs, going clockwise from the start of the top
            // edge: p2 and p3 on top, p4 and p5 on the right, p6 and p7 on the bottom, p8 and p9
            // on the left. A zero radius makes the pair at that corner coincide; for example, p3
            // and p4 both become (left + width, top) when trr is 0.
            float p1y = top;
            float p2x = p1x + tlr;
            float p2y = p1y;
            float p3x = p1x + width - trr;
            float p3y = p1y;
            float p4x = p1x + width;
            float p4y = p1y + trr;

            float p5x = p1x + width;
            float p5y = p1y + height - brr;
            float p6x = p1x + width - brr;
            float p6y = p1y + height;

            float p7x = p1x + blr;
            float p7y = p1y + height;
            float p8x = p1x;
            float p8y = p1y + height - blr;
            float p9x = p1x;
            float p9y = p1y + tlr;

            // Predefine rectangle bezier curves control points
            float arc1cp1x = 0.0f;
            // Control points stay 0 for any corner whose radius is 0; they are then never used,
            // since the matching CurveTo is skipped as well.
            float arc1cp1y = 0.0f;
            float arc1cp2x = 0.0f;
            float arc1cp2y = 0.0f;
            float arc2cp1x = 0.0f;
            float arc2cp1y = 0.0f;
            float arc2cp2x = 0.0f;
            float arc2cp2y = 0.0f;
            float arc3cp1x = 0.0f;
            float arc3cp1y = 0.0f;
            float arc3cp2x = 0.0f;
            float arc3cp2y = 0.0f;
            float arc4cp1x = 0.0f;
            float arc4cp1y = 0.0f;
            float arc4cp2x = 0.0f;
            float arc4cp2y = 0.0f;

            // Calculate control points
            float sa;
            // Each corner block below builds a Bézier approximation of a quarter circle. sa and ea
            // are the arc's start and end angles in radians, and ssa, csa, sea and cea are their
            // sines and cosines. The y terms are negated because these angles follow the y-up
            // convention, while view y grows downward.
            float ea;
            float ssa;
            float csa;
            float sea;
            float cea;
            float a;
            // Top-right arc, centred at (p3x, p4y), from p3 to p4. With sa = 0 and ea = 90 degrees
            // this reduces to the control points (p3x + a*trr, top) and (left + width, p4y -
            // a*trr). For trr 10 on a box at left 0, top 0, width 100, these are (95.52, 0) and
            // (100, 4.48).
            if (trr > 0.0f)
            {
                sa = (float)(0.0 * Math.PI / 180.0);
                ea = (float)(90.0 * Math.PI / 180.0);
                ssa = (float)Math.Sin(sa);
                csa = (float)Math.Cos(sa);
                sea = (float)Math.Sin(ea);
                cea = (float)Math.Cos(ea);
                // a is the control-point distance for a Bézier arc of angle ea - sa, 4/3 * (1 -
                // cos(θ/2)) / sin(θ/2). For a 90 degree corner it is about 0.5523, which keeps the
                // curve very close to a true circular arc.
                a = (float)(4.0 * (1.0 - Math.Cos((ea - sa) / 2.0)) / Math.Sin((ea - sa) / 2.0) / 3.0);
                arc1cp1x = trr * (cea + a * sea);
                arc1cp1y = -trr * (sea - a * cea);
                arc2cp1x = trr * (csa - a * ssa);
                arc2cp1y = -trr * (ssa + a * csa);

                arc1cp1x += p3x;
                arc1cp1y += p4y;
                arc2cp1x += p3x;
                arc2cp1y += p4y;
            }
            // Bottom-right arc, centred at (p6x, p5y), from p5 to p6. Its control points come out
            // as (left + width, p5y + a*brr) and (p6x + a*brr, top + height).
            if (brr > 0.0f)
            {
                sa = (float)(270.0 * Math.PI / 180.0);
                ea = (float)(360.0 * Math.PI / 180.0);
                ssa = (float)Math.Sin(sa);
                csa = (float)Math.Cos(sa);
                sea = (float)Math.Sin(ea);
                cea = (float)Math.Cos(ea);
                a = (float)(4.0 * (1.0 - Math.Cos((ea - sa) / 2.0)) / Math.Sin((ea - sa) / 2.0) / 3.0);
                arc2cp2x = brr * (cea + a * sea);
                arc2cp2y = -brr * (sea - a * cea);
                arc3cp1x = brr * (csa - a * ssa);
                arc3cp1y = -brr * (ssa + a * csa);

                arc2cp2x += p6x;
                arc2cp2y += p5y;
                arc3cp1x += p6x;
                arc3cp1y += p5y;
            }
            // Bottom-left arc, centred at (p7x, p8y), from p7 to p8, with control points (p7x -
            // a*blr, top + height) and (left, p8y + a*blr).
            if (blr > 0.0f)
            {
                sa = (float)(180.0 * Math.PI / 180.0);
                ea = (float)(270.0 * Math.PI / 180.0);
                ssa = (float)Math.Sin(sa);
                csa = (float)Math.Cos(sa);
                sea = (float)Math.Sin(ea);
                cea = (float)Math.Cos(ea);
                a = (float)(4.0 * (1.0 - Math.Cos((ea - sa) / 2.0)) / Math.Sin((ea - sa) / 2.0) / 3.0);
                arc3cp2x = blr * (cea + a * sea);
                arc3cp2y = -blr * (sea - a * cea);
                arc4cp1x = blr * (csa - a * ssa);
                arc4cp1y = -blr * (ssa + a * csa);

                arc3cp2x += p7x;
                arc3cp2y += p8y;
                arc4cp1x += p7x;
                arc4cp1y += p8y;
            }
            // Top-left arc, centred at (p2x, p9y), from p9 to p2, with control points (left, p9y -
            // a*tlr) and (p2x - a*tlr, top).
            if (tlr > 0.0f)
            {
                sa = (float)(90.0 * Math.PI / 180.0);
                ea = (float)(180.0 * Math.PI / 180.0);
                ssa = (float)Math.Sin(sa);
                csa = (float)Math.Cos(sa);
                sea = (float)Math.Sin(ea);
                cea = (float)Math.Cos(ea);
                a = (float)(4.0 * (1.0 - Math.Cos((ea - sa) / 2.0)) / Math.Sin((ea - sa) / 2.0) / 3.0);
                arc4cp2x = tlr * (cea + a * sea);
                arc4cp2y = -tlr * (sea - a * cea);
                arc1cp2x = tlr * (csa - a * ssa);
                arc1cp2y = -tlr * (ssa + a * csa);

                arc4cp2x += p2x;
                arc4cp2y += p9y;
                arc1cp2x += p2x;
                arc1cp2y += p9y;
            }

            // Graph rounded rectangle
            graphics.MoveTo(p2x, p2y);
            // The path starts at p2 rather than at the box corner so that the top-left arc can
            // finish it. Each corner's CurveTo is emitted only when its radius is positive;
            // otherwise the two points at that corner coincide and the adjoining LineTo calls form
            // a square corner.
            graphics.LineTo(p3x, p3y);
            if (trr > 0.0f)
            {
                graphics.CurveTo(arc1cp1x, arc1cp1y, arc2cp1x, arc2cp1y, p4x, p4y);
            }
            graphics.LineTo(p5x, p5y);
            if (brr > 0.0f)
            {
                graphics.CurveTo(arc2cp2x, arc2cp2y, arc3cp1x, arc3cp1y, p6x, p6y);
            }
            graphics.LineTo(p7x, p7y);
            if (blr > 0.0f)
            {
                graphics.CurveTo(arc3cp2x, arc3cp2y, arc4cp1x, arc4cp1y, p8x, p8y);
            }
            graphics.LineTo(p9x, p9y);
            if (tlr > 0.0f)
            {
                graphics.CurveTo(arc4cp2x, arc4cp2y, arc1cp2x, arc1cp2y, p2x, p2y);
            }
            // ClosePath makes the outline one closed region before EndShape turns it into the
            // clip.
            graphics.ClosePath();

            // End clipping
            graphics.EndShape();
        }

        /// <summary>
        /// Fills the rectangle with background.Brush if there is one, then lets background.Drawing
        /// paint over the same rectangle. Both are optional; with neither set, nothing is drawn.
        /// The fill is a plain rectangle, and any rounding comes from the clip set by ClipBounds.
        /// </summary>
        public static void DrawBackground(
            IGraphics graphics,
            float left,
            float top,
            float width,
            float height,
            Background background)
        {
            if (background.Brush != null)
            {
                graphics.Brush = background.Brush;
                graphics.FillRectangle(left, top, width, height);
            }
            // The custom drawing runs after the brush fill, so it appears on top of the plain
            // colour.
            if (background.Drawing != null)
            {
                background.Drawing.OnDraw(graphics, left, top, width, height);
            }
        }

        /// <summary>
        /// Strokes the four sides and four corner arcs of the outline, each with its own pen. A
        /// side with a null pen, or a rounded corner with a null pen, is left out, leaving a gap.
        /// Consecutive pieces that share the same pen are joined into one stroked shape, and a new
        /// shape starts whenever the pen changes.
        /// </summary>
        public static void DrawBorders(
            IGraphics graphics,
            float left,
            float top,
            float width,
            float height,
            Borders borders)
        {
            Corners corners = borders.Corners;
            float tlr = 0.0f;
            float trr = 0.0f;
            float brr = 0.0f;
            float blr = 0.0f;
            tlr = corners.TopLeft.Radius;
            trr = corners.TopRight.Radius;
            brr = corners.BottomRight.Radius;
            blr = corners.BottomLeft.Radius;
            float p1x;
            float p1y;
            float p2x;
            float p2y;
            float p3x;
            float p3y;
            float p4x;
            float p4y;

            // Draw rectangle with plain border
            if (tlr == 0.0f &&
                trr == 0.0f &&
                brr == 0.0f &&
                blr == 0.0f &&
                borders.Top.Pen != null &&
                borders.Top.Pen == borders.Right.Pen &&
                borders.Top.Pen == borders.Bottom.Pen &&
                borders.Top.Pen == borders.Left.Pen)
            {
                // Predefine Rectangle corners
                p1x = left;
                // Reached only when no corner is rounded and all four sides use one non-null pen
                // (compared with ==), so a single closed rectangle replaces four separate strokes.
                p1y = top;
                p2x = p1x + width;
                p2y = p1y + height;

                // Draw rectangle
                graphics.Pen = borders.Top.Pen;
                graphics.StartShape(PaintMode.Stroke);
                graphics.MoveTo(p1x, p1y);
                graphics.LineTo(p2x, p1y);
                graphics.LineTo(p2x, p2y);
                graphics.LineTo(p1x, p2y);
                graphics.ClosePath();
                graphics.EndShape();
                return;
            }

            // Predefine rounded rectangle corners
            p1x = left;
            // Same point layout as in ClipBounds: p2 to p9 run clockwise from the start of the top
            // edge, and the pair at a zero-radius corner coincides.
            p1y = top;
            p2x = p1x + tlr;
            p2y = p1y;
            p3x = p1x + width - trr;
            p3y = p1y;
            p4x = p1x + width;
            p4y = p1y + trr;

            float p5x = p1x + width;
            float p5y = p1y + height - brr;
            float p6x = p1x + width - brr;
            float p6y = p1y + height;

            float p7x = p1x + blr;
            float p7y = p1y + height;
            float p8x = p1x;
            float p8y = p1y + height - blr;
            float p9x = p1x;
            float p9y = p1y + tlr;

            // Predefine rectangle bezier curves control points
            float arc1cp1x = 0.0f;
            float arc1cp1y = 0.0f;
            float arc1cp2x = 0.0f;
            float arc1cp2y = 0.0f;
            float arc2cp1x = 0.0f;
            float arc2cp1y = 0.0f;
            float arc2cp2x = 0.0f;
            float arc2cp2y = 0.0f;
            float arc3cp1x = 0.0f;
            float arc3cp1y = 0.0f;
            float arc3cp2x = 0.0f;
            float arc3cp2y = 0.0f;
            float arc4cp1x = 0.0f;
            float arc4cp1y = 0.0f;
            float arc4cp2x = 0.0f;
            float arc4cp2y = 0.0f;

            // Calculate control points
            float sa;
            float ea;
            float ssa;
            float csa;
            float sea;
            float cea;
            float a;
            // The arc control points are computed exactly as in ClipBounds; only the order of the
            // four blocks differs, which does not change the values.
            if (tlr > 0.0f)
            {
                sa = (float)(90.0 * Math.PI / 180.0);
                ea = (float)(180.0 * Math.PI / 180.0);
                ssa = (float)Math.Sin(sa);
                csa = (float)Math.Cos(sa);
                sea = (float)Math.Sin(ea);
                cea = (float)Math.Cos(ea);
                a = (float)(4.0 * (1.0 - Math.Cos((ea - sa) / 2.0)) / Math.Sin((ea - sa) / 2.0) / 3.0);
                arc4cp2x = tlr * (cea + a * sea);
                arc4cp2y = -tlr * (sea - a * cea);
                arc1cp2x = tlr * (csa - a * ssa);
                arc1cp2y = -tlr * (ssa + a * csa);

                arc4cp2x += p2x;
                arc4cp2y += p9y;
                arc1cp2x += p2x;
                arc1cp2y += p9y;
            }
            if (trr > 0.0f)
            {
                sa = (float)(0.0 * Math.PI / 180.0);
                ea = (float)(90.0 * Math.PI / 180.0);
                ssa = (float)Math.Sin(sa);
                csa = (float)Math.Cos(sa);
                sea = (float)Math.Sin(ea);
                cea = (float)Math.Cos(ea);
                a = (float)(4.0 * (1.0 - Math.Cos((ea - sa) / 2.0)) / Math.Sin((ea - sa) / 2.0) / 3.0);
                arc1cp1x = trr * (cea + a * sea);
                arc1cp1y = -trr * (sea - a * cea);
                arc2cp1x = trr * (csa - a * ssa);
                arc2cp1y = -trr * (ssa + a * csa);

                arc1cp1x += p3x;
                arc1cp1y += p4y;
                arc2cp1x += p3x;
                arc2cp1y += p4y;
            }
            if (brr > 0.0f)
            {
                sa = (float)(270.0 * Math.PI / 180.0);
                ea = (float)(360.0 * Math.PI / 180.0);
                ssa = (float)Math.Sin(sa);
                csa = (float)Math.Cos(sa);
                sea = (float)Math.Sin(ea);
                cea = (float)Math.Cos(ea);
                a = (float)(4.0 * (1.0 - Math.Cos((ea - sa) / 2.0)) / Math.Sin((ea - sa) / 2.0) / 3.0);
                arc2cp2x = brr * (cea + a * sea);
                arc2cp2y = -brr * (sea - a * cea);
                arc3cp1x = brr * (csa - a * ssa);
                arc3cp1y = -brr * (ssa + a * csa);

                arc2cp2x += p6x;
                arc2cp2y += p5y;
                arc3cp1x += p6x;
                arc3cp1y += p5y;
            }
            if (blr > 0.0f)
            {
                sa = (float)(180.0 * Math.PI / 180.0);
                ea = (float)(270.0 * Math.PI / 180.0);
                ssa = (float)Math.Sin(sa);
                csa = (float)Math.Cos(sa);
                sea = (float)Math.Sin(ea);
                cea = (float)Math.Cos(ea);
                a = (float)(4.0 * (1.0 - Math.Cos((ea - sa) / 2.0)) / Math.Sin((ea - sa) / 2.0) / 3.0);
                arc3cp2x = blr * (cea + a * sea);
                arc3cp2y = -blr * (sea - a * cea);
                arc4cp1x = blr * (csa - a * ssa);
                arc4cp1y = -blr * (ssa + a * csa);

                arc3cp2x += p7x;
                arc3cp2y += p8y;
                arc4cp1x += p7x;
                arc4cp1y += p8y;
            }

            // Draw rounded rectangle
            bool started = false;
            // started means a stroke shape is open and the next piece can continue it. broken
            // records that the outline was split at least once, by a missing side, a rounded
            // corner without a pen or a pen change, so the last shape must not be closed back to
            // p2.
            bool broken = false;

            // Draw top border
            if (borders.Top.Pen != null)
            {
                // The walk begins at p2 with the top side. When the top has no pen, the first
                // shape starts later, at the next piece that has a pen.
                graphics.Pen = borders.Top.Pen;
                graphics.StartShape(PaintMode.Stroke);
                started = true;
                graphics.MoveTo(p2x, p2y);
                graphics.LineTo(p3x, p3y);
            }
            else
            {
                broken = true;
            }

            // Draw top right corner
            if (trr > 0.0f && corners.TopRight.Pen != null)
            {
                // No Break if the corner pen same with the borders pen
                if (started && borders.Top.Pen != corners.TopRight.Pen)
                {
                    // Fill break
                    graphics.EndShape();
                    started = false;
                    broken = true;
                }
                // The corner's new shape starts at p3, the end of the top side, whether the top
                // was missing or used a different pen.
                if (!started)
                {
                    graphics.Pen = corners.TopRight.Pen;
                    graphics.StartShape(PaintMode.Stroke);
                    started = true;
                    graphics.MoveTo(p3x, p3y);
                }
                graphics.CurveTo(arc1cp1x, arc1cp1y, arc2cp1x, arc2cp1y, p4x, p4y);
            }
            else if (started && trr > 0.0f)
            {
                // Fill break
                graphics.EndShape();
                // A rounded corner with no pen of its own is not drawn: the open shape ends at p3,
                // and the right side, if it has a pen, starts a new shape at p4.
                started = false;
                broken = true;
            }

            // Draw right border
            if (borders.Right.Pen != null)
            {
                if (started)
                {
                    // The right side continues the current shape only if its pen matches the piece
                    // just drawn. That piece is the corner when the top-right corner is rounded;
                    // otherwise it is the top side, since with trr 0 p3 and p4 meet at the corner.
                    if (trr > 0.0f && borders.Right.Pen != corners.TopRight.Pen) 
                        // No Break if the corner pen same with the borders pen
                    {
                        // Fill break
                        graphics.EndShape();
                        started = false;
                        broken = true;
                    }
                    else if (trr == 0.0f && borders.Right.Pen != borders.Top.Pen)
                        // No Break if the corner pen same with the borders pen
                    {
                        // Fill break
                        graphics.EndShape();
                        started = false;
                        broken = true;
                    }
                }
                if (!started)
                {
                    graphics.Pen = borders.Right.Pen;
                    graphics.StartShape(PaintMode.Stroke);
                    started = true;
                    graphics.MoveTo(p4x, p4y);
                }
                graphics.LineTo(p5x, p5y);
            }
            else
            {
                // A side without a pen ends any open shape and marks the outline broken, so the
                // following piece starts fresh with MoveTo at its own start point.
                if (started)
                {
                    // Fill break
                    graphics.EndShape();
                    started = false;
                }
                broken = true;
            }

            // Draw bottom right corner
            if (brr > 0.0f && corners.BottomRight.Pen != null)
            {
                // No Break if the corner pen same with the borders pen
                if (started && borders.Right.Pen != corners.BottomRight.Pen)
                {
                    // Fill break
                    graphics.EndShape();
                    started = false;
                    broken = true;
                }
                if (!started)
                {
                    graphics.Pen = corners.BottomRight.Pen;
                    graphics.StartShape(PaintMode.Stroke);
                    started = true;
                    graphics.MoveTo(p5x, p5y);
                }
                graphics.CurveTo(arc2cp2x, arc2cp2y, arc3cp1x, arc3cp1y, p6x, p6y);
            }
            else if (started && brr > 0.0f)
            {
                // Fill break
                graphics.EndShape();
                started = false;
                broken = true;
            }

            // Draw Bottom border
            if (borders.Bottom.Pen != null)
            {
                if (started)
                {
                    // Same rule as for the right side, comparing with the bottom-right corner pen
                    // or, when brr is 0, with the right side's pen.
                    if (brr > 0.0f && borders.Bottom.Pen != corners.BottomRight.Pen) 
                        // No Break if the corner pen same with the borders pen
                    {
                        // Fill break
                        graphics.EndShape();
                        started = false;
                        broken = true;
                    }
                    else if (brr == 0.0f && borders.Bottom.Pen != borders.Right.Pen)
                        // No Break if the corner pen same with the borders pen
                    {
                        // Fill break
                        graphics.EndShape();
                        started = false;
                        broken = true;
                    }
                }
                if (!started)
                {
                    graphics.Pen = borders.Bottom.Pen;
                    graphics.StartShape(PaintMode.Stroke);
                    started = true;
                    graphics.MoveTo(p6x, p6y);
                }
                graphics.LineTo(p7x, p7y);
            }
            else
            {
                if (started)
                {
                    // Fill break
                    graphics.EndShape();
                    started = false;
                }
                broken = true;
            }

            // Draw bottom left corner
            if (blr > 0.0f && corners.BottomLeft.Pen != null)
            {
                // No Break if the corner pen same with the borders pen
                if (started && borders.Bottom.Pen != corners.BottomLeft.Pen)
                {
                    // Fill break
                    graphics.EndShape();
                    started = false;
                    broken = true;
                }
                if (!started)
                {
                    graphics.Pen = corners.BottomLeft.Pen;
                    graphics.StartShape(PaintMode.Stroke);
                    started = true;
                    graphics.MoveTo(p7x, p7y);
                }
                graphics.CurveTo(arc3cp2x, arc3cp2y, arc4cp1x, arc4cp1y, p8x, p8y);
            }
            else if (started && blr > 0.0f)
            {
                // Fill break
                graphics.EndShape();
                started = false;
                broken = true;
            }

            // Draw left border
            if (borders.Left.Pen != null)
            {
                if (started)
                {
                    if (blr > 0.0f && borders.Left.Pen != corners.BottomLeft.Pen) 
                        // No Break if the corner pen same with the borders pen
                    {
                        // Fill break
                        graphics.EndShape();
                        started = false;
                        broken = true;
                    }
                    else if (blr == 0.0f && borders.Left.Pen != borders.Bottom.Pen) 
                        // No Break if the corner pen same with the borders pen
                    {
                        // Fill break
                        graphics.EndShape();
                        started = false;
                        broken = true;
                    }
                }
                if (!started)
                {
                    graphics.Pen = borders.Left.Pen;
                    graphics.StartShape(PaintMode.Stroke);
                    started = true;
                    graphics.MoveTo(p8x, p8y);
                }
                graphics.LineTo(p9x, p9y);
            }
            else
            {
                if (started)
                {
                    // Fill break
                    graphics.EndShape();
                    started = false;
                }
                broken = true;
            }

            // Draw top left corner and close shape if polygon is closed
            if (tlr > 0.0f && corners.TopLeft.Pen != null)
            {
                // No Break if the corner pen same with the borders pen
                if (started && borders.Left.Pen != corners.TopLeft.Pen)
                {
                    // Fill break
                    graphics.EndShape();
                    started = false;
                    broken = true;
                }
                if (!started)
                {
                    graphics.Pen = corners.TopLeft.Pen;
                    graphics.StartShape(PaintMode.Stroke);
                    started = true;
                    graphics.MoveTo(p9x, p9y);
                }
                graphics.CurveTo(arc4cp2x, arc4cp2y, arc1cp2x, arc1cp2y, p2x, p2y);
            }
            else if (started && tlr > 0.0f)
            {
                // Fill break
                graphics.EndShape();
                started = false;
                broken = true;
            }
            // Any shape still open is finished here. Only when the whole outline was drawn as one
            // run, with every piece present and adjacent pens matching, is it closed with
            // ClosePath, so that the end at p2 joins the start instead of leaving two loose ends.
            // Otherwise the last run ends where it stopped.
            if (started)
            {
                // Close shape
                if (!broken)
                {
                    graphics.ClosePath();
                }

                // Fill
                graphics.EndShape();
            }
        }
    }
}
