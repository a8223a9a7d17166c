/*
 * Runs the main window of a database documentation tool, or, through the three-argument
 * constructor, a console build whose window is never shown. The window holds one DatabaseProject
 * in mProject. ShowProject rebuilds the tree from it, tagging each node with a Target, and
 * selecting a node makes ShowSelected fill the property grid and the annotation editor. Editor
 * changes go back through Annotate into the project's or a source's annotation list. Every change
 * passes through SetDirty, so the title gains an asterisk and ConfirmDiscard asks before the
 * project is replaced or the window closes. Menu actions run through Item and Try, so their
 * exceptions become message boxes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using Jaltetor.TechWriter.Common;
using Jaltetor.TechWriter.Database;
using Jaltetor.TechWriter.XmlEditor;

namespace Jaltetor.TechWriter
{
    /// <summary>
    /// The main window of TechWriter for Databases: a tree of the project's sources, their items and the
    /// outputs; beside it the selected item's annotations, the selected object's properties and the options.
    /// </summary>
    public class MainForm : Form
    {
        private const string ProgramName = "TechWriter for Databases";
        private const string ProjectFilter = "TechWriter projects (*.xml)|*.xml|All files (*.*)|*.*";
        private const string CsvFilter = "CSV files (*.csv)|*.csv", XmlFilter = "XML files (*.xml)|*.xml";

        /// <summary>
        /// The kinds of source the Sources/Add menu offers, each with the page that sets it up.
        /// </summary>
        private static readonly Tuple<string, Type, Type>[] SourceKinds = {
            Tuple.Create("&SQL Server...", typeof(SqlServerSource), typeof(SqlServerSourcePage)),
            Tuple.Create("&Oracle...", typeof(OracleSource), typeof(OracleSourcePage)),
            Tuple.Create("&Access...", typeof(AccessSource), typeof(AccessSourcePage)),
            Tuple.Create("SA&S...", typeof(SasSource), typeof(SasSourcePage)) };

        /// <summary>
        /// What a node of the tree stands for: the object the property grid shows, and the key of its annotations
        /// (the project's when Source is null; Top is the table, view, procedure or source the item is or is in).
        /// </summary>
        private class Target
        {
            public object Object;
            public Source Source;
            public string Type, Name, ParentType;
            public IDescribable Top;
        }

        /// <summary>
        /// StopSplash closes this window and clears the field, so a second call does nothing.
        /// </summary>
        private Form mSplash;
        private MenuStrip mMenu;
        private DatabaseProject mProject;
        private readonly TechWriterLicense mLicense = new TechWriterLicense();
        private TreeView mTree;
        private TabControl mTabs;
        private Label mHeading;
        private TextBox mTitle;
        private XmlEditorControl mDescription, mRemarks;
        private PropertyGrid mGrid;
        private DatabaseOptionsTab mOptions;
        private ToolStripStatusLabel mStatus;
        private ToolStripMenuItem mViewAfterBuild;
        /// <summary>
        /// True while ShowSelected writes into the editor controls. The TextChanged handlers then
        /// reach Annotate, which returns early so shown text is not stored back as annotations.
        /// </summary>
        private bool mShowing;

        /// <summary>
        /// Starts with an empty, unsaved project so mProject is never null for the menu handlers,
        /// then shows the splash window.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            ShowProject(new DatabaseProject());
            ShowSplash();
        }

        public MainForm(string projectFile)
            : this()
        {
            // The default constructor has already shown an empty project; if the file can't be
            // read that project stays and the user is told.
            if (!OpenProject(projectFile))
            {
                MessageBox.Show(this, CannotOpen(projectFile), "TechWriter", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The console build: opens the project, refreshes its sources when asked and builds the
        /// named output (or all of them), all within the constructor. Errors are thrown to the
        /// console's exception handler, which prints them.
        /// </summary>
        public MainForm(string projectFile, string outputType, bool refresh)
        {
            // The controls are still built because OpenProject shows the project in the tree and
            // the options tab.
            InitializeComponent();
            if (!OpenProject(projectFile))
            {
                throw new InvalidDataException(CannotOpen(projectFile));
            }
            if (refresh)
            {
                // Each source reloads its items from its database; an exception here stops the run
                // before any output is built.
                foreach (Source source in mProject.Sources)
                {
                    Console.WriteLine("Refreshing source " + source.Name);
                    source.Load(mProject);
                }
            }
            if (outputType == null)
            {
                Console.WriteLine("Building all outputs");
                // The last argument is the same flag the window takes from View After Build; the
                // console always passes false.
                mProject.Build(mLicense, false);
            }
            else
            {
                Console.WriteLine("Building output " + outputType);
                // The named overload returns false when no output has that name, which the console
                // turns into an exception.
                if (!mProject.Build(mLicense, outputType, false))
                {
                    throw new ArgumentException("The project has no output named " + outputType + ".");
                }
            }
            Console.WriteLine("Build succeeded: output in " + mProject.OutputPath);
        }

        /// <summary>
        /// Creates every control and menu in code. Selecting a tree node drives ShowSelected; the
        /// three editors' TextChanged events write annotations through Annotate; a property grid
        /// edit marks the project dirty and relabels the selected node. In each foreach, the loop
        /// value is copied to a local before a delegate captures it, so each menu item keeps its
        /// own kind. The two XML editors share the spare height at 50% each, while the other rows
        /// size to content. FormClosing cancels the close when ConfirmDiscard returns false.
        /// </summary>
        private void InitializeComponent()
        {
            Text = ProgramName;
            ClientSize = new Size(980, 640);
            StartPosition = FormStartPosition.CenterScreen;

            mTree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
            mTree.AfterSelect += delegate { ShowSelected(); };
            mHeading = new Label { AutoSize = true, Font = new Font(Font, FontStyle.Bold), Margin = new Padding(3, 6, 3, 6) };
            mTitle = new TextBox { Dock = DockStyle.Fill };
            mDescription = new XmlEditorControl { Dock = DockStyle.Fill };
            mRemarks = new XmlEditorControl { Dock = DockStyle.Fill };
            mTitle.TextChanged += delegate { Annotate(AnnotationType.Title, mTitle.Text, null); };
            mDescription.TextChanged += delegate { Annotate(AnnotationType.Description, null, mDescription.Xml); };
            mRemarks.TextChanged += delegate { Annotate(AnnotationType.Remarks, null, mRemarks.Xml); };
            TableLayoutPanel editor = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1 };
            foreach (Control control in new Control[] { mHeading, new Label { Text = "Title", AutoSize = true }, mTitle,
                new Label { Text = "Description", AutoSize = true }, mDescription, new Label { Text = "Remarks", AutoSize = true }, mRemarks })
            {
                editor.RowStyles.Add(control is XmlEditorControl ? new RowStyle(SizeType.Percent, 50) : new RowStyle(SizeType.AutoSize));
                editor.Controls.Add(control);
            }
            mGrid = new PropertyGrid { Dock = DockStyle.Fill };
            mGrid.PropertyValueChanged += delegate { SetDirty(); RenameSelected(); };
            mOptions = new DatabaseOptionsTab { Location = new Point(0, 0) };
            mTabs = new TabControl { Dock = DockStyle.Fill };
            mTabs.TabPages.Add(new TabPage("Annotations"));
            mTabs.TabPages[0].Controls.Add(editor);
            mTabs.TabPages.Add(new TabPage("Properties"));
            mTabs.TabPages[1].Controls.Add(mGrid);
            mTabs.TabPages.Add(new TabPage("Options") { AutoScroll = true });
            mTabs.TabPages[2].Controls.Add(mOptions);
            SplitContainer split = new SplitContainer { Size = ClientSize, Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel1, SplitterDistance = 300 };
            split.Panel1.Controls.Add(mTree);
            split.Panel2.Controls.Add(mTabs);

            mMenu = new MenuStrip();
            ToolStripMenuItem addSource = new ToolStripMenuItem("&Add");
            foreach (Tuple<string, Type, Type> kind in SourceKinds)
            {
                Tuple<string, Type, Type> k = kind;
                addSource.DropDownItems.Add(Item(k.Item1, delegate { AddSource(k.Item2, k.Item3); }));
            }
            ToolStripMenuItem addOutput = new ToolStripMenuItem("&Add");
            foreach (Type kind in OutputKinds())
            {
                Type k = kind;
                addOutput.DropDownItems.Add(Item(k.Name.Replace("Output", ""), delegate { AddOutput(k); }));
            }
            mViewAfterBuild = new ToolStripMenuItem("&View After Build") { CheckOnClick = true };
            mMenu.Items.Add(Menu("&File",
                Item("&New", delegate { if (ConfirmDiscard()) ShowProject(new DatabaseProject()); }, Keys.Control | Keys.N),
                Item("&Open...", OpenProject, Keys.Control | Keys.O),
                Item("&Save", delegate { SaveProject(false); }, Keys.Control | Keys.S),
                Item("Save &As...", delegate { SaveProject(true); }),
                Item("E&xit", Close)));
            mMenu.Items.Add(Menu("&Sources", addSource,
                Item("&Edit...", delegate { EditSource(SelectedSource()); }),
                Item("&Refresh", delegate { RefreshSource(SelectedSource()); }),
                Item("Re&move", delegate { Source s = SelectedSource(); Remove(mProject.Sources, s, s.Name); })));
            mMenu.Items.Add(Menu("&Annotations",
                Item("Import &CSV...", delegate { WithFile(false, CsvFilter, path => { Annotation.Import(mProject, path); AnnotationsChanged(); }); }),
                Item("Import &XML...", delegate { WithFile(false, XmlFilter, path => { Annotation.ImportXml(mProject, path); AnnotationsChanged(); }); }),
                Item("&Export CSV...", delegate { WithFile(true, CsvFilter, path => Annotation.Export(mProject, path)); }),
                PerModel("Export XM&L", model => WithFile(true, XmlFilter, path => ExportXml(model, path)), CommentModel.Html, CommentModel.JavaDoc, CommentModel.XmlComments),
                PerModel("&Write Script", WriteScript, (CommentModel[])Enum.GetValues(typeof(CommentModel))),
                Item("&Minimize", delegate { mProject.Sources.ForEach(source => source.MinimizeAnnotations()); AnnotationsChanged(); }),
                Item("&Remove Mismatched...", RemoveMismatched)));
            mMenu.Items.Add(Menu("&Outputs", addOutput,
                Item("Re&move", delegate { Output o = SelectedOutput(); Remove(mProject.Outputs, o, o.Name); }),
                Item("&Build All", delegate { Build(null); }, Keys.F5),
                Item("Build &Selected", delegate { Build(SelectedOutput().Name); }, Keys.Shift | Keys.F5),
                mViewAfterBuild));
            mMenu.Items.Add(Menu("&Help",
                Item("Check for &Updates", delegate { CheckForUpdates(false); }),
                Item("&About", delegate { MessageBox.Show(this, VersionText, "About TechWriter"); })));
            StatusStrip status = new StatusStrip();
            mStatus = new ToolStripStatusLabel();
            status.Items.Add(mStatus);

            Controls.Add(split);
            Controls.Add(status);
            Controls.Add(mMenu);
            MainMenuStrip = mMenu;
            FormClosing += delegate(object sender, FormClosingEventArgs e) { e.Cancel = !ConfirmDiscard(); };
        }

        /// <summary>
        /// Puts the items under one top-level menu.
        /// </summary>
        private static ToolStripMenuItem Menu(string text, params ToolStripItem[] items)
        {
            ToolStripMenuItem menu = new ToolStripMenuItem(text);
            menu.DropDownItems.AddRange(items);
            return menu;
        }

        /// <summary>
        /// A menu item whose errors are shown to the user.
        /// </summary>
        private ToolStripMenuItem Item(string text, Action action, Keys keys = Keys.None)
        {
            // The click handler runs the action through Try, so any exception becomes a message
            // box instead of an unhandled error.
            return new ToolStripMenuItem(text, null, delegate { Try(action); }) { ShortcutKeys = keys };
        }

        /// <summary>
        /// Makes a submenu with one item per comment model, labelled with the enum name; each item
        /// passes its own model to the action.
        /// </summary>
        private ToolStripMenuItem PerModel(string text, Action<CommentModel> action, params CommentModel[] models)
        {
            ToolStripMenuItem menu = new ToolStripMenuItem(text);
            foreach (CommentModel model in models)
            {
                // The local copy gives each delegate its own model; how a captured foreach
                // variable behaves depends on the C# version.
                CommentModel m = model;
                menu.DropDownItems.Add(Item(m.ToString(), delegate { action(m); }));
            }
            return menu;
        }

        private void Try(Action action)
        {
            // The wait cursor is restored in finally, whether the action returns or throws.
            Cursor = Cursors.WaitCursor;
            try
            {
                action();
            }
            catch (Exception e)
            {
                string message = e.Message;
                // Adds each inner message unless the text already contains it. An outer "Load
                // failed: timeout" with inner "timeout" adds nothing; a different inner message
                // goes on a new line.
                for (Exception inner = e.InnerException; inner != null; inner = inner.InnerException)
                {
                    if (!message.Contains(inner.Message)) message += Environment.NewLine + inner.Message;
                }
                MessageBox.Show(this, message, "TechWriter", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private static string CannotOpen(string path)
        {
            return "The project " + path + " could not be opened: it is missing or is not a TechWriter project file.";
        }

        /// <summary>
        /// Opens the project file; tells whether it could be read. The project keeps the file's full path, which its
        /// output folder is made from (a relative one would put the outputs' folders under the root).
        /// </summary>
        private bool OpenProject(string path)
        {
            // A missing file gives false without being read; a null result from Open also counts
            // as unreadable, and the current project then stays shown.
            DatabaseProject project = File.Exists(path) ? DatabaseProject.Open(Path.GetFullPath(path)) : null;
            if (project != null) ShowProject(project);
            return project != null;
        }

        private void OpenProject()
        {
            // Asks before discarding changes. Cancelling the file dialog does nothing, and an
            // unreadable file throws so Try shows the message.
            if (ConfirmDiscard()) WithFile(false, ProjectFilter, path => { if (!OpenProject(path)) throw new InvalidDataException(CannotOpen(path)); });
        }

        /// <summary>
        /// Saves the project to its file, or to a file the user picks (Save As, or a new project); tells whether it was saved.
        /// </summary>
        private bool SaveProject(bool saveAs)
        {
            // A never-saved project has no path, so Save asks for a file too. Cancelling returns
            // false, which ConfirmDiscard and Build take as "stop".
            string path = saveAs || mProject.Path == null ? AskFile(true, ProjectFilter) : mProject.Path;
            if (path == null) return false;
            mProject.Save(path);
            UpdateTitle();
            // The root node is relabelled with the project's name after saving, as the title is.
            mTree.Nodes[0].Text = mProject.Name;
            return true;
        }

        private bool ConfirmDiscard()
        {
            // Nothing can be lost when no project is loaded yet or it has no unsaved changes.
            if (mProject == null || !mProject.IsDirty) return true;
            switch (MessageBox.Show(this, "Save the changes to " + (mProject.Name ?? "the new project") + "?", "TechWriter", MessageBoxButtons.YesNoCancel))
            {
                // Yes allows the discard only if the save went through; cancelling the save dialog
                // keeps the project.
                case DialogResult.Yes: return SaveProject(false);
                case DialogResult.No: return true;
                // Cancel, or closing the box, keeps the current project.
                default: return false;
            }
        }

        private string AskFile(bool save, string filter)
        {
            using (FileDialog dialog = save ? (FileDialog)new SaveFileDialog() : new OpenFileDialog())
            {
                dialog.Filter = filter;
                // The dialog opens in the project file's folder when the project has one.
                if (mProject != null && mProject.Path != null) dialog.InitialDirectory = Path.GetDirectoryName(mProject.Path);
                return dialog.ShowDialog(this) == DialogResult.OK ? dialog.FileName : null;
            }
        }

        private void WithFile(bool save, string filter, Action<string> use)
        {
            string path = AskFile(save, filter);
            // A cancelled dialog skips the action.
            if (path != null) use(path);
        }

        private void SetDirty()
        {
            mProject.IsDirty = true;
            UpdateTitle();
        }

        private void UpdateTitle()
        {
            // A new, unchanged project shows only the program name. Otherwise an unsaved project
            // named Sales shows "Sales* - TechWriter for Databases", and a new edited one shows
            // "Untitled* - ...".
            Text = (mProject.Path == null && !mProject.IsDirty ? "" :
                (mProject.Name ?? "Untitled") + (mProject.IsDirty ? "*" : "") + " - ") + ProgramName;
        }

        /// <summary>
        /// Takes the changes of the options tab into the project.
        /// </summary>
        public void UpdateProject()
        {
            // Refreshes the grid so it shows values the options tab may have changed.
            SetDirty();
            mGrid.Refresh();
        }

        /// <summary>
        /// Shows the project: its title, the tree of its sources, their items and its outputs (the node selected
        /// before staying selected), and its options.
        /// </summary>
        private void ShowProject(DatabaseProject project)
        {
            // The selection is remembered by its path of node texts, because every node is
            // rebuilt. If no node has that path afterwards, for example after the selected output
            // was removed, the root is selected.
            string selected = mTree.SelectedNode == null ? null : mTree.SelectedNode.FullPath;
            mProject = project;
            UpdateTitle();
            mOptions.Bind(mProject);
            mTree.BeginUpdate();
            mTree.Nodes.Clear();
            // The root stands for the project's own annotations: no Source, type SourceItems and
            // an empty name form the key that ShowSelected and Annotate use for project-level
            // text.
            TreeNode root = AddNode(mTree.Nodes, mProject.Name ?? "Untitled", new Target { Object = mProject, Type = Source.SourceItems, Name = "" });
            foreach (Source source in mProject.Sources)
            {
                // Source nodes use the same SourceItems type with the source's name, and the
                // source itself as Top, so their annotations go into that source's list.
                TreeNode sourceNode = AddNode(root.Nodes, source.Name, new Target { Object = source, Source = source, Type = Source.SourceItems, Name = source.Name, Top = source });
                foreach (string type in source.GetTopLevelItemTypes())
                {
                    // Type group nodes carry no Object and no Top; ShowSelected shows them through
                    // an empty summary of that type.
                    TreeNode typeNode = AddNode(sourceNode.Nodes, type, new Target { Source = source, Type = type, Name = "" });
                    foreach (IDescribable item in source.GetTopLevelItems(type))
                    {
                        TreeNode itemNode = AddNode(typeNode.Nodes, item.Name, new Target { Source = source, Type = type, Name = item.Name, Top = item });
                        foreach (IDescribable subItem in source.GetSubItems(item, type))
                        {
                            // A sub-item takes the sub-item type, keeps the top-level type as
                            // ParentType and the top-level item as Top. From these Annotate builds
                            // the longer annotation key.
                            AddNode(itemNode.Nodes, subItem.Name, new Target { Source = source, Type = source.GetSubItemType(type), Name = subItem.Name, ParentType = type, Top = item });
                        }
                    }
                }
                sourceNode.Expand();
            }
            // The Outputs node has an empty Target, so selecting it clears the grid and disables
            // the editor.
            TreeNode outputs = AddNode(mTree.Nodes, "Outputs", new Target());
            foreach (Output output in mProject.Outputs)
            {
                AddNode(outputs.Nodes, output.Name, new Target { Object = output });
            }
            root.Expand();
            outputs.Expand();
            mTree.EndUpdate();
            // ShowSelected is also called directly, so the panels are filled even when setting the
            // selection raises no AfterSelect.
            mTree.SelectedNode = Find(mTree.Nodes, selected) ?? root;
            ShowSelected();
        }

        private static TreeNode Find(TreeNodeCollection nodes, string path)
        {
            foreach (TreeNode node in nodes)
            {
                // Depth-first search by full path; when two nodes share a path, such as two items
                // with the same name, the first in tree order wins.
                TreeNode found = node.FullPath == path ? node : Find(node.Nodes, path);
                if (found != null) return found;
            }
            return null;
        }

        private static TreeNode AddNode(TreeNodeCollection nodes, string text, Target target)
        {
            TreeNode node = nodes.Add(text);
            node.Tag = target;
            return node;
        }

        private Target Selected
        {
            // With no node selected an empty Target is returned, so callers see null fields rather
            // than a null reference.
            get { return mTree.SelectedNode == null ? new Target() : (Target)mTree.SelectedNode.Tag; }
        }

        private object SelectedObject()
        {
            return Selected.Object;
        }

        private Source SelectedSource()
        {
            // Every node under a source, from its type groups down to sub-items, carries the
            // Source, so any of them counts as selecting it.
            if (Selected.Source == null) throw new InvalidOperationException("Select a source (or an item of it) in the tree first.");
            return Selected.Source;
        }

        private Output SelectedOutput()
        {
            Output output = SelectedObject() as Output;
            if (output == null) throw new InvalidOperationException("Select an output in the tree first.");
            return output;
        }

        private void RenameSelected()
        {
            object selected = SelectedObject();
            // Runs after a property grid edit, so a renamed source or output shows its new name in
            // the tree.
            if (selected is Source) mTree.SelectedNode.Text = ((Source)selected).Name;
            if (selected is Output) mTree.SelectedNode.Text = ((Output)selected).Name;
        }

        /// <summary>
        /// Shows the selected object in the property grid and the selected item's annotated title, description
        /// and remarks (as the build shows them) in the editor.
        /// </summary>
        private void ShowSelected()
        {
            Target target = Selected;
            mGrid.SelectedObject = target.Object;
            mShowing = true;
            string title = null;
            DocBookFragment description = null, remarks = null;
            // Project root: title and description come from the project's annotations, falling
            // back to the project's own Title and Description; the project has no remarks.
            if (target.Type != null && target.Source == null)
            {
                Dictionary<string, Annotation> map = Annotation.ListToDictionary(mProject.Annotations);
                title = Annotation.GetText(map, new Annotation(target.Type, "", AnnotationType.Title), mProject.Title);
                description = Annotation.GetXml(map, new Annotation(target.Type, "", AnnotationType.Description), mProject.Description);
                mHeading.Text = "Project " + mProject.Name;
            }
            else if (target.Type != null)
            {
                // Source and item nodes show their texts after the source's annotations are
                // applied, so the editor shows what a build would write.
                IDescribable shown = Annotated(target);
                title = shown.Title;
                description = shown.Description;
                // Only tables, views, procedures and sources carry remarks; other items leave the
                // remarks editor empty.
                remarks = shown is DatabaseTable ? ((DatabaseTable)shown).Remarks : shown is DatabaseView ? ((DatabaseView)shown).Remarks :
                    shown is DatabaseProcedure ? ((DatabaseProcedure)shown).Remarks : shown is Source ? ((Source)shown).Remarks : null;
                // A type group shows "source: type" and a source shows "Source name". A top-level
                // item shows its type label and name, and a sub-item appends ", name" to its
                // parent's label and name.
                mHeading.Text = target.Top == null ? target.Source.Name + ": " + target.Type : target.Top is Source ? "Source " + target.Name :
                    target.Source.GetItemTypeLabel(target.ParentType ?? target.Type) + " " + target.Top.Name + (target.ParentType == null ? "" : ", " + target.Name);
            }
            else
            {
                mHeading.Text = target.Object is Output ? "Output " + ((Output)target.Object).Name : "";
            }
            // These assignments raise TextChanged, which Annotate ignores because mShowing is set.
            mTitle.Text = title;
            mDescription.Xml = description;
            mRemarks.Xml = remarks;
            // Sub-items take only a description, remarks exist only for sources and top-level
            // items, and nodes without a Type (outputs) allow no editing.
            mTitle.Enabled = target.Type != null && target.ParentType == null;
            mDescription.Enabled = target.Type != null;
            mRemarks.Enabled = target.Type != null && target.ParentType == null && target.Top != null;
            mShowing = false;
        }

        /// <summary>
        /// Gives the item of the target with its source's annotations applied, through the calls the build uses.
        /// </summary>
        private static IDescribable Annotated(Target target)
        {
            DatabaseSource source = (DatabaseSource)target.Source;
            Dictionary<string, Annotation> map = Annotation.ListToDictionary(source.Annotations);
            // For a sub-item the annotations are applied to its parent, so the parent's type is
            // the one passed on.
            string type = target.ParentType ?? target.Type;
            IDescribable top = target.Top;
            IDescribable shown;
            if (top is DatabaseTable) shown = source.ApplyAnnotations((DatabaseTable)top, map, top.Title);
            else if (top is DatabaseView) shown = source.ApplyAnnotations((DatabaseView)top, map, top.Title);
            else if (top is DatabaseProcedure) shown = source.ApplyAnnotations((DatabaseProcedure)top, type, map, top.Title);
            else if (top is DatabaseSource) shown = source.ApplyAnnotations(source, map, source.Title);
            else shown = source.ApplyAnnotations(new Summary(null, null, string.Empty, null), type, map, null);
            // A sub-item is looked up by name among the annotated parent's sub-items; Find returns
            // the first match, or null when none has the name.
            return target.ParentType == null ? shown : source.GetSubItems(shown, type).Find(item => item.Name == target.Name);
        }

        /// <summary>
        /// Keeps the edited text as the selected item's annotation, in its source or the project; an empty
        /// text removes the annotation, so that the item's own text is used.
        /// </summary>
        private void Annotate(AnnotationType type, string text, DocBookFragment xml)
        {
            Target target = Selected;
            // Skips writes caused by ShowSelected, and nodes with no annotation key.
            if (mShowing || target.Type == null) return;
            // Project-level texts go into the project's list, and everything under a source goes
            // into that source's list.
            List<Annotation> annotations = target.Source == null ? mProject.Annotations : target.Source.Annotations;
            Annotation annotation = target.ParentType == null ? new Annotation(target.Type, target.Name, type) :
                new Annotation(target.Type, target.Name, target.ParentType, target.Top.Name, type);
            // Any annotation with the same key is dropped first, leaving at most one per key; the
            // new one is added back only when it holds text.
            annotations.RemoveAll(a => a.Key == annotation.Key);
            // A title counts as empty when it is only whitespace; description and remarks count as
            // empty when the editor gives null XML.
            if (type == AnnotationType.Title ? text.Trim().Length > 0 : xml != null)
            {
                annotation.Text = text;
                annotation.Xml = xml;
                annotations.Add(annotation);
            }
            SetDirty();
        }

        /// <summary>
        /// Shows the page of a source in a dialog, bound to the source; tells whether the user finished it.
        /// </summary>
        private bool ShowSourcePage(Type pageType, Source source)
        {
            // The dialog and its page are disposed when the using block ends, after the result has
            // been read.
            using (Form dialog = new Form())
            {
                SourcePage page = (SourcePage)Activator.CreateInstance(pageType);
                Button ok = new Button { Text = "OK" }, cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
                buttons.Controls.AddRange(new Control[] { cancel, ok });
                page.Dock = DockStyle.Fill;
                dialog.Text = page.Heading;
                dialog.ClientSize = new Size(page.Width + 20, page.Height + 90);
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.Controls.Add(page);
                dialog.Controls.Add(new Label { Text = page.Summary, Dock = DockStyle.Top, Padding = new Padding(8, 0, 8, 0), Height = 24 });
                dialog.Controls.Add(new Label { Text = page.Heading, Dock = DockStyle.Top, Padding = new Padding(8, 6, 8, 0), Height = 26, Font = new Font(Font, FontStyle.Bold) });
                dialog.Controls.Add(buttons);
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                // IsValid(true) runs as the user edits and decides whether OK is enabled. Clicking
                // OK runs IsValid(false), and the dialog closes only when that passes.
                page.UIChanged += delegate { ok.Enabled = page.IsValid(true); };
                ok.Click += delegate { if (page.IsValid(false)) dialog.DialogResult = DialogResult.OK; };
                // Binding comes after the handlers are attached; OK's state is then set once for
                // the bound values.
                page.Bind(source);
                ok.Enabled = page.IsValid(true);
                return dialog.ShowDialog(this) == DialogResult.OK;
            }
        }

        private void AddSource(Type sourceType, Type pageType)
        {
            Source source = (Source)Activator.CreateInstance(sourceType);
            // The source joins the project only when its page is finished, and is loaded at once
            // so its items show in the tree.
            if (ShowSourcePage(pageType, source))
            {
                mProject.Sources.Add(source);
                SetDirty();
                RefreshSource(source);
            }
        }

        /// <summary>
        /// Edits a copy of the source with its page; the copy takes the source's place when the page is finished.
        /// </summary>
        private void EditSource(Source source)
        {
            // Editing a clone means Cancel leaves the original source untouched.
            Source copy = (Source)source.Clone();
            // The page type is looked up in SourceKinds by the source's runtime type.
            Tuple<string, Type, Type> kind = Array.Find(SourceKinds, k => k.Item2 == source.GetType());
            if (ShowSourcePage(kind.Item3, copy))
            {
                // The copy takes the original's index, so the order of sources is kept.
                mProject.Sources[mProject.Sources.IndexOf(source)] = copy;
                SetDirty();
                ShowProject(mProject);
            }
        }

        /// <summary>
        /// Reads the source's items anew from the database. A failed connection keeps the items the project holds.
        /// </summary>
        private void RefreshSource(Source source)
        {
            try
            {
                mStatus.Text = "Refreshing " + source.Name + "...";
                // Repaints the window so the status text shows before the load blocks it.
                Refresh();
                source.Load(mProject);
                SetDirty();
            }
            finally
            {
                // Whether the load returned or threw, the status shows the source's status and the
                // tree is rebuilt. An exception still goes on to Try, so the warning below is
                // shown only after a load that returned.
                mStatus.Text = source.Name + ": " + source.Status;
                ShowProject(mProject);
            }
            // A load can return with a warning, which is shown after the tree is updated.
            string warning = ((DatabaseSource)source).Warning;
            if (warning != null) MessageBox.Show(this, warning, source.Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void Remove<T>(List<T> list, T item, string name)
        {
            // Nothing is removed unless the user answers Yes.
            if (MessageBox.Show(this, "Remove " + name + " from the project?", "TechWriter", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                list.Remove(item);
                SetDirty();
                ShowProject(mProject);
            }
        }

        private void AnnotationsChanged()
        {
            SetDirty();
            ShowSelected();
        }

        /// <summary>
        /// Writes the annotations of the project and its sources as XML comments of the model, which Import XML reads.
        /// </summary>
        private void ExportXml(CommentModel model, string path)
        {
            // Writes a root Annotations element naming the model, then one Annotation element for
            // the project with its title and description, then each source's own elements.
            using (XmlWriter writer = XmlWriter.Create(path, new XmlWriterSettings { Indent = true }))
            {
                Dictionary<string, Annotation> map = Annotation.ListToDictionary(mProject.Annotations);
                writer.WriteStartElement("Annotations");
                writer.WriteAttributeString("model", model.ToString());
                writer.WriteStartElement("Annotation");
                writer.WriteAttributeString("title", Annotation.GetText(map, new Annotation(Source.SourceItems, "", AnnotationType.Title), mProject.Title));
                CommentBlock comment = new CommentBlock();
                // The project's description becomes the block's summary; null means no fallback
                // text.
                comment.Summary = Annotation.GetXml(map, new Annotation(Source.SourceItems, "", AnnotationType.Description), null);
                comment.FormatToXml(model, false, writer);
                writer.WriteEndElement();
                mProject.Sources.ForEach(source => source.WriteAnnotationsToXml(mProject, writer, model));
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes the script that puts the selected source's annotations into its database as comments of the model.
        /// </summary>
        private void WriteScript(CommentModel model)
        {
            // The source is checked before the file dialog opens, so with no source selected the
            // error comes without asking for a file.
            DatabaseSource source = (DatabaseSource)SelectedSource();
            WithFile(true, "Scripts (*.sql;*.bas;*.sas)|*.sql;*.bas;*.sas|All files (*.*)|*.*", path =>
            {
                using (StreamWriter writer = new StreamWriter(path))
                {
                    source.WriteAnnotationsToScript(writer, model);
                }
            });
        }

        private void RemoveMismatched()
        {
            // Collects one line per mismatched annotation, as "source: type name (annotation
            // type)".
            string list = "";
            foreach (Source source in mProject.Sources)
            {
                foreach (Annotation a in source.GetMismatchedAnnotations())
                {
                    list += Environment.NewLine + source.Name + ": " + a.ItemType + " " + a.ItemName + " (" + a.AnnotationType + ")";
                }
            }
            if (list.Length == 0)
            {
                MessageBox.Show(this, "Every annotation belongs to an item of its source.", "TechWriter");
            }
            else if (MessageBox.Show(this, "These annotations belong to items their source no longer has; remove them?" + list,
                "TechWriter", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // Each source is asked for its mismatches again and those are removed from its
                // list.
                mProject.Sources.ForEach(source => source.GetMismatchedAnnotations().ForEach(a => source.Annotations.Remove(a)));
                AnnotationsChanged();
            }
        }

        /// <summary>
        /// The kinds of output the Outputs/Add menu offers: those a project file holds (the XmlArrayItem attributes
        /// of DatabaseProject.Outputs) that can be made.
        /// </summary>
        private static List<Type> OutputKinds()
        {
            List<Type> kinds = new List<Type>();
            // Reads the XmlArrayItem attributes on DatabaseProject.Outputs, so every output type
            // listed there for serialization appears in the menu. Abstract types are skipped
            // because they can't be created.
            foreach (XmlArrayItemAttribute item in typeof(DatabaseProject).GetProperty("Outputs").GetCustomAttributes(typeof(XmlArrayItemAttribute), true))
            {
                if (!item.Type.IsAbstract) kinds.Add(item.Type);
            }
            // Sorted by type name with an ordinal comparison, so the menu order doesn't depend on
            // culture.
            kinds.Sort((a, b) => string.CompareOrdinal(a.Name, b.Name));
            return kinds;
        }

        /// <summary>
        /// Adds an output of the kind, named after the kind, writing a file named after the project.
        /// </summary>
        private void AddOutput(Type kind)
        {
            // A taken name gets a number, compared ignoring case. For HtmlOutput the label is
            // "Html"; with "Html" present the next is "Html 2", then "Html 3".
            string label = kind.Name.Replace("Output", ""), name = label;
            for (int i = 2; mProject.Outputs.Exists(o => name.Equals(o.Name, StringComparison.OrdinalIgnoreCase)); i++) name = label + " " + i;
            // A type with a (string, string) constructor gets the name and the project's name, or
            // the output's name when the project has none; other types use the parameterless
            // constructor.
            Output output = (Output)(kind.GetConstructor(new[] { typeof(string), typeof(string) }) != null ?
                Activator.CreateInstance(kind, name, mProject.Name ?? name) : Activator.CreateInstance(kind));
            output.Name = name;
            // A FileName set by the constructor is kept; otherwise the name plus ".xml" is used.
            output.FileName = output.FileName ?? name + ".xml";
            mProject.Outputs.Add(output);
            SetDirty();
            ShowProject(mProject);
            // The new output is the last child of the Outputs node, the second root node. It is
            // selected and the Properties tab is shown.
            mTree.SelectedNode = mTree.Nodes[1].LastNode;
            mTabs.SelectedIndex = 1;
        }

        /// <summary>
        /// Builds the named output, or all when the name is null, into the project's output folder.
        /// </summary>
        private void Build(string outputName)
        {
            // A never-saved project must be saved first, since its path sets the output folder;
            // cancelling the save cancels the build.
            if (mProject.Path == null && !SaveProject(true)) return;
            mStatus.Text = "Building...";
            Refresh();
            try
            {
                mProject.Build(mLicense, outputName, mViewAfterBuild.Checked);
            }
            catch
            {
                mStatus.Text = "Build failed.";
                // The status records the failure, and the exception is rethrown for Try to report.
                throw;
            }
            mStatus.Text = "Built " + (outputName ?? "all outputs") + " into " + mProject.OutputPath;
        }

        private static string VersionText
        {
            get
            {
                Version version = Assembly.GetExecutingAssembly().GetName().Version;
                // The text shows Minor and Revision as the release number, with Build last.
                return String.Format("TechWriter 200{0} for Databases Release {1}.{2} Build {3}", version.Major, version.Minor, version.Revision, version.Build);
            }
        }

        private void ShowSplash()
        {
            // A borderless window showing the version text; Refresh paints it at once, as the
            // message loop may not be running yet.
            mSplash = new Form();
            mSplash.FormBorderStyle = FormBorderStyle.None;
            mSplash.StartPosition = FormStartPosition.CenterScreen;
            mSplash.ShowInTaskbar = false;
            mSplash.ClientSize = new Size(360, 120);
            mSplash.Text = "TechWriter";
            mSplash.Controls.Add(new Label { Text = VersionText, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            mSplash.Show();
            mSplash.Refresh();
        }

        public void StopSplash()
        {
            if (mSplash != null)
            {
                mSplash.Close();
                mSplash = null;
            }
        }

        /// <summary>
        /// Reads the number of the newest release from the update address and tells the user when it is newer
        /// than this one. A quiet check says nothing when there is no newer release or the address can't be read.
        /// </summary>
        public void CheckForUpdates(bool quiet)
        {
            Version newest;
            try
            {
                using (WebClient client = new WebClient())
                {
                    newest = new Version(client.DownloadString(Properties.Settings.Default.UpdateAddress).Trim());
                }
            }
            catch (Exception e)
            {
                if (!quiet) MessageBox.Show(this, "The update check failed: " + e.Message, "TechWriter Update");
                return;
            }

            // Compared with this assembly's version; an equal version counts as up to date.
            if (newest > Assembly.GetExecutingAssembly().GetName().Version)
            {
                UpdateDialog dialog = new UpdateDialog("A new version of TechWriter Database is available.",
                    "Version " + newest + " can be downloaded from http://www.jaltetor.com/.", true);
                // The dialog's setting starts from the saved value, and whatever the user leaves
                // it at is saved after the dialog closes.
                dialog.CheckForUpdates = Properties.Settings.Default.CheckForUpdates;
                dialog.ShowDialog(this);
                Properties.Settings.Default.CheckForUpdates = dialog.CheckForUpdates;
                Properties.Settings.Default.Save();
            }
            else if (!quiet)
            {
                MessageBox.Show(this, "You have the newest version of TechWriter.", "TechWriter Update");
            }
        }
    }
}
