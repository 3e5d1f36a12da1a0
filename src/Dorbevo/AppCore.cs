using System;
using System.IO;
using System.Threading.Tasks;

namespace Dorbevo
{
    /// <summary>
    /// The product's texts, file kinds, edition flags, abort state and the actions that hand a
    /// folder, file, web page or e-mail to the desktop.
    /// </summary>
    internal static class AppCore
    {
        public const string ProductName = "Java to Python Converter";
        public const string CompanyName = "Dorbevo Software Solutions";
        public const string SourceLanguageName = "Java";
        public const string TargetLanguageName = "Python";
        public const string SourceLanguageLower = "java";
        public const string SourceCodeFileExtension = ".java";
        public const string OutputCodeFileExtension = ".py";
        public const string ProjectFileExtension = ".pyproj";

        public static string Version => typeof(AppCore).Assembly.GetName().Version.ToString();

        // This converter reads Java and writes Python: no VB on either side, no properties in the
        // source, hash comments in the output, and no ASP or PHP pages.
        public const bool IsVBInput = false;
        public const bool IsVBOutput = false;
        public const bool SourceHasNoProperties = true;
        public const bool UsesHashComments = true;
        public const bool IsASP = false;
        public const bool IsPHP = false;

        // Project and solution conversion belong to other converters of the family.
        public const bool _jproject = false;
        public const bool _jprojectForm = false;
        public const bool _jsolution = false;
        public const bool _jsolutionForm = false;
        public const bool ProjectConversionEnabled = false;
        public const bool SolutionConversionEnabled = false;
        public const bool CanUseMultipleLanguageProjects = false;
        public const bool csIsEnterpriseMultipleLanguageProjectsOnly = false;

        public static string AppDataFolder
        {
            get
            {
                string folder = Path.GetDirectoryName(DorbevoSettings.SettingsFilePath);
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        #region Edition

        public static bool IsFolderEdition => false;
        public static bool IsPremiumEdition => !LicenseProcessing.IsFreeEdition;
        public static bool IsTestMode => false;
        public static bool requiresReRegistration => LicenseProcessing.RequiresReRegistration;
        public static DateTime licenseExpirationDate => LicenseProcessing.ExpirationDate;
        public static string InstalledCopyBuildDate => LicenseProcessing.InstalledCopyBuildDate;
        public static bool isConversionBlocked => LicenseProcessing.IsConversionBlocked;

        /// <summary>
        /// Set by the update check when the site names a build newer than this one.
        /// </summary>
        public static bool UpdateAvailable;
        public static bool ShowUpdate;

        /// <summary>
        /// Counts the sample conversions made in the free edition.
        /// </summary>
        public static void RecordSampleConversion()
        {
            DorbevoSettings.SetInteger("sample_conversions", DorbevoSettings.GetInteger("sample_conversions", 0) + 1);
        }

        /// <summary>
        /// Gives the stored registration code when it is one of the banned codes, else "".
        /// </summary>
        public static void InitializeBannedRegCode(ref string bannedRegCode)
        {
            bannedRegCode = LicenseProcessing.IsBanned(LicenseProcessing.RegistrationCode) ? LicenseProcessing.RegistrationCode : "";
        }

        #endregion

        #region Conversion state

        private static volatile bool _conversionAborted;
        private static DateTime _lastActivity = DateTime.MinValue;

        public static bool ConversionAborted
        {
            get { return _conversionAborted; }
            set { _conversionAborted = value; }
        }

        public static void MarkConversionAborted()
        {
            _conversionAborted = true;
        }

        /// <summary>
        /// Records that a running conversion made progress.
        /// </summary>
        public static void MarkActivity(bool converting)
        {
            _lastActivity = converting ? DateTime.Now : DateTime.MinValue;
        }

        /// <summary>
        /// A conversion is not responding when it has made no progress for two minutes.
        /// </summary>
        public static void CheckNotResponding(ref bool notResponding)
        {
            notResponding = _lastActivity != DateTime.MinValue && DateTime.Now - _lastActivity > TimeSpan.FromMinutes(2);
        }

        #endregion

        #region Desktop actions

        public static string URLWebSiteWinMain => UpdateChecker.SiteUrl;
        public static string _purchaseURL => UpdateChecker.OrderPageUrl;
        public static string _updateURL => UpdateChecker.DownloadPageUrl;

        public static void EmailSupport()
        {
            UpdateChecker.OpenUrl(UpdateChecker.SupportEmailUrl);
        }

        /// <summary>
        /// Opens a help topic of the web site's help pages; an empty topic opens the contents.
        /// </summary>
        public static void DisplayHelpViaWeb(string topic)
        {
            UpdateChecker.OpenUrl(UpdateChecker.SiteUrl + "/help/java-to-python" + (topic.Length > 0 ? "/" + topic + ".html" : ".html"));
        }

        public static async Task BrowseFolder(string folder)
        {
            if (Directory.Exists(folder))
                UpdateChecker.OpenUrl(folder);
            else
                await MessageDialogs.ShowError(Program.MainWindow, "The folder " + folder + " does not exist.");
        }

        public static async Task BrowseItem(string path)
        {
            if (File.Exists(path) || Directory.Exists(path))
                UpdateChecker.OpenUrl(path);
            else
                await MessageDialogs.ShowError(Program.MainWindow, path + " does not exist.");
        }

        #endregion
    }
}
