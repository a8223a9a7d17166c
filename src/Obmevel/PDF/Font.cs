/*
 * Wraps a TrueType font loaded from a stream and maps characters to single-byte PDF codes,
 * creating PDF font objects as characters are requested. For a non-symbolic font, CharCode reuses
 * a code already assigned in any FontReference. Otherwise it adds the character to the last
 * Encoding until that holds 52 entries, then starts a new FontReference with its own Encoding,
 * Widths and UnicodeMap, all registered with the document. A symbolic font gets one reference
 * covering codes 0–255 and uses the character value as its code. CharCode sets ReferenceIndex,
 * which ResourceName reads, so the resource name must be requested after the code. EmbedData
 * copies the font program into a stream linked as FontFile2.
 */
using System;
using System.IO;
using Obmevel.PDF.Atoms;
using Obmevel.Graphics;

namespace Obmevel.PDF
{
    internal class Font:Object
    {
        // Шрифт TrueType формата.
        private Obmevel.TTF.Font            _ttFont;
        // Дескриптор шрифта.
        private FontDescriptor              _fontDescriptor;
        // Имя шрифта для программиста.
        private string                      _name;
        // Внутреннее имя шрифта.
        private string                      _internalName;
        // Кегль шрифта.
        private float                       _size;
        // Подъем.
        private float                       _ascent;
        // Спуск.
        private float                       _descent;
        // Высота знака.
        private float                       _height;
        // Стиль определенный для экземпляра в программе.
        private Obmevel.Graphics.FontStyle  _style;
        // Стиль определенный внутри шрифта файла.
        private Obmevel.Graphics.FontStyle  _internalStyle;
        // Специальный символ.
        private bool                        _symbolic;
        // Внедрять шрифт в документ.
        private bool                        _embed;
        // Подмножество шрифта.
        private bool                        _subset;
        // Номер отображения шрифта в документе.
        private int                         _index;
        // Список ссылок на кодировочные таблицы.
        private FontReferenceCollection     _references;
        // Обрабатываемая ссылка на кодировочную таблицу.
        private int                         _referenceIndex;

        // --------------------------------------------
        public Font(int index, System.IO.Stream stream)
        {
            // The stream is required because it is parsed immediately into the TrueType font.
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            _index = index;
            _style = FontStyle.Regular;
            _internalStyle  = FontStyle.Regular;
            _references = new FontReferenceCollection();
            // -1 means no reference has been chosen yet. ResourceName treats it like index 0 and
            // returns only "F" plus the font index.
            _referenceIndex = -1;

            _ttFont = new Obmevel.TTF.Font(stream);

            if (_ttFont.Name != null)
            {
                _internalName = _ttFont.Name;
            }
            else
            {
                // This fallback is used when the font has no name; for example, index 2 gives
                // "PDF_2".
                _internalName = "PDF_" + _index.ToString();
            }

            // Если шрифт содержит ошибки (необрабатываемая информация).
            if (_ttFont.Corrupted == true)
            {
                // A corrupted font returns early with ascent, descent and height left at 0 and no
                // FontDescriptor. This is why CharCode and EmbedData check Corrupted before
                // touching the descriptor.
                return;
            }

            _ascent         = _ttFont.Ascent;
            _descent        = _ttFont.Descent;
            _height         = _ttFont.Height;
            _symbolic       = _ttFont.Symbolic;
            _internalStyle  = _ttFont.Style;

            // One descriptor is shared by every FontReference of this font. Its metrics are copied
            // from the TrueType data, replacing the descriptor's defaults.
            _fontDescriptor             = new FontDescriptor();
            _fontDescriptor.FontName    = _internalName;
            _fontDescriptor.FontAscent  = _ttFont.Descriptor.FontAscent;
            _fontDescriptor.FontDescent = _ttFont.Descriptor.FontDescent;
            _fontDescriptor.FontCapHeight = _ttFont.Descriptor.FontCapHeight;
            _fontDescriptor.FontStemVertical = _ttFont.Descriptor.FontStemVertical;
            _fontDescriptor.FontBBox        = _ttFont.Descriptor.FontBBox;
            _fontDescriptor.FontItalicAngle = _ttFont.Descriptor.FontItalicAngle;
            _fontDescriptor.FontFlags       = _ttFont.Descriptor.FontFlags;
        }

        // -------------------
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        // -----------------------
        public string InternalName
        {
            get
            {
                return _internalName;
            }
        }

        // -----------------
        public float Size
        {
            get
            {
                return _size;
            }
            set
            {
                _size = value;
            }
        }

        // -----------------
        public float Ascent
        {
            get
            {
                return _ascent;
            }
        }

        // ------------------
        public float Descent
        {
            get
            {
                return _descent;
            }
        }

        // ----------------
        public float Height
        {
            get
            {
                return _height;
            }
        }

        // -------------------------
        public FontStyle Style
        {
            get
            {
                return _style;
            }
            set
            {
                _style = value;
            }
        }

        // ----------------------------
        public FontStyle InternalStyle
        {
            get
            {
                return _internalStyle;
            }
        }

        // ------------------------------------
        public FontReferenceCollection References
        {
            get
            {
                return _references;
            }
        }

        // ------------------------
        public int ReferenceIndex
        {
            get
            {
                return _referenceIndex;
            }
            set
            {
                _referenceIndex = value;
            }
        }

        // --------------------
        public bool Symbolic
        {
            get
            {
                return _symbolic;
            }
        }

        // --------------
        public bool Embed
        {
            get
            {
                return _embed;
            }
            set
            {
                _embed = value;
            }
        }

        // ---------------
        public bool Subset
        {
            get
            {
                return _subset;
            }
            set
            {
                _subset = value;
            }
        }

        // -----------------------
        public int GlyphWidth(char ch)
        {
            return _ttFont.GlyphWidth(ch);
        }

        // -----------------------
        public ushort GlyphId(char ch)
        {
            return _ttFont.GlyphId(ch);
        }

        // --------------------------
        public int CharCode(char ch)
        {
            // Если повреждение.
            if (_ttFont.Corrupted == true)
            {
                // A corrupted font maps every character to 0 and creates no PDF objects.
                return 0;
            }

            // The glyph is recorded in the TTF font's ActiveGlyphs set before any code is chosen,
            // including for symbolic fonts.
            _ttFont.ActiveGlyphs.Add(_ttFont.GlyphId(ch));

            int referenceCount = _references.Count;
            FontReference reference;

            // Специальные шрифты.
            if (_symbolic == true)
            {
                // Only the first call for a symbolic font builds its single reference; later calls
                // go straight to returning the character.
                if (referenceCount == 0)
                {
                    // Формируем таблицу.
                    reference = new FontReference(_referenceIndex + 1);
                    // _referenceIndex is still -1 here, so this reference gets index 0.
                    // _referenceIndex is never changed on the symbolic path.
                    reference.Font = this;
                    reference.FontDescriptor = _fontDescriptor;
                    Widths widths = new Widths(true);
                    int i;
                    // The widths table covers every code from 0 to 255, matching the /FirstChar 0
                    // and /LastChar 255 that FontReference writes when there is no encoding.
                    for (i = (char)0; i < 256; i++)
                    {
                        widths.Add(GlyphWidth((char)i));
                    }
                    reference.Widths = widths;
                    UnicodeMap unicodeMap = new UnicodeMap(reference);
                    for (i = (char)0; i < 256; i++)
                    {
                        // The ToUnicode map is an identity mapping: code i stands for character i.
                        unicodeMap.Add((char)i, i);
                    }
                    reference.UnicodeMap = unicodeMap;

                    // Регистрируем.
                    _references.Add(reference);
                    // The descriptor is registered once, either here on the symbolic path or at
                    // the later branch on the first non-symbolic call.
                    _document.Add(_fontDescriptor);
                    _document.Add(reference);
                    _document.Add(widths);
                    _document.Add(unicodeMap);
                }

                return ch;
            }

            Encoding encoding;
            int charCode;
            // Ищем символ через уже существующие кодировки.
            for (int i = 0; i < referenceCount; i++)
            {
                // The first encoding that already holds the character wins. Its position becomes
                // _referenceIndex so that ResourceName selects the matching font resource.
                reference = _references[i];
                encoding = reference.Encoding;
                charCode = encoding.CharCode(ch);
                if (charCode >= 0)
                {
                    _referenceIndex = i;
                    return charCode;
                }
            }

            // Пробуем воспользоваться последней кодировкой,
            // если там есть свободные символы.
            if (referenceCount > 0)
            {
                // Only the last reference can have room, because a new reference is created only
                // when the previous last one is full.
                reference = _references[referenceCount - 1];
                encoding = reference.Encoding;
                if (encoding.Full == false)
                {
                    // The encoding, the Unicode map and the widths are appended together, so the
                    // nth width and mapping belong to the nth code.
                    charCode = encoding.Add(ch, _ttFont.AGLName(ch));
                    reference.UnicodeMap.Add(ch, charCode);
                    reference.Widths.Add(GlyphWidth(ch));
                    _referenceIndex = referenceCount - 1;
                    return charCode;
                }
            }
            else
            {
                // No reference exists yet, so this is the first non-symbolic call, and the shared
                // descriptor is registered exactly once.
                _document.Add(_fontDescriptor);
            }

            // Создаем новую кодировку.
            _referenceIndex = referenceCount;
            // The reference index is the count plus 1. With no references this gives index 1 and
            // _referenceIndex 0; a second reference gets index 2 and _referenceIndex 1.
            reference = new FontReference(_referenceIndex + 1);
            reference.Font = this;
            reference.FontDescriptor = _fontDescriptor;
            encoding = new Encoding();
            charCode = encoding.Add(ch, _ttFont.AGLName(ch));
            reference.Encoding = encoding;
            Widths widths_ = new Widths(false);
            widths_.Add(GlyphWidth(ch));
            reference.Widths = widths_;
            UnicodeMap unicodeMap_ = new UnicodeMap(reference);
            unicodeMap_.Add(ch, charCode);
            reference.UnicodeMap = unicodeMap_;

            // Регистрируем.
            _references.Add(reference);
            // The reference and the three objects it points to are all registered, so its indirect
            // references resolve when the document is written.
            _document.Add(reference);
            _document.Add(encoding);
            _document.Add(widths_);
            _document.Add(unicodeMap_);

            return charCode;
        }

        // --------------------
        public string ResourceName()
        {
            // This returns the name of whichever reference the last CharCode call selected.
            return ResourceName(_referenceIndex);
        }

        // ------------------------------
        public string ResourceName(int index)
        {
            // Positions 0 and -1 give a plain "F" plus the font index. Later positions append the
            // reference's own name; for example, font 2 at position 1 gives "F2" + "R2" = "F2R2".
            if (index > 0)
            {
                return "F" + _index.ToString() + _references[index].ResourceName();
            }
            else
            {
                return "F" + _index.ToString();
            }
        }

        // -------------------
        public void EmbedData()
        {
            // Если шрифт содержит ошибки (необрабатываемая информация)
            // внедрять его не нужно.
            if (_ttFont.Corrupted == true)
            {
                // A corrupted font has no descriptor to attach a stream to, so nothing is
                // embedded.
                return;
            }

            // Формируем подмножество символов.
            if (_subset == true)
            {
                // When Subset is set, the TTF font's Subset(false) runs before its stream is read
                // below.
                _ttFont.Subset(false);
            }

            // Поток со шрифтом.
            Stream stream = new Stream();
            // The descriptor only references the stream; the stream object itself is registered
            // with the document at the end of this method.
            _fontDescriptor.FontFile2 = stream;
            Writer writer = new Writer(stream.Content);

            int length = 0;
            // The font stream is rewound so that the copy starts from its first byte.
            _ttFont.Stream.Position = 0;
            if (_ttFont.Stream is MemoryStream)
            {
                // In both branches the length is the whole font stream, and it is taken before
                // copying. A MemoryStream is copied through ToArray, and any other stream is
                // copied directly.
                length = (int)_ttFont.Stream.Length;
                writer.WriteUnchecked(((MemoryStream)_ttFont.Stream).ToArray());
            }
            else
            {
                length = (int)_ttFont.Stream.Length;
                writer.WriteUnchecked(_ttFont.Stream);
            }

            // The length is stored as a separate indirect object and referenced from /Length1, the
            // font program's original length required for FontFile2 streams.
            Object lengthObject = new Object(new Integer(length));
            _document.Add(lengthObject);
            stream.Dictionary.Add(new Name("Length1"), new Reference(lengthObject));

            _document.Add(stream);
        }
    }
}
