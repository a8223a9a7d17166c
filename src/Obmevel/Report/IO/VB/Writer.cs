/*
 * Turns an in-memory report into Visual Basic source that rebuilds the same report through the
 * library's object model, writing one statement per line to a TextWriter. Write runs fixed stages
 * in order: document info, output preferences, attachments, shared resources, bookmark levels,
 * then the section tree. The resource stage runs a GeneralCollector over the report and writes one
 * variable per distinct image, metafile, pen, brush, font and style, numbered by the collector's
 * ids. The section stage walks the report as a Visitor, and each element refers to those variables
 * by id. A stack of symbols tracks the current parent variable, and per-kind counters keep every
 * emitted variable name distinct.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Obmevel.Graphics;
using Obmevel.Report;
using Obmevel.Report.Bookmarks;
using Obmevel.Report.Collectors;
using Obmevel.Report.Flow;
using Obmevel.Report.Grid;
using Obmevel.Report.Index;
using Obmevel.Report.List;
using Obmevel.Report.Preferences;
using Obmevel.Report.Preferences.PDF;
using Obmevel.Report.QuickList;
using Obmevel.Report.QuickTable;
using Obmevel.Report.Section;
using Obmevel.Report.Segment;
using Obmevel.Report.Shapes;
using Obmevel.Report.Text;
using Obmevel.Report.Text.Atoms;
using Obmevel.Report.Tree;
using Obmevel.Report.TOC;
using Obmevel.Utils;
using Container = Obmevel.Report.Container;
using Footer = Obmevel.Report.Section.Footer;
using Header = Obmevel.Report.Section.Header;
using TableCell = Obmevel.Report.Table.Cell;
using TableDivider = Obmevel.Report.Table.Divider;
using TableFooter = Obmevel.Report.Table.Footer;
using TableHeader = Obmevel.Report.Table.Header;
using TableRow = Obmevel.Report.Table.Row;

namespace Obmevel.Report.IO.VB
{
internal partial class Writer : Visitor
{
	/// <summary>
	/// Only stores the report. Nothing is written until Write is called, so one writer can serve
	/// several outputs in turn.
	/// </summary>
	public Writer(Report report)
	{
		this._report = report;
	}

	/// <summary>
	/// Keeps the target writer for every Save and Process method to share, emits the whole script,
	/// then flushes. The writer is neither closed nor disposed, so the caller still owns it.
	/// </summary>
	public void Write(TextWriter writer)
	{
		this._writer = writer;
		// Every later call reads this._writer, so it has to be set before SaveReport starts.
		this.SaveReport();
		// Flushing here means buffered output is complete once Write returns, even if the caller
		// never closes the writer.
		this._writer.Flush();
	}

	/// <summary>
	/// Runs the stages in a fixed order. Each stage writes statements that assume earlier lines
	/// exist: all of them use the report variable, and the section stage uses the resource
	/// variables. SaveResources also fills this._gc, which SaveSections and every Process method
	/// read, so reordering the calls would break the output or throw on lookup.
	/// </summary>
	private void SaveReport()
	{
		// The generated script declares its root variable first, and every later line addresses it
		// as report.
		this._writer.WriteLine("Dim report As Obmevel.Report.Report = New Obmevel.Report.Report()");
		this.SaveInfo();
		this.SavePreferences();
		this.SaveAttachments();
		this.SaveResources();
		this.SaveBookmarks();
		this.SaveSections();
	}

	/// <summary>
	/// Writes the document metadata. Each text field is written only when it is non-empty, so
	/// absent or empty values leave the generated report's defaults in place. Every value passes
	/// through EscapeString and then FormatValue to become a legal VB string literal.
	/// </summary>
	private void SaveInfo()
	{
		IInfo _info = this._report.Info;
		this._writer.WriteLine();
		if (!string.IsNullOrEmpty(_info.Title)) this._writer.WriteLine("report.Info.Title = " + this.FormatValue(this.EscapeString(_info.Title)));
		if (!string.IsNullOrEmpty(_info.Subject)) this._writer.WriteLine("report.Info.Subject = " + this.FormatValue(this.EscapeString(_info.Subject)));
		if (!string.IsNullOrEmpty(_info.Author)) this._writer.WriteLine("report.Info.Author = " + this.FormatValue(this.EscapeString(_info.Author)));
		if (!string.IsNullOrEmpty(_info.Manager)) this._writer.WriteLine("report.Info.Manager = " + this.FormatValue(this.EscapeString(_info.Manager)));
		if (!string.IsNullOrEmpty(_info.Company)) this._writer.WriteLine("report.Info.Company = " + this.FormatValue(this.EscapeString(_info.Company)));
		if (!string.IsNullOrEmpty(_info.Creator)) this._writer.WriteLine("report.Info.Creator = " + this.FormatValue(this.EscapeString(_info.Creator)));
		if (!string.IsNullOrEmpty(_info.Copyright)) this._writer.WriteLine("report.Info.Copyright = " + this.FormatValue(this.EscapeString(_info.Copyright)));
		if (!string.IsNullOrEmpty(_info.Category)) this._writer.WriteLine("report.Info.Category = " + this.FormatValue(this.EscapeString(_info.Category)));
		if (!string.IsNullOrEmpty(_info.Keywords)) this._writer.WriteLine("report.Info.Keywords = " + this.FormatValue(this.EscapeString(_info.Keywords)));
		if (!string.IsNullOrEmpty(_info.Comments)) this._writer.WriteLine("report.Info.Comments = " + this.FormatValue(this.EscapeString(_info.Comments)));
		// Created is written on every run. Modified is written only when it differs from Created,
		// so the generated script gets no redundant assignment when the two match.
		this._writer.WriteLine("report.Info.Created = " + this.FormatValue(_info.Created));
		if (!_info.Modified.Equals(_info.Created)) this._writer.WriteLine("report.Info.Modified = " + this.FormatValue(_info.Modified));
		// Custom properties are only reachable on the concrete Info class, so the interface is
		// cast. The cast throws if the report supplies another IInfo implementation. Each pair is
		// emitted in enumeration order.
		foreach (KeyValuePair<string, string> property in ((Info) _info).Properties)
			this.SaveInfoProperty(property);
	}

	/// <summary>
	/// Escapes both key and value. A null value turns into the VB literal Nothing, because
	/// EscapeString passes null through and FormatValue maps null to Nothing.
	/// </summary>
	private void SaveInfoProperty(KeyValuePair<string, string> property)
	{
		this._writer.WriteLine("report.Info.AddProperty(" + this.FormatValue(this.EscapeString(property.Key)) + ", " + this.FormatValue(this.EscapeString(property.Value)) + ")");
	}

	/// <summary>
	/// Writes one blank separator line, then the three preference groups. The overloads are picked
	/// at compile time by the static type of each Preferences member.
	/// </summary>
	private void SavePreferences()
	{
		this._writer.WriteLine();
		SavePreferences(this._report.Preferences.PDF);
		SavePreferences(this._report.Preferences.XPS);
		SavePreferences(this._report.Preferences.Printing);
	}

	/// <summary>
	/// PDF preferences come in three parts: document info, viewer and encryption. Info and viewer
	/// settings are written on every run, while encryption may write nothing (see SaveEncryptor).
	/// </summary>
	private void SavePreferences(Preferences.PDF.IPreferences preferences)
	{
		this.SaveInfo(preferences.Info);
		this.SaveViewer(preferences.Viewer);
		this.SaveEncryptor(preferences.Encryptor);
	}

	private void SaveInfo(Preferences.PDF.IInfo info)
	{
		// An enum's ToString gives its member name, so appending it after the qualified enum type
		// name yields a valid VB member reference such as AuthorType.X. The same pattern recurs
		// for every enum in this class.
		this._writer.WriteLine("report.Preferences.PDF.Info.AuthorType = Obmevel.Report.Preferences.PDF.AuthorType." + info.AuthorType.ToString());
		this._writer.WriteLine("report.Preferences.PDF.Info.ShowCreator = " + this.FormatValue(info.ShowCreator));
	}

	/// <summary>
	/// Writes all five viewer flags whether or not they match the defaults, so the generated script
	/// fixes each one explicitly.
	/// </summary>
	private void SaveViewer(Preferences.PDF.IViewer viewer)
	{
		this._writer.WriteLine("report.Preferences.PDF.Viewer.HideToolbar = " + this.FormatValue(viewer.HideToolbar));
		this._writer.WriteLine("report.Preferences.PDF.Viewer.HideMenubar = " + this.FormatValue(viewer.HideMenubar));
		this._writer.WriteLine("report.Preferences.PDF.Viewer.HideWindowUI = " + this.FormatValue(viewer.HideWindowUI));
		this._writer.WriteLine("report.Preferences.PDF.Viewer.FitWindow = " + this.FormatValue(viewer.FitWindow));
		this._writer.WriteLine("report.Preferences.PDF.Viewer.CenterWindow = " + this.FormatValue(viewer.CenterWindow));
	}

	/// <summary>
	/// Encryption settings are emitted only when encryption could matter: when either password is
	/// set or some permission is restricted. With no passwords and no restriction, the cipher,
	/// passwords and permissions are all left out.
	/// </summary>
	private void SaveEncryptor(Preferences.PDF.IEncryptor encryptor)
	{
		// Restricted is only available on the concrete Permissions class, hence the cast. It
		// throws for any other IPermissions implementation.
		if (encryptor.Password.Owner != null || encryptor.Password.User != null || ((Preferences.PDF.Permissions) encryptor.Permissions).Restricted())
		{
			this._writer.WriteLine("report.Preferences.PDF.Encryptor.Cipher = Obmevel.Report.Preferences.PDF.Cipher." + encryptor.Cipher.ToString());
			SavePassword(encryptor.Password);
			SavePermissions(encryptor.Permissions);
		}
	}

	/// <summary>
	/// Each password is written only when it is non-null. Neither value goes through EscapeString,
	/// so it is wrapped in quotes exactly as stored.
	/// </summary>
	private void SavePassword(Preferences.PDF.IPassword password)
	{
		if (password.Owner != null) this._writer.WriteLine("report.Preferences.PDF.Encryptor.Password.Owner = " + this.FormatValue(password.Owner));
		if (password.User != null) this._writer.WriteLine("report.Preferences.PDF.Encryptor.Password.User = " + this.FormatValue(password.User));
	}

	/// <summary>
	/// All four permission flags are written, both the granted and the denied ones, once
	/// SaveEncryptor has decided encryption applies.
	/// </summary>
	private void SavePermissions(Preferences.PDF.IPermissions permissions)
	{
		this._writer.WriteLine("report.Preferences.PDF.Encryptor.Permissions.Add = " + this.FormatValue(permissions.Add));
		this._writer.WriteLine("report.Preferences.PDF.Encryptor.Permissions.Copy = " + this.FormatValue(permissions.Copy));
		this._writer.WriteLine("report.Preferences.PDF.Encryptor.Permissions.Modify = " + this.FormatValue(permissions.Modify));
		this._writer.WriteLine("report.Preferences.PDF.Encryptor.Permissions.Print = " + this.FormatValue(permissions.Print));
	}

	/// <summary>
	/// XPS preferences carry only the creator type, so this overload just delegates to the XPS
	/// SaveInfo.
	/// </summary>
	private void SavePreferences(Preferences.XPS.IPreferences preferences)
	{
		this.SaveInfo(preferences.Info);
	}

	private void SaveInfo(Preferences.XPS.IInfo info)
	{
		this._writer.WriteLine("report.Preferences.XPS.Info.CreatorType = Obmevel.Report.Preferences.XPS.CreatorType." + info.CreatorType.ToString());
	}

	/// <summary>
	/// Paper size, orientation and fit-to-margins are written on every run, whatever their values.
	/// </summary>
	private void SavePreferences(Preferences.Printing.IPreferences preferences)
	{
		this._writer.WriteLine("report.Preferences.Printing.PaperSize = Obmevel.Report.Preferences.Printing.PaperSize." + preferences.PaperSize.ToString());
		this._writer.WriteLine("report.Preferences.Printing.PaperOrientation = Obmevel.Report.Preferences.Printing.PaperOrientation." + preferences.PaperOrientation.ToString());
		this._writer.WriteLine("report.Preferences.Printing.FitToMargins = " + this.FormatValue(preferences.FitToMargins));
	}

	/// <summary>
	/// The blank separator line appears only when at least one attachment exists, which keeps the
	/// output compact for reports with none.
	/// </summary>
	private void SaveAttachments()
	{
		if (this._report.Attachments.Count > 0) this._writer.WriteLine();
		foreach (Attachments.Attachment attachment in this._report.Attachments)
			this.SaveAttachment(attachment);
	}

	/// <summary>
	/// Lets a report-supplied saver store the attachment bytes and return a path for the script. If
	/// no saver is set, or the saver returns null, a fixed relative path is written instead. Name,
	/// MIME type and description are not escaped, and a null one among them becomes Nothing.
	/// </summary>
	private void SaveAttachment(Attachments.Attachment attachment)
	{
		if (this._report.AttachmentSaver != null)
		{
			string name = this._report.AttachmentSaver.Save(attachment.Content, attachment.Name, attachment.MimeType, attachment.Description);
			if (name != null)
			{
				this._writer.WriteLine("report.AttachFile(" + this.FormatValue(name) + ", " + this.FormatValue(attachment.Name) + ", " + this.FormatValue(attachment.MimeType) + ", " + this.FormatValue(attachment.Description) + ")");
				return;
			}
		}
		// Fallback used when no saver path was obtained. Every attachment in this case gets the
		// same path argument.
		this._writer.WriteLine("report.AttachFile(" + this.FormatValue("../Attachments/attachment") + ", " + this.FormatValue(attachment.Name) + ", " + this.FormatValue(attachment.MimeType) + ", " + this.FormatValue(attachment.Description) + ")");
	}

	/// <summary>
	/// Collects every distinct resource once and gives each an integer id, then declares the
	/// resources grouped by kind. The order matters. Images come before brushes because texture
	/// brushes reference imageN. Fonts and brushes come before styles because a Style constructor
	/// names fontN and brushN. Pens must exist before the section walk, which references penN in
	/// borders, rules and shapes.
	/// </summary>
	private void SaveResources()
	{
		// A fresh collector is created for each Write, so ids never carry over from an earlier
		// run. _gc must be set here before any lookup such as this._gc.Images[...] or
		// this._gc.Styles[...].
		this._gc = new GeneralCollector();
		// The collector walks the whole report the same way this class does in SaveSections. Any
		// resource it misses would make a later dictionary lookup throw KeyNotFoundException.
		this._report.Process(this._gc);
		if (this._gc.Images.Count > 0) this._writer.WriteLine();
		foreach (KeyValuePair<Obmevel.Graphics.Image, int> element in this._gc.Images)
			this.SaveImage(element.Key, element.Value);
		if (this._gc.Metafiles.Count > 0) this._writer.WriteLine();
		foreach (KeyValuePair<Obmevel.Graphics.Metafile, int> element in this._gc.Metafiles)
			this.SaveMetafile(element.Key, element.Value);
		if (this._gc.Pens.Count > 0) this._writer.WriteLine();
		foreach (KeyValuePair<Pen, int> element in this._gc.Pens)
			this.SavePen(element.Key, element.Value);
		if (this._gc.Brushes.Count > 0) this._writer.WriteLine();
		foreach (KeyValuePair<Brush, int> element in this._gc.Brushes)
			this.SaveBrush(element.Key, element.Value);
		if (this._gc.Fonts.Count > 0) this._writer.WriteLine();
		foreach (KeyValuePair<Obmevel.Graphics.Font, int> element in this._gc.Fonts)
			this.SaveFont(element.Key, element.Value);
		if (this._gc.Styles.Count > 0) this._writer.WriteLine();
		foreach (KeyValuePair<Obmevel.Report.Text.Style, int> element in this._gc.Styles)
			this.SaveStyle(element.Key, element.Value);
	}

	/// <summary>
	/// The variable is named image plus the collector's id, for example image3 for id 3. Every
	/// later reference rebuilds the same name from the same id. A saver may return a path; without
	/// a saver, or when it returns null, a fixed relative path is used.
	/// </summary>
	private void SaveImage(Obmevel.Graphics.Image image, int id)
	{
		if (this._report.ImageSaver != null)
		{
			string name = this._report.ImageSaver.Save(image);
			if (name != null)
			{
				this._writer.WriteLine("Dim image" + id + " As Obmevel.Graphics.Image = New Obmevel.Graphics.Image(" + this.FormatValue(name) + ")");
				return;
			}
		}
		this._writer.WriteLine("Dim image" + id + " As Obmevel.Graphics.Image = New Obmevel.Graphics.Image(" + this.FormatValue("../Images/image") + ")");
	}

	/// <summary>
	/// Same scheme as SaveImage, but with the metafile saver, metafileN variables and a different
	/// fallback path.
	/// </summary>
	private void SaveMetafile(Obmevel.Graphics.Metafile metafile, int id)
	{
		if (this._report.MetafileSaver != null)
		{
			string name = this._report.MetafileSaver.Save(metafile);
			if (name != null)
			{
				this._writer.WriteLine("Dim metafile" + id + " As Obmevel.Graphics.Metafile = New Obmevel.Graphics.Metafile(" + this.FormatValue(name) + ")");
				return;
			}
		}
		this._writer.WriteLine("Dim metafile" + id + " As Obmevel.Graphics.Metafile = New Obmevel.Graphics.Metafile(" + this.FormatValue("../Metafiles/metafile") + ")");
	}

	/// <summary>
	/// Chooses the shortest constructor the pen's settings allow. A pen is treated as
	/// default-shaped when it is solid, has flat caps, mitered joins and a miter limit of 10. A
	/// non-null Color.Name is written as a member of Pens or Colors; a null name is spelled out
	/// through FormatColor.
	/// </summary>
	private void SavePen(Pen pen, int id)
	{
		string color = pen.Color.Name;
		// Exact float comparisons are fine here because they test for stored defaults, not
		// computed results. A miter limit of 10.0001 goes to the full constructor.
		if (pen.Style == DashStyle.Solid && pen.Cap == LineCap.Flat && pen.Join == LineJoin.Miter && pen.MiterLimit == 10f)
		{
			// Width 1 with default shape. For a named color this becomes
			// Obmevel.Graphics.Pens.<name>, so the script reuses a shared pen instead of building
			// a new one.
			if (pen.Width == 1f)
			{
				if (color == null)
				{
					this._writer.WriteLine("Dim pen" + id + " As Obmevel.Graphics.Pen = New Obmevel.Graphics.Pen(New Obmevel.Graphics.Color(" + this.FormatColor(pen.Color) + "))");
					return;
				}
				this._writer.WriteLine("Dim pen" + id + " As Obmevel.Graphics.Pen = Obmevel.Graphics.Pens." + color);
			}
			else
			{
				if (color == null)
				{
					this._writer.WriteLine("Dim pen" + id + " As Obmevel.Graphics.Pen = New Obmevel.Graphics.Pen(New Obmevel.Graphics.Color(" + this.FormatColor(pen.Color) + "), " + this.FormatValue(pen.Width) + ")");
					return;
				}
				this._writer.WriteLine("Dim pen" + id + " As Obmevel.Graphics.Pen = New Obmevel.Graphics.Pen(Obmevel.Graphics.Colors." + color + ", " + this.FormatValue(pen.Width) + ")");
			}
		}
		else
		{
			// Any non-default dash, cap, join or miter limit leads to the full six-argument
			// constructor, which repeats every value even if only one differs.
			if (color == null)
			{
				this._writer.WriteLine("Dim pen" + id + " As Obmevel.Graphics.Pen = New Obmevel.Graphics.Pen(New Obmevel.Graphics.Color(" + this.FormatColor(pen.Color) + "), " + this.FormatValue(pen.Width) + ", Obmevel.Graphics.DashStyle." + pen.Style.ToString() + ", Obmevel.Graphics.LineCap." + pen.Cap.ToString() + ", Obmevel.Graphics.LineJoin." + pen.Join.ToString() + ", " + this.FormatValue(pen.MiterLimit) + ")");
			}
			else
			{
				this._writer.WriteLine("Dim pen" + id + " As Obmevel.Graphics.Pen = New Obmevel.Graphics.Pen(Obmevel.Graphics.Colors." + color + ", " + this.FormatValue(pen.Width) + ", Obmevel.Graphics.DashStyle." + pen.Style.ToString() + ", Obmevel.Graphics.LineCap." + pen.Cap.ToString() + ", Obmevel.Graphics.LineJoin." + pen.Join.ToString() + ", " + this.FormatValue(pen.MiterLimit) + ")");
			}
		}
	}

	/// <summary>
	/// Writes one brushN variable per collected brush, choosing the constructor by BrushType. Each
	/// case casts to the matching concrete class, so a Type that disagrees with the runtime class
	/// throws InvalidCastException. A type outside these cases writes nothing, and a later brushN
	/// reference would then name an undeclared variable in the script.
	/// </summary>
	private void SaveBrush(Brush brush, int id)
	{
		switch (brush.Type)
		{
		// A named solid color uses the shared Brushes member, declared with the base Brush type.
		// An unnamed color builds a new SolidColorBrush from its components.
		case BrushType.SolidColor:
			SolidColorBrush scb = (SolidColorBrush) brush;
			string color = scb.Color.Name;
			if (color == null)
			{
				this._writer.WriteLine("Dim brush" + id + " As Obmevel.Graphics.SolidColorBrush = New Obmevel.Graphics.SolidColorBrush(New Obmevel.Graphics.Color(" + this.FormatColor(scb.Color) + "))");
				break;
			}
			this._writer.WriteLine("Dim brush" + id + " As Obmevel.Graphics.Brush = Obmevel.Graphics.Brushes." + color);
			break;

		// Of the four branches, the first picks named Colors members for both colors, the next two
		// mix a named color with a component color, and the last uses components for both.
		case BrushType.Hatch:
			HatchBrush hb = (HatchBrush) brush;
			string forecolor = hb.ForeColor.Name;
			string backcolor = hb.BackColor.Name;
			if (forecolor != null && backcolor != null) this._writer.WriteLine("Dim brush" + id + " As Obmevel.Graphics.HatchBrush = New Obmevel.Graphics.HatchBrush(Obmevel.Graphics.HatchStyle." + hb.Style.ToString() + ", Obmevel.Graphics.Colors." + forecolor + ", Obmevel.Graphics.Colors." + backcolor + ")");
			else if (forecolor != null) this._writer.WriteLine("Dim brush" + id + " As Obmevel.Graphics.HatchBrush = New Obmevel.Graphics.HatchBrush(Obmevel.Graphics.HatchStyle." + hb.Style.ToString() + ", Obmevel.Graphics.Colors." + forecolor + ", New Obmevel.Graphics.Color(" + this.FormatColor(hb.BackColor) + "))");
			else if (backcolor != null) this._writer.WriteLine("Dim brush" + id + " As Obmevel.Graphics.HatchBrush = New Obmevel.Graphics.HatchBrush(Obmevel.Graphics.HatchStyle." + hb.Style.ToString() + ", New Obmevel.Graphics.Color(" + this.FormatColor(hb.ForeColor) + "), Obmevel.Graphics.Colors." + backcolor + ")");
			else this._writer.WriteLine("Dim brush" + id + " As Obmevel.Graphics.HatchBrush = New Obmevel.Graphics.HatchBrush(Obmevel.Graphics.HatchStyle." + hb.Style.ToString() + ", New Obmevel.Graphics.Color(" + this.FormatColor(hb.ForeColor) + "), New Obmevel.Graphics.Color(" + this.FormatColor(hb.BackColor) + "))");
			break;

		// A blend with exactly two entries fits the two-color constructor. The entries' offsets
		// are not written in that case, only their colors and the angle.
		case BrushType.LinearGradient:
			LinearGradientBrush lgb = (LinearGradientBrush) brush;
			if (lgb.Blend.Count == 2)
			{
				Obmevel.Graphics.Color color1 = lgb.Blend[0].Color;
				Obmevel.Graphics.Color color2 = lgb.Blend[1].Color;
				string color1Name = color1.Name;
				string color2Name = color2.Name;
				// An angle of 0 uses the overload without an angle argument.
				if (lgb.Angle == 0f)
				{
					if (color1Name != null && color2Name != null) this._writer.WriteLine("Dim brush" + id + " As Obmevel.Graphics.LinearGradientBrush = New Obmevel.Graphics.LinearGradientBrush(Obmevel.Graphics.Colors." + color1Name + ", Obmevel.Graphics.Colors." + color2Name + ")");
					else if (color1Name != null) this._writer.WriteLine("Dim brush" + id + " As Obmevel.Graphics.LinearGradientBrush = New Obmevel.Graphics.LinearGradientBrush(Obmevel.Graphics.Colors." + color1Name + ", New Obmevel.Graphics.Color(" + this.FormatColor(color2) + "))");
					else if (color2Name != null) this._writer.WriteLine("Dim brush" + id + " As Obmevel.Graphics.LinearGradientBrush = New Obmevel.Graphics.LinearGradientBrush(New Obmevel.Graphics.Color(" + this.FormatColor(color1) + "), Obmevel.Graphics.Colors." + color2Name + ")");
					else this._writer.WriteLine("Dim brush" + id + " As Obmevel.Graphics.LinearGradientBrush = New Obmevel.Graphics.LinearGradientBrush(New Obmevel.Graphics.Color(" + this.FormatColor(color1) + "), New Obmevel.Graphics.Color(" + this.FormatColor(color2) + "))");
				}
				else
				{
					if (color1Name != null && color2Name != null) this._writer.WriteLine("Dim brush" + id + " As Obmevel.Graphics.LinearGradientBrush = New Obmevel.Graphics.LinearGradientBrush(Obmevel.Graphics.Colors." + color1Name + ", Obmevel.Graphics.Colors." + color2Name + ", " + this.FormatValue(lgb.Angle) + ")");
					else if (color1Name != null) this._writer.WriteLine("Dim brush" + id + " As Obmevel.Graphics.LinearGradientBrush = New Obmevel.Graphics.LinearGradientBrush(Obmevel.Graphics.Colors." + color1Name + ", New Obmevel.Graphics.Color(" + this.FormatColor(color2) + "), " + this.FormatValue(lgb.Angle) + ")");
					else if (color2Name != null) this._writer.WriteLine("Dim brush" + id + " As Obmevel.Graphics.LinearGradientBrush = New Obmevel.Graphics.LinearGradientBrush(New Obmevel.Graphics.Color(" + this.FormatColor(color1) + "), Obmevel.Graphics.Colors." + color2Name + ", " + this.FormatValue(lgb.Angle) + ")");
					else this._writer.WriteLine("Dim brush" + id + " As Obmevel.Graphics.LinearGradientBrush = New Obmevel.Graphics.LinearGradientBrush(New Obmevel.Graphics.Color(" + this.FormatColor(color1) + "), New Obmevel.Graphics.Color(" + this.FormatColor(color2) + "), " + this.FormatValue(lgb.Angle) + ")");
				}
			}
			else
			{
				// Blends with any other entry count (one, three or more, or none) start from an
				// empty ColorBlend and then replay each entry with Blend.Add through SaveBlend,
				// keeping each offset.
				this._writer.WriteLine("Dim brush" + id + " As Obmevel.Graphics.LinearGradientBrush = New Obmevel.Graphics.LinearGradientBrush(New Obmevel.Graphics.ColorBlend(), " + this.FormatValue(lgb.Angle) + ")");
				this.SaveBlend(lgb.Blend, id);
			}
			break;

		// Direct gradients always get an explicit rectangle and transform matrix, and their blend
		// is always replayed entry by entry, even when it has two stops.
		case BrushType.LinearGradientDirect:
			LinearGradientDirectBrush lgdb = (LinearGradientDirectBrush) brush;
			this._writer.WriteLine("Dim brush" + id + " As Obmevel.Graphics.LinearGradientDirectBrush = New Obmevel.Graphics.LinearGradientDirectBrush(New Obmevel.Graphics.ColorBlend(), New Obmevel.Graphics.Rectangle(" + this.FormatRectangle(lgdb.Rectangle) + "), New Obmevel.Graphics.Matrix(" + this.FormatMatrix(lgdb.Transform) + "))");
			this.SaveBlend(lgdb.Blend, id);
			break;

		// Same two-stop shortcut and angle rule as the linear gradient.
		case BrushType.RadialGradient:
			RadialGradientBrush rgb = (RadialGradientBrush) brush;
			if (rgb.Blend.Count == 2)
			{
				Obmevel.Graphics.Color color1 = rgb.Blend[0].Color;
				Obmevel.Graphics.Color color2 = rgb.Blend[1].Color;
				string color1Name = color1.Name;
				string color2Name = color2.Name;
				if (rgb.Angle == 0f)
				{
					if (color1Name != null && color2Name != null) this._writer.WriteLine("Dim brush" + id + " As Obmevel.Graphics.RadialGradientBrush = New Obmevel.Graphics.RadialGradientBrush(Obmevel.Graphics.Colors." + color1Name + ", Obmevel.Graphics.Colors." + color2Name + ")");
					else if (color1Name != null) this._writer.WriteLine("Dim brush" + id + " As Obmevel.Graphics.RadialGradientBrush = New Obmevel.Graphics.RadialGradientBrush(Obmevel.Graphics.Colors." + color1Name + ", New Obmevel.Graphics.Color(" + this.FormatColor(color2) + "))");
					else if (color2Name != null) this._writer.WriteLine("Dim brush" + id + " As Obmevel.Graphics.RadialGradientBrush = New Obmevel.Graphics.RadialGradientBrush(New Obmevel.Graphics.Color(" + this.FormatColor(color1) + "), Obmevel.Graphics.Colors." + color2Name + ")");
					else this._writer.WriteLine("Dim brush" + id + " As Obmevel.Graphics.RadialGradientBrush = New Obmevel.Graphics.RadialGradientBrush(New Obmevel.Graphics.Color(" + this.FormatColor(color1) + "), New Obmevel.Graphics.Color(" + this.FormatColor(color2) + "))");
				}
				else
				{
					if (color1Name != null && color2Name != null) this._writer.WriteLine("Dim brush" + id + " As Obmevel.Graphics.RadialGradientBrush = New Obmevel.Graphics.RadialGradientBrush(Obmevel.Graphics.Colors." + color1Name + ", Obmevel.Graphics.Colors." + color2Name + ", " + this.FormatValue(rgb.Angle) + ")");
					else if (color1Name != null) this._writer.WriteLine("Dim brush" + id + " As Obmevel.Graphics.RadialGradientBrush = New Obmevel.Graphics.RadialGradientBrush(Obmevel.Graphics.Colors." + color1Name + ", New Obmevel.Graphics.Color(" + this.FormatColor(color2) + "), " + this.FormatValue(rgb.Angle) + ")");
					else if (color2Name != null) this._writer.WriteLine("Dim brush" + id + " As Obmevel.Graphics.RadialGradientBrush = New Obmevel.Graphics.RadialGradientBrush(New Obmevel.Graphics.Color(" + this.FormatColor(color1) + "), Obmevel.Graphics.Colors." + color2Name + ", " + this.FormatValue(rgb.Angle) + ")");
					else this._writer.WriteLine("Dim brush" + id + " As Obmevel.Graphics.RadialGradientBrush = New Obmevel.Graphics.RadialGradientBrush(New Obmevel.Graphics.Color(" + this.FormatColor(color1) + "), New Obmevel.Graphics.Color(" + this.FormatColor(color2) + "), " + this.FormatValue(rgb.Angle) + ")");
				}
			}
			else
			{
				this._writer.WriteLine("Dim brush" + id + " As Obmevel.Graphics.RadialGradientBrush = New Obmevel.Graphics.RadialGradientBrush(New Obmevel.Graphics.ColorBlend(), " + this.FormatValue(rgb.Angle) + ")");
				this.SaveBlend(rgb.Blend, id);
			}
			// Center, radii and focus are written only when they differ from 0.5 on their own
			// axis. For example, Center (0.5, 0.3) writes only Center.Y = 0.3F.
			if (rgb.Center.X != 0.5f) this._writer.WriteLine("brush" + id + ".Center.X = " + this.FormatValue(rgb.Center.X));
			if (rgb.Center.Y != 0.5f) this._writer.WriteLine("brush" + id + ".Center.Y = " + this.FormatValue(rgb.Center.Y));
			if (rgb.RadiusX != 0.5f) this._writer.WriteLine("brush" + id + ".RadiusX = " + this.FormatValue(rgb.RadiusX));
			if (rgb.RadiusY != 0.5f) this._writer.WriteLine("brush" + id + ".RadiusY = " + this.FormatValue(rgb.RadiusY));
			if (rgb.Focus.X != 0.5f) this._writer.WriteLine("brush" + id + ".Focus.X = " + this.FormatValue(rgb.Focus.X));
			if (rgb.Focus.Y != 0.5f) this._writer.WriteLine("brush" + id + ".Focus.Y = " + this.FormatValue(rgb.Focus.Y));
			break;

		case BrushType.RadialGradientDirect:
			RadialGradientDirectBrush rgdb = (RadialGradientDirectBrush) brush;
			this._writer.WriteLine("Dim brush" + id + " As Obmevel.Graphics.RadialGradientDirectBrush = New Obmevel.Graphics.RadialGradientDirectBrush(New Obmevel.Graphics.ColorBlend(), New Obmevel.Graphics.Point(" + this.FormatPoint(rgdb.Center) + "), " + this.FormatValue(rgdb.RadiusX) + ", " + this.FormatValue(rgdb.RadiusY) + ", New Obmevel.Graphics.Point(" + this.FormatPoint(rgdb.Focus) + "), New Obmevel.Graphics.Matrix(" + this.FormatMatrix(rgdb.Transform) + "))");
			this.SaveBlend(rgdb.Blend, id);
			break;

		// Texture brushes refer to an image variable declared earlier in SaveResources, looked up
		// by the same image object. The shortest constructor that holds every non-default value is
		// chosen.
		case BrushType.Texture:
			TextureBrush tb = (TextureBrush) brush;
			// Zero offsets allow an overload without offsets. If any offset is non-zero, the
			// six-argument overload is used and repeats angle and scales even when they are at
			// their defaults.
			if (tb.OffsetX == 0f && tb.OffsetY == 0f)
			{
				// Angle 0 and scale 1 on both axes are the defaults, so only the image is passed.
				if (tb.Angle == 0f && tb.ScaleX == 1f && tb.ScaleY == 1f)
				{
					this._writer.WriteLine("Dim brush" + id + " As Obmevel.Graphics.TextureBrush = New Obmevel.Graphics.TextureBrush(image" + this._gc.Images[tb.Image] + ")");
				}
				else
				{
					this._writer.WriteLine("Dim brush" + id + " As Obmevel.Graphics.TextureBrush = New Obmevel.Graphics.TextureBrush(image" + this._gc.Images[tb.Image] + ", " + this.FormatValue(tb.Angle) + ", " + this.FormatValue(tb.ScaleX) + ", " + this.FormatValue(tb.ScaleY) + ")");
				}
			}
			else
			{
				this._writer.WriteLine("Dim brush" + id + " As Obmevel.Graphics.TextureBrush = New Obmevel.Graphics.TextureBrush(image" + this._gc.Images[tb.Image] + ", " + this.FormatValue(tb.Angle) + ", " + this.FormatValue(tb.ScaleX) + ", " + this.FormatValue(tb.ScaleY) + ", " + this.FormatValue(tb.OffsetX) + ", " + this.FormatValue(tb.OffsetY) + ")");
			}
			break;

		// Direct texture brushes always carry their full transform matrix.
		case BrushType.TextureDirect:
			TextureDirectBrush tdb = (TextureDirectBrush) brush;
			this._writer.WriteLine("Dim brush" + id + " As Obmevel.Graphics.TextureDirectBrush = New Obmevel.Graphics.TextureDirectBrush(image" + this._gc.Images[tdb.Image] + ", New Obmevel.Graphics.Matrix(" + this.FormatMatrix(tdb.Transform) + "))");
			break;
		}
	}

	/// <summary>
	/// Emits one Blend.Add line per stop on brushN, in stored order, so stops come back in the same
	/// sequence.
	/// </summary>
	private void SaveBlend(ColorBlend blend, int id)
	{
		foreach (ColorBlend.Entry entry in blend)
			this.SaveBlendEntry(entry, id);
	}

	/// <summary>
	/// A named color is written as a Colors member, otherwise as components. The offset follows the
	/// float formatting rules, so 0.5 becomes 0.5F and 1 becomes 1.
	/// </summary>
	private void SaveBlendEntry(ColorBlend.Entry entry, int id)
	{
		string color = entry.Color.Name;
		if (color == null)
		{
			this._writer.WriteLine("brush" + id + ".Blend.Add(New Obmevel.Graphics.Color(" + this.FormatColor(entry.Color) + "), " + this.FormatValue(entry.Offset) + ")");
		}
		else
		{
			this._writer.WriteLine("brush" + id + ".Blend.Add(Obmevel.Graphics.Colors." + color + ", " + this.FormatValue(entry.Offset) + ")");
		}
	}

	/// <summary>
	/// FormatFont supplies name, size and style flags. When the report's font saver returns a file
	/// path, that path is added as an extra argument so the script can load the font from it.
	/// </summary>
	private void SaveFont(Obmevel.Graphics.Font font, int id)
	{
		if (this._report.FontSaver != null)
		{
			string name = this._report.FontSaver.Save(font);
			if (name != null)
			{
				this._writer.WriteLine("Dim font" + id + " As Obmevel.Graphics.Font = New Obmevel.Graphics.Font(" + this.FormatFont(font) + ", " + this.FormatValue(name) + ")");
				return;
			}
		}
		this._writer.WriteLine("Dim font" + id + " As Obmevel.Graphics.Font = New Obmevel.Graphics.Font(" + this.FormatFont(font) + ")");
	}

	/// <summary>
	/// Declares styleN from the already declared fontN and brushN, looked up by the style's Font
	/// and Brush. A style whose font or brush the collector did not gather would throw here.
	/// </summary>
	private void SaveStyle(Obmevel.Report.Text.Style style, int id)
	{
		string styleName = "style" + id;
		this._writer.WriteLine("Dim " + styleName + " As Obmevel.Report.Text.Style = New Obmevel.Report.Text.Style(font" + this._gc.Fonts[style.Font] + ", brush" + this._gc.Brushes[style.Brush] + ")");
		// A highlight is optional. When set, it must also be a collected brush, because its id is
		// looked up the same way.
		if (style.Highlight != null)
		{
			this._writer.WriteLine(styleName + ".Highlight = brush" + this._gc.Brushes[style.Highlight]);
		}
		// Spacing and variant lines appear only when they differ from 0 and Normal.
		if (style.CharSpacing != 0f) this._writer.WriteLine(styleName + ".CharSpacing = " + this.FormatValue(style.CharSpacing));
		if (style.WordSpacing != 0f) this._writer.WriteLine(styleName + ".WordSpacing = " + this.FormatValue(style.WordSpacing));
		if (style.FontVariant != FontVariant.Normal) this._writer.WriteLine(styleName + ".FontVariant = Obmevel.Report.FontVariant." + style.FontVariant.ToString());
	}

	/// <summary>
	/// Writes only the per-level open flags. Nothing is emitted when no levels exist, not even the
	/// blank separator line.
	/// </summary>
	private void SaveBookmarks()
	{
		// Levels are only reachable on the concrete Bookmarks class, so the cast throws for any
		// other implementation.
		Obmevel.Report.Bookmarks.LevelCollection levels = ((Obmevel.Report.Bookmarks.Bookmarks) this._report.Bookmarks).Levels;
		if (levels.Count == 0) return;
		this._writer.WriteLine();
		foreach (Obmevel.Report.Bookmarks.Level level in levels)
			this.SaveLevel(level);
	}

	/// <summary>
	/// Levels are added in enumeration order, so the generated report rebuilds them in the same
	/// order.
	/// </summary>
	private void SaveLevel(Obmevel.Report.Bookmarks.Level level)
	{
		this._writer.WriteLine("report.Bookmarks.AddLevel(" + this.FormatValue(level.Opened) + ")");
	}

	/// <summary>
	/// Starts the visitor walk that produces everything under the sections. With no sections it
	/// returns early, so the counters and stack are never created and no element code is written.
	/// </summary>
	private void SaveSections()
	{
		if (this._report.Sections.Count == 0) return;
		// One counter per element kind (section is slot 0, segment slot 1, and so on up to slot
		// 32), shared by the whole report. Element names are therefore unique across sections, for
		// example text1, text2 and text3 even when they sit in different pages.
		this._indexes = new int[35];
		this._symbols = new Stack<Symbol>();
		// The report calls back into the Process and Exit overloads below as it descends and
		// returns. Every Process that pushes a symbol relies on its matching Exit to pop it.
		this._report.Process(this);
	}

	/// <summary>
	/// Entered once per section. The section is kept in _section so Process(Page) can compare each
	/// page against the section's page defaults.
	/// </summary>
	public override void Process(Obmevel.Report.Section.Section section)
	{
		this._section = section;
		this._writer.WriteLine();
		// The section symbol carries five child counters, read by position: 0 header, 1 footer, 2
		// stationery, 3 decoration, 4 page. The Process overloads for those children index Content
		// with those numbers, so the order here must not change.
		Symbol symbol = new ContentSymbol("section", ++this._indexes[0], new Symbol("header", 0), new Symbol("footer", 0), new Symbol("stationery", 0), new Symbol("decoration", 0), new Symbol("page", 0));
		this._symbols.Push(symbol);
		// The section variable's name comes from the symbol just pushed. Every child declared
		// below uses this same name as its parent.
		string sectionName = symbol.FullName();
		this._writer.WriteLine("Dim " + sectionName + " As Obmevel.Report.Section.ISection = report.AddSection()");
		// Flip and orientation appear only when they differ from false and Portrait. The
		// page-level settings are then written in property form, with create set to false.
		if (section.Flip) this._writer.WriteLine(sectionName + ".Flip = " + this.FormatValue(true));
		if (section.PageOrientation != PageOrientation.Portrait) this._writer.WriteLine(sectionName + ".PageOrientation = Obmevel.Report.PageOrientation." + section.PageOrientation.ToString());
		this.SavePageSize(sectionName, section.PageSize);
		this.SaveAlignment(sectionName + ".PageAlignment", section.PageAlignment, false);
		this.SaveBorders(sectionName + ".PageBorders", section.PageBorders, false);
		this.SaveSpacings(sectionName + ".PageSpacings", section.PageSpacings, false);
		this.SavePaddings(sectionName + ".PagePaddings", section.PagePaddings, false);
		this.SaveBackground(sectionName + ".PageBackground", section.PageBackground, false);
		// Numbering objects are written only when present. Each builds its own object and refers
		// to a style declared in SaveResources.
		if (section.PageNumbering != null) this.SavePageNumbering(sectionName + ".PageNumbering", section.PageNumbering);
		if (section.LineNumbering != null) this.SaveLineNumbering(sectionName + ".LineNumbering", section.LineNumbering);
	}

	/// <summary>
	/// Pops the section symbol pushed in Process(Section) so that the next section starts from an
	/// empty stack.
	/// </summary>
	public override void Exit(Obmevel.Report.Section.Section section)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// A page size with a Name is written as a PageSizes member. Otherwise it is built from its
	/// width and height, for example New Obmevel.Report.PageSize(595, 842) for width 595 and height
	/// 842.
	/// </summary>
	private void SavePageSize(string objectName, Obmevel.Report.PageSize pageSize)
	{
		string size = pageSize.Name;
		if (size != null) this._writer.WriteLine(objectName + ".PageSize = Obmevel.Report.PageSizes." + size);
		else this._writer.WriteLine(objectName + ".PageSize = New Obmevel.Report.PageSize(" + this.FormatValue(pageSize.Width) + ", " + this.FormatValue(pageSize.Height) + ")");
	}

	/// <summary>
	/// Replaces the section's numbering object with a new one, then sets only fields that differ
	/// from the defaults: template "{0}", decimal format and first number 1. Continue and SkipFirst
	/// are written on every run.
	/// </summary>
	private void SavePageNumbering(string objectName, PageNumbering pn)
	{
		this._writer.WriteLine(objectName + " = New Obmevel.Report.Section.PageNumbering()");
		this._writer.WriteLine(objectName + ".Style = style" + this._gc.Styles[pn.Style]);
		if (pn.Template != "{0}") this._writer.WriteLine(objectName + ".Template = " + this.FormatValue(pn.Template));
		if (pn.Format != PageNumberFormat.Decimal) this._writer.WriteLine(objectName + ".Format = Obmevel.Report.PageNumberFormat." + pn.Format.ToString());
		// Page numbers use their own alignment defaults, so they go through
		// SavePageNumberAlignment rather than SaveAlignment.
		this.SavePageNumberAlignment(objectName + ".Alignment", pn.Alignment);
		if (pn.First != 1) this._writer.WriteLine(objectName + ".First = " + this.FormatValue(pn.First));
		this._writer.WriteLine(objectName + ".Continue = " + this.FormatValue(pn.Continue));
		this._writer.WriteLine(objectName + ".SkipFirst = " + this.FormatValue(pn.SkipFirst));
		if (pn.OffsetX != 0f) this._writer.WriteLine(objectName + ".OffsetX = " + this.FormatValue(pn.OffsetX));
		if (pn.OffsetY != 0f) this._writer.WriteLine(objectName + ".OffsetY = " + this.FormatValue(pn.OffsetY));
	}

	/// <summary>
	/// The page-number default is Bottom/Right. At Bottom only a non-Right horizontal is written.
	/// Off Bottom with Right, only the vertical is written. Otherwise both are. For example,
	/// Top/Center writes Horizontal = Center and Vertical = Top.
	/// </summary>
	private void SavePageNumberAlignment(string objectName, PageNumberAlignment alignment)
	{
		if (alignment.Vertical == Obmevel.Report.Alignment.Bottom)
		{
			if (alignment.Horizontal != Obmevel.Report.Alignment.Right) this._writer.WriteLine(objectName + ".Horizontal = Obmevel.Report.Alignment." + alignment.Horizontal.ToString());
		}
		else
		{
			if (alignment.Horizontal == Obmevel.Report.Alignment.Right) this._writer.WriteLine(objectName + ".Vertical = Obmevel.Report.Alignment." + alignment.Vertical.ToString());
			else
			{
				this._writer.WriteLine(objectName + ".Horizontal = Obmevel.Report.Alignment." + alignment.Horizontal.ToString());
				this._writer.WriteLine(objectName + ".Vertical = Obmevel.Report.Alignment." + alignment.Vertical.ToString());
			}
		}
	}

	/// <summary>
	/// Same scheme as page numbering but without template, format or skip settings. Continue is
	/// written on every run.
	/// </summary>
	private void SaveLineNumbering(string objectName, Obmevel.Report.Section.LineNumbering ln)
	{
		this._writer.WriteLine(objectName + " = New Obmevel.Report.Section.LineNumbering()");
		this._writer.WriteLine(objectName + ".Style = style" + this._gc.Styles[ln.Style]);
		if (ln.First != 1) this._writer.WriteLine(objectName + ".First = " + this.FormatValue(ln.First));
		this._writer.WriteLine(objectName + ".Continue = " + this.FormatValue(ln.Continue));
		if (ln.OffsetX != 0f) this._writer.WriteLine(objectName + ".OffsetX = " + this.FormatValue(ln.OffsetX));
		if (ln.OffsetY != 0f) this._writer.WriteLine(objectName + ".OffsetY = " + this.FormatValue(ln.OffsetY));
	}

	/// <summary>
	/// Section headers get a per-section number from the section symbol's first counter, so a
	/// second header in the same section gets id 2. The variable name joins the section's name and
	/// the counter's name with an underscore.
	/// </summary>
	public override void Process(Header header)
	{
		Symbol parent = this._symbols.Peek();
		// The cast holds because only Process(Section) pushes the symbol beneath a section header,
		// and it is a ContentSymbol with five children.
		Symbol child = ((ContentSymbol) parent).Content[0];
		// Incrementing the shared child counter before building the name gives each header in this
		// section a distinct id. The counter lives on the section's symbol, so it resets with each
		// new section.
		++child.Id;
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		// The pushed symbol's name and id come from the same parts as the declared variable name,
		// so anything nested inside the header resolves its parent to that variable.
		this._symbols.Push(new Symbol(parentName + "_" + child.Name, child.Id));
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Section.IHeader = " + parentName + ".AddHeader()");
		// A zero height is left unwritten. Repeat is written on every run.
		if (header.Height != 0f) this._writer.WriteLine(name + ".Height = " + this.FormatValue(header.Height));
		this._writer.WriteLine(name + ".Repeat = " + this.FormatValue(header.Repeat));
	}

	public override void Exit(Header header)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// Mirrors Process(Header) but uses the section symbol's second counter (index 1) and
	/// AddFooter.
	/// </summary>
	public override void Process(Footer footer)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[1];
		++child.Id;
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		this._symbols.Push(new Symbol(parentName + "_" + child.Name, child.Id));
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Section.IFooter = " + parentName + ".AddFooter()");
		if (footer.Height != 0f) this._writer.WriteLine(name + ".Height = " + this.FormatValue(footer.Height));
		this._writer.WriteLine(name + ".Repeat = " + this.FormatValue(footer.Repeat));
	}

	public override void Exit(Footer footer)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// Uses the section symbol's third counter (index 2). Only Repeat is written.
	/// </summary>
	public override void Process(Obmevel.Report.Section.Stationery stationery)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[2];
		++child.Id;
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		this._symbols.Push(new Symbol(parentName + "_" + child.Name, child.Id));
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Section.IStationery = " + parentName + ".AddStationery()");
		this._writer.WriteLine(name + ".Repeat = " + this.FormatValue(stationery.Repeat));
	}

	public override void Exit(Obmevel.Report.Section.Stationery stationery)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// Uses the fourth counter (index 3). Rear and a non-All master range are written only when
	/// they differ from their defaults. Each stored range then becomes one AddRange call, in order.
	/// </summary>
	public override void Process(Decoration decoration)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[3];
		++child.Id;
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		this._symbols.Push(new Symbol(parentName + "_" + child.Name, child.Id));
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Section.IDecoration = " + parentName + ".AddDecoration()");
		if (decoration.Rear) this._writer.WriteLine(name + ".Rear = " + this.FormatValue(true));
		if (decoration.MasterRange != MasterRange.All) this._writer.WriteLine(name + ".MasterRange = Obmevel.Report.MasterRange." + decoration.MasterRange.ToString());
		foreach (Range range in decoration.Ranges)
			this.SaveRange(name, range);
	}

	public override void Exit(Decoration decoration)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// Start and End are written through the int or float FormatValue overload, whichever their
	/// type selects.
	/// </summary>
	private void SaveRange(string objectName, Range range)
	{
		this._writer.WriteLine(objectName + ".AddRange(" + this.FormatValue(range.Start) + ", " + this.FormatValue(range.End) + ")");
	}

	/// <summary>
	/// Pages take the fifth counter (index 4). Each page setting is written only when it differs
	/// from the current section's page default. Those differing values use the create form, which
	/// assigns a whole new object rather than patching the inherited one.
	/// </summary>
	public override void Process(Page page)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[4];
		++child.Id;
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		this._symbols.Push(new Symbol(parentName + "_" + child.Name, child.Id));
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Section.IPage = " + parentName + ".AddPage()");
		if (page.Blank) this._writer.WriteLine(name + ".Blank = " + this.FormatValue(true));
		// Width and height are compared with the section's PageSize, which is why Process(Section)
		// must have stored _section before any page is visited.
		if (page.Width != this._section.PageSize.Width) this._writer.WriteLine(name + ".Width = " + this.FormatValue(page.Width));
		if (page.Height != this._section.PageSize.Height) this._writer.WriteLine(name + ".Height = " + this.FormatValue(page.Height));
		// The != checks use whatever equality the types define. When a page holds the section's
		// own values, the comparison finds them equal and nothing is written.
		if (page.Borders != this._section.PageBorders) this.SaveBorders(name + ".Borders", page.Borders, true);
		if (page.Spacings != this._section.PageSpacings) this.SaveSpacings(name + ".Spacings", page.Spacings, true);
		if (page.Paddings != this._section.PagePaddings) this.SavePaddings(name + ".Paddings", page.Paddings, true);
		if (page.Background != this._section.PageBackground) this.SaveBackground(name + ".Background", page.Background, true);
	}

	public override void Exit(Page page)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// Segments are numbered with a report-wide counter (slot 1), not per parent. The variable name
	/// is therefore the segment symbol's own name with no parent prefix. The symbol carries header
	/// and footer counters for its own header and footer children.
	/// </summary>
	public override void Process(Obmevel.Report.Segment.Segment segment)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new ContentSymbol("segment", ++this._indexes[1], new Symbol("header", 0), new Symbol("footer", 0));
		this._symbols.Push(child);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Segment.ISegment = " + parentName + ".AddSegment()");
		// Only a true Stretch is written, since false needs no assignment.
		if (segment.Stretch) this._writer.WriteLine(name + ".Stretch= " + this.FormatValue(true));
		this.SaveAlignment(name + ".Alignment", segment.Alignment, false);
		this.SaveBorders(name + ".Borders", segment.Borders, false);
		this.SaveSpacings(name + ".Spacings", segment.Spacings, false);
		this.SavePaddings(name + ".Paddings", segment.Paddings, false);
		this.SaveBackground(name + ".Background", segment.Background, false);
	}

	public override void Exit(Obmevel.Report.Segment.Segment segment)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// Segment headers use the segment symbol's first counter. Height is written only when it is
	/// not Auto, and Layout only when it is not Vertical. Repeat is written on every run.
	/// </summary>
	public override void Process(Obmevel.Report.Segment.Header header)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[0];
		++child.Id;
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		this._symbols.Push(new Symbol(parentName + "_" + child.Name, child.Id));
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Segment.IHeader = " + parentName + ".AddHeader()");
		if (header.Height.Type != HeightType.Auto) this.SaveHeight(name, header.Height);
		if (header.Layout != Layout.Vertical) this._writer.WriteLine(name + ".Layout = Obmevel.Report.Layout." + header.Layout.ToString());
		this._writer.WriteLine(name + ".Repeat = " + this.FormatValue(header.Repeat));
		this.SaveAlignment(name + ".Alignment", header.Alignment, false);
		this.SaveBorders(name + ".Borders", header.Borders, false);
		this.SaveSpacings(name + ".Spacings", header.Spacings, false);
		this.SavePaddings(name + ".Paddings", header.Paddings, false);
		this.SaveBackground(name + ".Background", header.Background, false);
	}

	public override void Exit(Obmevel.Report.Segment.Header header)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// Uses the segment symbol's second counter and AddFooter, with the same rules as the segment
	/// header.
	/// </summary>
	public override void Process(Obmevel.Report.Segment.Footer footer)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[1];
		++child.Id;
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		this._symbols.Push(new Symbol(parentName + "_" + child.Name, child.Id));
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Segment.IFooter = " + parentName + ".AddFooter()");
		if (footer.Height.Type != HeightType.Auto) this.SaveHeight(name, footer.Height);
		if (footer.Layout != Layout.Vertical) this._writer.WriteLine(name + ".Layout = Obmevel.Report.Layout." + footer.Layout.ToString());
		this._writer.WriteLine(name + ".Repeat = " + this.FormatValue(footer.Repeat));
		this.SaveAlignment(name + ".Alignment", footer.Alignment, false);
		this.SaveBorders(name + ".Borders", footer.Borders, false);
		this.SaveSpacings(name + ".Spacings", footer.Spacings, false);
		this.SavePaddings(name + ".Paddings", footer.Paddings, false);
		this.SaveBackground(name + ".Background", footer.Background, false);
	}

	public override void Exit(Obmevel.Report.Segment.Footer footer)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// Quick texts are leaves: the symbol is only used for naming and is never pushed, so no Exit
	/// override exists for them and the parent stays on top of the stack. Content is escaped before
	/// quoting.
	/// </summary>
	public override void Process(Obmevel.Report.QuickText.QuickText text)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new Symbol("quicktext", ++this._indexes[2]);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.QuickText.IQuickText = " + parentName + ".AddQuickText(" + this.FormatValue(this.EscapeString(text.Content)) + ")");
		if (text.Indent != 0f) this._writer.WriteLine(name + ".Indent = " + this.FormatValue(text.Indent));
		if (text.Interval != 0f) this._writer.WriteLine(name + ".Interval = " + this.FormatValue(text.Interval));
		if (text.KeepSolid) this._writer.WriteLine(name + ".KeepSolid = " + this.FormatValue(true));
		// Font and brush are always assigned by id. Both must have been collected, or the lookup
		// throws.
		this._writer.WriteLine(name + ".Font = font" + this._gc.Fonts[text.Font]);
		this._writer.WriteLine(name + ".Brush = brush" + this._gc.Brushes[text.Brush]);
		this.SaveTextAlignment(name + ".Alignment", text.Alignment, false);
		this.SaveSpacings(name + ".Spacings", text.Spacings, false);
	}

	/// <summary>
	/// A leaf like quick text. The image argument refers to the imageN declared in SaveResources
	/// for the same image object.
	/// </summary>
	public override void Process(QuickImage image)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new Symbol("quickimage", ++this._indexes[3]);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.IQuickImage = " + parentName + ".AddQuickImage(image" + this._gc.Images[image.Value] + ")");
		// Transparency color is spelled out as components, never as a named color. Alpha is
		// written only when it is not 1.
		if (image.TransparentColor != null) this._writer.WriteLine(name + ".TransparentColor = New Obmevel.Graphics.Color(" + this.FormatColor(image.TransparentColor) + ")");
		if (image.Alpha != 1f) this._writer.WriteLine(name + ".Alpha = " + this.FormatValue(image.Alpha));
		if (image.Stretch) this._writer.WriteLine(name + ".Stretch = " + this.FormatValue(true));
		this.SaveSpacings(name + ".Spacings", image.Spacings, false);
	}

	/// <summary>
	/// Pushes a symbol carrying an item counter so Process(Item) can number the list's items. The
	/// interval is written only when it differs from 5.
	/// </summary>
	public override void Process(Obmevel.Report.QuickList.QuickList list)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new ContentSymbol("quicklist", ++this._indexes[4], new Symbol("item", 0));
		this._symbols.Push(child);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.QuickList.IQuickList = " + parentName + ".AddQuickList()");
		if (list.Numbered) this._writer.WriteLine(name + ".Numbered = " + this.FormatValue(true));
		if (list.Interval != 5f) this._writer.WriteLine(name + ".Interval = " + this.FormatValue(list.Interval));
		if (list.KeepSolid) this._writer.WriteLine(name + ".KeepSolid = " + this.FormatValue(true));
		this._writer.WriteLine(name + ".Font = font" + this._gc.Fonts[list.Font]);
		this._writer.WriteLine(name + ".Brush = brush" + this._gc.Brushes[list.Brush]);
		this.SaveSpacings(name + ".Spacings", list.Spacings, false);
	}

	public override void Exit(Obmevel.Report.QuickList.QuickList list)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// Quick-list items are leaves: the counter increments and the item is declared, but nothing is
	/// pushed. Their names join the list's name and the item counter's name.
	/// </summary>
	public override void Process(Obmevel.Report.QuickList.Item item)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[0];
		++child.Id;
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.QuickList.IItem = " + parentName + ".AddItem(" + this.FormatValue(this.EscapeString(item.Content)) + ")");
		if (item.KeepSolid) this._writer.WriteLine(name + ".KeepSolid = " + this.FormatValue(true));
		if (item.KeepWithNext) this._writer.WriteLine(name + ".KeepWithNext = " + this.FormatValue(true));
	}

	/// <summary>
	/// Quick tables get four child counters: header, footer and divider start at -1 and are never
	/// incremented, since each table has at most one of each, reached as a property. Rows start at
	/// 0 and count up. The index order 0 header, 1 footer, 2 divider, 3 row is what the child
	/// Process methods rely on.
	/// </summary>
	public override void Process(Obmevel.Report.QuickTable.QuickTable table)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new ContentSymbol("quicktable", ++this._indexes[5], new Symbol("header", -1), new Symbol("footer", -1), new Symbol("divider", -1), new Symbol("row", 0));
		this._symbols.Push(child);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.QuickTable.IQuickTable = " + parentName + ".AddQuickTable()");
		if (table.KeepSolid) this._writer.WriteLine(name + ".KeepSolid = " + this.FormatValue(true));
		if (table.Stretch) this._writer.WriteLine(name + ".Stretch = " + this.FormatValue(true));
		this.SaveBorders(name + ".Borders", table.Borders, false);
		this.SaveSpacings(name + ".Spacings", table.Spacings, false);
		this.SavePaddings(name + ".Paddings", table.Paddings, false);
		this.SaveBackground(name + ".Background", table.Background, false);
		this._writer.WriteLine();
		// Column widths come after the table's own settings, one AddColumn per width in order, so
		// cell ColSpan values in the script line up with the same columns.
		foreach (float width in table.Columns)
		{
			this._writer.WriteLine(name + ".AddColumn(" + this.FormatValue(width) + ")");
		}
	}

	public override void Exit(Obmevel.Report.QuickTable.QuickTable table)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// A header with no cells is skipped completely, with no declaration and no push. Exit(Header)
	/// tests the same condition before popping, so the stack stays balanced.
	/// </summary>
	public override void Process(Obmevel.Report.QuickTable.Header header)
	{
		if (header.Cells.Count == 0) return;
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[0];
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		// The header is reached as the table's Header property rather than added. Its pushed
		// symbol carries a cell counter that numbers the cells inside it.
		this._symbols.Push(new ContentSymbol(parentName + "_" + child.Name, child.Id, new Symbol("cell", 0)));
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.QuickTable.IHeader = " + parentName + ".Header");
		if (header.Height.Type != HeightType.Auto) this.SaveHeight(name, header.Height);
		if (header.Repeat) this._writer.WriteLine(name + ".Repeat = " + this.FormatValue(true));
	}

	/// <summary>
	/// Pops only when Process pushed, meaning when the header has cells. If this check ever drifted
	/// from the one in Process, the stack would unbalance.
	/// </summary>
	public override void Exit(Obmevel.Report.QuickTable.Header header)
	{
		if (header.Cells.Count > 0) this._symbols.Pop();
	}

	/// <summary>
	/// Same pattern as the quick-table header, with counter index 1, the Footer property, and the
	/// cell-count guard matched in Exit.
	/// </summary>
	public override void Process(Obmevel.Report.QuickTable.Footer footer)
	{
		if (footer.Cells.Count == 0) return;
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[1];
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		this._symbols.Push(new ContentSymbol(parentName + "_" + child.Name, child.Id, new Symbol("cell", 0)));
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.QuickTable.IFooter = " + parentName + ".Footer");
		if (footer.Height.Type != HeightType.Auto) this.SaveHeight(name, footer.Height);
		if (footer.Repeat) this._writer.WriteLine(name + ".Repeat = " + this.FormatValue(true));
	}

	public override void Exit(Obmevel.Report.QuickTable.Footer footer)
	{
		if (footer.Cells.Count > 0) this._symbols.Pop();
	}

	/// <summary>
	/// Same pattern with counter index 2 and the Divider property. Inner is written only when true.
	/// </summary>
	public override void Process(Obmevel.Report.QuickTable.Divider divider)
	{
		if (divider.Cells.Count == 0) return;
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[2];
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		this._symbols.Push(new ContentSymbol(parentName + "_" + child.Name, child.Id, new Symbol("cell", 0)));
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.QuickTable.IDivider = " + parentName + ".Divider");
		if (divider.Height.Type != HeightType.Auto) this.SaveHeight(name, divider.Height);
		if (divider.Inner) this._writer.WriteLine(name + ".Inner = " + this.FormatValue(true));
	}

	public override void Exit(Obmevel.Report.QuickTable.Divider divider)
	{
		if (divider.Cells.Count > 0) this._symbols.Pop();
	}

	/// <summary>
	/// Rows use counter index 3, which does increment, so rows are numbered 1, 2, 3 within each
	/// table. Each row pushes its own cell counter.
	/// </summary>
	public override void Process(Obmevel.Report.QuickTable.Row row)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[3];
		++child.Id;
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		this._symbols.Push(new ContentSymbol(parentName + "_" + child.Name, child.Id, new Symbol("cell", 0)));
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.QuickTable.IRow = " + parentName + ".AddRow()");
		if (row.Height.Type != HeightType.Auto) this.SaveHeight(name, row.Height);
		// KeepSolid is written only when the row's height is Auto. A row with a fixed height
		// leaves KeepSolid out even when it is set.
		if (row.KeepSolid && row.Height.Type == HeightType.Auto) this._writer.WriteLine(name + ".KeepSolid = " + this.FormatValue(true));
		if (row.KeepWithNext) this._writer.WriteLine(name + ".KeepWithNext = " + this.FormatValue(true));
	}

	public override void Exit(Obmevel.Report.QuickTable.Row row)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// Quick-table cells are numbered by the cell counter on the enclosing row, header, footer or
	/// divider symbol. Text cells are leaves and push nothing.
	/// </summary>
	public override void Process(Obmevel.Report.QuickTable.TextCell cell)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[0];
		++child.Id;
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.QuickTable.ITextCell = " + parentName + ".AddCell(" + this.FormatValue(this.EscapeString(cell.Content)) + ")");
		if (cell.ColSpan != 1) this._writer.WriteLine(name + ".ColSpan = " + this.FormatValue(cell.ColSpan));
		if (cell.Indent != 0f) this._writer.WriteLine(name + ".Indent = " + this.FormatValue(cell.Indent));
		if (cell.Interval != 0f) this._writer.WriteLine(name + ".Interval = " + this.FormatValue(cell.Interval));
		this._writer.WriteLine(name + ".Font = font" + this._gc.Fonts[cell.Font]);
		this._writer.WriteLine(name + ".Brush = brush" + this._gc.Brushes[cell.Brush]);
		this.SaveAlignment(name + ".Alignment", cell.Alignment, false);
		this.SaveBorders(name + ".Borders", cell.Borders, false);
		this.SaveSpacings(name + ".Spacings", cell.Spacings, false);
		this.SavePaddings(name + ".Paddings", cell.Paddings, false);
		this.SaveBackground(name + ".Background", cell.Background, false);
	}

	/// <summary>
	/// Image cells are leaves like text cells. They refer to the collected image variable and write
	/// transparency and alpha only when those are set.
	/// </summary>
	public override void Process(Obmevel.Report.QuickTable.ImageCell cell)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[0];
		++child.Id;
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.QuickTable.IImageCell = " + parentName + ".AddCell(image" + this._gc.Images[cell.Image] + ")");
		if (cell.ColSpan != 1) this._writer.WriteLine(name + ".ColSpan = " + this.FormatValue(cell.ColSpan));
		if (cell.TransparentColor != null) this._writer.WriteLine(name + ".TransparentColor = New Obmevel.Graphics.Color(" + this.FormatColor(cell.TransparentColor) + ")");
		if (cell.Alpha != 1f) this._writer.WriteLine(name + ".Alpha = " + this.FormatValue(cell.Alpha));
		this.SaveAlignment(name + ".Alignment", cell.Alignment, false);
		this.SaveBorders(name + ".Borders", cell.Borders, false);
		this.SaveSpacings(name + ".Spacings", cell.Spacings, false);
		this.SavePaddings(name + ".Paddings", cell.Paddings, false);
		this.SaveBackground(name + ".Background", cell.Background, false);
	}

	/// <summary>
	/// Container cells can hold nested elements, so they push a symbol that their children use as
	/// parent. Exit(ContainerCell) pops it.
	/// </summary>
	public override void Process(Obmevel.Report.QuickTable.ContainerCell cell)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[0];
		++child.Id;
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		this._symbols.Push(new Symbol(parentName + "_" + child.Name, child.Id));
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.QuickTable.IContainerCell = " + parentName + ".AddCell()");
		if (cell.ColSpan != 1) this._writer.WriteLine(name + ".ColSpan = " + this.FormatValue(cell.ColSpan));
		this.SaveAlignment(name + ".Alignment", cell.Alignment, false);
		this.SaveBorders(name + ".Borders", cell.Borders, false);
		this.SaveSpacings(name + ".Spacings", cell.Spacings, false);
		this.SavePaddings(name + ".Paddings", cell.Paddings, false);
		this.SaveBackground(name + ".Background", cell.Background, false);
	}

	public override void Exit(Obmevel.Report.QuickTable.ContainerCell cell)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// Texts are leaves numbered report-wide (slot 6). The declaration depends on whether the text
	/// sits in a panel, that is, whether it has attached position properties.
	/// </summary>
	public override void Process(Obmevel.Report.Text.Text text)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new Symbol("text", ++this._indexes[6]);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		if (text.Panel == null)
		{
			this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Text.IText = " + parentName + ".AddText()");
		}
		else
		{
			// Positioned content reads Left, Top and Angle from the panel's attached properties,
			// with 0 used for any that is missing. The same block recurs for every positioned
			// element type below.
			PropertyCollection properties = text.Panel.AttachedProperties[text];
			float left = properties.GetValue("Left", 0f);
			float top = properties.GetValue("Top", 0f);
			float angle = properties.GetValue("Angle", 0f);
			// With a zero angle the two-argument overload is used. Otherwise the angle is
			// appended, for example AddText(10, 20.5F, 45) for Left 10, Top 20.5 and Angle 45.
			if (angle == 0f) this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Text.IText = " + parentName + ".AddText(" + this.FormatValue(left) + ", " + this.FormatValue(top) + ")");
			else this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Text.IText = " + parentName + ".AddText(" + this.FormatValue(left) + ", " + this.FormatValue(top) + ", " + this.FormatValue(angle) + ")");
		}
		// Width defaults to Max and height to Auto for texts, so only other types are written.
		if (text.Width.Type != WidthType.Max) this.SaveWidth(name, text.Width);
		if (text.Height.Type != HeightType.Auto) this.SaveHeight(name, text.Height);
		this._writer.WriteLine(name + ".Style = style" + this._gc.Styles[text.Style]);
		if (text.Heading != TextHeading.Normal) this._writer.WriteLine(name + ".Heading = Obmevel.Report.TextHeading." + text.Heading.ToString());
		if (text.Interval != 0f) this._writer.WriteLine(name + ".Interval = " + this.FormatValue(text.Interval));
		this.SaveTextAlignment(name + ".Alignment", text.Alignment, false);
		this.SaveTextIndents(name + ".Indents", text.Indents, false);
		this.SaveTextTabs(name + ".Tabs", text.Tabs, false);
		this.SaveBorders(name + ".Borders", text.Borders, false);
		this.SaveSpacings(name + ".Spacings", text.Spacings, false);
		this.SavePaddings(name + ".Paddings", text.Paddings, false);
		this.SaveBackground(name + ".Background", text.Background, false);
		if (text.Caption != null) this._writer.WriteLine(name + ".Caption = " + this.FormatValue(this.EscapeString(text.Caption)));
		// KeepSolid is written only when it is set and the height is Auto.
		if (text.KeepSolid && text.Height.Type == HeightType.Auto) this._writer.WriteLine(name + ".KeepSolid = " + this.FormatValue(true));
		if (text.LineNumbering != null) this.SaveTextLineNumbering(name + ".LineNumbering", text.LineNumbering);
		if (text.FirstLetter != null) this.SaveTextFirstLetter(name + ".FirstLetter", text.FirstLetter);
		// The inline content comes last, after the style that SaveTextBody compares each atom
		// against.
		this.SaveTextBody(name, text);
	}

	/// <summary>
	/// For content alignments Top/Left is the default. At Top only a non-Left horizontal is
	/// written. Off Top with Left, only the vertical is written. Otherwise both are. The create
	/// form always constructs a new TextAlignment holding both values.
	/// </summary>
	private void SaveTextAlignment(string objectName, TextAlignment alignment, bool create)
	{
		if (create) this._writer.WriteLine(objectName + " = New Obmevel.Report.TextAlignment(Obmevel.Report.Alignment." + alignment.Horizontal.ToString() + ", Obmevel.Report.Alignment." + alignment.Vertical.ToString() + ")");
		else
		{
			if (alignment.Vertical == Obmevel.Report.Alignment.Top)
			{
				if (alignment.Horizontal != Obmevel.Report.Alignment.Left) this._writer.WriteLine(objectName + ".Horizontal = Obmevel.Report.Alignment." + alignment.Horizontal.ToString());
			}
			else
			{
				if (alignment.Horizontal == Obmevel.Report.Alignment.Left) this._writer.WriteLine(objectName + ".Vertical = Obmevel.Report.Alignment." + alignment.Vertical.ToString());
				else
				{
					this._writer.WriteLine(objectName + ".Horizontal = Obmevel.Report.Alignment." + alignment.Horizontal.ToString());
					this._writer.WriteLine(objectName + ".Vertical = Obmevel.Report.Alignment." + alignment.Vertical.ToString());
				}
			}
		}
	}

	/// <summary>
	/// The create form uses the single-value constructor only when First, Left and Right are all
	/// equal. For example 5, 5, 5 gives Indents(5), while 5, 0, 0 gives Indents(5, 0, 0). The
	/// property form writes each non-zero value on its own.
	/// </summary>
	private void SaveTextIndents(string objectName, Obmevel.Report.Text.Indents indents, bool create)
	{
		if (create)
		{
			if (indents.First == indents.Left && indents.First == indents.Right) this._writer.WriteLine(objectName + " = New Obmevel.Report.Indents(" + this.FormatValue(indents.First) + ")");
			else this._writer.WriteLine(objectName + " = New Obmevel.Report.Indents(" + this.FormatValue(indents.First) + ", " + this.FormatValue(indents.Left) + ", " + this.FormatValue(indents.Right) + ")");
		}
		else
		{
			if (indents.First != 0f) this._writer.WriteLine(objectName + ".First = " + this.FormatValue(indents.First));
			if (indents.Left != 0f) this._writer.WriteLine(objectName + ".Left = " + this.FormatValue(indents.Left));
			if (indents.Right != 0f) this._writer.WriteLine(objectName + ".Right = " + this.FormatValue(indents.Right));
		}
	}

	/// <summary>
	/// Default tab stop settings are written only when they differ from an offset of 35 and a
	/// Spaces leader. Each explicit tab follows in stored order.
	/// </summary>
	private void SaveTextTabs(string objectName, Tabs tabs, bool create)
	{
		if (create) this._writer.WriteLine(objectName + " = New Obmevel.Report.Text.Tabs()");
		if (tabs.Default.Offset != 35f) this._writer.WriteLine(objectName + ".Default.Offset = " + this.FormatValue(tabs.Default.Offset));
		if (tabs.Default.Leader != LeaderFormat.Spaces) this._writer.WriteLine(objectName + ".Default.Leader = Obmevel.Report.LeaderFormat." + tabs.Default.Leader.ToString());
		foreach (Tab tab in tabs.Content)
			this.SaveTextTab(objectName, tab);
	}

	/// <summary>
	/// The leader argument appears only when it is not Spaces.
	/// </summary>
	private void SaveTextTab(string objectName, Tab tab)
	{
		if (tab.Leader == LeaderFormat.Spaces) this._writer.WriteLine(objectName + ".AddTab(" + this.FormatValue(tab.Offset) + ")");
		else this._writer.WriteLine(objectName + ".AddTab(" + this.FormatValue(tab.Offset) + ", Obmevel.Report.LeaderFormat." + tab.Leader.ToString() + ")");
	}

	/// <summary>
	/// Text line numbering is written as a new object with its style. First, OffsetX and OffsetY
	/// follow only when they differ from 1, 0 and 0.
	/// </summary>
	private void SaveTextLineNumbering(string objectName, Obmevel.Report.Text.LineNumbering ln)
	{
		this._writer.WriteLine(objectName + " = New Obmevel.Report.Text.LineNumbering()");
		this._writer.WriteLine(objectName + ".Style = style" + this._gc.Styles[ln.Style]);
		if (ln.First != 1) this._writer.WriteLine(objectName + ".First = " + this.FormatValue(ln.First));
		if (ln.OffsetX != 0f) this._writer.WriteLine(objectName + ".OffsetX = " + this.FormatValue(ln.OffsetX));
		if (ln.OffsetY != 0f) this._writer.WriteLine(objectName + ".OffsetY = " + this.FormatValue(ln.OffsetY));
	}

	/// <summary>
	/// The first-letter settings go on a new object with its style. Its indents use the generic
	/// four-sided indents form in property mode.
	/// </summary>
	private void SaveTextFirstLetter(string objectName, FirstLetter fl)
	{
		this._writer.WriteLine(objectName + " = New Obmevel.Report.Text.FirstLetter()");
		this._writer.WriteLine(objectName + ".Style = style" + this._gc.Styles[fl.Style]);
		this.SaveIndents(objectName + ".Indents", fl.Indents, false);
	}

	/// <summary>
	/// Rebuilds the text's atoms as Add calls. Runs of plain characters that share style and
	/// hyperlink go into the buffer and are written as one AddContent. For example, with the text's
	/// style everywhere, atoms A, B and then C in style S give AddContent("AB") followed by
	/// AddContent("C", styleN). Style and hyperlink are tracked across atoms, starting from the
	/// text's own style and no link.
	/// </summary>
	private void SaveTextBody(string objectName, Obmevel.Report.Text.Text text)
	{
		Obmevel.Report.Text.Style style = text.Style;
		Obmevel.Report.Text.Hyperlink hyperlink = null;
		CharBuffer buffer = new CharBuffer();
		foreach (Obmevel.Report.Text.Atoms.Atom atom in text.Atoms)
		{
			// Any non-character atom ends the current run, so buffered characters are written
			// before the atom's own call and keep their place in the text.
			if (atom.Type != AtomType.Char && buffer.Count > 0)
			{
				this.SaveTextContent(objectName, text, buffer.ToString(), style, hyperlink);
				buffer.Clear();
			}
			// A hyperlink change also ends the run. The buffered text still gets the old link,
			// because the flush happens before hyperlink is updated.
			if (hyperlink != atom.Hyperlink)
			{
				if (buffer.Count > 0)
				{
					this.SaveTextContent(objectName, text, buffer.ToString(), style, hyperlink);
					buffer.Clear();
				}
				hyperlink = atom.Hyperlink;
			}
			// Image and target atoms do not change the current style, so a style switch is tested
			// only for the other atom kinds. The flushed run keeps the previous style for the same
			// reason as above.
			if (atom.Type != AtomType.Image && atom.Type != AtomType.Target && style != atom.Style)
			{
				if (buffer.Count > 0)
				{
					this.SaveTextContent(objectName, text, buffer.ToString(), style, hyperlink);
					buffer.Clear();
				}
				style = atom.Style;
			}
			switch (atom.Type)
			{
			case AtomType.Char:
				Obmevel.Report.Text.Atoms.Char ch = (Obmevel.Report.Text.Atoms.Char) atom;
				char value = ch.Value;
				// Carriage return and line feed are not put into content strings. Each one flushes
				// the run and becomes its own AddLineBreak call.
				if (value == '\n' || value == '\r')
				{
					if (buffer.Count > 0)
					{
						this.SaveTextContent(objectName, text, buffer.ToString(), style, hyperlink);
						buffer.Clear();
					}
					this._writer.WriteLine(objectName + ".AddLineBreak()");
				}
				else buffer.Add(value);
				break;

			// Merge codes, dates, page numbers and leaders each pass a style argument only when
			// the current style differs from the text's style, and a Hyperlink argument only when
			// a link is active. That gives four overload shapes per atom kind.
			case AtomType.MergeCode:
				Obmevel.Report.Text.Atoms.MergeCode mergeCode = (Obmevel.Report.Text.Atoms.MergeCode) atom;
				if (hyperlink != null)
				{
					if (style != text.Style) this._writer.WriteLine(objectName + ".AddMergeCode(" + this.FormatValue(this.EscapeString(mergeCode.Name)) + ", style" + this._gc.Styles[style] + ", New Obmevel.Report.Text.Hyperlink(" + this.FormatValue(this.EscapeString(hyperlink.Reference)) + "))");
					else this._writer.WriteLine(objectName + ".AddMergeCode(" + this.FormatValue(this.EscapeString(mergeCode.Name)) + ", New Obmevel.Report.Text.Hyperlink(" + this.FormatValue(this.EscapeString(hyperlink.Reference)) + "))");
				}
				else
				{
					if (style != text.Style) this._writer.WriteLine(objectName + ".AddMergeCode(" + this.FormatValue(this.EscapeString(mergeCode.Name)) + ", style" + this._gc.Styles[style] + ")");
					else this._writer.WriteLine(objectName + ".AddMergeCode(" + this.FormatValue(this.EscapeString(mergeCode.Name)) + ")");
				}
				break;

			case AtomType.DateTime:
				Obmevel.Report.Text.Atoms.DateTime dateTime = (Obmevel.Report.Text.Atoms.DateTime) atom;
				if (hyperlink != null)
				{
					if (style != text.Style) this._writer.WriteLine(objectName + ".AddDateTime(" + this.FormatValue(this.EscapeString(dateTime.Format)) + ", style" + this._gc.Styles[style] + ", New Obmevel.Report.Text.Hyperlink(" + this.FormatValue(this.EscapeString(hyperlink.Reference)) + "))");
					else this._writer.WriteLine(objectName + ".AddDateTime(" + this.FormatValue(this.EscapeString(dateTime.Format)) + ", New Obmevel.Report.Text.Hyperlink(" + this.FormatValue(this.EscapeString(hyperlink.Reference)) + "))");
				}
				else
				{
					if (style != text.Style) this._writer.WriteLine(objectName + ".AddDateTime(" + this.FormatValue(this.EscapeString(dateTime.Format)) + ", style" + this._gc.Styles[style] + ")");
					else this._writer.WriteLine(objectName + ".AddDateTime(" + this.FormatValue(this.EscapeString(dateTime.Format)) + ")");
				}
				break;

			case AtomType.PageNumber:
				Obmevel.Report.Text.Atoms.PageNumber pageNumber = (Obmevel.Report.Text.Atoms.PageNumber) atom;
				if (hyperlink != null)
				{
					if (style != text.Style) this._writer.WriteLine(objectName + ".AddPageNumber(Obmevel.Report.PageNumberFormat." + pageNumber.Format.ToString() + ", style" + this._gc.Styles[style] + ", New Obmevel.Report.Text.Hyperlink(" + this.FormatValue(this.EscapeString(hyperlink.Reference)) + "))");
					else this._writer.WriteLine(objectName + ".AddPageNumber(Obmevel.Report.PageNumberFormat." + pageNumber.Format.ToString() + ", New Obmevel.Report.Text.Hyperlink(" + this.FormatValue(this.EscapeString(hyperlink.Reference)) + "))");
				}
				else
				{
					if (style != text.Style) this._writer.WriteLine(objectName + ".AddPageNumber(Obmevel.Report.PageNumberFormat." + pageNumber.Format.ToString() + ", style" + this._gc.Styles[style] + ")");
					else this._writer.WriteLine(objectName + ".AddPageNumber(Obmevel.Report.PageNumberFormat." + pageNumber.Format.ToString() + ")");
				}
				break;

			case AtomType.Leader:
				Obmevel.Report.Text.Atoms.Leader leader = (Obmevel.Report.Text.Atoms.Leader) atom;
				if (hyperlink != null)
				{
					if (style != text.Style) this._writer.WriteLine(objectName + ".AddLeader(Obmevel.Report.LeaderFormat." + leader.Format.ToString() + ", style" + this._gc.Styles[style] + ", New Obmevel.Report.Text.Hyperlink(" + this.FormatValue(this.EscapeString(hyperlink.Reference)) + "))");
					else this._writer.WriteLine(objectName + ".AddLeader(Obmevel.Report.LeaderFormat." + leader.Format.ToString() + ", New Obmevel.Report.Text.Hyperlink(" + this.FormatValue(this.EscapeString(hyperlink.Reference)) + "))");
				}
				else
				{
					if (style != text.Style) this._writer.WriteLine(objectName + ".AddLeader(Obmevel.Report.LeaderFormat." + leader.Format.ToString() + ", style" + this._gc.Styles[style] + ")");
					else this._writer.WriteLine(objectName + ".AddLeader(Obmevel.Report.LeaderFormat." + leader.Format.ToString() + ")");
				}
				break;

			// Targets carry no style or link argument. The caption is passed only when one is
			// present.
			case AtomType.Target:
				Obmevel.Report.Text.Atoms.Target target = (Obmevel.Report.Text.Atoms.Target) atom;
				if (target.Value.Caption != null) this._writer.WriteLine(objectName + ".AddTarget(" + this.FormatValue(this.EscapeString(target.Value.Name)) + ", " + this.FormatValue(this.EscapeString(target.Value.Caption)) + ")");
				else this._writer.WriteLine(objectName + ".AddTarget(" + this.FormatValue(this.EscapeString(target.Value.Name)) + ")");
				break;

			// Inline images give size, four indents and alignment in full, plus a hyperlink when
			// one is active. The Indents argument order here is Left, Right, Top, Bottom.
			case AtomType.Image:
				Obmevel.Report.Text.Atoms.Image image = (Obmevel.Report.Text.Atoms.Image) atom;
				if (hyperlink != null)
				{
					this._writer.WriteLine(objectName + ".AddContent(image" + this._gc.Images[image.Value] + ", New Obmevel.Graphics.Size(" + this.FormatValue(image.Size.Width) + ", " + this.FormatValue(image.Size.Height) + "), New Obmevel.Report.Indents(" + this.FormatValue(image.Indents.Left) + ", " + this.FormatValue(image.Indents.Right) + ", " + this.FormatValue(image.Indents.Top) + ", " + this.FormatValue(image.Indents.Bottom) + "), Obmevel.Report.ImageAlignment." + image.Alignment.ToString() + ", New Obmevel.Report.Text.Hyperlink(" + this.FormatValue(this.EscapeString(hyperlink.Reference)) + "))");
				}
				else
				{
					this._writer.WriteLine(objectName + ".AddContent(image" + this._gc.Images[image.Value] + ", New Obmevel.Graphics.Size(" + this.FormatValue(image.Size.Width) + ", " + this.FormatValue(image.Size.Height) + "), New Obmevel.Report.Indents(" + this.FormatValue(image.Indents.Left) + ", " + this.FormatValue(image.Indents.Right) + ", " + this.FormatValue(image.Indents.Top) + ", " + this.FormatValue(image.Indents.Bottom) + "), Obmevel.Report.ImageAlignment." + image.Alignment.ToString() + ")");
				}
				break;
			}
		}
		// Characters left over after the last atom are written with the style and link that were
		// current at the end.
		if (buffer.Count > 0) this.SaveTextContent(objectName, text, buffer.ToString(), style, hyperlink);
	}

	/// <summary>
	/// Writes one buffered run. The style argument is omitted when it equals the text's style, and
	/// the hyperlink argument when no link is active. Both content and link reference are escaped.
	/// </summary>
	private void SaveTextContent(string objectName, Obmevel.Report.Text.Text text, string content, Obmevel.Report.Text.Style style, Obmevel.Report.Text.Hyperlink hyperlink)
	{
		if (hyperlink != null)
		{
			if (style != text.Style) this._writer.WriteLine(objectName + ".AddContent(" + this.FormatValue(this.EscapeString(content)) + ", style" + this._gc.Styles[style] + ", New Obmevel.Report.Text.Hyperlink(" + this.FormatValue(this.EscapeString(hyperlink.Reference)) + "))");
			else this._writer.WriteLine(objectName + ".AddContent(" + this.FormatValue(this.EscapeString(content)) + ", New Obmevel.Report.Text.Hyperlink(" + this.FormatValue(this.EscapeString(hyperlink.Reference)) + "))");
		}
		else
		{
			if (style != text.Style) this._writer.WriteLine(objectName + ".AddContent(" + this.FormatValue(this.EscapeString(content)) + ", style" + this._gc.Styles[style] + ")");
			else this._writer.WriteLine(objectName + ".AddContent(" + this.FormatValue(this.EscapeString(content)) + ")");
		}
	}

	/// <summary>
	/// Block images are leaves numbered report-wide (slot 7). Positioned images use the same
	/// Left/Top/Angle pattern as texts.
	/// </summary>
	public override void Process(Image image)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new Symbol("img", ++this._indexes[7]);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		if (image.Panel == null)
		{
			this._writer.WriteLine("Dim " + name + " As Obmevel.Report.IImage = " + parentName + ".AddImage(image" + this._gc.Images[image.Value] + ")");
		}
		else
		{
			PropertyCollection properties = image.Panel.AttachedProperties[image];
			float left = properties.GetValue("Left", 0f);
			float top = properties.GetValue("Top", 0f);
			float angle = properties.GetValue("Angle", 0f);
			if (angle == 0f) this._writer.WriteLine("Dim " + name + " As Obmevel.Report.IImage = " + parentName + ".AddImage(image" + this._gc.Images[image.Value] + ", " + this.FormatValue(left) + ", " + this.FormatValue(top) + ")");
			else this._writer.WriteLine("Dim " + name + " As Obmevel.Report.IImage = " + parentName + ".AddImage(image" + this._gc.Images[image.Value] + ", " + this.FormatValue(left) + ", " + this.FormatValue(top) + ", " + this.FormatValue(angle) + ")");
		}
		if (image.Width.Type != WidthType.Max) this.SaveWidth(name, image.Width);
		if (image.Height.Type != HeightType.Auto) this.SaveHeight(name, image.Height);
		// KeepRatio is written as False only when the ratio is not kept and the height is Auto.
		if (!image.KeepRatio && image.Height.Type == HeightType.Auto) this._writer.WriteLine(name + ".KeepRatio = " + this.FormatValue(false));
		if (image.TransparentColor != null) this._writer.WriteLine(name + ".TransparentColor = New Obmevel.Graphics.Color(" + this.FormatColor(image.TransparentColor) + ")");
		if (image.Alpha != 1f) this._writer.WriteLine(name + ".Alpha = " + this.FormatValue(image.Alpha));
		this.SaveBorders(name + ".Borders", image.Borders, false);
		this.SaveSpacings(name + ".Spacings", image.Spacings, false);
		this.SavePaddings(name + ".Paddings", image.Paddings, false);
		this.SaveBackground(name + ".Background", image.Background, false);
	}

	/// <summary>
	/// Metafile elements compare width against Auto rather than Max, since that is their default
	/// width type here. Otherwise the pattern follows Process(Image).
	/// </summary>
	public override void Process(Metafile metafile)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new Symbol("mf", ++this._indexes[8]);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		if (metafile.Panel == null)
		{
			this._writer.WriteLine("Dim " + name + " As Obmevel.Report.IMetafile = " + parentName + ".AddMetafile(metafile" + this._gc.Metafiles[metafile.Value] + ")");
		}
		else
		{
			PropertyCollection properties = metafile.Panel.AttachedProperties[metafile];
			float left = properties.GetValue("Left", 0f);
			float top = properties.GetValue("Top", 0f);
			float angle = properties.GetValue("Angle", 0f);
			if (angle == 0f) this._writer.WriteLine("Dim " + name + " As Obmevel.Report.IMetafile = " + parentName + ".AddMetafile(metafile" + this._gc.Metafiles[metafile.Value] + ", " + this.FormatValue(left) + ", " + this.FormatValue(top) + ")");
			else this._writer.WriteLine("Dim " + name + " As Obmevel.Report.IMetafile = " + parentName + ".AddMetafile(metafile" + this._gc.Metafiles[metafile.Value] + ", " + this.FormatValue(left) + ", " + this.FormatValue(top) + ", " + this.FormatValue(angle) + ")");
		}
		if (metafile.Width.Type != WidthType.Auto) this.SaveWidth(name, metafile.Width);
		this.SaveBorders(name + ".Borders", metafile.Borders, false);
		this.SaveSpacings(name + ".Spacings", metafile.Spacings, false);
		this.SavePaddings(name + ".Paddings", metafile.Paddings, false);
		this.SaveBackground(name + ".Background", metafile.Background, false);
	}

	/// <summary>
	/// Rules are leaves. The pen is assigned by collected id on every run, and only vertical
	/// spacings are written.
	/// </summary>
	public override void Process(Rule rule)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new Symbol("rule", ++this._indexes[9]);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		if (rule.Panel == null)
		{
			this._writer.WriteLine("Dim " + name + " As Obmevel.Report.IRule = " + parentName + ".AddRule()");
		}
		else
		{
			PropertyCollection properties = rule.Panel.AttachedProperties[rule];
			float left = properties.GetValue("Left", 0f);
			float top = properties.GetValue("Top", 0f);
			float angle = properties.GetValue("Angle", 0f);
			if (angle == 0f) this._writer.WriteLine("Dim " + name + " As Obmevel.Report.IRule = " + parentName + ".AddRule(" + this.FormatValue(left) + ", " + this.FormatValue(top) + ")");
			else this._writer.WriteLine("Dim " + name + " As Obmevel.Report.IRule = " + parentName + ".AddRule(" + this.FormatValue(left) + ", " + this.FormatValue(top) + ", " + this.FormatValue(angle) + ")");
		}
		this._writer.WriteLine(name + ".Pen = pen" + this._gc.Pens[rule.Pen]);
		this.SaveVerticalSpacings(name + ".Spacings", rule.Spacings, false);
	}

	/// <summary>
	/// Gaps are leaves. Only a non-Auto height is written.
	/// </summary>
	public override void Process(Gap gap)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new Symbol("gap", ++this._indexes[10]);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.IGap = " + parentName + ".AddGap()");
		if (gap.Height.Type != HeightType.Auto) this.SaveHeight(name, gap.Height);
	}

	/// <summary>
	/// Groups hold children, so the symbol is pushed and Exit(Group) pops it. Children then declare
	/// themselves with this group's variable as parent.
	/// </summary>
	public override void Process(Group group)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new Symbol("group", ++this._indexes[11]);
		this._symbols.Push(child);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		if (group.Panel == null)
		{
			this._writer.WriteLine("Dim " + name + " As Obmevel.Report.IGroup = " + parentName + ".AddGroup()");
		}
		else
		{
			PropertyCollection properties = group.Panel.AttachedProperties[group];
			float left = properties.GetValue("Left", 0f);
			float top = properties.GetValue("Top", 0f);
			float angle = properties.GetValue("Angle", 0f);
			if (angle == 0f) this._writer.WriteLine("Dim " + name + " As Obmevel.Report.IGroup = " + parentName + ".AddGroup(" + this.FormatValue(left) + ", " + this.FormatValue(top) + ")");
			else this._writer.WriteLine("Dim " + name + " As Obmevel.Report.IGroup = " + parentName + ".AddGroup(" + this.FormatValue(left) + ", " + this.FormatValue(top) + ", " + this.FormatValue(angle) + ")");
		}
		if (group.Width.Type != WidthType.Max) this.SaveWidth(name, group.Width);
		if (group.Height.Type != HeightType.Auto) this.SaveHeight(name, group.Height);
		if (group.Layout != Layout.Vertical) this._writer.WriteLine(name + ".Layout = Obmevel.Report.Layout." + group.Layout.ToString());
		if (group.KeepSolid && group.Height.Type == HeightType.Auto) this._writer.WriteLine(name + ".KeepSolid = " + this.FormatValue(true));
		this.SaveAlignment(name + ".Alignment", group.Alignment, false);
		this.SaveBorders(name + ".Borders", group.Borders, false);
		this.SaveSpacings(name + ".Spacings", group.Spacings, false);
		this.SavePaddings(name + ".Paddings", group.Paddings, false);
		this.SaveBackground(name + ".Background", group.Background, false);
	}

	public override void Exit(Group group)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// Chains hold children and are pushed the same way. They have no settings of their own to
	/// write.
	/// </summary>
	public override void Process(Chain chain)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new Symbol("chain", ++this._indexes[12]);
		this._symbols.Push(child);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.IChain = " + parentName + ".AddChain()");
	}

	public override void Exit(Chain chain)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// Bands carry three optional part counters (header, footer, divider) that start at -1 and are
	/// never incremented. The parts are reached as properties, one of each per band.
	/// </summary>
	public override void Process(Obmevel.Report.Band.Band band)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new ContentSymbol("band", ++this._indexes[13], new Symbol("header", -1), new Symbol("footer", -1), new Symbol("divider", -1));
		this._symbols.Push(child);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		if (band.Panel == null)
		{
			this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Band.IBand = " + parentName + ".AddBand()");
		}
		else
		{
			PropertyCollection properties = band.Panel.AttachedProperties[band];
			float left = properties.GetValue("Left", 0f);
			float top = properties.GetValue("Top", 0f);
			float angle = properties.GetValue("Angle", 0f);
			if (angle == 0f) this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Band.IBand = " + parentName + ".AddBand(" + this.FormatValue(left) + ", " + this.FormatValue(top) + ")");
			else this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Band.IBand = " + parentName + ".AddBand(" + this.FormatValue(left) + ", " + this.FormatValue(top) + ", " + this.FormatValue(angle) + ")");
		}
		if (band.Width.Type != WidthType.Max) this.SaveWidth(name, band.Width);
		if (band.Height.Type != HeightType.Auto) this.SaveHeight(name, band.Height);
		if (band.KeepSolid && band.Height.Type == HeightType.Auto) this._writer.WriteLine(name + ".KeepSolid = " + this.FormatValue(true));
		if (band.Stretch) this._writer.WriteLine(name + ".Stretch = " + this.FormatValue(true));
		this.SaveAlignment(name + ".Alignment", band.Alignment, false);
		this.SaveBorders(name + ".Borders", band.Borders, false);
		this.SaveSpacings(name + ".Spacings", band.Spacings, false);
		this.SavePaddings(name + ".Paddings", band.Paddings, false);
		this.SaveBackground(name + ".Background", band.Background, false);
	}

	public override void Exit(Obmevel.Report.Band.Band band)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// A header with no content is skipped entirely, and Exit checks the same condition before
	/// popping so the stack stays balanced.
	/// </summary>
	public override void Process(Obmevel.Report.Band.Header header)
	{
		if (header.Content.Count == 0) return;
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[0];
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		this._symbols.Push(new Symbol(parentName + "_" + child.Name, child.Id));
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Band.IHeader = " + parentName + ".Header");
		if (header.Height.Type != HeightType.Auto) this.SaveHeight(name, header.Height);
		if (header.Layout != Layout.Vertical) this._writer.WriteLine(name + ".Layout = Obmevel.Report.Layout." + header.Layout.ToString());
		if (header.Repeat) this._writer.WriteLine(name + ".Repeat = " + this.FormatValue(true));
		this.SaveAlignment(name + ".Alignment", header.Alignment, false);
		this.SaveBorders(name + ".Borders", header.Borders, false);
		this.SaveSpacings(name + ".Spacings", header.Spacings, false);
		this.SavePaddings(name + ".Paddings", header.Paddings, false);
		this.SaveBackground(name + ".Background", header.Background, false);
	}

	/// <summary>
	/// Pops only if Process pushed, meaning when the header has content.
	/// </summary>
	public override void Exit(Obmevel.Report.Band.Header header)
	{
		if (header.Content.Count > 0) this._symbols.Pop();
	}

	/// <summary>
	/// Same pattern as the band header, with counter index 1 and the Footer property.
	/// </summary>
	public override void Process(Obmevel.Report.Band.Footer footer)
	{
		if (footer.Content.Count == 0) return;
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[1];
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		this._symbols.Push(new Symbol(parentName + "_" + child.Name, child.Id));
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Band.IFooter = " + parentName + ".Footer");
		if (footer.Height.Type != HeightType.Auto) this.SaveHeight(name, footer.Height);
		if (footer.Layout != Layout.Vertical) this._writer.WriteLine(name + ".Layout = Obmevel.Report.Layout." + footer.Layout.ToString());
		if (footer.Repeat) this._writer.WriteLine(name + ".Repeat = " + this.FormatValue(true));
		this.SaveAlignment(name + ".Alignment", footer.Alignment, false);
		this.SaveBorders(name + ".Borders", footer.Borders, false);
		this.SaveSpacings(name + ".Spacings", footer.Spacings, false);
		this.SavePaddings(name + ".Paddings", footer.Paddings, false);
		this.SaveBackground(name + ".Background", footer.Background, false);
	}

	public override void Exit(Obmevel.Report.Band.Footer footer)
	{
		if (footer.Content.Count > 0) this._symbols.Pop();
	}

	/// <summary>
	/// Same pattern with counter index 2 and the Divider property. Inner is written only when true.
	/// </summary>
	public override void Process(Obmevel.Report.Band.Divider divider)
	{
		if (divider.Content.Count == 0) return;
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[2];
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		this._symbols.Push(new Symbol(parentName + "_" + child.Name, child.Id));
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Band.IDivider = " + parentName + ".Divider");
		if (divider.Height.Type != HeightType.Auto) this.SaveHeight(name, divider.Height);
		if (divider.Layout != Layout.Vertical) this._writer.WriteLine(name + ".Layout = Obmevel.Report.Layout." + divider.Layout.ToString());
		if (divider.Inner) this._writer.WriteLine(name + ".Inner = " + this.FormatValue(true));
		this.SaveAlignment(name + ".Alignment", divider.Alignment, false);
		this.SaveBorders(name + ".Borders", divider.Borders, false);
		this.SaveSpacings(name + ".Spacings", divider.Spacings, false);
		this.SavePaddings(name + ".Paddings", divider.Paddings, false);
		this.SaveBackground(name + ".Background", divider.Background, false);
	}

	public override void Exit(Obmevel.Report.Band.Divider divider)
	{
		if (divider.Content.Count > 0) this._symbols.Pop();
	}

	/// <summary>
	/// Tables use the quick-table layout of counters: header, footer and divider at indexes 0 to 2
	/// starting at -1, then rows at index 3 counting from 0. Positioned tables use the attached
	/// Left/Top/Angle pattern.
	/// </summary>
	public override void Process(Obmevel.Report.Table.Table table)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new ContentSymbol("table", ++this._indexes[14], new Symbol("header", -1), new Symbol("footer", -1), new Symbol("divider", -1), new Symbol("row", 0));
		this._symbols.Push(child);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		if (table.Panel == null)
		{
			this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Table.ITable = " + parentName + ".AddTable()");
		}
		else
		{
			PropertyCollection properties = table.Panel.AttachedProperties[table];
			float left = properties.GetValue("Left", 0f);
			float top = properties.GetValue("Top", 0f);
			float angle = properties.GetValue("Angle", 0f);
			if (angle == 0f) this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Table.ITable = " + parentName + ".AddTable(" + this.FormatValue(left) + ", " + this.FormatValue(top) + ")");
			else this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Table.ITable = " + parentName + ".AddTable(" + this.FormatValue(left) + ", " + this.FormatValue(top) + ", " + this.FormatValue(angle) + ")");
		}
		if (table.Width.Type != WidthType.Max) this.SaveWidth(name, table.Width);
		if (table.Height.Type != HeightType.Auto) this.SaveHeight(name, table.Height);
		if (table.KeepSolid && table.Height.Type == HeightType.Auto) this._writer.WriteLine(name + ".KeepSolid = " + this.FormatValue(true));
		if (table.Stretch) this._writer.WriteLine(name + ".Stretch = " + this.FormatValue(true));
		this.SaveBorders(name + ".Borders", table.Borders, false);
		this.SaveSpacings(name + ".Spacings", table.Spacings, false);
		this.SavePaddings(name + ".Paddings", table.Paddings, false);
		this.SaveBackground(name + ".Background", table.Background, false);
	}

	public override void Exit(Obmevel.Report.Table.Table table)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// Skipped, with the push and pop guarded by the same cell check, when the header has no cells.
	/// Only vertical spacings apply to table headers.
	/// </summary>
	public override void Process(TableHeader header)
	{
		if (header.Cells.Count == 0) return;
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[0];
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		this._symbols.Push(new ContentSymbol(parentName + "_" + child.Name, child.Id, new Symbol("cell", 0)));
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Table.IHeader = " + parentName + ".Header");
		if (header.Height.Type != HeightType.Auto) this.SaveHeight(name, header.Height);
		if (header.Repeat) this._writer.WriteLine(name + ".Repeat = " + this.FormatValue(true));
		this.SaveVerticalSpacings(name + ".Spacings", header.Spacings, false);
	}

	public override void Exit(TableHeader header)
	{
		if (header.Cells.Count > 0) this._symbols.Pop();
	}

	/// <summary>
	/// Same pattern as the table header, with counter index 1.
	/// </summary>
	public override void Process(TableFooter footer)
	{
		if (footer.Cells.Count == 0) return;
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[1];
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		this._symbols.Push(new ContentSymbol(parentName + "_" + child.Name, child.Id, new Symbol("cell", 0)));
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Table.IFooter = " + parentName + ".Footer");
		if (footer.Height.Type != HeightType.Auto) this.SaveHeight(name, footer.Height);
		if (footer.Repeat) this._writer.WriteLine(name + ".Repeat = " + this.FormatValue(true));
		this.SaveVerticalSpacings(name + ".Spacings", footer.Spacings, false);
	}

	public override void Exit(TableFooter footer)
	{
		if (footer.Cells.Count > 0) this._symbols.Pop();
	}

	/// <summary>
	/// Same pattern as the table header, with counter index 2.
	/// </summary>
	public override void Process(TableDivider divider)
	{
		if (divider.Cells.Count == 0) return;
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[2];
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		this._symbols.Push(new ContentSymbol(parentName + "_" + child.Name, child.Id, new Symbol("cell", 0)));
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Table.IDivider = " + parentName + ".Divider");
		if (divider.Height.Type != HeightType.Auto) this.SaveHeight(name, divider.Height);
		if (divider.Inner) this._writer.WriteLine(name + ".Inner = " + this.FormatValue(true));
		this.SaveVerticalSpacings(name + ".Spacings", divider.Spacings, false);
	}

	public override void Exit(TableDivider divider)
	{
		if (divider.Cells.Count > 0) this._symbols.Pop();
	}

	/// <summary>
	/// Rows increment counter index 3 and push their own cell counter, so cells are numbered per
	/// row.
	/// </summary>
	public override void Process(TableRow row)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[3];
		++child.Id;
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		this._symbols.Push(new ContentSymbol(parentName + "_" + child.Name, child.Id, new Symbol("cell", 0)));
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Table.IRow = " + parentName + ".AddRow()");
		if (row.Height.Type != HeightType.Auto) this.SaveHeight(name, row.Height);
		if (row.KeepSolid && row.Height.Type == HeightType.Auto) this._writer.WriteLine(name + ".KeepSolid = " + this.FormatValue(true));
		if (row.KeepWithNext) this._writer.WriteLine(name + ".KeepWithNext = " + this.FormatValue(true));
		this.SaveVerticalSpacings(name + ".Spacings", row.Spacings, false);
	}

	public override void Exit(TableRow row)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// Table cells hold content, so they push a symbol for their children. Only horizontal spacings
	/// are written for them.
	/// </summary>
	public override void Process(TableCell cell)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[0];
		++child.Id;
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		this._symbols.Push(new Symbol(parentName + "_" + child.Name, child.Id));
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Table.ICell = " + parentName + ".AddCell()");
		if (cell.Width.Type != WidthType.Max) this.SaveWidth(name, cell.Width);
		if (cell.Height.Type != HeightType.Auto) this.SaveHeight(name, cell.Height);
		this.SaveAlignment(name + ".Alignment", cell.Alignment, false);
		this.SaveBorders(name + ".Borders", cell.Borders, false);
		this.SaveHorizontalSpacings(name + ".Spacings", cell.Spacings, false);
		this.SavePaddings(name + ".Paddings", cell.Paddings, false);
		this.SaveBackground(name + ".Background", cell.Background, false);
	}

	public override void Exit(TableCell cell)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// Grids put a column counter first, so header, footer, divider and row move to indexes 1 to 4.
	/// That differs from tables, and the grid child methods below index accordingly.
	/// </summary>
	public override void Process(Obmevel.Report.Grid.Grid grid)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new ContentSymbol("grid", ++this._indexes[15], new Symbol("column", 0), new Symbol("header", -1), new Symbol("footer", -1), new Symbol("divider", -1), new Symbol("row", 0));
		this._symbols.Push(child);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		if (grid.Panel == null)
		{
			this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Grid.IGrid = " + parentName + ".AddGrid()");
		}
		else
		{
			PropertyCollection properties = grid.Panel.AttachedProperties[grid];
			float left = properties.GetValue("Left", 0f);
			float top = properties.GetValue("Top", 0f);
			float angle = properties.GetValue("Angle", 0f);
			if (angle == 0f) this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Grid.IGrid = " + parentName + ".AddGrid(" + this.FormatValue(left) + ", " + this.FormatValue(top) + ")");
			else this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Grid.IGrid = " + parentName + ".AddGrid(" + this.FormatValue(left) + ", " + this.FormatValue(top) + ", " + this.FormatValue(angle) + ")");
		}
		if (grid.Width.Type != WidthType.Max) this.SaveWidth(name, grid.Width);
		if (grid.Height.Type != HeightType.Auto) this.SaveHeight(name, grid.Height);
		if (grid.KeepSolid && grid.Height.Type == HeightType.Auto) this._writer.WriteLine(name + ".KeepSolid = " + this.FormatValue(true));
		if (grid.Stretch) this._writer.WriteLine(name + ".Stretch = " + this.FormatValue(true));
		this.SaveBorders(name + ".Borders", grid.Borders, false);
		this.SaveSpacings(name + ".Spacings", grid.Spacings, false);
		this.SavePaddings(name + ".Paddings", grid.Paddings, false);
		this.SaveBackground(name + ".Background", grid.Background, false);
	}

	public override void Exit(Obmevel.Report.Grid.Grid grid)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// Grid columns are leaves numbered from the grid's counter at index 0. They write width and
	/// horizontal spacings only.
	/// </summary>
	public override void Process(Obmevel.Report.Grid.Column column)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[0];
		++child.Id;
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Grid.IColumn = " + parentName + ".AddColumn()");
		if (column.Width.Type != WidthType.Max) this.SaveWidth(name, column.Width);
		this.SaveHorizontalSpacings(name + ".Spacings", column.Spacings, false);
	}

	/// <summary>
	/// Uses index 1 for the grid header, because index 0 is the column counter. The cell-count
	/// guard is matched in Exit.
	/// </summary>
	public override void Process(Obmevel.Report.Grid.Header header)
	{
		if (header.Cells.Count == 0) return;
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[1];
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		this._symbols.Push(new ContentSymbol(parentName + "_" + child.Name, child.Id, new Symbol("cell", 0)));
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Grid.IHeader = " + parentName + ".Header");
		if (header.Height.Type != HeightType.Auto) this.SaveHeight(name, header.Height);
		if (header.Repeat) this._writer.WriteLine(name + ".Repeat = " + this.FormatValue(true));
		this.SaveVerticalSpacings(name + ".Spacings", header.Spacings, false);
	}

	public override void Exit(Obmevel.Report.Grid.Header header)
	{
		if (header.Cells.Count > 0) this._symbols.Pop();
	}

	/// <summary>
	/// Uses index 2 for the footer, with the same guard.
	/// </summary>
	public override void Process(Obmevel.Report.Grid.Footer footer)
	{
		if (footer.Cells.Count == 0) return;
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[2];
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		this._symbols.Push(new ContentSymbol(parentName + "_" + child.Name, child.Id, new Symbol("cell", 0)));
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Grid.IFooter = " + parentName + ".Footer");
		if (footer.Height.Type != HeightType.Auto) this.SaveHeight(name, footer.Height);
		if (footer.Repeat) this._writer.WriteLine(name + ".Repeat = " + this.FormatValue(true));
		this.SaveVerticalSpacings(name + ".Spacings", footer.Spacings, false);
	}

	public override void Exit(Obmevel.Report.Grid.Footer footer)
	{
		if (footer.Cells.Count > 0) this._symbols.Pop();
	}

	/// <summary>
	/// Uses index 3 for the divider, with the same guard.
	/// </summary>
	public override void Process(Obmevel.Report.Grid.Divider divider)
	{
		if (divider.Cells.Count == 0) return;
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[3];
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		this._symbols.Push(new ContentSymbol(parentName + "_" + child.Name, child.Id, new Symbol("cell", 0)));
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Grid.IDivider = " + parentName + ".Divider");
		if (divider.Height.Type != HeightType.Auto) this.SaveHeight(name, divider.Height);
		if (divider.Inner) this._writer.WriteLine(name + ".Inner = " + this.FormatValue(true));
		this.SaveVerticalSpacings(name + ".Spacings", divider.Spacings, false);
	}

	public override void Exit(Obmevel.Report.Grid.Divider divider)
	{
		if (divider.Cells.Count > 0) this._symbols.Pop();
	}

	/// <summary>
	/// Uses index 4 for rows, which increments and pushes a cell counter.
	/// </summary>
	public override void Process(Obmevel.Report.Grid.Row row)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[4];
		++child.Id;
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		this._symbols.Push(new ContentSymbol(parentName + "_" + child.Name, child.Id, new Symbol("cell", 0)));
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Grid.IRow = " + parentName + ".AddRow()");
		if (row.Height.Type != HeightType.Auto) this.SaveHeight(name, row.Height);
		if (row.KeepSolid && row.Height.Type == HeightType.Auto) this._writer.WriteLine(name + ".KeepSolid = " + this.FormatValue(true));
		if (row.KeepWithNext) this._writer.WriteLine(name + ".KeepWithNext = " + this.FormatValue(true));
		this.SaveVerticalSpacings(name + ".Spacings", row.Spacings, false);
	}

	public override void Exit(Obmevel.Report.Grid.Row row)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// Grid cells can span rows as well as columns. Each span is written only when it differs from
	/// 1.
	/// </summary>
	public override void Process(Obmevel.Report.Grid.Cell cell)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[0];
		++child.Id;
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		this._symbols.Push(new Symbol(parentName + "_" + child.Name, child.Id));
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Grid.ICell = " + parentName + ".AddCell()");
		if (cell.Height.Type != HeightType.Auto) this.SaveHeight(name, cell.Height);
		if (cell.ColSpan != 1) this._writer.WriteLine(name + ".ColSpan = " + this.FormatValue(cell.ColSpan));
		if (cell.RowSpan != 1) this._writer.WriteLine(name + ".RowSpan = " + this.FormatValue(cell.RowSpan));
		this.SaveAlignment(name + ".Alignment", cell.Alignment, false);
		this.SaveBorders(name + ".Borders", cell.Borders, false);
		this.SavePaddings(name + ".Paddings", cell.Paddings, false);
		this.SaveBackground(name + ".Background", cell.Background, false);
	}

	public override void Exit(Obmevel.Report.Grid.Cell cell)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// Flows carry a column counter for their Column children and are pushed so that children name
	/// the flow as parent.
	/// </summary>
	public override void Process(Obmevel.Report.Flow.Flow flow)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new ContentSymbol("flow", ++this._indexes[16], new Symbol("column", 0));
		this._symbols.Push(child);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		if (flow.Panel == null)
		{
			this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Flow.IFlow = " + parentName + ".AddFlow()");
		}
		else
		{
			PropertyCollection properties = flow.Panel.AttachedProperties[flow];
			float left = properties.GetValue("Left", 0f);
			float top = properties.GetValue("Top", 0f);
			float angle = properties.GetValue("Angle", 0f);
			if (angle == 0f) this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Flow.IFlow = " + parentName + ".AddFlow(" + this.FormatValue(left) + ", " + this.FormatValue(top) + ")");
			else this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Flow.IFlow = " + parentName + ".AddFlow(" + this.FormatValue(left) + ", " + this.FormatValue(top) + ", " + this.FormatValue(angle) + ")");
		}
		if (flow.Width.Type != WidthType.Max) this.SaveWidth(name, flow.Width);
		if (flow.Height.Type != HeightType.Auto) this.SaveHeight(name, flow.Height);
		if (flow.KeepSolid && flow.Height.Type == HeightType.Auto) this._writer.WriteLine(name + ".KeepSolid = " + this.FormatValue(true));
		this.SaveAlignment(name + ".Alignment", flow.Alignment, false);
		this.SaveBorders(name + ".Borders", flow.Borders, false);
		this.SaveSpacings(name + ".Spacings", flow.Spacings, false);
		this.SavePaddings(name + ".Paddings", flow.Paddings, false);
		this.SaveBackground(name + ".Background", flow.Background, false);
	}

	public override void Exit(Obmevel.Report.Flow.Flow flow)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// Flow columns are leaves numbered from the flow's counter. They do not push, so content after
	/// a column still names the flow as its parent.
	/// </summary>
	public override void Process(Obmevel.Report.Flow.Column column)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[0];
		++child.Id;
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Flow.IColumn = " + parentName + ".AddColumn()");
		if (column.Width.Type != WidthType.Max) this.SaveWidth(name, column.Width);
		this.SaveAlignment(name + ".Alignment", column.Alignment, false);
		this.SaveBorders(name + ".Borders", column.Borders, false);
		this.SaveSpacings(name + ".Spacings", column.Spacings, false);
		this.SavePaddings(name + ".Paddings", column.Paddings, false);
		this.SaveBackground(name + ".Background", column.Background, false);
	}

	/// <summary>
	/// Breaks have no variable of their own. They become a call on the current parent, and no
	/// counter is used.
	/// </summary>
	public override void Process(ColumnBreak columnBreak)
	{
		Symbol parent = this._symbols.Peek();
		string parentName = parent.FullName();
		this._writer.WriteLine();
		this._writer.WriteLine(parentName + ".AddColumnBreak()");
	}

	public override void Process(RowBreak rowBreak)
	{
		Symbol parent = this._symbols.Peek();
		string parentName = parent.FullName();
		this._writer.WriteLine();
		this._writer.WriteLine(parentName + ".AddRowBreak()");
	}

	/// <summary>
	/// Lists carry an item counter. Start number and interval are written only when they differ
	/// from 1 and 5. Bullet settings are always written through SaveListBullets.
	/// </summary>
	public override void Process(Obmevel.Report.List.List list)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new ContentSymbol("list", ++this._indexes[17], new Symbol("item", 0));
		this._symbols.Push(child);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		if (list.Panel == null)
		{
			this._writer.WriteLine("Dim " + name + " As Obmevel.Report.List.IList = " + parentName + ".AddList()");
		}
		else
		{
			PropertyCollection properties = list.Panel.AttachedProperties[list];
			float left = properties.GetValue("Left", 0f);
			float top = properties.GetValue("Top", 0f);
			float angle = properties.GetValue("Angle", 0f);
			if (angle == 0f) this._writer.WriteLine("Dim " + name + " As Obmevel.Report.List.IList = " + parentName + ".AddList(" + this.FormatValue(left) + ", " + this.FormatValue(top) + ")");
			else this._writer.WriteLine("Dim " + name + " As Obmevel.Report.List.IList = " + parentName + ".AddList(" + this.FormatValue(left) + ", " + this.FormatValue(top) + ", " + this.FormatValue(angle) + ")");
		}
		if (list.Width.Type != WidthType.Max) this.SaveWidth(name, list.Width);
		if (list.Height.Type != HeightType.Auto) this.SaveHeight(name, list.Height);
		if (list.KeepSolid && list.Height.Type == HeightType.Auto) this._writer.WriteLine(name + ".KeepSolid = " + this.FormatValue(true));
		if (list.StartNumber != 1) this._writer.WriteLine(name + ".StartNumber = " + this.FormatValue(list.StartNumber));
		if (list.Interval != 5f) this._writer.WriteLine(name + ".Interval = " + this.FormatValue(list.Interval));
		this.SaveListBullets(name + ".Bullets", list.Bullets);
		this.SaveBorders(name + ".Borders", list.Borders, false);
		this.SaveSpacings(name + ".Spacings", list.Spacings, false);
		this.SavePaddings(name + ".Paddings", list.Paddings, false);
		this.SaveBackground(name + ".Background", list.Background, false);
	}

	public override void Exit(Obmevel.Report.List.List list)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// List items hold content, so unlike quick-list items they push a symbol, and Exit pops it.
	/// </summary>
	public override void Process(Obmevel.Report.List.Item item)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[0];
		++child.Id;
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		this._symbols.Push(new Symbol(parentName + "_" + child.Name, child.Id));
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.List.IItem = " + parentName + ".AddItem()");
		if (item.KeepSolid) this._writer.WriteLine(name + ".KeepSolid = " + this.FormatValue(true));
		if (item.KeepWithNext) this._writer.WriteLine(name + ".KeepWithNext = " + this.FormatValue(true));
	}

	public override void Exit(Obmevel.Report.List.Item item)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// Style and template are written on every run. Type, glyph, indent and offsets are written
	/// only when they differ from Disc, 0, 15, 0 and 0.
	/// </summary>
	private void SaveListBullets(string objectName, Bullets bullets)
	{
		if (bullets.Type != BulletType.Disc) this._writer.WriteLine(objectName + ".Type = Obmevel.Report.BulletType." + bullets.Type.ToString());
		this._writer.WriteLine(objectName + ".Style = style" + this._gc.Styles[bullets.Style]);
		this._writer.WriteLine(objectName + ".Template = " + this.FormatValue(this.EscapeString(bullets.Template)));
		if (bullets.Glyph != 0) this._writer.WriteLine(objectName + ".Glyph = " + this.FormatValue(bullets.Glyph));
		if (bullets.Indent != 15f) this._writer.WriteLine(objectName + ".Indent = " + this.FormatValue(bullets.Indent));
		if (bullets.OffsetX != 0f) this._writer.WriteLine(objectName + ".OffsetX = " + this.FormatValue(bullets.OffsetX));
		if (bullets.OffsetY != 0f) this._writer.WriteLine(objectName + ".OffsetY = " + this.FormatValue(bullets.OffsetY));
	}

	/// <summary>
	/// Trees carry a node counter starting at -1. The first node visited keeps that -1 and is
	/// treated as the root, which the tree exposes as a property.
	/// </summary>
	public override void Process(Obmevel.Report.Tree.Tree tree)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new ContentSymbol("tree", ++this._indexes[18], new Symbol("node", -1));
		this._symbols.Push(child);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		if (tree.Panel == null)
		{
			this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Tree.ITree = " + parentName + ".AddTree()");
		}
		else
		{
			PropertyCollection properties = tree.Panel.AttachedProperties[tree];
			float left = properties.GetValue("Left", 0f);
			float top = properties.GetValue("Top", 0f);
			float angle = properties.GetValue("Angle", 0f);
			if (angle == 0f) this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Tree.ITree = " + parentName + ".AddTree(" + this.FormatValue(left) + ", " + this.FormatValue(top) + ")");
			else this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Tree.ITree = " + parentName + ".AddTree(" + this.FormatValue(left) + ", " + this.FormatValue(top) + ", " + this.FormatValue(angle) + ")");
		}
		if (tree.Width.Type != WidthType.Max) this.SaveWidth(name, tree.Width);
		if (tree.Height.Type != HeightType.Auto) this.SaveHeight(name, tree.Height);
		if (tree.KeepSolid && tree.Height.Type == HeightType.Auto) this._writer.WriteLine(name + ".KeepSolid = " + this.FormatValue(true));
		this.SaveBorders(name + ".Borders", tree.Borders, false);
		this.SaveSpacings(name + ".Spacings", tree.Spacings, false);
		this.SavePaddings(name + ".Paddings", tree.Paddings, false);
		this.SaveBackground(name + ".Background", tree.Background, false);
	}

	public override void Exit(Obmevel.Report.Tree.Tree tree)
	{
		this._symbols.Pop();
	}

	public override void Process(Node node)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[0];
		// The root, with id -1, is not incremented, so the first node becomes the root and the
		// counter then stays at -1. Any later node would take the same path.
		if (child.Id > -1) ++child.Id;
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		// Each node pushes a symbol with two counters. Index 1, captions at -1, is used by
		// Process(Caption). Index 0 has an empty name.
		this._symbols.Push(new ContentSymbol(parentName + "_" + child.Name, child.Id, new Symbol(string.Empty, 0), new Symbol("caption", -1)));
		this._writer.WriteLine();
		// With id -1 the node is bound to the parent's Root property. Otherwise a new node is
		// added.
		if (child.Id == -1) this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Tree.INode = " + parentName + ".Root");
		else this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Tree.INode = " + parentName + ".AddNode()");
		if (node.Lines.Pen != null) this._writer.WriteLine(name + ".Lines.Pen = pen" + this._gc.Pens[node.Lines.Pen]);
		if (node.KeepSolid) this._writer.WriteLine(name + ".KeepSolid = " + this.FormatValue(true));
		// Indent and interval are written only when they differ from 10 and 5.
		if (node.Indent != 10f) this._writer.WriteLine(name + ".Indent = " + this.FormatValue(node.Indent));
		if (node.Interval != 5f) this._writer.WriteLine(name + ".Interval = " + this.FormatValue(node.Interval));
	}

	public override void Exit(Node node)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// A caption belongs to its node through index 1 of the node's symbol. The counter stays at -1
	/// because a node exposes a single Caption property.
	/// </summary>
	public override void Process(Caption caption)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = ((ContentSymbol) parent).Content[1];
		string parentName = parent.FullName();
		string name = parentName + "_" + child.FullName();
		this._symbols.Push(new Symbol(parentName + "_" + child.Name, child.Id));
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Tree.ICaption = " + parentName + ".Caption");
		if (caption.Width.Type != WidthType.Max) this.SaveWidth(name, caption.Width);
		if (caption.Height.Type != HeightType.Auto) this.SaveHeight(name, caption.Height);
		if (caption.Layout != Layout.Vertical) this._writer.WriteLine(name + ".Layout = Obmevel.Report.Layout." + caption.Layout.ToString());
		if (caption.KeepSolid && caption.Height.Type == HeightType.Auto) this._writer.WriteLine(name + ".KeepSolid = " + this.FormatValue(true));
		this.SaveAlignment(name + ".Alignment", caption.Alignment, false);
		this.SaveBorders(name + ".Borders", caption.Borders, false);
		this.SaveSpacings(name + ".Spacings", caption.Spacings, false);
		this.SavePaddings(name + ".Paddings", caption.Paddings, false);
		this.SaveBackground(name + ".Background", caption.Background, false);
	}

	public override void Exit(Caption caption)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// Sites hold children and are pushed. Positioned sites use the attached Left/Top/Angle
	/// pattern.
	/// </summary>
	public override void Process(Site site)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new Symbol("site", ++this._indexes[19]);
		this._symbols.Push(child);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		if (site.Panel == null)
		{
			this._writer.WriteLine("Dim " + name + " As Obmevel.Report.ISite = " + parentName + ".AddSite()");
		}
		else
		{
			PropertyCollection properties = site.Panel.AttachedProperties[site];
			float left = properties.GetValue("Left", 0f);
			float top = properties.GetValue("Top", 0f);
			float angle = properties.GetValue("Angle", 0f);
			if (angle == 0f) this._writer.WriteLine("Dim " + name + " As Obmevel.Report.ISite = " + parentName + ".AddSite(" + this.FormatValue(left) + ", " + this.FormatValue(top) + ")");
			else this._writer.WriteLine("Dim " + name + " As Obmevel.Report.ISite = " + parentName + ".AddSite(" + this.FormatValue(left) + ", " + this.FormatValue(top) + ", " + this.FormatValue(angle) + ")");
		}
		if (site.Width.Type != WidthType.Max) this.SaveWidth(name, site.Width);
		if (site.Height.Type != HeightType.Auto) this.SaveHeight(name, site.Height);
		this.SaveBorders(name + ".Borders", site.Borders, false);
		this.SaveSpacings(name + ".Spacings", site.Spacings, false);
		this.SavePaddings(name + ".Paddings", site.Paddings, false);
		this.SaveBackground(name + ".Background", site.Background, false);
	}

	public override void Exit(Site site)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// Shapes are leaves added through the parent's Shapes collection and numbered report-wide, one
	/// slot per shape kind (20 to 28).
	/// </summary>
	public override void Process(Obmevel.Report.Shapes.Label label)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new Symbol("label", ++this._indexes[20]);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Shapes.ILabel = " + parentName + ".Shapes.AddLabel()");
		this._writer.WriteLine(name + ".X = " + this.FormatValue(label.X));
		this._writer.WriteLine(name + ".Y = " + this.FormatValue(label.Y));
		this._writer.WriteLine(name + ".Text = " + this.FormatValue(this.EscapeString(label.Text)));
		if (label.Angle != 0f) this._writer.WriteLine(name + ".Angle = " + this.FormatValue(label.Angle));
		// Font and brush are optional for labels and are written only when set.
		if (label.Font != null) this._writer.WriteLine(name + ".Font = font" + this._gc.Fonts[label.Font]);
		if (label.Brush != null) this._writer.WriteLine(name + ".Brush = brush" + this._gc.Brushes[label.Brush]);
	}

	public override void Process(Obmevel.Report.Shapes.Line line)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new Symbol("line", ++this._indexes[21]);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Shapes.ILine = " + parentName + ".Shapes.AddLine()");
		this._writer.WriteLine(name + ".X1 = " + this.FormatValue(line.X1));
		this._writer.WriteLine(name + ".Y1 = " + this.FormatValue(line.Y1));
		this._writer.WriteLine(name + ".X2 = " + this.FormatValue(line.X2));
		this._writer.WriteLine(name + ".Y2 = " + this.FormatValue(line.Y2));
		if (line.Pen != null) this._writer.WriteLine(name + ".Pen = pen" + this._gc.Pens[line.Pen]);
	}

	/// <summary>
	/// Points are written as one inline array literal built by FormatPoints.
	/// </summary>
	public override void Process(Polyline polyline)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new Symbol("polyline", ++this._indexes[22]);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Shapes.IPolyline = " + parentName + ".Shapes.AddPolyline()");
		this._writer.WriteLine(name + ".Points = " + this.FormatPoints(polyline.Points));
		if (polyline.Pen != null) this._writer.WriteLine(name + ".Pen = pen" + this._gc.Pens[polyline.Pen]);
	}

	public override void Process(Obmevel.Report.Shapes.Polygon polygon)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new Symbol("polygon", ++this._indexes[23]);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Shapes.IPolygon = " + parentName + ".Shapes.AddPolygon()");
		this._writer.WriteLine(name + ".Points = " + this.FormatPoints(polygon.Points));
		if (polygon.Pen != null) this._writer.WriteLine(name + ".Pen = pen" + this._gc.Pens[polygon.Pen]);
		if (polygon.Brush != null) this._writer.WriteLine(name + ".Brush = brush" + this._gc.Brushes[polygon.Brush]);
	}

	/// <summary>
	/// Position, size and corner radius are written on every run. Angle is written only when
	/// non-zero, and pen and brush only when set.
	/// </summary>
	public override void Process(Obmevel.Report.Shapes.Rectangle rectangle)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new Symbol("rectangle", ++this._indexes[24]);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Shapes.IRectangle = " + parentName + ".Shapes.AddRectangle()");
		this._writer.WriteLine(name + ".X = " + this.FormatValue(rectangle.X));
		this._writer.WriteLine(name + ".Y = " + this.FormatValue(rectangle.Y));
		this._writer.WriteLine(name + ".Width = " + this.FormatValue(rectangle.Width));
		this._writer.WriteLine(name + ".Height = " + this.FormatValue(rectangle.Height));
		this._writer.WriteLine(name + ".Radius = " + this.FormatValue(rectangle.Radius));
		if (rectangle.Angle != 0f) this._writer.WriteLine(name + ".Angle = " + this.FormatValue(rectangle.Angle));
		if (rectangle.Pen != null) this._writer.WriteLine(name + ".Pen = pen" + this._gc.Pens[rectangle.Pen]);
		if (rectangle.Brush != null) this._writer.WriteLine(name + ".Brush = brush" + this._gc.Brushes[rectangle.Brush]);
	}

	public override void Process(Obmevel.Report.Shapes.Ellipse ellipse)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new Symbol("ellipse", ++this._indexes[25]);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Shapes.IEllipse = " + parentName + ".Shapes.AddEllipse()");
		this._writer.WriteLine(name + ".X = " + this.FormatValue(ellipse.X));
		this._writer.WriteLine(name + ".Y = " + this.FormatValue(ellipse.Y));
		this._writer.WriteLine(name + ".Width = " + this.FormatValue(ellipse.Width));
		this._writer.WriteLine(name + ".Height = " + this.FormatValue(ellipse.Height));
		if (ellipse.Angle != 0f) this._writer.WriteLine(name + ".Angle = " + this.FormatValue(ellipse.Angle));
		if (ellipse.Pen != null) this._writer.WriteLine(name + ".Pen = pen" + this._gc.Pens[ellipse.Pen]);
		if (ellipse.Brush != null) this._writer.WriteLine(name + ".Brush = brush" + this._gc.Brushes[ellipse.Brush]);
	}

	/// <summary>
	/// Arcs carry a pen but no brush, so only the pen is written.
	/// </summary>
	public override void Process(Obmevel.Report.Shapes.Arc arc)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new Symbol("arc", ++this._indexes[26]);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Shapes.IArc = " + parentName + ".Shapes.AddArc()");
		this._writer.WriteLine(name + ".X = " + this.FormatValue(arc.X));
		this._writer.WriteLine(name + ".Y = " + this.FormatValue(arc.Y));
		this._writer.WriteLine(name + ".Width = " + this.FormatValue(arc.Width));
		this._writer.WriteLine(name + ".Height = " + this.FormatValue(arc.Height));
		this._writer.WriteLine(name + ".StartAngle = " + this.FormatValue(arc.StartAngle));
		this._writer.WriteLine(name + ".EndAngle = " + this.FormatValue(arc.EndAngle));
		if (arc.Angle != 0f) this._writer.WriteLine(name + ".Angle = " + this.FormatValue(arc.Angle));
		if (arc.Pen != null) this._writer.WriteLine(name + ".Pen = pen" + this._gc.Pens[arc.Pen]);
	}

	public override void Process(Obmevel.Report.Shapes.Pie pie)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new Symbol("pie", ++this._indexes[27]);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Shapes.IPie = " + parentName + ".Shapes.AddPie()");
		this._writer.WriteLine(name + ".X = " + this.FormatValue(pie.X));
		this._writer.WriteLine(name + ".Y = " + this.FormatValue(pie.Y));
		this._writer.WriteLine(name + ".Width = " + this.FormatValue(pie.Width));
		this._writer.WriteLine(name + ".Height = " + this.FormatValue(pie.Height));
		this._writer.WriteLine(name + ".StartAngle = " + this.FormatValue(pie.StartAngle));
		this._writer.WriteLine(name + ".EndAngle = " + this.FormatValue(pie.EndAngle));
		if (pie.Angle != 0f) this._writer.WriteLine(name + ".Angle = " + this.FormatValue(pie.Angle));
		if (pie.Pen != null) this._writer.WriteLine(name + ".Pen = pen" + this._gc.Pens[pie.Pen]);
		if (pie.Brush != null) this._writer.WriteLine(name + ".Brush = brush" + this._gc.Brushes[pie.Brush]);
	}

	/// <summary>
	/// A path shape replays its geometry command by command in stored order. A command type not
	/// handled below writes nothing.
	/// </summary>
	public override void Process(Obmevel.Report.Shapes.Path path)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new Symbol("path", ++this._indexes[28]);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Shapes.IPath = " + parentName + ".Shapes.AddPath()");
		if (path.Pen != null) this._writer.WriteLine(name + ".Pen = pen" + this._gc.Pens[path.Pen]);
		if (path.Brush != null) this._writer.WriteLine(name + ".Brush = brush" + this._gc.Brushes[path.Brush]);
		foreach (Obmevel.Graphics.Path.ICommand command in path.Data.Commands)
		{
			switch (command.Type)
			{
			case Obmevel.Graphics.Path.CommandType.MoveTo:
				Obmevel.Graphics.Path.MoveToCommand moveTo = (Obmevel.Graphics.Path.MoveToCommand) command;
				this._writer.WriteLine(name + ".MoveTo(" + this.FormatValue(moveTo.X) + ", " + this.FormatValue(moveTo.Y) + ")");
				break;

			case Obmevel.Graphics.Path.CommandType.LineTo:
				Obmevel.Graphics.Path.LineToCommand lineTo = (Obmevel.Graphics.Path.LineToCommand) command;
				this._writer.WriteLine(name + ".LineTo(" + this.FormatValue(lineTo.X) + ", " + this.FormatValue(lineTo.Y) + ")");
				break;

			case Obmevel.Graphics.Path.CommandType.CurveTo:
				Obmevel.Graphics.Path.CurveToCommand curveTo = (Obmevel.Graphics.Path.CurveToCommand) command;
				this._writer.WriteLine(name + ".CurveTo(" + this.FormatValue(curveTo.X1) + ", " + this.FormatValue(curveTo.Y1) + ", " + this.FormatValue(curveTo.X2) + ", " + this.FormatValue(curveTo.Y2) + ", " + this.FormatValue(curveTo.X3) + ", " + this.FormatValue(curveTo.Y3) + ")");
				break;

			case Obmevel.Graphics.Path.CommandType.ClosePath:
				this._writer.WriteLine(name + ".ClosePath()");
				break;
			}
		}
	}

	/// <summary>
	/// Canvases are leaves whose drawing is stored as an instruction stream. After the usual box
	/// settings, the stream is decoded and each instruction becomes one method call on the canvas
	/// variable.
	/// </summary>
	public override void Process(Canvas canvas)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new Symbol("canvas", ++this._indexes[29]);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		if (canvas.Panel == null)
		{
			this._writer.WriteLine("Dim " + name + " As Obmevel.Report.ICanvas = " + parentName + ".AddCanvas()");
		}
		else
		{
			PropertyCollection properties = canvas.Panel.AttachedProperties[canvas];
			float left = properties.GetValue("Left", 0f);
			float top = properties.GetValue("Top", 0f);
			float angle = properties.GetValue("Angle", 0f);
			if (angle == 0f) this._writer.WriteLine("Dim " + name + " As Obmevel.Report.ICanvas = " + parentName + ".AddCanvas(" + this.FormatValue(left) + ", " + this.FormatValue(top) + ")");
			else this._writer.WriteLine("Dim " + name + " As Obmevel.Report.ICanvas = " + parentName + ".AddCanvas(" + this.FormatValue(left) + ", " + this.FormatValue(top) + ", " + this.FormatValue(angle) + ")");
		}
		if (canvas.Width.Type != WidthType.Max) this.SaveWidth(name, canvas.Width);
		if (canvas.Height.Type != HeightType.Auto) this.SaveHeight(name, canvas.Height);
		this.SaveBorders(name + ".Borders", canvas.Borders, false);
		this.SaveSpacings(name + ".Spacings", canvas.Spacings, false);
		this.SavePaddings(name + ".Paddings", canvas.Paddings, false);
		this.SaveBackground(name + ".Background", canvas.Background, false);
		// The reader wraps the canvas's own stream, and the stream is rewound so that decoding
		// starts at the first instruction whatever an earlier read left behind.
		Canvas.Reader reader = new Canvas.Reader(canvas.Stream);
		reader.Stream.Position = 0L;
		while (true)
		{
			// Each instruction starts with one opcode byte. ReadByte returns -1 at the end of the
			// stream, which ends the whole method. An opcode without a case writes nothing.
			int value = reader.ReadByte();
			if (value == -1) return;
			switch (value)
			{
			// Font, brush and pen instructions store an index into the report's resource lists.
			// That index is mapped to the object and then to the collector's id to name fontN,
			// brushN or penN.
			case (int)Canvas.Instruction.SetFont:
				this._writer.WriteLine(name + ".Font = font" + this._gc.Fonts[this._report.Fonts[reader.ReadInt()]]);
				break;

			case (int)Canvas.Instruction.ResetFont:
				this._writer.WriteLine(name + ".Font = Nothing");
				break;

			case (int)Canvas.Instruction.SetBrush:
				this._writer.WriteLine(name + ".Brush = brush" + this._gc.Brushes[this._report.Brushes[reader.ReadInt()]]);
				break;

			case (int)Canvas.Instruction.ResetBrush:
				this._writer.WriteLine(name + ".Brush = Nothing");
				break;

			case (int)Canvas.Instruction.SetPen:
				this._writer.WriteLine(name + ".Pen = pen" + this._gc.Pens[this._report.Pens[reader.ReadInt()]]);
				break;

			case (int)Canvas.Instruction.ResetPen:
				this._writer.WriteLine(name + ".Pen = Nothing");
				break;

			// Operands are read while the string is being built. C# evaluates the concatenation
			// from left to right, so the ReadFloat calls consume operands in the same order as the
			// VB arguments. Reordering the parts of any of these expressions would scramble the
			// values.
			case (int)Canvas.Instruction.SetTextPosition:
				this._writer.WriteLine(name + ".TextPosition = New Obmevel.Graphics.Point(" + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ")");
				break;

			case (int)Canvas.Instruction.SetCharSpacing:
				this._writer.WriteLine(name + ".CharSpacing = " + this.FormatValue(reader.ReadFloat()));
				break;

			case (int)Canvas.Instruction.SetAlternateFill:
				this._writer.WriteLine(name + ".AlternateFill = " + this.FormatValue(reader.ReadBoolean()));
				break;

			// The clip instruction is written as SaveClip with four floats. Reset becomes
			// RestoreClip.
			case (int)Canvas.Instruction.Clip:
				this._writer.WriteLine(name + ".SaveClip(" + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ")");
				break;

			case (int)Canvas.Instruction.ResetClip:
				this._writer.WriteLine(name + ".RestoreClip()");
				break;

			case (int)Canvas.Instruction.SaveState:
				this._writer.WriteLine(name + ".SaveState()");
				break;

			case (int)Canvas.Instruction.RestoreState:
				this._writer.WriteLine(name + ".RestoreState()");
				break;

			case (int)Canvas.Instruction.Transform:
				this._writer.WriteLine(name + ".Transform(New Obmevel.Graphics.Matrix(" + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ")");
				break;

			case (int)Canvas.Instruction.Anchor:
				this._writer.WriteLine(name + ".StartHyperlink(" + this.FormatValue(this.EscapeString(reader.ReadString())) + ")");
				break;

			case (int)Canvas.Instruction.PageAnchor:
				this._writer.WriteLine(name + ".StartHyperlink(" + this.FormatValue(reader.ReadInt()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ")");
				break;

			case (int)Canvas.Instruction.PauseAnchor:
				this._writer.WriteLine(name + ".PauseHyperlink()");
				break;

			case (int)Canvas.Instruction.ResumeAnchor:
				this._writer.WriteLine(name + ".ResumeHyperlink()");
				break;

			case (int)Canvas.Instruction.EndAnchor:
				this._writer.WriteLine(name + ".EndHyperlink()");
				break;

			case (int)Canvas.Instruction.HyperlinkArea:
				this._writer.WriteLine(name + ".HyperlinkArea(" + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ")");
				break;

			case (int)Canvas.Instruction.String:
				this._writer.WriteLine(name + ".DrawString(" + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(this.EscapeString(reader.ReadString())) + ")");
				break;

			case (int)Canvas.Instruction.Spacing:
				this._writer.WriteLine(name + ".DrawSpacing(" + this.FormatValue(reader.ReadFloat()) + ")");
				break;

			case (int)Canvas.Instruction.Rectangle:
				// Shape instructions end with a paint-mode byte, which is cast to PaintMode and
				// written by member name. It is read after the coordinates, which matches the
				// order of the concatenation.
				this._writer.WriteLine(name + ".DrawRectangle(" + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", Obmevel.Graphics.PaintMode." + ((PaintMode) reader.ReadByte()).ToString() + ")");
				break;

			case (int)Canvas.Instruction.RoundRect:
				this._writer.WriteLine(name + ".DrawRoundRect(" + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", Obmevel.Graphics.PaintMode." + ((PaintMode) reader.ReadByte()).ToString() + ")");
				break;

			case (int)Canvas.Instruction.Line:
				this._writer.WriteLine(name + ".DrawLine(" + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ")");
				break;

			// Point-list instructions read their whole point array through ReadPoints before
			// anything that follows.
			case (int)Canvas.Instruction.Lines:
				this._writer.WriteLine(name + ".DrawLines(" + this.FormatPoints(reader.ReadPoints()) + ")");
				break;

			case (int)Canvas.Instruction.Polygon:
				this._writer.WriteLine(name + ".DrawPolygon(" + this.FormatPoints(reader.ReadPoints()) + ", Obmevel.Graphics.PaintMode." + ((PaintMode) reader.ReadByte()).ToString() + ")");
				break;

			case (int)Canvas.Instruction.Ellipse:
				this._writer.WriteLine(name + ".DrawEllipse(" + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", Obmevel.Graphics.PaintMode." + ((PaintMode) reader.ReadByte()).ToString() + ")");
				break;

			case (int)Canvas.Instruction.Arc:
				this._writer.WriteLine(name + ".DrawArc(" + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", Obmevel.Graphics.PaintMode." + ((PaintMode) reader.ReadByte()).ToString() + ")");
				break;

			case (int)Canvas.Instruction.Pie:
				this._writer.WriteLine(name + ".DrawPie(" + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", Obmevel.Graphics.PaintMode." + ((PaintMode) reader.ReadByte()).ToString() + ")");
				break;

			case (int)Canvas.Instruction.Chord:
				this._writer.WriteLine(name + ".DrawChord(" + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", Obmevel.Graphics.PaintMode." + ((PaintMode) reader.ReadByte()).ToString() + ")");
				break;

			case (int)Canvas.Instruction.Curve:
				this._writer.WriteLine(name + ".DrawCurve(" + this.FormatPoints(reader.ReadPoints()) + ", " + this.FormatValue(reader.ReadFloat()) + ")");
				break;

			case (int)Canvas.Instruction.ClosedCurve:
				this._writer.WriteLine(name + ".DrawClosedCurve(" + this.FormatPoints(reader.ReadPoints()) + ", " + this.FormatValue(reader.ReadFloat()) + ", Obmevel.Graphics.PaintMode." + ((PaintMode) reader.ReadByte()).ToString() + ")");
				break;

			case (int)Canvas.Instruction.Bezier:
				this._writer.WriteLine(name + ".DrawBezier(" + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ")");
				break;

			case (int)Canvas.Instruction.Beziers:
				this._writer.WriteLine(name + ".DrawBeziers(" + this.FormatPoints(reader.ReadPoints()) + ", Obmevel.Graphics.PaintMode." + ((PaintMode) reader.ReadByte()).ToString() + ")");
				break;

			case (int)Canvas.Instruction.StartShape:
				this._writer.WriteLine(name + ".StartShape(Obmevel.Graphics.PaintMode." + ((PaintMode) reader.ReadByte()).ToString() + ")");
				break;

			case (int)Canvas.Instruction.MoveTo:
				this._writer.WriteLine(name + ".MoveTo(" + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ")");
				break;

			case (int)Canvas.Instruction.LineTo:
				this._writer.WriteLine(name + ".LineTo(" + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ")");
				break;

			case (int)Canvas.Instruction.CurveTo:
				this._writer.WriteLine(name + ".CurveTo(" + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ", " + this.FormatValue(reader.ReadFloat()) + ")");
				break;

			case (int)Canvas.Instruction.ClosePath:
				this._writer.WriteLine(name + ".ClosePath()");
				break;

			case (int)Canvas.Instruction.EndShape:
				this._writer.WriteLine(name + ".EndShape()");
				break;

			// Reads the image index, then four source floats into locals. The optional color has
			// to be read before the final float, which the locals and the order of expressions
			// inside each branch ensure.
			case (int)Canvas.Instruction.Image:
				Obmevel.Graphics.Image simage = this._report.Images[reader.ReadInt()];
				float simsrcx = reader.ReadFloat();
				float simsrcy = reader.ReadFloat();
				float simsrccx = reader.ReadFloat();
				float simsrccy = reader.ReadFloat();
				// A boolean flag says whether a color operand follows. Named colors are written as
				// Colors members, others as components.
				if (reader.ReadBoolean())
				{
					Obmevel.Graphics.Color color = reader.ReadColor();
					string colorName = color.Name;
					if (colorName == null) this._writer.WriteLine(name + ".DrawImage(image" + this._gc.Images[simage] + ", " + this.FormatValue(simsrcx) + ", " + this.FormatValue(simsrcy) + ", " + this.FormatValue(simsrccx) + ", " + this.FormatValue(simsrccy) + ", New Obmevel.Graphics.Color(" + this.FormatColor(color) + "), " + this.FormatValue(reader.ReadFloat()) + ")");
					else this._writer.WriteLine(name + ".DrawImage(image" + this._gc.Images[simage] + ", " + this.FormatValue(simsrcx) + ", " + this.FormatValue(simsrcy) + ", " + this.FormatValue(simsrccx) + ", " + this.FormatValue(simsrccy) + ", Obmevel.Graphics.Colors." + colorName + ", " + this.FormatValue(reader.ReadFloat()) + ")");
				}
				else
				{
					// Without a color, the final float follows the four source values directly.
					this._writer.WriteLine(name + ".DrawImage(image" + this._gc.Images[simage] + ", " + this.FormatValue(simsrcx) + ", " + this.FormatValue(simsrcy) + ", " + this.FormatValue(simsrccx) + ", " + this.FormatValue(simsrccy) + ", " + this.FormatValue(reader.ReadFloat()) + ")");
				}
				break;
			}
		}
	}

	/// <summary>
	/// Rotators hold children and are pushed. Backward is written only when true.
	/// </summary>
	public override void Process(Rotator rotator)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new Symbol("rotator", ++this._indexes[30]);
		this._symbols.Push(child);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.IRotator = " + parentName + ".AddRotator()");
		if (rotator.Width.Type != WidthType.Max) this.SaveWidth(name, rotator.Width);
		if (rotator.Height.Type != HeightType.Auto) this.SaveHeight(name, rotator.Height);
		if (rotator.Backward) this._writer.WriteLine(name + ".Backward = " + this.FormatValue(true));
		this.SaveAlignment(name + ".Alignment", rotator.Alignment, false);
		this.SaveBorders(name + ".Borders", rotator.Borders, false);
		this.SaveSpacings(name + ".Spacings", rotator.Spacings, false);
		this.SavePaddings(name + ".Paddings", rotator.Paddings, false);
		this.SaveBackground(name + ".Background", rotator.Background, false);
	}

	public override void Exit(Rotator rotator)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// Containers take their id from the collector rather than from a per-kind counter, so that a
	/// Condition can name containerN using the same id even though it is a different element.
	/// </summary>
	public override void Process(Obmevel.Report.Container container)
	{
		Symbol parent = this._symbols.Peek();
		// This lookup throws if the collector did not register the container.
		Symbol child = new Symbol("container", this._gc.Containers[container]);
		this._symbols.Push(child);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.IContainer = " + parentName + ".AddContainer(" + this.FormatValue(this.EscapeString(container.Name)) + ")");
		if (container.Width.Type != WidthType.Max) this.SaveWidth(name, container.Width);
		if (container.Height.Type != HeightType.Auto) this.SaveHeight(name, container.Height);
		this.SaveAlignment(name + ".Alignment", container.Alignment, false);
		this.SaveBorders(name + ".Borders", container.Borders, false);
		this.SaveSpacings(name + ".Spacings", container.Spacings, false);
		this.SavePaddings(name + ".Paddings", container.Paddings, false);
		this.SaveBackground(name + ".Background", container.Background, false);
	}

	public override void Exit(Obmevel.Report.Container container)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// Conditions hold children and are pushed. The container argument reuses the collector id from
	/// Process(Container), and condition.Fit goes through FormatValue.
	/// </summary>
	public override void Process(Condition condition)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new Symbol("condition", ++this._indexes[31]);
		this._symbols.Push(child);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.ICondition = " + parentName + ".AddCondition(container" + this._gc.Containers[condition.Container] + ", " + this.FormatValue(condition.Fit) + ")");
	}

	public override void Exit(Condition condition)
	{
		this._symbols.Pop();
	}

	/// <summary>
	/// Stretchers are leaves. Clearance is written only when non-zero.
	/// </summary>
	public override void Process(Stretcher stretcher)
	{
		Symbol parent = this._symbols.Peek();
		Symbol child = new Symbol("stretcher", ++this._indexes[32]);
		string parentName = parent.FullName();
		string name = child.FullName();
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.IStretcher = " + parentName + ".AddStretcher()");
		if (stretcher.Clearance != 0f) this._writer.WriteLine(name + ".Clearance = " + this.FormatValue(stretcher.Clearance));
	}

	/// <summary>
	/// Dummies and page breaks have no variable. Each becomes a plain call on the current parent.
	/// </summary>
	public override void Process(Dummy dummy)
	{
		Symbol parent = this._symbols.Peek();
		string parentName = parent.FullName();
		this._writer.WriteLine();
		this._writer.WriteLine(parentName + ".AddDummy()");
	}

	public override void Process(PageBreak pageBreak)
	{
		Symbol parent = this._symbols.Peek();
		string parentName = parent.FullName();
		this._writer.WriteLine();
		this._writer.WriteLine(parentName + ".AddPageBreak()");
	}

	/// <summary>
	/// The contents table is declared under the fixed name toc, so a second table of contents in
	/// one report would repeat the same Dim name in the script.
	/// </summary>
	public override void Process(Obmevel.Report.TOC.TOC toc)
	{
		Symbol parent = this._symbols.Peek();
		string parentName = parent.FullName();
		const string name = "toc";
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.TOC.ITOC = " + parentName + ".AddTOC()");
		// Levels are numbered from 1 in enumeration order, for example toc_level1 and toc_level2.
		int index = 0;
		foreach (Obmevel.Report.TOC.Level level in toc.Levels)
		{
			++index;
			this.SaveTOCLevel(name, index, level);
		}
	}

	/// <summary>
	/// Each level gets its style on every run, its leader only when not Spaces, and indents in the
	/// generic property form.
	/// </summary>
	private void SaveTOCLevel(string tocName, int id, Obmevel.Report.TOC.Level level)
	{
		string name = tocName + "_level" + id;
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.TOC.ILevel = " + tocName + ".AddLevel()");
		this._writer.WriteLine(name + ".Style = style" + this._gc.Styles[level.Style]);
		if (level.Leader != LeaderFormat.Spaces) this._writer.WriteLine(name + ".Leader = Obmevel.Report.LeaderFormat." + level.Leader.ToString());
		this.SaveIndents(name + ".Indents", level.Indents, false);
	}

	/// <summary>
	/// The index is declared under the fixed name index. Its alphabet section comes first, then its
	/// levels numbered from 1.
	/// </summary>
	public override void Process(Obmevel.Report.Index.Index index)
	{
		Symbol parent = this._symbols.Peek();
		string parentName = parent.FullName();
		const string name = "index";
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Index.IIndex = " + parentName + ".AddIndex()");
		this.SaveIndexAlphabet(name, index.Alphabet);
		int id = 0;
		foreach (Obmevel.Report.Index.Level level in index.Levels)
		{
			++id;
			this.SaveIndexLevel(name, id, level);
		}
	}

	/// <summary>
	/// The alphabet is reached as a property rather than added. Alignment is written only when it
	/// is not Center.
	/// </summary>
	private void SaveIndexAlphabet(string indexName, IAlphabet alphabet)
	{
		string name = indexName + "_alphabet";
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Index.IAlphabet = " + indexName + ".Alphabet");
		this._writer.WriteLine(name + ".Style = style" + this._gc.Styles[alphabet.Style]);
		if (alphabet.Alignment != AlphabetAlignment.Center) this._writer.WriteLine(name + ".Alignment = Obmevel.Report.AlphabetAlignment." + alphabet.Alignment.ToString());
		this.SaveIndents(name + ".Indents", alphabet.Indents, false);
	}

	/// <summary>
	/// Same as a TOC level but without a leader setting.
	/// </summary>
	private void SaveIndexLevel(string indexName, int id, Obmevel.Report.Index.Level level)
	{
		string name = indexName + "_level" + id;
		this._writer.WriteLine();
		this._writer.WriteLine("Dim " + name + " As Obmevel.Report.Index.ILevel = " + indexName + ".AddLevel()");
		this._writer.WriteLine(name + ".Style = style" + this._gc.Styles[level.Style]);
		this.SaveIndents(name + ".Indents", level.Indents, false);
	}

	/// <summary>
	/// Shared by most block elements. Top/Left is the default, and only changed components are
	/// written. For example Bottom/Left writes only Vertical, and Center/Middle writes both. The
	/// create form constructs a new ContentAlignment with both values.
	/// </summary>
	private void SaveAlignment(string objectName, ContentAlignment alignment, bool create)
	{
		if (create) this._writer.WriteLine(objectName + " = New Obmevel.Report.ContentAlignment(Obmevel.Report.Alignment." + alignment.Horizontal.ToString() + ", Obmevel.Report.Alignment." + alignment.Vertical.ToString() + ")");
		else
		{
			if (alignment.Vertical == Obmevel.Report.Alignment.Top)
			{
				if (alignment.Horizontal != Obmevel.Report.Alignment.Left) this._writer.WriteLine(objectName + ".Horizontal = Obmevel.Report.Alignment." + alignment.Horizontal.ToString());
			}
			else
			{
				if (alignment.Horizontal == Obmevel.Report.Alignment.Left) this._writer.WriteLine(objectName + ".Vertical = Obmevel.Report.Alignment." + alignment.Vertical.ToString());
				else
				{
					this._writer.WriteLine(objectName + ".Horizontal = Obmevel.Report.Alignment." + alignment.Horizontal.ToString());
					this._writer.WriteLine(objectName + ".Vertical = Obmevel.Report.Alignment." + alignment.Vertical.ToString());
				}
			}
		}
	}

	/// <summary>
	/// Chooses the shortest border form. When all four sides share one non-null pen, and all four
	/// corners share that pen and one radius, a single Borders(pen, radius) constructor covers
	/// everything and the corners are not written separately.
	/// </summary>
	private void SaveBorders(string objectName, Borders borders, bool create)
	{
		// Equals is called on Left's pen, which the null check ensures is set. A null pen on
		// another side simply makes Equals return false.
		if (borders.Left.Pen != null && borders.Left.Pen.Equals(borders.Right.Pen) && borders.Left.Pen.Equals(borders.Top.Pen) && borders.Left.Pen.Equals(borders.Bottom.Pen))
		{
			Corners corners = borders.Corners;
			if (borders.Left.Pen.Equals(corners.TopLeft.Pen) && corners.TopLeft.Radius == corners.TopRight.Radius && corners.TopLeft.Radius == corners.BottomLeft.Radius && corners.TopLeft.Radius == corners.BottomRight.Radius && corners.TopLeft.Pen.Equals(corners.TopRight.Pen) && corners.TopLeft.Pen.Equals(corners.BottomLeft.Pen) && corners.TopLeft.Pen.Equals(corners.BottomRight.Pen))
			{
				this._writer.WriteLine(objectName + " = New Obmevel.Report.Borders(pen" + this._gc.Pens[corners.TopLeft.Pen] + ", " + this.FormatValue(corners.TopLeft.Radius) + ")");
				return;
			}
			// When the sides share a pen but the corners differ, the sides are set together. A new
			// Borders object is built in create mode; otherwise the All border is assigned. The
			// corners then follow individually.
			if (create) this._writer.WriteLine(objectName + " = New Obmevel.Report.Borders(pen" + this._gc.Pens[borders.Left.Pen] + ")");
			else this._writer.WriteLine(objectName + ".All = New Obmevel.Report.Border(pen" + this._gc.Pens[borders.Left.Pen] + ")");
		}
		else
		{
			// Otherwise each side with a pen is written on its own. Sides without a pen are left
			// at whatever the target object already holds.
			if (create) this._writer.WriteLine(objectName + " = New Obmevel.Report.Borders()");
			if (borders.Left.Pen != null) this._writer.WriteLine(objectName + ".Left.Pen = pen" + this._gc.Pens[borders.Left.Pen]);
			if (borders.Right.Pen != null) this._writer.WriteLine(objectName + ".Right.Pen = pen" + this._gc.Pens[borders.Right.Pen]);
			if (borders.Top.Pen != null) this._writer.WriteLine(objectName + ".Top.Pen = pen" + this._gc.Pens[borders.Top.Pen]);
			if (borders.Bottom.Pen != null) this._writer.WriteLine(objectName + ".Bottom.Pen = pen" + this._gc.Pens[borders.Bottom.Pen]);
		}
		this.SaveCorners(objectName + ".Corners", borders.Corners);
	}

	/// <summary>
	/// Writes .All when every corner has the same non-null pen and the same radius. Otherwise it
	/// writes each corner that has a pen, with its radius only when non-zero. Corners without a pen
	/// are not written, so their radius is dropped too.
	/// </summary>
	private void SaveCorners(string objectName, Corners corners)
	{
		if (corners.TopLeft.Pen != null && corners.TopLeft.Radius == corners.TopRight.Radius && corners.TopLeft.Radius == corners.BottomLeft.Radius && corners.TopLeft.Radius == corners.BottomRight.Radius && corners.TopLeft.Pen.Equals(corners.TopRight.Pen) && corners.TopLeft.Pen.Equals(corners.BottomLeft.Pen) && corners.TopLeft.Pen.Equals(corners.BottomRight.Pen))
		{
			this._writer.WriteLine(objectName + ".All = New Obmevel.Report.Corner(pen" + this._gc.Pens[corners.TopLeft.Pen] + ", " + this.FormatValue(corners.TopLeft.Radius) + ")");
			return;
		}
		if (corners.TopLeft.Pen != null)
		{
			this._writer.WriteLine(objectName + ".TopLeft.Pen = pen" + this._gc.Pens[corners.TopLeft.Pen]);
			if (corners.TopLeft.Radius != 0f) this._writer.WriteLine(objectName + ".TopLeft.Radius = " + this.FormatValue(corners.TopLeft.Radius));
		}
		if (corners.TopRight.Pen != null)
		{
			this._writer.WriteLine(objectName + ".TopRight.Pen = pen" + this._gc.Pens[corners.TopRight.Pen]);
			if (corners.TopRight.Radius != 0f) this._writer.WriteLine(objectName + ".TopRight.Radius = " + this.FormatValue(corners.TopRight.Radius));
		}
		if (corners.BottomLeft.Pen != null)
		{
			this._writer.WriteLine(objectName + ".BottomLeft.Pen = pen" + this._gc.Pens[corners.BottomLeft.Pen]);
			if (corners.BottomLeft.Radius != 0f) this._writer.WriteLine(objectName + ".BottomLeft.Radius = " + this.FormatValue(corners.BottomLeft.Radius));
		}
		if (corners.BottomRight.Pen != null)
		{
			this._writer.WriteLine(objectName + ".BottomRight.Pen = pen" + this._gc.Pens[corners.BottomRight.Pen]);
			if (corners.BottomRight.Radius != 0f) this._writer.WriteLine(objectName + ".BottomRight.Radius = " + this.FormatValue(corners.BottomRight.Radius));
		}
	}

	/// <summary>
	/// Collapses four spacings to the shortest form. Equal left/right and top/bottom become two
	/// values, and all four equal become one. In property mode zero parts are omitted, so spacings
	/// of 0 write nothing. For example left=right=5 and top=bottom=2 give Horizontal = 5 and
	/// Vertical = 2.
	/// </summary>
	private void SaveSpacings(string objectName, Spacings spacings, bool create)
	{
		// Create mode always writes a constructor, even for all zeros, because it replaces an
		// object inherited from the section.
		if (create)
		{
			if (spacings.Left == spacings.Right && spacings.Top == spacings.Bottom)
			{
				if (spacings.Left == spacings.Top) this._writer.WriteLine(objectName + " = New Obmevel.Report.Spacings(" + this.FormatValue(spacings.Left) + ")");
				else this._writer.WriteLine(objectName + " = New Obmevel.Report.Spacings(" + this.FormatValue(spacings.Left) + ", " + this.FormatValue(spacings.Top) + ")");
			}
			else this._writer.WriteLine(objectName + " = New Obmevel.Report.Spacings(" + this.FormatValue(spacings.Left) + ", " + this.FormatValue(spacings.Right) + ", " + this.FormatValue(spacings.Top) + ", " + this.FormatValue(spacings.Bottom) + ")");
		}
		else
		{
			if (spacings.Left == spacings.Right && spacings.Top == spacings.Bottom)
			{
				if (spacings.Left == spacings.Top)
				{
					if (spacings.Left != 0f) this._writer.WriteLine(objectName + ".All = " + this.FormatValue(spacings.Left));
				}
				else
				{
					if (spacings.Left != 0f) this._writer.WriteLine(objectName + ".Horizontal = " + this.FormatValue(spacings.Left));
					if (spacings.Top != 0f) this._writer.WriteLine(objectName + ".Vertical = " + this.FormatValue(spacings.Top));
				}
			}
			else
			{
				if (spacings.Left != 0f) this._writer.WriteLine(objectName + ".Left = " + this.FormatValue(spacings.Left));
				if (spacings.Right != 0f) this._writer.WriteLine(objectName + ".Right = " + this.FormatValue(spacings.Right));
				if (spacings.Top != 0f) this._writer.WriteLine(objectName + ".Top = " + this.FormatValue(spacings.Top));
				if (spacings.Bottom != 0f) this._writer.WriteLine(objectName + ".Bottom = " + this.FormatValue(spacings.Bottom));
			}
		}
	}

	/// <summary>
	/// Two-value version of SaveSpacings. Equal sides collapse to one value in either mode, and
	/// zero sides are skipped in property mode.
	/// </summary>
	private void SaveHorizontalSpacings(string objectName, HorizontalSpacings spacings, bool create)
	{
		if (create)
		{
			if (spacings.Left == spacings.Right) this._writer.WriteLine(objectName + " = New Obmevel.Report.HorizontalSpacings(" + this.FormatValue(spacings.Left) + ")");
			else this._writer.WriteLine(objectName + " = New Obmevel.Report.HorizontalSpacings(" + this.FormatValue(spacings.Left) + ", " + this.FormatValue(spacings.Right) + ")");
		}
		else
		{
			if (spacings.Left == spacings.Right)
			{
				if (spacings.Left != 0f) this._writer.WriteLine(objectName + ".All = " + this.FormatValue(spacings.Left));
			}
			else
			{
				if (spacings.Left != 0f) this._writer.WriteLine(objectName + ".Left = " + this.FormatValue(spacings.Left));
				if (spacings.Right != 0f) this._writer.WriteLine(objectName + ".Right = " + this.FormatValue(spacings.Right));
			}
		}
	}

	/// <summary>
	/// Top/bottom counterpart of SaveHorizontalSpacings, with the same collapsing and zero-skipping
	/// rules.
	/// </summary>
	private void SaveVerticalSpacings(string objectName, VerticalSpacings spacings, bool create)
	{
		if (create)
		{
			if (spacings.Top == spacings.Bottom) this._writer.WriteLine(objectName + " = New Obmevel.Report.HorizontalSpacings(" + this.FormatValue(spacings.Top) + ")");
			else this._writer.WriteLine(objectName + " = New Obmevel.Report.HorizontalSpacings(" + this.FormatValue(spacings.Top) + ", " + this.FormatValue(spacings.Bottom) + ")");
		}
		else
		{
			if (spacings.Top == spacings.Bottom)
			{
				if (spacings.Top != 0f) this._writer.WriteLine(objectName + ".All = " + this.FormatValue(spacings.Top));
			}
			else
			{
				if (spacings.Top != 0f) this._writer.WriteLine(objectName + ".Top = " + this.FormatValue(spacings.Top));
				if (spacings.Bottom != 0f) this._writer.WriteLine(objectName + ".Bottom = " + this.FormatValue(spacings.Bottom));
			}
		}
	}

	/// <summary>
	/// Uses exactly the same collapsing rules as SaveSpacings, applied to paddings.
	/// </summary>
	private void SavePaddings(string objectName, Paddings paddings, bool create)
	{
		if (create)
		{
			if (paddings.Left == paddings.Right && paddings.Top == paddings.Bottom)
			{
				if (paddings.Left == paddings.Top) this._writer.WriteLine(objectName + " = New Obmevel.Report.Paddings(" + this.FormatValue(paddings.Left) + ")");
				else this._writer.WriteLine(objectName + " = New Obmevel.Report.Paddings(" + this.FormatValue(paddings.Left) + ", " + this.FormatValue(paddings.Top) + ")");
			}
			else this._writer.WriteLine(objectName + " = New Obmevel.Report.Paddings(" + this.FormatValue(paddings.Left) + ", " + this.FormatValue(paddings.Right) + ", " + this.FormatValue(paddings.Top) + ", " + this.FormatValue(paddings.Bottom) + ")");
		}
		else
		{
			if (paddings.Left == paddings.Right && paddings.Top == paddings.Bottom)
			{
				if (paddings.Left == paddings.Top)
				{
					if (paddings.Left != 0f) this._writer.WriteLine(objectName + ".All = " + this.FormatValue(paddings.Left));
				}
				else
				{
					if (paddings.Left != 0f) this._writer.WriteLine(objectName + ".Horizontal = " + this.FormatValue(paddings.Left));
					if (paddings.Top != 0f) this._writer.WriteLine(objectName + ".Vertical = " + this.FormatValue(paddings.Top));
				}
			}
			else
			{
				if (paddings.Left != 0f) this._writer.WriteLine(objectName + ".Left = " + this.FormatValue(paddings.Left));
				if (paddings.Right != 0f) this._writer.WriteLine(objectName + ".Right = " + this.FormatValue(paddings.Right));
				if (paddings.Top != 0f) this._writer.WriteLine(objectName + ".Top = " + this.FormatValue(paddings.Top));
				if (paddings.Bottom != 0f) this._writer.WriteLine(objectName + ".Bottom = " + this.FormatValue(paddings.Bottom));
			}
		}
	}

	/// <summary>
	/// Four-sided indents follow the SaveSpacings rules. They differ from the text-only indents in
	/// SaveTextIndents, which carry First/Left/Right.
	/// </summary>
	private void SaveIndents(string objectName, Indents indents, bool create)
	{
		if (create)
		{
			if (indents.Left == indents.Right && indents.Top == indents.Bottom)
			{
				if (indents.Left == indents.Top) this._writer.WriteLine(objectName + " = New Obmevel.Report.Indents(" + this.FormatValue(indents.Left) + ")");
				else this._writer.WriteLine(objectName + " = New Obmevel.Report.Indents(" + this.FormatValue(indents.Left) + ", " + this.FormatValue(indents.Top) + ")");
			}
			else this._writer.WriteLine(objectName + " = New Obmevel.Report.Indents(" + this.FormatValue(indents.Left) + ", " + this.FormatValue(indents.Right) + ", " + this.FormatValue(indents.Top) + ", " + this.FormatValue(indents.Bottom) + ")");
		}
		else
		{
			if (indents.Left == indents.Right && indents.Top == indents.Bottom)
			{
				if (indents.Left == indents.Top)
				{
					if (indents.Left != 0f) this._writer.WriteLine(objectName + ".All = " + this.FormatValue(indents.Left));
				}
				else
				{
					if (indents.Left != 0f) this._writer.WriteLine(objectName + ".Horizontal = " + this.FormatValue(indents.Left));
					if (indents.Top != 0f) this._writer.WriteLine(objectName + ".Vertical = " + this.FormatValue(indents.Top));
				}
			}
			else
			{
				if (indents.Left != 0f) this._writer.WriteLine(objectName + ".Left = " + this.FormatValue(indents.Left));
				if (indents.Right != 0f) this._writer.WriteLine(objectName + ".Right = " + this.FormatValue(indents.Right));
				if (indents.Top != 0f) this._writer.WriteLine(objectName + ".Top = " + this.FormatValue(indents.Top));
				if (indents.Bottom != 0f) this._writer.WriteLine(objectName + ".Bottom = " + this.FormatValue(indents.Bottom));
			}
		}
	}

	/// <summary>
	/// Property mode writes only a set brush, leaving the default background untouched. Create mode
	/// builds a new Background either way, so a page can clear a section background it inherits.
	/// </summary>
	private void SaveBackground(string objectName, Background background, bool create)
	{
		if (create)
		{
			if (background.Brush != null) this._writer.WriteLine(objectName + " = New Obmevel.Report.Background(brush" + this._gc.Brushes[background.Brush] + ")");
			else this._writer.WriteLine(objectName + " = New Obmevel.Report.Background()");
		}
		else
		{
			if (background.Brush != null) this._writer.WriteLine(objectName + ".Brush = brush" + this._gc.Brushes[background.Brush]);
		}
	}

	/// <summary>
	/// Writes the width object for its type. A Relative width with a constraint also passes the
	/// constraint's min and max. Callers skip the element's default type, though this method
	/// handles every case itself.
	/// </summary>
	private void SaveWidth(string objectName, Width width)
	{
		switch (width.Type)
		{
		case WidthType.Fixed:
			this._writer.WriteLine(objectName + ".Width = New Obmevel.Report.FixedWidth(" + this.FormatValue(((FixedWidth) width).Value) + ")");
			break;

		case WidthType.Relative:
			RelativeWidth relativeWidth = (RelativeWidth) width;
			if (relativeWidth.Constraint != null) this._writer.WriteLine(objectName + ".Width = New Obmevel.Report.RelativeWidth(" + this.FormatValue(relativeWidth.Value) + ", " + this.FormatValue(relativeWidth.Constraint.Min) + ", " + this.FormatValue(relativeWidth.Constraint.Max) + ")");
			else this._writer.WriteLine(objectName + ".Width = New Obmevel.Report.RelativeWidth(" + this.FormatValue(relativeWidth.Value) + ")");
			break;

		case WidthType.Max:
			this._writer.WriteLine(objectName + ".Width = New Obmevel.Report.MaxWidth()");
			break;

		case WidthType.Auto:
			this._writer.WriteLine(objectName + ".Width = New Obmevel.Report.AutoWidth()");
			break;
		}
	}

	/// <summary>
	/// Height counterpart of SaveWidth with the same four cases and the same constraint rule.
	/// </summary>
	private void SaveHeight(string objectName, Height height)
	{
		switch (height.Type)
		{
		case HeightType.Fixed:
			this._writer.WriteLine(objectName + ".Height = New Obmevel.Report.FixedHeight(" + this.FormatValue(((FixedHeight) height).Value) + ")");
			break;

		case HeightType.Relative:
			RelativeHeight relativeHeight = (RelativeHeight) height;
			if (relativeHeight.Constraint != null) this._writer.WriteLine(objectName + ".Height = New Obmevel.Report.RelativeHeight(" + this.FormatValue(relativeHeight.Value) + ", " + this.FormatValue(relativeHeight.Constraint.Min) + ", " + this.FormatValue(relativeHeight.Constraint.Max) + ")");
			else this._writer.WriteLine(objectName + ".Height = New Obmevel.Report.RelativeHeight(" + this.FormatValue(relativeHeight.Value) + ")");
			break;

		case HeightType.Max:
			this._writer.WriteLine(objectName + ".Height = New Obmevel.Report.MaxHeight()");
			break;

		case HeightType.Auto:
			this._writer.WriteLine(objectName + ".Height = New Obmevel.Report.AutoHeight()");
			break;
		}
	}

	/// <summary>
	/// Wraps a string in VB double quotes and maps null to Nothing. It does not escape anything, so
	/// callers pass text through EscapeString first whenever it may contain quotes or control
	/// characters.
	/// </summary>
	private string FormatValue(string value)
	{
		if (value == null) return "Nothing";
		return "\"" + value + "\"";
	}

	private string FormatValue(int value)
	{
		return value.ToString();
	}

	/// <summary>
	/// A whole-number value is written without a suffix, so 10 becomes 10. Any other value gets
	/// VB's F suffix for Single, so 2.5 becomes 2.5F. Converter's number format keeps the decimal
	/// separator independent of the current culture.
	/// </summary>
	private string FormatValue(float value)
	{
		if (value == (int) value) return value.ToString(Converter.NumberFormatInfo);
		return value.ToString(Converter.NumberFormatInfo) + "F";
	}

	/// <summary>
	/// Produces the VB keywords True and False rather than the .NET ToString spelling.
	/// </summary>
	private string FormatValue(bool value)
	{
		if (value) return "True";
		return "False";
	}

	private string FormatValue(Obmevel.Graphics.Point value)
	{
		return "New Obmevel.Graphics.Point(" + this.FormatValue(value.X) + ", " + this.FormatValue(value.Y) + ")";
	}

	/// <summary>
	/// Builds the VB DateTime constructor from year through second. The sub-second part is not
	/// passed, so the generated value is whole seconds.
	/// </summary>
	private string FormatValue(System.DateTime value)
	{
		return "New DateTime(" + this.FormatValue(value.Year) + ", " + this.FormatValue(value.Month) + ", " + this.FormatValue(value.Day) + ", " + this.FormatValue(value.Hour) + ", " + this.FormatValue(value.Minute) + ", " + this.FormatValue(value.Second) + ")";
	}

	/// <summary>
	/// Fully opaque colors (alpha 255) give three components, R, G and B. Others put alpha first,
	/// for example A=128, R=10, G=20, B=30 gives 128, 10, 20, 30. The result fills the argument
	/// list of a Color constructor.
	/// </summary>
	private string FormatColor(Obmevel.Graphics.Color color)
	{
		if (color.A == 0xff) return "" + color.R + ", " + color.G + ", " + color.B;
		return "" + color.A + ", " + color.R + ", " + color.G + ", " + color.B;
	}

	private string FormatPoint(Obmevel.Graphics.Point point)
	{
		return this.FormatValue(point.X) + ", " + this.FormatValue(point.Y);
	}

	/// <summary>
	/// Builds a VB array literal from the points. n counts down so that a comma follows every point
	/// except the last. An empty array gives the braces with nothing between them.
	/// </summary>
	private string FormatPoints(Obmevel.Graphics.Point[] points)
	{
		string value = "New Obmevel.Graphics.Point() { ";
		int n = points.Length;
		foreach (Obmevel.Graphics.Point point in points)
		{
			value += "New Obmevel.Graphics.Point(" + this.FormatPoint(point) + ")";
			if (--n > 0) value += ", ";
		}
		value += " }";
		return value;
	}

	private string FormatRectangle(Obmevel.Graphics.Rectangle rectangle)
	{
		return this.FormatValue(rectangle.X) + ", " + this.FormatValue(rectangle.Y) + ", " + this.FormatValue(rectangle.Width) + ", " + this.FormatValue(rectangle.Height);
	}

	/// <summary>
	/// The matrix is written in the argument order of the Matrix constructor the script calls: M11,
	/// M12, M21, M22, OffsetX, OffsetY.
	/// </summary>
	private string FormatMatrix(Obmevel.Graphics.Matrix matrix)
	{
		return this.FormatValue(matrix.M11) + ", " + this.FormatValue(matrix.M12) + ", " + this.FormatValue(matrix.M21) + ", " + this.FormatValue(matrix.M22) + ", " + this.FormatValue(matrix.OffsetX) + ", " + this.FormatValue(matrix.OffsetY);
	}

	/// <summary>
	/// Gives name and size, then style flags joined with VB's Or, in a fixed order from Bold to
	/// DoubleUnderline. For example a bold italic font yields name, size, FontStyle.Bold Or
	/// FontStyle.Italic. Regular fonts stop after the size.
	/// </summary>
	private string FormatFont(Obmevel.Graphics.Font font)
	{
		string result = this.FormatValue(font.Name) + ", " + this.FormatValue(font.Size);
		if (font.Style == Obmevel.Graphics.FontStyle.Regular) return result;
		result += ", ";
		string separator = "";
		if (font.Bold)
		{
			result += separator + "Obmevel.Graphics.FontStyle.Bold";
			separator = " Or ";
		}
		if (font.Italic)
		{
			result += separator + "Obmevel.Graphics.FontStyle.Italic";
			separator = " Or ";
		}
		if (font.Strikeout)
		{
			result += separator + "Obmevel.Graphics.FontStyle.Strikeout";
			separator = " Or ";
		}
		if (font.DoubleStrikeout)
		{
			result += separator + "Obmevel.Graphics.FontStyle.DoubleStrikeout";
			separator = " Or ";
		}
		if (font.Underline)
		{
			result += separator + "Obmevel.Graphics.FontStyle.Underline";
			separator = " Or ";
		}
		if (font.DoubleUnderline) result += separator + "Obmevel.Graphics.FontStyle.DoubleUnderline";
		return result;
	}

	/// <summary>
	/// Prepares text for FormatValue, which adds the outer quotes. A quote is doubled, and tab, CR
	/// and LF close the literal, concatenate vbTab, vbCr or vbLf, and reopen it. For example
	/// a"b&lt;tab&gt;c becomes a""b" + vbTab + "c, which FormatValue turns into "a""b" + vbTab +
	/// "c".
	/// </summary>
	private string EscapeString(string text)
	{
		// Null passes through unchanged so that FormatValue can turn it into Nothing.
		if (text == null) return null;
		CharBuffer value = new CharBuffer(50);
		foreach (char ch in text)
		{
			switch (ch)
			{
			case '\t':
				value.Add("\" + vbTab + \"");
				break;

			case '\r':
				value.Add("\" + vbCr + \"");
				break;

			case '\n':
				value.Add("\" + vbLf + \"");
				break;

			case '"':
				value.Add("\"\"");
				break;

			default:
				value.Add(ch);
				break;
			}
		}
		return value.ToString();
	}

	/// <summary>
	/// The report being written, fixed by the constructor.
	/// </summary>
	private Report _report;
	/// <summary>
	/// The section currently being visited. Process(Page) reads its page defaults to decide which
	/// page values need writing.
	/// </summary>
	private Obmevel.Report.Section.Section _section;
	/// <summary>
	/// Output target set by Write and shared by every method.
	/// </summary>
	private TextWriter _writer;
	/// <summary>
	/// Resource ids from the collector, filled in SaveResources and used for every fontN, brushN,
	/// penN, imageN, metafileN, styleN and containerN reference.
	/// </summary>
	private GeneralCollector _gc;
	/// <summary>
	/// Report-wide counters, one per element kind and indexed by fixed slot numbers. They are
	/// created fresh in SaveSections, so numbering starts at 1 on each Write.
	/// </summary>
	private int[] _indexes;
}
}
