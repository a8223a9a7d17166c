/*
 * Writes an axial shading, shading type 2, as an indirect object whose Coords come from the given
 * rectangle and whose colors come from a GradientFunction built from the blend. AddNotify
 * registers that function with the document so it becomes an indirect object of its own, which the
 * Function entry refers to. Both ends of the axis are extended.
 */
using Obmevel.PDF.Atoms;
using Obmevel.Graphics;

namespace Obmevel.PDF
{
    /// <summary>
    /// Represents a shading object.
    /// </summary>
    partial class AxialShading : Shading
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="rectangle">The rectangle.</param>
        /// <param name="blend">The color blend.</param>
        public AxialShading(Obmevel.Graphics.Rectangle rectangle, ColorBlend blend)
        {
            if (rectangle == null)
            {
                throw new System.ArgumentNullException("rectangle");
            }

            _rectangle = rectangle;
            // A null blend is rejected by the GradientFunction constructor.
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
            // A bound of 1 writes each entry on a line of its own.
            dictionary.WrapBound = 1;
            dictionary.Add(new Name("ShadingType"), new Integer(2));
            dictionary.Add(new Name("ColorSpace"), new Name("DeviceRGB"));
            dictionary.Add(new Name("AntiAlias"), new Boolean(_antiAlias));
            dictionary.Add(new Name("Coords"), new Obmevel.PDF.Atoms.Rectangle(_rectangle));
            dictionary.Add(new Name("Function"), new Reference(_function));
            // Extending both ends fills the area beyond the axis with the first and last colors.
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
