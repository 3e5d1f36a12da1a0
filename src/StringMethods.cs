/// <summary>
/// The calls that give a string once the static String methods are converted: member calls on
/// their result are converted as String members.
/// </summary>
internal static class StringMethods
{
    public static readonly string[] StaticMethods = { "str" };
}
