/*
 * Converts Java source text to Python in two line-by-line passes over a mutable list of lines.
 * MainPass sends each line through ConvertLine, which classifies it and rewrites headers, blocks,
 * declarations, member references and library calls, reading and changing a ConversionState that
 * holds the open blocks, open switches, imports and method flags. Helpers often insert lines ahead
 * of the current index, mark lines "ignore", or move the index back so that rewritten text is read
 * again. FinalPass finishes text that still has Java words such as throw, true, null, this and
 * super, lambda arrows and // comments, then applies indentation and formatting options.
 * StatementConverter supplies the per-statement rewrites, from block indentation and counted
 * for-loops to switch labels and array creation.
 */
#pragma warning disable CS1591

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dorbevo;
using JavaToPythonConverter;

/// <summary>
/// All members are static. The only state kept between calls is StateStack; everything else a pass
/// needs lives in the ConversionState that MainPass picks up or creates, and in the static helpers
/// it calls.
/// </summary>
internal static class JavaToPythonPasses
{
    /// <summary>
    /// ConvertFragment pushes the caller's state, which may be null, before a nested MainPass and
    /// pops it afterwards. A nested MainPass uses the top entry when it is non-null, so a fragment
    /// converted with a state sees and changes the caller's open blocks and flags. A null on top
    /// makes the nested pass start with a fresh state.
    /// </summary>
    private static readonly Stack<JavaToPythonPasses.ConversionState> StateStack = new Stack<JavaToPythonPasses.ConversionState>();
    /// <summary>
    /// Mutable data for one pass, handed by reference to every helper. A change made by one step,
    /// such as pushing a block or setting InMethodBody, is seen by the rest of the same line and by
    /// every later line of the pass.
    /// </summary>
    internal sealed class ConversionState
    {
        /// <summary>
        /// One descriptor for each open Java block (class, interface, method, if, loop, try, catch,
        /// switch, plain brace block). Headers push an entry and ConvertBlockStatement pops one on
        /// each closing brace. The count drives indentation in GetBlockIndentation and is the scope
        /// depth given to TargetData.CloseScope and AddLocalVariable.
        /// </summary>
        public System.Collections.Generic.Stack<StackedClassOrBlockDescriptor> BlockStack = new System.Collections.Generic.Stack<StackedClassOrBlockDescriptor>();
        /// <summary>
        /// Filled from import lines by JavaSyntax.RegisterImport. ApplyImportedNames applies it,
        /// together with ImportedMembers, at the start of every later line, so an import only
        /// affects the lines that follow it.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> ImportedTypes = new System.Collections.Generic.Dictionary<string, string>();
        public bool IsStaticMethod;
        /// <summary>
        /// Used only while InEnum is set: ConvertLine gives each line to it first. It is Reset when
        /// the closing brace pops the enum block.
        /// </summary>
        public EnumConverter EnumConverter = new EnumConverter();
        /// <summary>
        /// Replaced by the class's type parameters on each class or interface header
        /// (SetTypeParameters). A generic method's own leading parameters are added to it
        /// (AddMethodTypeParameters), and they stay until the next class or interface header
        /// replaces the set.
        /// </summary>
        public System.Collections.Generic.HashSet<string> GenericTypeParameters = new System.Collections.Generic.HashSet<string>();
        /// <summary>
        /// Collects the Python imports that converted lines need (math, typing, enum, Generic,
        /// TypeVar). Only a top-level MainPass writes them, after its last line.
        /// </summary>
        public RequiredImports RequiredImports = new RequiredImports();
        /// <summary>
        /// A converter for the current method's declared return type, or null when the header
        /// yields none. The return branch of ConvertLine rewrites returned values with it, and
        /// CloseMethod sets it back to null.
        /// </summary>
        public ValueConverter ReturnType;
        /// <summary>
        /// Runs in step with the SwitchBlock entries on BlockStack: the switch header pushes a
        /// SwitchStatement, and the closing brace of a SwitchBlock pops it. Case and default labels
        /// always work on the innermost switch.
        /// </summary>
        public System.Collections.Generic.Stack<SwitchStatement> SwitchStack = new System.Collections.Generic.Stack<SwitchStatement>();
        public System.Collections.Generic.Dictionary<string, string> ImportedMembers = new System.Collections.Generic.Dictionary<string, string>();
        /// <summary>
        /// Raised on each "do" and lowered at its closing while. Above 1 the generated flag name
        /// gets the depth as a suffix (loop_condition2, loop_condition3), so nested do-while loops
        /// each test their own flag.
        /// </summary>
        public int DoWhileDepth;
        /// <summary>
        /// Read by ConvertMethodHeader to write the header as __init__, to add the outer-instance
        /// parameter, and to insert field initialization into the body. CloseMethod clears it.
        /// </summary>
        public bool IsConstructor;
        /// <summary>
        /// Set after an enum header that EnumConverter did not finish by itself; while it is true,
        /// each line goes to ConvertEnumConstants first. Cleared when a closing brace pops the enum
        /// block.
        /// </summary>
        public bool InEnum;
        /// <summary>
        /// False means lines are class-level declarations that ConvertLine classifies (method,
        /// field, class, import...). True means they are statements. Method headers, try, do and
        /// any line classified as Other set it; CloseMethod clears it.
        /// </summary>
        public bool InMethodBody;
        /// <summary>
        /// Set when a method named "_static_initializer" is converted. CloseMethod then queues the
        /// call on the enclosing block and clears the flag, so the call is queued once for each
        /// such method.
        /// </summary>
        public bool NeedsStaticInitializerCall;

        /// <summary>
        /// Inside a method a static member needs its class name; in the class body, where the
        /// class is still being defined, it is used by its bare name.
        /// </summary>
        public bool QualifyStaticCalls => InMethodBody;
    }

    /// <summary>
    /// Runs MainPass in nested mode, so the file, class and method resets, the per-line notes, and
    /// the import and TypeVar output are all skipped. The finally block pops StateStack even when
    /// MainPass throws, so the stack stays balanced. MainPass itself uses this, with a null state,
    /// for the code that follows a do-while's closing "while (...);".
    /// </summary>
    public static string ConvertFragment(string code, bool inMethodBody = true, JavaToPythonPasses.ConversionState state = null, bool trackIndentation = false) {
        try {
            StateStack.Push(state);
            // fileName is passed as "", so debug records for fragments carry no file name.
            return MainPass(code, true, trackIndentation, inMethodBody, "");
        } finally {
            StateStack.Pop();
        }
    }

    /// <summary>
    /// The first pass. The loop re-reads javaLines.Count on every turn, because helpers insert
    /// lines ahead of the index, rewrite them, or mark them "ignore". Each line is converted by
    /// ConvertLine, stripped of trailing semicolons, and appended with its comment. On cancel the
    /// partial output is dropped and "" is returned.
    /// </summary>
    public static string MainPass(string code, bool isNested, bool trackIndentation, bool inMethodBody, string fileName)
    {
        // The start time is used only for the debug timing record at the end.
        int startingTickCount = Environment.TickCount;
        var modifiedJavaCode = new StringBuilder();
        // Static imports seen during this call; ConvertImport adds to it, and the math, character
        // and console conversions consult it.
        var importTracker = new StaticImports();
        JavaToPythonPasses.ConversionState state;
        // A nested call takes the caller's state when one is on StateStack; otherwise a fresh
        // state starts with InMethodBody taken from the argument.
        if (isNested && StateStack.Count > 0 && StateStack.Peek() != null) state = StateStack.Peek();
        else
        {
            state = new JavaToPythonPasses.ConversionState();
            state.InMethodBody = inMethodBody;
        }
        // A copy in a List, so helpers can insert and remove lines while the loop runs.
        var javaLines = new List<string>(TextUtilities.ConvertToLinesArray(code));
        if (!isNested)
        {
            // Only a top-level pass clears the shared context and the file, class and method
            // scopes, so nothing from a previous file carries over. A nested pass keeps them, as
            // it converts a piece of the file in progress.
            ConversionContext.Current.Reset();
            ScopeResets.ResetFile();
            ScopeResets.ResetClass();
            ScopeResets.ResetMethod();
            // Wraps the whole input in a synthetic "__init__" method whose body comes from InstanceFieldTracker.InsertInstanceFieldComments.
            // InMethodBody is cleared so that the inserted header is classified as a method
            // header.
            if (App.IsSnippetConversion && InstanceFieldTracker.HasTopLevelInstanceFields)
            {
                state.InMethodBody = false;
                // i starts at -1 and is raised before each insert, so the header lands at index 0
                // and its brace at 1. InsertInstanceFieldComments moves i by ref past what it
                // adds, and the closing brace goes in just after that.
                int i = -1;
                i++;
                javaLines.Insert(i, PyFormatting.Indent + "public void __init__()");
                i++;
                javaLines.Insert(i, PyFormatting.Indent + "{");
                InstanceFieldTracker.InsertInstanceFieldComments(javaLines, ref i, PyFormatting.Indent + PyFormatting.Indent);
                i++;
                javaLines.Insert(i, PyFormatting.Indent + "}");
            }
        }
        // When the flag is on, each line and the pass time are recorded for debugging.
        bool addDebugInfo = General_Functions._Record_Last_Cancelled_Conversion_Lines_Parsed;
        // j starts at -1 and is raised inside the try, so a continue or an exception still moves
        // on. A helper that sets the index back by one makes the same position be read again, now
        // holding inserted text.
        int j = -1;
        while (j < (javaLines.Count - 1))
        {
            // A cancel ends the pass with an empty result, not with partial text.
            if (App.IsCancelled) return "";
            if (!isNested) ConversionErrors.BeginLine();
            // The per-line outputs of ConvertLine are reset on every turn, so nothing from the
            // previous line leaks into this one.
            string comment = "";
            string headerComment = "";
            bool closedDoWhile = false;
            bool isDoWhileEnd = false;
            string trailingCode = "";
            string typeHintFieldDeclaration = "";
            try
            {
                j++;
                int javaLineNumber = j;
                string javaLine = javaLines[j].TrimEnd('\r');
                // Lines that helpers marked "ignore" (such as a blank line after a removed import)
                // are dropped without output.
                if (javaLine == "ignore") continue;
                if (!isNested) App.SetCurrentSourceLine(javaLine);
                if (addDebugInfo) General_Functions.RecordLineParsed(javaLine, "MainPass", fileName, isNested);
                // Indentation is tracked for top-level passes, and for nested ones that ask for
                // it.
                if (!isNested || trackIndentation) TextUtilities.CurrentIndent = TextUtilities.GetIndentation(javaLine);
                if (javaLine.Trim().Length > 0)
                {
                    // At top level the source indentation is thrown away and rebuilt from the open
                    // blocks. A nested fragment keeps its own indentation.
                    if (!isNested)
                        javaLine = StatementConverter.GetBlockIndentation(javaLine, state) + javaLine.TrimStart();
                    // "pass" lines and comment-only lines skip conversion but are still appended
                    // below.
                    if (javaLine.TrimStart() != "pass" && !TextUtilities.StartsWithAt(javaLine, 0, Comments.LineComment, true, true, true))
                    {
                        // True means ConvertLine consumed the line (it was merged, replaced by
                        // inserted lines, or has no output); false means the possibly rewritten
                        // javaLine is appended.
                        if (ConvertLine(ref javaLine, state, javaLines, ref j, ref javaLineNumber, modifiedJavaCode, importTracker, isNested, ref comment, ref headerComment, ref isDoWhileEnd, ref closedDoWhile, ref trailingCode, ref typeHintFieldDeclaration))
                            continue;
                    }
                }
                // A type hint found in the line's comment goes just before the first "=". With
                // hint text H, "x = 5" becomes "x" + H + " = 5"; without "=", H is added at the
                // end.
                if (typeHintFieldDeclaration.Length > 0)
                {
                    int assignIndex = javaLine.IndexOf('=');
                    if (assignIndex > -1)
                        javaLine = javaLine.Substring(0, assignIndex).TrimEnd() + typeHintFieldDeclaration + " = " + javaLine.Substring(assignIndex + 1).TrimStart();
                    else
                        javaLine += typeHintFieldDeclaration;
                }
                // Notes are written before the line is appended, so the notes for a line appear
                // above it.
                if (!isNested)
                    ConversionErrors.WriteNotes(modifiedJavaCode);
                // headerComment holds the base list that ConvertClassHeader or
                // ConvertInterfaceHeader built, such as "(Animal)". The colon is taken off and put
                // back after the list: "class Dog:" becomes "class Dog(Animal):".
                if (headerComment.Length > 0)
                {
                    ReservedWords.ReplaceReservedWords(ref headerComment);
                    javaLine = javaLine.TrimEnd(new char[]{':'}) + headerComment + ":";
                    headerComment = "";
                }

                // Trailing semicolons are dropped here for every appended line. A newline goes
                // between lines, never before the first one.
                if (modifiedJavaCode.Length == 0)
                    modifiedJavaCode.Append(javaLine.TrimEnd(new char[] { ';' }));
                else modifiedJavaCode.Append(Environment.NewLine + javaLine.TrimEnd(new char[] { ';' }));

                if (comment.Length > 0)
                    modifiedJavaCode.Append(" " + Comments.LineComment + comment);
                // The code that followed a do-while's "while (...);" is converted on its own, with
                // a fresh state, and placed at the same indentation as the flag assignment.
                if (isDoWhileEnd && trailingCode.Length > 0)
                {
                    string trailingLine = TextUtilities.GetIndentation(javaLine) + ConvertFragment(trailingCode, true, null, false).TrimStart();
                    modifiedJavaCode.Append(Environment.NewLine + trailingLine);
                }
                // After a do-while's closing line is written, its DoWhileBlock is popped and the
                // variables declared inside it leave scope; the depth given is the count before
                // the pop.
                if (closedDoWhile && state.BlockStack.Count > 0)
                {
                    bool closedClass, closedMethod, closedNestedClass, closedEnum;
                    BlockCloser.PopBlock(state, false, out closedClass, out closedMethod, out closedNestedClass, out closedEnum);
                    TargetData.Instance.CloseScope(state.BlockStack.Count + 1);
                }

                if (state.InMethodBody && !isNested && App.IsSnippetConversion && CodeAnalysis.NextNonBlankLine(javaLines, j + 1) == -1)
                {
                    // This has the effect of adding caller info for files consisting only of field declarations.
                    CloseMethod(state, javaLine, javaLines, ref javaLineNumber, modifiedJavaCode);
                }
            }
            catch (System.Exception ex)
            {
                // An exception in one line is reported into the output and the loop goes on with
                // the next line.
                ConversionErrors.ReportException(modifiedJavaCode, isNested, ex);
            }
        }

        // Only a top-level pass writes TypeVar declarations and imports, after every line has been
        // seen, so requirements found on any line are included.
        if (!isNested)
        {
            StatementConverter.DeclareTypeVariables(state, modifiedJavaCode);
            state.RequiredImports.WriteImports(modifiedJavaCode);
        }
        if (addDebugInfo)
            General_Functions.RecordPassTime(fileName, Environment.TickCount - startingTickCount, "MP");
        return modifiedJavaCode.ToString();
    }

    /// <summary>
    /// Returns true when the line must not be output, and false when javaLine, possibly rewritten,
    /// commented out or emptied, is to be appended. Rewrites that apply to all text come first
    /// (comments, imported names, text blocks, escapes, annotations, generic arguments). Block
    /// statements and kind-specific conversions follow, then member references and library calls,
    /// and reserved words last. Inside a method body every line counts as Other.
    /// </summary>
    private static bool ConvertLine(ref string javaLine, JavaToPythonPasses.ConversionState state, List<string> javaLines, ref int lineIndex, ref int javaLineNumber, StringBuilder modifiedJavaCode, StaticImports importTracker, bool isNested, ref string comment, ref string headerComment, ref bool isDoWhileEnd, ref bool closedDoWhile, ref string trailingCode, ref string typeHintFieldDeclaration)
    {
        SectionType kind = SectionType.Other;
        bool isFieldDeclaration = false;
        // Only a local declaration sets this. With isFieldDeclaration it is passed as the
        // declaration flag to the static-import, assignment and member-reference steps.
        bool inTry = false;
        ScopeResets.ResetLine();
        // The trailing comment is split off so later rewrites never touch it; MainPass appends it
        // again after the converted code.
        Comments.SplitTrailingComment(ref javaLine, out comment);
        // A comment beginning with the type-hint marker is not a real comment: the text after the
        // marker becomes the hint, and the comment is dropped. This only happens when type hints
        // are on.
        if (comment.Length > 0 && Options.PythonTargetOptions.IncludeTypeHints && Ordinal.StartsWith(comment, "Dorbevo type hint: "))
        {
            typeHintFieldDeclaration = comment.Substring("Dorbevo type hint: ".Length);
            comment = "";
        }
        TargetData.Instance.ApplyImportedNames(ref javaLine, state.ImportedTypes);
        TargetData.Instance.ApplyImportedNames(ref javaLine, state.ImportedMembers);

        if (!isNested) App.SetCurrentLine(javaLine);

        // Import lines are kept out of the text-block, escape and call-type-argument rewrites.
        if (!TextUtilities.StartsWithAt(javaLine, 0, "import ", true, true, true))
        {
            Literals.JoinTextBlock(ref javaLine, javaLines, lineIndex);
            Literals.ConvertEscapes(ref javaLine);
            MethodOverloads.RemoveCallTypeArguments(ref javaLine, false);
        }

        JavaConstructs.ConvertArrayInitializers(ref javaLine, javaLines, lineIndex);
        // Only at class level; the out value is not used here.
        if (!state.InMethodBody)
        {
            bool assignsToThis;
            ControlStatements.CheckClassLevelAssignment(ref javaLine, out assignsToThis);
        }

        string annotationText;
        bool hasAnnotation, isAnnotationInterface, annotationRemoved;
        JavaConstructs.ConvertAnnotations(ref javaLine, isNested, state.InEnum,
                      out annotationText, out hasAnnotation, out isAnnotationInterface, out annotationRemoved);

        // An annotation interface has no conversion: its header and the rest of its declaration
        // are commented out, and the commented header is output.
        if (isAnnotationInterface)
        {
            ConversionErrors.AddError(ConversionNoteType.AnnotationInterface);
            javaLine = Comments.CommentOut(javaLine);
            StatementReader.CommentOutRestOfDeclaration(javaLines, lineIndex);
            return false;
        }

        StatementConversions.ConvertGenericArguments(ref javaLine);

        bool isBlockStatement, skipLine;
        // Braces, else, try, finally, do, break and continue are handled first. skipLine means
        // nothing is output; isBlockStatement means the rewritten header, or the break or
        // continue, is output as it is.
        ConvertBlockStatement(ref javaLine, state, out isBlockStatement, out skipLine, isNested, modifiedJavaCode, javaLines, ref lineIndex, ref javaLineNumber, ref comment);
        if (skipLine) return true;
        if (isBlockStatement) return false;

        // A lone ";" is an empty statement: it becomes "pass" in a method body and an empty line
        // at class level.
        bool endsWithSemicolon = Ordinal.EndsWith(javaLine, ';');
        if (endsWithSemicolon && javaLine.Trim() == ";")
        {
            if (state.InMethodBody)
                javaLine = TextUtilities.GetIndentation(javaLine) + "pass";
            else
                javaLine = "";
            return false;
        }

        string anonymousBaseType, anonymousArguments;
        int anonymousStart, anonymousEnd, anonymousBodyStart;
        // The line is commented out only when an anonymous class is detected and AnonymousClasses.Convert then
        // reports that it could not convert it.
        if (AnonymousClasses.TryFind(javaLine, javaLines, lineIndex, out anonymousBaseType, out anonymousArguments, out anonymousStart, out anonymousEnd, out anonymousBodyStart)
            && !AnonymousClasses.Convert(ref javaLine, state.InMethodBody, state.IsStaticMethod, state.ImportedTypes, state.ImportedMembers, anonymousBaseType, anonymousArguments, javaLines, lineIndex, anonymousStart))
        {
            StatementReader.CommentOutBlock(ref javaLine, javaLines, lineIndex);
            ConversionErrors.AddError(ConversionNoteType.AnonymousInnerClassCouldNotBeConverted);
            return false;
        }

        bool handledAsInterfaceMember = false;
        // In an enum, constants go to EnumConverter. It either drops the line (true returned) or
        // finishes it (false returned); otherwise the line goes on as an ordinary member.
        if (state.InEnum)
        {
            bool skipEnumLine, enumLineConverted;
            state.EnumConverter.ConvertEnumConstants(ref javaLine, state, javaLines, lineIndex, modifiedJavaCode, ref comment, out skipEnumLine, out enumLineConverted);
            if (skipEnumLine) return true;
            if (enumLineConverted) return false;
        }
        else if (ConversionContext.Current.CurrentTypeKind == TypeKind.InterfaceType && !state.InMethodBody)
        {
            // Only at class level inside an interface. When this handles a body-less method
            // declaration, the classification below is skipped.
            ConvertInterfaceMember(ref javaLine, state, javaLines, lineIndex, out handledAsInterfaceMember);
        }

        if (!handledAsInterfaceMember)
        {
            // A line emptied by earlier steps is output as an empty line.
            if (javaLine.Trim().Length == 0) return false;
            LineChecks.CheckSyntax(javaLine, javaLines, lineIndex);
            bool lineConverted;
            // True means the switch expression consumed the line; lineConverted means it rewrote
            // the line and that text is output.
            if (JavaConstructs.ConvertSwitchExpression(ref javaLine, javaLines, ref lineIndex, out lineConverted)) return true;
            if (lineConverted) return false;
            ConvertLambdaParameters(ref javaLine, state);

            // The semicolon is added back for the completeness test, since the caller's javaLine
            // may have lost it in earlier steps.
            bool isCompleteStatement = StatementReader.IsCompleteStatement(javaLine + (endsWithSemicolon ? ";" : ""), javaLines, lineIndex);
            if (state.InMethodBody)
                kind = SectionType.Other;
            else
            {
                kind = JavaSyntax.ClassifyLine(javaLine, isCompleteStatement, ConversionContext.Current.ClassName);
                switch (kind)
                {
                    case SectionType.AbstractMethodHeader:
                        ConvertAbstractMethodHeader(ref javaLine, state, javaLines, lineIndex);
                        break;
                    case SectionType.APIDeclaration:
                        ConversionErrors.AddError(ConversionNoteType.NativeInterface);
                        javaLine = Comments.CommentOut(javaLine);
                        return false;
                    case SectionType.MethodHeader:
                        ConvertMethodHeader(ref javaLine, state, javaLines, lineIndex, modifiedJavaCode);
                        break;
                    case SectionType.ClassHeader:
                        ConvertClassHeader(ref javaLine, state, javaLines, lineIndex, ref headerComment);
                        break;
                    case SectionType.InterfaceHeader:
                        ConvertInterfaceHeader(ref javaLine, state, javaLines, lineIndex, ref headerComment);
                        // An interface header returns at once, so none of the statement or
                        // member-reference rewrites below touch it.
                        return false;
                    case SectionType.RecordHeader:
                        ConversionErrors.AddError(ConversionNoteType.RecordsNotConverted);
                        StatementReader.CommentOutBlock(ref javaLine, javaLines, lineIndex);
                        return false;
                    case SectionType.EnumHeader:
                        bool enumConverted;
                        state.EnumConverter.ConvertEnumHeader(ref javaLine, state, ref kind, javaLines, lineIndex, out enumConverted);
                        // When EnumConverter finishes the header itself, the enum block is not
                        // entered here and InEnum stays unchanged.
                        if (enumConverted) return false;
                        state.InEnum = true;
                        state.RequiredImports.AddEnum();
                        break;
                    case SectionType.FieldDeclaration:
                        bool fieldHandled, convertedToStatements;
                        StatementConversions.ConvertFieldDeclaration(ref javaLine, ConversionContext.Current.ClassName, MemberSearchScope.None, false, javaLines, ref javaLineNumber, state, out fieldHandled, out convertedToStatements, out typeHintFieldDeclaration);
                        // A field turned into separate statements by ConvertFieldDeclaration is
                        // not output as a line of its own.
                        if (convertedToStatements) return true;
                        if (Options.PythonTargetOptions.IncludeTypeHints) state.RequiredImports.AddTyping();
                        isFieldDeclaration = true;
                        // Anonymous classes found while converting the field are written out now.
                        AnonymousClasses.WritePending(javaLines, ref javaLineNumber);
                        break;
                    case SectionType.ImportStatement:
                        bool importRemoved;
                        ConvertImport(ref javaLine, state, importTracker, out importRemoved);
                        // A removed import between two blank lines would leave them adjacent, so
                        // the following blank line is marked "ignore". For example, blank, import,
                        // blank comes out as a single blank line.
                        if (importRemoved)
                        {
                            if ((lineIndex > 0) && (javaLines[lineIndex - 1].Trim().Length == 0) &&
                                ((lineIndex + 1) < javaLines.Count) && (javaLines[lineIndex + 1].Trim().Length == 0))
                            {
                                javaLines[lineIndex + 1] = "ignore";
                            }
                            return true;
                        }
                        break;
                    // A package line only sets the package in the context and produces no output.
                    // A snippet resets its module imports on one.
                    case SectionType.PackageStatement:
                        if (App.IsSnippetConversion)
                            ModuleImports.Reset();
                        string packageName = JavaSyntax.GetPackageName(javaLine);
                        ConversionContext.Current.SetPackage(packageName);
                        return true;
                }
            }
            if (kind == SectionType.Other)
            {
                // Any class-level line that is not a declaration is treated as a statement, and
                // the lines after it are statements too.
                state.InMethodBody = true;
                // A class declared inside a method body has no conversion: the whole block is
                // commented out with a note.
                if (TextUtilities.StartsWithAt(javaLine, 0, JavaKeywords.CLASS_KEYWORD, true, false, true))
                {
                    ConversionErrors.AddError(ConversionNoteType.LocalClass);
                    StatementReader.CommentOutBlock(ref javaLine, javaLines, lineIndex);
                    return false;
                }
                bool isWhileLoop;
                if (TextUtilities.StartsWithAt(javaLine, 0, "assert", true, false, true))
                    JavaConstructs.ConvertAssert(ref javaLine);
                else if (CodeAnalysis.IsLocalDeclaration(javaLine))
                {
                    // The declaration may hand back a type hint through the same out value as a
                    // field declaration.
                    StatementConversions.ConvertLocalDeclaration(ref javaLine, javaLines, ref javaLineNumber, state, out typeHintFieldDeclaration);
                    inTry = true;
                }
                else if (ControlStatements.IsIf(javaLine))
                {
                    ControlStatements.EnsureBraces(javaLines, lineIndex);
                    StatementConverter.ConvertCondition(ref javaLine);
                    javaLine += ":";
                    StatementConverter.ConsumeHeaderBrace(javaLines, lineIndex, false);
                    state.BlockStack.Push(new StackedClassOrBlockDescriptor(CodeBlockKind.IfBlock));
                }
                else if (ControlStatements.IsElseIf(javaLine))
                {
                    // "else if (x)" becomes "elif x:". ConsumeHeaderBrace ensures the braces here.
                    javaLine = TextUtilities.ReplaceCode(javaLine, "else if", "elif", false, false, true);
                    StatementConverter.ConvertCondition(ref javaLine);
                    javaLine += ":";
                    StatementConverter.ConsumeHeaderBrace(javaLines, lineIndex, false);
                    state.BlockStack.Push(new StackedClassOrBlockDescriptor(CodeBlockKind.ElseIfBlock));
                }
                else if (ControlStatements.IsFor(javaLine))
                {
                    ControlStatements.EnsureBraces(javaLines, lineIndex);
                    bool convertedToWhile;
                    ConvertForLoop(ref javaLine, state, javaLines, lineIndex, out convertedToWhile);
                    // A for-loop that cannot be a range becomes a while loop. ConvertForToWhile
                    // writes the initializer lines straight to the output, above this header, and
                    // returns the update statements, which become the block's pending text.
                    // ConsumeHeaderBrace runs only when there is no update text.
                    if (convertedToWhile)
                    {
                        StackedClassOrBlockDescriptor whileBlock = new StackedClassOrBlockDescriptor(CodeBlockKind.WhileBlock);
                        string extraComment;
                        StatementConverter.ConvertForToWhile(ref javaLine, modifiedJavaCode, state.BlockStack.Count, out extraComment);
                        whileBlock.SetPendingText(extraComment);
                        if (extraComment.Length == 0) StatementConverter.ConsumeHeaderBrace(javaLines, lineIndex, false);
                        state.BlockStack.Push(whileBlock);
                    }
                    else
                    {
                        StatementConverter.ConsumeHeaderBrace(javaLines, lineIndex, false);
                        state.BlockStack.Push(new StackedClassOrBlockDescriptor(CodeBlockKind.ForBlock));
                    }
                }
                else if (ControlStatements.IsWhile(javaLine, out isWhileLoop, out isDoWhileEnd))
                {
                    if (isWhileLoop)
                    {
                        // "while (x);" has an empty body: the ";" moves to its own indented line
                        // below, which the lone-";" rule turns into "pass".
                        if (Ordinal.EndsWith(javaLine, ';'))
                        {
                            javaLines.Insert(lineIndex + 1, TextUtilities.GetIndentation(javaLine) + PyFormatting.Indent + ";");
                            javaLine = javaLine.TrimEnd(new char[]{';'});
                        }
                        ControlStatements.EnsureBraces(javaLines, lineIndex);
                        state.BlockStack.Push(new StackedClassOrBlockDescriptor(CodeBlockKind.WhileBlock));
                        StatementConverter.ConvertCondition(ref javaLine);
                        javaLine += ":";
                        StatementConverter.ConsumeHeaderBrace(javaLines, lineIndex, false);
                    }
                    else if (isDoWhileEnd && state.BlockStack.Count > 0 && state.BlockStack.Peek().JavaContext == CodeBlockKind.DoWhileBlock)
                    {
                        closedDoWhile = true;
                        int parenIndex = javaLine.IndexOf('(');
                        if (parenIndex > -1) {
                            string loopCondition = Brackets.TextBetween(javaLine, parenIndex);
                            if (loopCondition.Length > 0) {
                                // With a literal true condition the flag stays True and the line
                                // is replaced by the "ignore" marker.
                                if (loopCondition == "true") {
                                    state.DoWhileDepth--;
                                    javaLine = "ignore";
                                    return false;
                                }

                                if (state.DoWhileDepth > 1)
                                    javaLine = TextUtilities.GetIndentation(javaLine) + "loop_condition" + state.DoWhileDepth.ToString() + " = " + loopCondition;
                                else
                                    javaLine = TextUtilities.GetIndentation(javaLine) + "loop_condition = " + loopCondition;
                            }
                        }

                        state.DoWhileDepth--;
                    }
                }
                else if (TextUtilities.StartsWithAt(javaLine, 0, JavaKeywords.RETURN_KEYWORD, true, false, true))
                {
                    // The return value is rewritten only when the method's return type is known
                    // and TryConvertValue reports a change.
                    if (state.ReturnType != null)
                    {
                        int returnPos = Ordinal.IndexOf(javaLine, JavaKeywords.RETURN_KEYWORD);
                        if (returnPos > -1)
                        {
                            // The text after "return", without its trailing ";" and spaces; the
                            // rebuilt line adds ";" back, which MainPass strips.
                            string value = javaLine.Substring(returnPos + JavaKeywords.RETURN_KEYWORD.Length).TrimStart().TrimEnd(new char[]{';', ' '});
                            if (state.ReturnType.TryConvertValue(ref value, false))
                                javaLine = TextUtilities.GetIndentation(javaLine) + JavaKeywords.RETURN_KEYWORD + " " + value + ";";
                        }
                    }
                }
                else if (TextUtilities.StartsWithAt(javaLine, 0, JavaKeywords.CATCH_KEYWORD, true, false, true))
                {
                    ConvertCatch(ref javaLine, state, javaLines, lineIndex);
                }
                else if (!TextUtilities.StartsWithAt(javaLine, 0, JavaKeywords.THROW_KEYWORD, true, false, true))
                {
                    if (isCompleteStatement && TextUtilities.StartsWithAt(javaLine, 0, JavaKeywords.SWITCH_KEYWORD, true, false, true))
                    {
                        // switch
                        StackedClassOrBlockDescriptor switchBlock = new StackedClassOrBlockDescriptor(CodeBlockKind.SwitchBlock);
                        // The block and the SwitchStatement are pushed together; the closing brace
                        // pops both.
                        state.BlockStack.Push(switchBlock);
                        SwitchStatement switchConverter = new SwitchStatement(javaLine, javaLines, lineIndex);
                        state.SwitchStack.Push(switchConverter);
                        // When the option is off or the switch cannot become match/case, the switch header line itself
                        // is not emitted.
                        if (Options.PythonTargetOptions.ConvertSwitchToMatchCase && switchConverter.CanConvertToMatch)
                            StatementConverter.ConvertSwitchToMatch(ref javaLine);
                        else return true;
                    }
                    else if (TextUtilities.StartsWithAt(javaLine, 0, JavaKeywords.CASE_KEYWORD, true, false, true))
                    {
                        // case
                        JavaConstructs.ConvertCaseLabel(ref javaLine);
                        // Only a label that still ends in ':' after ConvertCaseLabel goes to the
                        // switch converter.
                        if (Ordinal.EndsWith(javaLine, ':'))
                        {
                            bool caseConverted;
                            StatementConverter.ConvertCaseLabel(ref javaLine, state.SwitchStack, javaLines, lineIndex, out caseConverted);
                            // A true result from ConvertCaseLabel means the case label was fully handled, so
                            // the line is dropped.
                            if (caseConverted) return true;
                        }
                    }
                    else if (Ordinal.RemoveWhitespace(javaLine) == JavaKeywords.DEFAULT_KEYWORD + ":")
                    {
                        // default
                        bool defaultConverted;
                        // The result is returned as is; ConvertDefaultCase never reports the label
                        // as handled, so the rewritten label is always output.
                        StatementConverter.ConvertDefaultCase(ref javaLine, javaLines, ref lineIndex, modifiedJavaCode, state.SwitchStack, out defaultConverted);
                        return defaultConverted;
                    }
                    else if (Ordinal.EndsWith(javaLine, ':') && Identifiers.IsIdentifier(javaLine.TrimEnd(new char[]{':'}).Trim()))
                    {
                        ConversionErrors.AddError(ConversionNoteType.LabelsOrGotos);
                        javaLine = Comments.CommentOut(javaLine);
                        return false;
                    }
                    else if (TextUtilities.StartsWithAt(javaLine, 0, JavaKeywords.BREAK_KEYWORD, true, false, true))
                    {
                        ConversionErrors.AddError(ConversionNoteType.LabelsOrGotos);
                        javaLine = Comments.CommentOut(javaLine);
                        return false;
                    }
                    else if (TextUtilities.StartsWithAt(javaLine, 0, JavaKeywords.CONTINUE_KEYWORD, true, false, true))
                    {
                        ConversionErrors.AddError(ConversionNoteType.LabelsOrGotos);
                        javaLine = Comments.CommentOut(javaLine);
                        return false;
                    }
                    else if (TextUtilities.StartsWithAt(javaLine, 0, "synchronized", true, false, true))
                    {
                        ConversionErrors.AddError(ConversionNoteType.SynchronizedBlock);
                        StatementConverter.ConsumeHeaderBrace(javaLines, lineIndex, false);
                        // A SynchronizedBlock is not counted by GetBlockIndentation, so the
                        // block's statements keep the level of the commented header.
                        state.BlockStack.Push(new StackedClassOrBlockDescriptor(CodeBlockKind.SynchronizedBlock));
                        // The header stays as a comment; the block's statements stay at its level.
                        javaLine = Comments.CommentOut(javaLine);
                        return false;
                    }
                    else if (isCompleteStatement && TextUtilities.StartsWithAt(javaLine, 0, JavaKeywords.TRY_KEYWORD, true, false, true))
                    {
                        bool tryConverted;
                        ConvertTryWithResources(ref javaLine, javaLines, ref lineIndex, state, out tryConverted);
                        // True means the statement was wrapped in a new try block and the index
                        // moved back, so the line is skipped now and read again. Otherwise the
                        // with-statement (or the unchanged line) is output.
                        return tryConverted;
                    }
                }
                // These rewrites are shared by every statement that did not return above,
                // including return, catch and throw lines.
                StatementConverter.ConvertArrayCreation(ref javaLine);
                StatementConverter.ConvertStatementTail(ref javaLine, javaLines, lineIndex, modifiedJavaCode, isDoWhileEnd, out trailingCode, state, "");
                string suffix = ConversionContext.Current.StatementQualifier;
                // When the context has a qualifier for statements, calls on the line are qualified
                // with it.
                if (suffix.Length > 0) JavaConstructs.QualifyCalls(ref javaLine, suffix);
                StatementConversions.ConvertConstructorCalls(ref javaLine);
                StatementConversions.ConvertCasts(ref javaLine);
            }
            if (kind == SectionType.Other || kind == SectionType.FieldDeclaration || kind == SectionType.AbstractMethodHeader || kind == SectionType.MethodHeader)
            {
                // Static-import qualification applies to statements, field declarations and both
                // kinds of method header.
                ModuleImports.QualifyStaticImports(ref javaLine, inTry || isFieldDeclaration);
            }

            if (kind == SectionType.Other || kind == SectionType.FieldDeclaration)
            {
                if (App.IsSnippetConversion)
                {
                    TypeUsage.RecordDeclaration(javaLine);
                    if (kind == SectionType.Other) TypeUsage.RecordCreationsAndStaticCalls(javaLine);
                }
                JavaConstructs.NoteThisInAnonymousClass(ref javaLine);
                StatementConversions.ConvertInstanceOf(ref javaLine, modifiedJavaCode, javaLines, lineIndex, state);
                // ".class.getName()" must become ".__name__" before ConvertClassLiterals runs;
                // that step would otherwise remove ".class" and leave "X.getName()".
                javaLine = TextUtilities.ReplaceCode(javaLine, ".class.getName()", ".__name__", true, false, true);
                StatementConverter.ConvertAssignmentsWithinExpressions(ref javaLine, isFieldDeclaration || inTry);
                TargetData.Instance.AddOuterInstanceArguments(ref javaLine, false);
                TargetData.Instance.QualifyNestedTypeNames(ref javaLine, false);
                JavaConstructs.ConvertOuterThis(ref javaLine);
                string className = ConversionContext.Current.ClassName;
                var replacements = new List<Replacement>();
                // Each of the Replace* steps adds the changes it finds to one list;
                // Replacement.ApplyAll then changes the line once. Only statements go through
                // ReplaceLocalVariables.
                TargetData.Instance.ReplaceMemberReferences(ref javaLine, className, inTry || isFieldDeclaration, replacements, state);
                TargetData.Instance.ReplaceOuterMemberReferences(ref javaLine, className, inTry || isFieldDeclaration, replacements, state);
                TargetData.Instance.ReplaceQualifiedMemberReferences(ref javaLine, className, inTry || isFieldDeclaration, replacements, state);
                if (kind == SectionType.Other)
                    TargetData.Instance.ReplaceLocalVariables(ref javaLine, className, inTry, replacements, state);
                TargetData.Instance.ReplaceMethodCalls(ref javaLine, className, inTry || isFieldDeclaration, replacements, state);
                TargetData.Instance.ReplaceOuterMethodCalls(ref javaLine, className, inTry || isFieldDeclaration, replacements, state);
                TargetData.Instance.ReplaceConstructorCalls(ref javaLine, className, inTry || isFieldDeclaration, replacements, state);
                TargetData.Instance.ReplaceQualifiedMethodCalls(ref javaLine, className, inTry || isFieldDeclaration, replacements, state);
                Replacement.ApplyAll(ref javaLine, replacements);
                JavaLibraryConversion.ConvertArrayMethods(ref javaLine);
                StatementConverter.ConvertUnsignedRightShift(ref javaLine);
                StatementConverter.ConvertMethodReferences(ref javaLine);
            }
        }
        if (kind == SectionType.Other)
        {
            // Variables of closed scopes are dropped only at top level, where the whole file is
            // being walked.
            if (!isNested) TargetData.Instance.RemoveOutOfScopeVariables();
            StatementConverter.ExtractIncrements(ref javaLine);
            StatementConverter.ConvertExceptionMembers(ref javaLine);
            Operators.ConvertIntegerDivision(ref javaLine, inTry);
            JavaLibraryConversion.ConvertStringStaticMethods(ref javaLine);
            JavaLibraryConversion.ConvertUnboxingMethods(ref javaLine);
            JavaLibraryConversion.ConvertEnumMethods(ref javaLine);
            JavaLibraryConversion.ConvertObjectMethods(ref javaLine, state.RequiredImports);
            StatementConversions.ConvertEnumMethods(ref javaLine);
            JavaLibraryConversion.ConvertMathMethods(ref javaLine, importTracker, state.RequiredImports);
            // Any "math." that a conversion left in the line needs the math import.
            if (TextUtilities.IndexOfWord(javaLine, "math.", 0, true) > -1)
                state.RequiredImports.AddMath();
            JavaConstructs.ConvertSystemExit(ref javaLine);
            JavaLibraryConversion.ConvertCharacterMethods(ref javaLine, importTracker);
            JavaLibraryConversion.ConvertConsoleMethods(ref javaLine, importTracker);
            JavaLibraryConversion.ConvertStringLiterals(ref javaLine);
            JavaLibraryConversion.ConvertWrapperMethods(ref javaLine);
            JavaLibraryConversion.ConvertExceptionTypes(ref javaLine);
            // Statements that end their path early (return, throw) reach the casts here.
            StatementConversions.ConvertCasts(ref javaLine);
            JavaLibraryConversion.ConvertDateTimeTypes(ref javaLine, state.RequiredImports);
        }
        // Reserved words are replaced for every kind of line, after all other rewrites.
        ReservedWords.ReplaceReservedWords(ref javaLine);
        if (kind == SectionType.Other || kind == SectionType.FieldDeclaration)
        {
            StatementConverter.ConvertClassLiterals(ref javaLine);
            StatementConversions.ConvertNewExpressions(ref javaLine);
            StatementConverter.RemoveConstructorTypeArguments(ref javaLine);
        }
        return false;
    }

    /// <summary>
    /// The second pass. Comment-only lines become Python comments. Code lines get Java keywords and
    /// literals replaced, super rewritten, lambdas built from arrows, and numeric constants, sizes
    /// and operators converted. All lines then get indentation options, repeated blank lines are
    /// collapsed, the custom replacements run on the whole text, and the file header is added when
    /// the text belongs to a file.
    /// </summary>
    public static string FinalPass(string code, string fileName, bool ignoreLineLimit = false)
    {
        int startingTickCount = Environment.TickCount;
        var modifiedJavaCode = new StringBuilder();
        var javaLines = new List<string>(TextUtilities.ConvertToLinesArray(code));
        // Counts only code lines, not comments or blanks, for the line limit.
        int lineCount = 0;
        bool addDebugInfo = General_Functions._Record_Last_Cancelled_Conversion_Lines_Parsed;
        int j = -1;
        while (j < (javaLines.Count - 1))
        {
            if (App.IsCancelled) return "";
            j++;
            int javaLineNumber = j;
            string javaLine = javaLines[j].TrimEnd(new char[]{'\r'});
            // The marker can also appear as the text of a line, since ConvertLine replaces the
            // closing line of a "do ... while (true)" with it.
            if (javaLine == "ignore") continue;
            if (addDebugInfo)
                General_Functions.RecordLineParsed(javaLine, "FinalPass", fileName, false);
            ConversionErrors.BeginLine();
            string javaLineComment = "";
            try
            {
                bool commentOnly = false;
                if (javaLine.Trim().Length > 0)
                {
                    // A comment-only line longer than one character gets its "//" turned into "#"
                    // and is formatted, then bypasses the code rewrites.
                    if (javaLine.Trim().Length > 1 && TextUtilities.StartsWithAt(javaLine, 0, Comments.LineComment, true, true, true))
                    {
                        commentOnly = true;
                        javaLine = TextUtilities.ReplaceCode(javaLine, "//", "#", false, false, true);
                        javaLine = Options.PythonTargetOptions.FormatComment(javaLine);
                    }
                    if (javaLine.Trim().Length > 1 && !commentOnly)
                    {
                        // When the line limit applies and App.LineLimitReached reports the limit reached, the
                        // pass stops. The lines collected so far are still returned.
                        if (!ignoreLineLimit && App.LineLimitActive) { if (App.LineLimitReached(++lineCount, modifiedJavaCode)) break; }
                        App.SetCurrentLine(javaLine);
                        // The trailing comment is split off before keyword replacement, so words
                        // inside it stay as written.
                        Comments.SplitTrailingComment(ref javaLine, out javaLineComment);

                        javaLine = TextUtilities.ReplaceWord(javaLine, "throw", "raise", true, true);
                        javaLine = TextUtilities.ReplaceWord(javaLine, "true", "True", true, true);
                        javaLine = TextUtilities.ReplaceWord(javaLine, "false", "False", true, true);
                        javaLine = TextUtilities.ReplaceWord(javaLine, "this", "self", true, true);
                        javaLine = TextUtilities.ReplaceWord(javaLine, "null", "None", true, true);
                        // These run after null became None. " == None" is tried first, so "x ==
                        // null" becomes "x is None" with one space. The unspaced form "x==null"
                        // gets its spaces from the replacement text.
                        javaLine = TextUtilities.ReplaceWord(javaLine, " == None", " is None", true, true);
                        javaLine = TextUtilities.ReplaceWord(javaLine, "== None", " is None", true, true);
                        javaLine = TextUtilities.ReplaceWord(javaLine, " != None", " is not None", true, true);
                        javaLine = TextUtilities.ReplaceWord(javaLine, "!= None", " is not None", true, true);
                        // A constructor call on the base class: "super(a)" becomes
                        // "super().__init__(a)". The loop below then finds '(' after super, not
                        // '.', and leaves it alone.
                        javaLine = TextUtilities.ReplaceWord(javaLine, "super(", "super().__init__(", true, true);

                        int superIndex = -1;
                        while ((superIndex = TextUtilities.IndexOfWord(javaLine, JavaKeywords.SUPER_KEYWORD, superIndex + 1, true)) > -1)
                        {
                            // Only "super." followed by a member is changed. A call keeps the base
                            // class through super(): "super.draw(g)" becomes "super().draw(g)". A
                            // field is an attribute of the instance itself: "super.count" becomes
                            // "self.count".
                            if (superIndex + JavaKeywords.SUPER_KEYWORD.Length < javaLine.Length && javaLine[superIndex + JavaKeywords.SUPER_KEYWORD.Length] == '.')
                            {
                                int memberStart = superIndex + JavaKeywords.SUPER_KEYWORD.Length + 1;
                                string memberName = Identifiers.GetIdentifierAt(javaLine.Substring(memberStart), 0);
                                if (TextUtilities.NextNonSpaceChar(javaLine, memberStart + memberName.Length) == '(')
                                    javaLine = Ordinal.ReplaceAt(javaLine, superIndex, JavaKeywords.SUPER_KEYWORD.Length, JavaKeywords.SUPER_KEYWORD + "()");
                                else
                                    javaLine = Ordinal.ReplaceAt(javaLine, superIndex, JavaKeywords.SUPER_KEYWORD.Length, "self");
                            }
                        }

                        NumericLiterals.ConvertSuffixes(ref javaLine);
                        StatementConverter.ConvertNumericConstants(ref javaLine);

                        // When MergeElseIf merges this line with the lines after it, nothing is
                        // appended for it here.
                        if (CodeAnalysis.MergeElseIf(javaLine, javaLines, ref javaLineNumber, javaLineComment)) continue;

                        int arrowIndex = -1;
                        while ((arrowIndex = TextUtilities.IndexOfCode(javaLine, "->", arrowIndex + 1, false, true)) > 0)
                        {
                            if (App.IsCancelled) break;
                            // A parenthesized parameter list loses its types: "(int a, String b)
                            // -> a + b" becomes "lambda a, b : a + b", and "() -> run()" becomes
                            // "lambda : run()". Because the loop tests "> 0", an arrow at the very
                            // start of the line is never rewritten.
                            if (TextUtilities.PreviousNonSpaceChar(javaLine, arrowIndex - 1) == ')')
                            {
                                // Handle any parentheses before the lambda operator, such as a cast.
                                int endingParen = javaLine.LastIndexOf(')', arrowIndex - 1);
                                int startingParen = Brackets.FindOpening(javaLine, endingParen);
                                if (startingParen > -1)
                                {
                                    string lambdaParameters = Brackets.TextBetween(javaLine, startingParen, endingParen);
                                    if (lambdaParameters.Length > 0)
                                    {
                                        string parameterList = "";
                                        string[] parameters = TextUtilities.SplitOutsideBrackets(lambdaParameters, ',', false);
                                        for (int k = 0; k < parameters.Length; k++)
                                        {
                                            if (k > 0) parameterList += ", ";
                                            string parameter = parameters[k].Trim();
                                            string parameterName;
                                            // Ignore the type if present.
                                            if (parameter.Contains(" "))
                                                parameterName = Identifiers.LastWord(parameter, -1);
                                            else parameterName = parameter;
                                            parameterList += parameterName;
                                        }
                                        javaLine = Ordinal.ReplaceAt(javaLine, startingParen, arrowIndex + "->".Length - startingParen, "lambda " + parameterList + " :");
                                    }
                                    else javaLine = Ordinal.ReplaceAt(javaLine, startingParen, arrowIndex + "->".Length - startingParen, "lambda :");
                                }
                            }
                            else
                            {
                                // A single bare parameter: "x -> x * 2" becomes "lambda x : x *
                                // 2".
                                string lambdaParameter = Identifiers.IdentifierEndingAt(javaLine, arrowIndex - 1);
                                if (lambdaParameter.Length > 0)
                                {
                                    int begin = Ordinal.LastIndexOf(javaLine, lambdaParameter, arrowIndex - 1);
                                    javaLine = Ordinal.ReplaceAt(javaLine, begin, arrowIndex + "->".Length - begin, "lambda " + lambdaParameter + " :");
                                }
                            }
                        }

                        if (Options.PythonTargetOptions.IncludeTypeHints)
                        {
                            // The "-:>" marker becomes "->" only after the lambda loop, so that
                            // loop never sees it.
                            int markerIndex = Ordinal.LastIndexOf(javaLine, "-:>");
                            if (markerIndex > -1)
                                javaLine = Ordinal.ReplaceAt(javaLine, markerIndex, "-:>".Length, "->");
                        }

                        StatementConverter.ConvertSizeCalls(ref javaLine);
                        Operators.ConvertOperators(ref javaLine);
                        CodeAnalysis.ConvertLengthCalls(ref javaLine);
                        Literals.ConvertCharArithmetic(ref javaLine);

                        ConversionErrors.WritePythonNotes(modifiedJavaCode);
                    }

                    javaLine = TextUtilities.NormalizeFinalLine(javaLine);

                    // Class options apply to code lines only.
                    if (!commentOnly)
                        Options.PythonTargetOptions.ApplyClassOptions(ref javaLine);

                    if (commentOnly)
                    {
                        bool commentHandled;
                        // SkipEmptyComment may drop a comment-only line, in which case nothing is
                        // appended.
                        JavaConstructs.SkipEmptyComment(javaLine, modifiedJavaCode, javaLines, j, out commentHandled);
                        if (commentHandled) continue;
                    }
                }

                // The length and '.' tests are a quick filter before the word replacement.
                if (javaLine.IndexOf('.') > -1 && javaLine.Length > "DorbevoGlobalScope".Length)
                {
                    javaLine = TextUtilities.ReplaceWord(javaLine, "DorbevoGlobalScope.", "global::", true, true);
                }

                // Indentation options are applied to code lines and blank lines, not to
                // comment-only lines.
                if (!commentOnly)
                    Options.General.ApplyIndentation(ref javaLine, javaLines, j);

                // When LineChecks.SkipRepeatedBlankLine returns true, the line is not appended.
                if (LineChecks.SkipRepeatedBlankLine(javaLine, modifiedJavaCode)) continue;

                if (modifiedJavaCode.Length == 0)
                    modifiedJavaCode.Append(javaLine);
                else modifiedJavaCode.Append(Environment.NewLine + javaLine);

                // The comment split off earlier goes back on as a formatted "#" comment.
                if (javaLineComment.Length > 0)
                    modifiedJavaCode.Append(" " + Options.PythonTargetOptions.FormatComment("#" + javaLineComment));
            }
            catch
            {
                // A failing line is reported and the pass goes on; the line itself is not appended
                // when the failure came before the append.
                ConversionErrors.ReportFailure(modifiedJavaCode);
            }
        }

        string finalCode = modifiedJavaCode.ToString();
        // Custom replacements run once, over the whole converted text.
        finalCode = FormCustomStringReplacements.Apply(finalCode, false);
        if (addDebugInfo)
            General_Functions.RecordPassTime(fileName, Environment.TickCount - startingTickCount, "FP");
        // The file header is added only when a file name is given, so fragments never get it.
        if (fileName.Length > 0 && Options.General.FileHeader.Length > 0)
            return Options.General.FileHeader + finalCode;
        return finalCode;
    }

    /// <summary>
    /// Ends a method: it clears the method flags and return type, queues a static-initializer call,
    /// resets the method scope, and writes pending anonymous classes. It is called for the closing
    /// brace of a method block, and when a snippet ends while still inside a method body.
    /// </summary>
    private static void CloseMethod(JavaToPythonPasses.ConversionState state, string javaLine, List<string> javaLines, ref int javaLineNumber, System.Text.StringBuilder output)
    {
        ConversionContext.Current.MethodEnded();
        state.InMethodBody = false;
        state.IsConstructor = false;
        state.IsStaticMethod = false;
        state.ReturnType = null;
        // A "_static_initializer" method needs a call once its class is complete, as its body
        // reaches the class by name: the class block writes the call after the class, at the
        // class header's indentation.
        if (state.NeedsStaticInitializerCall)
        {
            // The text is two newlines plus the type path and "._static_initializer()", at the
            // closing line's indentation less one level. If the brace stands at two levels, for
            // example, the call stands at one.
            if (state.BlockStack.Count > 0)
                state.BlockStack.Peek().SetPendingText(Environment.NewLine + Environment.NewLine + TextUtilities.Outdent(TextUtilities.GetIndentation(javaLine), PyFormatting.Indent.Length) + ConversionContext.Current.TypePath + "._static_initializer()");
            state.NeedsStaticInitializerCall = false;
        }
        ScopeResets.ResetMethod();
        AnonymousClasses.WritePending(javaLines, ref javaLineNumber);
    }

    /// <summary>
    /// Converts a method or constructor header into a "def" line. Along the way it records the
    /// method in the context, sets the static, constructor and return-type state, and rewrites the
    /// constructor's body lines in javaLines (outer-instance parameter, field initialization,
    /// initializer call). It finishes by consuming the brace and pushing a MethodBlock.
    /// </summary>
    private static void ConvertMethodHeader(ref string javaLine, JavaToPythonPasses.ConversionState state, List<string> javaLines, int lineIndex, System.Text.StringBuilder output)
    {
        state.InMethodBody = true;
        // Static is detected by the word anywhere in the header.
        state.IsStaticMethod = TextUtilities.IndexOfWord(javaLine, JavaKeywords.STATIC_KEYWORD, 0, true) > -1;
        ConversionContext.Current.SetMethodDeclaration(TextUtilities.GetStatementText(javaLines, lineIndex));
        StatementConverter.AddMethodTypeParameters(state.GenericTypeParameters);
        bool returnsVoid;
        string methodName;
        TypeReference returnType;
        int parameterCount;
        StatementConversions.ConvertMethodHeader(ref javaLine, ConversionContext.Current.ClassName, false, out returnsVoid, out methodName, out returnType, true, state, out parameterCount);
        // Several methods with the same name get a note, as Python keeps only the last definition.
        if (!state.IsConstructor && methodName.Length > 0 && TargetData.Instance.CountOverloads(methodName) > 1)
            ConversionErrors.AddError(ConversionNoteType.MethodOverloads);
        if (methodName == "_static_initializer")
            state.NeedsStaticInitializerCall = true;
        if (returnType != null)
            state.ReturnType = new ValueConverter(returnType.Name, returnType.TypeArguments, returnType.ArraySuffix);
        else state.ReturnType = null;
        // For a constructor whose body starts with a brace, lines are inserted into and rewritten
        // in the body before that body is read.
        if (state.IsConstructor)
        {
            int openingBraceIndex = CodeAnalysis.NextNonBlankLine(javaLines, lineIndex + 1);
            if (openingBraceIndex > -1 && TextUtilities.StartsWithAt(javaLines[openingBraceIndex], 0, '{', true))
            {
                // An inner, non-static class, outside an enum, needs an instance of the enclosing
                // class; the context decides that through NeedsOuterInstance.
                bool addOuterInstance = !state.IsStaticMethod && !state.InEnum && ConversionContext.Current.NeedsOuterInstance;
                int firstStatementIndex = CodeAnalysis.NextNonBlankLine(javaLines, openingBraceIndex + 1);
                string firstStatement = javaLines[firstStatementIndex];
                string bodyIndent = TextUtilities.GetIndentation(javaLine);
                // The header's indentation is taken as the body indentation. When NestedDepth is above
                // zero and the indentation is longer than one level, one level is taken off.
                if (ConversionContext.Current.NestedDepth > 0 && bodyIndent.Length > PyFormatting.Indent.Length)
                    bodyIndent = bodyIndent.Substring(PyFormatting.Indent.Length);

                bool callsThis = TextUtilities.StartsWithAt(firstStatement, 0, JavaKeywords.THIS_KEYWORD + "(", true, true, true);
                // Only one of the two can be true; a this(...) call is checked first.
                bool callsSuper = !callsThis && TextUtilities.StartsWithAt(firstStatement, 0, JavaKeywords.SUPER_KEYWORD + "(", true, true, true);
                int insertIndex;
                if (!callsThis && !callsSuper)
                {
                    // Without an explicit this(...) or super(...), later insertions follow the
                    // opening brace. If the base class's constructor also needs the outer
                    // instance, an explicit "super(outer);" is inserted as the first statement,
                    // and the insertions move after it.
                    insertIndex = openingBraceIndex;
                    if (addOuterInstance)
                    {
                        TypeReference baseClass = TargetData.Instance.GetBaseClass(ConversionContext.Current.PackageName, ConversionContext.Current.TypePath);
                        if (baseClass != null)
                        {
                            TargetType baseConstructors = TargetData.Instance.FindType(baseClass.Name);
                            if (baseConstructors != null && baseConstructors.ConstructorNeedsOuterInstance)
                            {
                                // Implicit super class constructor call.
                                string outerArgument = JavaConstructs.OuterArgument(baseClass.QualifiedName, ConversionContext.Current.QualifiedTypeName);
                                insertIndex = firstStatementIndex;
                                javaLines.Insert(insertIndex, JavaKeywords.SUPER_KEYWORD + "(" + outerArgument + ");");
                            }
                        }
                    }
                }
                else
                {
                    // The outer-instance assignment must come after the delegating call, so
                    // insertions follow the first statement.
                    insertIndex = firstStatementIndex;
                    if (addOuterInstance)
                    {
                        if (callsThis)
                        {
                            int parenIndex = firstStatement.IndexOf('(');
                            // The outer instance goes first into the this(...) arguments: "this()"
                            // becomes "this(OUTER)" and "this(5)" becomes "this(OUTER, 5)", where
                            // OUTER is JavaConstructs.OuterInstanceName.
                            if (Brackets.InnerText(firstStatement, parenIndex).Length == 0)
                                firstStatement = firstStatement.Insert(parenIndex + 1, JavaConstructs.OuterInstanceName);
                            else
                                firstStatement = firstStatement.Insert(parenIndex + 1, JavaConstructs.OuterInstanceName + ", ");
                            javaLines[firstStatementIndex] = firstStatement;
                        }
                        else if (callsSuper)
                        {
                            TypeReference baseClass = TargetData.Instance.GetBaseClass(ConversionContext.Current.PackageName, ConversionContext.Current.TypePath);
                            if (baseClass != null)
                            {
                                int parenIndex = firstStatement.IndexOf('(');
                                string arguments = firstStatement.Substring(parenIndex);
                                // The parent call is rewritten only if it does not already pass
                                // the outer argument. It is built as a creation expression so that
                                // AddOuterInstanceArguments adds the right arguments, and the text from its '(' is
                                // then put back after the call keyword.
                                if (!TextUtilities.StartsWithAt(arguments, 1, JavaConstructs.OuterInstanceName, true, true, true))
                                {
                                    string creation = "x = new " + baseClass.Name + baseClass.TypeArguments + arguments;
                                    TargetData.Instance.AddOuterInstanceArguments(ref creation, false);
                                    int creationParen = creation.IndexOf('(');
                                    if (creationParen > -1)
                                    {
                                        firstStatement = TextUtilities.GetIndentation(firstStatement) + JavaKeywords.SUPER_KEYWORD + creation.Substring(creationParen);
                                        javaLines[firstStatementIndex] = firstStatement;
                                    }
                                }
                            }
                        }
                    }
                }

                // The header gets the outer instance as its first parameter, unless it already has
                // it. The body gets "this.OUTER = OUTER;" after insertIndex, and OUTER is
                // registered as a local variable at depth 0. A blank line separates it from field
                // initialization that follows.
                if (addOuterInstance)
                {
                    int headerParen = javaLine.IndexOf('(');
                    string parameters = Brackets.TextBetween(javaLine, headerParen);
                    if (Ordinal.IndexOf(parameters, JavaConstructs.OuterInstanceName) == -1)
                    {
                        string outerType = ConversionContext.Current.OuterTypeName;
                        if (parameters.Length == 0)
                            javaLine = javaLine.Insert(headerParen + 1, JavaConstructs.OuterInstanceName);
                        else
                            javaLine = javaLine.Insert(headerParen + 1, JavaConstructs.OuterInstanceName + ", ");

                        insertIndex++;
                        javaLines.Insert(insertIndex, bodyIndent + PyFormatting.Indent + "this." + JavaConstructs.OuterInstanceName + " = " + JavaConstructs.OuterInstanceName + ";");
                        TargetData.Instance.AddLocalVariable(JavaConstructs.OuterInstanceName, 0, false, outerType, "", ConversionContext.Current.QualifiedTypeName);

                        if (InstanceFieldTracker.CurrentClassHasInstanceFields)
                        {
                            insertIndex++;
                            javaLines.Insert(insertIndex, "");
                        }
                    }
                }

                // A single constructor, or the one an inner class was given, receives the field
                // initializations directly. With several constructors, each gets a call to the
                // initializer method, except one that starts with this(...); that constructor
                // delegates to another one, which has the call.
                if (!state.IsStaticMethod && InstanceFieldTracker.CurrentClassHasInstanceFields)
                {
                    TargetType constructors = TargetData.Instance.CurrentType;
                    if (constructors != null)
                    {
                        // The constructor that an inner class is given counts as its only one.
                        if (constructors.ConstructorCount == 1 || (constructors.ConstructorCount == 0 && addOuterInstance))
                            InstanceFieldTracker.InsertInstanceFieldComments(javaLines, ref openingBraceIndex, bodyIndent);
                        else if (constructors.ConstructorCount > 1)
                        {
                            int nextStatementIndex = CodeAnalysis.NextNonBlankLine(javaLines, openingBraceIndex + 1);
                            if (nextStatementIndex > -1 && !Ordinal.StartsWith(javaLines[nextStatementIndex].TrimStart(), "this("))
                            {
                                openingBraceIndex++;
                                javaLines.Insert(openingBraceIndex, bodyIndent + "this." + PyFormatting.InitializerMethodName + "();");
                                openingBraceIndex++;
                                javaLines.Insert(openingBraceIndex, "");
                            }
                        }
                    }
                }
            }
        }
        // A final modifier has no Python form and is removed from the header text.
        javaLine = TextUtilities.ReplaceWord(javaLine, JavaKeywords.FINAL_KEYWORD + " ", "", false, true);
        bool isMain = false;
        // After header conversion a main method reads "static main(...)". Only a header with
        // exactly one parameter counts as main, and only then may a main function be generated.
        if (state.IsStaticMethod && methodName == "main" && TextUtilities.StartsWithAt(javaLine, 0, "static main(", true, true, true))
        {
            int parenIndex = javaLine.IndexOf('(');
            if (Brackets.FindClosing(javaLine, parenIndex) > -1)
            {
                string parameters = Brackets.TextBetween(javaLine, parenIndex);
                if (parameters.Length > 0 && TextUtilities.SplitOutsideBrackets(parameters, ',', false).Length == 1)
                {
                    isMain = true;
                    if (Options.MainFunctionOptions.GenerateMainFunctionCallingOriginalMainMethod)
                        ConversionErrorManager.CreateMainFunction();
                }
            }
        }
        string newMethodName;
        EnumeratedTargetCodeAccessLevels renameKind;
        // A method that TargetData renames gets its new name, and possibly a new access level.
        // Main and constructors keep their names.
        if (!isMain && !state.IsConstructor && TargetData.Instance.TryGetCurrentMethodNewName(out newMethodName, out renameKind))
        {
            if (renameKind != EnumeratedTargetCodeAccessLevels.None)
                TargetData.Instance.SetAccessLevel(methodName, renameKind);
            javaLine = TextUtilities.ReplaceWord(javaLine, methodName, newMethodName, false, true);
            methodName = newMethodName;
        }

        if (state.IsStaticMethod)
        {
            // The decorator is written straight to the output, so it lands above the def line
            // appended afterwards.
            if (!state.IsConstructor)
                output.Append(Environment.NewLine + TextUtilities.GetIndentation(javaLine) + "@staticmethod");
            javaLine = TextUtilities.ReplaceWord(javaLine, "static ", "", false, true);
        }
        else
        {
            if (state.IsConstructor)
            {
                string className = ConversionContext.Current.ClassName;
                if (className.Length > 0)
                {
                    TargetType constructors = TargetData.Instance.CurrentType;
                    if (constructors != null && constructors.ConstructorCount > 1)
                        ConversionErrors.AddError(ConversionNoteType.MultipleConstructors);
                    // The class name in a constructor header becomes __init__. Several
                    // constructors get a note, as one __init__ remains in Python.
                    javaLine = TextUtilities.ReplaceWord(javaLine, className, "__init__", false, true);
                }
                else javaLine = TextUtilities.ReplaceWord(javaLine, methodName, "__init__", false, true);
            }
            else
            {
                MethodOverloads.RenameInheritedOverload(ref javaLine, ref methodName, parameterCount);
            }

            // The instance parameter goes first: "draw()" becomes "draw(self)" and "draw(g)"
            // becomes "draw(self, g)".
            int selfParen = javaLine.IndexOf('(');
            if (selfParen > -1)
            {
                if (TextUtilities.NextNonSpaceChar(javaLine, selfParen + 1) == ')')
                    javaLine = javaLine.Insert(selfParen + 1, "self");
                else javaLine = javaLine.Insert(selfParen + 1, "self, ");
            }
        }

        // "def" and the colon are added around the converted header text, with its indentation
        // kept.
        javaLine = TextUtilities.GetIndentation(javaLine) + "def " + javaLine.TrimStart() + ":";
        StatementConverter.ConsumeHeaderBrace(javaLines, lineIndex, false);

        state.BlockStack.Push(new StackedClassOrBlockDescriptor(CodeBlockKind.MethodBlock));
    }

    /// <summary>
    /// Splits on whether the parentheses hold a ';'. A counted loop becomes range() or enumerate(),
    /// or is reported for the while-loop form through convertedToWhile. A for-each loop becomes
    /// "for x in collection:", with the element type inferred for var. The loop variable is
    /// registered one level deeper than the current block count, which is the block about to be
    /// pushed.
    /// </summary>
    private static void ConvertForLoop(ref string javaLine, JavaToPythonPasses.ConversionState state, List<string> javaLines, int lineIndex, out bool convertedToWhile)
    {
        convertedToWhile = false;
        int parenIndex = javaLine.IndexOf('(');
        if (TextUtilities.IndexOfCode(Brackets.InnerText(javaLine, parenIndex), ';', 0) > -1)
        {
            // for-loop
            string initializer, condition, updater;
            ControlStatements.SplitForHeader(javaLine, out initializer, out condition, out updater);
            string endValue, step, loopVariable, startValue, loopVariableType, enumeratedCollection;
            StatementConverter.AnalyzeCountedFor(initializer, condition, updater, javaLines, lineIndex, out convertedToWhile, out endValue, out step, out loopVariable, out startValue, out loopVariableType, out enumeratedCollection);
            if (convertedToWhile) return;
            if (loopVariableType.Length > 0)
            {
                string typeName, typeArguments, typeSuffix;
                CodeAnalysis.SplitType(loopVariableType, out typeName, out typeArguments, out typeSuffix);
                TargetData.Instance.AddLocalVariable(loopVariable, state.BlockStack.Count + 1, false, typeArguments, typeSuffix, typeName);
            }
            // "for (int i = 0; i < items.size(); i++)" becomes "for i, _ in enumerate(items):",
            // which only holds for a start of 0, a step of +1 and a size() bound.
            if (enumeratedCollection.Length > 0 && step == "+1" && startValue == "0" && Ordinal.EndsWith(endValue, ".size()"))
            {
                javaLine = TextUtilities.GetIndentation(javaLine) + "for " + loopVariable + ", _ in enumerate(" + enumeratedCollection + "):";
                return;
            }
            // "for (int i = 1; i <= n; i += 2)" has start "1", end "n + 1" and step "+2", giving
            // "for i in range(1, n + 1, +2):". A step of "+1" is left out.
            javaLine = TextUtilities.GetIndentation(javaLine) + "for " + loopVariable + " in range(" + startValue + ", " + endValue;
            if (step != "+1") javaLine = javaLine + ", " + step;
            javaLine = javaLine + "):";
            return;
        }
        // for-each
        int colonIndex = TextUtilities.IndexOfWord(javaLine, ":", 0, true);
        int declarationStart = parenIndex + 1;
        // The declaration lies between '(' and the ':' word, for example "String s" in "for
        // (String s : names)".
        string declaration = javaLine.Substring(declarationStart, colonIndex - declarationStart).Trim();
        string iteratedCollection = javaLine.Substring(colonIndex + 1).TrimStart();
        // The last character, the closing parenthesis when the header ends there, is cut off,
        // leaving "names".
        iteratedCollection = iteratedCollection.Remove(iteratedCollection.Length - 1, 1).TrimEnd();
        string variableName, declaredType, typeSuffixText;
        List<string> variableNames;
        bool hasInitializers;
        List<string> initializers;
        string typeArgumentsText;
        bool isArray;
        List<string> dimensions;
        bool isFinal;
        string elementTypeName;
        bool isInferredType;
        if (VariableDeclarations.ParseVariableDeclaration(declaration, false, out declaredType, out typeSuffixText, out variableNames, out hasInitializers, out initializers, out typeArgumentsText, out isArray, out dimensions, out isFinal, out elementTypeName, out isInferredType))
        {
            // Only the first declared name is used as the loop variable. When the declaration
            // cannot be parsed, the header is left unchanged.
            variableName = variableNames[0];
        }
        else return;

        // For var the element type comes from the collection. keySet() gives the map's first type
        // argument, values() the second, and entrySet() a Map.Entry with the map's arguments. An
        // Iterable<T> gives T, and anything else gives the type inferred for "expr[0]".
        if (isInferredType)
        {
            string collectionText = javaLine.Substring(colonIndex + 1).Trim();
            string collectionExpression = collectionText.Substring(0, collectionText.Length - 1);
            string foundTypeName, foundTypeArguments, foundTypeSuffix;
            if (Ordinal.EndsWith(collectionExpression, ".keySet()"))
            {
                if (TypeInference.InferType(collectionExpression.Substring(0, collectionExpression.Length - ".keySet()".Length), out foundTypeName, out foundTypeArguments, out foundTypeSuffix, false, false))
                    elementTypeName = GenericHelper.TypeArgumentAt(foundTypeArguments, 0);
            }
            else if (Ordinal.EndsWith(collectionExpression, ".values()"))
            {
                if (TypeInference.InferType(collectionExpression.Substring(0, collectionExpression.Length - ".values()".Length), out foundTypeName, out foundTypeArguments, out foundTypeSuffix, false, false))
                    elementTypeName = GenericHelper.TypeArgumentAt(foundTypeArguments, 1);
            }
            else if (Ordinal.EndsWith(collectionExpression, ".entrySet()"))
            {
                if (TypeInference.InferType(collectionExpression.Substring(0, collectionExpression.Length - ".entrySet()".Length), out foundTypeName, out foundTypeArguments, out foundTypeSuffix, false, false))
                {
                    elementTypeName = "java.util.Map.Entry";
                    typeArgumentsText = foundTypeArguments;
                }
            }
            else
            {
                string collectionType, collectionTypeArguments, collectionTypeSuffix;
                if (TypeInference.InferType(collectionExpression, out collectionType, out collectionTypeArguments, out collectionTypeSuffix, false, false))
                {
                    if (collectionTypeArguments.Length > 0 && (collectionType == "Iterable" || collectionType == "java.lang.Iterable"))
                    {
                        CodeAnalysis.SplitType(GenericHelper.SingleTypeArgument(collectionTypeArguments), out foundTypeName, out foundTypeArguments, out foundTypeSuffix);
                        elementTypeName = foundTypeName;
                        typeArgumentsText = foundTypeArguments;
                        typeSuffixText = foundTypeSuffix;
                    }
                    else if (TypeInference.InferType(collectionExpression + "[0]", out foundTypeName, out foundTypeArguments, out foundTypeSuffix, false, false))
                    {
                        elementTypeName = foundTypeName;
                        typeArgumentsText = foundTypeArguments;
                        typeSuffixText = foundTypeSuffix;
                    }
                }
            }
        }
        // The loop variable is registered one level deeper than the blocks open now, as the
        // header's block is pushed by the caller next.
        TargetData.Instance.AddLocalVariable(variableName, state.BlockStack.Count + 1, false, typeArgumentsText, typeSuffixText, elementTypeName);
        javaLine = TextUtilities.GetIndentation(javaLine) + "for " + variableName + " in " + iteratedCollection + ":";
    }

    /// <summary>
    /// Turns an import into Python, or marks it removed. A static import is tracked, ignored, or
    /// commented out with a note (its module import is still added when known). A wildcard import
    /// becomes "from p import *". A single import is dropped, made into an import of the containing
    /// package, or split at the first segment that does not start with a lowercase letter.
    /// </summary>
    private static void ConvertImport(ref string javaLine, JavaToPythonPasses.ConversionState state, StaticImports importTracker, out bool isRemoved)
    {
        isRemoved = false;
        if (TextUtilities.IndexOfWord(javaLine, JavaKeywords.STATIC_KEYWORD, 0, true) > -1)
        {
            // import static
            if (importTracker.TryAdd(javaLine))
            {
                isRemoved = true;
                return;
            }
            if (Options.JavaSourceOptions.IsIgnoredImport(javaLine))
            {
                isRemoved = true;
                return;
            }

            string moduleName;
            if (ModuleImports.TryGetModule(Identifiers.IdentifierEndingAt(javaLine.TrimEnd(new char[]{';','.','*'}), -1), out moduleName) && moduleName.Length > 0 && !ModuleImports.IsImported(moduleName))
                ModuleImports.AddImport(moduleName);

            ConversionErrors.AddError(ConversionNoteType.JavaImportStaticCouldNotBeConverted);
            javaLine = Comments.CommentOut(javaLine);
            return;
        }

        // import
        if (javaLine.Contains(".*"))
        {
            // "import java.util.*;" becomes "from java.util import *". It is removed when that
            // package was already imported, so a package is imported once.
            javaLine = TextUtilities.ReplaceCode(javaLine, ".*", "", false, false, true);
            string importedPackage = Identifiers.IdentifierEndingAt(javaLine.TrimEnd(new char[]{ ';' }), -1);

            if (ModuleImports.IsImported(importedPackage))
            {
                isRemoved = true;
                return;
            }

            bool packageAdded;
            ModuleImports.AddImport(importedPackage, out packageAdded);
            javaLine = "from " + importedPackage + " import *";
        }
        else if (javaLine.IndexOf('.') > -1)
        {
            bool isKnownImport;
            JavaSyntax.RegisterImport(javaLine, state.ImportedTypes, state.ImportedMembers, out isKnownImport);
            // A known import was registered for name rewriting and produces no line.
            if (isKnownImport)
            {
                isRemoved = true;
                return;
            }

            string qualifiedName = Identifiers.IdentifierEndingAt(javaLine.TrimEnd(new char[]{';',' '}), -1);
            int lastDot = qualifiedName.LastIndexOf('.');
            // When IsUserType reports the name and the name has a dot, the import is rewritten to
            // import the part before the last dot.
            if (TargetData.Instance.IsUserType(qualifiedName) && lastDot > -1)
            {
                // Import the containing module or package instead of the class.
                string importedPackage = qualifiedName.Substring(0, lastDot);
                javaLine = TextUtilities.GetIndentation(javaLine) + "import " + importedPackage + ";";
            }
            else if (TypeInference.IsRedundantImport(Identifiers.LastWord(javaLine.TrimEnd(new char[]{';',' '}), -1), qualifiedName))
            {
                isRemoved = true;
                return;
            }
            else
            {
                string[] packages = qualifiedName.Split(new char[]{'.'});
                string packageName = "";
                string className = "";
                // Lowercase segments, or "@" followed by a lowercase letter, form the package; the
                // first other segment starts the class part. "import a.b.Helper.Inner;" gives
                // "from a.b import Helper.Inner". For all-lowercase "a.b.c" the last segment is
                // taken as the class: "from a.b import c".
                for (int i = 0; i < packages.Length; i++)
                {
                    string part = packages[i].Trim();
                    if (part.Length > 0)
                    {
                        if (i < (packages.Length - 1) && (char.IsLower(part[0]) || (part[0] == '@' && part.Length > 1 && char.IsLower(part[1]))))
                        {
                            if (packageName.Length > 0) packageName += ".";
                            packageName += part;
                        }
                        else
                        {
                            // We've reached a class.
                            className = qualifiedName.Substring(packageName.Length).TrimStart(new char[]{'.'});
                            break;
                        }
                    }
                    else
                    {
                        // An empty segment, as in "a..b", makes the import commented out.
                        javaLine = Comments.CommentOut(javaLine);
                        return;
                    }
                }

                if (packageName.Length > 0)
                    javaLine = "from " + packageName + " import " + className;
            }
        }
        // The ignore test runs again on the converted text, so a rule can match the Python form as
        // well.
        if (Options.JavaSourceOptions.IsIgnoredImport(javaLine))
            isRemoved = true;
    }

    /// <summary>
    /// Handles lines that ClassifyBlockStatement reports as block statements. Braces never produce
    /// output (skipLine is set for both). Else, try and finally become headers with a colon and
    /// push their block. A break directly inside a switch is dropped. A continue gets its loop's
    /// pending update written before it. A do becomes a flag-controlled while loop.
    /// </summary>
    private static void ConvertBlockStatement(ref string javaLine, JavaToPythonPasses.ConversionState state, out bool isBlockStatement, out bool skipLine, bool isNested, System.Text.StringBuilder output, System.Collections.Generic.List<string> javaLines, ref int lineIndex, ref int javaLineNumber, ref string comment)
    {
        skipLine = false;
        bool isTry, isFinally, isElse, isDo, isOpeningBrace, isClosingBrace, isBreak, isContinue;
        JavaSyntax.ClassifyBlockStatement(javaLine, state.InEnum, out isBlockStatement, out isTry, out isFinally, out isElse, out isDo, out isOpeningBrace, out isClosingBrace, out isBreak, out isContinue);
        if (isBlockStatement)
        {
            if (isOpeningBrace)
            {
                StackedClassOrBlockDescriptor topBlock;
                if (state.BlockStack.Count > 0) topBlock = state.BlockStack.Peek();
                else topBlock = new StackedClassOrBlockDescriptor(CodeBlockKind.UnknownBlock);
                // A brace belongs to a header only when the top block is still in HeaderState; any
                // other brace starts an initializer block or a plain block.
                if (state.BlockStack.Count == 0 || topBlock.Status != ParseState.HeaderState)
                {
                    if (JavaSyntax.IsInitializerBlock(javaLines, lineIndex, state.InMethodBody || ConversionContext.Current.CurrentTypeKind == TypeKind.InterfaceType || state.InEnum))
                    {
                        if (ConversionContext.Current.InInitializerBlockMode)
                            JavaConstructs.UnwrapInitializerBlock(javaLines, lineIndex);
                        else
                        {
                            var initializerLines = new System.Collections.Generic.List<string>();
                            JavaConstructs.MoveInitializerBlock(javaLines, lineIndex, initializerLines);
                        }
                        // Moving the index back by one makes MainPass read this position again,
                        // which now holds the unwrapped or moved content.
                        lineIndex = lineIndex - 1;
                    }
                    else state.BlockStack.Push(new StackedClassOrBlockDescriptor(CodeBlockKind.UnknownBlock, ParseState.WaitingForClosingBrace));
                }
                else if (topBlock.Status == ParseState.HeaderState)
                    topBlock.FinishedProcessingBlockInfo();
                skipLine = true;
                return;
            }
            if (isClosingBrace)
            {
                if (state.BlockStack.Count > 0)
                {
                    // A switch's SwitchStatement is popped with its block, so the two stacks stay
                    // in step.
                    if (state.BlockStack.Peek().JavaContext == CodeBlockKind.SwitchBlock && state.SwitchStack.Count > 0) state.SwitchStack.Pop();
                    bool closedClass, closedMethod, closedNestedClass, closedEnum;
                    BlockCloser.PopBlock(state, true, out closedClass, out closedMethod, out closedNestedClass, out closedEnum);
                    if (closedMethod)
                        CloseMethod(state, javaLine, javaLines, ref javaLineNumber, output);
                    if (closedClass)
                    {
                        ScopeResets.ResetClass();
                        // After a class closes, anonymous class data is reset, except when the
                        // closed class is itself an anonymous one.
                        if (Ordinal.IndexOf(ConversionContext.Current.ClassName, AnonymousClasses.NameMarker) == -1)
                        {
                            AnonymousClasses.Reset();
                        }
                    }
                    if (closedClass || closedNestedClass) ConversionContext.Current.PopType();
                    if (!isNested) ConversionErrors.WriteNotes(output);
                    // BlockCloser writes the closing text, including any pending text of the block
                    // such as a loop update or a static-initializer call.
                    BlockCloser.AppendClosingLine(javaLine, output, ref comment, state.InMethodBody);

                    TargetData.Instance.CloseScope(state.BlockStack.Count + 1);

                    if (closedEnum)
                    {
                        state.InEnum = false;
                        state.EnumConverter.Reset();
                    }
                    skipLine = true;
                    return;
                }
                // A closing brace with no open block only closes the variable scope.
                TargetData.Instance.CloseScope(state.BlockStack.Count + 1);
                skipLine = true;
                return;
            }
            if (isElse)
            {
                javaLine = javaLine + ":";
                StatementConverter.ConsumeHeaderBrace(javaLines, lineIndex, false);
                state.BlockStack.Push(new StackedClassOrBlockDescriptor(CodeBlockKind.ElseBlock));
                return;
            }
            if (isBreak)
            {
                StackedClassOrBlockDescriptor[] stackAsArray = state.BlockStack.ToArray();
                bool inSwitch;
                // ToArray lists the top of the stack first. A break counts as inside a switch when
                // the switch is on top, or when it sits just under a plain brace block (a case
                // body in braces). Branches of if/elif or match do not fall through, so that break
                // is dropped.
                if (stackAsArray.Length >= 1 && stackAsArray[0].JavaContext == CodeBlockKind.SwitchBlock)
                    inSwitch = true;
                else if (stackAsArray.Length >= 2 && stackAsArray[1].JavaContext == CodeBlockKind.SwitchBlock && stackAsArray[0].JavaContext == CodeBlockKind.UnknownBlock)
                    inSwitch = true;
                else
                    inSwitch = false;
                if (inSwitch)
                {
                    skipLine = true;
                    return;
                }
            }
            else if (isContinue)
            {
                StackedClassOrBlockDescriptor loopBlock = VariableDeclarations.FindNearestLoopBlock(state.BlockStack);
                // A loop converted from a for-loop keeps its update as pending text. That text is
                // written before the continue, so the continue does not skip the update; the
                // continue itself is still output.
                if (loopBlock != null && loopBlock.PendingText.Length > 0)
                {
                    output.Append(Environment.NewLine + TextUtilities.GetIndentation(javaLine) + loopBlock.PendingText.TrimStart());
                    return;
                }
            }
            else
            {
                if (isTry)
                {
                    // A try only occurs in code, so it marks the method body as entered.
                    state.InMethodBody = true;
                    javaLine = javaLine + ":";
                    StatementConverter.ConsumeHeaderBrace(javaLines, lineIndex, false);
                    state.BlockStack.Push(new StackedClassOrBlockDescriptor(CodeBlockKind.TryBlock));
                    return;
                }
                if (isFinally)
                {
                    javaLine = javaLine + ":";
                    StatementConverter.ConsumeHeaderBrace(javaLines, lineIndex, false);
                    state.BlockStack.Push(new StackedClassOrBlockDescriptor(CodeBlockKind.FinallyBlock));
                    return;
                }
                if (isDo)
                {
                    state.InMethodBody = true;
                    ControlStatements.EnsureBraces(javaLines, lineIndex);
                    state.DoWhileDepth++;
                    string indentation = TextUtilities.GetIndentation(javaLine);
                    // Each do sets its flag True before the loop and tests it in the while header;
                    // the closing "while (cond);" later assigns the flag. The first level uses
                    // loop_condition, the second loop_condition2.
                    if (state.DoWhileDepth > 1)
                    {
                        output.Append(Environment.NewLine + indentation + "loop_condition" + state.DoWhileDepth.ToString() + " = True");
                        javaLine = indentation + "while loop_condition" + state.DoWhileDepth.ToString() + ":";
                    }
                    else
                    {
                        output.Append(Environment.NewLine + indentation + "loop_condition = True");
                        javaLine = indentation + "while loop_condition:";
                    }
                    // With isDo true, the brace that closes the body and the "while (...);" line
                    // after it are joined into one line.
                    StatementConverter.ConsumeHeaderBrace(javaLines, lineIndex, true);
                    state.BlockStack.Push(new StackedClassOrBlockDescriptor(CodeBlockKind.DoWhileBlock));
                }
            }
        }
    }

    /// <summary>
    /// Converts typed parameter lists before a "-&gt;" with StatementConversions.ConvertParameters;
    /// the arrow itself stays for FinalPass. Bare single parameters and an arrow at the start of
    /// the line are left alone, as is any line that ends with the arrow.
    /// </summary>
    private static void ConvertLambdaParameters(ref string javaLine, JavaToPythonPasses.ConversionState state)
    {
        int arrowIndex = -1;
        while ((arrowIndex = TextUtilities.IndexOfCode(javaLine, "->", arrowIndex + 1, false, true)) > 0)
        {
            if (App.IsCancelled) return;
            if (TextUtilities.PreviousNonSpaceChar(javaLine, arrowIndex - 1) == ')')
            {
                int endingParen = javaLine.LastIndexOf(')', arrowIndex - 1);
                int startingParen = Brackets.FindOpening(javaLine, endingParen);
                if (startingParen > -1)
                {
                    string lambdaParameters = Brackets.TextBetween(javaLine, startingParen, endingParen);
                    if (lambdaParameters.Length > 0 && !Ordinal.EndsWith(javaLine, "->"))
                    {
                        string convertedParameters = StatementConversions.ConvertParameters(lambdaParameters, true, true, -1, state);
                        javaLine = Ordinal.ReplaceAt(javaLine, startingParen + 1, endingParen - startingParen - 1, convertedParameters);
                    }
                }
            }
        }
    }

    /// <summary>
    /// "catch (IOException | SQLException e)" becomes "except (IOException, SQLException) as e:",
    /// taking the name from the part that has one. "catch (Exception e)" becomes "except Exception
    /// as e:". A catch without parentheses becomes "except:". Every form consumes the brace and
    /// pushes a CatchBlock.
    /// </summary>
    private static void ConvertCatch(ref string javaLine, JavaToPythonPasses.ConversionState state, List<string> javaLines, int lineIndex)
    {
        int parenIndex = javaLine.IndexOf('(');
        if (parenIndex > -1)
        {
            string catchParameter = Brackets.TextBetween(javaLine, parenIndex);
            if (catchParameter.IndexOf('|') > -1)
            {
                string[] exceptionTypes = TextUtilities.SplitOutsideBrackets(catchParameter, '|', false);
                javaLine = TextUtilities.GetIndentation(javaLine) + "except (";
                string caughtAs = "";
                for (int k = 0; k < exceptionTypes.Length; k++)
                {
                    if (k > 0) javaLine = javaLine + ", ";
                    string exceptionType = exceptionTypes[k].Trim();
                    int spaceIndex = exceptionType.IndexOf(' ');
                    if (spaceIndex == -1) javaLine = javaLine + exceptionType;
                    else
                    {
                        string typeName = exceptionType.Substring(0, spaceIndex);
                        string variableName = exceptionType.Substring(spaceIndex).Trim();
                        javaLine = javaLine + typeName;
                        caughtAs = " as " + variableName;
                    }
                }
                javaLine = javaLine + ")" + caughtAs + ":";
            }
            else
            {
                // A final catch parameter loses the modifier, with a note.
                if (Ordinal.StartsWith(catchParameter, JavaKeywords.FINAL_KEYWORD + " "))
                {
                    catchParameter = catchParameter.Substring(JavaKeywords.FINAL_KEYWORD.Length + 1);
                    javaLine = TextUtilities.ReplaceCode(javaLine, "(final ", "(", false, false, true);
                    ConversionErrors.AddError(ConversionNoteType.FinalCatchParameter);
                }
                if (catchParameter.Contains(" "))
                {
                    string variableName = Identifiers.LastWord(catchParameter, -1);
                    int lastSpace = catchParameter.LastIndexOf(' ');
                    string typeName, typeArguments, typeSuffix;
                    CodeAnalysis.SplitType(catchParameter.Substring(0, lastSpace).TrimEnd(), out typeName, out typeArguments, out typeSuffix);
                    int usageIndex;
                    // The caught variable is registered as a local only when a later line uses it.
                    if (StatementReader.IsUsedLater(javaLines, variableName, lineIndex + 1, false, false, out usageIndex, "", false))
                        TargetData.Instance.AddLocalVariable(variableName, state.BlockStack.Count, false, typeArguments, typeSuffix, typeName);
                    javaLine = TextUtilities.GetIndentation(javaLine) + "except " + typeName + " as " + variableName + ":";
                }
                else javaLine = TextUtilities.GetIndentation(javaLine) + "except " + catchParameter + ":";
            }
        }
        else javaLine = TextUtilities.GetIndentation(javaLine) + "except:";
        StatementConverter.ConsumeHeaderBrace(javaLines, lineIndex, false);
        state.BlockStack.Push(new StackedClassOrBlockDescriptor(CodeBlockKind.CatchBlock));
    }

    /// <summary>
    /// An abstract method has no body, so a "{", "pass", "}" body is inserted after the header. The
    /// three inserts at the same index go in reverse order to read "{", pass, "}". MethodEnded runs
    /// at once, as the method has no statements of its own. self is always added, and a rename
    /// matches only "name(".
    /// </summary>
    private static void ConvertAbstractMethodHeader(ref string javaLine, JavaToPythonPasses.ConversionState state, List<string> javaLines, int lineIndex)
    {
        ConversionContext.Current.SetMethodDeclaration(TextUtilities.GetStatementText(javaLines, lineIndex));
        StatementConverter.AddMethodTypeParameters(state.GenericTypeParameters);
        javaLine = TextUtilities.ReplaceWord(javaLine, "abstract ", "", false, true);
        bool returnsVoid;
        string methodName;
        TypeReference returnType;
        int parameterCount;
        StatementConversions.ConvertMethodHeader(ref javaLine, ConversionContext.Current.ClassName, false, out returnsVoid, out methodName, out returnType, false, state, out parameterCount);
        javaLine = TextUtilities.ReplaceWord(javaLine, JavaKeywords.FINAL_KEYWORD + " ", "", false, true);
        state.InMethodBody = true;
        javaLine = TextUtilities.GetIndentation(javaLine) + "def " + javaLine.TrimStart().TrimEnd(new char[]{';'});
        javaLines.Insert(lineIndex + 1, TextUtilities.GetIndentation(javaLine) + "}");
        javaLines.Insert(lineIndex + 1, TextUtilities.GetIndentation(javaLine) + PyFormatting.Indent + "pass");
        javaLines.Insert(lineIndex + 1, TextUtilities.GetIndentation(javaLine) + "{");
        ConversionContext.Current.MethodEnded();

        int parenIndex = javaLine.IndexOf('(');
        if (parenIndex > -1)
        {
            if (TextUtilities.NextNonSpaceChar(javaLine, parenIndex + 1) == ')')
                javaLine = javaLine.Insert(parenIndex + 1, "self");
            else javaLine = javaLine.Insert(parenIndex + 1, "self, ");
        }

        javaLine = javaLine + ":";

        string newMethodName;
        if (TargetData.Instance.TryGetCurrentMethodNewName(out newMethodName))
            javaLine = TextUtilities.ReplaceWord(javaLine, methodName + "(", newMethodName + "(", false, true);
        state.BlockStack.Push(new StackedClassOrBlockDescriptor(CodeBlockKind.MethodBlock));
    }

    /// <summary>
    /// Converts a class header. It records the class and its bases in the context and pushes a
    /// ClassBlock. It may insert a constructor or initializer method into javaLines for instance
    /// fields, and builds the Python base list, which goes back through baseList to MainPass.
    /// </summary>
    private static void ConvertClassHeader(ref string javaLine, JavaToPythonPasses.ConversionState state, List<string> javaLines, int lineIndex, ref string baseList)
    {
        ScopeResets.ResetClass();
        // Remove 'non-sealed' modifier.
        int nonSealedIndex = TextUtilities.IndexOfWord(javaLine, "non-sealed ", 0, true);
        if (nonSealedIndex > -1)
        {
            ConversionErrors.AddError(ConversionNoteType.NonSealedClass);
            javaLine = javaLine.Remove(nonSealedIndex, "non-sealed ".Length);
        }

        List<string> typeParameters;
        Dictionary<string, List<string>> typeParameterBounds;
        // Type parameters are read from the original line in javaLines, not from javaLine, which
        // earlier steps may have changed.
        GenericHelper.ParseTypeParameters(javaLines[lineIndex], out typeParameters, out typeParameterBounds);
        StatementConverter.SetTypeParameters(state.GenericTypeParameters, typeParameters);

        List<string> interfaces = new List<string>();
        string className = JavaSyntax.GetClassName(javaLine);
        string newClassName;
        if (ReservedWords.TryGetReplacement(className, out newClassName))
        {
            javaLine = TextUtilities.ReplaceWord(javaLine, className, newClassName, false, true);
        }

        string baseClass;
        bool isFinal, isAbstract, isStatic;
        StatementConversions.ConvertClassHeader(ref javaLine, interfaces, out baseClass, out isFinal, out isAbstract, out isStatic);
        javaLine = RemoveGenericParameters(javaLine);

        state.BlockStack.Push(new StackedClassOrBlockDescriptor(CodeBlockKind.ClassBlock));
        // Read before PushType below, so 0 means this class is not nested in another type.
        bool isTopLevel = ConversionContext.Current.TypeDepth == 0;
        var baseClassNames = new System.Collections.Generic.HashSet<TypeReference>();
        // For an anonymous class name, the implemented interfaces are recorded as bases. Any other
        // class is registered under its fully qualified name.
        if (className.Contains(AnonymousClasses.NameMarker))
        {
            if (interfaces.Count > 0)
            {
                foreach (string item in interfaces)
                {
                    string baseClassName, baseClassTypeArguments;
                    CodeAnalysis.SplitNameAndArguments(item, out baseClassName, out baseClassTypeArguments);
                    baseClassNames.Add(new TypeReference(CodeAnalysis.QualifyName(baseClassName), baseClassName, baseClassName, baseClassTypeArguments));
                }
            }
        }
        else
        {
            string namespaceName = ConversionContext.Current.PackageName;
            string qualifiedClassName = (namespaceName.Length == 0) ? className : namespaceName + "." + className;
            int typeParameterCount = typeParameters == null ? 0 : typeParameters.Count;
            TargetData.Instance.GetBaseTypes(qualifiedClassName, typeParameterCount, baseClassNames);
        }

        string superClassName, superClassTypeArguments;
        CodeAnalysis.SplitNameAndArguments(baseClass, out superClassName, out superClassTypeArguments);
        ConversionContext.Current.PushType(className, typeParameters, typeParameterBounds, TypeKind.ClassType, isAbstract, isStatic, className.Contains(AnonymousClasses.NameMarker), baseClassNames);

        ConversionContext.Current.SetBase(superClassName, superClassTypeArguments);
        ConversionContext.Current.SetBaseTypeArgument(superClassName, GenericHelper.FirstTypeArgument(superClassTypeArguments));
        ConversionContext.Current.SetInterfaces(interfaces);

        TypeHints.RecordTypeParameters(className, GenericHelper.JoinTypeParameters(typeParameters));
        if (baseClass.Length > 0)
        {
            TypeHints.RecordTypeParameters(superClassName, superClassTypeArguments);
        }

        if (interfaces != null)
            TypeHints.RecordInterfaces(interfaces);

        bool hasOuterInstance;
        // A nested non-static class gets a constructor that takes the outer instance.
        if (!isTopLevel && !isStatic)
        {
            JavaConstructs.AddInnerClassConstructor(javaLine, className, javaLines, lineIndex, baseClass);
            hasOuterInstance = true;
        }
        else hasOuterInstance = false;

        if (InstanceFieldTracker.CurrentClassHasInstanceFields)
        {
            // Add a constructor in case the class has initializer blocks.
            int openingBraceIndex = CodeAnalysis.NextNonBlankLine(javaLines, lineIndex + 1);
            // Initialization is inserted only when the header's next non-blank line is the opening
            // brace.
            if (openingBraceIndex > -1 && TextUtilities.StartsWithAt(javaLines[openingBraceIndex], 0, '{', true))
            {
                string memberIndent = TextUtilities.GetIndentation(javaLine) + PyFormatting.Indent;
                if (ConversionContext.Current.NestedDepth > 0 && memberIndent.Length > PyFormatting.Indent.Length)
                    memberIndent = memberIndent.Substring(PyFormatting.Indent.Length);

                TargetType constructors = TargetData.Instance.CurrentType;
                // A default constructor runs the initializer blocks when the class has no outer
                // instance and it has no explicit constructor. When there are several constructors, a shared
                // method is generated instead, which each constructor calls.
                if (!hasOuterInstance && (constructors == null || !constructors.HasExplicitConstructor))
                {
                    openingBraceIndex++;
                    javaLines.Insert(openingBraceIndex, "");
                    openingBraceIndex++;
                    javaLines.Insert(openingBraceIndex, memberIndent + "public " + ConversionContext.Current.ClassName + "()");
                    openingBraceIndex++;
                    javaLines.Insert(openingBraceIndex, memberIndent + "{");
                    InstanceFieldTracker.InsertInstanceFieldComments(javaLines, ref openingBraceIndex, memberIndent);
                    openingBraceIndex++;
                    javaLines.Insert(openingBraceIndex, memberIndent + "}");
                }
                else if (constructors != null && constructors.ConstructorCount > 1)
                {
                    openingBraceIndex++;
                    javaLines.Insert(openingBraceIndex, "");
                    openingBraceIndex++;
                    javaLines.Insert(openingBraceIndex, memberIndent + "public void " + PyFormatting.InitializerMethodName + "()");
                    openingBraceIndex++;
                    javaLines.Insert(openingBraceIndex, memberIndent + "{");
                    InstanceFieldTracker.InsertInstanceFieldComments(javaLines, ref openingBraceIndex, memberIndent);
                    openingBraceIndex++;
                    javaLines.Insert(openingBraceIndex, memberIndent + "}");
                }
            }
        }
        string bases;
        // Bases are the base class and then the interfaces, without type arguments. "class Box<T>
        // extends ArrayList<T> implements Comparable<Box>" gives "ArrayList, Comparable", then
        // "list, Comparable" after the mapping below, plus ", Generic[T]" with type hints.
        if (baseClass.Length > 0)
            bases = RemoveGenericParameters(baseClass);
        else bases = "";
        if (interfaces.Count > 0)
        {
            string interfaceList = "";
            foreach (string interfaceName in interfaces)
            {
                string plainInterfaceName = RemoveGenericParameters(interfaceName);
                if (interfaceList.Length == 0) interfaceList = plainInterfaceName;
                else interfaceList = interfaceList + ", " + plainInterfaceName;
            }
            if (bases.Length > 0) bases += ", ";
            bases += interfaceList;
        }
        if (Options.PythonTargetOptions.IncludeTypeHints && typeParameters != null && typeParameters.Count > 0)
        {
            if (bases.Length > 0) bases += ", ";
            bases += "Generic[";
            for (int k = 0; k < typeParameters.Count; k++)
            {
                if (k > 0) bases += ", ";
                bases += typeParameters[k];
            }
            bases += "]";
            state.RequiredImports.AddGeneric();
        }
        // Collection types are mapped to built-ins. The longer qualified names are rewritten after
        // the short ones, so whether a qualified name still matches depends on ReplaceWord.
        if (bases.Length > 0)
        {
            bases = TextUtilities.ReplaceWord(bases, "ArrayList", "list", false, true);
            bases = TextUtilities.ReplaceWord(bases, "java.util.ArrayList", "list", false, true);
            bases = TextUtilities.ReplaceWord(bases, "List", "list", false, true);
            bases = TextUtilities.ReplaceWord(bases, "java.util.List", "list", false, true);
            bases = TextUtilities.ReplaceWord(bases, "Vector", "list", false, true);
            bases = TextUtilities.ReplaceWord(bases, "java.util.Vector", "list", false, true);
            bases = TextUtilities.ReplaceWord(bases, "HashMap", "dict", false, true);
            bases = TextUtilities.ReplaceWord(bases, "java.util.HashMap", "dict", false, true);
            bases = TextUtilities.ReplaceWord(bases, "Hashtable", "dict", false, true);
            bases = TextUtilities.ReplaceWord(bases, "java.util.Hashtable", "dict", false, true);
            bases = TextUtilities.ReplaceWord(bases, "Map", "dict", false, true);
            bases = TextUtilities.ReplaceWord(bases, "java.util.Map", "dict", false, true);
            bases = TextUtilities.ReplaceWord(bases, "ConcurrentHashMap", "dict", false, true);
            bases = TextUtilities.ReplaceWord(bases, "java.util.concurrent.ConcurrentHashMap", "dict", false, true);
            bases = TextUtilities.ReplaceWord(bases, "TreeMap", "dict", false, true);
            bases = TextUtilities.ReplaceWord(bases, "java.util.TreeMap", "dict", false, true);
            bases = TextUtilities.ReplaceWord(bases, "SortedMap", "dict", false, true);
            bases = TextUtilities.ReplaceWord(bases, "java.util.SortedMap", "dict", false, true);
            // Exception bases take the Python names that raise and except use for them.
            JavaLibraryConversion.ConvertExceptionTypes(ref bases);
            // With bases the colon is not added here: MainPass appends the list and then the colon
            // to the header.
            baseList = "(" + bases + ")";
        }
        else javaLine = javaLine + ":";
        StatementConverter.ConsumeHeaderBrace(javaLines, lineIndex, false);
    }

    /// <summary>
    /// Converts an interface header to a Python class. sealed and permits are removed with a note,
    /// the keyword becomes class, the type is pushed as an interface, and the extends list becomes
    /// the base list returned through baseList.
    /// </summary>
    private static void ConvertInterfaceHeader(ref string javaLine, JavaToPythonPasses.ConversionState state, List<string> javaLines, int lineIndex, ref string baseList)
    {
        int sealedIndex = TextUtilities.IndexOfWord(javaLine, "sealed interface", 0, true);
        if (sealedIndex > -1)
        {
            ConversionErrors.AddError(ConversionNoteType.SealedInterface);
            javaLine = javaLine.Remove(sealedIndex, "sealed ".Length);
            int permitsIndex = TextUtilities.IndexOfWord(javaLine, "permits", 0, true);
            if (permitsIndex > -1)
                javaLine = javaLine.Substring(0, permitsIndex).TrimEnd();
        }

        string interfaceName = JavaSyntax.GetInterfaceName(javaLine);
        string newInterfaceName;
        if (ReservedWords.TryGetReplacement(interfaceName, out newInterfaceName))
            javaLine = TextUtilities.ReplaceWord(javaLine, interfaceName, newInterfaceName, false, true);
        javaLine = TextUtilities.ReplaceWord(javaLine, "interface", "class", false, true);

        List<string> typeParameters;
        Dictionary<string, List<string>> typeParameterBounds;
        GenericHelper.ParseTypeParameters(javaLines[lineIndex], out typeParameters, out typeParameterBounds);
        StatementConverter.SetTypeParameters(state.GenericTypeParameters, typeParameters);
        ConversionContext.Current.PushType(interfaceName, typeParameters, typeParameterBounds, TypeKind.InterfaceType, true, false, false, new System.Collections.Generic.HashSet<TypeReference>());

        StatementConversions.RemoveAccessModifier(ref javaLine);

        javaLine = TextUtilities.ReplaceWord(javaLine, JavaKeywords.FINAL_KEYWORD + " ", "", false, true);
        javaLine = TextUtilities.ReplaceWord(javaLine, JavaKeywords.STATIC_KEYWORD + " ", "", false, true);
        state.BlockStack.Push(new StackedClassOrBlockDescriptor(CodeBlockKind.InterfaceBlock));

        string bases = "";
        int extendsIndex = TextUtilities.IndexOfWord(javaLine, JavaKeywords.EXTENDS_KEYWORD, 0, true);
        // An extends that is a bound inside angle brackets, as in "<T extends Number>", is
        // skipped. "interface Shape<T extends Number> extends Comparable<T>, Serializable" finds
        // the second extends, giving "Comparable, Serializable".
        while (extendsIndex > -1 && Brackets.IsInside(javaLine, extendsIndex, BracketType.Angle))
            extendsIndex = TextUtilities.IndexOfWord(javaLine, JavaKeywords.EXTENDS_KEYWORD, extendsIndex + 1, true);
        if (extendsIndex > -1)
        {
            if (!Brackets.IsInside(javaLine, extendsIndex, BracketType.Angle))
            {
                string extendedList = javaLine.Substring(extendsIndex + JavaKeywords.EXTENDS_KEYWORD.Length).Trim();
                javaLine = javaLine.Substring(0, extendsIndex).TrimEnd();
                javaLine = RemoveGenericParameters(javaLine);

                string[] extendedInterfaces = TextUtilities.SplitOutsideBrackets(extendedList, ',', false);
                for (int k = 0; k < extendedInterfaces.Length; k++)
                {
                    if (bases.Length > 0) bases += ", ";
                    string extendedInterface = extendedInterfaces[k].Trim();
                    bases += RemoveGenericParameters(extendedInterface);
                }
            }
        }
        else javaLine = RemoveGenericParameters(javaLine);

        if (Options.PythonTargetOptions.IncludeTypeHints && typeParameters != null && typeParameters.Count > 0)
        {
            if (bases.Length > 0) bases += ", ";
            bases += "Generic[";
            for (int k = 0; k < typeParameters.Count; k++)
            {
                if (k > 0) bases += ", ";
                bases += typeParameters[k];
            }
            bases += "]";
            state.RequiredImports.AddGeneric();
        }

        if (bases.Length > 0)
        {
            bases = TextUtilities.ReplaceWord(bases, "List", "list", false, true);
            bases = TextUtilities.ReplaceWord(bases, "java.util.List", "list", false, true);
            bases = TextUtilities.ReplaceWord(bases, "Map", "dict", false, true);
            bases = TextUtilities.ReplaceWord(bases, "java.util.Map", "dict", false, true);
            baseList = "(" + bases + ")";
        }
        else javaLine = javaLine + ":";
        StatementConverter.ConsumeHeaderBrace(javaLines, lineIndex, false);
    }

    /// <summary>
    /// Only a trailing angle-bracket group is removed: "Map&lt;K, V&gt;" gives "Map", while
    /// "Outer&lt;T&gt;.Inner" does not end with '&gt;' and is returned unchanged.
    /// </summary>
    private static string RemoveGenericParameters(string typeText)
    {
        if (Ordinal.EndsWith(typeText, '>'))
        {
            int genericStart = Brackets.FindOpeningAngle(typeText, typeText.Length - 1);
            if (genericStart > -1)
                return typeText.Substring(0, genericStart).TrimEnd();
            else return typeText;
        }
        return typeText;
    }

    /// <summary>
    /// Prepares one class-level line inside an interface. Nested types pass through. A method
    /// header gets public when it has no access modifier, and loses default when it has a body. A
    /// field becomes static without final. A body-less method declaration becomes a def with a
    /// "pass" body; this is the only case that sets isConverted.
    /// </summary>
    private static void ConvertInterfaceMember(ref string javaLine, JavaToPythonPasses.ConversionState state, List<string> javaLines, int lineIndex, out bool isConverted)
    {
        isConverted = false;
        // The class name is given as "" here, unlike the classification in ConvertLine.
        SectionType memberKind = JavaSyntax.ClassifyLine(javaLine, StatementReader.IsCompleteStatement(javaLine, javaLines, lineIndex), "");
        if (JavaSyntax.IsTypeDeclaration(memberKind)) return;
        else if (memberKind == SectionType.MethodHeader)
        {
            if (JavaSyntax.GetAccessModifier(javaLine).Length == 0)
                javaLine = TextUtilities.GetIndentation(javaLine) + JavaKeywords.PUBLIC_KEYWORD + " " + javaLine.TrimStart();
            // A default method keeps its body and goes on to the normal method-header conversion.
            if (JavaSyntax.HasDefaultBody(javaLine, javaLines, lineIndex))
            {
                javaLine = TextUtilities.ReplaceWord(javaLine, JavaKeywords.DEFAULT_KEYWORD + " ", "", false, true);
                return;
            }
        }
        else if (memberKind == SectionType.FieldDeclaration)
        {
            javaLine = TextUtilities.ReplaceWord(javaLine, "final ", "", false, true);
            // Interface fields are static: "int MAX = 5;" becomes "static int MAX = 5;" and
            // "public int X = 1;" becomes "public static int X = 1;".
            if (TextUtilities.IndexOfWord(javaLine, "static", 0, true) == -1)
            {
                string accessModifier = JavaSyntax.GetAccessModifier(javaLine);
                if (accessModifier.Length > 0)
                {
                    int modifierIndex = TextUtilities.IndexOfWord(javaLine, accessModifier, 0, true);
                    javaLine = Ordinal.ReplaceAt(javaLine, modifierIndex, accessModifier.Length, accessModifier + " static");
                    return;
                }
                javaLine = TextUtilities.GetIndentation(javaLine) + "static " + javaLine.TrimStart();
                return;
            }
        }
        else if (memberKind == SectionType.Other)
        {
            isConverted = true;
            if (javaLine.Contains(JavaKeywords.PUBLIC_KEYWORD))
            {
                javaLine = TextUtilities.ReplaceWord(javaLine, JavaKeywords.PUBLIC_KEYWORD + " ", "", false, true);
            }
            if (javaLine.Contains(JavaKeywords.ABSTRACT_KEYWORD))
                javaLine = TextUtilities.ReplaceWord(javaLine, JavaKeywords.ABSTRACT_KEYWORD + " ", "", false, true);

            ConversionContext.Current.SetMethodDeclaration(TextUtilities.GetStatementText(javaLines, lineIndex));
            StatementConverter.AddMethodTypeParameters(state.GenericTypeParameters);
            bool returnsVoid;
            string methodName;
            TypeReference returnType;
            int parameterCount;
            StatementConversions.ConvertMethodHeader(ref javaLine, "", true, out returnsVoid, out methodName, out returnType, false, state, out parameterCount);
            state.InMethodBody = true;
            javaLine = TextUtilities.GetIndentation(javaLine) + "def " + javaLine.TrimStart().TrimEnd(new char[]{';'});
            // The three inserts at the same index go in reverse order so the lines read "{", pass,
            // "}", and the declaration becomes a method with a body.
            javaLines.Insert(lineIndex + 1, TextUtilities.GetIndentation(javaLine) + "}");
            javaLines.Insert(lineIndex + 1, TextUtilities.GetIndentation(javaLine) + PyFormatting.Indent + "pass");
            javaLines.Insert(lineIndex + 1, TextUtilities.GetIndentation(javaLine) + "{");
            ConversionContext.Current.MethodEnded();

            int parenIndex = javaLine.IndexOf('(');
            if (parenIndex > -1)
            {
                if (TextUtilities.NextNonSpaceChar(javaLine, parenIndex + 1) == ')')
                    javaLine = javaLine.Insert(parenIndex + 1, "self");
                else javaLine = javaLine.Insert(parenIndex + 1, "self, ");
            }

            javaLine = javaLine + ":";
            string newMethodName;
            if (TargetData.Instance.TryGetCurrentMethodNewName(out newMethodName))
                javaLine = TextUtilities.ReplaceWord(javaLine, methodName + "(", newMethodName + "(", false, true);
            state.BlockStack.Push(new StackedClassOrBlockDescriptor(CodeBlockKind.MethodBlock));
        }
    }

    /// <summary>
    /// ConsumeHeaderBrace runs first, so the braces are in place before the extents are read. A
    /// statement with catch or finally is wrapped in a plain try block and read again. Otherwise
    /// the resources become one with-statement.
    /// </summary>
    private static void ConvertTryWithResources(ref string javaLine, List<string> javaLines, ref int lineIndex, JavaToPythonPasses.ConversionState state, out bool isRestructured)
    {
        isRestructured = false;
        StatementConverter.ConsumeHeaderBrace(javaLines, lineIndex, false);
        int statementEnd;
        if (StatementReader.IsCompleteStatement(javaLine, javaLines, lineIndex, out statementEnd))
        {
            int openingBraceIndex, closingBraceIndex, catchIndex;
            bool hasCatch, hasFinally;
            JavaSyntax.GetTryExtents(javaLines, lineIndex, out openingBraceIndex, out closingBraceIndex, out catchIndex, out hasCatch, out hasFinally);
            isRestructured = hasCatch || hasFinally;

            if (isRestructured)
            {
                // Wrap the statement in a plain try block and convert it again.
                for (int k = lineIndex; k <= closingBraceIndex; k++)
                    if (javaLines[k].Length > 0)
                        javaLines[k] = PyFormatting.Indent + javaLines[k];

                string indentation = TextUtilities.GetIndentation(javaLine);
                javaLines.Insert(closingBraceIndex + 1, indentation + "}");
                javaLines.Insert(lineIndex, indentation + "{");
                javaLines.Insert(lineIndex, indentation + "try");
                lineIndex = lineIndex - 1;
                return;
            }
            // Convert to a with-statement.
            state.BlockStack.Push(new StackedClassOrBlockDescriptor(CodeBlockKind.TryWithResourceManagementBlock));

            int parenIndex = javaLine.IndexOf('(');
            // Resources are split on ';' outside brackets. "BufferedReader r = new
            // BufferedReader(x); out" gives "new BufferedReader(x) as r, out", and
            // ConvertNewExpressions then rewrites the creation.
            string[] resources = TextUtilities.SplitOutsideBrackets(Brackets.TextBetween(javaLine, parenIndex), ';', false);
            string withItems = "";

            for (int k = 0; k < resources.Length; k++)
            {
                if (k > 0) withItems += ", ";
                string resource = resources[k].Trim();

                string resourceName = Identifiers.GetIdentifierAt(resource, 0);
                if (resource == resourceName) withItems += resource;
                else
                {
                    int assignIndex = resource.IndexOf('=');
                    if (assignIndex > -1 && !Brackets.IsInside(resource, assignIndex, BracketType.Round))
                    {
                        string variableName = Identifiers.IdentifierEndingAt(resource, assignIndex - 1);
                        string initializer = resource.Substring(assignIndex + 1).TrimStart();
                        withItems = withItems + initializer + " as " + variableName;
                    }
                    else withItems += resource;
                }
            }
            javaLine = TextUtilities.GetIndentation(javaLine) + "with " + withItems + ":";
            StatementConversions.ConvertNewExpressions(ref javaLine);
        }
    }
}

/// <summary>
/// Converts Java statements line by line: indentation by block depth, control headers, counted
/// for-loops, switch labels, and the tail of a statement.
/// </summary>
internal static class StatementConverter
{
    /// <summary>
    /// The indentation of a line from the blocks that are open: one level for each, with case
    /// labels one level less than the statements under them.
    /// </summary>
    public static string GetBlockIndentation(string line, JavaToPythonPasses.ConversionState state)
    {
        // An UnknownBlock counts only while it waits for its brace, which is a plain "{" block;
        // synchronized blocks never count. With a class, a method and an if open, depth is 3.
        int depth = state.BlockStack.Count(b => (b.JavaContext != CodeBlockKind.UnknownBlock || b.Status == ParseState.WaitingForClosingBrace) && b.JavaContext != CodeBlockKind.SynchronizedBlock);
        string code = line.Trim();
        bool isLabel = TextUtilities.StartsWithAt(code, 0, "case", false, false, true) || Ordinal.RemoveWhitespace(code) == "default:";
        bool matchCase = state.SwitchStack.Count > 0 && Options.PythonTargetOptions.ConvertSwitchToMatchCase && state.SwitchStack.Peek().CanConvertToMatch;
        // With class, method and switch open, depth is 3. Without match/case, "case 1:" goes to 2,
        // the level of the dropped switch header, and its statements stay at 3. With match/case,
        // labels stay at 3 and their statements go to 4.
        if (state.BlockStack.Count > 0 && state.BlockStack.Peek().JavaContext == CodeBlockKind.SwitchBlock)
        {
            // Without match/case the switch header is dropped, so its labels stand at its level;
            // with it, the statements under a label go one level deeper still.
            if (!matchCase && isLabel)
                depth--;
            else if (matchCase && !isLabel)
                depth++;
        }
        // A brace stands one level less, at its header's level.
        if (code == "}" || code == "{")
            depth = Math.Max(0, depth - 1);
        return string.Concat(Enumerable.Repeat(PyFormatting.Indent, Math.Max(0, depth)));
    }

    /// <summary>
    /// The type parameters that a method declares before its return type, as "&lt;T&gt; T
    /// first(...)", join those of the class.
    /// </summary>
    public static void AddMethodTypeParameters(HashSet<string> typeParameters)
    {
        // "<T, U extends Comparable<U>> U max(...)" adds T and U: the text between the leading
        // angle brackets is split on commas, and the first identifier of each part is taken.
        string declaration = JavaSyntax.RemoveModifiers(ConversionContext.Current.MethodDeclaration, out List<string> _);
        if (!declaration.StartsWith("<"))
            return;
        foreach (string parameter in TextUtilities.SplitOutsideBrackets(Brackets.TextBetween(declaration, 0), ',', false))
            typeParameters.Add(Identifiers.GetIdentifierAt(parameter, 0));
    }

    public static void SetTypeParameters(HashSet<string> typeParameters, List<string> classTypeParameters)
    {
        // The set is cleared first, so a class's parameters replace the previous class's; a null
        // list leaves it empty.
        typeParameters.Clear();
        if (classTypeParameters != null)
            typeParameters.UnionWith(classTypeParameters);
    }

    /// <summary>
    /// The class type parameters used as type hints need a TypeVar each.
    /// </summary>
    public static void DeclareTypeVariables(JavaToPythonPasses.ConversionState state, StringBuilder output)
    {
        if (!Options.PythonTargetOptions.IncludeTypeHints)
            return;
        // Each name in TypeHints.TypeVariables becomes a TypeVar requirement in RequiredImports.
        foreach (string name in TypeHints.TypeVariables)
            state.RequiredImports.AddTypeVariable(name);
    }

    /// <summary>
    /// "switch (x)" becomes "match x:".
    /// </summary>
    public static void ConvertSwitchToMatch(ref string line)
    {
        // "switch (day) {" gives "match day:".
        line = TextUtilities.GetIndentation(line) + "match " + Brackets.InnerText(line, line.IndexOf('(')) + ":";
    }

    /// <summary>
    /// The condition of an if, elif or while header loses its parentheses.
    /// </summary>
    public static void ConvertCondition(ref string line)
    {
        int open = line.IndexOf('(');
        int close = Brackets.FindClosing(line, open);
        if (open < 0 || close < 0)
            return;
        // "if (a > b) {" gives "if a > b"; callers add the colon. A line without a matching pair
        // of parentheses is left unchanged.
        line = line.Substring(0, open).TrimEnd() + " " + line.Substring(open + 1, close - open - 1).Trim() + line.Substring(close + 1).TrimEnd().TrimEnd('{').TrimEnd();
    }

    /// <summary>
    /// A header whose body is one statement without braces gets them, so every block is
    /// closed by a brace line.
    /// </summary>
    public static void ConsumeHeaderBrace(List<string> lines, int index, bool isDo)
    {
        ControlStatements.EnsureBraces(lines, index);
        if (!isDo)
            return;
        // The "while (...);" that ends a do-while joins the brace that closes its body.
        int close = JavaSyntax.FindClosingBraceLine(lines, CodeAnalysis.NextNonBlankLine(lines, index + 1));
        int next = close < 0 ? -1 : CodeAnalysis.NextNonBlankLine(lines, close + 1);
        // Joining happens only when the closing line is exactly "}" and the next non-blank line
        // starts with while: "}" and "while (x > 0);" become "} while (x > 0);", and the while
        // line is removed.
        if (next > -1 && lines[close].Trim() == "}" && TextUtilities.StartsWithAt(lines[next], 0, "while", true, false, true))
        {
            lines[close] = lines[close].TrimEnd() + " " + lines[next].Trim();
            lines.RemoveAt(next);
        }
    }

    /// <summary>
    /// Reads a counted for-loop: it becomes range() when it counts one variable from a start to
    /// an end by a constant step, and a while loop otherwise.
    /// </summary>
    public static void AnalyzeCountedFor(string initializer, string condition, string updater, List<string> lines, int index, out bool convertedToWhile, out string endValue, out string step, out string loopVariable, out string startValue, out string loopVariableType, out string enumeratedCollection)
    {
        // Starts with the while-loop answer, so every early return asks for a while loop. "for
        // (int i = 0; i < n; i++)" gives start "0", variable "i", type "int", step "+1" and end
        // "n", and it stays a range only if the body never changes i.
        convertedToWhile = true;
        endValue = step = loopVariable = startValue = loopVariableType = enumeratedCollection = "";

        string[] initializers = TextUtilities.SplitOutsideBrackets(initializer, ',', false);
        // Several initializers, or one without '=', cannot form a range.
        if (initializers.Length != 1 || initializer.IndexOf('=') < 0)
            return;
        string left = initializer.Substring(0, initializer.IndexOf('=')).Trim();
        startValue = initializer.Substring(initializer.IndexOf('=') + 1).Trim();
        loopVariable = Identifiers.LastWord(left, -1);
        loopVariableType = left.Substring(0, left.Length - loopVariable.Length).Trim();

        string update = Ordinal.RemoveWhitespace(updater);
        // "i++" gives "+1", "i += 2" gives "+2" and "i -= 3" gives "-3"; an update that is not an
        // integer step to the loop variable means a while loop.
        if (update == loopVariable + "++" || update == "++" + loopVariable) step = "+1";
        else if (update == loopVariable + "--" || update == "--" + loopVariable) step = "-1";
        else if (update.StartsWith(loopVariable + "+=") && int.TryParse(update.Substring(loopVariable.Length + 2), out int up)) step = "+" + up;
        else if (update.StartsWith(loopVariable + "-=") && int.TryParse(update.Substring(loopVariable.Length + 2), out int down)) step = "-" + down;
        else return;

        string test = condition.Trim();
        // Counting up must test "<" or "<=", counting down ">" or ">="; "<=" is tried before "<"
        // so "i <= n" is not read as "<" followed by "= n".
        string[] operators = step.StartsWith("+") ? new[] { "<=", "<" } : new[] { ">=", ">" };
        foreach (string op in operators)
        {
            int at = TextUtilities.IndexOfCode(test, op, 0, true, true);
            if (at > -1 && test.Substring(0, at).Trim() == loopVariable)
            {
                endValue = test.Substring(at + op.Length).Trim();
                // range() excludes its end, so an inclusive bound moves by one: "i >= 0" with step
                // -1 gives end "0 - 1", and "range(start, 0 - 1, -1)" stops after 0.
                if (op == "<=") endValue = endValue + " + 1";
                else if (op == ">=") endValue = endValue + " - 1";
                break;
            }
        }
        // A condition that tests more than the loop variable ("i < n && ok") needs the while loop.
        string end = endValue;
        if (endValue.Length == 0 || step == "+0" || step == "-0" || new[] { "&&", "||", "?", "==", "!=", "<", ">" }.Any(other => TextUtilities.IndexOfCode(end, other, 0, true, true) > -1))
            return;

        // The loop variable must not change inside the body, or range() would count differently.
        int braceLine = CodeAnalysis.NextNonBlankLine(lines, index + 1);
        // The body runs from the opening brace to its closing line, or is just the next line when
        // there is no brace; "i > 0" keeps a -1 from starting the scan.
        int endLine = braceLine > -1 && lines[braceLine].Trim() == "{" ? JavaSyntax.FindClosingBraceLine(lines, braceLine) : braceLine;
        for (int i = index + 1; i <= endLine && i > 0 && i < lines.Count; i++)
        {
            string code = Ordinal.RemoveWhitespace(lines[i]);
            if (code.Contains(loopVariable + "++") || code.Contains("++" + loopVariable) || code.Contains(loopVariable + "--") || code.Contains("--" + loopVariable)
                || AssignsTo(code, loopVariable))
                return;
        }
        // A bound of "x.size()" lets the caller write enumerate(x).
        if (Ordinal.EndsWith(endValue, ".size()"))
            enumeratedCollection = endValue.Substring(0, endValue.Length - ".size()".Length);
        convertedToWhile = false;
    }

    private static bool AssignsTo(string code, string variable)
    {
        // The code has no whitespace. The name must not follow a word character, '.' or '$', and
        // an optional compound operator may come before an '=' that is not followed by '='. "i=5",
        // "i+=2" and "i<<=1" match; "a.i=5", "xi=5", "i==5" and "i<=5" do not.
        return System.Text.RegularExpressions.Regex.IsMatch(code, @"(^|[^\w.$])" + System.Text.RegularExpressions.Regex.Escape(variable) + @"([+\-*/%&|^]|<<|>>)?=(?!=)");
    }

    /// <summary>
    /// A for-loop that is not a range becomes "init; while cond:", with the update step kept as
    /// the block's closing text (and written before each continue).
    /// </summary>
    public static void ConvertForToWhile(ref string line, StringBuilder output, int depth, out string updateText)
    {
        // "for (int i = 0, j = n; i < j; i++, j--)" writes "i = 0" and "j = n" straight to the
        // output, gives the header "while i < j:", and returns the update lines "i += 1" and "j -=
        // 1", one level deeper than the header. An empty condition gives "while True:".
        ControlStatements.SplitForHeader(line, out string initializer, out string condition, out string updater);
        string indentation = TextUtilities.GetIndentation(line);
        foreach (string part in TextUtilities.SplitOutsideBrackets(initializer, ',', false))
        {
            // "int i = 0" declares as well: the type goes, "i = 0" stays.
            int equals = part.IndexOf('=');
            string assignment = equals > 0 && JavaSyntax.IsDeclaration(part) ? Identifiers.LastWord(part.Substring(0, equals), -1) + " = " + part.Substring(equals + 1).Trim() : part.Trim();
            ReservedWords.ReplaceReservedWords(ref assignment);
            output.Append(Environment.NewLine + indentation + assignment);
        }
        line = indentation + "while " + (condition.Trim().Length > 0 ? condition.Trim() : "True") + ":";
        updateText = "";
        foreach (string part in TextUtilities.SplitOutsideBrackets(updater, ',', false))
        {
            string statement = part;
            // A "++" or "--" update becomes "+= 1" or "-= 1"; any other update is kept as written.
            ConvertIncrement(ref statement);
            ReservedWords.ReplaceReservedWords(ref statement);
            updateText += Environment.NewLine + indentation + PyFormatting.Indent + statement;
        }
    }

    /// <summary>
    /// "i++" and "++i" as statements become "i += 1"; "i--" becomes "i -= 1".
    /// </summary>
    public static void ConvertIncrement(ref string statement)
    {
        string indentation = TextUtilities.GetIndentation(statement);
        string code = statement.Trim().TrimEnd(';').Trim();
        string name = null, op = null;
        if (code.EndsWith("++") || code.EndsWith("--")) { name = code.Substring(0, code.Length - 2).Trim(); op = code.Substring(code.Length - 2); }
        else if (code.StartsWith("++") || code.StartsWith("--")) { name = code.Substring(2).Trim(); op = code.Substring(0, 2); }
        // Only a bare name is rewritten: its first character must be an identifier character, and
        // Expressions.IdentifierBefore, read at the end of the name, must give back the whole
        // name. "count--;" becomes "count -= 1"; "a[i]++" is left unchanged.
        if (name != null && name.Length > 0 && TextUtilities.IsIdentifierChar(name[0]) && Expressions.IdentifierBefore(name + ".", name.Length + 1) == name)
            statement = indentation + name + (op == "++" ? " += 1" : " -= 1");
    }

    /// <summary>
    /// The end of a statement: an increment statement is rewritten, and code that follows the
    /// "while (...);" ending a do-while is handed back as trailingCode.
    /// </summary>
    public static void ConvertStatementTail(ref string line, List<string> lines, int index, StringBuilder output, bool isDoWhileEnd, out string trailingCode, JavaToPythonPasses.ConversionState state, string unused)
    {
        trailingCode = "";
        // For "while (x > 0); count++;" the line keeps "while (x > 0);" and "count++;" is handed
        // back for MainPass to convert on its own line.
        if (isDoWhileEnd)
        {
            int open = line.IndexOf('(');
            int close = Brackets.FindClosing(line, open);
            int semicolon = close < 0 ? -1 : line.IndexOf(';', close);
            if (semicolon > -1 && semicolon + 1 < line.Length)
            {
                trailingCode = line.Substring(semicolon + 1).Trim();
                line = line.Substring(0, semicolon + 1);
            }
            return;
        }
        ConvertIncrement(ref line);
    }

    /// <summary>
    /// A case label becomes "if x == v:" (the first) or "elif x == v:"; labels without a body of
    /// their own join the next one with "or". With match/case it stays "case v:". Enum constants
    /// get their enum.
    /// </summary>
    public static void ConvertCaseLabel(ref string line, Stack<SwitchStatement> switches, List<string> lines, int index, out bool handled)
    {
        handled = false;
        // Labels gather in the switch's PendingLabels. "case 1:" directly followed by "case 2:" is
        // dropped (handled), and the second label becomes "if x == 1 or x == 2:" when it is the
        // switch's first test, or "case 1 | 2:" with match/case.
        if (switches.Count == 0)
            return;
        SwitchStatement current = switches.Peek();
        string indentation = TextUtilities.GetIndentation(line);
        string value = line.Trim().Substring("case".Length).Trim().TrimEnd(':').Trim();
        // An enum constant of a label is written with its enum, as Python has no unqualified form.
        value = string.Join(", ", TextUtilities.SplitOutsideBrackets(value, ',', false).Select(label => Identifiers.IsIdentifier(label) && TargetData.Instance.QualifyEnumConstant(label).Length > 0 ? TargetData.Instance.QualifyEnumConstant(label) : label));
        current.PendingLabels.AddRange(TextUtilities.SplitOutsideBrackets(value, ',', false));
        int next = CodeAnalysis.NextNonBlankLine(lines, index + 1);
        if (next > -1 && (TextUtilities.StartsWithAt(lines[next], 0, "case", true, false, true) || Ordinal.RemoveWhitespace(lines[next]) == "default:"))
        {
            handled = true;
            return;
        }
        if (Options.PythonTargetOptions.ConvertSwitchToMatchCase && current.CanConvertToMatch)
        {
            line = indentation + "case " + string.Join(" | ", current.PendingLabels) + ":";
            current.PendingLabels.Clear();
            return;
        }
        // A string label compares by value, as a switch on strings does.
        string test = string.Join(" or ", current.PendingLabels.Select(label => label.StartsWith("\"") ? current.Expression + ".equals(" + label + ")" : current.Expression + " == " + label));
        current.PendingLabels.Clear();
        // The first test written for a switch uses if, the later ones elif, so the labels form a
        // single chain.
        line = indentation + (current.FirstCaseWritten ? "elif " : "if ") + test + ":";
        current.FirstCaseWritten = true;
    }

    /// <summary>
    /// "default:" becomes "else:" after other labels, or "case _:" with match/case; a default
    /// that is the only label leaves its statements at the switch's level.
    /// </summary>
    public static void ConvertDefaultCase(ref string line, List<string> lines, ref int index, StringBuilder output, Stack<SwitchStatement> switches, out bool handled)
    {
        // Never sets handled, so the label is always output. Labels waiting for a body are
        // cleared, since else, "case _:" and "if True:" also cover their values. A default with no
        // label before it becomes "if True:", so its statements still sit one level in.
        handled = false;
        if (switches.Count == 0)
            return;
        SwitchStatement current = switches.Peek();
        string indentation = TextUtilities.GetIndentation(line);
        current.PendingLabels.Clear();
        if (Options.PythonTargetOptions.ConvertSwitchToMatchCase && current.CanConvertToMatch)
            line = indentation + "case _:";
        else if (current.FirstCaseWritten)
            line = indentation + "else:";
        else
            line = indentation + "if True:";
    }

    /// <summary>
    /// "new int[n]" becomes "[0] * (n)", "new String[n]" "[None] * (n)", and "new T[] {a, b}"
    /// the list "[a, b]".
    /// </summary>
    public static void ConvertArrayCreation(ref string line)
    {
        // "new int[n]" becomes "[0] * (n)". "new int[3][4]" gives "[[0] * (4) for _ in range(3)]",
        // and "new int[3][]" gives "[None for _ in range(3)]". "new String[] {"a", "b"}" becomes
        // the list ["a", "b"], with inner braces turned into brackets. A creation without '['
        // after the type, such as "new Foo()", is skipped.
        int start = -1;
        while ((start = TextUtilities.IndexOfWord(line, "new", start + 1, true)) > -1)
        {
            int typeStart = start + "new".Length;
            string typeName = Identifiers.GetIdentifierAt(line, typeStart);
            int afterType = line.IndexOf(typeName, typeStart) + typeName.Length;
            if (typeName.Length == 0 || afterType >= line.Length)
                continue;
            // A qualified element type is followed segment by segment to its end.
            while (afterType < line.Length && line[afterType] == '.')
            {
                string more = Identifiers.GetIdentifierAt(line, afterType + 1);
                afterType = line.IndexOf(more, afterType + 1) + more.Length;
            }
            int bracket = afterType;
            while (bracket < line.Length && line[bracket] == ' ') bracket++;
            if (bracket >= line.Length || line[bracket] != '[')
                continue;
            int close = Brackets.FindClosing(line, bracket);
            if (close < 0)
                continue;
            var sizes = new List<string> { line.Substring(bracket + 1, close - bracket - 1).Trim() };
            int end = close + 1;
            while (end < line.Length && line[end] == '[')
            {
                int dimensionEnd = Brackets.FindClosing(line, end);
                if (dimensionEnd < 0)
                    break;
                sizes.Add(line.Substring(end + 1, dimensionEnd - end - 1).Trim());
                end = dimensionEnd + 1;
            }
            string size = sizes[0];
            while (end < line.Length && line[end] == ' ')
                end++;
            if (size.Length == 0 && end < line.Length && line[end] == '{')
            {
                int braceEnd = Brackets.FindClosing(line, end);
                if (braceEnd < 0)
                    continue;
                string items = line.Substring(end + 1, braceEnd - end - 1).Replace('{', '[').Replace('}', ']');
                line = line.Substring(0, start) + "[" + items + "]" + line.Substring(braceEnd + 1);
            }
            else if (size.Length > 0)
            {
                // boolean elements start as False, char as '\0', integer types as 0, floating
                // types as 0.0, and any other type as None.
                string element = typeName == "boolean" ? "False" : typeName == "char" ? "'\\0'" : (typeName == "int" || typeName == "long" || typeName == "short" || typeName == "byte") ? "0" : (typeName == "double" || typeName == "float") ? "0.0" : "None";
                // Inner dimensions are built once per outer element, so the rows are separate lists.
                string list = sizes[sizes.Count - 1].Length > 0 ? "[" + element + "] * (" + sizes[sizes.Count - 1] + ")" : "None";
                for (int k = sizes.Count - 2; k >= 0; k--)
                    list = "[" + list + " for _ in range(" + sizes[k] + ")]";
                line = line.Substring(0, start) + list + line.Substring(end);
            }
        }
    }

    /// <summary>
    /// An assignment inside an expression, as in "while ((line = r.readLine()) != null)",
    /// becomes the walrus operator ":=" when that option is on; otherwise it is left and noted.
    /// </summary>
    public static void ConvertAssignmentsWithinExpressions(ref string line, bool isDeclaration)
    {
        // Positions that TextUtilities.CodeMap marks non-zero are skipped. An '=' counts only when
        // it is not part of an operator (==, !=, <=, +=, :=, ...) and lies inside round brackets.
        // "while ((line = r.readLine()) != null)" gets "(line := r.readLine())". After a rewrite
        // the map is rebuilt and i is moved past the longer text; without the option, the first
        // such '=' adds a note and the rest of the line is left unchanged.
        byte[] map = TextUtilities.CodeMap(line);
        for (int i = 1; i < line.Length - 1; i++)
        {
            if (map[i] != 0 || line[i] != '=' || "=!<>+-*/%&|^:".IndexOf(line[i - 1]) > -1 || line[i + 1] == '=')
                continue;
            if (!Brackets.IsInside(line, i, BracketType.Round))
                continue;
            if (Options.PythonTargetOptions.UseWalrusOperator)
            {
                line = line.Substring(0, i) + ":=" + line.Substring(i + 1);
                map = TextUtilities.CodeMap(line);
                i++;
            }
            else
            {
                ConversionErrors.AddError(ConversionNoteType.AssignmentsWithinExpressionsNotConverted);
                return;
            }
        }
    }

    /// <summary>
    /// Python has no unsigned right shift: "&gt;&gt;&gt;" becomes "&gt;&gt;" with a note.
    /// </summary>
    public static void ConvertUnsignedRightShift(ref string line)
    {
        if (TextUtilities.IndexOfCode(line, ">>>", 0, true, true) > -1)
        {
            // ">>>=" becomes ">>=" the same way, and the note still applies.
            line = TextUtilities.ReplaceCode(line, ">>>", ">>", false, true, true);
            ConversionErrors.AddError(ConversionNoteType.UnsignedRightShift);
        }
    }

    /// <summary>
    /// A creation's type arguments have no place in Python: "Box&lt;Integer&gt;(5)" becomes
    /// "Box(5)".
    /// </summary>
    public static void RemoveConstructorTypeArguments(ref string line)
    {
        int index = -1;
        while ((index = TextUtilities.IndexOfCode(line, "<", index + 1, true, true)) > 0)
        {
            string name = Identifiers.IdentifierEndingAt(line, index - 1);
            int close = Brackets.FindClosing(line, index);
            // Only a name whose last segment starts with an uppercase letter, with a matching '>'
            // followed by '(', is treated as a creation. "a < b" and "Max < n && m > (x)" stay, as
            // a lowercase name or a first argument that is not a type name shows a comparison.
            // "new ArrayList<>()" gives "new ArrayList()".
            if (name.Length == 0 || !char.IsUpper(name[name.LastIndexOf('.') + 1]) || close < 0 || TextUtilities.NextNonSpaceChar(line, close + 1) != '(')
                continue;
            string arguments = line.Substring(index + 1, close - index - 1);
            if (arguments.Length > 0 && arguments.Trim(' ', ',', '.', '?', '[', ']', '<', '>').Length > 0 && !Identifiers.IsTypeName(GenericHelper.FirstTypeArgument(arguments).Trim().Split('<')[0].Replace("? extends ", "")))
                continue;
            line = line.Remove(index, close + 1 - index);
        }
    }

    /// <summary>
    /// A method reference becomes the callable that Python has for it: "this::run" is
    /// "this.run", "Item::new" the class "Item", "System.out::println" "print", and
    /// "String::valueOf" "str".
    /// </summary>
    public static void ConvertMethodReferences(ref string line)
    {
        int index;
        // The search starts at the beginning each time, as every "::" found is replaced;
        // "Integer::parseInt" gives int and "Double::parseDouble" float. One space after "::" is
        // removed along with the reference.
        while ((index = TextUtilities.IndexOfCode(line, "::", 0, true, true)) > -1)
        {
            string target = Expressions.IdentifierBefore(line, index + 1);
            string member = Identifiers.GetIdentifierAt(line, index + 2);
            int start = index - target.Length;
            int end = index + 2 + (line.Length > index + 2 && line[index + 2] == ' ' ? 1 : 0) + member.Length;
            string callable;
            if (member == JavaKeywords.NEW_KEYWORD)
                callable = target;
            else if (target == "System.out" && (member == "println" || member == "print"))
                callable = "print";
            else if (target == "String" && member == "valueOf")
                callable = "str";
            else if (target == "Integer" && member == "parseInt")
                callable = "int";
            else if (target == "Double" && member == "parseDouble")
                callable = "float";
            else
                callable = target + "." + member;
            line = line.Substring(0, start) + callable + line.Substring(end);
        }
    }

    /// <summary>
    /// A class literal, "Item.class", is the class itself in Python: "Item".
    /// </summary>
    public static void ConvertClassLiterals(ref string line)
    {
        int index = -1;
        while ((index = TextUtilities.IndexOfCode(line, ".class", index + 1, true, true)) > 0)
        {
            int end = index + ".class".Length;
            // ".class" is removed only after an identifier character, and when no identifier
            // character follows it, so "Foo.class" gives "Foo" while "x.className" and ").class"
            // stay.
            if ((end < line.Length && TextUtilities.IsIdentifierChar(line[end])) || !TextUtilities.IsIdentifierChar(line[index - 1]))
                continue;
            line = line.Remove(index, ".class".Length);
        }
    }

    /// <summary>
    /// An increment inside a larger statement, "a[i++] = x", is taken out of it: the statement
    /// uses the variable, and "i += 1" follows it (or comes before it, for "++i"), under a note.
    /// </summary>
    public static void ExtractIncrements(ref string line)
    {
        // Control headers and returns are left alone, as an update placed before or after them
        // would run at the wrong time. "a[i++] = x;" gives "a[i] = x" with "i += 1" on the next
        // line, and "b = ++j;" gives "j += 1" and then "b = j". A statement that is only the
        // increment returns unchanged.
        string code = line.Trim();
        foreach (string keyword in new[] { "if", "elif", "while", "for", "return", "match", "case" })
        {
            if (TextUtilities.StartsWithAt(code, 0, keyword, false, false, true))
                return;
        }
        string indentation = TextUtilities.GetIndentation(line);
        string before = "", after = "";
        foreach (string op in new[] { "++", "--" })
        {
            int index;
            while ((index = TextUtilities.IndexOfCode(line, op, indentation.Length, true, true)) > -1)
            {
                string postfixName = Identifiers.IdentifierEndingAt(line, index - 1);
                string prefixName = Identifiers.GetIdentifierAt(line, index + 2);
                bool isPostfix = postfixName.Length > 0 && TextUtilities.IsIdentifierChar(line[index - 1]);
                string name = isPostfix ? postfixName : prefixName;
                if (name.Length == 0 || line.Trim() == (isPostfix ? name + op : op + name) || line.Trim() == (isPostfix ? name + op : op + name) + ";")
                    return;
                string update = indentation + name + (op == "++" ? " += 1" : " -= 1");
                if (isPostfix)
                {
                    line = line.Remove(index, 2);
                    after += Environment.NewLine + update;
                }
                else
                {
                    line = line.Remove(index, 2);
                    before += update + Environment.NewLine;
                }
                ConversionErrors.AddError(ConversionNoteType.ExtractedAssignmentWithinExpression);
            }
        }
        // The updates use the line's indentation, and the statement's trailing ';' is dropped.
        line = before + line.TrimEnd(';') + after;
    }

    /// <summary>
    /// The members of an exception that Python writes otherwise: "e.getMessage()" is "str(e)"
    /// and "e.printStackTrace()" is "print(e)".
    /// </summary>
    public static void ConvertExceptionMembers(ref string line)
    {
        foreach (string member in new[] { ".getMessage()", ".getLocalizedMessage()", ".printStackTrace()" })
        {
            int index;
            while ((index = TextUtilities.IndexOfCode(line, member, 0, true, true)) > -1)
            {
                string target = Expressions.IdentifierBefore(line, index + 1);
                // A target that is not a plain name, as in "f().getMessage()", stops the search
                // for that member.
                if (target.Length == 0)
                    break;
                string call = (member == ".printStackTrace()" ? "print(" : "str(") + target + ")";
                line = line.Substring(0, index - target.Length) + call + line.Substring(index + member.Length);
            }
        }
    }

    /// <summary>
    /// The limits of Java's number types are their values: "Integer.MAX_VALUE" is 2147483647,
    /// "Double.MAX_VALUE" the largest float.
    /// </summary>
    public static void ConvertNumericConstants(ref string line)
    {
        // Any line naming one of the constants contains "_VALUE", "INFINITY" or ".NaN", so other
        // lines skip the table.
        if (line.IndexOf("_VALUE") < 0 && line.IndexOf("INFINITY") < 0 && line.IndexOf(".NaN") < 0)
            return;
        string[,] constants =
        {
            { "Integer.MAX_VALUE", "2147483647" }, { "Integer.MIN_VALUE", "-2147483648" },
            { "Long.MAX_VALUE", "9223372036854775807" }, { "Long.MIN_VALUE", "-9223372036854775808" },
            { "Short.MAX_VALUE", "32767" }, { "Short.MIN_VALUE", "-32768" },
            { "Byte.MAX_VALUE", "127" }, { "Byte.MIN_VALUE", "-128" },
            { "Double.MAX_VALUE", "1.7976931348623157e308" }, { "Double.MIN_VALUE", "5e-324" },
            { "Float.MAX_VALUE", "3.4028235e38" }, { "Float.MIN_VALUE", "1.4e-45" },
            { "Double.POSITIVE_INFINITY", "float(\"inf\")" }, { "Double.NEGATIVE_INFINITY", "float(\"-inf\")" }, { "Double.NaN", "float(\"nan\")" },
            { "Float.POSITIVE_INFINITY", "float(\"inf\")" }, { "Float.NEGATIVE_INFINITY", "float(\"-inf\")" }, { "Float.NaN", "float(\"nan\")" }
        };
        for (int n = 0; n < constants.GetLength(0); n++)
            line = TextUtilities.ReplaceCode(line, constants[n, 0], constants[n, 1], true, true, true);
    }

    /// <summary>
    /// "x.size()" left after the typed conversions is "len(x)", and "x.isEmpty()" is
    /// "len(x) == 0", unless the code declares that method for x.
    /// </summary>
    public static void ConvertSizeCalls(ref string line)
    {
        // "names.size()" gives "len(names)" and "list.isEmpty()" gives "len(list) == 0". A call
        // that TargetData finds as a declared method is left, and the search goes on after it.
        foreach (string member in new[] { ".size()", ".isEmpty()" })
        {
            int index = -1;
            while ((index = TextUtilities.IndexOfCode(line, member, index + 1, true, true)) > -1)
            {
                string target = Expressions.IdentifierBefore(line, index + 1);
                if (target.Length == 0)
                    break;
                if (TargetData.Instance.FindMethod(target + member, true) != null)
                    continue;
                string replacement = "len(" + target + ")" + (member == ".isEmpty()" ? " == 0" : "");
                line = line.Substring(0, index - target.Length) + replacement + line.Substring(index + member.Length);
            }
        }
    }

    /// <summary>
    /// The line that closes the block opened by the brace on line openLine.
    /// </summary>
    public static int FindBlockEnd(List<string> lines, int openLine)
    {
        return JavaSyntax.FindClosingBraceLine(lines, openLine);
    }

    /// <summary>
    /// A lambda with a block body has no Python form: it stays in the output commented out, with
    /// its block, under the note that says so.
    /// </summary>
    public static void ConvertBlockLambda(ref string line, List<string> lines, int lineIndex)
    {
        // With no non-blank line after the header, closeLine is -1 and only the header is
        // commented out. Lines marked "ignore" keep the marker, so they are still dropped.
        int openLine = CodeAnalysis.NextNonBlankLine(lines, lineIndex + 1);
        int closeLine = openLine < 0 ? -1 : FindBlockEnd(lines, openLine);
        for (int n = lineIndex + 1; n <= closeLine; n++)
        {
            if (lines[n] != "ignore")
                lines[n] = Comments.CommentOut(lines[n]);
        }
        line = Comments.CommentOut(line);
    }

    /// <summary>
    /// The same for a further block lambda whose header is on line index.
    /// </summary>
    public static void ConvertNestedBlockLambda(List<string> lines, int index)
    {
        string header = lines[index];
        ConvertBlockLambda(ref header, lines, index);
        lines[index] = header;
    }

    /// <summary>
    /// "[n]" (or "[n][m]") with the element's default value becomes the Python list of that size:
    /// "[0] * (n)", with a separate list for each row.
    /// </summary>
    public static string CreateSizedArray(string dimensions, string defaultValue)
    {
        // "[3][4]" with "0" gives "[[0] * (4) for _ in range(3)]". Text without brackets gives
        // "[]". An empty last size, as in "[3][]", leaves None for each row.
        var sizes = new List<string>();
        for (int open = dimensions.IndexOf('['); open > -1; open = dimensions.IndexOf('[', open + 1))
        {
            int close = Brackets.FindClosing(dimensions, open);
            if (close < 0)
                break;
            sizes.Add(dimensions.Substring(open + 1, close - open - 1).Trim());
            open = close;
        }
        if (sizes.Count == 0)
            return "[]";
        string list = sizes[sizes.Count - 1].Length > 0 ? "[" + defaultValue + "] * (" + sizes[sizes.Count - 1] + ")" : "None";
        // The comprehension builds a new inner list for each row. Multiplying a list of lists
        // would repeat one inner list, so every row would change together.
        for (int k = sizes.Count - 2; k >= 0; k--)
            list = "[" + list + " for _ in range(" + sizes[k] + ")]";
        return list;
    }

    /// <summary>
    /// Where a statement that a line needs first can go: before the line, or, after the first
    /// statement went into a block of its own, into that block.
    /// </summary>
    public static InsertionPoint GetInsertionPoint(string line)
    {
        // Every line gets the before-statement position here.
        return InsertionPoint.BeforeStatement;
    }

    /// <summary>
    /// Writes a converted statement to the output before the line, at its indentation.
    /// insertedInBlock tells whether it went into a block of its own, where later statements for
    /// the line must go too.
    /// </summary>
    public static void InsertStatement(ref string line, InsertionPoint insertionPoint, StringBuilder output, string statement, List<string> lines, int lineIndex, out bool insertedInBlock, JavaToPythonPasses.ConversionState state, string prefix, string suffix)
    {
        // Each non-blank line of the statement is written at the line's indentation, between
        // prefix and suffix. insertedInBlock is true only for the IfBlock point, and line itself
        // is not changed.
        string indentation = TextUtilities.GetIndentation(line);
        insertedInBlock = insertionPoint == InsertionPoint.IfBlock;
        foreach (string statementLine in TextUtilities.ConvertToLinesArray(statement.Trim()))
        {
            if (statementLine.Trim().Length > 0)
                output.Append(Environment.NewLine + indentation + prefix + statementLine.Trim() + suffix);
        }
    }
}

/// <summary>
/// Where InsertStatement puts a statement.
/// </summary>
internal enum InsertionPoint
{
    /// <summary>
    /// BeforeStatement writes above the line; IfBlock marks that the statement went into a block of
    /// its own.
    /// </summary>
    BeforeStatement, IfBlock
}

/// <summary>
/// Names for the variables that the conversion introduces, unique within a file.
/// </summary>
internal static class TemporaryNames
{
    /// <summary>
    /// Numbers the generated names; Reset sets it back to 0 for each file.
    /// </summary>
    private static int _count;

    /// <summary>
    /// Each read of this property raises the count, so every read yields a new name: temp_var1,
    /// then temp_var2.
    /// </summary>
    public static string Next => "temp_var" + (++_count);

    public static void Reset()
    {
        _count = 0;
    }
}
