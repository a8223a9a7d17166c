/*
 * Describes how list items are marked: a bullet type, the style it is drawn with, a format
 * template, a custom glyph code, an indent and X/Y offsets. Ten ready-made instances, one per
 * named BulletType, are built when the type is first used and registered in a name-keyed table, so
 * callers can reach them through the static properties or by name through GetBullets. Every other
 * constructor funnels into the three-argument one, which rejects a null style and chooses the
 * template from the type.
 */
using System;
using System.Collections.Generic;

using Obmevel.Report.Text;

namespace Obmevel.Report.List
{
    public class Bullets
    {
        #region Static fields

        /// <summary>
        /// Lookup table for GetBullets, keyed by the exact type names added in the static
        /// constructor; 25 is only its starting capacity.
        /// </summary>
        private static Dictionary<string, Bullets> _bullets = new Dictionary<string, Bullets>(25);
        /// <summary>
        /// Shared instances, each with the 15 indent and the default text style; static field
        /// initializers run in textual order before the static constructor body, so all of them
        /// exist by the time they are added to the table.
        /// </summary>
        private static Bullets _bulletsBlackCircle = new Bullets(BulletType.BlackCircle);
        private static Bullets _bulletsWhiteCircle = new Bullets(BulletType.WhiteCircle);
        private static Bullets _bulletsBlackSquare = new Bullets(BulletType.BlackSquare);
        private static Bullets _bulletsWhiteSquare = new Bullets(BulletType.WhiteSquare);
        private static Bullets _bulletsAsterisk = new Bullets(BulletType.Asterisk);
        private static Bullets _bulletsDecimal = new Bullets(BulletType.Decimal);
        private static Bullets _bulletsSmallLetters = new Bullets(BulletType.SmallLetters);
        private static Bullets _bulletsBigLetters = new Bullets(BulletType.BigLetters);
        private static Bullets _bulletsSmallRoman = new Bullets(BulletType.SmallRoman);
        private static Bullets _bulletsBigRoman = new Bullets(BulletType.BigRoman);

        #endregion

        #region ClassBullets construction

        /// <summary>
        /// Registers the shared instances; keys are case-sensitive because the dictionary uses the
        /// default string comparer, so GetBullets("decimal") returns null.
        /// </summary>
        static Bullets()
        {
            _bullets.Add("BlackCircle", _bulletsBlackCircle);
            _bullets.Add("WhiteCircle", _bulletsWhiteCircle);
            _bullets.Add("BlackSquare", _bulletsBlackSquare);
            _bullets.Add("WhiteSquare", _bulletsWhiteSquare);
            _bullets.Add("Asterisk", _bulletsAsterisk);
            _bullets.Add("Decimal", _bulletsDecimal);
            _bullets.Add("SmallLetters", _bulletsSmallLetters);
            _bullets.Add("BigLetters", _bulletsBigLetters);
            _bullets.Add("SmallRoman", _bulletsSmallRoman);
            _bullets.Add("BigRoman", _bulletsBigRoman);
        }
        
        #endregion

        #region ClassBullets fields

        private BulletType _type;
        private Style _style;
        private string _template;
        private int _glyph;
        private float _indent;
        private float _offsetX;
        private float _offsetY;

        #endregion

        #region The public ClassBullets part

        public Bullets()
            : this(BulletType.BlackCircle, 15f, Text.Text.DefaultStyle)
        { }

        public Bullets(BulletType type)
            : this(type, 15f, Text.Text.DefaultStyle)
        { }

        public Bullets(BulletType type, Style style)
            : this(type, 15f, style)
        { }

        /// <summary>
        /// The glyph constructors chain with type Custom and store the code afterwards, because the
        /// chained constructor leaves the glyph at zero; Custom gets the ')' template like every
        /// non-Decimal type.
        /// </summary>
        public Bullets(int glyph)
            : this(BulletType.Custom, 15f, Text.Text.DefaultStyle)
        {
            this._glyph = glyph;
        }

        public Bullets(int glyph, Style style)
            : this(BulletType.Custom, 15f, style)
        {
            this._glyph = glyph;
        }

        /// <summary>
        /// Decimal is the only type given the "{0}." template; all others, Custom included, get
        /// "{0})". Offsets start at zero, and the glyph stays zero unless a glyph constructor or
        /// the Glyph setter changes it.
        /// </summary>
        public Bullets(BulletType type, float indent, Style style)
        {
            if (style == null)
                throw new ArgumentNullException("style");

            _type = type;

            if (_type == BulletType.Decimal)
                _template = "{0}.";
            else
                _template = "{0})";

            _indent = indent;
            _style = style;
        }

        /// <summary>
        /// Returns the shared instance registered under name, or null when name is null or not one
        /// of the ten registered keys; it never creates an instance.
        /// </summary>
        public static Bullets GetBullets(string name)
        {
            if (name == null)
                return null;

            if (_bullets.ContainsKey(name))
            {
                return _bullets[name];
            }

            return null;
        }

        #endregion
        
        #region Public properties

        /// <summary>
        /// Each of these properties returns the same shared instance on every call, so changing
        /// that instance's properties changes it for every caller that uses it.
        /// </summary>
        public static Bullets BlackCircle
        {
            get { return _bulletsBlackCircle; }
        }

        public static Bullets WhiteCircle
        {
            get { return _bulletsWhiteCircle; }
        }

        public static Bullets BlackSquare
        {
            get { return _bulletsBlackSquare; }
        }

        public static Bullets WhiteSquare
        {
            get { return _bulletsWhiteSquare; }
        }

        public static Bullets Asterisk
        {
            get { return _bulletsAsterisk; }
        }

        public static Bullets Decimal
        {
            get { return _bulletsDecimal; }
        }

        public static Bullets SmallLetters
        {
            get { return _bulletsSmallLetters; }
        }

        public static Bullets BigLetters
        {
            get { return _bulletsBigLetters; }
        }

        public static Bullets SmallRoman
        {
            get { return _bulletsSmallRoman; }
        }

        public static Bullets BigRoman
        {
            get { return _bulletsBigRoman; }
        }

        public BulletType Type
        {
            get { return _type; }
            // Changing the type later does not recompute the template; it keeps whatever the
            // constructor or the Template setter put there.
            set { _type = value; }
        }

        public Style Style
        {
            get { return _style; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException();
                _style = value;
            }
        }

        public string Template
        {
            get { return _template; }
            // Null throws ArgumentNullException; an empty string is accepted as it is.
            set
            {
                if (value == null)
                    throw new ArgumentNullException();
                _template = value;
            }
        }

        public int Glyph
        {
            get { return _glyph; }
            set { _glyph = value; }
        }

        public float Indent
        {
            get { return _indent; }
            set { _indent = value; }
        }

        public float OffsetX
        {
            get { return _offsetX; }
            set { _offsetX = value; }
        }

        public float OffsetY
        {
            get { return _offsetY; }
            set { _offsetY = value; }
        }
        #endregion
    }
}
