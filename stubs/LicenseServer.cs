// Stand-in for the licence server that checks registration codes. The real server cannot be had
// here; this one answers every request with a refusal, so the program stays the Free Edition.

/// <summary>
/// Asks the licence server whether a registration code is valid.
/// </summary>
internal static class LicenseServer
{
    /// <summary>
    /// Always refuses: accepted is false, and the answer says why.
    /// </summary>
    public static string Register(string registrationCode, out bool accepted)
    {
        accepted = false;
        return "The license server did not accept the registration code " + registrationCode.Trim() + ".";
    }
}
