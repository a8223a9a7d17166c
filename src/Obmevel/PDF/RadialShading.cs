/*
 * Writes a radial shading, shading type 3, as an indirect object. Its Coords describe a start
 * circle at the center with the given radius and an end circle of radius 0 at the focus, so the
 * blend's first stop colors the outer circle and its last stop colors the focus point. The colors
 * come from a GradientFunction that AddNotify registers with the document, so the Function
 * reference points at an object written on its own. Both ends are extended.
 */
using Obmevel.PDF.Atoms;
using Obmevel.Graphics;

namespace Obmevel.PDF
{
    /// <summary>
    /// Represents a shading object.
    /// </summary>
    partial class RadialShading : Shading
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="center">The center.</param>
        /// <param name="radius">The radius.</param>
        /// <param name="focus">The focus.</param>
        /// <param name="blend">The color blend.</param>
        public RadialShading(Point center, float radius, Point focus, ColorBlend blend)
        {
            // Only the points are checked here; a null blend is rejected by GradientFunction, and
            // the radius is not checked.
            if (center == null)
            {
                throw new System.ArgumentNullException("center");
            }
            if (focus == null)
            {
                throw new System.ArgumentNullException("focus");
            }

            _center = center;
            _radius = radius;
            _focus = focus;
            _function = new GradientFunction(blend);
        }

        public override void AddNotify()
        {
            _document.Add(_function);
        }

        public override void Write(Writer writer)
        {
            writer.Write(_id);
            writer.Write(" 0 obj");
            writer.Write((byte)0x0a);

            Dictionary dictionary = new Dictionary();
            dictionary.WrapBound = 1;
            dictionary.Add(new Name("ShadingType"), new Integer(3));
            dictionary.Add(new Name("ColorSpace"), new Name("DeviceRGB"));
            dictionary.Add(new Name("AntiAlias"), new Boolean(_antiAlias));
            // The order is x0 y0 r0 x1 y1 r1: center and radius first, then the focus with radius
            // 0.
            Array rectangle = new Array();
            rectangle.Add(new Real(_center.X));
            rectangle.Add(new Real(_center.Y));
            rectangle.Add(new Real(_radius));
            rectangle.Add(new Real(_focus.X));
            rectangle.Add(new Real(_focus.Y));
            rectangle.Add(new Real(0.0f));
            dictionary.Add(new Name("Coords"), rectangle);
            dictionary.Add(new Name("Function"), new Reference(_function));
            // With both ends extended, the area outside the outer circle keeps the first color and
            // the focus keeps the last.
            Array extend = new Array();
            extend.Add(new Boolean(true));
            extend.Add(new Boolean(true));
            dictionary.Add(new Name("Extend"), extend);
            dictionary.Write(writer);

            writer.Write((byte)0x0a);
            writer.Write("endobj");
            writer.Write((byte)0x0a);
        }
    }
}
