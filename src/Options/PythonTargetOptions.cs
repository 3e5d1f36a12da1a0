/*
 * Static properties read and write Python output options through DorbevoSettings by key,
 * re-reading on every get. Two helpers apply them to text: FormatComment adds a space after a
 * leading '#' when one is missing, and ApplyClassOptions adds an object base to a base-less class
 * header when ClassesExplicitlyInheritObject is on. AddTypeHints, ConvertToUPPERCASE and
 * MemberPrefix only derive values from the settings above.
 */
namespace Options
{
	internal static class PythonTargetOptions
	{
		private const string ClassesExplicitlyInheritObjectKey = "classes_explicitly_inherit_object";

		public static bool ClassesExplicitlyInheritObject
		{
			get    { return DorbevoSettings.GetBoolean(ClassesExplicitlyInheritObjectKey, false); }
			set    { DorbevoSettings.SetBoolean(ClassesExplicitlyInheritObjectKey, value); }
		}

		private const string UnderscoresForPrivateKey = "underscores_for_private";

		/// <summary>
		/// An integer count; MemberPrefix clamps it with Math.Max, so the default 2 gives "__" and
		/// any negative value gives an empty prefix.
		/// </summary>
		public static int UnderscoresForPrivate
		{
			get    { return DorbevoSettings.GetInteger(UnderscoresForPrivateKey, 2); }
			set    { DorbevoSettings.SetInteger(UnderscoresForPrivateKey, value); }
		}

		private const string AllCapsConstantsKey = "all_caps_constants";

		public static bool AllCapsConstants
		{
			get    { return DorbevoSettings.GetBoolean(AllCapsConstantsKey, false); }
			set    { DorbevoSettings.SetBoolean(AllCapsConstantsKey, value); }
		}

		private const string AllCapsEnumItemNamesKey = "all_caps_enum_item_names";

		public static bool AllCapsEnumItemNames
		{
			get    { return DorbevoSettings.GetBoolean(AllCapsEnumItemNamesKey, true); }
			set    { DorbevoSettings.SetBoolean(AllCapsEnumItemNamesKey, value); }
		}

		private const string IncludeTypeHintsKey = "include_type_hints";

		public static bool IncludeTypeHints
		{
			get    { return DorbevoSettings.GetBoolean(IncludeTypeHintsKey, false); }
			set    { DorbevoSettings.SetBoolean(IncludeTypeHintsKey, value); }
		}

		private const string LimitOptionalTypeHintsToOuterLevelKey = "limit_optional_type_hints_to_outer_level";

		public static bool LimitOptionalTypeHintsToOuterLevel
		{
			get    { return DorbevoSettings.GetBoolean(LimitOptionalTypeHintsToOuterLevelKey, true); }
			set    { DorbevoSettings.SetBoolean(LimitOptionalTypeHintsToOuterLevelKey, value); }
		}

		private const string UseWalrusOperatorKey = "use_walrus_operator";

		public static bool UseWalrusOperator
		{
			get    { return DorbevoSettings.GetBoolean(UseWalrusOperatorKey, false); }
			set    { DorbevoSettings.SetBoolean(UseWalrusOperatorKey, value); }
		}

		private const string ConvertSwitchToMatchCaseKey = "convert_switch_to_match_case";

		public static bool ConvertSwitchToMatchCase
		{
			get    { return DorbevoSettings.GetBoolean(ConvertSwitchToMatchCaseKey, false); }
			set    { DorbevoSettings.SetBoolean(ConvertSwitchToMatchCaseKey, value); }
		}

		/// <summary>
		/// A Python comment with one space after its '#': "#note" becomes "# note".
		/// </summary>
		public static string FormatComment(string comment)
		{
			// The leading whitespace returned by TextUtilities.GetIndentation is set aside and put
			// back unchanged in front of the result.
			string indentation = TextUtilities.GetIndentation(comment);
			string text = comment.TrimStart();
			// text[1] is read only after Length > 1, so a lone "#" passes through; "##", "#!" and
			// "# x" stay as they are, while "#x" becomes "# x". Text not starting with '#' comes
			// back trimmed and re-indented.
			if (text.StartsWith("#") && text.Length > 1 && text[1] != ' ' && text[1] != '#' && text[1] != '!')
				text = "# " + text.Substring(1);
			return indentation + text;
		}

		/// <summary>
		/// With the option on, a class without a base, "class A:", inherits object explicitly.
		/// </summary>
		public static void ApplyClassOptions(ref string line)
		{
			// Only the start is trimmed, so when code ends with ':' the last character of line is
			// that same ':', and Substring drops exactly it: "  class A:" becomes "  class
			// A(object):".
			string code = line.TrimStart();
			// The '(' test skips headers that already name a base, such as "class A(B):", and any
			// text after the colon, like a trailing comment, makes EndsWith fail so the line is
			// left alone.
			if (ClassesExplicitlyInheritObject && code.StartsWith("class ") && code.EndsWith(":") && code.IndexOf('(') < 0)
				line = line.Substring(0, line.Length - 1) + "(object):";
		}

		// The names that other engine files use for the same settings.
		public static bool AddTypeHints => IncludeTypeHints;
		/// <summary>
		/// ConvertToUPPERCASE follows AllCapsConstants only, not AllCapsEnumItemNames; AddTypeHints
		/// just returns IncludeTypeHints.
		/// </summary>
		public static bool ConvertToUPPERCASE => AllCapsConstants;

		/// <summary>
		/// The prefix of a private member's Python name: as many underscores as the option says.
		/// </summary>
		public static string MemberPrefix => new string('_', System.Math.Max(0, UnderscoresForPrivate));
	}
}
