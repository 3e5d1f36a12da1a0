using System;

namespace Dorbevo
{
    /// <summary>
    /// The licence state as stored on this machine. Only a registration that the licence server
    /// accepts makes an edition other than the Free Edition, and none is stored here, so the
    /// program runs as the Free Edition with its limits.
    /// </summary>
    internal static class LicenseProcessing
    {
        public static string RegistrationCode
        {
            get { return DorbevoSettings.GetString("registration_code", ""); }
        }

        /// <summary>
        /// The most lines of a snippet that the Free Edition converts at a time.
        /// </summary>
        public const int FreeEditionLineLimit = 100;

        private static bool _acceptedByLicenseServer;

        /// <summary>
        /// True unless the licence server has accepted a registration code in this run; no stored
        /// value or setting can change it.
        /// </summary>
        public static bool IsFreeEdition
        {
            get { return !_acceptedByLicenseServer; }
        }

        /// <summary>
        /// Sends the code to the licence server; the code is kept, and the edition changes only
        /// when the server accepts it. Returns the server's answer.
        /// </summary>
        public static string Register(string registrationCode, out bool accepted)
        {
            string answer = LicenseServer.Register(registrationCode, out accepted);
            DorbevoSettings.SetString("registration_code", registrationCode.Trim());
            _acceptedByLicenseServer = accepted;
            return answer;
        }

        public static DateTime ExpirationDate
        {
            get
            {
                return DateTime.TryParse(DorbevoSettings.GetString("license_expiration_date", ""), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime date) ? date : DateTime.MinValue;
            }
        }

        public static bool RequiresReRegistration => !IsFreeEdition && ExpirationDate != DateTime.MinValue && ExpirationDate < DateTime.Today;

        /// <summary>
        /// Conversion is blocked when the stored registration code is a banned one.
        /// </summary>
        public static bool IsConversionBlocked => IsBanned(RegistrationCode);

        public static string InstalledCopyBuildDate
        {
            get { return new System.IO.FileInfo(typeof(LicenseProcessing).Assembly.Location).LastWriteTime.ToString("yyyy-MM-dd"); }
        }

        private static readonly System.Collections.Generic.HashSet<string> _bannedCodes = new System.Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public static bool IsBanned(string registrationCode)
        {
            return registrationCode.Trim().Length > 0 && _bannedCodes.Contains(registrationCode.Trim());
        }
    }

    internal static class EnterpriseLicense
    {
        public static bool IsEnterprise => false;
    }

    internal static class LicenseMessages
    {
        public static string BannedMessage()
        {
            return "The registration code used for this copy of " + AppCore.ProductName + " has been banned";
        }

        public static string SupportMessage()
        {
            return "Contact " + AppCore.CompanyName + " support at " + UpdateChecker.SupportEmailUrl.Replace("mailto:", "");
        }
    }
}

namespace Dorbevo
{
    internal static class RenewalNotification
    {
        /// <summary>
        /// The user's choice not to be shown the renewal notice at start again.
        /// </summary>
        public static bool BypassDialog
        {
            get { return DorbevoSettings.GetBoolean("bypass_renewal_notification", false); }
            set { DorbevoSettings.SetBoolean("bypass_renewal_notification", value); }
        }
    }
}
