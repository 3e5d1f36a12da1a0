/*
 * Rewrites the text of a value bound for a variable of one declared Java type into its converted
 * form, such as chr(...), ord(...) or a collection initializer. The constructor sorts the type
 * once into list, map or numeric from the parts TypeDescriptor parses. TryConvertValue tries each
 * conversion in a fixed order and stops at the first that succeeds. ConvertAssignment finds the
 * value beside a variable in a line, passes it to TryConvertValue and splices the result back in.
 */
using System;

internal sealed class ValueConverter : TypeDescriptor
{
	/// <summary>
	/// ConvertOperands splits on each of these in turn, so an expression mixing operators is split
	/// once for every operator it contains.
	/// </summary>
	private static readonly char[] OperatorChars = new char[]{ '-', '+', '/', '*', '|', '&' };

	private readonly bool isList = false; // if the type is a Java List or ArrayList
	private readonly bool isMap = false; // if the type is a Java Map variant
	/// <summary>
	/// Set only for a non-array basic numeric type; arrays leave all three flags false.
	/// </summary>
	private readonly bool isNumeric = false;

	public ValueConverter(string type, string generic, string arraySuffix) : base(type, generic, arraySuffix)
	{
		if (ArraySuffix.Length == 0)
		{
			if (BasicType == PrimitiveType.None)
			{
				if (Type == "java.util.List" || Type == "List" || Type == "java.util.ArrayList" || Type == "ArrayList")
				{
					isList = true;
					// A raw List gets "<Object>" so the later generic checks still apply, while a
					// Map is flagged only when it already has a generic.
					if (Generic.Length == 0)
						UseObjectGeneric();
				}
				else if (Generic.Length > 0 && (Type == "java.util.Map" || Type == "Map" || Type == "java.util.HashMap" || Type == "HashMap" || Type == "java.util.TreeMap" || Type == "TreeMap" || Type == "java.util.SortedMap" || Type == "SortedMap" || Type == "java.util.concurrent.ConcurrentHashMap" || Type == "ConcurrentHashMap"))
					isMap = true;
			}
			else
				isNumeric = JavaTypes.IsNumeric(BasicType);
		}
	}

	public bool TryConvertValue(ref string value, bool parenthesized)
	{
		// Conditionals come first so that each branch of "c ? a : b" is converted on its own.
		if (TryConvertConditional(ref value))
			return true;

		if (isNumeric)
		{
			if (ConvertOperands(ref value, BasicType))
				return true;
		}
		else if (BasicType == PrimitiveType.Char && JavaTypes.IsNumericExpression(value))
		{
			value = "chr(" + value + ")";
			return true;
		}

		if (Generic.Length > 0 && value.IndexOf('<') > -1)
		{
			// "ArrayList <>" is joined to "ArrayList<>" so the diamond search finds it; a diamond
			// inside round brackets, as in a call's arguments, is left in place.
			value = TextUtilities.ReplaceWord(value, Type + " <>", Type + "<>", true, true);
			int gt = TextUtilities.IndexOfWord(value, "<>", 0, false, true);
			if (gt > -1 && !Brackets.IsInside(value, gt, BracketType.Round))
			{
				value = TextUtilities.ReplaceWord(value, "<>", "", true, true);
				JavaTypes.RemoveDiamond(ref value, false);
				return true;
			}
		}

		if (isList)
		{
			if (CollectionInitializers.ConvertList(ref value, Type, Generic))
				return true;
		}
		else if (isMap && CollectionInitializers.ConvertMap(ref value, Type, Generic))
			return true;

		return false;
	}

	/// <summary>
	/// Splits the value on each operator at the top level and recurses into each operand. Operator
	/// positions at index 0 are ignored, so a leading sign is not treated as a split. An operand
	/// that is a character literal is a number here: 'a' becomes ord('a').
	/// </summary>
	public static bool ConvertOperands(ref string value, PrimitiveType basicType)
	{
		string fixVal = Expressions.StripParentheses(value.Trim());
		bool isModified = false;
		// Needs a literal that ends the text: "'a'" becomes "ord('a')", but in "'a' + 'b'" the
		// first quote closes at index 2, so the text is split instead.
		if (fixVal.Length > 2 && fixVal[0] == '\'' && TextUtilities.FindClosingQuote(fixVal, 0) == fixVal.Length - 1)
		{
			value = "ord(" + fixVal + ")";
			return true;
		}

		foreach (char ch in OperatorChars)
		{
			// Index 0 is skipped, so "-5" is not split on its sign.
			if (fixVal.IndexOf(ch) > 0)
			{
				string[] split = TextUtilities.SplitTopLevel(fixVal, ch, false);

				if (split.Length > 1)
				{
					for (int k = 0; k < split.Length; k++)
					{
						string checkVal = split[k].Trim();
						// Returns false at once when cancelled, even if value was already changed.
						if (App.IsCancelled)
							return false;

						if (ConvertOperands(ref checkVal, basicType))
						{
							// Each converted operand replaces its first trimmed occurrence in the
							// original value, which keeps any spacing around the operators.
							value = TextUtilities.ReplaceFirst(value, split[k].Trim(), checkVal, true, false, true);
							isModified = true;
						}
					}
				}
			}
		}

		return isModified;
	}

	/// <summary>
	/// A call's argument takes the same conversion as an assigned value.
	/// </summary>
	public bool Convert(ref string value, bool parenthesized)
	{
		return TryConvertValue(ref value, parenthesized);
	}

	private bool TryConvertConditional(ref string value)
	{
		int booleanStart, checkStart;
		string undoVal, fixVal;
		if (Expressions.TrySplitConditional(value, out booleanStart, out undoVal, out checkStart, out fixVal))
		{
			// Applies only to a non-basic target whose two branches are bare type names without
			// calls, generics or arrays; when the names differ but resolve to the same type, the
			// first branch gets a cast to it.
			if (BasicType == PrimitiveType.None && !Ordinal.ContainsChar(undoVal, '(') && !Ordinal.ContainsChar(fixVal, '('))
			{
				string undoType, undoArray, undoGeneric;
				if (JavaTypes.TryParseTypeName(undoVal,  out undoType, out undoArray, out undoGeneric, false, false) && undoGeneric.Length == 0 && undoArray.Length == 0)
				{
					TypeReference foundObj = TargetData.Instance.FindTypeReference(undoType, GenericHelper.CountArguments(undoArray));
					if (foundObj != null)
					{
						string fixType, fixArray, fixGeneric;
						if (JavaTypes.TryParseTypeName(fixVal,  out fixType, out fixArray, out fixGeneric, false, false) && fixGeneric.Length == 0 && fixArray.Length == 0 && undoType != fixType)
						{
							TypeReference varObj = TargetData.Instance.FindTypeReference(fixType, GenericHelper.CountArguments(fixArray));
							if (varObj != null && foundObj.Type == varObj.Type)
							{
								value = Ordinal.ReplaceAt(value, booleanStart, undoVal.Length, "(" + foundObj.Type + ")" + undoVal);
								return true;
							}
						}
					}
				}
			}

			bool repaired2 = false;
			// Literal branches are left as they are; either branch that changes makes the result
			// true.
			if (!Expressions.IsLiteral(fixVal))
			{
				int tempLen = fixVal.Length;
				if (TryConvertValue(ref fixVal, false))
				{
					repaired2 = true;
					value = Ordinal.ReplaceAt(value, checkStart, tempLen, fixVal);
				}
			}

			bool repaired1 = false;
			if (!Expressions.IsLiteral(undoVal))
			{
				int tempLen = undoVal.Length;
				if (TryConvertValue(ref undoVal, false))
				{
					repaired1 = true;
					value = Ordinal.ReplaceAt(value, booleanStart, tempLen, undoVal);
				}
			}

			return repaired1 || repaired2;
		}

		return false;
	}

	public void ConvertAssignment(ref string line, ref int varStart, ref int varEnd)
	{
		// A variable right after ')' is the operand of a cast, so nothing is converted.
		if (varStart > 0 && TextUtilities.PreviousNonSpaceChar(line, varStart - 1) == ')')
			return;

		if (varEnd < line.Length)
		{
			bool parensOpen;
			string parensVal = Expressions.GetAssignmentAfter(line, varEnd, out parensOpen);
			if (parensVal.Length > 0)
			{
				int closeParens = Ordinal.IndexOf(line, parensVal, varEnd) + parensVal.Length;
				// Reads the expression that starts after the assignment text found past the
				// variable; a change there lies after varEnd, so the variable's offsets stay
				// valid.
				string fixVal = Expressions.GetExpressionAfter(line, closeParens - 1, OperatorPrecedence.None).Trim();
				int tempLen = fixVal.Length;
				if (tempLen == 0)
					return;
	
				int tempStart = Ordinal.IndexOf(line, fixVal, closeParens);
				if (TryConvertValue(ref fixVal, parensOpen))
					line = Ordinal.ReplaceAt(line, tempStart, tempLen, fixVal);

				return;
			}
		}

		if (varStart > 0)
		{
			// A variable followed by '.' is a member access, not an assigned value.
			if (varEnd < line.Length && TextUtilities.NextNonSpaceChar(line, varEnd) == '.')
				return;

			string undoVal = Expressions.GetAssignmentBefore(line, varStart);
			if (undoVal.Length > 0)
			{
				int castStart = Ordinal.LastIndexOf(line, undoVal, varStart - 1);
				string fixVal = Expressions.GetExpressionBefore(line, castStart, OperatorPrecedence.None).Trim();
				int tempLen = fixVal.Length;
				if (tempLen == 0)
					return;

				int tempStart = Ordinal.LastIndexOf(line, fixVal, castStart);
				if (TryConvertValue(ref fixVal, true))
				{
					line = Ordinal.ReplaceAt(line, tempStart, tempLen, fixVal);
					// The replaced text lies before the variable, so both offsets shift by the
					// growth: "65" to "chr(65)" moves them 5 to the right.
					varStart += (fixVal.Length - tempLen); // adds the length difference
					varEnd += (fixVal.Length - tempLen);
				}
			}
		}
	}
}

/// <summary>
/// A declared type split into its name, generic arguments and array suffix, with the Java basic
/// type that the name stands for.
/// </summary>
internal abstract class TypeDescriptor
{
	protected TypeDescriptor(string type, string generic, string arraySuffix)
	{
		Type = type;
		// Null parts become empty strings, so the Length checks in ValueConverter never see null.
		Generic = generic ?? "";
		ArraySuffix = arraySuffix ?? "";
		BasicType = JavaTypes.GetBasicType(type);
	}

	public string Type { get; }
	/// <summary>
	/// Has a private setter so that UseObjectGeneric can fill it in after construction.
	/// </summary>
	public string Generic { get; private set; }
	public string ArraySuffix { get; }
	public PrimitiveType BasicType { get; }

	/// <summary>
	/// A raw collection holds Object.
	/// </summary>
	protected void UseObjectGeneric()
	{
		Generic = "<Object>";
	}
}
