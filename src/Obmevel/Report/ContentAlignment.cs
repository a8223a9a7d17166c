using System;

namespace Obmevel.Report
{
    /// <summary>
    /// Выравнивание содержимого.
    /// </summary>
    public class ContentAlignment
    {
        private Alignment _h;
        private Alignment _v;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContentAlignment"/> class.
        /// </summary>
        public ContentAlignment()
            : this(Alignment.Left, Alignment.Top)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContentAlignment"/> class.
        /// </summary>
        /// <param name="alignment">Выравнивание.</param>
        public ContentAlignment(Alignment alignment)
        {
            // Horizontal values keep Top as the vertical part, and vertical values keep Left as
            // the horizontal part. Justify counts as horizontal here, although both setters also
            // accept it as vertical.
            switch (alignment)
            {
                case Alignment.Left:
                case Alignment.Center:
                case Alignment.Right:
                case Alignment.Justify:
                    _h = alignment;
                    _v = Alignment.Top;
                    break;

                case Alignment.Top:
                case Alignment.Middle:
                case Alignment.Bottom:
                    _h = Alignment.Left;
                    _v = alignment;
                    break;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContentAlignment"/> class.
        /// </summary>
        /// <param name="h">Горизонтальное выравнивание.</param>
        /// <param name="v">Вертикальное выравнивание.</param>
        public ContentAlignment(Alignment h, Alignment v)
        {
            // Each axis accepts its own three values plus Justify. A value for the other axis
            // throws ArgumentException naming the offending parameter, for example Top passed as
            // h.
            switch (h)
            {
                case Alignment.Left:
                case Alignment.Center:
                case Alignment.Right:
                case Alignment.Justify:
                    _h = h;
                    break;

                default:
                    throw new ArgumentException("Left, Center, Right, Justify", "h");
            }

            switch (v)
            {
                case Alignment.Justify:
                case Alignment.Top:
                case Alignment.Middle:
                case Alignment.Bottom:
                    _v = v;
                    break;

                default:
                    throw new ArgumentException("Top, Middle, Bottom, Justify", "v");
            }
        }

        /// <summary>
        /// Gets the left.
        /// </summary>
        /// <value>Выравнивание по левому краю.</value>
        public static ContentAlignment Left
        {
            // Every read builds a new instance, so a caller may change the result without
            // affecting later reads.
            get
            {
                return new ContentAlignment(Alignment.Left);
            }
        }

        /// <summary>
        /// Gets the center.
        /// </summary>
        /// <value>Выравнивание по центру.</value>
        public static ContentAlignment Center
        {
            get
            {
                return new ContentAlignment(Alignment.Center);
            }
        }

        /// <summary>
        /// Gets the right.
        /// </summary>
        /// <value>Выравнивания по правому краю.</value>
        public static ContentAlignment Right
        {
            get
            {
                return new ContentAlignment(Alignment.Right);
            }
        }

        /// <summary>
        /// Gets the justify.
        /// </summary>
        /// <value>Выравнивания по ширине.</value>
        public static ContentAlignment Justify
        {
            get
            {
                return new ContentAlignment(Alignment.Justify);
            }
        }

        /// <summary>
        /// Gets or sets the horizontal.
        /// </summary>
        /// <value>Горизонтальное выравнивание.</value>
        public Alignment Horizontal
        {
            get
            {
                return _h;
            }

            // The rule matches the two-argument constructor, but the exception here carries no
            // parameter name.
            set
            {
                switch (value)
                {
                    case Alignment.Left:
                    case Alignment.Center:
                    case Alignment.Right:
                    case Alignment.Justify:
                        _h = value;
                        break;

                    default:
                        throw new ArgumentException("Left, Center, Right, Justify");
                }
            }
        }

        /// <summary>
        /// Gets or sets the vertical.
        /// </summary>
        /// <value>Вертикальное выравнивание.</value>
        public Alignment Vertical
        {
            get
            {
                return _v;
            }

            set
            {
                switch (value)
                {
                    case Alignment.Justify:
                    case Alignment.Top:
                    case Alignment.Middle:
                    case Alignment.Bottom:
                        _v = value;
                        break;

                    default:
                        throw new ArgumentException("Top, Middle, Bottom, Justify");
                }
            }
        }

        /// <summary>
        /// Parses the specified string representation.
        /// </summary>
        /// <param name="value">Строковое представление.</param>
        /// <returns>Выравнивание.</returns>
        public static ContentAlignment Parse(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // Zero tokens give Left/Top. One token goes through the single-value constructor, so
            // Middle alone becomes Left/Middle. With two or more tokens, the first is horizontal
            // and the second vertical; any further tokens are ignored.
            var split = Obmevel.Utils.Converter.Split(value);
            var l = split.Length;

            if (l == 0)
            {
                return new ContentAlignment();
            }

            // Enum.Parse is case-sensitive here and throws ArgumentException for a name Alignment
            // does not define.
            var h = (Alignment)Enum.Parse(typeof(Alignment), split[0]);

            if (l == 1)
            {
                return new ContentAlignment(h);
            }

            var v = (Alignment)Enum.Parse(typeof(Alignment), split[1]);
            return new ContentAlignment(h, v);
        }
    }
}
