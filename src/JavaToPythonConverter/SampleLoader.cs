/*
 * Loads the built-in Java samples. LoadSample fetches one sample's source, converts it with full
 * conversion and, if asked, shows the source and the result in the main window. AddSamples
 * registers each sample's menu label together with its enum name.
 */
namespace JavaToPythonConverter
{
    internal static class SampleLoader
    {
        public static void LoadSample(bool showResult, string sampleName)
        {
            // Returns at once while a conversion is in progress, since Convert's message pumping
            // can let this run during one.
            if (App.IsConverting)
                return;

            string source, target;

            Samples.GetSourceAndTarget(sampleName, out source, out target);

            EditorState.Reset();

            App.IsLoadingSample = true;

            try
            {
                // The target returned by Samples is ignored. The result shown is always a fresh
                // conversion, and it is discarded when showResult is false.
                string convertedCode = CodeConverter.Convert(source, true, "");

                if (showResult)
                {
                    Program.MainWindow.SourceCode = source;
                    Program.MainWindow.SetTarget(convertedCode);
                }
            }
            finally { App.IsLoadingSample = false; }
        }

        public static void AddSamples()
        {
            Program.MainWindow.AddSample("Anonymous Inner Classes", Sample.AnonymousInnerClasses.ToString());
            Program.MainWindow.AddSample("Arrays", Sample.Arrays.ToString());
            Program.MainWindow.AddSample("Collections", Sample.Collections.ToString());
            Program.MainWindow.AddSample("Enums", Sample.Enums.ToString());
            Program.MainWindow.AddSample("Exception Handling", Sample.ExceptionHandling.ToString());
            Program.MainWindow.AddSample("Inheritance", Sample.Inheritance.ToString());
            Program.MainWindow.AddSample("Loops", Sample.Loops.ToString());
            Program.MainWindow.AddSample("Strings", Sample.Strings.ToString());
            Program.MainWindow.AddSample("Switch", Sample.Switch.ToString());
        }
    }
}
