using System.Collections.Generic;

/// <summary>
/// The modules that a converted file imports, and the members that its static imports bring in
/// from the types of the converted code, which are written with their class in Python.
/// </summary>
internal static class ModuleImports
{
    private static readonly HashSet<string> _modules = new HashSet<string>();
    private static readonly Dictionary<string, string> _staticMembers = new Dictionary<string, string>();

    public static void Reset()
    {
        _modules.Clear();
        _staticMembers.Clear();
    }

    /// <summary>
    /// Whether the module is imported already, or is the package being converted.
    /// </summary>
    public static bool IsImported(string moduleName)
    {
        return _modules.Contains(moduleName) || moduleName == ConversionContext.Current.PackageName;
    }

    public static void AddImport(string moduleName)
    {
        _modules.Add(moduleName);
    }

    public static void AddImport(string moduleName, out bool added)
    {
        added = _modules.Add(moduleName);
    }

    /// <summary>
    /// For a static import "a.b.Util.max" of a type of the converted code: the module of the type
    /// ("a.b"), and the member, which is written "Util.max" from then on.
    /// </summary>
    public static bool TryGetModule(string qualifiedMember, out string moduleName)
    {
        moduleName = "";
        int memberDot = qualifiedMember.LastIndexOf('.');
        if (memberDot < 0)
            return false;
        string typeName = qualifiedMember.Substring(0, memberDot);
        if (!TargetData.Instance.IsUserType(typeName))
            return false;
        int typeDot = typeName.LastIndexOf('.');
        moduleName = typeDot < 0 ? "" : typeName.Substring(0, typeDot);
        _staticMembers[qualifiedMember.Substring(memberDot + 1)] = typeName.Substring(typeDot + 1);
        return true;
    }

    /// <summary>
    /// The statically imported members used by their bare name get their class: "max(a, b)"
    /// becomes "Util.max(a, b)".
    /// </summary>
    public static void QualifyStaticImports(ref string line, bool isDeclaration)
    {
        foreach (KeyValuePair<string, string> member in _staticMembers)
        {
            int index = -1;
            while ((index = TextUtilities.IndexOfWord(line, member.Key, index + 1, true)) > -1)
            {
                if (TextUtilities.PreviousNonSpaceChar(line, index - 1) == '.')
                    continue;
                line = line.Insert(index, member.Value + ".");
                index += member.Value.Length + 1;
            }
        }
    }
}
