
    /// <summary>
    /// Runs a conversion job and, for Java-to-Python output, rewrites the block structure and enum
    /// declarations line by line. ConversionRunner runs a job with four progress reporters, either
    /// on the calling thread for the command line or on a background task while the UI keeps
    /// pumping messages. It also opens dialogs for leftover conversion messages and folder
    /// comparisons. MessageDefinitions fills the message table. CodeBlock entries live on the file
    /// state's block stack; BlockCloser pops them and keeps a snapshot of the last one closed,
    /// which AppendClosingLine then writes. EnumConverter keeps its counters across the lines of
    /// one enum and needs Reset before the next.
    /// </summary>
    static class ConversionRunner
    {

        /// <summary>
        /// Set on each RunConversion call and left pointing at that job after the call returns.
        /// </summary>
        private static ConversionJob currentJob;

        static public void RunConversion(ConversionJob p)
        {
            // Raised before the try so that the finally lowers it on every exit, including when
            // Run throws.
            AppHost.IsConverting = true;
            try
            {
                currentJob = p;
                // Progress<T> captures the synchronization context current at construction, so
                // reports raised by the job on the background task are posted back to that
                // context. The four reporters carry status text, detail text, the progress value
                // and the progress maximum.
                currentJob.SetProgressReporters(new Progress<string>(AppHost.MainForm.ReportStatus),
                    new Progress<string>(AppHost.MainForm.ReportDetail),
                    new Progress<int>(AppHost.MainForm.ReportProgress),
                    new Progress<int>(AppHost.MainForm.SetProgressMaximum));

                // On the command line the job runs on the calling thread and no progress window is
                // shown.
                if (AppHost.IsCommandLine)
                    currentJob.Run();
                else
                {
                    // The window receives the job's Cancel as its callback, so cancelling in the
                    // window reaches the running job.
                    AppHost.MainForm.ShowProgress(currentJob.Cancel);
                    System.Threading.Tasks.Task _task = new System.Threading.Tasks.Task(currentJob.Run);
                    _task.Start();
                    // Application.DoEvents pumps the UI message queue, so the form repaints and a
                    // Cancel click is processed while this method waits. The 10 ms sleep keeps the
                    // loop from spinning.
                    while (!_task.IsCompleted)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(10);
                    }
                }
            }
            finally
            {
                AppHost.IsConverting = false;
                // The progress window was shown only in the UI path, so it is hidden only there.
                if (!AppHost.IsCommandLine)
                    AppHost.MainForm.HideProgress();
            }
        }

        /// <summary>
        /// Gathers the target-language files under the folder and lists their remaining conversion
        /// messages in a dialog. A missing folder gives a message box instead.
        /// </summary>
        static public void ShowConversionMessages(string path)
        {
            if (Directory.Exists(path))
            {
                try
                {
                    // Paired with EndWaitCursor in the finally, so the cursor is restored even if
                    // gathering files or building the dialog throws.
                    AppHost.BeginWaitCursor();

                    List<string> list = (new List<string>());
                    // A C++ target produces two kinds of files, so both patterns are gathered into
                    // one list. Other targets use a single "*" plus extension pattern.
                    if (App.IsCppTarget)
                    {
                        FileUtility.AddFiles(path, "*.h", list);
                        FileUtility.AddFiles(path, "*.cpp", list);
                    }
                    else
                        FileUtility.AddFiles(path, "*" + App.TargetFileExtension, list);

                    // The dialog's constructor reports through noMessages whether the files held
                    // any messages. The dialog is disposed by the using block on both paths.
                    using (frmConversionMessages info = new frmConversionMessages(list, out bool noMessages))
                    {
                        // An empty result gets a plain message instead of an empty dialog.
                        if (noMessages)
                            MessageBoxHelper.ShowMessage(AppHost.MainForm, "There are no remaining conversion messages for this item.");
                        else
                            info.ShowDialog(AppHost.MainForm);
                    }
                }
                finally
                {
                    AppHost.EndWaitCursor();
                }
            }
            else
                MessageBoxHelper.ShowMessage("The path " + path + " was not found.");
        }

        /// <summary>
        /// What is checked depends on the compare flags. With A or B set and a file source, a
        /// missing destination file is reported. With C or D set and a file source, a missing
        /// destination folder is reported. A folder source runs CollectFiles in both cases. Only
        /// when none of the four flags is set can the comparison dialog open.
        /// </summary>
        static public void CompareFolders(string source, string destination)
        {
            if (App.CompareVariantA || App.CompareVariantB)
            {
                if (File.Exists(source))
                {
                    string parentDir = source;
                    if (File.Exists(parentDir))
                    {
                        string parent = destination;
                        if (!File.Exists(parent))
                            MessageBoxHelper.ShowMessage(AppHost.MainForm, "The file " + parent + " was not found.");
                    }
                    else
                        MessageBoxHelper.ShowMessage(AppHost.MainForm, "The file " + parentDir + " was not found.");
                }
                else if (Directory.Exists(source))
                {
                    // CollectFiles reports a missing folder, or a source folder without source
                    // files, in a message box.
                    CollectFiles(source, destination, out List<string> sourceFiles, out List<string> targetFiles);
                }
            }
            else if (App.CompareVariantC || App.CompareVariantD)
            {
                if (File.Exists(source))
                {
                    string sourceParent = source;
                    if (File.Exists(sourceParent))
                    {
                        string destinationParent = destination;
                        if (!Directory.Exists(destinationParent))
                            MessageBoxHelper.ShowMessage(AppHost.MainForm, "The path " + destinationParent + " was not found.");
                    }
                    else
                        MessageBoxHelper.ShowMessage(AppHost.MainForm, "The file " + sourceParent + " was not found.");
                }
                else if (Directory.Exists(source))
                {
                    CollectFiles(source, destination, out List<string> sourceFiles, out List<string> targetFiles);
                }
            }
            else
            {
                // With no compare flag set, the comparison runs between the two folders.
                CollectFiles(source, destination, out List<string> sourceFiles, out List<string> targetFiles);

                // An empty source list means CollectFiles has already shown why, so no dialog
                // opens.
                if (sourceFiles.Count > 0)
                {
                    using (frmFolderComparison f = new frmFolderComparison(sourceFiles, targetFiles))
                        f.ShowDialog(AppHost.MainForm);
                }
            }
        }

        /// <summary>
        /// Both lists are created before any check, so callers can always read Count, even after a
        /// failed check. The destination is scanned only when the source folder exists, the
        /// destination folder exists and the source holds at least one file. For example, an
        /// existing source folder with no matching files leaves both lists empty, and the
        /// destination is never scanned.
        /// </summary>
        static private void CollectFiles(string sourcepath, string destinationpath, out List<string> sourceFiles, out List<string> targetFiles)
        {
            sourceFiles = new List<string>();
            targetFiles = new List<string>();
            if (Directory.Exists(sourcepath))
            {
                if (Directory.Exists(destinationpath))
                {
                    FileUtility.AddFiles(sourcepath, "*" + App.SourceFileExtension, sourceFiles);
                    if (sourceFiles.Count > 0)
                        FileUtility.AddFiles(destinationpath, "*" + App.TargetFileExtension, targetFiles);
                    else
                        MessageBoxHelper.ShowMessage(AppHost.MainForm, "The path " + sourcepath + " did not contain any original source code files.");
                }
                else
                    MessageBoxHelper.ShowMessage(AppHost.MainForm, "The path " + destinationpath + " was not found.");
            }
            else
                MessageBoxHelper.ShowMessage(AppHost.MainForm, "The path " + sourcepath + " was not found.");
        }
    }

    /// <summary>
    /// Fills the message table that conversion messages are looked up in.
    /// </summary>
    static class MessageDefinitions
    {
        static public void AddMessages(System.Collections.Generic.Dictionary<ConversionMessageType, ConversionMessage> messages)
        {
            // The defaults go in first, then the import and Python sets, then the entries below.
            // Dictionary.Add throws on a duplicate key, so no type below may already have been
            // added by these calls.
            ConversionMessages.AddDefaultMessages(messages);

            ImportConversionMessages.AddMessages(messages);
            PythonConversionMessages.AddMessages(messages);

            messages.Add(ConversionMessageType.JavaFormatSpecifierCannotBeConverted, new ConversionMessage("The following line has a Java format specifier which cannot be directly translated to Python:", MessageCategory.Task));
            messages.Add(ConversionMessageType.SettingFormatSpecifierMaximumStringWidth, new ConversionMessage("Python does not allow setting maximum string width in format specifiers:", MessageCategory.Task, true));
            messages.Add(ConversionMessageType.JavaIsLetterVsPythonIsAlpha, new ConversionMessage("Java 'isLetter' is not identical to Python 'isalpha' (review Java and Python documentation):", MessageCategory.Warning, true));
            messages.Add(ConversionMessageType.JavaIsLetterOrDigitVsPythonIsAlnum, new ConversionMessage("Java 'isLetterOrDigit' is not identical to Python 'isalnum' (review Java and Python documentation):", MessageCategory.Warning, true));
            messages.Add(ConversionMessageType.FinalParameter, new ConversionMessage("There is no Python equivalent to Java's 'final' parameters:", MessageCategory.Task, true));
            messages.Add(ConversionMessageType.UnsignedRightShift, new ConversionMessage("There is no Python equivalent to Java's unsigned right shift operator:", MessageCategory.Task));
            messages.Add(ConversionMessageType.LabelsOrGotos, new ConversionMessage("There is no Python equivalent to Java labels and gotos:", MessageCategory.Task));
            // The product name is concatenated when AddMessages runs, so the stored text keeps the
            // name current at that moment.
            messages.Add(ConversionMessageType.JavaImportStaticCouldNotBeConverted, new ConversionMessage("Java 'import static' statements are not converted by " + App.ProductName + ":", MessageCategory.Task));
            messages.Add(ConversionMessageType.SynchronizedMethod, new ConversionMessage("Synchronized methods are not converted by " + App.ProductName + ":", MessageCategory.Task, true));
            messages.Add(ConversionMessageType.SynchronizedBlock, new ConversionMessage("Synchronized blocks are not converted by " + App.ProductName + ":", MessageCategory.Task));
            messages.Add(ConversionMessageType.NativeInterface, new ConversionMessage("Java Native Interface methods are not converted by " + App.ProductName + ":", MessageCategory.Task));
            messages.Add(ConversionMessageType.ComplexEnum, new ConversionMessage("Complex Java enums are not converted by " + App.ProductName + ":", MessageCategory.Task));
            messages.Add(ConversionMessageType.AnnotationInterface, new ConversionMessage("There is no Python equivalent to Java annotation interfaces:", MessageCategory.Task));
            messages.Add(ConversionMessageType.Annotations, new ConversionMessage("Java annotations have no direct Python equivalent:", MessageCategory.Task, true));
            // The target language name is also fixed into the text at the time of the call.
            messages.Add(ConversionMessageType.MethodThrowsClause, new ConversionMessage("Method 'throws' clauses are not available in " + App.TargetLanguageName + ":", MessageCategory.Warning, true));
            messages.Add(ConversionMessageType.LocalClass, new ConversionMessage("Local classes are not converted by " + App.ProductName + ":", MessageCategory.Task));
            messages.Add(ConversionMessageType.SwitchExpressionNotConverted, new ConversionMessage("The following 'switch expression' cannot be converted by " + App.ProductName + ":", MessageCategory.Task));
            messages.Add(ConversionMessageType.ConstructorOutsideOfClass, new ConversionMessage("The following constructor is declared outside of its associated class:", MessageCategory.Warning, true));
        }
    }

    /// <summary>
    /// One entry of the file state's block stack. Kind and State change only through the methods
    /// below. ClosingText is written out by BlockCloser when the block is closed.
    /// </summary>
    sealed class CodeBlock
    {
        public BlockType Kind { get; private set; }
        public BlockState State { get; private set; }

        /// <summary>
        /// Starts empty, so closing the block appends nothing unless SetClosingText was called.
        /// </summary>
        public string ClosingText { get; private set; } = "";

        public CodeBlock(BlockType bt)
        {
            this.Kind = bt;
            // A block created without a state starts in HeaderState; CloseBlock's onlyIfWaiting
            // check skips it until SetWaitingForClosingBrace is called.
            this.State = BlockState.HeaderState;
        }

        public CodeBlock(BlockType bt, BlockState st)
        {
            this.Kind = bt;
            this.State = st;
        }

        public void SetClosingText(string v)
        {
            ClosingText = v;
        }

        public void SetWaitingForClosingBrace()
        {
            this.State = BlockState.WaitingForClosingBrace;
        }

        /// <summary>
        /// Only an ElseIfBlock changes; any other kind is left as it is.
        /// </summary>
        public void ConvertElseIfToElse()
        {
            if (this.Kind == BlockType.ElseIfBlock)
                this.Kind = BlockType.ElseBlock;
        }
    }

    /// <summary>
    /// Closes blocks in two steps. CloseBlock pops the stack and keeps a snapshot of what it
    /// closed, and AppendClosingLine writes that snapshot's closing text.
    /// </summary>
    static class BlockCloser
    {
        /// <summary>
        /// Shared static state, replaced only when CloseBlock actually records a block.
        /// AppendClosingLine reads whichever block was recorded last.
        /// </summary>
        private static BlockCloser.ClosedBlock lastClosedBlock;

        /// <summary>
        /// The trailing comment is appended after the closing text and the line. It is cleared
        /// through the ref so that the caller does not write it a second time.
        /// </summary>
        static public void AppendClosingLine(string line, System.Text.StringBuilder output, ref string trailingComment, bool keepSemicolon)
        {
            lastClosedBlock.AppendClosing(line, output, keepSemicolon);

            if (trailingComment.Length > 0)
            {
                output.Append(" " + LanguageSymbols.LineComment + trailingComment);
                trailingComment = "";
            }
        }

        /// <summary>
        /// All four flags are set to false first, so an empty stack or a skipped block reports
        /// nothing closed.
        /// </summary>
        static public void CloseBlock(ConversionState.FileState state, bool onlyIfWaiting, out bool classClosed, out bool methodClosed, out bool interfaceClosed, out bool enumClosed)
        {
            classClosed = false;
            methodClosed = false;
            interfaceClosed = false;
            enumClosed = false;

            if (state.BlockStack.Count == 0)
                return;

            // The pop comes before the onlyIfWaiting test. With onlyIfWaiting true, a block that
            // is not waiting is still removed from the stack, but it is neither flagged nor
            // recorded.
            CodeBlock block = state.BlockStack.Pop();
            if (!onlyIfWaiting || block.State == BlockState.WaitingForClosingBrace)
            {
                switch (block.Kind)
                {
                    case BlockType.MethodBlock:
                        methodClosed = true;
                        break;
                    case BlockType.EnumBlock:
                        // Leaving an enum clears the state's enum flag, so later lines are no
                        // longer handled as enum constants.
                        state.InEnum = false;
                        enumClosed = true;
                        break;
                    case BlockType.InterfaceBlock:
                        interfaceClosed = true;
                        break;
                    case BlockType.ClassBlock:
                        classClosed = true;
                        break;
                }
                // Every closed block is recorded, including kinds that set no flag, such as else
                // blocks.
                lastClosedBlock = new ClosedBlock(block);
            }
        }

        sealed class ClosedBlock
        {
            private readonly BlockType kind;
            private readonly string closingText;

            /// <summary>
            /// The kind and closing text are copied when the block is closed.
            /// </summary>
            public ClosedBlock(CodeBlock b)
            {
                this.kind = b.Kind;
                this.closingText = b.ClosingText;
            }

            /// <summary>
            /// The closing text comes first. The line follows on a new line only if it holds more
            /// than a bare "}" or "};". Without keepSemicolon, every trailing semicolon is trimmed,
            /// so "});" becomes "})".
            /// </summary>
            public void AppendClosing(string line, System.Text.StringBuilder output, bool keepSemicolon)
            {
                if (this.closingText.Length > 0)
                    output.Append(closingText);

                if (line.Trim() != "}" && line.Trim() != "};")
                {
                    if (keepSemicolon)
                        output.Append("\r\n" + line);
                    else
                        output.Append("\r\n" + line.TrimEnd(';'));
                }
            }
        }
    }

    /// <summary>
    /// Converts a Java enum to a Python Enum class, one line at a time. constantsEnded and
    /// lastValue carry over between lines, so Reset must be called before each new enum.
    /// </summary>
    sealed class EnumConverter
    {
        bool constantsEnded;
        /// <summary>
        /// The seed passed to ValueHelper.NextValue when the first constant has no value of its
        /// own.
        /// </summary>
        private string lastValue = "-1";
        bool isComplexEnum;

        public EnumConverter()
        {
        }

        public void Reset()
        {
            isComplexEnum = false;
            constantsEnded = false;
            lastValue = "-1";
        }

        /// <summary>
        /// The enum is looked up in the complex-enum registry under its package-qualified name, for
        /// example "a.b.Color" for enum Color in package a.b. A complex enum is reported and
        /// commented out, and no block is pushed for it. Any other enum header is rebuilt as
        /// indentation plus "class Name(Enum):" and an EnumBlock is pushed. Because the line is
        /// rebuilt, anything after the name, such as the opening brace, is dropped.
        /// </summary>
        public void ConvertEnumHeader(ref string line, ConversionState.FileState state, ref LineType lineType, System.Collections.Generic.List<string> lines, int lineIndex, out bool commentedOut)
        {
            string enumName = DeclarationParser.GetTypeName(line);

            string fullName;
            if (PackageContext.Instance.PackageName.Length > 0)
                fullName = PackageContext.Instance.PackageName + "." + enumName;
            else
                fullName = enumName;

            this.isComplexEnum = ComplexEnumRegistry.Instance.Contains(fullName);
            if (this.isComplexEnum)
            {
                ConversionMessages.Report(ConversionMessageType.ComplexEnum);
                LineCommenter.CommentOut(ref line, lines, lineIndex);
                commentedOut = true;
                return;
            }
            else
                commentedOut = false;

            line = StringUtility.ReplaceCode(line, JavaKeywords.EnumKeyword + " ", "", false, true);
            ModifierRemover.RemoveModifiers(ref line);
            line = StringUtility.GetIndentation(line) + "class " + enumName + "(Enum):";
            state.BlockStack.Push(new CodeBlock(BlockType.EnumBlock));
            lineType = LineType.ClassHeader;

            // A name that is a reserved word is replaced inside the rebuilt header.
            if (ReservedWords.TryGetReplacement(enumName, out string val))
                line = StringUtility.ReplaceCode(line, enumName, val, false, true);
        }

        /// <summary>
        /// handled becomes true only when constants have been written to output. skipLine is set
        /// for lines that are commented out or skipped. Blank lines and lines holding only "{" or
        /// "}" leave both false.
        /// </summary>
        public void ConvertEnumConstants(ref string line, ConversionState.FileState state, System.Collections.Generic.List<string> lines, int lineIndex, System.Text.StringBuilder output, ref string trailingComment, out bool handled, out bool skipLine)
        {
            handled = false;
            skipLine = false;

            if (state.IsComplexEnum)
                return;

            if (line.Trim().Length > 0 && line.Trim() != "{" && line.Trim() != "}")
            {
                if (!constantsEnded)
                {
                    // While still in the constants list, a line with a brace or a "->" in code is
                    // passed over unconverted. If it also holds a ';' in code, the constants list
                    // is marked as ended.
                    if (StringUtility.IndexOfCode(line, '{', 0) > -1 || StringUtility.IndexOfCode(line, "->", 0, true, true) > -1)
                    {
                        if (CodeSearch.ContainsChar(line, ';'))
                            constantsEnded = true;

                        return;
                    }
                }

                string[] constants;
                bool isSkipped;
                LineType constantLineType;
                // Split is told whether the constants have ended, so it can classify lines that
                // follow the list.
                EnumConstantParser.Split(ref line, lines, lineIndex, out constants, out isSkipped, out constantLineType, this.constantsEnded);
                if (isSkipped)
                {
                    skipLine = true;
                    return;
                }

                // Once the constants have ended, a line that Split gives no type is left
                // unhandled.
                if (constantLineType == LineType.Undefined && constantsEnded)
                    return;

                // A record header inside the enum is reported and commented out.
                if (constantLineType == LineType.RecordHeader)
                {
                    ConversionMessages.Report(ConversionMessageType.RecordsNotConverted);
                    LineCommenter.CommentOut(ref line, lines, lineIndex);
                    skipLine = true;
                    return;
                }

                string spaces = StringUtility.GetIndentation(line);

                // Each constant is written on its own line at the source line's indentation. A ';'
                // in any piece ends the constants list for the lines that follow.
                for (int j = 0; j < constants.Length; j++)
                {
                    if (CodeSearch.ContainsChar(constants[j], ';'))
                        constantsEnded = true;

                    string constant = (constants[j]).Trim().TrimEnd(';', ' ');

                    if (constant.Length == 0)
                        continue;

                    string varType;

                    // Constants that hold "@@" markers are rewritten by ProcessMarkers before the
                    // name is read from them.
                    if (CodeSearch.ContainsText(constant, "@@"))
                    {
                        string markerText;
                        bool unused;
                        bool unused2;
                        EnumConstantParser.ProcessMarkers(ref constant, out markerText, out unused, out unused2);
                    }

                    varType = IdentifierReader.ReadIdentifier(constant, 0);

                    // For a constant with arguments, the number that NumberScanner finds from the
                    // last index becomes the value, written as "name = number". lastValue follows
                    // that number only if it parses as an int. If no number is found, the constant
                    // is written unchanged.
                    if (CodeSearch.ContainsChar(constant, ')'))
                    {
                        int largestNumericIndex = NumberScanner.FindNumberStart(constant, constant.Length - 1);
                        if (largestNumericIndex > -1)
                        {
                            string num = NumberScanner.ExtractNumber(constant, largestNumericIndex, constant.Length - 1);

                            if (int.TryParse(num, out int numAsInt))
                                lastValue = numAsInt.ToString();

                            constant = varType + " = " + num;
                        }
                    }
                    else
                    {
                        // A constant with no '=' gets NextValue(lastValue) as its value, which
                        // becomes the new lastValue. An explicit value is kept as written, and the
                        // text after the '=' becomes lastValue.
                        int equalsLocation = constant.IndexOf('=');
                        if (equalsLocation == -1)
                        {
                            string value = ValueHelper.NextValue(lastValue);
                            constant = varType + " = " + value;
                            lastValue = value;
                        }
                        else
                            lastValue = constant.Substring(equalsLocation + 1).Trim();
                    }

                    output.Append("\r\n" + spaces + constant);
                }

                // The trailing comment is written once, after the last constant of the line, and
                // then cleared.
                if (trailingComment.Length > 0)
                {
                    output.Append(" " + LanguageSymbols.LineComment + trailingComment);
                    trailingComment = "";
                }

                handled = true;
            }
        }
    }
