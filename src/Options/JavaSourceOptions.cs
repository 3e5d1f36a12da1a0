/*
 * Static properties that read and write named options through DorbevoSettings, each under a
 * private constant key, with no caching, so every get goes back to DorbevoSettings. The five
 * boolean getters pass true as the default, the four tag strings pass an empty string, and the
 * ignore list passes "java;javax". The ignore list is normalized when it is set and is then
 * searched by IsIgnoredImport. The two aliases at the end only re-read existing keys.
 */
namespace Options
{
	internal static class JavaSourceOptions
	{
		private const string UsePrimitivesForGenericTypeArgsKey = "use_primitives_for_generic_type_args";

		public static bool UsePrimitivesForGenericTypeArgs
		{
			get    { return DorbevoSettings.GetBoolean(UsePrimitivesForGenericTypeArgsKey, true); }
			set    { DorbevoSettings.SetBoolean(UsePrimitivesForGenericTypeArgsKey, value); }
		}

		private const string AssumeJavaUtilImportKey = "assume_java.util_import_for_snippets";

		public static bool AssumeJavaUtilImport
		{
			get    { return DorbevoSettings.GetBoolean(AssumeJavaUtilImportKey, true); }
			set    { DorbevoSettings.SetBoolean(AssumeJavaUtilImportKey, value); }
		}

		private const string AssumeJavaUtilConcurrentImportKey = "assume_java.util.concurrent_import_for_snippets";

		public static bool AssumeJavaUtilConcurrentImport
		{
			get    { return DorbevoSettings.GetBoolean(AssumeJavaUtilConcurrentImportKey, true); }
			set    { DorbevoSettings.SetBoolean(AssumeJavaUtilConcurrentImportKey, value); }
		}

		private const string AssumeJavaUtilFunctionImportKey = "assume_java.util.function_import_for_snippets";

		public static bool AssumeJavaUtilFunctionImport
		{
			get    { return DorbevoSettings.GetBoolean(AssumeJavaUtilFunctionImportKey, true); }
			set    { DorbevoSettings.SetBoolean(AssumeJavaUtilFunctionImportKey, value); }
		}

		private const string AssumeJavaUtilStreamImportKey = "assume_java.util.stream_import_for_snippets";

		public static bool AssumeJavaUtilStreamImport
		{
			get    { return DorbevoSettings.GetBoolean(AssumeJavaUtilStreamImportKey, true); }
			set    { DorbevoSettings.SetBoolean(AssumeJavaUtilStreamImportKey, value); }
		}

		private const string DeleteCodeTagKey = "delete_code_tag";

		public static string DeleteCodeTag
		{
			get    { return DorbevoSettings.GetString(DeleteCodeTagKey, ""); }
			set    { DorbevoSettings.SetString(DeleteCodeTagKey, value); }
		}

		private const string CommentCodeTagKey = "comment_code_tag";

		public static string CommentCodeTag
		{
			get    { return DorbevoSettings.GetString(CommentCodeTagKey, ""); }
			set    { DorbevoSettings.SetString(CommentCodeTagKey, value); }
		}

		private const string ConvertAndUncommentCodeInCommentsKey = "convert_and_uncomment_code_in_comments";

		public static string ConvertAndUncommentCodeInComments
		{
			get    { return DorbevoSettings.GetString(ConvertAndUncommentCodeInCommentsKey, ""); }
			set    { DorbevoSettings.SetString(ConvertAndUncommentCodeInCommentsKey, value); }
		}

		private const string UncommentCodeInCommentsWithoutConversionKey = "uncomment_code_in_comments_without_conversion";

		public static string UncommentCodeInCommentsWithoutConversion
		{
			get    { return DorbevoSettings.GetString(UncommentCodeInCommentsWithoutConversionKey, ""); }
			set    { DorbevoSettings.SetString(UncommentCodeInCommentsWithoutConversionKey, value); }
		}

		/// <summary>
		/// Semicolon-separated entries; each is matched with a dot appended, so "java" is searched
		/// for as "java.".
		/// </summary>
		private const string DefaultIgnoredImports = "java;javax";

		private const string IgnoreImportsKey = "ignore_imports";

		public static string IgnoreImports
		{
			get    { return DorbevoSettings.GetString(IgnoreImportsKey, DefaultIgnoredImports); }
			// Normalizes before storing: entries are trimmed and empty ones dropped, e.g. " java ;
			// ;javax; " splits into four pieces, keeps "java" and "javax", builds "java;javax;"
			// and the TrimEnd leaves "java;javax". value must be non-null, since its Length is
			// read first.
			set    {
									string tempImports = "";

									// An empty value skips the loop and stores an empty list,
									// which makes IsIgnoredImport return false for every name.
									if (value.Length > 0)
									{
										string[] imports = value.Split(';');

										for (int i = 0; i < imports.Length; ++i)
										{
											imports[i] = imports[i].Trim();

											if (imports[i].Length > 0)
											{
												tempImports += imports[i];
												// The separator is added whenever later pieces
												// exist, even if they all turn out empty, so a
												// trailing ';' can remain until the TrimEnd below.
												if (i < imports.Length - 1)
													tempImports += ";";
											}
										}

										tempImports = tempImports.TrimEnd(';');
									}

									DorbevoSettings.SetString(IgnoreImportsKey, tempImports);
								}
		}

		/// <summary>
		/// Returns true at the first entry for which TextUtilities.IndexOfWord gives a non-negative
		/// index for that entry plus "." in importName, searching from 0 with the last argument
		/// true; an empty stored list returns false without searching.
		/// </summary>
		public static bool IsIgnoredImport(string importName)
		{
			if (IgnoreImports.Length > 0)
			{
				string[] imports = IgnoreImports.Split(';');
				
				for (int i = 0; i < imports.Length; ++i)
					if (TextUtilities.IndexOfWord(importName, imports[i] + ".", 0, true) > -1)
						return true;
			}

			return false;
		}

		// The names that the comment conversion uses for the two section tags.
		public static string CommentSectionTag => CommentCodeTag;
		/// <summary>
		/// Both aliases read the same keys as CommentCodeTag and DeleteCodeTag, so values set
		/// through those properties are what these return; neither alias has a setter.
		/// </summary>
		public static string RemoveSectionTag => DeleteCodeTag;
	}
}
