/*
 * Checks that options written through the Options holders are stored under settings keys and
 * survive DorbevoSettings.Load. It also checks that they can be changed in the miscellaneous
 * options form and moved through an options file.
 */
using System.IO;
using Xunit;

public class SettingsTests
{
    public SettingsTests()
    {
        TestSetup.Init();
    }

    [Fact]
    public void AnOptionSurvivesARestartAndEveryHolderReadsItsKey()
    {
        // The list is stored trimmed, with empty entries dropped: " java ; ;javax.swing; " reads
        // back as "java;javax.swing".
        Options.JavaSourceOptions.IgnoreImports = " java ; ;javax.swing; ";
        Options.MainFunctionOptions.GenerateMainFunction = false;
        Options.PythonTargetOptions.UnderscoresForPrivate = 1;

        // Reloading from disk, then reading each value through a different holder, shows that the
        // setters wrote at once and that the holders share their keys.
        DorbevoSettings.Load();

        Assert.Equal("java;javax.swing", Options.CodeOptions.IgnoreImports);
        Assert.True(Options.JavaSourceOptions.IsIgnoredImport("javax.swing.JFrame"));
        // The entry java covers java.* but not javafx, so entries match whole name parts.
        Assert.False(Options.JavaSourceOptions.IsIgnoredImport("javafx.scene"));
        Assert.False(Options.MainFunctionOptions.GenerateMainFunctionCallingOriginalMainMethod);
        Assert.Equal(1, Options.NamingOptions.UnderscoresForPrivate);
    }

    [Fact]
    public void MiscellaneousOptionsSaveOnOkAndCancelChangesNothing()
    {
        Options.PythonTargetOptions.ConvertSwitchToMatchCase = false;
        // Cancel runs first and must leave the option false; OK then saves it, which the reload
        // below confirms.
        foreach (string button in new[] { "cmdCancel", "cmdOK" })
        {
            using (var form = new frmMiscOptions())
            {
                form.Show();
                ((System.Windows.Forms.CheckBox)form.Controls.Find("chkMatchCase", true)[0]).Checked = true;
                ((System.Windows.Forms.Button)form.Controls.Find(button, true)[0]).PerformClick();
            }
            Assert.Equal(button == "cmdOK", Options.PythonTargetOptions.ConvertSwitchToMatchCase);
        }
        DorbevoSettings.Load();
        Assert.True(Options.PythonTargetOptions.ConvertSwitchToMatchCase);
        Options.PythonTargetOptions.ConvertSwitchToMatchCase = false;
    }

    [Fact]
    public void OptionsFileExportsImportsAndRefusesAForeignFile()
    {
        string folder = Path.Combine(TestSetup.ConfigFolder, "export");
        Directory.CreateDirectory(folder);
        string file = Path.Combine(folder, "options.opt");
        Options.General.NumberOfSpaces = 6;
        // The file keeps 6 while the live value goes back to the default of 4.
        Dorbevo.OptionsFile.SaveAndResetToDefault(file);
        Assert.Equal(4, Options.General.NumberOfSpaces);

        bool invalid = false;
        Dorbevo.OptionsFile.Import(file, ref invalid);
        Assert.False(invalid);
        Assert.Equal(6, Options.General.NumberOfSpaces);

        File.WriteAllText(file, "not an options file");
        // invalid is still false from the first import, so true here comes from this foreign file,
        // which leaves the value at 6.
        Dorbevo.OptionsFile.Import(file, ref invalid);
        Assert.True(invalid);
        Assert.Equal(6, Options.General.NumberOfSpaces);
    }
}
