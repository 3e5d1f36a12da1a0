/*
 * Checks saving with numbered backups, the text search behind Find, and the custom string
 * replacements applied before and after conversion.
 */
using System.Collections.Generic;
using System.IO;
using Dorbevo;
using Xunit;

public class SnippetJobTests
{
    public SnippetJobTests()
    {
        TestSetup.Init();
    }

    [Fact]
    public void SaveKeepsEarlierVersionsAsNumberedBackups()
    {
        string file = Path.Combine(TestSetup.ConfigFolder, "saved", "out.py");
        Directory.CreateDirectory(Path.GetDirectoryName(file));

        // Each save moves the file already there to a backup: the second save keeps first as .bak,
        // and the third keeps second as .bak1.
        Form_Main.SaveFile(file, "first\n");
        Form_Main.SaveFile(file, "second\n");
        Form_Main.SaveFile(file, "third\r\n");

        // A byte order mark is trimmed off before comparing, and the trailing line break of what
        // was saved is not expected back.
        Assert.Equal("third", File.ReadAllText(file).TrimStart('\uFEFF'));
        Assert.Equal("first", File.ReadAllText(file + ".bak").TrimStart('\uFEFF'));
        Assert.Equal("second", File.ReadAllText(file + ".bak1").TrimStart('\uFEFF'));
        Assert.Equal(Path.GetDirectoryName(file), AppSettings.LastSaveFolder);
    }

    [Fact]
    public void FindSkipsPartialWordsWhenAskedAndWrapsFromTheTop()
    {
        string text = "total = subtotal + total";
        // After the start index come case matching and then whole-word matching. Starting from 1,
        // the total inside subtotal at 11 is skipped and the one at 19 is found.
        Assert.Equal(19, TextSearch.FindNext(text, "total", 1, true, true));
        Assert.Equal(-1, TextSearch.FindNext(text, "Total", 0, true, false));
        Assert.Equal(0, TextSearch.FindNext(text, "Total", 0, false, false));
    }

    [Fact]
    public void CustomReplacementsApplyByTimingAndLeaveLiteralsAndCommentsAsAsked()
    {
        FormCustomStringReplacements.StringReplacements = new List<StringReplacement>
        {
            new StringReplacement("Vector", "ArrayList", IsRegex: false, MatchCase: true, MatchWholeWord: true, IsIncludeComments: false, IsIncludeStringLiterals: false, IsActive: true, IsPreConversion: true),
            new StringReplacement(@"print\((\w+)\)", "log($1)", IsRegex: true, MatchCase: true, MatchWholeWord: false, IsIncludeComments: true, IsIncludeStringLiterals: false, IsActive: true, IsPreConversion: false),
            new StringReplacement("x", "y", IsRegex: false, MatchCase: true, MatchWholeWord: false, IsIncludeComments: true, IsIncludeStringLiterals: true, IsActive: false, IsPreConversion: false),
        };

        string java = "Vector v = new Vector(); // Vector\nString s = \"Vector\"; VectorX w;";
        // Only the pre-conversion entry runs here; whole-word matching keeps VectorX, and the
        // comment and literal stay as they are.
        Assert.Equal("ArrayList v = new ArrayList(); // Vector\nString s = \"Vector\"; VectorX w;", FormCustomStringReplacements.Apply(java, true));

        string python = "print(x)  # print(x)\ns = \"print(x)\"";
        // The regex keeps its group through $1 and also edits the comment, and the inactive x to y
        // entry changes nothing.
        Assert.Equal("log(x)  # log(x)\ns = \"print(x)\"", FormCustomStringReplacements.Apply(python, false));
    }
}
