using JavaToPythonConverter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

internal sealed class VariableType : VariableBase
{
	private readonly ValueConverter valueConverter;

	private readonly bool hasGeneric; // flag indicating that a generic argument list was declared
	private readonly bool isObjectReference; // flag indicating that the type is an object reference type
	private readonly bool isString; // flag indicating that the type is String
	private readonly bool isWrapper; // flag indicating that the type is a wrapper of a basic type
	private readonly bool isDate; // flag indicating that the type was declared as Date
	private readonly bool isCalendar; // flag indicating that the type was declared as Calendar
	private readonly bool isLocalDateTime; // flag indicating that the type was declared as LocalDateTime
	private readonly System.Collections.Generic.List<Dorbevo.MemberReplacement> memberMappings;
	private bool isCollection; // flag indicating that the type is a Java Collections type
	private bool isSet; // flag indicating that the type is HashSet or TreeSet
	private bool isCollectionInterface; // flag indicating that the var Type was declared as Collection
	private bool isAbstractList; // flag indicating that the var Type was declared as AbstractList
	private bool isMap; // flag indicating that the var Type is a Java Map
	private readonly FunctionalInterfaceType functionalInterface; // the java.util.function interface that the type is, if any

	private VariableType arrayElementType;
	private VariableType listElementType;

	/// <summary>
	/// Builds the type description for one declared variable; an empty type name returns at once
	/// and leaves every flag false and the suffix properties unset.
	/// </summary>
	public VariableType(string type, string generic, string arraySuffix, ConversionContext context)
	{
		if (type.Length == 0)
			return;

		// A raw collection type with no generic list is treated as holding Object, so list element
		// handling still has an element type to work with.
		if (generic.Length == 0 && JavaTypes.IsCollectionType(type))
			generic = "<Object>";

		string mappedType, mappedGeneric;
		string declaredType = type; // member replacements are kept under the type's name in the code
		if (JavaTypes.TryMapType(type, generic, out mappedType, out mappedGeneric))
		{
			type = mappedType;
			generic = mappedGeneric;
		}

		Type = type;
		GenericSuffix = generic;
		Context = context;

		// Generic arguments are counted only when a generic list exists; otherwise GenericCount
		// keeps its default.
		hasGeneric = generic.Length > 0;
		if (hasGeneric)
			GenericCount = GenericHelper.CountArguments(GenericSuffix);

		if (arraySuffix.Length > 0)
		{
			IsArray = true;
			// The rank is the number of opening brackets, so a suffix of "[][]" gives rank 2.
			ArrayRank = TextUtilities.CountChar(arraySuffix, '[');
			ArraySuffix = arraySuffix;
		}

		TargetType declaration;
		bool declarationFound;
		FindDeclaration(out declaration, out declarationFound);

		TypeReference baseType;
		if (declarationFound)
			baseType = declaration.BaseType;
		else
			baseType = null;
		memberMappings = GetMemberMappings(declaredType, GenericSuffix, baseType);

		if (declarationFound && declaration.Kind == TypeKind.EnumType)
			IsEnum = true;

		PrimitiveType basicType = JavaTypes.GetBasicType(Type);
		if (basicType != PrimitiveType.None)
			isWrapper = JavaTypes.IsBoxedType(Type);

		// String wins over the wrapper check, so a String variable gets string method conversion
		// and not the object reference handling.
		if (basicType == PrimitiveType.String)
			isString = true;
		else if (JavaTypes.IsBoxedType(Type))
			isObjectReference = true;
		else if (!JavaTypes.IsPrimitive(basicType) && !TargetData.Instance.IsValueType(Type))
			isObjectReference = true;

		// Date, LocalDateTime and Calendar are matched by both full and short name and are not
		// passed to ClassifyType, so they never pick up collection flags.
		if (Type == "java.util.Date" || Type == "Date")
			isDate = true;
		else if (Type == "java.time.LocalDateTime" || Type == "LocalDateTime")
			isLocalDateTime = true;
		else if (Type == "java.util.Calendar" || Type == "Calendar")
			isCalendar = true;
		else if (basicType == PrimitiveType.None)
		{
			ClassifyType(Type);
			// Supertypes are walked only for types outside the java. namespace; library types are
			// classified by their own name alone.
			if (!Ordinal.StartsWith(Type, "java."))
				CollectInheritedTypes(baseType, Type, GenericCount, declarationFound);
		}

		string simpleName = Type.Substring(Type.LastIndexOf('.') + 1);
		if (ArraySuffix.Length == 0 && Enum.TryParse(simpleName, out FunctionalInterfaceType functionalType) && simpleName == functionalType.ToString())
			functionalInterface = functionalType;

		valueConverter = new ValueConverter(Type, GenericSuffix, ArraySuffix);

		// An array builds its element type from the same base type with no array suffix, which is
		// what AdvanceToElement returns after a full index.
		if (ArraySuffix.Length > 0)
			arrayElementType = new VariableType(Type, generic, "", Context);
		else if (basicType == PrimitiveType.None)
			InitializeListElement();

		// Must run after InitializeListElement, since IsList is set there.
		IsSequence = IsList || isCollection;
	}

	/// <summary>
	/// True when the variable can be indexed: arrays, strings and list or collection sequences.
	/// </summary>
	public bool IsIndexable
	{
		get
		{
			return IsArray || isString || IsSequence;
		}
	}

	/// <summary>
	/// Recursively walks the base class chain and implemented types and classifies each one, so a
	/// user class extending a collection type gets that type's method conversions. The walk stops
	/// at the first base type under java. or not found in the registry, and also when cancellation
	/// is requested.
	/// </summary>
	private void CollectInheritedTypes(TypeReference baseType, string typeName, int genericCount, bool declarationFound)
	{
		if (baseType != null)
		{
			ClassifyType(baseType.Type);

			TargetType foundClass;
			if (!Ordinal.StartsWith(baseType.Type, "java.") && TargetData.Instance.TryFindClass(baseType.Type, baseType.GenericCount, out foundClass))
			{
				System.Collections.Generic.HashSet<TypeReference> objects = new System.Collections.Generic.HashSet<TypeReference>();
				TargetData.Instance.CollectSupertypes(foundClass.Name, foundClass.GenericCount, objects);

				foreach (TypeReference obj in objects)
					ClassifyType(obj.Type);

				if (App.IsCancelled)
					return;

				CollectInheritedTypes(foundClass.BaseType, foundClass.Name, foundClass.GenericCount, true);
			}
		}


		if (declarationFound)
		{
			System.Collections.Generic.HashSet<TypeReference> objects = new System.Collections.Generic.HashSet<TypeReference>();
			TargetData.Instance.CollectImplementedTypes(typeName, genericCount, objects);

			foreach (TypeReference obj in objects)
				ClassifyType(obj.Type);
		}
	}

	/// <summary>
	/// Only the first matching category is set for each name, but repeated calls across supertypes
	/// can set several flags on one variable; ConvertUsage checks them in a fixed order.
	/// </summary>
	private void ClassifyType(string typeName)
	{
		if (JavaTypes.IsCollectionType(typeName))
			isCollection = true;
		else if (JavaTypes.IsSetType(typeName))
			isSet = true;
		else if (typeName == "java.util.Collection" || typeName == "Collection")
			isCollectionInterface = true;
		else if (typeName == "java.util.AbstractList" || typeName == "AbstractList")
			isAbstractList = true;
		else if (JavaTypes.IsMapType(typeName))
			isMap = true;
	}

	public bool HasEnumElements
	{
		get
		{
			return listElementType != null && listElementType.IsEnum;
		}
	}

	/// <summary>
	/// A list with an empty element declaration is left as a non-list, so no element type is ever
	/// returned for it.
	/// </summary>
	private void InitializeListElement()
	{
		if (GenericSuffix.Length > 0)
		{
			IsList = Expressions.IsListType(Type);
			if (IsList)
			{
				string elementDeclaration = GenericHelper.GetElementDeclaration(GenericSuffix);
				if (elementDeclaration.Length == 0)
				{
					IsList = false;
					return;
				}
				IsSequence = true;

				string dataType, elementGeneric, elementArray;
				Expressions.SplitDeclaration(elementDeclaration, out dataType, out elementGeneric, out elementArray);
				// The element type gets a fresh context and not this variable's context.
				listElementType = new VariableType(dataType, elementGeneric, elementArray, new ConversionContext());
			}
		}
	}

	/// <summary>
	/// Consumes one level of indexing after the variable name, extends varName and varEnd over it,
	/// and returns the type reached. It returns null when nothing is indexed or the index does not
	/// reach an element.
	/// </summary>
	private VariableType AdvanceToElement(ref string line, ref string varName, ref int varEnd, out IndexerTargetType elementKind)
	{
		int varStart, finalBracket;
		char nextChar;

		elementKind = IndexerTargetType.None;

		if (IsArray) // if it is an array (this is false for Lists, which set IsList instead)
		{
			if (varEnd < line.Length && TextUtilities.NextNonSpaceChar(line, varEnd) == '[')
			{
				varStart = line.IndexOf('[', varEnd);
				nextChar = TextUtilities.NextNonSpaceChar(line, varStart + 1);

				// Empty or incomplete brackets such as "[]" or "[," are declarations and not
				// element access, so they are skipped.
				if (nextChar != ']' && nextChar != ',' && nextChar != '[')
				{
					int totalBrackets;
					finalBracket = Brackets.FindFinalBracket(line, varStart, ArrayRank, out totalBrackets);
					if (finalBracket > -1)
					{
						varEnd = finalBracket + 1;

						// Only indexing with all ArrayRank brackets yields an element. Partial
						// indexing of a multi-dimensional array yields a sub-array, and only its
						// length property is renamed.
						if (totalBrackets == ArrayRank)
						{
							varName += line.Substring(varStart, 1 + finalBracket - varStart);
							if (arrayElementType != null)
							{
								elementKind = IndexerTargetType.ArrayObjectType;
								return arrayElementType;
							}

							return null;
						}

						MethodRewriter.RenameProperty(ref line, varEnd, "length", "Length");

						return null;
					}
				}
			}
		}
		else if (IsList)
		{
			if (listElementType == null)
				return null;

			if (varEnd < line.Length)
			{
				if (TextUtilities.NextNonSpaceChar(line, varEnd) == '[')
				{
					varStart = line.IndexOf('[', varEnd);
					finalBracket = Brackets.FindClosing(line, varStart);
					if (finalBracket > -1)
					{
						// Unlike the array branch, this takes the text from varEnd and not from
						// the bracket, so any gap before the bracket or the ".get(" call is kept
						// in varName.
						varName += line.Substring(varEnd, 1 + finalBracket - varEnd);
						varEnd = finalBracket + 1;
						elementKind = IndexerTargetType.MemberSetType;
						return listElementType;
					}
				}
				else if (TextUtilities.MatchesAt(line, varEnd, ".get(", true, true, true))
				{
					varStart = line.IndexOf('(', varEnd);
					finalBracket = Brackets.FindClosing(line, varStart);
					if (finalBracket > -1)
					{
						varName += line.Substring(varEnd, 1 + finalBracket - varEnd);
						varEnd = finalBracket + 1;
						elementKind = IndexerTargetType.MemberSetType;
						return listElementType;
					}
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Converts one use of a variable in place. varStart and varEnd must cover the name; they are
	/// moved to follow the name when the line changes length. The loop steps into array and list
	/// elements one level per pass, so "a[i].get(j)" is handled at each level.
	/// </summary>
	public static void ConvertUsage(VariableType variable, ref string line, ref int varStart, ref int varEnd)
	{
		int nestedStart, nestedEnd;

		bool parenthesized = Expressions.IsParenthesized(line, varStart, varEnd);
		// Widens the span to include the enclosing parentheses, and the finally block always
		// restores the span, even on an early return.
		if (parenthesized)
		{
			varEnd++;
			varStart--;
		}

		try
		{
			string varName = line.Substring(varStart, varEnd - varStart);
			// Inner uses are converted first. If that moved or removed this variable's text, the
			// position is re-found and this pass stops, because the old offsets are no longer
			// valid.
			if (NestedAccess.TryFind(line, varStart, varEnd, out nestedStart, out nestedEnd))
			{
				if (App.IsCancelled)
					return;

				int nestedEndExclusive = nestedEnd + 1;
				ConvertUsage(variable, ref line, ref nestedStart, ref nestedEndExclusive);

				int originalStart = varStart;
				int checkStart = TextUtilities.FindNearest(line, varName, varStart, true);
				if (checkStart != originalStart)
				{
					if (checkStart > -1)
					{
						varStart = checkStart;
						varEnd = varStart + varName.Length;
					}
					return;
				}
			}

			bool runOnceFlag = true;
			// The first pass works on the variable itself; later passes go on only while the
			// current level is a list or an array.
			while (runOnceFlag || variable.IsList || variable.IsArray)
			{
				IndexerTargetType elementKind;

				if (runOnceFlag)
					runOnceFlag = false;
				else
				{
					variable = variable.AdvanceToElement(ref line, ref varName, ref varEnd, out elementKind);
					if (variable == null)
						return;
				}

				variable.valueConverter.ConvertAssignment(ref line, ref varStart, ref varEnd);

				if (variable.IsArray) // if it is an array (this is false for Lists, which set IsList instead)
				{

					if (varEnd >= line.Length)
						continue;

					if (TextUtilities.MatchesAt(line, varEnd, ".length", false, false, true))
					{
						// Example: "arr.length" becomes "len(arr)", and varStart moves 4
						// characters to stay on the name.
						line = Ordinal.ReplaceAt(line, varStart, varName.Length + ".length".Length, "len(" + varName + ")");
						varStart += "len(".Length;
						varEnd = varStart + varName.Length;
						return;
					}

					if (MethodRewriter.RenameMethod(ref line, varEnd, "clone", "copy", 0))
						return;

					if (variable.ArrayRank > 1 && line.Contains(".length"))
					{
						char bracketOpen = '[', bracketClose = ']';
						BracketType bracketType = BracketType.Square;
						if (line.Contains(bracketClose + ".length") && TextUtilities.NextNonSpaceChar(line, varEnd) == bracketOpen)
						{
							int bracketStart = line.IndexOf(bracketOpen, varEnd);
							int bracketEnd = Brackets.FindClosingChain(line, bracketStart);
							// A length read on a partly indexed multi-dimensional array, such as
							// "m[i].length" with rank 2, becomes "len(m[i])". A fully indexed
							// chain is left for element handling.
							if (bracketEnd > -1 && bracketEnd + 1 < line.Length && TextUtilities.MatchesAt(line, bracketEnd + 1, ".length", false, false, true) && Brackets.CountGroups(line.Substring(bracketStart, 1 + bracketEnd - bracketStart), bracketType) < variable.ArrayRank)
							{
								line = Ordinal.ReplaceAt(line, varStart, 1 + bracketEnd + ".length".Length - varStart, "len(" + line.Substring(varStart, 1 + bracketEnd - varStart) + ")");
								varStart = Ordinal.IndexOf(line, varName, varStart);
								varEnd = varStart + varName.Length;
								return;
							}
						}
					}

					continue;
				}

				// A functional interface's one method is the call of the Python callable that the
				// lambda became: "f.apply(x)" is "f(x)".
				if (variable.functionalInterface != FunctionalInterfaceType.None && varEnd < line.Length && line[varEnd] == '.')
				{
					string method = Identifiers.GetIdentifierAt(line, varEnd + 1);
					if ((method == "apply" || method == "accept" || method == "test" || method == "get" || method.StartsWith("applyAs") || method.StartsWith("getAs"))
						&& TextUtilities.NextNonSpaceChar(line, varEnd + 1 + method.Length) == '(')
					{
						line = line.Remove(varEnd, 1 + method.Length);
						return;
					}
				}

				if (variable.memberMappings != null)
				{
					Dorbevo.MemberReplacement mapping;
					if (MemberMappingConverter.TryConvert(ref line, variable.memberMappings, varName, ref varStart, ref varEnd, out mapping))
						return;
				}

				if (variable.isObjectReference) // if the type is an object reference type
					ObjectMethods.Convert(ref line, varName, ref varStart, ref varEnd);

				if (variable.isString) // if the var Type is String
				{
					JavaLibraryConversion.ConvertStringMethods(ref line, varName, ref varStart, ref varEnd);

					if (varEnd < line.Length && TextUtilities.MatchesAt(line, varEnd, '[', true))
					{
						int arrayStart = varEnd;
						// A quoted key inside the brackets is not treated as a character index, so
						// it is not converted as a char value.
						if (line[arrayStart + 1] != '"')
						{
							int arrayEnd = Brackets.FindClosing(line, arrayStart);
							if (arrayEnd > -1)
							{
								int end = arrayEnd + 1;
								int tempStart = varStart;
								var tempVar = new ValueConverter("char", "", "");
								tempVar.ConvertAssignment(ref line, ref varStart, ref end);
								if (tempStart != varStart)
									varEnd += (varStart - tempStart);
							}
						}
					}
				}
				else if (variable.isWrapper) // if the type is a wrapper of a basic type
					JavaLibraryConversion.ConvertUnboxingMethods(ref line, varName, ref varStart, ref varEnd);

				if (variable.isCollection) // if the underlying type of the var is from the Java Collections library
				{
					JavaLibraryConversion.ConvertListMethods(ref line, varName, ref varStart, ref varEnd);

					if (varEnd < line.Length && TextUtilities.MatchesAt(line, varEnd, ".append(", false, true, true))
					{
						int parenStart = line.IndexOf('(', varEnd);
						int parenEnd = Brackets.FindClosing(line, parenStart);
						if (parenEnd > -1)
						{
							string parameters = Brackets.TextBetween(line, parenStart, parenEnd);
							// Only a single argument is converted, using the element type, so
							// values appended to a typed list are rewritten the same way as a
							// typed assignment.
							if (parameters.Length > 0 && TextUtilities.SplitTopLevel(parameters, ',', false).Length == 1)
							{
								if (variable.listElementType != null)
								{
									string value = parameters;
									if (value.Length > 0 && variable.listElementType.valueConverter.TryConvertValue(ref value, false))
										line = Ordinal.ReplaceAt(line, parenStart + 1, parenEnd - parenStart - 1, value);
								}
							}
						}
					}
					else if (varEnd < line.Length && TextUtilities.MatchesAt(line, varEnd, ".insert(", false, true, true))
					{
						int parenStart = line.IndexOf('(', varEnd);
						int parenEnd = Brackets.FindClosing(line, parenStart);
						if (parenEnd > -1)
						{
							string parameters = Brackets.TextBetween(line, parenStart, parenEnd);
							if (parameters.Length > 0)
							{
								string[] split = TextUtilities.SplitTopLevel(parameters, ',', false);
								// Only the value argument of a two-argument insert is converted;
								// the index is kept as written after trimming.
								if (split.Length == 2 && variable.listElementType != null)
								{
									string value = split[1].Trim();
									if (value.Length > 0 && variable.listElementType.valueConverter.TryConvertValue(ref value, false))
										line = Ordinal.ReplaceAt(line, parenStart + 1, parenEnd - parenStart - 1, split[0].Trim() + ", " + value);
								}
							}
						}
					}
				}
				else if (variable.isSet) // if the underlying type of the var is HashSet or TreeSet
					JavaLibraryConversion.ConvertCollectionMethods(ref line, varName, ref varStart, ref varEnd);
				else if (variable.isCollectionInterface) // if the var Type is Collection
					JavaLibraryConversion.ConvertCollectionMethods(ref line, varName, ref varStart, ref varEnd);
				else if (variable.isAbstractList) // if the var Type is AbstractList
					JavaLibraryConversion.ConvertIndexedListMethods(ref line, varName, varStart, varEnd);
				else if (variable.isDate) // if the var Type is Date
					JavaLibraryConversion.ConvertDateMethods(ref line, varName, ref varStart, ref varEnd);
				else if (variable.isCalendar) // if the var Type is Calendar
					JavaLibraryConversion.ConvertCalendarMethods(ref line, varName, ref varStart, ref varEnd);
				else if (variable.isLocalDateTime) // if the var Type is LocalDateTime
					JavaLibraryConversion.ConvertLocalDateTimeMethods(ref line, varName, ref varStart, ref varEnd);
				else if (variable.isMap) // if the var Type is a Map
					JavaLibraryConversion.ConvertMapMethods(ref line, varName, ref varStart, ref varEnd);
			}
		}
		finally
		{
			if (parenthesized)
			{
				varStart++;
				varEnd--;
			}
		}
	}

	/// <summary>
	/// The declared type's name, "List" of "List&lt;String&gt;".
	/// </summary>
	public string TypeName => Type;

	public string FullName => Type;

	/// <summary>
	/// Converts the member accesses that follow the expression between start and end (a
	/// variable, a creation or a call that has this type).
	/// </summary>
	public void ConvertMemberReferences(ref string line, string qualifier, ref int start, ref int end, string typeArguments)
	{
		if (start > -1 && end <= line.Length && end > start)
			ConvertUsage(this, ref line, ref start, ref end);
	}

	public void ConvertCall(ref string line, string qualifier, ref int start, ref int end, string typeArguments)
	{
		ConvertMemberReferences(ref line, qualifier, ref start, ref end, typeArguments);
	}

	public void Convert(ref string line, string qualifier, ref int start, ref int end, string typeArguments)
	{
		ConvertMemberReferences(ref line, qualifier, ref start, ref end, typeArguments);
	}

	public static void Apply(VariableType type, ref string line, ref int start, ref int end)
	{
		ConvertUsage(type, ref line, ref start, ref end);
	}

	/// <summary>
	/// The type of an element reached from this type: an array element, or a list's element.
	/// </summary>
	public bool TryGetElementType(string text, out string typeName, out string typeArguments, out string arraySuffix, bool allowCalls)
	{
		typeName = typeArguments = arraySuffix = "";
		if (IsArray)
		{
			typeName = Type;
			typeArguments = GenericSuffix;
			arraySuffix = ArraySuffix.Length >= 2 ? ArraySuffix.Substring(2) : "";
			return true;
		}
		if (listElementType == null)
			return false;
		typeName = listElementType.Type;
		typeArguments = listElementType.GenericSuffix;
		arraySuffix = listElementType.ArraySuffix;
		return true;
	}

	/// <summary>
	/// The type of the value that the expression has: this type, or its element when the text
	/// indexes it.
	/// </summary>
	public bool TryGetReturnType(string text, bool isArrayAccess, out string typeName, out string typeArguments, out string arraySuffix, bool allowCalls)
	{
		if (isArrayAccess)
			return TryGetElementType(text, out typeName, out typeArguments, out arraySuffix, allowCalls);
		typeName = Type;
		typeArguments = GenericSuffix;
		arraySuffix = ArraySuffix;
		return Type.Length > 0;
	}

	/// <summary>
	/// The type of a member of this type that the code declares.
	/// </summary>
	public bool TryGetMemberType(string memberName, bool isMethod, out string typeName, out string typeArguments, out string fullTypeName, bool allowCalls)
	{
		typeName = typeArguments = fullTypeName = "";
		TargetType declaration = TargetData.Instance.LookupType(Type);
		if (declaration == null)
			return false;
		TargetDataMember member = TargetData.Instance.GetTypeMembers(declaration.Path).Find(candidate => candidate.Identifier == memberName);
		if (isMethod || member == null || member.VariableType == null)
			return false;
		typeName = member.VariableType.Type;
		typeArguments = member.VariableType.GenericSuffix;
		fullTypeName = member.VariableType.Type + member.VariableType.ArraySuffix;
		return true;
	}

	public bool TryGetMethodReturnType(string methodName, out string typeName, out string typeArguments, out string fullTypeName, bool allowCalls)
	{
		typeName = typeArguments = fullTypeName = "";
		TargetType declaration = TargetData.Instance.LookupType(Type);
		if (declaration == null)
			return false;
		TargetDataMethod method = TargetData.Instance.GetMethodsOfType(declaration.Path).Find(candidate => candidate.Name == methodName && candidate.ReturnType != null);
		if (method == null)
			return false;
		typeName = method.ReturnType.Type;
		typeArguments = method.ReturnType.GenericSuffix;
		fullTypeName = method.ReturnType.Type + method.ReturnType.ArraySuffix;
		return true;
	}
}

/// <summary>
/// Finds another use of a variable inside the indexers that follow it, as the inner "a" of
/// "a[a.length - 1]", which is converted before the outer use.
/// </summary>
static class NestedAccess
{
	public static bool TryFind(string line, int start, int end, out int nestedStart, out int nestedEnd)
	{
		nestedStart = nestedEnd = -1;
		if (end >= line.Length || line[end] != '[')
			return false;
		int close = Brackets.FindClosing(line, end);
		string name = line.Substring(start, end - start);
		int found = close < 0 ? -1 : TextUtilities.IndexOfWord(line, name, end + 1, true);
		if (found < 0 || found > close)
			return false;
		nestedStart = found;
		nestedEnd = found + name.Length - 1;
		return true;
	}
}

/// <summary>
/// Applies the user's member replacements to a use of a member of a variable.
/// </summary>
static class MemberMappingConverter
{
	/// <summary>
	/// "v.name(args)" (or the field "v.name") becomes "v.newName(args)", or, when the replacement
	/// is not an instance member, "Class.newName(v, args)".
	/// </summary>
	public static bool TryConvert(ref string line, List<Dorbevo.MemberReplacement> mappings, string variableName, ref int start, ref int end, out Dorbevo.MemberReplacement mapping)
	{
		mapping = null;
		if (end >= line.Length || line[end] != '.')
			return false;
		string member = Identifiers.GetIdentifierAt(line, end + 1);
		int memberEnd = end + 1 + member.Length;
		bool isCall = TextUtilities.NextNonSpaceChar(line, memberEnd) == '(';
		int open = isCall ? line.IndexOf('(', memberEnd) : -1;
		int argumentCount = !isCall ? 0 : Brackets.InnerText(line, open).Length == 0 ? 0 : TextUtilities.SplitOutsideBrackets(Brackets.InnerText(line, open), ',', false).Length;
		foreach (Dorbevo.MemberReplacement candidate in mappings)
		{
			if (candidate.OriginalName != member || candidate.OriginalIsMethod != isCall || (isCall && candidate.ExpectedArgumentCount > -1 && candidate.ExpectedArgumentCount != argumentCount))
				continue;
			mapping = candidate;
			if (candidate.ReplacementIsInstance || !isCall || candidate.ReplacementClass.Length == 0)
				line = line.Substring(0, end + 1) + candidate.ReplacementName + line.Substring(memberEnd);
			else
			{
				string arguments = Brackets.InnerText(line, open);
				int close = Brackets.FindClosing(line, open);
				string call = candidate.ReplacementClass + "." + candidate.ReplacementName + "(" + variableName + (arguments.Length > 0 ? ", " + arguments : "") + ")";
				line = line.Substring(0, start) + call + line.Substring(close + 1);
				end = start + call.Length;
			}
			return true;
		}
		return false;
	}
}

/// <summary>
/// The members that every Java object has, on a variable of a reference type: "a.equals(b)"
/// becomes "a == b", "a.hashCode()" "hash(a)", "a.toString()" "str(a)", unless the code
/// declares them for the variable's type.
/// </summary>
static class ObjectMethods
{
	public static void Convert(ref string line, string variableName, ref int start, ref int end)
	{
		if (end >= line.Length || line[end] != '.' || TargetData.Instance.FindMethod(variableName + "." + Identifiers.GetIdentifierAt(line, end + 1), false) != null)
			return;
		if (TextUtilities.StartsWithAt(line, end, ".equals(", false, true, true))
		{
			int open = line.IndexOf('(', end);
			int close = Brackets.FindClosing(line, open);
			if (close < 0)
				return;
			line = line.Substring(0, end) + " == " + Brackets.InnerText(line, open) + line.Substring(close + 1);
		}
		else if (TextUtilities.StartsWithAt(line, end, ".hashCode()", false, true, true) || TextUtilities.StartsWithAt(line, end, ".toString()", false, true, true))
		{
			string function = line[end + 1] == 'h' ? "hash" : "str";
			int close = line.IndexOf(')', end);
			line = line.Substring(0, start) + function + "(" + variableName + ")" + line.Substring(close + 1);
			start += function.Length + 1;
			end = start + variableName.Length;
		}
	}
}
