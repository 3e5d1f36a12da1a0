/*
 * Adds two pieces of bookkeeping to a type scope: whether an enum's constant list has ended, and
 * how many declarations were added. IsInEnumConstants is true only for an enum scope before
 * EndEnumConstants is called. AddDeclaration counts each declaration and clears the scope's
 * members.
 */
using System.Collections.Generic;

namespace JavaToPythonConverter
{
    internal class TypeDeclarationInfo : TypeScope
    {
        private bool enumConstantsEnded;

        public int DeclarationCount { get; private set; }

        public TypeDeclarationInfo(string name, string declaration, ScopeType scopeType, List<string> prefixStatements, bool isStatic, bool isInterface)
            : base(name, declaration, scopeType, prefixStatements, isStatic, isInterface)
        {
        }

        public void EndEnumConstants()
        {
            enumConstantsEnded = true;
        }

        public bool EnumConstantsEnded
        {
            get
            {
                return enumConstantsEnded;
            }
        }

        public bool IsInEnumConstants
        {
            get
            {
                // Non-enum scopes are never in enum constants, whatever the flag says.
                return Kind == ScopeType.EnumType && !enumConstantsEnded;
            }
        }

        public void AddDeclaration()
        {
            // Each added declaration also resets the members.
            DeclarationCount++;
            ResetMembers();
        }
    }
}
