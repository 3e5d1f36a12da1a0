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
        bool isNotResponding = default(bool);
        AppCore._g222(ref isNotResponding);

        if (isNotResponding)
        {
            await _g5._g9(this, "The converter is not responding - use the Task Manager to shut down the converter and contact " + AppCore.CompanyName);
        }
    }

    private async Task ImportOptionsAsync()
    {
        string fileName;
        List<_g2> fileFilters;

        fileFilters = new List<_g2>();
        fileFilters.Add(new _g2("Option Files", new List<string> {"*.opt"}));

        fileName = await _g5._g18("Import from " + AppCore.ProductName + " Options File", fileFilters, _g345.Copyright_Dorbevo_Software_Solutions_g351, this);

        if (fileName.Length > 0)
        {
            // The folder is remembered before the confirmation, so it is kept even when the user
            // declines the overwrite.
            _g345.Copyright_Dorbevo_Software_Solutions_g351 = Path.GetDirectoryName(fileName);

            // Declining skips the import entirely, leaving the current options unchanged.
            if (await _g5._g12(this, "The existing options will be overwritten - continue?"))
            {
                bool isInvalidFormat = default(bool);
                // The flag starts false, so the format message appears only when this call sets
                // it.
                _g1813._g1770(fileName, ref isInvalidFormat);

                if (isInvalidFormat)
                {
                    await _g5._g9(this, "The file selected is not in the format expected for " + AppCore.ProductName + " options.");
                }
            }
        }
    }
}
