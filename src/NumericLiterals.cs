using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Rewrites Java numeric literals for Python: the type suffixes L, F and D go, and a Java octal
/// literal such as 017 becomes 0o17.
/// </summary>
internal static class NumericLiterals
{
    private static readonly Regex _number = new Regex(@"(?<![\w.$])(0[xX][0-9a-fA-F_]+|0[bB][01_]+|\d[\d_]*\.?[\d_]*(?:[eE][+-]?\d+)?|\.\d[\d_]*(?:[eE][+-]?\d+)?)([lLfFdD]?)(?![\w$])");

    public static void ConvertSuffixes(ref string line)
    {
        byte[] map = TextUtilities.CodeMap(line);
        var result = new StringBuilder(line.Length);
        int done = 0;
        foreach (Match match in _number.Matches(line))
        {
            if (map[match.Index] != 0)
                continue;
            string number = match.Groups[1].Value;
            string suffix = match.Groups[2].Value;
            bool hex = number.StartsWith("0x") || number.StartsWith("0X");
            if (!hex && (suffix == "f" || suffix == "F" || suffix == "d" || suffix == "D") && number.IndexOf('.') < 0 && number.IndexOfAny(new[] { 'e', 'E' }) < 0)
                number += ".0";
            else if (!hex && number.Length > 1 && number[0] == '0' && char.IsDigit(number[1]) && number.IndexOf('.') < 0)
                number = number.TrimStart('0').Length == 0 ? "0" : "0o" + number.TrimStart('0');
            result.Append(line, done, match.Index - done).Append(number);
            done = match.Index + match.Length;
        }
        line = result.Append(line, done, line.Length - done).ToString();
    }

    /// <summary>
    /// The value after an enum constant's value: "8" after "7"; a value that is not a whole
    /// number gives "value + 1".
    /// </summary>
    public static string Increment(string value)
    {
        long number;
        return long.TryParse(value.Trim(), out number) ? (number + 1).ToString() : "(" + value.Trim() + ") + 1";
    }
}
