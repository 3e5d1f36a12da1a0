/*
 * Holds the user's custom replacements and applies them around a conversion.
 * StringReplacement.Apply turns its term into a regular expression and gets a per-character map of
 * the text. Matches that begin in a string literal or comment are then kept unless the replacement
 * includes them. FormCustomStringReplacements keeps the whole list as one XML string under a
 * single settings key. Its Apply runs the replacements of one timing in stored order, each on the
 * previous one's output: pre-conversion ones on the Java source, post-conversion ones on the
 * Python output with the Python map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Dorbevo
{
    /// <summary>
    /// One custom string replacement: a term (plain or a regular expression) and its replacement,
    /// applied to the Java code before conversion or to the Python code after it.
    /// </summary>
    public class StringReplacement
    {
        private const string PostConversionText = "Post-conversion";
        private const string PreConversionText = "Pre-conversion";

        public StringReplacement(string FindTerm, string ReplacementTerm, bool IsRegex, bool MatchCase, bool MatchWholeWord, bool IsIncludeComments, bool IsIncludeStringLiterals, bool IsActive, bool IsPreConversion)
        {
            this.FindTerm = FindTerm;
            this.ReplacementTerm = ReplacementTerm;
            this.IsRegex = IsRegex;
            this.MatchCase = MatchCase;
            this.MatchWholeWord = MatchWholeWord;
            this.IsIncludeComments = IsIncludeComments;
            this.IsIncludeStringLiterals = IsIncludeStringLiterals;
            this.IsActive = IsActive;
            this.IsPreConversion = IsPreConversion;
        }

        public string FindTerm { get; set; }
        public string ReplacementTerm { get; set; }
        public bool IsRegex { get; set; }
        public bool MatchCase { get; set; }
        public bool MatchWholeWord { get; set; }
        public bool IsIncludeComments { get; set; }
        public bool IsIncludeStringLiterals { get; set; }
        public bool IsActive { get; set; }
        public bool IsPreConversion { get; set; }

        public string Timing => IsPreConversion ? PreConversionText : PostConversionText;

        /// <summary>
        /// Replaces every match in the text; matches that begin in a comment or string literal are
        /// left alone unless the replacement includes them. Python's '#' comments count as
        /// comments in converted code.
        /// </summary>
        public string Apply(string text, bool pythonCode)
        {
            // An empty term would match at every position, so it and an inactive replacement leave
            // the text unchanged.
            if (!IsActive || FindTerm.Length == 0)
                return text;
            string pattern = IsRegex ? FindTerm : Regex.Escape(FindTerm);
            if (MatchWholeWord)
                pattern = @"\b" + pattern + @"\b";
            // Multiline lets ^ and $ in a regex term match at each line's start and end rather
            // than only at the text's ends.
            var regex = new Regex(pattern, MatchCase ? RegexOptions.Multiline : RegexOptions.Multiline | RegexOptions.IgnoreCase);
            // One byte per character of the text; the check below reads 1 as string literal and 2
            // as comment.
            byte[] map = pythonCode ? PythonCodeMap(text) : TextUtilities.CodeMap(text);
            return regex.Replace(text, match =>
            {
                // Only a match's first character decides. For the term x in print("x"), x is at
                // index 7, inside the literal, so it stays unless literals are included. Empty
                // matches skip the map, which also avoids indexing past its end.
                if (match.Length > 0 && ((map[match.Index] == 1 && !IsIncludeStringLiterals) || (map[match.Index] == 2 && !IsIncludeComments)))
                    return match.Value;
                // For a regex, Result expands group references such as $1 in the replacement; a
                // plain term's replacement is inserted as written.
                return IsRegex ? match.Result(ReplacementTerm) : ReplacementTerm;
            });
        }

        /// <summary>
        /// Like TextUtilities.CodeMap, for Python: '#' starts a comment that runs to the end of
        /// its line.
        /// </summary>
        private static byte[] PythonCodeMap(string text)
        {
            var map = new byte[text.Length];
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '"' || c == '\'')
                {
                    int start = i;
                    // Stops at the matching quote, a newline or the end; a backslash skips the
                    // next character, so in 'a\'b' the escaped quote does not close the literal.
                    for (i++; i < text.Length && text[i] != c && text[i] != '\n'; i++)
                    {
                        if (text[i] == '\\')
                            i++;
                    }
                    // Marks from the opening quote through the character where the scan stopped.
                    // Math.Min keeps an unclosed literal at the end of the text within the array.
                    for (int k = start; k <= Math.Min(i, text.Length - 1); k++)
                        map[k] = 1;
                }
                else if (c == '#')
                {
                    // Leaves i on the newline, which the outer loop's i++ then steps past, so the
                    // newline stays 0.
                    for (; i < text.Length && text[i] != '\n'; i++)
                        map[i] = 2;
                }
            }
            return map;
        }
    }

    /// <summary>
    /// The custom string replacements, in the settings store, and their use in a conversion.
    /// </summary>
    internal static class FormCustomStringReplacements
    {
        private const string Key = "custom_string_replacements";

        public static List<StringReplacement> StringReplacements
        {
            get
            {
                string stored = DorbevoSettings.GetString(Key, "");
                if (stored.Length == 0)
                    return new List<StringReplacement>();
                // The list is parsed again on each read, so changing a returned list stores
                // nothing until the setter is assigned a list.
                return XElement.Parse(stored).Elements("replacement").Select(e => new StringReplacement(
                    (string)e.Attribute("find"), (string)e.Attribute("replace"), (bool)e.Attribute("regex"), (bool)e.Attribute("matchCase"),
                    (bool)e.Attribute("wholeWord"), (bool)e.Attribute("comments"), (bool)e.Attribute("literals"), (bool)e.Attribute("active"),
                    (bool)e.Attribute("pre"))).ToList();
            }
            set
            {
                var root = new XElement("replacements", value.Select(r => new XElement("replacement",
                    new XAttribute("find", r.FindTerm), new XAttribute("replace", r.ReplacementTerm), new XAttribute("regex", r.IsRegex),
                    new XAttribute("matchCase", r.MatchCase), new XAttribute("wholeWord", r.MatchWholeWord), new XAttribute("comments", r.IsIncludeComments),
                    new XAttribute("literals", r.IsIncludeStringLiterals), new XAttribute("active", r.IsActive), new XAttribute("pre", r.IsPreConversion))));
                // SetString also writes the settings file, so the list survives a restart.
                DorbevoSettings.SetString(Key, root.ToString(SaveOptions.DisableFormatting));
            }
        }

        /// <summary>
        /// Applies the active replacements of one timing, in their order.
        /// </summary>
        public static string Apply(string code, bool preConversion)
        {
            // The list is read once here, and each replacement works on the previous one's output,
            // so order matters.
            foreach (StringReplacement replacement in StringReplacements.Where(r => r.IsPreConversion == preConversion))
                code = replacement.Apply(code, !preConversion);
            return code;
        }
    }
}
