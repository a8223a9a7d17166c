/*
 * Ties each checkbox to a boolean setting on a DatabaseProject, and on every click tells the
 * hosting MainForm that the project changed. The constructor builds the controls; Bind then
 * attaches every checkbox two-way to a project property and shows or hides the trigger options
 * based on the project's sources. The click path runs from OnOptionClick through UpdateProject up
 * the parent chain to MainForm.UpdateProject.
 */
using System;
using System.Windows.Forms;
using Jaltetor.TechWriter.Common;
using Jaltetor.TechWriter.Database;

namespace Jaltetor.TechWriter
{
  public partial class DatabaseOptionsTab : OptionsTab
  {
    public DatabaseOptionsTab()
    {
      InitializeComponent();
    }

    private DatabaseProject mProject;
    public override void Bind(ISettings project)
    {
      mProject = project as DatabaseProject;

      // Members are matched by name string at runtime, and some differ from the checkbox names
      // (IncludeConstraints, IncludeColumnNullability), so renaming a project property silently
      // needs an edit here too.
      this.BindField(mIncludeDatabaseComments, "Checked", mProject, "IncludeDatabaseComments");
      this.BindField(mIncludeDatabaseRemarks, "Checked", mProject, "IncludeDatabaseRemarks");

      //tables
      this.BindField(mIncludeForeignKeys, "Checked", mProject, "IncludeForeignKeys");
      this.BindField(mIncludeIndexes, "Checked", mProject, "IncludeIndexes");
      this.BindField(mIncludeTableComments, "Checked", mProject, "IncludeTableComments");
      this.BindField(mIncludeCheckConstraints, "Checked", mProject, "IncludeConstraints");
      this.BindField(mIncludeTableRemarks, "Checked", mProject, "IncludeTableRemarks");
      this.BindField(mIncludeTableViews, "Checked", mProject, "IncludeTableViews");
      this.BindField(mIncludeTableDefinitions, "Checked", mProject, "IncludeTableDefinitions");
      this.BindField(mSortTableColumns, "Checked", mProject, "SortTableColumns");
      this.BindField(mIncludeTableTriggers, "Checked", mProject, "IncludeTableTriggers");
      this.BindField(mIncludeRecordCount, "Checked", mProject, "IncludeRecordCount");

      //columns
      this.BindField(mIncludeColumnComments, "Checked", mProject, "IncludeColumnComments");
      this.BindField(mIncludeColumnNullable, "Checked", mProject, "IncludeColumnNullability");
      this.BindField(mIncludeColumnDefault, "Checked", mProject, "IncludeColumnDefault");
      this.BindField(mIncludeDataType, "Checked", mProject, "IncludeColumnDataType");

      //views
      this.BindField(mIncludeViewComments, "Checked", mProject, "IncludeViewComments");
      this.BindField(mIncludeViewTriggers, "Checked", mProject, "IncludeViewTriggers");
      this.BindField(mIncludeViewDefinitions, "Checked", mProject, "IncludeViewDefinitions");
      this.BindField(mIncludeViewTables, "Checked", mProject, "IncludeViewTables");
      this.BindField(mSortViewColumns, "Checked", mProject, "SortViewColumns");
      this.BindField(mIncludeViewRemarks, "Checked", mProject, "IncludeViewRemarks");


      //procedures
      this.BindField(mIncludeProcedureComments, "Checked", mProject, "IncludeProcedureComments");
      this.BindField(mIncludeProcedureRemarks, "Checked", mProject, "IncludeProcedureRemarks");
      this.BindField(mIncludeParameterComments, "Checked", mProject, "IncludeParameterComments");
      this.BindField(mIncludeProcedureDefinitions, "Checked", mProject, "IncludeProcedureDefinitions");
      this.BindField(mIncludeParameterDirection, "Checked", mProject, "IncludeParameterDirection");
      this.BindField(mIncludeParameterType, "Checked", mProject, "IncludeParameterType");


      // Triggers stay hidden only if every source is exactly AccessSource; one source of any other
      // type, including a subclass, shows them. With no sources the loop never runs and they stay
      // hidden.
      bool hideTriggers = true;
      foreach (Source source in mProject.Sources)
      {
        if (source.GetType() != typeof(AccessSource))
        {
          hideTriggers = false;
          break;
        }
      }

      // Only visibility changes; the bindings and the project's trigger values are left as they
      // are.
      mIncludeTableTriggers.Visible = !hideTriggers;
      mIncludeViewTriggers.Visible = !hideTriggers;


    }

    private void BindField(Control control, String property, Object source, String member)
    {
      // Clearing first lets Bind be called again, since DataBindings rejects a second binding on
      // the same property.
      control.DataBindings.Clear();
      // OnPropertyChanged pushes Checked into the project as soon as it toggles, so the value is
      // already stored when the Click handler runs.
      control.DataBindings.Add(property, source, member, false, DataSourceUpdateMode.OnPropertyChanged);
    }

    private void OnOptionClick(object sender, EventArgs e)
    {
      UpdateProject();
    }

    private void UpdateProject()
    {
      // Walks up Parent until a control whose exact type is MainForm, so this tab must be hosted
      // somewhere beneath one.
      Control control = Parent;
      while (control.GetType() != typeof(MainForm))
      {
        control = control.Parent;
      }

      ((MainForm)control).UpdateProject();
    }

  }
}
