using System;
using System.Net;
using System.Threading;
using System.Diagnostics;

internal static class UpdateChecker
{

    #region Constructor

    /// <summary>
    /// Both downloads block while the network is used, including the two-second pause before each
    /// retry, so the program runs this off the UI thread.
    /// </summary>
    public static void CheckForUpdates()
    {
        CheckLatestBuild();
        DownloadBuildDates();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Checks the support page of the web site for the most recent build of this application.
    /// </summary>
    private static void CheckLatestBuild()
    {

        // Any failure, including in parsing, leaves latestBuildDateText empty and latestBuildDate
        // at DateTime.MinValue, so callers must treat those values as "unknown".
        try
        {

            string result = "";

            // Add and Remove are paired so the network activity count returns to its prior value;
            // an exception inside the using block skips the Remove.
            NetworkActivity.Add();

            using (WebClient client = new WebClient())
            {

                // use the same proxy settings as Internet Explorer
                if (client.Proxy != null)
                {
                    client.UseDefaultCredentials = true;
                }

                try
                {
                    result = client.DownloadString(SupportPageUrl);
                }
                catch
                {
                    // try again in case the internet connecton was down
                    Thread.Sleep(2000);

                    try
                    {
                        result = client.DownloadString(SupportPageUrl);
                    }
                    catch
                    {
                    }

                }

            }

            NetworkActivity.Remove();

            if (result.Length > 0)
            {

                // look for text like "The latest build of <b>Code Converter</b> is 2017-09-15."
                int index = FindLatestBuildPosition(result, Dorbevo.AppCore.ProductName);

                if (index > -1)
                {

                    // The date runs from just after the lead-in text up to the next period, so "is
                    // 2017-09-15." yields "2017-09-15".
                    int index2 = result.IndexOf('.', index);

                    if (index2 > -1)
                    {

                        string date = result.Substring(index, index2 - index);

                        // A date that does not parse is still shown as the raw text, but
                        // latestBuildDate is left at whatever TryParse wrote, which is
                        // DateTime.MinValue.
                        if (DateTime.TryParse(date, out latestBuildDate))
                            latestBuildDateText = latestBuildDate.ToLongDateString();
                        else
                            latestBuildDateText = date;

                    }

                }

            }

        }
        catch
        {
        }

    }

    /// <summary>
    /// Downloads the file containing the build dates of this application from the web site.
    /// </summary>
    private static void DownloadBuildDates()
    {

        string update_file = SiteUrl + "/" + BuildDatesFile;

        // clear buildDatesText in case there is an empty string because of a timeout error
        buildDatesText = "";

        NetworkActivity.Add();

        using (WebClient client = new WebClient())
        {

            // use the same proxy settings as Internet Explorer
            if (client.Proxy != null)
            {
                client.UseDefaultCredentials = true;
            }

            // Only one retry is made; if both attempts fail, the exception is swallowed and the
            // text stays empty.
            try
            {
                buildDatesText = client.DownloadString(update_file);
            }
            catch
            {
                // try again in case the internet connecton was down
                Thread.Sleep(2000);

                try
                {
                    buildDatesText = client.DownloadString(update_file);
                }
                catch
                {
                }

            }

        }

        NetworkActivity.Remove();

    }

    /// <summary>
    /// Opens the specified URL with the default web browser.
    /// </summary>
    /// <param name="URL"></param>
    public static void OpenUrl(string URL)
    {
        // Mono's shell execute finds no opener on Linux, so the desktop's opener is called there.
        if (Environment.OSVersion.Platform == PlatformID.Unix)
            Process.Start(new ProcessStartInfo("xdg-open", "\"" + URL.Replace("\"", "\\\"") + "\"") { UseShellExecute = false });
        else
            Process.Start(new ProcessStartInfo(URL) { UseShellExecute = true });
    }

    // returns -1 if the string isn't found
    private static int FindLatestBuildPosition(string s, string product_name)
    {

        // When the "current version" text is absent, -1 is passed on, and
        // FindLatestBuildValuePosition then falls back to searching for the "latest build date"
        // form.
        int PosLatestDate = FindCurrentVersionPosition(s, product_name);
        return FindLatestBuildValuePosition(s, product_name, PosLatestDate);

    }

    #endregion

    #region Fields

    private static readonly String BuildDatesFile = StringResources.GetBuildDatesFileName();

    /// <summary>
    /// Only the first seven characters of the version string are used to find its line in the build
    /// dates file, so the version must be longer than that or Substring throws.
    /// </summary>
    public const int VersionPrefixLength = 7;  // number of characters of data for a version number
    private static string buildDatesText = "";
    public const string SupportPageName = "support.html";

    private static string latestBuildDateText = "";
    private static DateTime latestBuildDate = DateTime.MinValue;

    #endregion

    #region Properties

    /// <summary>
    /// Returns a string like "The current version of <b>Code Converter</b> is ".
    /// </summary>
    /// <param name="product_name"></param>
    /// <returns></returns>
    public static string CurrentVersionText(string product_name)
    {
        return "The current version of <b>" + product_name + "</b> is ";
    }

    /// <summary>
    /// Returns a string like "The latest build is ".
    /// </summary>
    public static string LatestBuildText
    {
        get { return "The latest build is "; }
    }

    /// <summary>
    /// Returns the "The current version of..." text position in s.
    /// </summary>
    /// <param name="s"></param>
    /// <param name="product_name"></param>
    /// <returns></returns>
    public static int FindCurrentVersionPosition(string s, string product_name)
    {
        return TextUtilities.Find(s, CurrentVersionText(product_name));
    }

    /// <summary>
    /// Returns the position just after the "The latest build is..." text in s.
    /// </summary>
    /// <param name="s"></param>
    /// <param name="productName"></param>
    /// <param name="PosLatestVersion"></param>
    /// <returns></returns>
    public static int FindLatestBuildValuePosition(string s, string productName, int PosLatestVersion)
    {

        // The "latest build is" text is searched for only after the "current version" text, so an
        // earlier match elsewhere on the page is ignored.
        if (PosLatestVersion > -1)
        {
            // is it in the form "The latest build is ..."?
            int PosNumericVersion = TextUtilities.Find(s, LatestBuildText, PosLatestVersion);

            if (PosNumericVersion > -1)
                return PosNumericVersion + LatestBuildText.Length;
        }
        else
        {
            // is it in the form "The latest build date for <b>Code Converter</b> is 2017-09-15."?
            string date_string = "The latest build date for <b>" + productName + "</b> is ";

            int PosNumericUpdated = TextUtilities.Find(s, date_string, 0);

            if (PosNumericUpdated > -1)
                return PosNumericUpdated + date_string.Length;
        }

        return -1;

    }

    /// <summary>
    /// Returns the URL of the web site.
    /// </summary>
    public static string SiteUrl
    {
        get { return DorbevoSettings.GetString("site_url", "https://www.product-site.example").TrimEnd('/'); }
    }

    /// <summary>
    /// Returns the URL of the order page.
    /// </summary>
    public static string OrderPageUrl
    {
        get { return SiteUrl + "/order/order-java-to-python.html"; }
    }

    /// <summary>
    /// Returns the URL of the download page.
    /// </summary>
    public static string DownloadPageUrl
    {
        get { return SiteUrl + "/download-java-to-python-converter.html"; }
    }

    /// <summary>
    /// Returns the URL of the support page.
    /// </summary>
    public static string SupportPageUrl
    {
        get { return SiteUrl + "/support.html"; }
    }

    /// <summary>
    /// Returns the e-mail link for support.
    /// </summary>
    public static string SupportEmailUrl
    {
        get { return "mailto:info@product-site.example"; }
    }

    /// <summary>
    /// Returns the date string of the build date of the most recent version of this application.
    /// </summary>
    public static string LatestBuildDateText
    {
        get { return latestBuildDateText; }
    }

    /// <summary>
    /// Returns the build date of the most recent version of this application.
    /// </summary>
    public static DateTime LatestBuildDate
    {
        get { return latestBuildDate; }
    }

    #endregion

    #region Analysis

    /// <summary>
    /// Checks the web site to find the latest version of this application.
    /// </summary>
    /// <param name="version"></param>
    /// <param name="IsDebugVersion"></param>
    /// <param name="NoRefactorDate"></param>
    /// <returns></returns>
    [DebuggerHidden]
    public static long GetLatestRefactorNumber(string version, out bool IsDebugVersion, out bool NoRefactorDate)
    {

        IsDebugVersion = false;
        NoRefactorDate = false;

        // update the contents of buildDatesText in case the app has been running for a while
        if (buildDatesText.Length == 0)
            DownloadBuildDates();

        if (buildDatesText.Length > 0)
        {

            string sLatestJavaRefactor = "-";
            int PosLatestJavaRefactor = TextUtilities.Find(buildDatesText, version.Substring(0, UpdateChecker.VersionPrefixLength) + sLatestJavaRefactor);

            // A version prefix with no line in the file is reported as a debug version, not as an
            // error.
            if (PosLatestJavaRefactor == -1)   // not found, use old date system
                IsDebugVersion = true;
            else
            {

                int PosStartDate = buildDatesText.IndexOf('-', PosLatestJavaRefactor);

                if (PosStartDate > -1)
                {

                    // 2017.29163.33716-
                    // 2017.29163.33716-0-17108-1:38 AM, 12/31/2017

                    // find the end of the current line
                    int PosEndDate = TextUtilities.Find(buildDatesText, "\r\n", PosStartDate);

                    // In case the file only uses LF as EOL
                    if (PosEndDate == -1)
                        PosEndDate = TextUtilities.Find(buildDatesText, "\n", PosStartDate);

                    if (PosEndDate > -1)
                    {

                        // get "0-17108-1:38 AM, 12/31/2017"
                        string latest_version_date = buildDatesText.Substring(PosStartDate + 1, PosEndDate - PosStartDate).Trim();

                        // A leading "0-" means the file has no refactor date for this version; 0
                        // is returned together with NoRefactorDate set.
                        if (TextUtilities.StartsWith(latest_version_date, "0-"))
                        {
                            // we don't have the date for the most recent refactor
                            NoRefactorDate = true;
                            return 0;
                        }

                        int PosEndOfLatestJavaRefactor = latest_version_date.IndexOf('-');

                        try
                        {

                            // get the date/time the Java refactor was last updated
                            if (PosEndOfLatestJavaRefactor > -1)
                                return Convert.ToInt64(latest_version_date.Substring(0, PosEndOfLatestJavaRefactor));
                            else
                                return Convert.ToInt64(latest_version_date);

                        }
                        catch
                        {
                        }

                    }

                }

            }

        }

        return 0;

    }

    /// <summary>
    /// Checks the web site to find the latest version numbers of parts of this application.
    /// </summary>
    /// <param name="version"></param>
    /// <param name="LatestCSharpRefactorNum"></param>
    /// <param name="LatestThirdPartyLibraryNum"></param>
    [DebuggerHidden]
    public static void GetLatestPartNumbers(string version, out int LatestCSharpRefactorNum, out int LatestThirdPartyLibraryNum)
    {

        LatestCSharpRefactorNum = 0;
        LatestThirdPartyLibraryNum = 0;

        // update the contents of buildDatesText in case the app has been running for a while
        if (buildDatesText.Length == 0)
            DownloadBuildDates();

        if (buildDatesText.Length > 0)
        {

            string sLatestJavaRefactor = "-";
            int PosLatestJavaRefactor = TextUtilities.Find(buildDatesText, version.Substring(0, UpdateChecker.VersionPrefixLength) + sLatestJavaRefactor);

            if (PosLatestJavaRefactor > -1)
            {

                int PosStartDate = buildDatesText.IndexOf('-', PosLatestJavaRefactor);

                if (PosStartDate > -1)
                {

                    // 2017.29163.33716-
                    // 2017.29163.33716-0-17108-1:38 AM, 12/31/2017

                    // find the end of the current line
                    int PosEndDate = TextUtilities.Find(buildDatesText, "\r\n", PosStartDate);

                    // In case the file only uses LF as EOL
                    if (PosEndDate == -1)
                        PosEndDate = TextUtilities.Find(buildDatesText, "\n", PosStartDate);

                    if (PosEndDate > -1)
                    {

                        // get "0-17108-1:38 AM, 12/31/2017"
                        string latest_version_date = buildDatesText.Substring(PosStartDate + 1, PosEndDate - PosStartDate).Trim();

                        int PosFirstDash = latest_version_date.IndexOf('-');

                        if (PosFirstDash > -1)
                        {

                            int PosSecondDash = latest_version_date.IndexOf('-', PosFirstDash + 1);

                            if (PosSecondDash > -1)
                            {

                                // For "0-17108-1:38 AM" the second field, 17108, goes to
                                // LatestCSharpRefactorNum, and the text after the second dash goes
                                // to LatestThirdPartyLibraryNum. A parse failure leaves 0.
                                int.TryParse(latest_version_date.Substring(PosFirstDash + 1, PosSecondDash - PosFirstDash - 1), out LatestCSharpRefactorNum);

                                // An asterisk ends the third field, because flag markers such as
                                // "*ProductName" can follow it on the same line.
                                int PosAsterisk = latest_version_date.IndexOf('*', PosSecondDash + 1);

                                if (PosAsterisk > -1)
                                    int.TryParse(latest_version_date.Substring(PosSecondDash + 1, PosAsterisk - PosSecondDash - 1), out LatestThirdPartyLibraryNum);
                                else
                                    int.TryParse(latest_version_date.Substring(PosSecondDash + 1), out LatestThirdPartyLibraryNum);

                            }

                        }

                    }

                }

            }

        }

    }

    /// <summary>
    /// Checks the build dates text to see if the current Version is flagged for the product. If so, the
    /// application will notify the user that there is an update available.
    /// </summary>
    /// <param name="version"></param>
    /// <param name="product_name"></param>
    /// <returns></returns>
    [DebuggerHidden]
    public static bool IsUpdateFlagged(string version, string product_name)
    {

        // The length check stops the seven-character Substring below from throwing on short
        // version strings.
        if (product_name.Length > 0 && version.Length > VersionPrefixLength)
        {

            // update the contents of buildDatesText in case the app has been running for a while
            if (buildDatesText.Length == 0)
                DownloadBuildDates();

            if (buildDatesText.Length > 0)
            {

                int PosLatestJavaRefactor = TextUtilities.Find(buildDatesText, version.Substring(0, UpdateChecker.VersionPrefixLength) + "-");

                if (PosLatestJavaRefactor > -1)
                {

                    // find the end of the current line
                    int PosEndLine = TextUtilities.Find(buildDatesText, "\r\n", PosLatestJavaRefactor);

                    // In case the file only uses LF as EOL
                    if (PosEndLine == -1)
                        PosEndLine = TextUtilities.Find(buildDatesText, "\n", PosLatestJavaRefactor);

                    if (PosEndLine > -1)
                    {

                        // The flag is a "*" followed by the product name anywhere on the version's
                        // line. This is a substring match, so a product name that is a prefix of
                        // another flagged name also matches.
                        if (buildDatesText.Substring(PosLatestJavaRefactor, 1 + PosEndLine - PosLatestJavaRefactor).Trim().Contains("*" + product_name))
                            return true;

                    }

                }

            }

        }

        return false;

    }

    #endregion

}

/// <summary>
/// Counts the downloads under way, so the program can tell whether it is using the network.
/// </summary>
internal static class NetworkActivity
{
    private static int _count;

    public static void Add()
    {
        System.Threading.Interlocked.Increment(ref _count);
    }

    public static void Remove()
    {
        System.Threading.Interlocked.Decrement(ref _count);
    }

    public static bool IsActive => _count > 0;
}

internal static class StringResources
{
    /// <summary>
    /// The file on the web site that lists the build dates of the product's versions.
    /// </summary>
    public static string GetBuildDatesFileName()
    {
        return "build-dates.txt";
    }
}
