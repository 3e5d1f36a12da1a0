using System;
using System.Collections.Generic;

/// <summary>
/// Finds the operands around a position in a line of code.
/// </summary>
internal static class Expressions
{
    /// <summary>
    /// The expression that ends just before the '.' at position - 1: "a.b[i]" in "a.b[i].size()".
    /// </summary>
    public static string IdentifierBefore(string code, int position)
    {
        int end = position - 2;
        int start = PrimaryStart(code, end);
        return start > end ? "" : code.Substring(start, end - start + 1);
    }

    /// <summary>
    /// The start of the primary expression (a dotted name with calls and indexers, or a bracketed
    /// group) that ends at end.
    /// </summary>
    private static int PrimaryStart(string code, int end)
    {
        int i = end;
        while (i >= 0)
        {
            char c = code[i];
            if (c == ')' || c == ']')
            {
                int open = Brackets.FindOpening(code, i);
                if (open < 0)
                    break;
                i = open - 1;
            }
            else if (TextUtilities.IsIdentifierChar(c) || c == '.')
                i--;
            else if (c == '>' && i + 1 < code.Length && code[i + 1] == '(' && Brackets.FindOpeningAngle(code, i) > 0)
                i = Brackets.FindOpeningAngle(code, i) - 1; // the type arguments of a generic call, "first<String>(a)"
            else if (c == '"' || c == '\'')
            {
                int open = code.LastIndexOf(c, i - 1);
                if (open < 0)
                    break;
                i = open - 1;
            }
            else
                break;
        }
        return i + 1;
    }

    /// <summary>
    /// The operand before the operator at index, at the given precedence: a primary expression,
    /// with a unary minus or cast in front of it.
    /// </summary>
    public static string OperandBefore(string code, int index, OperatorPrecedence precedence)
    {
        int end = index - 1;
        while (end >= 0 && code[end] == ' ')
            end--;
        if (end < 0)
            return "";
        int start = PrimaryStart(code, end);
        // At a looser level the operand takes in the operators that bind at least as tightly:
        // "a * b" before a '+'.
        for (int op = start - 1; ; )
        {
            while (op >= 0 && code[op] == ' ')
                op--;
            int length = op >= 1 && code[op] == '*' && code[op - 1] == '*' ? 2 : 1; // a power is one operator
            if (op < length || OperatorsWithin(precedence).IndexOf(code[op]) < 0 || (length == 1 && code[op - 1] == code[op]) || code[op - length] == '=')
                break;
            int previousEnd = op - length;
            while (previousEnd >= 0 && code[previousEnd] == ' ')
                previousEnd--;
            int previousStart = previousEnd < 0 ? 0 : PrimaryStart(code, previousEnd);
            if (previousEnd < 0 || previousStart > previousEnd)
                break;
            start = previousStart;
            op = start - 1;
        }
        return code.Substring(start, end - start + 1);
    }

    /// <summary>
    /// The binary operators that an operand at the given level may hold.
    /// </summary>
    private static string OperatorsWithin(OperatorPrecedence precedence)
    {
        return precedence >= OperatorPrecedence.AdditiveOrHigher ? "*/%+-" : precedence >= OperatorPrecedence.MultiplicativeOrHigher ? "*/%" : "";
    }

    /// <summary>
    /// The operand after the operator at index.
    /// </summary>
    public static string OperandAfter(string code, int index, OperatorPrecedence precedence)
    {
        int start = index + 1;
        while (start < code.Length && code[start] == ' ')
            start++;
        int i = start;
        if (i < code.Length && (code[i] == '-' || code[i] == '+'))
            i++;
        while (i < code.Length)
        {
            char c = code[i];
            if (c == '(' || c == '[')
            {
                int close = Brackets.FindClosing(code, i);
                if (close < 0)
                    break;
                i = close + 1;
            }
            else if (c == '"' || c == '\'')
            {
                int close = TextUtilities.FindClosingQuote(code, i);
                if (close < 0)
                    break;
                i = close + 1;
            }
            else if (TextUtilities.IsIdentifierChar(c) || c == '.')
                i++;
            else
            {
                int op = i;
                while (op < code.Length && code[op] == ' ')
                    op++;
                int length = op + 1 < code.Length && code[op] == '*' && code[op + 1] == '*' ? 2 : 1; // a power is one operator
                if (op + length >= code.Length || i == start || OperatorsWithin(precedence).IndexOf(code[op]) < 0 || (length == 1 && code[op + 1] == code[op]) || code[op + length] == '=')
                    break;
                i = op + length;
                while (i < code.Length && code[i] == ' ')
                    i++;
                if (i < code.Length && (code[i] == '-' || code[i] == '+'))
                    i++;
            }
        }
        return code.Substring(start, i - start).TrimEnd();
    }

    /// <summary>
    /// The expression without parentheses that enclose all of it.
    /// </summary>
    public static string StripParentheses(string expression)
    {
        string text = expression.Trim();
        while (text.StartsWith("(") && Brackets.FindClosing(text, 0) == text.Length - 1)
            text = text.Substring(1, text.Length - 2).Trim();
        return text;
    }

    /// <summary>
    /// An operand that holds an operator outside brackets needs parentheses when it becomes
    /// part of a larger expression.
    /// </summary>
    public static bool NeedsParentheses(string operand)
    {
        byte[] map = TextUtilities.CodeMap(operand);
        int depth = 0;
        for (int i = 0; i < operand.Length; i++)
        {
            if (map[i] != 0) continue;
            char c = operand[i];
            if (c == '(' || c == '[') depth++;
            else if (c == ')' || c == ']') depth--;
            else if (depth == 0 && i > 0 && "+-*/%<>=&|^?: ".IndexOf(c) > -1)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Whether the statement declares a variable, as "String s = ...".
    /// </summary>
    public static bool IsDeclaration(string code)
    {
        return CodeAnalysis.IsLocalDeclaration(code.Trim());
    }

    private const string BinaryOperatorChars = "+-*/%<>=!&|^?:";

    /// <summary>
    /// The expression that starts after index: operands joined by operators, up to a ';', ',',
    /// an unmatched closing bracket, an assignment, or a second operand with no operator before
    /// it (the "t" of "instanceof T t", the "implements" after a base class); after "instanceof",
    /// the type alone.
    /// </summary>
    public static string GetExpressionAfter(string code, int index, OperatorPrecedence precedence)
    {
        int start = index + 1;
        while (start < code.Length && code[start] == ' ')
            start++;
        int i = start, end = start;
        bool expectOperand = true;
        // What follows "instanceof" is a type, which no operator continues.
        bool isType = index >= 0 && TextUtilities.MatchesBefore(code, index, "instanceof", true, false, true);
        while (i < code.Length)
        {
            char c = code[i];
            if (c == ' ')
            {
                i++;
                continue;
            }
            if (!expectOperand && isType)
                break;
            if (expectOperand)
            {
                if (c == '-' || c == '+' || c == '!' || c == '~')
                {
                    i++;
                    continue;
                }
                int operandEnd = OperandEnd(code, i);
                if (operandEnd == i)
                    break;
                i = end = operandEnd;
                expectOperand = false;
            }
            else if (BinaryOperatorChars.IndexOf(c) > -1 && !IsAssignmentAt(code, i))
            {
                while (i < code.Length && BinaryOperatorChars.IndexOf(code[i]) > -1)
                    i++;
                if (code.Substring(end, i - end).Trim() == "instanceof")
                    break;
                expectOperand = true;
            }
            else if (TextUtilities.StartsWithAt(code, i, "instanceof", false, false, true))
            {
                i += "instanceof".Length;
                expectOperand = true;
            }
            else
                break;
        }
        return code.Substring(start, end - start);
    }

    /// <summary>
    /// The end of the operand that starts at index: a name with its type arguments, calls,
    /// indexers and member accesses, a literal, or a bracketed group.
    /// </summary>
    private static int OperandEnd(string code, int index)
    {
        int i = index;
        while (i < code.Length)
        {
            char c = code[i];
            if (c == '(' || c == '[' || (c == '{' && i == index))
            {
                int close = Brackets.FindClosing(code, i);
                if (close < 0)
                    return code.Length;
                i = close + 1;
            }
            else if (c == '<' && i > index && IsTypeArgumentsAt(code, i))
                i = Brackets.FindClosing(code, i) + 1;
            else if (c == '"' || c == '\'')
            {
                int close = TextUtilities.FindClosingQuote(code, i);
                if (close < 0)
                    return code.Length;
                i = close + 1;
            }
            else if (TextUtilities.IsIdentifierChar(c) || c == '.' || c == '@')
                i++;
            else if (c == ' ' && i + 1 < code.Length && (code[i + 1] == '.' || code[i + 1] == '(' || code.Substring(index, i - index) == JavaKeywords.NEW_KEYWORD))
                i++;
            else
                break;
        }
        return i;
    }

    /// <summary>
    /// Whether the '<' at index opens type arguments: its match holds only names, dots, commas,
    /// '?', brackets and spaces.
    /// </summary>
    private static bool IsTypeArgumentsAt(string code, int index)
    {
        int close = Brackets.FindClosing(code, index);
        if (close < 0 || !char.IsUpper(code[Math.Max(0, index - 1)]) && !char.IsUpper(TextUtilities.NextNonSpaceChar(code, index + 1)) && TextUtilities.NextNonSpaceChar(code, index + 1) != '>')
            return false;
        for (int i = index + 1; i < close; i++)
        {
            if (!TextUtilities.IsIdentifierChar(code[i]) && ".,?[]<> &".IndexOf(code[i]) < 0)
                return false;
        }
        return true;
    }

    private static bool IsAssignmentAt(string code, int index)
    {
        int i = index;
        while (i < code.Length && "+-*/%&|^<>".IndexOf(code[i]) > -1 && i - index < 3)
            i++;
        return i < code.Length && code[i] == '=' && (i + 1 >= code.Length || code[i + 1] != '=') && (i == index || code[i - 1] != '!' && !(i == index + 1 && (code[index] == '<' || code[index] == '>')));
    }

    private static readonly string[] KeywordsBeforeExpression = { JavaKeywords.RETURN_KEYWORD, "if", "elif", "while", "not", "and", "or", "assert" };

    /// <summary>
    /// The expression that ends before index, back to a '(' or '[' that is not closed in it, a
    /// ',' or ';', an assignment, a '?' or ':', a logical operator, or a keyword that an expression
    /// follows ("return", "if", "not" ...); leading whitespace is not part of it.
    /// </summary>
    public static string GetExpressionBefore(string code, int index, OperatorPrecedence precedence)
    {
        int end = index - 1;
        int i = end;
        byte[] map = TextUtilities.CodeMap(code);
        while (i >= 0)
        {
            char c = code[i];
            if (i < map.Length && map[i] != 0)
            {
                i--;
                continue;
            }
            if (c == ')' || c == ']')
            {
                int open = Brackets.FindOpening(code, i);
                if (open < 0)
                    break;
                i = open - 1;
            }
            else if (c == '(' || c == '[' || c == '{' || c == ',' || c == ';' || c == '?' || c == ':')
                break;
            else if (c == '=' && (i == 0 || "=!<>".IndexOf(code[i - 1]) < 0) && (i + 1 >= code.Length || code[i + 1] != '='))
                break;
            else if ((c == '&' || c == '|') && i > 0 && code[i - 1] == c)
                break;
            else if (Array.Exists(KeywordsBeforeExpression, keyword => TextUtilities.MatchesBefore(code, i, keyword, false, false, true)))
                break;
            else
                i--;
        }
        while (i < end && char.IsWhiteSpace(code[i + 1]))
            i++;
        return code.Substring(i + 1, end - i);
    }

    /// <summary>
    /// "c ? a : b" split at its top-level '?' and ':': the start and text of each branch.
    /// </summary>
    public static bool TrySplitConditional(string value, out int firstStart, out string first, out int secondStart, out string second)
    {
        firstStart = secondStart = -1;
        first = second = "";
        int question = TopLevelIndexOf(value, '?', 0);
        int colon = question < 0 ? -1 : TopLevelIndexOf(value, ':', question + 1);
        if (colon < 0)
            return false;
        first = value.Substring(question + 1, colon - question - 1).Trim();
        second = value.Substring(colon + 1).Trim();
        firstStart = value.IndexOf(first, question + 1, StringComparison.Ordinal);
        secondStart = value.IndexOf(second, colon + 1, StringComparison.Ordinal);
        return first.Length > 0 && second.Length > 0;
    }

    private static int TopLevelIndexOf(string text, char find, int start)
    {
        byte[] map = TextUtilities.CodeMap(text);
        int depth = 0;
        for (int i = start; i < text.Length; i++)
        {
            if (map[i] != 0) continue;
            char c = text[i];
            if (c == '(' || c == '[' || c == '{') depth++;
            else if (c == ')' || c == ']' || c == '}') depth--;
            else if (c == find && depth == 0) return i;
        }
        return -1;
    }

    /// <summary>
    /// The assignment operator ("=", "+=" ...) that follows the name ending at index, or "";
    /// parensOpen tells whether the name stands inside an unclosed parenthesis.
    /// </summary>
    public static string GetAssignmentAfter(string code, int index, out bool parensOpen)
    {
        parensOpen = TextUtilities.CountChar(code.Substring(0, index), '(') > TextUtilities.CountChar(code.Substring(0, index), ')');
        int i = index;
        while (i < code.Length && code[i] == ' ')
            i++;
        if (i >= code.Length || !IsAssignmentAt(code, i))
            return "";
        int equals = code.IndexOf('=', i);
        return code.Substring(i, equals + 1 - i);
    }

    /// <summary>
    /// The assignment operator that stands before the expression starting at index, or "".
    /// </summary>
    public static string GetAssignmentBefore(string code, int index)
    {
        int i = index - 1;
        while (i >= 0 && code[i] == ' ')
            i--;
        if (i < 0 || code[i] != '=' || (i > 0 && "=!<>".IndexOf(code[i - 1]) > -1 && !(i > 1 && code[i - 2] == code[i - 1])))
            return "";
        int start = i;
        while (start > 0 && "+-*/%&|^<>".IndexOf(code[start - 1]) > -1)
            start--;
        return code.Substring(start, i + 1 - start);
    }

    /// <summary>
    /// Whether the text between start and end is enclosed by a pair of grouping parentheses
    /// there, not by the argument list of a call ("f(x)").
    /// </summary>
    public static bool IsParenthesized(string code, int start, int end)
    {
        if (start <= 0 || end >= code.Length || code[start - 1] != '(' || code[end] != ')')
            return false;
        int wordEnd = start - 2;
        while (wordEnd >= 0 && code[wordEnd] == ' ')
            wordEnd--;
        int wordStart = wordEnd;
        while (wordStart >= 0 && TextUtilities.IsIdentifierChar(code[wordStart]))
            wordStart--;
        string word = code.Substring(wordStart + 1, wordEnd - wordStart);
        if (word.Length > 0)
            return JavaKeywords.IsKeyword(word) || ReservedWords.IsReserved(word);
        return wordEnd < 0 || (code[wordEnd] != ')' && code[wordEnd] != ']' && code[wordEnd] != '>');
    }

    /// <summary>
    /// Whether the value is a literal: a number, string, character, true, false or null.
    /// </summary>
    public static bool IsLiteral(string value)
    {
        string text = value.Trim();
        if (text.Length == 0)
            return false;
        if (text == "true" || text == "false" || text == "null")
            return true;
        if ((text[0] == '"' || text[0] == '\'') && TextUtilities.FindClosingQuote(text, 0) == text.Length - 1)
            return true;
        return char.IsDigit(text[0]) || (text.Length > 1 && (text[0] == '-' || text[0] == '.') && char.IsDigit(text[1]));
    }

    /// <summary>
    /// Whether the type is a Java list type.
    /// </summary>
    public static bool IsListType(string type)
    {
        string name = type.StartsWith("java.util.") ? type.Substring("java.util.".Length) : type;
        return name == "List" || name == "ArrayList" || name == "LinkedList" || name == "Vector" || name == "Stack" || name == "CopyOnWriteArrayList" || name == "AbstractList";
    }

    /// <summary>
    /// Whether the initializer is an array initializer: "{...}" or "new T[] {...}".
    /// </summary>
    public static bool IsArrayInitializer(string initializer)
    {
        string text = initializer.Trim();
        return text.StartsWith("{") || (TextUtilities.StartsWithAt(text, 0, JavaKeywords.NEW_KEYWORD, false, false, true) && text.IndexOf('[') > -1 && text.TrimEnd().EndsWith("}"));
    }

    public static void SplitType(string typeText, out string typeName, out string typeArguments, out string arraySuffix)
    {
        CodeAnalysis.SplitType(typeText, out typeName, out typeArguments, out arraySuffix);
    }

    public static void SplitDeclaration(string typeText, out string typeName, out string typeArguments, out string arraySuffix)
    {
        CodeAnalysis.SplitType(typeText, out typeName, out typeArguments, out arraySuffix);
    }

    /// <summary>
    /// The span of the creation or call whose argument list opens at argumentsIndex: start is
    /// index, end the closing parenthesis.
    /// </summary>
    public static bool TryFindInvocation(ref string code, ref int index, ref int argumentsIndex, out int start, out int end)
    {
        start = index;
        end = Brackets.FindClosing(code, argumentsIndex);
        return end > -1;
    }
}

/// <summary>
/// Markers that one rewrite leaves for a later one in the same line.
/// </summary>
internal static class Placeholders
{
    /// <summary>
    /// Stands before a date or calendar creation until its member calls are converted.
    /// </summary>
    public const string DateTimeMarker = "DorbevoDateTime";
}
