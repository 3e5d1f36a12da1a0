using System;
using System.Collections.Generic;
using System.Text;

namespace JavaToPythonConverter
{
    static class PythonConversion
    {
        internal class ConversionState
        {
            public Stack<Copyright_LorriVik_g2796> BlockStack =
                new Stack<Copyright_LorriVik_g2796>();

            public Stack<_g1502> SwitchStack = new Stack<_g1502>();
            public bool InEnum;
            public Dictionary<string, string> ImportedTypes = new Dictionary<string, string>();
            public Dictionary<string, string> ImportedMembers = new Dictionary<string, string>();
            public _g2809 EnumConverter = new _g2809();
            public bool NeedsEnumImport;
            public bool NeedsMathImport;
            public bool NeedsRandomImport;
            public bool NeedsDatetimeImport;
            public bool NeedsCopyImport;
            public bool InMethod;
            public bool IsConstructor;
            public bool IsStaticMethod;
            public bool HasStaticInitializer;
            public _g3059 ReturnTypeInfo;
            public bool InInterface;
        }

        /// <summary>
        /// Runs the main line-by-line rewrite. With isSubConversion set and an outer state given,
        /// it shares that state so nested fragments see the enclosing block stack and flags;
        /// otherwise it starts fresh and, only then, resets global helpers and prepends module
        /// imports at the end.
        /// </summary>
        public static string MainPass(string source, bool isSubConversion, bool trackIndentation,
            ConversionState outerState, bool inMethod, string logName)
        {
            int startTicks = System.Environment.TickCount;
            StringBuilder output = new StringBuilder();
            ConversionState state;
            // A sub-conversion without an outer state still gets a new state, so isSubConversion
            // alone does not imply shared block tracking.
            if (isSubConversion && outerState != null)
            {
                state = outerState;
            }
            else
            {
                state = new ConversionState();
                state.InMethod = inMethod;
            }

            _g678 importHelper = new _g678();
            // Global resets run only for a top-level conversion; a sub-conversion must not clear
            // state the caller is still using.
            if (!isSubConversion)
            {
                _g2918._g2919._g1860();
                _g168._g169();
                _g168._g170();
                _g168._g175();
            }

            List<string> lines = new List<string>(_g1975._g1995(source));
            bool logTimings = _g524.Copyright_LorriVik_g536;
            // Injects a synthetic "__init__" method at the very top of the line list before the
            // loop starts; InMethod is cleared so the injected header is classified as a member
            // header rather than a statement.
            if (App._g4 && _g2863._g2870)
            {
                state.InMethod = false;
                // Starts at -1 and is pre-incremented, so the first insert lands at index 0 and
                // each later insert follows the previous one.
                int insertIndex = -1;
                insertIndex++;
                lines.Insert(insertIndex, _g2730._g2738 + "public void __init__()");
                insertIndex++;
                lines.Insert(insertIndex, _g2730._g2738 + "{");
                _g2863.Copyright_LorriVik_g2866(lines, ref insertIndex,
                    _g2730._g2738 + _g2730._g2738);
                insertIndex++;
                lines.Insert(insertIndex, _g2730._g2738 + "}");
            }

            // The loop bound is re-read each pass because steps below insert and remove lines in
            // the list while it is being walked.
            int index = -1;
            while (index < lines.Count - 1)
            {
                // Aborts on the cancel flag and returns an empty result rather than partial
                // output.
                if (App._g79) return "";
                if (!isSubConversion)
                {
                    _g1623._g1637();
                }

                string trailingComment = "";
                string baseClassList = "";
                bool isFieldDeclaration = false;
                bool isLocalDeclaration = false;
                bool isDoWhileCondition = false;
                List<_g624> replacements = new List<_g624>();
                Copyright_LorriVik_g1421 lineKind = Copyright_LorriVik_g1421.Other;
                try
                {
                    // The index is advanced at the top of the try, so a "continue" anywhere below
                    // moves on to the next line and an exception still leaves the index advanced.
                    index++;
                    // lineIndex is a separate copy because some helpers advance it past consumed
                    // lines without moving the main loop index.
                    int lineIndex = index;

                    string line = lines[index].TrimEnd('\r');
                    // A line holding exactly "ignore" is a marker left by earlier steps (for
                    // example a dropped import) to suppress that line; it never reaches the
                    // output.
                    if (line == "ignore") continue;

                    if (!isSubConversion) App._g3 = line;

                    if (logTimings)
                        _g524._g538(line, "MainPass", logName, isSubConversion);

                    // Indentation tracking is updated for top-level runs, and for sub-runs only
                    // when asked, so nested fragments do not disturb the caller's indentation
                    // record.
                    if (!isSubConversion || trackIndentation)
                    {
                        _g1975._g1994 = _g1975._g1993(line);
                    }

                    // Blank lines skip all conversion but still flow to the output below, keeping
                    // vertical spacing.
                    if (line.Trim().Length != 0)
                    {
                        // Re-indents every non-blank line from the block depth instead of its
                        // original whitespace; for a block stack of 2 the line gets the two-level
                        // prefix regardless of how the source was indented.
                        line = _g1975.Copyright_LorriVik_g2046(state.BlockStack.Count) +
                               line.TrimStart();

                        // Whole-line comments are passed through untouched here; FinalPass turns
                        // them into Python comments.
                        if (!_g1975._g1998(line, 0, App._g9, true, true, true))
                        {
                            _g168.Copyright_LorriVik_g171();
                            // Splits off any trailing comment first so later rewrites do not alter
                            // comment text; it is re-appended after the converted line.
                            Copyright_LorriVik_g2146._g2202(ref line, out trailingComment);
                            Copyright_LorriVik_g3071._g2919
                                .Copyright_LorriVik_g1551(ref line, state.ImportedTypes);
                            Copyright_LorriVik_g3071._g2919
                                .Copyright_LorriVik_g1551(ref line, state.ImportedMembers);
                            if (!isSubConversion)
                                App._g2 = line;

                            _g1393._g1399(ref line, lines, index);

                            // Only applied outside method bodies, where class-level constructs are
                            // expected.
                            if (!state.InMethod)
                            {
                                _g339._g363(ref line, out bool _);
                            }

                            _g1393.Copyright_LorriVik_g1411(ref line, isSubConversion, state.InEnum,
                                out string _, out bool _, out bool isAnnotationInterface, out bool _);
                            // Annotation interfaces have no Python form, so the line is commented
                            // out and a warning is recorded.
                            if (isAnnotationInterface)
                            {
                                _g1623._g1645(_g329.AnnotationInterface_JavaToPython);
                                line = Copyright_LorriVik_g2146._g2190(line);
                                _g385._g388(lines, index);
                            }
                            else
                            {
                                _g2937.Copyright_LorriVik_g2946(ref line);

                                HandleBlockKeywords(ref line, state, out bool isBlockKeyword, out bool skipLine,
                                    isSubConversion, output, lines, ref index, ref lineIndex, ref trailingComment);
                                // Brace and block-keyword lines handled by HandleBlockKeywords are
                                // fully consumed; nothing is appended for them here.
                                if (skipLine) continue;

                                if (!isBlockKeyword)
                                {
                                    // When an anonymous inner class is detected but cannot be
                                    // rewritten, its source is kept (via the fallback helper) and
                                    // flagged instead of emitting broken Python.
                                    if (_g650.Copyright_LorriVik_g656(line, lines, index,
                                            out string anonymousType, out string anonymousArguments,
                                            out int anonymousStart, out int _, out int _) &&
                                        !_g650._g658(ref line, state.InMethod, state.IsStaticMethod,
                                            state.ImportedTypes, state.ImportedMembers, anonymousType,
                                            anonymousArguments, lines, index, anonymousStart))
                                    {
                                        _g385._g387(ref line, lines, index);
                                        _g1623._g1645(_g329.AnonymousInnerClassCouldNotBeConverted_JavaSource);
                                    }
                                    else
                                    {
                                        bool convertedToMethodStub = false;
                                        bool skipToOutput = false;
                                        // Inside an enum the enum converter gets first say; it may
                                        // drop the line or finish it, skipping the generic
                                        // rewrite.
                                        if (state.InEnum)
                                        {
                                            state.EnumConverter._g2815(ref line, state, lines, index, output,
                                                ref trailingComment, out bool skipEnumLine, out bool enumLineDone);

                                            if (skipEnumLine) continue;
                                            if (enumLineDone) skipToOutput = true;
                                        }
                                        else if (state.InInterface && !state.InMethod)
                                        {
                                            // Inside an interface but outside a method, a bare
                                            // "pass" is already final; other members are rewritten
                                            // into stubs or static fields.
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
                                                bool endsWithSemicolon = _g1942._g1945(line, ';');
                                                // An empty statement ";" becomes "pass" inside a
                                                // method, where Python needs a statement, and
                                                // vanishes at class level.
                                                if (endsWithSemicolon && line.Trim() == ";")
                                                {
                                                    if (state.InMethod)
                                                        line = _g1975._g1993(line) + "pass";
                                                    else
                                                        line = "";
                                                    skipToOutput = true;
                                                }
                                                else if (line.Trim().Length == 0)
                                                {
                                                    skipToOutput = true;
                                                }
                                                else
                                                {
                                                    _g1375._g1384(line, lines, index);
                                                    // A true return means the helper has consumed the
                                                    // line (and possibly rearranged the list), so
                                                    // nothing is emitted for it.
                                                    if (_g1393._g1418(ref line, lines, ref index,
                                                            out bool lineConsumed)) continue;
                                                    if (lineConsumed) skipToOutput = true;
                                                }

                                                if (!skipToOutput)
                                                {
                                                    RegisterLambdaParameters(line, state);
                                                    // The semicolon stripped earlier is added back so
                                                    // the statement check sees the line as written in
                                                    // Java.
                                                    bool isStatement = _g385._g390(
                                                        line + (endsWithSemicolon ? ";" : ""), lines, index);

                                                    // Inside a method every line is treated as a
                                                    // statement; only outside a method is the line
                                                    // classified as header, field, import and so on.
                                                    if (state.InMethod)
                                                        lineKind = Copyright_LorriVik_g1421.Other;
                                                    else
                                                    {
                                                        lineKind = _g1423._g1435(line, isStatement,
                                                            _g2918._g2919._g1839());

                                                        switch (lineKind)
                                                        {
                                                            case Copyright_LorriVik_g1421.AbstractMethodHeader:
                                                                ConvertAbstractMethodHeader(ref line, state, lines, index,
                                                                    ref trailingComment);
                                                                break;
                                                            case Copyright_LorriVik_g1421.APIDeclaration:
                                                                _g1623._g1645(_g329.JavaNativeInterface_JavaToPython);
                                                                line = Copyright_LorriVik_g2146._g2190(line);
                                                                skipToOutput = true;
                                                                break;
                                                            case Copyright_LorriVik_g1421.MethodHeader:
                                                                ConvertMethodHeader(ref line, state, lines, index, output);
                                                                break;
                                                            case Copyright_LorriVik_g1421.ClassHeader:
                                                                ConvertClassHeader(ref line, state, lines, index,
                                                                    ref baseClassList);
                                                                break;
                                                            case Copyright_LorriVik_g1421.InterfaceHeader:
                                                                ConvertInterfaceHeader(ref line, state, lines, index,
                                                                    ref baseClassList);
                                                                skipToOutput = true;
                                                                break;
                                                            case Copyright_LorriVik_g1421.EnumHeader:
                                                                // When the enum converter handles the header itself
                                                                // nothing more is done; otherwise the enum body is
                                                                // entered and the Enum import is requested.
                                                                state.EnumConverter._g2814(ref line, state, ref lineKind,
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
                                                            case Copyright_LorriVik_g1421.FieldDeclaration:
                                                                _g2937._g2939(ref line, _g2918._g2919._g1839(),
                                                                    _g1420.None_JavaToPython, false, lines,
                                                                    ref lineIndex, out bool _, out bool skipField);
                                                                // The field helper may decide the line should not be
                                                                // emitted at all.
                                                                if (skipField) continue;
                                                                isFieldDeclaration = true;

                                                                // Uses lineIndex, which the field helper may have
                                                                // advanced past a multi-line initializer.
                                                                _g650._g657(lines, ref lineIndex);
                                                                break;
                                                            case Copyright_LorriVik_g1421.ImportStatement:
                                                                ConvertImport(ref line, state.ImportedTypes,
                                                                    state.ImportedMembers, importHelper,
                                                                    out bool dropImport);

                                                                // A dropped import is skipped; if it sat between two
                                                                // blank lines, the next blank is also marked
                                                                // "ignore" so the removal does not leave a double
                                                                // blank gap.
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
                                                            // Package statements are recorded as the current
                                                            // package and never emitted, since Python has no
                                                            // equivalent.
                                                            case Copyright_LorriVik_g1421.PackageStatement:
                                                                if (App._g4)
                                                                {
                                                                    Copyright_LorriVik_g661._g672();
                                                                }

                                                                string packageName = _g1423._g1455(line);
                                                                _g2918._g2919.Copyright_LorriVik_g1836(
                                                                    packageName);
                                                                continue;
                                                        }
                                                    }

                                                    // A line not otherwise classified is treated as
                                                    // executable code; seeing one also marks the
                                                    // converter as being inside a method.
                                                    if (!skipToOutput &&
                                                        lineKind == Copyright_LorriVik_g1421.Other)
                                                    {
                                                        if (line.TrimStart() == "pass")
                                                        {
                                                            skipToOutput = true;
                                                        }
                                                        else
                                                        {
                                                            state.InMethod = true;

                                                            // Local class declarations cannot be converted; the
                                                            // line is flagged and kept via the fallback helper.
                                                            if (_g1975._g1998(line, 0,
                                                                    Copyright_LorriVik_g436
                                                                        .Copyright_LorriVik_g446,
                                                                    true, false, true))
                                                            {
                                                                _g1623._g1645(_g329.LocalClass_JavaToPython);
                                                                _g385._g387(ref line, lines, index);
                                                                skipToOutput = true;
                                                            }
                                                            else
                                                            {
                                                                if (_g1975._g1998(line, 0,
                                                                        Copyright_LorriVik_g436._g440,
                                                                        true, false, true))
                                                                {
                                                                    _g1393._g1398(ref line);
                                                                }
                                                                else if (Copyright_LorriVik_g2146
                                                                         .Copyright_LorriVik_g2221(line))
                                                                {
                                                                    _g2937._g2940(ref line, state.BlockStack.Count, lines,
                                                                        ref lineIndex);
                                                                    isLocalDeclaration = true;
                                                                }
                                                                else if (_g339._g358(line))
                                                                {
                                                                    _g339._g372(lines, index);
                                                                    _g1509._g1522(ref line);
                                                                    line += ":";
                                                                    _g1509._g1524(lines, index);

                                                                    // Each converted block header pushes a block entry;
                                                                    // the matching closing brace pops it, which drives
                                                                    // indentation of later lines.
                                                                    state.BlockStack.Push(
                                                                        new Copyright_LorriVik_g2796(
                                                                            _g2795.IfBlock));
                                                                }
                                                                else if (_g339._g359(line))
                                                                {
                                                                    // Java "else if" becomes Python "elif" before the
                                                                    // condition is reshaped and the colon appended.
                                                                    line = _g1975.Copyright_LorriVik_g2016(
                                                                        line, "else if", "elif", false, false, true);
                                                                    _g1509._g1522(ref line);
                                                                    line += ":";
                                                                    _g1509._g1524(lines, index);

                                                                    state.BlockStack.Push(
                                                                        new Copyright_LorriVik_g2796(
                                                                            _g2795.ElseIfBlock));
                                                                }
                                                                else if (_g339.Copyright_LorriVik_g361(line))
                                                                {
                                                                    _g339._g372(lines, index);
                                                                    // A classic three-part for loop that cannot map to
                                                                    // range() is turned into a while loop; its update
                                                                    // step is stored on the block so it can be emitted
                                                                    // before the loop closes.
                                                                    ConvertForLoop(ref line, state, lines, index,
                                                                        out bool convertedToWhile);
                                                                    if (convertedToWhile)
                                                                    {
                                                                        Copyright_LorriVik_g2796 whileBlock =
                                                                            new Copyright_LorriVik_g2796(
                                                                                _g2795.WhileBlock);

                                                                        _g2937._g2938(ref line, output,
                                                                            state.BlockStack.Count,
                                                                            out string loopUpdate);
                                                                        whileBlock._g2800(loopUpdate);
                                                                        // When the update was stored, the brace handling is
                                                                        // left to the while-block path instead of the usual
                                                                        // header step.
                                                                        if (loopUpdate.Length == 0)
                                                                            _g1509._g1524(lines, index);

                                                                        state.BlockStack.Push(whileBlock);
                                                                    }
                                                                    else
                                                                    {
                                                                        _g1509._g1524(lines, index);

                                                                        state.BlockStack.Push(
                                                                            new Copyright_LorriVik_g2796(
                                                                                _g2795.ForBlock));
                                                                    }
                                                                }
                                                                else if (_g339._g360(line, out bool isWhile,
                                                                             out bool isDoWhileEnd))
                                                                {
                                                                    if (isWhile)
                                                                    {
                                                                        // A body-less "while (...);" gets an indented ";"
                                                                        // inserted as the next line so the loop has a body,
                                                                        // which later becomes "pass".
                                                                        if (_g1942._g1945(line, ';'))
                                                                        {
                                                                            lines.Insert(index + 1,
                                                                                _g1975._g1993(line) + _g2730._g2738 + ";");

                                                                            line = line.TrimEnd(';');
                                                                        }

                                                                        _g339._g372(lines, index);
                                                                        state.BlockStack.Push(
                                                                            new Copyright_LorriVik_g2796(
                                                                                _g2795.WhileBlock));
                                                                        _g1509._g1522(ref line);

                                                                        line += ":";
                                                                        _g1509._g1524(lines, index);
                                                                    }
                                                                    else if (isDoWhileEnd && state.BlockStack.Count > 0 &&
                                                                             state.BlockStack.Peek()._g2797 ==
                                                                             _g2795.DoWhileBlock)
                                                                    {
                                                                        isDoWhileCondition = true;
                                                                        int openParen = line.IndexOf('(');
                                                                        if (openParen > -1)
                                                                        {
                                                                            string condition =
                                                                                Copyright_LorriVik_g136
                                                                                    ._g142(line, openParen);
                                                                            if (condition.Length > 0)
                                                                            {
                                                                                // Matches the "condition = True" / "while
                                                                                // condition:" pair emitted for "do"; assigning here
                                                                                // ends the loop when the Java condition turns false.
                                                                                line = _g1975._g1993(line) +
                                                                                       "condition = " + condition;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                else if (_g1975._g1998(line, 0,
                                                                             Copyright_LorriVik_g436._g495,
                                                                             true, false, true))
                                                                {
                                                                    // Return values are only rewritten when the method's
                                                                    // generic return type is known.
                                                                    if (state.ReturnTypeInfo != null)
                                                                    {
                                                                        int returnIndex = _g1942
                                                                            .Copyright_LorriVik_g1951(line,
                                                                                Copyright_LorriVik_g436._g495);
                                                                        if (returnIndex > -1)
                                                                        {
                                                                            string returnValue = line
                                                                                .Substring(returnIndex +
                                                                                           Copyright_LorriVik_g436
                                                                                               ._g495.Length)
                                                                                .TrimStart()
                                                                                .TrimEnd(';', ' ');
                                                                            if (state.ReturnTypeInfo._g3065(ref returnValue,
                                                                                    false))
                                                                            {
                                                                                // The trailing semicolon is re-added so later steps
                                                                                // see a Java-style statement; it is stripped when
                                                                                // written out.
                                                                                line = _g1975._g1993(line) +
                                                                                       Copyright_LorriVik_g436
                                                                                           ._g495 +
                                                                                       " " + returnValue + ";";
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                else if (_g1975._g1998(line, 0,
                                                                             Copyright_LorriVik_g436._g445,
                                                                             true, false, true))
                                                                {
                                                                    ConvertCatch(ref line, state, lines, index);
                                                                }
                                                                else if (!_g1975._g1998(line, 0,
                                                                             Copyright_LorriVik_g436._g504,
                                                                             true, false, true))
                                                                {
                                                                    // "switch" is handled only as a statement. The
                                                                    // header produces no output itself; it opens a
                                                                    // switch block and a switch record, and case lines
                                                                    // become if-chains.
                                                                    if (isStatement && _g1975._g1998(line, 0,
                                                                            Copyright_LorriVik_g436
                                                                                .Copyright_LorriVik_g501,
                                                                            true, false, true))
                                                                    {
                                                                        Copyright_LorriVik_g2796 switchBlock =
                                                                            new Copyright_LorriVik_g2796(
                                                                                _g2795.SwitchBlock);
                                                                        state.BlockStack.Push(switchBlock);
                                                                        state.SwitchStack.Push(new _g1502(line));
                                                                        continue;
                                                                    }
                                                                    else if (_g1975._g1998(line, 0,
                                                                                 Copyright_LorriVik_g436
                                                                                     ._g444, true, false, true))
                                                                    {
                                                                        // Only "case ...:" labels are rewritten; a case
                                                                        // helper that fully handles the label suppresses the
                                                                        // line.
                                                                        if (_g1942._g1945(line, ':'))
                                                                        {
                                                                            _g1509._g1532(ref line, state.SwitchStack,
                                                                                lines, index, out bool caseHandled);
                                                                            if (caseHandled) continue;
                                                                        }
                                                                    }
                                                                    else if (_g1975._g1998(line, 0,
                                                                                 Copyright_LorriVik_g436
                                                                                     ._g449, true, false, true))
                                                                    {
                                                                        // The default label is converted against the
                                                                        // innermost switch record.
                                                                        ConvertDefaultCase(ref line, lines, index, output,
                                                                            state.SwitchStack, out bool defaultHandled);
                                                                        if (defaultHandled) continue;
                                                                        skipToOutput = true;
                                                                    }
                                                                    else if (_g1942._g1945(line, ':') &&
                                                                             Copyright_LorriVik_g1361
                                                                                 .Copyright_LorriVik_g1366(
                                                                                     line.TrimEnd(':').Trim()))
                                                                    {
                                                                        _g1623._g1645(_g329.LabelsOrGotos_JavaToPython);
                                                                        line = Copyright_LorriVik_g2146
                                                                            ._g2190(line);
                                                                        skipToOutput = true;
                                                                    }
                                                                    else if (_g1975._g1998(line, 0,
                                                                                 Copyright_LorriVik_g436
                                                                                     ._g443, true, false, true))
                                                                    {
                                                                        _g1623._g1645(_g329.LabelsOrGotos_JavaToPython);
                                                                        line = Copyright_LorriVik_g2146
                                                                            ._g2190(line);
                                                                        skipToOutput = true;
                                                                    }
                                                                    else if (_g1975._g1998(line, 0,
                                                                                 Copyright_LorriVik_g436
                                                                                     ._g448, true, false, true))
                                                                    {
                                                                        _g1623._g1645(_g329.LabelsOrGotos_JavaToPython);
                                                                        line = Copyright_LorriVik_g2146
                                                                            ._g2190(line);
                                                                        skipToOutput = true;
                                                                    }
                                                                    else if (_g1975._g1998(line, 0,
                                                                                 Copyright_LorriVik_g436
                                                                                     ._g502, true, false, true))
                                                                    {
                                                                        // synchronized has no direct Python form; the block
                                                                        // is kept with a warning and tracked so its closing
                                                                        // brace pops correctly.
                                                                        _g1623._g1645(_g329.SynchronizedBlock_JavaToPython);
                                                                        _g1509._g1524(lines, index);
                                                                        state.BlockStack.Push(
                                                                            new Copyright_LorriVik_g2796(
                                                                                _g2795.SynchronizedBlock));
                                                                    }
                                                                    else if (isStatement && _g1975._g1998(line, 0,
                                                                                 Copyright_LorriVik_g436
                                                                                     ._g507, true, false, true))
                                                                    {
                                                                        // A try-with-resources with catch or finally is
                                                                        // rewritten in the list as a plain try wrapping the
                                                                        // block and re-read; otherwise it becomes a "with"
                                                                        // statement.
                                                                        ConvertTryWithResources(ref line, lines, ref index,
                                                                            state, out bool rewrittenAsTry);
                                                                        if (rewrittenAsTry) continue;
                                                                        skipToOutput = true;
                                                                    }
                                                                }

                                                                if (!skipToOutput)
                                                                {
                                                                    _g1509._g1514(ref line);
                                                                    _g1509._g1529(ref line, lines, index, output,
                                                                        out bool startsNestedIf, "");
                                                                    // Line continues into a nested if; the current block
                                                                    // is marked as already having its brace, and a new
                                                                    // if block is pushed for it.
                                                                    if (startsNestedIf)
                                                                    {
                                                                        state.BlockStack.Peek()._g2802();
                                                                        state.BlockStack.Peek()
                                                                            .Copyright_LorriVik_g2801();
                                                                        state.BlockStack.Push(
                                                                            new Copyright_LorriVik_g2796(
                                                                                _g2795.IfBlock));
                                                                    }

                                                                    string qualifier = _g2918._g2919
                                                                        .Copyright_LorriVik_g2931;
                                                                    if (qualifier.Length > 0)
                                                                    {
                                                                        _g633._g634(ref line, qualifier);
                                                                    }

                                                                    _g2937._g2948(ref line);
                                                                    _g2937._g2947(ref line);
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // The rewrite chain below applies only to lines
                                                    // still needing conversion; its step order matters
                                                    // because each step works on the previous step's
                                                    // result.
                                                    if (!skipToOutput)
                                                    {
                                                        switch (lineKind)
                                                        {
                                                            case Copyright_LorriVik_g1421.Other:
                                                            case Copyright_LorriVik_g1421.FieldDeclaration:
                                                            case Copyright_LorriVik_g1421.AbstractMethodHeader:
                                                            case Copyright_LorriVik_g1421.MethodHeader:
                                                                Copyright_LorriVik_g661._g622(ref line,
                                                                    isLocalDeclaration || isFieldDeclaration);
                                                                break;
                                                        }

                                                        // Expression-level rewrites apply to statements and
                                                        // field initializers, not to headers.
                                                        if (lineKind == Copyright_LorriVik_g1421.Other ||
                                                            lineKind == Copyright_LorriVik_g1421.FieldDeclaration)
                                                        {
                                                            if (App._g4)
                                                            {
                                                                Copyright_LorriVik_g2611._g2615(line);
                                                                if (lineKind == Copyright_LorriVik_g1421.Other)
                                                                    Copyright_LorriVik_g2611
                                                                        .Copyright_LorriVik_g2616(line);
                                                            }

                                                            _g1393._g1404(ref line);
                                                            _g2937._g2945(ref line);
                                                            // Java "X.class.getName()" maps to Python
                                                            // "X.__name__".
                                                            line = _g1975.Copyright_LorriVik_g2016(line,
                                                                ".class.getName()", ".__name__", true, false, true);
                                                            _g1509.Copyright_LorriVik_g1511(ref line,
                                                                isFieldDeclaration || isLocalDeclaration);

                                                            Copyright_LorriVik_g3071._g2919._g1554(ref line,
                                                                false);

                                                            Copyright_LorriVik_g3071._g2919._g1553(ref line,
                                                                false);

                                                            string className = _g2918._g2919._g1839();
                                                            Copyright_LorriVik_g3071._g2919._g3032(ref line,
                                                                className, isLocalDeclaration || isFieldDeclaration,
                                                                replacements, state);

                                                            Copyright_LorriVik_g3071._g2919._g3033(ref line,
                                                                className, isLocalDeclaration || isFieldDeclaration,
                                                                replacements, state);

                                                            Copyright_LorriVik_g3071._g2919._g3080(ref line,
                                                                className, isLocalDeclaration || isFieldDeclaration,
                                                                replacements, state);

                                                            // This rewrite applies only to statements, not field
                                                            // declarations.
                                                            if (lineKind == Copyright_LorriVik_g1421.Other)
                                                                Copyright_LorriVik_g3071._g2919._g3034(
                                                                    ref line, className, isLocalDeclaration, replacements,
                                                                    state);

                                                            Copyright_LorriVik_g3071._g2919._g3014(ref line,
                                                                className, isLocalDeclaration || isFieldDeclaration,
                                                                replacements, state);

                                                            Copyright_LorriVik_g3071._g2919._g3015(ref line,
                                                                className, isLocalDeclaration || isFieldDeclaration,
                                                                replacements, state);

                                                            Copyright_LorriVik_g3071._g2919
                                                                .Copyright_LorriVik_g3081(ref line,
                                                                    className, isLocalDeclaration || isFieldDeclaration,
                                                                    replacements, state);

                                                            Copyright_LorriVik_g3071._g2919._g3082(ref line,
                                                                className, isLocalDeclaration || isFieldDeclaration,
                                                                replacements, state);

                                                            _g1393._g1415(ref line);
                                                            Copyright_LorriVik_g2871._g2885(ref line);

                                                            _g1509._g1523(ref line);

                                                            _g1509._g1510(ref line);
                                                        }
                                                    }
                                                }
                                            }

                                            if (!skipToOutput)
                                            {
                                                Copyright_LorriVik_g1541._g1543(ref line,
                                                    replacements);

                                                if (lineKind == Copyright_LorriVik_g1421.Other)
                                                {
                                                    // Run per statement line only for top-level
                                                    // conversions.
                                                    if (!isSubConversion)
                                                        Copyright_LorriVik_g3071._g2919._g3077();

                                                    _g1509._g1518(ref line);
                                                    _g1509._g1519(ref line);
                                                    _g1509._g1513(ref line);
                                                    Copyright_LorriVik_g2871._g2909(ref line);
                                                    Copyright_LorriVik_g2871._g2890(ref line);
                                                    Copyright_LorriVik_g2871._g2892(ref line,
                                                        ref state.NeedsCopyImport);
                                                    Copyright_LorriVik_g2871._g2884(ref line);
                                                    Copyright_LorriVik_g2871._g2888(ref line,
                                                        importHelper, ref state.NeedsRandomImport);
                                                    // Once set, the math flag is never rechecked; it
                                                    // stays true for the rest of the file.
                                                    if (!state.NeedsMathImport)
                                                        state.NeedsMathImport =
                                                            _g1975.Copyright_LorriVik_g2021(line,
                                                                "math.", 0, true) > -1;
                                                    Copyright_LorriVik_g2871._g2889(ref line,
                                                        importHelper);
                                                    Copyright_LorriVik_g2871
                                                        .Copyright_LorriVik_g2886(ref line,
                                                            importHelper);
                                                    Copyright_LorriVik_g2871._g2912(ref line);
                                                    Copyright_LorriVik_g2871._g2893(ref line,
                                                        ref state.NeedsDatetimeImport);
                                                }

                                                if (lineKind == Copyright_LorriVik_g1421.Other ||
                                                    lineKind == Copyright_LorriVik_g1421.FieldDeclaration)
                                                    _g2937._g2952(ref line);

                                                // After an "else if" whose block is still waiting, a
                                                // line that begins with "if" is treated as a nested
                                                // if: the elif block is marked as opened and a new
                                                // if block is pushed.
                                                if (lineKind == Copyright_LorriVik_g1421.Other &&
                                                    state.BlockStack.Count > 0 &&
                                                    state.BlockStack.Peek()._g2797 == _g2795.ElseIfBlock &&
                                                    state.BlockStack.Peek()._g2798 == _g338.None &&
                                                    _g1942.Copyright_LorriVik_g1946(line.TrimStart(),
                                                        "if"))
                                                {
                                                    state.BlockStack.Peek()._g2802();
                                                    state.BlockStack.Peek().Copyright_LorriVik_g2801();
                                                    state.BlockStack.Push(
                                                        new Copyright_LorriVik_g2796(_g2795.IfBlock));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (!isSubConversion)
                        _g1623._g1638(output);

                    // Class and interface headers put their bases here; the trailing colon is
                    // moved after the base list, e.g. "class A:" with "(B)" becomes "class A(B):".
                    if (baseClassList.Length > 0)
                    {
                        line = line.TrimEnd(':') + baseClassList + ":";
                        baseClassList = "";
                    }

                    // Trailing semicolons are dropped on output; lines are joined with CRLF and no
                    // separator precedes the first.
                    if (output.Length == 0)
                        output.Append(line.TrimEnd(';'));
                    else
                        output.Append("\r\n" + line.TrimEnd(';'));

                    if (trailingComment.Length > 0)
                        output.Append(" " + App._g9 + trailingComment);

                    // After the do-while condition line the do-while block is closed right away,
                    // since the Java "while (...);" is also its closing line.
                    if (isDoWhileCondition && state.BlockStack.Count > 0)
                    {
                        _g2803._g2808(state, false, out bool _, out bool _, out bool _, out bool _);
                        Copyright_LorriVik_g3071._g2919._g364(state.BlockStack.Count + 1);
                    }

                    // When no further non-blank line follows, the open method is closed explicitly
                    // so static initializers and per-method state are flushed.
                    if (state.InMethod && !isSubConversion && App._g4 &&
                        Copyright_LorriVik_g2146.Copyright_LorriVik_g2206(lines,
                            index + 1) == -1)
                    {
                        EndMethod(state, line, lines, ref lineIndex, output);
                    }
                }
                catch (Exception exception)
                {
                    // A failing line is reported into the output and the loop continues with the
                    // next line instead of aborting.
                    _g1623._g1683(output, isSubConversion, exception);
                }
            }

            if (!isSubConversion)
            {
                // Imports are inserted at position 0 in reverse, so the final order is Enum, copy,
                // datetime, random, math, then one blank line.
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

            if (logTimings)
                _g524._g537(logName, System.Environment.TickCount - startTicks, "MP");

            return output.ToString();
        }

        /// <summary>
        /// Second pass over MainPass output: turns comments, keywords, literals, super calls and
        /// lambdas into Python syntax. With ignoreLineLimit false and the limit option on, it may
        /// stop early.
        /// </summary>
        public static string FinalPass(string source, string logName, bool ignoreLineLimit = false)
        {
            int startTicks = System.Environment.TickCount;
            StringBuilder output = new StringBuilder();
            List<string> lines = new List<string>(_g1975._g1995(source));
            int convertedLineCount = 0;
            bool logTimings = _g524.Copyright_LorriVik_g536;
            int index = -1;
            while (index < lines.Count - 1)
            {
                if (App._g79) return "";
                index++;
                int lineIndex = index;

                string line = lines[index].TrimEnd('\r');
                if (line == "ignore") continue;
                if (logTimings)
                    _g524._g538(line, "FinalPass", logName, false);

                _g1623._g1637();
                bool appendWithoutNewline = false;
                string trailingComment = "";
                try
                {
                    bool isComment = false;
                    if (line.Trim().Length != 0)
                    {
                        // A one-character line is never treated as a comment.
                        if (line.Trim().Length > 1 && _g1975._g1998(line, 0, App._g9, true, true, true))
                        {
                            isComment = true;
                            line = _g1975.Copyright_LorriVik_g2016(line, "//", "#", false, false,
                                true);
                        }

                        if (line.Trim().Length > 1 && !isComment)
                        {
                            if (!ignoreLineLimit && App._g0)
                            {
                                // Counts only converted, non-comment lines; when the limit check
                                // returns true the pass stops and returns what was produced so
                                // far.
                                if (App._g70(++convertedLineCount, output))
                                    break;
                            }

                            App._g2 = line;

                            // Trailing comments are split off before the keyword swaps so words
                            // such as "this" or "null" inside them stay untouched.
                            Copyright_LorriVik_g2146._g2202(ref line, out trailingComment);

                            line = _g1975._g2017(line, "throw", "raise", true, true);
                            line = _g1975._g2017(line, "true", "True", true, true);
                            line = _g1975._g2017(line, "false", "False", true, true);
                            line = _g1975._g2017(line, "this", "self", true, true);
                            line = _g1975._g2017(line, "null", "None", true, true);
                            // Java's "super(" constructor call becomes a call to the parent
                            // "__init__".
                            line = _g1975._g2017(line, "super(", "super().__init__(", true, true);

                            // Each remaining super reference followed by "." is rewritten:
                            // "super.m(" becomes "super().m(", and a field access "super.f"
                            // becomes "self.f".
                            int superIndex = -1;
                            while ((superIndex = _g1975.Copyright_LorriVik_g2021(line,
                                       Copyright_LorriVik_g436._g500, superIndex + 1, true)) > -1)
                            {
                                if (superIndex + Copyright_LorriVik_g436._g500.Length < line.Length &&
                                    line[superIndex + Copyright_LorriVik_g436._g500.Length] == '.')
                                {
                                    int memberStart = superIndex + Copyright_LorriVik_g436._g500.Length +
                                                      1;
                                    string memberName = Copyright_LorriVik_g1361
                                        .Copyright_LorriVik_g1371(line.Substring(memberStart), 0);
                                    if (_g1975.Copyright_LorriVik_g2036(line,
                                            memberStart + memberName.Length) == '(')
                                    {
                                        line = _g1975._g2015(line, superIndex,
                                            Copyright_LorriVik_g436._g500.Length,
                                            Copyright_LorriVik_g436._g500 + "()");
                                    }
                                    else
                                    {
                                        line = _g1975._g2015(line, superIndex,
                                            Copyright_LorriVik_g436._g500.Length, "self");
                                    }
                                }
                            }

                            // Strips the Java "D" and "L" numeric literal suffixes.
                            _g1709._g1744(ref line, "D", "");
                            _g1709._g1744(ref line, "L", "");
                            _g1509.Copyright_LorriVik_g1521(ref line);
                            if (Copyright_LorriVik_g2146._g2193(line, lines, ref lineIndex,
                                    trailingComment)) continue;

                            // Each "->" is rewritten in place; the search resumes after the
                            // previous match, and a match at index 0 stops the loop.
                            int arrowIndex = -1;
                            while ((arrowIndex = _g1975._g2020(line, "->", arrowIndex + 1, false, true)) > 0)
                            {
                                if (App._g79) break;

                                // Parenthesised parameters: "(int a, b) ->" becomes "lambda a, b
                                // :", keeping only the last word of each typed parameter; "() ->"
                                // becomes "lambda :".
                                if (_g1975._g2038(line, arrowIndex - 1) == ')')
                                {
                                    int closeParen = line.LastIndexOf(')', arrowIndex - 1);
                                    int openParen = Copyright_LorriVik_g136._g149(line, closeParen);
                                    if (openParen > -1)
                                    {
                                        string parameterList =
                                            Copyright_LorriVik_g136._g142(line, openParen, closeParen);
                                        if (parameterList.Length > 0)
                                        {
                                            string lambdaParameters = "";
                                            string[] parameters = _g1975._g2019(parameterList, ',', false);
                                            for (int parameterIndex = 0; parameterIndex < parameters.Length; parameterIndex++)
                                            {
                                                if (parameterIndex > 0)
                                                    lambdaParameters += ", ";
                                                string parameter = parameters[parameterIndex].Trim();
                                                string parameterName;
                                                if (parameter.Contains(" "))
                                                {
                                                    parameterName =
                                                        Copyright_LorriVik_g1361._g1367(parameter, -1);
                                                }
                                                else
                                                {
                                                    parameterName = parameter;
                                                }

                                                lambdaParameters += parameterName;
                                            }

                                            line = _g1975._g2015(line, openParen,
                                                arrowIndex + "->".Length - openParen,
                                                "lambda " + lambdaParameters + " :");
                                        }
                                        else
                                        {
                                            line = _g1975._g2015(line, openParen,
                                                arrowIndex + "->".Length - openParen, "lambda :");
                                        }
                                    }
                                }
                                else
                                {
                                    // A single bare parameter such as "x ->" becomes "lambda x :".
                                    string singleParameter =
                                        Copyright_LorriVik_g1361._g1368(line, arrowIndex - 1);
                                    if (singleParameter.Length > 0)
                                    {
                                        int parameterStart = _g1942._g1953(line, singleParameter, arrowIndex - 1);
                                        line = _g1975._g2015(line, parameterStart,
                                            arrowIndex + "->".Length - parameterStart,
                                            "lambda " + singleParameter + " :");
                                    }
                                }
                            }

                            _g1569._g1603(ref line);
                            Copyright_LorriVik_g2146._g2177(ref line);
                            _g1623._g1639(output);
                        }

                        line = _g1975._g2047(line);

                        if (isComment)
                        {
                            _g1393._g1417(line, output, lines, index, out bool commentConsumed);
                            // The comment helper may absorb this comment into surrounding output.
                            if (commentConsumed) continue;
                        }
                    }

                    // The length check ensures the line is longer than the marker before searching
                    // for it.
                    if (line.IndexOf('.') > -1 && line.Length > "BelmeVex".Length)
                    {
                        line = _g1975._g2017(line, "BelmeVex.", "global::", true, true);
                    }

                    if (isComment)
                    {
                        line = Options._g400._g432(line);
                    }

                    if (_g1375.Copyright_LorriVik_g1391(line, output)) continue;

                    // Non-short-circuit "|" is used here; with appendWithoutNewline never set,
                    // this behaves as a plain first-line check.
                    if (output.Length == 0 | appendWithoutNewline)
                        output.Append(line);
                    else
                        output.Append("\r\n" + line);

                    if (trailingComment.Length > 0)
                        output.Append(" " + Options._g400._g432("#" + trailingComment));
                }
                catch
                {
                    _g1623._g1684(output);
                }
            }

            string result = output.ToString();
            StringReplacements.Copyright_LorriVik_g1971(ref result);

            if (logTimings)
                _g524._g537(logName, System.Environment.TickCount - startTicks, "FP");

            // The configured header is prepended only when a log name is given.
            if (logName.Length > 0 && Options._g204._g213.Length > 0)
            {
                result = Options._g204._g213 + result;
            }

            return result;
        }

        /// <summary>
        /// Resets per-method state on leaving a method. When a static initializer method was seen,
        /// a call to "_static_initializer()" is emitted one indent level out, so it runs at class
        /// body level.
        /// </summary>
        private static void EndMethod(ConversionState state, string line, List<string> lines, ref int lineIndex,
            StringBuilder output)
        {
            _g2918._g2919.Copyright_LorriVik_g1861();
            state.InMethod = false;
            state.IsConstructor = false;
            state.IsStaticMethod = false;
            state.ReturnTypeInfo = null;

            if (state.HasStaticInitializer)
            {
                output.Append("\r\n\r\n" +
                              _g1975._g2050(_g1975._g1993(line), _g2730._g2738.Length) +
                              "_static_initializer()");

                state.HasStaticInitializer = false;
            }

            _g168._g175();
            _g650._g657(lines, ref lineIndex);
        }

        public static void ConvertMethodHeader(ref string line, ConversionState state, List<string> lines,
            int lineIndex, StringBuilder output)
        {
            state.InMethod = true;
            state.IsStaticMethod =
                _g1975.Copyright_LorriVik_g2021(line, Copyright_LorriVik_g436._g498,
                    0, true) > -1;
            _g2918._g2919._g1873(_g1975.Copyright_LorriVik_g2011(lines, lineIndex));

            _g2937._g2943(ref line, _g2918._g2919._g1839(), false, out bool _, out string methodName,
                out Copyright_LorriVik_g316 genericInfo, true, out int _,
                out state.IsConstructor);

            if (methodName == "_static_initializer")
            {
                state.HasStaticInitializer = true;
            }

            if (genericInfo != null)
            {
                state.ReturnTypeInfo = new _g3059(genericInfo._g317, genericInfo._g318, genericInfo._g319);
            }
            else
            {
                state.ReturnTypeInfo = null;
            }

            if (state.IsConstructor)
            {
                int openBraceIndex =
                    Copyright_LorriVik_g2146.Copyright_LorriVik_g2206(lines,
                        lineIndex + 1);
                // Constructor body edits only happen when the next non-blank line is an opening
                // brace.
                if (openBraceIndex > -1 && _g1975._g1998(lines[openBraceIndex], 0, '{', true))
                {
                    bool addOuterInstance = !state.IsStaticMethod && !state.InEnum &&
                                            _g2918._g2919.Copyright_LorriVik_g2936;
                    int firstStatementIndex =
                        Copyright_LorriVik_g2146.Copyright_LorriVik_g2206(lines,
                            openBraceIndex + 1);
                    // firstStatementIndex is used without a -1 check, so a constructor is expected
                    // to have at least one line after its opening brace.
                    string firstStatement = lines[firstStatementIndex];
                    string bodyIndent = _g1975._g1993(line);
                    // In nested classes the body indent is pulled back one level.
                    if (_g2918._g2919._g1835 > 0 && bodyIndent.Length > _g2730._g2738.Length)
                    {
                        bodyIndent = bodyIndent.Substring(_g2730._g2738.Length);
                    }

                    bool callsThis = _g1975._g1998(firstStatement, 0,
                        Copyright_LorriVik_g436._g503 + "(", true, true, true);

                    bool callsSuper = !callsThis && _g1975._g1998(firstStatement, 0,
                        Copyright_LorriVik_g436._g500 + "(", true, true, true);

                    int insertIndex;
                    // Without an explicit this(...) or super(...) first statement, an outer-aware
                    // base class gets a super(outer) call inserted as the first statement.
                    if (!callsThis && !callsSuper)
                    {
                        insertIndex = openBraceIndex;
                        if (addOuterInstance)
                        {
                            _g320 baseClass = Copyright_LorriVik_g3071._g2919
                                .Copyright_LorriVik_g2086(_g2918._g2919._g1848, _g2918._g2919._g1830);
                            if (baseClass != null)
                            {
                                _g3023 baseInfo = Copyright_LorriVik_g3071._g2919._g2073(baseClass._g323);
                                if (baseInfo != null && baseInfo._g1919)
                                {
                                    string outerArgument = _g1393._g1403(baseClass.Copyright_LorriVik_g321,
                                        _g2918._g2919._g1842);
                                    insertIndex = firstStatementIndex;

                                    lines.Insert(insertIndex,
                                        Copyright_LorriVik_g436._g500 + "(" + outerArgument + ");");
                                }
                            }
                        }
                    }
                    else
                    {
                        insertIndex = firstStatementIndex;
                        if (addOuterInstance)
                        {
                            if (callsThis)
                            {
                                // For this(...), the outer-instance argument is prepended; with no
                                // arguments it is inserted alone, otherwise followed by ", ".
                                int argumentsStart = firstStatement.IndexOf('(');
                                if (Copyright_LorriVik_g136
                                        .Copyright_LorriVik_g141(firstStatement, argumentsStart).Length == 0)
                                {
                                    firstStatement = firstStatement.Insert(argumentsStart + 1,
                                        _g1393.Copyright_LorriVik_g1401);
                                }
                                else
                                {
                                    firstStatement = firstStatement.Insert(argumentsStart + 1,
                                        _g1393.Copyright_LorriVik_g1401 + ", ");
                                }

                                lines[firstStatementIndex] = firstStatement;
                            }
                            else if (callsSuper)
                            {
                                _g320 baseClass = Copyright_LorriVik_g3071._g2919
                                    .Copyright_LorriVik_g2086(_g2918._g2919._g1848,
                                        _g2918._g2919._g1830);
                                if (baseClass != null)
                                {
                                    int argumentsStart = firstStatement.IndexOf('(');
                                    string arguments = firstStatement.Substring(argumentsStart);
                                    // For super(...), the base creation is re-resolved through a
                                    // synthetic "x = new Base(args)" line, unless the arguments
                                    // already start with the outer-instance name; only the
                                    // argument part of the result is kept.
                                    if (!_g1975._g1998(arguments, 1, _g1393.Copyright_LorriVik_g1401,
                                            true, true, true))
                                    {
                                        string creation = "x = new " + baseClass._g323 + baseClass._g324 + arguments;
                                        Copyright_LorriVik_g3071._g2919._g1554(ref creation, false);

                                        int creationArgumentsStart = creation.IndexOf('(');
                                        if (creationArgumentsStart > -1)
                                        {
                                            firstStatement = _g1975._g1993(firstStatement) +
                                                             Copyright_LorriVik_g436._g500 +
                                                             creation.Substring(creationArgumentsStart);
                                            lines[firstStatementIndex] = firstStatement;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The outer-instance parameter is added once; a header already naming it is
                    // left as is, so repeated runs do not duplicate it.
                    if (addOuterInstance)
                    {
                        int parametersStart = line.IndexOf('(');
                        string parameters = Copyright_LorriVik_g136._g142(line, parametersStart);
                        if (_g1942.Copyright_LorriVik_g1951(parameters,
                                _g1393.Copyright_LorriVik_g1401) == -1)
                        {
                            string outerType = _g2918._g2919._g1868;
                            if (parameters.Length == 0)
                            {
                                line = line.Insert(parametersStart + 1, _g1393.Copyright_LorriVik_g1401);
                            }
                            else
                            {
                                line = line.Insert(parametersStart + 1,
                                    _g1393.Copyright_LorriVik_g1401 + ", ");
                            }

                            // The field assignment goes after the super/this call (or right after
                            // the brace) so the parent is initialised first.
                            insertIndex++;
                            lines.Insert(insertIndex,
                                bodyIndent + _g2730._g2738 + "this." + _g1393.Copyright_LorriVik_g1401 +
                                " = " + _g1393.Copyright_LorriVik_g1401 + ";");

                            Copyright_LorriVik_g3071._g2919._g3073(
                                _g1393.Copyright_LorriVik_g1401, 0, false, outerType, "",
                                _g2918._g2919._g1842);

                            if (_g2863._g2869)
                            {
                                insertIndex++;
                                lines.Insert(insertIndex, "");
                            }
                        }
                    }

                    if (!state.IsStaticMethod && _g2863._g2869)
                    {
                        _g3023 classInfo = Copyright_LorriVik_g3071._g2919
                            .Copyright_LorriVik_g2071;
                        if (classInfo != null)
                        {
                            // With one constructor the field initialisers are inlined; with
                            // several, each constructor that does not chain to this(...) calls a
                            // shared initializer method instead, avoiding running the code twice.
                            if (classInfo._g3024 == 1)
                            {
                                _g2863.Copyright_LorriVik_g2866(lines, ref openBraceIndex, bodyIndent);
                            }
                            else if (classInfo._g3024 > 1)
                            {
                                int nextStatementIndex =
                                    Copyright_LorriVik_g2146.Copyright_LorriVik_g2206(
                                        lines, openBraceIndex + 1);
                                if (nextStatementIndex > -1 && !_g1942.Copyright_LorriVik_g1946(
                                        lines[nextStatementIndex].TrimStart(), "this("))
                                {
                                    openBraceIndex++;
                                    lines.Insert(openBraceIndex, bodyIndent + "this." + _g2730._g2739 + "();");
                                    openBraceIndex++;
                                    lines.Insert(openBraceIndex, "");
                                }
                            }
                        }
                    }
                }
            }

            line = _g1975._g2017(line, Copyright_LorriVik_g436._g460 + " ", "", false, true);

            bool isMainEntryPoint = false;
            // A static "main" with exactly one parameter counts as the program entry point; it is
            // never renamed.
            if (state.IsStaticMethod && methodName == "main" &&
                _g1975._g1998(line, 0, "static main(", true, true, true))
            {
                int parametersStart = line.IndexOf('(');
                if (Copyright_LorriVik_g136._g144(line, parametersStart) > -1)
                {
                    string parameters = Copyright_LorriVik_g136._g142(line, parametersStart);
                    if (parameters.Length > 0 && _g1975._g2019(parameters, ',', false).Length == 1)
                    {
                        isMainEntryPoint = true;
                        if (Options._g2954.Copyright_LorriVik_g2956)
                            Copyright_LorriVik_g2836._g2854();
                    }
                }
            }

            // Renaming is skipped for the entry point and constructors; other methods may be
            // renamed to avoid clashes, and the rename is registered so callers are updated.
            if (!isMainEntryPoint && !state.IsConstructor &&
                Copyright_LorriVik_g3071._g2919.Copyright_LorriVik_g2106(
                    out string newMethodName, out _g3070 renameKind))
            {
                if (renameKind != _g3070.None)
                {
                    Copyright_LorriVik_g3071._g2919._g3087(methodName, renameKind);
                }

                line = _g1975._g2017(line, methodName, newMethodName, false, true);
                methodName = newMethodName;
            }

            line = _g1975._g1993(line) + "def " + line.TrimStart();

            if (state.IsStaticMethod)
            {
                // Static constructors get no "@staticmethod" decorator; the decorator is written
                // straight to output, one line above the def.
                if (!state.IsConstructor)
                    output.Append("\r\n" + _g1975._g1993(line) + "@staticmethod");

                line = _g1975._g2017(line, "static ", "", false, true);
            }
            else
            {
                if (state.IsConstructor)
                {
                    string className = _g2918._g2919._g1839();

                    if (className.Length > 0)
                    {
                        _g3023 classInfo = Copyright_LorriVik_g3071._g2919
                            .Copyright_LorriVik_g2071;
                        if (classInfo != null && classInfo._g3024 > 1)
                            _g1623._g1645(_g329.MultipleConstructors_PythonTarget);

                        line = _g1975._g2017(line, className, "__init__", false, true);
                    }
                    else
                    {
                        line = _g1975._g2017(line, methodName, "__init__", false, true);
                    }
                }

                // Instance methods get "self" as first parameter: "f()" becomes "f(self)", "f(a)"
                // becomes "f(self, a)".
                int parametersStart = line.IndexOf('(');
                if (parametersStart > -1)
                {
                    if (_g1975.Copyright_LorriVik_g2036(line, parametersStart + 1) == ')')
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

            _g1509._g1524(lines, lineIndex);
            state.BlockStack.Push(new Copyright_LorriVik_g2796(_g2795.MethodBlock));
        }

        /// <summary>
        /// Converts a for header. A counted loop becomes "for v in range(start, end[, step])", with
        /// the step omitted when it is "+1"; a loop not fitting that shape is flagged for while
        /// conversion. A for-each becomes "for item in collection:".
        /// </summary>
        private static void ConvertForLoop(ref string line, ConversionState state, List<string> lines, int lineIndex,
            out bool convertedToWhile)
        {
            convertedToWhile = false;

            int openParen = line.IndexOf('(');
            if (_g1975._g2020(Copyright_LorriVik_g136.Copyright_LorriVik_g141(line,
                    openParen), ';', 0) > -1)
            {
                _g339._g352(line, out string initializer, out string condition, out string update);

                _g1509._g1520(initializer, condition, update, lines, lineIndex, out convertedToWhile,
                    out string endValue, out string step, out string loopVariable, out string startValue,
                    out string loopVariableType);

                // The caller converts the loop to while; the line is left unchanged here.
                if (convertedToWhile) return;

                if (loopVariableType.Length > 0)
                {
                    Copyright_LorriVik_g2146._g2187(loopVariableType, out string declaredType,
                        out string typeArguments, out string typeSuffix);

                    Copyright_LorriVik_g3071._g2919._g3073(loopVariable,
                        state.BlockStack.Count + 1, false, typeArguments, typeSuffix, declaredType);
                }

                line = _g1975._g1993(line) + "for " + loopVariable + " in range(" + startValue + ", " + endValue;

                if (step != "+1")
                    line = line + ", " + step;

                line = line + "):";
            }
            else
            {
                int colonIndex = _g1975.Copyright_LorriVik_g2021(line, ":", 0, true);
                int declarationStart = openParen + 1;
                // For-each split: text between "(" and ":" is the declaration, after ":" the
                // collection; the final ")" is trimmed.
                string declaration = line.Substring(declarationStart, colonIndex - declarationStart).Trim();
                string collection = line.Substring(colonIndex + 1).TrimStart();
                collection = collection.Remove(collection.Length - 1, 1).TrimEnd();
                string itemName;

                if (_g2855._g2860(declaration, false, out string _, out string itemSuffix,
                        out List<string> itemNames, out bool _, out List<string> _,
                        out string itemTypeArguments, out bool _, out List<string> _, out bool _,
                        out string itemType, out bool typeIsInferred))
                    itemName = itemNames[0];
                else return;

                // For "var" loops the element type is inferred from the collection: the key type
                // for keySet(), value type for values(), a Map.Entry for entrySet(), the element
                // type for Iterable, else the type of "iterable[0]".
                if (typeIsInferred)
                {
                    string header = line.Substring(colonIndex + 1).Trim();
                    string iterable = header.Substring(0, header.Length - 1);

                    if (_g1942._g1948(iterable, ".keySet()"))
                    {
                        if (_g2389._g2090(iterable.Substring(0, iterable.Length - ".keySet()".Length), out string _,
                                out string keySetMapArguments, out string _, false, false))
                        {
                            itemType = _g1332._g1338(keySetMapArguments, 0);
                        }
                    }
                    else if (_g1942._g1948(iterable, ".values()"))
                    {
                        if (_g2389._g2090(iterable.Substring(0, iterable.Length - ".values()".Length), out string _,
                                out string valuesMapArguments, out string _, false, false))
                        {
                            itemType = _g1332._g1338(valuesMapArguments, 1);
                        }
                    }
                    else if (_g1942._g1948(iterable, ".entrySet()"))
                    {
                        if (_g2389._g2090(iterable.Substring(0, iterable.Length - ".entrySet()".Length), out string _,
                                out string entryMapArguments, out string _, false, false))
                        {
                            itemType = "java.util.Map.Entry";
                            itemTypeArguments = entryMapArguments;
                        }
                    }
                    else
                    {
                        if (_g2389._g2090(iterable, out string iterableType, out string iterableTypeArguments,
                                out string _, false, false))
                        {
                            if (iterableTypeArguments.Length > 0 &&
                                (iterableType == "Iterable" || iterableType == "java.lang.Iterable"))
                            {
                                Copyright_LorriVik_g2146._g2187(
                                    _g1332._g1347(iterableTypeArguments), out string elementType,
                                    out string elementTypeArguments, out string elementSuffix);

                                itemType = elementType;
                                itemTypeArguments = elementTypeArguments;
                                itemSuffix = elementSuffix;
                            }
                            else if (_g2389._g2090(iterable + "[0]", out string indexedType,
                                         out string indexedTypeArguments, out string indexedSuffix, false, false))
                            {
                                itemType = indexedType;
                                itemTypeArguments = indexedTypeArguments;
                                itemSuffix = indexedSuffix;
                            }
                        }
                    }
                }

                Copyright_LorriVik_g3071._g2919._g3073(itemName, state.BlockStack.Count + 1, false,
                    itemTypeArguments, itemSuffix, itemType);

                line = _g1975._g1993(line) + "for " + itemName + " in " + collection + ":";
            }
        }

        /// <summary>
        /// Converts a Java import. Drops imports that need no Python form or were already handled;
        /// static imports are commented out with a warning.
        /// </summary>
        public static void ConvertImport(ref string line, Dictionary<string, string> importedTypes,
            Dictionary<string, string> importedMembers, _g678 importHelper, out bool dropLine)
        {
            dropLine = false;
            if (_g1975.Copyright_LorriVik_g2021(line, Copyright_LorriVik_g436._g498,
                    0, true) > -1)
            {
                if (importHelper._g687(line))
                {
                    dropLine = true;
                    return;
                }

                if (Options._g1477._g1499(line))
                {
                    dropLine = true;
                    return;
                }

                if (Copyright_LorriVik_g661._g670(
                        Copyright_LorriVik_g1361._g1368(line.TrimEnd(';', '.', '*'), -1),
                        out string staticModule) &&
                    staticModule.Length > 0 && !Copyright_LorriVik_g661._g675(staticModule))
                {
                    Copyright_LorriVik_g661.Copyright_LorriVik_g671(staticModule);
                }

                _g1623._g1645(_g329.JavaImportStaticCouldNotBeConverted_JavaToPython);
                line = Copyright_LorriVik_g2146._g2190(line);
                return;
            }

            // "import a.b.*" becomes "from a.b import *" unless the package is already handled.
            if (line.Contains(".*"))
            {
                line = _g1975.Copyright_LorriVik_g2016(line, ".*", "", false, false, true);
                string packageName = Copyright_LorriVik_g1361._g1368(line.TrimEnd(';'), -1);
                if (Copyright_LorriVik_g661._g675(packageName))
                {
                    dropLine = true;
                    return;
                }

                Copyright_LorriVik_g661.Copyright_LorriVik_g671(packageName,
                    out bool _);

                line = "from " + packageName + " import *";
            }
            else if (line.IndexOf('.') > -1)
            {
                _g1423._g1469(line, importedTypes, importedMembers, out bool alreadyHandled);

                if (alreadyHandled)
                {
                    dropLine = true;
                    return;
                }

                string qualifiedName = Copyright_LorriVik_g1361._g1368(line.TrimEnd(';', ' '), -1);

                int lastDot = qualifiedName.LastIndexOf('.');

                if (Copyright_LorriVik_g3071._g2919._g1557(qualifiedName) && lastDot > -1)
                {
                    string moduleName = qualifiedName.Substring(0, lastDot);
                    line = _g1975._g1993(line) + "import " + moduleName + ";";
                }
                else
                {
                    if (_g2389._g2554(Copyright_LorriVik_g1361._g1367(line.TrimEnd(';', ' '), -1),
                            qualifiedName))
                    {
                        dropLine = true;
                        return;
                    }

                    string[] parts = qualifiedName.Split('.');
                    string modulePath = "";
                    string importedName = "";

                    // Leading lowercase parts form the module path, and the rest, from the first
                    // capitalised part, is the imported name; e.g. "java.util.Map.Entry" gives
                    // "from java.util import Map.Entry".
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
                            // An empty segment (as from ".." ) cannot be mapped, so the import is
                            // commented out.
                            line = Copyright_LorriVik_g2146._g2190(line);
                            return;
                        }
                    }

                    // An import with no lowercase prefix keeps its Java form.
                    if (modulePath.Length > 0)
                    {
                        line = "from " + modulePath + " import " + importedName;
                    }
                }
            }

            // Final check so a rewritten line that matches an excluded import is also dropped.
            if (Options._g1477._g1499(line))
            {
                dropLine = true;
            }
        }

        /// <summary>
        /// Handles braces and block keywords. Opening braces are consumed; closing braces pop
        /// blocks and close classes, methods and enums; else, try, finally and do headers push
        /// their blocks.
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

            // Inside an enum only lone braces count as block lines, so enum constant lines reach
            // the enum converter.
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
                _g2855._g2859(line, out isBlockKeyword, ref isTry, ref isFinally, ref isElse, ref isDo, ref isBreak,
                    ref isOpenBrace, ref isCloseBrace);
            }

            if (isBlockKeyword)
            {
                if (isOpenBrace)
                {
                    Copyright_LorriVik_g2796 currentBlock;
                    if (state.BlockStack.Count > 0)
                        currentBlock = state.BlockStack.Peek();
                    else
                        currentBlock = new Copyright_LorriVik_g2796(_g2795.UnknownBlock);
                    // A brace with no waiting header is a bare block. Blocks that can be flattened
                    // are merged into the surrounding code and the line is reread, hence the index
                    // step back; otherwise an unknown block is pushed to match its closing brace.
                    if (state.BlockStack.Count == 0 || currentBlock._g2798 != _g338.None)
                    {
                        if (_g1423._g1443(lines, index, state.InMethod || state.InInterface || state.InEnum))
                        {
                            if (_g2918._g2919._g2935)
                                _g1393._g1414(lines, index);
                            else
                            {
                                List<string> removedLines = new List<string>();
                                _g1393._g1413(lines, index, removedLines);
                            }

                            index = index - 1;
                            skipLine = true;
                            return;
                        }
                        else
                            state.BlockStack.Push(new Copyright_LorriVik_g2796(_g2795.UnknownBlock,
                                _g338.WaitingForClosingBrace));
                    }
                    else
                        currentBlock.Copyright_LorriVik_g2801();

                    skipLine = true;
                    return;
                }
                else if (isCloseBrace)
                {
                    if (state.BlockStack.Count > 0)
                    {
                        // Closing a switch also drops its switch record so the stacks stay in
                        // step.
                        if (state.BlockStack.Peek()._g2797 == _g2795.SwitchBlock && state.SwitchStack.Count > 0)
                        {
                            state.SwitchStack.Pop();
                        }

                        _g2803._g2808(state, true, out bool closedClass, out bool closedMethod, out bool closedInterface,
                            out bool closedEnum);
                        if (closedMethod)
                            EndMethod(state, line, lines, ref lineIndex, output);
                        if (closedClass)
                        {
                            _g168._g170();
                            if (_g1942.Copyright_LorriVik_g1951(_g2918._g2919._g1839(),
                                    _g650._g653) == -1)
                                _g650._g655();
                        }

                        if (closedClass || closedInterface)
                            _g2918._g2919._g1834();
                        if (!isSubConversion)
                            _g1623._g1638(output);
                        _g2803._g2807(line, output, ref trailingComment, state.InMethod);
                        Copyright_LorriVik_g3071._g2919._g364(state.BlockStack.Count + 1);

                        if (closedEnum)
                        {
                            state.InEnum = false;
                            state.EnumConverter._g2813();
                        }

                        skipLine = true;
                        return;
                    }
                    else
                    {
                        Copyright_LorriVik_g3071._g2919._g364(state.BlockStack.Count + 1);
                        return;
                    }
                }
                else
                {
                    if (isElse)
                    {
                        line = line + ":";

                        _g1509._g1524(lines, index);

                        state.BlockStack.Push(new Copyright_LorriVik_g2796(_g2795.ElseBlock));

                        return;
                    }

                    // A break directly inside a switch is removed, since cases become if-chains; a
                    // break elsewhere is kept.
                    if (isBreak)
                    {
                        if (state.BlockStack.Peek()._g2797 == _g2795.SwitchBlock)
                        {
                            skipLine = true;
                            return;
                        }
                    }
                    else if (isTry)
                    {
                        state.InMethod = true;

                        line = line + ":";

                        _g1509._g1524(lines, index);

                        state.BlockStack.Push(new Copyright_LorriVik_g2796(_g2795.TryBlock));

                        return;
                    }
                    else if (isFinally)
                    {
                        line = line + ":";

                        _g1509._g1524(lines, index);

                        state.BlockStack.Push(new Copyright_LorriVik_g2796(_g2795.FinallyBlock));

                        return;
                    }
                    else if (isDo)
                    {
                        // A do loop becomes "condition = True" before "while condition:"; the
                        // condition is assigned at the closing "while (...);" line.
                        state.InMethod = true;

                        _g339._g372(lines, index);

                        string indent = _g1975._g1993(line);

                        output.Append("\r\n" + indent + "condition = True");
                        line = indent + "while condition:";

                        state.BlockStack.Push(new Copyright_LorriVik_g2796(_g2795.DoWhileBlock));
                    }
                }
            }
        }

        /// <summary>
        /// Records the typed parameters of lambdas so their types are known to later rewrites;
        /// untyped parameters are skipped.
        /// </summary>
        private static void RegisterLambdaParameters(string line, ConversionState state)
        {
            int arrowIndex = -1;
            while ((arrowIndex = _g1975._g2020(line, "->", arrowIndex + 1, false, true)) > 0)
            {
                if (App._g79) return;

                if (_g1975._g2038(line, arrowIndex - 1) == ')')
                {
                    int closeParen = line.LastIndexOf(')', arrowIndex - 1);
                    int openParen = Copyright_LorriVik_g136._g149(line, closeParen);
                    if (openParen > -1)
                    {
                        string parameterList = Copyright_LorriVik_g136._g142(line, openParen, closeParen);
                        if (parameterList.Length > 0)
                        {
                            foreach (string rawParameter in _g1975._g2019(parameterList, ',', false))
                            {
                                string parameter = rawParameter.Trim();
                                if (parameter.Contains(" "))
                                {
                                    string parameterName = Copyright_LorriVik_g1361._g1367(parameter, -1);

                                    int lastSpace = parameter.LastIndexOf(' ');

                                    Copyright_LorriVik_g2146._g2187(
                                        parameter.Substring(0, lastSpace).TrimEnd(), out string declaredType,
                                        out string typeArguments, out string typeSuffix);
                                    // When the line ends in "->" the lambda body follows on the
                                    // next lines, so the parameter is scoped to the current block;
                                    // otherwise -1 is passed.
                                    bool endsWithArrow = _g1942._g1948(line, "->");
                                    Copyright_LorriVik_g3071._g2919._g3073(parameterName,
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
        /// Converts a catch header: multi-catch becomes "except (A, B):", a typed parameter becomes
        /// "except T as e:", a header without parentheses becomes "except:".
        /// </summary>
        private static void ConvertCatch(ref string line, ConversionState state, List<string> lines, int lineIndex)
        {
            int openParen = line.IndexOf('(');
            if (openParen > -1)
            {
                string catchParameter = Copyright_LorriVik_g136._g142(line, openParen);
                if (catchParameter.IndexOf('|') > -1)
                {
                    string[] alternatives = _g1975._g2019(catchParameter, '|', false);

                    line = _g1975._g1993(line) + "except (";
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
                    if (_g1942.Copyright_LorriVik_g1946(catchParameter,
                            Copyright_LorriVik_g436._g460 + " "))
                    {
                        // A final modifier is removed from the catch parameter and reported.
                        catchParameter = catchParameter.Substring(
                            Copyright_LorriVik_g436.Copyright_LorriVik_g461.Length + 1);
                        line = _g1975.Copyright_LorriVik_g2016(line, "(final ", "(", false, false, true);
                        _g1623._g1645(_g329.FinalCatchParameter_JavaSource);
                    }

                    if (catchParameter.Contains(" "))
                    {
                        string exceptionName = Copyright_LorriVik_g1361._g1367(catchParameter, -1);

                        int lastSpace = catchParameter.LastIndexOf(' ');
                        Copyright_LorriVik_g2146._g2187(
                            catchParameter.Substring(0, lastSpace).TrimEnd(), out string exceptionType,
                            out string typeArguments, out string typeSuffix);

                        // The exception variable is registered only when it is used in the
                        // following lines.
                        if (_g385._g392(lines, exceptionName, lineIndex + 1, false, false, out int _, "", false))
                        {
                            Copyright_LorriVik_g3071._g2919._g3073(exceptionName,
                                state.BlockStack.Count, false, typeArguments, typeSuffix, exceptionType);
                        }

                        line = _g1975._g1993(line) + "except " + exceptionType + " as " + exceptionName + ":";
                    }
                    else
                        line = _g1975._g1993(line) + "except " + catchParameter + ":";
                }
            }
            else
                line = _g1975._g1993(line) + "except:";

            _g1509._g1524(lines, lineIndex);
            state.BlockStack.Push(new Copyright_LorriVik_g2796(_g2795.CatchBlock));
        }

        /// <summary>
        /// An abstract method becomes a def with a "pass" body. The brace, pass and closing brace
        /// are inserted in reverse at the same index, so they end up in order after the header.
        /// </summary>
        private static void ConvertAbstractMethodHeader(ref string line, ConversionState state, List<string> lines,
            int lineIndex, ref string trailingComment)
        {
            _g2918._g2919._g1873(_g1975.Copyright_LorriVik_g2011(lines, lineIndex));

            line = _g1975._g2017(line, "abstract ", "", false, true);
            _g2937._g2943(ref line, _g2918._g2919._g1839(), false, out bool _, out string methodName,
                out Copyright_LorriVik_g316 _, false, out int _, out bool _);

            line = _g1975._g2017(line, Copyright_LorriVik_g436._g460 + " ", "", false, true);

            state.InMethod = true;

            line = line.TrimEnd(';');
            line = _g1975._g1993(line) + "def " + line.TrimStart();

            lines.Insert(lineIndex + 1, _g1975._g1993(line) + "}");
            lines.Insert(lineIndex + 1, _g1975._g1993(line) + _g2730._g2738 + "pass");
            lines.Insert(lineIndex + 1, _g1975._g1993(line) + "{");

            _g2918._g2919.Copyright_LorriVik_g1861();

            int parametersStart = line.IndexOf('(');
            if (parametersStart > -1)
            {
                if (_g1975.Copyright_LorriVik_g2036(line, parametersStart + 1) == ')')
                {
                    line = line.Insert(parametersStart + 1, "self");
                }
                else
                    line = line.Insert(parametersStart + 1, "self, ");
            }

            line = line + ":";

            if (Copyright_LorriVik_g3071._g2919.Copyright_LorriVik_g2106(
                    out string newMethodName))
            {
                line = _g1975._g2017(line, methodName + "(", newMethodName + "(", false, true);
            }

            state.BlockStack.Push(new Copyright_LorriVik_g2796(_g2795.MethodBlock));
        }

        /// <summary>
        /// Converts a class header, registers the class and its base types, and may insert a
        /// synthetic constructor or initializer method after the opening brace. Bases come back
        /// through baseClassList; without bases the colon is appended here unless "(object)" is
        /// required.
        /// </summary>
        private static void ConvertClassHeader(ref string line, ConversionState state, List<string> lines,
            int lineIndex, ref string baseClassList)
        {
            _g168._g170();

            _g1332._g1357(lines[lineIndex], out List<string> typeParameters,
                out Dictionary<string, List<string>> typeParameterBounds);

            var interfaces = new List<string>();
            string className = _g1423._g1444(line);

            _g2937._g2949(ref line, interfaces, out string baseClass, out bool _, out bool isAbstractClass,
                out bool isStaticClass);

            line = _g1509._g1525(line);

            state.BlockStack.Push(new Copyright_LorriVik_g2796(_g2795.ClassBlock));

            bool isTopLevel = _g2918._g2919.Copyright_LorriVik_g1831 == 0;

            HashSet<_g320> baseTypes = new HashSet<_g320>();

            // Anonymous classes take their base types from the implemented interfaces; named
            // classes are looked up by qualified name.
            if (className.Contains(_g650._g653))
            {
                if (interfaces.Count > 0)
                {
                    foreach (string implemented in interfaces)
                    {
                        Copyright_LorriVik_g2146.Copyright_LorriVik_g2186(implemented,
                            out string interfaceName, out string interfaceTypeArguments);

                        baseTypes.Add(new _g320(Copyright_LorriVik_g2146._g2197(interfaceName),
                            interfaceName, interfaceName, interfaceTypeArguments));
                    }
                }
            }
            else
            {
                string packageName = _g2918._g2919._g1848;

                string qualifiedName = packageName.Length == 0 ? className : packageName + "." + className;

                int typeParameterCount = typeParameters == null ? 0 : typeParameters.Count;

                Copyright_LorriVik_g3071._g2919._g2080(qualifiedName, typeParameterCount, baseTypes);
            }

            Copyright_LorriVik_g2146.Copyright_LorriVik_g2186(baseClass,
                out string baseClassName, out string baseClassTypeArguments);

            _g2918._g2919._g2927(className, typeParameters, typeParameterBounds, _g184.ClassType, isAbstractClass,
                isStaticClass, className.Contains(_g650._g653), baseTypes);

            _g2918._g2919._g1862(baseClassName, baseClassTypeArguments);
            _g2918._g2919._g1875(baseClassName,
                _g1332.Copyright_LorriVik_g1341(baseClassTypeArguments));
            _g2918._g2919.Copyright_LorriVik_g1871(interfaces);

            bool addsOuterInstance;
            // Non-static nested classes get an outer-instance reference; they therefore get no
            // synthetic default constructor below.
            if (!isTopLevel && !isStaticClass)
            {
                _g1393._g1402(line, className, lines, lineIndex, baseClass);
                addsOuterInstance = true;
            }
            else
            {
                addsOuterInstance = false;
            }

            if (_g2863._g2869)
            {
                int openBraceIndex =
                    Copyright_LorriVik_g2146.Copyright_LorriVik_g2206(lines,
                        lineIndex + 1);

                if (openBraceIndex > -1 && _g1975._g1998(lines[openBraceIndex], 0, '{', true))
                {
                    string memberIndent = _g1975._g1993(line) + _g2730._g2738;

                    if (_g2918._g2919._g1835 > 0 && memberIndent.Length > _g2730._g2738.Length)
                        memberIndent = memberIndent.Substring(_g2730._g2738.Length);
                    _g3023 classInfo = Copyright_LorriVik_g3071._g2919
                        .Copyright_LorriVik_g2071;
                    // Classes with no constructor of their own get a public no-argument one to
                    // hold field initialisers; classes with several constructors get a shared
                    // initializer method instead.
                    if (!addsOuterInstance && (classInfo == null || !classInfo._g1913))
                    {
                        openBraceIndex = openBraceIndex + 1;
                        lines.Insert(openBraceIndex, "");
                        openBraceIndex = openBraceIndex + 1;
                        lines.Insert(openBraceIndex, memberIndent + "public " + _g2918._g2919._g1839() + "()");

                        openBraceIndex = openBraceIndex + 1;
                        lines.Insert(openBraceIndex, memberIndent + "{");
                        _g2863.Copyright_LorriVik_g2866(lines, ref openBraceIndex, memberIndent);

                        openBraceIndex = openBraceIndex + 1;
                        lines.Insert(openBraceIndex, memberIndent + "}");
                    }
                    else if (classInfo != null && classInfo._g3024 > 1)
                    {
                        openBraceIndex = openBraceIndex + 1;
                        lines.Insert(openBraceIndex, "");
                        openBraceIndex = openBraceIndex + 1;

                        lines.Insert(openBraceIndex, memberIndent + "public void " + _g2730._g2739 + "()");
                        openBraceIndex = openBraceIndex + 1;

                        lines.Insert(openBraceIndex, memberIndent + "{");
                        _g2863.Copyright_LorriVik_g2866(lines, ref openBraceIndex, memberIndent);

                        openBraceIndex = openBraceIndex + 1;
                        lines.Insert(openBraceIndex, memberIndent + "}");
                    }
                }
            }

            string bases;
            if (baseClass.Length > 0)
                bases = _g1509._g1525(baseClass);
            else
                bases = "";

            if (interfaces.Count > 0)
            {
                string interfaceList = "";
                foreach (string implemented in interfaces)
                {
                    string interfaceName = _g1509._g1525(implemented);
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
            else if (Options._g1534.Copyright_LorriVik_g1536)
            {
                baseClassList = "(object)";
            }
            else
            {
                line = line + ":";
            }

            _g1509._g1524(lines, lineIndex);
        }

        /// <summary>
        /// Converts an interface header into a Python class with its extended interfaces as bases.
        /// extends inside angle brackets is ignored, being part of a type bound.
        /// </summary>
        private static void ConvertInterfaceHeader(ref string line, ConversionState state, List<string> lines,
            int lineIndex, ref string baseClassList)
        {
            string interfaceName = _g1423.Copyright_LorriVik_g1446(line);
            line = _g1975._g2017(line, "interface", "class", false, true);

            _g1332._g1357(lines[lineIndex], out List<string> typeParameters,
                out Dictionary<string, List<string>> typeParameterBounds);

            _g2918._g2919._g2927(interfaceName, typeParameters, typeParameterBounds, _g184.InterfaceType, true, false,
                false, new HashSet<_g320>());

            state.InInterface = true;

            _g2937.Copyright_LorriVik_g2941(ref line);

            line = _g1975._g2017(line, Copyright_LorriVik_g436._g460 + " ", "", false, true);

            line = _g1975._g2017(line, Copyright_LorriVik_g436._g498 + " ", "", false, true);

            string bases = "";
            int extendsIndex =
                _g1975.Copyright_LorriVik_g2021(line, Copyright_LorriVik_g436._g457,
                    0, true);
            if (extendsIndex > -1)
            {
                if (!Copyright_LorriVik_g136._g155(line, extendsIndex, _g134.Angle))
                {
                    string extendedList = line
                        .Substring(extendsIndex + Copyright_LorriVik_g436._g457.Length).Trim();

                    line = line.Substring(0, extendsIndex).TrimEnd();
                    line = _g1509._g1525(line);

                    string[] extended = _g1975._g2019(extendedList, ',', false);

                    for (int extendedIndex = 0; extendedIndex < extended.Length; extendedIndex++)
                    {
                        if (bases.Length > 0)
                            bases += ", ";

                        string baseInterface = extended[extendedIndex].Trim();
                        bases += _g1509._g1525(baseInterface);
                    }
                }
            }
            else
            {
                line = _g1509._g1525(line);
            }

            state.BlockStack.Push(new Copyright_LorriVik_g2796(_g2795.InterfaceBlock));

            if (bases.Length > 0)
            {
                baseClassList = "(" + bases + ")";
            }
            else if (Options._g1534.Copyright_LorriVik_g1536)
            {
                baseClassList = "(object)";
            }
            else
            {
                line = line + ":";
            }

            _g1509._g1524(lines, lineIndex);
        }

        /// <summary>
        /// Rewrites an interface member: method headers get a modifier and lose default, fields
        /// become static and non-final, and a bodiless member becomes a def with a "pass" body.
        /// </summary>
        private static void ConvertInterfaceMember(ref string line, ConversionState state, List<string> lines,
            int lineIndex, out bool convertedToMethodStub)
        {
            convertedToMethodStub = false;
            Copyright_LorriVik_g1421 memberKind =
                _g1423._g1435(line, _g385._g390(line, lines, lineIndex), "");
            if (memberKind == Copyright_LorriVik_g1421.MethodHeader)
            {
                if (_g1423._g1447(line).Length == 0)
                {
                    line = _g1975._g1993(line) +
                           Copyright_LorriVik_g436.Copyright_LorriVik_g491 + " " +
                           line.TrimStart();
                }

                if (_g1423._g1432(line, lines, lineIndex))
                {
                    line = _g1975._g2017(line, Copyright_LorriVik_g436._g449 + " ", "", false, true);
                }
            }
            else if (memberKind == Copyright_LorriVik_g1421.FieldDeclaration)
            {
                line = _g1975._g2017(line, "final ", "", false, true);

                if (_g1975.Copyright_LorriVik_g2021(line, "static", 0, true) == -1)
                {
                    int publicIndex = _g1975.Copyright_LorriVik_g2021(line, "public", 0, true);
                    if (publicIndex > -1)
                    {
                        line = _g1975._g2015(line, publicIndex, "public".Length, "public static");
                    }
                    else
                    {
                        line = _g1975._g1993(line) + "static " + line.TrimStart();
                    }
                }
            }
            else if (memberKind == Copyright_LorriVik_g1421.Other)
            {
                convertedToMethodStub = true;

                if (line.Contains(Copyright_LorriVik_g436.Copyright_LorriVik_g491))
                {
                    line = _g1975._g2017(line,
                        Copyright_LorriVik_g436.Copyright_LorriVik_g491 + " ", "",
                        false, true);
                }

                if (line.Contains(Copyright_LorriVik_g436._g437))
                    line = _g1975._g2017(line, Copyright_LorriVik_g436._g437 + " ", "", false, true);

                _g2918._g2919._g1873(_g1975.Copyright_LorriVik_g2011(lines, lineIndex));
                _g2937._g2943(ref line, "", true, out bool _, out string methodName,
                    out Copyright_LorriVik_g316 _, false, out int _, out bool _);
                state.InMethod = true;

                line = line.TrimEnd(';');
                line = _g1975._g1993(line) + "def " + line.TrimStart();

                lines.Insert(lineIndex + 1, _g1975._g1993(line) + "}");
                lines.Insert(lineIndex + 1, _g1975._g1993(line) + _g2730._g2738 + "pass");
                lines.Insert(lineIndex + 1, _g1975._g1993(line) + "{");

                _g2918._g2919.Copyright_LorriVik_g1861();

                int parametersStart = line.IndexOf('(');
                if (parametersStart > -1)
                {
                    if (_g1975.Copyright_LorriVik_g2036(line, parametersStart + 1) == ')')
                    {
                        line = line.Insert(parametersStart + 1, "self");
                    }
                    else
                    {
                        line = line.Insert(parametersStart + 1, "self, ");
                    }
                }

                line = line + ":";

                if (Copyright_LorriVik_g3071._g2919.Copyright_LorriVik_g2106(
                        out string newMethodName))
                {
                    line = _g1975._g2017(line, methodName + "(", newMethodName + "(", false, true);
                }

                state.BlockStack.Push(new Copyright_LorriVik_g2796(_g2795.MethodBlock));
            }
        }

        /// <summary>
        /// Handles try-with-resources. With catch or finally, the block is indented and wrapped in
        /// a new try/brace pair, and the index steps back so the new try line is read next.
        /// Otherwise the resources become a "with" statement.
        /// </summary>
        private static void ConvertTryWithResources(ref string line, List<string> lines, ref int index,
            ConversionState state, out bool rewrittenAsTry)
        {
            rewrittenAsTry = false;

            _g1509._g1524(lines, index);

            if (_g385._g390(line, lines, index, out int _))
            {
                _g1423._g1460(lines, index, out int _, out int blockEnd, out int _, out bool hasCatch,
                    out bool hasFinally);
                rewrittenAsTry = hasCatch || hasFinally;

                if (rewrittenAsTry)
                {
                    // Every non-empty line of the original block, closing brace included, is
                    // shifted one level to sit inside the new try.
                    for (int blockLine = index; blockLine <= blockEnd; blockLine++)
                    {
                        if (lines[blockLine].Length > 0)
                        {
                            lines[blockLine] = _g2730._g2738 + lines[blockLine];
                        }
                    }

                    string indent = _g1975._g1993(line);
                    lines.Insert(blockEnd + 1, indent + "}");

                    lines.Insert(index, indent + "{");
                    lines.Insert(index, indent + "try");

                    index = index - 1;

                    return;
                }
                else
                {
                    state.BlockStack.Push(
                        new Copyright_LorriVik_g2796(_g2795.TryWithResourceManagementBlock));

                    int openParen = line.IndexOf('(');
                    string[] resources =
                        _g1975._g2019(Copyright_LorriVik_g136._g142(line, openParen), ';', false);

                    string withItems = "";

                    for (int resourceIndex = 0; resourceIndex < resources.Length; resourceIndex++)
                    {
                        if (resourceIndex > 0)
                            withItems += ", ";

                        string resource = resources[resourceIndex].Trim();
                        string resourceIdentifier = Copyright_LorriVik_g1361
                            .Copyright_LorriVik_g1371(resource, 0);
                        if (resource == resourceIdentifier)
                        {
                            withItems += resource;
                        }
                        else
                        {
                            int equalsIndex = resource.IndexOf('=');
                            // "T r = init" becomes "init as r"; an "=" inside parentheses is not
                            // treated as a declaration.
                            if (equalsIndex > -1 &&
                                !Copyright_LorriVik_g136._g155(resource, equalsIndex, _g134.Round))
                            {
                                string variableName =
                                    Copyright_LorriVik_g1361._g1368(resource, equalsIndex - 1);
                                string initializer = resource.Substring(equalsIndex + 1).TrimStart();
                                withItems = withItems + initializer + " as " + variableName;
                            }
                            else
                            {
                                withItems += resource;
                            }
                        }
                    }

                    line = _g1975._g1993(line) + "with " + withItems + ":";

                    _g2937._g2952(ref line);
                }
            }
        }

        /// <summary>
        /// Converts "default:" in a switch-turned-if-chain. When a break follows at once, the
        /// default is dropped. Otherwise it becomes an else, or, when some cases are not chained,
        /// an if that negates those cases, joined with "and"; e.g. "x == 1" and "x == 2" give "if x
        /// != 1 and x != 2:".
        /// </summary>
        private static void ConvertDefaultCase(ref string line, List<string> lines, int lineIndex,
            StringBuilder output, Stack<_g1502> switchStack, out bool skipLine)
        {
            skipLine = false;

            int nextIndex =
                Copyright_LorriVik_g2146.Copyright_LorriVik_g2206(lines,
                    lineIndex + 1);
            if (nextIndex > -1 && lines[nextIndex].Trim() == "break;")
            {
                skipLine = true;
                return;
            }

            if (switchStack.Count > 0)
            {
                _g1502 currentSwitch = switchStack.Peek();
                if (currentSwitch._g1504)
                {
                    if (currentSwitch._g1507.Count > 0)
                    {
                        string condition = "";
                        for (int i = 0; i < currentSwitch.Copyright_LorriVik_g1506.Count; i++)
                        {
                            string caseCondition = currentSwitch.Copyright_LorriVik_g1506[i];
                            if (!currentSwitch._g1507.Contains(caseCondition))
                            {
                                if (condition.Length > 0)
                                    condition = condition + " and ";
                                condition = condition + caseCondition.Replace("==", "!=");
                            }
                        }

                        output.Append("\r\n");
                        // With every case already in the chain, the negated condition is empty, so
                        // the default always runs.
                        if (condition.Length == 0)
                            line = currentSwitch._g1505 + "if True:";
                        else
                        {
                            line = currentSwitch._g1505 + "if " + condition + ":";
                        }
                    }
                    else
                    {
                        line = currentSwitch._g1505 + "else:";
                    }
                }
                else
                {
                    // Without a chained if, the default body is always run under a synthetic "if
                    // True:".
                    output.Append("\r\n" + currentSwitch._g1505 + "if True:");
                    skipLine = true;
                    return;
                }
            }
        }
    }
}
