/*
 * Rewrites one converted line in place, in two passes for the logical and conditional operators
 * and one separate pass for integer division. ConvertOperators strips the indentation and any
 * trailing '#' comment, runs ConvertLogical and then ConvertConditional on what is left, and puts
 * the line back together. Both passes use TextUtilities.CodeMap to decide which characters are
 * code and copy every other character unchanged. ConvertIntegerDivision works on the whole line.
 * It wraps whole-number quotients in int(), and records a conversion note where only one operand
 * is known to be integral.
 */
using System;
using System.Text;

/// <summary>
/// Rewrites Java's logical and conditional operators in a converted line: &amp;&amp; and ||
/// become "and" and "or", a negating '!' becomes "not", and "c ? a : b" becomes "a if c else b".
/// String and character literals and comments are left alone.
/// </summary>
internal static class Operators
{
    public static void ConvertOperators(ref string line)
    {
        string indentation = TextUtilities.GetIndentation(line);
        string code = line.Substring(indentation.Length);
        // The comment is set aside so neither pass rewrites its words, then put back after the
        // code with one space between them.
        int comment = TextUtilities.IndexOfCode(code, "#", 0, false, true);
        string trailing = "";
        if (comment > -1)
        {
            trailing = code.Substring(comment);
            code = code.Substring(0, comment).TrimEnd();
        }
        // Logical operators go first, so "a && b ? x : y" reaches the conditional pass as "a and b
        // ? x : y".
        code = ConvertLogical(code);
        code = ConvertConditional(code);
        line = indentation + code + (trailing.Length > 0 ? " " + trailing : "");
    }

    private static string ConvertLogical(string code)
    {
        // Characters with a non-zero map entry are copied unchanged, so '&', '|' and '!' in
        // literals stay as they are.
        byte[] map = TextUtilities.CodeMap(code);
        var result = new StringBuilder(code.Length + 16);
        for (int i = 0; i < code.Length; i++)
        {
            char c = code[i];
            if (map[i] != 0)
            {
                result.Append(c);
                continue;
            }
            // A doubled '&' or '|' becomes a word with one space on each side: spaces already
            // written before it are trimmed and spaces after it are skipped. For "a&&!b" the
            // result grows as "a and ", "a and not ", "a and not b".
            if ((c == '&' || c == '|') && i + 1 < code.Length && code[i + 1] == c)
            {
                TrimEndSpaces(result);
                result.Append(c == '&' ? " and " : " or ");
                i++;
                while (i + 1 < code.Length && code[i + 1] == ' ')
                    i++;
            }
            else if (c == '!' && (i + 1 >= code.Length || code[i + 1] != '='))
            {
                // A '!' followed by '=' is the "!=" operator and is copied as is. Otherwise a
                // space is added only where "not" would touch the previous text, so "(!x" gives
                // "(not x" and "a=!x" gives "a= not x".
                if (result.Length > 0 && result[result.Length - 1] != ' ' && result[result.Length - 1] != '(')
                    result.Append(' ');
                result.Append("not ");
                while (i + 1 < code.Length && code[i + 1] == ' ')
                    i++;
            }
            else
                result.Append(c);
        }
        return result.ToString();
    }

    private static void TrimEndSpaces(StringBuilder text)
    {
        while (text.Length > 0 && text[text.Length - 1] == ' ')
            text.Length--;
    }

    /// <summary>
    /// Converts each "c ? a : b" from the innermost brackets outward.
    /// </summary>
    private static string ConvertConditional(string code)
    {
        // Each pass converts one conditional and then rescans with a fresh map, because the
        // rewrite shifts every index. After fifty passes the code is returned as it stands.
        for (int guard = 0; guard < 50; guard++)
        {
            byte[] map = TextUtilities.CodeMap(code);
            int question = -1;
            // The last '?' that is code and not inside angle brackets (a "<?>" type argument) is
            // taken, so a later or inner conditional is converted before the one that holds it.
            for (int i = 0; i < code.Length; i++)
            {
                if (map[i] == 0 && code[i] == '?' && !Brackets.IsInside(code, i, BracketType.Angle))
                    question = i;
            }
            if (question < 0)
                return code;

            // The conditional spans the bracket group that holds it, or the expression after '=',
            // "return" or a ',' at the same depth.
            int start = 0, end = code.Length;
            int depth = 0;
            // The backward walk counts closing brackets, so a bracket group inside the condition
            // is stepped over. A lone '=' ends the condition, but "==", "!=", "<=" and ">=" do
            // not: in "x = a >= b ? a : b" the start falls just after the first '='.
            for (int i = question - 1; i >= 0; i--)
            {
                if (map[i] != 0) continue;
                char c = code[i];
                if (c == ')' || c == ']' || c == '}') depth++;
                else if (c == '(' || c == '[' || c == '{')
                {
                    if (depth == 0) { start = i + 1; break; }
                    depth--;
                }
                else if (depth == 0 && (c == ',' || c == '?' || c == ':' || (c == '=' && (i == 0 || "=!<>".IndexOf(code[i - 1]) < 0) && (i + 1 >= code.Length || code[i + 1] != '='))))
                {
                    start = i + 1;
                    break;
                }
            }
            string head = code.Substring(start, question - start);
            // A condition that begins with "return" starts after that word, so "return" stays in
            // front of the rewritten conditional.
            int returnAt = TextUtilities.IndexOfWord(head, "return", 0, true);
            if (returnAt > -1 && head.Substring(0, returnAt).Trim().Length == 0)
                start += returnAt + "return".Length;

            int colon = -1;
            depth = 0;
            int nested = 0;
            // Each '?' met at depth 0 before the colon claims the next ':', so the colon kept
            // belongs to this '?'. After it, a ',', ':' or '?' at depth 0 or an unmatched closing
            // bracket ends the false branch; otherwise it runs to the end.
            for (int i = question + 1; i < code.Length; i++)
            {
                if (map[i] != 0) continue;
                char c = code[i];
                if (c == '(' || c == '[' || c == '{') depth++;
                else if (c == ')' || c == ']' || c == '}')
                {
                    if (depth == 0) { end = i; break; }
                    depth--;
                }
                else if (depth == 0 && c == '?') nested++;
                else if (depth == 0 && c == ':' && colon < 0)
                {
                    if (nested == 0) colon = i;
                    else nested--;
                }
                else if (depth == 0 && (c == ',' || c == ':' || c == '?') && colon > -1) { end = i; break; }
            }
            // A '?' without a matching ':' ends the whole conversion, leaving it and any earlier
            // '?' unconverted.
            if (colon < 0)
                return code;
            string condition = code.Substring(start, question - start).Trim();
            string whenTrue = code.Substring(question + 1, colon - question - 1).Trim();
            string whenFalse = code.Substring(colon + 1, end - colon - 1).Trim();
            string before = code.Substring(0, start);
            // For "x = a > b ? a : b;" the condition is "a > b" and the branches are "a" and "b;",
            // so the line becomes "x = a if a > b else b;".
            string conditional = whenTrue + " if " + condition + " else " + whenFalse;
            // A conditional inside another one keeps its own parentheses.
            string outer = before.TrimEnd();
            // For "a ? b : c ? d : e" the later '?' becomes "(d if c else e)" and the next pass
            // gives "b if a else (d if c else e)".
            if (outer.EndsWith("?") || outer.EndsWith(":"))
                conditional = "(" + conditional + ")";
            code = before + (before.Length > 0 && !before.EndsWith("(") && !before.EndsWith(" ") ? " " : "") + conditional + code.Substring(end);
        }
        return code;
    }

    /// <summary>
    /// Java's '/' between whole numbers truncates toward zero: where both operands are known to
    /// be integral the quotient is wrapped in int(); where only one is, the division is noted
    /// for a check.
    /// </summary>
    public static void ConvertIntegerDivision(ref string line, bool isDeclaration)
    {
        int index = -1;
        // After each rewrite, index moves past the inserted text so the '/' now inside int(...) is
        // not handled twice.
        while ((index = TextUtilities.IndexOfCode(line, "/", index + 1, true, true)) > -1)
        {
            // "/=" is rewritten only when the text before the '/' and the text after "/=" (less a
            // final ';') are both integral. The divisor gets parentheses when NeedsParentheses
            // says so, and a final ';' is kept.
            if (index + 1 < line.Length && line[index + 1] == '=' && TypeInference.IsIntegral(line.Substring(0, index).Trim())
                && TypeInference.IsIntegral(line.Substring(index + 2).Trim().TrimEnd(';')))
            {
                // "x /= y" of whole numbers is "x = int(x / y)".
                string target = line.Substring(0, index).Trim(), divisor = line.Substring(index + 2).Trim().TrimEnd(';');
                line = line.Substring(0, index).TrimEnd() + " = int(" + target + " / " + (Expressions.NeedsParentheses(divisor) ? "(" + divisor + ")" : divisor) + ")" + (line.TrimEnd().EndsWith(";") ? ";" : "");
                // Index jumps to the last character, so the search goes on past the rewritten
                // statement.
                index = line.Length - 1;
                continue;
            }
            if ((index + 1 < line.Length && (line[index + 1] == '/' || line[index + 1] == '=' || line[index + 1] == '*')) || (index > 0 && (line[index - 1] == '/' || line[index - 1] == '*')))
            {
                index++;
                continue;
            }
            string left = Expressions.OperandBefore(line, index, OperatorPrecedence.UnaryOps).Trim();
            string right = Expressions.OperandAfter(line, index, OperatorPrecedence.UnaryOps).Trim();
            bool leftIntegral = TypeInference.IsIntegral(left), rightIntegral = TypeInference.IsIntegral(right);
            // "a * b / c" divides the product: the left operand takes in the '*' and '%' before it.
            int leftStart = line.LastIndexOf(left, index, StringComparison.Ordinal);
            char previous = TextUtilities.PreviousNonSpaceChar(line, leftStart - 1);
            // For "a * b / c" the left operand grows from "b" to "a * b", and it stays integral
            // only if every factor is.
            while (leftStart > 0 && (previous == '*' || previous == '%'))
            {
                int operatorIndex = line.LastIndexOf(previous, leftStart - 1);
                string factor = Expressions.OperandBefore(line, operatorIndex, OperatorPrecedence.UnaryOps).Trim();
                if (factor.Length == 0)
                    break;
                leftIntegral &= TypeInference.IsIntegral(factor);
                leftStart = line.LastIndexOf(factor, operatorIndex, StringComparison.Ordinal);
                left = line.Substring(leftStart, index - leftStart).Trim();
                previous = TextUtilities.PreviousNonSpaceChar(line, leftStart - 1);
            }
            // When both sides are integral, the span from the left operand's start to the right
            // operand's end is wrapped, so "a * b / c" becomes "int(a * b / c)". When only one
            // side is integral and the other's type cannot be inferred, the line is kept and only
            // a note is recorded.
            if (leftIntegral && rightIntegral && left.Length > 0 && right.Length > 0)
            {
                int start = leftStart;
                int end = line.IndexOf(right, index, StringComparison.Ordinal) + right.Length;
                line = line.Substring(0, start) + "int(" + line.Substring(start, end - start) + ")" + line.Substring(end);
                // end is a position from before the insert, and "int(" and ")" add five
                // characters. So end + 4 is the new ')' and the index++ below lands just past it.
                index = end + "int()".Length - 1;
            }
            else if ((leftIntegral || rightIntegral) && TypeInference.GetExpressionDataType(leftIntegral ? right : left) == PrimitiveType.None)
                ConversionErrors.AddError(ConversionNoteType.PossibleIntegerDivision);
            index++;
        }
    }
}
