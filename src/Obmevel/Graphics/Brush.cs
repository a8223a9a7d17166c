/*
 * Builds a brush from a text specification, choosing the concrete kind by how many parts
 * Obmevel.Utils.Converter.Split yields. Subclasses supply Type and ToNative, and GetHashKey wraps
 * the brush in a HashKey. A null value throws ArgumentNullException before any splitting.
 */
namespace Obmevel.Graphics
{
    public abstract partial class Brush
    {
        public abstract BrushType Type { get; }
        public abstract System.Drawing.Brush ToNative();

        public static Brush Parse(string value)
        {
            if (value == null)
                throw new System.ArgumentNullException("value");

            var args = Obmevel.Utils.Converter.Split(value);
            int count = args.Length;
            switch (count)
            {
                case 1: /* SolidColor */
                {
                    var color = Color.Parse(args[0]);

                    return new SolidColorBrush(color);
                }
                case 2: /* SimpleGradient */
                {
                    var color1 = Color.Parse(args[0]);
                    var color2 = Color.Parse(args[1]);

                    return new LinearGradientBrush(color1, color2);
                }
                case 3: /* Full versions: Hatch or Ordinal gradient */
                {
                    // Enum.IsDefined with a string matches only an exact, case-sensitive
                    // HatchStyle member name, so any other first part falls to the gradient
                    // branch, where it must parse as a color.
                    if (System.Enum.IsDefined(typeof(HatchStyle), args[0])) /* HatchStyle -> Color + Color */
                    {
                        var hatchStyle = (HatchStyle)System.Enum.Parse(typeof(HatchStyle), args[0]);
                        var color1 = Color.Parse(args[1]);
                        var color2 = Color.Parse(args[2]);

                        return new HatchBrush(hatchStyle, color1, color2);
                    }
                    else /* Color -> Color + Angle */
                    {
                        var color1 = Color.Parse(args[0]);
                        var color2 = Color.Parse(args[1]);
                        // The angle is read with Converter.NumberFormatInfo rather than the thread
                        // culture, and a third part that is not a number throws FormatException.
                        float angle = System.Convert.ToSingle(args[2], Obmevel.Utils.Converter.NumberFormatInfo);

                        return new LinearGradientBrush(color1, color2, angle);
                    }
                }
                // Zero parts, or more than three, fall back to Brushes.Black instead of throwing.
                default: return Brushes.Black;
            }
        }

        /// <summary>
        /// Virtual so a subclass can supply its own key; the base version builds one from this
        /// brush.
        /// </summary>
        public virtual Brush.HashKey GetHashKey()
        {
            return new Brush.HashKey(this);
        }
    }
}
