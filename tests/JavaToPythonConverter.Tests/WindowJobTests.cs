/*
 * Drives the main window's jobs without a screen. Each test hands its body to
 * TestSetup.OnUIThread, which runs it on Avalonia's headless UI thread. There the test builds a
 * winMain and works it through the static Form_Main and converter entry points, simulated keys and
 * mouse, or menu clicks. Static state shared with other tests, such as RunAfterConversion, the
 * match/case option and the last_main_tab setting, is set by the test that needs it, and some of
 * it is set back at its end. Task.Delay and RunJobs give queued UI work time to finish before the
 * asserts.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Input;
using Avalonia.Interactivity;
using Dorbevo;
using Xunit;

/// <summary>
/// The jobs of the windows, on a main window without a screen.
/// </summary>
public class WindowJobTests
{
    [Fact]
    public void FolderConvertsEachJavaFileAtItsPathCopiesOtherFilesAndIsRemembered()
    {
        // ConvertFolder awaits file work, so it runs through OnUIThread like the other jobs.
        TestSetup.OnUIThread(ConvertFolder);
    }

    [Fact]
    public void SnippetAndSampleConvertIntoTheOutputPane()
    {
        TestSetup.OnUIThread(async () =>
        {
            var window = new winMain();
            FormNetSnippetConversion.RunAfterConversion = false; // no Free Edition notice left from an earlier conversion
            // The static entry point writes into the window created above; the empty strings and
            // false are passed as they stand.
            await Form_Main.ConvertSnippetAndShow("System.out.println(\"hi\");", "", "", false);
            Assert.Equal("print(\"hi\")", window.txtSnippetOutput.Text.Trim());

            // Loading the Loops sample fills the source pane with Java and the output pane with
            // its Python, which here holds a range loop.
            await Form_Main.ConvertSample(true, JavaToPythonConverter.Sample.Loops);
            Assert.Contains("for ", window.SourceCode);
            Assert.Contains(" in range(", window.txtSnippetOutput.Text);
        });
    }

    [Fact]
    public void TheWindowOpensOnTheLastTabAndBothTabsCanBeChosen()
    {
        TestSetup.OnUIThread(() =>
        {
            // The window reads this setting when it is built, so it is set first; finally puts it
            // back to 0 so later windows open on the first tab.
            DorbevoSettings.SetInteger("last_main_tab", 1);
            try
            {
                var window = new winMain();
                Assert.Equal(1, window.tabMain.SelectedIndex);
                window.tabMain.SelectedIndex = 0;
                Assert.Equal(0, window.tabMain.SelectedIndex);
                Assert.True(window.mnuConvertFolder.IsEnabled);
            }
            finally
            {
                DorbevoSettings.SetInteger("last_main_tab", 0);
            }
            return Task.CompletedTask;
        });
    }

    [Fact]
    public void CtrlFAndF3SelectTheMatchesInTheFocusedPane()
    {
        TestSetup.OnUIThread(async () =>
        {
            var window = new winMain();
            window.Show();
            Avalonia.Threading.Dispatcher.UIThread.RunJobs(); // the history grid sorts once it is shown
            window.tabMain.SelectedIndex = 1;
            window.txtSnippetSource.Text = "line 1\nline 12\nline 12\n";
            window.txtSnippetSource.Focus();
            // Ctrl+F with the source pane focused opens a winFind owned by the window; Single
            // fails if none or more than one opened.
            window.KeyPress(Key.F, RawInputModifiers.Control, PhysicalKey.F, "f");
            var find = System.Linq.Enumerable.Single(System.Linq.Enumerable.OfType<winFind>(window.OwnedWindows));
            find.txtFindTerm.Text = "line 12";
            find.cmdFind.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            await Task.Delay(100);
            Assert.Equal((7, 14), (window.txtSnippetSource.SelectionStart, window.txtSnippetSource.SelectionEnd));

            window.KeyPress(Key.F3, RawInputModifiers.None, PhysicalKey.F3, "");
            await Task.Delay(100);
            // F3 searches on from the current selection and moves to the second match, 15 to 22.
            Assert.Equal((15, 22), (window.txtSnippetSource.SelectionStart, window.txtSnippetSource.SelectionEnd));
            window.Close();
        });
    }

    [Fact]
    public void EditMenuCopiesAndCutsTheTextSelectedBeforeTheMenuOpened()
    {
        TestSetup.OnUIThread(async () =>
        {
            var window = new winMain();
            window.Show();
            Avalonia.Threading.Dispatcher.UIThread.RunJobs();
            window.tabMain.SelectedIndex = 1;
            window.txtSnippetSource.Text = "int alpha = 1;\nint beta = 2;";
            window.txtSnippetOutput.Text = "alpha = 1\nbeta = 2";
            Avalonia.Threading.Dispatcher.UIThread.RunJobs();

            // By mouse: Edit opens on a click, and Copy takes the output pane's selection, the source pane having none.
            window.txtSnippetOutput.Focus();
            (window.txtSnippetOutput.SelectionStart, window.txtSnippetOutput.SelectionEnd) = (10, 18);
            var edit = (MenuItem)window.mnuCopy.Parent;
            // A point 5 units into the Edit item is turned into window coordinates so the
            // simulated click lands on its header.
            var point = Avalonia.VisualExtensions.TranslatePoint(edit, new Avalonia.Point(5, 5), window).Value;
            window.MouseDown(point, MouseButton.Left);
            window.MouseUp(point, MouseButton.Left);
            Avalonia.Threading.Dispatcher.UIThread.RunJobs();
            Assert.True(edit.IsSubMenuOpen);
            window.mnuCopy.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
            // Offsets 10 to 18 of the output pane hold exactly beta = 2.
            Assert.Equal("beta = 2", await window.Clipboard.GetTextAsync());

            // By keyboard: Alt+E, then T cuts the source pane's selection.
            window.txtSnippetSource.Focus();
            (window.txtSnippetSource.SelectionStart, window.txtSnippetSource.SelectionEnd) = (0, 14);
            window.KeyPress(Key.E, RawInputModifiers.Alt, PhysicalKey.E, "e");
            window.KeyRelease(Key.E, RawInputModifiers.Alt, PhysicalKey.E, "e");
            window.KeyPress(Key.T, RawInputModifiers.None, PhysicalKey.T, "t");
            await Task.Delay(100);
            Assert.Equal("int alpha = 1;", await window.Clipboard.GetTextAsync());
            // Cutting 0 to 14, the first line without its line break, leaves the text starting at
            // \n.
            Assert.Equal("\nint beta = 2;", window.txtSnippetSource.Text);
            window.Close();
        });
    }

    [Fact]
    public void OkInMiscellaneousOptionsConvertsTheSnippetAgain()
    {
        TestSetup.OnUIThread(async () =>
        {
            Options.PythonTargetOptions.ConvertSwitchToMatchCase = false;
            var window = new winMain();
            window.Show();
            FormNetSnippetConversion.RunAfterConversion = false;
            window.SourceCode = "switch (k) {\n case 1: one(); break;\n default: other();\n}";
            await Form_Main.ConvertSnippetAndShow(window.SourceCode, "", "", false);

            // The form's modal loop runs this timer, which ticks match/case and clicks OK.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            // The tick stops the timer before touching the form so it cannot click a second time;
            // the first open form is taken as the options dialog.
            timer.Tick += (sender, e) =>
            {
                foreach (System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms)
                {
                    timer.Stop();
                    ((System.Windows.Forms.CheckBox)form.Controls.Find("chkMatchCase", true)[0]).Checked = true;
                    ((System.Windows.Forms.Button)form.Controls.Find("cmdOK", true)[0]).PerformClick();
                    return;
                }
            };
            timer.Start();
            var item = System.Linq.Enumerable.Single(System.Linq.Enumerable.OfType<MenuItem>(window.mnuOptions.Items), i => (string)i.Header == "Miscellaneous Options...");
            item.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
            // Polls up to 100 times with 50 ms sleeps, about five seconds, running UI jobs so the
            // conversion after OK can reach the output pane.
            for (int wait = 0; wait < 100 && !window.txtSnippetOutput.Text.Contains("match k:"); wait++)
            {
                Avalonia.Threading.Dispatcher.UIThread.RunJobs();
                System.Threading.Thread.Sleep(50);
            }
            // The option goes back to false before the assert, so a failure still leaves it reset.
            Options.PythonTargetOptions.ConvertSwitchToMatchCase = false;
            Assert.Contains("match k:", window.txtSnippetOutput.Text);
            window.Close();
        });
    }

    [Fact]
    public void FindInOptionDialogsListsTheDialogThatHoldsTheTerm()
    {
        TestSetup.OnUIThread(() =>
        {
            var window = new winFindInOptionDialogs();
            window.txtFindTerm.Text = "walrus";
            window.cmdFind.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            // Exactly one dialog, Miscellaneous Options, is expected to hold the term walrus.
            Assert.Equal(new[] { "Miscellaneous Options" }, System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<ListBoxItem>(window.lsbOptionDialogs.Items), item => item.Content));
            return Task.CompletedTask;
        });
    }

    /// <summary>
    /// The folder tab's job, on the UI thread of a main window without a screen.
    /// </summary>
    private static async Task ConvertFolder()
    {
        TestSetup.Init();
        // Two Java files in package folders and one text file; CopyNonCodeFiles makes the text
        // file go to the target as well.
        string source = Path.Combine(TestSetup.ConfigFolder, "folder-src"), target = Path.Combine(TestSetup.ConfigFolder, "folder-out");
        Directory.CreateDirectory(Path.Combine(source, "app", "model"));
        File.WriteAllText(Path.Combine(source, "app", "Main.java"), "package app;\nclass Main {\n public static void main(String[] args) {\n System.out.println(\"hi\");\n }\n}\n");
        File.WriteAllText(Path.Combine(source, "app", "model", "Item.java"), "package app.model;\nclass Item {\n private int count;\n int twice() { final int k = 2; return count * k; }\n}\n");
        File.WriteAllText(Path.Combine(source, "notes.txt"), "notes");
        Options.General.CopyNonCodeFiles = true;
        new winMain();

        // The last two arguments pass as they stand; success returns true, and each .java file
        // gets a .py at the same relative path.
        Assert.True(await AggregateConverterAvalonia.Converter.AggregateConvert(source, target, false, true));
        Assert.Contains("def twice(self):", File.ReadAllText(Path.Combine(target, "app", "model", "Item.py")));
        Assert.Contains("print(\"hi\")", File.ReadAllText(Path.Combine(target, "app", "Main.py")));
        Assert.Equal("notes", File.ReadAllText(Path.Combine(target, "notes.txt")));
        // The run is recorded in ConversionHistory with both folders as full paths.
        Assert.Contains(ConversionHistory.Entries, entry => entry[0] == Path.GetFullPath(source) && entry[1] == Path.GetFullPath(target));

        // After the run: the compare window's pairs and the remaining messages.
        Assert.Equal(2, System.Linq.Enumerable.Count(CompareLauncher.FilePairs(source, target)));
        // The remaining-messages view reads Item.py and must list a warning that mentions final,
        // from the final local in twice.
        var messages = new AvaloniaMVVM.ViewModels.RemainingMessagesViewModel(new System.Collections.Generic.List<string> { Path.Combine(target, "app", "model", "Item.py") }, out bool noMessages);
        Assert.Contains(messages._messageList, message => message._lineText.StartsWith("Warning: ") && message._lineText.Contains("final"));

        // An empty source folder makes the run report failure.
        Assert.False(await AggregateConverterAvalonia.Converter.AggregateConvert("", target, false, true));
    }
}
