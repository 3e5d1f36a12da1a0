/*
 * Records each method and constructor declared in the Java source and rewrites calls to it in a
 * line of code into Python form. MemberDeclarationInfo takes its scope key and package from
 * ConversionContext.Current when built, so an instance must be created while the context is inside
 * the declaring type. Each Replace entry point finds occurrences of the name and asks
 * MethodCallLocator.IsMethodCall whether one is a call this member accepts. That check covers
 * argument count and qualifier. ConvertCall then edits the code in place. It qualifies static
 * calls, drops explicit type arguments, converts the return type, prefixes outer instances,
 * converts arguments, strips "new", adds "this." and records renames in the imports list. It keeps
 * callStart, position and callEnd in step with each insertion or removal.
 */
using System.Collections.Generic;

namespace JavaToPythonConverter
{
    /// <summary>
    /// A method or constructor of the target program, with what is needed to rewrite calls to it.
    /// </summary>
    internal class TargetDataMethod : MemberDeclarationInfo
    {
        public VariableType ReturnType { get; private set; }

        public EnumeratedTargetCodeAccessLevels AccessLevel { get; private set; }

        /// <summary>
        /// The method's name in Python when it differs from the Java name: the private prefix,
        /// or the number of an overload.
        /// </summary>
        public string ConvertedName { get; private set; }

        public bool IsOverridable { get; private set; }

        public bool IsFinalOverride { get; private set; }

        public bool IsAbstract { get; private set; }

        public string FileName { get; private set; }

        public TargetDataMethod(string name, string declaringType, bool isStatic, bool isPrivate, string returnTypeName, string returnTypeArguments,
            bool hasReturnType, bool isConstructor, bool isGenerated, int parameterCount, int requiredParameterCount, List<MethodParameter> parameters, bool hasVarArgs,
            string typeParameters, EnumeratedTargetCodeAccessLevels accessLevel, string convertedName, bool isOverridable, bool isFinalOverride)
            : base(name, isConstructor, isStatic, isGenerated, declaringType, hasReturnType, isPrivate, isOverridable, parameterCount, requiredParameterCount, parameters, hasVarArgs)
        {
            // The current file's name is taken at construction, not passed in.
            FileName = App.CurrentFileName.Trim();
            // ScopeKey is already set by the base constructor from the context's type path. An
            // empty key means the method is outside any type and gets no class name.
            if (ScopeKey.Length > 0)
            {
                ClassName = ConversionContext.Current.CurrentTypeName;
            }
            else
            {
                ClassName = "";
            }
            // A method that is not a constructor and has no return type is marked abstract.
            IsAbstract = !hasReturnType && !isConstructor;
            SetAccessLevel(accessLevel, convertedName);
            // Counts the method's own type parameters. A nonzero count lets ConvertCall infer type
            // arguments for calls that give none.
            TypeParameterCount = GenericHelper.CountArguments(typeParameters);
            IsOverridable = isOverridable;
            IsFinalOverride = isFinalOverride;
            // ReturnType stays null when there is no return type, and HasReturnTypeInfo reports
            // false.
            if (HasReturnType)
            {
                // Only the name and array suffix come from splitting the return type text. The
                // type arguments come from the returnTypeArguments parameter instead.
                CodeAnalysis.SplitType(returnTypeName, out string returnName, out string _, out string returnSuffix);
                ReturnType = new VariableType(returnName, returnTypeArguments, returnSuffix, ConversionContext.Current);
            }
        }

        /// <summary>
        /// The copy is shallow, so it shares the Parameters list and ReturnType object with the
        /// original. ReplaceParameterTypeArguments gives the copy its own list before changing
        /// anything.
        /// </summary>
        public new TargetDataMethod Copy
        {
            get
            {
                return (TargetDataMethod)base.Copy;
            }
        }

        public void ClearConvertedName()
        {
            ConvertedName = "";
        }

        public void SetConvertedName(string convertedName)
        {
            ConvertedName = convertedName;
        }

        public override bool HasReturnTypeInfo
        {
            get
            {
                return ReturnType != null;
            }
        }

        /// <summary>
        /// ReturnType must be set (HasReturnTypeInfo true) before this or TryGetElementType is
        /// called. The final false is passed through to ReturnType on every call.
        /// </summary>
        public override bool TryGetReturnType(string text, bool isArrayAccess, out string typeName, out string typeArguments, out string arraySuffix)
        {
            return ReturnType.TryGetReturnType(text, isArrayAccess, out typeName, out typeArguments, out arraySuffix, false);
        }

        public override bool TryGetElementType(string text, out string typeName, out string typeArguments, out string arraySuffix)
        {
            return ReturnType.TryGetElementType(text, out typeName, out typeArguments, out arraySuffix, false);
        }

        /// <summary>
        /// Access level and converted name are always set together here. An empty convertedName
        /// means calls keep the Java name.
        /// </summary>
        public void SetAccessLevel(EnumeratedTargetCodeAccessLevels accessLevel, string convertedName)
        {
            AccessLevel = accessLevel;
            ConvertedName = convertedName;
        }

        /// <summary>
        /// Re-reads the scope key from the context, for a method whose key must match where it is
        /// now being converted.
        /// </summary>
        public void AssignScopeKey()
        {
            ScopeKey = ConversionContext.Current.GetCurrentScopeKey();
        }

        /// <summary>
        /// Re-reads the current type name from the context.
        /// </summary>
        public void AssignClassName()
        {
            ClassName = ConversionContext.Current.CurrentTypeName;
        }

        /// <summary>
        /// Checks only the occurrence at position, at global level, so any qualifier is allowed.
        /// Constructors and methods outside a type are skipped. It returns true only when the call
        /// is recognised and converted.
        /// </summary>
        public bool ReplaceQualifiedCall(ref string code, string callerName, ref int position, bool isStaticContext, List<Replacement> imports, JavaToPythonPasses.ConversionState options)
        {
            string qualifier, typeArguments;
            int callStart, callEnd;
            if (!IsConstructor && ScopeKey.Length > 0
                && MethodCallLocator.IsMethodCall(code, Name, position, VariableScope.Global, IsStatic, ClassName, Modifiers, PackageName, out qualifier, out typeArguments,
                    callerName, out callStart, out callEnd, CallInfo, isStaticContext, CodeOrigin.UserCode, Parameters, ParameterNames, ParameterDefaults)
                && ConvertCall(ref code, Name, qualifier, typeArguments, false, 0, ref callStart, ref position, ref callEnd, imports, options))
            {
                return true;
            }
            return false;
        }

        public void ReplaceMethodCalls(ref string code, string callerClassName, bool isStaticContext, List<Replacement> imports, JavaToPythonPasses.ConversionState options)
        {
            // The cheap word search avoids scanning code that never mentions the name.
            if (TextUtilities.IndexOfWord(code, Name, 0, false, true) > -1)
            {
                ConvertAllCalls(ref code, Name, VariableScope.ClassLevel, callerClassName, isStaticContext, false, 0, imports, options);
            }
        }

        /// <summary>
        /// Converts calls to this method from code in a nested class. Constructors and names
        /// TargetData excludes are left alone.
        /// </summary>
        public void ReplaceOuterMethodCalls(ref string code, string globalCallerName, string callerClassName, int nestingDepth, bool isStaticContext,
            List<Replacement> imports, JavaToPythonPasses.ConversionState options)
        {
            if (IsConstructor)
            {
                return;
            }
            if (TargetData.Instance.IsExcludedMethod(Name))
            {
                return;
            }
            // Static methods get one class-level pass, with no outer-instance prefix.
            if (IsStatic)
            {
                if (TextUtilities.IndexOfWord(code, Name, 0, false, true) > -1)
                {
                    ConvertAllCalls(ref code, Name, VariableScope.ClassLevel, callerClassName, isStaticContext, false, nestingDepth, imports, options);
                }
            }
            else
            {
                // For a module-level function, bare calls are matched at global level against
                // globalCallerName.
                if (CanBeGlobal && TextUtilities.IndexOfWord(code, Name, 0, false, true) > -1)
                {
                    ConvertAllCalls(ref code, Name, VariableScope.Global, globalCallerName, isStaticContext, false, 0, imports, options);
                }
                // The second pass is class-level and adds the outer-instance chain for
                // nestingDepth. The name is searched again because the first pass may have changed
                // the code.
                if (TextUtilities.IndexOfText(code, Name, 0, true) > -1)
                {
                    ConvertAllCalls(ref code, Name, VariableScope.ClassLevel, callerClassName, isStaticContext, true, nestingDepth, imports, options);
                }
            }
        }

        public bool ReplaceConstructorChaining(ref string code, string callerClassName, bool isStaticContext, List<Replacement> imports, JavaToPythonPasses.ConversionState options)
        {
            // Only the first "this(" in the code is considered.
            int position = TextUtilities.IndexOfText(code, JavaKeywords.THIS_KEYWORD + "(", 0, true);
            string qualifier, typeArguments;
            int callStart, callEnd;
            if (position > -1
                && MethodCallLocator.IsMethodCall(code, JavaKeywords.THIS_KEYWORD, position, VariableScope.ClassLevel, IsStatic, ClassName, Modifiers, PackageName, out qualifier, out typeArguments,
                    callerClassName, out callStart, out callEnd, CallInfo, isStaticContext, CodeOrigin.UserCode, Parameters, ParameterNames, ParameterDefaults)
                && ConvertCall(ref code, JavaKeywords.THIS_KEYWORD, qualifier, typeArguments, false, 0, ref callStart, ref position, ref callEnd, imports, options))
            {
                return true;
            }
            return false;
        }

        public bool ReplaceBaseConstructorCall(ref string code, string callerClassName, string className, bool isStaticContext, int position,
            List<Replacement> imports, JavaToPythonPasses.ConversionState options)
        {
            string qualifier, typeArguments;
            int callStart, callEnd;
            // Only a constructor of the named class matches a "super" call at the given position.
            if (IsConstructor && ClassName == className
                && MethodCallLocator.IsMethodCall(code, JavaKeywords.SUPER_KEYWORD, position, VariableScope.ClassLevel, IsStatic, ClassName, Modifiers, PackageName, out qualifier, out typeArguments,
                    callerClassName, out callStart, out callEnd, CallInfo, isStaticContext, CodeOrigin.UserCode, Parameters, ParameterNames, ParameterDefaults)
                && ConvertCall(ref code, JavaKeywords.SUPER_KEYWORD, qualifier, typeArguments, false, 0, ref callStart, ref position, ref callEnd, imports, options))
            {
                return true;
            }
            return false;
        }

        public bool ReplaceInstantiation(ref string code, string callerClassName, string typeName, int startPosition, bool isStaticContext,
            List<Replacement> imports, JavaToPythonPasses.ConversionState options)
        {
            if (IsConstructor && ScopeKey.Length > 0)
            {
                // If the type name does not occur after startPosition, position is -1 and
                // IsMethodCall rejects it at once.
                int position = TextUtilities.IndexOfWord(code, typeName, startPosition, false, true);
                string qualifier, typeArguments;
                int callStart, callEnd;
                if (MethodCallLocator.IsMethodCall(code, typeName, position, VariableScope.ClassLevel, IsStatic, ClassName, Modifiers, PackageName, out qualifier, out typeArguments,
                        callerClassName, out callStart, out callEnd, CallInfo, isStaticContext, CodeOrigin.UserCode, Parameters, ParameterNames, ParameterDefaults)
                    && ConvertCall(ref code, typeName, qualifier, typeArguments, false, 0, ref callStart, ref position, ref callEnd, imports, options))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks every whole-word occurrence of the name. Each search starts one past the last
        /// position, which ConvertCall has moved past any inserted prefix, so an edited call is not
        /// found again. App.IsCancelled stops the loop between matches, leaving the edits made so
        /// far.
        /// </summary>
        private void ConvertAllCalls(ref string code, string name, VariableScope level, string callerClassName, bool isStaticContext, bool qualifyWithOuterInstance,
            int nestingDepth, List<Replacement> imports, JavaToPythonPasses.ConversionState options)
        {
            int position = -1;
            while ((position = TextUtilities.IndexOfWord(code, name, position + 1, false, true)) > -1)
            {
                if (App.IsCancelled)
                {
                    return;
                }
                string qualifier, typeArguments;
                int callStart, callEnd;
                if (MethodCallLocator.IsMethodCall(code, name, position, level, IsStatic, ClassName, Modifiers, PackageName, out qualifier, out typeArguments,
                    callerClassName, out callStart, out callEnd, CallInfo, isStaticContext, CodeOrigin.UserCode, Parameters, ParameterNames, ParameterDefaults))
                {
                    ConvertCall(ref code, name, qualifier, typeArguments, qualifyWithOuterInstance, nestingDepth, ref callStart, ref position, ref callEnd, imports, options);
                    // The qualifier checked here is still the one IsMethodCall found, because
                    // ConvertCall gets its own copy. A class-level call that had no qualifier, and
                    // still has its name at position, is handed to TargetData.QualifyCall.
                    if (qualifier.Length == 0 && level == VariableScope.ClassLevel && position < code.Length && TextUtilities.IsWordAt(code, position, name, false, true, true))
                    {
                        TargetData.Instance.QualifyCall(ref code, position, callerClassName, isStaticContext, options);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only when no argument list follows the name at the argument step. Edits
        /// made before that step stay in the code.
        /// </summary>
        private bool ConvertCall(ref string code, string name, string qualifier, string typeArguments, bool qualifyWithOuterInstance, int nestingDepth,
            ref int callStart, ref int position, ref int callEnd, List<Replacement> imports, JavaToPythonPasses.ConversionState options)
        {
            // Example: a static method "max" of class "Util" called as "max(a, b)" becomes
            // "Util.max(a, b)". position then moves 5 past the inserted "Util." so it still points
            // at "max".
            if (qualifier.Length == 0 && options.QualifyStaticCalls && IsStatic && ClassName.Length > 0)
            {
                qualifier = ClassName;
                string classPrefix = ClassName + ".";
                code = code.Insert(position, classPrefix);
                position += classPrefix.Length;
                callEnd += classPrefix.Length;
            }

            if (typeArguments.Length > 0)
            {
                // Removes explicit type arguments written right after the name, such as
                // "<String>". The text stays in typeArguments for parameter conversion below.
                code = TextUtilities.ReplaceWord(code, name + typeArguments, name, false, false, true);
                callEnd -= typeArguments.Length;
            }

            if (IsStatic && qualifier.Length > 0)
            {
                JavaConstructs.QualifyStaticReference(ref code, ClassName, ref qualifier, ref callStart, ref position, ref callEnd);
            }

            if (ReturnType != null)
            {
                // A generic method called without explicit type arguments gets them inferred from
                // the call's arguments.
                if (HasReturnType && typeArguments.Length == 0 && TypeParameterCount > 0)
                {
                    typeArguments = TypeInference.InferTypeArguments(code, position, callEnd, Parameters);
                }
                int previousCallStart = callStart;
                ReturnType.ConvertCall(ref code, qualifier, ref callStart, ref callEnd, typeArguments);
                // ReturnType.ConvertCall may insert text before the call. position is shifted by
                // the same amount callStart moved, so it still points at the name.
                position += callStart - previousCallStart;
            }

            if (position < code.Length && TextUtilities.IsWordAt(code, position, name, false, true, true))
            {
                // A call already qualified by the outer instance is left as it is. With
                // nestingDepth 0 the prefix is empty, and the qualifier becomes "".
                if (qualifyWithOuterInstance && qualifier != JavaConstructs.OuterInstanceName)
                {
                    // One outer-instance prefix is added per nesting level after "self."; with depth 2 the call
                    // gets the prefix twice, and the qualifier becomes that prefix without its
                    // final dot.
                    string outerPrefix = nestingDepth > 0 ? PyFormatting.Self + "." + TextUtilities.Repeat(nestingDepth, JavaConstructs.OuterInstanceName + ".") : "";
                    code = code.Insert(position, outerPrefix);
                    position += outerPrefix.Length;
                    callEnd += outerPrefix.Length;
                    qualifier = outerPrefix.TrimEnd('.');
                }
            }

            // Arguments are converted only when the parameters are known and the name is still at
            // position.
            if (Parameters != null && position < code.Length && TextUtilities.IsWordAt(code, position, name, false, true, true))
            {
                int openParenPosition = MethodCallLocator.FindArgumentList(code, position, name, out typeArguments);
                if (openParenPosition == -1)
                {
                    return false;
                }

                string arguments = Brackets.TextBetween(code, openParenPosition);
                if (arguments.Length > 0)
                {
                    // Splitting ignores commas inside brackets, so "a, f(b, c)" gives two
                    // arguments.
                    string[] argumentList = TextUtilities.SplitOutsideBrackets(arguments, ',', false);
                    string convertedArguments = "";
                    bool changed = false;
                    for (int index = 0; index < argumentList.Length; index++)
                    {
                        if (index > 0)
                        {
                            convertedArguments += ", ";
                        }
                        string argument = argumentList[index].Trim();
                        ValueConverter converter;
                        // Example: for f(String s, Object... rest), ParameterCount is 2 and
                        // VarArgsIndex is 1. In f("x", 1, 2), "x" uses parameter 0's converter,
                        // and 1 and 2 both use the varargs converter.
                        if (CallInfo.HasVarArgs)
                        {
                            bool isArrayArgument = false;
                            string parsedType, parsedTypeArguments, parsedArraySuffix;
                            // An array creation passed as the last argument, in the varargs slot,
                            // is the array itself. It is copied unchanged.
                            if (index == VarArgsIndex && index == argumentList.Length - 1
                                && JavaTypes.TryParseNewExpression(argument, out parsedType, out parsedTypeArguments, out parsedArraySuffix, false, false)
                                && parsedArraySuffix.Length > 0)
                            {
                                isArrayArgument = true;
                            }
                            if (index >= VarArgsIndex)
                            {
                                if (!isArrayArgument)
                                {
                                    ValueConverter varArgsConverter = new ValueConverter(Parameters[VarArgsIndex].TypeName, Parameters[VarArgsIndex].TypeArguments, "");
                                    if (varArgsConverter.Convert(ref argument, false))
                                    {
                                        changed = true;
                                    }
                                }
                                convertedArguments += argument;
                                continue;
                            }
                        }
                        // With no varargs, IsMethodCall has already checked that the argument
                        // count equals ParameterCount, so index is within Parameters.
                        converter = Parameters[index].GetValueConverter(qualifier, typeArguments);
                        if (converter != null && converter.Convert(ref argument, false))
                        {
                            changed = true;
                        }
                        convertedArguments += argument;
                    }

                    // The argument list is rewritten only if some argument changed. The arguments
                    // are then rejoined with ", ", which also normalises their spacing.
                    if (changed)
                    {
                        int closeParenPosition = Brackets.FindClosing(code, openParenPosition);
                        if (closeParenPosition > -1)
                        {
                            code = TextUtilities.ReplaceRange(code, openParenPosition + 1, closeParenPosition - openParenPosition - 1, convertedArguments);
                        }
                    }
                }
            }

            if (position < code.Length && TextUtilities.IsWordAt(code, position, name, false, true, true))
            {
                if (IsConstructor)
                {
                    // A constructor call loses the "new " before its name: "new Point(1, 2)"
                    // becomes "Point(1, 2)".
                    if (TextUtilities.MatchesBefore(code, position - 1, "new", true, false, true))
                    {
                        int newPosition = TextUtilities.LastIndexOf(code, "new ", position);
                        code = code.Remove(newPosition, "new ".Length);
                    }
                }
                else
                {
                    string selfQualifier = "";
                    // A renamed method records a Replacement from its Java name to ConvertedName.
                    // An unqualified instance call records it under "this", and any older "this"
                    // entry for the name is removed first so only one remains.
                    if (ConvertedName.Length > 0)
                    {
                        if (qualifier.Length == 0 && !IsStatic)
                        {
                            selfQualifier = JavaKeywords.THIS_KEYWORD;
                            Replacement.RemoveExisting(Name, selfQualifier, imports);
                            imports.Add(new Replacement(selfQualifier, Name, ConvertedName, true));
                        }
                        else
                        {
                            imports.Add(new Replacement(qualifier, Name, ConvertedName, true));
                        }
                    }
                    else if (qualifier.Length == 0 && !IsStatic)
                    {
                        selfQualifier = JavaKeywords.THIS_KEYWORD;
                    }

                    // An unqualified instance call becomes "this.name(...)", and position and
                    // callEnd move past the inserted qualifier.
                    if (selfQualifier.Length > 0)
                    {
                        code = code.Insert(position, selfQualifier + ".");
                        position += (selfQualifier + ".").Length;
                        callEnd += (selfQualifier + ".").Length;
                    }
                }
            }

            if (typeArguments.Length > 0)
            {
                // Remaining explicit type arguments are removed only when found between callStart
                // and callEnd, so identical text elsewhere in the line is left alone.
                int typeArgumentsPosition = TextUtilities.IndexOf(code, typeArguments, callStart);
                if (typeArgumentsPosition > -1 && typeArgumentsPosition < callEnd)
                {
                    code = code.Remove(typeArgumentsPosition, typeArguments.Length);
                    callEnd -= typeArguments.Length;
                }
            }

            return true;
        }

        /// <summary>
        /// Replaces parameters typed by a type parameter with the concrete type argument. Example:
        /// names ["T"] and texts ["String"] turn a parameter of type T into String. Each parameter
        /// is copied first, so MethodParameter objects shared with other copies of this method are
        /// not changed.
        /// </summary>
        public void ReplaceParameterTypeArguments(List<string> typeParameterNames, List<string> typeArgumentTexts)
        {
            if (Parameters == null || Parameters.Count == 0)
            {
                return;
            }

            // Null lists, or lists of different lengths, leave the parameters unchanged.
            if (typeParameterNames != null && typeArgumentTexts != null && typeParameterNames.Count == typeArgumentTexts.Count)
            {
                List<MethodParameter> replacedParameters = new List<MethodParameter>();
                for (int parameterIndex = 0; parameterIndex < Parameters.Count; parameterIndex++)
                {
                    MethodParameter parameter = Parameters[parameterIndex].Copy;
                    replacedParameters.Add(parameter);
                    for (int nameIndex = 0; nameIndex < typeParameterNames.Count; nameIndex++)
                    {
                        if (Parameters[parameterIndex].TypeName == typeParameterNames[nameIndex])
                        {
                            string typeName, typeArguments, arraySuffix;
                            MethodCallLocator.SplitType(typeArgumentTexts[nameIndex], out typeName, out typeArguments, out arraySuffix);
                            parameter.SetType(typeName, typeArguments, arraySuffix);
                            break;
                        }
                    }
                }
                Parameters = replacedParameters;
            }
        }

        /// <summary>
        /// The return type is replaced only when its name equals one of the type parameter names,
        /// and the first match wins. The new VariableType gets a fresh ConversionContext rather
        /// than the current one.
        /// </summary>
        public void ReplaceReturnTypeArgument(List<string> typeParameterNames, List<string> typeArgumentTexts)
        {
            if (typeParameterNames != null && typeArgumentTexts != null && typeParameterNames.Count == typeArgumentTexts.Count)
            {
                for (int index = 0; index < typeParameterNames.Count; index++)
                {
                    if (ReturnType.TypeName == typeParameterNames[index])
                    {
                        string typeName, typeArguments, arraySuffix;
                        MethodCallLocator.SplitType(typeArgumentTexts[index], out typeName, out typeArguments, out arraySuffix);
                        ReturnType = new VariableType(typeName, typeArguments, arraySuffix, new ConversionContext());
                        return;
                    }
                }
            }
        }
    }
}

/// <summary>
/// What the symbol table records of a method or constructor: its name and owner, its kind and
/// its parameters, which decide which calls are calls to it.
/// </summary>
internal abstract class MemberDeclarationInfo
{
    /// <summary>
    /// ScopeKey and PackageName are read from ConversionContext.Current, so they describe whatever
    /// type the context points at during construction. ClassName starts empty for subclasses to
    /// set. Modifiers is "static" or "".
    /// </summary>
    protected MemberDeclarationInfo(string name, bool isConstructor, bool isStatic, bool isGenerated, string ownerTypeName, bool hasReturnType, bool isPrivate, bool isOverridable,
        int parameterCount, int requiredParameterCount, List<MethodParameter> parameters, bool hasVarArgs)
    {
        Name = name;
        IsConstructor = isConstructor;
        IsStatic = isStatic;
        IsGenerated = isGenerated;
        OwnerTypeName = ownerTypeName;
        HasReturnType = hasReturnType;
        IsPrivate = isPrivate;
        ParameterCount = parameterCount;
        RequiredParameterCount = requiredParameterCount;
        Parameters = parameters;
        CallInfo = new CallSignature(parameterCount, requiredParameterCount, hasVarArgs);
        ScopeKey = ConversionContext.Current.TypePath;
        PackageName = ConversionContext.Current.PackageName;
        ClassName = "";
        Modifiers = isStatic ? JavaKeywords.STATIC_KEYWORD : "";
    }

    public string Name { get; }
    public bool IsConstructor { get; }
    public bool IsStatic { get; }
    public bool IsGenerated { get; }
    public bool IsPrivate { get; }
    public string OwnerTypeName { get; }
    public bool HasReturnType { get; }
    public int ParameterCount { get; }
    public int RequiredParameterCount { get; }
    public List<MethodParameter> Parameters { get; protected set; }
    public CallSignature CallInfo { get; }
    public string Modifiers { get; }
    public string PackageName { get; }

    /// <summary>
    /// The path of the type that declares the member; "" for a method outside any class.
    /// </summary>
    public string ScopeKey { get; protected set; }

    public string ClassName { get; protected set; }

    /// <summary>
    /// A method declared outside any class is a module-level function, called by its bare name.
    /// </summary>
    public bool CanBeGlobal => ScopeKey.Length == 0;

    /// <summary>
    /// Example: three parameters with varargs gives 2; without varargs the value is -1.
    /// </summary>
    public int VarArgsIndex => CallInfo.HasVarArgs ? ParameterCount - 1 : -1;

    /// <summary>
    /// A new list is built on each access, so changing it does not affect Parameters.
    /// </summary>
    public List<string> ParameterNames => Parameters == null ? new List<string>() : Parameters.ConvertAll(parameter => parameter.Name);

    /// <summary>
    /// Java parameters have no default values, so each entry is "".
    /// </summary>
    public List<string> ParameterDefaults => Parameters == null ? new List<string>() : Parameters.ConvertAll(parameter => "");

    public int TypeParameterCount { get; protected set; }

    public virtual bool HasReturnTypeInfo => false;

    public virtual bool TryGetReturnType(string text, bool isArrayAccess, out string typeName, out string typeArguments, out string arraySuffix)
    {
        typeName = typeArguments = arraySuffix = "";
        return false;
    }

    public virtual bool TryGetElementType(string text, out string typeName, out string typeArguments, out string arraySuffix)
    {
        typeName = typeArguments = arraySuffix = "";
        return false;
    }

    /// <summary>
    /// A shallow copy: lists and parameter objects are shared with the original.
    /// </summary>
    public MemberDeclarationInfo Copy => (MemberDeclarationInfo)MemberwiseClone();
}

/// <summary>
/// How many arguments a call to a method may pass.
/// </summary>
internal sealed class CallSignature
{
    public CallSignature(int parameterCount, int requiredParameterCount, bool hasVarArgs)
    {
        ParameterCount = parameterCount;
        RequiredParameterCount = requiredParameterCount;
        HasVarArgs = hasVarArgs;
    }

    public int ParameterCount { get; }
    public int RequiredParameterCount { get; }
    public bool HasVarArgs { get; }

    /// <summary>
    /// Example: with varargs and one required parameter, 1 or 5 arguments pass and 0 fails. Without
    /// varargs and two parameters, only exactly 2 passes.
    /// </summary>
    public bool Accepts(int argumentCount)
    {
        return HasVarArgs ? argumentCount >= RequiredParameterCount : argumentCount == ParameterCount;
    }
}

/// <summary>
/// One parameter of a recorded method.
/// </summary>
internal sealed class MethodParameter
{
    public MethodParameter(string name, string typeName, string arraySuffix, string typeArguments, TypeReference type, bool isVarArgs)
    {
        Name = name;
        TypeName = typeName;
        ArraySuffix = arraySuffix;
        TypeArguments = typeArguments;
        Type = type;
        IsVarArgs = isVarArgs;
    }

    public string Name { get; }
    public string TypeName { get; private set; }
    public string TypeArguments { get; private set; }
    public string ArraySuffix { get; private set; }
    public TypeReference Type { get; private set; }
    public bool IsVarArgs { get; }

    public MethodParameter Copy => (MethodParameter)MemberwiseClone();

    /// <summary>
    /// The TypeReference is rebuilt from the new parts, so it stays consistent with TypeName,
    /// TypeArguments and ArraySuffix.
    /// </summary>
    public void SetType(string typeName, string typeArguments, string arraySuffix)
    {
        TypeName = typeName;
        TypeArguments = typeArguments;
        ArraySuffix = arraySuffix;
        Type = new TypeReference(typeName, typeArguments, arraySuffix);
    }

    /// <summary>
    /// The converter of the values passed for the parameter; a parameter of a type parameter of
    /// the method's class takes the call's type argument for it.
    /// </summary>
    public ValueConverter GetValueConverter(string qualifier, string typeArguments)
    {
        string typeName = TypeName;
        // A one-letter upper-case type name counts as a type parameter. When the call has type
        // arguments, the name is replaced with GenericHelper.FirstTypeArgument of them. The
        // parameter's own TypeArguments and ArraySuffix are kept.
        if (typeArguments.Length > 0 && typeName.Length == 1 && char.IsUpper(typeName[0]))
            typeName = GenericHelper.FirstTypeArgument(typeArguments);
        return typeName.Length == 0 ? null : new ValueConverter(typeName, TypeArguments, ArraySuffix);
    }
}

/// <summary>
/// Decides whether a name in a line is a call to a given method.
/// </summary>
internal static class MethodCallLocator
{
    /// <summary>
    /// True when the name at position is called with a number of arguments that the method
    /// accepts, and stands where the level allows: a class-level call is bare or qualified by
    /// this, super or the class name; a global call may have any qualifier. Explicit type
    /// arguments after the name are returned; callStart and callEnd span the qualifier through
    /// the closing parenthesis.
    /// </summary>
    /// <summary>
    /// The '(' of the argument list after the name at position, past any type arguments, which
    /// typeArguments gets; -1 when no argument list follows.
    /// </summary>
    public static int FindArgumentList(string code, int position, string name, out string typeArguments)
    {
        // Example: "foo<T> (x)" with position at "f": '<' is at 3 and its match at 5, so
        // typeArguments is "<T>". The space is skipped, and the '(' at 7 is returned.
        typeArguments = "";
        int index = position + name.Length;
        if (index < code.Length && code[index] == '<')
        {
            int close = Brackets.FindClosingAngle(code, index);
            if (close < 0)
                return -1;
            typeArguments = code.Substring(index, close + 1 - index);
            index = close + 1;
        }
        while (index < code.Length && code[index] == ' ')
            index++;
        return index < code.Length && code[index] == '(' ? index : -1;
    }

    public static void SplitType(string typeText, out string typeName, out string typeArguments, out string arraySuffix)
    {
        CodeAnalysis.SplitType(typeText, out typeName, out typeArguments, out arraySuffix);
    }

    /// <summary>
    /// Every out value is set before any early return, so a false result leaves an empty qualifier
    /// and type arguments, with both positions at position.
    /// </summary>
    public static bool IsMethodCall(string code, string name, int position, VariableScope level, bool isStatic, string className, string modifiers, string packageName,
        out string qualifier, out string typeArguments, string callerClassName, out int callStart, out int callEnd, CallSignature callInfo, bool isStaticContext,
        CodeOrigin origin, List<MethodParameter> parameters, List<string> parameterNames, List<string> parameterDefaults)
    {
        qualifier = "";
        typeArguments = "";
        callStart = position;
        callEnd = position;
        // A negative position (the name was not found) or a name that is only part of a longer
        // identifier is rejected.
        if (position < 0 || !TextUtilities.IsIdentifierAt(code, position, name, false, true, true))
            return false;
        int paren = position + name.Length;
        if (paren < code.Length && code[paren] == '<')
        {
            int close = Brackets.FindClosingAngle(code, paren);
            if (close < 0)
                return false;
            typeArguments = code.Substring(paren, close + 1 - paren);
            paren = close + 1;
        }
        while (paren < code.Length && code[paren] == ' ')
            paren++;
        if (paren >= code.Length || code[paren] != '(')
            return false;
        int closeParen = Brackets.FindClosing(code, paren);
        if (closeParen < 0)
            return false;
        string arguments = Brackets.TextBetween(code, paren);
        // Empty or blank parentheses count as zero arguments; otherwise only top-level commas
        // split, so "a, g(b, c)" counts 2.
        int argumentCount = arguments.Trim().Length == 0 ? 0 : TextUtilities.SplitOutsideBrackets(arguments, ',', false).Length;
        if (!callInfo.Accepts(argumentCount))
            return false;
        // A name preceded by a dot is qualified. The qualifier is the identifier just before that
        // dot.
        if (TextUtilities.PreviousNonSpaceChar(code, position - 1) == '.')
        {
            int dot = code.LastIndexOf('.', position - 1);
            qualifier = Expressions.IdentifierBefore(code, dot + 1);
            // Below global level, only this, super, the method's class or the caller's class may
            // qualify the call. Any other qualifier means a different object's method.
            if (level != VariableScope.Global && qualifier != JavaKeywords.THIS_KEYWORD && qualifier != JavaKeywords.SUPER_KEYWORD && qualifier != className && qualifier != callerClassName)
                return false;
            // Example: in "this.run(x)" with the name at 5, the dot is at 4 and the qualifier is
            // "this". callStart becomes 0, and callEnd is one past ')'.
            callStart = dot - qualifier.Length;
        }
        callEnd = closeParen + 1;
        return true;
    }
}
