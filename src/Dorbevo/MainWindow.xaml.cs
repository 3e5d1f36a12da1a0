/*
 * Keeps the main converter window in step with what the user is doing. Tab 0 converts folders and
 * tab 1 converts snippets; helpers show, hide, enable or disable toolbar, menu, context and link
 * controls depending on which tab is active and whether the source and output boxes hold text. A
 * history grid of past conversions can copy a saved source and target back into the folder fields,
 * repeat those conversions, or reopen their results through lastOutputFolder. OnOpened restores
 * the window size, fills the history, and shows license, update and encoding notices in a fixed
 * order. OnClosing stops running conversions, then saves the window size, user settings and
 * options. FillHistory sets _sortingHistoryByCode before its own sort so that grdHistory_Sorting
 * does not save that sort as a user choice.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Threading;
using AvaloniaMVVM.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DorbevoSoftwareSolutions;
using JavaToPythonConverter;

namespace Dorbevo
{
    internal partial class winMain : Window
    {
        /// <summary>
        /// When p is true, shows or enables the snippet tab's toolbar buttons and menu items. Find
        /// Again also needs an earlier search, and Undo also needs the source text to have changed
        /// at least once. The copy-all and Save menu items are always disabled here;
        /// EnableOutputCodeActions turns them back on once there is output.
        /// </summary>
        private void EnableSnippetTabFunctions(bool p)
        {
            //toolbar
            tbPaste.IsVisible = p;
            tbInsertFile.IsVisible = p;
            tbCopyAllConvertedCode.IsVisible = p;
            tbSave.IsVisible = p;

            //menu
            mnuFileMenuInsertFile.IsEnabled = p;
            mnuEditMenuInsertFile.IsEnabled = p;
            mnuCopyAllConvertedCodeViaMainMenu.IsEnabled = false;
            mnuSave.IsEnabled = false;
            tbFind.IsVisible = p;
            mnuFind.IsEnabled = p;
            mnuFindAgain.IsEnabled = p && TextSearch.HasPreviousSearch;
            mnuCut.IsEnabled = p;
            mnuCopy.IsEnabled = p;
            mnuPaste.IsEnabled = p;
            mnuUndo.IsEnabled = p && _sourceTextChangedAtLeastOnce;
        }

        /// <summary>
        /// Write-only switch. True enables the Convert Folder menu item and gives the shared
        /// Convert and Erase tooltips and the Clear header their folder wording. False only
        /// disables the menu item and leaves the tooltips and header as they were last set.
        /// </summary>
        private bool SetFolderConversionActiveState
        {
            set
            {
                mnuConvertFolder.IsEnabled = value;
                if (value)
                {
                    ToolTip.SetTip(tbConvert, "Convert folder");
                    ToolTip.SetTip(tbErase, "Clear source & output folders");
                    mnuClear.Header = "C_lear Source & Output Folders";
                }
            }
        }

        /// <summary>
        /// Snippet counterpart of SetFolderConversionActiveState. True enables Convert Snippet and
        /// switches the shared tooltips and Clear header to snippet wording; false only disables
        /// the menu item.
        /// </summary>
        private bool SetSnippetConversionActiveState
        {
            set
            {
                mnuConvertSnippet.IsEnabled = value;
                if (value)
                {
                    ToolTip.SetTip(tbConvert, "Convert snippet");
                    ToolTip.SetTip(tbErase, "Clear original & converted code");
                    mnuClear.Header = "C_lear Original & Converted Code";
                }
            }
        }

        public void SetConvertedCode(string code)
        {
            // When Linux line endings are on, CRLF is turned into LF, and so is the trailing line
            // break added below.
            if (Options.General.UseSlashNLineEndings)
                code = LibCommon.FileService.ReplaceText(code, "\r\n", "\n", true, true);

            // Example with Linux endings on: "a\r\nb" becomes "a\nb\n". With them off it becomes
            // "a\r\nb\r\n". EnableOutputCodeActions then updates the Save and Copy controls to
            // match the new text.
            txtSnippetOutput.Text = code + (Options.General.UseSlashNLineEndings ? "\n" : "\r\n");
            EnableOutputCodeActions();
        }

        /// <summary>
        /// Both paths are trimmed of whitespace and then of trailing backslashes, slashes and
        /// spaces before the compare dialog gets them, so "C:\src\ " becomes "C:\src". Only the
        /// folder source box is used here, not the project source box.
        /// </summary>
        private async void linkCompare_LinkClicked(object sender, RoutedEventArgs e)
        {
            linkCompare.IsVisited = true;
            string source = "";
            string target = txtTarget.Text.Trim().TrimEnd('\\', '/', ' ');

            source = txtFolderSource.Text.Trim().TrimEnd('\\', '/', ' ');

            target = txtTarget.Text.Trim().TrimEnd('\\', '/', ' ');
            await CompareLauncher.LaunchFileCompareDialog(source, target);
        }

        private async void linkViewOutputFolder_LinkClicked(object sender, RoutedEventArgs e)
        {
            // The link is marked visited before the await. The folder opened is whatever
            // lastOutputFolder holds, which may be empty if no conversion or history pick has set
            // it.
            linkViewOutputFolder.IsVisited = true;
            await AppCore.BrowseFolder(lastOutputFolder);
        }

        private async void linkConversionMessages_LinkClicked(object sender, RoutedEventArgs e)
        {
            linkConversionMessages.IsVisited = true;
            await CompareLauncher.LaunchConversionMessages(lastOutputFolder);
        }

        /// <summary>
        /// Picks the help topic from the active tab. Any tab index other than 0 or 1 does nothing.
        /// </summary>
        private void HelpViaToolbarClick()
        {
            if (tabMain.SelectedIndex == 0)
            {
                AppCore.DisplayHelpViaWeb("folder-conversion");
            }
            else if (tabMain.SelectedIndex == 1)
            {
                AppCore.DisplayHelpViaWeb("file-and-snippet-conversion");
            }
        }

        /// <summary>
        /// Stops without converting if the options check reports incomplete options. Scroll viewers
        /// are set up before conversion so the result appears in configured boxes. SourceCode is
        /// passed, so a leading byte order mark has already been removed.
        /// </summary>
        private async Task ConvertSnippetClick()
        {
            if (await OptionsValidator.AbortForIncompleteOptions()) return;
            SetTextboxScrollViewers();
            await Form_Main.ConvertSnippetAndShow(SourceCode, "", "", true);
        }

        /// <summary>
        /// Copies the chosen history entry's paths into the folder tab and turns all result links
        /// off. The three links come back on, and lastOutputFolder is set, only if the target
        /// folder still exists on disk. The link handlers then open that folder.
        /// </summary>
        private void grdHistory_DoubleTapped(object sender, Avalonia.Input.TappedEventArgs e)
        {
            if (grdHistory.SelectedItems.Count == 0) return;

            HistoryItem item = (HistoryItem)grdHistory.SelectedItem;
            string source = item._sourceLocation;
            string target = item._targetLocation;
            PopulateSourceAndTargetFromHistoryItem(source, target);
            lastOutputFolder = "";
            ConversionLinksEnabled = false;
            if (Directory.Exists(target))
            {
                lastOutputFolder = target;
                linkViewOutputFolder.IsEnabled = true;
                linkCompare.IsEnabled = true;
                linkConversionMessages.IsEnabled = true;
            }
        }

        /// <summary>
        /// For each selected entry, fills the source and target fields and then converts. The abort
        /// flag is checked before each entry, so closing the window stops the remaining items; that
        /// early return also skips the history refresh and the completion message. The message
        /// appears only when more than one entry was repeated.
        /// </summary>
        private async void ctxRepeatConversion_Click(object sender, RoutedEventArgs e)
        {
            bool multipleItems = grdHistory.SelectedItems.Count > 1;
            foreach (HistoryItem item in grdHistory.SelectedItems)
            {
                if (AppCore.ConversionAborted) return;
                PopulateSourceAndTargetFromHistoryItem(item._sourceLocation, item._targetLocation);
                await AggregateConvert(multipleItems);
            }
            FillHistory();
            if (multipleItems)
            {
                await MessageDialogs.ShowMessage(this, "The repeat conversion of the selected items is complete.");
            }
        }

        /// <summary>
        /// Uses the property setters rather than the text boxes, so in multi-language editions a
        /// non-empty source also selects the folder option.
        /// </summary>
        private void PopulateSourceAndTargetFromHistoryItem(string source, string target)
        {
            SpecifiedFolderSource = source;
            SpecifiedTarget = target;
        }

        /// <summary>
        /// Actions that work on a single entry need exactly one selected row. Launch Project is
        /// only recalculated when project or solution conversion is enabled. It is then enabled
        /// when the destination holds a ".sln" file or a file matching the source language;
        /// otherwise its previous state stays. The Repeat header switches between singular and
        /// plural wording.
        /// </summary>
        private void HistoryRightClickMenu_Opening(object sender, CancelEventArgs e)
        {
            bool oneSelected = grdHistory.SelectedItems.Count == 1;
            ctxCompareConvertedCodeToOriginalCode.IsEnabled = oneSelected;
            ctxViewDestinationFolder.IsEnabled = oneSelected;
            ctxConversionMessages.IsEnabled = oneSelected;

            if (AppCore.ProjectConversionEnabled || AppCore.SolutionConversionEnabled)
            {
                if (oneSelected)
                {
                    string destination = ((HistoryItem)grdHistory.SelectedItem)._targetLocation;
                    ctxLaunchProject.IsEnabled =
                        LibCommon.FileService.HasFile(destination, destination.Length - 1, ".sln", false, false)
                        || LibCommon.FileService.HasFile(destination, destination.Length - 1, AppCore.SourceLanguageLower, false, false);
                }
                else
                {
                    ctxLaunchProject.IsEnabled = false;
                }
            }

            ctxRepeatConversion.IsEnabled = grdHistory.SelectedItems.Count > 0;
            if (oneSelected)
            {
                ctxRepeatConversion.Header = "_Repeat this Conversion";
            }
            else
            {
                ctxRepeatConversion.Header = "_Repeat these Conversions";
            }

            ctxDeleteFromList.IsEnabled = grdHistory.SelectedItems.Count > 0;
            ctxClearEntireList.IsEnabled = _viewModel._historyItemList.Count > 0;
        }

        /// <summary>
        /// Saves the selected main tab under the LAST_MAIN_TAB key, reading back 0 when nothing is
        /// stored. OnClosing writes it.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private static int LastMainTab
        {
            get
            {
                return AppRegistry.GetInt(LAST_MAIN_TAB, 0);
            }
            set
            {
                AppRegistry.SetInt(LAST_MAIN_TAB, value);
            }
        }

        /// <summary>
        /// Marks conversion aborted first so loops such as repeat conversion stop at their next
        /// check. The saved size comes from the tracked normal-state values, not the current size,
        /// which may be maximized or minimized. User settings are saved before options; each save
        /// reports its own error.
        /// </summary>
        protected override async void OnClosing(WindowClosingEventArgs e)
        {
            base.OnClosing(e);
            AppCore.MarkConversionAborted();

            WindowSizeService.SaveWindowSize(this, _lastNonMinimizedWindowState, _lastNormalStateWidth, _lastNormalStateHeight);
            Options.General.SyncVerticalScrolling = chkSyncScrolling.IsChecked.Value;
            LastMainTab = tabMain.SelectedIndex;

            await SaveUserSettingsFile();
            await SaveOptionsFile();
        }

        /// <summary>
        /// Tracks the last non-minimized state and the last normal-state size for OnClosing.
        /// Example: resizing to 900x600 and then maximizing leaves 900x600 stored with state
        /// Maximized, so the window can be restored at that size.
        /// </summary>
        protected override void OnResized(WindowResizedEventArgs e)
        {
            base.OnResized(e);

            if (WindowState != WindowState.Minimized)
            {
                _lastNonMinimizedWindowState = WindowState;
            }

            if (WindowState == WindowState.Normal)
            {
                _lastNormalStateWidth = (int)Width;
                _lastNormalStateHeight = (int)Height;
            }
        }

        /// <summary>
        /// A new view model rebuilds the history list. DataContext is cleared first so the grid
        /// rebinds even to an equal object. The flag is set just before the code-driven Sort so the
        /// Sorting handler ignores it. Clearing the selection is posted to the UI dispatcher so it
        /// runs after the grid has handled the rebinding and sort.
        /// </summary>
        private void FillHistory()
        {
            _viewModel = new MainWindowHistoryViewModel();
            grdHistory.DataContext = null;
            grdHistory.DataContext = _viewModel;
            _sortingHistoryByCode = true;
            grdHistory.Columns[UserSettings.HistorySortColumn].Sort(UserSettings.HistorySortDescending ? ListSortDirection.Descending : ListSortDirection.Ascending);
            Dispatcher.UIThread.Post(() =>
            {
                grdHistory.SelectedIndex = -1;
            });
        }

        /// <summary>
        /// Ignores the single sort that FillHistory triggers and clears the flag. For a user click,
        /// the same column flips the direction and a different column becomes the new ascending
        /// sort. Example: column 1 ascending, click column 1, now descending; click column 0, now
        /// column 0 ascending.
        /// </summary>
        private void grdHistory_Sorting(object sender, DataGridColumnEventArgs e)
        {
            if (_sortingHistoryByCode)
            {
                _sortingHistoryByCode = false;
                return;
            }

            if (e.Column.DisplayIndex == UserSettings.HistorySortColumn)
            {
                UserSettings.HistorySortDescending = !UserSettings.HistorySortDescending;
            }
            else
            {
                UserSettings.HistorySortDescending = false;
                UserSettings.HistorySortColumn = e.Column.DisplayIndex;
            }
        }

        /// <summary>
        /// Does nothing in the designer. _formShown is set before anything else so that an
        /// unhandled exception raised from here on is reported without the form-name trace string.
        /// </summary>
        protected override async void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            if (Avalonia.Controls.Design.IsDesignMode) return;
            _formShown = true;
            TraceLog.Write("+ main form OnOpened");

            WindowSizeService.RestoreWindowSize(this);

            FillHistory();

            FontSettings.GetSourceFont(out string font, out float size);
            txtSnippetSource.FontFamily = new FontFamily(font);
            txtSnippetSource.FontSize = size;

            FontSettings.GetOutputFont(out string font2, out float size2);
            txtSnippetOutput.FontFamily = new FontFamily(font2);
            txtSnippetOutput.FontSize = size2;

            grdHistory.Columns[0].Header = "Original " + AppCore.SourceLanguageName + " Source";

            grdHistory.Columns[1].Header = "Converted " + AppCore.TargetLanguageName + " Results";

            if (_bannedRegCode.Length > 0)
            {
                await MessageDialogs.ShowError(this, LicenseMessages.BannedMessage() + " (" + _bannedRegCode + "). " + LicenseMessages.SupportMessage() + ".");
            }

            // All notice decisions are worked out before any dialog opens, so the dialogs below
            // come in a fixed order: banned message, renewal or expiry, update, encoding.
            bool reregistrationDatePassed = false;
            bool licenseExpiringSoon = false;
            int daysUntilExpired = 0;
            bool showUpdateAvailablePopupNotification = false;

            // When re-registration is required, only that check runs; the expiry warning and the
            // update notice are skipped entirely.
            if (AppCore.requiresReRegistration)
            {
                if (!AppRegistry.IsReRegistered)
                {
                    reregistrationDatePassed = true;
                }
            }
            else
            {
                if (!LicenseProcessing.IsFreeEdition && !EnterpriseLicense.IsEnterprise)
                {
                    // TimeSpan.Days truncates toward zero. Expiry 3.5 days away gives 3. Expiry 12
                    // hours ago gives 0, which the code treats as "expires today". Anything
                    // further past gives a negative number and no warning.
                    daysUntilExpired = (AppCore.licenseExpirationDate - DateTime.Now).Days;
                    if (daysUntilExpired >= 0 && daysUntilExpired < 10) // no need to say you're about to expire more than 10 days away
                    {
                        licenseExpiringSoon = true;
                    }
                }
                // The update notice is held back whenever an expiry warning is due, so at most one
                // of the two is shown.
                if (!licenseExpiringSoon && AppCore.UpdateAvailable)
                {
                    showUpdateAvailablePopupNotification = true;
                }
            }

            // Result links and Cancel start disabled because no conversion has run yet in this
            // session.
            ConversionLinksEnabled = false;
            tbCancel.IsEnabled = false;

            if (reregistrationDatePassed)
            {
                await new winPremiumEditionRenewal(true).ShowDialog(this);
            }
            else if (licenseExpiringSoon)
            {
                // daysUntilExpired is 0 to 9 here, because of the range check above. The three
                // branches give "today", "one day" and "N days" wording.
                if (daysUntilExpired == 0)
                {
                    await MessageDialogs.ShowMessage(this, "Your license for " + AppCore.ProductName + " expires today.");
                }
                else if (daysUntilExpired == 1)
                {
                    await MessageDialogs.ShowMessage(this, "Your license for " + AppCore.ProductName + " expires in one day.");
                }
                else if (daysUntilExpired > 1)
                {
                    await MessageDialogs.ShowMessage(this, "Your license for " + AppCore.ProductName + " expires in " + daysUntilExpired.ToString() + " days.");
                }
            }
            if (showUpdateAvailablePopupNotification)
            {
                await MessageDialogs.ShowMessage(this, "A newer version of " + AppCore.ProductName + " is available.");
            }

            // The encoding dialog opens only for non-English cultures, but the flag is set either
            // way, so this check runs its course once.
            if (!LibCommon.StringFileService.EncodingDialogShown)
            {
                if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName != "en")
                {
                    await new winFileEncoding(true).ShowDialog(this);
                }
                LibCommon.StringFileService.EncodingDialogShown = true;
            }

            TraceLog.Write("- main form OnOpened");
        }

        /// <summary>
        /// Tab 0 clears the project source only in editions that show it, then clears the folder
        /// and target boxes and disables the result links. Tab 1 clears both snippet boxes and then
        /// refreshes the output actions so Save and Copy turn off.
        /// </summary>
        public void ClearClick()
        {
            if (tabMain.SelectedIndex == 0)
            {
                if (AppCore.CanUseMultipleLanguageProjects || AppCore.csIsEnterpriseMultipleLanguageProjectsOnly)
                    txtProjectSource.Text = "";
                txtFolderSource.Text = "";
                txtTarget.Text = "";
                ConversionLinksEnabled = false;
            }
            else if (tabMain.SelectedIndex == 1)
            {
                txtSnippetOutput.Clear();
                txtSnippetSource.Clear();
                EnableOutputCodeActions();
            }
        }

        /// <summary>
        /// Returns early when the source text is null. Convert and the source-only actions need
        /// non-whitespace source. Clear and Erase stay on while either box has content.
        /// </summary>
        private void EnableSourceCodeActions()
        {
            if (txtSnippetSource.Text == null) return;

            bool activeSourceCode = txtSnippetSource.Text.Trim().Length > 0;
            bool activeOutputCode = txtSnippetOutput.Text.Trim().Length > 0;

            tbConvert.IsEnabled = activeSourceCode;
            mnuConvertSnippet.IsEnabled = activeSourceCode;
            ctxConvertSnippet.IsEnabled = activeSourceCode;
            cmdConvertSnippet.IsEnabled = activeSourceCode;

            ctxSourceSelectAll.IsEnabled = activeSourceCode;
            ctxSourceClear.IsEnabled = activeSourceCode;
            mnuClear.IsEnabled = activeSourceCode | activeOutputCode;
            tbErase.IsEnabled = activeSourceCode | activeOutputCode;

            ctxSourceCopy.IsEnabled = activeSourceCode;
            mnuCopy.IsEnabled = activeSourceCode;
            ctxSourceCut.IsEnabled = activeSourceCode;
            mnuCut.IsEnabled = activeSourceCode;
        }

        /// <summary>
        /// Every save and copy action for the converted code depends only on whether the output box
        /// holds non-whitespace text.
        /// </summary>
        private void EnableOutputCodeActions()
        {
            bool activeOutputCode = txtSnippetOutput.Text.Trim().Length > 0;

            tbSave.IsEnabled = activeOutputCode;
            mnuSave.IsEnabled = activeOutputCode;
            ctxOutputSave.IsEnabled = activeOutputCode;
            cmdSaveSnippet.IsEnabled = activeOutputCode;

            ctxOutputCopyAll.IsEnabled = activeOutputCode;
            ctxOutputSelectAll.IsEnabled = activeOutputCode;
            tbCopyAllConvertedCode.IsEnabled = activeOutputCode;
            mnuCopyAllConvertedCodeViaMainMenu.IsEnabled = activeOutputCode;
            cmdOutputCopyAll.IsEnabled = activeOutputCode;
            ctxOutputCopySelected.IsEnabled = activeOutputCode;
            ctxOutputClear.IsEnabled = activeOutputCode;
        }

        /// <summary>
        /// Write-only. After either branch, all three links end unvisited and IsEnabled equals
        /// value. When value is true the links are disabled and reset first, then enabled, so each
        /// new result starts with unvisited links.
        /// </summary>
        public bool ConversionLinksEnabled
        {
            set
            {
                if (value == true)
                {
                    linkCompare.IsEnabled = false;
                    linkCompare.IsVisited = false;
                    linkConversionMessages.IsEnabled = false;
                    linkConversionMessages.IsVisited = false;
                    linkViewOutputFolder.IsEnabled = false;
                    linkViewOutputFolder.IsVisited = false;
                }
                linkCompare.IsEnabled = value;
                if (value == false)
                {
                    linkCompare.IsVisited = false;
                }
                linkConversionMessages.IsEnabled = value;
                if (value == false)
                {
                    linkConversionMessages.IsVisited = false;
                }
                linkViewOutputFolder.IsEnabled = value;
                if (value == false)
                {
                    linkViewOutputFolder.IsVisited = false;
                }
            }
        }

        /// <summary>
        /// The getter trims whitespace and trailing slashes and backslashes, so "  C:\a\b/ " reads
        /// back as "C:\a\b". The setter stores the raw value. In multi-language editions a
        /// non-empty value also selects the folder option; an empty value leaves the option
        /// unchanged.
        /// </summary>
        public string SpecifiedFolderSource
        {
            get { return txtFolderSource.Text.Trim().TrimEnd('\\', '/', ' '); }
            set
            {
                if (AppCore.CanUseMultipleLanguageProjects || AppCore.csIsEnterpriseMultipleLanguageProjectsOnly)
                {
                    if (value.Length > 0)
                    {
                        optFolder.IsChecked = true;
                    }
                }
                txtFolderSource.Text = value;
            }
        }

        /// <summary>
        /// Read with the same trimming as SpecifiedFolderSource; written unchanged.
        /// </summary>
        public string SpecifiedTarget
        {
            get { return txtTarget.Text.Trim().TrimEnd('\\', '/', ' '); }
            set { txtTarget.Text = value; }
        }

        /// <summary>
        /// Adds one sample menu item for each Sample value from 0 to 8, cast from the loop counter.
        /// </summary>
        public void AddSnippetConverterSamples()
        {
            for (int i = 0; i < 9; i++)
            {
                AddSampleItem((Sample)i);
            }
        }

        /// <summary>
        /// The Tag holds the enum name as text; SampleClick parses it back to pick the sample.
        /// </summary>
        private void AddSampleItem(Sample _sample)
        {
            var item = new MenuItem { Header = Samples.DisplayedName(_sample) };
            ctxSamples.Items.Add(item);
            item.Click += SampleClick;
            item.Tag = _sample.ToString();
        }

        /// <summary>
        /// Does nothing if the Tag does not parse as a Sample. Otherwise it sets up the scroll
        /// viewers and converts the sample.
        /// </summary>
        private async void SampleClick(object sender, RoutedEventArgs e)
        {
            if (!Enum.TryParse(((MenuItem)sender).Tag.ToString(), out Sample sample)) return;
            SetTextboxScrollViewers();
            await Form_Main.ConvertSample(true, sample);
        }

        /// <summary>
        /// Sets up the folder-only layout. The project controls are hidden, the labels take the
        /// language names, and progress and Cancel stay hidden until a conversion starts.
        /// </summary>
        private void InitializeBrowseConvertFunctions()
        {
            optFolder.IsVisible = false;
            optProject.IsVisible = false;
            txtProjectSource.IsVisible = false;
            cmdProjectBrowse.IsVisible = false;
            lblSource.Content = AppCore.SourceLanguageName + " source folder";
            lblTarget.Content = AppCore.TargetLanguageName + " output folder";

            SetProgressVisibility(false);
            cmdCancel.IsVisible = false;
        }

        /// <summary>
        /// Handles unhandled exceptions from the app domain. ExceptionObject is cast with "as", so
        /// a non-Exception object arrives as null.
        /// </summary>
        public async void OnDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            await ProcessUnhandledException(e.ExceptionObject as Exception);
        }

        /// <summary>
        /// When a form-name trace string exists, it is first written to the trace file. It is shown
        /// in the dialog only if the window never finished opening. In every path the window closes
        /// afterwards.
        /// </summary>
        private async Task ProcessUnhandledException(Exception e)
        {
            string s = TraceLog.FormNameString;
            if (s.Length > 0)
            {
                WriteTraceFile(s, e);
                if (_formShown)
                {
                    await MessageDialogs.ShowUnhandledException(this, e, "");
                }
                else
                {
                    await MessageDialogs.ShowUnhandledException(this, e, s);
                }
            }
            else
            {
                await MessageDialogs.ShowUnhandledException(this, e, "");
            }
            Close();
        }

        /// <summary>
        /// Deletes any existing trace.txt in the app data folder and writes a fresh one in UTF-8.
        /// When an exception is given, its message comes first as a header, then the trace text.
        /// </summary>
        private static void WriteTraceFile(string strace, Exception e = null)
        {
            string path = AppCore.AppDataFolder + Path.DirectorySeparatorChar + "trace.txt";
            if (File.Exists(path)) File.Delete(path);
            if (e != null)
                FileIO.WriteFile(path, "Exception:\n" + e.Message + "\n\n" + strace, Encoding.UTF8);
            else
                FileIO.WriteFile(path, strace, Encoding.UTF8);
        }

        /// <summary>
        /// Builds the Options menu with one item per option dialog name plus "...".
        /// OptionMenuItemClicked trims the trailing dots to get the name back, so a name that
        /// itself ended in "." would not survive the round trip. Fixed items follow a separator.
        /// Then edition-dependent items are hidden and the update and undo controls get their
        /// starting state.
        /// </summary>
        private void InitializeMenuAndToolbar()
        {
            //menu bar
            foreach (string ob in OptionDialogs.Names)
            {
                var item = new MenuItem { Header = ob + "..." };
                mnuOptions.Items.Add(item);
                item.Click += OptionMenuItemClicked;
            }

            var sep = new Separator();
            mnuOptions.Items.Add(sep);
            var mnuOptionsFindInOptionDialogs = new MenuItem { Name = "mnuOptionsMenuFindInOptionDialogs", Header = "Find in Option _Dialogs..." };
            mnuOptions.Items.Add(mnuOptionsFindInOptionDialogs);
            mnuOptionsFindInOptionDialogs.Click += FindInOptionDialogs_Click;

            var mnuOptionsExportOptions = new MenuItem { Name = "mnuOptionsMenuExportOptions", Header = "Export Options to File..." };
            mnuOptions.Items.Add(mnuOptionsExportOptions);
            mnuOptionsExportOptions.Click += ExportOptions_Click;
            var mnuOptionsImportOptions = new MenuItem { Name = "mnuOptionsMenuImportOptions", Header = "Import Options from File..." };
            mnuOptions.Items.Add(mnuOptionsImportOptions);
            mnuOptionsImportOptions.Click += ImportOptions_Click;
            var mnuBackupAndResetToDefault = new MenuItem { Name = "mnuBackupAndResetOptionsToDefault", Header = "Backup & Reset Options to Default..." };
            mnuOptions.Items.Add(mnuBackupAndResetToDefault);
            mnuBackupAndResetToDefault.Click += BackupAndResetOptionsToDefault_Click;

            // customization
            if (!AppCore.CanUseMultipleLanguageProjects && !AppCore.csIsEnterpriseMultipleLanguageProjectsOnly)
            {
                mnuConvertProject.IsVisible = false;
                mnuConvertGroup.IsVisible = false;
            }
            cboOutputStructure.IsVisible = false;

            tbOutputLabel.IsVisible = false;

            CustomizeMenuForEdition();

            mnuMainMenuTests.IsVisible = false;

            // Update controls show only when AppCore.ShowUpdate is set. Undo starts disabled
            // because the source has not changed yet.
            bool soft = AppCore.ShowUpdate;
            tbNewBuild.IsVisible = soft;
            mnuUpdates.IsEnabled = soft;

            mnuUndo.IsEnabled = false;
            ctxSourceUndo.IsEnabled = false;
            ctxOutputSelectAll.IsEnabled = false;
        }

        /// <summary>
        /// Gets the dialog name back from the menu header. CreateDialog may return null, and then
        /// nothing happens. After OK, settings and options are saved. The snippet is reconverted
        /// only if this option affects snippet conversion and both boxes already hold code.
        /// </summary>
        private async void OptionMenuItemClicked(object sender, RoutedEventArgs e)
        {
            if (await OptionsValidator.AbortForIncompleteOptions()) return;
            string option = ((MenuItem)sender).Header.ToString().TrimEnd('.');
            Window w = OptionDialogs.CreateDialog(option, -1);
            if (w != null)
            {
                await w.ShowDialog(this);
                if (((IDialogWindow)w).DialogResult == DialogResult.OK)
                {
                    await RefreshForOptionChange(option);
                    if (OptionDialogs.IsSnippetConversionContingent(option) && SourceCode.Length > 0 && OutputCode.Length > 0)
                    {
                        await Form_Main.ConvertSnippetAndShow(SourceCode, "", "", false);
                    }
                }
            }
        }

        /// <summary>
        /// The getter removes any leading U+FEFF byte order mark characters. The setter moves the
        /// caret to the start for non-empty text so the top of the code is shown.
        /// </summary>
        public string SourceCode
        {
            get { return txtSnippetSource.Text.TrimStart('\uFEFF'); }
            set
            {
                txtSnippetSource.Text = value;
                if (value.Length > 0) txtSnippetSource.CaretIndex = 0;
            }
        }

        public string OutputCode
        {
            get { return txtSnippetOutput.Text; }
            set
            {
                txtSnippetOutput.Text = value;
            }
        }

        /// <summary>
        /// Saves once for each option dialog accepted inside the search window, then reconverts the
        /// snippet at most once if any of them affects snippet conversion.
        /// </summary>
        private async void FindInOptionDialogs_Click(object sender, RoutedEventArgs e)
        {
            winFindInOptionDialogs dlg = new winFindInOptionDialogs();
            await dlg.ShowDialog(this);

            bool redo = false;
            foreach (string option in dlg.SavedOptionDialogs)
            {
                await RefreshForOptionChange(option);
                if (OptionDialogs.IsSnippetConversionContingent(option) && SourceCode.Length > 0 && OutputCode.Length > 0)
                    redo = true;
            }
            if (redo) //only after all these dialogs are finished
                await Form_Main.ConvertSnippetAndShow(SourceCode, "", "", false);
        }

        /// <summary>
        /// Saves user settings, then options. Each save catches its own errors and shows a message.
        /// </summary>
        private async Task RefreshForOptionChange(string option)
        {
            await SaveUserSettingsFile();
            await SaveOptionsFile();
        }

        /// <summary>
        /// Purchase and unlock entries are visible only in the free edition.
        /// </summary>
        private void CustomizeMenuForEdition()
        {
            tbPurchase.IsVisible = LicenseProcessing.IsFreeEdition;
            mnuPurchase.IsVisible = LicenseProcessing.IsFreeEdition;
            mnuUnlockPremiumEdition.IsVisible = LicenseProcessing.IsFreeEdition;
        }

        private async void ExportOptions_Click(object sender, RoutedEventArgs e)
        {
            await ExportOptionsToUserSpecifiedFile();
        }

        private async void ImportOptions_Click(object sender, RoutedEventArgs e)
        {
            await ImportOptionsAsync();
        }

        /// <summary>
        /// An empty path means the user cancelled. Save errors are shown rather than thrown. The
        /// browse start folder is updated to the chosen file's folder even when saving failed.
        /// </summary>
        private async Task ExportOptionsToUserSpecifiedFile()
        {
            List<FileFilter> filters = new List<FileFilter>();
            filters.Add(new FileFilter("Option Files", new List<string> { "*.opt" }));
            string fileToSave = await MessageDialogs.ShowSaveFileDialogAsync("Save " + AppCore.ProductName + " Options", filters, "opt".TrimStart('.'), UserSettings.FolderBrowserStartFolder, AppCore.ProductName.Replace('/', ' ') + ".opt", this);
            if (fileToSave.Length > 0)
            {
                try
                {
                    OptionsFile.Save(fileToSave);
                }
                catch (Exception ex)
                {
                    await MessageDialogs.ShowMessage(this, AppCore.ProductName + " could not save the options file. Error: " + ex.Message + ".");
                }
                UserSettings.FolderBrowserStartFolder = Path.GetDirectoryName(fileToSave);
            }
        }

        /// <summary>
        /// The reset needs a backup file. Cancelling the save dialog shows a message and returns
        /// without resetting. Errors from saving or resetting are shown in a message.
        /// </summary>
        private async void BackupAndResetOptionsToDefault_Click(object sender, RoutedEventArgs e)
        {
            List<FileFilter> filters = new List<FileFilter>();
            filters.Add(new FileFilter("Option Files", new List<string> { "*.opt" }));
            string fileToSave = await MessageDialogs.ShowSaveFileDialogAsync("Save Existing " + AppCore.ProductName + " Options", filters, "opt".TrimStart('.'), UserSettings.FolderBrowserStartFolder, AppCore.ProductName.Replace('/', ' ') + ".opt", this);
            if (fileToSave.Length == 0)
            {
                await MessageDialogs.ShowMessage(this, "You must save your existing options before restoring the default settings.");
                return;
            }
            try
            {
                OptionsFile.SaveAndResetToDefault(fileToSave);
            }
            catch (Exception ex)
            {
                await MessageDialogs.ShowMessage(this, AppCore.ProductName + " could not save the options file. Error: " + ex.Message + ".");
            }
        }

        /// <summary>
        /// Catches every exception and shows it in a message. This lets OnClosing and the option
        /// handlers carry on after a failed save.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private async Task SaveOptionsFile()
        {
            try
            {
                OptionsFile.Save();
            }
            catch (Exception e)
            {
                await MessageDialogs.ShowMessage(this, AppCore.ProductName + " could not save the options file. Error: " + e.Message + ".");
            }
        }

        /// <summary>
        /// Same handling as SaveOptionsFile, for the user settings file written through
        /// AppRegistry.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private async Task SaveUserSettingsFile()
        {
            try
            {
                AppRegistry.SaveUserSettingsFile();
            }
            catch (Exception e)
            {
                await MessageDialogs.ShowMessage(this, AppCore.ProductName + " could not save the user settings file. Error: " + e.Message + ".");
            }
        }
    }
}
