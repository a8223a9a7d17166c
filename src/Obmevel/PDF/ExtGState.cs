/*
 * Represents a PDF extended graphics state object that carries a stroke opacity and a fill
 * opacity. ResourceName gives the name, "GS" plus the index, under which content streams refer to
 * this state. Write emits a dictionary with /CA for stroke and /ca for fill opacity. GetHashKey
 * builds a key from the two opacities alone, not from the index.
 */
using System;
using System.Collections.Generic;
using Obmevel.PDF.Atoms;

namespace Obmevel.PDF
{
    internal partial class ExtGState : Object
    {
        // Индекс расширенного графического стиля.
        private int     _index;
        // Прозрачность линии.
        private float   _strokeOpacity;
        // Прозрачность заполнения.
        private float   _fillOpacity;

        // ----------------------------------------
        public ExtGState(int index,
                         float strokeOpacity,
                         float fillOpacity)
        {
            // The opacities are stored and later written as given, without range checks; PDF
            // expects values from 0 to 1.
            _index          = index;
            _strokeOpacity  = strokeOpacity;
            _fillOpacity    = fillOpacity;
        }

        // --------------------
        public string ResourceName()
        {
            // For example, index 3 gives "GS3".
            return "GS" + _index.ToString();
        }

        // ---------------
        public override void Write(Writer writer)
        {
            // nnn 0 obj
            writer.Write(_id);
            writer.Write(" 0 obj");
            writer.Write((byte)10);

            // << ... >>
            Obmevel.PDF.Atoms.Dictionary dictionary = new Obmevel.PDF.Atoms.Dictionary();
            dictionary.WrapBound = 1;
            
            // /Type /ExtGState
            dictionary.Add(new Obmevel.PDF.Atoms.Name("Type"), new Obmevel.PDF.Atoms.Name("ExtGState"));
            // CA
            dictionary.Add(new Obmevel.PDF.Atoms.Name("CA"), new Obmevel.PDF.Atoms.Real(_strokeOpacity));
            // ca
            dictionary.Add(new Obmevel.PDF.Atoms.Name("ca"), new Obmevel.PDF.Atoms.Real(_fillOpacity));

            // /CA and /ca differ only in case. PDF names are case-sensitive, so stroke and fill
            // stay distinct.
            dictionary.Write(writer);
            writer.Write((byte)10);

            // endobj
            writer.Write("endobj");
            writer.Write((byte)10);
        }

        // -----------------
        public HashKey GetHashKey()
        {
            // The index is left out of the key, so two states with different indexes but the same
            // opacities yield keys built from the same values.
            return new HashKey(_strokeOpacity, _fillOpacity);
        }
    }
}
