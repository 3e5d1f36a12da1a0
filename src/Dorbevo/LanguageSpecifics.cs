namespace Dorbevo
{
    /// <summary>
    /// The texts of this converter's Free Edition.
    /// </summary>
    internal static class LanguageSpecifics
    {
        public static string FreeEditionTitle()
        {
            return "(Free Edition)";
        }

        public static string PurchasingToConvertMoreThan_Times()
        {
            return "Purchase the Premium Edition to convert more than " + LicenseProcessing.FreeEditionLineLimit + " lines at a time";
        }
    }
}
