using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Jaltetor.TechWriter
{
  public partial class DatabaseOptionsTab : OptionsTab
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.mColumnOptionBox = new System.Windows.Forms.GroupBox();
      this.mIncludeColumnDefault = new System.Windows.Forms.CheckBox();
      this.mIncludeColumnComments = new System.Windows.Forms.CheckBox();
      this.mIncludeColumnNullable = new System.Windows.Forms.CheckBox();
      this.mIncludeDataType = new System.Windows.Forms.CheckBox();
      this.mTableOptionBox = new System.Windows.Forms.GroupBox();
      this.mIncludeTableRemarks = new System.Windows.Forms.CheckBox();
      this.mIncludeRecordCount = new System.Windows.Forms.CheckBox();
      this.mIncludeTableDefinitions = new System.Windows.Forms.CheckBox();
      this.mSortTableColumns = new System.Windows.Forms.CheckBox();
      this.mIncludeTableViews = new System.Windows.Forms.CheckBox();
      this.mIncludeCheckConstraints = new System.Windows.Forms.CheckBox();
      this.mIncludeTableTriggers = new System.Windows.Forms.CheckBox();
      this.mIncludeIndexes = new System.Windows.Forms.CheckBox();
      this.mIncludeTableComments = new System.Windows.Forms.CheckBox();
      this.mIncludeForeignKeys = new System.Windows.Forms.CheckBox();
      this.mViewOptionBox = new System.Windows.Forms.GroupBox();
      this.mIncludeViewRemarks = new System.Windows.Forms.CheckBox();
      this.mSortViewColumns = new System.Windows.Forms.CheckBox();
      this.mIncludeViewTables = new System.Windows.Forms.CheckBox();
      this.mIncludeViewTriggers = new System.Windows.Forms.CheckBox();
      this.mIncludeViewDefinitions = new System.Windows.Forms.CheckBox();
      this.mIncludeViewComments = new System.Windows.Forms.CheckBox();
      this.mProcedureOptionBox = new System.Windows.Forms.GroupBox();
      this.mIncludeProcedureRemarks = new System.Windows.Forms.CheckBox();
      this.mIncludeParameterType = new System.Windows.Forms.CheckBox();
      this.mIncludeParameterDirection = new System.Windows.Forms.CheckBox();
      this.mIncludeProcedureDefinitions = new System.Windows.Forms.CheckBox();
      this.mIncludeParameterComments = new System.Windows.Forms.CheckBox();
      this.mIncludeProcedureComments = new System.Windows.Forms.CheckBox();
      this.mSpacer1 = new System.Windows.Forms.Label();
      this.mSpacer3 = new System.Windows.Forms.Label();
      this.mSpacer2 = new System.Windows.Forms.Label();
      this.mDatabaseOptionBox = new System.Windows.Forms.GroupBox();
      this.mIncludeDatabaseRemarks = new System.Windows.Forms.CheckBox();
      this.mIncludeDatabaseComments = new System.Windows.Forms.CheckBox();
      this.mColumnOptionBox.SuspendLayout();
      this.mTableOptionBox.SuspendLayout();
      this.mViewOptionBox.SuspendLayout();
      this.mProcedureOptionBox.SuspendLayout();
      this.mDatabaseOptionBox.SuspendLayout();
      this.SuspendLayout();
      // 
      // mColumnOptionBox
      // 
      this.mColumnOptionBox.Controls.Add(this.mIncludeColumnDefault);
      this.mColumnOptionBox.Controls.Add(this.mIncludeColumnComments);
      this.mColumnOptionBox.Controls.Add(this.mIncludeColumnNullable);
      this.mColumnOptionBox.Controls.Add(this.mIncludeDataType);
      this.mColumnOptionBox.Dock = System.Windows.Forms.DockStyle.Top;
      this.mColumnOptionBox.Location = new System.Drawing.Point(3, 179);
      this.mColumnOptionBox.Name = "mColumnOptionBox";
      this.mColumnOptionBox.Size = new System.Drawing.Size(634, 62);
      this.mColumnOptionBox.TabIndex = 2;
      this.mColumnOptionBox.TabStop = false;
      this.mColumnOptionBox.Text = "Column Options";
      // 
      // mIncludeColumnDefault
      // 
      this.mIncludeColumnDefault.AutoSize = true;
      this.mIncludeColumnDefault.Location = new System.Drawing.Point(307, 17);
      this.mIncludeColumnDefault.Name = "mIncludeColumnDefault";
      this.mIncludeColumnDefault.Size = new System.Drawing.Size(125, 17);
      this.mIncludeColumnDefault.TabIndex = 2;
      this.mIncludeColumnDefault.Text = "Include default value";
      this.mIncludeColumnDefault.UseVisualStyleBackColor = true;
      this.mIncludeColumnDefault.Click += new System.EventHandler(this.OnOptionClick);
      // 
      // mIncludeColumnComments
      // 
      this.mIncludeColumnComments.AutoSize = true;
      this.mIncludeColumnComments.Location = new System.Drawing.Point(6, 17);
      this.mIncludeColumnComments.Name = "mIncludeColumnComments";
      this.mIncludeColumnComments.Size = new System.Drawing.Size(157, 17);
      this.mIncludeColumnComments.TabIndex = 0;
      this.mIncludeColumnComments.Text = "Include column descriptions";
      this.mIncludeColumnComments.UseVisualStyleBackColor = true;
      this.mIncludeColumnComments.Click += new System.EventHandler(this.OnOptionClick);
      // 
      // mIncludeColumnNullable
      // 
      this.mIncludeColumnNullable.AutoSize = true;
      this.mIncludeColumnNullable.Location = new System.Drawing.Point(307, 40);
      this.mIncludeColumnNullable.Name = "mIncludeColumnNullable";
      this.mIncludeColumnNullable.Size = new System.Drawing.Size(145, 17);
      this.mIncludeColumnNullable.TabIndex = 3;
      this.mIncludeColumnNullable.Text = "Include required indicator";
      this.mIncludeColumnNullable.UseVisualStyleBackColor = true;
      this.mIncludeColumnNullable.Click += new System.EventHandler(this.OnOptionClick);
      // 
      // mIncludeDataType
      // 
      this.mIncludeDataType.AutoSize = true;
      this.mIncludeDataType.Location = new System.Drawing.Point(6, 40);
      this.mIncludeDataType.Name = "mIncludeDataType";
      this.mIncludeDataType.Size = new System.Drawing.Size(145, 17);
      this.mIncludeDataType.TabIndex = 1;
      this.mIncludeDataType.Text = "Include column data type";
      this.mIncludeDataType.UseVisualStyleBackColor = true;
      this.mIncludeDataType.Click += new System.EventHandler(this.OnOptionClick);
      // 
      // mTableOptionBox
      // 
      this.mTableOptionBox.Controls.Add(this.mIncludeTableRemarks);
      this.mTableOptionBox.Controls.Add(this.mIncludeRecordCount);
      this.mTableOptionBox.Controls.Add(this.mIncludeTableDefinitions);
      this.mTableOptionBox.Controls.Add(this.mSortTableColumns);
      this.mTableOptionBox.Controls.Add(this.mIncludeTableViews);
      this.mTableOptionBox.Controls.Add(this.mIncludeCheckConstraints);
      this.mTableOptionBox.Controls.Add(this.mIncludeTableTriggers);
      this.mTableOptionBox.Controls.Add(this.mIncludeIndexes);
      this.mTableOptionBox.Controls.Add(this.mIncludeTableComments);
      this.mTableOptionBox.Controls.Add(this.mIncludeForeignKeys);
      this.mTableOptionBox.Dock = System.Windows.Forms.DockStyle.Top;
      this.mTableOptionBox.Location = new System.Drawing.Point(3, 43);
      this.mTableOptionBox.Name = "mTableOptionBox";
      this.mTableOptionBox.Size = new System.Drawing.Size(634, 132);
      this.mTableOptionBox.TabIndex = 1;
      this.mTableOptionBox.TabStop = false;
      this.mTableOptionBox.Text = "Table Options";
      // 
      // mIncludeTableRemarks
      // 
      this.mIncludeTableRemarks.AutoSize = true;
      this.mIncludeTableRemarks.Location = new System.Drawing.Point(6, 109);
      this.mIncludeTableRemarks.Name = "mIncludeTableRemarks";
      this.mIncludeTableRemarks.Size = new System.Drawing.Size(101, 17);
      this.mIncludeTableRemarks.TabIndex = 4;
      this.mIncludeTableRemarks.Text = "Include remarks";
      this.mIncludeTableRemarks.UseVisualStyleBackColor = true;
      this.mIncludeTableRemarks.Click += new System.EventHandler(this.OnOptionClick);
      // 
      // mIncludeRecordCount
      // 
      this.mIncludeRecordCount.AutoSize = true;
      this.mIncludeRecordCount.Location = new System.Drawing.Point(6, 86);
      this.mIncludeRecordCount.Name = "mIncludeRecordCount";
      this.mIncludeRecordCount.Size = new System.Drawing.Size(111, 17);
      this.mIncludeRecordCount.TabIndex = 3;
      this.mIncludeRecordCount.Text = "Include row count";
      this.mIncludeRecordCount.UseVisualStyleBackColor = true;
      this.mIncludeRecordCount.Click += new System.EventHandler(this.OnOptionClick);
      // 
      // mIncludeTableDefinitions
      // 
      this.mIncludeTableDefinitions.AutoSize = true;
      this.mIncludeTableDefinitions.Location = new System.Drawing.Point(307, 86);
      this.mIncludeTableDefinitions.Name = "mIncludeTableDefinitions";
      this.mIncludeTableDefinitions.Size = new System.Drawing.Size(132, 17);
      this.mIncludeTableDefinitions.TabIndex = 8;
      this.mIncludeTableDefinitions.Text = "Include table definition";
      this.mIncludeTableDefinitions.UseVisualStyleBackColor = true;
      this.mIncludeTableDefinitions.Click += new System.EventHandler(this.OnOptionClick);
      // 
      // mSortTableColumns
      // 
      this.mSortTableColumns.AutoSize = true;
      this.mSortTableColumns.Location = new System.Drawing.Point(307, 109);
      this.mSortTableColumns.Name = "mSortTableColumns";
      this.mSortTableColumns.Size = new System.Drawing.Size(97, 17);
      this.mSortTableColumns.TabIndex = 9;
      this.mSortTableColumns.Text = "Sort column list";
      this.mSortTableColumns.UseVisualStyleBackColor = true;
      this.mSortTableColumns.Click += new System.EventHandler(this.OnOptionClick);
      // 
      // mIncludeTableViews
      // 
      this.mIncludeTableViews.AutoSize = true;
      this.mIncludeTableViews.Location = new System.Drawing.Point(6, 63);
      this.mIncludeTableViews.Name = "mIncludeTableViews";
      this.mIncludeTableViews.Size = new System.Drawing.Size(126, 17);
      this.mIncludeTableViews.TabIndex = 2;
      this.mIncludeTableViews.Text = "Include related views";
      this.mIncludeTableViews.UseVisualStyleBackColor = true;
      this.mIncludeTableViews.Click += new System.EventHandler(this.OnOptionClick);
      // 
      // mIncludeCheckConstraints
      // 
      this.mIncludeCheckConstraints.AutoSize = true;
      this.mIncludeCheckConstraints.Location = new System.Drawing.Point(307, 40);
      this.mIncludeCheckConstraints.Name = "mIncludeCheckConstraints";
      this.mIncludeCheckConstraints.Size = new System.Drawing.Size(148, 17);
      this.mIncludeCheckConstraints.TabIndex = 6;
      this.mIncludeCheckConstraints.Text = "Include check constraints";
      this.mIncludeCheckConstraints.UseVisualStyleBackColor = true;
      this.mIncludeCheckConstraints.Click += new System.EventHandler(this.OnOptionClick);
      // 
      // mIncludeTableTriggers
      // 
      this.mIncludeTableTriggers.AutoSize = true;
      this.mIncludeTableTriggers.Location = new System.Drawing.Point(307, 63);
      this.mIncludeTableTriggers.Name = "mIncludeTableTriggers";
      this.mIncludeTableTriggers.Size = new System.Drawing.Size(98, 17);
      this.mIncludeTableTriggers.TabIndex = 7;
      this.mIncludeTableTriggers.Text = "Include triggers";
      this.mIncludeTableTriggers.UseVisualStyleBackColor = true;
      this.mIncludeTableTriggers.Click += new System.EventHandler(this.OnOptionClick);
      // 
      // mIncludeIndexes
      // 
      this.mIncludeIndexes.AutoSize = true;
      this.mIncludeIndexes.Location = new System.Drawing.Point(307, 17);
      this.mIncludeIndexes.Name = "mIncludeIndexes";
      this.mIncludeIndexes.Size = new System.Drawing.Size(100, 17);
      this.mIncludeIndexes.TabIndex = 5;
      this.mIncludeIndexes.Text = "Include indexes";
      this.mIncludeIndexes.UseVisualStyleBackColor = true;
      this.mIncludeIndexes.Click += new System.EventHandler(this.OnOptionClick);
      // 
      // mIncludeTableComments
      // 
      this.mIncludeTableComments.AutoSize = true;
      this.mIncludeTableComments.Location = new System.Drawing.Point(6, 17);
      this.mIncludeTableComments.Name = "mIncludeTableComments";
      this.mIncludeTableComments.Size = new System.Drawing.Size(146, 17);
      this.mIncludeTableComments.TabIndex = 0;
      this.mIncludeTableComments.Text = "Include table descriptions";
      this.mIncludeTableComments.UseVisualStyleBackColor = true;
      this.mIncludeTableComments.Click += new System.EventHandler(this.OnOptionClick);
      // 
      // mIncludeForeignKeys
      // 
      this.mIncludeForeignKeys.AutoSize = true;
      this.mIncludeForeignKeys.Location = new System.Drawing.Point(6, 40);
      this.mIncludeForeignKeys.Name = "mIncludeForeignKeys";
      this.mIncludeForeignKeys.Size = new System.Drawing.Size(121, 17);
      this.mIncludeForeignKeys.TabIndex = 1;
      this.mIncludeForeignKeys.Text = "Include foreign keys";
      this.mIncludeForeignKeys.UseVisualStyleBackColor = true;
      this.mIncludeForeignKeys.Click += new System.EventHandler(this.OnOptionClick);
      // 
      // mViewOptionBox
      // 
      this.mViewOptionBox.Controls.Add(this.mIncludeViewRemarks);
      this.mViewOptionBox.Controls.Add(this.mSortViewColumns);
      this.mViewOptionBox.Controls.Add(this.mIncludeViewTables);
      this.mViewOptionBox.Controls.Add(this.mIncludeViewTriggers);
      this.mViewOptionBox.Controls.Add(this.mIncludeViewDefinitions);
      this.mViewOptionBox.Controls.Add(this.mIncludeViewComments);
      this.mViewOptionBox.Dock = System.Windows.Forms.DockStyle.Top;
      this.mViewOptionBox.Location = new System.Drawing.Point(3, 245);
      this.mViewOptionBox.Name = "mViewOptionBox";
      this.mViewOptionBox.Size = new System.Drawing.Size(634, 84);
      this.mViewOptionBox.TabIndex = 3;
      this.mViewOptionBox.TabStop = false;
      this.mViewOptionBox.Text = "View (Access Query) Options ";
      // 
      // mIncludeViewRemarks
      // 
      this.mIncludeViewRemarks.AutoSize = true;
      this.mIncludeViewRemarks.Location = new System.Drawing.Point(6, 62);
      this.mIncludeViewRemarks.Name = "mIncludeViewRemarks";
      this.mIncludeViewRemarks.Size = new System.Drawing.Size(101, 17);
      this.mIncludeViewRemarks.TabIndex = 2;
      this.mIncludeViewRemarks.Text = "Include remarks";
      this.mIncludeViewRemarks.UseVisualStyleBackColor = true;
      this.mIncludeViewRemarks.Click += new System.EventHandler(this.OnOptionClick);
      // 
      // mSortViewColumns
      // 
      this.mSortViewColumns.AutoSize = true;
      this.mSortViewColumns.Location = new System.Drawing.Point(307, 62);
      this.mSortViewColumns.Name = "mSortViewColumns";
      this.mSortViewColumns.Size = new System.Drawing.Size(97, 17);
      this.mSortViewColumns.TabIndex = 5;
      this.mSortViewColumns.Text = "Sort column list";
      this.mSortViewColumns.UseVisualStyleBackColor = true;
      this.mSortViewColumns.Click += new System.EventHandler(this.OnOptionClick);
      // 
      // mIncludeViewTables
      // 
      this.mIncludeViewTables.AutoSize = true;
      this.mIncludeViewTables.Location = new System.Drawing.Point(6, 39);
      this.mIncludeViewTables.Name = "mIncludeViewTables";
      this.mIncludeViewTables.Size = new System.Drawing.Size(146, 17);
      this.mIncludeViewTables.TabIndex = 1;
      this.mIncludeViewTables.Text = "Include referenced tables";
      this.mIncludeViewTables.UseVisualStyleBackColor = true;
      this.mIncludeViewTables.Click += new System.EventHandler(this.OnOptionClick);
      // 
      // mIncludeViewTriggers
      // 
      this.mIncludeViewTriggers.AutoSize = true;
      this.mIncludeViewTriggers.Location = new System.Drawing.Point(307, 39);
      this.mIncludeViewTriggers.Name = "mIncludeViewTriggers";
      this.mIncludeViewTriggers.Size = new System.Drawing.Size(98, 17);
      this.mIncludeViewTriggers.TabIndex = 4;
      this.mIncludeViewTriggers.Text = "Include triggers";
      this.mIncludeViewTriggers.UseVisualStyleBackColor = true;
      this.mIncludeViewTriggers.Click += new System.EventHandler(this.OnOptionClick);
      // 
      // mIncludeViewDefinitions
      // 
      this.mIncludeViewDefinitions.AutoSize = true;
      this.mIncludeViewDefinitions.Location = new System.Drawing.Point(307, 16);
      this.mIncludeViewDefinitions.Name = "mIncludeViewDefinitions";
      this.mIncludeViewDefinitions.Size = new System.Drawing.Size(131, 17);
      this.mIncludeViewDefinitions.TabIndex = 3;
      this.mIncludeViewDefinitions.Text = "Include view definition";
      this.mIncludeViewDefinitions.UseVisualStyleBackColor = true;
      this.mIncludeViewDefinitions.Click += new System.EventHandler(this.OnOptionClick);
      // 
      // mIncludeViewComments
      // 
      this.mIncludeViewComments.AutoSize = true;
      this.mIncludeViewComments.Location = new System.Drawing.Point(6, 16);
      this.mIncludeViewComments.Name = "mIncludeViewComments";
      this.mIncludeViewComments.Size = new System.Drawing.Size(145, 17);
      this.mIncludeViewComments.TabIndex = 0;
      this.mIncludeViewComments.Text = "Include view descriptions";
      this.mIncludeViewComments.UseVisualStyleBackColor = true;
      this.mIncludeViewComments.Click += new System.EventHandler(this.OnOptionClick);
      // 
      // mProcedureOptionBox
      // 
      this.mProcedureOptionBox.Controls.Add(this.mIncludeProcedureRemarks);
      this.mProcedureOptionBox.Controls.Add(this.mIncludeParameterType);
      this.mProcedureOptionBox.Controls.Add(this.mIncludeParameterDirection);
      this.mProcedureOptionBox.Controls.Add(this.mIncludeProcedureDefinitions);
      this.mProcedureOptionBox.Controls.Add(this.mIncludeParameterComments);
      this.mProcedureOptionBox.Controls.Add(this.mIncludeProcedureComments);
      this.mProcedureOptionBox.Dock = System.Windows.Forms.DockStyle.Top;
      this.mProcedureOptionBox.Location = new System.Drawing.Point(3, 333);
      this.mProcedureOptionBox.Name = "mProcedureOptionBox";
      this.mProcedureOptionBox.Size = new System.Drawing.Size(634, 88);
      this.mProcedureOptionBox.TabIndex = 4;
      this.mProcedureOptionBox.TabStop = false;
      this.mProcedureOptionBox.Text = "Function && Procedure Options";
      // 
      // mIncludeProcedureRemarks
      // 
      this.mIncludeProcedureRemarks.AutoSize = true;
      this.mIncludeProcedureRemarks.Location = new System.Drawing.Point(6, 42);
      this.mIncludeProcedureRemarks.Name = "mIncludeProcedureRemarks";
      this.mIncludeProcedureRemarks.Size = new System.Drawing.Size(101, 17);
      this.mIncludeProcedureRemarks.TabIndex = 1;
      this.mIncludeProcedureRemarks.Text = "Include remarks";
      this.mIncludeProcedureRemarks.UseVisualStyleBackColor = true;
      this.mIncludeProcedureRemarks.Click += new System.EventHandler(this.OnOptionClick);
      // 
      // mIncludeParameterType
      // 
      this.mIncludeParameterType.AutoSize = true;
      this.mIncludeParameterType.Location = new System.Drawing.Point(307, 42);
      this.mIncludeParameterType.Name = "mIncludeParameterType";
      this.mIncludeParameterType.Size = new System.Drawing.Size(158, 17);
      this.mIncludeParameterType.TabIndex = 4;
      this.mIncludeParameterType.Text = "Include parameter data type";
      this.mIncludeParameterType.UseVisualStyleBackColor = true;
      this.mIncludeParameterType.Click += new System.EventHandler(this.OnOptionClick);
      // 
      // mIncludeParameterDirection
      // 
      this.mIncludeParameterDirection.AutoSize = true;
      this.mIncludeParameterDirection.Location = new System.Drawing.Point(307, 65);
      this.mIncludeParameterDirection.Name = "mIncludeParameterDirection";
      this.mIncludeParameterDirection.Size = new System.Drawing.Size(154, 17);
      this.mIncludeParameterDirection.TabIndex = 5;
      this.mIncludeParameterDirection.Text = "Include parameter direction";
      this.mIncludeParameterDirection.UseVisualStyleBackColor = true;
      this.mIncludeParameterDirection.Click += new System.EventHandler(this.OnOptionClick);
      // 
      // mIncludeProcedureDefinitions
      // 
      this.mIncludeProcedureDefinitions.AutoSize = true;
      this.mIncludeProcedureDefinitions.Location = new System.Drawing.Point(307, 19);
      this.mIncludeProcedureDefinitions.Name = "mIncludeProcedureDefinitions";
      this.mIncludeProcedureDefinitions.Size = new System.Drawing.Size(219, 17);
      this.mIncludeProcedureDefinitions.TabIndex = 3;
      this.mIncludeProcedureDefinitions.Text = "Include function and procedure definition";
      this.mIncludeProcedureDefinitions.UseVisualStyleBackColor = true;
      this.mIncludeProcedureDefinitions.Click += new System.EventHandler(this.OnOptionClick);
      // 
      // mIncludeParameterComments
      // 
      this.mIncludeParameterComments.AutoSize = true;
      this.mIncludeParameterComments.Location = new System.Drawing.Point(6, 65);
      this.mIncludeParameterComments.Name = "mIncludeParameterComments";
      this.mIncludeParameterComments.Size = new System.Drawing.Size(170, 17);
      this.mIncludeParameterComments.TabIndex = 2;
      this.mIncludeParameterComments.Text = "Include parameter descriptions";
      this.mIncludeParameterComments.UseVisualStyleBackColor = true;
      this.mIncludeParameterComments.Click += new System.EventHandler(this.OnOptionClick);
      // 
      // mIncludeProcedureComments
      // 
      this.mIncludeProcedureComments.AutoSize = true;
      this.mIncludeProcedureComments.Location = new System.Drawing.Point(6, 19);
      this.mIncludeProcedureComments.Name = "mIncludeProcedureComments";
      this.mIncludeProcedureComments.Size = new System.Drawing.Size(233, 17);
      this.mIncludeProcedureComments.TabIndex = 0;
      this.mIncludeProcedureComments.Text = "Include function and procedure descriptions";
      this.mIncludeProcedureComments.UseVisualStyleBackColor = true;
      this.mIncludeProcedureComments.Click += new System.EventHandler(this.OnOptionClick);
      // 
      // mSpacer1
      // 
      this.mSpacer1.Dock = System.Windows.Forms.DockStyle.Top;
      this.mSpacer1.Location = new System.Drawing.Point(3, 241);
      this.mSpacer1.Name = "mSpacer1";
      this.mSpacer1.Size = new System.Drawing.Size(634, 4);
      this.mSpacer1.TabIndex = 14;
      // 
      // mSpacer3
      // 
      this.mSpacer3.Dock = System.Windows.Forms.DockStyle.Top;
      this.mSpacer3.Location = new System.Drawing.Point(3, 329);
      this.mSpacer3.Name = "mSpacer3";
      this.mSpacer3.Size = new System.Drawing.Size(634, 4);
      this.mSpacer3.TabIndex = 15;
      // 
      // mSpacer2
      // 
      this.mSpacer2.Dock = System.Windows.Forms.DockStyle.Top;
      this.mSpacer2.Location = new System.Drawing.Point(3, 175);
      this.mSpacer2.Name = "mSpacer2";
      this.mSpacer2.Size = new System.Drawing.Size(634, 4);
      this.mSpacer2.TabIndex = 16;
      // 
      // mDatabaseOptionBox
      // 
      this.mDatabaseOptionBox.Controls.Add(this.mIncludeDatabaseRemarks);
      this.mDatabaseOptionBox.Controls.Add(this.mIncludeDatabaseComments);
      this.mDatabaseOptionBox.Dock = System.Windows.Forms.DockStyle.Top;
      this.mDatabaseOptionBox.Location = new System.Drawing.Point(3, 3);
      this.mDatabaseOptionBox.Name = "mDatabaseOptionBox";
      this.mDatabaseOptionBox.Size = new System.Drawing.Size(634, 40);
      this.mDatabaseOptionBox.TabIndex = 0;
      this.mDatabaseOptionBox.TabStop = false;
      this.mDatabaseOptionBox.Text = "Database Options";
      // 
      // mIncludeDatabaseRemarks
      // 
      this.mIncludeDatabaseRemarks.AutoSize = true;
      this.mIncludeDatabaseRemarks.Location = new System.Drawing.Point(307, 17);
      this.mIncludeDatabaseRemarks.Name = "mIncludeDatabaseRemarks";
      this.mIncludeDatabaseRemarks.Size = new System.Drawing.Size(101, 17);
      this.mIncludeDatabaseRemarks.TabIndex = 1;
      this.mIncludeDatabaseRemarks.Text = "Include remarks";
      this.mIncludeDatabaseRemarks.UseVisualStyleBackColor = true;
      this.mIncludeDatabaseRemarks.Click += new System.EventHandler(this.OnOptionClick);
      // 
      // mIncludeDatabaseComments
      // 
      this.mIncludeDatabaseComments.AutoSize = true;
      this.mIncludeDatabaseComments.Location = new System.Drawing.Point(6, 17);
      this.mIncludeDatabaseComments.Name = "mIncludeDatabaseComments";
      this.mIncludeDatabaseComments.Size = new System.Drawing.Size(167, 17);
      this.mIncludeDatabaseComments.TabIndex = 0;
      this.mIncludeDatabaseComments.Text = "Include database descriptions";
      this.mIncludeDatabaseComments.UseVisualStyleBackColor = true;
      this.mIncludeDatabaseComments.Click += new System.EventHandler(this.OnOptionClick);
      // 
      // DatabaseOptionsTab
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.mProcedureOptionBox);
      this.Controls.Add(this.mSpacer3);
      this.Controls.Add(this.mViewOptionBox);
      this.Controls.Add(this.mSpacer1);
      this.Controls.Add(this.mColumnOptionBox);
      this.Controls.Add(this.mSpacer2);
      this.Controls.Add(this.mTableOptionBox);
      this.Controls.Add(this.mDatabaseOptionBox);
      this.Name = "DatabaseOptionsTab";
      this.Padding = new System.Windows.Forms.Padding(3);
      this.Size = new System.Drawing.Size(640, 461);
      this.mColumnOptionBox.ResumeLayout(false);
      this.mColumnOptionBox.PerformLayout();
      this.mTableOptionBox.ResumeLayout(false);
      this.mTableOptionBox.PerformLayout();
      this.mViewOptionBox.ResumeLayout(false);
      this.mViewOptionBox.PerformLayout();
      this.mProcedureOptionBox.ResumeLayout(false);
      this.mProcedureOptionBox.PerformLayout();
      this.mDatabaseOptionBox.ResumeLayout(false);
      this.mDatabaseOptionBox.PerformLayout();
      this.ResumeLayout(false);

    }

    #endregion

    private GroupBox mColumnOptionBox;
    private CheckBox mIncludeColumnComments;
    private CheckBox mIncludeColumnNullable;
    private CheckBox mIncludeDataType;
    private GroupBox mTableOptionBox;
    private CheckBox mIncludeCheckConstraints;
    private CheckBox mIncludeTableTriggers;
    private CheckBox mIncludeIndexes;
    private CheckBox mIncludeTableComments;
    private CheckBox mIncludeForeignKeys;
    private GroupBox mViewOptionBox;
    private CheckBox mIncludeViewComments;
    private GroupBox mProcedureOptionBox;
    private CheckBox mIncludeParameterComments;
    private CheckBox mIncludeProcedureComments;
    private CheckBox mIncludeViewDefinitions;
    private CheckBox mIncludeProcedureDefinitions;
    private CheckBox mIncludeViewTriggers;
    private CheckBox mIncludeColumnDefault;
    private CheckBox mIncludeParameterDirection;
    private CheckBox mIncludeParameterType;
    private CheckBox mIncludeTableViews;
    private CheckBox mIncludeViewTables;
    private Label mSpacer1;
    private Label mSpacer3;
    private Label mSpacer2;
    private CheckBox mSortTableColumns;
    private CheckBox mSortViewColumns;
    private CheckBox mIncludeTableDefinitions;
    private CheckBox mIncludeRecordCount;
    private CheckBox mIncludeTableRemarks;
    private CheckBox mIncludeViewRemarks;
    private CheckBox mIncludeProcedureRemarks;
    private GroupBox mDatabaseOptionBox;
    private CheckBox mIncludeDatabaseRemarks;
    private CheckBox mIncludeDatabaseComments;

  }
}
