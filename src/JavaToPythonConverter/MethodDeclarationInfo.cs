using System.Collections.Generic;

namespace JavaToPythonConverter
{
    internal class MethodDeclarationInfo : MemberDeclarationInfo
    {
        public ReturnTypeInfo ReturnType { get; private set; }

        public MemberOrigin Origin { get; private set; }

        public string ModuleName { get; private set; }

        public bool IsSynchronized { get; private set; }

        public bool IsNative { get; private set; }

        public bool IsAbstract { get; private set; }

        public string FileName { get; private set; }

        public MethodDeclarationInfo(string name, string declaringType, bool isStatic, bool isAbstract, string returnTypeArguments, string returnTypeArraySuffix,
            bool isPublic, bool isPrivate, bool isConstructor, int startPosition, int endPosition, List<MethodParameter> parameters, bool hasVarArgs,
            string returnTypeName, MemberOrigin origin, string moduleName, bool isSynchronized, bool isNative)
            : base(name, isConstructor, isStatic, false, declaringType, isPublic, isPrivate, false, startPosition, endPosition, parameters, hasVarArgs)
        {
            // The file, class name and scope key come from the converter state at construction
            // time, so this must be built while the declaring class is the current scope.
            FileName = App.CurrentFileName.Trim();
            if (ScopeKey.Length > 0)
            {
                ClassName = ClassIdentifiersAttachedToScope.Instance.CurrentTypeName;
            }
            else
            {
                ClassName = "";
            }
            IsAbstract = isAbstract;
            SetOrigin(origin, moduleName);
            IsSynchronized = isSynchronized;
            IsNative = isNative;
            if (HasReturnType)
            {
                ReturnType = new ReturnTypeInfo(returnTypeName, returnTypeArguments, returnTypeArraySuffix, new TypeArgumentList(returnTypeName, returnTypeArguments));
            }
        }

        public new MethodDeclarationInfo Copy
        {
            get
            {
                return (MethodDeclarationInfo)base.Copy;
            }
        }

        public void ClearModuleName()
        {
            ModuleName = "";
        }

        public void SetModuleName(string moduleName)
        {
            ModuleName = moduleName;
        }

        public override bool HasReturnTypeInfo
        {
            get
            {
                return ReturnType != null;
            }
        }

        /// <summary>
        /// Callers must check HasReturnTypeInfo first; ReturnType is null for members without a
        /// return type.
        /// </summary>
        public override bool TryGetReturnType(string text, bool isArrayAccess, out string typeName, out string typeArguments, out string arraySuffix)
        {
            return ReturnType.TryGetReturnType(text, isArrayAccess, out typeName, out typeArguments, out arraySuffix, false);
        }

        public override bool TryGetElementType(string text, out string typeName, out string typeArguments, out string arraySuffix)
        {
            return ReturnType.TryGetElementType(text, out typeName, out typeArguments, out arraySuffix, false);
        }

        public void SetOrigin(MemberOrigin origin, string moduleName)
        {
            Origin = origin;
            ModuleName = moduleName;
        }

        public void AssignScopeKey()
        {
            ScopeKey = ClassIdentifiersAttachedToScope.Instance.GetCurrentScopeKey();
        }

        public void AssignClassName()
        {
            ClassName = ClassIdentifiersAttachedToScope.Instance.CurrentTypeName;
        }

        public bool ConvertGlobalCall(ref string code, string callerName, ref int position, bool isStaticContext, List<ImportReference> imports, ConversionEngine.Options options)
        {
            string qualifier, typeArguments;
            int callStart, callEnd;
            // Constructors and members without a scope key are never converted as global calls.
            if (!IsConstructor && ScopeKey.Length > 0
                && MethodCallLocator.IsMethodCall(code, Name, position, CallLevel.Global, IsStatic, ClassName, Modifiers, PackageName, out qualifier, out typeArguments,
                    callerName, out callStart, out callEnd, CallInfo, isStaticContext, CodeOrigin.UserCode, Parameters, ParameterNames, ParameterDefaults)
                && ConvertCall(ref code, Name, qualifier, typeArguments, false, 0, ref callStart, ref position, ref callEnd, imports, options))
            {
                return true;
            }
            return false;
        }

        public void ConvertClassLevelCalls(ref string code, string callerClassName, bool isStaticContext, List<ImportReference> imports, ConversionEngine.Options options)
        {
            if (TextHelper.IndexOfWord(code, Name, 0, false, true) > -1)
            {
                ConvertAllCalls(ref code, Name, CallLevel.ClassLevel, callerClassName, isStaticContext, false, 0, imports, options);
            }
        }

        public void ConvertCalls(ref string code, string globalCallerName, string callerClassName, int nestingDepth, bool isStaticContext,
            List<ImportReference> imports, ConversionEngine.Options options)
        {
            // Constructor calls go through ConvertConstructorCall, ThisCall or SuperCall instead.
            if (IsConstructor)
            {
                return;
            }
            if (TypeDeclarations.Instance.IsExcludedMethod(Name))
            {
                return;
            }
            if (IsStatic)
            {
                if (TextHelper.IndexOfWord(code, Name, 0, false, true) > -1)
                {
                    ConvertAllCalls(ref code, Name, CallLevel.ClassLevel, callerClassName, isStaticContext, false, nestingDepth, imports, options);
                }
            }
            else
            {
                // Instance methods are tried first as global calls and then as class-level calls
                // qualified with outer-instance prefixes up to nestingDepth.
                if (CanBeGlobal && TextHelper.IndexOfWord(code, Name, 0, false, true) > -1)
                {
                    ConvertAllCalls(ref code, Name, CallLevel.Global, globalCallerName, isStaticContext, false, 0, imports, options);
                }
                if (TextHelper.IndexOfText(code, Name, 0, true) > -1)
                {
                    ConvertAllCalls(ref code, Name, CallLevel.ClassLevel, callerClassName, isStaticContext, true, nestingDepth, imports, options);
                }
            }
        }

        public bool ConvertThisCall(ref string code, string callerClassName, bool isStaticContext, List<ImportReference> imports, ConversionEngine.Options options)
        {
            int position = TextHelper.IndexOfText(code, Keywords.This + "(", 0, true);
            string qualifier, typeArguments;
            int callStart, callEnd;
            if (position > -1
                && MethodCallLocator.IsMethodCall(code, Keywords.This, position, CallLevel.ClassLevel, IsStatic, ClassName, Modifiers, PackageName, out qualifier, out typeArguments,
                    callerClassName, out callStart, out callEnd, CallInfo, isStaticContext, CodeOrigin.UserCode, Parameters, ParameterNames, ParameterDefaults)
                && ConvertCall(ref code, Keywords.This, qualifier, typeArguments, false, 0, ref callStart, ref position, ref callEnd, imports, options))
            {
                return true;
            }
            return false;
        }

        public bool ConvertSuperCall(ref string code, string callerClassName, string className, bool isStaticContext, int position,
            List<ImportReference> imports, ConversionEngine.Options options)
        {
            string qualifier, typeArguments;
            int callStart, callEnd;
            // Only the constructor declared in the class named by className handles the super
            // call.
            if (IsConstructor && ClassName == className
                && MethodCallLocator.IsMethodCall(code, Keywords.Super, position, CallLevel.ClassLevel, IsStatic, ClassName, Modifiers, PackageName, out qualifier, out typeArguments,
                    callerClassName, out callStart, out callEnd, CallInfo, isStaticContext, CodeOrigin.UserCode, Parameters, ParameterNames, ParameterDefaults)
                && ConvertCall(ref code, Keywords.Super, qualifier, typeArguments, false, 0, ref callStart, ref position, ref callEnd, imports, options))
            {
                return true;
            }
            return false;
        }

        public bool ConvertConstructorCall(ref string code, string callerClassName, string typeName, int startPosition, bool isStaticContext,
            List<ImportReference> imports, ConversionEngine.Options options)
        {
            if (IsConstructor && ScopeKey.Length > 0)
            {
                int position = TextHelper.IndexOfWord(code, typeName, startPosition, false, true);
                string qualifier, typeArguments;
                int callStart, callEnd;
                if (MethodCallLocator.IsMethodCall(code, typeName, position, CallLevel.ClassLevel, IsStatic, ClassName, Modifiers, PackageName, out qualifier, out typeArguments,
                        callerClassName, out callStart, out callEnd, CallInfo, isStaticContext, CodeOrigin.UserCode, Parameters, ParameterNames, ParameterDefaults)
                    && ConvertCall(ref code, typeName, qualifier, typeArguments, false, 0, ref callStart, ref position, ref callEnd, imports, options))
                {
                    return true;
                }
            }
            return false;
        }

        private void ConvertAllCalls(ref string code, string name, CallLevel level, string callerClassName, bool isStaticContext, bool qualifyWithOuterInstance,
            int nestingDepth, List<ImportReference> imports, ConversionEngine.Options options)
        {
            int position = -1;
            // Each search restarts one character after the last match, and ConvertCall advances
            // position past inserted prefixes, so an inserted text is not matched again.
            while ((position = TextHelper.IndexOfWord(code, name, position + 1, false, true)) > -1)
            {
                if (App.CancelRequested)
                {
                    return;
                }
                string qualifier, typeArguments;
                int callStart, callEnd;
                if (MethodCallLocator.IsMethodCall(code, name, position, level, IsStatic, ClassName, Modifiers, PackageName, out qualifier, out typeArguments,
                    callerClassName, out callStart, out callEnd, CallInfo, isStaticContext, CodeOrigin.UserCode, Parameters, ParameterNames, ParameterDefaults))
                {
                    ConvertCall(ref code, name, qualifier, typeArguments, qualifyWithOuterInstance, nestingDepth, ref callStart, ref position, ref callEnd, imports, options);
                    // When the name still starts at position and no qualifier was found, the
                    // class-level call is handed to QualifyCall for further qualification.
                    if (qualifier.Length == 0 && level == CallLevel.ClassLevel && position < code.Length && TextHelper.IsWordAt(code, position, name, false, true, true))
                    {
                        TypeDeclarations.Instance.QualifyCall(ref code, position, callerClassName, isStaticContext, options);
                    }
                }
            }
        }

        private bool ConvertCall(ref string code, string name, string qualifier, string typeArguments, bool qualifyWithOuterInstance, int nestingDepth,
            ref int callStart, ref int position, ref int callEnd, List<ImportReference> imports, ConversionEngine.Options options)
        {
            // With QualifyStaticCalls set, an unqualified static call gains the class name, e.g.
            // "max(a)" in class Util becomes "Util.max(a)"; position and callEnd shift by the 5
            // inserted characters.
            if (qualifier.Length == 0 && options.QualifyStaticCalls && IsStatic && ClassName.Length > 0)
            {
                qualifier = ClassName;
                string classPrefix = ClassName + ".";
                code = code.Insert(position, classPrefix);
                position += classPrefix.Length;
                callEnd += classPrefix.Length;
            }

            // Explicit type arguments such as "<String>" are stripped from the call name, and
            // callEnd shrinks by their length.
            if (typeArguments.Length > 0)
            {
                code = TextHelper.ReplaceWord(code, name + typeArguments, name, false, false, true);
                callEnd -= typeArguments.Length;
            }

            if (IsStatic && qualifier.Length > 0)
            {
                OuterClassHelper.QualifyStaticCall(ref code, ClassName, ref qualifier, ref callStart, ref position, ref callEnd);
            }

            if (ReturnType != null)
            {
                // Without explicit type arguments on a generic method, they are inferred from the
                // call's arguments so the return type can still be resolved.
                if (HasReturnType && typeArguments.Length == 0 && TypeParameterCount > 0)
                {
                    typeArguments = TypeArgumentInference.Infer(code, position, callEnd, Parameters);
                }
                int previousCallStart = callStart;
                ReturnType.ConvertCall(ref code, qualifier, ref callStart, ref callEnd, typeArguments);
                // ReturnType.ConvertCall may insert text before the name, so position is moved by
                // the same amount as callStart.
                position += callStart - previousCallStart;
            }

            // Every later step first checks that the name is still at position, since earlier
            // steps may have rewritten the call.
            if (position < code.Length && TextHelper.IsWordAt(code, position, name, false, true, true))
            {
                if (qualifyWithOuterInstance && qualifier != OuterClassHelper.OuterInstanceName)
                {
                    // One outer-instance prefix is added per nesting level; with depth 2 the call
                    // gets the prefix twice, and the qualifier becomes that prefix without its
                    // final dot.
                    string outerPrefix = TextHelper.Repeat(nestingDepth, OuterClassHelper.OuterInstanceName + ".");
                    code = code.Insert(position, outerPrefix);
                    position += outerPrefix.Length;
                    callEnd += outerPrefix.Length;
                    qualifier = outerPrefix.TrimEnd('.');
                }
            }

            if (Parameters != null && position < code.Length && TextHelper.IsWordAt(code, position, name, false, true, true))
            {
                int openParenPosition = ArgumentListParser.FindArgumentList(code, position, name, out typeArguments);
                // No argument list after the name means this is not a call, and the caller reports
                // failure.
                if (openParenPosition == -1)
                {
                    return false;
                }

                string arguments = Brackets.GetContents(code, openParenPosition);
                if (arguments.Length > 0)
                {
                    // Arguments are split only on commas outside brackets, so nested calls and
                    // generics stay whole.
                    string[] argumentList = TextHelper.SplitOutsideBrackets(arguments, ',', false);
                    string convertedArguments = "";
                    bool changed = false;
                    for (int index = 0; index < argumentList.Length; index++)
                    {
                        if (index > 0)
                        {
                            convertedArguments += ", ";
                        }
                        string argument = argumentList[index].Trim();
                        ArgumentConverter converter;
                        if (CallInfo.HasVarArgs)
                        {
                            bool isArrayArgument = false;
                            string parsedType, parsedTypeArguments, parsedArraySuffix;
                            // A trailing array creation in the varargs slot is passed through
                            // unchanged, since it already supplies the whole varargs array.
                            if (index == VarArgsIndex && index == argumentList.Length - 1
                                && ExpressionParser.TryParseArrayCreation(argument, out parsedType, out parsedTypeArguments, out parsedArraySuffix, false, false)
                                && parsedArraySuffix.Length > 0)
                            {
                                isArrayArgument = true;
                            }
                            // Every argument from the varargs index on is converted with the
                            // varargs element type, not with its own parameter.
                            if (index >= VarArgsIndex)
                            {
                                if (!isArrayArgument)
                                {
                                    ArgumentConverter varArgsConverter = new ArgumentConverter(Parameters[VarArgsIndex].TypeName, Parameters[VarArgsIndex].TypeArguments, "");
                                    if (varArgsConverter.Convert(ref argument, false))
                                    {
                                        changed = true;
                                    }
                                }
                                convertedArguments += argument;
                                continue;
                            }
                        }
                        converter = Parameters[index].GetArgumentConverter(qualifier, typeArguments);
                        if (converter != null && converter.Convert(ref argument, false))
                        {
                            changed = true;
                        }
                        convertedArguments += argument;
                    }

                    // The argument text is rewritten only if some argument changed, leaving the
                    // original spacing otherwise.
                    if (changed)
                    {
                        int closeParenPosition = Brackets.FindClosing(code, openParenPosition);
                        if (closeParenPosition > -1)
                        {
                            code = TextHelper.ReplaceRange(code, openParenPosition + 1, closeParenPosition - openParenPosition - 1, convertedArguments);
                        }
                    }
                }
            }

            if (position < code.Length && TextHelper.IsWordAt(code, position, name, false, true, true))
            {
                if (IsConstructor)
                {
                    // Python has no "new", so it is removed before a constructor call.
                    if (TextHelper.IsWordBefore(code, position - 1, "new", true, false, true))
                    {
                        int newPosition = TextSearch.LastIndexOf(code, "new ", position);
                        code = code.Remove(newPosition, "new ".Length);
                    }
                }
                else
                {
                    string selfQualifier = "";
                    // A method from another module records an import; an unqualified instance call
                    // gets the self qualifier, replacing any earlier import under the same name
                    // and qualifier.
                    if (ModuleName.Length > 0)
                    {
                        if (qualifier.Length == 0 && !IsStatic)
                        {
                            selfQualifier = Keywords.This;
                            ImportReferences.RemoveExisting(Name, selfQualifier, imports);
                            imports.Add(new ImportReference(selfQualifier, Name, ModuleName, true));
                        }
                        else
                        {
                            imports.Add(new ImportReference(qualifier, Name, ModuleName, true));
                        }
                    }
                    else if (qualifier.Length == 0 && !IsStatic)
                    {
                        selfQualifier = Keywords.This;
                    }

                    // Unqualified instance calls are prefixed with the self keyword so they
                    // resolve on the instance.
                    if (selfQualifier.Length > 0)
                    {
                        code = code.Insert(position, selfQualifier + ".");
                        position += (selfQualifier + ".").Length;
                    }
                }
            }

            if (typeArguments.Length > 0)
            {
                // Leftover type arguments are removed only when found between callStart and
                // callEnd, so identical text elsewhere is kept.
                int typeArgumentsPosition = TextSearch.IndexOf(code, typeArguments, callStart);
                if (typeArgumentsPosition > -1 && typeArgumentsPosition < callEnd)
                {
                    code = code.Remove(typeArgumentsPosition, typeArguments.Length);
                    callEnd -= typeArguments.Length;
                }
            }

            return true;
        }

        public void ReplaceParameterTypeArguments(List<string> typeParameterNames, List<string> typeArgumentTexts)
        {
            if (Parameters == null || Parameters.Count == 0)
            {
                return;
            }

            // Type names are substituted only when names and arguments pair one to one; parameters
            // are copied first so the shared originals are not changed.
            if (typeParameterNames != null && typeArgumentTexts != null && typeParameterNames.Count == typeArgumentTexts.Count)
            {
                List<MethodParameter> replacedParameters = new List<MethodParameter>();
                for (int parameterIndex = 0; parameterIndex < Parameters.Count; parameterIndex++)
                {
                    MethodParameter parameter = Parameters[parameterIndex].Copy;
                    replacedParameters.Add(parameter);
                    for (int nameIndex = 0; nameIndex < typeParameterNames.Count; nameIndex++)
                    {
                        // Only a parameter whose whole type name equals a type parameter is
                        // replaced; the first matching name wins.
                        if (Parameters[parameterIndex].TypeName == typeParameterNames[nameIndex])
                        {
                            string typeName, typeArguments, arraySuffix;
                            ArgumentListParser.SplitType(typeArgumentTexts[nameIndex], out typeName, out typeArguments, out arraySuffix);
                            parameter.SetType(typeName, typeArguments, arraySuffix);
                            break;
                        }
                    }
                }
                Parameters = replacedParameters;
            }
        }

        public void ReplaceReturnTypeArgument(List<string> typeParameterNames, List<string> typeArgumentTexts)
        {
            if (typeParameterNames != null && typeArgumentTexts != null && typeParameterNames.Count == typeArgumentTexts.Count)
            {
                for (int index = 0; index < typeParameterNames.Count; index++)
                {
                    // Only a return type that is itself a type parameter is replaced, and its type
                    // argument list is reset to empty.
                    if (ReturnType.TypeName == typeParameterNames[index])
                    {
                        string typeName, typeArguments, arraySuffix;
                        ArgumentListParser.SplitType(typeArgumentTexts[index], out typeName, out typeArguments, out arraySuffix);
                        ReturnType = new ReturnTypeInfo(typeName, typeArguments, arraySuffix, new TypeArgumentList());
                        return;
                    }
                }
            }
        }
    }
}
