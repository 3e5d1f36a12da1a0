using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Where the conversion stands in the source: the package, the stack of types being declared
/// (outermost first) and the method being converted.
/// </summary>
internal sealed class ConversionContext
{
    public static ConversionContext Current { get; } = new ConversionContext();

    private sealed class TypeFrame
    {
        public string Name;
        public TypeKind Kind;
        public List<string> TypeParameters;
        public Dictionary<string, List<string>> TypeParameterBounds;
        public bool IsAbstract, IsStatic, IsAnonymous;
        public HashSet<TypeReference> BaseTypes;
        public string BaseTypeName = "", BaseTypeArguments = "", BaseTypeArgument = "";
        public List<string> Interfaces = new List<string>();
    }

    private readonly List<TypeFrame> _types = new List<TypeFrame>();

    public string PackageName { get; private set; } = "";

    /// <summary>
    /// The declaration of the method being converted, all its lines joined; "" between methods.
    /// </summary>
    public string MethodDeclaration { get; private set; } = "";

    /// <summary>
    /// Set while the instance initializer blocks of a class are being moved into its
    /// initializer method.
    /// </summary>
    public bool InInitializerBlockMode { get; set; }

    /// <summary>
    /// A qualifier that the statements of the current scope add to their unqualified calls.
    /// </summary>
    public string StatementQualifier { get; set; } = "";

    public void Reset()
    {
        _types.Clear();
        PackageName = "";
        MethodDeclaration = "";
        InInitializerBlockMode = false;
        StatementQualifier = "";
    }

    /// <summary>
    /// The Python module that the converted file becomes: the file's name without extension,
    /// "" for a snippet.
    /// </summary>
    public string ModuleName { get; set; } = "";

    public string GetModuleName()
    {
        return ModuleName;
    }

    public void SetPackage(string packageName)
    {
        PackageName = packageName;
    }

    public void SetMethodDeclaration(string declaration)
    {
        MethodDeclaration = declaration;
    }

    public void MethodEnded()
    {
        MethodDeclaration = "";
    }

    public void PushType(string name, List<string> typeParameters, Dictionary<string, List<string>> typeParameterBounds, TypeKind kind, bool isAbstract, bool isStatic, bool isAnonymous, HashSet<TypeReference> baseTypes)
    {
        _types.Add(new TypeFrame
        {
            Name = name, Kind = kind, TypeParameters = typeParameters ?? new List<string>(), TypeParameterBounds = typeParameterBounds ?? new Dictionary<string, List<string>>(),
            IsAbstract = isAbstract, IsStatic = isStatic, IsAnonymous = isAnonymous, BaseTypes = baseTypes ?? new HashSet<TypeReference>()
        });
    }

    public void PopType()
    {
        if (_types.Count > 0)
            _types.RemoveAt(_types.Count - 1);
    }

    private TypeFrame Top => _types.Count > 0 ? _types[_types.Count - 1] : null;

    /// <summary>
    /// The name of the innermost type being declared, or "".
    /// </summary>
    public string ClassName => Top?.Name ?? "";

    public TypeKind CurrentTypeKind => Top?.Kind ?? TypeKind.None;

    /// <summary>
    /// How many types are open: 0 outside any type, 1 in a top-level type.
    /// </summary>
    public int TypeDepth => _types.Count;

    /// <summary>
    /// How many types enclose the current one.
    /// </summary>
    public int NestedDepth => System.Math.Max(0, _types.Count - 1);

    /// <summary>
    /// The names of the open types joined by '.', as "Outer.Inner".
    /// </summary>
    public string TypePath => string.Join(".", _types.Select(t => t.Name));

    /// <summary>
    /// The package-qualified name of the current type.
    /// </summary>
    public string QualifiedTypeName => PackageName.Length == 0 ? TypePath : PackageName + "." + TypePath;

    /// <summary>
    /// The type that encloses the current one, or "".
    /// </summary>
    public string OuterTypeName => _types.Count > 1 ? _types[_types.Count - 2].Name : "";

    /// <summary>
    /// An inner (not static) class nested in another type holds an instance of the outer type.
    /// </summary>
    public bool NeedsOuterInstance => _types.Count > 1 && Top.Kind == TypeKind.ClassType && !Top.IsStatic && !Top.IsAnonymous && _types[_types.Count - 2].Kind != TypeKind.InterfaceType;

    public List<string> TypeParameters => Top?.TypeParameters ?? new List<string>();

    public void SetBase(string baseTypeName, string baseTypeArguments)
    {
        if (Top == null)
            return;
        Top.BaseTypeName = baseTypeName;
        Top.BaseTypeArguments = baseTypeArguments;
    }

    /// <summary>
    /// The base type's first type argument, for a base such as ArrayList&lt;Item&gt;.
    /// </summary>
    public void SetBaseTypeArgument(string baseTypeName, string typeArgument)
    {
        if (Top != null && Top.BaseTypeName == baseTypeName)
            Top.BaseTypeArgument = typeArgument;
    }

    public string BaseTypeName => Top?.BaseTypeName ?? "";
    public string BaseTypeArgument => Top?.BaseTypeArgument ?? "";

    public void SetInterfaces(List<string> interfaces)
    {
        if (Top != null)
            Top.Interfaces = new List<string>(interfaces);
    }

    /// <summary>
    /// The key under which the symbol table keeps the current type's members: its path of type
    /// names, as "Outer.Inner".
    /// </summary>
    public string CurrentTypeName => TypePath;

    public string CurrentClassName => TypePath;

    /// <summary>
    /// The keys of the enclosing types, innermost first, so that an outer reference one level
    /// up has depth 1.
    /// </summary>
    public IEnumerable<string> EnclosingTypeNames
    {
        get
        {
            for (int n = _types.Count - 1; n > 0; n--)
                yield return string.Join(".", _types.Take(n).Select(t => t.Name));
        }
    }

    /// <summary>
    /// The path of the types that enclose the outer type, with a closing dot: "A." inside A.B.C.
    /// </summary>
    public string TypePrefix => _types.Count > 2 ? string.Join(".", _types.Take(_types.Count - 2).Select(t => t.Name)) + "." : "";

    /// <summary>
    /// The qualified name of the base class, as the recorded base types give it.
    /// </summary>
    public string BaseTypeFullName
    {
        get
        {
            TypeReference baseType = Top?.BaseTypes?.FirstOrDefault(t => t.Name == BaseTypeName);
            return baseType != null ? baseType.QualifiedName : BaseTypeName;
        }
    }

    /// <summary>
    /// The scope of a member being recorded: the current type's key, with the method when one is
    /// being converted.
    /// </summary>
    public string GetCurrentScopeKey()
    {
        return MethodDeclaration.Length == 0 ? TypePath : TypePath + "." + Identifiers.IdentifierEndingAt(MethodDeclaration.Substring(0, System.Math.Max(0, MethodDeclaration.IndexOf('('))), -1);
    }
}
