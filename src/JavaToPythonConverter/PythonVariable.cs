/*
 * Tracks a Java member or variable that is being carried into Python and rewrites each reference
 * to it in a string of code. The code is searched for whole-word occurrences of the name.
 * ReferenceResolver.TryResolve decides whether each occurrence is a reference in the requested
 * scope and which qualifier precedes it. QualifyReference then edits the text: it may put the
 * owner's name before a bare static reference, let the variable's type convert the reference,
 * insert an outer-instance chain or "self.", and record a rename in the declarations list. The
 * code and the index are passed by reference, so every insertion moves the index, and the search
 * resumes after the edited text.
 */
using System.Linq;
using System.Collections.Generic;

namespace JavaToPythonConverter
{
    /// <summary>
    /// A symbol-table member or variable, with its converted type and the name and access it gets
    /// in Python. Qualifier is chosen once, in the constructor, and every later rewrite uses it.
    /// </summary>
    class TargetDataMember : VariableBase
    {
        /// <summary>
        /// Built from the full type name, name and type arguments; it answers the type lookups
        /// below and converts references made through this variable in QualifyReference.
        /// </summary>
        public VariableType VariableType{get; private set;}
        
        /// <summary>
        /// The access that the member's new name gives it.
        /// </summary>
        public EnumeratedTargetCodeAccessLevels AccessLevel{get; private set;}
        /// <summary>
        /// The member's name in Python, "" when it keeps its Java name.
        /// </summary>
        public string NewName{get; private set;}
        public bool IsReadOnly{get; private set;}
        
        /// <summary>
        /// The declaring class becomes OwnerClass and position becomes ScopeLevel in the base. A
        /// member with an owner is qualified by that owner when useOwnerClass is set, otherwise by
        /// the class the current context is in. A variable without an owner gets an empty
        /// Qualifier, which turns off the static-prefix insertion in QualifyReference.
        /// </summary>
        public TargetDataMember(string name, bool isMember, string declaringClass, bool isPrivate, bool isReadOnly, bool useOwnerClass, EnumeratedTargetCodeAccessLevels accessLevel, string newName, int position, bool isConstant, bool isStatic, string typeName, string typeArguments, string fullTypeName) : base(name, isMember, isConstant, isStatic, isPrivate, declaringClass, position)
        {
            if (OwnerClass.Length > 0)
            {
                if (useOwnerClass)
                    Qualifier = OwnerClass;
                else
                    Qualifier = ConversionContext.Current.CurrentClassName;
            }
            else
                Qualifier = "";
            
            IsReadOnly = isReadOnly;
            SetAccessLevel(accessLevel, newName);
            // Uses ConversionContext.Current, so the type is resolved against the context that is
            // active at construction.
            VariableType = new VariableType(fullTypeName, typeName, typeArguments, ConversionContext.Current);
        }
        
        /// <summary>
        /// The base constructors set Original to the instance itself, so this cast returns this
        /// member.
        /// </summary>
        public new TargetDataMember Original {get{return (TargetDataMember) base.Original;}}
        
        /// <summary>
        /// With NewName empty, QualifyReference records no Replacement and can only add the "self."
        /// prefix.
        /// </summary>
        public void ClearNewName()
        {
            NewName = "";
        }
        
        public void SetNewName(string newName)
        {
            NewName = newName;
        }
        
        /// <summary>
        /// Looks up a member of this variable's declared type, so a chained reference can be typed;
        /// the base versions only report failure.
        /// </summary>
        public override bool TryGetMemberType(string memberName, bool isMethod, out string typeName, out string typeArguments, out string fullTypeName)
        {
            return VariableType.TryGetMemberType(memberName, isMethod, out typeName, out typeArguments, out fullTypeName, false);
        }
        
        public override bool TryGetMethodReturnType(string methodName, out string typeName, out string typeArguments, out string fullTypeName)
        {
            return VariableType.TryGetMethodReturnType(methodName, out typeName, out typeArguments, out fullTypeName, false);
        }

        /// <summary>
        /// Overwrites any name set earlier by SetNewName or ClearNewName.
        /// </summary>
        public void SetAccessLevel(EnumeratedTargetCodeAccessLevels accessLevel, string newName)
        {
            AccessLevel = accessLevel;
            NewName = newName;
        }

        /// <summary>
        /// Handles the single occurrence at index, resolved in the global scope so any qualifier is
        /// accepted; a variable without an owner is never handled. On success index points past any
        /// text inserted before the name.
        /// </summary>
        public bool ReplaceQualifiedReference(ref string code, string className, ref int index, bool isAssignment, List<Replacement> declarations, JavaToPythonPasses.ConversionState context)
        {
            string qualifier;
            int start, end;

            if (OwnerClass.Length > 0 && ReferenceResolver.TryResolve(code, Name, index, VariableScope.Global, IsStatic, Qualifier, OuterClasses, BaseClasses, out qualifier, className, out start, out end, isAssignment, CodeOrigin.UserCode, false))
            {
                QualifyReference(ref code, qualifier, false, 0, ref start, ref index, ref end, declarations, context);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The quick word search skips the per-occurrence loop when the name does not appear at
        /// all.
        /// </summary>
        public void ReplaceMemberReferences(ref string code, string className, bool isAssignment, List<Replacement> declarations, JavaToPythonPasses.ConversionState context)
        {
            if (TextUtilities.IndexOfWord(code, Name, 0, false, true) > -1)
                QualifyAllReferences(ref code, VariableScope.ClassLevel, className, isAssignment, false, 0, declarations, context);
        }

        /// <summary>
        /// Built-in and reserved names return at once, so they are never prefixed or renamed.
        /// </summary>
        public void ReplaceOuterMemberReferences(ref string code, string className, string outerClassName, int nestingDepth, bool isAssignment, List<Replacement> declarations, JavaToPythonPasses.ConversionState context)
        {
            if (ReservedWords.IsBuiltInName(Name))
                return;
            if (ReservedWords.IsReserved(Name))
                return;
            
            // A static member is resolved against the outer class name with addOuterPrefix false,
            // so no self chain is inserted for it.
            if (IsStatic)
            {
                if (TextUtilities.IndexOfWord(code, Name, 0, false, true) > -1)
                    QualifyAllReferences(ref code, VariableScope.ClassLevel, outerClassName, isAssignment, false, nestingDepth, declarations, context);
            }
            else
            {
                // A non-static member can take two passes: first as a top-level global, then, if
                // some occurrence is unqualified, as a class-level member of the outer class with
                // the outer-instance chain. Self and cls are excluded so the receiver names
                // themselves are never prefixed.
                if (AllowGlobalReferences && TextUtilities.IndexOfWord(code, Name, 0, false, true) > -1)
                    QualifyAllReferences(ref code, VariableScope.Global, className, isAssignment, false, 0, declarations, context);

                if (Name != PyFormatting.Self && Name != PyFormatting.Cls && TextUtilities.IndexOfUnqualifiedIdentifier(code, Name, 0, true) > -1)
                    QualifyAllReferences(ref code, VariableScope.ClassLevel, outerClassName, isAssignment, true, nestingDepth, declarations, context);
            }
        }

        /// <summary>
        /// Local scope accepts only bare occurrences, so qualified ones such as obj.count are left
        /// alone.
        /// </summary>
        public void ReplaceLocalVariables(ref string code, string className, bool isAssignment, List<Replacement> declarations, JavaToPythonPasses.ConversionState context)
        {
            if (TextUtilities.IndexOfUnqualifiedIdentifier(code, Name, 0, true) > -1)
                QualifyAllReferences(ref code, VariableScope.Local, className, isAssignment, false, 0, declarations, context);
        }

        /// <summary>
        /// index starts at -1, so the first search begins at 0. QualifyReference leaves index on
        /// the name after any inserted text, and the next search begins one character later, so the
        /// same occurrence and the inserted text are not matched again.
        /// </summary>
        private void QualifyAllReferences(ref string code, VariableScope scope, string className, bool isAssignment, bool addOuterPrefix, int nestingDepth, List<Replacement> declarations, JavaToPythonPasses.ConversionState context)
        {
            int index = -1;
            string qualifier;
            int start, end;

            while ((index = TextUtilities.IndexOfWord(code, Name, index + 1, false, true)) > -1)
            {
                // Checked once per occurrence, so the edits made before cancelling stay in code.
                if (App.IsCancelled)
                    return;
                
                if (ReferenceResolver.TryResolve(code, Name, index, scope, IsStatic, Qualifier, OuterClasses, BaseClasses, out qualifier, className, out start, out end, isAssignment, CodeOrigin.UserCode, false))
                {
                    QualifyReference(ref code, qualifier, addOuterPrefix, nestingDepth, ref start, ref index, ref end, declarations, context);
                    
                    // qualifier is the one TryResolve found, because QualifyReference changes only
                    // its own copy. A bare class-level name that still stands at index after the
                    // rewrite goes to the symbol table to be qualified another way.
                    if (qualifier.Length == 0 && scope == VariableScope.ClassLevel && Name != "this" && Name != "super" && index < code.Length && TextUtilities.IsIdentifierAt(code, index, Name, false, true, true))
                        TargetData.Instance.QualifyUnresolvedReference(ref code, index, className, isAssignment, context);
                }
            }
        }

        /// <summary>
        /// start, index and end are shifted by each insertion so they keep marking the qualifier,
        /// the name and the name's end. Example: Name count, Qualifier Counter, code "x = count",
        /// index 4, with static calls qualified: "Counter." is inserted, giving "x = Counter.count"
        /// with index 12 and end 17, while start stays 4 on the new qualifier.
        /// </summary>
        private void QualifyReference(ref string code, string qualifier, bool addOuterPrefix, int nestingDepth, ref int start, ref int index, ref int end, List<Replacement> declarations, JavaToPythonPasses.ConversionState context)
        {
            int previousStart;

            if (qualifier.Length == 0 && context.QualifyStaticCalls && IsStatic && Qualifier.Length > 0)
            {
                qualifier = Qualifier;
                string prefix = Qualifier + ".";
                code = code.Insert(index, prefix);
                index += prefix.Length;
                end += prefix.Length;
            }

            // The type may rewrite the text between start and end; any shift of start is applied
            // to index so it still lands on the name.
            previousStart = start;
            VariableType.ConvertMemberReferences(ref code, qualifier, ref start, ref end, "");
            index += (start - previousStart);

            // This step and each later one first check that the name still stands at index, since
            // the type's conversion may have replaced it.
            if (IsStatic && qualifier.Length > 0 && index < code.Length && TextUtilities.IsIdentifierAt(code, index, Name, false, true, true))
                JavaConstructs.QualifyStaticReference(ref code, Qualifier, ref qualifier, ref start, ref index, ref end);

            if (index < code.Length && TextUtilities.IsIdentifierAt(code, index, Name, false, true, true))
            {
                // For any positive depth, qualifier becomes non-empty here, so no "self." is added
                // further down.
                if (addOuterPrefix && Name != JavaConstructs.OuterInstanceName && qualifier != JavaConstructs.OuterInstanceName)
                {
                    // The outer-instance prefix, after "self.", is repeated once per nesting level,
                    // so a depth of 2 gives two copies of OuterInstanceName, each followed by a dot. A depth of
                    // 0 inserts nothing, yet qualifier is still overwritten with the empty trimmed
                    // text.
                    string outerPrefix = nestingDepth > 0 ? PyFormatting.Self + "." + TextUtilities.Repeat(nestingDepth, JavaConstructs.OuterInstanceName + ".") : "";
                    code = code.Insert(index, outerPrefix);
                    index += outerPrefix.Length;
                    end += outerPrefix.Length;
                    qualifier = outerPrefix.TrimEnd(new[]{'.'});
                }
            }

            // this and super are never renamed or prefixed.
            if (Name != "this" && Name != "super" && index < code.Length && TextUtilities.IsIdentifierAt(code, index, Name, false, true, true))
            {
                string instancePrefix = "";

                // The rename is not applied in the text here: a Replacement of qualifier, Java
                // name and new name is added to declarations. For a bare instance member the
                // qualifier is self, and RemoveExisting is called for the name with that prefix
                // before the new entry is added.
                if (NewName.Length > 0)
                {
                    if (IsInstanceMember && qualifier.Length == 0 && !IsStatic)
                    {
                        instancePrefix = PyFormatting.Self;
                        Replacement.RemoveExisting(Name, instancePrefix, declarations);
                        declarations.Add(new Replacement(instancePrefix, Name, NewName, false));
                    }
                    else
                        declarations.Add(new Replacement(qualifier, Name, NewName, false));
                }
                else if (IsInstanceMember && qualifier.Length == 0 && !IsStatic)
                    instancePrefix = PyFormatting.Self;

                // Only a bare non-static instance member gets "self." in front, and index moves
                // past it to the name.
                if (instancePrefix.Length > 0)
                {
                    code = code.Insert(index, instancePrefix + ".");
                    index += (instancePrefix + ".").Length;
                }
            }
        }

        /// <summary>
        /// The lists are parallel: a type equal to oldTypeNames[i] is replaced by newTypeNames[i].
        /// Null lists or lists of different lengths change nothing, only the first match is used,
        /// and the new type gets a fresh ConversionContext rather than the current one.
        /// </summary>
        public void ReplaceType(List<string> oldTypeNames, List<string> newTypeNames)
        {
            if (oldTypeNames != null && newTypeNames != null && oldTypeNames.Count == newTypeNames.Count)
            {
                for (int i = 0; i < oldTypeNames.Count; i++)
                {
                    if (VariableType.FullName == oldTypeNames[i])
                    {
                        CodeAnalysis.SplitType(newTypeNames[i], out string fullTypeName, out string typeName, out string typeArguments);
                        VariableType = new VariableType(fullTypeName, typeName, typeArguments, new ConversionContext());
                        break;
                    }
                }
            }
        }
    }
}

/// <summary>
/// What the symbol table's members and the type descriptions of variables share: a name with
/// its owner and kind, and the declared type with its array and generic parts.
/// </summary>
abstract class VariableBase
{
    /// <summary>
    /// Strings start empty rather than null, so the Length checks made elsewhere work on an object
    /// built without values; Original is the instance itself.
    /// </summary>
    protected VariableBase()
    {
        Name = "";
        OwnerClass = "";
        Qualifier = "";
        Type = "";
        GenericSuffix = "";
        ArraySuffix = "";
        Original = this;
    }

    /// <summary>
    /// Chains to the parameterless constructor first, so the type parts stay empty and Original is
    /// set.
    /// </summary>
    protected VariableBase(string name, bool isMember, bool isConstant, bool isStatic, bool isPrivate, string ownerClass, int scopeLevel) : this()
    {
        Name = name;
        IsInstanceMember = isMember;
        IsConstant = isConstant;
        IsStatic = isStatic;
        IsPrivate = isPrivate;
        OwnerClass = ownerClass;
        ScopeLevel = scopeLevel;
    }

    public string Name { get; }
    public string Identifier => Name;
    public bool IsInstanceMember { get; }
    public bool IsConstant { get; }
    public bool IsStatic { get; }
    public bool IsPrivate { get; }
    public string OwnerClass { get; }

    /// <summary>
    /// What a reference to a static member is written with: its owner's name.
    /// </summary>
    public string Qualifier { get; protected set; }

    /// <summary>
    /// A local variable's block depth; -1 once its block has closed.
    /// </summary>
    public int ScopeLevel { get; set; }

    public VariableBase Original { get; }

    /// <summary>
    /// A member declared outside any class (a snippet's top level) is referenced by its bare name.
    /// </summary>
    public bool AllowGlobalReferences => IsInstanceMember && OwnerClass.Length == 0;

    /// <summary>
    /// The types enclosing the owner, innermost first.
    /// </summary>
    public List<string> OuterClasses
    {
        get
        {
            List<string> outer = new List<string>();
            // Walks the dots from the right: OwnerClass "A.B.C" yields "A.B" then "A", and an
            // owner without dots yields an empty list.
            for (int dot = OwnerClass.LastIndexOf('.'); dot > -1; dot = OwnerClass.LastIndexOf('.', dot - 1))
                outer.Add(OwnerClass.Substring(0, dot));
            return outer;
        }
    }

    /// <summary>
    /// The recorded base types of the owner.
    /// </summary>
    public List<string> BaseClasses
    {
        get
        {
            // A set, so a base type reached twice is listed once; an owner the symbol table cannot
            // find gives an empty list.
            HashSet<TypeReference> baseTypes = new HashSet<TypeReference>();
            TargetType owner = TargetData.Instance.FindType(OwnerClass);
            if (owner != null)
                TargetData.Instance.GetBaseTypes(owner.QualifiedName, -1, baseTypes);
            return baseTypes.Select(baseType => baseType.Name).ToList();
        }
    }

    /// <summary>
    /// The setters are protected, so only derived types fill these type parts; the constructors
    /// here leave the strings empty and the counts and flags at their defaults.
    /// </summary>
    public string Type { get; protected set; }
    public string GenericSuffix { get; protected set; }
    public int GenericCount { get; protected set; }
    public string ArraySuffix { get; protected set; }
    public bool IsArray { get; protected set; }
    public int ArrayRank { get; protected set; }
    public bool IsEnum { get; protected set; }
    public bool IsList { get; protected set; }
    public bool IsSequence { get; protected set; }
    public ConversionContext Context { get; protected set; }

    public virtual bool TryGetMemberType(string memberName, bool isMethod, out string typeName, out string typeArguments, out string fullTypeName)
    {
        typeName = typeArguments = fullTypeName = "";
        return false;
    }

    public virtual bool TryGetMethodReturnType(string methodName, out string typeName, out string typeArguments, out string fullTypeName)
    {
        typeName = typeArguments = fullTypeName = "";
        return false;
    }

    /// <summary>
    /// The declaration of the type, when the code being converted declares it.
    /// </summary>
    protected void FindDeclaration(out TargetType declaration, out bool declarationFound)
    {
        // No lookup is made for an empty Type; the generic count is passed only when above zero,
        // otherwise -1.
        declaration = Type.Length == 0 ? null : TargetData.Instance.LookupType(Type, GenericCount > 0 ? GenericCount : -1);
        declarationFound = declaration != null;
    }

    /// <summary>
    /// The user's member replacements for the type and its base type.
    /// </summary>
    protected static List<Dorbevo.MemberReplacement> GetMemberMappings(string type, string genericSuffix, TypeReference baseType)
    {
        Dictionary<string, string> types;
        Dictionary<string, List<Dorbevo.MemberReplacement>> members;
        // The replacement tables are loaded on every call. The type's own entries come before its
        // base type's, and null rather than an empty list is returned when neither has any.
        Dorbevo.TypeAndMemberReplacements.Load(out types, out members);
        List<Dorbevo.MemberReplacement> mappings = new List<Dorbevo.MemberReplacement>();
        List<Dorbevo.MemberReplacement> found;
        if (members.TryGetValue(type, out found))
            mappings.AddRange(found);
        if (baseType != null && members.TryGetValue(baseType.Name, out found))
            mappings.AddRange(found);
        return mappings.Count > 0 ? mappings : null;
    }
}

/// <summary>
/// Decides whether a name in a line is a reference to a given member or variable, and how it is
/// qualified there.
/// </summary>
static class ReferenceResolver
{
    /// <summary>
    /// Whether the name at index refers to the variable: a whole word outside literals and
    /// comments, not called as a method, and in the place that the scope allows. A class-level
    /// reference is bare or qualified by this, super or the owner's name; a local one is bare; a
    /// global one may have any qualifier. start and end span the qualifier and the name.
    /// </summary>
    public static bool TryResolve(string code, string name, int index, VariableScope scope, bool isStatic, string ownerQualifier, List<string> outerClasses, List<string> baseClasses,
        out string qualifier, string className, out int start, out int end, bool isAssignment, CodeOrigin origin, bool allowCalls)
    {
        // The outputs are set before any check, so on a false result start and end still span the
        // bare name.
        qualifier = "";
        start = index;
        end = index + name.Length;
        if (index < 0 || !TextUtilities.IsIdentifierAt(code, index, name, false, true, true))
            return false;
        char after = TextUtilities.NextNonSpaceChar(code, end);
        // A following "(" marks a method call unless allowCalls is set. A ":" after the name, when
        // the character before the name reads as '\0', is rejected too.
        if ((after == '(' && !allowCalls) || (after == ':' && TextUtilities.PreviousNonSpaceChar(code, index - 1) == '\0'))
            return false;
        char before = TextUtilities.PreviousNonSpaceChar(code, index - 1);
        // Example: "this.count = 1" with index 5 gives dot 4, qualifier "this" and start 0. A
        // local name is never accepted with a qualifier; a class-level one only with this, super,
        // the owner qualifier or the current class; a global one with any.
        if (before == '.')
        {
            int dot = code.LastIndexOf('.', index - 1);
            qualifier = Expressions.IdentifierBefore(code, dot + 1);
            start = dot - qualifier.Length;
            if (scope == VariableScope.Local)
                return false;
            if (scope == VariableScope.ClassLevel && qualifier != JavaKeywords.THIS_KEYWORD && qualifier != JavaKeywords.SUPER_KEYWORD && qualifier != ownerQualifier && qualifier != className)
                return false;
            return true;
        }
        // A declaration of a local with the member's name, as "int count = 0", is not a reference.
        if (scope != VariableScope.Local && TargetData.Instance.IsLocalVariable(name))
            return false;
        // A name right after new is a type being constructed. Outside local scope, the text from
        // the line's indentation through the name is tested as a declaration, so a declared name
        // is skipped.
        string previousWord = Identifiers.LastWord(code.Substring(0, index), -1);
        if (previousWord == JavaKeywords.NEW_KEYWORD || (scope != VariableScope.Local && CodeAnalysis.IsLocalDeclaration(code.Substring(TextUtilities.GetIndentation(code).Length, end - TextUtilities.GetIndentation(code).Length).Trim())))
            return false;
        return true;
    }
}
