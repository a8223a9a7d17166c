using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.Xml;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter.XmlEditor
{
    /// <summary>
    /// The control that edits an annotation's text: the DocBook of a description or remarks, shown
    /// and typed as plain text (paragraphs apart by an empty line, lines kept as line breaks).
    /// </summary>
    public class XmlEditorControl : UserControl
    {
        /// <summary>
        /// The inner box fills the control and takes Enter as a line break, so the plain text can
        /// hold paragraphs.
        /// </summary>
        private TextBox mText = new TextBox();

        public XmlEditorControl()
        {
            mText.Multiline = true;
            mText.AcceptsReturn = true;
            mText.ScrollBars = ScrollBars.Vertical;
            mText.Dock = DockStyle.Fill;
            // Edits in the inner box are raised as this control's own TextChanged, so listeners on
            // the control see typing.
            mText.TextChanged += delegate { OnTextChanged(EventArgs.Empty); };
            Controls.Add(mText);
        }

        /// <summary>
        /// Gets and sets the DocBook the editor holds; null when it is empty.
        /// </summary>
        public DocBookFragment Xml
        {
            get
            {
                CommentBlock block = CommentBlock.FromPlainText(mText.Text);
                if (block.Summary == null)
                {
                    return null;
                }
                Collection<XmlNode> nodes = new Collection<XmlNode>();
                // Summary nodes come first, then remarks, in one fragment; the split between the
                // two is not kept.
                foreach (DocBookFragment part in new DocBookFragment[] { block.Summary, block.Remarks })
                {
                    if (part != null)
                    {
                        foreach (XmlNode node in part.Nodes)
                        {
                            nodes.Add(node);
                        }
                    }
                }
                return new DocBookFragment(nodes);
            }
            set
            {
                CommentBlock block = new CommentBlock();
                block.Summary = value;
                string text = value == null ? string.Empty : block.Format(CommentModel.PlainText, false).Trim();
                // Line ends become \n first, then \r\n, so text that already has \r\n does not
                // gain a second \r; a multiline TextBox breaks lines only at \r\n.
                mText.Text = text.Replace("\r\n", "\n").Replace("\n", "\r\n");
            }
        }

        public override string Text
        {
            get { return mText.Text; }
            set { mText.Text = value; }
        }
    }
}
