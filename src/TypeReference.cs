using System;

/// <summary>
/// A reference to a type as the source writes it: its name (and package-qualified name when
/// known), its type arguments and any array suffix such as "[]".
/// </summary>
internal sealed class TypeReference : IEquatable<TypeReference>
{
    public TypeReference(string name, string typeArguments) : this(name, typeArguments, "")
    {
    }

    public TypeReference(string name, string typeArguments, string arraySuffix)
    {
        QualifiedName = name;
        Name = name;
        DisplayName = name;
        TypeArguments = typeArguments ?? "";
        ArraySuffix = arraySuffix ?? "";
    }

    public TypeReference(string qualifiedName, string name, string displayName, string typeArguments)
    {
        QualifiedName = qualifiedName;
        Name = name;
        DisplayName = displayName;
        TypeArguments = typeArguments ?? "";
        ArraySuffix = "";
    }

    public string QualifiedName { get; }
    public string Name { get; }
    public string DisplayName { get; }
    public string TypeArguments { get; }
    public string ArraySuffix { get; }

    // The names that the type conversions use.
    public string Type => QualifiedName;
    public int GenericCount => TypeArguments.Length == 0 ? 0 : GenericHelper.CountArguments(TypeArguments);

    public bool Equals(TypeReference other)
    {
        return other != null && other.QualifiedName == QualifiedName && other.TypeArguments == TypeArguments && other.ArraySuffix == ArraySuffix;
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as TypeReference);
    }

    public override int GetHashCode()
    {
        return (QualifiedName + TypeArguments + ArraySuffix).GetHashCode();
    }

    public override string ToString()
    {
        return Name + TypeArguments + ArraySuffix;
    }
}
