/*
 * Shows a dialog that loads the shared Options settings into its controls when it is built and
 * writes them back only when OK is clicked, so Cancel leaves Options untouched. Two handlers keep
 * dependent controls in step: the tab/space choice enables the spaces count, and the type-hints
 * box enables the Optional-limit box. The constructor's order of assignments matters because
 * setting some controls fires these handlers.
 */
using System;
using System.Windows.Forms;
internal class frmMiscOptions : GradientForm
{
    private System.ComponentModel.IContainer components = null;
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
    private CheckBox chkCopyNonCodeFiles;
    private CheckBox chkConstantsAllCaps;
    private CheckBox chkGeneratePythonMainFunction;
    private CheckBox chkEnumItemAllCaps;
    private CheckBox chkWalrusOperator;
    private CheckBox chkMatchCase;
    private CheckBox chkIncludeTypeHints;
    private CheckBox chkLimitOptionalTypeHintsToOuterLevel;

    public frmMiscOptions()
    {
        InitializeComponent();
        Text = "Miscellaneous Options";

        if (Options.General.UseSlashNLineEndings)
        {
            optSlashN.Checked = true;
        }
        else
        {
            optSlashRSlashN.Checked = true;
        }

        // These assignments replace the designer defaults, and NumericUpDown throws if a stored
        // value falls outside its designer range: 2 to 8 for spaces, 0 to 2 for underscores.
        numNumberOfSpaces.Value = Options.General.NumberOfSpaces;
        if (Options.General.UseTabs)
        {
            optTabs.Checked = true;
        }
        else
        {
            optSpaces.Checked = true;
        }

        // Needed because the designer already checks spaces, so choosing spaces raises no
        // CheckedChanged and the optTabs handler never runs.
        UpdateSpacesControls();

        numPrivateUnderscores.Value = Options.PythonTargetOptions.UnderscoresForPrivate;
        chkIncludeTypeHints.Checked = Options.PythonTargetOptions.IncludeTypeHints;
        // Setting chkIncludeTypeHints to true just above fires its handler, which forces the limit
        // box to checked. The stored value is therefore applied afterwards so that it wins. With
        // hints off, the box stays disabled with its unchecked designer default.
        if (Options.PythonTargetOptions.IncludeTypeHints)
        {
            chkLimitOptionalTypeHintsToOuterLevel.Checked = Options.PythonTargetOptions.LimitOptionalTypeHintsToOuterLevel;
        }
        else
        {
            chkLimitOptionalTypeHintsToOuterLevel.Enabled = false;
        }
        chkConstantsAllCaps.Checked = Options.PythonTargetOptions.AllCapsConstants;
        chkEnumItemAllCaps.Checked = Options.PythonTargetOptions.AllCapsEnumItemNames;
        chkAssumeImportJavaUtilForSnippetConversions.Checked = Options.JavaSourceOptions.AssumeJavaUtilImport;
        chkCopyNonCodeFiles.Checked = Options.General.CopyNonCodeFiles;
        chkGeneratePythonMainFunction.Checked = Options.MainFunctionOptions.GenerateMainFunctionCallingOriginalMainMethod;
        chkWalrusOperator.Checked = Options.PythonTargetOptions.UseWalrusOperator;
        chkMatchCase.Checked = Options.PythonTargetOptions.ConvertSwitchToMatchCase;
        txtIgnoreImports.Text = Options.JavaSourceOptions.IgnoreImports;
    }

    private void UpdateSpacesControls()
    {
        lblNumberSpaces.Enabled = optSpaces.Checked;
        numNumberOfSpaces.Enabled = optSpaces.Checked;
    }

    /// <summary>
    /// Runs for the title-bar help button that HelpButton enables. The base call comes first so
    /// HelpButtonClicked subscribers still receive the event.
    /// </summary>
    protected override void OnHelpButtonClicked(System.ComponentModel.CancelEventArgs e)
    {
        base.OnHelpButtonClicked(e);

        Dorbevo.AppCore.DisplayHelpViaWeb("misc-options");

        // ensure the dialog remains open
        e.Cancel = true;
    }

    private void cmdOK_Click(object sender, EventArgs e)
    {
        Options.General.UseSlashNLineEndings = optSlashN.Checked;
        Options.General.NumberOfSpaces = (int)numNumberOfSpaces.Value;
        Options.General.UseTabs = optTabs.Checked;
        Options.PythonTargetOptions.UnderscoresForPrivate = (int)numPrivateUnderscores.Value;
        Options.PythonTargetOptions.IncludeTypeHints = chkIncludeTypeHints.Checked;
        // With hints off, the stored limit flag keeps its old value and returns the next time the
        // dialog opens with hints on.
        if (chkIncludeTypeHints.Checked)
        {
            Options.PythonTargetOptions.LimitOptionalTypeHintsToOuterLevel = chkLimitOptionalTypeHintsToOuterLevel.Checked;
        }
        Options.PythonTargetOptions.AllCapsConstants = chkConstantsAllCaps.Checked;
        Options.PythonTargetOptions.AllCapsEnumItemNames = chkEnumItemAllCaps.Checked;
        Options.JavaSourceOptions.AssumeJavaUtilImport = chkAssumeImportJavaUtilForSnippetConversions.Checked;
        Options.General.CopyNonCodeFiles = chkCopyNonCodeFiles.Checked;
        Options.MainFunctionOptions.GenerateMainFunctionCallingOriginalMainMethod = chkGeneratePythonMainFunction.Checked;
        Options.PythonTargetOptions.UseWalrusOperator = chkWalrusOperator.Checked;
        Options.PythonTargetOptions.ConvertSwitchToMatchCase = chkMatchCase.Checked;
        // Only outer whitespace is trimmed, and the semicolon-separated entries are saved as
        // typed.
        Options.JavaSourceOptions.IgnoreImports = txtIgnoreImports.Text.Trim();

        DialogResult = DialogResult.OK;
        Close();
    }

    /// <summary>
    /// Nothing is written to Options. The designer gives this button DialogResult.Cancel and makes
    /// it the form's CancelButton, so Escape takes the same path.
    /// </summary>
    private void cmdCancel_Click(object sender, EventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Only optTabs is wired to this handler, but both radio buttons sit in one group box, so
    /// checking either one changes optTabs and this handler sees every switch.
    /// </summary>
    private void optTabs_CheckedChanged(object sender, EventArgs e)
    {
        UpdateSpacesControls();
    }

    /// <summary>
    /// Turning hints on always re-checks the limit box and discards its earlier state, while
    /// turning them off only disables it.
    /// </summary>
    private void chkIncludeTypeHints_CheckedChanged(object sender, EventArgs e)
    {
        chkLimitOptionalTypeHintsToOuterLevel.Enabled = chkIncludeTypeHints.Checked;
        if (chkIncludeTypeHints.Checked)
        {
            chkLimitOptionalTypeHintsToOuterLevel.Checked = true;
        }
    }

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
        this.cmdCancel = new System.Windows.Forms.Button();
        this.cmdOK = new System.Windows.Forms.Button();
        this.panel1 = new System.Windows.Forms.Panel();
        this.chkIncludeTypeHints = new System.Windows.Forms.CheckBox();
        this.chkMatchCase = new System.Windows.Forms.CheckBox();
        this.chkWalrusOperator = new System.Windows.Forms.CheckBox();
        this.chkEnumItemAllCaps = new System.Windows.Forms.CheckBox();
        this.chkGeneratePythonMainFunction = new System.Windows.Forms.CheckBox();
        this.chkConstantsAllCaps = new System.Windows.Forms.CheckBox();
        this.chkCopyNonCodeFiles = new System.Windows.Forms.CheckBox();
        this.label1 = new System.Windows.Forms.Label();
        this.numPrivateUnderscores = new System.Windows.Forms.NumericUpDown();
        this.txtIgnoreImports = new System.Windows.Forms.TextBox();
        this.lblIgnoreImports = new System.Windows.Forms.Label();
        this.groupBox4 = new System.Windows.Forms.GroupBox();
        this.optSlashN = new System.Windows.Forms.RadioButton();
        this.optSlashRSlashN = new System.Windows.Forms.RadioButton();
        this.groupBox3 = new System.Windows.Forms.GroupBox();
        this.lblIndentType = new System.Windows.Forms.Label();
        this.optSpaces = new System.Windows.Forms.RadioButton();
        this.optTabs = new System.Windows.Forms.RadioButton();
        this.lblNumberSpaces = new System.Windows.Forms.Label();
        this.numNumberOfSpaces = new System.Windows.Forms.NumericUpDown();
        this.chkAssumeImportJavaUtilForSnippetConversions = new System.Windows.Forms.CheckBox();
        this.chkLimitOptionalTypeHintsToOuterLevel = new System.Windows.Forms.CheckBox();
        this.panel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)this.numPrivateUnderscores).BeginInit();
        this.groupBox4.SuspendLayout();
        this.groupBox3.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)this.numNumberOfSpaces).BeginInit();
        this.SuspendLayout();
        // 
        // cmdCancel
        // 
        this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.cmdCancel.Location = new System.Drawing.Point(602, 555);
        this.cmdCancel.Name = "cmdCancel";
        this.cmdCancel.Size = new System.Drawing.Size(100, 32);
        this.cmdCancel.TabIndex = 30;
        this.cmdCancel.Text = "Cancel";
        this.cmdCancel.UseVisualStyleBackColor = true;
        this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
        // 
        // cmdOK
        // 
        this.cmdOK.Location = new System.Drawing.Point(497, 555);
        this.cmdOK.Name = "cmdOK";
        this.cmdOK.Size = new System.Drawing.Size(100, 32);
        this.cmdOK.TabIndex = 29;
        this.cmdOK.Text = "OK";
        this.cmdOK.UseVisualStyleBackColor = true;
        this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
        // 
        // panel1
        // 
        this.panel1.BackColor = System.Drawing.SystemColors.Window;
        this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.panel1.Controls.Add(this.chkLimitOptionalTypeHintsToOuterLevel);
        this.panel1.Controls.Add(this.chkIncludeTypeHints);
        this.panel1.Controls.Add(this.chkMatchCase);
        this.panel1.Controls.Add(this.chkWalrusOperator);
        this.panel1.Controls.Add(this.chkEnumItemAllCaps);
        this.panel1.Controls.Add(this.chkGeneratePythonMainFunction);
        this.panel1.Controls.Add(this.chkConstantsAllCaps);
        this.panel1.Controls.Add(this.chkCopyNonCodeFiles);
        this.panel1.Controls.Add(this.label1);
        this.panel1.Controls.Add(this.numPrivateUnderscores);
        this.panel1.Controls.Add(this.txtIgnoreImports);
        this.panel1.Controls.Add(this.lblIgnoreImports);
        this.panel1.Controls.Add(this.groupBox4);
        this.panel1.Controls.Add(this.groupBox3);
        this.panel1.Controls.Add(this.chkAssumeImportJavaUtilForSnippetConversions);
        this.panel1.Location = new System.Drawing.Point(15, 15);
        this.panel1.Name = "panel1";
        this.panel1.Size = new System.Drawing.Size(687, 529);
        this.panel1.TabIndex = 0;
        // 
        // chkIncludeTypeHints
        // 
        this.chkIncludeTypeHints.Location = new System.Drawing.Point(12, 246);
        this.chkIncludeTypeHints.Name = "chkIncludeTypeHints";
        this.chkIncludeTypeHints.Size = new System.Drawing.Size(231, 24);
        this.chkIncludeTypeHints.TabIndex = 4;
        this.chkIncludeTypeHints.Text = "Include type hints";
        this.chkIncludeTypeHints.UseVisualStyleBackColor = true;
        this.chkIncludeTypeHints.CheckedChanged += new System.EventHandler(this.chkIncludeTypeHints_CheckedChanged);
        // 
        // chkMatchCase
        // 
        this.chkMatchCase.Location = new System.Drawing.Point(12, 451);
        this.chkMatchCase.Name = "chkMatchCase";
        this.chkMatchCase.Size = new System.Drawing.Size(481, 24);
        this.chkMatchCase.TabIndex = 13;
        this.chkMatchCase.Text = "Convert \'switch/case\' to Python 3.10 \'match/case\'";
        this.chkMatchCase.UseVisualStyleBackColor = true;
        // 
        // chkWalrusOperator
        // 
        this.chkWalrusOperator.Location = new System.Drawing.Point(12, 426);
        this.chkWalrusOperator.Name = "chkWalrusOperator";
        this.chkWalrusOperator.Size = new System.Drawing.Size(667, 24);
        this.chkWalrusOperator.TabIndex = 12;
        this.chkWalrusOperator.Text = "Use the Python 3.8 \'walrus operator\' to handle assignments within expressions";
        this.chkWalrusOperator.UseVisualStyleBackColor = true;
        // 
        // chkEnumItemAllCaps
        // 
        this.chkEnumItemAllCaps.Location = new System.Drawing.Point(12, 326);
        this.chkEnumItemAllCaps.Name = "chkEnumItemAllCaps";
        this.chkEnumItemAllCaps.Size = new System.Drawing.Size(318, 24);
        this.chkEnumItemAllCaps.TabIndex = 7;
        this.chkEnumItemAllCaps.Text = "Convert enum items to all caps";
        this.chkEnumItemAllCaps.UseVisualStyleBackColor = true;
        // 
        // chkGeneratePythonMainFunction
        // 
        this.chkGeneratePythonMainFunction.Location = new System.Drawing.Point(12, 401);
        this.chkGeneratePythonMainFunction.Name = "chkGeneratePythonMainFunction";
        this.chkGeneratePythonMainFunction.Size = new System.Drawing.Size(644, 24);
        this.chkGeneratePythonMainFunction.TabIndex = 11;
        this.chkGeneratePythonMainFunction.Text = "Generate a Python \'main\' function to call the original \'main\' method, if found";
        this.chkGeneratePythonMainFunction.UseVisualStyleBackColor = true;
        // 
        // chkConstantsAllCaps
        // 
        this.chkConstantsAllCaps.Location = new System.Drawing.Point(12, 301);
        this.chkConstantsAllCaps.Name = "chkConstantsAllCaps";
        this.chkConstantsAllCaps.Size = new System.Drawing.Size(318, 24);
        this.chkConstantsAllCaps.TabIndex = 6;
        this.chkConstantsAllCaps.Text = "Convert constants to all caps";
        this.chkConstantsAllCaps.UseVisualStyleBackColor = true;
        // 
        // chkCopyNonCodeFiles
        // 
        this.chkCopyNonCodeFiles.Location = new System.Drawing.Point(12, 376);
        this.chkCopyNonCodeFiles.Name = "chkCopyNonCodeFiles";
        this.chkCopyNonCodeFiles.Size = new System.Drawing.Size(426, 24);
        this.chkCopyNonCodeFiles.TabIndex = 9;
        this.chkCopyNonCodeFiles.Text = "Copy non-code files in folder conversions";
        this.chkCopyNonCodeFiles.UseVisualStyleBackColor = true;
        // 
        // label1
        // 
        this.label1.Location = new System.Drawing.Point(12, 211);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(395, 20);
        this.label1.TabIndex = 2;
        this.label1.Text = "Leading underscores for private members";
        // 
        // numPrivateUnderscores
        // 
        this.numPrivateUnderscores.Location = new System.Drawing.Point(434, 208);
        this.numPrivateUnderscores.Maximum = new decimal(new int[] {
            2,
            0,
            0,
            0});
        this.numPrivateUnderscores.Name = "numPrivateUnderscores";
        this.numPrivateUnderscores.Size = new System.Drawing.Size(44, 22);
        this.numPrivateUnderscores.TabIndex = 3;
        this.numPrivateUnderscores.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
        // 
        // txtIgnoreImports
        // 
        this.txtIgnoreImports.Location = new System.Drawing.Point(499, 487);
        this.txtIgnoreImports.Name = "txtIgnoreImports";
        this.txtIgnoreImports.Size = new System.Drawing.Size(175, 22);
        this.txtIgnoreImports.TabIndex = 16;
        // 
        // lblIgnoreImports
        // 
        this.lblIgnoreImports.Location = new System.Drawing.Point(12, 487);
        this.lblIgnoreImports.Name = "lblIgnoreImports";
        this.lblIgnoreImports.Size = new System.Drawing.Size(481, 20);
        this.lblIgnoreImports.TabIndex = 15;
        this.lblIgnoreImports.Text = "Ignore \'import\' statements starting with (semi-colon delimited)";
        // 
        // groupBox4
        // 
        this.groupBox4.Controls.Add(this.optSlashN);
        this.groupBox4.Controls.Add(this.optSlashRSlashN);
        this.groupBox4.Location = new System.Drawing.Point(12, 12);
        this.groupBox4.Name = "groupBox4";
        this.groupBox4.Size = new System.Drawing.Size(213, 65);
        this.groupBox4.TabIndex = 0;
        this.groupBox4.TabStop = false;
        this.groupBox4.Text = "Line endings";
        // 
        // optSlashN
        // 
        this.optSlashN.Location = new System.Drawing.Point(123, 30);
        this.optSlashN.Name = "optSlashN";
        this.optSlashN.Size = new System.Drawing.Size(73, 24);
        this.optSlashN.TabIndex = 1;
        this.optSlashN.Text = "\\n";
        this.optSlashN.UseVisualStyleBackColor = true;
        // 
        // optSlashRSlashN
        // 
        this.optSlashRSlashN.Location = new System.Drawing.Point(30, 30);
        this.optSlashRSlashN.Name = "optSlashRSlashN";
        this.optSlashRSlashN.Size = new System.Drawing.Size(80, 24);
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
        this.groupBox3.Location = new System.Drawing.Point(12, 93);
        this.groupBox3.Name = "groupBox3";
        this.groupBox3.Size = new System.Drawing.Size(466, 100);
        this.groupBox3.TabIndex = 1;
        this.groupBox3.TabStop = false;
        this.groupBox3.Text = "Indentation";
        // 
        // lblIndentType
        // 
        this.lblIndentType.Location = new System.Drawing.Point(30, 30);
        this.lblIndentType.Name = "lblIndentType";
        this.lblIndentType.Size = new System.Drawing.Size(201, 20);
        this.lblIndentType.TabIndex = 0;
        this.lblIndentType.Text = "Preferred type";
        // 
        // optSpaces
        // 
        this.optSpaces.Checked = true;
        this.optSpaces.Location = new System.Drawing.Point(256, 28);
        this.optSpaces.Name = "optSpaces";
        this.optSpaces.Size = new System.Drawing.Size(110, 24);
        this.optSpaces.TabIndex = 1;
        this.optSpaces.TabStop = true;
        this.optSpaces.Text = "Spaces";
        this.optSpaces.UseVisualStyleBackColor = true;
        // 
        // optTabs
        // 
        this.optTabs.Location = new System.Drawing.Point(373, 28);
        this.optTabs.Name = "optTabs";
        this.optTabs.Size = new System.Drawing.Size(87, 24);
        this.optTabs.TabIndex = 2;
        this.optTabs.Text = "Tabs";
        this.optTabs.UseVisualStyleBackColor = true;
        this.optTabs.CheckedChanged += new System.EventHandler(this.optTabs_CheckedChanged);
        // 
        // lblNumberSpaces
        // 
        this.lblNumberSpaces.Location = new System.Drawing.Point(30, 65);
        this.lblNumberSpaces.Name = "lblNumberSpaces";
        this.lblNumberSpaces.Size = new System.Drawing.Size(201, 20);
        this.lblNumberSpaces.TabIndex = 3;
        this.lblNumberSpaces.Text = "Number of spaces";
        // 
        // numNumberOfSpaces
        // 
        this.numNumberOfSpaces.Location = new System.Drawing.Point(256, 62);
        this.numNumberOfSpaces.Maximum = new decimal(new int[] {
            8,
            0,
            0,
            0});
        this.numNumberOfSpaces.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
        this.numNumberOfSpaces.Name = "numNumberOfSpaces";
        this.numNumberOfSpaces.Size = new System.Drawing.Size(44, 22);
        this.numNumberOfSpaces.TabIndex = 4;
        this.numNumberOfSpaces.Value = new decimal(new int[] {
            4,
            0,
            0,
            0});
        // 
        // chkAssumeImportJavaUtilForSnippetConversions
        // 
        this.chkAssumeImportJavaUtilForSnippetConversions.Location = new System.Drawing.Point(12, 351);
        this.chkAssumeImportJavaUtilForSnippetConversions.Name = "chkAssumeImportJavaUtilForSnippetConversions";
        this.chkAssumeImportJavaUtilForSnippetConversions.Size = new System.Drawing.Size(478, 24);
        this.chkAssumeImportJavaUtilForSnippetConversions.TabIndex = 8;
        this.chkAssumeImportJavaUtilForSnippetConversions.Text = "Assume \'import java.util.*\' for snippet conversions";
        this.chkAssumeImportJavaUtilForSnippetConversions.UseVisualStyleBackColor = true;
        // 
        // chkLimitOptionalTypeHintsToOuterLevel
        // 
        this.chkLimitOptionalTypeHintsToOuterLevel.Location = new System.Drawing.Point(42, 271);
        this.chkLimitOptionalTypeHintsToOuterLevel.Name = "chkLimitOptionalTypeHintsToOuterLevel";
        this.chkLimitOptionalTypeHintsToOuterLevel.Size = new System.Drawing.Size(396, 24);
        this.chkLimitOptionalTypeHintsToOuterLevel.TabIndex = 5;
        this.chkLimitOptionalTypeHintsToOuterLevel.Text = "Limit \'Optional\' type hints to the outer level";
        this.chkLimitOptionalTypeHintsToOuterLevel.UseVisualStyleBackColor = true;
        // 
        // frmMiscOptions
        // 
        this.AcceptButton = this.cmdOK;
        this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.CancelButton = this.cmdCancel;
        this.ClientSize = new System.Drawing.Size(717, 602);
        this.Controls.Add(this.panel1);
        this.Controls.Add(this.cmdCancel);
        this.Controls.Add(this.cmdOK);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.HelpButton = true;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "frmMiscOptions";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = "<set at runtime>";
        this.panel1.ResumeLayout(false);
        this.panel1.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)this.numPrivateUnderscores).EndInit();
        this.groupBox4.ResumeLayout(false);
        this.groupBox3.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)this.numNumberOfSpaces).EndInit();
        this.ResumeLayout(false);

    }
}
