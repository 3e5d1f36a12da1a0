/*
 * Keeps a stack of the classes being converted, innermost on top, behind one shared instance. Push
 * adds a ClassScope built from the class's flags and captured variables. It then pushes the
 * inherited parameter and local identifier layers. The CurrentClass properties read the top entry,
 * and give false, "" or null when the stack is empty. AssignIdentifierTypeText also reloads the
 * top class's members and constructors from TypeDeclarations until App.IsAfterRemovedOutsideTypes
 * is set.
 */
using System.Collections.Generic;

namespace JavaToPythonConverter
{
    internal class ClassIdentifiersAttachedToScope : IdentifiersAttachedToScope
    {
        /// <summary>
        /// The constructor is private, so Instance is the only object and every caller shares one
        /// stack.
        /// </summary>
        private ClassIdentifiersAttachedToScope()
        {
        }

        public void Push(string scopeKey, List<string> prefixStatements, Dictionary<string, List<string>> memberTypes, ScopeType scopeType,
            bool isInterface, bool isStatic, bool isAnonymous, HashSet<LocalVariable> capturedVariables)
        {
            // If the top scope already has this key, nothing is pushed, including the parameter
            // and local layers. Entering the same class twice in a row therefore leaves one class
            // entry, not two.
            if (stack.Count > 0 && stack.Peek().ScopeKey == scopeKey)
            {
                return;
            }

            ClassScope scope = new ClassScope(scopeKey, prefixStatements, scopeType, isInterface, isStatic, isAnonymous, capturedVariables);
            // Member types are set before the push, so the scope is complete once it becomes the
            // top entry.
            scope.AssignMemberTypes(memberTypes);
            stack.Push(scope);

            // The parameter layer and then the local layer go above the new class scope, in that
            // order.
            PushParameterIdentifiers();
            PushLocalIdentifiers();
        }

        public bool CurrentClassIsStatic
        {
            get
            {
                // The top entry is cast to ClassScope, so this assumes each entry on this stack
                // was pushed by Push.
                return stack.Count > 0 && ((ClassScope)stack.Peek()).IsStatic;
            }
        }

        public bool CurrentClassIsInterface
        {
            get
            {
                return stack.Count > 0 && ((ClassScope)stack.Peek()).IsInterface;
            }
        }

        public override void AssignIdentifierTypeText(string identifier, string typeText)
        {
            if (stack.Count > 0)
            {
                base.AssignIdentifierTypeText(identifier, typeText);
                // LoadMembers is skipped after App.IsAfterRemovedOutsideTypes; from then on the
                // class keeps the member and constructor lists it already has.
                if (!App.IsAfterRemovedOutsideTypes)
                {
                    ((ClassScope)stack.Peek()).LoadMembers();
                }
            }
        }

        public string CurrentClassName
        {
            get
            {
                if (stack.Count > 0)
                    return ((ClassScope)stack.Peek()).Name;
                else
                    return "";
            }
        }

        public string CurrentClassQualifiedName
        {
            get
            {
                if (stack.Count > 0)
                    return ((ClassScope)stack.Peek()).QualifiedName;
                else
                    return "";
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when no class is open, so callers must check for null.
        /// </summary>
        public List<MethodDeclarationInfo> CurrentClassConstructors
        {
            get
            {
                if (stack.Count > 0)
                    return ((ClassScope)stack.Peek()).Constructors;
                else
                    return null;
            }
        }

        public List<TypeMemberInfo> CurrentClassMembers
        {
            get
            {
                if (stack.Count > 0)
                    return ((ClassScope)stack.Peek()).Members;
                else
                    return null;
            }
        }

        public List<CapturedVariable> CurrentClassCapturedVariables
        {
            get
            {
                if (stack.Count > 0)
                    return ((ClassScope)stack.Peek()).CapturedVariables;
                else
                    return null;
            }
        }

        public bool CurrentClassIsAnonymous
        {
            get
            {
                return stack.Count > 0 && ((ClassScope)stack.Peek()).IsAnonymous;
            }
        }

        public bool CurrentClassIsInnerInstanceClass
        {
            get
            {
                // This reduces to "more than one class open and the top one not static". Example:
                // an instance class inside another gives 2 entries and a non-static top, so true.
                // A static nested class gives false, and a lone top-level class gives false.
                return (stack.Count <= 0 || !CurrentClassIsStatic) && stack.Count > 1;
            }
        }

        /// <summary>
        /// The single shared instance, created when the type is first used.
        /// </summary>
        public static readonly ClassIdentifiersAttachedToScope Instance = new ClassIdentifiersAttachedToScope();

        private class ClassScope : IdentifierScope
        {
            public bool IsInterface { get; private set; }

            public bool IsStatic { get; private set; }

            public bool IsAnonymous { get; private set; }

            /// <summary>
            /// Each captured variable becomes its own entry of name and type text; the list does
            /// not point back to the LocalVariable set.
            /// </summary>
            public List<CapturedVariable> CapturedVariables { get; private set; } = new List<CapturedVariable>();

            public List<MethodDeclarationInfo> Constructors { get; private set; } = new List<MethodDeclarationInfo>();

            public List<TypeMemberInfo> Members { get; private set; } = new List<TypeMemberInfo>();

            public ClassScope(string scopeKey, List<string> prefixStatements, ScopeType scopeType, bool isInterface, bool isStatic, bool isAnonymous,
                HashSet<LocalVariable> capturedVariables) : base(scopeKey, prefixStatements, scopeType)
            {
                IsInterface = isInterface;
                IsStatic = isStatic;
                IsAnonymous = isAnonymous;
                // The list follows the HashSet's enumeration order, not the order the variables
                // were declared.
                foreach (LocalVariable variable in capturedVariables)
                {
                    CapturedVariables.Add(new CapturedVariable(variable.Name, variable.TypeText));
                }
            }

            public void LoadMembers()
            {
                // A class with an empty qualified name keeps its current lists. Otherwise both
                // lists are replaced by the TypeDeclarations lookups for the qualified name.
                if (QualifiedName.Length > 0)
                {
                    Members = TypeDeclarations.Instance.GetMembers(QualifiedName);
                    Constructors = TypeDeclarations.Instance.GetConstructors(QualifiedName);
                }
            }
        }
    }
}
