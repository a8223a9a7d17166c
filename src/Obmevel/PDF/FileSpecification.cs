/*
 * Writes the PDF file specification dictionary for one attachment: /Type /Filespec, the
 * attachment's name under /F, an optional /Desc, and an /EF dictionary. That /EF dictionary's /F
 * entry references the attachment object itself. EmbeddedFiles points at these objects from its
 * /Names array.
 */
using System;
using System.Collections.Generic;
using Obmevel.PDF.Atoms;

namespace Obmevel.PDF
{
    internal class FileSpecification : Object
    {
        // Владелец.
        private Attachment      _attachment;

        // ---------------------------------
        public FileSpecification(Attachment attachment)
        {
            // The attachment is required because Write reads its name and description and
            // references it.
            if (attachment == null)
            {
                throw new ArgumentNullException("attachment");
            }
            _attachment = attachment;
        }

        // ----------------
        public override void Write(Writer writer)
        {
            // nnn 0 obj
            writer.Write(_id);
            writer.Write(" 0 obj");
            writer.Write((byte)10);

            // <<...>>
            Obmevel.PDF.Atoms.Dictionary file = new Obmevel.PDF.Atoms.Dictionary();
            file.WrapBound = 1;

            // /Type /Filespec
            file.Add(new Obmevel.PDF.Atoms.Name("Type"), new Obmevel.PDF.Atoms.Name("Filespec"));

            // /F (Name)
            file.Add(new Obmevel.PDF.Atoms.Name("F"), new Obmevel.PDF.Atoms.String(_attachment.Name));

            // /Desc (Description)
            if (string.IsNullOrEmpty(_attachment.Description) == false)
            {
                file.Add(new Obmevel.PDF.Atoms.Name("Desc"), new Obmevel.PDF.Atoms.String(_attachment.Description));
            }

            // /EF holds its own /F key, which is separate from the filename /F above. This one
            // references the attachment object rather than storing a string.
            Obmevel.PDF.Atoms.Dictionary dir = new Obmevel.PDF.Atoms.Dictionary();
            dir.Add(new Obmevel.PDF.Atoms.Name("F"), new Obmevel.PDF.Atoms.Reference(_attachment));

            // /EF <</F # #>>
            file.Add(new Obmevel.PDF.Atoms.Name("EF"), dir);

            file.Write(writer);
            writer.Write((byte)10);

            // endobj
            writer.Write("endobj");
            writer.Write((byte)10);
        }
    }
}
