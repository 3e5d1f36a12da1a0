/*
 * Checks the text helpers the conversion relies on: replacing, finding words, matching brackets
 * and splitting, each stepping over string literals where asked.
 */
using Xunit;

public class HelperTests
{
    [Fact]
    public void CodeReplaceLeavesStringLiteralsAndCommentsAloneAsAsked()
    {
        string line = "x = count + \"count\"; // count";
        // The last two flags decide whether comments and then string literals are skipped.
        Assert.Equal("x = total + \"count\"; // count", TextUtilities.ReplaceCode(line, "count", "total", true, true, true));
        Assert.Equal("x = total + \"count\"; // total", TextUtilities.ReplaceCode(line, "count", "total", true, false, true));
        Assert.Equal("x = total + \"total\"; // total", TextUtilities.ReplaceCode(line, "count", "total", true, false, false));
    }

    [Fact]
    public void WordSearchFindsWholeWordsOutsideLiterals()
    {
        string line = "subtotal = \"total\" + total";
        // When literals are skipped, the match is the bare total at 21. Without skipping, it is
        // the quoted one at 12, since the total inside subtotal is never a whole word.
        Assert.Equal(21, TextUtilities.IndexOfWord(line, "total", 0, true));
        Assert.Equal(12, TextUtilities.IndexOfWord(line, "total", 0, false));
        Assert.Equal(-1, TextUtilities.IndexOfWord(line, "total", 22, true));
    }

    [Fact]
    public void BracketsMatchAcrossNestingAndLiterals()
    {
        string line = "f(a(b[1]), \")\", c)";
        // The ) inside the quotes at 12 is passed over, so the outer ( at 1 closes at 17.
        Assert.Equal(17, Brackets.FindClosing(line, 1));
        Assert.Equal(8, Brackets.FindClosing(line, 3));
        Assert.Equal(1, Brackets.FindOpening(line, 17));
        Assert.Equal(-1, Brackets.FindClosing("f(a", 1));
    }

    [Fact]
    public void SplittingHappensOnlyOutsideBracketsAndLiterals()
    {
        Assert.Equal(new[] { "a", "g(b, c)", "\"d, e\"", "m<K, V>" }, TextUtilities.SplitOutsideBrackets("a, g(b, c), \"d, e\", m<K, V>", ',', false));
    }
}
