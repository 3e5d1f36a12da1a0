/// <summary>
/// Classifies a declared type from its name, generic arguments and array suffix, then rewrites
/// values assigned to or from a variable of that type. Convert_Assignment finds the value on the
/// other side of an assignment operator next to a variable's span and hands it to
/// Convert_Assigned_Value. That method tries, in order, a conditional expression, numeric operands,
/// an integer for a char, diamond removal and a list or map initializer, and stops at the first
/// rewrite. Convert_Conditional and Convert_Operands call back into that chain for each branch or
/// operand and edit the string in place.
/// </summary>
internal class Type_Info : Type_Info_Base
{
	/// <summary>
	/// Set only for a non-array, non-system type with generic arguments whose name is one of the
	/// list names below. _is_Map follows the same rule for the map names, and at most one of the
	/// two is set.
	/// </summary>
	private readonly bool _is_List;
	private readonly bool _is_Map;
	private readonly bool _is_numeric;
	public Type_Info(string name, string generic_arguments, string array_text)
		: base(name, generic_arguments, array_text)
	{
		// Array types get none of the three flags, so values assigned to an array skip the
		// numeric, list and map rewrites.
		if (_array_text.Length == 0)
		{
			if (_system_type == System_Type_Enum.None)
			{
				if (_generic_arguments.Length > 0)
				{
					if (_type_name == "java.util.List" || _type_name == "List" || _type_name == "java.util.ArrayList" || _type_name == "ArrayList")
					{
						_is_List = true;
						return;
					}
					if (_type_name == "java.util.Map" || _type_name == "Map"
						|| _type_name == "java.util.HashMap" || _type_name == "HashMap"
						|| _type_name == "java.util.TreeMap" || _type_name == "TreeMap"
						|| _type_name == "java.util.SortedMap" || _type_name == "SortedMap"
						|| _type_name == "java.util.concurrent.ConcurrentHashMap" || _type_name == "ConcurrentHashMap")
					{
						_is_Map = true;
						return;
					}
				}
			}
			else
				_is_numeric = System_Types.Is_Numeric(_system_type);
		}
	}
	public bool Convert_Assigned_Value(ref string value, bool is_compound)
	{
		// A conditional is tried first; when either branch is rewritten the method returns at once
		// and no later step sees the whole expression.
		if (Convert_Conditional(ref value))
			return true;
		if (_is_numeric)
		{
			if (Convert_Operands(ref value, _system_type))
				return true;
		}
		else if (_system_type == System_Type_Enum.Char && System_Types.Is_Integer_Expression(value))
		{
			// For a char target an integer expression is wrapped, so 65 becomes chr(65);
			// Is_Integer_Expression decides what counts as integer.
			value = "chr(" + value + ")";
			return true;
		}
		if (_generic_arguments.Length > 0 && value.IndexOf('<') > -1)
		{
			// Joins a spaced diamond onto the type name before searching: with type name List,
			// "new List <>()" becomes "new List<>()".
			value = String_Utilities.Replace_All(value, _type_name + " <>", _type_name + "<>", true, true);
			int diamond = String_Utilities.Index_Of_Text(value, "<>", 0, false, true);
			// Only a diamond outside round brackets counts, so one inside constructor arguments
			// does not trigger it; when one does, every "<>" in the value is removed.
			if (diamond > -1 && !Brackets.Is_Inside(value, diamond, Bracket_Kind.Round))
			{
				value = String_Utilities.Replace_All(value, "<>", "", true, true);
				return true;
			}
		}
		if (_is_List)
		{
			if (Initializer_Converter.Convert_List_Initializer(ref value, _type_name, _generic_arguments))
				return true;
		}
		else if (_is_Map && Initializer_Converter.Convert_Map_Initializer(ref value, _type_name, _generic_arguments))
			return true;
		// False tells the caller to keep the original text unchanged.
		return false;
	}
	/// <summary>
	/// Splits on each operator in turn and recurses into each operand. The value is edited in place
	/// by replacing the first match of each converted operand. An operand that is a character
	/// literal becomes its number: 'a' becomes ord('a').
	/// </summary>
	public static bool Convert_Operands(ref string value, System_Type_Enum system_type)
	{
		// Whitespace and outer parentheses are removed only for matching; operand replacements are
		// still made in the original value.
		string stripped = Expression_Helper.Strip_Outer_Parentheses(value.Trim());
		bool converted = false;
		// A quoted literal needs length above 2 and its second quote as the last character: 'a' (3
		// chars) matches, while 'a'+'b' fails because its second quote sits at index 2, not 6.
		if (stripped.Length > 2 && stripped[0] == '\'' && stripped.IndexOf('\'', 1) == stripped.Length - 1)
		{
			value = "ord(" + stripped + ")";
			return true;
		}
		foreach (char operator_char in _operators)
		{
			// Requiring an index above 0 means an operator in the first position, such as a
			// leading minus, does not cause a split.
			if (stripped.IndexOf(operator_char) > 0)
			{
				string[] operands = String_Utilities.Split(stripped, operator_char, false);
				if (operands.Length > 1)
				{
					for (int index = 0; index < operands.Length; index++)
					{
						string operand = operands[index].Trim();
						// Returning false on cancel can leave value holding replacements already
						// made for earlier operands.
						if (App.Cancel_Requested)
							return false;
						if (Convert_Operands(ref operand, system_type))
						{
							// Worked: "x + 'a'" splits on '+' into x and 'a'; only 'a' converts,
							// so the first "'a'" in value is replaced, giving "x + ord('a')".
							value = String_Utilities.Replace_First(value, operands[index].Trim(), operand, true, false, true);
							converted = true;
						}
					}
				}
			}
		}
		return converted;
	}
	private bool Convert_Conditional(ref string value)
	{
		int true_start;
		string true_part;
		int false_start;
		string false_part;
		if (Expression_Helper.Split_Conditional(value, out true_start, out true_part, out false_start, out false_part))
		{
			string true_name, true_generic, true_array;
			// Cast case: this type is not a system type and both branches are bare type names with
			// no calls, generics or arrays, written differently but possibly naming the same
			// class.
			if (_system_type == System_Type_Enum.None
				&& !Ordinal_String.Contains(true_part, '(')
				&& !Ordinal_String.Contains(false_part, '(')
				&& System_Types.Parse_Type(true_part, out true_name, out true_generic, out true_array, false, false)
				&& true_array.Length == 0 && true_generic.Length == 0)
			{
				Type_Reference true_class = Conversion_State.Class_Map.Find_Class(true_name, Generic_Helper.Argument_Count(true_generic));
				string false_name, false_generic, false_array;
				if (true_class != null
					&& System_Types.Parse_Type(false_part, out false_name, out false_generic, out false_array, false, false)
					&& false_array.Length == 0 && false_generic.Length == 0 && true_name != false_name)
				{
					Type_Reference false_class = Conversion_State.Class_Map.Find_Class(false_name, Generic_Helper.Argument_Count(false_generic));
					if (false_class != null && true_class.Name == false_class.Name)
					{
						// When both names resolve to one class, only the true branch gets a cast
						// to that class's resolved name inserted in front of it.
						value = String_Utilities.Replace_At(value, true_start, true_part.Length, "(" + true_class.Name + ")" + true_part);
						return true;
					}
				}
			}

			// The false branch is rewritten first because it lies after the true branch, so
			// changing its length leaves true_start pointing at the right place.
			bool false_converted = false;
			if (!Expression_Helper.Is_Null_Literal(false_part))
			{
				// The length is captured before the call because Convert_Assigned_Value replaces
				// false_part through ref.
				int false_length = false_part.Length;
				if (Convert_Assigned_Value(ref false_part, false))
				{
					false_converted = true;
					value = String_Utilities.Replace_At(value, false_start, false_length, false_part);
				}
			}
			bool true_converted = false;
			if (!Expression_Helper.Is_Null_Literal(true_part))
			{
				int true_length = true_part.Length;
				if (Convert_Assigned_Value(ref true_part, false))
				{
					true_converted = true;
					value = String_Utilities.Replace_At(value, true_start, true_length, true_part);
				}
			}
			// Both branches have already been tried, so the result is true if either one changed.
			if (true_converted | false_converted)
				return true;
		}
		return false;
	}
	public void Convert_Assignment(ref string text, ref int start, ref int end)
	{
		// A ')' directly before the variable stops all conversion.
		if (start > 0 && String_Utilities.Previous_Char(text, start - 1) == ')')
			return;
		if (end < text.Length)
		{
			bool is_compound;
			// First case: the variable is the target, as in c = 65, and the value after the
			// operator is converted against this type.
			string operator_after = Expression_Helper.Assignment_Operator_After(text, end, out is_compound);
			if (operator_after.Length > 0)
			{
				int value_position = Ordinal_String.Index_Of(text, operator_after, end) + operator_after.Length;
				string assigned = Expression_Helper.Expression_After(text, value_position - 1, Expression_Options.None).Trim();
				int assigned_length = assigned.Length;
				if (assigned_length == 0)
					return;
				// The trimmed value is searched for again from value_position, so leading spaces
				// are not part of the replaced range.
				int assigned_start = Ordinal_String.Index_Of(text, assigned, value_position);
				if (Convert_Assigned_Value(ref assigned, is_compound))
					text = String_Utilities.Replace_At(text, assigned_start, assigned_length, assigned);
				// Returns whether or not the value changed, so a variable followed by an operator
				// is never also handled as the assigned side.
				return;
			}
		}
		if (start > 0)
		{
			// A following '.' means a member of the variable is used rather than the variable
			// itself.
			if (end < text.Length && String_Utilities.Next_Char(text, end) == '.')
				return;
			// Second case: the variable is the value, as in target = c, and the left-hand
			// expression is converted with is_compound set to true.
			string operator_before = Expression_Helper.Assignment_Operator_Before(text, start);
			if (operator_before.Length > 0)
			{
				int operator_position = Ordinal_String.Last_Index_Of(text, operator_before, start - 1);
				string other_side = Expression_Helper.Expression_Before(text, operator_position, Expression_Options.None).Trim();
				int other_length = other_side.Length;
				if (other_length == 0)
					return;
				int other_start = Ordinal_String.Last_Index_Of(text, other_side, operator_position);
				if (Convert_Assigned_Value(ref other_side, true))
				{
					text = String_Utilities.Replace_At(text, other_start, other_length, other_side);
					// The replaced text comes before the variable, so start and end shift by the
					// length change: a 3-char side that becomes 8 chars moves both by 5.
					start = start + (other_side.Length - other_length);
					end = end + (other_side.Length - other_length);
				}
			}
		}
	}
	/// <summary>
	/// Convert_Operands tries these in this order, so a value with several operators is split once
	/// for each operator it contains.
	/// </summary>
	private static readonly char[] _operators = new char[] { '-', '+', '/', '*', '|', '&' };
}
