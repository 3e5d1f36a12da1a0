/*
 * Runs the Java-to-Python pipeline on one source text and returns the Python result. In batch mode
 * it runs inline; otherwise it runs on a shared BackgroundWorker while the calling thread pumps
 * messages. Convert wraps the input in a ConversionArguments object, the DoWork handler runs the
 * stages and stores the output through SetTarget, and Convert then reads Result. App.IsConverting
 * is set for the whole call.
 */
using System;
using System.ComponentModel;

namespace JavaToPythonConverter
{
    // This class is used to recall the method that performs the actual conversion asynchronously
    // so as to free up the main thread. This is required to allow the interface to remain
    // responsive while the actual conversion is going on.
    //
    // The Convert method exposed here essentially sets up the environment to perform the
    // actual conversion in the background and can be called to initiate the conversion.
    internal class CodeConverter
    {
        /// <summary>
        /// One worker, created once in the static constructor, serves every non-batch Convert call.
        /// </summary>
        private static readonly BackgroundWorker backgroundWorker1;
        /// <summary>
        /// Exception from the latest worker run, or null; Convert clears it before starting the
        /// worker and rethrows it after waiting.
        /// </summary>
        private static Exception workerError;

        static CodeConverter()
        {
            backgroundWorker1 = new BackgroundWorker();
            backgroundWorker1.WorkerReportsProgress = true;
            backgroundWorker1.WorkerSupportsCancellation = true;
            backgroundWorker1.DoWork +=
                new DoWorkEventHandler(BackgroundWorker_DoWork);
            // An exception escaping DoWork arrives here as e.Error; storing it lets Convert
            // rethrow it to its caller instead of losing it.
            backgroundWorker1.RunWorkerCompleted += (sender, e) => workerError = e.Error;
        }

        /// <summary>
        /// Stages run in order: parse, preprocess, six symbol-collection passes, main pass, final
        /// pass, trimming and cleanup. Each cancellation check returns early and skips SetTarget,
        /// so Result keeps its initial empty string; an empty preprocessed text skips every later
        /// stage the same way.
        /// </summary>
        private static void BackgroundWorker_DoWork(
            object sender, DoWorkEventArgs e)
        {
            // Argument must be a ConversionArguments; anything else makes arguments null, and the
            // next member access throws.
            ConversionArguments
                arguments =
                e.Argument as ConversionArguments;

            bool hasTypeDeclarations;
            int parseResult;
            string pythonCode;

            string _convertedJavaCode =
                JavaSource.Parse(
                    arguments.SourceCode, out parseResult, true, arguments.FullConversion, arguments.FilePath, false);

            _convertedJavaCode = JavaCode.PreJavaConversionStatic(_convertedJavaCode);

            if (App.IsCancelled)
                return;

            if (_convertedJavaCode.Length > 0)
            {
                hasTypeDeclarations = SymbolCollector.HasTypeDeclarations(_convertedJavaCode);

                // The six calls scan the same text, each with a different MemberSearchScope, in
                // this fixed order. Their return values are unused and the text is not replaced,
                // so only what they record carries into MainPass.
                SymbolCollector.CollectSymbols(_convertedJavaCode,
                    MemberSearchScope.TypesAndStaticMembers,
                    hasTypeDeclarations, arguments.FilePath, "");
                if (App.IsCancelled)
                    return;
                SymbolCollector.CollectSymbols(_convertedJavaCode,
                    MemberSearchScope.BaseClasses,
                    hasTypeDeclarations,
                    arguments.FilePath, "");
                if (App.IsCancelled)
                    return;
                SymbolCollector.CollectSymbols(_convertedJavaCode,
                    MemberSearchScope.Members,
                    hasTypeDeclarations, arguments.FilePath, "");
                if (App.IsCancelled)
                    return;
                SymbolCollector.CollectSymbols(_convertedJavaCode,
                    MemberSearchScope.BaseInterfaceMembers,
                    hasTypeDeclarations, arguments.FilePath, "");
                if (App.IsCancelled)
                    return;
                SymbolCollector.CollectSymbols(_convertedJavaCode,
                    MemberSearchScope.BaseClassMembers,
                    hasTypeDeclarations,
                    arguments.FilePath, "");
                if (App.IsCancelled)
                    return;
                SymbolCollector.CollectSymbols(_convertedJavaCode,
                    MemberSearchScope.FieldInitializers,
                    hasTypeDeclarations,
                    arguments.FilePath, "");
                if (App.IsCancelled)
                    return;

                // Without type declarations the code is a list of statements, converted as a
                // method body.
                _convertedJavaCode = JavaToPythonPasses.MainPass(_convertedJavaCode, false, false,
                    !hasTypeDeclarations, arguments.FilePath);

                if (App.IsCancelled)
                    return;

                pythonCode =
                    JavaToPythonPasses.FinalPass(
                        _convertedJavaCode, arguments.FilePath,
                        arguments.FullConversion);

                // Only leading line breaks are removed, so the first line keeps its indentation,
                // while all trailing whitespace goes: "\r\n\n    x = 1\n" becomes "    x = 1".
                pythonCode = pythonCode.TrimStart(new char[] { '\n', '\r' });
                pythonCode = pythonCode.TrimEnd();

                if (App.IsCancelled)
                    return;

                OutputCleanup.Apply(ref pythonCode);

                // Reached only when no cancellation check fired; this is the only place Result is
                // set.
                arguments.SetTarget(pythonCode);
            }
        }

        /// <summary>
        /// Blocks the caller until conversion ends in both modes. The finally block resets
        /// IsConverting even when a stage throws.
        /// </summary>
        public static string Convert(string sourceCode, bool fullConversion, string filePath)
        {
            App.IsConverting = true;

            try
            {
                ConversionArguments
                    arguments =
                    new ConversionArguments(sourceCode, fullConversion, filePath);

                if (Program.IsBatchMode)
                {
                    // The handler runs directly on the calling thread with a null sender, so any
                    // exception propagates straight out.
                    BackgroundWorker_DoWork(null,
                        new DoWorkEventArgs(arguments));
                }
                else
                {
                    workerError = null;
                    backgroundWorker1.RunWorkerAsync(arguments);
                    // DoEvents keeps window messages flowing until IsBusy turns false, which is
                    // why other UI code, such as LoadSample, checks IsConverting.
                    while (backgroundWorker1.IsBusy)
                        System.Windows.Forms.Application.DoEvents();
                    // A stage that threw on the worker fails the conversion here too.
                    if (workerError != null)
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(workerError).Throw();
                }
                return arguments.Result;
            }
            finally { App.IsConverting = false; }
        }

        /// <summary>
        /// Carries the input to the handler and the result back to Convert; the private setters
        /// leave SetTarget as the only way to change Result after construction.
        /// </summary>
        private class ConversionArguments
        {
            internal ConversionArguments(
                string sourceCode, bool fullConversion, string filePath)
            {
                SourceCode = sourceCode;
                FullConversion = fullConversion;
                FilePath = filePath;
            }

            public string SourceCode { get; private set; }
            public bool FullConversion { get; private set; }
            public string FilePath { get; private set; }
            public string Result { get; private set; } = "";

            internal void SetTarget(string result)
            {
                Result = result;
            }
        }
    }
}
