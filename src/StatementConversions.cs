/*
 * Rewrites Java source text into Python-shaped text, mostly one line at a time through ref
 * parameters. It covers enum lookups, field and local declarations, parameter lists, method and
 * class headers, instanceof tests, generic arguments, casts, constructor calls, new expressions,
 * comments and block lambdas. Each method scans with literal-aware searches from TextUtilities,
 * splices results back with Ordinal.ReplaceRange, and resumes searching just past the last match
 * in the rewritten string. Declarations and parameters are recorded in the shared
 * TargetData.Instance and InstanceFieldTracker, and problems are reported through
 * ConversionErrors. ConvertComments marks dropped lines with the text "ignore", which
 * ConvertBlockLambdas skips, and the declaration converters insert extra lines into the caller's
 * list and advance its index.
 */
using JavaToPythonConverter;
internal static class StatementConversions
{
    /// <summary>
    /// Rewrites valueOf and values() calls, but only on qualifiers that TargetData reports as enum
    /// types; other qualifiers are left as written. Both loops restart one character past the last
    /// hit, on the already-modified line.
    /// </summary>
    public static void ConvertEnumMethods(ref string line)
    {
        int index = -1;
        while ((index = TextUtilities.IndexOfOutsideLiterals(line, ".valueOf(", index + 1, false, true)) > -1)
        {
            var qualifier = Expressions.IdentifierBefore(line, index + 1); //the part of the statement before .valueOf.
            if (qualifier.Length > 0 && TargetData.Instance.IsEnumType(qualifier))
            {
                // The search text ends with '(', so the first '(' at or after the dot is the one
                // that opens valueOf's argument.
                var openIndex = line.IndexOf('(', index); //get the valueOf argument
                var closeIndex = Brackets.FindClosing(line, openIndex);
                if (closeIndex > -1)
                {
                    // The replaced range starts at the dot and runs through the closing
                    // parenthesis, so the enum name in front is kept.
                    var argument = Brackets.TextBetween(line, openIndex, closeIndex);
                    line = Ordinal.ReplaceRange(line, index, 1 + closeIndex - index, "[" + argument + "]"); //enum_name.valueOf(argument) > enum_name[argument]
                }
            }
        }

        var valuesIndex = -1;
        while ((valuesIndex = TextUtilities.IndexOfOutsideLiterals(line, ".values()", valuesIndex + 1, false, true)) > -1)
        {
            var enumName = Expressions.IdentifierBefore(line, valuesIndex + 1);
            if (enumName.Length > 0 && TargetData.Instance.IsEnumType(enumName))
            {
                // start is the enum name's last occurrence before the dot, which is where the
                // replaced text begins.
                var start = Ordinal.LastIndexOf(line, enumName, valuesIndex);
                var end = valuesIndex + ".values()".Length;

                // values().length is wrapped in len() first; the list comprehension replacement
                // below then runs inside that call.
                if (end < line.Length && TextUtilities.MatchesAt(line, end, ".length", false, false, true))
                {
                    var lengthEnd = end + ".length".Length;
                    var expression = line.Substring(start, end - start);

                    line = Ordinal.ReplaceRange(line, start, lengthEnd - start, "len(" + expression + ")");
                    // Both positions move right by the four characters of "len(", so they still
                    // point at the dot and at the enum name in the rewritten line.
                    valuesIndex += "len(".Length;
                    start += "len(".Length;
                }

                // The first ')' after the dot closes values(). Traced: Color.values().length
                // becomes len(Color.values()) and then len([e.name for e in Color]); a bare
                // Color.values() becomes [e.name for e in Color].
                var closeIndex = line.IndexOf(')', valuesIndex);
                line = Ordinal.ReplaceRange(line, start, 1 + closeIndex - start, "[e.name for e in " + enumName + "]");
            }
        }
    }

    /// <summary>
    /// Converts one class-level variable declaration, handling only its first declarator; any
    /// further declarators are split onto new lines after this one and lineIndex is advanced past
    /// them. Static fields are rewritten to a plain assignment. Instance fields seen in the
    /// FieldInitializers scope are handed to InstanceFieldTracker as this.name assignments. In the
    /// Members scope the field is registered in TargetData. declarationFlag comes straight from the
    /// parser.
    /// </summary>
    public static void ConvertFieldDeclaration(ref string line, string className, MemberSearchScope context, bool renameVariables, System.Collections.Generic.List<string> lines, ref int lineIndex, JavaToPythonPasses.ConversionState state, out bool declarationFlag, out bool isInstanceMember, out string typeHint)
    {
        typeHint = ""; //type hint
        var isStatic = TextUtilities.IndexOfWord(line, JavaKeywords.STATIC_KEYWORD, 0, true) > -1; //static
        isInstanceMember = !isStatic;
        var isFinal = TextUtilities.IndexOfWord(line, JavaKeywords.FINAL_KEYWORD, 0, true) > -1; //final

        // A static final field counts as a constant only when the line also has an '='.
        bool isConstant = isStatic && isFinal && line.IndexOf('=') > -1;
        if (isStatic && isFinal)
        {
            // Swaps "final static" into "static final"; nothing changes when the modifiers are
            // already in that order.
            line = TextUtilities.ReplaceWord(line, JavaKeywords.FINAL_KEYWORD + " " + JavaKeywords.STATIC_KEYWORD, JavaKeywords.STATIC_KEYWORD + " " + JavaKeywords.FINAL_KEYWORD, false, true);
        }

        string modifiers, arraySuffix;
        System.Collections.Generic.List<string> names;
        bool hasInitializers;
        System.Collections.Generic.List<string> initializers;
        string typeArguments;
        System.Collections.Generic.List<string> variableArraySuffixes;
        bool hasVariableArraySuffix;
        string typeName;
        bool unusedFlag;

        if (VariableDeclarations.ParseVariableDeclaration(line, true, out modifiers, out arraySuffix, out names, out hasInitializers, out initializers, out typeArguments, out declarationFlag, out variableArraySuffixes, out hasVariableArraySuffix, out typeName, out unusedFlag))
        {
            // The keyword must be followed by a space to count, and protected is looked for only
            // when private is absent.
            bool isPrivate = TextUtilities.IndexOfWord(line, JavaKeywords.PRIVATE_KEYWORD + " ", 0, true) > -1; //private
            bool isProtected = !isPrivate && TextUtilities.IndexOfWord(line, JavaKeywords.PROTECTED_KEYWORD + " ", 0, true) > -1; //protected
            bool isConstantField;
            string effectiveArraySuffix, initialValue;

            // For "int a = 1, b;" the first name stays on this line and a new line is built for
            // each extra name from the shared modifiers and full type, here "int b;". lineIndex
            // moves onto each inserted line, so several insertions stack in source order.
            if (names.Count > 1)
            {
                var fullType = typeName + typeArguments + arraySuffix;
                var parts = TextUtilities.SplitOutsideBrackets(line, ',', false);
                for (int i = 1; i < parts.Length; i++)
                {
                    lineIndex = lineIndex + 1;
                    lines.Insert(lineIndex, TextUtilities.GetIndentation(line) + modifiers + (modifiers.Length > 0 ? " " : "") + fullType + " " + names[i] + initializers[i] + ";");
                }
            }

            isConstantField = isConstant;
            // When the parser reports a per-variable array suffix, the first declarator's suffix
            // replaces the one written after the type.
            if (hasVariableArraySuffix)
            {
                effectiveArraySuffix = variableArraySuffixes[0];
            }
            else
            {
                effectiveArraySuffix = arraySuffix;
            }

            if (Options.PythonTargetOptions.AddTypeHints)
            {
                // Static fields are hinted as ClassVar[...], the typing form for class-level
                // attributes; instance fields get the plain hint.
                if (isStatic)
                {
                    typeHint = ": ClassVar[" + TypeHints.GetTypeHint(typeName, typeArguments, arraySuffix, state, false) + "]";
                }
                else
                {
                    typeHint = ": " + TypeHints.GetTypeHint(typeName, typeArguments, arraySuffix, state, false);
                }
            }
            else
            {
                typeHint = "";
            }

            // The initial value is chosen in this order: the text after '=' in the first
            // initializer, None for arrays, a construction call for types TargetData says need
            // one, and the Java default value for the type. An initializer without '=' gives an
            // empty value.
            if (hasInitializers && initializers[0].Length > 0)
            {
                var equalsIndex = initializers[0].IndexOf('=');
                if (equalsIndex > -1)
                {
                    initialValue = initializers[0].Substring(equalsIndex + 1).TrimStart();
                }
                else
                {
                    initialValue = "";
                }
            }
            else if (effectiveArraySuffix.Length > 0)
            {
                initialValue = "None";
            }
            else if (TargetData.Instance.NeedsConstruction(typeName))
            {
                initialValue = "new " + typeName + "()";
            }
            else
            {
                initialValue = VariableDeclarations.GetDefaultValue(typeName);
            }

            // Static fields become "name = value;" at the original indentation, with type and
            // modifiers dropped; instance fields leave the line itself unchanged here.
            if (isStatic)
            {
                line = TextUtilities.GetIndentation(line) + names[0] + " = " + initialValue + ";";
            }
            else if (context == MemberSearchScope.FieldInitializers)
            {
                // With hints on, the hint is appended after a // marker in the registered
                // statement instead of being placed in the assignment.
                if (typeHint.Length > 0)
                {
                    InstanceFieldTracker.AddInstanceField("this." + names[0] + " = " + initialValue + "; //Dorbevo type hint: " + typeHint);
                }
                else
                {
                    InstanceFieldTracker.AddInstanceField("this." + names[0] + " = " + initialValue + ";");
                }
            }

            // In the Members scope the field is recorded with its visibility, constness and type;
            // a static field is also added as a constant of the current type when one is set, and
            // the method returns there.
            if (context == MemberSearchScope.Members)
            {
                TargetData.Instance.AddField(names[0], isPrivate, isProtected, className, isConstantField, isStatic, typeArguments, effectiveArraySuffix, typeName, renameVariables);

                if (isStatic)
                {
                    var currentClass = TargetData.Instance.CurrentType;
                    if (currentClass != null)
                    {
                        currentClass.AddConstant(names[0], effectiveArraySuffix.Length > 0, CodeOrigin.UserCode, isPrivate);
                        return;
                    }
                }
            }
            else
            {
                string newName;
                EnumeratedTargetCodeAccessLevels scope;

                // Outside the Members scope, only in the Methods scope and only when TargetData
                // holds a new name with a scope other than NonLocal, the field's access level is
                // set and, when renaming is on, the word is replaced in the line.
                if (context == MemberSearchScope.Methods && TargetData.Instance.TryGetMemberNewName(names[0], out newName, out scope) && scope != EnumeratedTargetCodeAccessLevels.NonLocal)
                {
                    TargetData.Instance.SetAccessLevel(names[0], scope);
                    if (renameVariables)
                    {
                        line = TextUtilities.ReplaceWord(line, names[0], newName, false, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rewrites a local variable declaration to "name = value" at its original indentation,
    /// dropping type and modifiers, and records it in TargetData at the current block depth. Extra
    /// declarators are split onto inserted lines as in ConvertFieldDeclaration. Unlike the static
    /// field form, no semicolon is appended.
    /// </summary>
    public static void ConvertLocalDeclaration(ref string line, System.Collections.Generic.List<string> lines, ref int lineIndex, JavaToPythonPasses.ConversionState state, out string typeHint)
    {
        typeHint = "";
        bool isFinal;

        // final survives as isFinal only when there is an initializer that either splits on a
        // top-level comma or is an array initializer; every other final local loses the keyword
        // and gets a note. Example: "final int x = 5;" has the single part "5", so final is
        // removed.
        if (TextUtilities.IndexOfWord(line, JavaKeywords.FINAL_KEYWORD, 0, true) > -1)
        {
            isFinal = true;
            var equalsIndex = TextUtilities.IndexOfOutsideLiterals(line, '=', 0);
            if (equalsIndex > -1)
            {
                // The initializer is everything after the first '=' outside literals, with
                // trailing ';' and spaces trimmed.
                var initializer = line.Substring(equalsIndex + 1).Trim().TrimEnd(new char[] { ';', ' ' });
                if (TextUtilities.SplitOutsideBrackets(initializer, ',', false).Length == 1 && !Expressions.IsArrayInitializer(initializer))
                {
                    isFinal = false;
                }
            }
            else
            {
                isFinal = false;
            }

            if (!isFinal)
            {
                line = TextUtilities.ReplaceWord(line, JavaKeywords.FINAL_KEYWORD + " ", "", false, true);
                ConversionErrors.Add(ConversionNoteType.OriginalVariableMarkedFinal);
            }
        }
        else
        {
            isFinal = false;
        }

        string modifiers, arraySuffix;
        System.Collections.Generic.List<string> names;
        bool hasInitializers;
        System.Collections.Generic.List<string> initializers;
        string typeArguments;
        bool declarationFlag;
        System.Collections.Generic.List<string> variableArraySuffixes;
        bool hasVariableArraySuffix;
        string typeName;
        bool unusedFlag;

        if (VariableDeclarations.ParseVariableDeclaration(line, false, out modifiers, out arraySuffix, out names, out hasInitializers, out initializers, out typeArguments, out declarationFlag, out variableArraySuffixes, out hasVariableArraySuffix, out typeName, out unusedFlag))
        {
            string effectiveArraySuffix;
            bool isClassLiteral;
            if (names.Count > 1)
            {
                var fullType = typeName + typeArguments + arraySuffix;
                var parts = TextUtilities.SplitOutsideBrackets(line, ',', false);
                for (int i = 1; i < parts.Length; i++)
                {
                    lineIndex = lineIndex + 1;
                    lines.Insert(lineIndex, TextUtilities.GetIndentation(line) + modifiers + (modifiers.Length > 0 ? " " : "") + fullType + " " + names[i] + initializers[i] + ";");
                }
            }

            if (hasVariableArraySuffix)
            {
                effectiveArraySuffix = variableArraySuffixes[0];
            }
            else
            {
                effectiveArraySuffix = arraySuffix;
            }

            // A Class<T> local with no array suffix is treated as a class literal, which lets it
            // default to typeof(T).
            isClassLiteral = typeName == "java.lang.Class" && typeArguments.Length > 0 && effectiveArraySuffix.Length == 0;
            line = TextUtilities.GetIndentation(line) + names[0];

            if (Options.PythonTargetOptions.AddTypeHints)
            {
                typeHint = ": " + TypeHints.GetTypeHint(typeName, typeArguments, arraySuffix, state, false);
            }
            else
            {
                typeHint = "";
            }

            // Values in order: the written initializer, which carries its own '=', then None for
            // arrays, typeof(T) for class literals, a construction call, the Java default for
            // non-generic types, and None for any other generic type.
            if (hasInitializers && initializers[0].TrimStart().Length > 0)
            {
                line = line + " " + initializers[0].TrimStart();
            }
            else if (effectiveArraySuffix.Length > 0)
            {
                line = line + " = None";
            }
            else if (isClassLiteral)
            {
                line = line + " = typeof(" + GenericHelper.SingleTypeArgument(typeArguments) + ")";
            }
            else if (TargetData.Instance.NeedsConstruction(typeName))
            {
                line = line + " = new " + typeName + "()";
            }
            else if (typeArguments.Length == 0)
            {
                line = line + " = " + VariableDeclarations.GetDefaultValue(typeName);
            }
            else
            {
                line = line + " = None";
            }

            // The depth comes from state.BlockStack.Count, tying the local to the block being
            // converted.
            TargetData.Instance.AddLocal(names[0], state.BlockStack.Count, isFinal, typeArguments, effectiveArraySuffix, typeName);
        }
    }

    /// <summary>
    /// Deletes the access modifier JavaSyntax finds, together with the space after it; a line
    /// without one is left unchanged.
    /// </summary>
    public static void RemoveAccessModifier(ref string line)
    {
        var accessModifier = JavaSyntax.GetAccessModifier(line);

        if (accessModifier.Length > 0)
        {
            line = TextUtilities.ReplaceWord(line, accessModifier + " ", "", false, true);
        }
    }

    /// <summary>
    /// Turns a Java parameter list into Python parameter text, one top-level comma-separated part
    /// at a time. Each part keeps only its name, prefixed with * for varargs and followed by a type
    /// hint when hints are on. With registerVariables the parameter is added as a local, at
    /// scopeDepth when useScopeDepth is set and otherwise at depth 0, and a recorded new name
    /// replaces it. Example without hints: "int a, String... rest" gives "a, *rest"; an empty list
    /// gives "".
    /// </summary>
    public static string ConvertParameters(string parameterList, bool registerVariables, bool useScopeDepth, int scopeDepth, JavaToPythonPasses.ConversionState state)
    {
        if (parameterList.Length > 0)
        {
            var parts = TextUtilities.SplitOutsideBrackets(parameterList, ',', false);
            var result = "";
            for (int i = 0; i < parts.Length; i++)
            {
                if (i > 0)
                {
                    result = result + ", ";
                }

                var parameter = parts[i].Trim();
                string name, arraySuffix, typeArguments, typeName;
                bool isVarArgs, isFinal;

                if (VariableDeclarations.ParseParameter(ref parameter, out name, out arraySuffix, out typeArguments, out typeName, out isVarArgs, out isFinal))
                {
                    if (isFinal && !App.SuppressParameterNotes)
                    {
                        ConversionErrors.Add(ConversionNoteType.FinalParameter);
                    }

                    // Class<T> parameters lose their type argument, so they are registered and
                    // hinted as plain Class.
                    if (typeArguments.Length > 0 && typeName == "java.lang.Class" && arraySuffix.Length == 0)
                    {
                        typeArguments = "";
                    }

                    if (registerVariables)
                    {
                        var variable = TargetData.Instance.AddLocal(name, useScopeDepth ? scopeDepth : 0, false, typeArguments, arraySuffix, typeName);
                        if (variable != null && variable.NewName.Length > 0)
                        {
                            name = variable.NewName;
                        }
                    }
                }
                else
                {
                    // A part the parser rejects is passed through as written.
                    name = parameter;
                }

                if (isVarArgs)
                {
                    result = result + "*" + name.Trim();
                }
                else
                {
                    result = result + name.Trim();
                }

                if (Options.PythonTargetOptions.AddTypeHints)
                {
                    var hint = ": " + TypeHints.GetTypeHint(typeName, typeArguments, arraySuffix, state, false);
                    result = result + hint;
                }
            }
            return result;
        }
        return "";
    }

    /// <summary>
    /// Rewrites a Java method or constructor header toward the shape of a def line. strictfp,
    /// synchronized, the throws clause, the return type, type parameters and, unless kept, the
    /// access modifier are removed, and parameters go through ConvertParameters.
    /// state.IsConstructor is set here and later steps depend on it: constructors get no return
    /// hint and returnType stays null. parameterCount counts the converted parameters and stays 0
    /// for an empty list.
    /// </summary>
    public static void ConvertMethodHeader(ref string line, string className, bool keepAccessModifier, out bool isSynchronized, out string methodName, out TypeReference returnType, bool registerParameters, JavaToPythonPasses.ConversionState state, out int parameterCount)
    {
        // The name is read from the header as written, before any edits.
        methodName = JavaSyntax.GetMethodName(line);
        returnType = null;
        parameterCount = 0;

        if (TextUtilities.IndexOfWord(line, "strictfp ", 0, true) > -1)
        {
            line = TextUtilities.ReplaceWord(line, "strictfp ", "", false, true);
            ConversionErrors.Add(ConversionNoteType.Strictfp);
        }

        if (TextUtilities.IndexOfWord(line, "synchronized", 0, true) > -1)
        {
            line = TextUtilities.ReplaceWord(line, "synchronized ", "", false, true);
            isSynchronized = true;
        }
        else
        {
            isSynchronized = false;
        }

        // The header is cut at the throws keyword and a note records the dropped clause.
        var throwsIndex = TextUtilities.IndexOfOutsideLiterals(line, JavaKeywords.THROWS_KEYWORD, 0, false, true); //throws
        if (throwsIndex > -1)
        {
            line = line.Substring(0, throwsIndex).TrimEnd();
            ConversionErrors.Add(ConversionNoteType.MethodThrowsClause);
        }

        if (isSynchronized)
        {
            ConversionErrors.Add(ConversionNoteType.SynchronizedMethod);
        }

        string removableText;

        // GetReturnType also reports text to remove; when it stands between spaces it is deleted
        // with the spaces collapsed to one, otherwise as bare text.
        var returnTypeText = JavaSyntax.GetReturnType(line, out removableText);

        if (removableText.Length > 0)
        {
            if (TextUtilities.IndexOfOutsideLiterals(line, " " + removableText + " ", 0, false, true) > -1)
            {
                line = TextUtilities.ReplaceOutsideLiterals(line, " " + removableText + " ", " ", false, false, true);
            }
            else
            {
                line = TextUtilities.ReplaceOutsideLiterals(line, removableText, "", false, false, true);
            }
        }

        // A constructor is a method named like the class whose header has no void.
        state.IsConstructor = className.Length > 0 && className == methodName && TextUtilities.IndexOfWord(line, JavaKeywords.VOID_KEYWORD, 0, true) == -1;

        var openIndex = line.IndexOf('(');
        if (openIndex > -1)
        {
            var closeIndex = Brackets.FindClosing(line, openIndex);
            if (closeIndex > -1)
            {
                // Only the text between the parentheses is replaced, so the parentheses stay;
                // registered parameters go in at depth 0 because useScopeDepth is false.
                var parameters = ConvertParameters(Brackets.TextBetween(line, openIndex, closeIndex), registerParameters, false, -1, state);
                if (parameters.Length > 0)
                {
                    line = Ordinal.ReplaceRange(line, openIndex + 1, closeIndex - openIndex - 1, parameters);
                    // The count is taken from the converted text, so a varargs parameter counts
                    // once.
                    parameterCount = TextUtilities.SplitOutsideBrackets(parameters, ',', false).Length;
                }
            }
        }

        var angleIndex = line.IndexOf('<');
        // A '<' before '(' whose preceding text is only modifiers marks a generic method, as in
        // "public <T> T first(...)"; the type parameter block is moved to sit right before '(' and
        // is removed further down.
        if (angleIndex > -1 && angleIndex < openIndex) //check for generic method.
        {
            var angleCloseIndex = Brackets.FindClosingAngle(line, angleIndex);
            if (angleCloseIndex > -1 && JavaSyntax.ContainsOnlyModifiers(line.Substring(0, angleIndex).Trim()))
            {
                // When a space follows '>' and none precedes '<', that space is dropped first so
                // the move leaves no double gap, and openIndex steps back one to stay on '('.
                if (line[angleCloseIndex + 1] == ' ')
                {
                    if (angleIndex <= 0 || line[angleIndex - 1] != ' ')
                    {
                        line = line.Remove(angleCloseIndex + 1, 1);
                        openIndex--;
                    }
                }

                var typeParameters = line.Substring(angleIndex, 1 + angleCloseIndex - angleIndex);
                // Inserting at openIndex before removing at angleIndex keeps angleIndex valid,
                // because angleIndex lies to the left of the insertion.
                line = line.Insert(openIndex, typeParameters);
                line = line.Remove(angleIndex, typeParameters.Length);

                // After the removal a lone space may sit where the block was, or the neighbours
                // may touch; these steps leave one space, and '(' is then located again.
                if (line[angleIndex] == ' ')
                {
                    line = line.Remove(angleIndex, 1);
                }

                if (angleIndex > 0 && line[angleIndex - 1] != ' ')
                {
                    line = line.Insert(angleIndex, " ");
                }

                TextUtilities.CollapseSpaces(ref line);
                openIndex = line.IndexOf('(');
            }
        }

        if (openIndex > -1)
        {
            var prefix = line.Substring(0, openIndex).Trim();
            bool isConstructor = false;
            var wordCount = TextUtilities.SplitOutsideBrackets(prefix, ' ', false).Length;
            // With no class name, a header with one word before '(', or two words with an access
            // modifier or static before '(', is taken as a constructor written outside a class; it
            // is noted and flagged in state.
            if (className.Length == 0 && wordCount <= 2) //accessor+type.
            {
                if (wordCount == 2)
                {
                    var staticIndex = TextUtilities.IndexOfWord(line, JavaKeywords.STATIC_KEYWORD, 0, true);
                    if (JavaSyntax.StartsWithAccessModifier(line) || (staticIndex > -1 && staticIndex < openIndex))
                    {
                        isConstructor = true;
                    }
                }
                else if (wordCount == 1)
                {
                    isConstructor = true;
                }

                if (isConstructor)
                {
                    ConversionErrors.Add(ConversionNoteType.ConstructorOutsideOfClass);
                    state.IsConstructor = true;
                }
            }
        }

        if (!keepAccessModifier)
        {
            RemoveAccessModifier(ref line);
        }

        // When hints are on, non-constructors get a "-:>" return annotation after any trailing ';'
        // is trimmed, with void mapped to None. For non-void methods returnType is built from the
        // split return type whether or not hints are on.
        if (!state.IsConstructor)
        {
            if (returnTypeText == JavaKeywords.VOID_KEYWORD)
            {
                if (Options.PythonTargetOptions.AddTypeHints)
                {
                    var hint = " -:> None";
                    line = line.TrimEnd().TrimEnd(';') + hint;
                }
            }
            else
            {
                string typeName, typeArguments, arraySuffix;
                Expressions.SplitType(returnTypeText, out typeName, out typeArguments, out arraySuffix);
                returnType = new TypeReference(typeName, typeArguments, arraySuffix);

                if (Options.PythonTargetOptions.AddTypeHints)
                {
                    var hint = " -:> " + TypeHints.GetTypeHint(typeName, typeArguments, arraySuffix, state, false);
                    line = line.TrimEnd().TrimEnd(';') + hint;
                }
            }
        }

        //remove the type portion of the line for methods.
        if (!state.IsConstructor && returnTypeText.Length > 0)
        {
            line = TextUtilities.ReplaceWord(line, returnTypeText + " ", "", false, true);
            TextUtilities.CollapseSpaces(ref line);
        }

        // The type parameters that now follow the name have no place in a def; they live on as
        // the generic type parameters of the method's hints.
        var typeParametersIndex = line.IndexOf('<');
        // Only a complete angle block that comes before the '(' is removed, from '<' through its
        // matching '>'.
        if (typeParametersIndex > -1 && typeParametersIndex < line.IndexOf('(') && Brackets.FindClosingAngle(line, typeParametersIndex) > -1)
        {
            line = line.Remove(typeParametersIndex, Brackets.FindClosingAngle(line, typeParametersIndex) + 1 - typeParametersIndex);
        }
    }

    /// <summary>
    /// Rewrites each instanceof in the line, scanning from the right towards the start so text left
    /// of each rewrite keeps its positions for the next search. A plain test becomes
    /// isinstance(operand, Type). A pattern test such as "o instanceof Foo f" becomes two inserted
    /// statements when the caller passes lines with a valid lineIndex and the line does not start
    /// with while. The first sets a temporary boolean to the test; the second assigns the pattern
    /// variable by a conditional cast, and the test is replaced by the temporary's name.
    /// </summary>
    public static void ConvertInstanceOf(ref string line, System.Text.StringBuilder output, System.Collections.Generic.List<string> lines, int lineIndex, JavaToPythonPasses.ConversionState state)
    {
        int index = line.Length;
        // The loop ends once index reaches 0 or no earlier keyword is found.
        while (index > 0 && (index = TextUtilities.LastIndexOfWord(line, "instanceof", index - 1, true)) > -1)
        {
            if (App.IsCancelled)
            {
                return;
            }

            int afterKeyword = index + "instanceof".Length;
            var typeText = Expressions.GetExpressionAfter(line, afterKeyword, OperatorPrecedence.None);
            // An empty type text skips this keyword, and the search continues to its left.
            if (typeText.Length == 0)
            {
                continue;
            }

            if (App.TrackTypeUsage)
            {
                TypeUsage.Record(typeText.Trim());
            }

            // typeEnd marks the end of the type text, which is also the end of a plain instanceof
            // test.
            var typeIndex = Ordinal.IndexOf(line, typeText, afterKeyword);
            var operand = Expressions.GetExpressionBefore(line, index, OperatorPrecedence.None);
            bool patternHandled = false;
            int typeEnd = typeIndex + typeText.Length;
            if (typeEnd < line.Length)
            {
                // A non-reserved identifier right after the type is read as a pattern variable.
                var patternVariable = Identifiers.GetIdentifierAt(line, typeEnd);
                if (patternVariable.Length > 0 && !ReservedWords.IsReserved(patternVariable))
                {
                    //pattern variable: declare it in a separate statement.
                    if (lines != null && lineIndex > -1)
                    {
                        var operandText = Expressions.GetExpressionBefore(line, index, OperatorPrecedence.None).Trim();
                        if (operandText.Length > 0 && !TextUtilities.MatchesAt(line, 0, JavaKeywords.WHILE_KEYWORD, true, true, true))
                        {
                            var insertionPoint = StatementConverter.GetInsertionPoint(line);
                            var tempName = TemporaryNames.Next;

                            // The check is built as a Java statement and converted by
                            // ConvertFragment, so its own instanceof, which has no pattern
                            // variable, comes out as isinstance.
                            var checkStatement = JavaToPythonPasses.ConvertFragment("boolean " + tempName + " = " + operand.Trim() + " instanceof " + typeText + ";", true, null, false);

                            bool insertedInBlock;
                            StatementConverter.InsertStatement(ref line, insertionPoint, output, checkStatement, lines, lineIndex, out insertedInBlock, state, "", "");
                            // If the check went into a block, the assignment's insertion point
                            // switches to InsertionPoint.IfBlock.
                            if (insertedInBlock)
                            {
                                insertionPoint = InsertionPoint.IfBlock;
                            }

                            // Example: for "o instanceof String s" with temporary t, this builds
                            // "String s = t ? (String)o : null;", so s is null when the test
                            // fails.
                            var assignment = typeText + " " + patternVariable + " = " + tempName + " ? (" + typeText.Trim() + ")" + operandText + " : null;";
                            assignment = JavaToPythonPasses.ConvertFragment(assignment, true, null, false);
                            StatementConverter.InsertStatement(ref line, insertionPoint, output, assignment, lines, lineIndex, out insertedInBlock, state, "", "");

                            //replace 'operand instanceof Type variable' with the temporary variable.
                            var replaceStart = Ordinal.LastIndexOf(line, operand.Trim(), index);
                            // The replaced range runs from the operand's last occurrence before
                            // the keyword to the end of the pattern variable's name.
                            var replaceEnd = Ordinal.IndexOf(line, patternVariable, typeEnd) + patternVariable.Length;

                            line = Ordinal.ReplaceRange(line, replaceStart, replaceEnd - replaceStart, tempName);
                            string typeName, typeArguments, arraySuffix;
                            Expressions.SplitType(typeText, out typeName, out typeArguments, out arraySuffix);
                            // The pattern variable is registered as a local of the current block,
                            // typed from the split type text.
                            TargetData.Instance.AddLocal(patternVariable, state.BlockStack.Count, false, typeArguments, arraySuffix, typeName);
                            patternHandled = true;
                        }
                    }

                    if (!patternHandled)
                    {
                        ConversionErrors.Add(ConversionNoteType.InstanceOfOperatorPatternVariable);
                    }
                }
            }

            // Example: "if (o instanceof String)" becomes "if (isinstance(o, String))"; the
            // replaced range ends at the type.
            if (!patternHandled)
            {
                int start = Ordinal.LastIndexOf(line, operand, index);
                line = Ordinal.ReplaceRange(line, start, typeEnd - start, "isinstance(" + operand.Trim() + ", " + typeText + ")");
            }
        }
    }

    /// <summary>
    /// Simplifies the text inside each angle-bracket pair. A bare ? is dropped, "? extends X"
    /// becomes X, an argument containing " super" is cut to the identifier at its start with a
    /// note, and "T extends B" keeps T. Single-dimensional array arguments and nested generics are
    /// kept as written; any other shape, or a multi-dimensional array, leaves the whole pair
    /// untouched. Example: &lt;? extends Number, ?&gt; becomes &lt;Number&gt;, while &lt;?&gt; is
    /// not rewritten because no argument remains. The search resumes one past each '&lt;', so
    /// nested pairs are visited after their outer pair.
    /// </summary>
    public static void ConvertGenericArguments(ref string line)
    {
        var index = -1;
        while ((index = TextUtilities.IndexOfOutsideLiterals(line, '<', index + 1)) > -1)
        {
            if (App.IsCancelled)
            {
                return;
            }

            // Two '<' in a row are the shift operator and are skipped as a pair.
            if (line[index + 1] == '<') //skip bit operator.
            {
                index++;
                continue;
            }

            int closeIndex;
            if ((closeIndex = Brackets.FindClosingAngle(line, index)) > -1)
            {
                var argumentText = Brackets.InnerText(line, index);
                var arguments = "";
                if (argumentText.Trim().Length > 0)
                {
                    bool unsupported = false;
                    closeIndex = Brackets.FindClosingAngle(line, index);
                    var parts = TextUtilities.SplitOutsideBrackets(argumentText, ',', false);
                    for (int i = 0; i < parts.Length; i++)
                    {
                        if (parts[i].Trim() != "?") //a plain wildcard is dropped.
                        {
                            if (Ordinal.StartsWith(parts[i].TrimStart(), "? extends "))
                            {
                                parts[i] = parts[i].TrimStart().Substring("? extends ".Length);
                            }

                            if (arguments.Length > 0)
                            {
                                arguments = arguments + ", ";
                            }
                            var typeName = Identifiers.GetIdentifierAt(parts[i], 0);

                            if (Ordinal.IndexOf(parts[i], " " + JavaKeywords.SUPER_KEYWORD) > -1)
                            {
                                ConversionErrors.Add(ConversionNoteType.GenericSuperConstraint);
                                parts[i] = typeName;
                            }

                            if (App.TrackTypeUsage)
                            {
                                TypeUsage.Record(typeName);
                            }

                            if (typeName != parts[i].Trim())
                            {
                                //handle arrays.
                                if (Ordinal.StartsWith(Ordinal.RemoveWhitespace(parts[i]), typeName + "["))
                                {
                                    //only single-dimensional arrays are supported.
                                    var bracketIndex = parts[i].IndexOf('[');
                                    // An array argument is accepted only when its first '[' closes
                                    // at the last character: String[] passes, String[][] does not.
                                    if (Brackets.FindClosingSquare(parts[i], bracketIndex) != parts[i].TrimEnd().Length - 1)
                                    {
                                        unsupported = true;
                                        break;
                                    }
                                }
                                else if (TextUtilities.MatchesAt(parts[i], 0, typeName + " " + JavaKeywords.EXTENDS_KEYWORD, true, true, true)) //bounded type parameter - keep only the type itself.
                                {
                                    var extendsIndex = TextUtilities.IndexOfWord(parts[i], JavaKeywords.EXTENDS_KEYWORD, 0, true);
                                    parts[i] = parts[i].Substring(0, extendsIndex).Trim();
                                }
                                else if (!Ordinal.StartsWith(Ordinal.RemoveWhitespace(parts[i]), typeName + "<"))
                                {
                                    unsupported = true;
                                    break;
                                }
                            }
                            arguments = arguments + parts[i].Trim();
                        }
                    }
                    if (unsupported)
                    {
                        // The pair stays as written, and the next search starts after this '<'.
                        continue;
                    }
                }
                if (arguments.Length > 0)
                {
                    line = Ordinal.ReplaceRange(line, index, 1 + closeIndex - index, "<" + arguments + ">");
                }
            }
        }
    }

    /// <summary>
    /// Finds casts in two passes and lets CodeAnalysis.TryParseCast rewrite them through the ref
    /// line. The first pass handles casts wrapped in an extra pair of parentheses, "((Type) x)",
    /// and also applies VariableType to the wrapped range when the cast type is a type name. The
    /// second pass tries every '(' that cannot be a call or an index.
    /// </summary>
    public static void ConvertCasts(ref string line)
    {
        if (line.IndexOf('(') == -1)
        {
            //common case return.
            return;
        }

        int index = -1;
        while ((index = TextUtilities.IndexOfOutsideLiterals(line, "((", index + 1, false, true)) > -1)
        {
            if (App.IsCancelled)
            {
                return;
            }

            // An outer parenthesis with no matching ')' ends the first pass.
            var closeIndex = Brackets.FindClosing(line, index);
            if (closeIndex == -1)
            {
                break;
            }

            int castEnd;
            string castType, castOperand;
            // TryParseCast is given the inner '(', one past the match.
            if (CodeAnalysis.TryParseCast(ref line, index + 1, out castEnd, out castType, out castOperand))
            {
                //is a cast, now rewritten inside the parentheses, which close further left.
                var afterCast = Brackets.FindClosing(line, index) + 1;

                string typeName, typeArguments, arraySuffix;
                Expressions.SplitType(castType, out typeName, out typeArguments, out arraySuffix);

                if (typeName.Length > 0 && Identifiers.IsTypeName(typeName))
                {
                    // The range given to VariableType runs from the outer '(' to just past its
                    // matching ')' in the rewritten line.
                    VariableType.Apply(new VariableType(typeName, typeArguments, arraySuffix, new ConversionContext()), ref line, ref index, ref afterCast);
                }
            }
        }

        // A cast that stands alone, "(double) sum", has no parentheses around it: the type's '('
        // follows no name, so it is no call.
        index = -1;
        while ((index = TextUtilities.IndexOfOutsideLiterals(line, "(", index + 1, false, true)) > -1)
        {
            // A '(' after a keyword is still tried, so "return (int) x" is handled, while "f(x)"
            // and a '(' after ')' or ']' are skipped; the rewrite happens through the ref line, so
            // TryParseCast's result is not needed.
            char before = TextUtilities.PreviousNonSpaceChar(line, index - 1);
            if ((TextUtilities.IsIdentifierChar(before) && !JavaKeywords.IsKeyword(Identifiers.IdentifierEndingAt(line, index - 1))) || before == ')' || before == ']')
            {
                continue;
            }

            int castEnd;
            string castType, castOperand;
            CodeAnalysis.TryParseCast(ref line, index, out castEnd, out castType, out castOperand);
        }
    }

    /// <summary>
    /// Rewrites "new Type(...)" and "new Type&lt;...&gt;(...)" through VariableType. Lines
    /// without a '.' are skipped early.
    /// </summary>
    public static void ConvertConstructorCalls(ref string line)
    {
        if (line.IndexOf('.') == -1)
        {
            //common case return.
            return;
        }

        int index = -1;
        // Each whole-word new is examined, resuming one past the previous hit.
        while ((index = TextUtilities.IndexOfWord(line, ReservedWords.New, index + 1, true)) > -1)
        {
            if (App.IsCancelled)
            {
                return;
            }

            int afterKeyword = index + ReservedWords.New.Length;
            if (afterKeyword != line.Length)
            {
                char nextChar = TextUtilities.NextNonSpaceChar(line, afterKeyword);
                // new followed by '(' or '=' is not a construction of a named type, so it is
                // skipped.
                if (nextChar == '(' || nextChar == '=')
                {
                    continue;
                }

                // The type name is read one character after the keyword, that is, after a single
                // space.
                var typeName = Identifiers.GetIdentifierAt(line, afterKeyword + 1);
                if (typeName.Length != 0)
                {
                    var parenIndex = line.IndexOf('(', index);
                    if (parenIndex != -1)
                    {
                        string typeArguments;
                        int argumentsIndex;
                        int typeEnd = Ordinal.IndexOf(line, typeName, afterKeyword + 1) + typeName.Length;
                        char followingChar = TextUtilities.NextNonSpaceChar(line, typeEnd);
                        int start, end, afterEnd;

                        // Type arguments count only when '(' follows their closing '>'; they are
                        // passed with their brackets, such as "<String>", to VariableType. Without
                        // them, '(' must follow the name directly.
                        if (followingChar == '<')
                        {
                            var angleIndex = line.IndexOf('<', typeEnd);
                            var angleCloseIndex = Brackets.FindClosingAngle(line, angleIndex);
                            if (TextUtilities.NextNonSpaceChar(line, angleCloseIndex + 1) != '(')
                            {
                                continue;
                            }
                            argumentsIndex = line.IndexOf('(', angleCloseIndex + 1);
                            typeArguments = line.Substring(angleIndex, 1 + angleCloseIndex - angleIndex);
                        }
                        else
                        {
                            if (followingChar != '(')
                            {
                                continue;
                            }
                            argumentsIndex = parenIndex;
                            typeArguments = "";
                        }

                        // TryFindInvocation gives the call's start and end, and VariableType
                        // rewrites the range up to one past that end.
                        if (Expressions.TryFindInvocation(ref line, ref index, ref argumentsIndex, out start, out end))
                        {
                            var conversion = new VariableType(typeName, typeArguments, "", new ConversionContext());
                            afterEnd = end + 1;

                            VariableType.Apply(conversion, ref line, ref start, ref afterEnd);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reduces a class header to its name: strictfp, abstract, final and static are removed, the
    /// implements and extends clauses are cut off into interfaces and baseClass, and the access
    /// modifier goes last. Serializable, with or without the java.io prefix, only sets
    /// isSerializable; Closeable is added as "Closeable" and marks its helper as used; any other
    /// interface is added as written. interfaces is appended to, not cleared, and isFinal and
    /// isStatic are read before their keywords are removed.
    /// </summary>
    public static void ConvertClassHeader(ref string line, System.Collections.Generic.List<string> interfaces, out string baseClass, out bool isSerializable, out bool isFinal, out bool isStatic)
    {
        baseClass = "";
        isSerializable = false;

        isStatic = TextUtilities.IndexOfWord(line, JavaKeywords.STATIC_KEYWORD, 0, true) > -1; //static
        isFinal = TextUtilities.IndexOfWord(line, JavaKeywords.FINAL_KEYWORD, 0, true) > -1;
        line = TextUtilities.ReplaceWord(line, "strictfp ", "", false, true);
        line = TextUtilities.ReplaceWord(line, "abstract ", "", false, true);
        line = TextUtilities.ReplaceWord(line, "final ", "", false, true);
        if (isStatic)
        {
            line = TextUtilities.ReplaceWord(line, JavaKeywords.STATIC_KEYWORD + " ", "", false, true);
        }

        var implementsIndex = TextUtilities.IndexOfWord(line, JavaKeywords.IMPLEMENTS_KEYWORD, 0, true);
        // An implements inside angle brackets belongs to a type parameter bound and is ignored.
        // Cutting at implements first leaves the extends clause at the end of the line for the
        // step below.
        if (implementsIndex > -1 && !Brackets.IsInside(line, implementsIndex, BracketType.Angle))
        {
            var implemented = TextUtilities.SplitOutsideBrackets(line.Substring(implementsIndex + JavaKeywords.IMPLEMENTS_KEYWORD.Length).Trim(), ',', false);
            for (int i = 0; i < implemented.Length; i++)
            {
                if (implemented[i].Trim() == "Serializable" || implemented[i].Trim() == "java.io.Serializable")
                {
                    isSerializable = true;
                }
                else if (implemented[i].Trim() == "Closeable" || implemented[i].Trim() == "java.io.Closeable")
                {
                    interfaces.Add("Closeable");
                    ConversionErrorManager.MarkErrorFileUsed(HelperKind.CloseableInterface);
                }
                else
                {
                    interfaces.Add(implemented[i].Trim());
                }
            }

            line = line.Substring(0, implementsIndex).TrimEnd();
        }

        var extendsIndex = TextUtilities.IndexOfWord(line, JavaKeywords.EXTENDS_KEYWORD, 0, true); //extends
        if (extendsIndex > -1 && !Brackets.IsInside(line, extendsIndex, BracketType.Angle))
        {
            var extended = line.Substring(extendsIndex + JavaKeywords.EXTENDS_KEYWORD.Length).Trim();
            // The base class is the first expression in the trimmed text after extends.
            baseClass = Expressions.GetExpressionAfter(extended, -1, OperatorPrecedence.None);
            line = line.Substring(0, extendsIndex).TrimEnd();
        }

        RemoveAccessModifier(ref line);
    }

    /// <summary>
    /// Converts comments across the whole list in two passes. The first pass runs a small state
    /// machine: lines between removed-section tags become "ignore", lines between commented-section
    /// tags are commented out, plain line comments pass through, and the rest go to
    /// ConvertBlockComment. Conversion notes raised for a line take its slot, pushing the line
    /// down. The second pass hands every line comment to DocComments.Convert, with docCommentState
    /// carried from line to line.
    /// </summary>
    public static void ConvertComments(System.Collections.Generic.List<string> lines)
    {
        CodeAnalysis.PrepareLines(lines);

        var inBlockComment = false;
        var isFullLineBlock = false;
        var inRemovedSection = false;
        var inCommentedSection = false;
        var docCommentState = false;
        // Section tags are matched as <tag> and </tag>, built from the configured tag names.
        var commentedSectionStart = "<" + Options.JavaSourceOptions.CommentSectionTag + ">";
        var commentedSectionEnd = "</" + Options.JavaSourceOptions.CommentSectionTag + ">";
        var removedSectionStart = "<" + Options.JavaSourceOptions.RemoveSectionTag + ">";
        var removedSectionEnd = "</" + Options.JavaSourceOptions.RemoveSectionTag + ">";

        int index = -1;
        // lines.Count is read on every iteration, so lines ConvertBlockComment inserts after the
        // current one are visited too; inserted notes are stepped over by the index shift.
        while (index < lines.Count - 1)
        {
            if (App.IsCancelled)
            {
                return;
            }

            ConversionErrors.BeginLine();
            index++;
            var insertIndex = index;
            // Any trailing '\r' is dropped before matching.
            string line = lines[index].TrimEnd(new char[] { '\r' });

            // The end tag counts only in a line that starts with a line comment, and that line
            // also becomes "ignore".
            if (inRemovedSection) //inside a removed section, so check for its end.
            {
                if (TextUtilities.MatchesAt(line, 0, Comments.LineComment, true, true, true) && TextUtilities.IndexOfOutsideLiterals(line, removedSectionEnd, 0, false, true) > -1)
                {
                    inRemovedSection = false;
                }

                lines[index] = "ignore";
            }
            else if (inCommentedSection)
            {
                if (TextUtilities.MatchesAt(line, 0, Comments.LineComment, true, true, true) && TextUtilities.IndexOfOutsideLiterals(line, commentedSectionEnd, 0, false, true) > -1)
                {
                    inCommentedSection = false;
                    lines[index] = "ignore";
                }
                else
                {
                    // Lines inside a commented section are kept as comments; only the closing tag
                    // line becomes "ignore".
                    lines[index] = Comments.CommentOut(line);
                }
            }
            else
            {
                bool isCommentLine;
                int insertedCount;
                if (TextUtilities.MatchesAt(line, 0, Comments.LineComment, true, true, true))
                {
                    // A removed-section start is honoured when the tag option is non-empty,
                    // wherever it sits in the comment line; a commented-section start also needs
                    // the tag directly after the comment marker and no open block comment.
                    if (Options.JavaSourceOptions.RemoveSectionTag.Length > 0 && TextUtilities.IndexOfOutsideLiterals(line, removedSectionStart, 0, false, true) > -1)
                    {
                        inRemovedSection = true;
                        lines[index] = "ignore";
                        continue;
                    }
                    else if (Options.JavaSourceOptions.CommentSectionTag.Length > 0 && !inBlockComment && TextUtilities.IndexOfOutsideLiterals(line, commentedSectionStart, 0, false, true) > -1)
                    {
                        var commentIndex = Ordinal.IndexOf(line, Comments.LineComment);
                        if (TextUtilities.MatchesAt(line, commentIndex + Comments.LineComment.Length, commentedSectionStart, true, true, true))
                        {
                            inCommentedSection = true;
                            lines[index] = "ignore";
                            continue;
                        }
                    }
                }

                if (!inBlockComment)
                {
                    if (TextUtilities.MatchesAt(line, 0, Comments.LineComment, true, true, true))
                    {
                        continue;
                    }
                    else if (line.Trim() == "/**/") //empty comment
                    {
                        lines[index] = "ignore";
                        continue;
                    }
                }

                // insertIndex lets ConvertBlockComment add lines right after this one.
                ConvertBlockComment(ref line, lines, ref insertIndex, ref inBlockComment, ref isFullLineBlock, out isCommentLine);

                //shift the index by the inserted notes.
                ConversionErrors.InsertPending(lines, index, out insertedCount);
                // The notes took the line's old slot, so the converted text is written
                // insertedCount places further down.
                index += insertedCount;

                lines[index] = line;
            }
        }

        index = -1;
        while (index < lines.Count - 1)
        {
            if (App.IsCancelled)
            {
                return;
            }

            index++;

            var currentIndex = index;

            var line = lines[index].TrimEnd(new char[] { '\r' });
            if (TextUtilities.MatchesAt(line, 0, Comments.LineComment, true, true, true))
            {
                // Every line comment, including those made by the first pass, goes to
                // DocComments.Convert; docCommentState persists across these calls.
                DocComments.Convert(line, lines, index, ref currentIndex, ref docCommentState);
            }
        }
    }

    private static void ConvertBlockComment(ref string line, System.Collections.Generic.List<string> lines, ref int lineIndex, ref bool inBlockComment, ref bool isFullLineBlock, out bool isCommentLine)
    {
        isCommentLine = false;

        if (inBlockComment)
        {
            var endIndex = Ordinal.IndexOf(line, "*/");
            if (endIndex > -1)
            {
                //the last line of the block comment.
                line = line.Remove(endIndex, 2);
                line = "//" + line;
                isCommentLine = true;

                //end comment level.
                inBlockComment = false;
                isFullLineBlock = false;
            }
            else
            {
                //a full comment line - fully comment it out.
                line = "//" + line;
                isCommentLine = true;
            }
        }
        else if (TextUtilities.IndexOfOutsideLiterals(line, "/*", 0, false, true) > -1) //contains at least one open comment.
        {
            var lineCommentIndex = Comments.IndexOfLineComment(line);

            var startIndex = -1;
            while ((startIndex = TextUtilities.IndexOfOutsideLiterals(line, "/*", startIndex + 1, false, true)) > -1)
            {
                if (App.IsCancelled)
                {
                    return;
                }

                //check that this block comment start is not inside a line comment.
                if (lineCommentIndex <= -1 || lineCommentIndex >= startIndex)
                {
                    bool startsLine;
                    if (TextUtilities.MatchesAt(line, 0, "/*", true, true, true)) //start comment
                    {
                        startsLine = true;
                    }
                    else //mid-line comment
                    {
                        if (line[startIndex - 1] == '/')
                        {
                            break;
                        }
                        startsLine = false;
                    }

                    var endIndex = Ordinal.IndexOf(line, "*/", startIndex + 2);

                    //handle shared end and start comment spot.
                    if (endIndex > -1 && endIndex + 2 < line.Length && TextUtilities.MatchesAt(line, endIndex + 2, "/*", false, true, true))
                    {
                        endIndex = Ordinal.IndexOf(line, "*/", endIndex + 2);
                    }

                    if (endIndex == -1)
                    {
                        //the remainder of the line is comment.
                        inBlockComment = true;

                        if (startsLine) //full line start comment.
                        {
                            if (isFullLineBlock)
                            {
                                line = "//" + line.Remove(startIndex, 2);
                            }
                            else
                            {
                                line = "//" + line.Remove(startIndex, 2);
                                isFullLineBlock = true;
                            }
                            isCommentLine = true;
                        }
                        else //inner comment start
                        {
                            if (TextUtilities.PreviousNonSpaceChar(line, startIndex - 1) == '{')
                            {
                                //move the opening brace and the comment to their own lines.
                                var braceIndex = line.LastIndexOf('{', startIndex);
                                var commentText = line.Substring(startIndex);

                                lineIndex = lineIndex + 1;
                                lines.Insert(lineIndex, TextUtilities.GetIndentation(line) + "{");
                                lineIndex = lineIndex + 1;
                                lines.Insert(lineIndex, TextUtilities.GetIndentation(line) + commentText);

                                line = line.Substring(0, braceIndex).TrimEnd();
                                inBlockComment = false;

                                return;
                            }
                            else
                            {
                                line = Ordinal.ReplaceRange(line, startIndex, 2, "//");
                            }
                        }
                    }
                    else if (line.Length > endIndex + 2 && line.Substring(endIndex + 2).Trim().Length > 0)
                    {
                        //code follows the block comment on the same line.
                        if (startsLine)
                        {
                            //keep only the code after the comment.
                            line = TextUtilities.GetIndentation(line) + line.Substring(endIndex + 2).Trim();
                        }
                        else
                        {
                            //inner comment - remove it.
                            line = line.Substring(0, startIndex) + line.Substring(endIndex + 2);
                            TextUtilities.CollapseSpaces(ref line);
                        }
                    }
                    else
                    {
                        //remove the ending characters too.
                        if (startsLine)
                        {
                            line = line.Remove(endIndex, 2);
                            line = Ordinal.ReplaceRange(line, startIndex, 2, "//");
                            isCommentLine = true;
                        }
                        else
                        {
                            line = line.Remove(endIndex, 2);
                            line = Ordinal.ReplaceRange(line, startIndex, 2, "//");
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rewrites each new expression in the line. Generic arguments are removed; arrays become list
    /// literals or sized lists; boxed-type constructions are replaced by their argument; String
    /// becomes str. List and map types become [] and {} when built with no arguments, or list(...)
    /// and dict(...) otherwise, and any other type just loses new. The search restarts one
    /// character past each "new ", on the rewritten line.
    /// </summary>
    public static void ConvertNewExpressions(ref string line)
    {
        var index = -1;
        while ((index = TextUtilities.IndexOfWord(line, "new ", index + 1, true)) > -1)
        {
            var rest = line.Substring(index + "new ".Length);
            var typeName = Identifiers.GetIdentifierAt(rest, 0);

            //remove generic arguments.
            if (rest.StartsWith(typeName + "<") || rest.StartsWith(typeName + " <"))
            {
                var angleIndex = TextUtilities.IndexOfOutsideLiterals(line, '<', index);
                var angleCloseIndex = Brackets.FindClosingAngle(line, angleIndex);
                if (angleCloseIndex > -1)
                {
                    line = line.Substring(0, angleIndex).TrimEnd() + line.Substring(angleCloseIndex + 1).TrimStart();

                    rest = line.Substring(index + "new ".Length);
                }
            }

            if (rest.StartsWith(typeName + "[") || rest.StartsWith(typeName + " ["))
            {
                var bracketIndex = line.IndexOf('[', index);
                var bracketCloseIndex = Brackets.FindClosingSquare(line, bracketIndex);

                //array initializer.
                if (TextUtilities.NextNonSpaceChar(line, bracketCloseIndex + 1) == '{')
                {
                    var braceIndex = TextUtilities.IndexOfOutsideLiterals(line, '{', bracketCloseIndex + 1);
                    var braceCloseIndex = Brackets.FindClosing(line, braceIndex);
                    if (braceCloseIndex > -1)
                    {
                        var elements = Brackets.TextBetween(line, braceIndex, braceCloseIndex);
                        if (elements.Trim().Length > 0)
                        {
                            // Inner braces of nested initializers become brackets as well, so "new
                            // int[][] {{1}, {2}}" yields [[1], [2]].
                            elements = TextUtilities.ReplaceOutsideLiterals(elements, "{", "[", true, false, true);
                            elements = TextUtilities.ReplaceOutsideLiterals(elements, "}", "]", true, false, true);

                            line = Ordinal.ReplaceRange(line, braceIndex, 1 + braceCloseIndex - braceIndex, "[" + elements.Trim() + "]");
                        }
                        else
                        {
                            line = Ordinal.ReplaceRange(line, braceIndex, 1 + braceCloseIndex - braceIndex, "[]");
                        }
                    }

                    // The replacement starts at braceIndex, so removing from new up to it strips
                    // "new int[] ": "a = new int[] {1, 2};" becomes "a = [1, 2];". The two
                    // replacements then adjust spacing around the list.
                    line = line.Remove(index, braceIndex - index);
                    TextUtilities.CollapseSpaces(ref line);
                    line = TextUtilities.ReplaceOutsideLiterals(line, "=[", "= [", true, false, true);
                    line = TextUtilities.ReplaceOutsideLiterals(line, "( [", "([", true, false, true);
                }
                else
                {
                    //see if it has a size argument.
                    string replacement;
                    // A size inside the brackets goes to StatementConverter.CreateSizedArray with
                    // the element type's default value; with no size and no initializer the result
                    // is [].
                    if (Brackets.TextBetween(line, bracketIndex).Trim().Length > 0)
                    {
                        replacement = StatementConverter.CreateSizedArray(line.Substring(bracketIndex, 1 + bracketCloseIndex - bracketIndex), VariableDeclarations.GetDefaultValue(typeName));
                    }
                    else
                    {
                        replacement = "[]";
                    }

                    line = Ordinal.ReplaceRange(line, index, 1 + bracketCloseIndex - index, replacement);
                }
                // Array forms are complete here, so the constructor handling below is skipped.
                continue;
            }

            //the position after 'new'.
            var afterNew = index + "new".Length;

            string constructedType;

            // expression is the whole construction after new, type and arguments together, for
            // example "Foo(a, b)".
            string expression = Expressions.GetExpressionAfter(line, afterNew, OperatorPrecedence.None);
            bool replacedWithLiteral = false;

            if (Ordinal.EndsWith(expression, ')')) //constructor with args.
            {
                // The '(' matching the final ')' splits the expression into the constructed type
                // and its argument list.
                var argumentsOpenIndex = Brackets.FindOpening(expression, expression.Length - 1);

                if (argumentsOpenIndex > -1)
                {
                    constructedType = expression.Substring(0, argumentsOpenIndex).TrimEnd();

                    var argumentsCloseIndex = Brackets.FindClosing(expression, argumentsOpenIndex);
                    if (argumentsCloseIndex > -1)
                    {
                        var expressionIndex = Ordinal.IndexOf(line, expression, afterNew);
                        var expressionEnd = expressionIndex + expression.Length;
                        // A boxed type is replaced, from new through the ')' matching the first
                        // '(' after it, by its argument alone: "new Integer(5)" becomes "5". new
                        // is gone with it, so continue skips the removal below.
                        if (JavaTypes.IsBoxedType(constructedType))
                        {
                            var argument = Brackets.TextBetween(expression, argumentsOpenIndex, argumentsCloseIndex); //the argument to the constructor.

                            var openIndex = line.IndexOf('(', index);
                            var closeIndex = Brackets.FindClosing(line, openIndex);
                            if (closeIndex > -1)
                            {
                                line = Ordinal.ReplaceRange(line, index, 1 + closeIndex - index, argument);
                                continue;
                            }
                        }
                        else if (constructedType == "String")
                        {
                            // Only the type name changes here; "new String(s)" becomes "str(s)"
                            // once new is removed below.
                            line = Ordinal.ReplaceRange(line, expressionIndex, constructedType.Length, "str");
                        }
                        else if (JavaSyntax.IsListType(constructedType)) //collection
                        {
                            // An argument-less list construction becomes the literal [], taking
                            // new with it; with arguments only the type name becomes list, so "new
                            // ArrayList(c)" ends as "list(c)".
                            if (expression == constructedType + "()")
                            {
                                replacedWithLiteral = true;
                                line = Ordinal.ReplaceRange(line, index, expressionEnd - index, "[]");
                            }
                            else
                            {
                                line = Ordinal.ReplaceRange(line, expressionIndex, constructedType.Length, "list");
                            }
                        }
                        else if (JavaTypes.IsMapType(constructedType)) //map
                        {
                            if (expression == constructedType + "()")
                            {
                                replacedWithLiteral = true;
                                line = Ordinal.ReplaceRange(line, index, expressionEnd - index, "{}");
                            }
                            else
                            {
                                line = Ordinal.ReplaceRange(line, expressionIndex, constructedType.Length, "dict");
                            }
                        }
                    }
                }
                else
                {
                    constructedType = expression;
                }
            }
            else //no constructor with args.
            {
                constructedType = expression;
            }

            // Unless a literal took its place, any remaining generic arguments are removed and
            // then new with its space, so "new Foo(x)" becomes "Foo(x)".
            if (!replacedWithLiteral)
            {
                if (Ordinal.EndsWith(constructedType, '>')) //remove generic arguments.
                {
                    var angleIndex = line.IndexOf('<', afterNew);
                    if (angleIndex > -1)
                    {
                        var angleCloseIndex = Brackets.FindClosingAngle(line, angleIndex);
                        if (angleCloseIndex > -1)
                        {
                            line = line.Remove(angleIndex, 1 + angleCloseIndex - angleIndex);
                        }
                    }
                }

                line = line.Remove(index, "new ".Length);
            }
        }
    }

    /// <summary>
    /// Rewrites Java lambdas whose body is a braced block starting on a later line, working on a
    /// copy of the code split into lines. A body holding a single return statement is folded into
    /// an expression lambda on the arrow line. Other bodies go to
    /// StatementConverter.ConvertBlockLambda with a note, and the lines after the block are tidied.
    /// The rebuilt text is joined with \r\n, skips lines marked "ignore" and restores trailing
    /// comments. It is returned only when a lambda was found; cancellation returns an empty string.
    /// </summary>
    public static string ConvertBlockLambdas(string code)
    {
        var lines = new System.Collections.Generic.List<string>(TextUtilities.ConvertToLinesArray(code));
        var result = new System.Text.StringBuilder();

        bool converted = false;

        int lineIndex = -1;
        while (lineIndex < lines.Count - 1)
        {
            if (App.IsCancelled)
            {
                return "";
            }

            ConversionErrors.BeginLine();

            lineIndex++;
            string line = lines[lineIndex].TrimEnd(new char[] { '\r' });

            if (line.Equals("ignore"))
            {
                continue;
            }

            string trailingComment = "";
            // Comment lines pass through untouched; for other lines a trailing comment is split
            // off so the arrow search cannot hit it, and it is added back when the line is
            // written.
            if (!TextUtilities.MatchesAt(line, 0, Comments.LineComment, true, true, true))
            {
                Comments.SplitTrailingComment(ref line, out trailingComment);

                var arrowIndex = -1;
                while ((arrowIndex = TextUtilities.IndexOfOutsideLiterals(line, "->", arrowIndex + 1, false, true)) > -1)
                {
                    int afterArrow = arrowIndex + "->".Length;

                    // The arrow qualifies when it ends the line or '{' comes next; any other
                    // following text is an expression lambda.
                    if (afterArrow < line.Length && TextUtilities.NextNonSpaceChar(line, afterArrow) != '{')
                    {
                        continue; //it's not a block lambda.
                    }

                    // Arrows on case or default lines are switch rules, so the rest of the line is
                    // not searched.
                    if (TextUtilities.MatchesAt(line, 0, "case", true, false, true) || TextUtilities.MatchesAt(line, 0, "default", true, false, true))
                    {
                        break;
                    }

                    var openLine = CodeAnalysis.NextNonBlankLine(lines, lineIndex + 1);
                    // The block must open with '{' on the next non-blank line; only then is
                    // anything changed and converted set.
                    if (openLine > -1 && Ordinal.StartsWith(lines[openLine].TrimStart(), '{'))
                    {
                        converted = true;

                        var closeLine = StatementConverter.FindBlockEnd(lines, openLine);
                        if (closeLine > -1)
                        {
                            bool joined = false;
                            // Example: "list.map(x ->", "{", "return x + 1;", "});" join into
                            // "list.map(x -> x + 1);". The returned expression goes after the
                            // arrow, the text after the closing brace is appended, and the three
                            // block lines become "ignore".
                            if (closeLine == openLine + 2)
                            {
                                string body = lines[openLine + 1].Trim();
                                if (Ordinal.StartsWith(body, "return "))
                                {
                                    //a single return statement: join it to the lambda line.
                                    line = line.Insert(arrowIndex + "->".Length, " " + body.Substring("return ".Length).TrimEnd(new char[] { ';', ' ' }));
                                    joined = true;

                                    //also join what follows the closing brace.
                                    var closing = lines[closeLine].Trim();
                                    if (closing.Length > 1)
                                    {
                                        line = line + closing.Substring(1);
                                    }

                                    lines[openLine] = "ignore";
                                    lines[openLine + 1] = "ignore";
                                    lines[closeLine] = "ignore";

                                    // A following line that starts with ')' or ',' continues the
                                    // call, so it is pulled up as well.
                                    if (closeLine + 1 < lines.Count)
                                    {
                                        var nextLine = lines[closeLine + 1].Trim();
                                        if (Ordinal.StartsWith(nextLine, ')') || Ordinal.StartsWith(nextLine, ','))
                                        {
                                            line = line + nextLine;
                                            lines[closeLine + 1] = "ignore";
                                        }
                                    }
                                }
                            }

                            if (!joined)
                            {
                                ConversionErrors.Add(ConversionNoteType.BlockLambda);

                                // ConvertBlockLambda receives the arrow line, the line list and
                                // this line's index for the multi-line rewrite.
                                StatementConverter.ConvertBlockLambda(ref line, lines, lineIndex);

                                //handle the lines following the block lambda, including further block lambdas.
                                string previous = "";
                                // After the block, lines starting with ')', ',' or ';' are
                                // commented out. A '{' after a line ending in "->" starts a
                                // further block lambda, which is converted in place with its
                                // closing line taken as the previous line. Blank and comment lines
                                // are passed over, and anything else ends the scan.
                                for (int followingIndex = closeLine + 1; followingIndex < lines.Count; followingIndex++)
                                {
                                    var following = lines[followingIndex].TrimStart();

                                    if (following.TrimEnd().Length == 0 || TextUtilities.MatchesAt(following, 0, Comments.LineComment, true, true, true))
                                    {
                                        continue;
                                    }

                                    if (Ordinal.StartsWith(following, ')') || Ordinal.StartsWith(following, ',') || Ordinal.StartsWith(following, ';'))
                                    {
                                        lines[followingIndex] = Comments.CommentOut(lines[followingIndex]);
                                    }
                                    else if (Ordinal.StartsWith(following, '{') && Ordinal.EndsWith(previous.TrimEnd(), "->"))
                                    {
                                        var nestedClose = StatementConverter.FindBlockEnd(lines, followingIndex);
                                        StatementConverter.ConvertNestedBlockLambda(lines, followingIndex - 1);
                                        previous = lines[nestedClose].TrimStart();
                                        continue;
                                    }
                                    else
                                    {
                                        break;
                                    }

                                    previous = following;
                                }

                                // Only the first block lambda on a line is handled this way; the
                                // arrow search ends here.
                                break;
                            }
                        }
                    }
                }

                // Pending notes for this line are written to the result ahead of the line itself.
                ConversionErrors.AppendPending(result);
            }

            // A separator is added only once the result holds text, so the output has no leading
            // line break.
            if (result.Length == 0)
            {
                result.Append(line);
            }
            else
            {
                result.Append("\r\n" + line);
            }
            if (trailingComment.Length > 0)
            {
                result.Append(" " + Comments.LineComment + trailingComment);
            }
        }

        // The unchanged input keeps its own line endings and any "ignore" lines, which are dropped
        // only from a rebuilt result.
        if (converted)
        {
            return result.ToString();
        }

        return code; //unchanged.
    }
}
