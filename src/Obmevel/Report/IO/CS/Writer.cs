using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using Obmevel.Utils;
using Obmevel.Graphics;
using Obmevel.Report;
using Obmevel.Report.Attachments;
using Obmevel.Report.Text;
using Obmevel.Report.Text.Atoms;
using Obmevel.Report.Bookmarks;
using Obmevel.Report.Section;
using Obmevel.Report.Segment;
using Obmevel.Report.QuickText;
using Obmevel.Report.QuickList;
using Obmevel.Report.QuickTable;
using Obmevel.Report.Band;
using Obmevel.Report.Table;
using Obmevel.Report.Grid;
using Obmevel.Report.Flow;
using Obmevel.Report.List;
using Obmevel.Report.Tree;
using Obmevel.Report.Shapes;
using Obmevel.Report.TOC;
using Obmevel.Report.Index;

using Obmevel.Report.Collectors;
using Obmevel.Report.Preferences.PDF;
using Obmevel.Report.Preferences.XPS;
using Obmevel.Report.Preferences.Printing;

namespace Obmevel.Report.IO.CS
{
	/// <summary>
	/// Provides the ability to write report to text file.
	/// </summary>
	internal partial class Writer : Visitor
	{
		private Report _report;
		private Obmevel.Report.Section.Section _section;
		private TextWriter _writer;
		private GeneralCollector _gc;
		/// <summary>
		/// One counter per top-level element kind, indexed 0 to 32 by the Process methods and
		/// created in SaveSections.
		/// </summary>
		private int[] _indexes;

		public Writer(Report report)
		{
			this._report = report;
		} // Writer

		/// <summary>
		/// Saves project to specified text writer.
		/// </summary>
		/// <param name="writer"> Where to save project to. </param>
		public void Write(TextWriter writer)
		{
			this._writer = writer;
			SaveReport();
			// Flushes so every generated line reaches the target before Write returns. The writer
			// is not closed; that is left to the caller.
			_writer.Flush();
		} //Write

		/// <summary>
		/// Saves report to specified text writer.
		/// </summary>
		private void SaveReport()
		{
			// Every later generated line refers to this local variable named report.
			_writer.WriteLine("Obmevel.Report.Report report = new Obmevel.Report.Report();");
			SaveInfo();
			SavePreferences();
			SaveAttachments();
			// Resources must come before sections, because sections refer to the imageN, penN,
			// brushN, fontN and styleN variables declared here.
			SaveResources();
			SaveBookmarks();
			// Sections come last, since their Process methods look up ids in _gc, which
			// SaveResources fills.
			SaveSections();
		} // SaveReport;

		/// <summary>
		/// Saves report info to text writer.
		/// </summary>
		private void SaveInfo()
		{
			IInfo info = _report.Info;
			_writer.WriteLine();
			// Null or empty strings are skipped, so the generated code keeps the property's
			// default.
			if (!string.IsNullOrEmpty(info.Title))
				_writer.WriteLine("report.Info.Title = " + FormatValue(EscapeString(info.Title)) + ";");
			if (!string.IsNullOrEmpty(info.Subject))
				_writer.WriteLine("report.Info.Subject = " + FormatValue(EscapeString(info.Subject)) + ";");
			if (!string.IsNullOrEmpty(info.Author))
				_writer.WriteLine("report.Info.Author = " + FormatValue(EscapeString(info.Author)) + ";");
			if (!string.IsNullOrEmpty(info.Manager))
				_writer.WriteLine("report.Info.Manager = " + FormatValue(EscapeString(info.Manager)) + ";");
			if (!string.IsNullOrEmpty(info.Company))
				_writer.WriteLine("report.Info.Company = " + FormatValue(EscapeString(info.Company)) + ";");
			if (!string.IsNullOrEmpty(info.Creator))
				_writer.WriteLine("report.Info.Creator = " + FormatValue(EscapeString(info.Creator)) + ";");
			if (!string.IsNullOrEmpty(info.Copyright))
				_writer.WriteLine("report.Info.Copyright = " + FormatValue(EscapeString(info.Copyright)) + ";");
			if (!string.IsNullOrEmpty(info.Category))
				_writer.WriteLine("report.Info.Category = " + FormatValue(EscapeString(info.Category)) + ";");
			if (!string.IsNullOrEmpty(info.Keywords))
				_writer.WriteLine("report.Info.Keywords = " + FormatValue(EscapeString(info.Keywords)) + ";");
			if (!string.IsNullOrEmpty(info.Comments))
				_writer.WriteLine("report.Info.Comments = " + FormatValue(EscapeString(info.Comments)) + ";");
			// Created is always written; Modified is written only when it differs, so an untouched
			// report gets a single date line.
			_writer.WriteLine("report.Info.Created = " + FormatValue(info.Created) + ";");
			if (!info.Modified.Equals(info.Created))
				_writer.WriteLine("report.Info.Modified = " + FormatValue(info.Modified) + ";");
			// Casts to the concrete Info because IInfo exposes only AddProperty, not the stored
			// properties.
			foreach (KeyValuePair<string, string> property in ((Info)info).Properties)
				SaveInfoProperty(property);
		} // SaveInfo

		/// <summary>
		/// Saves info property to text writer.
		/// </summary>
		/// <param name="property"> Info property to save. </param>
		private void SaveInfoProperty(KeyValuePair<string, string> property)
		{
			_writer.WriteLine("report.Info.AddProperty(" + FormatValue(EscapeString(property.Key)) + ", " + FormatValue(EscapeString(property.Value)) + ");");
		} // SaveInfoProperty

		/// <summary>
		/// Saves report preferences to text writer.
		/// </summary>
		private void SavePreferences()
		{
			_writer.WriteLine();
			SavePreferences(_report.Preferences.PDF);
			SavePreferences(_report.Preferences.XPS);
			SavePreferences(_report.Preferences.Printing);
		} // SavePreferences

		/// <summary>
		/// Saves PDF preferences to text writer.
		/// </summary>
		/// <param name="preferences"> PDF preferences to save. </param>
		private void SavePreferences(Obmevel.Report.Preferences.PDF.IPreferences preferences)
		{
			SaveInfo(preferences.Info);
			SaveViewer(preferences.Viewer);
			SaveEncryptor(preferences.Encryptor);
		} // SavePreferences

		/// <summary>
		/// Saves PDF info preferences to text writer.
		/// </summary>
		/// <param name="info"> PDF info preferences to save. </param>
		private void SaveInfo(Obmevel.Report.Preferences.PDF.IInfo info)
		{
			// Enum values are written by name through ToString, so the generated code compiles
			// only while those member names exist.
			_writer.WriteLine("report.Preferences.PDF.Info.AuthorType = Obmevel.Report.Preferences.PDF.AuthorType." + info.AuthorType.ToString() + ";");
			_writer.WriteLine("report.Preferences.PDF.Info.ShowCreator = " + FormatValue(info.ShowCreator) + ";");
		} // SaveInfo

		/// <summary>
		/// Saves PDF view preferences to text writer.
		/// </summary>
		/// <param name="viewer"> PDF view preferences to save. </param>
		private void SaveViewer(IViewer viewer)
		{
			_writer.WriteLine("report.Preferences.PDF.Viewer.HideToolbar = " + FormatValue(viewer.HideToolbar) + ";");
			_writer.WriteLine("report.Preferences.PDF.Viewer.HideMenubar = " + FormatValue(viewer.HideMenubar) + ";");
			_writer.WriteLine("report.Preferences.PDF.Viewer.HideWindowUI = " + FormatValue(viewer.HideWindowUI) + ";");
			_writer.WriteLine("report.Preferences.PDF.Viewer.FitWindow = " + FormatValue(viewer.FitWindow) + ";");
			_writer.WriteLine("report.Preferences.PDF.Viewer.CenterWindow = " + FormatValue(viewer.CenterWindow) + ";");
		} // SaveViewer

		/// <summary>
		/// Saves PDF encryption preferences to text writer.
		/// </summary>
		/// <param name="encryptor"> PDF encryption preferences to save. </param>
		private void SaveEncryptor(IEncryptor encryptor)
		{
			IPassword password = encryptor.Password;
			IPermissions permissions = encryptor.Permissions;
			// Cipher, passwords and permissions are emitted only if a password is set or a
			// permission is restricted; otherwise the generated code keeps the encryptor's
			// defaults.
			if (password.Owner != null || password.User != null || ((Obmevel.Report.Preferences.PDF.Permissions)permissions).Restricted())
			{
				_writer.WriteLine("report.Preferences.PDF.Encryptor.Cipher = Obmevel.Report.Preferences.PDF.Cipher." + encryptor.Cipher.ToString() + ";");
				SavePassword(password);
				SavePermissions(permissions);
			} // if
		} // SaveEncryptor

		/// <summary>
		/// Saves PDF passwords to text writer.
		/// </summary>
		/// <param name="password"> PDF passwords to save. </param>
		private void SavePassword(IPassword password)
		{
			// Each password is emitted only when it is non-null; an empty string still counts as
			// set.
			if (password.Owner != null)
				_writer.WriteLine("report.Preferences.PDF.Encryptor.Password.Owner = " + FormatValue(password.Owner) + ";");
			if (password.User != null)
				_writer.WriteLine("report.Preferences.PDF.Encryptor.Password.User = " + FormatValue(password.User) + ";");
		} // SavePassword

		/// <summary>
		/// Saves PDF permissions to text writer.
		/// </summary>
		/// <param name="permissions"> PDF permissions to save. </param>
		private void SavePermissions(IPermissions permissions)
		{
			// Once encryption is emitted, all four permissions are written, whether or not they
			// differ from the default.
			_writer.WriteLine("report.Preferences.PDF.Encryptor.Permissions.Add = " + FormatValue(permissions.Add) + ";");
			_writer.WriteLine("report.Preferences.PDF.Encryptor.Permissions.Copy = " + FormatValue(permissions.Copy) + ";");
			_writer.WriteLine("report.Preferences.PDF.Encryptor.Permissions.Modify = " + FormatValue(permissions.Modify) + ";");
			_writer.WriteLine("report.Preferences.PDF.Encryptor.Permissions.Print = " + FormatValue(permissions.Print) + ";");
		} // SavePermissions

		/// <summary>
		/// Saves XPS preferences to text writer.
		/// </summary>
		/// <param name="preferences"> XPS preferences to save. </param>
		private void SavePreferences(Obmevel.Report.Preferences.XPS.IPreferences preferences)
		{
			SaveInfo(preferences.Info);
		} // SavePreferences

		/// <summary>
		/// Saves XPS info preferences to text writer.
		/// </summary>
		/// <param name="info"> XPS info preferences to save. </param>
		private void SaveInfo(Obmevel.Report.Preferences.XPS.IInfo info)
		{
			_writer.WriteLine("report.Preferences.XPS.Info.CreatorType = Obmevel.Report.Preferences.XPS.CreatorType." + info.CreatorType.ToString() + ";");
		} // SaveInfo

		/// <summary>
		/// Saves Printing preferences to text writer.
		/// </summary>
		/// <param name="preferences"> Printing preferences to save. </param>
		private void SavePreferences(Obmevel.Report.Preferences.Printing.IPreferences preferences)
		{
			_writer.WriteLine("report.Preferences.Printing.PaperSize = Obmevel.Report.Preferences.Printing.PaperSize." + preferences.PaperSize.ToString() + ";");
			_writer.WriteLine("report.Preferences.Printing.PaperOrientation = Obmevel.Report.Preferences.Printing.PaperOrientation." + preferences.PaperOrientation.ToString() + ";");
			_writer.WriteLine("report.Preferences.Printing.FitToMargins = " + FormatValue(preferences.FitToMargins) + ";");
		} // SavePreferences

		/// <summary>
		/// Saves report attachments to text writer.
		/// </summary>
		private void SaveAttachments()
		{
			if (_report.Attachments.Count > 0)
				_writer.WriteLine();
			foreach (Attachment attachment in _report.Attachments)
				SaveAttachment(attachment);
		} // SaveAttachments

		/// <summary>
		/// Saves report attachment to text writer.
		/// </summary>
		/// <param name="attachment"> Attachment to save. </param>
		private void SaveAttachment(Attachment attachment)
		{
			// A saver returning null is treated like no saver: the placeholder path below is
			// written instead.
			if (_report.AttachmentSaver != null)
			{
				string filePath = _report.AttachmentSaver.Save(attachment.Content, attachment.Name, attachment.MimeType, attachment.Description);
				if (filePath != null)
				{
					_writer.WriteLine("report.AttachFile(" + FormatValue(filePath) + 
						", " + FormatValue(attachment.Name) +
						", " + FormatValue(attachment.MimeType) +
						", " + FormatValue(attachment.Description) + ");");
					return;
				} // if
			} // if
			_writer.WriteLine("report.AttachFile(" + FormatValue("../Attachments/attachment") +
				", " + FormatValue(attachment.Name) + 
				", " + FormatValue(attachment.MimeType) +
				", " + FormatValue(attachment.Description) + ");");
		} // SaveAttachment

		/// <summary>
		/// Saves report resources to text writer.
		/// </summary>
		private void SaveResources()
		{
			// The collector visits the whole report once and gives each distinct image, metafile,
			// pen, brush, font, style and container an id. Those ids name the generated variables,
			// e.g. image3 or pen7.
			_gc = new GeneralCollector();
			this._report.Process(_gc);
			// Images are declared before brushes because texture brushes refer to imageN. Pens,
			// brushes and fonts are declared before styles, which refer to fontN and brushN.
			if (this._gc.Images.Count > 0)
				_writer.WriteLine();
			foreach (KeyValuePair<Obmevel.Graphics.Image, int> kvp in this._gc.Images)
				SaveImage(kvp.Key, kvp.Value);
			if (_gc.Metafiles.Count > 0)
				_writer.WriteLine();
			foreach (KeyValuePair<Obmevel.Graphics.Metafile, int> kvp in this._gc.Metafiles)
				SaveMetafile(kvp.Key, kvp.Value);
			if (_gc.Pens.Count > 0)
				_writer.WriteLine();
			foreach (KeyValuePair<Pen, int> kvp in this._gc.Pens)
				SavePen(kvp.Key, kvp.Value);
			if (_gc.Brushes.Count > 0)
				_writer.WriteLine();
			foreach (KeyValuePair<Brush, int> kvp in this._gc.Brushes)
				SaveBrush(kvp.Key, kvp.Value);
			if (_gc.Fonts.Count > 0)
				_writer.WriteLine();
			foreach (KeyValuePair<Font, int> kvp in this._gc.Fonts)
				SaveFont(kvp.Key, kvp.Value);
			if (_gc.Styles.Count > 0)
				_writer.WriteLine();
			foreach (KeyValuePair<Text.Style, int> kvp in this._gc.Styles)
				SaveStyle(kvp.Key, kvp.Value);
		} // SaveResources

		/// <summary>
		/// Saves image to text writer.
		/// </summary>
		/// <param name="image"> Image to save. </param> 
		/// <param name="id"> ID of image. </param> 
		private void SaveImage(Obmevel.Graphics.Image image, int id)
		{
			if (_report.ImageSaver != null)
			{
				string filePath = _report.ImageSaver.Save(image);
				if (filePath != null)
				{
					_writer.WriteLine("Obmevel.Graphics.Image image" + id.ToString() + " = new Obmevel.Graphics.Image(" + FormatValue(filePath) + ");");
					return;
				} // if
			} // if
			_writer.WriteLine("Obmevel.Graphics.Image image" + id.ToString() + " = new Obmevel.Graphics.Image(" + FormatValue("../Images/image") + ");");
		} // SaveImage

		/// <summary>
		/// Saves metafile to text writer.
		/// </summary>
		/// <param name="metafile"> Metafile to save. </param> 
		/// <param name="id"> ID of metafile. </param> 
		private void SaveMetafile(Obmevel.Graphics.Metafile metafile, int id)
		{
			if (_report.MetafileSaver != null)
			{
				string filePath = _report.MetafileSaver.Save(metafile);
				if (filePath != null)
				{
					_writer.WriteLine("Obmevel.Graphics.Metafile metafile" + id.ToString() + " = new Obmevel.Graphics.Metafile(" + FormatValue(filePath) + ");");
					return;
				} // if
			} // if
			_writer.WriteLine("Obmevel.Graphics.Metafile metafile" + id.ToString() + " = new Obmevel.Graphics.Metafile(" + FormatValue("../Metafiles/metafile") + ");");
		} // SaveMetafile

		/// <summary>
		/// Saves pen to text writer.
		/// </summary>
		/// <param name="pen"> Pen to save. </param> 
		/// <param name="id"> ID of pen. </param> 
		private void SavePen(Pen pen, int id)
		{
			// Name is null for a color with no named constant. Such a color is written as new
			// Color(r, g, b) instead of a Colors or Pens member.
			string colorName = pen.Color.Name;
			// The short constructors are used only when dash, cap, join and miter limit are at
			// these values (Solid, Flat, Miter, 10). A width of 1 also allows a ready-made Pens
			// member.
			if (pen.Style == DashStyle.Solid && pen.Cap == LineCap.Flat &&
				pen.Join == LineJoin.Miter && pen.MiterLimit == 10)
				if (pen.Width == 1)
				{
					if (colorName != null)
						_writer.WriteLine("Obmevel.Graphics.Pen pen" + id.ToString() + " = Obmevel.Graphics.Pens." + colorName + ";");
					else
						_writer.WriteLine("Obmevel.Graphics.Pen pen" + id.ToString() + " = new Obmevel.Graphics.Pen(new Obmevel.Graphics.Color(" + FormatColor(pen.Color) + "));");
				}
				else
				{
					if (colorName != null)
						_writer.WriteLine("Obmevel.Graphics.Pen pen" + id.ToString() + " = new Obmevel.Graphics.Pen(Obmevel.Graphics.Colors." + colorName + ", " + FormatValue(pen.Width) + ");");
					else
						_writer.WriteLine("Obmevel.Graphics.Pen pen" + id.ToString() + " = new Obmevel.Graphics.Pen(new Obmevel.Graphics.Color(" + FormatColor(pen.Color) + ")" +
							", " + FormatValue(pen.Width) + ");");
				} // if
			else
				if (colorName != null)
					_writer.WriteLine("Obmevel.Graphics.Pen pen" + id.ToString() + " = new Obmevel.Graphics.Pen(Obmevel.Graphics.Colors." + colorName + ", " + FormatValue(pen.Width) +
						", Obmevel.Graphics.DashStyle." + pen.Style.ToString() + ", Obmevel.Graphics.LineCap." + pen.Cap.ToString() +
						", Obmevel.Graphics.LineJoin." + pen.Join.ToString() + ", " + FormatValue(pen.MiterLimit) + ");");
				else
					_writer.WriteLine("Obmevel.Graphics.Pen pen" + id.ToString() + " = new Obmevel.Graphics.Pen(new Obmevel.Graphics.Color(" + FormatColor(pen.Color) +
						"), " + FormatValue(pen.Width) + ", Obmevel.Graphics.DashStyle." + pen.Style.ToString() + ", Obmevel.Graphics.LineCap." + pen.Cap.ToString() +
						", Obmevel.Graphics.LineJoin." + pen.Join.ToString() + ", " + FormatValue(pen.MiterLimit) + ");");
		} // SavePen

		/// <summary>
		/// Saves brush to text writer.
		/// </summary>
		/// <param name="brush"> Brush to save. </param> 
		/// <param name="id"> ID of brush. </param> 
		private void SaveBrush(Brush brush, int id)
		{
			// Each brush type maps to its own constructor form; a type not listed here writes
			// nothing, and later brushN references would not compile.
			switch (brush.Type)
			{
				case BrushType.SolidColor:
					SolidColorBrush solidColor = (SolidColorBrush)brush;
					string colorName = solidColor.Color.Name;
					// A named color uses a ready-made Brushes member; otherwise a new
					// SolidColorBrush is written with numeric components.
					if (colorName != null)
						_writer.WriteLine("Obmevel.Graphics.Brush brush" + id.ToString() + " = Obmevel.Graphics.Brushes." + colorName + ";");
					else
						_writer.WriteLine("Obmevel.Graphics.SolidColorBrush brush" + id.ToString() + " = new Obmevel.Graphics.SolidColorBrush(new Obmevel.Graphics.Color(" + 
							FormatColor(solidColor.Color) + "));");
					break;
				case BrushType.Hatch:
					HatchBrush hatch = (HatchBrush)brush;
					string foreColorName = hatch.ForeColor.Name;
					string backColorName = hatch.BackColor.Name;
					// The four branches cover which of the two hatch colors have names; an unnamed
					// color is written numerically.
					if (foreColorName != null && backColorName != null)
						_writer.WriteLine("Obmevel.Graphics.HatchBrush brush" + id.ToString() + " = new Obmevel.Graphics.HatchBrush(Obmevel.Graphics.HatchStyle." + hatch.Style.ToString() +
							", Obmevel.Graphics.Colors." + foreColorName + ", Obmevel.Graphics.Colors." + backColorName + ");");
					else if (foreColorName != null)
						_writer.WriteLine("Obmevel.Graphics.HatchBrush brush" + id.ToString() + " = new Obmevel.Graphics.HatchBrush(Obmevel.Graphics.HatchStyle." + hatch.Style.ToString() +
							", Obmevel.Graphics.Colors." + foreColorName + ", new Obmevel.Graphics.Color(" + FormatColor(hatch.BackColor) + "));");
					else if (backColorName != null)
						_writer.WriteLine("Obmevel.Graphics.HatchBrush brush" + id.ToString() + " = new Obmevel.Graphics.HatchBrush(Obmevel.Graphics.HatchStyle." + hatch.Style.ToString() +
							", new Obmevel.Graphics.Color(" + FormatColor(hatch.ForeColor) + "), Obmevel.Graphics.Colors." + backColorName + ");");
					else
						_writer.WriteLine("Obmevel.Graphics.HatchBrush brush" + id.ToString() + " = new Obmevel.Graphics.HatchBrush(Obmevel.Graphics.HatchStyle." + hatch.Style.ToString() +
							", new Obmevel.Graphics.Color(" + FormatColor(hatch.ForeColor) + "), new Obmevel.Graphics.Color(" + FormatColor(hatch.BackColor) + "));");
					break;
				case BrushType.LinearGradient:
					LinearGradientBrush linearGradient = (LinearGradientBrush)brush;
					// A blend of exactly two stops maps onto the two-color constructor. Any other
					// count starts from an empty ColorBlend and adds every stop through SaveBlend.
					if (linearGradient.Blend.Count == 2)
					{
						Color color1 = linearGradient.Blend[0].Color;
						Color color2 = linearGradient.Blend[1].Color;
						string color1Name = color1.Name;
						string color2Name = color2.Name;
						// An angle of 0 uses the overload without an angle argument.
						if (linearGradient.Angle == 0)
						{
							if (color1Name != null && color2Name != null)
								_writer.WriteLine("Obmevel.Graphics.LinearGradientBrush brush" + id.ToString() + " = new Obmevel.Graphics.LinearGradientBrush(Obmevel.Graphics.Colors." + color1Name + ", Obmevel.Graphics.Colors." + color2Name + ");");
							else if (color1Name != null)
								_writer.WriteLine("Obmevel.Graphics.LinearGradientBrush brush" + id.ToString() + " = new Obmevel.Graphics.LinearGradientBrush(Obmevel.Graphics.Colors." + color1Name + ", new Obmevel.Graphics.Color(" + FormatColor(color2) + "));");
							else if (color2Name != null)
								_writer.WriteLine("Obmevel.Graphics.LinearGradientBrush brush" + id.ToString() + " = new Obmevel.Graphics.LinearGradientBrush(new Obmevel.Graphics.Color(" + FormatColor(color1) + "), Obmevel.Graphics.Colors." + color2Name + ");");
							else
								_writer.WriteLine("Obmevel.Graphics.LinearGradientBrush brush" + id.ToString() + " = new Obmevel.Graphics.LinearGradientBrush(new Obmevel.Graphics.Color(" + FormatColor(color1) + "), new Obmevel.Graphics.Color(" + FormatColor(color2) + "));");
						}
						else
						{
							if (color1Name != null && color2Name != null)
								_writer.WriteLine("Obmevel.Graphics.LinearGradientBrush brush" + id.ToString() + " = new Obmevel.Graphics.LinearGradientBrush(Obmevel.Graphics.Colors." + color1Name + ", Obmevel.Graphics.Colors." + color2Name + ", " + FormatValue(linearGradient.Angle) + ");");
							else if (color1Name != null)
								_writer.WriteLine("Obmevel.Graphics.LinearGradientBrush brush" + id.ToString() + " = new Obmevel.Graphics.LinearGradientBrush(Obmevel.Graphics.Colors." + color1Name + ", new Obmevel.Graphics.Color(" + FormatColor(color2) + ")" + 
								", " + FormatValue(linearGradient.Angle) + ");");
							else if (color2Name != null)
								_writer.WriteLine("Obmevel.Graphics.LinearGradientBrush brush" + id.ToString() + " = new Obmevel.Graphics.LinearGradientBrush(new Obmevel.Graphics.Color(" + 
									FormatColor(color1) + "), Obmevel.Graphics.Colors." + color2Name + ", " + FormatValue(linearGradient.Angle) + ");");
							else
								_writer.WriteLine("Obmevel.Graphics.LinearGradientBrush brush" + id.ToString() + " = new Obmevel.Graphics.LinearGradientBrush(new Obmevel.Graphics.Color(" + FormatColor(color1) + 
									"), new Obmevel.Graphics.Color(" + FormatColor(color2) + "), " + FormatValue(linearGradient.Angle) + ");");
						} // if
					}
					else
					{
						// In this form the angle is always written, even when it is 0.
						_writer.WriteLine("Obmevel.Graphics.LinearGradientBrush brush" + id.ToString() + " = new Obmevel.Graphics.LinearGradientBrush(new Obmevel.Graphics.ColorBlend(), " + FormatValue(linearGradient.Angle) + ");");
						SaveBlend(linearGradient.Blend, id);
					} // if
					break;
				case BrushType.LinearGradientDirect:
					LinearGradientDirectBrush linearGradientDirect = (LinearGradientDirectBrush)brush;
					// Direct brushes always start from an empty ColorBlend and rebuild it stop by
					// stop, whatever the stop count.
					_writer.WriteLine("Obmevel.Graphics.LinearGradientDirectBrush brush" + id.ToString() + " = new Obmevel.Graphics.LinearGradientDirectBrush(new Obmevel.Graphics.ColorBlend(), new Obmevel.Graphics.Rectangle(" +
						FormatRectangle(linearGradientDirect.Rectangle) + "), new Obmevel.Graphics.Matrix(" + FormatMatrix(linearGradientDirect.Transform) + "));");
					SaveBlend(linearGradientDirect.Blend, id);
					break;
				case BrushType.RadialGradient:
					RadialGradientBrush radialGradient = (RadialGradientBrush)brush;
					if (radialGradient.Blend.Count == 2)
					{
						Color color1 = radialGradient.Blend[0].Color;
						Color color2 = radialGradient.Blend[1].Color;
						string color1Name = color1.Name;
						string color2Name = color2.Name;
                        if (radialGradient.Angle == 0)
						{
							if (color1Name != null && color2Name != null)
								_writer.WriteLine("Obmevel.Graphics.RadialGradientBrush brush" + id.ToString() + " = new Obmevel.Graphics.RadialGradientBrush(Obmevel.Graphics.Colors." + color1Name + ", Obmevel.Graphics.Colors." + color2Name + ");");
							else if (color1Name != null)
								_writer.WriteLine("Obmevel.Graphics.RadialGradientBrush brush" + id.ToString() + " = new Obmevel.Graphics.RadialGradientBrush(Obmevel.Graphics.Colors." + color1Name + ", new Obmevel.Graphics.Color(" + FormatColor(color2) + "));");
							else if (color2Name != null)
								_writer.WriteLine("Obmevel.Graphics.RadialGradientBrush brush" + id.ToString() + " = new Obmevel.Graphics.RadialGradientBrush(new Obmevel.Graphics.Color(" + FormatColor(color1) + "), Obmevel.Graphics.Colors." + color2Name + ");");
							else
								_writer.WriteLine("Obmevel.Graphics.RadialGradientBrush brush" + id.ToString() + " = new Obmevel.Graphics.RadialGradientBrush(new Obmevel.Graphics.Color(" + FormatColor(color1) + "), new Obmevel.Graphics.Color(" + FormatColor(color2) + "));");
						}
						else
						{
							if (color1Name != null && color2Name != null)
								_writer.WriteLine("Obmevel.Graphics.RadialGradientBrush brush" + id.ToString() + " = new Obmevel.Graphics.RadialGradientBrush(Obmevel.Graphics.Colors." + color1Name + ", Obmevel.Graphics.Colors." + color2Name + ", " + FormatValue(radialGradient.Angle) + ");");
							else if (color1Name != null)
								_writer.WriteLine("Obmevel.Graphics.RadialGradientBrush brush" + id.ToString() + " = new Obmevel.Graphics.RadialGradientBrush(Obmevel.Graphics.Colors." + color1Name + ", new Obmevel.Graphics.Color(" + FormatColor(color2) + ")" +
								  ", " + FormatValue(radialGradient.Angle) + ");");
							else if (color2Name != null)
								_writer.WriteLine("Obmevel.Graphics.RadialGradientBrush brush" + id.ToString() + " = new Obmevel.Graphics.RadialGradientBrush(new Obmevel.Graphics.Color(" +
									FormatColor(color1) + "), Obmevel.Graphics.Colors." + color2Name + ", " + FormatValue(radialGradient.Angle) + ");");
							else
								_writer.WriteLine("Obmevel.Graphics.RadialGradientBrush brush" + id.ToString() + " = new Obmevel.Graphics.RadialGradientBrush(new Obmevel.Graphics.Color(" + FormatColor(color1) +
									"), new Obmevel.Graphics.Color(" + FormatColor(color2) + "), " + FormatValue(radialGradient.Angle) + ");");
						} // if
					}
					else
					{
						_writer.WriteLine("Obmevel.Graphics.RadialGradientBrush brush" + id.ToString() + " = new Obmevel.Graphics.RadialGradientBrush(new Obmevel.Graphics.ColorBlend(), " + FormatValue(radialGradient.Angle) + ");");
						SaveBlend(radialGradient.Blend, id);
					} // if
					// 0.5 is treated as the default for center, radii and focus; only other values
					// are assigned after construction.
					if (radialGradient.Center.X != 0.5f)
						_writer.WriteLine("brush" + id.ToString() + ".Center.X = " + FormatValue(radialGradient.Center.X) + ";");
					if (radialGradient.Center.Y != 0.5f)
						_writer.WriteLine("brush" + id.ToString() + ".Center.Y = " + FormatValue(radialGradient.Center.Y) + ";");
					if (radialGradient.RadiusX != 0.5f)
						_writer.WriteLine("brush" + id.ToString() + ".RadiusX = " + FormatValue(radialGradient.RadiusX) + ";");
					if (radialGradient.RadiusY != 0.5f)
						_writer.WriteLine("brush" + id.ToString() + ".RadiusY = " + FormatValue(radialGradient.RadiusY) + ";");
					if (radialGradient.Focus.X != 0.5f)
						_writer.WriteLine("brush" + id.ToString() + ".Focus.X = " + FormatValue(radialGradient.Focus.X) + ";");
					if (radialGradient.Focus.Y != 0.5f)
						_writer.WriteLine("brush" + id.ToString() + ".Focus.Y = " + FormatValue(radialGradient.Focus.Y) + ";");
					break;
				case BrushType.RadialGradientDirect:
					RadialGradientDirectBrush radialGradientDirect = (RadialGradientDirectBrush)brush;
					_writer.WriteLine("Obmevel.Graphics.RadialGradientDirectBrush brush" + id.ToString() + " = new Obmevel.Graphics.RadialGradientDirectBrush(new Obmevel.Graphics.ColorBlend(), new Obmevel.Graphics.Point(" +
						FormatPoint(radialGradientDirect.Center) + "), " + FormatValue(radialGradientDirect.RadiusX) + ", " + FormatValue(radialGradientDirect.RadiusY) +
						", new Obmevel.Graphics.Point(" + FormatPoint(radialGradientDirect.Focus) + "), new Obmevel.Graphics.Matrix(" + FormatMatrix(radialGradientDirect.Transform) + "));");
					SaveBlend(radialGradientDirect.Blend, id);
					break;
				case BrushType.Texture:
					TextureBrush texture = (TextureBrush)brush;
					// Zero offsets allow the shorter overloads. Once an offset is set, angle, both
					// scales and both offsets are all written positionally.
					if (texture.OffsetX == 0 && texture.OffsetY == 0)
					{
						// The image must have been collected, since the texture is written as a
						// reference to imageN.
						if (texture.Angle == 0 && texture.ScaleX == 1 && texture.ScaleY == 1)
							_writer.WriteLine("Obmevel.Graphics.TextureBrush brush" + id.ToString() + " = new Obmevel.Graphics.TextureBrush(image" + _gc.Images[texture.Image] + ");");
						else
							_writer.WriteLine("Obmevel.Graphics.TextureBrush brush" + id.ToString() + " = new Obmevel.Graphics.TextureBrush(image" + _gc.Images[texture.Image] + ", " + FormatValue(texture.Angle) +
								", " + FormatValue(texture.ScaleX) + ", " + FormatValue(texture.ScaleY) + ");");
					}
					else
						_writer.WriteLine("Obmevel.Graphics.TextureBrush brush" + id.ToString() + " = new Obmevel.Graphics.TextureBrush(image" + _gc.Images[texture.Image] + ", " + FormatValue(texture.Angle) +
							", " + FormatValue(texture.ScaleX) + ", " + FormatValue(texture.ScaleY) + ", " + FormatValue(texture.OffsetX) + ", " + FormatValue(texture.OffsetY) + ");");
					break;
				case BrushType.TextureDirect:
					TextureDirectBrush textureDirect = (TextureDirectBrush)brush;
					_writer.WriteLine("Obmevel.Graphics.TextureDirectBrush brush" + id.ToString() + " = new Obmevel.Graphics.TextureDirectBrush(image" + _gc.Images[textureDirect.Image] +
						", new Obmevel.Graphics.Matrix(" + FormatMatrix(textureDirect.Transform) + "));");
					break;
			} // switch
		} // SaveBrush
		
		/// <summary>
		/// Saves color blend to text writer.
		/// </summary>
		/// <param name="blend"> Color blend to save. </param> 
		/// <param name="id"> ID of brush that manages color blend. </param>
		private void SaveBlend(ColorBlend blend, int id)
		{
			// Stops are added in the blend's own order, so their offsets keep the sequence they
			// had.
			foreach (ColorBlend.Entry entry in blend)
				SaveBlendEntry(entry, id);
		} // SaveBlend

		/// <summary>
		/// Saves color entry to text writer.
		/// </summary>
		/// <param name="entry"> Color entry to save. </param> 
		/// <param name="id"> ID of brush that manages color blend. </param>
		private void SaveBlendEntry(ColorBlend.Entry entry, int id)
		{
			string colorName = entry.Color.Name;
			// Named colors use Colors members; others use numeric components, with alpha only when
			// not opaque.
			if (colorName != null)
				_writer.WriteLine("brush" + id.ToString() + ".Blend.Add(Obmevel.Graphics.Colors." + colorName + ", " + FormatValue(entry.Offset) + ");");
			else
				_writer.WriteLine("brush" + id.ToString() + ".Blend.Add(new Obmevel.Graphics.Color(" + FormatColor(entry.Color) + "), " + FormatValue(entry.Offset) + ");");
		} // SaveBlendEntry

		/// <summary>
		/// Saves font to text writer.
		/// </summary>
		/// <param name="font"> Font to save. </param> 
		/// <param name="id"> ID of font. </param> 
		private void SaveFont(Font font, int id)
		{
			// A saved font file is passed as a trailing path argument after the name, size and
			// style.
			if (_report.FontSaver != null)
			{
				string filePath = _report.FontSaver.Save(font);
				if (filePath != null)
				{
					_writer.WriteLine("Obmevel.Graphics.Font font" + id.ToString() + " = new Obmevel.Graphics.Font(" + FormatFont(font) + ", " + FormatValue(filePath) + ");");
					return;
				} // if
			} // if
			_writer.WriteLine("Obmevel.Graphics.Font font" + id.ToString() + " = new Obmevel.Graphics.Font(" + FormatFont(font) + ");");
		} // SaveFont

		/// <summary>
		/// Saves text style to text writer.
		/// </summary>
		/// <param name="style"> Text style to save. </param>  
		/// <param name="id"> ID of text style. </param> 
		private void SaveStyle(Obmevel.Report.Text.Style style, int id)
		{
			string name = "style" + id.ToString();
			// Font and brush are always written; both must be in the collector, since only their
			// ids are emitted.
			_writer.WriteLine("Obmevel.Report.Text.Style " + name + " = new Obmevel.Report.Text.Style(font" + _gc.Fonts[style.Font] +
				", brush" + _gc.Brushes[style.Brush] + ");") ;
			// Highlight, spacings and variant are emitted only when they differ from null, 0 and
			// Normal.
			if (style.Highlight != null)
				_writer.WriteLine(name + ".Highlight = brush" + _gc.Brushes[style.Highlight] + ";");
			if (style.CharSpacing != 0)
				_writer.WriteLine(name + ".CharSpacing = " + FormatValue(style.CharSpacing) + ";");
			if (style.WordSpacing != 0)
				_writer.WriteLine(name + ".WordSpacing = " + FormatValue(style.WordSpacing) + ";");
			if (style.FontVariant != FontVariant.Normal)
				_writer.WriteLine(name + ".FontVariant = Obmevel.Report.FontVariant." + style.FontVariant.ToString() + ";");
		} // SaveStyle

		/// <summary>
		/// Saves report bookmarks to text writer.
		/// </summary>
		private void SaveBookmarks()
		{
			// Casts to the concrete Bookmarks to reach Levels, which the interface does not
			// expose.
			Obmevel.Report.Bookmarks.LevelCollection levels = ((Obmevel.Report.Bookmarks.Bookmarks)_report.Bookmarks).Levels;
			if (levels.Count == 0)
				return;
			_writer.WriteLine();
			foreach (Obmevel.Report.Bookmarks.Level level in levels)
				SaveLevel(level);
		} // SaveBookmarks

		/// <summary>
		/// Saves bookmark level to text writer.
		/// </summary>
		/// <param name="level"> Bookmark level. </param> 
		private void SaveLevel(Obmevel.Report.Bookmarks.Level level)
		{
			// Only each level's Opened flag is written; levels are added in collection order.
			_writer.WriteLine("report.Bookmarks.AddLevel(" + FormatValue(level.Opened) + ");");
		} // SaveLevel

		/// <summary>
		/// Saves report sections to text writer.
		/// </summary>
		private void SaveSections()
		{
			// With no sections the visitor pass is skipped, and the counters and symbol stack are
			// never created.
			if (_report.Sections.Count == 0)
				return;
			// The counters are shared by the whole report, so every variable in the single
			// generated scope is unique. For example, the second text anywhere becomes text2.
			_indexes = new int[35];
			_symbols = new Stack<Symbol>();
			// The report calls Process on entering each element and Exit on leaving it; the push
			// in Process and the pop in Exit track the current parent variable.
			_report.Process(this);
		} // SaveSections

		/// <summary>
		/// Saves section to text writer.
		/// </summary>
		/// <param name="section"> Section to save. </param>
		public override void Process(Section.Section section)
		{
			// Kept so that pages can write only what differs from their section's page settings.
			_section = section;
			this._writer.WriteLine();
			string symbolName = "section";
			int symbolId = ++_indexes[0];
			// Counters for header, footer, stationery, decoration and page start at 0 and are
			// bumped before use, so the first header of section1 is section1_header1.
			Symbol symbol = new ContentSymbol(symbolName, symbolId, new Symbol[]{ new Symbol("header", 0), new Symbol("footer", 0), new Symbol("stationery", 0), new Symbol("decoration", 0), new Symbol("page", 0) });
			_symbols.Push(symbol);
			string name = symbol.FullName();
			_writer.WriteLine("Obmevel.Report.Section.ISection " + name + " = report.AddSection();");
			if (section.Flip)
				_writer.WriteLine(name + ".Flip = " + FormatValue(true) + ";");
			if (section.PageOrientation != PageOrientation.Portrait)
				_writer.WriteLine(name + ".PageOrientation = Obmevel.Report.PageOrientation." + section.PageOrientation.ToString() + ";");
			SavePageSize(name, section.PageSize);
			// false means the generated lines set members of the existing objects instead of
			// assigning new ones.
			SaveAlignment(name + ".PageAlignment", section.PageAlignment, false);
			SaveBorders(name + ".PageBorders", section.PageBorders, false);
			SaveSpacings(name + ".PageSpacings", section.PageSpacings, false);
			SavePaddings(name + ".PagePaddings", section.PagePaddings, false);
			SaveBackground(name + ".PageBackground", section.PageBackground, false);
			// Page and line numbering are null until set, so they are written only when present.
			if (section.PageNumbering != null)
				SavePageNumbering(name + ".PageNumbering", section.PageNumbering);
			if (section.LineNumbering != null)
				SaveLineNumbering(name + ".LineNumbering", section.LineNumbering);
		} // Process

		/// <summary>
		/// Exits from the specified section.
		/// </summary>
		/// <param name="section"> Section to exit from. </param>
		public override void Exit(Section.Section section)
		{
			// Every push in a Process method needs this matching pop, or later elements would be
			// added to the wrong parent variable.
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves page size to text writer.
		/// </summary>
		/// <param name="pageSize"> Page size to save. </param>
		private void SavePageSize(string objectName, PageSize pageSize)
		{
			// Name is null for a custom size, which is then written as a width and height pair.
			string pageSizeName = pageSize.Name;
			if (pageSizeName != null)
				_writer.WriteLine(objectName + ".PageSize = Obmevel.Report.PageSizes." + pageSizeName + ";");
			else
				_writer.WriteLine(objectName + ".PageSize = new Obmevel.Report.PageSize(" + FormatValue(pageSize.Width) + ", " + FormatValue(pageSize.Height) + ");");
		} // SavePageSize

		/// <summary>
		/// Saves page numbering to text writer.
		/// </summary>
		/// <param name="pn"> Page numbering to save. </param> 
		private void SavePageNumbering(string objectName, PageNumbering pn)
		{
			_writer.WriteLine(objectName + " = new Obmevel.Report.Section.PageNumbering();");
			_writer.WriteLine(objectName + ".Style = style" + _gc.Styles[pn.Style] + ";");
			// "{0}" is taken as the default template, so only other templates are written.
			if (pn.Template != "{0}")
				_writer.WriteLine(objectName + ".Template = " + FormatValue(pn.Template) + ";");
			if (pn.Format != PageNumberFormat.Decimal)
				_writer.WriteLine(objectName + ".Format = Obmevel.Report.PageNumberFormat." + pn.Format.ToString() + ";");
			SavePageNumberAlignment(objectName + ".Alignment", pn.Alignment);
			if (pn.First != 1)
				_writer.WriteLine(objectName + ".First = " + FormatValue(pn.First) + ";");
			// Continue and SkipFirst are always written, whatever their value.
			_writer.WriteLine(objectName + ".Continue = " + FormatValue(pn.Continue) + ";");
			_writer.WriteLine(objectName + ".SkipFirst = " + FormatValue(pn.SkipFirst) + ";");
			if (pn.OffsetX != 0)
				_writer.WriteLine(objectName + ".OffsetX = " + FormatValue(pn.OffsetX) + ";");
			if (pn.OffsetY != 0)
				_writer.WriteLine(objectName + ".OffsetY = " + FormatValue(pn.OffsetY) + ";");
		} // SavePageNumbering

		/// <summary>
		/// Saves page number alignment to text writer.
		/// </summary>
		/// <param name="alignment"> Page number alignment to save. </param> 
		private void SavePageNumberAlignment(string objectName, PageNumberAlignment alignment)
		{
			// Bottom-right is the default. Only the parts that differ are written; for example,
			// Bottom/Center writes just Horizontal.
			if (alignment.Vertical == Alignment.Bottom)
			{
				if (alignment.Horizontal != Alignment.Right)
					_writer.WriteLine(objectName + ".Horizontal = Obmevel.Report.Alignment." + alignment.Horizontal.ToString() + ";");
			}
			else
				if (alignment.Horizontal == Alignment.Right)
					_writer.WriteLine(objectName + ".Vertical = Obmevel.Report.Alignment." + alignment.Vertical.ToString() + ";");
				else
				{
					_writer.WriteLine(objectName + ".Horizontal = Obmevel.Report.Alignment." + alignment.Horizontal.ToString() + ";");
					_writer.WriteLine(objectName + ".Vertical = Obmevel.Report.Alignment." + alignment.Vertical.ToString() + ";");
				} // if
		} // SavePageNumberAlignment

		/// <summary>
		/// Saves line numbering to text writer.
		/// </summary>
		/// <param name="ln"> Line numbering to save. </param> 
		private void SaveLineNumbering(string objectName, Obmevel.Report.Section.LineNumbering ln)
		{
			_writer.WriteLine(objectName + " = new Obmevel.Report.Section.LineNumbering();");
			// The style must be in the collector; it is emitted as a reference to styleN.
			_writer.WriteLine(objectName + ".Style = style" + _gc.Styles[ln.Style] + ";");
			if (ln.First != 1)
				_writer.WriteLine(objectName + ".First = " + FormatValue(ln.First) + ";");
			// Unlike page numbering, line numbering writes only Continue, and always writes it.
			_writer.WriteLine(objectName + ".Continue = " + FormatValue(ln.Continue) + ";");
			if (ln.OffsetX != 0)
				_writer.WriteLine(objectName + ".OffsetX = " + FormatValue(ln.OffsetX) + ";");
			if (ln.OffsetY != 0)
				_writer.WriteLine(objectName + ".OffsetY = " + FormatValue(ln.OffsetY) + ";");
		} // SaveLineNumbering

		/// <summary>
		/// Saves section header to text writer.
		/// </summary>
		/// <param name="header"> Section header to save. </param>
		public override void Process(Section.Header header)
		{
			// The section is on top of the stack here; Content[0] is its header counter.
			Symbol section = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)section).Content[0];
			symbol.Id++;
			string sectionName = section.FullName();
			// The variable name joins the section's name with the counted child, e.g.
			// section2_header1.
			string name = sectionName + "_" + symbol.FullName();
			// The pushed symbol stores the joined name and the id separately, so FullName gives
			// the same variable name to its children.
			_symbols.Push(new Symbol(sectionName + "_" + symbol.Name, symbol.Id));
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Section.IHeader " + name + " = " + sectionName + ".AddHeader();");
			// A height of 0 is treated as unset and is not written.
			if (header.Height != 0)
				_writer.WriteLine(name + ".Height = " + FormatValue(header.Height) + ";");
			// Repeat is always written for section headers and footers.
			_writer.WriteLine(name + ".Repeat = " + FormatValue(header.Repeat) + ";");
		} // Process

		/// <summary>
		/// Exits from specified section header.
		/// </summary>
		/// <param name="header"> Section header to exit from. </param>
		public override void Exit(Section.Header header)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves section footer to text writer.
		/// </summary>
		/// <param name="footer"> Section footer to save. </param>
		public override void Process(Section.Footer footer)
		{
			Symbol section = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)section).Content[1];
			symbol.Id++;
			string sectionName = section.FullName();
			string name = sectionName + "_" + symbol.FullName();
			_symbols.Push(new Symbol(sectionName + "_" + symbol.Name, symbol.Id));
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Section.IFooter " + name + " = " + sectionName + ".AddFooter();");
			if (footer.Height != 0)
				_writer.WriteLine(name + ".Height = " + FormatValue(footer.Height) + ";");
			_writer.WriteLine(name + ".Repeat = " + FormatValue(footer.Repeat) + ";");
		} // Process

		/// <summary>
		/// Exits from specified section footer.
		/// </summary>
		/// <param name="footer"> Section footer to exit from. </param>
		public override void Exit(Section.Footer footer)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves section stationery to text writer.
		/// </summary>
		/// <param name="stationery"> Section stationery to save. </param>
		public override void Process(Section.Stationery stationery)
		{
			Symbol section = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)section).Content[2];
			symbol.Id++;
			string sectionName = section.FullName();
			string name = sectionName + "_" + symbol.FullName();
			_symbols.Push(new Symbol(sectionName + "_" + symbol.Name, symbol.Id));
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Section.IStationery " + name + " = " + sectionName + ".AddStationery();");
			_writer.WriteLine(name + ".Repeat = " + FormatValue(stationery.Repeat) + ";");
		} // Process

		/// <summary>
		/// Exits from specified section stationery.
		/// </summary>
		/// <param name="stationery"> Section stationery to exit from. </param>
		public override void Exit(Section.Stationery stationery)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves section decoration to text writer.
		/// </summary>
		/// <param name="decoration"> Section decoration to save. </param>
		public override void Process(Section.Decoration decoration)
		{
			Symbol section = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)section).Content[3];
			symbol.Id++;
			string sectionName = section.FullName();
			string name = sectionName + "_" + symbol.FullName();
			_symbols.Push(new Symbol(sectionName + "_" + symbol.Name, symbol.Id));
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Section.IDecoration " + name + " = " + sectionName + ".AddDecoration();");
			if (decoration.Rear)
				_writer.WriteLine(name + ".Rear = " + FormatValue(true) + ";");
			// All is treated as the default master range.
			if (decoration.MasterRange != MasterRange.All)
				_writer.WriteLine(name + ".MasterRange = Obmevel.Report.MasterRange." + decoration.MasterRange.ToString() + ";");
			// Ranges are written in stored order, each as its start and end pair.
			foreach (Range range in decoration.Ranges)
				SaveRange(name, range);
		} // Process

		/// <summary>
		/// Exits from specified section decoration.
		/// </summary>
		/// <param name="decoration"> Section decoration to exit from. </param>
		public override void Exit(Section.Decoration decoration)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves decoration range to text writer.
		/// </summary>
		/// <param name="range"> Decoration range to save. </param> 
		private void SaveRange(string objectName, Range range)
		{
			_writer.WriteLine(objectName + ".AddRange(" + FormatValue(range.Start) + ", " + FormatValue(range.End) + ");");
		} // SaveRange

		/// <summary>
		/// Saves section page to text writer.
		/// </summary>
		/// <param name="page">  Section page to save. </param>
		public override void Process(Section.Page page)
		{
			Symbol section = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)section).Content[4];
			symbol.Id++;
			string sectionName = section.FullName();
			string name = sectionName + "_" + symbol.FullName();
			_symbols.Push(new Symbol(sectionName + "_" + symbol.Name, symbol.Id));
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Section.IPage " + name + " = " + sectionName + ".AddPage();");
			if (page.Blank)
				_writer.WriteLine(name + ".Blank = " + FormatValue(true) + ";");
			// A page writes only values that differ from its section's page settings, and writes
			// them as new objects (create is true).
			if (page.Width != _section.PageSize.Width)
				_writer.WriteLine(name + ".Width = " + FormatValue(page.Width) + ";");
			if (page.Height != _section.PageSize.Height)
				_writer.WriteLine(name + ".Height = " + FormatValue(page.Height) + ";");
			if (page.Borders != _section.PageBorders)
				SaveBorders(name + ".Borders", page.Borders, true);
			if (page.Spacings != _section.PageSpacings)
				SaveSpacings(name + ".Spacings", page.Spacings, true);
			if (page.Paddings != _section.PagePaddings)
				SavePaddings(name + ".Paddings", page.Paddings, true);
			if (page.Background != _section.PageBackground)
				SaveBackground(name + ".Background", page.Background, true);
		} // Process

		/// <summary>
		/// Exits from specified section page.
		/// </summary>
		/// <param name="page"> Section page to exit from. </param>
		public override void Exit(Section.Page page)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves segment to text writer.
		/// </summary>
		/// <param name="segment"> Segment to save. </param>
		public override void Process(Segment.Segment segment)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "segment";
			// Segments are numbered across the whole report, not per section.
			int symbolId = ++_indexes[1];
			// Each segment has its own header and footer counters, so names restart per segment:
			// segment3_header1.
			Symbol symbol = new ContentSymbol(symbolName, symbolId, new Symbol[]{ new Symbol("header", 0), new Symbol("footer", 0) });
			_symbols.Push(symbol);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Segment.ISegment " + name + " = " + parentName + ".AddSegment();");
			if (segment.Stretch)
				_writer.WriteLine(name + ".Stretch= " + FormatValue(true) + ";");
			SaveAlignment(name + ".Alignment", segment.Alignment, false);
			SaveBorders(name + ".Borders", segment.Borders, false);
			SaveSpacings(name + ".Spacings", segment.Spacings, false);
			SavePaddings(name + ".Paddings", segment.Paddings, false);
			SaveBackground(name + ".Background", segment.Background, false);
		} // Process

		/// <summary>
		/// Exits from the specified segment.
		/// </summary>
		/// <param name="segment"> Segment to exit from. </param>
		public override void Exit(Segment.Segment segment)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves segment header to text writer.
		/// </summary>
		/// <param name="header"> Segment header to save. </param>
		public override void Process(Segment.Header header)
		{
			Symbol segment = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)segment).Content[0];
			symbol.Id++;
			string segmentName = segment.FullName();
			string name = segmentName + "_" + symbol.FullName();
			_symbols.Push(new Symbol(segmentName + "_" + symbol.Name, symbol.Id));
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Segment.IHeader " + name + " = " + segmentName + ".AddHeader();");
			// Auto is treated as the default height and is skipped.
			if (header.Height.Type != HeightType.Auto)
				SaveHeight(name, header.Height);
			if (header.Layout != Layout.Vertical)
				_writer.WriteLine(name + ".Layout = Obmevel.Report.Layout." + header.Layout.ToString() + ";");
			// Repeat is always written for segment headers and footers.
			_writer.WriteLine(name + ".Repeat = " + FormatValue(header.Repeat) + ";");
			SaveAlignment(name + ".Alignment", header.Alignment, false);
			SaveBorders(name + ".Borders", header.Borders, false);
			SaveSpacings(name + ".Spacings", header.Spacings, false);
			SavePaddings(name + ".Paddings", header.Paddings, false);
			SaveBackground(name + ".Background", header.Background, false);
		} // Process

		/// <summary>
		/// Exits from specified segment header.
		/// </summary>
		/// <param name="header"> Segment header to exit from. </param>
		public override void Exit(Segment.Header header)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves segment footer to text writer.
		/// </summary>
		/// <param name="footer"> Segment footer to save. </param>
		public override void Process(Segment.Footer footer)
		{
			Symbol segment = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)segment).Content[1];
			symbol.Id++;
			string segmentName = segment.FullName();
			string name = segmentName + "_" + symbol.FullName();
			_symbols.Push(new Symbol(segmentName + "_" + symbol.Name, symbol.Id));
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Segment.IFooter " + name + " = " + segmentName + ".AddFooter();");
			if (footer.Height.Type != HeightType.Auto)
				SaveHeight(name, footer.Height);
			if (footer.Layout != Layout.Vertical)
				_writer.WriteLine(name + ".Layout = Obmevel.Report.Layout." + footer.Layout.ToString() + ";");
			_writer.WriteLine(name + ".Repeat = " + FormatValue(footer.Repeat) + ";");
			SaveAlignment(name + ".Alignment", footer.Alignment, false);
			SaveBorders(name + ".Borders", footer.Borders, false);
			SaveSpacings(name + ".Spacings", footer.Spacings, false);
			SavePaddings(name + ".Paddings", footer.Paddings, false);
			SaveBackground(name + ".Background", footer.Background, false);
		} // Process

		/// <summary>
		/// Exits from specified segment footer.
		/// </summary>
		/// <param name="footer"> Segment footer to exit from. </param>
		public override void Exit(Segment.Footer footer)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves quick text to text writer.
		/// </summary>
		/// <param name="text"> Quick text to save. </param>
		public override void Process(QuickText.QuickText text)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "quicktext";
			int symbolId = ++_indexes[2];
			// Leaf elements are not pushed; they have no Exit and never act as parents.
			Symbol symbol = new Symbol(symbolName, symbolId);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			// Content is escaped before quoting, so quotes, backslashes and line breaks in it
			// survive into the literal.
			_writer.WriteLine("Obmevel.Report.QuickText.IQuickText " + name + " = " + parentName + ".AddQuickText(" + FormatValue(EscapeString(text.Content)) + ");");
			if (text.Indent != 0)
				_writer.WriteLine(name + ".Indent = " + FormatValue(text.Indent) + ";");
			if (text.Interval != 0)
				_writer.WriteLine(name + ".Interval = " + FormatValue(text.Interval) + ";");
			if (text.KeepSolid)
				_writer.WriteLine(name + ".KeepSolid = " + FormatValue(true) + ";");
			// Font and brush are always written, as references to collected variables.
			_writer.WriteLine(name + ".Font = font" + _gc.Fonts[text.Font] + ";");
			_writer.WriteLine(name + ".Brush = brush" + _gc.Brushes[text.Brush] + ";");
			SaveTextAlignment(name + ".Alignment", text.Alignment, false);
			SaveSpacings(name + ".Spacings", text.Spacings, false);
		} // Process

		/// <summary>
		/// Saves quick image to text writer.
		/// </summary>
		/// <param name="image"> Quick image to save. </param>
		public override void Process(QuickImage image)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "quickimage";
			int symbolId = ++_indexes[3];
			Symbol symbol = new Symbol(symbolName, symbolId);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.IQuickImage " + name + " = " + parentName + ".AddQuickImage(image" + _gc.Images[image.Value] + ");");
			// Only a non-null transparent color is written, always with numeric components.
			if (image.TransparentColor != null)
				_writer.WriteLine(name + ".TransparentColor = new Obmevel.Graphics.Color(" + FormatColor(image.TransparentColor) + ");");
			if (image.Alpha != 1)
				_writer.WriteLine(name + ".Alpha = " + FormatValue(image.Alpha) + ";");
			if (image.Stretch)
				_writer.WriteLine(name + ".Stretch = " + FormatValue(true) + ";");
			SaveSpacings(name + ".Spacings", image.Spacings, false);
		} // Process

		/// <summary>
		/// Saves quick list to text writer.
		/// </summary>
		/// <param name="list"> Quick list to save. </param>
		public override void Process(QuickList.QuickList list)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "quicklist";
			int symbolId = ++_indexes[4];
			// Items are counted per list, so names restart for each list: quicklist2_item1.
			Symbol symbol = new ContentSymbol(symbolName, symbolId, new Symbol[]{ new Symbol("item", 0) });
			_symbols.Push(symbol);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.QuickList.IQuickList " + name + " = " + parentName + ".AddQuickList();");
			if (list.Numbered)
				_writer.WriteLine(name + ".Numbered = " + FormatValue(true) + ";");
			// 5 is treated as the default interval.
			if (list.Interval != 5)
				_writer.WriteLine(name + ".Interval = " + FormatValue(list.Interval) + ";");
			if (list.KeepSolid)
				_writer.WriteLine(name + ".KeepSolid = " + FormatValue(true) + ";");
			_writer.WriteLine(name + ".Font = font" + _gc.Fonts[list.Font] + ";");
			_writer.WriteLine(name + ".Brush = brush" + _gc.Brushes[list.Brush] + ";");
			SaveSpacings(name + ".Spacings", list.Spacings, false);
		} // Process

		/// <summary>
		/// Exits from specified quick list.
		/// </summary>
		/// <param name="list"> Quick list to exit from. </param>
		public override void Exit(QuickList.QuickList list)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves quick list item to text writer.
		/// </summary>
		/// <param name="item"> Quick list item to save. </param>
		public override void Process(QuickList.Item item)
		{
			Symbol parent = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)parent).Content[0];
			symbol.Id++;
			string parentName = parent.FullName();
			string name = parentName + "_" + symbol.FullName();
			// Items are not pushed: a quick-list item is a leaf holding only its text.
			_writer.WriteLine("Obmevel.Report.QuickList.IItem " + name + " = " + parentName + ".AddItem(" + FormatValue(EscapeString(item.Content)) + ");");
			if (item.KeepSolid)
				_writer.WriteLine(name + ".KeepSolid = " + FormatValue(true) + ";");
			if (item.KeepWithNext)
				_writer.WriteLine(name + ".KeepWithNext = " + FormatValue(true) + ";");
		} // Process

		/// <summary>
		/// Saves quick table to text writer.
		/// </summary>
		/// <param name="table"> Quick table to save. </param>
		public override void Process(QuickTable.QuickTable table)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "quicktable";
			int symbolId = ++_indexes[5];
			Symbol symbol = new ContentSymbol(symbolName, symbolId, 
				new Symbol[]{ new Symbol("header", -1), new Symbol("footer", -1), new Symbol("divider", -1), new Symbol("row", 0) });
			_symbols.Push(symbol);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.QuickTable.IQuickTable " + name + " = " + parentName + ".AddQuickTable();");
			if (table.KeepSolid)
				_writer.WriteLine(name + ".KeepSolid = " + FormatValue(true) + ";");
			if (table.Stretch)
				_writer.WriteLine(name + ".Stretch = " + FormatValue(true) + ";");
			SaveBorders(name + ".Borders", table.Borders, false);
			SaveSpacings(name + ".Spacings", table.Spacings, false);
			SavePaddings(name + ".Paddings", table.Paddings, false);
			SaveBackground(name + ".Background", table.Background, false);
			// Columns follow the table's own properties, each as a width passed to AddColumn.
			_writer.WriteLine();
			foreach (float column in table.Columns)
				_writer.WriteLine(name + ".AddColumn(" + FormatValue(column) + ");");
		} // Process

		/// <summary>
		/// Exits from specified quick table.
		/// </summary>
		/// <param name="table"> Quick table to exit from. </param>
		public override void Exit(QuickTable.QuickTable table)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves quick table header to text writer.
		/// </summary>
		/// <param name="header"> Quick table header to save. </param>
		public override void Process(QuickTable.Header header)
		{
			// An empty header is skipped entirely. Exit tests the same count, so the push and the
			// pop stay paired.
			if (header.Cells.Count == 0)
				return;
			Symbol table = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)table).Content[0];
			string tableName = table.FullName();
			string name = tableName + "_" + symbol.FullName();
			// The header gets its own cell counter, so its cells are named
			// quicktable1_header_cell1 and so on.
			_symbols.Push(new ContentSymbol(tableName + "_" + symbol.Name, symbol.Id, new Symbol[]{new Symbol("cell", 0)}));
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.QuickTable.IHeader " + name + " = " + tableName + ".Header;");
			if (header.Height.Type != HeightType.Auto)
				SaveHeight(name, header.Height);
			if (header.Repeat)
				_writer.WriteLine(name + ".Repeat = " + FormatValue(true) + ";");
		} // Process

		/// <summary>
		/// Exits from specified quick table header.
		/// </summary>
		/// <param name="header"> Quick table header to exit from. </param>
		public override void Exit(QuickTable.Header header)
		{
			// Must test the same condition as Process, or this would pop the table's symbol.
			if (header.Cells.Count > 0)
				_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves quick table footer to text writer.
		/// </summary>
		/// <param name="footer"> Quick table footer to save. </param>
		public override void Process(QuickTable.Footer footer)
		{
			if (footer.Cells.Count == 0)
				return;
			Symbol table = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)table).Content[1];
			string tableName = table.FullName();
			string name = tableName + "_" + symbol.FullName();
			_symbols.Push(new ContentSymbol(tableName + "_" + symbol.Name, symbol.Id, new Symbol[]{new Symbol("cell", 0)}));
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.QuickTable.IFooter " + name + " = " + tableName + ".Footer;");
			if (footer.Height.Type != HeightType.Auto)
				SaveHeight(name, footer.Height);
			if (footer.Repeat)
				_writer.WriteLine(name + ".Repeat = " + FormatValue(true) + ";");
		} // Process

		/// <summary>
		/// Exits from specified quick table footer.
		/// </summary>
		/// <param name="footer"> Quick table footer to exit from. </param>
		public override void Exit(QuickTable.Footer footer)
		{
			if (footer.Cells.Count > 0)
				_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves quick table divider to text writer.
		/// </summary>
		/// <param name="divider"> Quick table divider to save. </param>
		public override void Process(QuickTable.Divider divider)
		{
			if (divider.Cells.Count == 0)
				return;
			Symbol table = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)table).Content[2];
			string tableName = table.FullName();
			string name = tableName + "_" + symbol.FullName();
			_symbols.Push(new ContentSymbol(tableName + "_" + symbol.Name, symbol.Id, new Symbol[]{new Symbol("cell", 0)}));
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.QuickTable.IDivider " + name + " = " + tableName + ".Divider;");
			if (divider.Height.Type != HeightType.Auto)
				SaveHeight(name, divider.Height);
			if (divider.Inner)
				_writer.WriteLine(name + ".Inner = " + FormatValue(true) + ";");
		} // Process

		/// <summary>
		/// Exits from specified quick table divider.
		/// </summary>
		/// <param name="divider"> Quick table divider to exit from. </param>
		public override void Exit(QuickTable.Divider divider)
		{
			if (divider.Cells.Count > 0)
				_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves quick table row to text writer.
		/// </summary>
		/// <param name="row"> Quick table row to save. </param>
		public override void Process(QuickTable.Row row)
		{
			Symbol table = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)table).Content[3];
			symbol.Id++;
			string tableName = table.FullName();
			string name = tableName + "_" + symbol.FullName();
			// Each row pushes a fresh cell counter, so cell numbering restarts per row:
			// quicktable1_row2_cell1.
			_symbols.Push(new ContentSymbol(tableName + "_" + symbol.Name, symbol.Id, new Symbol[]{new Symbol("cell", 0)}));
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.QuickTable.IRow " + name + " = " + tableName + ".AddRow();");
			if (row.Height.Type != HeightType.Auto)
				SaveHeight(name, row.Height);
			// KeepSolid is written only with an Auto height, the same rule every block follows.
			if (row.KeepSolid && row.Height.Type == HeightType.Auto)
				_writer.WriteLine(name + ".KeepSolid = " + FormatValue(true) + ";");
			if (row.KeepWithNext)
				_writer.WriteLine(name + ".KeepWithNext = " + FormatValue(true) + ";");
		} // Process

		/// <summary>
		/// Exits from specified quick table row.
		/// </summary>
		/// <param name="row"> Quick table row to exit from. </param>
		public override void Exit(QuickTable.Row row)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves quick table text cell to text writer.
		/// </summary>
		/// <param name="cell"> Quick table text cell to save. </param>
		public override void Process(QuickTable.TextCell cell)
		{
			Symbol row = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)row).Content[0];
			symbol.Id++;
			string rowName = row.FullName();
			string name = rowName + "_" + symbol.FullName();
			_writer.WriteLine();
			// Text and image cells are not pushed. Only container cells hold children and are
			// pushed.
			_writer.WriteLine("Obmevel.Report.QuickTable.ITextCell " + name + " = " + rowName + ".AddCell(" + FormatValue(EscapeString(cell.Content)) + ");");
			if (cell.ColSpan != 1)
				_writer.WriteLine(name + ".ColSpan = " + FormatValue(cell.ColSpan) + ";");
			if (cell.Indent != 0)
				_writer.WriteLine(name + ".Indent = " + FormatValue(cell.Indent) + ";");
			if (cell.Interval != 0)
				_writer.WriteLine(name + ".Interval = " + FormatValue(cell.Interval) + ";");
			_writer.WriteLine(name + ".Font = font" + _gc.Fonts[cell.Font] + ";");
			_writer.WriteLine(name + ".Brush = brush" + _gc.Brushes[cell.Brush] + ";");
			SaveAlignment(name + ".Alignment", cell.Alignment, false);
			SaveBorders(name + ".Borders", cell.Borders, false);
			SaveSpacings(name + ".Spacings", cell.Spacings, false);
			SavePaddings(name + ".Paddings", cell.Paddings, false);
			SaveBackground(name + ".Background", cell.Background, false);
		} // Process

		/// <summary>
		/// Saves quick table image cell to text writer.
		/// </summary>
		/// <param name="cell"> Quick table image cell to save. </param>
		public override void Process(QuickTable.ImageCell cell)
		{
			Symbol row = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)row).Content[0];
			symbol.Id++;
			string rowName = row.FullName();
			string name = rowName + "_" + symbol.FullName();
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.QuickTable.IImageCell " + name + " = " + rowName + ".AddCell(image" + _gc.Images[cell.Image] + ");");
			if (cell.ColSpan != 1)
				_writer.WriteLine(name + ".ColSpan = " + FormatValue(cell.ColSpan) + ";");
			if (cell.TransparentColor != null)
				_writer.WriteLine(name + ".TransparentColor = new Obmevel.Graphics.Color(" + FormatColor(cell.TransparentColor) + ");");
			if (cell.Alpha != 1)
				_writer.WriteLine(name + ".Alpha = " + FormatValue(cell.Alpha) + ";");
			SaveAlignment(name + ".Alignment", cell.Alignment, false);
			SaveBorders(name + ".Borders", cell.Borders, false);
			SaveSpacings(name + ".Spacings", cell.Spacings, false);
			SavePaddings(name + ".Paddings", cell.Paddings, false);
			SaveBackground(name + ".Background", cell.Background, false);
		} // Process

		/// <summary>
		/// Saves quick table container cell to text writer.
		/// </summary>
		/// <param name="cell"> Quick table container cell to save. </param>
		public override void Process(QuickTable.ContainerCell cell)
		{
			Symbol row = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)row).Content[0];
			symbol.Id++;
			string rowName = row.FullName();
			string name = rowName + "_" + symbol.FullName();
			// Container cells are pushed so that their content is added to this cell's variable.
			_symbols.Push(new Symbol(rowName + "_" + symbol.Name, symbol.Id));
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.QuickTable.IContainerCell " + name + " = " + rowName + ".AddCell();");
			if (cell.ColSpan != 1)
				_writer.WriteLine(name + ".ColSpan = " + FormatValue(cell.ColSpan) + ";");
			SaveAlignment(name + ".Alignment", cell.Alignment, false);
			SaveBorders(name + ".Borders", cell.Borders, false);
			SaveSpacings(name + ".Spacings", cell.Spacings, false);
			SavePaddings(name + ".Paddings", cell.Paddings, false);
			SaveBackground(name + ".Background", cell.Background, false);
		} // Process

		/// <summary>
		/// Exits from specified quick table container cell.
		/// </summary>
		/// <param name="cell"> Quick table container cell to exit from. </param>
		public override void Exit(QuickTable.ContainerCell cell)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves text to text writer.
		/// </summary>
		/// <param name="text"> Text to save. </param>
		public override void Process(Text.Text text)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "text";
			int symbolId = ++_indexes[6];
			Symbol symbol = new Symbol(symbolName, symbolId);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			// Inside a panel the element is placed by its attached Left, Top and Angle properties,
			// each read with a default of 0. An angle of 0 uses the two-argument overload.
			if (text.Panel == null)
				_writer.WriteLine("Obmevel.Report.Text.IText " + name + " = " + parentName + ".AddText();");
			else
			{
				PropertyCollection pc = text.Panel.AttachedProperties[text];
				float leftOffset = pc.GetValue("Left", 0f);
				float topOffset = pc.GetValue("Top", 0f);
				float angle = pc.GetValue("Angle", 0f);
				if (angle == 0)
					_writer.WriteLine("Obmevel.Report.Text.IText " + name + " = " + parentName + ".AddText(" + FormatValue(leftOffset) + ", " + FormatValue(topOffset) + ");");
				else
					_writer.WriteLine("Obmevel.Report.Text.IText " + name + " = " + parentName + ".AddText(" + FormatValue(leftOffset) + ", " + FormatValue(topOffset) + ", " + FormatValue(angle) + ");");
			} // if
			// Max is treated as the default width and Auto as the default height; only other types
			// are written.
			if (text.Width.Type != WidthType.Max)
				SaveWidth(name, text.Width);
			if (text.Height.Type != HeightType.Auto)
				SaveHeight(name, text.Height);
			// The text's own style is always set. Body content written later names a style only
			// when it differs from this one.
			_writer.WriteLine(name + ".Style = style" + _gc.Styles[text.Style] + ";");
			if (text.Heading != TextHeading.Normal)
				_writer.WriteLine(name + ".Heading = Obmevel.Report.TextHeading." + text.Heading.ToString() + ";");
			if (text.Interval != 0)
				_writer.WriteLine(name + ".Interval = " + FormatValue(text.Interval) + ";");
			SaveTextAlignment(name + ".Alignment", text.Alignment, false);
			SaveTextIndents(name + ".Indents", text.Indents, false);
			SaveTextTabs(name + ".Tabs", text.Tabs, false);
			SaveBorders(name + ".Borders", text.Borders, false);
			SaveSpacings(name + ".Spacings", text.Spacings, false);
			SavePaddings(name + ".Paddings", text.Paddings, false);
			SaveBackground(name + ".Background", text.Background, false);
			if (text.Caption != null)
				_writer.WriteLine(name + ".Caption = " + FormatValue(EscapeString(text.Caption)) + ";");
			if (text.KeepSolid && text.Height.Type == HeightType.Auto)
				_writer.WriteLine(name + ".KeepSolid = " + FormatValue(true) + ";");
			// Line numbering and first letter are written only when present, each as a new object.
			if (text.LineNumbering != null)
				SaveTextLineNumbering(name + ".LineNumbering", text.LineNumbering);
			if (text.FirstLetter != null)
				SaveTextFirstLetter(name + ".FirstLetter", text.FirstLetter);
			// The body is written last, after all block properties have been set on the variable.
			SaveTextBody(name, text);
		} // Process

		/// <summary>
		/// Saves text alignment to text writer.
		/// </summary>
		/// <param name="alignment"> Text alignment to save. </param> 
		/// <param name="create"> Whether alignment is created by new operator. </param>
		private void SaveTextAlignment(string objectName, TextAlignment alignment, bool create)
		{
			// Top-left is the default alignment for text. When not creating, only the parts that
			// differ from it are written.
			if (create)
				_writer.WriteLine(objectName + " = new Obmevel.Report.TextAlignment(Obmevel.Report.Alignment." + alignment.Horizontal.ToString() +
				  ", Obmevel.Report.Alignment." + alignment.Vertical.ToString() + ");");
			else if (alignment.Vertical == Alignment.Top)
			{
				if (alignment.Horizontal != Alignment.Left)
					_writer.WriteLine(objectName + ".Horizontal = Obmevel.Report.Alignment." + alignment.Horizontal.ToString() + ";");
			}
			else
				if (alignment.Horizontal == Alignment.Left)
					_writer.WriteLine(objectName + ".Vertical = Obmevel.Report.Alignment." + alignment.Vertical.ToString() + ";");
				else
				{
					_writer.WriteLine(objectName + ".Horizontal = Obmevel.Report.Alignment." + alignment.Horizontal.ToString() + ";");
					_writer.WriteLine(objectName + ".Vertical = Obmevel.Report.Alignment." + alignment.Vertical.ToString() + ";");
				} // if
		} // SaveTextAlignment

		/// <summary>
		/// Saves text indents to text writer.
		/// </summary>
		/// <param name="indents"> Text indents to save. </param> 
		/// <param name="create"> Whether indents are created by new operator. </param>
		private void SaveTextIndents(string objectName, Obmevel.Report.Text.Indents indents, bool create)
		{
			// When all three indents are equal, the one-argument constructor is used; otherwise
			// first, left and right are written.
			if (create)
				if (indents.First == indents.Left && indents.First == indents.Right)
					_writer.WriteLine(objectName + " = new Obmevel.Report.Indents(" + FormatValue(indents.First) + ");");
				else
					_writer.WriteLine(objectName + " = new Obmevel.Report.Indents(" + FormatValue(indents.First) +
						", " + FormatValue(indents.Left) + ", " + FormatValue(indents.Right) + ");");
			else
			{
				if (indents.First != 0)
					_writer.WriteLine(objectName + ".First = " + FormatValue(indents.First) + ";");
				if (indents.Left != 0)
					_writer.WriteLine(objectName + ".Left = " + FormatValue(indents.Left) + ";");
				if (indents.Right != 0)
					_writer.WriteLine(objectName + ".Right = " + FormatValue(indents.Right) + ";");
			} // if
		} // SaveTextIndents

		/// <summary>
		/// Saves text tabs to text writer.
		/// </summary>
		/// <param name="tabs"> Text tabs to save. </param> 
		/// <param name="create"> Whether tabs are created by new operator. </param>
		private void SaveTextTabs(string objectName, Obmevel.Report.Text.Tabs tabs, bool create)
		{
			if (create)
				_writer.WriteLine(objectName + " = new Obmevel.Report.Text.Tabs();");
			// 35 is treated as the default tab offset and Spaces as the default leader.
			if (tabs.Default.Offset != 35)
				_writer.WriteLine(objectName + ".Default.Offset = " + FormatValue(tabs.Default.Offset) + ";");
			if (tabs.Default.Leader != LeaderFormat.Spaces)
				_writer.WriteLine(objectName + ".Default.Leader = Obmevel.Report.LeaderFormat." + tabs.Default.Leader.ToString() + ";");
			foreach (Obmevel.Report.Text.Tab tab in tabs.Content)
				SaveTextTab(objectName, tab);
		} // SaveTextTabs

		/// <summary>
		/// Saves tab to text writer.
		/// </summary>
		/// <param name="tab"> Tab to save. </param> 
		private void SaveTextTab(string objectName, Obmevel.Report.Text.Tab tab)
		{
			// The leader is passed only when it is not Spaces.
			if (tab.Leader == LeaderFormat.Spaces)
				_writer.WriteLine(objectName + ".AddTab(" + FormatValue(tab.Offset) + ");");
			else
				_writer.WriteLine(objectName + ".AddTab(" + FormatValue(tab.Offset) + ", Obmevel.Report.LeaderFormat." + tab.Leader.ToString() + ");");
		} // SaveTextTab

		/// <summary>
		/// Saves line numbering to text writer.
		/// </summary>
		/// <param name="ln"> Line numbering to save. </param> 
		private void SaveTextLineNumbering(string objectName, Obmevel.Report.Text.LineNumbering ln)
		{
			_writer.WriteLine(objectName + " = new Obmevel.Report.Text.LineNumbering();");
			_writer.WriteLine(objectName + ".Style = style" + _gc.Styles[ln.Style] + ";");
			if (ln.First != 1)
				_writer.WriteLine(objectName + ".First = " + FormatValue(ln.First) + ";");
			if (ln.OffsetX != 0)
				_writer.WriteLine(objectName + ".OffsetX = " + FormatValue(ln.OffsetX) + ";");
			if (ln.OffsetY != 0)
				_writer.WriteLine(objectName + ".OffsetY = " + FormatValue(ln.OffsetY) + ";");
		} // SaveTextLineNumbering

		/// <summary>
		/// Saves first letter to text writer.
		/// </summary>
		/// <param name="fl">  First letter to save. </param> 
		private void SaveTextFirstLetter(string objectName, FirstLetter fl)
		{
			_writer.WriteLine(objectName + " = new Obmevel.Report.Text.FirstLetter();");
			_writer.WriteLine(objectName + ".Style = style" + _gc.Styles[fl.Style] + ";");
			SaveIndents(objectName + ".Indents", fl.Indents, false);
		} // SaveTextFirstLetter

		/// <summary>
		/// Saves text body to text writer.
		/// </summary>
		/// <param name="text"> Text body to save. </param> 
		private void SaveTextBody(string objectName, Obmevel.Report.Text.Text text)
		{
			// Runs of plain characters that share one style and one hyperlink are buffered and
			// written as one AddContent. For example, "ab" in the text style followed by "c" in
			// style S gives AddContent("ab") then AddContent("c", styleN).
			Obmevel.Report.Text.Style style = text.Style;
			Obmevel.Report.Text.Hyperlink hyperlink = null;
			CharBuffer textBuffer = new CharBuffer();
			foreach (Atom atom in text.Atoms)
			{
				// The pending run is flushed before any non-character atom, so the output keeps
				// the atom order.
				if (atom.Type != AtomType.Char && textBuffer.Count > 0)
				{
					SaveTextContent(objectName, text, textBuffer.ToString(), style, hyperlink);
					textBuffer.Clear();
				} // if
				// A change of hyperlink, including to or from none, ends the current run.
				if (hyperlink != atom.Hyperlink)
				{
					if (textBuffer.Count > 0)
					{
						SaveTextContent(objectName, text, textBuffer.ToString(), style, hyperlink);
						textBuffer.Clear();
					} // if
					hyperlink = atom.Hyperlink;
				} // if
				// Images and targets do not switch the current style, so a run may continue across
				// them with the style it had.
				if (atom.Type != AtomType.Image && atom.Type != AtomType.Target && style != atom.Style)
				{
					if (textBuffer.Count > 0)
					{
						SaveTextContent(objectName, text, textBuffer.ToString(), style, hyperlink);
						textBuffer.Clear();
					} // if (
					style = atom.Style;
				} // if
				switch (atom.Type)
				{
					case AtomType.Char:
						Obmevel.Report.Text.Atoms.Char c = (Obmevel.Report.Text.Atoms.Char)atom;
						char value = c.Value;
						// Each CR or LF becomes its own AddLineBreak, so "\r\n" produces two line
						// breaks.
						if (value == '\n' || value == '\r')
						{
							if (textBuffer.Count > 0)
							{
								SaveTextContent(objectName, text, textBuffer.ToString(), style, hyperlink);
								textBuffer.Clear();
							} // if
							_writer.WriteLine(objectName + ".AddLineBreak();");
						}
						else
							textBuffer.Add(value);
						break;
					case AtomType.MergeCode:
						MergeCode mergeCode = (MergeCode)atom;
						// A style argument is passed only when the style differs from the text's
						// own style, and a hyperlink argument only when one is active; this gives
						// four call forms.
						if (hyperlink != null)
							if (style != text.Style)
								_writer.WriteLine(objectName + ".AddMergeCode(" + FormatValue(EscapeString(mergeCode.Name)) +
									", style" + _gc.Styles[style] + ", new Obmevel.Report.Text.Hyperlink(" + FormatValue(EscapeString(hyperlink.Reference)) + "));");
							else
								_writer.WriteLine(objectName + ".AddMergeCode(" + FormatValue(EscapeString(mergeCode.Name)) +
									", new Obmevel.Report.Text.Hyperlink(" + FormatValue(EscapeString(hyperlink.Reference)) + "));");
						else
							if (style != text.Style)
								_writer.WriteLine(objectName + ".AddMergeCode(" + FormatValue(EscapeString(mergeCode.Name)) + ", style" + _gc.Styles[style] + ");");
							else
								_writer.WriteLine(objectName + ".AddMergeCode(" + FormatValue(EscapeString(mergeCode.Name)) + ");");
						break;
					case AtomType.DateTime:
						Obmevel.Report.Text.Atoms.DateTime dateTime = (Obmevel.Report.Text.Atoms.DateTime)atom;
						if (hyperlink != null)
							if (style != text.Style)
								_writer.WriteLine(objectName + ".AddDateTime(" + FormatValue(EscapeString(dateTime.Format)) +
									", style" + _gc.Styles[style] + ", new Obmevel.Report.Text.Hyperlink(" + FormatValue(EscapeString(hyperlink.Reference)) + "));");
							else
								_writer.WriteLine(objectName + ".AddDateTime(" + FormatValue(EscapeString(dateTime.Format)) +
									", new Obmevel.Report.Text.Hyperlink(" + FormatValue(EscapeString(hyperlink.Reference)) + "));");
						else
							if (style != text.Style)
								_writer.WriteLine(objectName + ".AddDateTime(" + FormatValue(EscapeString(dateTime.Format)) + ", style" + _gc.Styles[style] + ");");
							else
								_writer.WriteLine(objectName + ".AddDateTime(" + FormatValue(EscapeString(dateTime.Format)) + ");");
						break;
					case AtomType.PageNumber:
						PageNumber pageNumber = (PageNumber)atom;
						if (hyperlink != null)
							if (style != text.Style)
								_writer.WriteLine(objectName + ".AddPageNumber(Obmevel.Report.PageNumberFormat." + pageNumber.Format.ToString() +
									", style" + _gc.Styles[style] + ", new Obmevel.Report.Text.Hyperlink(" + FormatValue(EscapeString(hyperlink.Reference)) + "));");
							else
								_writer.WriteLine(objectName + ".AddPageNumber(Obmevel.Report.PageNumberFormat." + pageNumber.Format.ToString() +
									", new Obmevel.Report.Text.Hyperlink(" + FormatValue(EscapeString(hyperlink.Reference)) + "));");
						else
							if (style != text.Style)
								_writer.WriteLine(objectName + ".AddPageNumber(Obmevel.Report.PageNumberFormat." +
									pageNumber.Format.ToString() + ", style" + _gc.Styles[style] + ");");
							else
								_writer.WriteLine(objectName + ".AddPageNumber(Obmevel.Report.PageNumberFormat." + pageNumber.Format.ToString() + ");");
						break;
					case AtomType.Leader:
						Leader leader = (Leader)atom;
						if (hyperlink != null)
							if (style != text.Style)
								_writer.WriteLine(objectName + ".AddLeader(Obmevel.Report.LeaderFormat." + leader.Format.ToString() +
									", style" + _gc.Styles[style] + ", new Obmevel.Report.Text.Hyperlink(" + FormatValue(EscapeString(hyperlink.Reference)) + "));");
							else
								_writer.WriteLine(objectName + ".AddLeader(Obmevel.Report.LeaderFormat." + leader.Format.ToString() +
									", new Obmevel.Report.Text.Hyperlink(" + FormatValue(EscapeString(hyperlink.Reference)) + "));");
						else
							if (style != text.Style)
								_writer.WriteLine(objectName + ".AddLeader(Obmevel.Report.LeaderFormat." + leader.Format.ToString() +
									", style" + _gc.Styles[style] + ");");
							else
								_writer.WriteLine(objectName + ".AddLeader(Obmevel.Report.LeaderFormat." + leader.Format.ToString() + ");");
						break;
					case AtomType.Target:
						Target target = (Target)atom;
						// Targets take only a name and an optional caption, never a style or a
						// hyperlink.
						if (target.Value.Caption != null)
							_writer.WriteLine(objectName + ".AddTarget(" + FormatValue(EscapeString(target.Value.Name)) + ", " +
								FormatValue(EscapeString(target.Value.Caption)) + ");");
						else
							_writer.WriteLine(objectName + ".AddTarget(" + FormatValue(EscapeString(target.Value.Name)) + ");");
						break;
					case AtomType.Image:
						Obmevel.Report.Text.Atoms.Image image = (Obmevel.Report.Text.Atoms.Image)atom;
						// Image atoms write their size, indents and alignment in full; the indents
						// are emitted in the order left, right, top, bottom.
						if (hyperlink != null)
							_writer.WriteLine(objectName + ".AddContent(image" + _gc.Images[image.Value] +
								", new Obmevel.Graphics.Size(" + FormatValue(image.Size.Width) + ", " + FormatValue(image.Size.Height) +
								"), new Obmevel.Report.Indents(" + FormatValue(image.Indents.Left) + ", " + FormatValue(image.Indents.Right) +
								", " + FormatValue(image.Indents.Top) + ", " + FormatValue(image.Indents.Bottom) + "), Obmevel.Report.ImageAlignment." +
								image.Alignment.ToString() + ", new Obmevel.Report.Text.Hyperlink(" + FormatValue(EscapeString(hyperlink.Reference)) + "));");
						else
							_writer.WriteLine(objectName + ".AddContent(image" + _gc.Images[image.Value] +
								", new Obmevel.Graphics.Size(" + FormatValue(image.Size.Width) + ", " + FormatValue(image.Size.Height) +
								"), new Obmevel.Report.Indents(" + FormatValue(image.Indents.Left) + ", " + FormatValue(image.Indents.Right) +
								", " + FormatValue(image.Indents.Top) + ", " + FormatValue(image.Indents.Bottom) + "), Obmevel.Report.ImageAlignment." +
								image.Alignment.ToString() + ");");
						break;
				} // switch
			} // foreach
			// Flushes the last run, which no later atom has ended.
			if (textBuffer.Count > 0)
				SaveTextContent(objectName, text, textBuffer.ToString(), style, hyperlink);
		} // SaveTextBody

		/// <summary>
		/// Saves text content to text writer.
		/// </summary>
		/// <param name="content"> Text content to save. </param> 
		/// <param name="style"> Text style is associated with the specified text. </param>
		/// <param name="hyperlink"> Hyperlink is associated with the specified text. </param>
		private void SaveTextContent(string objectName, Obmevel.Report.Text.Text text, string content, Obmevel.Report.Text.Style style, Obmevel.Report.Text.Hyperlink hyperlink)
		{
			// Uses the same four-way choice as the atoms: style only if it differs from the text's
			// own style, hyperlink only if set.
			if (hyperlink != null)
				if (style != text.Style)
					_writer.WriteLine(objectName + ".AddContent(" + FormatValue(EscapeString(content)) + ", style" + _gc.Styles[style] +
						", new Obmevel.Report.Text.Hyperlink(" + FormatValue(EscapeString(hyperlink.Reference)) + "));");
				else
					_writer.WriteLine(objectName + ".AddContent(" + FormatValue(EscapeString(content)) +
						", new Obmevel.Report.Text.Hyperlink(" + FormatValue(EscapeString(hyperlink.Reference)) + "));");
			else
				if (style != text.Style)
					_writer.WriteLine(objectName + ".AddContent(" + FormatValue(EscapeString(content)) + ", style" + _gc.Styles[style] + ");");
				else
					_writer.WriteLine(objectName + ".AddContent(" + FormatValue(EscapeString(content)) + ");");
		} // SaveTextContent

		/// <summary>
		/// Saves image to text writer.
		/// </summary>
		/// <param name="image"> Image to save. </param>
		public override void Process(Image image)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "img";
			int symbolId = ++_indexes[7];
			Symbol symbol = new Symbol(symbolName, symbolId);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			if (image.Panel == null)
				_writer.WriteLine("Obmevel.Report.IImage " + name + " = " + parentName + ".AddImage(image" + _gc.Images[image.Value] + ");");
			else
			{
				PropertyCollection pc = image.Panel.AttachedProperties[image];
				float leftOffset = pc.GetValue("Left", 0f);
				float topOffset = pc.GetValue("Top", 0f);
				float angle = pc.GetValue("Angle", 0f);
				if (angle == 0)
					_writer.WriteLine("Obmevel.Report.IImage " + name + " = " + parentName + ".AddImage(image" + _gc.Images[image.Value] + ", " +
						FormatValue(leftOffset) + ", " + FormatValue(topOffset) + ");");
				else
					_writer.WriteLine("Obmevel.Report.IImage " + name + " = " + parentName + ".AddImage(image" + _gc.Images[image.Value] + ", " +
						FormatValue(leftOffset) + ", " + FormatValue(topOffset) + ", " + FormatValue(angle) + ");");
			} // if
			if (image.Width.Type != WidthType.Max)
				SaveWidth(name, image.Width);
			if (image.Height.Type != HeightType.Auto)
				SaveHeight(name, image.Height);
			// KeepRatio = false is written only with an Auto height.
			if (!image.KeepRatio && image.Height.Type == HeightType.Auto)
				_writer.WriteLine(name + ".KeepRatio = " + FormatValue(false) + ";");
			if (image.TransparentColor != null)
				_writer.WriteLine(name + ".TransparentColor = new Obmevel.Graphics.Color(" + FormatColor(image.TransparentColor) + ");");
			if (image.Alpha != 1)
				_writer.WriteLine(name + ".Alpha = " + FormatValue(image.Alpha) + ";");
			SaveBorders(name + ".Borders", image.Borders, false);
			SaveSpacings(name + ".Spacings", image.Spacings, false);
			SavePaddings(name + ".Paddings", image.Paddings, false);
			SaveBackground(name + ".Background", image.Background, false);
		} // Process

		/// <summary>
		/// Saves metafile to text writer.
		/// </summary>
		/// <param name="metafile"> Metafile to save. </param>
		public override void Process(Metafile metafile)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "mf";
			int symbolId = ++_indexes[8];
			Symbol symbol = new Symbol(symbolName, symbolId);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			if (metafile.Panel == null)
				_writer.WriteLine("Obmevel.Report.IMetafile " + name + " = " + parentName + ".AddMetafile(metafile" + _gc.Metafiles[metafile.Value] + ");");
			else
			{
				PropertyCollection pc = metafile.Panel.AttachedProperties[metafile];
				float leftOffset = pc.GetValue("Left", 0f);
				float topOffset = pc.GetValue("Top", 0f);
				float angle = pc.GetValue("Angle", 0f);
				if (angle == 0)
					_writer.WriteLine("Obmevel.Report.IMetafile " + name + " = " + parentName + ".AddMetafile(metafile" + _gc.Metafiles[metafile.Value] + ", " + 
						FormatValue(leftOffset) + ", " + FormatValue(topOffset) + ");");
				else
					_writer.WriteLine("Obmevel.Report.IMetafile " + name + " = " + parentName + ".AddMetafile(metafile" + _gc.Metafiles[metafile.Value] + ", " +
						FormatValue(leftOffset) + ", " + FormatValue(topOffset) + ", " + FormatValue(angle) + ");");
			} // if
			// For metafiles Auto is the default width, so only other types are written; height is
			// not written at all.
			if (metafile.Width.Type != WidthType.Auto)
				SaveWidth(name, metafile.Width);
			SaveBorders(name + ".Borders", metafile.Borders, false);
			SaveSpacings(name + ".Spacings", metafile.Spacings, false);
			SavePaddings(name + ".Paddings", metafile.Paddings, false);
			SaveBackground(name + ".Background", metafile.Background, false);
		} // Process

		/// <summary>
		/// Saves rule to text writer.
		/// </summary>
		/// <param name="rule"> Rule to save. </param>
		public override void Process(Rule rule)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "rule";
			int symbolId = ++_indexes[9];
			Symbol symbol = new Symbol(symbolName, symbolId);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			if (rule.Panel == null)
				_writer.WriteLine("Obmevel.Report.IRule " + name + " = " + parentName + ".AddRule();");
			else
			{
				PropertyCollection pc = rule.Panel.AttachedProperties[rule];
				float leftOffset = pc.GetValue("Left", 0f);
				float topOffset = pc.GetValue("Top", 0f);
				float angle = pc.GetValue("Angle", 0f);
				if (angle == 0)
					_writer.WriteLine("Obmevel.Report.IRule " + name + " = " + parentName + ".AddRule(" + FormatValue(leftOffset) + ", " + FormatValue(topOffset) + ");");
				else
					_writer.WriteLine("Obmevel.Report.IRule " + name + " = " + parentName + ".AddRule(" + FormatValue(leftOffset) + ", " + FormatValue(topOffset) + ", " + FormatValue(angle) + ");");
			} // if
			_writer.WriteLine(name + ".Pen = pen" + _gc.Pens[rule.Pen] + ";");
			// Rules have vertical spacings only.
			SaveVerticalSpacings(name + ".Spacings", rule.Spacings, false);
		} // Process

		/// <summary>
		/// Saves gap to text writer.
		/// </summary>
		/// <param name="gap"> Gap to save. </param>
		public override void Process(Gap gap)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "gap";
			int symbolId = ++_indexes[10];
			Symbol symbol = new Symbol(symbolName, symbolId);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.IGap " + name + " = " + parentName + ".AddGap();");
			if (gap.Height.Type != HeightType.Auto)
				SaveHeight(name, gap.Height);
		} // Process

		/// <summary>
		/// Saves group to text writer.
		/// </summary>
		/// <param name="group"> Group to save. </param>
		public override void Process(Group group)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "group";
			int symbolId = ++_indexes[11];
			Symbol symbol = new Symbol(symbolName, symbolId);
			// Groups are pushed, so their content is added to this group's variable.
			_symbols.Push(symbol);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			if (group.Panel == null)
				_writer.WriteLine("Obmevel.Report.IGroup " + name + " = " + parentName + ".AddGroup();");
			else
			{
				PropertyCollection pc = group.Panel.AttachedProperties[group];
				float leftOffset = pc.GetValue("Left", 0f);
				float topOffset = pc.GetValue("Top", 0f);
				float angle = pc.GetValue("Angle", 0f);
				if (angle == 0)
					_writer.WriteLine("Obmevel.Report.IGroup " + name + " = " + parentName + ".AddGroup(" + FormatValue(leftOffset) + ", " + FormatValue(topOffset) + ");");
				else
					_writer.WriteLine("Obmevel.Report.IGroup " + name + " = " + parentName + ".AddGroup(" + FormatValue(leftOffset) + ", " + FormatValue(topOffset) + ", " + FormatValue(angle) + ");");
			} // if
			if (group.Width.Type != WidthType.Max)
				SaveWidth(name, group.Width);
			if (group.Height.Type != HeightType.Auto)
				SaveHeight(name, group.Height);
			// Vertical is treated as the default layout.
			if (group.Layout != Layout.Vertical)
				_writer.WriteLine(name + ".Layout = Obmevel.Report.Layout." + group.Layout.ToString() + ";");
			if (group.KeepSolid && group.Height.Type == HeightType.Auto)
				_writer.WriteLine(name + ".KeepSolid = " + FormatValue(true) + ";");
			SaveAlignment(name + ".Alignment", group.Alignment, false);
			SaveBorders(name + ".Borders", group.Borders, false);
			SaveSpacings(name + ".Spacings", group.Spacings, false);
			SavePaddings(name + ".Paddings", group.Paddings, false);
			SaveBackground(name + ".Background", group.Background, false);
		} // Process

		/// <summary>
		/// Exits from the specified group.
		/// </summary>
		/// <param name="group"> Group to exit from. </param>
		public override void Exit(Group group)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves chain to text writer.
		/// </summary>
		/// <param name="chain"> Chain to save. </param>
		public override void Process(Chain chain)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "chain";
			int symbolId = ++_indexes[12];
			Symbol symbol = new Symbol(symbolName, symbolId);
			_symbols.Push(symbol);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.IChain " + name + " = " + parentName + ".AddChain();");
		} // Process

		/// <summary>
		/// Exits from the specified chain.
		/// </summary>
		/// <param name="chain"> Chain to exit from. </param>
		public override void Exit(Chain chain)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves band to text writer.
		/// </summary>
		/// <param name="band"> Band to save. </param>
		public override void Process(Obmevel.Report.Band.Band band)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "band";
			int symbolId = ++_indexes[13];
			// A band has at most one header, footer and divider, each with id -1: band1_header.
			Symbol symbol = new ContentSymbol(symbolName, symbolId, new Symbol[]{ new Symbol("header", -1), new Symbol("footer", -1), new Symbol("divider", -1) });
			_symbols.Push(symbol);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			if (band.Panel == null)
				_writer.WriteLine("Obmevel.Report.Band.IBand " + name + " = " + parentName + ".AddBand();");
			else
			{
				PropertyCollection pc = band.Panel.AttachedProperties[band];
				float leftOffset = pc.GetValue("Left", 0f);
				float topOffset = pc.GetValue("Top", 0f);
				float angle = pc.GetValue("Angle", 0f);
				if (angle == 0)
					_writer.WriteLine("Obmevel.Report.Band.IBand " + name + " = " + parentName + ".AddBand(" + FormatValue(leftOffset) + ", " + FormatValue(topOffset) + ");");
				else
					_writer.WriteLine("Obmevel.Report.Band.IBand " + name + " = " + parentName + ".AddBand(" + FormatValue(leftOffset) + ", " + FormatValue(topOffset) + ", " + FormatValue(angle) + ");");
			} // if
			if (band.Width.Type != WidthType.Max)
				SaveWidth(name, band.Width);
			if (band.Height.Type != HeightType.Auto)
				SaveHeight(name, band.Height);
			if (band.KeepSolid && band.Height.Type == HeightType.Auto)
				_writer.WriteLine(name + ".KeepSolid = " + FormatValue(true) + ";");
			if (band.Stretch)
				_writer.WriteLine(name + ".Stretch = " + FormatValue(true) + ";");
			SaveAlignment(name + ".Alignment", band.Alignment, false);
			SaveBorders(name + ".Borders", band.Borders, false);
			SaveSpacings(name + ".Spacings", band.Spacings, false);
			SavePaddings(name + ".Paddings", band.Paddings, false);
			SaveBackground(name + ".Background", band.Background, false);
		} // Process

		/// <summary>
		/// Exits from specified band.
		/// </summary>
		/// <param name="band"> Band to exit from. </param>
		public override void Exit(Obmevel.Report.Band.Band band)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves band header to text writer.
		/// </summary>
		/// <param name="header"> Band header to save. </param>
		public override void Process(Obmevel.Report.Band.Header header)
		{
			// Band parts are tested on Content, whereas table and grid parts are tested on Cells;
			// Exit must use the same test.
			if (header.Content.Count == 0)
				return;
			Symbol band = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)band).Content[0];
			string bandName = band.FullName();
			string name = bandName + "_" + symbol.FullName();
			// A plain Symbol is enough here, because band parts hold general content rather than
			// counted cells.
			_symbols.Push(new Symbol(bandName + "_" + symbol.Name, symbol.Id));
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Band.IHeader " + name + " = " + bandName + ".Header;");
			if (header.Height.Type != HeightType.Auto)
				SaveHeight(name, header.Height);
			if (header.Layout != Layout.Vertical)
				_writer.WriteLine(name + ".Layout = Obmevel.Report.Layout." + header.Layout.ToString() + ";");
			if (header.Repeat)
				_writer.WriteLine(name + ".Repeat = " + FormatValue(true) + ";");
			SaveAlignment(name + ".Alignment", header.Alignment, false);
			SaveBorders(name + ".Borders", header.Borders, false);
			SaveSpacings(name + ".Spacings", header.Spacings, false);
			SavePaddings(name + ".Paddings", header.Paddings, false);
			SaveBackground(name + ".Background", header.Background, false);
		} // Process

		/// <summary>
		/// Exits from specified band header.
		/// </summary>
		/// <param name="header"> Band header to exit from. </param>
		public override void Exit(Obmevel.Report.Band.Header header)
		{
			if (header.Content.Count > 0)
				_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves band footer to text writer.
		/// </summary>
		/// <param name="footer"> Band footer to save. </param>
		public override void Process(Obmevel.Report.Band.Footer footer)
		{
			if (footer.Content.Count == 0)
				return;
			Symbol band = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)band).Content[1];
			string bandName = band.FullName();
			string name = bandName + "_" + symbol.FullName();
			_symbols.Push(new Symbol(bandName + "_" + symbol.Name, symbol.Id));
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Band.IFooter " + name + " = " + bandName + ".Footer;");
			if (footer.Height.Type != HeightType.Auto)
				SaveHeight(name, footer.Height);
			if (footer.Layout != Layout.Vertical)
				_writer.WriteLine(name + ".Layout = Obmevel.Report.Layout." + footer.Layout.ToString() + ";");
			if (footer.Repeat)
				_writer.WriteLine(name + ".Repeat = " + FormatValue(true) + ";");
			SaveAlignment(name + ".Alignment", footer.Alignment, false);
			SaveBorders(name + ".Borders", footer.Borders, false);
			SaveSpacings(name + ".Spacings", footer.Spacings, false);
			SavePaddings(name + ".Paddings", footer.Paddings, false);
			SaveBackground(name + ".Background", footer.Background, false);
		} // Process

		/// <summary>
		/// Exits from specified band footer.
		/// </summary>
		/// <param name="footer"> Band footer to exit from. </param>
		public override void Exit(Obmevel.Report.Band.Footer footer)
		{
			if (footer.Content.Count > 0)
				_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves band divider to text writer.
		/// </summary>
		/// <param name="divider"> Band divider to save. </param>
		public override void Process(Obmevel.Report.Band.Divider divider)
		{
			if (divider.Content.Count == 0)
				return;
			Symbol band = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)band).Content[2];
			string bandName = band.FullName();
			string name = bandName + "_" + symbol.FullName();
			_symbols.Push(new Symbol(bandName + "_" + symbol.Name, symbol.Id));
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Band.IDivider " + name + " = " + bandName + ".Divider;");
			if (divider.Height.Type != HeightType.Auto)
				SaveHeight(name, divider.Height);
			if (divider.Layout != Layout.Vertical)
				_writer.WriteLine(name + ".Layout = Obmevel.Report.Layout." + divider.Layout.ToString() + ";");
			if (divider.Inner)
				_writer.WriteLine(name + ".Inner = " + FormatValue(true) + ";");
			SaveAlignment(name + ".Alignment", divider.Alignment, false);
			SaveBorders(name + ".Borders", divider.Borders, false);
			SaveSpacings(name + ".Spacings", divider.Spacings, false);
			SavePaddings(name + ".Paddings", divider.Paddings, false);
			SaveBackground(name + ".Background", divider.Background, false);
		} // Process

		/// <summary>
		/// Exits from specified band divider.
		/// </summary>
		/// <param name="divider"> Band divider to exit from. </param>
		public override void Exit(Obmevel.Report.Band.Divider divider)
		{
			if (divider.Content.Count > 0)
				_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves table to text writer.
		/// </summary>
		/// <param name="table"> Table to save. </param>
		public override void Process(Obmevel.Report.Table.Table table)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "table";
			int symbolId = ++_indexes[14];
			Symbol symbol = new ContentSymbol(symbolName, symbolId, 
				new Symbol[]{ new Symbol("header", -1), new Symbol("footer", -1), new Symbol("divider", -1), new Symbol("row", 0) });
			_symbols.Push(symbol);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			if (table.Panel == null)
				_writer.WriteLine("Obmevel.Report.Table.ITable " + name + " = " + parentName + ".AddTable();");
			else
			{
				PropertyCollection pc = table.Panel.AttachedProperties[table];
				float leftOffset = pc.GetValue("Left", 0f);
				float topOffset = pc.GetValue("Top", 0f);
				float angle = pc.GetValue("Angle", 0f);
				if (angle == 0)
					_writer.WriteLine("Obmevel.Report.Table.ITable " + name + " = " + parentName + ".AddTable(" + FormatValue(leftOffset) + ", " + FormatValue(topOffset) + ");");
				else
					_writer.WriteLine("Obmevel.Report.Table.ITable " + name + " = " + parentName + ".AddTable(" + FormatValue(leftOffset) + ", " + FormatValue(topOffset) + ", " + FormatValue(angle) + ");");
			} // if
			if (table.Width.Type != WidthType.Max)
				SaveWidth(name, table.Width);
			if (table.Height.Type != HeightType.Auto)
				SaveHeight(name, table.Height);
			if (table.KeepSolid && table.Height.Type == HeightType.Auto)
				_writer.WriteLine(name + ".KeepSolid = " + FormatValue(true) + ";");
			if (table.Stretch)
				_writer.WriteLine(name + ".Stretch = " + FormatValue(true) + ";");
			SaveBorders(name + ".Borders", table.Borders, false);
			SaveSpacings(name + ".Spacings", table.Spacings, false);
			SavePaddings(name + ".Paddings", table.Paddings, false);
			SaveBackground(name + ".Background", table.Background, false);
		} // Process

		/// <summary>
		/// Exits from specified table.
		/// </summary>
		/// <param name="table"> Table to exit from. </param>
		public override void Exit(Obmevel.Report.Table.Table table)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves table header to text writer.
		/// </summary>
		/// <param name="header"> Table header to save. </param>
		public override void Process(Obmevel.Report.Table.Header header)
		{
			if (header.Cells.Count == 0)
				return;
			Symbol table = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)table).Content[0];
			string tableName = table.FullName();
			string name = tableName + "_" + symbol.FullName();
			_symbols.Push(new ContentSymbol(tableName + "_" + symbol.Name, symbol.Id, new Symbol[]{new Symbol("cell", 0)}));
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Table.IHeader " + name + " = " + tableName + ".Header;");
			if (header.Height.Type != HeightType.Auto)
				SaveHeight(name, header.Height);
			if (header.Repeat)
				_writer.WriteLine(name + ".Repeat = " + FormatValue(true) + ";");
			// Table headers, footers, dividers and rows carry vertical spacings only.
			SaveVerticalSpacings(name + ".Spacings", header.Spacings, false);
		} // Process

		/// <summary>
		/// Exits from specified table header.
		/// </summary>
		/// <param name="header"> Table header to exit from. </param>
		public override void Exit(Obmevel.Report.Table.Header header)
		{
			if (header.Cells.Count > 0)
				_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves table footer to text writer.
		/// </summary>
		/// <param name="footer"> Table footer to save. </param>
		public override void Process(Obmevel.Report.Table.Footer footer)
		{
			if (footer.Cells.Count == 0)
				return;
			Symbol table = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)table).Content[1];
			string tableName = table.FullName();
			string name = tableName + "_" + symbol.FullName();
			_symbols.Push(new ContentSymbol(tableName + "_" + symbol.Name, symbol.Id, new Symbol[]{new Symbol("cell", 0)}));
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Table.IFooter " + name + " = " + tableName + ".Footer;");
			if (footer.Height.Type != HeightType.Auto)
				SaveHeight(name, footer.Height);
			if (footer.Repeat)
				_writer.WriteLine(name + ".Repeat = " + FormatValue(true) + ";");
			SaveVerticalSpacings(name + ".Spacings", footer.Spacings, false);
		} // Process

		/// <summary>
		/// Exits from specified table footer.
		/// </summary>
		/// <param name="footer"> Table footer to exit from. </param>
		public override void Exit(Obmevel.Report.Table.Footer footer)
		{
			if (footer.Cells.Count > 0)
				_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves table divider to text writer.
		/// </summary>
		/// <param name="divider"> Table divider to save. </param>
		public override void Process(Obmevel.Report.Table.Divider divider)
		{
			if (divider.Cells.Count == 0)
				return;
			Symbol table = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)table).Content[2];
			string tableName = table.FullName();
			string name = tableName + "_" + symbol.FullName();
			_symbols.Push(new ContentSymbol(tableName + "_" + symbol.Name, symbol.Id, new Symbol[]{new Symbol("cell", 0)}));
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Table.IDivider " + name + " = " + tableName + ".Divider;");
			if (divider.Height.Type != HeightType.Auto)
				SaveHeight(name, divider.Height);
			if (divider.Inner)
				_writer.WriteLine(name + ".Inner = " + FormatValue(true) + ";");
			SaveVerticalSpacings(name + ".Spacings", divider.Spacings, false);
		} // Process

		/// <summary>
		/// Exits from specified table divider.
		/// </summary>
		/// <param name="divider"> Table divider to exit from. </param>
		public override void Exit(Obmevel.Report.Table.Divider divider)
		{
			if (divider.Cells.Count > 0)
				_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves table row to text writer.
		/// </summary>
		/// <param name="row"> Table row to save. </param>
		public override void Process(Obmevel.Report.Table.Row row)
		{
			Symbol table = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)table).Content[3];
			symbol.Id++;
			string tableName = table.FullName();
			string name = tableName + "_" + symbol.FullName();
			// Each row pushes a fresh cell counter, so cells are numbered per row:
			// table1_row3_cell2.
			_symbols.Push(new ContentSymbol(tableName + "_" + symbol.Name, symbol.Id, new Symbol[]{new Symbol("cell", 0)}));
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Table.IRow " + name + " = " + tableName + ".AddRow();");
			if (row.Height.Type != HeightType.Auto)
				SaveHeight(name, row.Height);
			if (row.KeepSolid && row.Height.Type == HeightType.Auto)
				_writer.WriteLine(name + ".KeepSolid = " + FormatValue(true) + ";");
			if (row.KeepWithNext)
				_writer.WriteLine(name + ".KeepWithNext = " + FormatValue(true) + ";");
			SaveVerticalSpacings(name + ".Spacings", row.Spacings, false);
		} // Process

		/// <summary>
		/// Exits from specified table row.
		/// </summary>
		/// <param name="row"> Table row to exit from. </param>
		public override void Exit(Obmevel.Report.Table.Row row)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves table cell to text writer.
		/// </summary>
		/// <param name="cell"> Table cell to save. </param>
		public override void Process(Obmevel.Report.Table.Cell cell)
		{
			Symbol row = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)row).Content[0];
			symbol.Id++;
			string rowName = row.FullName();
			string name = rowName + "_" + symbol.FullName();
			_symbols.Push(new Symbol(rowName + "_" + symbol.Name, symbol.Id));
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Table.ICell " + name + " = " + rowName + ".AddCell();");
			if (cell.Width.Type != WidthType.Max)
				SaveWidth(name, cell.Width);
			if (cell.Height.Type != HeightType.Auto)
				SaveHeight(name, cell.Height);
			SaveAlignment(name + ".Alignment", cell.Alignment, false);
			SaveBorders(name + ".Borders", cell.Borders, false);
			// Table cells carry horizontal spacings only.
			SaveHorizontalSpacings(name + ".Spacings", cell.Spacings, false);
			SavePaddings(name + ".Paddings", cell.Paddings, false);
			SaveBackground(name + ".Background", cell.Background, false);
		} // Process

		/// <summary>
		/// Exits from specified table cell.
		/// </summary>
		/// <param name="cell"> Table cell to exit from. </param>
		public override void Exit(Obmevel.Report.Table.Cell cell)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves grid to text writer.
		/// </summary>
		/// <param name="grid"> Grid to save. </param>
		public override void Process(Obmevel.Report.Grid.Grid grid)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "grid";
			int symbolId = ++_indexes[15];
			Symbol symbol = new ContentSymbol(symbolName, symbolId, 
				new Symbol[]{ new Symbol("column", 0), new Symbol("header", -1), new Symbol("footer", -1), new Symbol("divider", -1), new Symbol("row", 0) });
			_symbols.Push(symbol);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			if (grid.Panel == null)
				_writer.WriteLine("Obmevel.Report.Grid.IGrid " + name + " = " + parentName + ".AddGrid();");
			else
			{
				PropertyCollection pc = grid.Panel.AttachedProperties[grid];
				float leftOffset = pc.GetValue("Left", 0f);
				float topOffset = pc.GetValue("Top", 0f);
				float angle = pc.GetValue("Angle", 0f);
				if (angle == 0)
					_writer.WriteLine("Obmevel.Report.Grid.IGrid " + name + " = " + parentName + ".AddGrid(" + FormatValue(leftOffset) + ", " + FormatValue(topOffset) + ");");
				else
					_writer.WriteLine("Obmevel.Report.Grid.IGrid " + name + " = " + parentName + ".AddGrid(" + FormatValue(leftOffset) + ", " + FormatValue(topOffset) + ", " + FormatValue(angle) + ");");
			} // if
			if (grid.Width.Type != WidthType.Max)
				SaveWidth(name, grid.Width);
			if (grid.Height.Type != HeightType.Auto)
				SaveHeight(name, grid.Height);
			if (grid.KeepSolid && grid.Height.Type == HeightType.Auto)
				_writer.WriteLine(name + ".KeepSolid = " + FormatValue(true) + ";");
			if (grid.Stretch)
				_writer.WriteLine(name + ".Stretch = " + FormatValue(true) + ";");
			SaveBorders(name + ".Borders", grid.Borders, false);
			SaveSpacings(name + ".Spacings", grid.Spacings, false);
			SavePaddings(name + ".Paddings", grid.Paddings, false);
			SaveBackground(name + ".Background", grid.Background, false);
		} // Process

		/// <summary>
		/// Exits from specified grid.
		/// </summary>
		/// <param name="grid"> Grid to exit from. </param>
		public override void Exit(Obmevel.Report.Grid.Grid grid)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves grid column to text writer.
		/// </summary>
		/// <param name="column"> Grid column to save. </param>
		public override void Process(Obmevel.Report.Grid.Column column)
		{
			Symbol parent = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)parent).Content[0];
			symbol.Id++;
			string parentName = parent.FullName();
			string name = parentName + "_" + symbol.FullName();
			_writer.WriteLine();
			// Columns are leaves and are not pushed.
			_writer.WriteLine("Obmevel.Report.Grid.IColumn " + name + " = " + parentName + ".AddColumn();");
			if (column.Width.Type != WidthType.Max)
				SaveWidth(name, column.Width);
			SaveHorizontalSpacings(name + ".Spacings", column.Spacings, false);
		} // Process

		/// <summary>
		/// Saves grid header to text writer.
		/// </summary>
		/// <param name="header"> Grid header to save. </param>
		public override void Process(Obmevel.Report.Grid.Header header)
		{
			if (header.Cells.Count == 0)
				return;
			Symbol grid = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)grid).Content[1];
			string gridName = grid.FullName();
			string name = gridName + "_" + symbol.FullName();
			_symbols.Push(new ContentSymbol(gridName + "_" + symbol.Name, symbol.Id, new Symbol[]{new Symbol("cell", 0)}));
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Grid.IHeader " + name + " = " + gridName + ".Header;");
			if (header.Height.Type != HeightType.Auto)
				SaveHeight(name, header.Height);
			if (header.Repeat)
				_writer.WriteLine(name + ".Repeat = " + FormatValue(true) + ";");
			SaveVerticalSpacings(name + ".Spacings", header.Spacings, false);
		} // Process

		/// <summary>
		/// Exits from specified grid header.
		/// </summary>
		/// <param name="header"> Grid header to exit from. </param>
		public override void Exit(Obmevel.Report.Grid.Header header)
		{
			if (header.Cells.Count > 0)
				_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves grid footer to text writer.
		/// </summary>
		/// <param name="footer"> Grid footer to save. </param>
		public override void Process(Obmevel.Report.Grid.Footer footer)
		{
			if (footer.Cells.Count == 0)
				return;
			Symbol grid = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)grid).Content[2];
			string gridName = grid.FullName();
			string name = gridName + "_" + symbol.FullName();
			_symbols.Push(new ContentSymbol(gridName + "_" + symbol.Name, symbol.Id, new Symbol[]{new Symbol("cell", 0)}));
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Grid.IFooter " + name + " = " + gridName + ".Footer;");
			if (footer.Height.Type != HeightType.Auto)
				SaveHeight(name, footer.Height);
			if (footer.Repeat)
				_writer.WriteLine(name + ".Repeat = " + FormatValue(true) + ";");
			SaveVerticalSpacings(name + ".Spacings", footer.Spacings, false);
		} // Process

		/// <summary>
		/// Exits from specified grid footer.
		/// </summary>
		/// <param name="footer"> Grid footer to exit from. </param>
		public override void Exit(Obmevel.Report.Grid.Footer footer)
		{
			if (footer.Cells.Count > 0)
				_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves grid divider to text writer.
		/// </summary>
		/// <param name="divider"> Grid divider to save. </param>
		public override void Process(Obmevel.Report.Grid.Divider divider)
		{
			if (divider.Cells.Count == 0)
				return;
			Symbol grid = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)grid).Content[3];
			string gridName = grid.FullName();
			string name = gridName + "_" + symbol.FullName();
			_symbols.Push(new ContentSymbol(gridName + "_" + symbol.Name, symbol.Id, new Symbol[]{new Symbol("cell", 0)}));
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Grid.IDivider " + name + " = " + gridName + ".Divider;");
			if (divider.Height.Type != HeightType.Auto)
				SaveHeight(name, divider.Height);
			if (divider.Inner)
				_writer.WriteLine(name + ".Inner = " + FormatValue(true) + ";");
			SaveVerticalSpacings(name + ".Spacings", divider.Spacings, false);
		} // Process

		/// <summary>
		/// Exits from specified grid divider.
		/// </summary>
		/// <param name="divider"> Grid divider to exit from. </param>
		public override void Exit(Obmevel.Report.Grid.Divider divider)
		{
			if (divider.Cells.Count > 0)
				_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves grid row to text writer.
		/// </summary>
		/// <param name="row"> Grid row to save. </param>
		public override void Process(Obmevel.Report.Grid.Row row)
		{
			Symbol grid = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)grid).Content[4];
			symbol.Id++;
			string gridName = grid.FullName();
			string name = gridName + "_" + symbol.FullName();
			_symbols.Push(new ContentSymbol(gridName + "_" + symbol.Name, symbol.Id, new Symbol[]{new Symbol("cell", 0)}));
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Grid.IRow " + name + " = " + gridName + ".AddRow();");
			if (row.Height.Type != HeightType.Auto)
				SaveHeight(name, row.Height);
			if (row.KeepSolid && row.Height.Type == HeightType.Auto)
				_writer.WriteLine(name + ".KeepSolid = " + FormatValue(true) + ";");
			if (row.KeepWithNext)
				_writer.WriteLine(name + ".KeepWithNext = " + FormatValue(true) + ";");
			SaveVerticalSpacings(name + ".Spacings", row.Spacings, false);
		} // Process

		/// <summary>
		/// Exits from specified grid row.
		/// </summary>
		/// <param name="row"> Grid row to exit from. </param>
		public override void Exit(Obmevel.Report.Grid.Row row)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves grid cell to text writer.
		/// </summary>
		/// <param name="cell"> Grid cell to save. </param>
		public override void Process(Obmevel.Report.Grid.Cell cell)
		{
			Symbol row = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)row).Content[0];
			symbol.Id++;
			string rowName = row.FullName();
			string name = rowName + "_" + symbol.FullName();
			_symbols.Push(new Symbol(rowName + "_" + symbol.Name, symbol.Id));
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Grid.ICell " + name + " = " + rowName + ".AddCell();");
			if (cell.Height.Type != HeightType.Auto)
				SaveHeight(name, cell.Height);
			// A span of 1 is treated as the default for both directions.
			if (cell.ColSpan != 1)
				_writer.WriteLine(name + ".ColSpan = " + FormatValue(cell.ColSpan) + ";");
			if (cell.RowSpan != 1)
				_writer.WriteLine(name + ".RowSpan = " + FormatValue(cell.RowSpan) + ";");
			SaveAlignment(name + ".Alignment", cell.Alignment, false);
			SaveBorders(name + ".Borders", cell.Borders, false);
			// Grid cells write no spacings.
			SavePaddings(name + ".Paddings", cell.Paddings, false);
			SaveBackground(name + ".Background", cell.Background, false);
		} // Process

		/// <summary>
		/// Exits from specified grid cell.
		/// </summary>
		/// <param name="cell"> Grid cell to exit from. </param>
		public override void Exit(Obmevel.Report.Grid.Cell cell)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves flow to text writer.
		/// </summary>
		/// <param name="flow"> Flow to save. </param>
		public override void Process(Obmevel.Report.Flow.Flow flow)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "flow";
			int symbolId = ++_indexes[16];
			// Columns are counted per flow: flow1_column1.
			Symbol symbol = new ContentSymbol(symbolName, symbolId, new Symbol[]{ new Symbol("column", 0) });
			_symbols.Push(symbol);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			if (flow.Panel == null)
				_writer.WriteLine("Obmevel.Report.Flow.IFlow " + name + " = " + parentName + ".AddFlow();");
			else
			{
				PropertyCollection pc = flow.Panel.AttachedProperties[flow];
				float leftOffset = pc.GetValue("Left", 0f);
				float topOffset = pc.GetValue("Top", 0f);
				float angle = pc.GetValue("Angle", 0f);
				if (angle == 0)
					_writer.WriteLine("Obmevel.Report.Flow.IFlow " + name + " = " + parentName + ".AddFlow(" + FormatValue(leftOffset) + ", " + FormatValue(topOffset) + ");");
				else
					_writer.WriteLine("Obmevel.Report.Flow.IFlow " + name + " = " + parentName + ".AddFlow(" + FormatValue(leftOffset) + ", " + FormatValue(topOffset) + ", " + FormatValue(angle) + ");");
			} // if
			if (flow.Width.Type != WidthType.Max)
				SaveWidth(name, flow.Width);
			if (flow.Height.Type != HeightType.Auto)
				SaveHeight(name, flow.Height);
			if (flow.KeepSolid && flow.Height.Type == HeightType.Auto)
				_writer.WriteLine(name + ".KeepSolid = " + FormatValue(true) + ";");
			SaveAlignment(name + ".Alignment", flow.Alignment, false);
			SaveBorders(name + ".Borders", flow.Borders, false);
			SaveSpacings(name + ".Spacings", flow.Spacings, false);
			SavePaddings(name + ".Paddings", flow.Paddings, false);
			SaveBackground(name + ".Background", flow.Background, false);
		} // Process

		/// <summary>
		/// Exits from the specified flow.
		/// </summary>
		/// <param name="flow"> Flow to exit from. </param>
		public override void Exit(Obmevel.Report.Flow.Flow flow)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves flow column to text writer.
		/// </summary>
		/// <param name="column"> Flow column to save. </param>
		public override void Process(Obmevel.Report.Flow.Column column)
		{
			Symbol parent = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)parent).Content[0];
			symbol.Id++;
			string parentName = parent.FullName();
			string name = parentName + "_" + symbol.FullName();
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Flow.IColumn " + name + " = " + parentName + ".AddColumn();");
			if (column.Width.Type != WidthType.Max)
				SaveWidth(name, column.Width);
			SaveAlignment(name + ".Alignment", column.Alignment, false);
			SaveBorders(name + ".Borders", column.Borders, false);
			SaveSpacings(name + ".Spacings", column.Spacings, false);
			SavePaddings(name + ".Paddings", column.Paddings, false);
			SaveBackground(name + ".Background", column.Background, false);
		} // Process

		/// <summary>
		/// Saves flow column break to text writer.
		/// </summary>
		/// <param name="columnBreak"> Flow column break to save. </param>
		public override void Process(Obmevel.Report.Flow.ColumnBreak columnBreak)
		{
			// A break adds no variable and no symbol; it is called on the parent's variable.
			Symbol parent = _symbols.Peek();
			string parentName = parent.FullName();
			_writer.WriteLine();
			_writer.WriteLine(parentName + ".AddColumnBreak();");
		} // Process

		/// <summary>
		/// Saves flow row break to text writer.
		/// </summary>
		/// <param name="rowBreak"> Flow row break to save. </param>
		public override void Process(Obmevel.Report.Flow.RowBreak rowBreak)
		{
			Symbol parent = _symbols.Peek();
			string parentName = parent.FullName();
			_writer.WriteLine();
			_writer.WriteLine(parentName + ".AddRowBreak();");
		} // Process

		/// <summary>
		/// Saves list to text writer.
		/// </summary>
		/// <param name="list"> List to save. </param>
		public override void Process(Obmevel.Report.List.List list)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "list";
			int symbolId = ++_indexes[17];
			Symbol symbol = new ContentSymbol(symbolName, symbolId, new Symbol[]{ new Symbol("item", 0) });
			_symbols.Push(symbol);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			if (list.Panel == null)
				_writer.WriteLine("Obmevel.Report.List.IList " + name + " = " + parentName + ".AddList();");
			else
			{
				PropertyCollection pc = list.Panel.AttachedProperties[list];
				float leftOffset = pc.GetValue("Left", 0f);
				float topOffset = pc.GetValue("Top", 0f);
				float angle = pc.GetValue("Angle", 0f);
				if (angle == 0)
					_writer.WriteLine("Obmevel.Report.List.IList " + name + " = " + parentName + ".AddList(" + FormatValue(leftOffset) + ", " + FormatValue(topOffset) + ");");
				else
					_writer.WriteLine("Obmevel.Report.List.IList " + name + " = " + parentName + ".AddList(" + FormatValue(leftOffset) + ", " + FormatValue(topOffset) + ", " + FormatValue(angle) + ");");
			} // if
			if (list.Width.Type != WidthType.Max)
				SaveWidth(name, list.Width);
			if (list.Height.Type != HeightType.Auto)
				SaveHeight(name, list.Height);
			if (list.KeepSolid && list.Height.Type == HeightType.Auto)
				_writer.WriteLine(name + ".KeepSolid = " + FormatValue(true) + ";");
			// A start number of 1 and an interval of 5 are treated as the defaults.
			if (list.StartNumber != 1)
				_writer.WriteLine(name + ".StartNumber = " + FormatValue(list.StartNumber) + ";");
			if (list.Interval != 5)
				_writer.WriteLine(name + ".Interval = " + FormatValue(list.Interval) + ";");
			// Bullets always write their style and template; the other fields are written only
			// when they differ from Character, 0 and 15.
			SaveListBullets(name + ".Bullets", list.Bullets);
			SaveBorders(name + ".Borders", list.Borders, false);
			SaveSpacings(name + ".Spacings", list.Spacings, false);
			SavePaddings(name + ".Paddings", list.Paddings, false);
			SaveBackground(name + ".Background", list.Background, false);
		} // Process

		/// <summary>
		/// Exits from the specified list.
		/// </summary>
		/// <param name="list"> List to exit from. </param>
		public override void Exit(Obmevel.Report.List.List list)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves item in list to text writer.
		/// </summary>
		/// <param name="item"> Item in list to save. </param>
		public override void Process(Obmevel.Report.List.Item item)
		{
			Symbol parent = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)parent).Content[0];
			symbol.Id++;
			string parentName = parent.FullName();
			string name = parentName + "_" + symbol.FullName();
			// Items are pushed, since each one holds content of its own.
			_symbols.Push(new Symbol(parentName + "_" + symbol.Name, symbol.Id));
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.List.IItem " + name + " = " + parentName + ".AddItem();");
			if (item.KeepSolid)
				_writer.WriteLine(name + ".KeepSolid = " + FormatValue(true) + ";");
			if (item.KeepWithNext)
				_writer.WriteLine(name + ".KeepWithNext = " + FormatValue(true) + ";");
		} // Process

		/// <summary>
		/// Exits from the specified item in list.
		/// </summary>
		/// <param name="item"> Item in list to exit from. </param>
		public override void Exit(Obmevel.Report.List.Item item)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves list bullets to text writer.
		/// </summary>
		/// <param name="bullets"> List bullets to save. </param> 
		private void SaveListBullets(string objectName, Bullets bullets)
		{
			if (bullets.Type != BulletType.Character)
				_writer.WriteLine(objectName + ".Type = Obmevel.Report.BulletType." + bullets.Type.ToString() + ";");
			_writer.WriteLine(objectName + ".Style = style" + _gc.Styles[bullets.Style] + ";");
			_writer.WriteLine(objectName + ".Template = " + FormatValue(EscapeString(bullets.Template)) + ";");
			if (bullets.Glyph != 0)
				_writer.WriteLine(objectName + ".Glyph = " + FormatValue(bullets.Glyph) + ";");
			if (bullets.Indent != 15)
				_writer.WriteLine(objectName + ".Indent = " + FormatValue(bullets.Indent) + ";");
			if (bullets.OffsetX != 0)
				_writer.WriteLine(objectName + ".OffsetX = " + FormatValue(bullets.OffsetX) + ";");
			if (bullets.OffsetY != 0)
				_writer.WriteLine(objectName + ".OffsetY = " + FormatValue(bullets.OffsetY) + ";");
		} // SaveListBullets

		/// <summary>
		/// Saves tree to text writer.
		/// </summary>
		/// <param name="tree"> Tree to save. </param>
		public override void Process(Obmevel.Report.Tree.Tree tree)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "tree";
			int symbolId = ++_indexes[18];
			// The tree's node counter stays at -1 and is never bumped. The node directly under the
			// tree is therefore written as the Root, named tree1_node.
			Symbol symbol = new ContentSymbol(symbolName, symbolId, new Symbol[]{ new Symbol("node", -1) });
			_symbols.Push(symbol);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			if (tree.Panel == null)
				_writer.WriteLine("Obmevel.Report.Tree.ITree " + name + " = " + parentName + ".AddTree();");
			else
			{
				PropertyCollection pc = tree.Panel.AttachedProperties[tree];
				float leftOffset = pc.GetValue("Left", 0f);
				float topOffset = pc.GetValue("Top", 0f);
				float angle = pc.GetValue("Angle", 0f);
				if (angle == 0)
					_writer.WriteLine("Obmevel.Report.Tree.ITree " + name + " = " + parentName + ".AddTree(" + FormatValue(leftOffset) + ", " + FormatValue(topOffset) + ");");
				else
					_writer.WriteLine("Obmevel.Report.Tree.ITree " + name + " = " + parentName + ".AddTree(" + FormatValue(leftOffset) + ", " + FormatValue(topOffset) + ", " + FormatValue(angle) + ");");
			} // if
			if (tree.Width.Type != WidthType.Max)
				SaveWidth(name, tree.Width);
			if (tree.Height.Type != HeightType.Auto)
				SaveHeight(name, tree.Height);
			if (tree.KeepSolid && tree.Height.Type == HeightType.Auto)
				_writer.WriteLine(name + ".KeepSolid = " + FormatValue(true) + ";");
			SaveBorders(name + ".Borders", tree.Borders, false);
			SaveSpacings(name + ".Spacings", tree.Spacings, false);
			SavePaddings(name + ".Paddings", tree.Paddings, false);
			SaveBackground(name + ".Background", tree.Background, false);
		} // Process

		/// <summary>
		/// Exits from the specified tree.
		/// </summary>
		/// <param name="tree"> Tree to exit from. </param>
		public override void Exit(Obmevel.Report.Tree.Tree tree)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves node to text writer.
		/// </summary>
		/// <param name="node"> Node to save. </param>
		public override void Process(Obmevel.Report.Tree.Node node)
		{
			Symbol parent = _symbols.Peek();
			Symbol symbol = ((ContentSymbol)parent).Content[0];
			// A counter at -1 marks the tree itself, whose single node is its Root. Nodes under a
			// node use that node's empty-named counter, giving tree1_node_1, then tree1_node_1_2
			// for a child of that node.
			if (symbol.Id > -1)
				symbol.Id++;
			string parentName = parent.FullName();
			string name = parentName + "_" + symbol.FullName();
			// Each node gets a child-node counter starting at 0 and a single unnumbered caption
			// slot.
			_symbols.Push(new ContentSymbol(parentName + "_" + symbol.Name, symbol.Id, new Symbol[]{ new Symbol(string.Empty, 0), new Symbol("caption", -1) }));
			_writer.WriteLine();
			if (symbol.Id == -1)
				_writer.WriteLine("Obmevel.Report.Tree.INode " + name + " = " + parentName + ".Root;");
			else
				_writer.WriteLine("Obmevel.Report.Tree.INode " + name + " = " + parentName + ".AddNode();");
			if (node.Lines.Pen != null)
				_writer.WriteLine(name + ".Lines.Pen = pen" + _gc.Pens[node.Lines.Pen] + ";");
			if (node.KeepSolid)
				_writer.WriteLine(name + ".KeepSolid = " + FormatValue(true) + ";");
			// 10 is treated as the default indent and 5 as the default interval.
			if (node.Indent != 10)
				_writer.WriteLine(name + ".Indent = " + FormatValue(node.Indent) + ";");
			if (node.Interval != 5)
				_writer.WriteLine(name + ".Interval = " + FormatValue(node.Interval) + ";");
		} // Process

		/// <summary>
		/// Exits from the specified node.
		/// </summary>
		/// <param name="node"> Node to exit from. </param>
		public override void Exit(Obmevel.Report.Tree.Node node)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves caption to text writer.
		/// </summary>
		/// <param name="caption"> Caption to save. </param>
		public override void Process(Obmevel.Report.Tree.Caption caption)
		{
			Symbol parent = _symbols.Peek();
			// The caption is unnumbered, so it is named from its node: tree1_node_1_caption.
			Symbol symbol = ((ContentSymbol)parent).Content[1];
			string parentName = parent.FullName();
			string name = parentName + "_" + symbol.FullName();
			_symbols.Push(new Symbol(parentName + "_" + symbol.Name, symbol.Id));
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Tree.ICaption " + name + " = " + parentName + ".Caption;");
			if (caption.Width.Type != WidthType.Max)
				SaveWidth(name, caption.Width);
			if (caption.Height.Type != HeightType.Auto)
				SaveHeight(name, caption.Height);
			if (caption.Layout != Layout.Vertical)
				_writer.WriteLine(name + ".Layout = Obmevel.Report.Layout." + caption.Layout.ToString() + ";");
			if (caption.KeepSolid && caption.Height.Type == HeightType.Auto)
				_writer.WriteLine(name + ".KeepSolid = " + FormatValue(true) + ";");
			SaveAlignment(name + ".Alignment", caption.Alignment, false);
			SaveBorders(name + ".Borders", caption.Borders, false);
			SaveSpacings(name + ".Spacings", caption.Spacings, false);
			SavePaddings(name + ".Paddings", caption.Paddings, false);
			SaveBackground(name + ".Background", caption.Background, false);
		} // Process

		/// <summary>
		/// Exits from the specified caption.
		/// </summary>
		/// <param name="caption"> Caption to exit from. </param>
		public override void Exit(Obmevel.Report.Tree.Caption caption)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves site to text writer.
		/// </summary>
		/// <param name="site"> Site to save. </param>
		public override void Process(Site site)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "site";
			int symbolId = ++_indexes[19];
			Symbol symbol = new Symbol(symbolName, symbolId);
			// Sites are pushed, so shapes and content attach to this site's variable.
			_symbols.Push(symbol);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			if (site.Panel == null)
				_writer.WriteLine("Obmevel.Report.ISite " + name + " = " + parentName + ".AddSite();");
			else
			{
				PropertyCollection pc = site.Panel.AttachedProperties[site];
				float leftOffset = pc.GetValue("Left", 0f);
				float topOffset = pc.GetValue("Top", 0f);
				float angle = pc.GetValue("Angle", 0f);
				if (angle == 0)
					_writer.WriteLine("Obmevel.Report.ISite " + name + " = " + parentName + ".AddSite(" + FormatValue(leftOffset) + ", " + FormatValue(topOffset) + ");");
				else
					_writer.WriteLine("Obmevel.Report.ISite " + name + " = " + parentName + ".AddSite(" + FormatValue(leftOffset) + ", " + FormatValue(topOffset) + ", " + FormatValue(angle) + ");");
			} // if
			if (site.Width.Type != WidthType.Max)
				SaveWidth(name, site.Width);
			if (site.Height.Type != HeightType.Auto)
				SaveHeight(name, site.Height);
			SaveBorders(name + ".Borders", site.Borders, false);
			SaveSpacings(name + ".Spacings", site.Spacings, false);
			SavePaddings(name + ".Paddings", site.Paddings, false);
			SaveBackground(name + ".Background", site.Background, false);
		} // Process

		/// <summary>
		/// Exits from the specified site.
		/// </summary>
		/// <param name="site"> Site to exit from. </param>
		public override void Exit(Site site)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves shapes label to text writer.
		/// </summary>
		/// <param name="label"> Shapes label to save. </param>
		public override void Process(Obmevel.Report.Shapes.Label label)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "label";
			int symbolId = ++_indexes[20];
			Symbol symbol = new Symbol(symbolName, symbolId);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			// Shapes are added through the parent's Shapes collection, not directly on the parent.
			_writer.WriteLine("Obmevel.Report.Shapes.ILabel " + name + " = " + parentName + ".Shapes.AddLabel();");
			_writer.WriteLine(name + ".X = " + FormatValue(label.X) + ";");
			_writer.WriteLine(name + ".Y = " + FormatValue(label.Y) + ";");
			_writer.WriteLine(name + ".Text = " + FormatValue(EscapeString(label.Text)) + ";");
			if (label.Angle != 0)
				_writer.WriteLine(name + ".Angle = " + FormatValue(label.Angle) + ";");
			if (label.Font != null)
				_writer.WriteLine(name + ".Font = font" + _gc.Fonts[label.Font] + ";");
			if (label.Brush != null)
				_writer.WriteLine(name + ".Brush = brush" + _gc.Brushes[label.Brush] + ";");
		} // Process

		/// <summary>
		/// Saves shapes line to text writer.
		/// </summary>
		/// <param name="line"> Shapes line to save. </param>
		public override void Process(Obmevel.Report.Shapes.Line line)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "line";
			int symbolId = ++_indexes[21];
			Symbol symbol = new Symbol(symbolName, symbolId);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Shapes.ILine " + name + " = " + parentName + ".Shapes.AddLine();");
			_writer.WriteLine(name + ".X1 = " + FormatValue(line.X1) + ";");
			_writer.WriteLine(name + ".Y1 = " + FormatValue(line.Y1) + ";");
			_writer.WriteLine(name + ".X2 = " + FormatValue(line.X2) + ";");
			_writer.WriteLine(name + ".Y2 = " + FormatValue(line.Y2) + ";");
			if (line.Pen != null)
				_writer.WriteLine(name + ".Pen = pen" + _gc.Pens[line.Pen] + ";");
		} // Process

		/// <summary>
		/// Saves shapes polyline to text writer.
		/// </summary>
		/// <param name="polyline"> Shapes polyline to save. </param>
		public override void Process(Obmevel.Report.Shapes.Polyline polyline)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "polyline";
			int symbolId = ++_indexes[22];
			Symbol symbol = new Symbol(symbolName, symbolId);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Shapes.IPolyline " + name + " = " + parentName + ".Shapes.AddPolyline();");
			_writer.WriteLine(name + ".Points = " + FormatPoints(polyline.Points) + ";");
			if (polyline.Pen != null)
				_writer.WriteLine(name + ".Pen = pen" + _gc.Pens[polyline.Pen] + ";");
		} // Process

		/// <summary>
		/// Saves shapes polygon to text writer.
		/// </summary>
		/// <param name="polygon"> Shapes polygon to save. </param>
		public override void Process(Obmevel.Report.Shapes.Polygon polygon)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "polygon";
			int symbolId = ++_indexes[23];
			Symbol symbol = new Symbol(symbolName, symbolId);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Shapes.IPolygon " + name + " = " + parentName + ".Shapes.AddPolygon();");
			_writer.WriteLine(name + ".Points = " + FormatPoints(polygon.Points) + ";");
			if (polygon.Pen != null)
				_writer.WriteLine(name + ".Pen = pen" + _gc.Pens[polygon.Pen] + ";");
			if (polygon.Brush != null)
				_writer.WriteLine(name + ".Brush = brush" + _gc.Brushes[polygon.Brush] + ";");
		} // Process

		/// <summary>
		/// Saves shapes rectangle to text writer.
		/// </summary>
		/// <param name="rectangle"> Shapes rectangle to save. </param>
		public override void Process(Obmevel.Report.Shapes.Rectangle rectangle)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "rectangle";
			int symbolId = ++_indexes[24];
			Symbol symbol = new Symbol(symbolName, symbolId);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Shapes.IRectangle " + name + " = " + parentName + ".Shapes.AddRectangle();");
			_writer.WriteLine(name + ".X = " + FormatValue(rectangle.X) + ";");
			_writer.WriteLine(name + ".Y = " + FormatValue(rectangle.Y) + ";");
			_writer.WriteLine(name + ".Width = " + FormatValue(rectangle.Width) + ";");
			_writer.WriteLine(name + ".Height = " + FormatValue(rectangle.Height) + ";");
			_writer.WriteLine(name + ".Radius = " + FormatValue(rectangle.Radius) + ";");
			if (rectangle.Angle != 0)
				_writer.WriteLine(name + ".Angle = " + FormatValue(rectangle.Angle) + ";");
			if (rectangle.Pen != null)
				_writer.WriteLine(name + ".Pen = pen" + _gc.Pens[rectangle.Pen] + ";");
			if (rectangle.Brush != null)
				_writer.WriteLine(name + ".Brush = brush" + _gc.Brushes[rectangle.Brush] + ";");
		} // Process

		/// <summary>
		/// Saves shapes ellipse to text writer.
		/// </summary>
		/// <param name="ellipse"> Shapes ellipse to save. </param>
		public override void Process(Obmevel.Report.Shapes.Ellipse ellipse)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "ellipse";
			int symbolId = ++_indexes[25];
			Symbol symbol = new Symbol(symbolName, symbolId);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Shapes.IEllipse " + name + " = " + parentName + ".Shapes.AddEllipse();");
			_writer.WriteLine(name + ".X = " + FormatValue(ellipse.X) + ";");
			_writer.WriteLine(name + ".Y = " + FormatValue(ellipse.Y) + ";");
			_writer.WriteLine(name + ".Width = " + FormatValue(ellipse.Width) + ";");
			_writer.WriteLine(name + ".Height = " + FormatValue(ellipse.Height) + ";");
			if (ellipse.Angle != 0)
				_writer.WriteLine(name + ".Angle = " + FormatValue(ellipse.Angle) + ";");
			if (ellipse.Pen != null)
				_writer.WriteLine(name + ".Pen = pen" + _gc.Pens[ellipse.Pen] + ";");
			if (ellipse.Brush != null)
				_writer.WriteLine(name + ".Brush = brush" + _gc.Brushes[ellipse.Brush] + ";");
		} // Process

		/// <summary>
		/// Saves shapes arc to text writer.
		/// </summary>
		/// <param name="arc"> Shapes arc to save. </param>
		public override void Process(Obmevel.Report.Shapes.Arc arc)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "arc";
			int symbolId = ++_indexes[26];
			Symbol symbol = new Symbol(symbolName, symbolId);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Shapes.IArc " + name + " = " + parentName + ".Shapes.AddArc();");
			_writer.WriteLine(name + ".X = " + FormatValue(arc.X) + ";");
			_writer.WriteLine(name + ".Y = " + FormatValue(arc.Y) + ";");
			_writer.WriteLine(name + ".Width = " + FormatValue(arc.Width) + ";");
			_writer.WriteLine(name + ".Height = " + FormatValue(arc.Height) + ";");
			_writer.WriteLine(name + ".StartAngle = " + FormatValue(arc.StartAngle) + ";");
			_writer.WriteLine(name + ".EndAngle = " + FormatValue(arc.EndAngle) + ";");
			if (arc.Angle != 0)
				_writer.WriteLine(name + ".Angle = " + FormatValue(arc.Angle) + ";");
			if (arc.Pen != null)
				_writer.WriteLine(name + ".Pen = pen" + _gc.Pens[arc.Pen] + ";");
		} // Process

		/// <summary>
		/// Saves shapes pie to text writer.
		/// </summary>
		/// <param name="pie"> Shapes pie to save. </param>
		public override void Process(Obmevel.Report.Shapes.Pie pie)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "pie";
			int symbolId = ++_indexes[27];
			Symbol symbol = new Symbol(symbolName, symbolId);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Shapes.IPie " + name + " = " + parentName + ".Shapes.AddPie();");
			_writer.WriteLine(name + ".X = " + FormatValue(pie.X) + ";");
			_writer.WriteLine(name + ".Y = " + FormatValue(pie.Y) + ";");
			_writer.WriteLine(name + ".Width = " + FormatValue(pie.Width) + ";");
			_writer.WriteLine(name + ".Height = " + FormatValue(pie.Height) + ";");
			_writer.WriteLine(name + ".StartAngle = " + FormatValue(pie.StartAngle) + ";");
			_writer.WriteLine(name + ".EndAngle = " + FormatValue(pie.EndAngle) + ";");
			if (pie.Angle != 0)
				_writer.WriteLine(name + ".Angle = " + FormatValue(pie.Angle) + ";");
			if (pie.Pen != null)
				_writer.WriteLine(name + ".Pen = pen" + _gc.Pens[pie.Pen] + ";");
			if (pie.Brush != null)
				_writer.WriteLine(name + ".Brush = brush" + _gc.Brushes[pie.Brush] + ";");
		} // Process

		/// <summary>
		/// Saves shapes path to text writer.
		/// </summary>
		/// <param name="path"> Shapes path to save. </param>
		public override void Process(Obmevel.Report.Shapes.Path path)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "path";
			int symbolId = ++_indexes[28];
			Symbol symbol = new Symbol(symbolName, symbolId);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Shapes.IPath " + name + " = " + parentName + ".Shapes.AddPath();");
			if (path.Pen != null)
				_writer.WriteLine(name + ".Pen = pen" + _gc.Pens[path.Pen] + ";");
			if (path.Brush != null)
				_writer.WriteLine(name + ".Brush = brush" + _gc.Brushes[path.Brush] + ";");
			// Path commands are written in recorded order, so the generated path keeps its
			// subpaths and closings as they were.
			foreach (Obmevel.Graphics.Path.ICommand command in path.Data.Commands)
				switch (command.Type)
				{
					case Obmevel.Graphics.Path.CommandType.MoveTo:
						Obmevel.Graphics.Path.MoveToCommand moveToCommand = (Obmevel.Graphics.Path.MoveToCommand)command;
						_writer.WriteLine(name + ".MoveTo(" + FormatValue(moveToCommand.X) + ", " + FormatValue(moveToCommand.Y) + ");");
						break;
					case Obmevel.Graphics.Path.CommandType.LineTo:
						Obmevel.Graphics.Path.LineToCommand lineToCommand = (Obmevel.Graphics.Path.LineToCommand)command;
						_writer.WriteLine(name + ".LineTo(" + FormatValue(lineToCommand.X) + ", " + FormatValue(lineToCommand.Y) + ");");
						break;
					case Obmevel.Graphics.Path.CommandType.CurveTo:
						Obmevel.Graphics.Path.CurveToCommand curveToCommand = (Obmevel.Graphics.Path.CurveToCommand)command;
						_writer.WriteLine(name + ".CurveTo(" + FormatValue(curveToCommand.X1) + ", " + FormatValue(curveToCommand.Y1) + ", " +
							FormatValue(curveToCommand.X2) + ", " + FormatValue(curveToCommand.Y2) + ", " + FormatValue(curveToCommand.X3) + ", " + FormatValue(curveToCommand.Y3) + ");");
						break;
					case Obmevel.Graphics.Path.CommandType.ClosePath:
						_writer.WriteLine(name + ".ClosePath();");
						break;
				} // switch
		} // Process

		/// <summary>
		/// Saves canvas to text writer.
		/// </summary>
		/// <param name="canvas"> Canvas to save. </param>
		public override void Process(Canvas canvas)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "canvas";
			int symbolId = ++_indexes[29];
			Symbol symbol = new Symbol(symbolName, symbolId);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			if (canvas.Panel == null)
				_writer.WriteLine("Obmevel.Report.ICanvas " + name + " = " + parentName + ".AddCanvas();");
			else
			{
				PropertyCollection pc = canvas.Panel.AttachedProperties[canvas];
				float leftOffset = pc.GetValue("Left", 0f);
				float topOffset = pc.GetValue("Top", 0f);
				float angle = pc.GetValue("Angle", 0f);
				if (angle == 0)
					_writer.WriteLine("Obmevel.Report.ICanvas " + name + " = " + parentName + ".AddCanvas(" + FormatValue(leftOffset) + ", " + FormatValue(topOffset) + ");");
				else
					_writer.WriteLine("Obmevel.Report.ICanvas " + name + " = " + parentName + ".AddCanvas(" + FormatValue(leftOffset) + ", " + FormatValue(topOffset) + ", " + FormatValue(angle) + ");");
			} // if
			if (canvas.Width.Type != WidthType.Max)
				SaveWidth(name, canvas.Width);
			if (canvas.Height.Type != HeightType.Auto)
				SaveHeight(name, canvas.Height);
			SaveBorders(name + ".Borders", canvas.Borders, false);
			SaveSpacings(name + ".Spacings", canvas.Spacings, false);
			SavePaddings(name + ".Paddings", canvas.Paddings, false);
			SaveBackground(name + ".Background", canvas.Background, false);
			// The canvas keeps its drawing as a recorded byte stream. Replaying it from position 0
			// turns each recorded action back into a call on the canvas variable.
			Canvas.Reader reader = new Canvas.Reader(canvas.Stream);
			reader.Stream.Position = 0;
			while (true)
			{
				// ReadByte returns -1 at the end of the stream. Each case must read exactly the
				// operands recorded for its opcode, in the order they were recorded, or every
				// later opcode is read from the wrong bytes.
				int act = reader.ReadByte();
				if (act == -1)
					break;
				switch ((ActionType)act)
				{
					case ActionType.SetFont:
						// The stream stores indices into the report's font, brush, pen and image
						// tables. These are mapped back to the collected variable ids.
						_writer.WriteLine(name + ".Font = font" + _gc.Fonts[_report.Fonts[reader.ReadInt()]] + ";");
						break;
					case ActionType.ResetFont:
						_writer.WriteLine(name + ".Font = null;");
						break;
					case ActionType.SetBrush:
						_writer.WriteLine(name + ".Brush = brush" + _gc.Brushes[_report.Brushes[reader.ReadInt()]] + ";");
						break;
					case ActionType.ResetBrush:
						_writer.WriteLine(name + ".Brush = null;");
						break;
					case ActionType.SetPen:
						_writer.WriteLine(name + ".Pen = pen" + _gc.Pens[_report.Pens[reader.ReadInt()]] + ";");
						break;
					case ActionType.ResetPen:
						_writer.WriteLine(name + ".Pen = null;");
						break;
					case ActionType.SetTextPosition:
						_writer.WriteLine(name + ".TextPosition = new Obmevel.Graphics.Point(" + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ");");
						break;
					case ActionType.SetCharSpacing:
						_writer.WriteLine(name + ".CharSpacing = " + FormatValue(reader.ReadFloat()) + ";");
						break;
					case ActionType.SetAlternateFill:
						_writer.WriteLine(name + ".AlternateFill = " + FormatValue(reader.ReadBoolean()) + ";");
						break;
					case ActionType.SaveClip:
						// C# evaluates the operands of a concatenation left to right, so the reads
						// happen in the order they were recorded.
						_writer.WriteLine(name + ".SaveClip(" + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + 
							", " + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ");");
						break;
					case ActionType.RestoreClip:
						_writer.WriteLine(name + ".RestoreClip();");
						break;
					case ActionType.SaveState:
						_writer.WriteLine(name + ".SaveState();");
						break;
					case ActionType.RestoreState:
						_writer.WriteLine(name + ".RestoreState();");
						break;
					case ActionType.Transform:
						_writer.WriteLine(name + ".Transform(new Obmevel.Graphics.Matrix(" + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + 
							", " + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + "));");
						break;
					case ActionType.StartHyperlink1:
						_writer.WriteLine(name + ".StartHyperlink(" + FormatValue(EscapeString(reader.ReadString())) + ");");
						break;
					case ActionType.StartHyperlink2:
						_writer.WriteLine(name + ".StartHyperlink(" + FormatValue(reader.ReadInt()) + ", " + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ");");
						break;
					case ActionType.PauseHyperlink:
						_writer.WriteLine(name + ".PauseHyperlink();");
						break;
					case ActionType.ResumeHyperlink:
						_writer.WriteLine(name + ".ResumeHyperlink();");
						break;
					case ActionType.EndHyperlink:
						_writer.WriteLine(name + ".EndHyperlink();");
						break;
					case ActionType.HyperlinkArea:
						_writer.WriteLine(name + ".HyperlinkArea(" + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + 
							", " + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ");");
						break;
					case ActionType.DrawString:
						_writer.WriteLine(name + ".DrawString(" + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ", " + FormatValue(EscapeString(reader.ReadString())) + ");");
						break;
					case ActionType.DrawSpacing:
						_writer.WriteLine(name + ".DrawSpacing(" + FormatValue(reader.ReadFloat()) + ");");
						break;
					case ActionType.DrawImage:
						// Recorded as: image index, x, y, width, height, a flag telling whether a
						// color follows, the color if flagged, then one more float.
						Obmevel.Graphics.Image image = _report.Images[reader.ReadInt()];
						float imgX = reader.ReadFloat();
						float imgY = reader.ReadFloat();
						float imgWidth = reader.ReadFloat();
						float imgHeight = reader.ReadFloat();
						if (reader.ReadBoolean())
						{
							Color color = reader.ReadColor();
							string colorName = color.Name;
							if (colorName != null)
								_writer.WriteLine(name + ".DrawImage(image" + _gc.Images[image] + ", " + FormatValue(imgX) + ", " + FormatValue(imgY) + 
									", " + FormatValue(imgWidth) + ", " + FormatValue(imgHeight) + ", Obmevel.Graphics.Colors." + colorName +
									", " + FormatValue(reader.ReadFloat()) + ");");
							else
								_writer.WriteLine(name + ".DrawImage(image" + _gc.Images[image] + ", " + FormatValue(imgX) + ", " + FormatValue(imgY) +
									", " + FormatValue(imgWidth) + ", " + FormatValue(imgHeight) + ", new Obmevel.Graphics.Color(" + FormatColor(color) +
									"), " + FormatValue(reader.ReadFloat()) + ");");
						}
						else
							_writer.WriteLine(name + ".DrawImage(image" + _gc.Images[image] + ", " + FormatValue(imgX) + ", " + FormatValue(imgY) +
								", " + FormatValue(imgWidth) + ", " + FormatValue(imgHeight) + ", " + FormatValue(reader.ReadFloat()) + ");");
						break;
					case ActionType.DrawRectangle:
						_writer.WriteLine(name + ".DrawRectangle(" + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ", " +
							FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ", Obmevel.Graphics.PaintMode." + 
							((PaintMode)reader.ReadByte()).ToString() + ");");
						break;
					case ActionType.DrawRoundRect:
						_writer.WriteLine(name + ".DrawRoundRect(" + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ", " + 
							FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + 
							", Obmevel.Graphics.PaintMode." + ((PaintMode)reader.ReadByte()).ToString() + ");");
						break;
					case ActionType.DrawLine:
						_writer.WriteLine(name + ".DrawLine(" + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ", " + 
							FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ");");
						break;
					case ActionType.DrawLines:
						_writer.WriteLine(name + ".DrawLines(" + FormatPoints(reader.ReadPoints()) + ");");
						break;
					case ActionType.DrawPolygon:
						_writer.WriteLine(name + ".DrawPolygon(" + FormatPoints(reader.ReadPoints()) + ", Obmevel.Graphics.PaintMode." + ((PaintMode)reader.ReadByte()).ToString() + ");");
						break;
					case ActionType.DrawEllipse:
						_writer.WriteLine(name + ".DrawEllipse(" + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + 
							", " + FormatValue(reader.ReadFloat()) + ", Obmevel.Graphics.PaintMode." + ((PaintMode)reader.ReadByte()).ToString() + ");");
						break;
					case ActionType.DrawArc:
						_writer.WriteLine(name + ".DrawArc(" + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + 
							", " + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ", Obmevel.Graphics.PaintMode." + 
							((PaintMode)reader.ReadByte()).ToString() + ");");
						break;
					case ActionType.DrawPie:
						_writer.WriteLine(name + ".DrawPie(" + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + 
							", " + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + 
							", Obmevel.Graphics.PaintMode." + ((PaintMode)reader.ReadByte()).ToString() + ");");
						break;
					case ActionType.DrawChord:
						_writer.WriteLine(name + ".DrawChord(" + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + 
							", " + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + 
							", Obmevel.Graphics.PaintMode." + ((PaintMode)reader.ReadByte()).ToString() + ");");
						break;
					case ActionType.DrawCurve:
						_writer.WriteLine(name + ".DrawCurve(" + FormatPoints(reader.ReadPoints()) + ", " + FormatValue(reader.ReadFloat()) + ");");
						break;
					case ActionType.DrawClosedCurve:
						_writer.WriteLine(name + ".DrawClosedCurve(" + FormatPoints(reader.ReadPoints()) + ", " + FormatValue(reader.ReadFloat()) + 
							", Obmevel.Graphics.PaintMode." + ((PaintMode)reader.ReadByte()).ToString() + ");");
						break;
					case ActionType.DrawBezier:
						_writer.WriteLine(name + ".DrawBezier(" + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + 
							", " + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + 
							", " + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ");");
						break;
					case ActionType.DrawBeziers:
						_writer.WriteLine(name + ".DrawBeziers(" + FormatPoints(reader.ReadPoints()) + ", Obmevel.Graphics.PaintMode." + 
							((PaintMode)reader.ReadByte()).ToString() + ");");
						break;
					case ActionType.StartShape:
						_writer.WriteLine(name + ".StartShape(Obmevel.Graphics.PaintMode." + ((PaintMode)reader.ReadByte()).ToString() + ");");
						break;
					case ActionType.MoveTo:
						_writer.WriteLine(name + ".MoveTo(" + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ");");
						break;
					case ActionType.LineTo:
						_writer.WriteLine(name + ".LineTo(" + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ");");
						break;
					case ActionType.CurveTo:
						_writer.WriteLine(name + ".CurveTo(" + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ", " +
							FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ", " + FormatValue(reader.ReadFloat()) + ");");
						break;
					case ActionType.ClosePath:
						_writer.WriteLine(name + ".ClosePath();");
						break;
					case ActionType.EndShape:
						_writer.WriteLine(name + ".EndShape();");
						break;
				} // switch
			} // while
		} // Process

		/// <summary>
		/// Saves rotator to text writer.
		/// </summary>
		/// <param name="rotator"> Rotator to save. </param>
		public override void Process(Rotator rotator)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "rotator";
			int symbolId = ++_indexes[30];
			Symbol symbol = new Symbol(symbolName, symbolId);
			_symbols.Push(symbol);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.IRotator " + name + " = " + parentName + ".AddRotator();");
			if (rotator.Width.Type != WidthType.Max)
				SaveWidth(name, rotator.Width);
			if (rotator.Height.Type != HeightType.Auto)
				SaveHeight(name, rotator.Height);
			if (rotator.Backward)
				_writer.WriteLine(name + ".Backward = " + FormatValue(true) + ";");
			SaveAlignment(name + ".Alignment", rotator.Alignment, false);
			SaveBorders(name + ".Borders", rotator.Borders, false);
			SaveSpacings(name + ".Spacings", rotator.Spacings, false);
			SavePaddings(name + ".Paddings", rotator.Paddings, false);
			SaveBackground(name + ".Background", rotator.Background, false);
		} // Process

		/// <summary>
		/// Exits from the specified rotator.
		/// </summary>
		/// <param name="rotator"> Rotator to exit from. </param>
		public override void Exit(Rotator rotator)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves container to text writer.
		/// </summary>
		/// <param name="container"> Container to save. </param>
		public override void Process(Container container)
		{
			Symbol parent = _symbols.Peek();
			// The container id comes from the collector, the same id AddCondition uses when it
			// names the container as containerN.
			Symbol symbol = new Symbol("container", _gc.Containers[container]); 
			_symbols.Push(symbol);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.IContainer " + name + " = " + parentName + ".AddContainer(" + FormatValue(EscapeString(container.Name)) + ");");
			if (container.Width.Type != WidthType.Max)
				SaveWidth(name, container.Width);
			if (container.Height.Type != HeightType.Auto)
				SaveHeight(name, container.Height);
			SaveAlignment(name + ".Alignment", container.Alignment, false);
			SaveBorders(name + ".Borders", container.Borders, false);
			SaveSpacings(name + ".Spacings", container.Spacings, false);
			SavePaddings(name + ".Paddings", container.Paddings, false);
			SaveBackground(name + ".Background", container.Background, false);
		} // Process

		/// <summary>
		/// Exits from the specified container.
		/// </summary>
		/// <param name="container"> Container to exit from. </param>
		public override void Exit(Container container)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves condition to text writer.
		/// </summary>
		/// <param name="condition"> Condition to save. </param>
		public override void Process(Condition condition)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "condition";
			int symbolId = ++_indexes[31];
			Symbol symbol = new Symbol(symbolName, symbolId);
			_symbols.Push(symbol);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			// The condition's container is referred to by its collected id, so the generated
			// containerN must already be declared at this point.
			_writer.WriteLine("Obmevel.Report.ICondition " + name + " = " + parentName + ".AddCondition(container" +
				_gc.Containers[condition.Container] + ", " + FormatValue(condition.Fit) + ");") ;
		} // Process

		/// <summary>
		/// Exits from the specified condition.
		/// </summary>
		/// <param name="condition"> Condition to exit from. </param>
		public override void Exit(Condition condition)
		{
			_symbols.Pop();
		} // Exit

		/// <summary>
		/// Saves stretcher to text writer.
		/// </summary>
		/// <param name="stretcher"> Stretcher to save. </param>
		public override void Process(Stretcher stretcher)
		{
			Symbol parent = _symbols.Peek();
			string symbolName = "stretcher";
			int symbolId = ++_indexes[32];
			Symbol symbol = new Symbol(symbolName, symbolId);
			string parentName = parent.FullName();
			string name = symbol.FullName();
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.IStretcher " + name + " = " + parentName + ".AddStretcher();");
			if (stretcher.Clearance != 0)
				_writer.WriteLine(name + ".Clearance = " + FormatValue(stretcher.Clearance) + ";");
		} // Process

		/// <summary>
		/// Saves dummy to text writer.
		/// </summary>
		/// <param name="dummy"> Dummy to save. </param>
		public override void Process(Dummy dummy)
		{
			// A dummy adds no variable; it is only called on the parent.
			Symbol parent = _symbols.Peek();
			string parentName = parent.FullName();
			_writer.WriteLine();
			_writer.WriteLine(parentName + ".AddDummy();");
		} // Process

		/// <summary>
		/// Saves page break to text writer.
		/// </summary>
		/// <param name="pageBreak"> Page break to save. </param>
		public override void Process(PageBreak pageBreak)
		{
			Symbol parent = _symbols.Peek();
			string parentName = parent.FullName();
			_writer.WriteLine();
			_writer.WriteLine(parentName + ".AddPageBreak();");
		} // Process

		/// <summary>
		/// Saves TOC to text writer.
		/// </summary>
		/// <param name="toc"> TOC to save. </param>
		public override void Process(TOC.TOC toc)
		{
			Symbol parent = _symbols.Peek();
			string parentName = parent.FullName();
			// The TOC variable is always named toc, and its levels are toc_level1, toc_level2 and
			// so on in order.
			string tocName = "toc";
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.TOC.ITOC " + tocName + " = " + parentName + ".AddTOC();");
			int id = 0;
			foreach (TOC.Level level in toc.Levels)
				SaveTOCLevel(tocName, ++id, level);
		} // Process

		/// <summary>
		/// Saves TOC level to text writer.
		/// </summary>
		/// <param name="tocName"> Name of TOC. </param>
		/// <param name="id"> ID of level. </param> 
		/// <param name="level"> TOC level. </param>
		private void SaveTOCLevel(string tocName, int id, TOC.Level level)
		{
			string name = tocName + "_level" + id.ToString();
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.TOC.ILevel " + name + " = " + tocName + ".AddLevel();");
			_writer.WriteLine(name + ".Style = style" + _gc.Styles[level.Style] + ";");
			if (level.Leader != LeaderFormat.Spaces)
				_writer.WriteLine(name + ".Leader = Obmevel.Report.LeaderFormat." + level.Leader.ToString() + ";");
			SaveIndents(name + ".Indents", level.Indents, false);
		} // SaveTOCLevel

		/// <summary>
		/// Saves index to text writer.
		/// </summary>
		/// <param name="index"> Index to save. </param> 
		public override void Process(Obmevel.Report.Index.Index index)
		{
			Symbol parent = _symbols.Peek();
			string parentName = parent.FullName();
			// The index variable is always named index, with a single index_alphabet and levels
			// index_level1 and so on.
			string indexName = "index";
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Index.IIndex " + indexName + " = " + parentName + ".AddIndex();");
			SaveIndexAlphabet(indexName, index.Alphabet);
			int id = 0;
			foreach (Obmevel.Report.Index.Level level in index.Levels)
				SaveIndexLevel(indexName, ++id, level);
		} // Process

		/// <summary>
		/// Saves alphabet to text writer.
		/// </summary>
		/// <param name="alphabet"> Alphabet to save. </param> 
		private void SaveIndexAlphabet(string indexName, Obmevel.Report.Index.IAlphabet alphabet)
		{
			string name = indexName + "_alphabet";
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Index.IAlphabet " + name + " = " + indexName + ".Alphabet" + ";");
			_writer.WriteLine(name + ".Style = style" + _gc.Styles[alphabet.Style] + ";");
			// Center is treated as the default alphabet alignment.
			if (alphabet.Alignment != AlphabetAlignment.Center)
				_writer.WriteLine(name + ".Alignment = Obmevel.Report.AlphabetAlignment." + alphabet.Alignment.ToString() + ";");
			SaveIndents(name + ".Indents", alphabet.Indents, false);
		} // SaveIndexAlphabet

		/// <summary>
		/// Saves index level to text writer.
		/// </summary>
		/// <param name="indexName"> Index name. </param> 
		/// <param name="id"> ID of level. </param> 
		/// <param name="level"> Index level. </param>
		private void SaveIndexLevel(string indexName, int id, Obmevel.Report.Index.Level level)
		{
			string name = indexName + "_level" + id.ToString();
			_writer.WriteLine();
			_writer.WriteLine("Obmevel.Report.Index.ILevel " + name + " = " + indexName + ".AddLevel();");
			_writer.WriteLine(name + ".Style = style" + _gc.Styles[level.Style] + ";");
			SaveIndents(name + ".Indents", level.Indents, false);
		} // SaveIndexLevel

		/// <summary>
		/// Saves alignment to text writer.
		/// </summary>
		/// <param name="alignment"> Alignment to save. </param> 
		/// <param name="create"> Whether alignment is created by new operator. </param>
		private void SaveAlignment(string objectName, ContentAlignment alignment, bool create)
		{
			// Top-left is the default. When not creating, only the parts that differ are written:
			// Top/Center writes just Horizontal.
			if (create)
				_writer.WriteLine(objectName + " = new Obmevel.Report.ContentAlignment(Obmevel.Report.Alignment." + alignment.Horizontal.ToString() +
				  ", Obmevel.Report.Alignment." + alignment.Vertical.ToString() + ");");
			else if (alignment.Vertical == Alignment.Top)
			{
				if (alignment.Horizontal != Alignment.Left)
					_writer.WriteLine(objectName + ".Horizontal = Obmevel.Report.Alignment." + alignment.Horizontal.ToString() + ";");
			}
			else
				if (alignment.Horizontal == Alignment.Left)
					_writer.WriteLine(objectName + ".Vertical = Obmevel.Report.Alignment." + alignment.Vertical.ToString() + ";");
				else
				{
					_writer.WriteLine(objectName + ".Horizontal = Obmevel.Report.Alignment." + alignment.Horizontal.ToString() + ";");
					_writer.WriteLine(objectName + ".Vertical = Obmevel.Report.Alignment." + alignment.Vertical.ToString() + ";");
				} // if
		} // SaveAlignment

		/// <summary>
		/// Saves borders to text writer.
		/// </summary>
		/// <param name="borders"> Borders to save. </param> 
		/// <param name="create"> Whether borders are created by new operator. </param>
		private void SaveBorders(string objectName, Borders borders, bool create)
		{
			// All four sides share one non-null pen. If the corners also share that pen and one
			// radius, a single Borders(pen, radius) covers everything, and corners are not written
			// separately.
			if (borders.Left.Pen != null && borders.Left.Pen.Equals(borders.Right.Pen) &&
				borders.Left.Pen.Equals(borders.Top.Pen) && borders.Left.Pen.Equals(borders.Bottom.Pen))
			{
				Corners corners = borders.Corners;
				if (borders.Left.Pen.Equals(corners.TopLeft.Pen) && corners.TopLeft.Radius == corners.TopRight.Radius &&
					corners.TopLeft.Radius == corners.BottomLeft.Radius && corners.TopLeft.Radius == corners.BottomRight.Radius &&
					corners.TopLeft.Pen.Equals(corners.TopRight.Pen) && corners.TopLeft.Pen.Equals(corners.BottomLeft.Pen) &&
					corners.TopLeft.Pen.Equals(corners.BottomRight.Pen))
				{
					_writer.WriteLine(objectName + " = new Obmevel.Report.Borders(pen" + _gc.Pens[corners.TopLeft.Pen] + 				
						", " + FormatValue(corners.TopLeft.Radius) + ");");
					return;
				} // if
				// create chooses between assigning a new Borders and setting All on the existing
				// one.
				if (create)
					_writer.WriteLine(objectName + " = new Obmevel.Report.Borders(pen" + _gc.Pens[borders.Left.Pen] + ");");
				else
					_writer.WriteLine(objectName + ".All = new Obmevel.Report.Border(pen" + 
						_gc.Pens[borders.Left.Pen] + ");");
			}
			else
			{
				// Sides without a pen are left out; the generated object keeps its default for
				// them.
				if (create)
					_writer.WriteLine(objectName + " = new Obmevel.Report.Borders();");
				if (borders.Left.Pen != null)
					_writer.WriteLine(objectName + ".Left.Pen = pen" + _gc.Pens[borders.Left.Pen] + ";");
				if (borders.Right.Pen != null)
					_writer.WriteLine(objectName + ".Right.Pen = pen" + _gc.Pens[borders.Right.Pen] + ";");
				if (borders.Top.Pen != null)
					_writer.WriteLine(objectName + ".Top.Pen = pen" + _gc.Pens[borders.Top.Pen] + ";");
				if (borders.Bottom.Pen != null)
					_writer.WriteLine(objectName + ".Bottom.Pen = pen" + _gc.Pens[borders.Bottom.Pen] + ";");
			} // if
			// Corners are written after the sides, so the per-corner settings apply on top of what
			// the sides set.
			SaveCorners(objectName + ".Corners", borders.Corners);
		} // SaveBorders

		/// <summary>
		/// Saves corners to text writer.
		/// </summary>
		/// <param name="corners"> Corners to save. </param> 
		private void SaveCorners(string objectName, Corners corners)
		{
			// Four corners with the same pen and radius collapse to one All assignment. Otherwise
			// each corner with a pen is written, and its radius only when it is not 0.
			if (corners.TopLeft.Pen != null && corners.TopLeft.Radius == corners.TopRight.Radius &&
				corners.TopLeft.Radius == corners.BottomLeft.Radius && corners.TopLeft.Radius == corners.BottomRight.Radius &&
				corners.TopLeft.Pen.Equals(corners.TopRight.Pen) && corners.TopLeft.Pen.Equals(corners.BottomLeft.Pen) &&
				corners.TopLeft.Pen.Equals(corners.BottomRight.Pen))
				_writer.WriteLine(objectName + ".All = new Obmevel.Report.Corner(pen" + _gc.Pens[corners.TopLeft.Pen] +
					", " + FormatValue(corners.TopLeft.Radius) + ");");
			else
			{

				if (corners.TopLeft.Pen != null)
				{
					_writer.WriteLine(objectName + ".TopLeft.Pen = pen" + _gc.Pens[corners.TopLeft.Pen] + ";");
					if (corners.TopLeft.Radius != 0)
						_writer.WriteLine(objectName + ".TopLeft.Radius = " + FormatValue(corners.TopLeft.Radius) + ";");
				} // if
				if (corners.TopRight.Pen != null)
				{
					_writer.WriteLine(objectName + ".TopRight.Pen = pen" + _gc.Pens[corners.TopRight.Pen] + ";");
					if (corners.TopRight.Radius != 0)
						_writer.WriteLine(objectName + ".TopRight.Radius = " + FormatValue(corners.TopRight.Radius) + ";");
				} // if
				if (corners.BottomLeft.Pen != null)
				{
					_writer.WriteLine(objectName + ".BottomLeft.Pen = pen" + _gc.Pens[corners.BottomLeft.Pen] + ";");
					if (corners.BottomLeft.Radius != 0)
						_writer.WriteLine(objectName + ".BottomLeft.Radius = " + FormatValue(corners.BottomLeft.Radius) + ";");
				} // if
				if (corners.BottomRight.Pen != null)
				{
					_writer.WriteLine(objectName + ".BottomRight.Pen = pen" + _gc.Pens[corners.BottomRight.Pen] + ";");
					if (corners.BottomRight.Radius != 0)
						_writer.WriteLine(objectName + ".BottomRight.Radius = " + FormatValue(corners.BottomRight.Radius) + ";");
				} // if
			} // if
		} // SaveCorners

		/// <summary>
		/// Saves spacings to text writer.
		/// </summary>
		/// <param name="spacings"> Spacings to save. </param> 
		/// <param name="create"> Whether spacings are created by new operator. </param>
		private void SaveSpacings(string objectName, Spacings spacings, bool create)
		{
			// The constructor overload follows symmetry. With Left = Right = 5 and Top = Bottom =
			// 2 the output is Spacings(5, 2); with all four equal it is Spacings(5).
			if (create)
			{
				if (spacings.Left == spacings.Right && spacings.Top == spacings.Bottom)
					if (spacings.Left == spacings.Top)
						_writer.WriteLine(objectName + " = new Obmevel.Report.Spacings(" + FormatValue(spacings.Left) + ");");
					else
						_writer.WriteLine(objectName + " = new Obmevel.Report.Spacings(" + FormatValue(spacings.Left) +
							", " + FormatValue(spacings.Top) + ");");
				else
					_writer.WriteLine(objectName + " = new Obmevel.Report.Spacings(" + FormatValue(spacings.Left) + 
						", " + FormatValue(spacings.Right) + ", " + FormatValue(spacings.Top) + ", " + FormatValue(spacings.Bottom) + ");");
			}
			else
				if (spacings.Left == spacings.Right && spacings.Top == spacings.Bottom)
					if (spacings.Left == spacings.Top)
					{
						if (spacings.Left != 0)
							_writer.WriteLine(objectName + ".All = " + FormatValue(spacings.Left) + ";");
					}
					else
					{
						if (spacings.Left != 0)
							_writer.WriteLine(objectName + ".Horizontal = "  + FormatValue(spacings.Left) + ";");
						if (spacings.Top != 0)
							_writer.WriteLine(objectName + ".Vertical = "  + FormatValue(spacings.Top) + ";");
					} // if
				else
				{
					if (spacings.Left != 0)
						_writer.WriteLine(objectName + ".Left = " + FormatValue(spacings.Left) + ";");
					if (spacings.Right != 0)
						_writer.WriteLine(objectName + ".Right = " + FormatValue(spacings.Right) + ";");
					if (spacings.Top != 0)
						_writer.WriteLine(objectName + ".Top = " + FormatValue(spacings.Top) + ";");
					if (spacings.Bottom != 0)
						_writer.WriteLine(objectName + ".Bottom = " + FormatValue(spacings.Bottom) + ";");
				} // if
		} // SaveSpacings

		/// <summary>
		/// Saves horizontal spacings to text writer.
		/// </summary>
		/// <param name="spacings"> Horizontal spacings to save. </param> 
		/// <param name="create"> Whether horizontal spacings are created by new operator. </param>
		private void SaveHorizontalSpacings(string objectName, HorizontalSpacings spacings, bool create)
		{
			// Equal sides use the one-argument form or All; a zero value is skipped when not
			// creating.
			if (create)
				if (spacings.Left == spacings.Right)
					_writer.WriteLine(objectName + " = new Obmevel.Report.HorizontalSpacings(" + FormatValue(spacings.Left) + ");");
				else
					_writer.WriteLine(objectName + " = new Obmevel.Report.HorizontalSpacings(" + FormatValue(spacings.Left) +
						", " + FormatValue(spacings.Right) + ");");
			else
				if (spacings.Left == spacings.Right)
				{
					if (spacings.Left != 0)
						_writer.WriteLine(objectName + ".All = " + FormatValue(spacings.Left) + ";");
				}
				else
				{
					if (spacings.Left != 0)
						_writer.WriteLine(objectName + ".Left = " + FormatValue(spacings.Left) + ";");
					if (spacings.Right != 0)
						_writer.WriteLine(objectName + ".Right = " + FormatValue(spacings.Right) + ";");
				} // if
		} // SaveHorizontalSpacings

		/// <summary>
		/// Saves vertical spacings to text writer.
		/// </summary>
		/// <param name="spacings"> Vertical spacings to save. </param> 
		/// <param name="create"> Whether vertical spacings are created by new operator. </param>
		private void SaveVerticalSpacings(string objectName, VerticalSpacings spacings, bool create)
		{
			// Equal top and bottom use the one-argument form or All; a zero value is skipped when
			// not creating.
			if (create)
				if (spacings.Top == spacings.Bottom)
					_writer.WriteLine(objectName + " = new Obmevel.Report.HorizontalSpacings(" + FormatValue(spacings.Top) + ");");
				else
					_writer.WriteLine(objectName + " = new Obmevel.Report.HorizontalSpacings(" + FormatValue(spacings.Top) +
						", " + FormatValue(spacings.Bottom) + ");");
			else
				if (spacings.Top == spacings.Bottom)
				{
					if (spacings.Top != 0)
						_writer.WriteLine(objectName + ".All = " + FormatValue(spacings.Top) + ";");
				}
				else
				{
					if (spacings.Top != 0)
						_writer.WriteLine(objectName + ".Top = " + FormatValue(spacings.Top) + ";");
					if (spacings.Bottom != 0)
						_writer.WriteLine(objectName + ".Bottom = " + FormatValue(spacings.Bottom) + ";");
				} // if
		} // SaveVerticalSpacings

		/// <summary>
		/// Saves paddings to text writer.
		/// </summary>
		/// <param name="paddings"> Paddings to save. </param> 
		/// <param name="create"> Whether paddings are created by new operator. </param>
		private void SavePaddings(string objectName, Paddings paddings, bool create)
		{
			if (create)
			{
				// Same symmetry rules as SaveSpacings: one, two or four arguments when creating,
				// and All, Horizontal/Vertical or single sides otherwise.
				if (paddings.Left == paddings.Right && paddings.Top == paddings.Bottom)
					if (paddings.Left == paddings.Top)
						_writer.WriteLine(objectName + " = new Obmevel.Report.Paddings(" + FormatValue(paddings.Left) + ");");
					else
						_writer.WriteLine(objectName + " = new Obmevel.Report.Paddings(" + FormatValue(paddings.Left) +
							", " + FormatValue(paddings.Top) + ");");
				else
					_writer.WriteLine(objectName + " = new Obmevel.Report.Paddings(" + FormatValue(paddings.Left) + 
						", " + FormatValue(paddings.Right) + ", " + FormatValue(paddings.Top) + ", " + FormatValue(paddings.Bottom) + ");");
			}
			else
				if (paddings.Left == paddings.Right && paddings.Top == paddings.Bottom)
					if (paddings.Left == paddings.Top)
					{
						if (paddings.Left != 0)
							_writer.WriteLine(objectName + ".All = " + FormatValue(paddings.Left) + ";");
					}
					else
					{
						if (paddings.Left != 0)
							_writer.WriteLine(objectName + ".Horizontal = " + FormatValue(paddings.Left) + ";");
						if (paddings.Top != 0)
							_writer.WriteLine(objectName + ".Vertical = " + FormatValue(paddings.Top) + ";");
					} // if
				else
				{
					if (paddings.Left != 0)
						_writer.WriteLine(objectName + ".Left = " + FormatValue(paddings.Left) + ";");
					if (paddings.Right != 0)
						_writer.WriteLine(objectName + ".Right = " + FormatValue(paddings.Right) + ";");
					if (paddings.Top != 0)
						_writer.WriteLine(objectName + ".Top = " + FormatValue(paddings.Top) + ";");
					if (paddings.Bottom != 0)
						_writer.WriteLine(objectName + ".Bottom = " + FormatValue(paddings.Bottom) + ";");
				} // if
		} // SavePaddings

		/// <summary>
		/// Saves indents to text writer.
		/// </summary>
		/// <param name="indents"> Indents to save. </param> 
		/// <param name="create"> Whether indents are created by new operator. </param>
		private void SaveIndents(string objectName, Indents indents, bool create)
		{
			if (create)
			{
				// Same symmetry rules as SaveSpacings, applied to left, right, top and bottom
				// indents.
				if (indents.Left == indents.Right && indents.Top == indents.Bottom)
					if (indents.Left == indents.Top)
						_writer.WriteLine(objectName + " = new Obmevel.Report.Indents(" + FormatValue(indents.Left) + ");");
					else
						_writer.WriteLine(objectName + " = new Obmevel.Report.Indents(" + FormatValue(indents.Left) +
							", " + FormatValue(indents.Top) + ");");
				else
					_writer.WriteLine(objectName + " = new Obmevel.Report.Indents(" + FormatValue(indents.Left) + 
						", " + FormatValue(indents.Right) + ", " + FormatValue(indents.Top) + ", " + FormatValue(indents.Bottom) + ");");
			}
			else
				if (indents.Left == indents.Right && indents.Top == indents.Bottom)
					if (indents.Left == indents.Top)
					{
						if (indents.Left != 0)
							_writer.WriteLine(objectName + ".All = " + FormatValue(indents.Left) + ";");
					}
					else
					{
						if (indents.Left != 0)
							_writer.WriteLine(objectName + ".Horizontal = " + FormatValue(indents.Left) + ";");
						if (indents.Top != 0)
							_writer.WriteLine(objectName + ".Vertical = " + FormatValue(indents.Top) + ";");
					} // if
				else
				{
					if (indents.Left != 0)
						_writer.WriteLine(objectName + ".Left = " + FormatValue(indents.Left) + ";");
					if (indents.Right != 0)
						_writer.WriteLine(objectName + ".Right = " + FormatValue(indents.Right) + ";");
					if (indents.Top != 0)
						_writer.WriteLine(objectName + ".Top = " + FormatValue(indents.Top) + ";");
					if (indents.Bottom != 0)
						_writer.WriteLine(objectName + ".Bottom = " + FormatValue(indents.Bottom) + ";");
				} // if
		} // SaveIndents

		/// <summary>
		/// Saves background to text writer.
		/// </summary>
		/// <param name="background"> Background to save. </param> 
		/// <param name="create"> Whether background is created by new operator. </param>
		private void SaveBackground(string objectName, Background background, bool create)
		{
			if (create)
			{
				// When creating, an empty Background is written even without a brush. Otherwise
				// only a non-null brush is set.
				if (background.Brush != null)
					_writer.WriteLine(objectName + " = new Obmevel.Report.Background(brush" + _gc.Brushes[background.Brush] + ");");
				else
					_writer.WriteLine(objectName + " = new Obmevel.Report.Background();");
			}
			else
				if (background.Brush != null)
					_writer.WriteLine(objectName + ".Brush = brush" + _gc.Brushes[background.Brush] + ";");
		} // SaveBackground

		/// <summary>
		/// Saves width to text writer.
		/// </summary>
		/// <param name="width"> Width to save. </param> 
		private void SaveWidth(string objectName, Width width)
		{
			// Callers skip the default type before calling, but every type is handled here.
			switch (width.Type)
			{
				case WidthType.Fixed:
					FixedWidth fixedWidth = (FixedWidth)width;
					_writer.WriteLine(objectName + ".Width = new Obmevel.Report.FixedWidth(" + FormatValue(fixedWidth.Value) + ");");
					break;
				case WidthType.Relative:
					RelativeWidth relativeWidth = (RelativeWidth)width;
					// A relative width passes the constraint's min and max only when a constraint
					// is set.
					if (relativeWidth.Constraint != null)
						_writer.WriteLine(objectName + ".Width = new Obmevel.Report.RelativeWidth(" + FormatValue(relativeWidth.Value) +
							", " + FormatValue(relativeWidth.Constraint.Min) + ", " + FormatValue(relativeWidth.Constraint.Max) + ");");
					else
						_writer.WriteLine(objectName + ".Width = new Obmevel.Report.RelativeWidth(" + FormatValue(relativeWidth.Value) + ");");
					break;
				case WidthType.Max:
					_writer.WriteLine(objectName + ".Width = new Obmevel.Report.MaxWidth();");
					break;
				case WidthType.Auto:
					_writer.WriteLine(objectName + ".Width = new Obmevel.Report.AutoWidth();");
					break;
			} // switch
		} // SaveWidth

		/// <summary>
		/// Saves height to text writer.
		/// </summary>
		/// <param name="height"> Height to save. </param> 
		private void SaveHeight(string objectName, Height height)
		{
			switch (height.Type)
			{
				case HeightType.Fixed:
					FixedHeight fixedHeight = (FixedHeight)height;
					_writer.WriteLine(objectName + ".Height = new Obmevel.Report.FixedHeight(" + FormatValue(fixedHeight.Value) + ");");
					break;
				case HeightType.Relative:
					RelativeHeight relativeHeight = (RelativeHeight)height;
					// A relative height passes the constraint's min and max only when a constraint
					// is set.
					if (relativeHeight.Constraint != null)
						_writer.WriteLine(objectName + ".Height = new Obmevel.Report.RelativeHeight(" + FormatValue(relativeHeight.Value) +
							", " + FormatValue(relativeHeight.Constraint.Min) + ", " + FormatValue(relativeHeight.Constraint.Max) + ");");
					else
						_writer.WriteLine(objectName + ".Height = new Obmevel.Report.RelativeHeight(" + FormatValue(relativeHeight.Value) + ");");
					break;
				case HeightType.Max:
					_writer.WriteLine(objectName + ".Height = new Obmevel.Report.MaxHeight();");
					break;
				case HeightType.Auto:
					_writer.WriteLine(objectName + ".Height = new Obmevel.Report.AutoHeight();");
					break;
			} // switch
		} // SaveHeight

		/// <summary>
		/// Returns the valid form character string representation of the specified value.
		/// </summary>
		/// <param name="value"> Value to format. </param>
		/// <returns> The string representation of the specified value. </returns>
		private string FormatValue(string value)
		{
			// Only adds quotes. Callers must pass text through EscapeString first if it may
			// contain quotes, backslashes or line breaks, or the generated literal breaks.
			if (value == null)
				return "null";
			return "\"" + value + "\"";
        } // FormatValue

		/// <summary>
		/// Returns the valid form character string representation of the specified value.
		/// </summary>
		/// <param name="value"> Value to format. </param>
		/// <returns> The string representation of the specified value. </returns>
		private string FormatValue(int value)
		{
			return value.ToString();
		} // FormatValue

		/// <summary>
		/// Returns the valid form character string representation of the specified value.
		/// </summary>
		/// <param name="value"> Value to format. </param>
		/// <returns> The string representation of the specified value. </returns>
		private string FormatValue(float value)
		{
			// Whole values print with no suffix, since an int literal converts to float implicitly
			// (3 gives "3"). Fractional values get F (2.5 gives "2.5F"), because a bare 2.5 is a
			// double literal and would not pass as a float.
			if (value == (int)value)
				return value.ToString(Converter.NumberFormatInfo);
			else
				return value.ToString(Converter.NumberFormatInfo) + "F";
		} // FormatValue

		/// <summary>
		/// Returns the valid form character string representation of the specified value.
		/// </summary>
		/// <param name="value"> Value to format. </param>
		/// <returns> The string representation of the specified value. </returns>
		private string FormatValue(bool value)
		{
			if (value)
				return "true";
			else
				return "false";
		} // FormatValue

		/// <summary>
		/// Returns the valid form character string representation of the specified value.
		/// </summary>
		/// <param name="value"> Value to format. </param>
		/// <returns> The string representation of the specified value. </returns>
		private string FormatValue(Point value)
		{
			return "new Obmevel.Graphics.Point(" + FormatValue(value.X) + ", " + FormatValue(value.Y) + ")";
		} // FormatValue

		/// <summary>
		/// Returns the valid form character string representation of the specified value.
		/// </summary>
		/// <param name="value"> Value to format. </param>
		/// <returns> The string representation of the specified value. </returns>
		private string FormatValue(System.DateTime value)
		{
			// Only whole seconds are kept: milliseconds are dropped, and the constructor used
			// leaves Kind unspecified.
			return "new DateTime(" + FormatValue(value.Year) + ", " + FormatValue(value.Month) + ", " + FormatValue(value.Day) +
				", " + FormatValue(value.Hour) + ", " + FormatValue(value.Minute) + ", " + FormatValue(value.Second) + ")";
		} // FormatValue

		/// <summary>
		/// Returns the valid form character string representation of the specified color.
		/// </summary>
		/// <param name="color"> Color to format. </param>
		/// <returns> The String representation of the specified color. </returns>
		private string FormatColor(Color color)
		{
				// Opaque colors use the three-argument RGB form. Others put alpha first, e.g. 128,
				// 255, 0, 0.
				if (color.A == 255)
					return color.R.ToString() + ", " + color.G.ToString() + ", " + color.B.ToString();
				else
					return color.A.ToString() + ", " + color.R.ToString() + ", " + color.G.ToString() + ", " + color.B.ToString();
        } // FormatColor

		/// <summary>
		/// Returns the valid form character string representation of the specified point.
		/// </summary>
		/// <param name="point"> Point to format. </param>
		/// <returns> The String representation of the specified point. </returns>
		private string FormatPoint(Point point)
		{
			return FormatValue(point.X) + ", " + FormatValue(point.Y);
		} // FormatPoint

		/// <summary>
		/// Returns the valid form character string representation of the specified points.
		/// </summary>
		/// <param name="points"> Points to format. </param>
		/// <returns> The String representation of the specified points. </returns>
		private string FormatPoints(Point[] points)
		{
			string result = "new Obmevel.Graphics.Point[] { ";
			int count = points.Length;
			foreach (Point point in points)
			{
				result += "new Obmevel.Graphics.Point(" + FormatPoint(point) +")";
				// count-- > 1 puts a comma after every point but the last. For three points the
				// tests are 3 > 1, 2 > 1, then 1 > 1, which is false.
				if (count-- > 1)
					result += ", ";
			} // foreach
			result += " }";
			return result;
		} // FormatPoints

		/// <summary>
		/// Returns the valid form character string representation of the specified rectangle.
		/// </summary>
		/// <param name="rect"> Rectangle to format. </param>
		/// <returns> The String representation of the specified rectangle. </returns>
		private string FormatRectangle(Obmevel.Graphics.Rectangle rect)
		{
			return FormatValue(rect.X) + ", " + FormatValue(rect.Y) + ", " + FormatValue(rect.Width) + ", " + FormatValue(rect.Height);			
		} // FormatRectangle

		/// <summary>
		/// Returns the valid form character string representation of the specified matrix.
		/// </summary>
		/// <param name="matrix"> Matrix to format. </param>
		/// <returns> The String representation of the specified matrix. </returns>
		private string FormatMatrix(Matrix matrix)
		{
			return FormatValue(matrix.M11) + ", " + FormatValue(matrix.M12) + ", " + FormatValue(matrix.M21) + ", " + FormatValue(matrix.M22) +
				", " + FormatValue(matrix.OffsetX) + ", " + FormatValue(matrix.OffsetY);
		} // FormatMatrix

		/// <summary>
		/// Returns the valid form character string representation of the specified font.
		/// </summary>
		/// <param name="font"> Font to format. </param>
		/// <returns> The String representation of the specified font. </returns>
		private string FormatFont(Font font)
		{
			// Produces e.g. "Sans", 10, Obmevel.Graphics.FontStyle.Bold |
			// Obmevel.Graphics.FontStyle.Italic. The font name goes through FormatValue without
			// escaping.
			string result = FormatValue(font.Name) + ", " + FormatValue(font.Size);

			// A regular style leaves out the third argument altogether.
			if (font.Style != FontStyle.Regular)
			{
				result += ", ";
				// join is empty for the first flag, so " | " only ever appears between two flags.
				string join = "";
				if (font.Bold)
				{
					result += join + "Obmevel.Graphics.FontStyle.Bold";
					join = " | ";
				} // if
				if (font.Italic)
				{
					result += join + "Obmevel.Graphics.FontStyle.Italic";
					join = " | ";
				} // if
				if (font.Strikeout)
				{
					result += join + "Obmevel.Graphics.FontStyle.Strikeout";
					join = " | ";
				} // if
				if (font.DoubleStrikeout)
				{
					result += join + "Obmevel.Graphics.FontStyle.DoubleStrikeout";
					join = " | ";
				} // if
				if (font.Underline)
				{
					result += join + "Obmevel.Graphics.FontStyle.Underline";
					join = " | ";
				} // if
				if (font.DoubleUnderline)
				{
					result += join + "Obmevel.Graphics.FontStyle.DoubleUnderline";
				} // if
			} // if
			return result;
		} // FormatFont

		/// <summary>
		/// Escapes special characters in specified string.
		/// </summary>
		/// <param name="text"> String that has to be escaped. </param>
		/// <returns> The string with all special characters escaped. </returns>
		private string EscapeString(string text)
		{
			// Null stays null, so FormatValue still emits the null literal rather than a quoted
			// string.
			if (text == null)
				return null;
			CharBuffer buffer = new CharBuffer(50);
			// Produces the body of a C# regular string literal. Tab, CR, LF, backslash and both
			// quote marks become escapes, so a"b becomes a\"b; all other characters are copied as
			// they are.
			foreach (char ch in text)
				switch (ch)
				{
					case '\t': 
						buffer.Add('\\');
						buffer.Add('t');
						break;
					case '\r': 
						buffer.Add('\\');
						buffer.Add('r');
						break;
					case '\n': 
						buffer.Add('\\');
						buffer.Add('n');
						break;
					case '\\':
						buffer.Add('\\');
						buffer.Add('\\');
						break;
					case '\'':
						buffer.Add('\\');
						buffer.Add('\'');
						break;
					case '"':
						buffer.Add('\\');
						buffer.Add('"');
						break;
					default:
						buffer.Add(ch);
						break;
				} // switch
			return buffer.ToString();
		} // EscapeString
	} // Writer
} // namespace Obmevel.Report.IO.CS
