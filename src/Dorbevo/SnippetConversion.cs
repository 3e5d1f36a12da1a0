using JavaToPythonConverter;

namespace Dorbevo
{
    /// <summary>
    /// The state of the snippet conversion that is running.
    /// </summary>
    internal static class FormNetSnippetConversion
    {
        public static volatile bool IsConvertingSnippet;

        /// <summary>
        /// Set by a conversion that ran into a Free Edition limit; the main window then shows the
        /// notice with FreeEditionRestriction.
        /// </summary>
        public static volatile bool RunAfterConversion;
        public static string FreeEditionRestriction = "";
    }

    /// <summary>
    /// The bundled sample snippets that the snippet gate recognises.
    /// </summary>
    internal static class SnippetSamples
    {
        public static string GetFirstSampleSource() => Source(Sample.AnonymousInnerClasses);
        public static string GetSecondSampleSource() => Source(Sample.Arrays);
        public static string GetThirdSampleSource() => Source(Sample.Collections);
        public static string GetFourthSampleSource() => Source(Sample.Enums);

        /// <summary>
        /// What the snippet pane shows instead of a conversion that the gate stopped.
        /// </summary>
        public static string GetConvertedText()
        {
            if (AppCore.isConversionBlocked)
                return "# " + LicenseMessages.BannedMessage() + ". " + LicenseMessages.SupportMessage() + ".";
            return "# This is one of the " + AppCore.ProductName + " samples: convert it from the Samples menu.";
        }

        private static string Source(Sample sample)
        {
            Samples.GetSourceAndTarget(sample.ToString(), out string source, out _);
            return source;
        }
    }
}

namespace Dorbevo
{
    /// <summary>
    /// The page-script check of the snippet gate, for converters whose source can be an ASP or PHP
    /// page; this converter's source never is (AppCore.IsASP and IsPHP are false).
    /// </summary>
    internal static class FormCustomCodeConversion
    {
        public static string StartOfCommentToken { get; private set; } = "";

        public static void BuildAspPhpJavaScriptCode()
        {
            StartOfCommentToken = "//";
        }

        /// <summary>
        /// Blanks the string literals of a line; openQuote carries a literal still open at the end
        /// of the line into the next one.
        /// </summary>
        public static void HandleExcludedStrings(ref string line, ref string openQuote)
        {
            var result = new System.Text.StringBuilder();
            foreach (char c in line)
            {
                if (openQuote != null)
                {
                    if (c.ToString() == openQuote)
                        openQuote = null;
                    else
                        continue;
                }
                else if (c == '"' || c == '\'')
                    openQuote = c.ToString();
                result.Append(c);
            }
            line = result.ToString();
        }
    }
}
