#pragma warning disable 109

using System;
using System.Collections.Generic;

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
		if (isConstant && Options.TargetCode.ConvertToUPPERCASE)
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
	/// Records a field under its owner type key; static fields are not added to the by-name index.
	/// </summary>
	public TargetDataMember AddField(string name, bool isStatic, bool isReadOnly, string ownerTypeName, bool isConstant, bool hasValue, string declaration, string initialValue, string typeName, bool isInNestedType)
	{
		EnumeratedTargetCodeAccessLevels accessLevel = EnumeratedTargetCodeAccessLevels.None;
		string newName;
		// The names this and super never get a new name, since they stand for the instance itself.
		if (name != "this" && name != "super")
		{
			if (isStatic)
			{
				if (isConstant && Options.TargetCode.ConvertToUPPERCASE)
				{
					// Static fields get the member prefix, or "_" when the prefix is empty, with
					// leading underscores removed first: "_count" becomes "_COUNT" with the
					// default prefix and uppercase on.
					newName = StringFunctions.ValueOrDefault(Options.TargetCode.MemberPrefix, "_") + name.ToUpper().TrimStart(new char[] {'_'});
				}
				else
				{
					newName = StringFunctions.ValueOrDefault(Options.TargetCode.MemberPrefix, "_") + name.TrimStart(new char[] {'_'});
				}
			}
			else if (isConstant && Options.TargetCode.ConvertToUPPERCASE)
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

		TargetDataMember member = new TargetDataMember(name, true, ownerTypeName, isStatic, isReadOnly, false, accessLevel, newName, 0, isConstant, hasValue, declaration, initialValue, typeName);

		// A nested type's key joins the current type name and the owner name with a dot, e.g.
		// "Outer.Inner"; without a current type it is just the owner name.
		string typeKey = TypeState.Instance.CurrentTypeName;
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

		// Static members are left out of the by-name index, so qualified lookups by name find
		// instance members only.
		if (!isStatic)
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
	/// Declarations with a bracket outside strings and comments are not recorded as methods.
	/// </summary>
	public void AddMethod(string declaration, string name, string typeName, bool isStatic, bool isPrivate, bool isGenerated, bool isInNestedType, bool isInterfaceMember)
	{
		if (TextUtilities.ContainsCodeChar(declaration, ']'))
		{
			return;
		}

		bool isAbstract = StringFunctions.IndexOfWord(declaration, Keywords.Abstract, 0, true) > -1;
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
				string modifier = Declarations.GetAccessModifier(declaration);
				// Without a type name, the declaration must start with an access modifier or the
				// public keyword followed by the name and an opening parenthesis.
				if (StringFunctions.MatchesAt(declaration, 0, modifier + " " + name + "(", true, true, true) || StringFunctions.MatchesAt(declaration, 0, Keywords.Public + " " + name + "(", true, true, true))
				{
					isConstructor = true;
				}
			}
		}

		hasReturnType = !isConstructor && !isAbstract;
		if (hasReturnType)
		{
			string modifiers;
			TypeParsing.ParseReturnType(Declarations.RemoveModifiers(declaration, out modifiers), out typeParameters, out returnType, out returnTypeArguments);
		}
		else
		{
			typeParameters = "";
			returnType = "";
			returnTypeArguments = "";
		}

		typeKey = TypeState.Instance.CurrentTypeName;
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
		bool isOverridable = !isStatic && !isInterfaceMember && StringFunctions.IndexOfWord(declaration, Keywords.Final, 0, true) == -1;
		bool isFinalOverride = !isStatic && !isInterfaceMember && !isOverridable && StringFunctions.IndexOfWord(declaration, Keywords.Override, 0, true) > -1;

		EnumeratedTargetCodeAccessLevels accessLevel = EnumeratedTargetCodeAccessLevels.None;
		string newName;
		if (isStatic)
		{
			// Static methods are renamed with the member prefix, or "_" by default, after leading
			// underscores are removed.
			newName = StringFunctions.ValueOrDefault(Options.TargetCode.MemberPrefix, "_") + name.TrimStart(new char[] {'_'});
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

		if (!isStatic)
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
			string parameterList = Parentheses.GetContents(declaration, openParenIndex);
			// A constructor of an inner class gets a leading parameter for the outer instance,
			// which also adds one to both counts.
			if (name == typeName)
			{
				string outerTypeName = TypeNames.GetParentTypeName(typeName, 0);
				TargetType outerType = LookupType(outerTypeName);
				if (outerType != null && outerType.IsInnerClass)
				{
					string outerName = TypeState.Instance.OuterTypeName;
					parameterList = TypeState.Instance.TypePrefix + outerName + " " + JavaConstructs.OuterInstanceName + (parameterList.Length > 0 ? ", " + parameterList : "");
				}
			}

			if (parameterList.Length > 0)
			{
				string[] parameterTexts = StringFunctions.SplitOutsideBrackets(parameterList, ',', false);
				parameterCount = parameterTexts.Length;
				requiredParameterCount = parameterCount;
				parameters = new List<MethodParameter>();
				for (int n = 0; n < parameterTexts.Length; n++)
				{
					string parameter = parameterTexts[n].Trim();
					string parameterName, modifiers, typeArguments, parameterType;
					bool isVarArgs, isFinal;
					JavaToPythonConverter.ParameterParser.Parse(ref parameter, out parameterName, out modifiers, out typeArguments, out parameterType, out isVarArgs, out isFinal);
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

	public void ReplaceMemberReferences(ref string line, string sourceLine, bool isStaticContext, List<Replacement> replacements, JavaToPythonConverter.CodeLine.State state)
	{
		if (membersByType.Count == 0)
		{
			return;
		}

		List<TargetDataMember> typeMembers;
		if (membersByType.TryGetValue(TypeState.Instance.CurrentTypeName, out typeMembers))
		{
			foreach (TargetDataMember member in typeMembers)
			{
				member.ReplaceMemberReferences(ref line, sourceLine, isStaticContext, replacements, state);
			}
		}
	}

	public void ReplaceThisReference(ref string line, int position, string sourceLine, bool isStaticContext, JavaToPythonConverter.CodeLine.State state)
	{
		if (membersByType.Count == 0)
		{
			return;
		}

		List<TargetDataMember> typeMembers;
		if (membersByType.TryGetValue(TypeState.Instance.CurrentTypeName, out typeMembers))
		{
			foreach (TargetDataMember member in typeMembers)
			{
				if (member.Identifier == "this")
				{
					// "this." is inserted so the member can match a qualified reference, and is
					// removed again if it is still there afterwards.
					line = line.Insert(position, "this.");
					member.ReplaceMemberReferences(ref line, sourceLine, isStaticContext, null, state);
					if (position < line.Length && StringFunctions.MatchesAt(line, position, "this.", false, true, true))
					{
						line = line.Remove(position, "this.".Length);
					}
					// Only the first member named this is used.
					return;
				}
			}
		}
	}

	public void ReplaceOuterMemberReferences(ref string line, string sourceLine, bool isStaticContext, List<Replacement> replacements, JavaToPythonConverter.CodeLine.State state)
	{
		if (membersByType.Count == 0)
		{
			return;
		}

		// Outer lookups run only inside a nested type, whose path contains a dot; depth counts 1,
		// 2, … over the enclosing types in the order given.
		if (TypeState.Instance.TypePath.IndexOf('.') > -1)
		{
			int depth = 0;
			foreach (string enclosingTypeName in TypeState.Instance.EnclosingTypeNames)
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

	public void ReplaceLocalVariables(ref string line, string sourceLine, bool isStaticContext, List<Replacement> replacements, JavaToPythonConverter.CodeLine.State state)
	{
		foreach (TargetDataMember variable in localVariables)
		{
			variable.ReplaceLocalVariables(ref line, sourceLine, isStaticContext, replacements, state);
		}
	}

	public void ReplaceQualifiedMemberReferences(ref string line, string sourceLine, bool isStaticContext, List<Replacement> replacements, JavaToPythonConverter.CodeLine.State state)
	{
		if (membersByName.Count == 0)
		{
			return;
		}

		int dotIndex = -1;
		while ((dotIndex = StringFunctions.IndexOfCodeChar(line, '.', dotIndex + 1)) > -1)
		{
			if (App.Cancel)
			{
				return;
			}

			int identifierStart = dotIndex + 1;
			string identifier = Identifiers.GetIdentifierAt(line, identifierStart);
			List<TargetDataMember> namedMembers;
			// Names qualified by this or super are skipped here and handled as members of the
			// current type.
			if (identifier.Length != 0 && !StringFunctions.EndsWithAt(line, dotIndex - 1, Keywords.This, false, false, true) && !StringFunctions.EndsWithAt(line, dotIndex - 1, Keywords.Super, false, false, true) && membersByName.TryGetValue(identifier, out namedMembers))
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

	public void ReplaceMethodCalls(ref string line, string sourceLine, bool isStaticContext, List<Replacement> replacements, JavaToPythonConverter.CodeLine.State state)
	{
		if (methodsByType.Count == 0)
		{
			return;
		}

		List<TargetDataMethod> typeMethods;
		if (methodsByType.TryGetValue(TypeState.Instance.CurrentTypeName, out typeMethods))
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

	public void ReplaceOuterMethodCalls(ref string line, string sourceLine, bool isStaticContext, List<Replacement> replacements, JavaToPythonConverter.CodeLine.State state)
	{
		if (methodsByType.Count == 0)
		{
			return;
		}

		if (TypeState.Instance.TypePath.IndexOf('.') > -1)
		{
			int depth = 0;
			foreach (string enclosingTypeName in TypeState.Instance.EnclosingTypeNames)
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

	public void ReplaceConstructorCalls(ref string line, string sourceLine, bool isStaticContext, List<Replacement> replacements, JavaToPythonConverter.CodeLine.State state)
	{
		int newIndex;

		List<TargetDataMethod> typeMethods;
		if (methodsByType.Count > 0 && methodsByType.TryGetValue(TypeState.Instance.CurrentTypeName, out typeMethods))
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
			string baseTypeName = TypeState.Instance.BaseTypeName;
			List<TargetDataMethod> baseConstructors;
			if (baseTypeName.Length > 0 && methodsByName.TryGetValue(baseTypeName, out baseConstructors))
			{
				// The base constructor call is rewritten only when a super( call is present and
				// the base type has methods recorded under its name.
				int superIndex = StringFunctions.IndexOfWord(line, Keywords.Super + "(", 0, true);
				if (superIndex > -1)
				{
					foreach (TargetDataMethod method in baseConstructors)
					{
						if (method.ReplaceBaseConstructorCall(ref line, sourceLine, TypeState.Instance.BaseTypeFullName, isStaticContext, superIndex, replacements, state))
						{
							break;
						}
					}
				}
			}
		}

		newIndex = -1;
		while ((newIndex = StringFunctions.IndexOfWord(line, Keywords.New, newIndex + 1, true)) > -1)
		{
			if (App.Cancel)
			{
				return;
			}

			int typeStart = newIndex + Keywords.New.Length;
			string typeName = Identifiers.GetTypeNameAt(line, typeStart);
			if (typeName.Length > 0)
			{
				// Type arguments are removed so that a generic instantiation finds the
				// constructors recorded under the plain type name.
				string simpleTypeName = TypeParsing.RemoveTypeArguments(typeName);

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

	public void ReplaceQualifiedMethodCalls(ref string line, string sourceLine, bool isStaticContext, List<Replacement> replacements, JavaToPythonConverter.CodeLine.State state)
	{
		if (methodsByName.Count == 0)
		{
			return;
		}

		int dotIndex = -1;
		while ((dotIndex = StringFunctions.IndexOfCodeChar(line, '.', dotIndex + 1)) > -1)
		{
			if (App.Cancel)
			{
				return;
			}

			int identifierStart = dotIndex + 1;
			string identifier = Identifiers.GetIdentifierAt(line, identifierStart);
			List<TargetDataMethod> namedMethods;
			if (identifier.Length != 0 && !StringFunctions.EndsWithAt(line, dotIndex - 1, Keywords.This, false, false, true) && !StringFunctions.EndsWithAt(line, dotIndex - 1, Keywords.Super, false, false, true) && methodsByName.TryGetValue(identifier, out namedMethods))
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
					if (TypeNames.IsSameType(name, method.OwnerTypeName))
					{
						methods.Add(method);
					}
				}
			}
			else
			{
				foreach (TargetDataMethod method in namedMethods)
				{
					if (method.Name == name && TypeNames.IsSameType(name, method.OwnerTypeName))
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
			if (TypeNames.IsSameType(name, key))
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
		return GetMemberNames(TypeState.Instance.CurrentTypeName);
	}

	public List<string> GetCurrentTypeMethodNames()
	{
		return GetMethodNames(TypeState.Instance.CurrentTypeName);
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

	public bool IsInterfaceType(string typeName)
	{
		TargetType type = LookupType(typeName, 0);
		return type != null && type.IsInterface;
	}
}
