/*
 * Declares the shared static state of ConverterCore: string-keyed tables of KeywordEntry or
 * MemberMapping values, string lists, a list of ImportRule entries, two string sets and a
 * character array. Every field is static readonly, so each reference is fixed once the type is
 * initialized, and all callers in the process share the same collections.
 */
using System.Collections.Generic;
using System.Windows.Forms;

internal static partial class ConverterCore
{
    /// <summary>
    /// Readonly only stops the field from being reassigned; entries can still be added to or
    /// removed from the dictionary.
    /// </summary>
    private static readonly Dictionary<string, KeywordEntry> lookupTable1;
    private static readonly Dictionary<string, KeywordEntry> lookupTable2;
    private static readonly Dictionary<string, KeywordEntry> lookupTable3;
    private static readonly Dictionary<string, KeywordEntry> lookupTable4;
    private static readonly Dictionary<string, KeywordEntry> lookupTable5;
    private static readonly Dictionary<string, KeywordEntry> lookupTable6;
    private static readonly Dictionary<string, KeywordEntry> lookupTable7;
    private static readonly Dictionary<string, KeywordEntry> lookupTable8;
    private static readonly Dictionary<string, KeywordEntry> lookupTable9;
    private static readonly List<string> wordList1;
    /// <summary>
    /// Unlike the dictionaries and sets, a List keeps its entries in insertion order and allows
    /// duplicates.
    /// </summary>
    private static readonly List<ConverterCore.ImportRule> entryList;
    private static readonly List<string> wordList2;
    private static readonly List<string> wordList3;
    private static readonly List<string> wordList4;
    private static readonly List<string> wordList5;
    private static readonly List<string> wordList6;
    /// <summary>
    /// A HashSet holds each string at most once, and checking whether it contains a string does not
    /// require scanning its entries.
    /// </summary>
    private static readonly HashSet<string> wordSet1;
    private static readonly HashSet<string> wordSet2;
    private static readonly Dictionary<string, KeywordEntry> lookupTable10;
    private static readonly Dictionary<string, MemberMapping> secondaryTable1;
    private static readonly Dictionary<string, MemberMapping> secondaryTable2;
    private static readonly Dictionary<string, MemberMapping> secondaryTable3;
    private static readonly Dictionary<string, MemberMapping> secondaryTable4;
    private static readonly Dictionary<string, KeywordEntry> lookupTable11;
    /// <summary>
    /// The elements of this array can still be overwritten even though the field is readonly.
    /// </summary>
    private static readonly char[] separatorChars;
}
