internal static partial class ConverterCore
{
     // static fields

     private static readonly System.Collections.Generic.Dictionary<string, KeywordEntry> WordTable1;

     /// <summary>
     /// Like the table above, each of these readonly dictionaries keys a KeywordEntry by string,
     /// with at most one entry per key; readonly fixes only the reference, so entries can still be
     /// added or removed.
     /// </summary>
     private static readonly System.Collections.Generic.Dictionary<string, KeywordEntry> WordTable2;

     private static readonly System.Collections.Generic.Dictionary<string, KeywordEntry> WordTable3;

     private static readonly System.Collections.Generic.Dictionary<string, KeywordEntry> WordTable4;

     private static readonly System.Collections.Generic.Dictionary<string, KeywordEntry> WordTable5;

     private static readonly System.Collections.Generic.Dictionary<string, KeywordEntry> WordTable6;

     private static readonly System.Collections.Generic.Dictionary<string, KeywordEntry> WordTable7;

     private static readonly System.Collections.Generic.Dictionary<string, KeywordEntry> WordTable8;

     private static readonly System.Collections.Generic.Dictionary<string, KeywordEntry> WordTable9;

     /// <summary>
     /// Lists keep insertion order and, unlike the two hash sets below, can hold the same string
     /// more than once.
     /// </summary>
     private static readonly System.Collections.Generic.List<string> NameList1;
     private static readonly System.Collections.Generic.List<ConverterCore.ImportRule> ImportRules;

     private static readonly System.Collections.Generic.List<string> NameList2;

     private static readonly System.Collections.Generic.List<string> NameList3;

     private static readonly System.Collections.Generic.List<string> NameList4;

     private static readonly System.Collections.Generic.List<string> NameList5;

     private static readonly System.Collections.Generic.List<string> NameList6;
     /// <summary>
     /// The hash sets store each string once and answer membership checks without scanning, unlike
     /// the name lists.
     /// </summary>
     private static readonly System.Collections.Generic.HashSet<string> NameSet1;
     private static readonly System.Collections.Generic.HashSet<string> NameSet2;

     private static readonly System.Collections.Generic.Dictionary<string, KeywordEntry> WordTable10;

     /// <summary>
     /// Each table maps one string key to one MemberMapping; Add with an existing key throws, while
     /// indexer assignment replaces the earlier value.
     /// </summary>
     private static readonly System.Collections.Generic.Dictionary<string, MemberMapping> MemberMappings1;

     private static readonly System.Collections.Generic.Dictionary<string, MemberMapping> MemberMappings2;

     private static readonly System.Collections.Generic.Dictionary<string, MemberMapping> MemberMappings3;

     private static readonly System.Collections.Generic.Dictionary<string, MemberMapping> MemberMappings4;

     private static readonly System.Collections.Generic.Dictionary<string, KeywordEntry> WordTable11;

     /// <summary>
     /// readonly guards only the array reference; its characters can still be overwritten in place,
     /// and all code in the class shares the one array.
     /// </summary>
     private static readonly char[] SeparatorChars;
}
