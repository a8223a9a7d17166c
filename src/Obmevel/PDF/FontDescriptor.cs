/*
 * Holds the metrics of one font and writes them as a PDF /FontDescriptor dictionary. Its
 * properties are write-only setters, filled by Font from the TrueType data, and fields left unset
 * keep the constructor defaults. Write always emits /Ascent, /Descent, /CapHeight, /Flags,
 * /ItalicAngle, /StemV, /StemH and /FontBBox. It adds /FontName only when the name is non-empty,
 * and a font-file reference only for each stream that has been set. The referenced stream objects
 * must be registered with the document separately, as Font.EmbedData does for FontFile2.
 */
using System;
using System.Collections.Generic;
using Obmevel.PDF.Atoms;
using Obmevel.Graphics;

namespace Obmevel.PDF
{
    internal class FontDescriptor:Object
    {
        // Имя шрифта.
        private string              _fontName;
        // Подъем.
        private int                 _fontAscent;
        // Спуск.
        private int                 _fontDescent;
        // Высота заглавной буквы.
        private int                 _fontCapHeight;
        // Флаги шрифта (см. Adobe PDF Reference - Font Descriptor Flags).
        private ulong               _fontFlags;
        // Прямоугольник ограничивающий размеры букв.
        private Obmevel.Graphics.Rectangle _fontBBox;
        // Угол наклона шрифтового изображения от вертикали (положительный - наклон вправо).
        private float               _fontItalicAngle;
        // Ширина толстых вертикальных штрихов.
        private int                 _fontStemVertical;
        // Ширина толстых горизонтальных штрихов.
        private int                 _fontStemHorizontal;

        // PostScript Type1.
        private Stream              _fontFile1;
        // TrueType.
        private Stream              _fontFile2;
        // Любой формат кроме PostScript Type1.
        private Stream              _fontFile3;

        // --------------------------
        public FontDescriptor()
        {
            // Задаем значения первоначальные на случай,
            // если они не были перекрыты перед использованием.
            _fontAscent         = 800;
            // These fallbacks use the 1000-unit glyph space of PDF font metrics: 800 above and 200
            // below the baseline together span 1000 units.
            _fontDescent        = -200;
            _fontCapHeight      = 700;
            // 0x20 | 0x08 = 0x28 = 40, the value shown in the "/Flags 40" note in Write.
            _fontFlags          = 0x20L | 0x08L;  // Nonsymbolic, Serif.

            // This default box applies until Font assigns the bounding box from the TrueType
            // descriptor.
            _fontBBox = new Obmevel.Graphics.Rectangle(-50.0f, -200.0f, 1050.0f, 1200.0f);
        }

        // -------------------------
        public string FontName
        {
            set
            {
                _fontName = value;
            }
        }

        // -------------------------
        public int FontAscent
        {
            set
            {
                _fontAscent = value;
            }
        }

        // -------------------------
        public int FontDescent
        {
            set
            {
                _fontDescent = value;
            }
        }

        // --------------------------
        public int FontCapHeight
        {
            set
            {
                _fontCapHeight = value;
            }
        }

        /// <summary>
        /// This holds the bit flags written as /Flags; Font copies them from the TrueType
        /// descriptor, replacing the default of 40.
        /// </summary>
        public ulong FontFlags
        {
            set
            {
                _fontFlags = value;
            }
        }

        // --------------------------
        public Obmevel.Graphics.Rectangle FontBBox
        {
            set
            {
                // Write always passes the box to /FontBBox, so a null value is rejected here
                // rather than at write time.
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                _fontBBox = value;
            }
        }

        // --------------------------
        public float FontItalicAngle
        {
            set
            {
                _fontItalicAngle = value;
            }
        }

        // --------------------------
        public int FontStemVertical
        {
            set
            {
                _fontStemVertical = value;
            }
        }

        // --------------------------
        public int FontStemHorizontal
        {
            // Font's constructor sets FontStemVertical but not this property, so fonts built by it
            // write /StemH as 0.
            set
            {
                _fontStemHorizontal = value;
            }
        }

        // --------------------------
        public Stream FontFile1
        {
            set
            {
                _fontFile1 = value;
            }
        }

        // --------------------------
        public Stream FontFile2
        {
            set
            {
                _fontFile2 = value;
            }
        }

        // --------------------------
        public Stream FontFile3
        {
            set
            {
                _fontFile3 = value;
            }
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

            // /Type /FontDescriptor
            dictionary.Add(new Obmevel.PDF.Atoms.Name("Type"), new Obmevel.PDF.Atoms.Name("FontDescriptor"));

            // /FontName / #
            if (string.IsNullOrEmpty(_fontName) == false)
            {
                // A null or empty name leaves /FontName out.
                dictionary.Add(new Obmevel.PDF.Atoms.Name("FontName"), new Obmevel.PDF.Atoms.Name(_fontName));
            }

            // /Ascent 800
            dictionary.Add(new Obmevel.PDF.Atoms.Name("Ascent"), new Obmevel.PDF.Atoms.Integer(_fontAscent));

            // /Descent -200
            dictionary.Add(new Obmevel.PDF.Atoms.Name("Descent"), new Obmevel.PDF.Atoms.Integer(_fontDescent));

            // /CapHeight 700
            dictionary.Add(new Obmevel.PDF.Atoms.Name("CapHeight"), new Obmevel.PDF.Atoms.Integer(_fontCapHeight));

            // /Flags 40
            dictionary.Add(new Obmevel.PDF.Atoms.Name("Flags"), new Obmevel.PDF.Atoms.Flags(_fontFlags));

            // /ItalicAngle 0
            dictionary.Add(new Obmevel.PDF.Atoms.Name("ItalicAngle"), new Obmevel.PDF.Atoms.Real(_fontItalicAngle));

            // /StemV 0
            dictionary.Add(new Obmevel.PDF.Atoms.Name("StemV"), new Obmevel.PDF.Atoms.Integer(_fontStemVertical));

            // /StemH 0
            dictionary.Add(new Obmevel.PDF.Atoms.Name("StemH"), new Obmevel.PDF.Atoms.Integer(_fontStemHorizontal));

            // /FontBBox [x x x x]
            dictionary.Add(new Obmevel.PDF.Atoms.Name("FontBBox"), new Obmevel.PDF.Atoms.Rectangle(_fontBBox));

            // /FontFile #
            if (_fontFile1 != null)
            {
                // Font files are written as indirect references only. Each stream must also be
                // added to the document, or the reference has no object behind it.
                dictionary.Add(new Obmevel.PDF.Atoms.Name("FontFile"), new Obmevel.PDF.Atoms.Reference(_fontFile1));
            }
            // /FontFile2 #
            if (_fontFile2 != null)
            {
                // This is set by Font.EmbedData for embedded TrueType data.
                dictionary.Add(new Obmevel.PDF.Atoms.Name("FontFile2"), new Obmevel.PDF.Atoms.Reference(_fontFile2));
            }
            // /FontFile3 #
            if (_fontFile3 != null)
            {
                dictionary.Add(new Obmevel.PDF.Atoms.Name("FontFile3"), new Obmevel.PDF.Atoms.Reference(_fontFile3));
            }

            dictionary.Write(writer);
            writer.Write((byte)10);

            // endobj
            writer.Write("endobj");
            writer.Write((byte)10);
        }
    }
}
