/*
 * Represents one PDF /Font dictionary for a TrueType font. A Font may need several, because each
 * Encoding holds at most 52 codes. A FontReference ties together the owning Font, the shared
 * FontDescriptor, and its own Encoding, Widths and ToUnicode map, all set by Font.CharCode before
 * writing. Write emits /Subtype /TrueType and /BaseFont from the font's internal name.
 * Non-symbolic fonts with an encoding get /FirstChar, /LastChar and an /Encoding reference.
 * Otherwise the range is 0–255 with no /Encoding. Optional entries appear only when set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Obmevel.PDF.Atoms;

namespace Obmevel.PDF
{
    internal class FontReference : Object
    {
        // Номер отображения шрифта.
        private int                 _index;
        // Ссылка на шрифт.
        private Font                _font;
        // Дескриптор шрифта.
        private FontDescriptor      _fontDescriptor;
        // Ссылка на набор кодовой страницы.
        private Encoding            _encoding;
        // Ширина символов.
        private Widths              _widths;
        // Таблица.
        private UnicodeMap          _unicodeMap;

        // ------------------------------
        public FontReference(int index)
        {
            // Font passes its reference count plus 1, so indexes start at 0 for the symbolic
            // reference and at 1 for non-symbolic ones.
            _index = index;
        }

        // -----------------
        public Font Font
        {
            get
            {
                return _font;
            }
            set
            {
                _font = value;
            }
        }

        // -------------------------------
        public FontDescriptor FontDescriptor
        {
            get
            {
                return _fontDescriptor;
            }
            set
            {
                _fontDescriptor = value;
            }
        }

        // ---------------------
        public Encoding Encoding
        {
            get
            {
                return _encoding;
            }
            set
            {
                _encoding = value;
            }
        }

        // ---------------
        public Widths Widths
        {
            get
            {
                return _widths;
            }
            set
            {
                _widths = value;
            }
        }

        // --------------------
        public UnicodeMap UnicodeMap
        {
            get
            {
                return _unicodeMap;
            }
            set
            {
                _unicodeMap = value;
            }
        }

        // ----------------------
        public string ResourceName()
        {
            // For example, index 2 gives "R2". Font.ResourceName appends this to "F" plus the font
            // index for every reference after the first.
            return "R" + _index.ToString();
        }

        // -----------------
        public override void Write(Writer writer)
        {
            // nnn 0 obj
            writer.Write(_id);
            writer.Write(" 0 obj");
            writer.Write((byte)10);

            // <<...>>
            Obmevel.PDF.Atoms.Dictionary dictionary = new Obmevel.PDF.Atoms.Dictionary();
            dictionary.WrapBound = 1;

            // /Type /Font
            dictionary.Add(new Obmevel.PDF.Atoms.Name("Type"), new Obmevel.PDF.Atoms.Name("Font"));
            // Without a font, the dictionary has only /Type plus whichever of widths, descriptor
            // and map are set.
            if (_font != null)
            {
                // /Subtype /TrueType
                dictionary.Add(new Obmevel.PDF.Atoms.Name("Subtype"), new Obmevel.PDF.Atoms.Name("TrueType"));

                // /BaseFont /#
                dictionary.Add(new Obmevel.PDF.Atoms.Name("BaseFont"), new Obmevel.PDF.Atoms.Name(_font.InternalName));
                // /FirstChar is 65 and /LastChar is the last assigned code. For example, 30
                // characters take codes 65–90 and then 97–100, so /LastChar is 100.
                if (_font.Symbolic == false && _encoding != null)
                {
                    // /FirstChar ###
                    dictionary.Add(new Obmevel.PDF.Atoms.Name("FirstChar"), new Obmevel.PDF.Atoms.Integer(_encoding.FirstIndex));

                    // /LastChar ###
                    dictionary.Add(new Obmevel.PDF.Atoms.Name("LastChar"), new Obmevel.PDF.Atoms.Integer(_encoding.LastIndex));

                    // /Encoding nnn 0 R
                    dictionary.Add(new Obmevel.PDF.Atoms.Name("Encoding"), new Obmevel.PDF.Atoms.Reference(_encoding));
                }
                else
                {
                    // The symbolic case pairs with the 256-entry widths table and identity map
                    // that Font builds, covering codes 0–255.
                    dictionary.Add(new Obmevel.PDF.Atoms.Name("FirstChar"), new Obmevel.PDF.Atoms.Integer(0));
                    dictionary.Add(new Obmevel.PDF.Atoms.Name("LastChar"), new Obmevel.PDF.Atoms.Integer(255));
                }
            }

            // /Widths [#...#]
            if (_widths != null)
            {
                // Widths, descriptor and map are all indirect references, so each must be a
                // registered object; Font.CharCode registers them when it creates the reference.
                dictionary.Add(new Obmevel.PDF.Atoms.Name("Widths"), new Obmevel.PDF.Atoms.Reference(_widths));
            }
            
            // /FontDescriptor nnn 0 R
            if (_fontDescriptor != null)
            {
                dictionary.Add(new Obmevel.PDF.Atoms.Name("FontDescriptor"), new Obmevel.PDF.Atoms.Reference(_fontDescriptor));
            }
            
            // /ToUnicode nnn 0 R
            if (_unicodeMap != null)
            {
                dictionary.Add(new Obmevel.PDF.Atoms.Name("ToUnicode"), new Obmevel.PDF.Atoms.Reference(_unicodeMap));
            }

            dictionary.Write(writer);
            writer.Write((byte)10);

            // endobj
            writer.Write("endobj");
            writer.Write((byte)10);
        }
    }
}
