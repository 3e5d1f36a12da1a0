/*
 * Handles the main window's user actions for a code converter: loading a source file into the
 * snippet box by drag and drop or file picker, browsing for source and output folders, starting
 * folder and snippet conversions, managing the conversion history grid, and driving the progress
 * display. Toolbar buttons, menus, context menus and plain buttons often share one helper, such as
 * InsertFileClick, SaveSnippetClick, ConvertSnippetClick, CopyAllOutput or AggregateConvert. Each
 * handler here that starts a folder conversion, loads a file or browses for a folder first awaits
 * CheckForConversionInProgress and stops when it returns true. TurnOnProgress resets the bar and
 * swaps Convert for Cancel, the Set and Revise methods update it, and TurnOffProgress restores the
 * buttons and blanks the labels. The focus handlers keep _lastFocusWasSnippetSource current, and
 * Find uses it to pick which text box to search.
 */
using System;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace Dorbevo
{
    partial class winMain : Window
    {
        /// <summary>
        /// Builds the window title from the _free flag, so callers must set _free before calling
        /// it, as RefreshForFreeEdition and RefreshForPremiumEdition do.
        /// </summary>
        private void SetMainCaption()
        {
            if (_free)
                this.Title = AppCore.ProductName + " (Free Edition)";
            else
                this.Title = AppCore.ProductName;
        }

        #region "Drag and Drop"

        /// <summary>
        /// Loads one dropped file into the snippet box and converts it right away, unlike
        /// InsertFileClick, which only loads the text.
        /// </summary>
        public async void txtSnippetSource_DragDrop(object sender, DragEventArgs e)
        {
            if (await CheckForConversionInProgress())
                return;

            // GetFiles can return null when the drag carries no storage items, for example plain
            // text, and the method then does nothing.
            System.Collections.Generic.IEnumerable<Avalonia.Platform.Storage.IStorageItem>? _files = e.Data.GetFiles();
            if (_files is null)
                return;

            // Zero items also fail this test and reach the error message, so an empty file list is
            // reported the same way as a multi-file drop.
            if (_files.Count() == 1)
            {
                global::System.Uri _droppedFile = _files.First().Path;
                if (_droppedFile.IsFile) // must be a file, not a folder, web address, etc.
                {
                    string _filename = _droppedFile.LocalPath;

                    // A dropped folder passes IsFile but fails File.Exists, so it is ignored
                    // without a message.
                    if (System.IO.File.Exists(_filename))
                    {
                        string _folderName = Path.GetDirectoryName(_filename);
                        string _shortName = Path.GetFileName(_filename);

                        string _code;

                        FileIO.ReadOrImportTextFile(_filename, out _code);

                        txtSnippetSource.Text = _code;

                        // Remembers the folder so the Insert File picker opens there next time.
                        global::Java_to_Python_Studio.Properties.Settings.Default.LastUsedSnippetSourceFolder = _folderName;

                        // Refreshes the text box scroll viewers after the text is replaced and
                        // before the conversion writes output.
                        SetTextboxScrollViewers();

                        // Converts the current source text and passes the file name and folder
                        // along with it, so the result can be tied to the dropped file.
                        await Form_Main.ConvertSnippetAndShow(SourceCode, _shortName, _folderName, true);
                    }
                }
            }
            else
            {
                await MessageDialogs.ShowError(this, "Drag only single files at a time.");
            }
        }
        #endregion

        #region "About Menu"

        public async void mnuAbout_Click(object? sender, RoutedEventArgs e)
        {
            winAbout aboutWindow = new winAbout();

            await aboutWindow.ShowDialog(this);
        }

        #endregion

        #region "History Grid"

        /// <summary>
        /// Needs exactly one selected history row, because the compare dialog takes a single source
        /// and target pair.
        /// </summary>
        private async void ctxCompareConvertedCodeToOriginalCode_Click(object? sender, RoutedEventArgs e)
        {
            if (grdHistory.SelectedItems.Count != 1)
                return;
            AvaloniaMVVM.ViewModels.HistoryItem historyItem = (AvaloniaMVVM.ViewModels.HistoryItem)grdHistory.SelectedItem;

            string _originalFile = historyItem._sourceLocation;
            string _outputPath = historyItem._targetLocation;

            await CompareLauncher.LaunchFileCompareDialog(_originalFile, _outputPath);
        }

        private async void ctxViewDestinationFolder_Click(object? sender, RoutedEventArgs e)
        {
            if (grdHistory.SelectedItems.Count == 1)
            {
                string _destination = ((AvaloniaMVVM.ViewModels.HistoryItem)grdHistory.SelectedItem)._targetLocation;

                // When a solution mode flag is set, a destination ending in .sln or the project
                // file extension is a file, so BrowseItem opens that item; any other destination,
                // and every destination when neither flag is set, is treated as a folder.
                if (AppCore._jsolutionForm || AppCore._jsolution)
                {
                    if (_destination.EndsWith(".sln", StringComparison.OrdinalIgnoreCase) || _destination.EndsWith(AppCore.ProjectFileExtension, StringComparison.OrdinalIgnoreCase))
                    {
                        await AppCore.BrowseItem(_destination);
                    }
                    else
                    {
                        await AppCore.BrowseFolder(_destination);
                    }

                }
                else
                {
                    await AppCore.BrowseFolder(_destination);
                }
            }
        }

        private async void ctxConversionMessages_Click(object? sender, RoutedEventArgs e)
        {
            if (grdHistory.SelectedItems.Count == 1)
            {
                await CompareLauncher.LaunchConversionMessages(((AvaloniaMVVM.ViewModels.HistoryItem)grdHistory.SelectedItem)._targetLocation);
            }
        }

        /// <summary>
        /// Deletes every selected row by its source location, then refills the grid from
        /// ConversionHistory so the display matches the stored list.
        /// </summary>
        private void ctxDeleteFromList_Click(object? sender, RoutedEventArgs e)
        {
            if (grdHistory.SelectedItems.Count > 0)
            {
                foreach (object selectedItem in grdHistory.SelectedItems)
                    ConversionHistory.DeleteFromList(((AvaloniaMVVM.ViewModels.HistoryItem)selectedItem)._sourceLocation);

                FillHistory();
            }
        }

        private void ctxClearEntireList_Click(object? sender, RoutedEventArgs e)
        {
            ConversionHistory.ClearList();

            FillHistory();
        }
        #endregion

        #region "Button Clicks"

        /// <summary>
        /// Picks the folder the dialog opens in. The order is the typed source folder, then the
        /// last import folder, then, in project mode only, the last target folder; each is used
        /// only if it still exists on disk, and the dialog opens with no starting folder when none
        /// of them qualifies.
        /// </summary>
        private async void cmdFolderBrowse_Click(object? sender, RoutedEventArgs e)
        {
            if (await CheckForConversionInProgress())
                return;

            // Trim then TrimEnd turns "C:\src\ " into "C:\src"; a lone "/" becomes empty and so
            // falls through to the remembered folders.
            string _folderSource = txtFolderSource.Text.Trim().TrimEnd(new char[] { '\\', '/', ' ' });

            string _initialDir = "";

            if (_folderSource.Length > 0 && System.IO.Directory.Exists(_folderSource))
            {
                _initialDir = _folderSource;
            }
            else if (global::Java_to_Python_Studio.Properties.Settings.Default.LastUsedFolderImportFolder.Length > 0 && System.IO.Directory.Exists(global::Java_to_Python_Studio.Properties.Settings.Default.LastUsedFolderImportFolder))
            {
                _initialDir = global::Java_to_Python_Studio.Properties.Settings.Default.LastUsedFolderImportFolder;
            }
            else if ((AppCore._jprojectForm || AppCore._jproject) && global::Java_to_Python_Studio.Properties.Settings.Default.LastUsedFolderTarget.Length > 0 && System.IO.Directory.Exists(global::Java_to_Python_Studio.Properties.Settings.Default.LastUsedFolderTarget))
            {
                _initialDir = global::Java_to_Python_Studio.Properties.Settings.Default.LastUsedFolderTarget;
            }

            string _sourceFolder = await MessageDialogs.ShowFolderAsync("Select the " + AppCore.SourceLanguageName + " source folder", _initialDir, this);

            // An empty result means the dialog was cancelled, and the typed text is kept.
            if (_sourceFolder.Length > 0)
            {
                txtFolderSource.Text = _sourceFolder;
            }
        }

        /// <summary>
        /// In project mode with the Project option checked, shows a project-oriented dialog and
        /// returns. Otherwise the folder dialog runs only if the Folder option is checked or
        /// hidden; when neither applies, the click does nothing.
        /// </summary>
        private async void cmdOutputFolderBrowse_Click(object? sender, RoutedEventArgs e)
        {
            if (await CheckForConversionInProgress())
                return;

            string _targetFolder = txtTarget.Text.Trim().TrimEnd(new char[] { '\\', '/', ' ' });

            if (AppCore._jprojectForm || AppCore._jproject)
            {
                if (optProject.IsChecked.Value)
                {
                    string _initialDir;
                    // Same starting-folder rule in both branches: the typed target if it exists,
                    // else the last export folder if it exists, else none.
                    if (_targetFolder.Length > 0 && System.IO.Directory.Exists(_targetFolder))
                    {
                        _initialDir = _targetFolder;
                    }
                    else if (global::Java_to_Python_Studio.Properties.Settings.Default.LastUsedFolderExport.Length > 0 && System.IO.Directory.Exists(global::Java_to_Python_Studio.Properties.Settings.Default.LastUsedFolderExport))
                    {
                        _initialDir = global::Java_to_Python_Studio.Properties.Settings.Default.LastUsedFolderExport;
                    }
                    else
                    {
                        _initialDir = "";
                    }

                    string _dialogTitle;
                    // The title mentions a solution only when a solution mode flag is set.
                    if (AppCore._jsolutionForm || AppCore._jsolution)
                        _dialogTitle = "Select the location for the converted " + AppCore.TargetLanguageName + " project or solution";
                    else
                        _dialogTitle = "Select the location for the converted " + AppCore.TargetLanguageName + " project";

                    string _outputFolder = await MessageDialogs.ShowFolderAsync(_dialogTitle, _initialDir, this);

                    if (_outputFolder.Length > 0)
                    {
                        txtTarget.Text = _outputFolder;
                    }
                    // Returning here keeps the folder branch below from opening a second dialog.
                    return;
                }
            }

            if (optFolder.IsChecked.Value || !optFolder.IsVisible)
            {
                string _initialDir;
                if (_targetFolder.Length > 0 && System.IO.Directory.Exists(_targetFolder))
                {
                    _initialDir = _targetFolder;
                }
                else if (global::Java_to_Python_Studio.Properties.Settings.Default.LastUsedFolderExport.Length > 0 && System.IO.Directory.Exists(global::Java_to_Python_Studio.Properties.Settings.Default.LastUsedFolderExport))
                {
                    _initialDir = global::Java_to_Python_Studio.Properties.Settings.Default.LastUsedFolderExport;
                }
                else
                {
                    _initialDir = "";
                }

                string _outputFolder = await MessageDialogs.ShowFolderAsync("Select the location for the converted " + AppCore.TargetLanguageName + " files", _initialDir, this);

                if (_outputFolder.Length > 0)
                {
                    txtTarget.Text = _outputFolder;
                }
            }
        }

        /// <summary>
        /// Refills the history after the conversion awaits, whether or not it succeeded.
        /// </summary>
        private async void cmdConvert_Click(object? sender, RoutedEventArgs e)
        {
            if (await CheckForConversionInProgress())
                return;

            await AggregateConvert(false);

            FillHistory();
        }

        /// <summary>
        /// Cleared before each folder conversion and set to SpecifiedTarget only when the aggregate
        /// converter returns true, so an empty value means the last run failed or has not run.
        /// </summary>
        public string _sourceFolderAsEntered = "";

        /// <summary>
        /// Passes _localized straight through to the aggregate converter; the fourth argument is
        /// always false from here.
        /// </summary>
        private async Task AggregateConvert(bool _localized = false)
        {
            _sourceFolderAsEntered = "";

            if (await AggregateConverterAvalonia.Converter.AggregateConvert(SpecifiedFolderSource, SpecifiedTarget, _localized, false))
            {
                _sourceFolderAsEntered = SpecifiedTarget;
            }
        }

        private async void cmdCancel_Click(object? sender, RoutedEventArgs e)
        {
            await CancelConversion();
        }

        #endregion

        public void FocusOnSnippetSource()
        {
            txtSnippetSource.Focus();
        }

        public void FocusOnFolderSource()
        {
            txtFolderSource.Focus();
        }

        public void FocusOnTarget()
        {
            txtTarget.Focus();
        }

        private void SetProgressVisibility(bool _visible)
        {
            prgProgress.IsVisible = _visible;
            lblProgress.IsVisible = _visible;
            lblPass.IsVisible = _visible;
            lblFile.IsVisible = _visible;
            if (!_visible)
            {
                lblPass.Content = "";
                lblFile.Content = "";
            }
        }

        /// <summary>
        /// Sets Maximum before resetting Minimum and Value to 0, so a new run always starts from an
        /// empty bar with Convert disabled and Cancel shown.
        /// </summary>
        public void TurnOnProgress(int maximum)
        {
            SetProgressVisibility(true);
            cmdConvert.IsEnabled = false;
            cmdCancel.IsVisible = true;
            prgProgress.Maximum = maximum;
            prgProgress.Minimum = 0;
            prgProgress.Value = 0;
        }

        public void TurnOffProgress()
        {
            SetProgressVisibility(false);
            cmdConvert.IsEnabled = true;
            cmdCancel.IsVisible = false;
        }

        /// <summary>
        /// Changes only the maximum and leaves the current value, so a run can grow or shrink its
        /// total while in progress.
        /// </summary>
        public void ReviseProgressMaximum(int maximum)
        {
            prgProgress.Maximum = maximum;
        }

        /// <summary>
        /// Appends a colon, so "Pass 1" shows as "Pass 1:".
        /// </summary>
        public void SetPass(string passName)
        {
            lblPass.Content = passName + ":";
        }

        /// <summary>
        /// Keeps the tail of long names, where the file name sits. With a limit of 89, a
        /// 100-character path shows as "... " plus its last 89 characters. Underscores are doubled
        /// after the cut, because a single underscore in Avalonia label content marks an access key
        /// and would not display.
        /// </summary>
        public void SetFile(string fileName)
        {
            int _maxLettersForFileLabel = MaxLettersForProgressFileLabel;

            if (fileName.Length > _maxLettersForFileLabel)
                lblFile.Content = "... " + fileName.Substring(fileName.Length - _maxLettersForFileLabel).Replace("_", "__");
            else
                lblFile.Content = fileName.Replace("_", "__");
        }

        public void SetProgress(int value)
        {
            // Any exception from assigning the value is swallowed, so a bad progress value never
            // stops the caller.
            try
            {
                prgProgress.Value = value;
            }
            catch { }
        }

        /// <summary>
        /// Estimates how many characters fit in the file label from the window width. At width 800
        /// it gives (800 - 220) / 6.5 = 89. At width 400 it gives (400 - 220) / 7.0 = 25. Width 600
        /// takes the second branch and gives 54. Widths of 300 or less give a fixed 20.
        /// </summary>
        private int MaxLettersForProgressFileLabel
        {
            get
            {
                int _maxLetters;

                if (this.Width > 600)
                    _maxLetters = (int)((this.Width - 220) / 6.5);
                else if (this.Width > 300)
                    _maxLetters = (int)((this.Width - 220) / 7.0);
                else   // unlikely to happen
                    _maxLetters = 20;

                return _maxLetters;
            }
        }

        /// <summary>
        /// Fills an empty target box with a suggested path beside the source, using " - " plus the
        /// target language name. For example, C:\work\App\App.csproj gives "C:\work\App - " plus
        /// that name.
        /// </summary>
        private void txtTarget_DoubleTapped(object? sender, TappedEventArgs e)
        {
            if (txtTarget.Text.Trim().TrimEnd(new char[] { '\\', '/', ' ' }).Length == 0)
            {
                if (AppCore._jprojectForm || AppCore._jproject)
                {
                    // Once a project source is typed in project mode, the method returns even if
                    // no suggestion was made, so the folder suggestion below is not tried.
                    if (optProject.IsEnabled && txtProjectSource.Text.Trim().Length > 0)
                    {
                        string _projectName = txtProjectSource.Text.Trim();
                        // Accepts only .vbproj, .csproj and .sln paths that exist; any other
                        // project text leaves the target empty.
                        if (_projectName.EndsWith(".vbproj", StringComparison.OrdinalIgnoreCase) || _projectName.EndsWith(".csproj", StringComparison.OrdinalIgnoreCase) || _projectName.EndsWith(".sln", StringComparison.OrdinalIgnoreCase))
                        {
                            if (System.IO.File.Exists(_projectName))
                            {
                                txtTarget.Text = Path.GetDirectoryName(_projectName) + " - " + AppCore.TargetLanguageName;
                            }
                        }
                        return;
                    }
                }

                // Used outside project mode, or when the project option is disabled or the project
                // source is blank; it suggests a target only if the trimmed source folder exists.
                if (optFolder.IsEnabled && txtFolderSource.Text.Trim().TrimEnd(new char[] { '\\', '/', ' ' }).Length > 0)
                {
                    string _folderSource = txtFolderSource.Text.Trim().TrimEnd(new char[] { '\\', '/', ' ' });
                    if (System.IO.Directory.Exists(_folderSource))
                    {
                        txtTarget.Text = _folderSource + " - " + AppCore.TargetLanguageName;
                    }
                }
            }
        }

        private void PasteClick()
        {
            txtSnippetSource.Paste();
        }

        #region "Find"

        /// <summary>
        /// Searches the box that last had keyboard focus. Pointer hover does not change that
        /// choice.
        /// </summary>
        private async void tbFind_Click(object? sender, RoutedEventArgs e)
        {
            if (_lastFocusWasSnippetSource)
            {
                await _sourceSearch.PerformSearch(SearchLocation.OriginalCode);
            }
            else
            {
                await _outputSearch.PerformSearch(SearchLocation.ConvertedCode);
            }

            EnableFindAgain();
        }

        #endregion

        #region "Insert File"

        /// <summary>
        /// Works only when the second tab (index 1) is selected, and otherwise does nothing. It
        /// loads the chosen file's text into the snippet box and remembers its folder, but it does
        /// not convert or refresh the scroll viewers as a drop does.
        /// </summary>
        private async Task InsertFileClick()
        {
            // show filepicker

            if (await CheckForConversionInProgress())
                return;

            if (tabMain.SelectedIndex == 1)
            {
                var _filters = new System.Collections.Generic.List<FileFilter>();
                _filters.Add(new FileFilter("Source Code Files", new System.Collections.Generic.List<string>() { "*" + AppCore.SourceCodeFileExtension }));
                _filters.Add(new FileFilter("All Files", new System.Collections.Generic.List<string>() { "*.*" }));

                string _initialDir = global::Java_to_Python_Studio.Properties.Settings.Default.LastUsedSnippetSourceFolder;

                // An empty path means the picker was cancelled.
                string _newFile = await MessageDialogs.ShowFileAsync("Select a Code File to Convert", _filters, _initialDir, this);

                if (_newFile.Length > 0)
                {
                    if (!System.IO.File.Exists(_newFile))
                    {
                        await MessageDialogs.ShowError(this, "The source code file selected does not exist.");
                        return;
                    }

                    string _folderName = Path.GetDirectoryName(_newFile);
                    string _shortName = Path.GetFileName(_newFile);

                    string _code;

                    FileIO.ReadOrImportTextFile(_newFile, out _code);

                    txtSnippetSource.Text = _code;

                    global::Java_to_Python_Studio.Properties.Settings.Default.LastUsedSnippetSourceFolder = _folderName;
                }
            }
        }

        private async void ctxInsertFile_Click(object? sender, RoutedEventArgs e)
        {
            await InsertFileClick();
        }

        #endregion

        #region "Source Snippet Context Menu"

        private async void ctxCancelConversion_Click(object? sender, RoutedEventArgs e)
        {
            await CancelConversion();
        }

        private void ctxSourceClear_Click(object? sender, RoutedEventArgs e)
        {
            txtSnippetSource.Clear();
            txtSnippetSource.Focus();
        }

        private void ctxSourceCut_Click(object? sender, RoutedEventArgs e)
        {
            txtSnippetSource.Cut();
        }

        private void ctxSourceCopy_Click(object? sender, RoutedEventArgs e)
        {
            txtSnippetSource.Copy();
        }

        private void ctxSourcePaste_Click(object? sender, RoutedEventArgs e)
        {
            PasteClick();
        }

        private void ctxSourceUndo_Click(object? sender, RoutedEventArgs e)
        {
            txtSnippetSource.Undo();
        }
        #endregion

        #region "Converted Code Context Menu"

        private void ctxOutputCopyAll_Click(object? sender, RoutedEventArgs e)
        {
            CopyAllOutput();
        }

        private void mnuCopyAllConvertedCodeViaMainMenu_Click(object? sender, RoutedEventArgs e)
        {
            CopyAllOutput();
        }

        private void cmdOutputCopyAll_Click(object? sender, RoutedEventArgs e)
        {
            CopyAllOutput();
        }

        /// <summary>
        /// Selects all the output before copying, so the whole output stays selected afterwards.
        /// </summary>
        private void CopyAllOutput()
        {
            txtSnippetOutput.SelectAll();
            txtSnippetOutput.Copy();
        }

        private void ctxOutputClear_Click(object? sender, RoutedEventArgs e)
        {
            // Calls EnableOutputCodeActions after the box is empty, so the output-dependent
            // actions update for the cleared state.
            txtSnippetOutput.Clear();
            EnableOutputCodeActions();
        }

        private void ctxOutputCopySelected_Click(object? sender, RoutedEventArgs e)
        {
            txtSnippetOutput.Copy();
        }


        private async void ctxOutputSave_Click(object? sender, RoutedEventArgs e)
        {
            await SaveSnippetClick();
        }

        public async void ctxConvertSnippet_Click(object? sender, RoutedEventArgs e)
        {
            await ConvertSnippetClick();
        }
        #endregion

        #region "Save"

        /// <summary>
        /// Does nothing if the save dialog returns an empty path. Otherwise it writes the current
        /// output text as it is, even when the output is empty.
        /// </summary>
        private async Task SaveSnippetClick()
        {
            var _filters = new System.Collections.Generic.List<FileFilter>();
            _filters.Add(new FileFilter(AppCore.TargetLanguageName + " Code Files", new System.Collections.Generic.List<string>() { "*" + AppCore.OutputCodeFileExtension }));
            _filters.Add(new FileFilter("All Files", new System.Collections.Generic.List<string>() { "*.*" }));

            string _newFile = await MessageDialogs.ShowSaveFileDialogAsync("Save " + AppCore.TargetLanguageName + " Results", _filters, AppCore.OutputCodeFileExtension, AppSettings.LastSaveFolder, "", this);

            if (_newFile.Length == 0)
                return;

            Form_Main.SaveFile(_newFile, txtSnippetOutput.Text);
        }
        #endregion

        private async void mnuUpdates_Click(object? sender, RoutedEventArgs e)
        {
            await InstallLatestBuild();
        }

        /// <summary>
        /// The free edition shows the renewal window instead of opening the update link. Other
        /// editions open the update URL and then close this window.
        /// </summary>
        private async Task InstallLatestBuild()
        {
            if (LicenseProcessing.IsFreeEdition)
            {
                winPremiumEditionRenewal _a = new winPremiumEditionRenewal(false);

                await _a.ShowDialog(this);
            }
            else
            {
                UpdateChecker.OpenUrl(AppCore._updateURL);

                this.Close();   // close the app so the new version can install
            }
        }

        #region "Toolbar Buttons"

        private async void tbCancel_Click(object? sender, RoutedEventArgs e)
        {
            await CancelConversion();
        }

        private void tbPaste_Click(object? sender, RoutedEventArgs e)
        {
            PasteClick();
        }

        private async void tbInsertFile_Click(object? sender, RoutedEventArgs e)
        {
            await InsertFileClick();
        }

        private void tbCopyAllConvertedCode_Click(object? sender, RoutedEventArgs e)
        {
            CopyAllOutput();
        }

        private void tbErase_Click(object? sender, RoutedEventArgs e)
        {
            ClearClick();
        }


        private async void tbSave_Click(object? sender, RoutedEventArgs e)
        {
            await SaveSnippetClick();
        }

        private void tbHelp_Click(object? sender, RoutedEventArgs e)
        {
            HelpViaToolbarClick();
        }

        private async void tbNewBuild_Click(object? sender, RoutedEventArgs e)
        {
            await InstallLatestBuild();
        }

        /// <summary>
        /// Works according to the selected tab: tab 0 runs a folder conversion and refreshes the
        /// history, tab 1 converts the snippet, and any other tab does nothing. Only the folder
        /// path is guarded by the in-progress check here.
        /// </summary>
        private async void tbConvert_Click(object? sender, RoutedEventArgs e)
        {
            if (await CheckForConversionInProgress())
                return;

            if (tabMain.SelectedIndex == 0)
            {
                await AggregateConvert(false);

                FillHistory();
            }
            else if (tabMain.SelectedIndex == 1)
            {
                await ConvertSnippetClick();
            }
        }
        #endregion

        #region "File Menu"

        /// <summary>
        /// The IsEnabled guard makes the handler do nothing while the item is disabled, however it
        /// is invoked; the other menu handlers below use the same guard.
        /// </summary>
        private async void mnuSave_Click(object? sender, RoutedEventArgs e)
        {
            if (!mnuSave.IsEnabled)
                return;

            await SaveSnippetClick();
        }

        private void mnuExit_Click(object? sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion

        #region "Edit Menu"

        private void mnuCut_Click(object? sender, RoutedEventArgs e)
        {
            if (!mnuCut.IsEnabled)
                return;

            txtSnippetSource.Cut();
        }

        /// <summary>
        /// If both boxes have a selection, the source selection is the one copied.
        /// </summary>
        private void mnuCopy_Click(object? sender, RoutedEventArgs e)
        {
            if (!mnuCopy.IsEnabled)
                return;

            if (txtSnippetSource.SelectedText.Length > 0)
                txtSnippetSource.Copy();
            else if (txtSnippetOutput.SelectedText.Length > 0)
                txtSnippetOutput.Copy();
        }

        private void mnuPaste_Click(object? sender, RoutedEventArgs e)
        {
            if (!mnuPaste.IsEnabled)
                return;

            PasteClick();
        }

        private void mnuUndo_Click(object? sender, RoutedEventArgs e)
        {
            if (!mnuUndo.IsEnabled)
                return;

            txtSnippetSource.Undo();
        }

        private void mnuClear_Click(object? sender, RoutedEventArgs e)
        {
            ClearClick();
        }


        private async void mnuEditMenuInsertFile_Click(object? sender, RoutedEventArgs e)
        {
            if (!mnuEditMenuInsertFile.IsEnabled)
                return;

            await InsertFileClick();
        }

        private async void mnuFileMenuInsertFile_Click(object? sender, RoutedEventArgs e)
        {
            if (!mnuFileMenuInsertFile.IsEnabled)
                return;

            await InsertFileClick();
        }

        #endregion

        #region "Find"

        private async void mnuFind_Click(object? sender, RoutedEventArgs e)
        {
            if (!mnuFind.IsEnabled)
                return;

            if (_lastFocusWasSnippetSource)
            {
                await _sourceSearch.PerformSearch(SearchLocation.OriginalCode);
            }
            else
            {
                await _outputSearch.PerformSearch(SearchLocation.ConvertedCode);
            }

            EnableFindAgain();
        }

        /// <summary>
        /// Runs only after some search has already been done, as TextSearch.HasPreviousSearch
        /// reports, and repeats it in the box that last had focus.
        /// </summary>
        private async void mnuFindAgain_Click(object? sender, RoutedEventArgs e)
        {
            if (TextSearch.HasPreviousSearch)
            {
                if (_lastFocusWasSnippetSource)
                {
                    await _sourceSearch.PerformSearchAgain();
                }
                else
                {
                    await _outputSearch.PerformSearchAgain();
                }
            }
        }
        #endregion
        #region "Convert Menu"

        /// <summary>
        /// Does the same work as AggregateConvert(false), inlined here, behind the menu item's
        /// IsEnabled guard and the in-progress check.
        /// </summary>
        private async void mnuConvertFolder_Click(object? sender, RoutedEventArgs e)
        {
            if (!mnuConvertFolder.IsEnabled)
                return;

            if (await CheckForConversionInProgress())
                return;

            _sourceFolderAsEntered = "";

            if (await AggregateConverterAvalonia.Converter.AggregateConvert(SpecifiedFolderSource, SpecifiedTarget, false, false))
            {
                _sourceFolderAsEntered = SpecifiedTarget;
            }

            FillHistory();
        }

        private async void mnuConvertSnippet_Click(object? sender, RoutedEventArgs e)
        {
            if (!mnuConvertSnippet.IsEnabled)
                return;

            await ConvertSnippetClick();
        }
        #endregion

        #region "Help and About"

        private void mnuHelp_Click(object? sender, RoutedEventArgs e)
        {
            AppCore.DisplayHelpViaWeb("");
        }

        private void mnuWebSite_Click(object? sender, RoutedEventArgs e)
        {
            UpdateChecker.OpenUrl(AppCore.URLWebSiteWinMain);
        }

        private void mnuContactSupport_Click(object? sender, RoutedEventArgs e)
        {
            AppCore.EmailSupport();
        }

        private void tbPurchase_Click(object? sender, RoutedEventArgs e)
        {
            UpdateChecker.OpenUrl(AppCore._purchaseURL);
        }

        private void mnuPurchase_Click(object? sender, RoutedEventArgs e)
        {
            UpdateChecker.OpenUrl(AppCore._purchaseURL);
        }

        /// <summary>
        /// DebuggerHidden keeps the debugger from stopping inside this method, including for
        /// breakpoints set in it.
        /// </summary>
        [System.Diagnostics.DebuggerHidden()]
        private async void mnuUnlockPremiumEdition_Click(object? sender, RoutedEventArgs e)
        {
            winRegDetails _a = new winRegDetails();

            await _a.ShowDialog(this);

            // The window switches to the premium edition only when the registration window reports
            // Proceed.
            if (_a.Proceed)
                RefreshForPremiumEdition();
        }

        #endregion

        #region "Code Formatting"

        private async void SourceFont_Click(object? sender, RoutedEventArgs e)
        {
            // The current size is cast to int, so a size of 10.5 opens the dialog at 10.
            winFontDialog fontDialog = new winFontDialog("Source Font", txtSnippetSource.FontFamily.Name, (int)txtSnippetSource.FontSize);
            await fontDialog.ShowDialog(this);

            // An empty font name means no choice was made, and the current font and saved settings
            // are left alone.
            if (fontDialog._selectedFontName.Length > 0)
            {
                txtSnippetSource.FontFamily = new Avalonia.Media.FontFamily(fontDialog._selectedFontName);
                txtSnippetSource.FontSize = fontDialog._selectedFontSize;
                FontSettings.WriteSourceCodeSettings(fontDialog._selectedFontName, fontDialog._selectedFontSize);
            }
        }

        private async void OutputFont_Click(object? sender, RoutedEventArgs e)
        {
            winFontDialog fontDialog = new winFontDialog("Output Font", txtSnippetOutput.FontFamily.Name, (int)txtSnippetOutput.FontSize);
            await fontDialog.ShowDialog(this);

            if (fontDialog._selectedFontName.Length > 0)
            {
                txtSnippetOutput.FontFamily = new Avalonia.Media.FontFamily(fontDialog._selectedFontName);
                txtSnippetOutput.FontSize = fontDialog._selectedFontSize;
                FontSettings.WriteConvertedCodeSettings(fontDialog._selectedFontName, fontDialog._selectedFontSize);
            }
        }
        #endregion

        private void ctxSourceSelectAll_Click(object? sender, RoutedEventArgs e)
        {
            txtSnippetSource.SelectAll();
        }

        private void ctxOutputSelectAll_Click(object? sender, RoutedEventArgs e)
        {
            txtSnippetOutput.SelectAll();
        }

        /// <summary>
        /// Sets _free before refreshing the menus and title, because SetMainCaption reads it.
        /// </summary>
        [System.Diagnostics.DebuggerHidden()]
        public void RefreshForFreeEdition()
        {
            _free = true;
            CustomizeMenuForEdition();
            SetMainCaption();
        }

        [System.Diagnostics.DebuggerHidden()]
        public void RefreshForPremiumEdition()
        {
            _free = false;
            CustomizeMenuForEdition();
            SetMainCaption();
        }

        private async void mnuEULA_Click(object? sender, RoutedEventArgs e)
        {
            winEUA agreementWindow = new winEUA(true);

            await agreementWindow.ShowDialog(this);
        }

        private async void cmdInsertFile_Click(object? sender, RoutedEventArgs e)
        {
            await InsertFileClick();
        }

        private async void cmdConvertSnippet_Click(object? sender, RoutedEventArgs e)
        {
            await ConvertSnippetClick();
        }

        private async void cmdSaveSnippet_Click(object? sender, RoutedEventArgs e)
        {
            await SaveSnippetClick();
        }

        private void txtSnippetSource_TextChanged(object? sender, TextChangedEventArgs e)
        {
            // Changes made before the window has loaded, such as text set during startup, do not
            // enable actions, mark the source as edited or turn on Undo.
            if (this.IsLoaded)
            {
                EnableSourceCodeActions();

                _sourceTextChangedAtLeastOnce = true;

                this.mnuUndo.IsEnabled = true;
                this.ctxSourceUndo.IsEnabled = true;
            }
        }

        /// <summary>
        /// Only one text box's context menu is enabled at a time. Focus also decides which box Find
        /// and Find Again search.
        /// </summary>
        private void txtSnippetSource_GotFocus(object? sender, GotFocusEventArgs e)
        {
            _lastFocusWasSnippetSource = true;

            txtSnippetSource.ContextMenu.IsEnabled = true;
            txtSnippetOutput.ContextMenu.IsEnabled = false;
        }

        /// <summary>
        /// Hovering switches which context menu is active without changing
        /// _lastFocusWasSnippetSource, so a right-click follows the pointer while Find follows
        /// focus.
        /// </summary>
        private void txtSnippetSource_PointerEntered(object? sender, PointerEventArgs e)
        {
            txtSnippetSource.ContextMenu.IsEnabled = true;
            txtSnippetOutput.ContextMenu.IsEnabled = false;
        }

        private void txtSnippetOutput_GotFocus(object? sender, GotFocusEventArgs e)
        {
            _lastFocusWasSnippetSource = false;

            txtSnippetOutput.ContextMenu.IsEnabled = true;
            txtSnippetSource.ContextMenu.IsEnabled = false;
        }

        private void txtSnippetOutput_PointerEntered(object? sender, PointerEventArgs e)
        {
            txtSnippetOutput.ContextMenu.IsEnabled = true;
            txtSnippetSource.ContextMenu.IsEnabled = false;
        }
    }
}
