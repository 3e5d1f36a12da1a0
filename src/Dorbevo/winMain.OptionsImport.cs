/*
 * Adds two actions to the main window: one shows a dialog when AppCore reports the converter as
 * not responding, and one imports options from a chosen .opt file. The import remembers the chosen
 * folder, asks before overwriting the existing options, and reports a file in the wrong format.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;


namespace Dorbevo;

internal partial class winMain: Window
{
    private enum TheTabPages
    {
        Aggregate = 0,
        Snippet = 1
    }

    private async Task CheckNotRespondingAsync()
    {
        bool isNotResponding = false;
        // The flag starts false, so the dialog appears only if this call sets it.
        AppCore.CheckNotResponding(ref isNotResponding);

        if (isNotResponding)
        {
            await MessageDialogs.ShowMessage(this, "The converter is not responding - use the Task Manager to shut down the converter and contact " + AppCore.CompanyName);
        }
    }

    private async Task ImportOptionsAsync()
    {
        string fileName;
        List<FileFilter> fileFilters;

        fileFilters = new List<FileFilter>();
        fileFilters.Add(new FileFilter("Option Files", new List<string> {"*.opt"}));

        fileName = await MessageDialogs.ShowFileAsync("Import from " + AppCore.ProductName + " Options File", fileFilters, UserSettings.FolderBrowserStartFolder, this);

        // An empty name returns without touching settings or options.
        if (fileName.Length > 0)
        {
            // This is saved before the confirmation, so the folder is kept even if the user
            // declines.
            UserSettings.FolderBrowserStartFolder = Path.GetDirectoryName(fileName);

            if (await MessageDialogs.AskYesNo(this, "The existing options will be overwritten - continue?"))
            {
                bool isInvalidFormat = false;
                // A bad format comes back through the ref flag rather than as an exception.
                OptionsFile.Import(fileName, ref isInvalidFormat);

                if (isInvalidFormat)
                {
                    await MessageDialogs.ShowMessage(this, "The file selected is not in the format expected for " + AppCore.ProductName + " options.");
                }
            }
        }
    }
}
