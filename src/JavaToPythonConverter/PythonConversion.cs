/*
 * Converts Java source text to Python-shaped text in two line-by-line passes. MainPass walks a
 * mutable list of lines while keeping a ConversionState: a stack of open blocks, a stack of
 * switches, import flags, and flags for being in a method, enum or interface. It rewrites each
 * line according to its kind (type and method headers, control statements, declarations, imports,
 * ordinary statements). Its helpers insert, replace or mark lines ahead of the current position,
 * and the loop then meets those lines in turn. FinalPass does word-level and syntax rewrites such
 * as true/True, this/self, super calls and lambdas, then applies whole-text replacements. Braces
 * never reach the output: an opening brace marks the pending block as entered, and a closing brace
 * pops it.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace JavaToPythonConverter
{
    /// <summary>
    /// Holds only static members. All per-run state lives in ConversionState or in the shared
    /// singletons it calls (ConversionContext.Current, TargetData.Instance, App), so two runs must
    /// not overlap on the same thread of shared state.
    /// </summary>
    static class PythonConversion
    {
        /// <summary>
        /// Mutable state for one MainPass run. A sub-conversion that is handed an outer state
        /// shares this same object, so flags such as InMethod or the Needs*Import flags set inside
        /// the sub-conversion stay set for the caller.
        /// </summary>
        internal class ConversionState
        {
            /// <summary>
            /// Open Java blocks (class, method, if, loop, switch, try and so on) in nesting order.
            /// Count sets each converted line's indentation. A top descriptor whose Status is still
            /// None is a header whose opening brace has not been met yet.
            /// </summary>
            public Stack<StackedClassOrBlockDescriptor> BlockStack =
                new Stack<StackedClassOrBlockDescriptor>();

            /// <summary>
            /// Kept alongside SwitchBlock entries on BlockStack: a switch header pushes one, and
            /// the closing brace of a SwitchBlock pops it. Case and default conversion read the top
            /// entry.
            /// </summary>
            public Stack<SwitchStatement> SwitchStack = new Stack<SwitchStatement>();
            /// <summary>
            /// Set when an enum header is not fully handled by the enum converter. While true,
            /// lines go through EnumConverter first, and only bare braces count as block keywords.
            /// It is cleared, and the converter reset, when the enum's closing brace pops it.
            /// </summary>
            public bool InEnum;
            /// <summary>
            /// Filled by single-type import lines and applied to every later line before it is
            /// converted, so the short names an import introduces are rewritten from that point on.
            /// </summary>
            public Dictionary<string, string> ImportedTypes = new Dictionary<string, string>();
            public Dictionary<string, string> ImportedMembers = new Dictionary<string, string>();
            public EnumConverter EnumConverter = new EnumConverter();
            /// <summary>
            /// The Needs*Import flags are raised while lines are converted and never lowered during
            /// a run. At the end of a top-level pass, each raised flag becomes an import line
            /// prepended to the output.
            /// </summary>
            public bool NeedsEnumImport;
            public bool NeedsMathImport;
            public bool NeedsRandomImport;
            public bool NeedsDatetimeImport;
            public bool NeedsCopyImport;
            /// <summary>
            /// True while method-level code is being converted. It is set by method headers, by try
            /// and do keywords, and by any ordinary statement line, and cleared by EndMethod. While
            /// false, lines are classified as class members rather than statements.
            /// </summary>
            public bool InMethod;
            public bool IsConstructor;
            public bool IsStaticMethod;
            /// <summary>
            /// Set when a method named _static_initializer is converted. EndMethod then appends a
            /// call to that method after it and clears the flag.
            /// </summary>
            public bool HasStaticInitializer;
            /// <summary>
            /// Converter for the current method's return type, built from the generic info the
            /// header conversion returns. Return statements pass their value through it. It is null
            /// outside methods or when the header produced no such info.
            /// </summary>
            public ValueConverter ReturnTypeInfo;
            /// <summary>
            /// While true and no method body is open, member lines go through
            /// ConvertInterfaceMember so that fields become static and body-less declarations
            /// become stubs.
            /// </summary>
            public bool InInterface;
        }

        /// <summary>
        /// First pass. It converts each line and appends the results to a builder joined by CRLF.
        /// With isSubConversion it converts a fragment: it reuses outerState if given and skips the
        /// global resets, the error-line tracking and the import prepending; trackIndentation still
        /// lets such a run update CurrentIndent. It returns an empty string as soon as
        /// App.IsCancelled is seen. Each line is converted inside its own try, so one failing line
        /// is reported into the output and the loop goes on.
        /// </summary>
        public static string MainPass(string source, bool isSubConversion, bool trackIndentation,
            ConversionState outerState, bool inMethod, string logName)
        {
            // Start time in ticks, used only when timing logging is on.
            int startTicks = System.Environment.TickCount;
            StringBuilder output = new StringBuilder();
            ConversionState state;
            // A sub-conversion given an outer state shares it as is, so the inMethod argument is
            // ignored and the outer state's InMethod applies.
            if (isSubConversion && outerState != null)
            {
                state = outerState;
            }
            else
            {
                state = new ConversionState();
                state.InMethod = inMethod;
            }

            // Collects static-import information for this run. It is passed to import conversion
            // and to the Math, Character and console library rewrites.
            StaticImports importHelper = new StaticImports();
            // A top-level run starts from a fresh context and fresh file, class and method scopes,
            // because these are shared singletons left over from any earlier run.
            if (!isSubConversion)
            {
                ConversionContext.Current.Reset();
                ScopeResets.ResetFile();
                ScopeResets.ResetClass();
                ScopeResets.ResetMethod();
            }

            // Copied into a List because many helpers insert, replace or mark lines ahead of the
            // current index while the loop is running.
            List<string> lines = new List<string>(TextUtilities.ConvertToLinesArray(source));
            // Per-line and per-pass timing is recorded only when this global switch is set.
            bool logTimings = General_Functions._Record_Last_Cancelled_Conversion_Lines_Parsed;
            // In snippet mode, when there are top-level instance fields, a Java-style __init__
            // method that wraps the field comments is put at the very start of the lines, so the
            // fields end up inside a constructor. InMethod is forced false so that this header is
            // classified as a member.
            if (App.IsSnippetConversion && InstanceFieldTracker.HasTopLevelInstanceFields)
            {
                state.InMethod = false;
                // Starts at -1 and is incremented before each insert, so the first line lands at
                // index 0 and each later one directly after the previous one.
                int insertIndex = -1;
                insertIndex++;
                lines.Insert(insertIndex, PyFormatting.Indent + "public void __init__()");
                insertIndex++;
                lines.Insert(insertIndex, PyFormatting.Indent + "{");
                // Inserts the field comments after the brace and moves insertIndex past them, so
                // the closing brace is placed after the last comment.
                InstanceFieldTracker.InsertInstanceFieldComments(lines, ref insertIndex,
                    PyFormatting.Indent + PyFormatting.Indent);
                insertIndex++;
                lines.Insert(insertIndex, PyFormatting.Indent + "}");
            }

            // index is incremented at the top of each iteration, and helpers may step it back so
            // that rewritten lines are read again. The condition is re-read every pass, so lines
            // inserted during the loop are still visited.
            int index = -1;
            while (index < lines.Count - 1)
            {
                // Cancellation discards everything converted so far.
                if (App.IsCancelled) return "";
                if (!isSubConversion)
                {
                    // Error notes are tracked per line only for the top-level run. Sub-conversion
                    // errors are gathered under the enclosing line.
                    ConversionErrors.BeginLine();
                }

                // Per-line values are reset on every iteration. trailingComment and baseClassList
                // are applied when the converted line is appended.
                string trailingComment = "";
                string baseClassList = "";
                bool isFieldDeclaration = false;
                bool isLocalDeclaration = false;
                bool isDoWhileCondition = false;
                // Member and method rewrites below add Replacement entries to this list instead of
                // editing the line directly; Replacement.ApplyAll applies them once every rewrite
                // has run.
                List<Replacement> replacements = new List<Replacement>();
                // Stays Other for lines inside methods. At class level it is set by classification
                // and then decides which later rewrites apply.
                JavaLineType lineKind = JavaLineType.Other;
                try
                {
                    // Incremented inside the try, so a line that throws has already advanced the
                    // loop and is not retried.
                    index++;
                    // A separate copy handed to helpers by reference. They may move it past lines
                    // they write (pending anonymous classes, local declarations) without moving
                    // the main loop's index.
                    int lineIndex = index;

                    string line = lines[index].TrimEnd('\r');
                    // "ignore" marks a line that earlier processing suppressed, such as the blank
                    // line after a dropped import. Such a line produces no output at all.
                    if (line == "ignore") continue;

                    if (!isSubConversion) App.CurrentSourceLine = line;

                    if (logTimings)
                        General_Functions.RecordLineParsed(line, "MainPass", logName, isSubConversion);

                    // The raw line's indentation is recorded before the line is re-indented below.
                    if (!isSubConversion || trackIndentation)
                    {
                        TextUtilities.CurrentIndent = TextUtilities.GetIndentation(line);
                    }

                    // Blank lines skip all conversion and are appended as they are.
                    if (line.Trim().Length != 0)
                    {
                        // Source indentation is discarded and replaced by indentation derived from
                        // block depth, so Python nesting follows the block stack. For example, a
                        // statement inside a class and a method (depth 2) gets two indent units.
                        line = TextUtilities.IndentationFor(state.BlockStack.Count) +
                               line.TrimStart();

                        // Whole-line comments pass through untouched here. FinalPass turns their
                        // // into #.
                        if (!TextUtilities.StartsWithAt(line, 0, Comments.LineComment, true, true, true))
                        {
                            ScopeResets.ResetLine();
                            // The trailing comment is split off first so that no later rewrite
                            // touches it. It is reattached when the line is appended.
                            Comments.SplitTrailingComment(ref line, out trailingComment);
                            TargetData.Instance
                                .ApplyImportedNames(ref line, state.ImportedTypes);
                            TargetData.Instance
                                .ApplyImportedNames(ref line, state.ImportedMembers);
                            if (!isSubConversion)
                                App.CurrentLine = line;

                            // Array initializers are converted first, with the following lines
                            // available, since an initializer may continue on them.
                            JavaConstructs.ConvertArrayInitializers(ref line, lines, index);

                            // Outside methods, class-level assignments are checked. The flag the
                            // check returns is not used here.
                            if (!state.InMethod)
                            {
                                ControlStatements.CheckClassLevelAssignment(ref line, out bool _);
                            }

                            // Annotations are converted or removed, and of the results only the
                            // annotation-interface flag is used. An annotation interface gets an
                            // issue recorded and is commented out along with the rest of its
                            // declaration.
                            JavaConstructs.ConvertAnnotations(ref line, isSubConversion, state.InEnum,
                                out string _, out bool _, out bool isAnnotationInterface, out bool _);
                            if (isAnnotationInterface)
                            {
                                ConversionErrors.AddError(ConversionIssue.AnnotationInterface_JavaToPython);
                                line = Comments.CommentOut(line);
                                StatementReader.CommentOutRestOfDeclaration(lines, index);
                            }
                            else
                            {
                                Helpers.ConvertGenericWildcards(ref line);

                                // Braces and the keywords else, try, finally, do and break are
                                // handled first. skipLine means the helper has already produced or
                                // suppressed this line's output, so nothing is appended. A
                                // recognised block keyword otherwise skips all conversion below
                                // and is appended as the helper left it.
                                HandleBlockKeywords(ref line, state, out bool isBlockKeyword, out bool skipLine,
                                    isSubConversion, output, lines, ref index, ref lineIndex, ref trailingComment);
                                if (skipLine) continue;

                                if (!isBlockKeyword)
                                {
                                    // When an anonymous class is found on this line but Convert
                                    // cannot handle it, the whole block is commented out and an
                                    // issue is recorded. When none is found, or conversion
                                    // succeeds, normal processing follows with the possibly
                                    // rewritten line.
                                    if (AnonymousClasses.TryFind(line, lines, index,
                                            out string anonymousType, out string anonymousArguments,
                                            out int anonymousStart, out int _, out int _) &&
                                        !AnonymousClasses.Convert(ref line, state.InMethod, state.IsStaticMethod,
                                            state.ImportedTypes, state.ImportedMembers, anonymousType,
                                            anonymousArguments, lines, index, anonymousStart))
                                    {
                                        StatementReader.CommentOutBlock(ref line, lines, index);
                                        ConversionErrors.AddError(ConversionIssue.AnonymousInnerClassCouldNotBeConverted_JavaSource);
                                    }
                                    else
                                    {
                                        bool convertedToMethodStub = false;
                                        bool skipToOutput = false;
                                        // Inside an enum, constants are converted first.
                                        // skipEnumLine drops the line; enumLineDone appends it as
                                        // it stands.
                                        if (state.InEnum)
                                        {
                                            state.EnumConverter.ConvertEnumConstants(ref line, state, lines, index, output,
                                                ref trailingComment, out bool skipEnumLine, out bool enumLineDone);

                                            if (skipEnumLine) continue;
                                            if (enumLineDone) skipToOutput = true;
                                        }
                                        else if (state.InInterface && !state.InMethod)
                                        {
                                            // Interface members outside a method body: a lone pass
                                            // goes straight to output. Other members get interface
                                            // defaults, or become a def stub, which
                                            // convertedToMethodStub reports.
                                            if (line.TrimStart() == "pass")
                                                skipToOutput = true;
                                            else
                                                ConvertInterfaceMember(ref line, state, lines, index,
                                                    out convertedToMethodStub);
                                        }

                                        if (!skipToOutput)
                                        {
                                            if (!convertedToMethodStub)
                                            {
                                                // A line that is only ';' is an empty statement.
                                                // Inside a method it becomes pass, so the block is
                                                // not left empty; elsewhere it becomes an empty
                                                // line.
                                                bool endsWithSemicolon = Ordinal.EndsWith(line, ';');
                                                if (endsWithSemicolon && line.Trim() == ";")
                                                {
                                                    if (state.InMethod)
                                                        line = TextUtilities.GetIndentation(line) + "pass";
                                                    else
                                                        line = "";
                                                    skipToOutput = true;
                                                }
                                                else if (line.Trim().Length == 0)
                                                {
                                                    // A line that earlier conversion emptied is appended
                                                    // as it is.
                                                    skipToOutput = true;
                                                }
                                                else
                                                {
                                                    // A switch expression conversion may rewrite lines
                                                    // and move index itself, so continue skips the
                                                    // append. lineConsumed instead appends the line
                                                    // unchanged.
                                                    LineChecks.CheckSyntax(line, lines, index);
                                                    if (JavaConstructs.ConvertSwitchExpression(ref line, lines, ref index,
                                                            out bool lineConsumed)) continue;
                                                    if (lineConsumed) skipToOutput = true;
                                                }

                                                if (!skipToOutput)
                                                {
                                                    // Explicitly typed lambda parameters are registered
                                                    // before classification, so later lookups on this
                                                    // line know their types.
                                                    RegisterLambdaParameters(line, state);
                                                    bool isStatement = StatementReader.IsCompleteStatement(
                                                        line + (endsWithSemicolon ? ";" : ""), lines, index);

                                                    // Inside a method every line is treated as a
                                                    // statement. Classification into headers, fields,
                                                    // imports and packages applies only at class or file
                                                    // level.
                                                    if (state.InMethod)
                                                        lineKind = JavaLineType.Other;
                                                    else
                                                    {
                                                        lineKind = JavaSyntax.ClassifyLine(line, isStatement,
                                                            ConversionContext.Current.ClassName());

                                                        switch (lineKind)
                                                        {
                                                            case JavaLineType.AbstractMethodHeader:
                                                                // Abstract headers become def stubs with a pass
                                                                // body, and the rewrites for method headers then
                                                                // still apply.
                                                                ConvertAbstractMethodHeader(ref line, state, lines, index,
                                                                    ref trailingComment);
                                                                break;
                                                            case JavaLineType.APIDeclaration:
                                                                // A declaration classified as an API (native
                                                                // interface) declaration has no Python form, so an
                                                                // issue is recorded and the line is commented out.
                                                                ConversionErrors.AddError(ConversionIssue.JavaNativeInterface_JavaToPython);
                                                                line = Comments.CommentOut(line);
                                                                skipToOutput = true;
                                                                break;
                                                            case JavaLineType.MethodHeader:
                                                                ConvertMethodHeader(ref line, state, lines, index, output);
                                                                break;
                                                            case JavaLineType.ClassHeader:
                                                                // baseClassList is filled here and joined to the
                                                                // line before its colon when the line is appended.
                                                                ConvertClassHeader(ref line, state, lines, index,
                                                                    ref baseClassList);
                                                                break;
                                                            case JavaLineType.InterfaceHeader:
                                                                // The interface header leaves here in its final
                                                                // form, so all statement rewriting is bypassed.
                                                                ConvertInterfaceHeader(ref line, state, lines, index,
                                                                    ref baseClassList);
                                                                skipToOutput = true;
                                                                break;
                                                            case JavaLineType.EnumHeader:
                                                                // If the enum converter fully handled the header,
                                                                // the line is appended as is. Otherwise enum mode
                                                                // starts and the Enum import is requested.
                                                                state.EnumConverter.ConvertEnumHeader(ref line, state, ref lineKind,
                                                                    lines, index, out bool enumHandled);
                                                                if (enumHandled)
                                                                {
                                                                    skipToOutput = true;
                                                                }
                                                                else
                                                                {
                                                                    state.InEnum = true;
                                                                    state.NeedsEnumImport = true;
                                                                }
                                                                break;
                                                            case JavaLineType.FieldDeclaration:
                                                                // skipField drops the line with no output. Otherwise
                                                                // the line is marked as a declaration, which changes
                                                                // how static-import qualification and member
                                                                // replacement treat it, and anonymous classes queued
                                                                // during the field's conversion are written out.
                                                                Helpers.ConvertFieldDeclaration(ref line, ConversionContext.Current.ClassName(),
                                                                    MemberLookupMode.None_JavaToPython, false, lines,
                                                                    ref lineIndex, out bool _, out bool skipField);
                                                                if (skipField) continue;
                                                                isFieldDeclaration = true;

                                                                AnonymousClasses.WritePending(lines, ref lineIndex);
                                                                break;
                                                            case JavaLineType.ImportStatement:
                                                                // A dropped import produces no output. If it sat
                                                                // between two blank lines, the following blank is
                                                                // marked ignore so the gap does not become a double
                                                                // blank line.
                                                                ConvertImport(ref line, state.ImportedTypes,
                                                                    state.ImportedMembers, importHelper,
                                                                    out bool dropImport);

                                                                if (dropImport)
                                                                {
                                                                    if (index > 0 && lines[index - 1].Trim().Length == 0 &&
                                                                        index + 1 < lines.Count &&
                                                                        lines[index + 1].Trim().Length == 0)
                                                                    {
                                                                        lines[index + 1] = "ignore";
                                                                    }

                                                                    continue;
                                                                }

                                                                break;
                                                            case JavaLineType.PackageStatement:
                                                                // Package lines produce no output; only the package
                                                                // name is recorded in the context. In snippet mode,
                                                                // module imports are reset first.
                                                                if (App.IsSnippetConversion)
                                                                {
                                                                    ModuleImports.Reset();
                                                                }

                                                                string packageName = JavaSyntax.GetPackageName(line);
                                                                ConversionContext.Current.SetPackage(
                                                                    packageName);
                                                                continue;
                                                        }
                                                    }

                                                    // Any statement line that is not pass sets InMethod.
                                                    // So the first statement-like line met at class
                                                    // level (as in loose snippet code) switches later
                                                    // lines to statement conversion.
                                                    if (!skipToOutput &&
                                                        lineKind == JavaLineType.Other)
                                                    {
                                                        if (line.TrimStart() == "pass")
                                                        {
                                                            skipToOutput = true;
                                                        }
                                                        else
                                                        {
                                                            state.InMethod = true;

                                                            if (TextUtilities.StartsWithAt(line, 0,
                                                                    JavaKeywords
                                                                        .CLASS_KEYWORD,
                                                                    true, false, true))
                                                            {
                                                                // Local classes have no supported conversion, so an
                                                                // issue is recorded and the whole block is commented
                                                                // out.
                                                                ConversionErrors.AddError(ConversionIssue.LocalClass_JavaToPython);
                                                                StatementReader.CommentOutBlock(ref line, lines, index);
                                                                skipToOutput = true;
                                                            }
                                                            else
                                                            {
                                                                if (TextUtilities.StartsWithAt(line, 0,
                                                                        JavaKeywords.ASSERT_KEYWORD,
                                                                        true, false, true))
                                                                {
                                                                    // assert statements have their own conversion and
                                                                    // then continue to the common rewrites.
                                                                    JavaConstructs.ConvertAssert(ref line);
                                                                }
                                                                else if (CodeAnalysis
                                                                         .IsLocalDeclaration(line))
                                                                {
                                                                    // Block depth is passed so that the declared
                                                                    // variable is scoped to the current block. lineIndex
                                                                    // may advance past lines the helper writes.
                                                                    Helpers.ConvertLocalDeclaration(ref line, state.BlockStack.Count, lines,
                                                                        ref lineIndex);
                                                                    isLocalDeclaration = true;
                                                                }
                                                                else if (ControlStatements.IsIf(line))
                                                                {
                                                                    // Braces are ensured so that a single-statement body
                                                                    // gets its own block. The condition is converted and
                                                                    // a colon added, the header's brace is consumed, and
                                                                    // an IfBlock is pushed so the body indents one level
                                                                    // deeper.
                                                                    ControlStatements.EnsureBraces(lines, index);
                                                                    StatementConverter.ConvertCondition(ref line);
                                                                    line += ":";
                                                                    StatementConverter.ConsumeHeaderBrace(lines, index);

                                                                    state.BlockStack.Push(
                                                                        new StackedClassOrBlockDescriptor(
                                                                            CodeBlockKind.IfBlock));
                                                                }
                                                                else if (ControlStatements.IsElseIf(line))
                                                                {
                                                                    // "else if" becomes "elif". The rest follows the if
                                                                    // path, but pushes an ElseIfBlock so a nested if can
                                                                    // later be recognised.
                                                                    line = TextUtilities.ReplaceCode(
                                                                        line, "else if", "elif", false, false, true);
                                                                    StatementConverter.ConvertCondition(ref line);
                                                                    line += ":";
                                                                    StatementConverter.ConsumeHeaderBrace(lines, index);

                                                                    state.BlockStack.Push(
                                                                        new StackedClassOrBlockDescriptor(
                                                                            CodeBlockKind.ElseIfBlock));
                                                                }
                                                                else if (ControlStatements.IsFor(line))
                                                                {
                                                                    // A for loop that cannot become a range() loop
                                                                    // becomes a while loop. The helper writes the
                                                                    // initializer to output and returns the update text,
                                                                    // which the WhileBlock holds as pending text. The
                                                                    // header brace is consumed here only when there is
                                                                    // no update text.
                                                                    ControlStatements.EnsureBraces(lines, index);
                                                                    ConvertForLoop(ref line, state, lines, index,
                                                                        out bool convertedToWhile);
                                                                    if (convertedToWhile)
                                                                    {
                                                                        StackedClassOrBlockDescriptor whileBlock =
                                                                            new StackedClassOrBlockDescriptor(
                                                                                CodeBlockKind.WhileBlock);

                                                                        Helpers.ConvertForToWhile(ref line, output,
                                                                            state.BlockStack.Count,
                                                                            out string loopUpdate);
                                                                        whileBlock.SetPendingText(loopUpdate);
                                                                        if (loopUpdate.Length == 0)
                                                                            StatementConverter.ConsumeHeaderBrace(lines, index);

                                                                        state.BlockStack.Push(whileBlock);
                                                                    }
                                                                    else
                                                                    {
                                                                        StatementConverter.ConsumeHeaderBrace(lines, index);

                                                                        state.BlockStack.Push(
                                                                            new StackedClassOrBlockDescriptor(
                                                                                CodeBlockKind.ForBlock));
                                                                    }
                                                                }
                                                                else if (ControlStatements.IsWhile(line, out bool isWhile,
                                                                             out bool isDoWhileEnd))
                                                                {
                                                                    // isWhile marks a while header; isDoWhileEnd marks
                                                                    // the closing while(...) of a do block.
                                                                    if (isWhile)
                                                                    {
                                                                        // A while with an empty body, such as while (x()); ,
                                                                        // gets its ';' moved onto its own indented line
                                                                        // below, which later becomes pass, so the loop has a
                                                                        // body.
                                                                        if (Ordinal.EndsWith(line, ';'))
                                                                        {
                                                                            lines.Insert(index + 1,
                                                                                TextUtilities.GetIndentation(line) + PyFormatting.Indent + ";");

                                                                            line = line.TrimEnd(';');
                                                                        }

                                                                        ControlStatements.EnsureBraces(lines, index);
                                                                        state.BlockStack.Push(
                                                                            new StackedClassOrBlockDescriptor(
                                                                                CodeBlockKind.WhileBlock));
                                                                        StatementConverter.ConvertCondition(ref line);

                                                                        line += ":";
                                                                        StatementConverter.ConsumeHeaderBrace(lines, index);
                                                                    }
                                                                    else if (isDoWhileEnd && state.BlockStack.Count > 0 &&
                                                                             state.BlockStack.Peek().JavaContext ==
                                                                             CodeBlockKind.DoWhileBlock)
                                                                    {
                                                                        // Accepted only when the top block is a
                                                                        // DoWhileBlock. The condition becomes an assignment
                                                                        // to the flag that the do header's "while
                                                                        // condition:" loop tests. For example, "while (i <
                                                                        // 3);" becomes "condition = i < 3", and the block is
                                                                        // popped after the line is appended.
                                                                        isDoWhileCondition = true;
                                                                        int openParen = line.IndexOf('(');
                                                                        if (openParen > -1)
                                                                        {
                                                                            string condition =
                                                                                Brackets
                                                                                    .TextBetween(line, openParen);
                                                                            if (condition.Length > 0)
                                                                            {
                                                                                line = TextUtilities.GetIndentation(line) +
                                                                                       "condition = " + condition;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                else if (TextUtilities.StartsWithAt(line, 0,
                                                                             JavaKeywords.RETURN_KEYWORD,
                                                                             true, false, true))
                                                                {
                                                                    // When the method has a return-type converter, the
                                                                    // returned expression is converted for that type and
                                                                    // the line rebuilt. For example, "return x;" takes
                                                                    // the value "x", and if the conversion succeeds the
                                                                    // line becomes the indent, return, a space, the new
                                                                    // value and ';'. The ';' is removed on output.
                                                                    if (state.ReturnTypeInfo != null)
                                                                    {
                                                                        int returnIndex = Ordinal
                                                                            .IndexOf(line,
                                                                                JavaKeywords.RETURN_KEYWORD);
                                                                        if (returnIndex > -1)
                                                                        {
                                                                            string returnValue = line
                                                                                .Substring(returnIndex +
                                                                                           JavaKeywords
                                                                                               .RETURN_KEYWORD.Length)
                                                                                .TrimStart()
                                                                                .TrimEnd(';', ' ');
                                                                            if (state.ReturnTypeInfo.TryConvertValue(ref returnValue,
                                                                                    false))
                                                                            {
                                                                                line = TextUtilities.GetIndentation(line) +
                                                                                       JavaKeywords
                                                                                           .RETURN_KEYWORD +
                                                                                       " " + returnValue + ";";
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                else if (TextUtilities.StartsWithAt(line, 0,
                                                                             JavaKeywords.CATCH_KEYWORD,
                                                                             true, false, true))
                                                                {
                                                                    // catch headers become except clauses and push a
                                                                    // CatchBlock.
                                                                    ConvertCatch(ref line, state, lines, index);
                                                                }
                                                                else if (!TextUtilities.StartsWithAt(line, 0,
                                                                             JavaKeywords.THROW_KEYWORD,
                                                                             true, false, true))
                                                                {
                                                                    // throw lines skip this chain and go to the common
                                                                    // rewrites; FinalPass turns throw into raise. A
                                                                    // complete switch header is not appended: it pushes
                                                                    // a SwitchBlock together with a SwitchStatement that
                                                                    // later case and default lines read.
                                                                    if (isStatement && TextUtilities.StartsWithAt(line, 0,
                                                                            JavaKeywords
                                                                                .SWITCH_KEYWORD,
                                                                            true, false, true))
                                                                    {
                                                                        StackedClassOrBlockDescriptor switchBlock =
                                                                            new StackedClassOrBlockDescriptor(
                                                                                CodeBlockKind.SwitchBlock);
                                                                        state.BlockStack.Push(switchBlock);
                                                                        state.SwitchStack.Push(new SwitchStatement(line));
                                                                        continue;
                                                                    }
                                                                    else if (TextUtilities.StartsWithAt(line, 0,
                                                                                 JavaKeywords
                                                                                     .CASE_KEYWORD, true, false, true))
                                                                    {
                                                                        // Only labels ending in ':' are converted.
                                                                        // caseHandled means the label produces no line of
                                                                        // its own.
                                                                        if (Ordinal.EndsWith(line, ':'))
                                                                        {
                                                                            StatementConverter.ConvertCaseLabel(ref line, state.SwitchStack,
                                                                                lines, index, out bool caseHandled);
                                                                            if (caseHandled) continue;
                                                                        }
                                                                    }
                                                                    else if (TextUtilities.StartsWithAt(line, 0,
                                                                                 JavaKeywords
                                                                                     .DEFAULT_KEYWORD, true, false, true))
                                                                    {
                                                                        // A default that produces its own line, or none,
                                                                        // continues; otherwise the line is appended as the
                                                                        // helper left it.
                                                                        ConvertDefaultCase(ref line, lines, index, output,
                                                                            state.SwitchStack, out bool defaultHandled);
                                                                        if (defaultHandled) continue;
                                                                        skipToOutput = true;
                                                                    }
                                                                    else if (Ordinal.EndsWith(line, ':') &&
                                                                             Identifiers
                                                                                 .IsIdentifier(
                                                                                     line.TrimEnd(':').Trim()))
                                                                    {
                                                                        // An identifier followed by ':' is a statement
                                                                        // label. Python has none, so an issue is recorded
                                                                        // and the line is commented out.
                                                                        ConversionErrors.AddError(ConversionIssue.LabelsOrGotos_JavaToPython);
                                                                        line = Comments
                                                                            .CommentOut(line);
                                                                        skipToOutput = true;
                                                                    }
                                                                    else if (TextUtilities.StartsWithAt(line, 0,
                                                                                 JavaKeywords
                                                                                     .BREAK_KEYWORD, true, false, true))
                                                                    {
                                                                        // A break reaching here is one the block-keyword
                                                                        // check did not classify. It is commented out with
                                                                        // the same labels/goto issue.
                                                                        ConversionErrors.AddError(ConversionIssue.LabelsOrGotos_JavaToPython);
                                                                        line = Comments
                                                                            .CommentOut(line);
                                                                        skipToOutput = true;
                                                                    }
                                                                    else if (TextUtilities.StartsWithAt(line, 0,
                                                                                 JavaKeywords
                                                                                     .CONTINUE_KEYWORD, true, false, true))
                                                                    {
                                                                        // Every continue reaching this branch is commented
                                                                        // out with the labels/goto issue.
                                                                        ConversionErrors.AddError(ConversionIssue.LabelsOrGotos_JavaToPython);
                                                                        line = Comments
                                                                            .CommentOut(line);
                                                                        skipToOutput = true;
                                                                    }
                                                                    else if (TextUtilities.StartsWithAt(line, 0,
                                                                                 JavaKeywords
                                                                                     .SYNCHRONIZED_KEYWORD, true, false, true))
                                                                    {
                                                                        // synchronized has no Python equivalent. An issue is
                                                                        // recorded, the brace is consumed and a block is
                                                                        // pushed so the body keeps its nesting, and the
                                                                        // header line itself continues to the common
                                                                        // rewrites.
                                                                        ConversionErrors.AddError(ConversionIssue.SynchronizedBlock_JavaToPython);
                                                                        StatementConverter.ConsumeHeaderBrace(lines, index);
                                                                        state.BlockStack.Push(
                                                                            new StackedClassOrBlockDescriptor(
                                                                                CodeBlockKind.SynchronizedBlock));
                                                                    }
                                                                    else if (isStatement && TextUtilities.StartsWithAt(line, 0,
                                                                                 JavaKeywords
                                                                                     .TRY_KEYWORD, true, false, true))
                                                                    {
                                                                        // rewrittenAsTry means the lines were restructured
                                                                        // and index stepped back, so the loop re-reads them.
                                                                        // Otherwise the with line built by the helper is
                                                                        // appended.
                                                                        ConvertTryWithResources(ref line, lines, ref index,
                                                                            state, out bool rewrittenAsTry);
                                                                        if (rewrittenAsTry) continue;
                                                                        skipToOutput = true;
                                                                    }
                                                                }

                                                                if (!skipToOutput)
                                                                {
                                                                    // Common tail for statements: array creation,
                                                                    // statement endings, static-qualifier prefixing and
                                                                    // cast cleanups.
                                                                    StatementConverter.ConvertArrayCreation(ref line);
                                                                    StatementConverter.ConvertStatementTail(ref line, lines, index, output,
                                                                        out bool startsNestedIf, "");
                                                                    // The statement tail found a nested if. The top
                                                                    // block is switched to an else block if needed and
                                                                    // marked as entered, then an IfBlock is pushed so
                                                                    // the nested if's body indents one level deeper.
                                                                    if (startsNestedIf)
                                                                    {
                                                                        state.BlockStack.Peek().SetElseIfBlockContextToElseBlockIfNeeded();
                                                                        state.BlockStack.Peek()
                                                                            .FinishedProcessingBlockInfo();
                                                                        state.BlockStack.Push(
                                                                            new StackedClassOrBlockDescriptor(
                                                                                CodeBlockKind.IfBlock));
                                                                    }

                                                                    // A non-empty qualifier from the context is applied
                                                                    // to the calls on the line.
                                                                    string qualifier = ConversionContext.Current
                                                                        .StatementQualifier;
                                                                    if (qualifier.Length > 0)
                                                                    {
                                                                        JavaConstructs.QualifyCalls(ref line, qualifier);
                                                                    }

                                                                    Helpers.ConvertClassLiteralCasts(ref line);
                                                                    Helpers.ConvertDoubleParenCasts(ref line);
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // Static-import qualification applies to statement,
                                                    // field and method-header lines. The flag tells it
                                                    // whether the line declares variables.
                                                    if (!skipToOutput)
                                                    {
                                                        switch (lineKind)
                                                        {
                                                            case JavaLineType.Other:
                                                            case JavaLineType.FieldDeclaration:
                                                            case JavaLineType.AbstractMethodHeader:
                                                            case JavaLineType.MethodHeader:
                                                                ModuleImports.QualifyStaticImports(ref line,
                                                                    isLocalDeclaration || isFieldDeclaration);
                                                                break;
                                                        }

                                                        // The reference rewrites run only for statement and
                                                        // field lines. Each call sees the same className,
                                                        // declaration flag and state, and adds to the shared
                                                        // replacements list.
                                                        if (lineKind == JavaLineType.Other ||
                                                            lineKind == JavaLineType.FieldDeclaration)
                                                        {
                                                            // In snippet mode, declared types are recorded for
                                                            // later use; creations and static calls are recorded
                                                            // only on statement lines.
                                                            if (App.IsSnippetConversion)
                                                            {
                                                                TypeUsage.RecordDeclaration(line);
                                                                if (lineKind == JavaLineType.Other)
                                                                    TypeUsage
                                                                        .RecordCreationsAndStaticCalls(line);
                                                            }

                                                            JavaConstructs.NoteThisInAnonymousClass(ref line);
                                                            Helpers.ConvertInstanceof(ref line);
                                                            // "X.class.getName()" becomes "X.__name__".
                                                            line = TextUtilities.ReplaceCode(line,
                                                                ".class.getName()", ".__name__", true, false, true);
                                                            StatementConverter.ConvertAssignmentsWithinExpressions(ref line,
                                                                isFieldDeclaration || isLocalDeclaration);

                                                            TargetData.Instance.AddOuterInstanceArguments(ref line,
                                                                false);

                                                            TargetData.Instance.QualifyNestedTypeNames(ref line,
                                                                false);

                                                            string className = ConversionContext.Current.ClassName();
                                                            TargetData.Instance.ReplaceMemberReferences(ref line,
                                                                className, isLocalDeclaration || isFieldDeclaration,
                                                                replacements, state);

                                                            TargetData.Instance.ReplaceOuterMemberReferences(ref line,
                                                                className, isLocalDeclaration || isFieldDeclaration,
                                                                replacements, state);

                                                            TargetData.Instance.ReplaceQualifiedMemberReferences(ref line,
                                                                className, isLocalDeclaration || isFieldDeclaration,
                                                                replacements, state);

                                                            // Local-variable replacement runs only for statement
                                                            // lines, not for field declarations.
                                                            if (lineKind == JavaLineType.Other)
                                                                TargetData.Instance.ReplaceLocalVariables(
                                                                    ref line, className, isLocalDeclaration, replacements,
                                                                    state);

                                                            TargetData.Instance.ReplaceMethodCalls(ref line,
                                                                className, isLocalDeclaration || isFieldDeclaration,
                                                                replacements, state);

                                                            TargetData.Instance.ReplaceOuterMethodCalls(ref line,
                                                                className, isLocalDeclaration || isFieldDeclaration,
                                                                replacements, state);

                                                            TargetData.Instance
                                                                .ReplaceConstructorCalls(ref line,
                                                                    className, isLocalDeclaration || isFieldDeclaration,
                                                                    replacements, state);

                                                            TargetData.Instance.ReplaceQualifiedMethodCalls(ref line,
                                                                className, isLocalDeclaration || isFieldDeclaration,
                                                                replacements, state);

                                                            JavaConstructs.ConvertOuterThis(ref line);
                                                            JavaLibraryConversion.ConvertArrayMethods(ref line);

                                                            // Java's >>> has no Python operator, so it gets its
                                                            // own conversion before method references.
                                                            StatementConverter.ConvertUnsignedRightShift(ref line);

                                                            StatementConverter.ConvertMethodReferences(ref line);
                                                        }
                                                    }
                                                }
                                            }

                                            if (!skipToOutput)
                                            {
                                                // Runs for every line that reached here, headers
                                                // included, applying all replacements collected
                                                // above at once.
                                                Replacement.ApplyAll(ref line,
                                                    replacements);

                                                // Library and operator rewrites apply only to
                                                // statement lines. In a top-level run, variables
                                                // whose scope has ended are dropped first so lookups
                                                // do not match them.
                                                if (lineKind == JavaLineType.Other)
                                                {
                                                    if (!isSubConversion)
                                                        TargetData.Instance.RemoveOutOfScopeVariables();

                                                    StatementConverter.ExtractIncrements(ref line);
                                                    StatementConverter.ConvertExceptionMembers(ref line);
                                                    Operators.ConvertIntegerDivision(ref line);
                                                    JavaLibraryConversion.ConvertStringStaticMethods(ref line);
                                                    JavaLibraryConversion.ConvertWrapperMethods(ref line);
                                                    JavaLibraryConversion.ConvertObjectMethods(ref line,
                                                        ref state.NeedsCopyImport);
                                                    JavaLibraryConversion.ConvertEnumMethods(ref line);
                                                    JavaLibraryConversion.ConvertMathMethods(ref line,
                                                        importHelper, ref state.NeedsRandomImport);
                                                    // Once any converted line contains the word "math.",
                                                    // the math import is requested and stays requested.
                                                    if (!state.NeedsMathImport)
                                                        state.NeedsMathImport =
                                                            TextUtilities.IndexOfWord(line,
                                                                "math.", 0, true) > -1;
                                                    JavaLibraryConversion.ConvertCharacterMethods(ref line,
                                                        importHelper);
                                                    JavaLibraryConversion
                                                        .ConvertConsoleMethods(ref line,
                                                            importHelper);
                                                    JavaLibraryConversion.ConvertStringLiterals(ref line);
                                                    JavaLibraryConversion.ConvertDateTimeTypes(ref line,
                                                        ref state.NeedsDatetimeImport);
                                                }

                                                // new expressions are converted for statement and
                                                // field lines only.
                                                if (lineKind == JavaLineType.Other ||
                                                    lineKind == JavaLineType.FieldDeclaration)
                                                    Helpers.ConvertNewExpressions(ref line);

                                                // An ElseIfBlock still waiting for its brace, met by
                                                // a statement whose text now starts with "if", is
                                                // switched to an else block and marked as entered.
                                                // An IfBlock is then pushed for the inner if.
                                                if (lineKind == JavaLineType.Other &&
                                                    state.BlockStack.Count > 0 &&
                                                    state.BlockStack.Peek().JavaContext == CodeBlockKind.ElseIfBlock &&
                                                    state.BlockStack.Peek().Status == ParseState.None &&
                                                    Ordinal.StartsWith(line.TrimStart(),
                                                        "if"))
                                                {
                                                    state.BlockStack.Peek().SetElseIfBlockContextToElseBlockIfNeeded();
                                                    state.BlockStack.Peek().FinishedProcessingBlockInfo();
                                                    state.BlockStack.Push(
                                                        new StackedClassOrBlockDescriptor(CodeBlockKind.IfBlock));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Error notes gathered for this line are written before the line itself.
                    if (!isSubConversion)
                        ConversionErrors.WriteNotes(output);

                    // The base list goes before the colon. For example, "class Dog" with
                    // "(Animal)" becomes "class Dog(Animal):". Class and interface headers add no
                    // colon themselves when a base list is set.
                    if (baseClassList.Length > 0)
                    {
                        line = line.TrimEnd(':') + baseClassList + ":";
                        baseClassList = "";
                    }

                    // Lines are joined with CRLF, and trailing semicolons are stripped from every
                    // line here, which is how Java statement ends disappear.
                    if (output.Length == 0)
                        output.Append(line.TrimEnd(';'));
                    else
                        output.Append("\r\n" + line.TrimEnd(';'));

                    // The trailing comment is reattached with the Java comment marker; FinalPass
                    // converts it.
                    if (trailingComment.Length > 0)
                        output.Append(" " + Comments.LineComment + trailingComment);

                    // After the do-while condition assignment is appended, the DoWhileBlock is
                    // popped and the scope at its former depth (Count + 1 after the pop) is
                    // closed.
                    if (isDoWhileCondition && state.BlockStack.Count > 0)
                    {
                        BlockCloser.PopBlock(state, false, out bool _, out bool _, out bool _, out bool _);
                        TargetData.Instance.CloseScope(state.BlockStack.Count + 1);
                    }

                    // In snippet mode, when the last non-blank line is inside a method, the method
                    // is ended here so that its end-of-method work still happens.
                    if (state.InMethod && !isSubConversion && App.IsSnippetConversion &&
                        CodeAnalysis.NextNonBlankLine(lines,
                            index + 1) == -1)
                    {
                        EndMethod(state, line, lines, ref lineIndex, output);
                    }
                }
                catch (Exception exception)
                {
                    // The exception is reported into the output, and the loop continues with the
                    // next line.
                    ConversionErrors.ReportException(output, isSubConversion, exception);
                }
            }

            // Imports are inserted at position 0 one at a time, so the last one inserted comes
            // first. The final order is enum, copy, datetime, random, math, then one blank line
            // before the code.
            if (!isSubConversion)
            {
                if (state.NeedsMathImport || state.NeedsRandomImport || state.NeedsDatetimeImport ||
                    state.NeedsCopyImport || state.NeedsEnumImport)
                    output.Insert(0, "\r\n");
                if (state.NeedsMathImport)
                    output.Insert(0, "import math\r\n");
                if (state.NeedsRandomImport)
                    output.Insert(0, "import random\r\n");
                if (state.NeedsDatetimeImport)
                    output.Insert(0, "import datetime\r\n");
                if (state.NeedsCopyImport)
                    output.Insert(0, "import copy\r\n");
                if (state.NeedsEnumImport)
                    output.Insert(0, "from enum import Enum\r\n");
            }

            // Pass time is computed from TickCount differences, in milliseconds.
            if (logTimings)
                General_Functions.RecordPassTime(logName, System.Environment.TickCount - startTicks, "MP");

            return output.ToString();
        }

        /// <summary>
        /// Second pass. It rewrites each line's surface syntax (comment markers, keywords and
        /// literals, super calls, numeric suffixes, else-if merging, lambdas, operators), then
        /// applies whole-text string replacements and an optional file header. Unlike MainPass it
        /// keeps no block state; a line is handled alone except where a helper reads neighbouring
        /// lines. The line limit applies unless ignoreLineLimit is set.
        /// </summary>
        public static string FinalPass(string source, string logName, bool ignoreLineLimit = false)
        {
            int startTicks = System.Environment.TickCount;
            StringBuilder output = new StringBuilder();
            List<string> lines = new List<string>(TextUtilities.ConvertToLinesArray(source));
            // Counts only converted code lines (non-blank, non-comment, longer than one character)
            // for the line limit.
            int convertedLineCount = 0;
            bool logTimings = General_Functions._Record_Last_Cancelled_Conversion_Lines_Parsed;
            int index = -1;
            while (index < lines.Count - 1)
            {
                if (App.IsCancelled) return "";
                index++;
                int lineIndex = index;

                string line = lines[index].TrimEnd('\r');
                // Lines marked ignore in this pass's list are skipped with no output.
                if (line == "ignore") continue;
                if (logTimings)
                    General_Functions.RecordLineParsed(line, "FinalPass", logName, false);

                ConversionErrors.BeginLine();
                bool appendWithoutNewline = false;
                string trailingComment = "";
                try
                {
                    bool isComment = false;
                    if (line.Trim().Length != 0)
                    {
                        // A line longer than one character that starts with the Java line comment
                        // gets // replaced by #, and then skips all code rewrites.
                        if (line.Trim().Length > 1 && TextUtilities.StartsWithAt(line, 0, Comments.LineComment, true, true, true))
                        {
                            isComment = true;
                            line = TextUtilities.ReplaceCode(line, "//", "#", false, false,
                                true);
                        }

                        if (line.Trim().Length > 1 && !isComment)
                        {
                            // When the limit is active and reached, the loop stops. The output so
                            // far still gets string replacements and the header.
                            if (!ignoreLineLimit && App.LineLimitActive)
                            {
                                if (App.LineLimitReached(++convertedLineCount, output))
                                    break;
                            }

                            App.CurrentLine = line;

                            // The trailing comment is split off before the word replacements, so
                            // comment text is not rewritten.
                            Comments.SplitTrailingComment(ref line, out trailingComment);

                            // Whole-word replacements. For example, "this.x = null" becomes
                            // "self.x = None". "super(a)" becomes "super().__init__(a)", the
                            // Python form of a base-constructor call.
                            line = TextUtilities.ReplaceWord(line, "throw", "raise", true, true);
                            line = TextUtilities.ReplaceWord(line, "true", "True", true, true);
                            line = TextUtilities.ReplaceWord(line, "false", "False", true, true);
                            line = TextUtilities.ReplaceWord(line, "this", "self", true, true);
                            line = TextUtilities.ReplaceWord(line, "null", "None", true, true);
                            line = TextUtilities.ReplaceWord(line, "super(", "super().__init__(", true, true);

                            // Handles the remaining super. uses. When the member is called (the
                            // next non-space character is '('), super becomes super():
                            // "super.run()" becomes "super().run()". Otherwise super becomes self:
                            // "super.count" becomes "self.count". Each search starts one past the
                            // last match, and matches not followed by '.' are left alone.
                            int superIndex = -1;
                            while ((superIndex = TextUtilities.IndexOfWord(line,
                                       JavaKeywords.SUPER_KEYWORD, superIndex + 1, true)) > -1)
                            {
                                if (superIndex + JavaKeywords.SUPER_KEYWORD.Length < line.Length &&
                                    line[superIndex + JavaKeywords.SUPER_KEYWORD.Length] == '.')
                                {
                                    int memberStart = superIndex + JavaKeywords.SUPER_KEYWORD.Length +
                                                      1;
                                    string memberName = Identifiers
                                        .GetIdentifierAt(line.Substring(memberStart), 0);
                                    if (TextUtilities.NextNonSpaceChar(line,
                                            memberStart + memberName.Length) == '(')
                                    {
                                        line = TextUtilities.ReplaceAt(line, superIndex,
                                            JavaKeywords.SUPER_KEYWORD.Length,
                                            JavaKeywords.SUPER_KEYWORD + "()");
                                    }
                                    else
                                    {
                                        line = TextUtilities.ReplaceAt(line, superIndex,
                                            JavaKeywords.SUPER_KEYWORD.Length, "self");
                                    }
                                }
                            }

                            // Numeric suffixes are dropped, for example 2.5D becomes 2.5 and 10L
                            // becomes 10, before named numeric constants are converted.
                            NumericLiterals.ConvertSuffixes(ref line, "D", "");
                            NumericLiterals.ConvertSuffixes(ref line, "L", "");
                            StatementConverter.ConvertNumericConstants(ref line);
                            // When the helper merges this line into an elif with following lines,
                            // it has dealt with the output itself and nothing more is appended.
                            if (CodeAnalysis.MergeElseIf(line, lines, ref lineIndex,
                                    trailingComment)) continue;

                            // Java arrows become Python lambdas. With parentheses, each parameter
                            // keeps only its name: "(int a, int b) -> a + b" becomes "lambda a, b
                            // : a + b", and "() ->" becomes "lambda :". Without parentheses, the
                            // identifier before the arrow is used: "x -> x * 2" becomes "lambda x
                            // : x * 2". An arrow at index 0 ends the loop, since a match must be
                            // greater than 0.
                            int arrowIndex = -1;
                            while ((arrowIndex = TextUtilities.IndexOfCode(line, "->", arrowIndex + 1, false, true)) > 0)
                            {
                                if (App.IsCancelled) break;

                                if (TextUtilities.PreviousNonSpaceChar(line, arrowIndex - 1) == ')')
                                {
                                    // The parenthesis nearest before the arrow closes the
                                    // parameter list. FindOpening locates its match, and -1 leaves
                                    // the arrow untouched.
                                    int closeParen = line.LastIndexOf(')', arrowIndex - 1);
                                    int openParen = Brackets.FindOpening(line, closeParen);
                                    if (openParen > -1)
                                    {
                                        string parameterList =
                                            Brackets.TextBetween(line, openParen, closeParen);
                                        if (parameterList.Length > 0)
                                        {
                                            string lambdaParameters = "";
                                            string[] parameters = TextUtilities.SplitOutsideBrackets(parameterList, ',', false);
                                            for (int parameterIndex = 0; parameterIndex < parameters.Length; parameterIndex++)
                                            {
                                                if (parameterIndex > 0)
                                                    lambdaParameters += ", ";
                                                string parameter = parameters[parameterIndex].Trim();
                                                string parameterName;
                                                // A parameter containing a space has a declared
                                                // type, so only its last word, the name, is kept.
                                                if (parameter.Contains(" "))
                                                {
                                                    parameterName =
                                                        Identifiers.LastWord(parameter, -1);
                                                }
                                                else
                                                {
                                                    parameterName = parameter;
                                                }

                                                lambdaParameters += parameterName;
                                            }

                                            // Replaces everything from the opening parenthesis
                                            // through the end of "->" with the lambda head, so the
                                            // body text after the arrow stays.
                                            line = TextUtilities.ReplaceAt(line, openParen,
                                                arrowIndex + "->".Length - openParen,
                                                "lambda " + lambdaParameters + " :");
                                        }
                                        else
                                        {
                                            line = TextUtilities.ReplaceAt(line, openParen,
                                                arrowIndex + "->".Length - openParen, "lambda :");
                                        }
                                    }
                                }
                                else
                                {
                                    string singleParameter =
                                        Identifiers.IdentifierEndingAt(line, arrowIndex - 1);
                                    if (singleParameter.Length > 0)
                                    {
                                        // The last occurrence of the name before the arrow is the
                                        // parameter itself; the replacement covers it through the
                                        // end of the arrow.
                                        int parameterStart = Ordinal.LastIndexOf(line, singleParameter, arrowIndex - 1);
                                        line = TextUtilities.ReplaceAt(line, parameterStart,
                                            arrowIndex + "->".Length - parameterStart,
                                            "lambda " + singleParameter + " :");
                                    }
                                }
                            }

                            // Operators and length calls are converted after the lambdas, and any
                            // Python notes raised for this line are written before it.
                            Operators.ConvertOperators(ref line);
                            CodeAnalysis.ConvertLengthCalls(ref line);
                            ConversionErrors.WritePythonNotes(output);
                        }

                        // Applies to every non-blank line, comments included.
                        line = TextUtilities.NormalizeFinalLine(line);

                        if (isComment)
                        {
                            // A comment left empty by conversion may be consumed here, in which
                            // case nothing is appended.
                            JavaConstructs.SkipEmptyComment(line, output, lines, index, out bool commentConsumed);
                            if (commentConsumed) continue;
                        }
                    }

                    if (line.IndexOf('.') > -1 && line.Length > "BelmeVex".Length)
                    {
                        line = TextUtilities.ReplaceWord(line, "BelmeVex.", "global::", true, true);
                    }

                    if (isComment)
                    {
                        // Comment lines are formatted by the Python target options after
                        // normalisation.
                        line = Options.PythonTargetOptions.FormatComment(line);
                    }

                    // Repeated blank lines are collapsed by skipping the append.
                    if (LineChecks.SkipRepeatedBlankLine(line, output)) continue;

                    // The first line is appended bare; every later one is appended after a CRLF.
                    if (output.Length == 0 | appendWithoutNewline)
                        output.Append(line);
                    else
                        output.Append("\r\n" + line);

                    // The trailing comment comes back as a # comment, formatted the same way as
                    // whole-line comments.
                    if (trailingComment.Length > 0)
                        output.Append(" " + Options.PythonTargetOptions.FormatComment("#" + trailingComment));
                }
                catch
                {
                    // Any failure is reported into the output, and the loop goes on with the next
                    // line.
                    ConversionErrors.ReportFailure(output);
                }
            }

            string result = output.ToString();
            // String replacements run on the whole converted text, after every line is done.
            StringReplacements.Apply(ref result);

            if (logTimings)
                General_Functions.RecordPassTime(logName, System.Environment.TickCount - startTicks, "FP");

            // A file header is added only for named conversions (non-empty logName), and only when
            // one is configured.
            if (logName.Length > 0 && Options.General.FileHeader.Length > 0)
            {
                result = Options.General.FileHeader + result;
            }

            return result;
        }

        /// <summary>
        /// Resets method-level state when a method's body ends, either at its closing brace or at
        /// the last line of a snippet. If the method was the static initializer, a call to
        /// _static_initializer() is appended after a blank line, outdented one unit from the given
        /// line's indentation. Pending anonymous classes are then written.
        /// </summary>
        private static void EndMethod(ConversionState state, string line, List<string> lines, ref int lineIndex,
            StringBuilder output)
        {
            ConversionContext.Current.MethodEnded();
            state.InMethod = false;
            state.IsConstructor = false;
            state.IsStaticMethod = false;
            state.ReturnTypeInfo = null;

            if (state.HasStaticInitializer)
            {
                output.Append("\r\n\r\n" +
                              TextUtilities.Outdent(TextUtilities.GetIndentation(line), PyFormatting.Indent.Length) +
                              "_static_initializer()");

                state.HasStaticInitializer = false;
            }

            ScopeResets.ResetMethod();
            AnonymousClasses.WritePending(lines, ref lineIndex);
        }

        public static void ConvertMethodHeader(ref string line, ConversionState state, List<string> lines,
            int lineIndex, StringBuilder output)
        {
            // Header conversion starts method-level mode. Static detection looks for the word
            // static anywhere in the header.
            state.InMethod = true;
            state.IsStaticMethod =
                TextUtilities.IndexOfWord(line, JavaKeywords.STATIC_KEYWORD,
                    0, true) > -1;
            // The full declaration, which may span several lines, is recorded before the header is
            // rewritten.
            ConversionContext.Current.SetMethodDeclaration(TextUtilities.GetStatementText(lines, lineIndex));

            // Returns the method name, generic return info and the constructor flag through out
            // parameters; the constructor flag goes straight into the state.
            Helpers.ConvertMethodHeader(ref line, ConversionContext.Current.ClassName(), false, out bool _, out string methodName,
                out TypeReference genericInfo, true, out int _,
                out state.IsConstructor);

            if (methodName == "_static_initializer")
            {
                state.HasStaticInitializer = true;
            }

            // Return statements in the body use this converter. With no generic info, none is
            // kept, so returns are left as they are.
            if (genericInfo != null)
            {
                state.ReturnTypeInfo = new ValueConverter(genericInfo.Name, genericInfo.TypeArguments, genericInfo.ArraySuffix);
            }
            else
            {
                state.ReturnTypeInfo = null;
            }

            // Constructor bodies are prepared only when the next non-blank line is the opening
            // brace.
            if (state.IsConstructor)
            {
                int openBraceIndex =
                    CodeAnalysis.NextNonBlankLine(lines,
                        lineIndex + 1);
                if (openBraceIndex > -1 && TextUtilities.StartsWithAt(lines[openBraceIndex], 0, '{', true))
                {
                    // Non-static, non-enum constructors of a type that needs an outer instance get
                    // it as an extra first parameter and store it on this.
                    bool addOuterInstance = !state.IsStaticMethod && !state.InEnum &&
                                            ConversionContext.Current.NeedsOuterInstance;
                    int firstStatementIndex =
                        CodeAnalysis.NextNonBlankLine(lines,
                            openBraceIndex + 1);
                    string firstStatement = lines[firstStatementIndex];
                    string bodyIndent = TextUtilities.GetIndentation(line);
                    // Inside a nested type whose header has more than one indent unit, one unit is
                    // stripped from the indentation used for inserted lines.
                    if (ConversionContext.Current.NestedDepth > 0 && bodyIndent.Length > PyFormatting.Indent.Length)
                    {
                        bodyIndent = bodyIndent.Substring(PyFormatting.Indent.Length);
                    }

                    // callsSuper is checked only when the first statement is not a this(...) call.
                    bool callsThis = TextUtilities.StartsWithAt(firstStatement, 0,
                        JavaKeywords.THIS_KEYWORD + "(", true, true, true);

                    bool callsSuper = !callsThis && TextUtilities.StartsWithAt(firstStatement, 0,
                        JavaKeywords.SUPER_KEYWORD + "(", true, true, true);

                    int insertIndex;
                    // With no this(...) or super(...) call, insertion starts at the brace. If the
                    // base class's constructor also needs an outer instance, a super(outer) call
                    // is inserted before the first statement and insertion continues after it.
                    if (!callsThis && !callsSuper)
                    {
                        insertIndex = openBraceIndex;
                        if (addOuterInstance)
                        {
                            TypeReference baseClass = TargetData.Instance
                                .GetBaseClass(ConversionContext.Current.PackageName, ConversionContext.Current.TypePath);
                            if (baseClass != null)
                            {
                                TargetType baseInfo = TargetData.Instance.FindType(baseClass.Name);
                                if (baseInfo != null && baseInfo.ConstructorNeedsOuterInstance)
                                {
                                    string outerArgument = JavaConstructs.OuterArgument(baseClass.QualifiedName,
                                        ConversionContext.Current.QualifiedTypeName);
                                    insertIndex = firstStatementIndex;

                                    lines.Insert(insertIndex,
                                        JavaKeywords.SUPER_KEYWORD + "(" + outerArgument + ");");
                                }
                            }
                        }
                    }
                    else
                    {
                        // With a this(...) or super(...) call first, inserted lines go after that
                        // call.
                        insertIndex = firstStatementIndex;
                        if (addOuterInstance)
                        {
                            // The outer instance name is put first in the this(...) arguments,
                            // followed by ", " when other arguments exist. For example, "this(a)"
                            // becomes "this(<OuterInstanceName>, a)".
                            if (callsThis)
                            {
                                int argumentsStart = firstStatement.IndexOf('(');
                                if (Brackets
                                        .InnerText(firstStatement, argumentsStart).Length == 0)
                                {
                                    firstStatement = firstStatement.Insert(argumentsStart + 1,
                                        JavaConstructs.OuterInstanceName);
                                }
                                else
                                {
                                    firstStatement = firstStatement.Insert(argumentsStart + 1,
                                        JavaConstructs.OuterInstanceName + ", ");
                                }

                                lines[firstStatementIndex] = firstStatement;
                            }
                            else if (callsSuper)
                            {
                                // A super(...) call that does not already pass the outer instance
                                // first is rebuilt. A synthetic "x = new Base<T>(args)" is passed
                                // through AddOuterInstanceArguments, and its resulting argument
                                // list is reused after super, so the call gets whatever outer
                                // argument a creation of the base would get.
                                TypeReference baseClass = TargetData.Instance
                                    .GetBaseClass(ConversionContext.Current.PackageName,
                                        ConversionContext.Current.TypePath);
                                if (baseClass != null)
                                {
                                    int argumentsStart = firstStatement.IndexOf('(');
                                    string arguments = firstStatement.Substring(argumentsStart);
                                    if (!TextUtilities.StartsWithAt(arguments, 1, JavaConstructs.OuterInstanceName,
                                            true, true, true))
                                    {
                                        string creation = "x = new " + baseClass.Name + baseClass.TypeArguments + arguments;
                                        TargetData.Instance.AddOuterInstanceArguments(ref creation, false);

                                        int creationArgumentsStart = creation.IndexOf('(');
                                        if (creationArgumentsStart > -1)
                                        {
                                            firstStatement = TextUtilities.GetIndentation(firstStatement) +
                                                             JavaKeywords.SUPER_KEYWORD +
                                                             creation.Substring(creationArgumentsStart);
                                            lines[firstStatementIndex] = firstStatement;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The outer parameter is added to the header unless it is already there.
                    // "this.<name> = <name>;" is inserted in the body after the insert point, and
                    // the name is registered as a local of the outer type. A blank line follows it
                    // when the class has instance fields.
                    if (addOuterInstance)
                    {
                        int parametersStart = line.IndexOf('(');
                        string parameters = Brackets.TextBetween(line, parametersStart);
                        if (Ordinal.IndexOf(parameters,
                                JavaConstructs.OuterInstanceName) == -1)
                        {
                            string outerType = ConversionContext.Current.OuterTypeName;
                            if (parameters.Length == 0)
                            {
                                line = line.Insert(parametersStart + 1, JavaConstructs.OuterInstanceName);
                            }
                            else
                            {
                                line = line.Insert(parametersStart + 1,
                                    JavaConstructs.OuterInstanceName + ", ");
                            }

                            insertIndex++;
                            lines.Insert(insertIndex,
                                bodyIndent + PyFormatting.Indent + "this." + JavaConstructs.OuterInstanceName +
                                " = " + JavaConstructs.OuterInstanceName + ";");

                            TargetData.Instance.AddLocalVariable(
                                JavaConstructs.OuterInstanceName, 0, false, outerType, "",
                                ConversionContext.Current.QualifiedTypeName);

                            if (InstanceFieldTracker.CurrentClassHasInstanceFields)
                            {
                                insertIndex++;
                                lines.Insert(insertIndex, "");
                            }
                        }
                    }

                    // For non-static constructors of classes with instance fields: with one
                    // constructor, the field comments go straight into its body after the brace.
                    // With several, each constructor not starting with this(...) gets a call to
                    // the shared initializer method; a this(...) call reaches another constructor
                    // that makes the call.
                    if (!state.IsStaticMethod && InstanceFieldTracker.CurrentClassHasInstanceFields)
                    {
                        TargetType classInfo = TargetData.Instance
                            .CurrentType;
                        if (classInfo != null)
                        {
                            if (classInfo.ConstructorCount == 1)
                            {
                                InstanceFieldTracker.InsertInstanceFieldComments(lines, ref openBraceIndex, bodyIndent);
                            }
                            else if (classInfo.ConstructorCount > 1)
                            {
                                int nextStatementIndex =
                                    CodeAnalysis.NextNonBlankLine(
                                        lines, openBraceIndex + 1);
                                if (nextStatementIndex > -1 && !Ordinal.StartsWith(
                                        lines[nextStatementIndex].TrimStart(), "this("))
                                {
                                    openBraceIndex++;
                                    lines.Insert(openBraceIndex, bodyIndent + "this." + PyFormatting.InitializerMethodName + "();");
                                    openBraceIndex++;
                                    lines.Insert(openBraceIndex, "");
                                }
                            }
                        }
                    }
                }
            }

            // Java's final has no Python counterpart in a header, so it is removed.
            line = TextUtilities.ReplaceWord(line, JavaKeywords.FINAL_KEYWORD + " ", "", false, true);

            bool isMainEntryPoint = false;
            // A static main with exactly one parameter is the entry point. It keeps its name, and
            // it may trigger a generated main function when that option is on.
            if (state.IsStaticMethod && methodName == "main" &&
                TextUtilities.StartsWithAt(line, 0, "static main(", true, true, true))
            {
                int parametersStart = line.IndexOf('(');
                if (Brackets.FindClosing(line, parametersStart) > -1)
                {
                    string parameters = Brackets.TextBetween(line, parametersStart);
                    if (parameters.Length > 0 && TextUtilities.SplitOutsideBrackets(parameters, ',', false).Length == 1)
                    {
                        isMainEntryPoint = true;
                        if (Options.MainFunctionOptions.GenerateMainFunction)
                            ConversionErrorManager.CreateMainFunction();
                    }
                }
            }

            // Other non-constructor methods may be renamed by target data. A non-None access level
            // is recorded under the old name before the rename.
            if (!isMainEntryPoint && !state.IsConstructor &&
                TargetData.Instance.TryGetCurrentMethodNewName(
                    out string newMethodName, out EnumeratedTargetCodeAccessLevels renameKind))
            {
                if (renameKind != EnumeratedTargetCodeAccessLevels.None)
                {
                    TargetData.Instance.SetAccessLevel(methodName, renameKind);
                }

                line = TextUtilities.ReplaceWord(line, methodName, newMethodName, false, true);
                methodName = newMethodName;
            }

            // The header gets the def keyword after its indentation.
            line = TextUtilities.GetIndentation(line) + "def " + line.TrimStart();

            // @staticmethod is appended to the output directly, so it lands on the line before
            // def. Static constructors get no decorator. The static word is then removed.
            if (state.IsStaticMethod)
            {
                if (!state.IsConstructor)
                    output.Append("\r\n" + TextUtilities.GetIndentation(line) + "@staticmethod");

                line = TextUtilities.ReplaceWord(line, "static ", "", false, true);
            }
            else
            {
                // A constructor is renamed to __init__, using the class name when there is one and
                // the method name otherwise. Several constructors in one class record an issue,
                // since Python keeps only one __init__.
                if (state.IsConstructor)
                {
                    string className = ConversionContext.Current.ClassName();

                    if (className.Length > 0)
                    {
                        TargetType classInfo = TargetData.Instance
                            .CurrentType;
                        if (classInfo != null && classInfo.ConstructorCount > 1)
                            ConversionErrors.AddError(ConversionIssue.MultipleConstructors_PythonTarget);

                        line = TextUtilities.ReplaceWord(line, className, "__init__", false, true);
                    }
                    else
                    {
                        line = TextUtilities.ReplaceWord(line, methodName, "__init__", false, true);
                    }
                }

                // self is put first in instance method parameters. For example, "def run()"
                // becomes "def run(self)", and "def add(int x)" becomes "def add(self, int x)".
                int parametersStart = line.IndexOf('(');
                if (parametersStart > -1)
                {
                    if (TextUtilities.NextNonSpaceChar(line, parametersStart + 1) == ')')
                    {
                        line = line.Insert(parametersStart + 1, "self");
                    }
                    else
                    {
                        line = line.Insert(parametersStart + 1, "self, ");
                    }
                }
            }

            line = line + ":";

            // The header's brace is consumed and a MethodBlock pushed, so the body indents one
            // level deeper.
            StatementConverter.ConsumeHeaderBrace(lines, lineIndex);
            state.BlockStack.Push(new StackedClassOrBlockDescriptor(CodeBlockKind.MethodBlock));
        }

        /// <summary>
        /// Rewrites a for header. A classic three-part for becomes "for v in range(start, end[,
        /// step]):" when the analyser recognises a counted loop. Otherwise convertedToWhile tells
        /// the caller to build a while loop, and the line is left for it. A for-each loop becomes
        /// "for item in collection:", with the item registered as a local of its declared or
        /// inferred type.
        /// </summary>
        private static void ConvertForLoop(ref string line, ConversionState state, List<string> lines, int lineIndex,
            out bool convertedToWhile)
        {
            convertedToWhile = false;

            int openParen = line.IndexOf('(');
            // A ';' inside the parentheses means a three-part for; anything else is handled as a
            // for-each.
            if (TextUtilities.IndexOfCode(Brackets.InnerText(line,
                    openParen), ';', 0) > -1)
            {
                ControlStatements.SplitForHeader(line, out string initializer, out string condition, out string update);

                StatementConverter.AnalyzeCountedFor(initializer, condition, update, lines, lineIndex, out convertedToWhile,
                    out string endValue, out string step, out string loopVariable, out string startValue,
                    out string loopVariableType);

                if (convertedToWhile) return;

                // The loop variable is registered one level deeper than the current stack, at the
                // depth of the loop body.
                if (loopVariableType.Length > 0)
                {
                    CodeAnalysis.SplitType(loopVariableType, out string declaredType,
                        out string typeArguments, out string typeSuffix);

                    TargetData.Instance.AddLocalVariable(loopVariable,
                        state.BlockStack.Count + 1, false, typeArguments, typeSuffix, declaredType);
                }

                // With start 0, end n and step "+1", the line becomes "for i in range(0, n):". Any
                // other step is passed as a third argument, so a step of -1 gives "range(0, n,
                // -1)".
                line = TextUtilities.GetIndentation(line) + "for " + loopVariable + " in range(" + startValue + ", " + endValue;

                if (step != "+1")
                    line = line + ", " + step;

                line = line + "):";
            }
            else
            {
                // Finds the for-each ':' separating declaration from collection. The collection is
                // the text after it, with its final character removed and trimmed.
                int colonIndex = TextUtilities.IndexOfWord(line, ":", 0, true);
                int declarationStart = openParen + 1;
                string declaration = line.Substring(declarationStart, colonIndex - declarationStart).Trim();
                string collection = line.Substring(colonIndex + 1).TrimStart();
                collection = collection.Remove(collection.Length - 1, 1).TrimEnd();
                string itemName;

                // If the declaration cannot be parsed, the method returns and the header is left
                // unchanged.
                if (VariableDeclarations.ParseVariableDeclaration(declaration, false, out string _, out string itemSuffix,
                        out List<string> itemNames, out bool _, out List<string> _,
                        out string itemTypeArguments, out bool _, out List<string> _, out bool _,
                        out string itemType, out bool typeIsInferred))
                    itemName = itemNames[0];
                else return;

                // For a declaration whose type is inferred, the item type comes from the
                // collection. keySet() gives the map's first type argument and values() the
                // second. entrySet() gives Map.Entry with the map's arguments. Iterable<T> gives
                // T, and anything else gives the type of iterable[0].
                if (typeIsInferred)
                {
                    string header = line.Substring(colonIndex + 1).Trim();
                    string iterable = header.Substring(0, header.Length - 1);

                    if (Ordinal.EndsWith(iterable, ".keySet()"))
                    {
                        if (TypeInference.InferType(iterable.Substring(0, iterable.Length - ".keySet()".Length), out string _,
                                out string keySetMapArguments, out string _, false, false))
                        {
                            itemType = GenericHelper.TypeArgumentAt(keySetMapArguments, 0);
                        }
                    }
                    else if (Ordinal.EndsWith(iterable, ".values()"))
                    {
                        if (TypeInference.InferType(iterable.Substring(0, iterable.Length - ".values()".Length), out string _,
                                out string valuesMapArguments, out string _, false, false))
                        {
                            itemType = GenericHelper.TypeArgumentAt(valuesMapArguments, 1);
                        }
                    }
                    else if (Ordinal.EndsWith(iterable, ".entrySet()"))
                    {
                        if (TypeInference.InferType(iterable.Substring(0, iterable.Length - ".entrySet()".Length), out string _,
                                out string entryMapArguments, out string _, false, false))
                        {
                            itemType = "java.util.Map.Entry";
                            itemTypeArguments = entryMapArguments;
                        }
                    }
                    else
                    {
                        if (TypeInference.InferType(iterable, out string iterableType, out string iterableTypeArguments,
                                out string _, false, false))
                        {
                            if (iterableTypeArguments.Length > 0 &&
                                (iterableType == "Iterable" || iterableType == "java.lang.Iterable"))
                            {
                                CodeAnalysis.SplitType(
                                    GenericHelper.SingleTypeArgument(iterableTypeArguments), out string elementType,
                                    out string elementTypeArguments, out string elementSuffix);

                                itemType = elementType;
                                itemTypeArguments = elementTypeArguments;
                                itemSuffix = elementSuffix;
                            }
                            else if (TypeInference.InferType(iterable + "[0]", out string indexedType,
                                         out string indexedTypeArguments, out string indexedSuffix, false, false))
                            {
                                itemType = indexedType;
                                itemTypeArguments = indexedTypeArguments;
                                itemSuffix = indexedSuffix;
                            }
                        }
                    }
                }

                // The item is registered at the loop body's depth, with whatever type information
                // was found.
                TargetData.Instance.AddLocalVariable(itemName, state.BlockStack.Count + 1, false,
                    itemTypeArguments, itemSuffix, itemType);

                line = TextUtilities.GetIndentation(line) + "for " + itemName + " in " + collection + ":";
            }
        }

        /// <summary>
        /// Converts one import line; dropLine asks the caller to output nothing. Static imports are
        /// absorbed by the helper, ignored, or commented out with an issue, with their module
        /// requested when it is known. Wildcard imports become "from pkg import *" once per
        /// package. Single-type imports are recorded in the dictionaries and become a module import
        /// or a from-import.
        /// </summary>
        public static void ConvertImport(ref string line, Dictionary<string, string> importedTypes,
            Dictionary<string, string> importedMembers, StaticImports importHelper, out bool dropLine)
        {
            dropLine = false;
            if (TextUtilities.IndexOfWord(line, JavaKeywords.STATIC_KEYWORD,
                    0, true) > -1)
            {
                // A static import the helper can take over produces no line; later library
                // rewrites use it.
                if (importHelper.TryAdd(line))
                {
                    dropLine = true;
                    return;
                }

                if (Options.JavaSourceOptions.IsIgnoredImport(line))
                {
                    dropLine = true;
                    return;
                }

                // For an unconvertible static import, the module of the imported member is still
                // requested once, if it is known.
                if (ModuleImports.TryGetModule(
                        Identifiers.IdentifierEndingAt(line.TrimEnd(';', '.', '*'), -1),
                        out string staticModule) &&
                    staticModule.Length > 0 && !ModuleImports.IsImported(staticModule))
                {
                    ModuleImports.AddImport(staticModule);
                }

                ConversionErrors.AddError(ConversionIssue.JavaImportStaticCouldNotBeConverted_JavaToPython);
                line = Comments.CommentOut(line);
                return;
            }

            // ".*" is removed and the package name taken from the remaining text. A package
            // already imported is dropped; otherwise it is recorded, and a package p becomes "from
            // p import *".
            if (line.Contains(".*"))
            {
                line = TextUtilities.ReplaceCode(line, ".*", "", false, false, true);
                string packageName = Identifiers.IdentifierEndingAt(line.TrimEnd(';'), -1);
                if (ModuleImports.IsImported(packageName))
                {
                    dropLine = true;
                    return;
                }

                ModuleImports.AddImport(packageName,
                    out bool _);

                line = "from " + packageName + " import *";
            }
            else if (line.IndexOf('.') > -1)
            {
                // Registers the short name so later lines are rewritten. A name the registration
                // reports as already handled is dropped.
                JavaSyntax.RegisterImport(line, importedTypes, importedMembers, out bool alreadyHandled);

                if (alreadyHandled)
                {
                    dropLine = true;
                    return;
                }

                string qualifiedName = Identifiers.IdentifierEndingAt(line.TrimEnd(';', ' '), -1);

                int lastDot = qualifiedName.LastIndexOf('.');

                // A user-defined type imports its module, the qualified name minus its last part.
                // For example, "a.b.Foo" gives "import a.b;".
                if (TargetData.Instance.IsUserType(qualifiedName) && lastDot > -1)
                {
                    string moduleName = qualifiedName.Substring(0, lastDot);
                    line = TextUtilities.GetIndentation(line) + "import " + moduleName + ";";
                }
                else
                {
                    if (TypeInference.IsRedundantImport(Identifiers.LastWord(line.TrimEnd(';', ' '), -1),
                            qualifiedName))
                    {
                        dropLine = true;
                        return;
                    }

                    // Leading lowercase parts, including lowercase parts prefixed with '@', form
                    // the module path. The first capitalised part starts the imported name, which
                    // keeps the rest. For example, "java.util.Map.Entry" gives "from java.util
                    // import Map.Entry". An empty part comments the line out, and with no
                    // lowercase prefix the line is left as it is.
                    string[] parts = qualifiedName.Split('.');
                    string modulePath = "";
                    string importedName = "";

                    for (int partIndex = 0; partIndex < parts.Length; partIndex++)
                    {
                        string part = parts[partIndex].Trim();
                        if (part.Length > 0)
                        {
                            if (char.IsLower(part[0]) || (part[0] == '@' && part.Length > 1 && char.IsLower(part[1])))
                            {
                                if (modulePath.Length > 0)
                                    modulePath += ".";

                                modulePath += part;
                            }
                            else
                            {
                                importedName = qualifiedName.Substring(modulePath.Length).TrimStart('.');
                                break;
                            }
                        }
                        else
                        {
                            line = Comments.CommentOut(line);
                            return;
                        }
                    }

                    if (modulePath.Length > 0)
                    {
                        line = "from " + modulePath + " import " + importedName;
                    }
                }
            }

            // Checked last, so even a rewritten import can still be dropped by the ignore list.
            if (Options.JavaSourceOptions.IsIgnoredImport(line))
            {
                dropLine = true;
            }
        }

        /// <summary>
        /// Handles lines that are braces or the block keywords else, try, finally, do and break. If
        /// isBlockKeyword is false, everything is left to the caller. skipLine true means the line
        /// must not be appended. An opening brace marks the pending header's block as entered, or
        /// starts an unnamed or initializer block. A closing brace pops the block, runs the resets
        /// for the kind of block that closed, and writes any closing text.
        /// </summary>
        private static void HandleBlockKeywords(ref string line, ConversionState state, out bool isBlockKeyword,
            out bool skipLine, bool isSubConversion, StringBuilder output, List<string> lines, ref int index,
            ref int lineIndex, ref string trailingComment)
        {
            skipLine = false;

            bool isTry = false;
            bool isFinally = false;
            bool isElse = false;
            bool isDo = false;
            bool isBreak = false;
            bool isOpenBrace = false;
            bool isCloseBrace = false;

            // Inside an enum only bare braces (ignoring a trailing ';') count as block keywords,
            // so constants are never mistaken for keywords.
            if (state.InEnum)
            {
                string trimmed = line.TrimEnd(';', ' ').Trim();
                if (trimmed == "{")
                {
                    isOpenBrace = true;
                    isBlockKeyword = true;
                }
                else if (trimmed == "}")
                {
                    isCloseBrace = true;
                    isBlockKeyword = true;
                }
                else
                    isBlockKeyword = false;
            }
            else
            {
                JavaSyntax.ClassifyBlockStatement(line, out isBlockKeyword, ref isTry, ref isFinally, ref isElse, ref isDo, ref isBreak,
                    ref isOpenBrace, ref isCloseBrace);
            }

            if (isBlockKeyword)
            {
                if (isOpenBrace)
                {
                    StackedClassOrBlockDescriptor currentBlock;
                    if (state.BlockStack.Count > 0)
                        currentBlock = state.BlockStack.Peek();
                    else
                        currentBlock = new StackedClassOrBlockDescriptor(CodeBlockKind.UnknownBlock);
                    // A brace with no pending header (empty stack, or a top block that is already
                    // entered) is either an initializer block or an unnamed block. An initializer
                    // block is unwrapped or moved out, depending on the context mode, and index
                    // steps back one so the line now at this index is read next. An unnamed block
                    // is pushed as already waiting for its closing brace.
                    if (state.BlockStack.Count == 0 || currentBlock.Status != ParseState.None)
                    {
                        if (JavaSyntax.IsInitializerBlock(lines, index, state.InMethod || state.InInterface || state.InEnum))
                        {
                            if (ConversionContext.Current.InInitializerBlockMode)
                                JavaConstructs.UnwrapInitializerBlock(lines, index);
                            else
                            {
                                List<string> removedLines = new List<string>();
                                JavaConstructs.MoveInitializerBlock(lines, index, removedLines);
                            }

                            index = index - 1;
                            skipLine = true;
                            return;
                        }
                        else
                            state.BlockStack.Push(new StackedClassOrBlockDescriptor(CodeBlockKind.UnknownBlock,
                                ParseState.WaitingForClosingBrace));
                    }
                    else
                        currentBlock.FinishedProcessingBlockInfo();

                    // An opening brace never produces output. When it belongs to the header on top
                    // of the stack, that block is simply marked as entered.
                    skipLine = true;
                    return;
                }
                else if (isCloseBrace)
                {
                    // A closing brace of a switch also pops its SwitchStatement. PopBlock reports
                    // which kind of block closed, so method, class, interface and enum endings can
                    // run their own resets.
                    if (state.BlockStack.Count > 0)
                    {
                        if (state.BlockStack.Peek().JavaContext == CodeBlockKind.SwitchBlock && state.SwitchStack.Count > 0)
                        {
                            state.SwitchStack.Pop();
                        }

                        BlockCloser.PopBlock(state, true, out bool closedClass, out bool closedMethod, out bool closedInterface,
                            out bool closedEnum);
                        if (closedMethod)
                            EndMethod(state, line, lines, ref lineIndex, output);
                        if (closedClass)
                        {
                            ScopeResets.ResetClass();
                            // Anonymous-class tracking is reset only when the class that just
                            // closed is not itself an anonymous class; the context still names it
                            // until PopType below.
                            if (Ordinal.IndexOf(ConversionContext.Current.ClassName(),
                                    AnonymousClasses.NameMarker) == -1)
                                AnonymousClasses.Reset();
                        }

                        if (closedClass || closedInterface)
                            ConversionContext.Current.PopType();
                        if (!isSubConversion)
                            ConversionErrors.WriteNotes(output);
                        BlockCloser.AppendClosingLine(line, output, ref trailingComment, state.InMethod);
                        // Closes the scope at the depth the popped block had, which is Count + 1
                        // after the pop.
                        TargetData.Instance.CloseScope(state.BlockStack.Count + 1);

                        if (closedEnum)
                        {
                            state.InEnum = false;
                            state.EnumConverter.Reset();
                        }

                        skipLine = true;
                        return;
                    }
                    else
                    {
                        // A closing brace with an empty stack only closes the depth-1 scope, and
                        // with skipLine false the brace line is appended as it stands.
                        TargetData.Instance.CloseScope(state.BlockStack.Count + 1);
                        return;
                    }
                }
                else
                {
                    // else gets its colon and an ElseBlock. The line itself is then appended by
                    // the caller without further conversion.
                    if (isElse)
                    {
                        line = line + ":";

                        StatementConverter.ConsumeHeaderBrace(lines, index);

                        state.BlockStack.Push(new StackedClassOrBlockDescriptor(CodeBlockKind.ElseBlock));

                        return;
                    }

                    if (isBreak)
                    {
                        // A break whose innermost block is a switch is dropped. Other breaks
                        // classified here are appended unchanged.
                        if (state.BlockStack.Peek().JavaContext == CodeBlockKind.SwitchBlock)
                        {
                            skipLine = true;
                            return;
                        }
                    }
                    else if (isTry)
                    {
                        // try starts method-level mode, gets its colon and a TryBlock, and the
                        // line is appended as is.
                        state.InMethod = true;

                        line = line + ":";

                        StatementConverter.ConsumeHeaderBrace(lines, index);

                        state.BlockStack.Push(new StackedClassOrBlockDescriptor(CodeBlockKind.TryBlock));

                        return;
                    }
                    else if (isFinally)
                    {
                        // finally follows the same pattern as try, with a FinallyBlock.
                        line = line + ":";

                        StatementConverter.ConsumeHeaderBrace(lines, index);

                        state.BlockStack.Push(new StackedClassOrBlockDescriptor(CodeBlockKind.FinallyBlock));

                        return;
                    }
                    else if (isDo)
                    {
                        // do becomes a flag loop. "condition = True" is written straight to output
                        // before "while condition:", and the matching while(...) at the end
                        // assigns the flag. Braces are ensured so a single-statement body works;
                        // the brace itself is handled later as an opening brace.
                        state.InMethod = true;

                        ControlStatements.EnsureBraces(lines, index);

                        string indent = TextUtilities.GetIndentation(line);

                        output.Append("\r\n" + indent + "condition = True");
                        line = indent + "while condition:";

                        state.BlockStack.Push(new StackedClassOrBlockDescriptor(CodeBlockKind.DoWhileBlock));
                    }
                }
            }
        }

        /// <summary>
        /// Registers explicitly typed lambda parameters as locals so later lookups see their types.
        /// Only parenthesised lists are scanned, and only parameters containing a space (type plus
        /// name) are recorded. On a line ending with the arrow, the parameters get the current
        /// stack depth; otherwise -1 is passed.
        /// </summary>
        private static void RegisterLambdaParameters(string line, ConversionState state)
        {
            int arrowIndex = -1;
            while ((arrowIndex = TextUtilities.IndexOfCode(line, "->", arrowIndex + 1, false, true)) > 0)
            {
                if (App.IsCancelled) return;

                if (TextUtilities.PreviousNonSpaceChar(line, arrowIndex - 1) == ')')
                {
                    int closeParen = line.LastIndexOf(')', arrowIndex - 1);
                    int openParen = Brackets.FindOpening(line, closeParen);
                    if (openParen > -1)
                    {
                        string parameterList = Brackets.TextBetween(line, openParen, closeParen);
                        if (parameterList.Length > 0)
                        {
                            foreach (string rawParameter in TextUtilities.SplitOutsideBrackets(parameterList, ',', false))
                            {
                                string parameter = rawParameter.Trim();
                                if (parameter.Contains(" "))
                                {
                                    string parameterName = Identifiers.LastWord(parameter, -1);

                                    int lastSpace = parameter.LastIndexOf(' ');

                                    CodeAnalysis.SplitType(
                                        parameter.Substring(0, lastSpace).TrimEnd(), out string declaredType,
                                        out string typeArguments, out string typeSuffix);
                                    bool endsWithArrow = Ordinal.EndsWith(line, "->");
                                    TargetData.Instance.AddLocalVariable(parameterName,
                                        endsWithArrow ? state.BlockStack.Count : -1, false, typeArguments, typeSuffix,
                                        declaredType);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns a catch header into an except clause. A final modifier is removed with an issue.
        /// "catch (Exception e)" becomes "except Exception as e:", and e is registered as a local
        /// only if it is used later. No parentheses gives "except:". Then the brace is consumed and
        /// a CatchBlock is pushed.
        /// </summary>
        private static void ConvertCatch(ref string line, ConversionState state, List<string> lines, int lineIndex)
        {
            int openParen = line.IndexOf('(');
            if (openParen > -1)
            {
                string catchParameter = Brackets.TextBetween(line, openParen);
                // Multi-catch is traced left to right. "IOException | SQLException e" gives
                // "IOException" as is, then type SQLException with name e, and the result is
                // "except (IOException, SQLException) as e:". The last named alternative sets the
                // as-name.
                if (catchParameter.IndexOf('|') > -1)
                {
                    string[] alternatives = TextUtilities.SplitOutsideBrackets(catchParameter, '|', false);

                    line = TextUtilities.GetIndentation(line) + "except (";
                    string caughtAs = "";

                    for (int alternativeIndex = 0; alternativeIndex < alternatives.Length; alternativeIndex++)
                    {
                        if (alternativeIndex > 0) line = line + ", ";

                        string alternative = alternatives[alternativeIndex].Trim();
                        int spaceIndex = alternative.IndexOf(' ');
                        if (spaceIndex == -1) line = line + alternative;
                        else
                        {
                            string exceptionType = alternative.Substring(0, spaceIndex);
                            string exceptionName = alternative.Substring(spaceIndex).Trim();
                            line = line + exceptionType;
                            caughtAs = " as " + exceptionName;
                        }
                    }

                    line = line + ")" + caughtAs + ":";
                }
                else
                {
                    if (Ordinal.StartsWith(catchParameter,
                            JavaKeywords.FINAL_KEYWORD + " "))
                    {
                        catchParameter = catchParameter.Substring(
                            JavaKeywords.FINAL_KEYWORD.Length + 1);
                        line = TextUtilities.ReplaceCode(line, "(final ", "(", false, false, true);
                        ConversionErrors.AddError(ConversionIssue.FinalCatchParameter_JavaSource);
                    }

                    if (catchParameter.Contains(" "))
                    {
                        string exceptionName = Identifiers.LastWord(catchParameter, -1);

                        int lastSpace = catchParameter.LastIndexOf(' ');
                        CodeAnalysis.SplitType(
                            catchParameter.Substring(0, lastSpace).TrimEnd(), out string exceptionType,
                            out string typeArguments, out string typeSuffix);

                        // The exception variable becomes a local only if a later line uses its
                        // name, so unused catch variables add nothing to lookups.
                        if (StatementReader.IsUsedLater(lines, exceptionName, lineIndex + 1, false, false, out int _, "", false))
                        {
                            TargetData.Instance.AddLocalVariable(exceptionName,
                                state.BlockStack.Count, false, typeArguments, typeSuffix, exceptionType);
                        }

                        line = TextUtilities.GetIndentation(line) + "except " + exceptionType + " as " + exceptionName + ":";
                    }
                    else
                        line = TextUtilities.GetIndentation(line) + "except " + catchParameter + ":";
                }
            }
            else
                line = TextUtilities.GetIndentation(line) + "except:";

            StatementConverter.ConsumeHeaderBrace(lines, lineIndex);
            state.BlockStack.Push(new StackedClassOrBlockDescriptor(CodeBlockKind.CatchBlock));
        }

        /// <summary>
        /// Abstract declarations have no body. '{', an indented pass and '}' are inserted after the
        /// header; they are inserted in reverse at the same index so they end up in that order, and
        /// the loop processes them as a normal body. The header becomes "def name(self, ...):" and
        /// a MethodBlock is pushed, which the inserted brace then marks as entered.
        /// </summary>
        private static void ConvertAbstractMethodHeader(ref string line, ConversionState state, List<string> lines,
            int lineIndex, ref string trailingComment)
        {
            ConversionContext.Current.SetMethodDeclaration(TextUtilities.GetStatementText(lines, lineIndex));

            line = TextUtilities.ReplaceWord(line, "abstract ", "", false, true);
            Helpers.ConvertMethodHeader(ref line, ConversionContext.Current.ClassName(), false, out bool _, out string methodName,
                out TypeReference _, false, out int _, out bool _);

            line = TextUtilities.ReplaceWord(line, JavaKeywords.FINAL_KEYWORD + " ", "", false, true);

            state.InMethod = true;

            line = line.TrimEnd(';');
            line = TextUtilities.GetIndentation(line) + "def " + line.TrimStart();

            lines.Insert(lineIndex + 1, TextUtilities.GetIndentation(line) + "}");
            lines.Insert(lineIndex + 1, TextUtilities.GetIndentation(line) + PyFormatting.Indent + "pass");
            lines.Insert(lineIndex + 1, TextUtilities.GetIndentation(line) + "{");

            // The method is ended in the context right away, since the inserted body holds nothing
            // but pass.
            ConversionContext.Current.MethodEnded();

            int parametersStart = line.IndexOf('(');
            if (parametersStart > -1)
            {
                if (TextUtilities.NextNonSpaceChar(line, parametersStart + 1) == ')')
                {
                    line = line.Insert(parametersStart + 1, "self");
                }
                else
                    line = line.Insert(parametersStart + 1, "self, ");
            }

            line = line + ":";

            // A rename is applied only where the name is followed by '(', so other words matching
            // it are left alone.
            if (TargetData.Instance.TryGetCurrentMethodNewName(
                    out string newMethodName))
            {
                line = TextUtilities.ReplaceWord(line, methodName + "(", newMethodName + "(", false, true);
            }

            state.BlockStack.Push(new StackedClassOrBlockDescriptor(CodeBlockKind.MethodBlock));
        }

        /// <summary>
        /// Converts a class header and records the type. It pushes a ClassBlock and a context type
        /// with its base types, and adds an inner-class constructor for non-static nested classes.
        /// It creates a constructor or initializer method to hold instance field comments, and
        /// leaves the Python base list in baseClassList for the caller. With no bases and object
        /// inheritance turned off, the colon is added here instead.
        /// </summary>
        private static void ConvertClassHeader(ref string line, ConversionState state, List<string> lines,
            int lineIndex, ref string baseClassList)
        {
            ScopeResets.ResetClass();

            // Type parameters are read from the original source line, before the header rewrite
            // removes them.
            GenericHelper.ParseTypeParameters(lines[lineIndex], out List<string> typeParameters,
                out Dictionary<string, List<string>> typeParameterBounds);

            var interfaces = new List<string>();
            string className = JavaSyntax.GetClassName(line);

            Helpers.ConvertClassHeader(ref line, interfaces, out string baseClass, out bool _, out bool isAbstractClass,
                out bool isStaticClass);

            line = StatementConverter.RemoveGenericParameters(line);

            state.BlockStack.Push(new StackedClassOrBlockDescriptor(CodeBlockKind.ClassBlock));

            // Nesting is measured before PushType, so 0 means this class is top-level.
            bool isTopLevel = ConversionContext.Current.TypeDepth == 0;

            HashSet<TypeReference> baseTypes = new HashSet<TypeReference>();

            // An anonymous class takes its base types from its implemented interfaces. A named
            // class gets them from target data by qualified name and type parameter count.
            if (className.Contains(AnonymousClasses.NameMarker))
            {
                if (interfaces.Count > 0)
                {
                    foreach (string implemented in interfaces)
                    {
                        CodeAnalysis.SplitNameAndArguments(implemented,
                            out string interfaceName, out string interfaceTypeArguments);

                        baseTypes.Add(new TypeReference(CodeAnalysis.QualifyName(interfaceName),
                            interfaceName, interfaceName, interfaceTypeArguments));
                    }
                }
            }
            else
            {
                string packageName = ConversionContext.Current.PackageName;

                string qualifiedName = packageName.Length == 0 ? className : packageName + "." + className;

                int typeParameterCount = typeParameters == null ? 0 : typeParameters.Count;

                TargetData.Instance.GetBaseTypes(qualifiedName, typeParameterCount, baseTypes);
            }

            CodeAnalysis.SplitNameAndArguments(baseClass,
                out string baseClassName, out string baseClassTypeArguments);

            ConversionContext.Current.PushType(className, typeParameters, typeParameterBounds, TypeKind.ClassType, isAbstractClass,
                isStaticClass, className.Contains(AnonymousClasses.NameMarker), baseTypes);

            ConversionContext.Current.SetBase(baseClassName, baseClassTypeArguments);
            ConversionContext.Current.SetBaseTypeArgument(baseClassName,
                GenericHelper.FirstTypeArgument(baseClassTypeArguments));
            ConversionContext.Current.SetInterfaces(interfaces);

            // Non-static nested classes get a constructor that takes the outer instance. That
            // constructor then takes the place of the default constructor below.
            bool addsOuterInstance;
            if (!isTopLevel && !isStaticClass)
            {
                JavaConstructs.AddInnerClassConstructor(line, className, lines, lineIndex, baseClass);
                addsOuterInstance = true;
            }
            else
            {
                addsOuterInstance = false;
            }

            if (InstanceFieldTracker.CurrentClassHasInstanceFields)
            {
                int openBraceIndex =
                    CodeAnalysis.NextNonBlankLine(lines,
                        lineIndex + 1);

                if (openBraceIndex > -1 && TextUtilities.StartsWithAt(lines[openBraceIndex], 0, '{', true))
                {
                    string memberIndent = TextUtilities.GetIndentation(line) + PyFormatting.Indent;

                    if (ConversionContext.Current.NestedDepth > 0 && memberIndent.Length > PyFormatting.Indent.Length)
                        memberIndent = memberIndent.Substring(PyFormatting.Indent.Length);
                    TargetType classInfo = TargetData.Instance
                        .CurrentType;
                    // When there is no explicit constructor and no outer-instance constructor, a
                    // default public constructor holding the field comments is inserted after the
                    // class brace. With several constructors, an initializer method holds the
                    // comments instead, and ConvertMethodHeader inserts calls to it. The inserted
                    // lines are Java-style, so the loop converts them later.
                    if (!addsOuterInstance && (classInfo == null || !classInfo.HasExplicitConstructor))
                    {
                        openBraceIndex = openBraceIndex + 1;
                        lines.Insert(openBraceIndex, "");
                        openBraceIndex = openBraceIndex + 1;
                        lines.Insert(openBraceIndex, memberIndent + "public " + ConversionContext.Current.ClassName() + "()");

                        openBraceIndex = openBraceIndex + 1;
                        lines.Insert(openBraceIndex, memberIndent + "{");
                        InstanceFieldTracker.InsertInstanceFieldComments(lines, ref openBraceIndex, memberIndent);

                        openBraceIndex = openBraceIndex + 1;
                        lines.Insert(openBraceIndex, memberIndent + "}");
                    }
                    else if (classInfo != null && classInfo.ConstructorCount > 1)
                    {
                        openBraceIndex = openBraceIndex + 1;
                        lines.Insert(openBraceIndex, "");
                        openBraceIndex = openBraceIndex + 1;

                        lines.Insert(openBraceIndex, memberIndent + "public void " + PyFormatting.InitializerMethodName + "()");
                        openBraceIndex = openBraceIndex + 1;

                        lines.Insert(openBraceIndex, memberIndent + "{");
                        InstanceFieldTracker.InsertInstanceFieldComments(lines, ref openBraceIndex, memberIndent);

                        openBraceIndex = openBraceIndex + 1;
                        lines.Insert(openBraceIndex, memberIndent + "}");
                    }
                }
            }

            // Generic arguments are stripped from the bases. For example, "extends B<T> implements
            // C, D<E>" gives "(B, C, D)".
            string bases;
            if (baseClass.Length > 0)
                bases = StatementConverter.RemoveGenericParameters(baseClass);
            else
                bases = "";

            if (interfaces.Count > 0)
            {
                string interfaceList = "";
                foreach (string implemented in interfaces)
                {
                    string interfaceName = StatementConverter.RemoveGenericParameters(implemented);
                    if (interfaceList.Length == 0)
                        interfaceList = interfaceName;
                    else
                        interfaceList += ", " + interfaceName;
                }

                if (bases.Length > 0)
                    bases += ", ";

                bases += interfaceList;
            }

            if (bases.Length > 0)
            {
                baseClassList = "(" + bases + ")";
            }
            else if (Options.PythonTargetOptions.ClassesExplicitlyInheritObject)
            {
                baseClassList = "(object)";
            }
            else
            {
                line = line + ":";
            }

            StatementConverter.ConsumeHeaderBrace(lines, lineIndex);
        }

        /// <summary>
        /// Interfaces become classes: "interface" becomes "class", modifiers are removed, and
        /// extended interfaces become the base list. The type is pushed on the context as an
        /// abstract InterfaceType, and InInterface is set so members get interface handling.
        /// </summary>
        private static void ConvertInterfaceHeader(ref string line, ConversionState state, List<string> lines,
            int lineIndex, ref string baseClassList)
        {
            string interfaceName = JavaSyntax.GetInterfaceName(line);
            line = TextUtilities.ReplaceWord(line, "interface", "class", false, true);

            GenericHelper.ParseTypeParameters(lines[lineIndex], out List<string> typeParameters,
                out Dictionary<string, List<string>> typeParameterBounds);

            ConversionContext.Current.PushType(interfaceName, typeParameters, typeParameterBounds, TypeKind.InterfaceType, true, false,
                false, new HashSet<TypeReference>());

            state.InInterface = true;

            Helpers.RemoveLeadingModifier(ref line);

            line = TextUtilities.ReplaceWord(line, JavaKeywords.FINAL_KEYWORD + " ", "", false, true);

            line = TextUtilities.ReplaceWord(line, JavaKeywords.STATIC_KEYWORD + " ", "", false, true);

            string bases = "";
            int extendsIndex =
                TextUtilities.IndexOfWord(line, JavaKeywords.EXTENDS_KEYWORD,
                    0, true);
            if (extendsIndex > -1)
            {
                // An extends inside angle brackets is a type-parameter bound, not inheritance, so
                // it is left for the generic stripping below.
                if (!Brackets.IsInside(line, extendsIndex, BracketType.Angle))
                {
                    string extendedList = line
                        .Substring(extendsIndex + JavaKeywords.EXTENDS_KEYWORD.Length).Trim();

                    line = line.Substring(0, extendsIndex).TrimEnd();
                    line = StatementConverter.RemoveGenericParameters(line);

                    string[] extended = TextUtilities.SplitOutsideBrackets(extendedList, ',', false);

                    for (int extendedIndex = 0; extendedIndex < extended.Length; extendedIndex++)
                    {
                        if (bases.Length > 0)
                            bases += ", ";

                        string baseInterface = extended[extendedIndex].Trim();
                        bases += StatementConverter.RemoveGenericParameters(baseInterface);
                    }
                }
            }
            else
            {
                line = StatementConverter.RemoveGenericParameters(line);
            }

            state.BlockStack.Push(new StackedClassOrBlockDescriptor(CodeBlockKind.InterfaceBlock));

            if (bases.Length > 0)
            {
                baseClassList = "(" + bases + ")";
            }
            else if (Options.PythonTargetOptions.ClassesExplicitlyInheritObject)
            {
                baseClassList = "(object)";
            }
            else
            {
                line = line + ":";
            }

            StatementConverter.ConsumeHeaderBrace(lines, lineIndex);
        }

        /// <summary>
        /// Adjusts an interface member. Method headers get public when no access modifier is
        /// present, and a default body loses the default keyword. Fields drop final and become
        /// static, as interface constants are. Body-less declarations, classified as Other, become
        /// "def name(self, ...):" stubs with inserted braces and pass, like abstract methods.
        /// </summary>
        private static void ConvertInterfaceMember(ref string line, ConversionState state, List<string> lines,
            int lineIndex, out bool convertedToMethodStub)
        {
            convertedToMethodStub = false;
            JavaLineType memberKind =
                JavaSyntax.ClassifyLine(line, StatementReader.IsCompleteStatement(line, lines, lineIndex), "");
            if (memberKind == JavaLineType.MethodHeader)
            {
                if (JavaSyntax.GetAccessModifier(line).Length == 0)
                {
                    line = TextUtilities.GetIndentation(line) +
                           JavaKeywords.PUBLIC_KEYWORD + " " +
                           line.TrimStart();
                }

                if (JavaSyntax.HasDefaultBody(line, lines, lineIndex))
                {
                    line = TextUtilities.ReplaceWord(line, JavaKeywords.DEFAULT_KEYWORD + " ", "", false, true);
                }
            }
            else if (memberKind == JavaLineType.FieldDeclaration)
            {
                line = TextUtilities.ReplaceWord(line, "final ", "", false, true);

                // Non-static fields become static. For example, "public int X = 1;" becomes
                // "public static int X = 1;" and "int X = 1;" becomes "static int X = 1;".
                if (TextUtilities.IndexOfWord(line, "static", 0, true) == -1)
                {
                    int publicIndex = TextUtilities.IndexOfWord(line, "public", 0, true);
                    if (publicIndex > -1)
                    {
                        line = TextUtilities.ReplaceAt(line, publicIndex, "public".Length, "public static");
                    }
                    else
                    {
                        line = TextUtilities.GetIndentation(line) + "static " + line.TrimStart();
                    }
                }
            }
            else if (memberKind == JavaLineType.Other)
            {
                convertedToMethodStub = true;

                if (line.Contains(JavaKeywords.PUBLIC_KEYWORD))
                {
                    line = TextUtilities.ReplaceWord(line,
                        JavaKeywords.PUBLIC_KEYWORD + " ", "",
                        false, true);
                }

                if (line.Contains(JavaKeywords.ABSTRACT_KEYWORD))
                    line = TextUtilities.ReplaceWord(line, JavaKeywords.ABSTRACT_KEYWORD + " ", "", false, true);

                ConversionContext.Current.SetMethodDeclaration(TextUtilities.GetStatementText(lines, lineIndex));
                Helpers.ConvertMethodHeader(ref line, "", true, out bool _, out string methodName,
                    out TypeReference _, false, out int _, out bool _);
                state.InMethod = true;

                line = line.TrimEnd(';');
                line = TextUtilities.GetIndentation(line) + "def " + line.TrimStart();

                lines.Insert(lineIndex + 1, TextUtilities.GetIndentation(line) + "}");
                lines.Insert(lineIndex + 1, TextUtilities.GetIndentation(line) + PyFormatting.Indent + "pass");
                lines.Insert(lineIndex + 1, TextUtilities.GetIndentation(line) + "{");

                ConversionContext.Current.MethodEnded();

                int parametersStart = line.IndexOf('(');
                if (parametersStart > -1)
                {
                    if (TextUtilities.NextNonSpaceChar(line, parametersStart + 1) == ')')
                    {
                        line = line.Insert(parametersStart + 1, "self");
                    }
                    else
                    {
                        line = line.Insert(parametersStart + 1, "self, ");
                    }
                }

                line = line + ":";

                if (TargetData.Instance.TryGetCurrentMethodNewName(
                        out string newMethodName))
                {
                    line = TextUtilities.ReplaceWord(line, methodName + "(", newMethodName + "(", false, true);
                }

                state.BlockStack.Push(new StackedClassOrBlockDescriptor(CodeBlockKind.MethodBlock));
            }
        }

        /// <summary>
        /// Handles try-with-resources in one of two forms. With a catch or finally, the whole try
        /// extent is indented one unit and wrapped in an inserted "try" plus braces, and index
        /// steps back so the next iteration reads the new outer try; the original line is met again
        /// inside it. Without either, the resources become a with statement. For example, "try
        /// (Reader r = new Reader(f))" gives "with new Reader(f) as r:", and the new expression is
        /// converted afterwards.
        /// </summary>
        private static void ConvertTryWithResources(ref string line, List<string> lines, ref int index,
            ConversionState state, out bool rewrittenAsTry)
        {
            rewrittenAsTry = false;

            // The brace is consumed before the extent is read.
            StatementConverter.ConsumeHeaderBrace(lines, index);

            if (StatementReader.IsCompleteStatement(line, lines, index, out int _))
            {
                JavaSyntax.GetTryExtents(lines, index, out int _, out int blockEnd, out int _, out bool hasCatch,
                    out bool hasFinally);
                rewrittenAsTry = hasCatch || hasFinally;

                if (rewrittenAsTry)
                {
                    for (int blockLine = index; blockLine <= blockEnd; blockLine++)
                    {
                        if (lines[blockLine].Length > 0)
                        {
                            lines[blockLine] = PyFormatting.Indent + lines[blockLine];
                        }
                    }

                    string indent = TextUtilities.GetIndentation(line);
                    lines.Insert(blockEnd + 1, indent + "}");

                    lines.Insert(index, indent + "{");
                    lines.Insert(index, indent + "try");

                    index = index - 1;

                    return;
                }
                else
                {
                    state.BlockStack.Push(
                        new StackedClassOrBlockDescriptor(CodeBlockKind.TryWithResourceManagementBlock));

                    int openParen = line.IndexOf('(');
                    string[] resources =
                        TextUtilities.SplitOutsideBrackets(Brackets.TextBetween(line, openParen), ';', false);

                    string withItems = "";

                    for (int resourceIndex = 0; resourceIndex < resources.Length; resourceIndex++)
                    {
                        if (resourceIndex > 0)
                            withItems += ", ";

                        string resource = resources[resourceIndex].Trim();
                        string resourceIdentifier = Identifiers
                            .GetIdentifierAt(resource, 0);
                        // A resource that is a bare identifier is an existing variable and is used
                        // as it is.
                        if (resource == resourceIdentifier)
                        {
                            withItems += resource;
                        }
                        else
                        {
                            int equalsIndex = resource.IndexOf('=');
                            // Only an '=' outside parentheses separates the variable from its
                            // initializer; an '=' inside a call argument does not.
                            if (equalsIndex > -1 &&
                                !Brackets.IsInside(resource, equalsIndex, BracketType.Round))
                            {
                                string variableName =
                                    Identifiers.IdentifierEndingAt(resource, equalsIndex - 1);
                                string initializer = resource.Substring(equalsIndex + 1).TrimStart();
                                withItems = withItems + initializer + " as " + variableName;
                            }
                            else
                            {
                                withItems += resource;
                            }
                        }
                    }

                    line = TextUtilities.GetIndentation(line) + "with " + withItems + ":";

                    Helpers.ConvertNewExpressions(ref line);
                }
            }
        }

        /// <summary>
        /// Converts the default label of the current switch. A default followed directly by
        /// "break;" is dropped. A non-chained switch writes "if True:" straight to output and skips
        /// the line. With an empty switch stack, the line is left unchanged.
        /// </summary>
        private static void ConvertDefaultCase(ref string line, List<string> lines, int lineIndex,
            StringBuilder output, Stack<SwitchStatement> switchStack, out bool skipLine)
        {
            skipLine = false;

            int nextIndex =
                CodeAnalysis.NextNonBlankLine(lines,
                    lineIndex + 1);
            // A default whose next non-blank line is "break;" does nothing, so no line is
            // produced.
            if (nextIndex > -1 && lines[nextIndex].Trim() == "break;")
            {
                skipLine = true;
                return;
            }

            if (switchStack.Count > 0)
            {
                SwitchStatement currentSwitch = switchStack.Peek();
                if (currentSwitch.IsChained)
                {
                    // With chained conditions, default becomes an if that negates each case
                    // condition not yet chained. For example, cases "x == 1" and "x == 2" with "x
                    // == 1" chained give "if x != 2:". If every condition is chained, the result
                    // is "if True:". With no chained conditions, the result is "else:".
                    if (currentSwitch.ChainedConditions.Count > 0)
                    {
                        string condition = "";
                        for (int i = 0; i < currentSwitch.CaseConditions.Count; i++)
                        {
                            string caseCondition = currentSwitch.CaseConditions[i];
                            if (!currentSwitch.ChainedConditions.Contains(caseCondition))
                            {
                                if (condition.Length > 0)
                                    condition = condition + " and ";
                                condition = condition + caseCondition.Replace("==", "!=");
                            }
                        }

                        output.Append("\r\n");
                        if (condition.Length == 0)
                            line = currentSwitch.Indentation + "if True:";
                        else
                        {
                            line = currentSwitch.Indentation + "if " + condition + ":";
                        }
                    }
                    else
                    {
                        line = currentSwitch.Indentation + "else:";
                    }
                }
                else
                {
                    output.Append("\r\n" + currentSwitch.Indentation + "if True:");
                    skipLine = true;
                    return;
                }
            }
        }
    }
}
