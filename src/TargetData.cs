#pragma warning disable 109

using System;
using System.Collections.Generic;
using System.Linq;
using JavaToPythonConverter;

/// <summary>
/// Stores the names of variables, methods and constructors.
/// </summary>
sealed class TargetData : TargetDataBase
{
	// ---------- data ----------

	public static readonly TargetData Instance = new TargetData();

	// ---------- methods ----------

	private TargetData()
	{
	}

	/// <summary>
	/// Records an enum constant both under its enum type and under its own name; an empty name is
	/// ignored.
	/// </summary>
	public void AddEnumConstant(string name, string enumTypeName)
	{
		if (name.Length == 0)
		{
			return;
		}

		TargetType type = FindType(enumTypeName, 0);
		if (type != null)
		{
			type.AddMemberName(name, false, CodeOrigin.UserCode);
		}

		// The owner and type name are both the enum type name, so lookups by type find the
		// constant's own enum.
		TargetDataMember member = new TargetDataMember(name, true, enumTypeName, false, false, true, EnumeratedTargetCodeAccessLevels.None, "", 0, true, true, "", "", enumTypeName);

		List<TargetDataMember> typeMembers;
		if (membersByType.TryGetValue(enumTypeName, out typeMembers))
		{
			typeMembers.Add(member);
		}
		else
		{
			membersByType.Add(enumTypeName, new List<TargetDataMember>() { member });
		}

		List<TargetDataMember> namedMembers;
		if (membersByName.TryGetValue(name, out namedMembers))
		{
			namedMembers.Add(member);
		}
		else
		{
			membersByName.Add(name, new List<TargetDataMember>() { member });
		}
	}

	/// <summary>
	/// Returns null when a variable of that name is already in scope, so callers must handle a null
	/// result.
	/// </summary>
	public TargetDataMember AddLocalVariable(string name, int sourceLineNumber, bool isConstant, string declaration, string initialValue, string typeName)
	{
		if (LocalVariableExists(name))
		{
			return null;
		}

		EnumeratedTargetCodeAccessLevels accessLevel = EnumeratedTargetCodeAccessLevels.None;
		string newName;
		// Only constants get a new name when the uppercase option is on; an empty new name means
		// the name is kept.
		if (isConstant && Options.PythonTargetOptions.ConvertToUPPERCASE)
		{
			newName = name.ToUpper();
		}
		else
		{
			newName = "";
		}

		TargetDataMember variable = new TargetDataMember(name, false, "", false, false, false, accessLevel, newName, sourceLineNumber, isConstant, false, declaration, initialValue, typeName);
		// The earlier check has already returned for an existing name, so this branch runs only if
		// the state changes between the two checks.
		if (LocalVariableExists(name))
		{
			VariableScopes.Remove(name, localVariables);
		}
		localVariables.Add(variable);
		return variable;
	}

	/// <summary>
	/// Records a field under its owner type key; private fields are not added to the by-name index.
	/// </summary>
	public TargetDataMember AddField(string name, bool isPrivate, bool isProtected, string ownerTypeName, bool isConstant, bool isStatic, string declaration, string initialValue, string typeName, bool isInNestedType)
	{
		EnumeratedTargetCodeAccessLevels accessLevel = EnumeratedTargetCodeAccessLevels.None;
		string newName;
		// The names this and super never get a new name, since they stand for the instance itself.
		if (name != "this" && name != "super")
		{
			if (isPrivate)
			{
				if (isConstant && Options.PythonTargetOptions.ConvertToUPPERCASE)
				{
					// Private fields get the member prefix, or "_" when the prefix is empty, with
					// leading underscores removed first: "_count" becomes "_COUNT" with the
					// default prefix and uppercase on.
					newName = TextUtilities.ValueOrDefault(Options.PythonTargetOptions.MemberPrefix, "_") + name.ToUpper().TrimStart(new char[] {'_'});
				}
				else
				{
					newName = TextUtilities.ValueOrDefault(Options.PythonTargetOptions.MemberPrefix, "_") + name.TrimStart(new char[] {'_'});
				}
			}
			else if (isConstant && Options.PythonTargetOptions.ConvertToUPPERCASE)
			{
				newName = name.ToUpper();
			}
			else
			{
				newName = "";
			}
		}
		else
		{
			newName = "";
		}

		TargetDataMember member = new TargetDataMember(name, true, ownerTypeName, isPrivate, isProtected, false, accessLevel, newName, 0, isConstant, isStatic, declaration, initialValue, typeName);

		// A nested type's key joins the current type name and the owner name with a dot, e.g.
		// "Outer.Inner"; without a current type it is just the owner name.
		string typeKey = ConversionContext.Current.CurrentTypeName;
		if (isInNestedType)
		{
			if (typeKey.Length > 0)
			{
				typeKey = typeKey + "." + ownerTypeName;
			}
			else
			{
				typeKey = ownerTypeName;
			}
		}

		if (!membersByType.ContainsKey(typeKey))
		{
			membersByType.Add(typeKey, new List<TargetDataMember>());
		}
		membersByType[typeKey].Add(member);

		// Private members are left out of the by-name index, so qualified lookups by name find
		// only members that other types can use.
		if (!isPrivate)
		{
			List<TargetDataMember> namedMembers;
			if (membersByName.TryGetValue(name, out namedMembers))
			{
				namedMembers.Add(member);
			}
			else
			{
				membersByName.Add(name, new List<TargetDataMember>() { member });
			}
		}
		return member;
	}

	/// <summary>
	/// Declarations with a bracket outside strings and comments, other than the "[]" of an
	/// array type, are not recorded as methods.
	/// </summary>
	public void AddMethod(string declaration, string name, string typeName, bool isPrivate, bool isStatic, bool isGenerated, bool isInNestedType, bool isInterfaceMember)
	{
		if (TextUtilities.ContainsCodeChar(declaration.Replace("[]", ""), ']'))
		{
			return;
		}

		bool isAbstract = TextUtilities.IndexOfWord(declaration, JavaKeywords.ABSTRACT_KEYWORD, 0, true) > -1;
		bool isConstructor = false;
		bool hasReturnType;
		string typeParameters, returnType, returnTypeArguments, typeKey;

		if (!isAbstract)
		{
			if (typeName.Length > 0)
			{
				// With a type name given, a method is a constructor exactly when its name equals
				// the type name; abstract methods never are.
				isConstructor = name == typeName;
			}
			else
			{
				string modifier = JavaSyntax.GetAccessModifier(declaration);
				// Without a type name, the declaration must start with an access modifier or the
				// public keyword followed by the name and an opening parenthesis.
				if (TextUtilities.MatchesAt(declaration, 0, modifier + " " + name + "(", true, true, true) || TextUtilities.MatchesAt(declaration, 0, JavaKeywords.PUBLIC_KEYWORD + " " + name + "(", true, true, true))
				{
					isConstructor = true;
				}
			}
		}

		hasReturnType = !isConstructor;
		if (hasReturnType)
		{
			string modifiers;
			CodeAnalysis.ParseReturnType(JavaSyntax.RemoveModifiers(declaration, out modifiers), out typeParameters, out returnType, out returnTypeArguments);
		}
		else
		{
			typeParameters = "";
			returnType = "";
			returnTypeArguments = "";
		}

		typeKey = ConversionContext.Current.CurrentTypeName;
		if (isInNestedType)
		{
			if (typeKey.Length > 0)
			{
				typeKey = typeKey + "." + typeName;
			}
			else
			{
				typeKey = typeName;
			}
		}

		TargetType type = Instance.FindType(typeKey);
		// Generated constructors do not mark the type as having an explicit constructor.
		if (isConstructor && !isGenerated && type != null)
		{
			type.SetHasExplicitConstructor();
		}

		int parameterCount = 0;
		int requiredParameterCount = 0;
		bool hasVarArgs = false;
		List<MethodParameter> parameters = null;
		if (declaration.Length > 0)
		{
			ParseParameters(declaration, name, typeName, out parameterCount, out requiredParameterCount, out hasVarArgs, out parameters);
		}

		// Static and interface members are never overridable; a method counts as a final override
		// only when it has both the final and the override keywords.
		bool isOverridable = !isPrivate && !isStatic && !isInterfaceMember && TextUtilities.IndexOfWord(declaration, JavaKeywords.FINAL_KEYWORD, 0, true) == -1;
		bool isFinalOverride = !isPrivate && !isStatic && !isInterfaceMember && !isOverridable && TextUtilities.IndexOfWord(declaration, JavaKeywords.Override, 0, true) > -1;

		EnumeratedTargetCodeAccessLevels accessLevel = EnumeratedTargetCodeAccessLevels.None;
		string newName;
		if (isPrivate)
		{
			// Private methods are renamed with the member prefix, or "_" by default, after leading
			// underscores are removed.
			newName = TextUtilities.ValueOrDefault(Options.PythonTargetOptions.MemberPrefix, "_") + name.TrimStart(new char[] {'_'});
		}
		else
		{
			newName = "";
		}

		TargetDataMethod method = new TargetDataMethod(name, typeName, isStatic, isPrivate, returnType, returnTypeArguments, hasReturnType, isConstructor, isGenerated, parameterCount, requiredParameterCount, parameters, hasVarArgs, typeParameters, accessLevel, newName, isOverridable, isFinalOverride);

		TargetType currentType = CurrentTargetType;
		if (currentType != null)
		{
			currentType.AddMethod(method);
		}

		// Overloads are registered before this method joins its type list.
		MethodOverloads.Register(method, methodsByType);

		if (!methodsByType.ContainsKey(typeKey))
		{
			methodsByType.Add(typeKey, new List<TargetDataMethod>());
		}
		methodsByType[typeKey].Add(method);

		if (!isPrivate)
		{
			List<TargetDataMethod> namedMethods;
			if (methodsByName.TryGetValue(name, out namedMethods))
			{
				namedMethods.Add(method);
			}
			else
			{
				methodsByName.Add(name, new List<TargetDataMethod>() { method });
			}
		}
	}

	/// <summary>
	/// Counts the parameters and works out how many are required; with no parentheses or an empty
	/// list, parameters stays null and both counts stay 0.
	/// </summary>
	public void ParseParameters(string declaration, string name, string typeName, out int parameterCount, out int requiredParameterCount, out bool hasVarArgs, out List<MethodParameter> parameters)
	{
		parameterCount = 0;
		requiredParameterCount = 0;
		hasVarArgs = false;
		parameters = null;

		int openParenIndex = declaration.IndexOf('(');
		if (openParenIndex > -1)
		{
			string parameterList = Brackets.TextBetween(declaration, openParenIndex);
			// A constructor of an inner class gets a leading parameter for the outer instance,
			// which also adds one to both counts.
			if (name == typeName)
			{
				string outerTypeName = JavaTypes.GetParentTypeName(typeName, 0);
				TargetType outerType = LookupType(outerTypeName);
				if (outerType != null && outerType.IsInnerClass)
				{
					string outerName = ConversionContext.Current.OuterTypeName;
					parameterList = ConversionContext.Current.TypePrefix + outerName + " " + JavaConstructs.OuterInstanceName + (parameterList.Length > 0 ? ", " + parameterList : "");
				}
			}

			if (parameterList.Length > 0)
			{
				string[] parameterTexts = TextUtilities.SplitOutsideBrackets(parameterList, ',', false);
				parameterCount = parameterTexts.Length;
				requiredParameterCount = parameterCount;
				parameters = new List<MethodParameter>();
				for (int n = 0; n < parameterTexts.Length; n++)
				{
					string parameter = parameterTexts[n].Trim();
					string parameterName, modifiers, typeArguments, parameterType;
					bool isVarArgs, isFinal;
					VariableDeclarations.ParseParameter(ref parameter, out parameterName, out modifiers, out typeArguments, out parameterType, out isVarArgs, out isFinal);
					if (isVarArgs)
					{
						hasVarArgs = true;
						// The required count is the index of the varargs parameter: for (a, b,
						// rest...) it is 2 of 3.
						requiredParameterCount = n;
					}
					TypeReference parameterTypeReference = new TypeReference(parameterType, typeArguments);
					parameters.Add(new MethodParameter(parameterName, parameterType, modifiers, typeArguments, parameterTypeReference, isVarArgs));
				}
			}
		}
	}

	/// <summary>
	/// Removes variables whose scope level is -1; the index steps back after each removal so the
	/// next item is not skipped.
	/// </summary>
	public void RemoveOutOfScopeVariables()
	{
		for (int n = 0; n < localVariables.Count; n++)
		{
			if (localVariables[n].ScopeLevel == -1)
			{
				localVariables.RemoveAt(n);
				n--;
			}
		}
	}

	public void CloseScope(int scopeLevel)
	{
		VariableScopes.CloseScope(scopeLevel, localVariables);
	}

	public void ClearLocalVariables()
	{
		localVariables.Clear();
	}

	public void ClearData()
	{
		ClearAll();
	}

	public void ReplaceMemberReferences(ref string line, string sourceLine, bool isStaticContext, List<Replacement> replacements, JavaToPythonPasses.ConversionState state)
	{
		if (membersByType.Count == 0)
		{
			return;
		}

		List<TargetDataMember> typeMembers;
		if (membersByType.TryGetValue(ConversionContext.Current.CurrentTypeName, out typeMembers))
		{
			foreach (TargetDataMember member in typeMembers)
			{
				member.ReplaceMemberReferences(ref line, sourceLine, isStaticContext, replacements, state);
			}
		}
	}

	public void ReplaceThisReference(ref string line, int position, string sourceLine, bool isStaticContext, JavaToPythonPasses.ConversionState state)
	{
		if (membersByType.Count == 0)
		{
			return;
		}

		List<TargetDataMember> typeMembers;
		if (membersByType.TryGetValue(ConversionContext.Current.CurrentTypeName, out typeMembers))
		{
			foreach (TargetDataMember member in typeMembers)
			{
				if (member.Identifier == "this")
				{
					// "this." is inserted so the member can match a qualified reference, and is
					// removed again if it is still there afterwards.
					line = line.Insert(position, "this.");
					member.ReplaceMemberReferences(ref line, sourceLine, isStaticContext, null, state);
					if (position < line.Length && TextUtilities.MatchesAt(line, position, "this.", false, true, true))
					{
						line = line.Remove(position, "this.".Length);
					}
					// Only the first member named this is used.
					return;
				}
			}
		}
	}

	public void ReplaceOuterMemberReferences(ref string line, string sourceLine, bool isStaticContext, List<Replacement> replacements, JavaToPythonPasses.ConversionState state)
	{
		if (membersByType.Count == 0)
		{
			return;
		}

		// Outer lookups run only inside a nested type, whose path contains a dot; depth counts 1,
		// 2, … over the enclosing types in the order given.
		if (ConversionContext.Current.TypePath.IndexOf('.') > -1)
		{
			int depth = 0;
			foreach (string enclosingTypeName in ConversionContext.Current.EnclosingTypeNames)
			{
				depth++;
				List<TargetDataMember> typeMembers;
				if (membersByType.TryGetValue(enclosingTypeName, out typeMembers))
				{
					foreach (TargetDataMember member in typeMembers)
					{
						member.ReplaceOuterMemberReferences(ref line, sourceLine, enclosingTypeName, depth, isStaticContext, replacements, state);
					}
				}
			}
		}
	}

	public void ReplaceLocalVariables(ref string line, string sourceLine, bool isStaticContext, List<Replacement> replacements, JavaToPythonPasses.ConversionState state)
	{
		foreach (TargetDataMember variable in localVariables)
		{
			variable.ReplaceLocalVariables(ref line, sourceLine, isStaticContext, replacements, state);
		}
	}

	public void ReplaceQualifiedMemberReferences(ref string line, string sourceLine, bool isStaticContext, List<Replacement> replacements, JavaToPythonPasses.ConversionState state)
	{
		// Private members are not in membersByName, but those of the current top-level type are reachable.
		if (membersByName.Count == 0 && membersByType.Count == 0)
		{
			return;
		}

		int dotIndex = -1;
		while ((dotIndex = TextUtilities.IndexOfCodeChar(line, '.', dotIndex + 1)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			int identifierStart = dotIndex + 1;
			string identifier = Identifiers.GetIdentifierAt(line, identifierStart);
			List<TargetDataMember> namedMembers;
			// Names qualified by this or super are skipped here and handled as members of the
			// current type.
			if (identifier.Length != 0 && !TextUtilities.MatchesBefore(line, dotIndex - 1, JavaKeywords.THIS_KEYWORD, false, false, true) && !TextUtilities.MatchesBefore(line, dotIndex - 1, JavaKeywords.SUPER_KEYWORD, false, false, true) && TryGetNamedMembers(identifier, Expressions.IdentifierBefore(line, dotIndex + 1), out namedMembers))
			{
				foreach (TargetDataMember member in namedMembers)
				{
					if (member.ReplaceQualifiedReference(ref line, sourceLine, ref identifierStart, isStaticContext, replacements, state))
					{
						// After a replacement, the search resumes from the position the member
						// returned, so replaced text is not scanned again.
						dotIndex = identifierStart;
						break;
					}
				}
			}
		}
	}

	public void ReplaceMethodCalls(ref string line, string sourceLine, bool isStaticContext, List<Replacement> replacements, JavaToPythonPasses.ConversionState state)
	{
		if (methodsByType.Count == 0)
		{
			return;
		}

		List<TargetDataMethod> typeMethods;
		if (methodsByType.TryGetValue(ConversionContext.Current.CurrentTypeName, out typeMethods))
		{
			foreach (TargetDataMethod method in typeMethods)
			{
				if (!method.IsConstructor)
				{
					method.ReplaceMethodCalls(ref line, sourceLine, isStaticContext, replacements, state);
				}
			}
		}
	}

	public void ReplaceOuterMethodCalls(ref string line, string sourceLine, bool isStaticContext, List<Replacement> replacements, JavaToPythonPasses.ConversionState state)
	{
		if (methodsByType.Count == 0)
		{
			return;
		}

		if (ConversionContext.Current.TypePath.IndexOf('.') > -1)
		{
			int depth = 0;
			foreach (string enclosingTypeName in ConversionContext.Current.EnclosingTypeNames)
			{
				depth++;
				List<TargetDataMethod> typeMethods;
				if (methodsByType.TryGetValue(enclosingTypeName, out typeMethods))
				{
					foreach (TargetDataMethod method in typeMethods)
					{
						method.ReplaceOuterMethodCalls(ref line, sourceLine, enclosingTypeName, depth, isStaticContext, replacements, state);
					}
				}
			}
		}
	}

	public void ReplaceConstructorCalls(ref string line, string sourceLine, bool isStaticContext, List<Replacement> replacements, JavaToPythonPasses.ConversionState state)
	{
		int newIndex;

		List<TargetDataMethod> typeMethods;
		if (methodsByType.Count > 0 && methodsByType.TryGetValue(ConversionContext.Current.CurrentTypeName, out typeMethods))
		{
			foreach (TargetDataMethod method in typeMethods)
			{
				// At most one constructor per line handles chaining within the current type.
				if (method.IsConstructor && method.ReplaceConstructorChaining(ref line, sourceLine, isStaticContext, replacements, state))
				{
					break;
				}
			}
		}

		if (methodsByName.Count > 0)
		{
			string baseTypeName = ConversionContext.Current.BaseTypeName;
			List<TargetDataMethod> baseConstructors;
			if (baseTypeName.Length > 0 && methodsByName.TryGetValue(baseTypeName, out baseConstructors))
			{
				// The base constructor call is rewritten only when a super( call is present and
				// the base type has methods recorded under its name.
				int superIndex = TextUtilities.IndexOfWord(line, JavaKeywords.SUPER_KEYWORD + "(", 0, true);
				if (superIndex > -1)
				{
					foreach (TargetDataMethod method in baseConstructors)
					{
						if (method.ReplaceBaseConstructorCall(ref line, sourceLine, ConversionContext.Current.BaseTypeFullName, isStaticContext, superIndex, replacements, state))
						{
							break;
						}
					}
				}
			}
		}

		newIndex = -1;
		while ((newIndex = TextUtilities.IndexOfWord(line, JavaKeywords.NEW_KEYWORD, newIndex + 1, true)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			int typeStart = newIndex + JavaKeywords.NEW_KEYWORD.Length;
			string typeName = Identifiers.GetTypeNameAt(line, typeStart);
			if (typeName.Length > 0)
			{
				// Type arguments are removed so that a generic instantiation finds the
				// constructors recorded under the plain type name.
				string simpleTypeName = CodeAnalysis.RemoveTypeArguments(typeName);

				List<TargetDataMethod> constructors;
				if (methodsByType.TryGetValue(simpleTypeName, out constructors))
				{
					bool replaced = false;
					foreach (TargetDataMethod method in constructors)
					{
						if (method.ReplaceInstantiation(ref line, sourceLine, simpleTypeName, typeStart, isStaticContext, replacements, state))
						{
							replaced = true;
							break;
						}
					}
					// When a constructor of the type handled it, the by-name fallback is skipped
					// for this new.
					if (replaced)
					{
						continue;
					}
				}

				List<TargetDataMethod> namedMethods;
				if (methodsByName.TryGetValue(simpleTypeName, out namedMethods))
				{
					foreach (TargetDataMethod method in namedMethods)
					{
						if (method.ReplaceInstantiation(ref line, sourceLine, simpleTypeName, typeStart, isStaticContext, replacements, state))
						{
							break;
						}
					}
				}
			}
		}
	}

	public void ReplaceQualifiedMethodCalls(ref string line, string sourceLine, bool isStaticContext, List<Replacement> replacements, JavaToPythonPasses.ConversionState state)
	{
		if (methodsByName.Count == 0)
		{
			return;
		}

		int dotIndex = -1;
		while ((dotIndex = TextUtilities.IndexOfCodeChar(line, '.', dotIndex + 1)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			int identifierStart = dotIndex + 1;
			string identifier = Identifiers.GetIdentifierAt(line, identifierStart);
			List<TargetDataMethod> namedMethods;
			if (identifier.Length != 0 && !TextUtilities.MatchesBefore(line, dotIndex - 1, JavaKeywords.THIS_KEYWORD, false, false, true) && !TextUtilities.MatchesBefore(line, dotIndex - 1, JavaKeywords.SUPER_KEYWORD, false, false, true) && TryGetNamedMethods(identifier, out namedMethods))
			{
				foreach (TargetDataMethod method in namedMethods)
				{
					if (method.ReplaceQualifiedCall(ref line, sourceLine, ref identifierStart, isStaticContext, replacements, state))
					{
						dotIndex = identifierStart;
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Collects methods owned by the type, with type arguments removed; a simple name also requires
	/// the method name to equal it, so only constructors match.
	/// </summary>
	public List<TargetDataMethod> GetTypeMethods(string typeName)
	{
		string name;
		if (typeName.IndexOf('<') > -1)
		{
			name = Identifiers.GetTypeNameAt(typeName, 0);
		}
		else
		{
			name = typeName;
		}

		List<TargetDataMethod> methods = new List<TargetDataMethod>();
		foreach (string key in methodsByName.Keys)
		{
			List<TargetDataMethod> namedMethods = methodsByName[key];
			if (name.IndexOf('.') > -1)
			{
				foreach (TargetDataMethod method in namedMethods)
				{
					if (JavaTypes.IsSameType(name, method.OwnerTypeName))
					{
						methods.Add(method);
					}
				}
			}
			else
			{
				foreach (TargetDataMethod method in namedMethods)
				{
					if (method.Name == name && JavaTypes.IsSameType(name, method.OwnerTypeName))
					{
						methods.Add(method);
					}
				}
			}
		}
		return methods;
	}

	/// <summary>
	/// Returns only the non-static members of every type key that matches the name.
	/// </summary>
	public List<TargetDataMember> GetTypeMembers(string typeName)
	{
		string name;
		if (typeName.IndexOf('<') > -1)
		{
			name = Identifiers.GetTypeNameAt(typeName, 0);
		}
		else
		{
			name = typeName;
		}

		List<TargetDataMember> members = new List<TargetDataMember>();
		foreach (string key in membersByType.Keys)
		{
			if (JavaTypes.IsSameType(name, key))
			{
				foreach (TargetDataMember member in membersByType[key])
				{
					if (!member.IsStatic)
					{
						members.Add(member);
					}
				}
			}
		}
		return members;
	}

	public List<string> GetCurrentTypeMemberNames()
	{
		return GetMemberNames(ConversionContext.Current.CurrentTypeName);
	}

	public List<string> GetCurrentTypeMethodNames()
	{
		return GetMethodNames(ConversionContext.Current.CurrentTypeName);
	}

	public void SetAccessLevel(string name, EnumeratedTargetCodeAccessLevels accessLevel)
	{
	}

	public bool TryGetMemberNewName(string name, out string newName, out EnumeratedTargetCodeAccessLevels accessLevel)
	{
		TargetDataMember member = FindMember(name);
		if (member != null)
		{
			accessLevel = member.AccessLevel;
			newName = member.NewName;
			// A member with an empty new name keeps its name, so false is returned even though the
			// member was found.
			return newName.Length > 0;
		}

		accessLevel = EnumeratedTargetCodeAccessLevels.None;
		newName = "";
		return false;
	}

	public bool TryGetCurrentMethodNewName(out string newName, out EnumeratedTargetCodeAccessLevels accessLevel)
	{
		TargetDataMethod method = CurrentMethod;
		if (method != null && method.ConvertedName.Length > 0)
		{
			newName = method.ConvertedName;
			accessLevel = method.AccessLevel;
			return true;
		}

		newName = "";
		accessLevel = EnumeratedTargetCodeAccessLevels.None;
		return false;
	}

	public bool IsComplexEnum(string qualifiedName)
	{
		TargetType type = LookupType(qualifiedName);
		return type != null && type.Kind == TypeKind.EnumType && type.IsComplexEnum;
	}

	public bool IsInterfaceType(string typeName)
	{
		TargetType type = LookupType(typeName, 0);
		return type != null && type.IsInterface;
	}

	// The names that the statement and library conversions use for the same lookups.

	public TargetDataMember AddLocal(string name, int scopeLevel, bool isConstant, string typeArguments, string arraySuffix, string typeName)
	{
		return AddLocalVariable(name, scopeLevel, isConstant, typeArguments, arraySuffix, typeName);
	}

	public bool TryGetCurrentMethodNewName(out string newName)
	{
		EnumeratedTargetCodeAccessLevels accessLevel;
		return TryGetCurrentMethodNewName(out newName, out accessLevel);
	}

	public bool IsEnumType(string typeName)
	{
		TargetType type = LookupType(typeName);
		return type != null && type.Kind == TypeKind.EnumType;
	}

	public bool IsUserDefinedType(string typeName)
	{
		return LookupType(CodeAnalysis.RemoveTypeArguments(typeName)) != null;
	}

	/// <summary>
	/// A local variable of that name that is still in scope.
	/// </summary>
	public bool IsLocalVariable(string name)
	{
		return LocalVariableExists(name);
	}

	/// <summary>
	/// A declared variable or member: the local of that name in scope, else a field of the
	/// current type or of its outer types.
	/// </summary>
	public TargetDataMember FindVariable(string name)
	{
		TargetDataMember found = FindMember(name);
		if (found != null)
			return found;
		foreach (string typeKey in ConversionContext.Current.EnclosingTypeNames)
		{
			List<TargetDataMember> members;
			if (membersByType.TryGetValue(typeKey, out members))
			{
				found = members.Find(member => member.Identifier == name);
				if (found != null)
					return found;
			}
		}
		return null;
	}

	/// <summary>
	/// The user method that a member access calls, as "list.clone()" or "a.equals": a method of
	/// that name of the qualifier's type, or, when that type is unknown, of any recorded type.
	/// </summary>
	public TargetDataMethod FindMethod(string memberAccess, bool isCall)
	{
		string text = isCall && memberAccess.EndsWith("()") ? memberAccess.Substring(0, memberAccess.Length - 2) : memberAccess;
		int dot = text.LastIndexOf('.');
		string name = text.Substring(dot + 1);
		string qualifier = dot < 0 ? "" : text.Substring(0, dot);
		string typeName = "";
		TargetDataMember variable = qualifier.Length == 0 ? null : FindVariable(qualifier);
		if (variable != null && variable.VariableType != null)
			typeName = variable.VariableType.Type;
		List<TargetDataMethod> methods;
		if (!methodsByName.TryGetValue(name, out methods))
			return null;
		TargetType type = typeName.Length == 0 ? null : LookupType(typeName);
		if (typeName.Length > 0 && type == null)
			return null;
		return methods.Find(method => !method.IsConstructor && (type == null || method.ScopeKey == type.Path));
	}

	public TypeReference FindTypeReference(string typeName, int typeParameterCount)
	{
		TargetType type = LookupType(typeName, typeParameterCount > 0 ? typeParameterCount : -1);
		return type == null ? null : new TypeReference(type.QualifiedName, type.Name, type.Name, "");
	}

	public bool TryFindClass(string typeName, int typeParameterCount, out TargetType type)
	{
		type = LookupType(typeName, typeParameterCount > 0 ? typeParameterCount : -1);
		return type != null;
	}

	/// <summary>
	/// Adds every recorded base type of the type: its base class and its interfaces.
	/// </summary>
	public void CollectSupertypes(string typeName, int typeParameterCount, HashSet<TypeReference> supertypes)
	{
		TargetType type;
		if (TryFindClass(typeName, typeParameterCount, out type))
			supertypes.UnionWith(type.BaseTypes);
	}

	/// <summary>
	/// Adds the interfaces that the type implements.
	/// </summary>
	public void CollectImplementedTypes(string typeName, int typeParameterCount, HashSet<TypeReference> interfaces)
	{
		TargetType type;
		if (TryFindClass(typeName, typeParameterCount, out type))
			interfaces.UnionWith(type.BaseTypes.Where(baseType => type.BaseClass == null || baseType.Name != type.BaseClass.Name));
	}

	/// <summary>
	/// A type whose variables hold values, not references: the primitives and their wrappers,
	/// and value types that the code declares.
	/// </summary>
	public bool IsValueType(string typeName)
	{
		TargetType type = LookupType(typeName);
		return JavaTypes.IsValueType(typeName) || (type != null && type.Kind == TypeKind.DotNetStructType);
	}

	/// <summary>
	/// A declared value type gets a new instance when its variable is declared without one.
	/// </summary>
	public bool NeedsConstruction(string typeName)
	{
		TargetType type = LookupType(typeName);
		return type != null && type.Kind == TypeKind.DotNetStructType;
	}

	/// <summary>
	/// The methods that the conversion generates and calls itself, already qualified.
	/// </summary>
	public bool IsExcludedMethod(string name)
	{
		return name == PyFormatting.InitializerMethodName || name == "_static_initializer";
	}

	/// <summary>
	/// A class member used without a qualifier in a static method, where no instance is at hand,
	/// is qualified with the class name; the name that a declaration declares is left alone.
	/// </summary>
	public void QualifyCall(ref string code, int position, string callerClassName, bool isDeclaration, JavaToPythonPasses.ConversionState state)
	{
		if (callerClassName.Length == 0 || position < 0 || position >= code.Length || TextUtilities.PreviousNonSpaceChar(code, position - 1) == '.' || isDeclaration)
			return;
		if (state != null && state.InMethodBody && state.IsStaticMethod)
			code = code.Insert(position, ConversionContext.Current.TypePath.Length > 0 ? ConversionContext.Current.TypePath + "." : callerClassName + ".");
	}

	public void QualifyUnresolvedReference(ref string code, int position, string className, bool isDeclaration, JavaToPythonPasses.ConversionState state)
	{
		QualifyCall(ref code, position, className, isDeclaration, state);
	}
}

/// <summary>
/// The types of variables and expressions, as the declarations recorded them.
/// </summary>
static partial class TypeInference
{
	/// <summary>
	/// The declared type of an expression: a variable or field, qualified by this or not, with
	/// any indexers after it ("a[i]" is an element of array a, "list[0]" of list).
	/// </summary>
	public static bool InferType(string expression, out string typeName, out string typeArguments, out string arraySuffix, bool allowCalls, bool allowLiterals)
	{
		typeName = typeArguments = arraySuffix = "";
		string text = expression.Trim();
		if (TextUtilities.StartsWithAt(text, 0, JavaKeywords.THIS_KEYWORD + ".", false, true, true))
			text = text.Substring(JavaKeywords.THIS_KEYWORD.Length + 1);
		else if (TextUtilities.StartsWithAt(text, 0, PyFormatting.Self + ".", false, true, true))
			text = text.Substring(PyFormatting.Self.Length + 1);
		if (text.EndsWith(")") && Brackets.FindOpening(text, text.Length - 1) > 0)
			return InferCallType(text, out typeName, out typeArguments, out arraySuffix);
		int indexer = text.EndsWith("]") ? Brackets.FindOpening(text, text.Length - 1) : -1;
		if (indexer > 0 && text.Substring(0, indexer).IndexOf('.') > -1)
		{
			// An element of an array, list or map reached through a member: "shop.stock[k]".
			if (!InferType(text.Substring(0, indexer), out typeName, out typeArguments, out arraySuffix, allowCalls, allowLiterals))
				return false;
			if (arraySuffix.Length >= 2)
			{
				arraySuffix = arraySuffix.Substring(2);
				return true;
			}
			CodeAnalysis.SplitType(GenericHelper.GetElementDeclaration(typeArguments), out typeName, out typeArguments, out arraySuffix);
			return typeName.Length > 0;
		}
		string name = Identifiers.GetIdentifierAt(text, 0);
		int memberDot = text.LastIndexOf('.');
		if (memberDot > 0 && text.IndexOf('[') < 0 && Identifiers.IsIdentifier(text.Substring(memberDot + 1)))
			return InferMemberType(text.Substring(0, memberDot), text.Substring(memberDot + 1), out typeName, out typeArguments, out arraySuffix);
		if (name.Length == 0 || name.Length != text.Length && text[name.Length] != '[')
			return false;
		TargetDataMember variable = TargetData.Instance.FindVariable(name);
		if (variable == null || variable.VariableType == null || variable.VariableType.Type.Length == 0)
			return false;
		typeName = variable.VariableType.Type;
		typeArguments = variable.VariableType.GenericSuffix;
		arraySuffix = variable.VariableType.ArraySuffix;
		for (int index = name.Length; index < text.Length && text[index] == '['; index = Brackets.FindClosing(text, index) + 1)
		{
			if (Brackets.FindClosing(text, index) < 0)
				return false;
			if (arraySuffix.Length >= 2)
				arraySuffix = arraySuffix.Substring(2);
			else if (typeArguments.Length > 0)
			{
				string elementType, elementArguments, elementSuffix;
				CodeAnalysis.SplitType(GenericHelper.GetElementDeclaration(typeArguments), out elementType, out elementArguments, out elementSuffix);
				typeName = elementType;
				typeArguments = elementArguments;
				arraySuffix = elementSuffix;
			}
			else
				return false;
		}
		return true;
	}

	/// <summary>
	/// The type of a field reached through an object, "shop.items": a field of the object's type.
	/// </summary>
	private static bool InferMemberType(string qualifier, string member, out string typeName, out string typeArguments, out string arraySuffix)
	{
		typeName = typeArguments = arraySuffix = "";
		string qualifierType, qualifierArguments, qualifierSuffix;
		// A static field is reached through its class, "Bank.count".
		if (!InferType(qualifier, out qualifierType, out qualifierArguments, out qualifierSuffix, true, false))
			qualifierType = TargetData.Instance.LookupType(qualifier) != null ? qualifier : "";
		if (qualifierType.Length == 0 || qualifierSuffix.Length > 0)
			return false;
		TargetType type = TargetData.Instance.LookupType(qualifierType);
		TargetDataMember field = type == null ? null : TargetData.Instance.GetFieldsOfType(type.Path).Find(candidate => candidate.Identifier == member || candidate.NewName == member);
		if (field == null || field.VariableType == null)
			return false;
		typeName = field.VariableType.Type;
		typeArguments = field.VariableType.GenericSuffix;
		arraySuffix = field.VariableType.ArraySuffix;
		return typeName.Length > 0;
	}

	/// <summary>
	/// The type that a Java library method gives on a value of a known type: a size, length or
	/// index is an int, a test a boolean, a list's get its element and a map's get its value.
	/// </summary>
	private static bool InferLibraryCallType(string type, string typeArguments, string method, out string typeName, out string resultArguments)
	{
		resultArguments = "";
		switch (method)
		{
			case "size": case "length": case "indexOf": case "lastIndexOf": case "compareTo": case "hashCode": case "ordinal": case "find": case "rfind": case "count":
				typeName = "int";
				return true;
			case "isEmpty": case "contains": case "containsKey": case "containsValue": case "equals": case "startsWith": case "endsWith":
				typeName = "boolean";
				return true;
			case "toString": case "substring": case "trim": case "toUpperCase": case "toLowerCase": case "name":
				typeName = "String";
				return true;
			case "charAt":
				typeName = "char";
				return true;
			case "get": case "remove": case "getOrDefault":
				string element;
				CodeAnalysis.SplitType(GenericHelper.GetElementDeclaration(typeArguments), out typeName, out resultArguments, out element);
				return typeName.Length > 0 && (JavaTypes.IsCollectionType(type) || JavaTypes.IsMapType(type));
			default:
				typeName = "";
				return false;
		}
	}

	/// <summary>
	/// The return type of a call of a method that the code declares: "count()" of the current
	/// type, or "c.count()" of the type of variable c.
	/// </summary>
	private static bool InferCallType(string call, out string typeName, out string typeArguments, out string arraySuffix)
	{
		typeName = typeArguments = arraySuffix = "";
		int open = Brackets.FindOpening(call, call.Length - 1);
		string target = call.Substring(0, open).Trim();
		if (target == "len" || target == "str" || target == "int" || target == "float")
		{
			// The converted forms of a size, a string and the number conversions.
			typeName = target == "len" || target == "int" ? "int" : target == "str" ? "String" : "double";
			return true;
		}
		int dot = target.LastIndexOf('.');
		string methodName = target.Substring(dot + 1);
		string typePath = ConversionContext.Current.TypePath;
		if (dot > -1)
		{
			string qualifierType, qualifierArguments, qualifierSuffix;
			// A static method is called through its class, "Bank.open()".
			if (!InferType(target.Substring(0, dot), out qualifierType, out qualifierArguments, out qualifierSuffix, true, false))
				qualifierType = TargetData.Instance.LookupType(target.Substring(0, dot)) != null ? target.Substring(0, dot) : "";
			if (qualifierType.Length == 0)
				return false;
			if (qualifierSuffix.Length > 0 && methodName != "clone")
				return false;
			TargetType type = TargetData.Instance.LookupType(qualifierType);
			if (type == null)
				return InferLibraryCallType(qualifierType, qualifierArguments, methodName, out typeName, out typeArguments);
			typePath = type.Path;
		}
		string arguments = Brackets.InnerText(call, open);
		int argumentCount = arguments.Length == 0 ? 0 : TextUtilities.SplitOutsideBrackets(arguments, ',', false).Length;
		TargetDataMethod method = TargetData.Instance.GetMethodsOfType(typePath).Find(candidate => (candidate.Name == methodName || candidate.ConvertedName == methodName) && candidate.ReturnType != null
			&& (candidate.ParameterCount == argumentCount || candidate.VarArgsIndex > -1 && argumentCount >= candidate.VarArgsIndex));
		if (method == null && dot > -1)
		{
			string qualifierType, qualifierArguments, qualifierSuffix;
			InferType(target.Substring(0, dot), out qualifierType, out qualifierArguments, out qualifierSuffix, true, false);
			return InferLibraryCallType(qualifierType, qualifierArguments, methodName, out typeName, out typeArguments);
		}
		if (method == null)
			return false;
		typeName = method.ReturnType.Type;
		typeArguments = method.ReturnType.GenericSuffix;
		arraySuffix = method.ReturnType.ArraySuffix;
		return typeName.Length > 0 && typeName != "void";
	}

	/// <summary>
	/// The declared type of a variable expression, "a" or "a[i]": its type name, type arguments
	/// and the array suffix that is left.
	/// </summary>
	public static bool TryParseVariable(string expression, out string typeName, out string typeArguments, out string arraySuffix, bool allowCalls, bool allowLiterals)
	{
		return InferType(expression, out typeName, out typeArguments, out arraySuffix, allowCalls, allowLiterals);
	}

	/// <summary>
	/// The type argument of a generic method's call, read from the argument passed for its
	/// first parameter of a type-parameter type: "&lt;String&gt;" for first("a").
	/// </summary>
	public static string InferTypeArguments(string code, int position, int callEnd, List<MethodParameter> parameters)
	{
		int open = code.IndexOf('(', position);
		if (parameters == null || open < 0 || open >= callEnd)
			return "";
		string[] arguments = TextUtilities.SplitOutsideBrackets(Brackets.InnerText(code, open), ',', false);
		for (int n = 0; n < parameters.Count && n < arguments.Length; n++)
		{
			string parameterType = parameters[n].TypeName;
			if (parameterType.Length == 0 || !char.IsUpper(parameterType[0]) || parameterType.Length > 2)
				continue;
			PrimitiveType type = GetExpressionDataType(arguments[n]);
			if (type == PrimitiveType.String)
				return "<String>";
			string typeName, typeArguments, arraySuffix;
			if (InferType(arguments[n], out typeName, out typeArguments, out arraySuffix, false, false))
				return "<" + typeName + typeArguments + arraySuffix + ">";
		}
		return "";
	}

	public static PrimitiveType GetDataType(string typeName)
	{
		return JavaTypes.GetBasicType(typeName);
	}

	public static bool IsNumeric(PrimitiveType type)
	{
		return JavaTypes.IsNumeric(type);
	}

	/// <summary>
	/// The basic type of an expression: a literal's, or a variable's declared type.
	/// </summary>
	public static PrimitiveType GetExpressionDataType(string expression)
	{
		string text = expression.Trim();
		while (text.StartsWith("(") && Brackets.FindClosing(text, 0) == text.Length - 1)
			text = text.Substring(1, text.Length - 2).Trim();
		List<string> operands = ArithmeticOperands(text);
		if (operands.Count > 1)
		{
			// "a + b * 2": a string operand makes a string, a floating one a double, a long one
			// a long; whole numbers and chars make an int.
			PrimitiveType[] types = operands.ConvertAll(GetExpressionDataType).ToArray();
			if (Array.IndexOf(types, PrimitiveType.String) > -1) return PrimitiveType.String;
			if (Array.Exists(types, type => type != PrimitiveType.Char && !JavaTypes.IsNumeric(type))) return PrimitiveType.None;
			if (Array.Exists(types, type => type == PrimitiveType.Double || type == PrimitiveType.Float)) return PrimitiveType.Double;
			return Array.IndexOf(types, PrimitiveType.Long) > -1 ? PrimitiveType.Long : PrimitiveType.Int;
		}
		if (text.StartsWith("\""))
			return PrimitiveType.String;
		if (text.StartsWith("'"))
			return PrimitiveType.Char;
		if (text == "true" || text == "false")
			return PrimitiveType.Boolean;
		if (text.Length > 0 && char.IsDigit(text[0]))
			return text.IndexOf('.') > -1 || text.EndsWith("d") || text.EndsWith("D") || text.EndsWith("f") || text.EndsWith("F") ? PrimitiveType.Double : text.EndsWith("L") || text.EndsWith("l") ? PrimitiveType.Long : PrimitiveType.Int;
		string typeName, typeArguments, arraySuffix;
		if (InferType(text, out typeName, out typeArguments, out arraySuffix, false, false) && arraySuffix.Length == 0)
			return JavaTypes.GetBasicType(typeName);
		return PrimitiveType.None;
	}

	/// <summary>
	/// The operands of an arithmetic expression joined at its top level by + - * / %; one
	/// operand, the whole text, when there is no such operator.
	/// </summary>
	private static List<string> ArithmeticOperands(string text)
	{
		var operands = new List<string>();
		byte[] map = TextUtilities.CodeMap(text);
		int depth = 0, start = 0;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (map[i] != 0) continue;
			if (c == '(' || c == '[') depth++;
			else if (c == ')' || c == ']') depth--;
			else if (depth == 0 && "?:<>=!&|".IndexOf(c) > -1)
				return new List<string> { text };
			else if (depth == 0 && "+-*/%".IndexOf(c) > -1)
			{
				char before = TextUtilities.PreviousNonSpaceChar(text, i - 1);
				bool isExponent = (before == 'e' || before == 'E') && i > 1 && char.IsDigit(text[i - 2]);
				if ((TextUtilities.IsIdentifierChar(before) && !isExponent) || before == ')' || before == ']' || before == '"' || before == '\'')
				{
					operands.Add(text.Substring(start, i - start));
					if (c == '*' && i + 1 < text.Length && text[i + 1] == '*')
						i++; // a power "**" is one operator
					start = i + 1;
				}
			}
		}
		operands.Add(text.Substring(start));
		return operands;
	}

	public static bool IsIntegral(string expression)
	{
		PrimitiveType type = GetExpressionDataType(expression);
		return type == PrimitiveType.Int || type == PrimitiveType.Long || type == PrimitiveType.Short || type == PrimitiveType.Byte;
	}

	public static bool IsPrimitiveVariable(string expression)
	{
		return JavaTypes.IsPrimitive(GetExpressionDataType(expression)) && !Expressions.IsLiteral(expression);
	}

	/// <summary>
	/// Whether the code can use the type by its simple name: an import names it or its package,
	/// or a snippet, which has no imports, uses it from java.util when that import is assumed.
	/// </summary>
	public static bool IsImported(string simpleName, string qualifiedName)
	{
		string package = qualifiedName.Substring(0, System.Math.Max(0, qualifiedName.LastIndexOf('.')));
		if (Imports.Contains(qualifiedName) || Imports.Contains(package + ".*"))
			return true;
		return App.IsSnippetConversion && package == "java.util" && Options.JavaSourceOptions.AssumeJavaUtilImport;
	}

}

/// <summary>
/// The symbol table's store: the types, members and methods that symbol collection records
/// from the declarations, and the local variables of the code being converted. Types, members
/// and methods are keyed by the path of their type, as "Outer.Inner".
/// </summary>
abstract class TargetDataBase
{
	protected readonly Dictionary<string, List<TargetDataMember>> membersByType = new Dictionary<string, List<TargetDataMember>>();
	protected readonly Dictionary<string, List<TargetDataMember>> membersByName = new Dictionary<string, List<TargetDataMember>>();
	protected readonly Dictionary<string, List<TargetDataMethod>> methodsByType = new Dictionary<string, List<TargetDataMethod>>();
	protected readonly Dictionary<string, List<TargetDataMethod>> methodsByName = new Dictionary<string, List<TargetDataMethod>>();
	protected readonly List<TargetDataMember> localVariables = new List<TargetDataMember>();
	private readonly Dictionary<string, TargetType> types = new Dictionary<string, TargetType>();

	/// <summary>
	/// Records a type declared in the code; a type seen again (a later pass) keeps its entry.
	/// </summary>
	public TargetType AddType(string typePath, string packageName, int typeParameterCount, TypeKind kind, bool isInnerClass)
	{
		TargetType type;
		if (!types.TryGetValue(typePath, out type))
		{
			type = new TargetType(typePath, packageName, typeParameterCount, kind, isInnerClass);
			types.Add(typePath, type);
		}
		return type;
	}

	/// <summary>
	/// Finds a type by its path, or else by its last name when only one type has it; a count of -1
	/// accepts any number of type parameters.
	/// </summary>
	public TargetType FindType(string name, int typeParameterCount = -1)
	{
		if (name.Length == 0)
			return null;
		TargetType type;
		if (types.TryGetValue(name, out type) && (typeParameterCount < 0 || type.TypeParameterCount == typeParameterCount))
			return type;
		TargetType found = null;
		foreach (TargetType candidate in types.Values)
		{
			if ((candidate.Name == name || candidate.QualifiedName == name || candidate.Path.EndsWith("." + name)) && (typeParameterCount < 0 || candidate.TypeParameterCount == typeParameterCount))
			{
				if (found != null)
					return null;
				found = candidate;
			}
		}
		return found;
	}

	/// <summary>
	/// Finds a type as seen from the current type: nested in it or its outer types first, then
	/// anywhere.
	/// </summary>
	public TargetType LookupType(string name, int typeParameterCount = -1)
	{
		string path = ConversionContext.Current.TypePath;
		while (path.Length > 0)
		{
			TargetType type = FindType(path + "." + name, typeParameterCount);
			if (type != null)
				return type;
			int dot = path.LastIndexOf('.');
			path = dot > -1 ? path.Substring(0, dot) : "";
		}
		return FindType(name, typeParameterCount);
	}

	protected TargetType CurrentTargetType => FindType(ConversionContext.Current.TypePath);

	/// <summary>
	/// The recorded method whose declaration is being converted.
	/// </summary>
	protected TargetDataMethod CurrentMethod
	{
		get
		{
			string declaration = ConversionContext.Current.MethodDeclaration;
			int paren = declaration.IndexOf('(');
			List<TargetDataMethod> methods;
			if (paren < 0 || !methodsByType.TryGetValue(ConversionContext.Current.TypePath, out methods))
				return null;
			string name = Identifiers.IdentifierEndingAt(declaration.Substring(0, paren), -1);
			int parameterCount = Brackets.TextBetween(declaration, paren).Trim().Length == 0 ? 0 : TextUtilities.SplitOutsideBrackets(Brackets.TextBetween(declaration, paren), ',', false).Length;
			TargetDataMethod found = null;
			foreach (TargetDataMethod method in methods)
			{
				if (method.Name == name && (found == null || method.ParameterCount == parameterCount))
					found = method;
			}
			return found;
		}
	}

	/// <summary>
	/// A local variable of that name, else a member of the current type.
	/// </summary>
	protected TargetDataMember FindMember(string name)
	{
		for (int n = localVariables.Count - 1; n >= 0; n--)
		{
			if (localVariables[n].Identifier == name)
				return localVariables[n];
		}
		List<TargetDataMember> members;
		if (membersByType.TryGetValue(ConversionContext.Current.TypePath, out members))
		{
			foreach (TargetDataMember member in members)
			{
				if (member.Identifier == name || member.NewName == name)
					return member;
			}
		}
		return null;
	}

	protected bool LocalVariableExists(string name)
	{
		return localVariables.Exists(variable => variable.Identifier == name && variable.ScopeLevel != -1);
	}

	public List<string> GetMemberNames(string typeKey)
	{
		List<TargetDataMember> members;
		return membersByType.TryGetValue(typeKey, out members) ? members.ConvertAll(member => member.Identifier) : new List<string>();
	}

	/// <summary>
	/// A type takes the members and methods of a base type of the code that it does not declare
	/// itself, so that they are qualified in its code as its own; private ones stay behind.
	/// </summary>
	public void InheritMembers(string typePath, string baseName)
	{
		TargetType baseType = LookupType(baseName);
		if (baseType == null || baseType.Path == typePath)
			return;
		List<TargetDataMember> baseMembers;
		if (membersByType.TryGetValue(baseType.Path, out baseMembers))
		{
			if (!membersByType.ContainsKey(typePath))
				membersByType.Add(typePath, new List<TargetDataMember>());
			List<TargetDataMember> members = membersByType[typePath];
			foreach (TargetDataMember member in baseMembers)
			{
				List<TargetDataMember> named;
				bool isPrivate = !membersByName.TryGetValue(member.Identifier, out named) || !named.Contains(member);
				if (!isPrivate && !members.Exists(own => own.Identifier == member.Identifier))
					members.Add(member);
			}
		}
		List<TargetDataMethod> baseMethods;
		if (methodsByType.TryGetValue(baseType.Path, out baseMethods))
		{
			if (!methodsByType.ContainsKey(typePath))
				methodsByType.Add(typePath, new List<TargetDataMethod>());
			List<TargetDataMethod> methods = methodsByType[typePath];
			foreach (TargetDataMethod method in baseMethods)
			{
				if (!method.IsConstructor && !method.IsPrivate && !methods.Exists(own => own.Name == method.Name && own.ParameterCount == method.ParameterCount))
					methods.Add(method);
			}
		}
	}

	/// <summary>
	/// The members of that name that a qualified reference can mean: those of any type that
	/// are not private, else the current type's own, which its code reaches through any object.
	/// </summary>
	protected bool TryGetNamedMembers(string name, string qualifier, out List<TargetDataMember> members)
	{
		if (membersByName.TryGetValue(name, out members))
			return true;
		// Private members are reachable anywhere in their top-level type, nested types included,
		// through an object of their own type.
		string path = ConversionContext.Current.TypePath;
		string topLevel = path.IndexOf('.') < 0 ? path : path.Substring(0, path.IndexOf('.'));
		string typeName, typeArguments, arraySuffix;
		TargetType type = TypeInference.InferType(qualifier, out typeName, out typeArguments, out arraySuffix, true, false) && arraySuffix.Length == 0 ? LookupType(typeName) : null;
		List<TargetDataMember> own;
		members = type != null && (type.Path == topLevel || type.Path.StartsWith(topLevel + ".", StringComparison.Ordinal)) && membersByType.TryGetValue(type.Path, out own)
			? own.FindAll(member => member.Identifier == name && member.IsInstanceMember) : null;
		return members != null && members.Count > 0;
	}

	protected bool TryGetNamedMethods(string name, out List<TargetDataMethod> methods)
	{
		if (methodsByName.TryGetValue(name, out methods))
			return true;
		List<TargetDataMethod> own;
		methods = methodsByType.TryGetValue(ConversionContext.Current.TypePath, out own) ? own.FindAll(method => method.Name == name && !method.IsConstructor) : null;
		return methods != null && methods.Count > 0;
	}

	/// <summary>
	/// The enum constant of that name, qualified with its enum's path: "Shop.Category.FOOD" for
	/// the case label "FOOD"; "" when no enum of the code has it.
	/// </summary>
	public string QualifyEnumConstant(string name)
	{
		foreach (TargetType type in types.Values)
		{
			List<TargetDataMember> members;
			if (type.Kind == TypeKind.EnumType && membersByType.TryGetValue(type.Path, out members) && members.Exists(member => member.Identifier == name))
				return type.Path + "." + name;
		}
		return "";
	}

	/// <summary>
	/// The fields that the type with that path declares, private ones too.
	/// </summary>
	public List<TargetDataMember> GetFieldsOfType(string typeKey)
	{
		List<TargetDataMember> members;
		return membersByType.TryGetValue(typeKey, out members) ? members : new List<TargetDataMember>();
	}

	/// <summary>
	/// The methods that the type with that path declares.
	/// </summary>
	public List<TargetDataMethod> GetMethodsOfType(string typeKey)
	{
		List<TargetDataMethod> methods;
		return methodsByType.TryGetValue(typeKey, out methods) ? methods : new List<TargetDataMethod>();
	}

	public List<string> GetMethodNames(string typeKey)
	{
		List<TargetDataMethod> methods;
		return methodsByType.TryGetValue(typeKey, out methods) ? methods.ConvertAll(method => method.Name) : new List<string>();
	}

	protected void ClearAll()
	{
		membersByType.Clear();
		membersByName.Clear();
		methodsByType.Clear();
		methodsByName.Clear();
		localVariables.Clear();
		types.Clear();
	}

	/// <summary>
	/// An imported name written in full in the code is written as the import makes it
	/// available: "java.util.List" becomes "List" after "import java.util.List".
	/// </summary>
	public void ApplyImportedNames(ref string line, Dictionary<string, string> importedNames)
	{
		foreach (KeyValuePair<string, string> name in importedNames)
		{
			if (name.Key != name.Value && TextUtilities.IndexOfWord(line, name.Value, 0, true) > -1 && !TextUtilities.StartsWithAt(line, 0, "import", true, false, true))
				line = TextUtilities.ReplaceWord(line, name.Value, name.Key, true, true);
		}
	}

	/// <summary>
	/// A creation of an inner (not static) class passes the outer instance first: "new Inner(a)"
	/// inside the outer class becomes "new Inner(this, a)", and inside another inner class of the
	/// same outer class "new Inner(outerInstance, a)".
	/// </summary>
	public void AddOuterInstanceArguments(ref string line, bool isStaticContext)
	{
		int newIndex = -1;
		while ((newIndex = TextUtilities.IndexOfWord(line, JavaKeywords.NEW_KEYWORD, newIndex + 1, true)) > -1)
		{
			int typeStart = newIndex + JavaKeywords.NEW_KEYWORD.Length;
			while (typeStart < line.Length && line[typeStart] == ' ')
				typeStart++;
			string typeName = Identifiers.GetTypeNameAt(line, typeStart);
			int paren = typeStart + typeName.Length;
			while (paren < line.Length && line[paren] == ' ')
				paren++;
			if (typeName.Length == 0 || paren >= line.Length || line[paren] != '(')
				continue;
			TargetType type = LookupType(CodeAnalysis.RemoveTypeArguments(typeName));
			if (type == null || !type.IsInnerClass)
				continue;
			string arguments = Brackets.TextBetween(line, paren);
			if (Ordinal.StartsWith(arguments.TrimStart(), JavaConstructs.OuterInstanceName))
				continue;
			string outer = type.OuterPath == ConversionContext.Current.TypePath ? (isStaticContext ? "" : JavaKeywords.THIS_KEYWORD) : JavaConstructs.OuterInstanceName;
			if (outer.Length == 0)
				continue;
			line = line.Insert(paren + 1, arguments.Trim().Length == 0 ? outer : outer + ", ");
		}
	}

	/// <summary>
	/// A nested type is not in scope inside the methods of a Python class: a creation, static use,
	/// caught type or isinstance test of a nested type by its simple name is qualified with the
	/// path of its outer types.
	/// </summary>
	public void QualifyNestedTypeNames(ref string line, bool isDeclaration)
	{
		foreach (TargetType type in types.Values)
		{
			if (type.OuterPath.Length == 0 || TextUtilities.IndexOfWord(line, type.Name, 0, true) == -1)
				continue;
			int index = -1;
			while ((index = TextUtilities.IndexOfWord(line, type.Name, index + 1, true)) > -1)
			{
				char before = TextUtilities.PreviousNonSpaceChar(line, index - 1);
				char after = TextUtilities.NextNonSpaceChar(line, index + type.Name.Length);
				bool isCreation = TextUtilities.MatchesBefore(line, index - 1, JavaKeywords.NEW_KEYWORD, true, false, true);
				bool isCaught = TextUtilities.StartsWithAt(line, 0, "except", true, false, true) || TextUtilities.StartsWithAt(line, 0, JavaKeywords.CATCH_KEYWORD, true, false, true);
				int close = after == ')' ? line.IndexOf(')', index) : -1;
				bool isTypeTest = before == ',' && close > -1 && TextUtilities.MatchesBefore(line, Brackets.FindOpening(line, close) - 1, "isinstance", false, false, true);
				if (before == '.' || (!isCreation && !isCaught && !isTypeTest && after != '.') || Ordinal.StartsWith(ConversionContext.Current.TypePath + ".", type.Path + "."))
					continue;
				line = line.Insert(index, type.OuterPath + ".");
				index += type.OuterPath.Length + 1;
			}
		}
	}

	/// <summary>
	/// Whether the name is a type declared in the code being converted, so that an import of it
	/// names a converted module.
	/// </summary>
	public bool IsUserType(string qualifiedName)
	{
		foreach (TargetType type in types.Values)
		{
			if (type.QualifiedName == qualifiedName)
				return true;
		}
		return false;
	}

	/// <summary>
	/// The current type's record, with its constructor counts.
	/// </summary>
	public TargetType CurrentType => CurrentTargetType;

	/// <summary>
	/// Adds the recorded base types of the type to the set.
	/// </summary>
	public void GetBaseTypes(string qualifiedName, int typeParameterCount, HashSet<TypeReference> baseTypes)
	{
		foreach (TargetType type in types.Values)
		{
			if (type.QualifiedName == qualifiedName && (type.TypeParameterCount == typeParameterCount || typeParameterCount < 0))
			{
				foreach (TypeReference baseType in type.BaseTypes)
					baseTypes.Add(baseType);
			}
		}
	}

	/// <summary>
	/// The base class that the type extends, when it is a type of the converted code.
	/// </summary>
	public TypeReference GetBaseClass(string packageName, string typePath)
	{
		TargetType type = FindType(typePath);
		if (type == null || type.BaseClass == null)
			return null;
		TargetType baseType = LookupType(type.BaseClass.Name);
		return baseType == null ? null : new TypeReference(baseType.QualifiedName, baseType.Name, baseType.Name, type.BaseClass.TypeArguments);
	}

	/// <summary>
	/// How many methods of the current type have that name.
	/// </summary>
	public int CountOverloads(string methodName)
	{
		List<TargetDataMethod> methods;
		if (!methodsByType.TryGetValue(ConversionContext.Current.TypePath, out methods))
			return 0;
		return methods.FindAll(method => method.Name == methodName && !method.IsConstructor).Count;
	}
}

/// <summary>
/// A type declared in the code being converted.
/// </summary>
sealed class TargetType
{
	private readonly HashSet<string> memberNames = new HashSet<string>();
	private readonly List<TargetDataMethod> methods = new List<TargetDataMethod>();

	public TargetType(string path, string packageName, int typeParameterCount, TypeKind kind, bool isInnerClass)
	{
		Path = path;
		int dot = path.LastIndexOf('.');
		Name = path.Substring(dot + 1);
		OuterPath = dot > -1 ? path.Substring(0, dot) : "";
		QualifiedName = packageName.Length > 0 ? packageName + "." + path : path;
		TypeParameterCount = typeParameterCount;
		Kind = kind;
		IsInnerClass = isInnerClass;
	}

	public string Name { get; }
	public string Path { get; }
	public string OuterPath { get; }
	public string QualifiedName { get; }
	public int TypeParameterCount { get; }
	public TypeKind Kind { get; }
	public bool IsInterface => Kind == TypeKind.InterfaceType;
	public bool IsInnerClass { get; }
	public TypeReference BaseClass { get; set; }
	public HashSet<TypeReference> BaseTypes { get; } = new HashSet<TypeReference>();

	/// <summary>
	/// The number of constructors that the code declares.
	/// </summary>
	public int ConstructorCount { get; private set; }

	public bool HasExplicitConstructor { get; private set; }

	/// <summary>
	/// An inner class's constructors take the outer instance, so a subclass's implicit super()
	/// must pass it.
	/// </summary>
	public bool ConstructorNeedsOuterInstance => IsInnerClass;

	public void SetHasExplicitConstructor()
	{
		HasExplicitConstructor = true;
	}

	public void AddMethod(TargetDataMethod method)
	{
		methods.Add(method);
		if (method.IsConstructor && !method.IsGenerated)
			ConstructorCount++;
	}

	public void AddMemberName(string name, bool isMethod, CodeOrigin origin)
	{
		memberNames.Add(name);
	}

	public bool HasMember(string name) => memberNames.Contains(name);

	/// <summary>
	/// A static field recorded as a class constant.
	/// </summary>
	public void AddConstant(string name, bool isArray, CodeOrigin origin, bool isPrivate)
	{
		AddMemberName(name, false, origin);
	}

	/// <summary>
	/// An enum with fields, constructors or methods, or constants with bodies: it has no simple
	/// Python Enum form.
	/// </summary>
	public bool IsComplexEnum { get; set; }

	// The names that the type descriptions use.
	public int GenericCount => TypeParameterCount;
	public TypeReference BaseType => BaseClass;
}

/// <summary>
/// A renaming that a member's references need: the name, as qualified, is written under its new
/// name.
/// </summary>
sealed class Replacement
{
	public Replacement(string qualifier, string name, string newName, bool isMethod)
	{
		Qualifier = qualifier;
		Name = name;
		NewName = newName;
		IsMethod = isMethod;
	}

	public string Qualifier { get; }
	public string Name { get; }
	public string NewName { get; }
	public bool IsMethod { get; }

	/// <summary>
	/// Applies the renamings to the line: "q.name" becomes "q.newName", and a bare name the new
	/// name.
	/// </summary>
	public static void RemoveExisting(string name, string qualifier, List<Replacement> replacements)
	{
		replacements.RemoveAll(replacement => replacement.Name == name && replacement.Qualifier == qualifier);
	}

	public static void ApplyAll(ref string line, List<Replacement> replacements)
	{
		foreach (Replacement replacement in replacements)
		{
			if (replacement.NewName.Length == 0 || replacement.NewName == replacement.Name)
				continue;
			string find = replacement.Qualifier.Length > 0 ? replacement.Qualifier + "." + replacement.Name : replacement.Name;
			string replace = replacement.Qualifier.Length > 0 ? replacement.Qualifier + "." + replacement.NewName : replacement.NewName;
			line = TextUtilities.ReplaceWord(line, find, replace, true, true);
		}
	}
}

/// <summary>
/// How a renamed name is declared where it is assigned: a local of an enclosing function is
/// nonlocal.
/// </summary>
enum EnumeratedTargetCodeAccessLevels
{
	None, NonLocal
}

/// <summary>
/// Keeps the local variables of open blocks: a variable belongs to the block depth where it was
/// declared and goes out of scope when that block closes.
/// </summary>
static class VariableScopes
{
	public static void Remove(string name, List<TargetDataMember> variables)
	{
		variables.RemoveAll(variable => variable.Identifier == name);
	}

	public static void CloseScope(int scopeLevel, List<TargetDataMember> variables)
	{
		foreach (TargetDataMember variable in variables)
		{
			if (variable.ScopeLevel >= scopeLevel)
				variable.ScopeLevel = -1;
		}
	}
}

/// <summary>
/// Overloaded methods: Python keeps one method per name, so the overloads of a type are named by
/// their number of parameters.
/// </summary>
static class MethodOverloads
{
	public static void Register(TargetDataMethod method, Dictionary<string, List<TargetDataMethod>> methodsByType)
	{
		List<TargetDataMethod> methods;
		if (method.IsConstructor || !methodsByType.TryGetValue(ConversionContext.Current.CurrentTypeName, out methods))
			return;
		List<TargetDataMethod> overloads = methods.FindAll(other => other.Name == method.Name && !other.IsConstructor && other.ParameterCount != method.ParameterCount);
		if (overloads.Count == 0)
			return;
		overloads.Add(method);
		foreach (TargetDataMethod overload in overloads)
			overload.SetConvertedName(OverloadName(overload.ConvertedName.Length > 0 && !overload.ConvertedName.EndsWith("_" + overload.ParameterCount) ? overload.ConvertedName : overload.Name, overload.ParameterCount));
	}

	/// <summary>
	/// Explicit type arguments of a generic method's call are dropped: "Collections.&lt;String&gt;emptyList()"
	/// becomes "Collections.emptyList()".
	/// </summary>
	public static void RemoveCallTypeArguments(ref string line, bool isDeclaration)
	{
		int index = -1;
		while ((index = TextUtilities.IndexOfCode(line, ".<", index + 1, false, true)) > -1)
		{
			int close = Brackets.FindClosing(line, index + 1);
			if (close > -1 && close + 1 < line.Length && TextUtilities.IsIdentifierChar(line[close + 1]))
				line = line.Remove(index + 1, close - index);
		}
	}

	/// <summary>
	/// A method that overrides an overloaded method of a base type of the code takes the
	/// overload's name, so that the override still replaces it.
	/// </summary>
	public static void RenameInheritedOverload(ref string header, ref string methodName, int parameterCount)
	{
		HashSet<TypeReference> baseTypes = new HashSet<TypeReference>();
		TargetData.Instance.CollectSupertypes(ConversionContext.Current.TypePath, -1, baseTypes);
		string name = methodName;
		foreach (TypeReference baseType in baseTypes)
		{
			TargetType type = TargetData.Instance.LookupType(baseType.Name);
			if (type == null)
				continue;
			List<TargetDataMethod> methods = TargetData.Instance.GetMethodsOfType(type.Path).FindAll(method => method.Name == name && !method.IsConstructor);
			TargetDataMethod overload = methods.Find(method => method.ParameterCount == parameterCount && method.ConvertedName.Length > 0);
			if (methods.Count > 1 && overload != null)
			{
				header = TextUtilities.ReplaceWord(header, methodName + "(", overload.ConvertedName + "(", false, true);
				methodName = overload.ConvertedName;
				return;
			}
		}
	}

	/// <summary>
	/// The Python name of the overload with that many parameters: "add_2".
	/// </summary>
	public static string OverloadName(string name, int parameterCount)
	{
		return name.EndsWith("_" + parameterCount) ? name : name + "_" + parameterCount;
	}
}
