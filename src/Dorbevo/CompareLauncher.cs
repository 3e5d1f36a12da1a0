using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AvaloniaMVVM.ViewModels;

namespace Dorbevo
{
    /// <summary>
    /// Opens the windows that look back at a conversion: original and converted code side by
    /// side, and the conversion messages left in the converted code.
    /// </summary>
    internal static class CompareLauncher
    {
        public static async Task LaunchFileCompareDialog(string original, string converted)
        {
            if (!FilePairs(original, converted).Any())
            {
                await MessageDialogs.ShowMessage(Program.MainWindow, "There are no converted files to compare for " + original + ".");
                return;
            }
            await new winCompare(original, converted).ShowDialog(Program.MainWindow);
        }

        /// <summary>
        /// Two files are one pair; for two folders, each original code file pairs with the
        /// converted file at the same relative path.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> FilePairs(string original, string converted)
        {
            if (File.Exists(original) && File.Exists(converted))
                return new[] { new KeyValuePair<string, string>(original, converted) };
            if (!Directory.Exists(original) || !Directory.Exists(converted))
                return new KeyValuePair<string, string>[0];
            return Directory.EnumerateFiles(original, "*" + AppCore.SourceCodeFileExtension, SearchOption.AllDirectories)
                .OrderBy(f => f)
                .Select(f => new KeyValuePair<string, string>(f, Path.Combine(converted, Path.ChangeExtension(f.Substring(original.Length).TrimStart('/', '\\'), AppCore.OutputCodeFileExtension))))
                .Where(p => File.Exists(p.Value))
                .ToList();
        }

        public static async Task LaunchConversionMessages(string folder)
        {
            if (!Directory.Exists(folder))
            {
                await MessageDialogs.ShowMessage(Program.MainWindow, "The path " + folder + " was not found.");
                return;
            }
            List<string> files = Directory.EnumerateFiles(folder, "*" + AppCore.OutputCodeFileExtension, SearchOption.AllDirectories).OrderBy(f => f).ToList();
            var viewModel = new RemainingMessagesViewModel(files, out bool noMessages);
            if (noMessages)
                await MessageDialogs.ShowMessage(Program.MainWindow, "There are no remaining conversion messages for this item.");
            else
                await new winRemainingMessages(viewModel).ShowDialog(Program.MainWindow);
        }
    }
}
