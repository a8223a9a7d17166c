/*
 * Converts a small HTML subset into runs on a Text object. Read walks the elements produced by the
 * HTML Reader and keeps the current font name, size, style flags, color and hyperlink as local
 * state. It calls Text.AddContent for each text run, collapsed space, line break or image. Font
 * tags save and restore their state through a stack, while b, i and u switch flags on and off.
 * Fonts, brushes and styles are cached per reader instance, so runs with the same formatting share
 * one object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Obmevel.Graphics;
using Obmevel.HTML;
using Obmevel.Utils;

namespace Obmevel.Report.Text {
    #region Classes

    internal partial class HTMLReader {
        #region Fields

        /// <summary>
        /// Maps lower-cased tag names to the codes the switch statements in Read dispatch on; any
        /// tag not listed here is ignored on both open and close.
        /// </summary>
        private static Dictionary<string, short> _symbols;
        /// <summary>
        /// Point sizes used when Read normalizes a size attribute: the value, clamped to 0..7,
        /// indexes this eight-entry table.
        /// </summary>
        private static int[] _fontSizes;

        /// <summary>
        /// Brush cache keyed by color, filled by GetBrush.
        /// </summary>
        private Dictionary<Color, Brush> _brushHash;
        /// <summary>
        /// Base that relative sizes such as "+2" are added to or subtracted from when normalizing.
        /// </summary>
        private int _baseFontSize;

        #endregion

        #region Constructors

        static HTMLReader() {
            _fontSizes = new int[] { 6, 8, 10, 12, 14, 18, 24, 36 };

            _symbols = new Dictionary<string, short>(10);
            _symbols.Add("b", 1);
            _symbols.Add("i", 2);
            _symbols.Add("u", 3);
            _symbols.Add("font", 4);
            _symbols.Add("a", 5);
            _symbols.Add("br", 6);
            _symbols.Add("p", 7);
            _symbols.Add("img", 8);
        }

        /// <summary>
        /// Each reader starts with empty caches that live as long as the reader, so calling Read
        /// again on the same reader reuses the fonts, brushes and styles built earlier.
        /// </summary>
        public HTMLReader() {
            _brushHash    = new Dictionary<Color, Brush>(25);
            _fontHash     = new Dictionary<Font.HashKey, Font>(25);
            _styleHash    = new Dictionary<Style.ShortHashKey, Style>(25);
            _baseFontSize = 3;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Appends the parsed content to text. normalize selects how a font size attribute is read:
        /// as an HTML size step mapped through _fontSizes, or as a point size that is taken
        /// directly or added to the current one.
        /// </summary>
        public void Read(Text text, string content, bool normalize) {
            Font font      = text.Style.Font;
            Brush brush    = text.Style.Brush;

            string name      = font.Name;
            float  size      = font.Size;
            FontStyle style  = font.Style;
            // Black is the starting color unless the text's brush is a solid color, so the
            // starting style always gets a solid brush even when the text's own brush is of
            // another type.
            Color  color     = Obmevel.Graphics.Colors.Black;
            if(brush.Type == BrushType.SolidColor) {
                color = ((SolidColorBrush)brush).Color;
            }

            Style     style_     = GetStyle(GetFont(name, size, style), GetBrush(color));
            Hyperlink hyperlink_ = null;

            // A font start tag pushes name, size and color, and the matching end tag pops them;
            // bold, italic and underline flags are not saved, so they carry across font
            // boundaries.
            Stack<FontState> fontStack_ = new Stack<FontState>();

            StringReader stringReader_ = new StringReader(content);
            Reader       reader_       = new Reader(stringReader_);

            // True at the start and after a space or line break, so runs of white space collapse
            // to one space and leading white space is dropped.
            bool wordEnd_ = true;
            while(true) {
                Obmevel.HTML.Element element_ = reader_.Next();
                // A null element means the input is exhausted.
                if(element_ == null) {
                    stringReader_.Close();
                    return;
                }

                switch(element_.Type) {
                    case Obmevel.HTML.ElementType.Content: {
                        string text_ = ((Content)element_).Text;

                        // Empty text adds nothing and leaves wordEnd_ unchanged.
                        if(string.IsNullOrEmpty(text_)) {
                            break;
                        }

                        text.AddContent(text_, style_, hyperlink_);
                        wordEnd_ = false;
                        break;
                    }
                    case Obmevel.HTML.ElementType.WhiteSpace: {
                        if(wordEnd_) {
                            break;
                        }

                        text.AddContent(' ', style_, hyperlink_);
                        wordEnd_ = true;
                        break;
                    }
                    case Obmevel.HTML.ElementType.StartTag: {
                        StartTag startTag_ = (StartTag)element_;

                        string name_ = startTag_.Name.ToLower();
                        // Unknown tags are skipped together with their attributes.
                        if(!_symbols.ContainsKey(name_)) {
                            break;
                        }

                        short symbol_ = _symbols[name_];
                        switch(symbol_) {
                            case 1: {
                                style |= FontStyle.Bold;
                                style_ = GetStyle(GetFont(name, size, style), style_.Brush);
                                break;
                            }
                            case 2: {
                                style |= FontStyle.Italic;
                                style_ = GetStyle(GetFont(name, size, style), style_.Brush);
                                break;
                            }
                            case 3: {
                                style |= FontStyle.Underline;
                                style_ = GetStyle(GetFont(name, size, style), style_.Brush);
                                break;
                            }
                            case 4: {
                                // Saved before any attribute is read, so the end tag restores the
                                // values that were in force before this tag.
                                fontStack_.Push(new FontState(name, size, color));

                                // A "name" attribute overrides "face"; an empty name, Symbol or
                                // System is replaced by Arial.
                                name  = startTag_.GetAttribute("face", name);
                                name  = startTag_.GetAttribute("name", name);
                                if(name == "" || name == "Symbol" || name == "System") {
                                    name = "Arial";
                                }

                                // Any failure while reading the size is swallowed, such as an
                                // empty value at temp_[0] or an unparsable number. Each assignment
                                // comes after its conversion, so size then keeps its previous
                                // value.
                                try {
                                    string temp_ = startTag_.GetAttribute("size", (string)null);
                                    if(temp_ != null) {
                                        switch(temp_[0]) {
                                            case '+': {
                                                if(temp_.Length > 1) {
                                                    temp_ = temp_.Substring(1, temp_.Length - 1);
                                                    // Example with normalize: size="+2" gives 3 + 2 = 5,
                                                    // which later maps to _fontSizes[5] = 18; the int
                                                    // cast truncates fractions.
                                                    if(normalize) {
                                                        size = _baseFontSize + (int)Convert.ToDouble(temp_, Converter.NumberFormatInfo);
                                                    } else {
                                                        size += (float)Convert.ToDouble(temp_, Converter.NumberFormatInfo);
                                                    }
                                                }
                                                break;
                                            }
                                            case '-': {
                                                if(temp_.Length > 1) {
                                                    temp_ = temp_.Substring(1, temp_.Length - 1);
                                                    if(normalize) {
                                                        // Example with normalize: size="-5" gives 3 - 5 =
                                                        // -2, clamped to 0, which maps to 6.
                                                        size = _baseFontSize - (int)Convert.ToDouble(temp_, Converter.NumberFormatInfo);
                                                    } else {
                                                        size -= (float)Convert.ToDouble(temp_, Converter.NumberFormatInfo);
                                                    }
                                                }
                                                break;
                                            }
                                            default: {
                                                // An unsigned value is absolute: with normalize it
                                                // is a step index, otherwise a point size.
                                                size = (float) Convert.ToDouble(temp_, Converter.NumberFormatInfo);
                                                break;
                                            }
                                        }

                                        // Clamping keeps the index inside the table. Without
                                        // normalize, a zero or negative result, such as "-20" on a
                                        // 12-point font, falls back to 12.
                                        if(normalize) {
                                            if(size < 0) {
                                                size = 0;
                                            }
                                            if(size > 7) {
                                                size = 7;
                                            }
                                            size = _fontSizes[(int)size];
                                        } else if(size <= 0) {
                                            size = 12;
                                        }
                                    }
                                } catch {
                                }

                                color  = startTag_.GetAttribute("color", color);

                                // The brush is rebuilt from color here, so it replaces whatever
                                // brush the previous style carried.
                                style_ = GetStyle(GetFont(name, size, style), GetBrush(color));
                                break;
                            }
                            case 5: {
                                // An anchor without href leaves the current hyperlink, if any, in
                                // place.
                                string href_ = startTag_.GetAttribute("href", (string)null);
                                if(href_ == null) {
                                    break;
                                }

                                hyperlink_ = new Hyperlink(href_);
                                break;
                            }
                            case 6: {
                                // br adds one newline and p adds two; both set wordEnd_, so white
                                // space right after them is dropped.
                                text.AddContent("\n", style_, hyperlink_);
                                wordEnd_ = true;
                                break;
                            }
                            case 7: {
                                text.AddContent("\n\n", style_, hyperlink_);
                                wordEnd_ = true;
                                break;
                            }
                            case 8: {
                                // When the report has a path resolver, src is passed through it
                                // before loading. Width and height attributes default to the
                                // image's own dimensions and are converted from pixels to points.
                                try {
                                    string reference_ = startTag_.GetAttribute("src", (string)null);
                                    if(reference_ != null) {
                                        Obmevel.Graphics.Image image_ = null;
                                        if(text.Report.PathResolver != null) {
                                            image_ = new Obmevel.Graphics.Image(text.Report.PathResolver.Resolve(reference_));
                                        } else {
                                            image_ = new Obmevel.Graphics.Image(reference_);
                                        }

                                        float width_  = Converter.PixelsToPoints(startTag_.GetAttribute("width",  image_.Width));
                                        float height_ = Converter.PixelsToPoints(startTag_.GetAttribute("height", image_.Height));

                                        ImageAlignment alignment_ = ImageAlignment.Bottom;

                                        // Matching is against exact lower-case strings; any other
                                        // value keeps Bottom.
                                        string temp_ = startTag_.GetAttribute("align", "bottom");
                                        if(temp_ == "top")    { alignment_ = ImageAlignment.Top;    }
                                        if(temp_ == "middle") { alignment_ = ImageAlignment.Middle; }
                                        if(temp_ == "bottom") { alignment_ = ImageAlignment.Bottom; }
                                        if(temp_ == "left")   { alignment_ = ImageAlignment.Left;   }
                                        if(temp_ == "right")  { alignment_ = ImageAlignment.Right;  }

                                        // Images whose GetPhotoFactor is below 25 are switched to
                                        // the Flate compressor.
                                        if(image_.GetPhotoFactor() < 25) {
                                            image_.Preferences.Compressor = Obmevel.Graphics.Image.Compressors.Flate;
                                        }

                                        text.AddContent(image_, new Size(width_, height_), alignment_, hyperlink_);
                                    }
                                    // Set even when src is missing, so following white space
                                    // yields a space; an exception while loading or adding the
                                    // image skips the image silently.
                                    wordEnd_ = false;
                                } catch {
                                }
                                break;
                            }
                        }

                        break;
                    }
                    case Obmevel.HTML.ElementType.EndTag: {
                        EndTag endTag_ = (EndTag)element_;

                        string name_ = endTag_.Name.ToLower();
                        if(!_symbols.ContainsKey(name_)) {
                            break;
                        }

                        short symbol_ = _symbols[name_];
                        switch(symbol_) {
                            case 1: {
                                // Closing clears the flag outright, however many matching start
                                // tags are open.
                                style &= ~FontStyle.Bold;
                                style_ = GetStyle(GetFont(name, size, style), style_.Brush);
                                break;
                            }
                            case 2: {
                                style &= ~FontStyle.Italic;
                                style_ = GetStyle(GetFont(name, size, style), style_.Brush);
                                break;
                            }
                            case 3: {
                                style &= ~FontStyle.Underline;
                                style_ = GetStyle(GetFont(name, size, style), style_.Brush);
                                break;
                            }
                            case 4: {
                                // A font end tag with nothing saved is ignored.
                                if(fontStack_.Count <= 0) {
                                    break;
                                }

                                FontState state_ = fontStack_.Pop();
                                name  = state_.Name;
                                size  = state_.Size;
                                color = state_.Color;
                                // Style flags keep their current value; only name, size and color
                                // come from the saved state.
                                style_ = GetStyle(GetFont(name, size, style), GetBrush(color));
                                break;
                            }
                            case 5: {
                                // Content after this carries no link until another anchor with
                                // href opens.
                                hyperlink_ = null;
                                break;
                            }
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the cached style for this font and brush pair, creating and storing it on the
        /// first request, so equal pairs always yield the same instance.
        /// </summary>
        private Style GetStyle(Font font, Brush brush) {
            Style.ShortHashKey key_ = new Style.ShortHashKey(font, brush);
            if(_styleHash.ContainsKey(key_)) {
                return _styleHash[key_];
            }

            Style style = new Style(font, brush);
            _styleHash.Add(key_, style);
            return style;
        }

        /// <summary>
        /// Same lookup-or-create pattern, producing one SolidColorBrush per distinct color.
        /// </summary>
        private Brush GetBrush(Color color) {
            if(_brushHash.ContainsKey(color)) {
                return _brushHash[color];
            }

            SolidColorBrush brush = new SolidColorBrush(color);
            _brushHash.Add(color, brush);
            return brush;
        }

        /// <summary>
        /// Same pattern for fonts keyed by name, size and style flags; Read calls it whenever any
        /// of these three change.
        /// </summary>
        private Font GetFont(string name, float size, FontStyle style) {
            Font.HashKey key_ = new Font.HashKey(name, size, style);
            if(_fontHash.ContainsKey(key_)) {
                return _fontHash[key_];
            }

            Font font = new Font(name, size, style);
            _fontHash.Add(key_, font);
            return font;
        }

        #endregion
    }

    #endregion
}
