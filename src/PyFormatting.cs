/// <summary>
/// The layout of the Python that the converter writes.
/// </summary>
internal static class PyFormatting
{
    /// <summary>
    /// One level of indentation, as the indentation options say.
    /// </summary>
    public static string Indent
    {
        get { return Options.General.UseTabs ? "\t" : new string(' ', Options.General.NumberOfSpaces); }
    }

    /// <summary>
    /// The method that a converted class calls from its constructors to set its instance fields.
    /// </summary>
    public const string InitializerMethodName = "_initialize_instance_fields";

    /// <summary>
    /// The names of the instance and the class inside Python methods.
    /// </summary>
    public const string Self = "self";
    public const string Cls = "cls";

    /// <summary>
    /// Python's comment token.
    /// </summary>
    public const string HashStr = "#";
}
