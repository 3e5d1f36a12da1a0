/*
 * Exposes conversion settings as static properties that read and write through DorbevoSettings,
 * with each property bound to one private string key. The boolean options pass true as the
 * getter's fallback argument, the four code-tag strings pass an empty string, and IgnoreImports
 * passes DefaultIgnoredImports. The IgnoreImports setter normalizes its input before storing it.
 * IsIgnoredImport reads that stored list back to test a dotted name by package prefix. Nothing is
 * cached here, so every get goes back to DorbevoSettings.
 */
using System;

namespace Options {
internal static class CodeOptions
{
#region Private Member Variables

    /// <summary>
    /// Each key string is passed to DorbevoSettings as is, so changing one makes the property read
    /// a different entry, and a value set under the old key is no longer read back.
    /// </summary>
    private const string UsePrimitivesForGenericTypeArgsKey = "use_primitives_for_generic_type_args";
    private const string AssumeJavaUtilImportKey = "assume_java.util_import_for_snippets";
    private const string AssumeJavaUtilConcurrentImportKey = "assume_java.util.concurrent_import_for_snippets";
    private const string AssumeJavaUtilFunctionImportKey = "assume_java.util.function_import_for_snippets";
    private const string AssumeJavaUtilStreamImportKey = "assume_java.util.stream_import_for_snippets";

    private const string DeleteCodeTagKey = "delete_code_tag";
    private const string CommentCodeTagKey = "comment_code_tag";
    private const string ConvertAndUncommentCodeTagKey = "convert_and_uncomment_code_in_comments";
    private const string UncommentCodeWithoutConversionTagKey = "uncomment_code_in_comments_without_conversion";

    /// <summary>
    /// Semicolon-separated, the same format the IgnoreImports setter writes and IsIgnoredImport
    /// splits on; each entry acts as a package prefix.
    /// </summary>
    private const string DefaultIgnoredImports = "java;javax";
    private const string IgnoreImportsKey = "ignore_imports";
#endregion

#region Public Properties

    /// <summary>
    /// Each boolean property below follows the same pattern: get reads its key with true as the
    /// fallback argument, and set writes the value under that same key.
    /// </summary>
    public static bool UsePrimitivesForGenericTypeArgs
    {
    	get
    	{
    		return DorbevoSettings.GetBoolean(UsePrimitivesForGenericTypeArgsKey, true);
    	}

        set
        {
            DorbevoSettings.SetBoolean(UsePrimitivesForGenericTypeArgsKey, value);
        }
    }

    public static bool AssumeJavaUtilImportForSnippets
    {
    	get
    	{
    		return DorbevoSettings.GetBoolean(AssumeJavaUtilImportKey, true);
    	}

        set
        {
            DorbevoSettings.SetBoolean(AssumeJavaUtilImportKey, value);
        }
    }

    public static bool AssumeJavaUtilConcurrentImportForSnippets
    {
    	get
    	{
    		return DorbevoSettings.GetBoolean(AssumeJavaUtilConcurrentImportKey, true);
    	}

        set
        {
            DorbevoSettings.SetBoolean(AssumeJavaUtilConcurrentImportKey, value);
        }
    }

    public static bool AssumeJavaUtilFunctionImportForSnippets
    {
    	get
    	{
    		return DorbevoSettings.GetBoolean(AssumeJavaUtilFunctionImportKey, true);
    	}

        set
        {
            DorbevoSettings.SetBoolean(AssumeJavaUtilFunctionImportKey, value);
        }
    }

    public static bool AssumeJavaUtilStreamImportForSnippets
    {
    	get
    	{
    		return DorbevoSettings.GetBoolean(AssumeJavaUtilStreamImportKey, true);
    	}

        set
        {
            DorbevoSettings.SetBoolean(AssumeJavaUtilStreamImportKey, value);
        }
    }

    public static string DeleteCodeTag
    {
    	get
    	{
    		return DorbevoSettings.GetString(DeleteCodeTagKey, "");
    	}

        set
        {
            DorbevoSettings.SetString(DeleteCodeTagKey, value);
        }
    }

    public static string CommentCodeTag
    {
    	get
    	{
    		return DorbevoSettings.GetString(CommentCodeTagKey, "");
    	}

        set
        {
            DorbevoSettings.SetString(CommentCodeTagKey, value);
        }
    }

    public static string ConvertAndUncommentCodeTag
    {
    	get
    	{
    		return DorbevoSettings.GetString(ConvertAndUncommentCodeTagKey, "");
    	}

        set
        {
            DorbevoSettings.SetString(ConvertAndUncommentCodeTagKey, value);
        }
    }

    public static string UncommentCodeWithoutConversionTag
    {
    	get
    	{
    		return DorbevoSettings.GetString(UncommentCodeWithoutConversionTagKey, "");
    	}

        set
        {
            DorbevoSettings.SetString(UncommentCodeWithoutConversionTagKey, value);
        }
    }

    public static string IgnoreImports
    {
    	get
    	{
    		return DorbevoSettings.GetString(IgnoreImportsKey, DefaultIgnoredImports);
    	}

        set
        {
            // Rebuilds the list by splitting on ';', trimming each entry, skipping empty ones and
            // rejoining with ';'. For example " java ; ;javax;" splits into " java ", " ", "javax"
            // and "", collects "java;javax;", and the final TrimEnd leaves "java;javax". An empty
            // value stores an empty string, and a null value fails at the Length check.
            string result = "";
            if (value.Length > 0)
            {
                string[] imports = value.Split(';');

                for (int i = 0; i < imports.Length; i++)
                {
                string item = imports[i];
                    item = item.Trim();
                    if (item.Length == 0)
                    {
                        continue;
                    }
                    result += item;
                    result += ";"; //add it back on for all but the last one processed - will be removed below if needed
            }
            // Drops the separator added after the last kept entry; if every entry was blank,
            // result is already empty.
            result = result.TrimEnd(';');
            }

            DorbevoSettings.SetString(IgnoreImportsKey, result);
        }
    }

#endregion

#region Public Methods

    //determines if the item is part of an ignored import.  i.e. if the item is "java.util.Collections" and
    // IgnoreImports has "java.util" then this will return true
    public static bool IsIgnoredImport(string item)
    {
        // An empty stored list matches nothing, so the method returns false.
        if (IgnoreImports.Length > 0)
        {
            string[] imports = IgnoreImports.Split(';');

            foreach (string import in imports)
            {
                // Appending "." means a prefix only matches a whole package segment: "java"
                // matches "java.util.List" but the bare item "java" does not. Only a leading match
                // counts.
                if (TextUtilities.Find(item, import + ".", 0, true) == 0)
                {
                    // Returns at the first prefix that matches, so the order of entries in the
                    // list doesn't change the result.
                    return true;
                }
            }
        }

        return false;
    }

#endregion
}
}
