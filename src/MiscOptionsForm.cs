/*
 * Shows and edits a set of general, Python-output and Java-input conversion options. The
 * constructor builds the controls, then copies the current values from Options into them. The OK
 * handler writes every control back to Options and closes with an OK result, while Cancel closes
 * and leaves Options unchanged. Switching between tabs and spaces enables or disables the
 * space-count controls.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

internal class MiscOptionsForm : GradientForm
{

    #region Fields

    private IContainer components;
    private Panel panel1;
    private CheckBox chkAssumeImportJavaUtilForSnippetConversions;
    private Button cmdCancel;
    private Button cmdOK;
    private GroupBox groupBox3;
    private Label lblIndentType;
    private RadioButton optSpaces;
    private RadioButton optTabs;
    private Label lblNumberSpaces;
    private NumericUpDown numNumberOfSpaces;
    private GroupBox groupBox4;
    private RadioButton optSlashN;
    private RadioButton optSlashRSlashN;
    private TextBox txtIgnoreImports;
    private Label lblIgnoreImports;
    private Label label1;
    private NumericUpDown numPrivateUnderscores;
    private CheckBox chkCopyNonCodeFilesInFolderConversions;
    private CheckBox chkConstantsAllCaps;
    private CheckBox chkGeneratePythonMainFunction;

    #endregion

    #region Constructor

    public MiscOptionsForm()
    {

        // Must run first, since every control field is null until it is created here.
        InitializeComponent();

        this.Text = "Miscellaneous Options";

        // The designer limits this control to 2 to 8, so a stored value outside that range makes
        // the Value setter throw.
        numNumberOfSpaces.Value = Options.General.NumberOfSpaces;

        if (Options.General.UseTabs)
            optTabs.Checked = true;
        else
            optSpaces.Checked = true;

        // Setting optSpaces leaves optTabs unchecked, so its CheckedChanged handler never runs;
        // this call keeps the enabled state in step in that case.
        UpdateIndentControls();

        if (Options.General.UseSlashNLineEndings)
            optSlashN.Checked = true;
        else
            optSlashRSlashN.Checked = true;

        // The control's range is 0 to 2, so a stored value above 2 throws here.
        numPrivateUnderscores.Value = (decimal)Options.PythonTargetOptions.UnderscoresForPrivate;
        chkConstantsAllCaps.Checked =  Options.PythonTargetOptions.AllCapsConstants;

        chkAssumeImportJavaUtilForSnippetConversions.Checked = Options.JavaSourceOptions.AssumeJavaUtilImport;
        chkCopyNonCodeFilesInFolderConversions.Checked = Options.General.CopyNonCodeFiles;
        chkGeneratePythonMainFunction.Checked = Options.MainFunctionOptions.GenerateMainFunctionCallingOriginalMainMethod;
        txtIgnoreImports.Text = Options.JavaSourceOptions.IgnoreImports;

    }

    #endregion

    #region Event Handlers

    private void UpdateIndentControls()
    {
        lblNumberSpaces.Enabled = optSpaces.Checked;
        numNumberOfSpaces.Enabled = optSpaces.Checked;
    }

    protected override void OnHelpButtonClicked(CancelEventArgs e)
    {
        base.OnHelpButtonClicked(e);
        // Setting Cancel stops the form from entering its usual click-for-help mode once the web
        // help has opened.
        Dorbevo.AppCore.DisplayHelpViaWeb("misc-options");
        e.Cancel = true;
    }

    private void cmdOK_Click(object sender, System.EventArgs e)
    {

        // DecimalPlaces is left at zero, so the cast drops nothing.
        Options.General.NumberOfSpaces = (int)numNumberOfSpaces.Value;
        Options.General.UseTabs = optTabs.Checked;
        Options.General.UseSlashNLineEndings = optSlashN.Checked;

        Options.PythonTargetOptions.UnderscoresForPrivate = (int)numPrivateUnderscores.Value;
        Options.PythonTargetOptions.AllCapsConstants = chkConstantsAllCaps.Checked;

        Options.JavaSourceOptions.AssumeJavaUtilImport = chkAssumeImportJavaUtilForSnippetConversions.Checked;
        Options.General.CopyNonCodeFiles = chkCopyNonCodeFilesInFolderConversions.Checked;
        Options.MainFunctionOptions.GenerateMainFunctionCallingOriginalMainMethod = chkGeneratePythonMainFunction.Checked;
        Options.JavaSourceOptions.IgnoreImports = txtIgnoreImports.Text.Trim();

        DialogResult = DialogResult.OK;
        Close();
    }

    private void cmdCancel_Click(object sender, System.EventArgs e)
    {
        // Options stays untouched, so any edits are discarded.
        Close();
    }

    /// <summary>
    /// Both radio buttons share one group box, so every switch changes optTabs and this one handler
    /// covers both directions.
    /// </summary>
    private void optTabs_CheckedChanged(object sender, System.EventArgs e)
    {
        UpdateIndentControls();
    }

    #endregion

    #region Windows Form Designer generated code

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.cmdCancel = new Button();
        this.cmdOK = new Button();
        this.panel1 = new Panel();
        this.chkConstantsAllCaps = new CheckBox();
        this.chkCopyNonCodeFilesInFolderConversions = new CheckBox();
        this.label1 = new Label();
        this.numPrivateUnderscores = new NumericUpDown();
        this.txtIgnoreImports = new TextBox();
        this.lblIgnoreImports = new Label();
        this.groupBox4 = new GroupBox();
        this.optSlashN = new RadioButton();
        this.optSlashRSlashN = new RadioButton();
        this.groupBox3 = new GroupBox();
        this.lblIndentType = new Label();
        this.optSpaces = new RadioButton();
        this.optTabs = new RadioButton();
        this.lblNumberSpaces = new Label();
        this.numNumberOfSpaces = new NumericUpDown();
        this.chkAssumeImportJavaUtilForSnippetConversions = new CheckBox();
        this.chkGeneratePythonMainFunction = new CheckBox();
        this.panel1.SuspendLayout();
        ((ISupportInitialize)this.numPrivateUnderscores).BeginInit();
        this.groupBox4.SuspendLayout();
        this.groupBox3.SuspendLayout();
        ((ISupportInitialize)this.numNumberOfSpaces).BeginInit();
        this.SuspendLayout();
        //
        // cmdCancel
        //
        this.cmdCancel.DialogResult = DialogResult.Cancel;
        this.cmdCancel.Location = new Point(615, 425);
        this.cmdCancel.Name = "cmdCancel";
        this.cmdCancel.Size = new Size(90, 32);
        this.cmdCancel.TabIndex = 30;
        this.cmdCancel.Text = "Cancel";
        this.cmdCancel.UseVisualStyleBackColor = true;
        this.cmdCancel.Click += new EventHandler(this.cmdCancel_Click);
        //
        // cmdOK
        //
        this.cmdOK.Location = new Point(520, 425);
        this.cmdOK.Name = "cmdOK";
        this.cmdOK.Size = new Size(90, 32);
        this.cmdOK.TabIndex = 29;
        this.cmdOK.Text = "OK";
        this.cmdOK.UseVisualStyleBackColor = true;
        this.cmdOK.Click += new EventHandler(this.cmdOK_Click);
        //
        // panel1
        //
        this.panel1.BackColor = SystemColors.Window;
        this.panel1.BorderStyle = BorderStyle.FixedSingle;
        this.panel1.Controls.Add(this.chkGeneratePythonMainFunction);
        this.panel1.Controls.Add(this.chkConstantsAllCaps);
        this.panel1.Controls.Add(this.chkCopyNonCodeFilesInFolderConversions);
        this.panel1.Controls.Add(this.label1);
        this.panel1.Controls.Add(this.numPrivateUnderscores);
        this.panel1.Controls.Add(this.txtIgnoreImports);
        this.panel1.Controls.Add(this.lblIgnoreImports);
        this.panel1.Controls.Add(this.groupBox4);
        this.panel1.Controls.Add(this.groupBox3);
        this.panel1.Controls.Add(this.chkAssumeImportJavaUtilForSnippetConversions);
        this.panel1.Location = new Point(15, 15);
        this.panel1.Name = "panel1";
        this.panel1.Size = new Size(690, 399);
        this.panel1.TabIndex = 0;
        //
        // chkConstantsAllCaps
        //
        this.chkConstantsAllCaps.Location = new Point(12, 246);
        this.chkConstantsAllCaps.Name = "chkConstantsAllCaps";
        this.chkConstantsAllCaps.Size = new Size(318, 24);
        this.chkConstantsAllCaps.TabIndex = 4;
        this.chkConstantsAllCaps.Text = "Convert constants to all caps";
        this.chkConstantsAllCaps.UseVisualStyleBackColor = true;
        //
        // chkCopyNonCodeFilesInFolderConversions
        //
        this.chkCopyNonCodeFilesInFolderConversions.Location = new Point(12, 296);
        this.chkCopyNonCodeFilesInFolderConversions.Name = "chkCopyNonCodeFilesInFolderConversions";
        this.chkCopyNonCodeFilesInFolderConversions.Size = new Size(426, 24);
        this.chkCopyNonCodeFilesInFolderConversions.TabIndex = 7;
        this.chkCopyNonCodeFilesInFolderConversions.Text = "Copy non-code files in folder conversions";
        this.chkCopyNonCodeFilesInFolderConversions.UseVisualStyleBackColor = true;
        //
        // label1
        //
        this.label1.Location = new Point(12, 211);
        this.label1.Name = "label1";
        this.label1.Size = new Size(395, 20);
        this.label1.TabIndex = 2;
        this.label1.Text = "Leading underscores for private members:";
        //
        // numPrivateUnderscores
        //
        this.numPrivateUnderscores.Location = new Point(434, 208);
        this.numPrivateUnderscores.Maximum = new decimal(new int[] { 2, 0, 0, 0 });
        this.numPrivateUnderscores.Name = "numPrivateUnderscores";
        this.numPrivateUnderscores.Size = new Size(44, 22);
        this.numPrivateUnderscores.TabIndex = 3;
        this.numPrivateUnderscores.Value = new decimal(new int[] { 2, 0, 0, 0 });
        //
        // txtIgnoreImports
        //
        this.txtIgnoreImports.Location = new Point(499, 357);
        this.txtIgnoreImports.Name = "txtIgnoreImports";
        this.txtIgnoreImports.Size = new Size(175, 22);
        this.txtIgnoreImports.TabIndex = 12;
        //
        // lblIgnoreImports
        //
        this.lblIgnoreImports.Location = new Point(12, 357);
        this.lblIgnoreImports.Name = "lblIgnoreImports";
        this.lblIgnoreImports.Size = new Size(481, 20);
        this.lblIgnoreImports.TabIndex = 11;
        this.lblIgnoreImports.Text = "Ignore 'import' statements starting with (semi-colon delimited):";
        //
        // groupBox4
        //
        this.groupBox4.Controls.Add(this.optSlashN);
        this.groupBox4.Controls.Add(this.optSlashRSlashN);
        this.groupBox4.Location = new Point(12, 12);
        this.groupBox4.Name = "groupBox4";
        this.groupBox4.Size = new Size(213, 65);
        this.groupBox4.TabIndex = 0;
        this.groupBox4.TabStop = false;
        this.groupBox4.Text = "Line endings";
        //
        // optSlashN
        //
        this.optSlashN.Location = new Point(123, 30);
        this.optSlashN.Name = "optSlashN";
        this.optSlashN.Size = new Size(73, 24);
        this.optSlashN.TabIndex = 1;
        this.optSlashN.Text = "\\n";
        this.optSlashN.UseVisualStyleBackColor = true;
        //
        // optSlashRSlashN
        //
        this.optSlashRSlashN.Location = new Point(30, 30);
        this.optSlashRSlashN.Name = "optSlashRSlashN";
        this.optSlashRSlashN.Size = new Size(80, 24);
        this.optSlashRSlashN.TabIndex = 0;
        this.optSlashRSlashN.Text = "\\r\\n";
        this.optSlashRSlashN.UseVisualStyleBackColor = true;
        //
        // groupBox3
        //
        this.groupBox3.Controls.Add(this.lblIndentType);
        this.groupBox3.Controls.Add(this.optSpaces);
        this.groupBox3.Controls.Add(this.optTabs);
        this.groupBox3.Controls.Add(this.lblNumberSpaces);
        this.groupBox3.Controls.Add(this.numNumberOfSpaces);
        this.groupBox3.Location = new Point(12, 93);
        this.groupBox3.Name = "groupBox3";
        this.groupBox3.Size = new Size(466, 100);
        this.groupBox3.TabIndex = 1;
        this.groupBox3.TabStop = false;
        this.groupBox3.Text = "Indentation";
        //
        // lblIndentType
        //
        this.lblIndentType.Location = new Point(30, 30);
        this.lblIndentType.Name = "lblIndentType";
        this.lblIndentType.Size = new Size(201, 20);
        this.lblIndentType.TabIndex = 0;
        this.lblIndentType.Text = "Preferred type:";
        //
        // optSpaces
        //
        this.optSpaces.Checked = true;
        this.optSpaces.Location = new Point(256, 28);
        this.optSpaces.Name = "optSpaces";
        this.optSpaces.Size = new Size(110, 24);
        this.optSpaces.TabIndex = 1;
        this.optSpaces.TabStop = true;
        this.optSpaces.Text = "Spaces";
        this.optSpaces.UseVisualStyleBackColor = true;
        //
        // optTabs
        //
        this.optTabs.Location = new Point(373, 28);
        this.optTabs.Name = "optTabs";
        this.optTabs.Size = new Size(87, 24);
        this.optTabs.TabIndex = 2;
        this.optTabs.Text = "Tabs";
        this.optTabs.UseVisualStyleBackColor = true;
        this.optTabs.CheckedChanged += new EventHandler(this.optTabs_CheckedChanged);
        //
        // lblNumberSpaces
        //
        this.lblNumberSpaces.Location = new Point(30, 65);
        this.lblNumberSpaces.Name = "lblNumberSpaces";
        this.lblNumberSpaces.Size = new Size(201, 20);
        this.lblNumberSpaces.TabIndex = 3;
        this.lblNumberSpaces.Text = "Number of spaces:";
        //
        // numNumberOfSpaces
        //
        this.numNumberOfSpaces.Location = new Point(256, 62);
        this.numNumberOfSpaces.Maximum = new decimal(new int[] { 8, 0, 0, 0 });
        this.numNumberOfSpaces.Minimum = new decimal(new int[] { 2, 0, 0, 0 });
        this.numNumberOfSpaces.Name = "numNumberOfSpaces";
        this.numNumberOfSpaces.Size = new Size(44, 22);
        this.numNumberOfSpaces.TabIndex = 4;
        this.numNumberOfSpaces.Value = new decimal(new int[] { 4, 0, 0, 0 });
        //
        // chkAssumeImportJavaUtilForSnippetConversions
        //
        this.chkAssumeImportJavaUtilForSnippetConversions.Location = new Point(12, 271);
        this.chkAssumeImportJavaUtilForSnippetConversions.Name = "chkAssumeImportJavaUtilForSnippetConversions";
        this.chkAssumeImportJavaUtilForSnippetConversions.Size = new Size(478, 24);
        this.chkAssumeImportJavaUtilForSnippetConversions.TabIndex = 6;
        this.chkAssumeImportJavaUtilForSnippetConversions.Text = "Assume 'import java.util.*' for snippet conversions";
        this.chkAssumeImportJavaUtilForSnippetConversions.UseVisualStyleBackColor = true;
        //
        // chkGeneratePythonMainFunction
        //
        this.chkGeneratePythonMainFunction.Location = new Point(12, 321);
        this.chkGeneratePythonMainFunction.Name = "chkGeneratePythonMainFunction";
        this.chkGeneratePythonMainFunction.Size = new Size(644, 24);
        this.chkGeneratePythonMainFunction.TabIndex = 8;
        this.chkGeneratePythonMainFunction.Text = "Generate a Python 'main' function to call the original 'main' method, if found";
        this.chkGeneratePythonMainFunction.UseVisualStyleBackColor = true;
        //
        // frmMiscOptions
        //
        this.AcceptButton = this.cmdOK;
        this.AutoScaleDimensions = new SizeF(120F, 120F);
        this.AutoScaleMode = AutoScaleMode.Dpi;
        this.BackColor = SystemColors.Control;
        this.CancelButton = this.cmdCancel;
        this.ClientSize = new Size(720, 472);
        this.Controls.Add(this.panel1);
        this.Controls.Add(this.cmdCancel);
        this.Controls.Add(this.cmdOK);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.HelpButton = true;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "frmMiscOptions";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = "<set at runtime>";
        this.panel1.ResumeLayout(false);
        this.panel1.PerformLayout();
        ((ISupportInitialize)this.numPrivateUnderscores).EndInit();
        this.groupBox4.ResumeLayout(false);
        this.groupBox3.ResumeLayout(false);
        ((ISupportInitialize)this.numNumberOfSpaces).EndInit();
        this.ResumeLayout(false);
    }

    #endregion

}
