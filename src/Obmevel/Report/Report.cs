/*
 * Holds a report's content and settings: its sections, metadata, preferences, attachments, named
 * targets, bookmark, TOC and index structures, and resource tables created empty at construction.
 * Measure lays the report out once and caches the result in _projection. It gathers headings with
 * a visitor pass, fills bookmarks and the optional TOC and index, then measures each section in
 * order while carrying page and line numbers from one section to the next. Publish, Print and
 * Generate all call Measure before using the pages, so later edits only show up after Reset clears
 * the cache. Load and Save move the report through XML readers and writers.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using Obmevel.Report.Attachments;
using Obmevel.Report.Bookmarks;
using Obmevel.Report.Collectors;
using Obmevel.Report.Headings;
using Obmevel.Report.Index;
using Obmevel.Report.IO.CS;
using Obmevel.Report.IO.PlainText;
using Obmevel.Report.IO.VB;
using Obmevel.Report.IO.XML;
using Obmevel.Report.Projection;
using Obmevel.Report.Section;
using Obmevel.Report.TOC;
using Obmevel.Report.Targets;

namespace Obmevel.Report
{
  public partial class Report
  {
    #region Fields

    /// <summary>
    /// Publish casts this to Info to read Properties, so it must stay an Info instance; the
    /// property only has a getter, which keeps the constructor's instance in place.
    /// </summary>
    private IInfo _info;
    private ICallback _callback;
    /// <summary>
    /// Optional; Publish gives it to the PDF or XPS document only when it is non-null.
    /// </summary>
    private Utils.FileBuffer _fb;
    private Graphics.IFontMapper _fontMapper;
    private IImageLoader _imageLoader;
    private IMetafileLoader _metafileLoader;
    private IFontLoader _fontLoader;
    private IAttachmentSaver _attachmentSaver;
    private IImageSaver _imageSaver;
    private IMetafileSaver _metafileSaver;
    private IFontSaver _fontSaver;
    private IPathResolver _pathResolver;
    private Preferences.IPreferences _preferences;
    /// <summary>
    /// Measure gives this a new Root each time it runs, and Reset sets Root to null.
    /// </summary>
    private Bookmarks.Bookmarks _bookmarks;
    private AttachmentCollection _attachments;
    /// <summary>
    /// _toc and _index stay null unless assigned through the internal properties; Measure builds
    /// them only when they are set.
    /// </summary>
    private TOC.TOC _toc;
    private Index.Index _index;
    /// <summary>
    /// Named targets, keyed by name; AddTarget keeps the first registration for a name, and
    /// BuildIndex reads each target's Caption to build index entries.
    /// </summary>
    private Dictionary<string, Target> _targets;
    private SectionCollection _sections;
    /// <summary>
    /// Cached layout result; null means the report has not been measured yet, or Reset has cleared
    /// it.
    /// </summary>
    private Projection.Projection _projection;
    /// <summary>
    /// Created empty by the constructor with an initial capacity of 100 and exposed through the
    /// internal ...Indexes properties.
    /// </summary>
    private Dictionary<Graphics.Font, int> _fontIndexes;
    private Dictionary<Graphics.Brush, int> _brushIndexes;
    private Dictionary<Graphics.Pen, int> _penIndexes;
    private Dictionary<Graphics.Image, int> _imageIndexes;
    private Dictionary<Text.Style, int> _styleIndexes;
    private Dictionary<Text.Hyperlink, int> _hyperlinkIndexes;
    /// <summary>
    /// Created empty by the constructor and exposed through the internal list properties.
    /// </summary>
    private List<Graphics.Font> _fonts;
    private List<Graphics.Brush> _brushes;
    private List<Graphics.Pen> _pens;
    private List<Graphics.Image> _images;
    private List<Text.Style> _styles;
    private List<Text.Hyperlink> _hyperlinks;

    #endregion

    /// <summary>
    /// The 100 passed to each dictionary is only an initial capacity, not a limit. Loaders, savers,
    /// the callback, the file buffer, TOC, index and projection stay null until assigned or
    /// measured.
    /// </summary>
    public Report()
    {
      _info = new Info();
      _preferences = new Preferences.Preferences();
      _bookmarks = new Bookmarks.Bookmarks();
      _attachments = new AttachmentCollection();
      _sections = new SectionCollection();
      _targets = new Dictionary<string, Target>(100);
      _ttFonts = new Dictionary<TTF.Font.HashKey, TTF.Font>(100);
      _fontIndexes = new Dictionary<Graphics.Font, int>(100);
      _brushIndexes = new Dictionary<Graphics.Brush, int>(100);
      _penIndexes = new Dictionary<Graphics.Pen, int>(100);
      _imageIndexes = new Dictionary<Graphics.Image, int>(100);
      _styleIndexes = new Dictionary<Text.Style, int>(100);
      _hyperlinkIndexes = new Dictionary<Text.Hyperlink, int>(100);
      _fonts = new List<Graphics.Font>();
      _brushes = new List<Graphics.Brush>();
      _pens = new List<Graphics.Pen>();
      _images = new List<Graphics.Image>();
      _styles = new List<Text.Style>();
      _hyperlinks = new List<Text.Hyperlink>();
    }

    #region Properties

    public IInfo Info
    {
      get { return _info; }
    }

    /// <summary>
    /// When set, Publish passes it to the PDF or XPS document; a null value is simply not passed.
    /// </summary>
    public Utils.FileBuffer FileBuffer
    {
      get { return _fb; }
      set { _fb = value; }
    }

    public ICallback Callback
    {
      get { return _callback; }
      set { _callback = value; }
    }

    public Graphics.IFontMapper FontMapper
    {
      get { return _fontMapper; }
      set { _fontMapper = value; }
    }

    public IImageLoader ImageLoader
    {
      get { return _imageLoader; }
      set { _imageLoader = value; }
    }

    public IMetafileLoader MetafileLoader
    {
      get { return _metafileLoader; }
      set { _metafileLoader = value; }
    }

    public IFontLoader FontLoader
    {
      get { return _fontLoader; }
      set { _fontLoader = value; }
    }

    public IAttachmentSaver AttachmentSaver
    {
      get { return _attachmentSaver; }
      set { _attachmentSaver = value; }
    }

    public IImageSaver ImageSaver
    {
      get { return _imageSaver; }
      set { _imageSaver = value; }
    }

    public IMetafileSaver MetafileSaver
    {
      get { return _metafileSaver; }
      set { _metafileSaver = value; }
    }

    public IFontSaver FontSaver
    {
      get { return _fontSaver; }
      set { _fontSaver = value; }
    }

    public IPathResolver PathResolver
    {
      get { return _pathResolver; }
      set { _pathResolver = value; }
    }

    /// <summary>
    /// Read-only; Publish reads the PDF and XPS metadata, encryption, viewer and signature settings
    /// from it.
    /// </summary>
    public Preferences.IPreferences Preferences
    {
      get { return _preferences; }
    }

    /// <summary>
    /// Root is rebuilt from headings by Measure and is null between Reset and the next Measure.
    /// </summary>
    public Bookmarks.IBookmarks Bookmarks
    {
      get { return _bookmarks; }
    }

    internal AttachmentCollection Attachments
    {
      get { return _attachments; }
    }

    /// <summary>
    /// Assigning a TOC enables TOC building, but a projection that was already measured ignores it
    /// until Reset is called.
    /// </summary>
    internal TOC.TOC TOC
    {
      get { return _toc; }
      set { _toc = value; }
    }

    /// <summary>
    /// As with TOC, a non-null index is only filled by the next Measure after a Reset.
    /// </summary>
    internal Index.Index Index
    {
      get { return _index; }
      set { _index = value; }
    }

    internal Dictionary<TTF.Font.HashKey, TTF.Font> TTFonts
    {
      get { return _ttFonts; }
    }

    internal Dictionary<Graphics.Font, int> FontIndexes
    {
      get { return _fontIndexes; }
    }

    internal Dictionary<Graphics.Brush, int> BrushIndexes
    {
      get { return _brushIndexes; }
    }

    internal Dictionary<Graphics.Pen, int> PenIndexes
    {
      get { return _penIndexes; }
    }

    internal Dictionary<Graphics.Image, int> ImageIndexes
    {
      get { return _imageIndexes; }
    }

    internal Dictionary<Text.Style, int> StyleIndexes
    {
      get { return _styleIndexes; }
    }

    internal Dictionary<Text.Hyperlink, int> HyperlinkIndexes
    {
      get { return _hyperlinkIndexes; }
    }

    internal List<Graphics.Font> Fonts
    {
      get { return _fonts; }
    }

    internal List<Graphics.Brush> Brushes
    {
      get { return _brushes; }
    }

    internal List<Graphics.Pen> Pens
    {
      get { return _pens; }
    }

    internal List<Graphics.Image> Images
    {
      get { return _images; }
    }

    internal List<Text.Style> Styles
    {
      get { return _styles; }
    }

    internal List<Text.Hyperlink> Hyperlinks
    {
      get { return _hyperlinks; }
    }

    internal SectionCollection Sections
    {
      get { return _sections; }
    }

    #endregion

    /// <summary>
    /// Reads the whole file into memory and stores a MemoryStream over the bytes, so the file is
    /// not needed once this returns. mimeType and description are not checked and may be null.
    /// FileShare.Read lets other readers open the file at the same time.
    /// </summary>
    public void AttachFile(string fileName, string name, string mimeType, string description)
    {
      if (fileName == null)
        throw new ArgumentNullException("fileName");

      if (name == null)
        throw new ArgumentNullException("name");

      using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
      {
        int fileSize = (int)fs.Length;
        byte[] content = new byte[fileSize];

        fs.Read(content, 0, fileSize);
        fs.Close();

        _attachments.Add(new Attachment(name, mimeType, description, new MemoryStream(content)));
      }
    }

    /// <summary>
    /// The stream is passed to Attachment as given and is not read here; Publish later hands
    /// attachment.Content to the output document, so the caller must keep the stream open and
    /// readable until then.
    /// </summary>
    public void AttachFile(Stream stream, string name, string mimeType, string description)
    {
      if (stream == null)
        throw new ArgumentNullException("stream");

      if (name == null)
        throw new ArgumentNullException("name");

      _attachments.Add(new Attachment(name, mimeType, description, stream));
    }

    /// <summary>
    /// The section gets a back-reference to this report. Sections are appended, and their order is
    /// the order Measure lays them out and numbers their pages.
    /// </summary>
    public Section.ISection AddSection()
    {
      Section.Section section = new Section.Section(this);
      _sections.Add(section);
      return section;
    }

    /// <summary>
    /// Duplicate names are ignored, so the first target registered under a name wins. A null name
    /// makes the Dictionary throw ArgumentNullException.
    /// </summary>
    internal void AddTarget(string name, Target target)
    {
      if (!_targets.ContainsKey(name))
      {
        _targets.Add(name, target);
      }
    }

    /// <summary>
    /// An unknown name throws KeyNotFoundException from the dictionary indexer.
    /// </summary>
    internal Target GetTarget(string name)
    {
      return _targets[name];
    }

    /// <summary>
    /// Lazy: all work happens only while _projection is null, so repeated calls return the same
    /// cached projection. Headings are collected and the bookmark, TOC and index structures are
    /// filled before any section is measured.
    /// </summary>
    internal Projection.Projection Measure()
    {
      if (_projection == null)
      {
        HeadingCollector headingCollector = new HeadingCollector();
        Process(headingCollector);

        BuildBookmarks(headingCollector.Headings);

        if (_toc != null)
        {
          BuildTOC(headingCollector.Headings);
        }

        if (_index != null)
        {
          BuildIndex();
        }

        _projection = new Projection.Projection();

        // Numbering example: the first section has no PageNumbering, so it starts at page 1. If it
        // ends on page 4, the next section starts at 5. If that section's PageNumbering has
        // Continue false and First 1, it restarts at 1 instead.
        int firstPageNumber = 0;
        int firstLineNumber = 0;
        bool first = true;

        foreach (Section.Section section in _sections)
        {
          // For the first section, Continue is never consulted; it starts at its own First, or at
          // 1 when no numbering object is set.
          if (first)
          {
            if (section.PageNumbering != null)
            {
              firstPageNumber = section.PageNumbering.First;
            }
            else
            {
              firstPageNumber = 1;
            }

            section.FirstPageNumber = firstPageNumber;

            if (section.LineNumbering != null)
            {
              firstLineNumber = section.LineNumbering.First;
            }
            else
            {
              firstLineNumber = 1;
            }

            section.FirstLineNumber = firstLineNumber;

            first = false;
          }
          else
          {
            // Continue true, or no numbering object at all, continues from the previous section;
            // otherwise the section restarts at its own First.
            if (section.PageNumbering != null)
            {
              if (section.PageNumbering.Continue)
              {
                section.FirstPageNumber = firstPageNumber;
              }
              else
              {
                section.FirstPageNumber = section.PageNumbering.First;
              }
            }
            else
            {
              section.FirstPageNumber = firstPageNumber;
            }

            // Line numbering follows the same rules as page numbering, independently of it.
            if (section.LineNumbering != null)
            {
              if (section.LineNumbering.Continue)
              {
                section.FirstLineNumber = firstLineNumber;
              }
              else
              {
                section.FirstLineNumber = section.LineNumbering.First;
              }
            }
            else
            {
              section.FirstLineNumber = firstLineNumber;
            }
          }

          // Each section gets a new VirtualGraphics over the shared _ttFonts table.
          section.Measure(_projection, new Graphics.VirtualGraphics(_ttFonts));

          // LastPageNumber and LastLineNumber are only meaningful after section.Measure, which is
          // why they are read after that call.
          firstPageNumber = section.LastPageNumber + 1;
          firstLineNumber = section.LastLineNumber + 1;
        }
      }

      return _projection;
    }

    /// <summary>
    /// Builds the bookmark tree by keeping a parent pointer and the current depth. Levels are
    /// 1-based: level 1 uses Levels[0]. Headings deeper than Levels.Count are skipped. Trace with
    /// H1, H2, H1: first H1 goes under Root (depth 1), H2 goes under it (depth 2), and the second
    /// H1 climbs back twice to Root. A jump such as H1 then H3 only nests one level, so H3 becomes
    /// a child of H1.
    /// </summary>
    private void BuildBookmarks(HeadingCollection headings)
    {
      _bookmarks.Root = new Bookmark();

      Bookmark parent = _bookmarks.Root;

      int level = 0;

      foreach (Heading heading in headings)
      {
        if (heading.Level <= _bookmarks.Levels.Count)
        {
          // Climbs back to the ancestor that should own this heading, so that after the loop,
          // depth equals heading.Level - 1 or less.
          for (; level > heading.Level - 1; level--)
          {
            parent = parent.Parent;
          }

          parent = parent.AddBookmark(_bookmarks.Levels[heading.Level - 1], heading.Text);

          // The new bookmark becomes the parent for the next heading, one level deeper.
          level++;
        }
      }
    }

    /// <summary>
    /// Adds a flat TOC item for each heading with a level from 1 to Levels.Count, in heading order;
    /// it appends to any existing Items, which Reset clears.
    /// </summary>
    private void BuildTOC(HeadingCollection headings)
    {
      foreach (Heading heading in headings)
      {
        if (heading.Level <= _toc.Levels.Count)
        {
          _toc.AddItem(_toc.Levels[heading.Level - 1], heading.Text);
        }
      }
    }

    /// <summary>
    /// Splits each target's Caption on ':' into a path of entries. For example, "Fruit:Apple"
    /// creates entry "Fruit" at level 1 and entry "Fruit:Apple" with caption "Apple" at level 2,
    /// and only the leaf gets the target. entryCache shares parent entries, so "Fruit:Pear" reuses
    /// the same "Fruit" entry.
    /// </summary>
    private void BuildIndex()
    {
      Dictionary<string,Entry> entryCache = new Dictionary<string, Entry>(100);

      foreach (KeyValuePair<string,Target> pair in _targets)
      {
        Target target = pair.Value;

        if (!string.IsNullOrEmpty(target.Caption))
        {
          Utils.CharBuffer pathBuffer = new Utils.CharBuffer();
          Utils.CharBuffer segmentBuffer = new Utils.CharBuffer();

          int level = 1;

          string segments = target.Caption;
          for (int i = 0; i < segments.Length; i++)
          {
            char c = segments[i];
            // A colon with an empty segment is dropped without being added to the path. So
            // "Fruit::Apple" yields path "Fruit:Apple", and a leading ":Apple" yields "Apple".
            if (c == ':')
            {
              if (segmentBuffer.Count > 0)
              {
                string path = pathBuffer.ToString();

                if (!entryCache.ContainsKey(path))
                {
                  entryCache.Add(path, new Entry(path, segmentBuffer.ToString(), level));
                }

                pathBuffer.Add(c);

                segmentBuffer.Clear();
                level++;
              }
            }
            else
            {
              pathBuffer.Add(c);
              segmentBuffer.Add(c);
            }
          }

          // The last segment gets the target. A trailing colon, as in "Fruit:", leaves the buffer
          // empty, so entry "Fruit" exists but gets no target.
          if (segmentBuffer.Count > 0)
          {
            string path = pathBuffer.ToString();

            if (!entryCache.ContainsKey(path))
            {
              entryCache.Add(path, new Entry(path, segmentBuffer.ToString(), level));
            }

            entryCache[path].Targets.Add(target);
          }
        }
      }

      List<Entry> entries = new List<Entry>(); 

      foreach (KeyValuePair<string, Entry> pair in entryCache)
      {
        entries.Add(pair.Value);
      }

      // Markers are emitted whenever the first letter changes, so the EntryComparer order decides
      // where markers fall.
      entries.Sort(new EntryComparer());

      // A space never equals a computed marker, which is always 'A' to 'Z' or '#', so the first
      // listed entry always emits a marker.
      char marker = ' ';

      foreach (Entry entry in entries)
      {
        // Entries deeper than Levels.Count are skipped and emit no marker.
        if (entry.Level <= _index.Levels.Count)
        {
          // Path is never empty because entries are only created for non-empty segments. For
          // example, "apple" gives marker 'A', and "3D" or "Émile" fall outside A to Z and give
          // '#'.
          char c = char.ToUpper(entry.Path[0]);

          if (c < 'A' || c > 'Z')
          {
            c = '#';
          }

          if (marker != c)
          {
            marker = c;

            _index.AddMarker(marker);
          }

          _index.AddItem(_index.Levels[entry.Level - 1], entry.Caption, entry.Targets);
        }
      }
    }

    #region Load methods

    /// <summary>
    /// The XmlTextReader is disposed by the using block once the report has been read.
    /// </summary>
    public void Load(String fileName)
    {
      if (fileName == null)
        throw new ArgumentNullException("fileName");

      using (XmlTextReader reader = new XmlTextReader(fileName))
      {
        Load(reader);
      }
    }

    /// <summary>
    /// The reader is not disposed here, so the caller keeps ownership of the stream.
    /// </summary>
    public void Load(Stream stream)
    {
      if (stream == null)
        throw new ArgumentNullException("stream");

      XmlTextReader reader = new XmlTextReader(stream);

      Load(reader);
    }

    public void Load(TextReader reader)
    {
      if (reader == null)
        throw new ArgumentNullException("reader");

      XmlTextReader xmlReader = new XmlTextReader(reader);

      Load(xmlReader);
    }

    /// <summary>
    /// Setting XmlResolver to null stops the reader from resolving external DTDs or entities.
    /// IO.XML.Reader then fills this report from the XML.
    /// </summary>
    public void Load(XmlTextReader reader)
    {
      if (reader == null)
        throw new ArgumentNullException("reader");

      reader.XmlResolver = null;

      IO.XML.Reader xmlReader = new IO.XML.Reader(this);

      xmlReader.Read(reader);
    }

    #endregion

    #region Save methods

    /// <summary>
    /// The writer is disposed by the using block, which closes the file.
    /// </summary>
    public void Save(String fileName)
    {
      if (fileName == null)
        throw new ArgumentNullException("fileName");

      using (XmlTextWriter writer = new XmlTextWriter(fileName, null))
      {
        Save(writer);
      }
    }

    /// <summary>
    /// The writer is not disposed here, so the stream stays open for the caller.
    /// </summary>
    public void Save(Stream stream)
    {
      if (stream == null)
        throw new ArgumentNullException("stream");

      XmlTextWriter writer = new XmlTextWriter(stream, null);

      Save(writer);
    }

    public void Save(TextWriter writer)
    {
      if (writer == null)
        throw new ArgumentNullException("writer");

      XmlTextWriter xmlWriter = new XmlTextWriter(writer);

      Save(xmlWriter);
    }

    public void Save(XmlTextWriter writer)
    {
      if (writer == null)
        throw new ArgumentNullException("writer");

      IO.XML.Writer xmlWriter = new IO.XML.Writer(this);

      xmlWriter.Write(writer);
    }

    #endregion

    #region Publish methods

    /// <summary>
    /// FileMode.Create truncates an existing file or creates a new one. The format-specific work
    /// happens in the stream overload.
    /// </summary>
    public void Publish(String fileName, FileFormat format)
    {
      if (fileName == null)
        throw new ArgumentNullException("fileName");

      using (FileStream fileStream = new FileStream(fileName, FileMode.Create))
      {
        Publish(fileStream, format);
        fileStream.Close();        
      }
    }

    /// <summary>
    /// Dispatches on format. A value not handled by any case writes nothing to the stream.
    /// </summary>
    public void Publish(Stream stream, FileFormat format)
    {
      if (stream == null)
        throw new ArgumentNullException("stream");

      switch (format)
      {
        case FileFormat.PDF:
        {
          PDF.Document pdfDocument = new PDF.Document();

          pdfDocument.Info.Title = _info.Title;
          pdfDocument.Info.Subject = _info.Subject;
          pdfDocument.Info.Keywords = _info.Keywords;

          // AuthorType chooses which metadata field becomes the PDF Author.
          switch (_preferences.PDF.Info.AuthorType)
          {
            case Obmevel.Report.Preferences.PDF.AuthorType.Author:
            pdfDocument.Info.Author = _info.Author;
            break;

            case Obmevel.Report.Preferences.PDF.AuthorType.Company:
            pdfDocument.Info.Author = _info.Company;
            break;

            case Obmevel.Report.Preferences.PDF.AuthorType.Manager:
            pdfDocument.Info.Author = _info.Manager;
            break;
          }

          // With ShowCreator false, the PDF Creator is left unset.
          if (_preferences.PDF.Info.ShowCreator)
          {
            pdfDocument.Info.Creator = _info.Creator;
          }

          pdfDocument.Info.Created = _info.Created;
          pdfDocument.Info.Modified = _info.Modified;

          foreach (KeyValuePair<String,String> pair in ((Info)_info).Properties)
          {
            pdfDocument.Info.AddProperty(pair.Key, pair.Value);
          }

          // Maps the preference cipher onto the PDF cipher type; Owner, User and Permissions are
          // copied as given.
          switch (_preferences.PDF.Encryptor.Cipher)
          {
            case Obmevel.Report.Preferences.PDF.Cipher.Default:
            pdfDocument.Cipher = PDF.CipherType.Default;
            break;

            case Obmevel.Report.Preferences.PDF.Cipher.AES:
            pdfDocument.Cipher = PDF.CipherType.AES;
            break;
          }

          pdfDocument.Owner = _preferences.PDF.Encryptor.Password.Owner;
          pdfDocument.User = _preferences.PDF.Encryptor.Password.User;

          pdfDocument.Permissions.Add = _preferences.PDF.Encryptor.Permissions.Add;
          pdfDocument.Permissions.Copy = _preferences.PDF.Encryptor.Permissions.Copy;
          pdfDocument.Permissions.Modify = _preferences.PDF.Encryptor.Permissions.Modify;
          pdfDocument.Permissions.Print = _preferences.PDF.Encryptor.Permissions.Print;

          pdfDocument.ViewerPreferences.HideToolbar = _preferences.PDF.Viewer.HideToolbar;
          pdfDocument.ViewerPreferences.HideMenubar = _preferences.PDF.Viewer.HideMenubar;
          pdfDocument.ViewerPreferences.HideWindowUI = _preferences.PDF.Viewer.HideWindowUI;
          pdfDocument.ViewerPreferences.FitWindow = _preferences.PDF.Viewer.FitWindow;
          pdfDocument.ViewerPreferences.CenterWindow = _preferences.PDF.Viewer.CenterWindow;

          foreach (Attachment attachment in _attachments)
          {
            pdfDocument.AttachFile(attachment.Content, attachment.Name, attachment.MimeType,
              attachment.Description);
          }

          if (_fb != null)
          {
            pdfDocument.FileBuffer = _fb;
          }

          // Uses the cached projection if one exists, so edits made after an earlier Publish need
          // Reset first.
          Measure();

          // Every page is added and given a 0-based AbsoluteIndex before any drawing. The page
          // lookup below and the bookmark destinations both address pages by this index.
          int absoluteIndex = 0;

          foreach (Projection.Page page in _projection.Pages)
          {
            pdfDocument.AddPage(page.Width, page.Height);
            page.AbsoluteIndex = absoluteIndex++;
          }

          foreach (Projection.Page page in _projection.Pages)
          {
            PDF.IPage pdfPage = ((PDF.IPageCollection)pdfDocument)[page.AbsoluteIndex];
            page.Draw(pdfPage.Graphics);
            pdfPage.Graphics.Flush();
          }

          // Bookmarks are added only when Root has children; in that case DisplayMode is also set
          // to Bookmarks.
          if (_bookmarks.Root.Content.Count > 0)
          {
            pdfDocument.DisplayMode = PDF.DisplayMode.Bookmarks;

            foreach (Bookmark bookmark in _bookmarks.Root.Content)
            {
              Destination dest = bookmark.Text.GetDestination();
              PDF.IBookmark pdfBookmark = pdfDocument.AddBookmark(dest.Page.AbsoluteIndex, dest.X, dest.Y,
                bookmark.GetTitle(), bookmark.Level.Opened);
              BuildPDFBookmarks(bookmark.Content, pdfBookmark);
            }
          }

          // The document is signed only when a certificate is set; Reason, Location and
          // ContactInfo are passed as given.
          if (_preferences.PDF.Signature.Certificate != null)
          {
            pdfDocument.Sign(_preferences.PDF.Signature.Certificate,
              _preferences.PDF.Signature.Reason,
              _preferences.PDF.Signature.Location,
              _preferences.PDF.Signature.ContactInfo);
          }

          pdfDocument.Generate(stream);

          break;
        }

        case FileFormat.XPS:
        {
          XPS.Document xpsDocument = new XPS.Document();

          xpsDocument.Info.Category = _info.Category;
          xpsDocument.Info.Title = _info.Title;
          xpsDocument.Info.Subject = _info.Subject;
          xpsDocument.Info.Keywords = _info.Keywords;

          // CreatorType chooses which metadata field becomes the XPS Creator.
          switch (_preferences.XPS.Info.CreatorType)
          {
            case Obmevel.Report.Preferences.XPS.CreatorType.Creator:
            xpsDocument.Info.Creator = _info.Creator;
            break;
            
            case Obmevel.Report.Preferences.XPS.CreatorType.Author:
            xpsDocument.Info.Creator = _info.Author;
            break;

            case Obmevel.Report.Preferences.XPS.CreatorType.Company:
            xpsDocument.Info.Creator = _info.Company;
            break;

            case Obmevel.Report.Preferences.XPS.CreatorType.Manager:
            xpsDocument.Info.Creator = _info.Manager;
            break;
          }          

          xpsDocument.Info.Created = _info.Created;
          xpsDocument.Info.Modified = _info.Modified;

          foreach (KeyValuePair<String,String> pair in ((Info)_info).Properties)
          {
            xpsDocument.Info.AddProperty(pair.Key, pair.Value);
          }

          foreach (Attachment attachment in _attachments)
          {
            // XPS attachments carry no description.
            xpsDocument.AttachFile(attachment.Content, attachment.Name, attachment.MimeType);
          }

          if (_fb != null)
          {
            xpsDocument.FileBuffer = _fb;
          }

          Measure();

          int absoluteIndex = 0;

          foreach (Projection.Page page in _projection.Pages)
          {
            xpsDocument.AddPage(page.Width, page.Height);
            page.AbsoluteIndex = absoluteIndex++;
          }

          // Bookmarks rely on the AbsoluteIndex values assigned in the loop above, so they must
          // come after it; here they are added before the pages are drawn.
          if (_bookmarks.Root.Content.Count > 0)
          {
            foreach (Bookmark bookmark in _bookmarks.Root.Content)
            {
              Destination dest = bookmark.Text.GetDestination();
              XPS.IBookmark xpsBookmark = xpsDocument.AddBookmark(dest.Page.AbsoluteIndex, dest.X, dest.Y,
                bookmark.GetTitle());
              BuildXPSBookmarks(bookmark.Content, xpsBookmark);
            }
          }

          foreach (Projection.Page page in _projection.Pages)
          {
            XPS.IPage xpsPage = ((XPS.IPageCollection)xpsDocument)[page.AbsoluteIndex];
            page.Draw(xpsPage.Graphics);
            xpsPage.Graphics.Flush();
          }

          xpsDocument.Generate(stream);

          break;
        }

        // Plain text output is written straight from the report without calling Measure.
        case FileFormat.PlainText:
        {
          IO.PlainText.Writer writer = new IO.PlainText.Writer(this);

          writer.Write(stream);

          break;
        }

        case FileFormat.CS:
        {
          IO.CS.Writer writer = new IO.CS.Writer(this);

          // Encoding.Unicode means UTF-16 little-endian. The StreamWriter is not disposed here, so
          // the stream stays open.
          writer.Write(new StreamWriter(stream, System.Text.Encoding.Unicode));

          break;
        }

        case FileFormat.VB:
        {
          IO.VB.Writer writer = new IO.VB.Writer(this);

          writer.Write(new StreamWriter(stream, System.Text.Encoding.Unicode));

          break;
        }
      }
    }

    /// <summary>
    /// Recurses depth-first, mirroring the bookmark subtree under pdfBookmark and keeping each
    /// bookmark's Opened setting.
    /// </summary>
    private void BuildPDFBookmarks(BookmarkCollection content, PDF.IBookmark pdfBookmark)
    {
      foreach (Bookmark bookmark in content)
      {
        Destination dest = bookmark.Text.GetDestination();
        PDF.IBookmark pdfBookmarkChild = pdfBookmark.AddBookmark(dest.Page.AbsoluteIndex, dest.X, dest.Y,
          bookmark.GetTitle(), bookmark.Level.Opened);
        BuildPDFBookmarks(bookmark.Content, pdfBookmarkChild);
      }
    }

    /// <summary>
    /// Same recursion as the PDF version, without the Opened flag.
    /// </summary>
    private void BuildXPSBookmarks(BookmarkCollection content, XPS.IBookmark xpsBookmark)
    {
      foreach (Bookmark bookmark in content)
      {
        Destination dest = bookmark.Text.GetDestination();
        XPS.IBookmark xpsBookmarkChild = xpsBookmark.AddBookmark(dest.Page.AbsoluteIndex, dest.X, dest.Y,
          bookmark.GetTitle());
        BuildXPSBookmarks(bookmark.Content, xpsBookmarkChild);
      }
    }

    /// <summary>
    /// Measures or reuses the cached layout, then hands all pages to PrintManager; printerName is
    /// passed on unchecked.
    /// </summary>
    public void Print(string printerName)
    {
      this.Measure();

      PrintManager manager = new PrintManager(this, printerName);
      
      manager.Print(this._projection.Pages);
    }

    #endregion

    /// <summary>
    /// Returns the cached page collection, the same object on every call until Reset.
    /// </summary>
    public Projection.IPageCollection Generate()
    {
      Measure();

      return _projection.Pages;
    }

    /// <summary>
    /// Clears the cached projection and each section's state so the next Measure redoes everything.
    /// Bookmarks.Root stays null until then, and TOC and index items are cleared so they are not
    /// duplicated when rebuilt.
    /// </summary>
    public void Reset()
    {
      _projection = null;

      foreach (Section.Section section in _sections)
      {
        section.Reset();
      }

      _bookmarks.Root = null;

      if (_toc != null)
      {
        _toc.Reset();
        _toc.Items.Clear();
      }

      if (_index != null)
      {
        _index.Reset();
        _index.Content.Clear();
      }
    }

    /// <summary>
    /// The visitor sees the report first, then each section in order, then Exit for the report;
    /// HeadingCollector gathers headings in document order this way.
    /// </summary>
    internal void Process(Visitor visitor)
    {
      visitor.Process(this);

      foreach (Section.Section section in _sections)
      {
        section.Process(visitor);
      }

      visitor.Exit(this);
    }
  }
}
