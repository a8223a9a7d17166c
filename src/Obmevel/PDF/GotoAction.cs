/*
 * Writes a PDF action object of subtype /GoTo that jumps to a destination. The destination atom is
 * required and is placed directly as the /D value, so its own serialisation determines the page
 * and view written. The object is framed like the other objects here, between "id 0 obj" and
 * "endobj".
 */
using System;
using System.Collections.Generic;
using Obmevel.PDF.Atoms;

namespace Obmevel.PDF
{
    internal class GotoAction : Action
    {
        // Назначение отображения страницы.
        private Obmevel.PDF.Atoms.Destination _destination;

        // ----------------------------------------------
        public GotoAction(Obmevel.PDF.Atoms.Destination destination)
        {
            // The destination is checked here because Write always emits /D and would otherwise
            // pass a null value into the dictionary.
            if (destination == null)
            {
                throw new ArgumentNullException("destination");
            }
            _destination = destination;
        }

        // --------------------
        public override void Write(Writer writer)
        {
            // nnn 0 obj
            writer.Write(_id);
            writer.Write(" 0 obj");
            writer.Write((byte)10);

            // <<...>>
            Obmevel.PDF.Atoms.Dictionary dictionary = new Obmevel.PDF.Atoms.Dictionary();
            dictionary.WrapBound = 1;

            // /Type /Action
            dictionary.Add(new Obmevel.PDF.Atoms.Name("Type"), new Obmevel.PDF.Atoms.Name("Action"));
            // /S /GoTo
            dictionary.Add(new Obmevel.PDF.Atoms.Name("S"), new Obmevel.PDF.Atoms.Name("GoTo"));
            // /D /#
            dictionary.Add(new Obmevel.PDF.Atoms.Name("D"), _destination);

            // Writing happens after all three entries are added, so /Type, /S and /D appear in
            // that insertion order.
            dictionary.Write(writer);
            writer.Write((byte)10);

            // endobj
            writer.Write("endobj");
            writer.Write((byte)10);
        }
    }
}
