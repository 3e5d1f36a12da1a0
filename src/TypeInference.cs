using System.Collections.Generic;

/// <summary>
/// What the converter can tell about types from the source it has seen.
/// </summary>
internal static partial class TypeInference
{
    /// <summary>
    /// The imports that the file being converted declares.
    /// </summary>
    public static readonly HashSet<string> Imports = new HashSet<string>();

    /// <summary>
    /// An import that Python does not need: a class of java.lang, or of the package being
    /// converted, which the converted module reaches without importing it.
    /// </summary>
    public static bool IsRedundantImport(string simpleName, string qualifiedName)
    {
        int lastDot = qualifiedName.LastIndexOf('.');
        if (lastDot < 0 || qualifiedName.Substring(lastDot + 1) != simpleName)
            return false;
        string package = qualifiedName.Substring(0, lastDot);
        return package == "java.lang" || (package.Length > 0 && package == ConversionContext.Current.PackageName);
    }
}
