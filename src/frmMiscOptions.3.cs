using System;
using System.Windows.Forms;

/// <summary>
/// Settings dialog that loads option values into its controls on construction and writes them back
/// only when OK is pressed; Cancel leaves every option unchanged.
/// </summary>
class frmMiscOptions : Copyright_LorriVik_g2191
{
	public frmMiscOptions()
	{
		InitializeComponent();
		Text = "Miscellaneous Options";

		// The two line-ending radio buttons share a group box, so checking one clears the other; a
		// false flag selects \r\n.
		if (Options._g223._g234)
		{
			optSlashN.Checked = true;
		}
		else
		{
			optSlashRSlashN.Checked = true;
		}

		// The spin box allows 2 to 8, so a stored value outside that range makes the Value setter
		// throw here.
		numNumberOfSpaces.Value = Options._g223._g248;

		// Checking optTabs raises optTabs_CheckedChanged, but the enabled state is refreshed
		// explicitly below in case no change event fires, as when spaces stay selected.
		if (Options._g223._g250)
		{
			optTabs.Checked = true;
		}
		else
		{
			optSpaces.Checked = true;
		}

		UpdateIndentationControls();

		// The spin box maximum is 2 and its minimum defaults to 0, so only 0, 1 or 2 leading
		// underscores can be loaded without an exception.
		numPrivateUnderscores.Value = Options._g1485._g1487;
		chkConstantsAllCaps.Checked = Options._g1485.Copyright_LorriVik_g1491;
		chkEnumItemAllCaps.Checked = Options._g1485._g1493;
		chkAssumeImportJavaUtilForSnippetConversions.Checked = Options._g1419._g1423;
		chkCopyNonCodeFilesInFolderConversions.Checked = Options._g223.Copyright_LorriVik_g236;
		chkGeneratePythonMainFunction.Checked = Options._g2822._g2824;
		chkWalrusOperator.Checked = Options._g1485._g1489;

		txtIgnoreImports.Text = Options._g1419._g1440;
	}

	private void UpdateIndentationControls()
	{
		lblNumberSpaces.Enabled = optSpaces.Checked;
		numNumberOfSpaces.Enabled = optSpaces.Checked;
	}

	protected override void OnHelpButtonClicked(System.ComponentModel.CancelEventArgs e)
	{
		base.OnHelpButtonClicked(e);

		// Opens the help topic itself and cancels the event so the form does not switch into the
		// default context-help cursor mode.
		_g2449._g2459("misc-options");

		e.Cancel = true;
	}

	private void cmdOK_Click(object sender, EventArgs e)
	{
		Options._g223._g234 = optSlashN.Checked;
		// The spin box holds a decimal with no fractional steps, so the cast to int loses nothing.
		Options._g223._g248 = (int)numNumberOfSpaces.Value;
		Options._g223._g250 = optTabs.Checked;

		Options._g1485._g1487 = (int)numPrivateUnderscores.Value;
		Options._g1485.Copyright_LorriVik_g1491 = chkConstantsAllCaps.Checked;
		Options._g1485._g1493 = chkEnumItemAllCaps.Checked;

		Options._g1419._g1423 = chkAssumeImportJavaUtilForSnippetConversions.Checked;
		Options._g223.Copyright_LorriVik_g236 = chkCopyNonCodeFilesInFolderConversions.Checked;
		Options._g2822._g2824 = chkGeneratePythonMainFunction.Checked;
		Options._g1485._g1489 = chkWalrusOperator.Checked;

		// Trimmed so stray spaces around the semicolon-delimited list are not stored.
		Options._g1419._g1440 = txtIgnoreImports.Text.Trim();

		DialogResult = DialogResult.OK;
		Close();
	}

	private void cmdCancel_Click(object sender, EventArgs e)
	{
		// cmdCancel also has DialogResult.Cancel set, so the dialog reports Cancel without this
		// handler assigning one.
		Close();
	}

	/// <summary>
	/// Only the Tabs button is wired; since the two buttons always toggle together, one handler
	/// covers both transitions.
	/// </summary>
	private void optTabs_CheckedChanged(object sender, EventArgs e)
	{
		UpdateIndentationControls();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	#region Windows Form Designer generated code

	private System.ComponentModel.IContainer components;

	private System.Windows.Forms.Panel panel1;
	private System.Windows.Forms.CheckBox chkAssumeImportJavaUtilForSnippetConversions;
	private System.Windows.Forms.Button cmdCancel;
	private System.Windows.Forms.Button cmdOK;
	private System.Windows.Forms.GroupBox groupBox3;
	private System.Windows.Forms.Label lblIndentType;
	private System.Windows.Forms.RadioButton optSpaces;
	private System.Windows.Forms.RadioButton optTabs;
	private System.Windows.Forms.Label lblNumberSpaces;
	private System.Windows.Forms.NumericUpDown numNumberOfSpaces;
	private System.Windows.Forms.GroupBox groupBox4;
	private System.Windows.Forms.RadioButton optSlashN;
	private System.Windows.Forms.RadioButton optSlashRSlashN;
	private System.Windows.Forms.TextBox txtIgnoreImports;
	private System.Windows.Forms.Label lblIgnoreImports;
	private System.Windows.Forms.Label label1;
	private System.Windows.Forms.NumericUpDown numPrivateUnderscores;
	private System.Windows.Forms.CheckBox chkCopyNonCodeFilesInFolderConversions;
	private System.Windows.Forms.CheckBox chkConstantsAllCaps;
	private System.Windows.Forms.CheckBox chkGeneratePythonMainFunction;
	private System.Windows.Forms.CheckBox chkEnumItemAllCaps;
	private System.Windows.Forms.CheckBox chkWalrusOperator;

	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdOK = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.chkEnumItemAllCaps = new System.Windows.Forms.CheckBox();
            this.chkGeneratePythonMainFunction = new System.Windows.Forms.CheckBox();
            this.chkConstantsAllCaps = new System.Windows.Forms.CheckBox();
            this.chkCopyNonCodeFilesInFolderConversions = new System.Windows.Forms.CheckBox();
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
            this.chkWalrusOperator = new System.Windows.Forms.CheckBox();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numPrivateUnderscores)).BeginInit();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numNumberOfSpaces)).BeginInit();
            this.SuspendLayout();
            // 
            // cmdCancel
            // 
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(612, 475);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(90, 32);
            this.cmdCancel.TabIndex = 30;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdOK
            // 
            this.cmdOK.Location = new System.Drawing.Point(517, 475);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(90, 32);
            this.cmdOK.TabIndex = 29;
            this.cmdOK.Text = "OK";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Window;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.chkWalrusOperator);
            this.panel1.Controls.Add(this.chkEnumItemAllCaps);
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
            this.panel1.Location = new System.Drawing.Point(15, 15);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(687, 449);
            this.panel1.TabIndex = 0;
            // 
            // chkEnumItemAllCaps
            // 
            this.chkEnumItemAllCaps.Location = new System.Drawing.Point(12, 271);
            this.chkEnumItemAllCaps.Name = "chkEnumItemAllCaps";
            this.chkEnumItemAllCaps.Size = new System.Drawing.Size(318, 24);
            this.chkEnumItemAllCaps.TabIndex = 5;
            this.chkEnumItemAllCaps.Text = "Convert enum items to all caps";
            this.chkEnumItemAllCaps.UseVisualStyleBackColor = true;
            // 
            // chkGeneratePythonMainFunction
            // 
            this.chkGeneratePythonMainFunction.Location = new System.Drawing.Point(12, 346);
            this.chkGeneratePythonMainFunction.Name = "chkGeneratePythonMainFunction";
            this.chkGeneratePythonMainFunction.Size = new System.Drawing.Size(644, 24);
            this.chkGeneratePythonMainFunction.TabIndex = 8;
            this.chkGeneratePythonMainFunction.Text = "Generate a Python \'main\' function to call the original \'main\' method, if found";
            this.chkGeneratePythonMainFunction.UseVisualStyleBackColor = true;
            // 
            // chkConstantsAllCaps
            // 
            this.chkConstantsAllCaps.Location = new System.Drawing.Point(12, 246);
            this.chkConstantsAllCaps.Name = "chkConstantsAllCaps";
            this.chkConstantsAllCaps.Size = new System.Drawing.Size(318, 24);
            this.chkConstantsAllCaps.TabIndex = 4;
            this.chkConstantsAllCaps.Text = "Convert constants to all caps";
            this.chkConstantsAllCaps.UseVisualStyleBackColor = true;
            // 
            // chkCopyNonCodeFilesInFolderConversions
            // 
            this.chkCopyNonCodeFilesInFolderConversions.Location = new System.Drawing.Point(12, 321);
            this.chkCopyNonCodeFilesInFolderConversions.Name = "chkCopyNonCodeFilesInFolderConversions";
            this.chkCopyNonCodeFilesInFolderConversions.Size = new System.Drawing.Size(426, 24);
            this.chkCopyNonCodeFilesInFolderConversions.TabIndex = 7;
            this.chkCopyNonCodeFilesInFolderConversions.Text = "Copy non-code files in folder conversions";
            this.chkCopyNonCodeFilesInFolderConversions.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 211);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(395, 20);
            this.label1.TabIndex = 2;
            this.label1.Text = "Leading underscores for private members:";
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
            this.txtIgnoreImports.Location = new System.Drawing.Point(499, 407);
            this.txtIgnoreImports.Name = "txtIgnoreImports";
            this.txtIgnoreImports.Size = new System.Drawing.Size(175, 22);
            this.txtIgnoreImports.TabIndex = 12;
            // 
            // lblIgnoreImports
            // 
            this.lblIgnoreImports.Location = new System.Drawing.Point(12, 407);
            this.lblIgnoreImports.Name = "lblIgnoreImports";
            this.lblIgnoreImports.Size = new System.Drawing.Size(481, 20);
            this.lblIgnoreImports.TabIndex = 11;
            this.lblIgnoreImports.Text = "Ignore \'import\' statements starting with (semi-colon delimited):";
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
            this.lblIndentType.Text = "Preferred type:";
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
            this.lblNumberSpaces.Text = "Number of spaces:";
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
            this.chkAssumeImportJavaUtilForSnippetConversions.Location = new System.Drawing.Point(12, 296);
            this.chkAssumeImportJavaUtilForSnippetConversions.Name = "chkAssumeImportJavaUtilForSnippetConversions";
            this.chkAssumeImportJavaUtilForSnippetConversions.Size = new System.Drawing.Size(478, 24);
            this.chkAssumeImportJavaUtilForSnippetConversions.TabIndex = 6;
            this.chkAssumeImportJavaUtilForSnippetConversions.Text = "Assume \'import java.util.*\' for snippet conversions";
            this.chkAssumeImportJavaUtilForSnippetConversions.UseVisualStyleBackColor = true;
            // 
            // chkWalrusOperator
            // 
            this.chkWalrusOperator.Location = new System.Drawing.Point(12, 371);
            this.chkWalrusOperator.Name = "chkWalrusOperator";
            this.chkWalrusOperator.Size = new System.Drawing.Size(667, 24);
            this.chkWalrusOperator.TabIndex = 9;
            this.chkWalrusOperator.Text = "Use the Python 3.8 \'walrus operator\' to handle assignments within expressions";
            this.chkWalrusOperator.UseVisualStyleBackColor = true;
            // 
            // frmMiscOptions
            // 
            this.AcceptButton = this.cmdOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(717, 522);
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
            ((System.ComponentModel.ISupportInitialize)(this.numPrivateUnderscores)).EndInit();
            this.groupBox4.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numNumberOfSpaces)).EndInit();
            this.ResumeLayout(false);

	}
	#endregion
}
