/// <summary>
/// Values that initialize a list or a map from Java's factory calls, as Python literals.
/// </summary>
internal static class CollectionInitializers
{
    /// <summary>
    /// "Arrays.asList(a, b)", "List.of(a, b)" and "new ArrayList&lt;&gt;(Arrays.asList(a, b))"
    /// become "[a, b]".
    /// </summary>
    public static bool ConvertList(ref string value, string type, string generic)
    {
        string text = value.Trim();
        foreach (string factory in new[] { "Arrays.asList", "List.of", "java.util.Arrays.asList", "Collections.unmodifiableList" })
        {
            int index = TextUtilities.IndexOfWord(text, factory + "(", 0, true);
            if (index < 0)
                continue;
            int open = index + factory.Length;
            int close = Brackets.FindClosing(text, open);
            if (close < 0)
                return false;
            string items = Brackets.InnerText(text, open);
            string outer = text.Substring(0, index).Trim();
            string after = text.Substring(close + 1).Trim();
            // A creation around the factory call, "new ArrayList<>(...)", adds nothing in Python.
            if (outer.Length > 0 && !(TextUtilities.StartsWithAt(outer, 0, JavaKeywords.NEW_KEYWORD, false, false, true) && outer.EndsWith("(") && after == ")"))
                return false;
            if (outer.Length == 0 && after.Length > 0)
                return false;
            value = "[" + items + "]";
            return true;
        }
        return false;
    }

    /// <summary>
    /// "Map.of(k1, v1, k2, v2)" becomes "{k1: v1, k2: v2}".
    /// </summary>
    public static bool ConvertMap(ref string value, string type, string generic)
    {
        string text = value.Trim();
        if (!TextUtilities.StartsWithAt(text, 0, "Map.of(", false, true, true))
            return false;
        int open = "Map.of".Length;
        if (Brackets.FindClosing(text, open) != text.Length - 1)
            return false;
        string[] items = TextUtilities.SplitOutsideBrackets(Brackets.InnerText(text, open), ',', false);
        if (items.Length % 2 != 0)
            return false;
        var pairs = new System.Collections.Generic.List<string>();
        for (int i = 0; i < items.Length; i += 2)
            pairs.Add(items[i] + ": " + items[i + 1]);
        value = "{" + string.Join(", ", pairs) + "}";
        return true;
    }
}
