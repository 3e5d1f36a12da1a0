using System.Collections.Generic;

namespace JavaToPythonConverter
{
    class PythonVariable : VariableBase
    {
        public TypeInfo VariableType{get; private set;}
        
        public ScopeInfo Scope{get; private set;}
        public string DeclaringMethod{get; private set;}
        public bool IsReadOnly{get; private set;}
        
        public PythonVariable(string name, bool isStaticMember, string declaringClass, bool isField, bool isReadOnly, bool useOwnerClass, ScopeInfo scope, string declaringMethod, int position, bool isParameter, bool isLocal, string typeName, string typeArguments, string fullTypeName) : base(name, isStaticMember, isParameter, isLocal, isField, declaringClass, position)
        {
            // Members with an owner class are qualified either by that class or by the class
            // currently being converted. With no owner class, the qualifier is empty.
            if (OwnerClass.Length > 0)
            {
                if (useOwnerClass)
                    Qualifier = OwnerClass;
                else
                    Qualifier = ClassTracker.Instance.CurrentClassName;
            }
            else
                Qualifier = "";
            
            IsReadOnly = isReadOnly;
            SetScope(scope, declaringMethod);
            VariableType = new TypeInfo(fullTypeName, typeName, typeArguments, new TypeMembers(fullTypeName, typeName));
        }
        
        public new PythonVariable Original {get{return (PythonVariable) base.Original;}}
        
        public void ClearDeclaringMethod()
        {
            DeclaringMethod = "";
        }
        
        public void SetDeclaringMethod(string methodName)
        {
            DeclaringMethod = methodName;
        }
        
        public override bool TryGetMemberType(string memberName, bool isMethod, out string typeName, out string typeArguments, out string fullTypeName)
        {
            return VariableType.TryGetMemberType(memberName, isMethod, out typeName, out typeArguments, out fullTypeName, false);
        }
        
        public override bool TryGetMethodReturnType(string methodName, out string typeName, out string typeArguments, out string fullTypeName)
        {
            return VariableType.TryGetMethodReturnType(methodName, out typeName, out typeArguments, out fullTypeName, false);
        }
        
        public string DeclaringMethodName {get{return DeclaringMethod;}}
        
        public void SetScope(ScopeInfo scope, string declaringMethod)
        {
            Scope = scope;
            DeclaringMethod = declaringMethod;
        }

        /// <summary>
        /// A reference is qualified only when the variable has an owner class and the resolver
        /// accepts the occurrence at index as a global reference. index is updated past any
        /// inserted text.
        /// </summary>
        public bool TryQualifyGlobalReference(ref string code, string className, ref int index, bool isAssignment, List<GlobalDeclaration> declarations, ConversionState.BlockContext context)
        {
            string qualifier;
            int start, end;

            // The resolver reports the qualifier along with the start and end of the whole
            // reference, and QualifyReference then rewrites that span.
            if (OwnerClass.Length > 0 && ReferenceResolver.TryResolve(code, Name, index, VariableScope.Global, IsStatic, Qualifier, OuterClasses, BaseClasses, out qualifier, className, out start, out end, isAssignment, CodeOrigin.UserCode, false))
            {
                QualifyReference(ref code, qualifier, false, 0, ref start, ref index, ref end, declarations, context);
                return true;
            }

            return false;
        }

        public void QualifyClassLevelReferences(ref string code, string className, bool isAssignment, List<GlobalDeclaration> declarations, ConversionState.BlockContext context)
        {
            if (StringHelper.IndexOfIdentifier(code, Name, 0, false, true) > -1)
                QualifyAllReferences(ref code, VariableScope.ClassLevel, className, isAssignment, false, 0, declarations, context);
        }

        public void QualifyReferences(ref string code, string className, string outerClassName, int nestingDepth, bool isAssignment, List<GlobalDeclaration> declarations, ConversionState.BlockContext context)
        {
            // Built-in and reserved names are never qualified, so references to them stay exactly
            // as written.
            if (ReferenceConverter.Instance.IsBuiltInName(Name))
                return;
            if (ReferenceConverter.Instance.IsReservedName(Name))
                return;
            
            if (IsStatic)
            {
                if (StringHelper.IndexOfIdentifier(code, Name, 0, false, true) > -1)
                    QualifyAllReferences(ref code, VariableScope.ClassLevel, outerClassName, isAssignment, false, nestingDepth, declarations, context);
            }
            else
            {
                if (AllowGlobalReferences && StringHelper.IndexOfIdentifier(code, Name, 0, false, true) > -1)
                    QualifyAllReferences(ref code, VariableScope.Global, className, isAssignment, false, 0, declarations, context);

                // "self" and "cls" are never given class-level qualification. Only unqualified
                // occurrences are searched here, and they receive the outer-instance prefix for
                // the given nesting depth.
                if (Name != PythonKeywords.Self && Name != PythonKeywords.Cls && StringHelper.IndexOfUnqualifiedIdentifier(code, Name, 0, true) > -1)
                    QualifyAllReferences(ref code, VariableScope.ClassLevel, outerClassName, isAssignment, true, nestingDepth, declarations, context);
            }
        }

        public void QualifyLocalReferences(ref string code, string className, bool isAssignment, List<GlobalDeclaration> declarations, ConversionState.BlockContext context)
        {
            if (StringHelper.IndexOfUnqualifiedIdentifier(code, Name, 0, true) > -1)
                QualifyAllReferences(ref code, VariableScope.Local, className, isAssignment, false, 0, declarations, context);
        }

        private void QualifyAllReferences(ref string code, VariableScope scope, string className, bool isAssignment, bool addOuterPrefix, int nestingDepth, List<GlobalDeclaration> declarations, ConversionState.BlockContext context)
        {
            int index = -1;
            string qualifier;
            int start, end;

            // Each search starts one character past the previous match. Because QualifyReference
            // moves index past any text it inserts, the same reference is never matched twice.
            while ((index = StringHelper.IndexOfIdentifier(code, Name, index + 1, false, true)) > -1)
            {
                if (App.cancelled)
                    return;
                
                if (ReferenceResolver.TryResolve(code, Name, index, scope, IsStatic, Qualifier, OuterClasses, BaseClasses, out qualifier, className, out start, out end, isAssignment, CodeOrigin.UserCode, false))
                {
                    QualifyReference(ref code, qualifier, addOuterPrefix, nestingDepth, ref start, ref index, ref end, declarations, context);
                    
                    // The name can still be bare after qualification at class level when no
                    // qualifier was found. In that case the reference is passed on as unresolved.
                    // "this" and "super" are left unchanged.
                    if (qualifier.Length == 0 && scope == VariableScope.ClassLevel && Name != "this" && Name != "super" && index < code.Length && StringHelper.IsIdentifierAt(code, index, Name, false, true, true))
                        ReferenceConverter.Instance.QualifyUnresolvedReference(ref code, index, className, isAssignment, context);
                }
            }
        }

        private void QualifyReference(ref string code, string qualifier, bool addOuterPrefix, int nestingDepth, ref int start, ref int index, ref int end, List<GlobalDeclaration> declarations, ConversionState.BlockContext context)
        {
            int previousStart;

            // A static member with no resolved qualifier gets its class name inserted when the
            // block requires it. index and end are moved past the inserted prefix so later checks
            // still find the bare name.
            if (qualifier.Length == 0 && context.RequiresClassQualifier && IsStatic && Qualifier.Length > 0)
            {
                qualifier = Qualifier;
                string prefix = Qualifier + ".";
                code = code.Insert(index, prefix);
                index += prefix.Length;
                end += prefix.Length;
            }

            previousStart = start;
            VariableType.ConvertMemberReferences(ref code, qualifier, ref start, ref end, "");
            // ConvertMemberReferences may insert or remove text before the name, so index is moved
            // by the same amount that start moved, keeping it on the name.
            index += (start - previousStart);

            if (IsStatic && qualifier.Length > 0 && index < code.Length && StringHelper.IsIdentifierAt(code, index, Name, false, true, true))
                StatementConverter.QualifyStaticReference(ref code, Qualifier, ref qualifier, ref start, ref index, ref end);

            // Past this point the reference still counts only if the bare name remains at index;
            // inserted prefixes or rewritten member access can move it away, so each block
            // re-checks before it inserts anything.
            if (index < code.Length && StringHelper.IsIdentifierAt(code, index, Name, false, true, true))
            {
                // No outer prefix is added when the name or its qualifier is already the outer
                // instance, so that reference is not qualified twice.
                if (addOuterPrefix && Name != StatementConverter.OuterInstanceName && qualifier != StatementConverter.OuterInstanceName)
                {
                    // The outer-instance prefix is repeated once per nesting level, so a depth of
                    // 2 gives two copies of OuterInstanceName, each followed by a dot. A depth of
                    // 0 inserts nothing, yet qualifier is still overwritten with the empty trimmed
                    // text.
                    string outerPrefix = StringHelper.Repeat(nestingDepth, StatementConverter.OuterInstanceName + ".");
                    code = code.Insert(index, outerPrefix);
                    index += outerPrefix.Length;
                    end += outerPrefix.Length;
                    qualifier = outerPrefix.TrimEnd(new[]{'.'});
                }
            }

            if (Name != "this" && Name != "super" && index < code.Length && StringHelper.IsIdentifierAt(code, index, Name, false, true, true))
            {
                string instancePrefix = "";

                // When a declaring method is known, a global declaration is recorded for it.
                // Instance members that have no qualifier are recorded against "self" and are also
                // registered with the tracker.
                if (DeclaringMethod.Length > 0)
                {
                    if (IsInstanceMember && qualifier.Length == 0 && !IsStatic)
                    {
                        instancePrefix = PythonKeywords.Self;
                        GlobalDeclarationTracker.Register(Name, instancePrefix, declarations);
                        declarations.Add(new GlobalDeclaration(instancePrefix, Name, DeclaringMethod, false));
                    }
                    else
                        declarations.Add(new GlobalDeclaration(qualifier, Name, DeclaringMethod, false));
                }
                else if (IsInstanceMember && qualifier.Length == 0 && !IsStatic)
                    instancePrefix = PythonKeywords.Self;

                if (instancePrefix.Length > 0)
                {
                    code = code.Insert(index, instancePrefix + ".");
                    index += (instancePrefix + ".").Length;
                }
            }
        }

        /// <summary>
        /// Nothing changes unless both lists are non-null and the same length. Only the first
        /// matching old name is replaced, and the new type starts with an empty member table.
        /// </summary>
        public void ReplaceType(List<string> oldTypeNames, List<string> newTypeNames)
        {
            if (oldTypeNames != null && newTypeNames != null && oldTypeNames.Count == newTypeNames.Count)
            {
                for (int i = 0; i < oldTypeNames.Count; i++)
                {
                    if (VariableType.FullName == oldTypeNames[i])
                    {
                        // The new name is split into its full name, short name and type arguments
                        // before the replacement TypeInfo is built.
                        TypeNameParser.Split(newTypeNames[i], out string fullTypeName, out string typeName, out string typeArguments);
                        VariableType = new TypeInfo(fullTypeName, typeName, typeArguments, new TypeMembers());
                        break;
                    }
                }
            }
        }
    }
}
