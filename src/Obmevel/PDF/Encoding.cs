/*
 * Builds a PDF /Encoding dictionary that starts from WinAnsiEncoding and overrides a run of
 * single-byte codes through a /Differences array. This lets any characters of a font be given byte
 * codes. Add gives each new character the next free code starting at 65, skipping 91–96, so codes
 * fill 65–90 and then 97 onward. CharCode looks up a code already assigned, and Full stops growth
 * at 52 entries. Write must reproduce the same numbering: it emits the start code 65, the first 26
 * glyph names, then 97 and the rest.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Obmevel.PDF.Atoms;

namespace Obmevel.PDF
{
    internal class Encoding : Object
    {
        // Формировка словаря кодировки на основе WinAnsiEncoding.

        // Содержимое форматированное для PDF.
        private List<string>                        _content;
        // Таблица символов.
        private Dictionary<char, int>               _hash;
        // Первый индекс.
        private int                                 _firstIndex;
        // Последний индекс.
        private int                                 _lastIndex;

        // ----------------
        public Encoding()
        {
            // A capacity of 52 matches the limit checked by Full.
            _content    = new List<string>(52);
            _hash       = new Dictionary<char, int>(100);
            // PDF кодировка, которая формируется всегда отсчитывается с 65 (это не код символа).
            // 65 - это код буквы "A" (код не обязательно должен отображаться на тот же самый номер).
            _firstIndex = 65;
            // Starting one below _firstIndex makes the first Add produce exactly 65. While nothing
            // is added, LastIndex reads 64.
            _lastIndex  = _firstIndex - 1;
        }

        // ----------------
        public int FirstIndex
        {
            get
            {
                return _firstIndex;
            }
        }

        // ---------------
        public int LastIndex
        {
            get
            {
                return _lastIndex;
            }
        }

        // -------------------------
        public int CharCode(char ch)
        {
            // A character not yet assigned gives -1. Font.CharCode treats any negative result as
            // "not in this encoding" and moves on to the next one.
            if (_hash.ContainsKey(ch))
            {
                return _hash[ch];
            }
            return -1;
        }

        // -------------------------
        public int Add(char ch, string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            // A character already in the table gets no new code and adds no second name, so
            // _content and _hash stay in step.
            if (!_hash.ContainsKey(ch))
            {
                _lastIndex++;
                // The 27th new character raises _lastIndex from 90 to 91, which jumps it to 97.
                // The 52nd character then gets 97 + 25 = 122, so assigned codes span 65–90 and
                // 97–122.
                if (_lastIndex == 91)    // 65 ... 90 - 26 букв, коды 91 ... 96 пропускаем.
                {
                     _lastIndex+=6;
                }
                // Names are appended in code order, and Write relies on that order to line them up
                // with their codes.
                _content.Add(name);
                _hash.Add(ch, _lastIndex);
            }
            return _lastIndex;
        }

        // ------------
        public bool Full
        {
            get
            {
                // 52 entries fill both 26-code runs, 65–90 and 97–122. Callers must check this
                // before Add, as Font.CharCode does.
                return _content.Count >= 52 ? true : false;
            }
        }

        // ---------------
        public override void Write(Writer writer)
        {
            // nnn 0 obj
            writer.Write(_id);
            writer.Write(" 0 obj");
            writer.Write((byte)10);

            // <<...>>
            Obmevel.PDF.Atoms.Dictionary dictionary = new Obmevel.PDF.Atoms.Dictionary();
            dictionary.WrapBound = 1;
            // /Type /Encoding
            dictionary.Add(new Obmevel.PDF.Atoms.Name("Type"), new Obmevel.PDF.Atoms.Name("Encoding"));
            // /BaseEncoding /WinAnsiEncoding
            dictionary.Add(new Obmevel.PDF.Atoms.Name("BaseEncoding"), new Obmevel.PDF.Atoms.Name("WinAnsiEncoding"));

            int length = _content.Count;
            // An empty encoding writes no /Differences, leaving plain WinAnsiEncoding.
            if (length > 0)
            {
                // Массив различий.
                Obmevel.PDF.Atoms.Array array = new Obmevel.PDF.Atoms.Array();
                array.WrapBound = 16;
                // The first integer in /Differences is the code given to the first name that
                // follows.
                array.Add(new Obmevel.PDF.Atoms.Integer(_firstIndex));

                // Дополняем словарь.
                for (int i = 0; i < length; i++)
                {
                    // 26 символов между 65 ... 90 (/A ... /Z),
                    // следующие идут с кода 97.
                    if (i == 26)
                    {
                        // This mirrors the jump in Add: names 0–25 land on 65–90, and from index
                        // 26 the codes restart at 97.
                        array.Add(new Obmevel.PDF.Atoms.Integer(97));
                    }
                    array.Add(new Obmevel.PDF.Atoms.Name(_content[i]));
                }
                dictionary.Add(new Obmevel.PDF.Atoms.Name("Differences"), array);
            }

            dictionary.Write(writer);
            writer.Write((byte)10);

            // endobj
            writer.Write("endobj");
            writer.Write((byte)10);
        }
    }
}
