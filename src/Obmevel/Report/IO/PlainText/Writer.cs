/*
 * Renders a report as plain text: Write opens a writer on the given stream, prints one "Label :
 * value" line per info field, then passes itself to the report's Process so the Process overloads
 * add section separators and text lines, and finally closes the writer. Those overloads use the
 * writer set in Write, so they only work while Write runs.
 */
using System.IO;
using Obmevel.Report.Section;
using Obmevel.Report.Text;
using Obmevel.Report.Text.Atoms;
using Obmevel.Utils;

namespace Obmevel.Report.IO.PlainText
{
	internal class Writer : Visitor
	{
		#region Fields

		Report _report;
		StreamWriter _writer;

		#endregion Fields

		#region Constructors

		public Writer(Report report)
		{
			_report = report;
		}

		#endregion Constructors

		#region Methods

		public void Write(Stream stream)
		{
			_writer = new StreamWriter(stream);

			IInfo info = _report.Info;

			_writer.Write("Title : ");
			_writer.WriteLine(info.Title);
			_writer.Write("Subject : ");
			_writer.WriteLine(info.Subject);
			_writer.Write("Author : ");
			_writer.WriteLine(info.Author);
			_writer.Write("Manager : ");
			_writer.WriteLine(info.Manager);
			_writer.Write("Company : ");
			_writer.WriteLine(info.Company);
			_writer.Write("Creator : ");
			_writer.WriteLine(info.Creator);
			_writer.Write("Copyright : ");
			_writer.WriteLine(info.Copyright);
			_writer.Write("Category : ");
			_writer.WriteLine(info.Category);
			_writer.Write("Keywords : ");
			_writer.WriteLine(info.Keywords);
			_writer.Write("Comments : ");
			_writer.WriteLine(info.Comments);
			_writer.Write("Created : ");
			// Dates are formatted with Converter.DateTimeFormatInfo rather than the current
			// culture.
			_writer.WriteLine(
				System.Convert.ToString(info.Created, Converter.DateTimeFormatInfo)
			);
			_writer.Write("Modified : ");
			_writer.WriteLine(
				System.Convert.ToString(info.Modified, Converter.DateTimeFormatInfo)
			);

			_report.Process(this);

			// Closing the StreamWriter flushes it and also closes the caller's stream.
			_writer.Close();
		}

		public override void Process(Section.Section section)
		{
			_writer.WriteLine("==================================================");
		}

		public override void Process(Text.Text text)
		{
			CharBuffer buffer = new CharBuffer();

			// Atoms of any type other than Char are skipped.
			foreach(Atom atom in text.Atoms)
				if(atom.Type == AtomType.Char)
				{
					char c = ((Text.Atoms.Char)atom).Value;

					// Each newline becomes CR LF, so "a\nb" is written as "a\r\nb".
					if(c == '\n') buffer.Add('\r');
					buffer.Add(c);
				}

			_writer.WriteLine(buffer.ToString());
		}

		#endregion Methods
	}
}
