using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using Obmevel.Graphics;
using Xunit;
using CipherType = Obmevel.PDF.CipherType;
using PdfDocument = Obmevel.PDF.Document;

namespace TechWriter.Tests
{
  // Draws through Obmevel.PDF.Document / PDF.Graphics and reads the files back with qpdf and poppler-utils.
  public class PdfWriterTests
  {
    // Writes a one-page document drawn by draw; returns the file, once qpdf --check has passed it.
    static string Pdf(Action<PdfDocument, IGraphics> draw, string password = "")
    {
      var document = new PdfDocument();
      IGraphics graphics = document.AddPage().Graphics;
      draw(document, graphics);
      graphics.Flush();
      string file = System.IO.Path.GetTempFileName();
      document.Generate(file);
      // The password is passed even when it is empty, which is the case for unencrypted files.
      Run.Tool("qpdf", "--check", "--password=" + password, file);
      return file;
    }

    static void Text(IGraphics g, string text)
    {
      var font = new Font("DejaVu Sans", 14);
      // Embedding a subset writes only the glyphs used, which the size bound in the first test
      // checks.
      font.Preferences.Embed = font.Preferences.Subset = true;
      g.Font = font;
      g.Brush = new SolidColorBrush(new Color(0, 0, 0));
      g.DrawString(72, 72, text);
    }

    // The page rendered at 72 dpi (one pixel a point): pixel(x, y) gives R, G, B.
    static Func<int, int, byte[]> Render(string file)
    {
      // With -singlefile and the file as root, the image is written to file + ".ppm".
      Run.Tool("pdftoppm", "-r", "72", "-singlefile", file, file);
      byte[] ppm = File.ReadAllBytes(file + ".ppm");   // P6 612 792 255, then RGB rows
      // The pixels are the last 612 × 792 × 3 = 1,454,112 bytes, so the header needn't be parsed.
      int start = ppm.Length - 612 * 792 * 3;
      // Rows run top to bottom, three bytes a pixel: (1, 2) starts at start + (2 × 612 + 1) × 3.
      return (x, y) => { int i = start + (y * 612 + x) * 3; return new[] { ppm[i], ppm[i + 1], ppm[i + 2] }; };
    }

    [Fact]
    public void TextIsWrittenInAnEmbeddedSubsetTrueTypeFont()
    {
      // Two non-ASCII letters, so extraction must map glyphs back beyond ASCII.
      string file = Pdf((d, g) => Text(g, "Hello, PDF \u00c4\u0416"));

      Assert.Contains("Hello, PDF \u00c4\u0416", Run.Tool("pdftotext", file, "-"));
      Assert.Matches(@"DejaVuSans\s+TrueType\s+Custom\s+yes", Run.Tool("pdffonts", file));
      string fontFile = Regex.Match(File.ReadAllText(file), @"/FontFile2 (\d+) 0 R").Groups[1].Value;
      long embedded = long.Parse(Run.Tool("sh", "-c", "qpdf --show-object=" + fontFile + " --filtered-stream-data " + file + " | wc -c"));
      // At least 1000 bytes, and at most a fifth of the whole font, so a subset was embedded
      // rather than the full font.
      Assert.InRange(embedded, 1000, new Font("DejaVu Sans", 14).ToStream().Length / 5);
    }

    [Fact]
    public void ShapesGradientAndHatchArePainted()
    {
      var red = new Color(255, 0, 0);
      string file = Pdf((d, g) =>
      {
        g.Pen = new Pen(new Color(0, 0, 0), 6);
        g.DrawLine(50, 400, 300, 400);
        g.DrawBezier(50, 500, 100, 450, 250, 550, 300, 500);
        g.Brush = new SolidColorBrush(red);
        g.FillRectangle(50, 50, 100, 100);
        g.FillEllipse(400, 50, 100, 100);
        g.Brush = new LinearGradientBrush(red, new Color(0, 0, 255));
        g.FillRectangle(200, 200, 200, 100);
        g.Brush = new HatchBrush(HatchStyle.Cross, new Color(0, 0, 0), new Color(255, 255, 255));
        g.FillRectangle(50, 200, 100, 100);
      });

      var pixel = Render(file);
      // On the 6-point line drawn along y = 400.
      Assert.Equal(new byte[] { 0, 0, 0 }, pixel(175, 400));
      Assert.Equal(new byte[] { 255, 0, 0 }, pixel(100, 100));
      Assert.Equal(new byte[] { 255, 0, 0 }, pixel(450, 100));
      // (404, 54) lies inside the circle's 100 × 100 square at (400, 50) but outside the circle.
      Assert.Equal(new byte[] { 255, 255, 255 }, pixel(404, 54));   // outside the ellipse's curve
      byte[] left = pixel(205, 250), right = pixel(395, 250);
      // Red at x = 205 fading to blue at x = 395 shows the gradient runs left to right.
      Assert.True(left[0] > 200 && left[2] < 50 && right[0] < 50 && right[2] > 200, "gradient " + string.Join(",", left.Concat(right)));
      // Row 250 across the hatched square (x 50..149) must hit both black lines and white gaps.
      var hatch = Enumerable.Range(50, 100).Select(x => pixel(x, 250)[0]).ToList();
      Assert.Contains((byte)0, hatch);
      Assert.Contains((byte)255, hatch);
    }

    [Fact]
    public void JpegFlateAndCcittImagesAreDecoded()
    {
      var compressors = new Image.Compressors.Compressor[] { Image.Compressors.JPEG, Image.Compressors.Flate, Image.Compressors.CCITT };
      string file = Pdf((d, g) =>
      {
        for (int i = 0; i < 3; i++)
        {
          var image = new Image(64, 32);   // black left half, white right half
          for (int x = 0; x < 64; x++) for (int y = 0; y < 32; y++) image.SetPixel(x, y, x < 32 ? new Color(0, 0, 0) : new Color(255, 255, 255));
          image.Preferences.Compressor = compressors[i];
          // CCITT encodes bilevel images, so the third image is converted to black and white
          // first.
          if (i == 2) image.Preferences.Converter = Image.Converters.BW;
          // Drawn at 128 × 64, twice the image's size: x 50..113 is black and x 114..177 white.
          g.DrawImage(image, 50, 50 + i * 100, 128, 64);
        }
      });

      // Column 8 of pdfimages -list is the encoding, after two header lines. Flate images are
      // listed as "image".
      Assert.Equal(new[] { "jpeg", "image", "ccitt" }, Run.Tool("pdfimages", "-list", file).Split('\n').Skip(2).Where(l => l.Length > 0).Select(l => Regex.Split(l.Trim(), @"\s+")[8]));
      var pixel = Render(file);
      for (int i = 0; i < 3; i++)
      {
        // Ranges rather than exact values leave room for JPEG's loss at the edges.
        Assert.InRange(pixel(80, 80 + i * 100)[0], 0, 40);
        Assert.InRange(pixel(150, 80 + i * 100)[0], 215, 255);
      }
    }

    [Fact]
    public void BookmarksAttachmentAndLinkAreFound()
    {
      byte[] notes = System.Text.Encoding.ASCII.GetBytes("attached notes");
      string file = Pdf((d, g) =>
      {
        Obmevel.PDF.IBookmark chapter = d.AddBookmark(0, 72, 72, "Chapter 1", true);
        chapter.AddBookmark(0, 72, 300, "Section 1.1", false).AddBookmark(0, 72, 400, "Point 1.1.1", false);
        d.AddBookmark(0, 72, 500, "Chapter 2", false);
        d.AttachFile(new MemoryStream(notes), "notes.txt", "text/plain", "Notes");
        g.StartHyperlink("https://example.com/techwriter");
        Text(g, "link");
        g.EndHyperlink();
      });

      string outlines = Regex.Replace(Run.Tool("qpdf", "--json", "--json-key=outlines", file), @"\s", "");
      // Whitespace is stripped so the pattern ignores qpdf's layout. Point 1.1.1 sits in Section
      // 1.1, inside Chapter 1, and Chapter 2 comes last.
      Assert.Matches(@"""kids"":\[\{""dest"".*""kids"":\[\{.*""title"":""Point1\.1\.1""\}\].*""title"":""Section1\.1""\}\].*""title"":""Chapter1"".*""title"":""Chapter2""", outlines);
      Assert.Contains("1: notes.txt", Run.Tool("pdfdetach", "-list", file));
      Run.Tool("pdfdetach", "-save", "1", "-o", file + ".txt", file);
      Assert.Equal(notes, File.ReadAllBytes(file + ".txt"));
      Assert.Contains("https://example.com/techwriter", Run.Tool("pdfinfo", "-url", file));
    }

    [Theory]
    [InlineData(CipherType.Default, "R = 3")]
    [InlineData(CipherType.AES, "R = 4")]
    public void EncryptedFileOpensWithItsUserPasswordAndStatesItsPermissions(CipherType cipher, string revision)
    {
      string file = Pdf((d, g) =>
      {
        d.Cipher = cipher;
        d.User = "reader";
        d.Owner = "owner";
        d.Permissions.Print = false;
        d.Permissions.Copy = false;
        Text(g, "Secret text");
      }, "reader");

      var locked = Run.ToEnd(Run.Start("qpdf", "--check", file));
      // Without a password qpdf can't open the file and exits with 2.
      Assert.Equal(2, locked.Item1);
      Assert.Contains("invalid password", locked.Item2 + locked.Item3);
      string encryption = Run.Tool("qpdf", "--show-encryption", "--password=reader", file);
      Assert.Contains(revision, encryption);
      Assert.Contains("print low resolution: not allowed", encryption);
      Assert.Contains("extract for any purpose: not allowed", encryption);
      Assert.Contains("modify other: allowed", encryption);
      Assert.Contains("Secret text", Run.Tool("pdftotext", "-upw", "reader", file, "-"));
      // A user password set alone still locks the file.
      Assert.Equal(2, Run.ToEnd(Run.Start("qpdf", "--check", Pdf((d, g) => { d.Cipher = cipher; d.User = "reader"; }, "reader"))).Item1); // a user password alone
    }

    [Fact]
    public void SignedFileHasASignatureThatAReaderFinds()
    {
      string key = System.IO.Path.GetTempFileName();
      // A self-signed certificate valid for two days; -nodes leaves the key unencrypted before it
      // is packed into the PKCS#12 file.
      Run.Tool("openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-days", "2", "-subj", "/CN=TechWriterTest", "-keyout", key + ".key", "-out", key + ".crt");
      Run.Tool("openssl", "pkcs12", "-export", "-keypbe", "PBE-SHA1-3DES", "-certpbe", "PBE-SHA1-3DES", "-macalg", "sha1", "-passout", "pass:x", "-inkey", key + ".key", "-in", key + ".crt", "-out", key);
      var certificate = new X509Certificate2(key, "x", X509KeyStorageFlags.Exportable);
      string file = Pdf((d, g) => { d.Sign(certificate, "Approval", "Lab", "test@example.com"); Text(g, "Signed text"); });

      string signatures = Run.Tool("pdfsig", file);
      Assert.Contains("Signer Certificate Common Name: TechWriterTest", signatures);
      Assert.Contains("Signature Validation: Signature is Valid.", signatures);
    }
  }
}
