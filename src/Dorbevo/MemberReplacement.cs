using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dorbevo
{
    /// <summary>
    /// One member replacement of a type: the original member (instance or static, method, field
    /// or constructor, with its argument count) and what replaces it.
    /// </summary>
    internal class MemberReplacement
    {
        public MemberReplacement(string originalName, bool originalIsInstance, bool originalIsMethod, bool originalIsConstructor, int expectedArgumentCount,
            string replacementName, bool replacementIsInstance, bool replacementIsMethod, bool replacementIsConstructor, string replacementClass,
            int argumentBecomingInstance, bool includeCommentedOutCall, string newArgumentOrdering)
        {
            OriginalName = originalName;
            OriginalIsInstance = originalIsInstance;
            OriginalIsMethod = originalIsMethod;
            OriginalIsConstructor = originalIsConstructor;
            ExpectedArgumentCount = expectedArgumentCount;
            ReplacementName = replacementName;
            ReplacementIsInstance = replacementIsInstance;
            ReplacementIsMethod = replacementIsMethod;
            ReplacementIsConstructor = replacementIsConstructor;
            ReplacementClass = replacementClass;
            ArgumentBecomingInstance = argumentBecomingInstance;
            IncludeCommentedOutCall = includeCommentedOutCall;
            NewArgumentOrdering = newArgumentOrdering;
        }

        public string OriginalName { get; }
        public bool OriginalIsInstance { get; }
        public bool OriginalIsMethod { get; }
        public bool OriginalIsConstructor { get; }
        public int ExpectedArgumentCount { get; }
        public string ReplacementName { get; }
        public bool ReplacementIsInstance { get; }
        public bool ReplacementIsMethod { get; }
        public bool ReplacementIsConstructor { get; }
        public string ReplacementClass { get; }
        public int ArgumentBecomingInstance { get; }
        public bool IncludeCommentedOutCall { get; }
        public string NewArgumentOrdering { get; }

        /// <summary>
        /// How the list dialog shows the entry.
        /// </summary>
        public override string ToString()
        {
            string original = OriginalIsConstructor ? "constructor" : OriginalName + (OriginalIsMethod ? "(" + ExpectedArgumentCount + " args)" : "");
            string replacement = ReplacementIsConstructor ? "new " + ReplacementClass : (ReplacementIsInstance ? "" : ReplacementClass + ".") + ReplacementName;
            return original + "  ->  " + replacement;
        }
    }

    internal static class MemberReplacementLookup
    {
        /// <summary>
        /// Whether the class already has a replacement for the same member: same name (or both
        /// constructors), kind and, for methods and constructors, argument count.
        /// </summary>
        public static bool ReplacementExists(Dictionary<string, List<MemberReplacement>> replacements, string className, string name, bool isInstance, bool isMethod, bool isConstructor, int argumentCount)
        {
            if (!replacements.TryGetValue(className, out List<MemberReplacement> members))
                return false;
            return members.Any(m => m.OriginalIsConstructor == isConstructor
                && (isConstructor || (m.OriginalName == name && m.OriginalIsInstance == isInstance && m.OriginalIsMethod == isMethod))
                && (!(isMethod || isConstructor) || m.ExpectedArgumentCount == argumentCount));
        }
    }

    /// <summary>
    /// The type replacements (original type, replacement type or "" to keep the name) and the
    /// member replacements of each original type, in the settings store.
    /// </summary>
    internal static class TypeAndMemberReplacements
    {
        private const string Key = "type_and_member_replacements";

        public static void Load(out Dictionary<string, string> types, out Dictionary<string, List<MemberReplacement>> members)
        {
            types = new Dictionary<string, string>();
            members = new Dictionary<string, List<MemberReplacement>>();
            string stored = DorbevoSettings.GetString(Key, "");
            if (stored.Length == 0)
                return;
            foreach (XElement type in XElement.Parse(stored).Elements("type"))
            {
                string original = (string)type.Attribute("original");
                types[original] = (string)type.Attribute("replacement");
                members[original] = type.Elements("member").Select(m => new MemberReplacement(
                    (string)m.Attribute("name"), (bool)m.Attribute("instance"), (bool)m.Attribute("method"), (bool)m.Attribute("constructor"), (int)m.Attribute("args"),
                    (string)m.Attribute("newName"), (bool)m.Attribute("newInstance"), (bool)m.Attribute("newMethod"), (bool)m.Attribute("newConstructor"),
                    (string)m.Attribute("newClass"), (int)m.Attribute("instanceArg"), (bool)m.Attribute("commentedOut"), (string)m.Attribute("ordering"))).ToList();
            }
        }

        public static void Save(Dictionary<string, string> types, Dictionary<string, List<MemberReplacement>> members)
        {
            var root = new XElement("replacements", types.Select(t => new XElement("type",
                new XAttribute("original", t.Key), new XAttribute("replacement", t.Value),
                (members.TryGetValue(t.Key, out List<MemberReplacement> list) ? list : new List<MemberReplacement>()).Select(m => new XElement("member",
                    new XAttribute("name", m.OriginalName), new XAttribute("instance", m.OriginalIsInstance), new XAttribute("method", m.OriginalIsMethod),
                    new XAttribute("constructor", m.OriginalIsConstructor), new XAttribute("args", m.ExpectedArgumentCount), new XAttribute("newName", m.ReplacementName),
                    new XAttribute("newInstance", m.ReplacementIsInstance), new XAttribute("newMethod", m.ReplacementIsMethod),
                    new XAttribute("newConstructor", m.ReplacementIsConstructor), new XAttribute("newClass", m.ReplacementClass),
                    new XAttribute("instanceArg", m.ArgumentBecomingInstance), new XAttribute("commentedOut", m.IncludeCommentedOutCall),
                    new XAttribute("ordering", m.NewArgumentOrdering))))));
            DorbevoSettings.SetString(Key, root.ToString(SaveOptions.DisableFormatting));
        }
    }

    /// <summary>
    /// Checks and normalises the type names of the type replacement dialog.
    /// </summary>
    internal static class Dorbevo_Software_Solutions_Utility
    {
        public static void RemoveDoubleSpaces(ref string first, ref string second)
        {
            while (first.Contains("  "))
                first = first.Replace("  ", " ");
            while (second.Contains("  "))
                second = second.Replace("  ", " ");
        }

        /// <summary>
        /// True when the '?' at wildcardIndex is misplaced: it must stand alone as one argument of
        /// a generic type specifier, as in Map&lt;?,String&gt;.
        /// </summary>
        public static bool IsWildcardGeneric(string type, int wildcardIndex)
        {
            for (int i = wildcardIndex; i > -1 && i < type.Length; i = type.IndexOf('?', i + 1))
            {
                if (!Brackets.IsInside(type, i, BracketType.Angle))
                    return true;
                char before = TextUtilities.PreviousNonSpaceChar(type, i - 1), after = TextUtilities.NextNonSpaceChar(type, i + 1);
                if ((before != '<' && before != ',') || (after != '>' && after != ','))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Splits "Map&lt;K,V&gt;" into "Map", "K,V" and its arguments; a type without type
        /// arguments leaves the arguments null.
        /// </summary>
        public static void ParseGenericAndReplacementTypes(string type, ref string genericType, ref string genericArguments, ref string[] arguments)
        {
            int open = type.IndexOf('<');
            if (open < 0)
            {
                genericType = type.Trim();
                return;
            }
            genericType = type.Substring(0, open).Trim();
            genericArguments = Brackets.TextBetween(type, open);
            arguments = TextUtilities.SplitOutsideBrackets(genericArguments, ',', true);
        }
    }
}
