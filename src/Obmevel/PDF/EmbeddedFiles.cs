/*
 * Writes one PDF object: a dictionary whose /Names array pairs each attachment's resource name, as
 * a string, with a reference to that attachment's file specification. AddNotify registers every
 * attachment with the owning document so that each is written as its own object. Write frames the
 * dictionary between "id 0 obj" and "endobj", ending each part with a line feed (byte 10).
 */
using System;
using System.Collections.Generic;
using Obmevel.PDF.Atoms;

namespace Obmevel.PDF
{
    internal class EmbeddedFiles:Object
    {
        // Нумерованный список внедренных файлов.
        private AttachmentCollection _attachments;

        // --------------------------
        public EmbeddedFiles(AttachmentCollection attachments)
        {
            // The collection is required because both AddNotify and Write enumerate it without
            // further checks.
            if (attachments == null)
            {
                throw new ArgumentNullException("attachments");
            }
            _attachments = attachments;
        }

        // ------------------------
        public override void AddNotify()
        {
            // Each attachment is registered here so that it gets an object of its own. The
            // Reference atoms written later then point at objects that exist in the document.
            foreach (Attachment attachment in _attachments)
            {
                _document.Add(attachment);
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

            // Массив пар: имя, спецификация файла.
            Obmevel.PDF.Atoms.Array array = new Obmevel.PDF.Atoms.Array();
            array.WrapBound = 16;
            foreach (Attachment attachment in _attachments)
            {
                // Each attachment adds two entries, name first and then reference, in the
                // collection's enumeration order. For example, two attachments give four array
                // items.
                array.Add(new Obmevel.PDF.Atoms.String(attachment.ResourceName()));
                array.Add(new Obmevel.PDF.Atoms.Reference(attachment.FileSpecification));
            }

            // << /Names array >>
            dictionary.Add(new Obmevel.PDF.Atoms.Name("Names"), array);

            // The dictionary goes out only after every pair has been added, because it is written
            // in one pass.
            dictionary.Write(writer);
            writer.Write((byte)10);

            // endobj
            writer.Write("endobj");
            writer.Write((byte)10);
        }
    }
}
