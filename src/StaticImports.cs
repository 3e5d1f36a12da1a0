/// <summary>
/// The static imports of java.lang.Math and System that the library conversion handles itself:
/// with them, calls such as "abs(x)" or "out.println(s)" still convert.
/// </summary>
internal sealed class StaticImports
{
    public bool ImportsMath { get; private set; }
    public bool ImportsSystem { get; private set; }
    public bool ImportsSystemOut { get; private set; }
    public bool ImportsCharacter { get; private set; }

    /// <summary>
    /// Records an "import static" line that the conversion handles; false for any other.
    /// </summary>
    public bool TryAdd(string line)
    {
        string name = Ordinal.RemoveWhitespace(line).Replace("importstatic", "").TrimEnd(';');
        switch (name)
        {
            case "java.lang.Math.*":
            case "java.lang.Math":
                ImportsMath = true;
                return true;
            case "java.lang.System.*":
            case "java.lang.System":
                ImportsSystem = true;
                return true;
            case "java.lang.Character.*":
            case "java.lang.Character":
                ImportsCharacter = true;
                return true;
            case "java.lang.System.out":
                ImportsSystemOut = true;
                return true;
        }
        if (name.StartsWith("java.lang.Math."))
        {
            ImportsMath = true;
            return true;
        }
        return false;
    }
}
