/*
 * Main window of the converter: the constructor runs the startup checks, prepares search, menus,
 * toolbar and samples, and restores the last main tab, then leaves the rest to event handlers. The
 * snippet source and output boxes scroll in step through a pair of flags that stop each mirrored
 * scroll from echoing back. Switching tabs swaps the folder and snippet sets of enabled commands.
 * A busy flag set through SetBusy marks a running conversion; it blocks new conversions, gates
 * cancelling and is reported to AppCore.
 */
using Avalonia;
using Avalonia.Animation;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Platform.Storage;
using Avalonia.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using Dorbevo;
using AvaloniaMVVM.ViewModels;
using Avalonia.Data.Core;

namespace Dorbevo
{
  internal partial class winMain : Window
  {
    AvaloniaMVVM.ViewModels.MainWindowHistoryViewModel _viewModel;

    private WindowState _lastNonMinimizedWindowState;
    private int _lastNormalStateWidth;
    private int _lastNormalStateHeight;
    readonly TextSearch _sourceSearch;
    readonly TextSearch _outputSearch;
    bool _lastFocusWasSnippetSource;
    bool _sourceTextChangedAtLeastOnce;
    static bool _formShown;
    private string _savedSnippetPath;

    readonly private string _bannedRegCode;
    private ScrollViewer _originalScrollViewer;
    private ScrollViewer _convertedScrollViewer;
    /// <summary>
    /// Set while a source scroll is being copied to the output viewer, so the output viewer's
    /// resulting ScrollChanged is swallowed instead of being mirrored back.
    /// </summary>
    private bool _originalScrollEventActive;
    /// <summary>
    /// The same guard for the opposite direction, output to source.
    /// </summary>
    private bool _convertedScrollEventActive;
    private const string LAST_MAIN_TAB = "last_main_tab";
    private bool _sortingHistoryByCode;
    private static Action<object> sm;

    public winMain()
    {
      InitializeComponent();

      // In the designer the constructor stops right after loading the markup, so no checks,
      // handlers or Program.MainWindow assignment happen there.
      if (Avalonia.Controls.Design.IsDesignMode)
        return;

      TraceLog.Write("+ main form constructor");

      Program.MainWindow = this;

      StartupChecks.CheckConvertIt();
      StartupChecks.GetOrCreateLogFilePath();
      AppCore.InitializeBannedRegCode(ref _bannedRegCode);

      AppDomain.CurrentDomain.UnhandledException += OnDomainUnhandledException;

      // Registering the code pages provider makes the legacy code page encodings available through
      // System.Text.Encoding on .NET.
      System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);

      SetMainCaption();
      chkSyncScrolling.IsChecked = Options.General.SyncVerticalScrolling;

      // Each TextSearch is bound to one text box, so the source and output boxes keep separate
      // searches.
      _sourceSearch = new TextSearch(txtSnippetSource, this);
      _outputSearch = new TextSearch(txtSnippetOutput, this);

      // The Free and folder editions get the shorter header on the first tab.
      if (LicenseProcessing.IsFreeEdition || AppCore.IsFolderEdition)
        ((TabItem)tabMain.Items[0]).Header = "Folder Converter";
      else
        ((TabItem)tabMain.Items[0]).Header = "Project & Folder Converter";

      ctxCompareConvertedCodeToOriginalCode.Click += new EventHandler<RoutedEventArgs>(ctxCompareConvertedCodeToOriginalCode_Click);

      ctxLaunchProject.IsVisible = false;

      InitializeMenuAndToolbar();

      InitializeBrowseConvertFunctions();

      AddSampleAndTestMenuItems();

      // The folder tab state is applied first, so the menus and toolbar start from a known state
      // whichever tab LastMainTab then selects.
      ActivateAggregateTab();
      tabMain.SelectedIndex = LastMainTab;

      // Handling both direct and bubbling routes at window level lets drops that start on child
      // controls reach txtSnippetSource_DragDrop.
      AddHandler(DragDrop.DropEvent, txtSnippetSource_DragDrop, RoutingStrategies.Direct | RoutingStrategies.Bubble);

      TraceLog.Write("- main form constructor");
    } // winMain

    /// <summary>
    /// When _convertedScrollEventActive is set, this event is the echo of a mirrored output scroll,
    /// so it is cleared and ignored. Otherwise a vertical move is copied to the output viewer
    /// through ScrollSync, with the flag raised so the output handler swallows the echo.
    /// </summary>
    private void txtSnippetSource_OnScrollChanged(object sender, ScrollChangedEventArgs e)
    {
      if (_convertedScrollEventActive)
      {
        _convertedScrollEventActive = false;
        return;
      }

      if (chkSyncScrolling.IsChecked.Value)
      {
        // Horizontal-only scrolls have a Y delta of zero and are not mirrored.
        if (e.OffsetDelta.Y != 0)
        {
          double? offsetBefore = _convertedScrollViewer?.Offset.Y;
          _originalScrollEventActive = true;
          ScrollSync.SyncVerticalOffset(_originalScrollViewer, _convertedScrollViewer);
          // An offset that did not move raises no event in the other viewer to clear the flag.
          if (_convertedScrollViewer?.Offset.Y == offsetBefore)
            _originalScrollEventActive = false;
        }
      }
    }

    /// <summary>
    /// Mirrors txtSnippetOutput's vertical scrolling onto the source viewer, using the same
    /// echo-suppressing flags as the source handler.
    /// </summary>
    private void txtSnippetOutput_OnScrollChanged(object sender, ScrollChangedEventArgs e)
    {
      if (_originalScrollEventActive)
      {
        _originalScrollEventActive = false;
        return;
      }

      if (chkSyncScrolling.IsChecked.Value)
      {
        if (e.OffsetDelta.Y != 0)
        {
          double? offsetBefore = _originalScrollViewer?.Offset.Y;
          _convertedScrollEventActive = true;
          ScrollSync.SyncVerticalOffset(_convertedScrollViewer, _originalScrollViewer);
          // An offset that did not move raises no event in the other viewer to clear the flag.
          if (_originalScrollViewer?.Offset.Y == offsetBefore)
            _convertedScrollEventActive = false;
        }
      }
    }

    private void tabMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      CustomizeMenuAndToolbarForSelectedTab();
    }

    /// <summary>
    /// Index 0 is the folder tab and index 1 is the snippet tab; any other index changes nothing.
    /// The null check covers a call before tabMain is assigned.
    /// </summary>
    private void CustomizeMenuAndToolbarForSelectedTab()
    {
      if (tabMain == null)
        return;

      if (tabMain.SelectedIndex == 0)
      {
        ActivateAggregateTab();
      }
      else if (tabMain.SelectedIndex == 1)
      {
        SetFolderConversionActiveState = false;
        SetSnippetConversionActiveState = true;
        EnableSnippetTabFunctions(true);
        EnableFolderTabFunctions(false);
        EnableSourceCodeActions();
        EnableOutputCodeActions();
      }
    }

    /// <summary>
    /// The ScrollViewers come from the text boxes' templates, so they are looked up lazily. The
    /// lookup repeats only while the source viewer is still missing.
    /// </summary>
    private void SetTextboxScrollViewers()
    {
      if (_originalScrollViewer == null)
      {
        _originalScrollViewer = txtSnippetSource.GetVisualDescendants().OfType<ScrollViewer>().FirstOrDefault();
        if (_originalScrollViewer != null)
          _originalScrollViewer.ScrollChanged += txtSnippetSource_OnScrollChanged;

        _convertedScrollViewer = txtSnippetOutput.GetVisualDescendants().OfType<ScrollViewer>().FirstOrDefault();
        if (_convertedScrollViewer != null)
          _convertedScrollViewer.ScrollChanged += txtSnippetOutput_OnScrollChanged;
      }
    }

    /// <summary>
    /// Write-only; when it is true, convert is enabled and cancel is disabled, and the reverse when
    /// it is false.
    /// </summary>
    public bool FolderConversionAllowed
    {
      set
      {
        ToggleConvertAndCancelToolbarIcons(value);
        mnuConvertFolder.IsEnabled = value;
      }
    }

    public bool SnippetConversionAllowed
    {
      set
      {
        ToggleConvertAndCancelToolbarIcons(value);
        mnuConvertSnippet.IsEnabled = value;
        ctxConvertSnippet.IsEnabled = value;
        // Cancel is available only while snippet conversion is disallowed, and the wait cursor
        // over the source box marks that state.
        ctxCancelConversion.IsEnabled = !value;

        if (value)
          txtSnippetSource.Cursor = new Cursor(StandardCursorType.Arrow);
        else
          txtSnippetSource.Cursor = new Cursor(StandardCursorType.Wait);
      }
    }

    private void ToggleConvertAndCancelToolbarIcons(bool convertEnabled)
    {
      tbConvert.IsEnabled = convertEnabled;
      tbCancel.IsEnabled = !convertEnabled;
    }

    public void EnableFindAgain()
    {
      // HasPreviousSearch is static on TextSearch, so a search in either box enables Find Again.
      mnuFindAgain.IsEnabled = TextSearch.HasPreviousSearch;
    }

    private void AddSampleAndTestMenuItems()
    {
      // The test entries stay hidden, and only the snippet samples are added.
      ctxTests1.IsVisible = false;
      ctxTests2.IsVisible = false;
      ctxTests3.IsVisible = false;

      AddSnippetConverterSamples();
    }

    public void ActivateAggregateTab()
    {
      // The snippet boxes' context menus are switched off while the folder tab is active.
      txtSnippetSource.ContextMenu.IsEnabled = false;
      txtSnippetOutput.ContextMenu.IsEnabled = false;

      SetFolderConversionActiveState = true;
      SetSnippetConversionActiveState = false;

      EnableSnippetTabFunctions(false);
      EnableFolderTabFunctions(true);
    }

    private void EnableFolderTabFunctions(bool enabled)
    {
      // The group conversion menu is managed only in the premium edition or test mode. It is
      // enabled only when it has entries.
      if (AppCore.IsPremiumEdition || AppCore.IsTestMode)
      {
        if (enabled)
          mnuConvertGroup.IsEnabled = mnuConvertGroup.Items.Count > 0;
        else
          mnuConvertGroup.IsEnabled = false;
      }

      // Passing false leaves convert, erase and clear as they were; this method only switches them
      // on.
      if (enabled)
      {
        tbConvert.IsEnabled = true;
        tbErase.IsEnabled = true;
        mnuClear.IsEnabled = true;
      }
    }

    /// <summary>
    /// The caption follows this flag; it starts as the licence says.
    /// </summary>
    private bool _free = LicenseProcessing.IsFreeEdition;

    /// <summary>
    /// The target folder of the last folder conversion, for the result links.
    /// </summary>
    private string lastOutputFolder = "";

    /// <summary>
    /// Set only through SetBusy, and read by CheckForConversionInProgress and CancelConversion.
    /// </summary>
    private bool _conversionInProgress;

    /// <summary>
    /// A snippet or folder conversion is running while this is set; AppCore hears of each change
    /// so that a stalled conversion can be noticed.
    /// </summary>
    public void SetBusy(bool busy)
    {
      _conversionInProgress = busy;
      // Clearing the abort flag at start keeps an earlier cancel from stopping the new conversion.
      if (busy)
        AppCore.ConversionAborted = false;
      AppCore.MarkActivity(busy);
    }

    /// <summary>
    /// True, after telling the user, when a conversion is already running.
    /// </summary>
    public async System.Threading.Tasks.Task<bool> CheckForConversionInProgress()
    {
      // Returns false without any dialog when nothing is running, so callers can go ahead at once.
      if (!_conversionInProgress)
        return false;
      await MessageDialogs.ShowMessage(this, "A conversion is in progress - wait for it to finish or cancel it first.");
      return true;
    }

    /// <summary>
    /// Asks the running conversion to stop; it stops between files or stages.
    /// </summary>
    public System.Threading.Tasks.Task CancelConversion()
    {
      // With no conversion running, nothing is marked. The returned task is already complete
      // because the work is synchronous.
      if (_conversionInProgress)
        AppCore.MarkConversionAborted();
      return System.Threading.Tasks.Task.CompletedTask;
    }

    /// <summary>
    /// A folder conversion into target has finished: the result links now act on it.
    /// </summary>
    public void ConversionCompleted(string target)
    {
      // Stored before the links are enabled, so they act on this target.
      lastOutputFolder = target;
      ConversionLinksEnabled = true;
    }

    /// <summary>
    /// Runs after a snippet conversion that asked for it: the Free Edition notice when the
    /// snippet was longer than the edition converts.
    /// </summary>
    public async System.Threading.Tasks.Task AfterSnippetConversionAsync()
    {
      // The flag is cleared before the dialog is shown, so the notice runs once for each
      // conversion that asks for it.
      FormNetSnippetConversion.RunAfterConversion = false;
      await new winFreeEditionNag(FormNetSnippetConversion.FreeEditionRestriction).ShowDialog(this);
    }
  } // class winMain
} // namespace
