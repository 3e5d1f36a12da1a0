/// <summary>
/// Rewrites Java method calls into their Python forms: renamed functions and methods,
/// properties, indexers, and static calls that become methods of their argument.
/// </summary>
internal static class MethodRewriter
{
    /// <summary>
    /// Each call "Integer.parseInt(x)" with argumentCount arguments becomes "int(x)".
    /// </summary>
    public static void RenameStaticCall(ref string code, string call, string replacement, int argumentCount)
    {
        // Each search starts one past the last match, so every occurrence is visited once. Only
        // the name before the parenthesis is replaced, and only when the argument count matches:
        // with 1, "Integer.parseInt(s)" becomes "int(s)", but "Integer.parseInt(s, 16)" stays as
        // it is.
        int index = -1;
        while ((index = TextUtilities.IndexOfWord(code, call + "(", index + 1, true)) > -1)
        {
            // call + "(" was matched at index, so open is the position of the opening parenthesis.
            int open = index + call.Length;
            if (CountArguments(code, open) == argumentCount)
                code = TextUtilities.ReplaceAt(code, index, call.Length, replacement);
        }
    }

    /// <summary>
    /// Each call "Character.toString(c)" becomes its argument "c".
    /// </summary>
    public static void RemoveStaticCall(ref string code, string call, int argumentCount, bool keepArgument)
    {
        // When keepArgument is false, the whole call is dropped. A call with no closing
        // parenthesis is skipped.
        int index = -1;
        while ((index = TextUtilities.IndexOfWord(code, call + "(", index + 1, true)) > -1)
        {
            int open = index + call.Length;
            int close = Brackets.FindClosing(code, open);
            if (close < 0 || CountArguments(code, open) != argumentCount)
                continue;
            // The argument is trimmed before it is spliced in: "Character.toString( c )" gives
            // "c".
            string argument = Brackets.TextBetween(code, open, close).Trim();
            code = code.Substring(0, index) + (keepArgument ? argument : "") + code.Substring(close + 1);
        }
    }

    /// <summary>
    /// Each call "Character.isDigit(c)" becomes the method call "c.isdigit()" on its argument.
    /// </summary>
    public static void ToInstanceMethod(ref string code, string call, string method)
    {
        // Only one-argument calls are rewritten, because the single argument becomes the object
        // the method is called on.
        int index = -1;
        while ((index = TextUtilities.IndexOfWord(code, call + "(", index + 1, true)) > -1)
        {
            // A dot before the match means the name is the tail of a longer member access, not
            // this static call.
            if (index > 0 && code[index - 1] == '.')
                continue;
            int open = index + call.Length;
            int close = Brackets.FindClosing(code, open);
            if (close < 0 || CountArguments(code, open) != 1)
                continue;
            string argument = Brackets.TextBetween(code, open, close).Trim();
            // An argument that is not a plain name, member, index or literal is parenthesised so
            // the method call applies to all of it: "a + b" gives "(a + b).isdigit()".
            if (!IsSimpleOperand(argument))
                argument = "(" + argument + ")";
            code = code.Substring(0, index) + argument + "." + method + "()" + code.Substring(close + 1);
        }
    }

    /// <summary>
    /// At endIndex (just after a variable), ".remove(x)" with argumentCount arguments becomes
    /// ".pop(x)".
    /// </summary>
    public static bool RenameMethod(ref string code, int endIndex, string method, string newMethod, int argumentCount)
    {
        // endIndex must point at the dot after the variable. open skips the dot and the method
        // name to land on the parenthesis.
        if (!TextUtilities.MatchesAt(code, endIndex, "." + method + "(", false, true, true))
            return false;
        int open = endIndex + method.Length + 1;
        if (CountArguments(code, open) != argumentCount)
            return false;
        code = TextUtilities.ReplaceAt(code, endIndex + 1, method.Length, newMethod);
        return true;
    }

    /// <summary>
    /// At endIndex, ".getYear()" becomes the property ".year".
    /// </summary>
    public static bool ToProperty(ref string code, int endIndex, string call, string property)
    {
        // All of call is replaced by property. So call must include "()" for the parentheses to
        // go, as in "getYear()" becoming "year".
        if (!TextUtilities.MatchesAt(code, endIndex, "." + call, false, true, true))
            return false;
        code = TextUtilities.ReplaceAt(code, endIndex + 1, call.Length, property);
        return true;
    }

    /// <summary>
    /// "list.get(i)" at startIndex becomes "list[i]".
    /// </summary>
    public static bool GetToIndexer(ref string code, string identifier, int startIndex, string method)
    {
        // The identifier must already sit at startIndex. open is the parenthesis after
        // "identifier.method".
        int open = startIndex + identifier.Length + method.Length + 1;
        if (!TextUtilities.MatchesAt(code, startIndex + identifier.Length, "." + method + "(", false, true, true) || CountArguments(code, open) != 1)
            return false;
        int close = Brackets.FindClosing(code, open);
        // "list.get(i + 1)" becomes "list[i + 1]". Text after the closing parenthesis is kept.
        code = code.Substring(0, startIndex + identifier.Length) + "[" + Brackets.TextBetween(code, open, close).Trim() + "]" + code.Substring(close + 1);
        return true;
    }

    /// <summary>
    /// The statement "map.put(k, v)" becomes the assignment "map[k] = v".
    /// </summary>
    public static bool SetToIndexer(ref string code, string identifier, string method)
    {
        // Only the first occurrence in the line is considered.
        int index = TextUtilities.IndexOfWord(code, identifier + "." + method + "(", 0, true);
        if (index < 0)
            return false;
        int open = index + identifier.Length + method.Length + 1;
        int close = Brackets.FindClosing(code, open);
        string[] arguments = TextUtilities.SplitOutsideBrackets(Brackets.TextBetween(code, open, close), ',', false);
        // The call must be the whole statement: nothing before it and nothing after it except a
        // semicolon. Otherwise an assignment would end up inside an expression.
        if (close < 0 || arguments.Length != 2 || code.Substring(close + 1).Trim().TrimEnd(';').Length > 0 || code.Substring(0, index).Trim().Length > 0)
            return false;
        // The text after the closing parenthesis, such as ";", is kept after the value.
        code = code.Substring(0, index) + identifier + "[" + arguments[0] + "] = " + arguments[1] + code.Substring(close + 1);
        return true;
    }

    /// <summary>
    /// Returns -1 when the parenthesis is never closed, so no caller's count can match.
    /// </summary>
    private static int CountArguments(string code, int open)
    {
        int close = Brackets.FindClosing(code, open);
        if (close < 0)
            return -1;
        return TextUtilities.SplitOutsideBrackets(Brackets.TextBetween(code, open, close), ',', false).Length;
    }

    /// <summary>
    /// Empty text is not simple, so it is parenthesised.
    /// </summary>
    private static bool IsSimpleOperand(string text)
    {
        foreach (char c in text)
        {
            if (!(TextUtilities.IsIdentifierChar(c) || c == '.' || c == '[' || c == ']' || c == '\'' || c == '"'))
                return false;
        }
        return text.Length > 0;
    }

    /// <summary>
    /// The property "x.property" that follows endIndex is renamed.
    /// </summary>
    public static bool RenameProperty(ref string code, int endIndex, string property, string newProperty)
    {
        // A "(" after the name means a method call, which RenameMethod and ToProperty handle
        // instead, so it is left alone here.
        if (endIndex >= code.Length || !TextUtilities.StartsWithAt(code, endIndex, "." + property, false, false, true) || TextUtilities.NextNonSpaceChar(code, endIndex + property.Length + 1) == '(')
            return false;
        code = TextUtilities.ReplaceAt(code, endIndex + 1, property.Length, newProperty);
        return true;
    }
}
