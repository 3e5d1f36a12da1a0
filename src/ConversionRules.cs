/*
 * Holds fixed lookup tables for a converter that rewrites Java- and C#-style declarations into
 * Python-flavoured text, with outputs such as "def ", "class ", a dataclass decorator, property
 * accessor names and a sleep call. Modifier dictionaries map a keyword to a KeywordEntry carrying
 * its replacement text, and MemberMapping dictionaries map accessor, attribute, monitor and
 * decorator names to four strings. Parallel List and HashSet tables classify type names as
 * primitive, container, collection or dictionary. All fields are static and built once during type
 * initialization, so any initializer that throws leaves the whole class unusable. ConversionFlag
 * is the one mutable value, shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Microsoft.VisualBasic;

internal static partial class ConversionRules
{
	/// <summary>
	/// Adding a second identical key to any dictionary initializer here throws ArgumentException
	/// during type initialization, not at the point of use.
	/// </summary>
	private static readonly Dictionary<string, KeywordEntry> ClassPartialModifiers =
	new Dictionary<string, KeywordEntry>()
	{
		{"partial", new KeywordEntry(" ", Copyright_LorriVik_g1479)}
	};
	/// <summary>
	/// Same content as ClassPartialModifiers, so "partial" on an interface becomes a single space
	/// just as it does on a class.
	/// </summary>
	private static readonly Dictionary<string, KeywordEntry> InterfacePartialModifiers =
	new Dictionary<string, KeywordEntry>()
	{
		{"partial", new KeywordEntry(" ", Copyright_LorriVik_g1479)}
	};
	private static readonly Dictionary<string, KeywordEntry> FinalModifiers =
	new Dictionary<string, KeywordEntry>()
	{
		{"final", new KeywordEntry(" ", Copyright_LorriVik_g1479)}
	};
	private static readonly Dictionary<string, KeywordEntry> FinalSynchronizedModifiers =
	new Dictionary<string, KeywordEntry>()
	{
		{"final", new KeywordEntry(" ", Copyright_LorriVik_g1479)},
		{"synchronized", new KeywordEntry(" ", Copyright_LorriVik_g1479)}
	};
	/// <summary>
	/// Maps "nonfinal" and "final" to the same single space, so both spellings produce identical
	/// output.
	/// </summary>
	private static readonly Dictionary<string, KeywordEntry> FinalityModifiers =
	new Dictionary<string, KeywordEntry>()
	{
		{"nonfinal", new KeywordEntry(" ", Copyright_LorriVik_g1479)},
		{"final", new KeywordEntry(" ", Copyright_LorriVik_g1479)}
	};
	private static readonly Dictionary<string, KeywordEntry> MethodModifiers =
	new Dictionary<string, KeywordEntry>()
	{
		{"final", new KeywordEntry(" ", Copyright_LorriVik_g1479)},
		{"native", new KeywordEntry(" ", Copyright_LorriVik_g1479)},
		{"synchronized", new KeywordEntry(" ", Copyright_LorriVik_g1479)}
	};
	/// <summary>
	/// Access and static modifiers all map to "def ", so the first of these met on a method can
	/// stand for the Python function keyword.
	/// </summary>
	private static readonly Dictionary<string, KeywordEntry> MethodDefinitionModifiers =
	new Dictionary<string, KeywordEntry>()
	{
		{"public", new KeywordEntry("def ", Copyright_LorriVik_g1479)},
		{"protected", new KeywordEntry("def ", Copyright_LorriVik_g1479)},
		{"private", new KeywordEntry("def ", Copyright_LorriVik_g1479)},
		{"static", new KeywordEntry("def ", Copyright_LorriVik_g1479)}
	};
	/// <summary>
	/// Differs from FinalityModifiers only for "final", which yields "#" instead of a space; for
	/// example "final" on a constant becomes a "#" prefix while "nonfinal" becomes a blank.
	/// </summary>
	private static readonly Dictionary<string, KeywordEntry> ConstantFinalityModifiers =
	new Dictionary<string, KeywordEntry>()
	{
		{"nonfinal", new KeywordEntry(" ", Copyright_LorriVik_g1479)},
		{"final", new KeywordEntry("#", Copyright_LorriVik_g1479)}
	};
	private static readonly List<string> AccessModifiers =
	new List<string>()
	{
		"public",
		"protected",
		"private"
	};
	private static readonly List<ConversionRules.KeywordReplacement> KeywordReplacements =
	new List<ConversionRules.KeywordReplacement>()
	{
		new ConversionRules.KeywordReplacement("@interface", "r'''@dataclasses.dataclass'''", Copyright_LorriVik_g1479, new Dictionary<string, string>() {{"@interface", "```@dataclasses.dataclass```"}}),
		new ConversionRules.KeywordReplacement("transient", "", Copyright_LorriVik_g1479),
		new ConversionRules.KeywordReplacement("volatile", "", Copyright_LorriVik_g1479)
	};
	/// <summary>
	/// Contains PrimitiveTypeNames followed by ContainerTypeNames in the same order; a new type
	/// added to either of those lists must also be added here to stay consistent.
	/// </summary>
	private static readonly List<string> KnownTypeNames =
	new List<string>()
	{
		"void",
		"string",
		"char",
		"boolean",
		"short",
		"int",
		"long",
		"float",
		"double",
		"decimal",
		"sbyte",
		"byte",
		"ushort",
		"uint",
		"ulong",
		"object",
		"IList",
		"IDictionary",
		"HashSet",
		"List",
		"Dictionary",
		"SortedList",
		"SortedDictionary",
		"SortedSet",
		"Stack",
		"Queue",
		"System.Collections.IList",
		"System.Collections.IDictionary",
		"System.Collections.Hashtable",
		"ArrayList",
		"Hashtable",
		"System.Collections.Generic.IList",
		"System.Collections.Generic.IDictionary",
		"System.Collections.Generic.HashSet",
		"System.Collections.Generic.List",
		"System.Collections.Generic.Dictionary",
		"System.Collections.Generic.SortedList",
		"System.Collections.Generic.SortedDictionary",
		"System.Collections.Generic.SortedSet",
		"System.Collections.Generic.Stack",
		"System.Collections.Generic.Queue"
	};
	/// <summary>
	/// SortedList, SortedDictionary and Hashtable appear here and in DictionaryTypeNames, so a
	/// lookup against both lists matches either one for these names.
	/// </summary>
	private static readonly List<string> CollectionTypeNames =
	new List<string>()
	{
		"List",
		"HashSet",
		"SortedList",
		"SortedDictionary",
		"SortedSet",
		"Stack",
		"Queue",
		"ArrayList",
		"Hashtable",
		"System.Collections.Generic.List",
		"System.Collections.Generic.HashSet",
		"System.Collections.Generic.SortedList",
		"System.Collections.Generic.SortedDictionary",
		"System.Collections.Generic.SortedSet",
		"System.Collections.Generic.Stack",
		"System.Collections.Generic.Queue"
	};
	private static readonly List<string> DictionaryTypeNames =
	new List<string>()
	{
		"Dictionary",
		"SortedDictionary",
		"SortedList",
		"Hashtable",
		"System.Collections.Generic.Dictionary",
		"System.Collections.Generic.SortedDictionary",
		"System.Collections.Generic.SortedList",
		"System.Collections.Hashtable"
	};
	private static readonly List<string> BlockKeywords =
	new List<string>()
	{
		"new",
		"delegate",
		"do",
		"else",
		"package",
		"try",
		"assert",
		"enum"
	};
	private static readonly List<string> AnonymousKeywords =
	new List<string>()
	{
		"new",
		"delegate"
	};
	/// <summary>
	/// Unlike PrimitiveTypeNames and KnownTypeNames, this set has no "string" or "decimal", so
	/// those two are known types but not members of this set.
	/// </summary>
	private static readonly HashSet<string> PrimitiveTypeSet =
	new HashSet<string>()
	{
		"void",
		"char",
		"boolean",
		"short",
		"int",
		"long",
		"float",
		"double",
		"sbyte",
		"byte",
		"ushort",
		"uint",
		"ulong"
	};
	/// <summary>
	/// Hash-based twin of ContainerTypeNames, giving constant-time membership tests; a repeated
	/// entry in a HashSet initializer is silently dropped rather than throwing.
	/// </summary>
	private static readonly HashSet<string> ContainerTypeSet =
	new HashSet<string>()
	{
		"IList",
		"IDictionary",
		"HashSet",
		"List",
		"Dictionary",
		"SortedList",
		"SortedDictionary",
		"SortedSet",
		"Stack",
		"Queue",
		"System.Collections.IList",
		"System.Collections.IDictionary",
		"System.Collections.Hashtable",
		"ArrayList",
		"Hashtable",
		"System.Collections.Generic.IList",
		"System.Collections.Generic.IDictionary",
		"System.Collections.Generic.HashSet",
		"System.Collections.Generic.List",
		"System.Collections.Generic.Dictionary",
		"System.Collections.Generic.SortedList",
		"System.Collections.Generic.SortedDictionary",
		"System.Collections.Generic.SortedSet",
		"System.Collections.Generic.Stack",
		"System.Collections.Generic.Queue"
	};
	/// <summary>
	/// Same members as CollectionTypeNames; the two must be edited together or list and set checks
	/// will disagree.
	/// </summary>
	private static readonly HashSet<string> CollectionTypeSet =
	new HashSet<string>()
	{
		"List",
		"HashSet",
		"SortedList",
		"SortedDictionary",
		"SortedSet",
		"Stack",
		"Queue",
		"ArrayList",
		"Hashtable",
		"System.Collections.Generic.List",
		"System.Collections.Generic.HashSet",
		"System.Collections.Generic.SortedList",
		"System.Collections.Generic.SortedDictionary",
		"System.Collections.Generic.SortedSet",
		"System.Collections.Generic.Stack",
		"System.Collections.Generic.Queue"
	};
	private static readonly HashSet<string> DictionaryTypeSet =
	new HashSet<string>()
	{
		"Dictionary",
		"SortedDictionary",
		"SortedList",
		"Hashtable",
		"System.Collections.Generic.Dictionary",
		"System.Collections.Generic.SortedDictionary",
		"System.Collections.Generic.SortedList",
		"System.Collections.Hashtable"
	};
	private static readonly HashSet<string> DeclarationModifierSet =
	new HashSet<string>()
	{
		"static",
		"partial",
		"readonly",
		"public",
		"protected",
		"private"
	};
	/// <summary>
	/// DeclarationModifierSet plus "nonfinal" and "final".
	/// </summary>
	private static readonly HashSet<string> AllDeclarationModifierSet =
	new HashSet<string>()
	{
		"nonfinal",
		"final",
		"static",
		"partial",
		"readonly",
		"public",
		"protected",
		"private"
	};
	/// <summary>
	/// Maps "namespace" to "class ", and its entry carries a different second constant from the
	/// modifier tables above.
	/// </summary>
	private static readonly Dictionary<string, KeywordEntry> NamespaceReplacements =
	new Dictionary<string, KeywordEntry>()
	{
		{"namespace", new KeywordEntry("class ", Copyright_LorriVik_g1481)}
	};
	/// <summary>
	/// The getter and setter share the "property" wrapper and the "value;;;" text; only the getter
	/// adds " = None" as its last value.
	/// </summary>
	private static readonly Dictionary<string, MemberMapping> PropertyAccessorReplacements =
	new Dictionary<string, MemberMapping>()
	{
		{"get", new MemberMapping("property", "fget", "value;;;", " = None")},
		{"set", new MemberMapping("property", "fset", "value;;;", "")}
	};
	/// <summary>
	/// The key includes the square brackets, so text must be matched in "[Obsolete]" form; all four
	/// mapped strings are empty.
	/// </summary>
	private static readonly Dictionary<string, MemberMapping> AttributeReplacements =
	new Dictionary<string, MemberMapping>()
	{
		{"[Obsolete]", new MemberMapping("", "", "", "")}
	};
	/// <summary>
	/// "wait" maps to a sleep call plus a note that the timeout is in milliseconds and that late
	/// wake-ups are not handled; "notifyAll" maps to empty strings.
	/// </summary>
	private static readonly Dictionary<string, MemberMapping> MonitorMethodReplacements =
	new Dictionary<string, MemberMapping>()
	{
		{"wait", new MemberMapping("", "", "time.sleep(timeout)", " very simple: timeout in millisecond, don't manage if WaitOne do late of few milliseconds (time.perf_counter())")},
		{"notifyAll", new MemberMapping("", "", "", "")}
	};
	/// <summary>
	/// Both bare and "@"-prefixed decorator names are keys, so a lookup matches with or without the
	/// at sign.
	/// </summary>
	private static readonly Dictionary<string, MemberMapping> DecoratorReplacements =
	new Dictionary<string, MemberMapping>()
	{
		{"staticmethod", new MemberMapping("", "", "", "")},
		{"classmethod", new MemberMapping("", "", "", "")},
		{"@staticmethod", new MemberMapping("", "", "", "")},
		{"@classmethod", new MemberMapping("", "", "", "")}
	};
	/// <summary>
	/// Not readonly, starts as false, and shared by all code in this partial class across the
	/// process; nothing here sets it.
	/// </summary>
	private static bool ConversionFlag;
	/// <summary>
	/// All five keys map to "class", including the access modifiers and "static", with a third
	/// constant distinct from the earlier tables.
	/// </summary>
	private static readonly Dictionary<string, KeywordEntry> TypeDeclarationReplacements =
	new Dictionary<string, KeywordEntry>()
	{
		{"@interface", new KeywordEntry("class", Copyright_LorriVik_g1497)},
		{"public", new KeywordEntry("class", Copyright_LorriVik_g1497)},
		{"protected", new KeywordEntry("class", Copyright_LorriVik_g1497)},
		{"private", new KeywordEntry("class", Copyright_LorriVik_g1497)},
		{"static", new KeywordEntry("class", Copyright_LorriVik_g1497)}
	};
	private static readonly List<string> FieldOnlyModifiers =
	new List<string>()
	{
		"transient",
		"volatile"
	};
	private static readonly List<string> FinalityModifierNames =
	new List<string>()
	{
		"final",
		"native",
		"nonfinal"
	};
	/// <summary>
	/// Union of FieldOnlyModifiers and FinalityModifierNames, so an edit to either list should be
	/// mirrored here.
	/// </summary>
	private static readonly List<string> IgnoredModifierNames =
	new List<string>()
	{
		"final",
		"native",
		"nonfinal",
		"transient",
		"volatile"
	};
	/// <summary>
	/// Mixes plain keywords, the "*" symbol and a value from ArrayUtil.WString, which is computed
	/// during type initialization.
	/// </summary>
	private static readonly List<string> VariableDeclarationPrefixes =
	new List<string>()
	{
		"static",
		"var",
		"*",
		ArrayUtil.WString("_g3540")
	};
	private static readonly List<string> PackageKeywords =
	new List<string>()
	{
		"package"
	};
	private static readonly List<string> PrimitiveTypeNames =
	new List<string>()
	{
		"void",
		"string",
		"char",
		"boolean",
		"short",
		"int",
		"long",
		"float",
		"double",
		"decimal",
		"sbyte",
		"byte",
		"ushort",
		"uint",
		"ulong"
	};
	private static readonly List<string> ContainerTypeNames =
	new List<string>()
	{
		"IList",
		"IDictionary",
		"HashSet",
		"List",
		"Dictionary",
		"SortedList",
		"SortedDictionary",
		"SortedSet",
		"Stack",
		"Queue",
		"System.Collections.IList",
		"System.Collections.IDictionary",
		"System.Collections.Hashtable",
		"ArrayList",
		"Hashtable",
		"System.Collections.Generic.IList",
		"System.Collections.Generic.IDictionary",
		"System.Collections.Generic.HashSet",
		"System.Collections.Generic.List",
		"System.Collections.Generic.Dictionary",
		"System.Collections.Generic.SortedList",
		"System.Collections.Generic.SortedDictionary",
		"System.Collections.Generic.SortedSet",
		"System.Collections.Generic.Stack",
		"System.Collections.Generic.Queue"
	};
	/// <summary>
	/// Same members as CollectionTypeNames with HashSet and List in swapped order, which matters
	/// only to code that relies on list position.
	/// </summary>
	private static readonly List<string> CollectionTypeNameList =
	new List<string>()
	{
		"HashSet",
		"List",
		"SortedList",
		"SortedDictionary",
		"SortedSet",
		"Stack",
		"Queue",
		"ArrayList",
		"Hashtable",
		"System.Collections.Generic.HashSet",
		"System.Collections.Generic.List",
		"System.Collections.Generic.SortedList",
		"System.Collections.Generic.SortedDictionary",
		"System.Collections.Generic.SortedSet",
		"System.Collections.Generic.Stack",
		"System.Collections.Generic.Queue"
	};
	private static readonly List<string> DictionaryTypeNameList =
	new List<string>()
	{
		"Dictionary",
		"SortedDictionary",
		"SortedList",
		"Hashtable",
		"System.Collections.Generic.Dictionary",
		"System.Collections.Generic.SortedDictionary",
		"System.Collections.Generic.SortedList",
		"System.Collections.Hashtable"
	};
	/// <summary>
	/// Two entries come from ArrayUtil.WString calls, which run when the class is first used, as in
	/// the lists above.
	/// </summary>
	private static readonly List<string> TypeDeclarationKeywords =
	new List<string>()
	{
		"namespace",
		"class",
		ArrayUtil.WString("_g3541"),
		"struct",
		ArrayUtil.WString("_g3542")
	};
	private static readonly List<string> VariableModifierKeywords =
	new List<string>()
	{
		"var",
		ArrayUtil.WString("_g3543"),
		"readonly",
		"final",
		ArrayUtil.WString("_g3544"),
		"protected",
		"private"
	};
	/// <summary>
	/// Holds literal parentheses, one character built by nested ArrayUtil calls and one shared
	/// constant; the nested call runs once, in field order, during type initialization.
	/// </summary>
	private static readonly char[] ParameterDelimiters = {'(', ')', ArrayUtil.WChar(ArrayUtil.WStringComparable("_g3547", ArrayUtil.WString("_g3545"), Copyright_LorriVik_g1542)), Copyright_LorriVik_g1415};
}
