/*
 * Classifies one declared data type once, at construction, into flags such as string, primitive,
 * known type, enum, array, indexable collection, list kind, Date, Calendar and LocalDateTime. The
 * list flags are also set from base classes and interfaces. Arrays get an element type built from
 * the same type name without brackets. Generic indexable collections get a list element type
 * parsed from their generic text. ConvertReference later rewrites one reference to a variable of
 * this type. It applies the stored Type_Info conversion and then the usage converter chosen by the
 * flags. It descends through NextDimension each time the reference is indexed into an array or
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class VariableDataType : Variable_Info_Base
{
	private readonly Type_Info typeConversion;
	private readonly bool hasInferredObjectType;
	private readonly bool isPrimitive; //has a primitive data type
	private readonly bool isString; //a String
	private readonly bool isKnownType;
	private readonly bool isDate; //a Date
	private readonly bool isCalendar; //a Calendar
	private readonly bool isLocalDateTime; //a LocalDateTime
	private bool isDynamicList; //an ArrayList<dynamic>
	private bool isObjectList; //an ArrayList<Object>
	private bool isCollection; //a Collection<Object> (made concrete with ArrayList<Object>)
	private bool isAbstractList; //an AbstractList<Object> (made concrete with ArrayList<Object>)
	private VariableDataType elementType; //the element of this array data type, which can itself be another array data type of a lower dimension
	private VariableDataType listElementType; //the element of this ArrayList data type, which can itself be another array data type of a lower dimension

	public VariableDataType(string dataType, string inferredObjectType, string brackets, Type_Params_Info typeParams)
	{

		// An empty type name returns at once, so every flag stays false and every element type
		// stays null.
		if (dataType.Length == 0)
		{
			return;
		}

		_type_name = dataType;
		_generic_text = inferredObjectType;
		_Type_Params = typeParams;

		hasInferredObjectType = inferredObjectType.Length > 0;
		if (hasInferredObjectType)
		{
			_generic_count = Generic_Helper.Argument_Count(_generic_text);
		}

		if (brackets.Length > 0)
		{
			_is_array = true;
			// The rank is the number of '[' characters, so "[][]" gives 2.
			_array_rank = String_Utilities.Count_Of(brackets, '[');
			_array_text = brackets;
		}

		Class_Info explicit_object_type_symbol;
		bool has_explicit_object_type;
		Get_Class_Info(out explicit_object_type_symbol, out has_explicit_object_type);

		Type_Reference explicit_derivable_type_symbol;
		if (has_explicit_object_type)
		{
			explicit_derivable_type_symbol = explicit_object_type_symbol.Base_Type;
		}
		else
		{
			explicit_derivable_type_symbol = null;
		}
		if (has_explicit_object_type && explicit_object_type_symbol.Kind == Class_Kind.EnumType)
		{
			_is_enum = true;
		}

		// isKnownType can only be true for a type that System_Types recognises and that
		// Is_Special_Type also accepts.
		System_Type_Enum type = System_Types.System_Type_Of(_type_name);
		if (type != System_Type_Enum.None)
		{
			isKnownType = Type_Helper.Is_Special_Type(_type_name);
		}

		if (type == System_Type_Enum.String)
		{
			isString = true;
		}
		else if (Type_Helper.Is_Special_Type(_type_name))
		{
			isPrimitive = true;
		}
		else if (!System_Types.Is_Builtin(type) && !Conversion_State._Current.Contains(_type_name))
		{

			isPrimitive = true;
		}

		// These names match either the simple name or the qualified java name; only the first
		// matching branch applies, and list checks run only for types with no system type.
		if (_type_name == "java.util.Date" || _type_name == "Date")
		{
			isDate = true;

		}
		else if (_type_name == "java.time.LocalDateTime" || _type_name == "LocalDateTime")
		{

			isLocalDateTime = true;

		}
		else if (_type_name == "java.util.Calendar" || _type_name == "Calendar")
		{

			isCalendar = true;

		}
		else if (type == System_Type_Enum.None)
		{

			CheckListType(_type_name);

			// The inheritance scan is skipped for java.* names.
			if (!Ordinal_String.Starts_With(_type_name, "java."))
			{
				CheckBaseTypes(explicit_derivable_type_symbol, _type_name, _generic_count, has_explicit_object_type);
			}

		}

		typeConversion = new Type_Info(_type_name, _generic_text, _array_text);

		// Arrays get an element type; non-array types with no system type may get a list element
		// type.
		if (_array_text.Length > 0)
		{
			elementType = new VariableDataType(_type_name, inferredObjectType, "", typeParams);
		}
		else if (type == System_Type_Enum.None)
		{ //if we're declaring an ArrayList
			SetListElementType();
		}

		// _is_collection ends up true for indexable collections and for dynamic lists.
		_is_collection = _is_indexable || isDynamicList;

	}

	public bool IsIndexable
	{
		get
		{
			return _is_array || isString || _is_collection;
		}
	}

	/// <summary>
	/// Walks up the base type chain, checking each base name, and, for project classes, every
	/// interface of that class. Recursion stops at a null base type, a java.* name or a type not
	/// found in the project. At both call sites, num_brackets receives a generic count.
	/// </summary>
	private void CheckBaseTypes(Type_Reference explicit_derivable_type_symbol, string inferred_type, int num_brackets, bool is_from_variable_syntax)
	{ //check for ArrayList like data types created using inheritance

		if (explicit_derivable_type_symbol != null)
		{
			CheckListType(explicit_derivable_type_symbol.Name);

			Class_Info data_type;
			if (!Ordinal_String.Starts_With(explicit_derivable_type_symbol.Name, "java.") && Conversion_State._Current.Try_Get_Class(explicit_derivable_type_symbol.Name, explicit_derivable_type_symbol._generic_count, out data_type)) //a data type from this project
			{
				HashSet<Type_Reference> base_classes = new HashSet<Type_Reference>();

				Conversion_State._Current.Add_Interfaces(data_type.Name, data_type._generic_count, base_classes);

				foreach (Type_Reference base_class in base_classes)
				{
					CheckListType(base_class.Name);
				}

				if (App.Cancel_Requested)
				{
					return;
				}

				CheckBaseTypes(data_type.Base_Type, data_type.Name, data_type._generic_count, true);
			}
		}
		// Interfaces declared on the type itself are checked too, but only on calls with
		// is_from_variable_syntax set, which every recursive call sets.
		if (is_from_variable_syntax)
		{

			HashSet<Type_Reference> base_classes = new HashSet<Type_Reference>();
			Conversion_State._Current.Add_Declared_Interfaces(inferred_type, num_brackets, base_classes);
			foreach (Type_Reference base_class in base_classes)
			{
				CheckListType(base_class.Name);
			}

		}

	}

	/// <summary>
	/// Each call sets at most one flag and never clears one, so repeated calls across base types
	/// can set several. ConvertReference then applies only the first of them in its else-if order.
	/// </summary>
	private void CheckListType(string data_type)
	{
		if (List_Type_Checks.Is_Dynamic_List(data_type))
		{ //an ArrayList<dynamic>

			isDynamicList = true;

		}
		else if (List_Type_Checks.Is_Object_List(data_type))
		{ //an ArrayList<Object>

			isObjectList = true;

		}
		else if (data_type == "java.util.Collection" || data_type == "Collection")
		{ //a Collection<Object> (made concrete with ArrayList<Object>)

			isCollection = true;

		}
		else if (data_type == "java.util.AbstractList" || data_type == "AbstractList")
		{ //an AbstractList<Object> (made concrete with ArrayList<Object>)

			isAbstractList = true;

		}
	}

	public bool IsListElementEnum
	{
		get
		{
			return listElementType != null && listElementType._is_enum;
		}
	}

	/// <summary>
	/// Only generic types are considered; a collection whose element type text comes back empty is
	/// marked not indexable after all.
	/// </summary>
	private void SetListElementType()
	{

		if (_generic_text.Length > 0)
		{
			_is_indexable = Expression_Helper.Is_Indexable_Collection(_type_name);
			if (_is_indexable)
			{
				string element_type = Generic_Helper.Element_Type_Text(_generic_text);
				if (element_type.Length == 0)
				{
					_is_indexable = false;
					return;
				}
				_is_collection = true;

				string data_type, left_syntax, right_syntax;

				Expression_Helper.Split_Type(element_type, out data_type, out left_syntax, out right_syntax);

				// The element type is built with empty type params, so RefreshDataType-style bound
				// lookups never apply to it.
				listElementType = new VariableDataType(data_type, left_syntax, right_syntax, new Type_Params_Info());
			}
		}

	}

	/// <summary>
	/// Returns the data type reached by one more indexing step. It also extends
	/// variable_name_and_brackets and the end index over the index syntax, and returns null when no
	/// further step applies. The out kind is reset to None first, so it is None on every null
	/// return.
	/// </summary>
	private VariableDataType NextDimension(ref string statement, ref string variable_name_and_brackets, ref int variable_name_and_brackets_end_index, out Access_Kind not_instantiated_declared_array_dimension_type)
	{

		not_instantiated_declared_array_dimension_type = Access_Kind.None;

		if (_is_array)
		{
			if (variable_name_and_brackets_end_index < statement.Length && String_Utilities.Next_Char(statement, variable_name_and_brackets_end_index) == '[')
			{
				int length_of_left_brackets_syntax = statement.IndexOf('[', variable_name_and_brackets_end_index);
				char brace_after_left_bracket = String_Utilities.Next_Char(statement, length_of_left_brackets_syntax + 1);
				// A '[' followed by ']', ',' or '[' is declaration-style bracket syntax rather
				// than an index, so no step is taken.
				if (brace_after_left_bracket != ']' && brace_after_left_bracket != ',' && brace_after_left_bracket != '[')
				{
					int right_bracket_end;
					int dimension_remaining = Brackets.Close_Of_Index_Groups(statement, length_of_left_brackets_syntax, _array_rank, out right_bracket_end);
					if (dimension_remaining > -1)
					{
						variable_name_and_brackets_end_index = dimension_remaining + 1;
						// Only indexing through all rank groups reaches the element type. Partial
						// indexing such as arr[i] on a rank-2 array instead replaces a following
						// length member with Length and returns null.
						if (right_bracket_end == _array_rank)
						{
							variable_name_and_brackets = variable_name_and_brackets + statement.Substring(length_of_left_brackets_syntax, 1 + dimension_remaining - length_of_left_brackets_syntax);
							if (elementType != null)
							{
								not_instantiated_declared_array_dimension_type = Access_Kind.ArrayObjectType;
								return elementType;
							}
							return null;
						}
						Member_Replacer.Replace_Member(ref statement, variable_name_and_brackets_end_index, "length", "Length");
						return null;
					}
				}
			}
		}
		else if (_is_indexable)
		{

			if (listElementType == null)
			{
				return null;
			}
			if (variable_name_and_brackets_end_index < statement.Length)
			{
				// A list element is reached either through square-bracket indexing or through a
				// .get( call; both append the full access text and return the list element type.
				if (String_Utilities.Next_Char(statement, variable_name_and_brackets_end_index) == '[')
				{ //if this variable is indexed
					int length_of_left_brackets_syntax = statement.IndexOf('[', variable_name_and_brackets_end_index);
					int dimension_remaining = Brackets.Matching_Close(statement, length_of_left_brackets_syntax);
					if (dimension_remaining > -1)
					{
						variable_name_and_brackets = variable_name_and_brackets + statement.Substring(variable_name_and_brackets_end_index, 1 + dimension_remaining - variable_name_and_brackets_end_index);
						variable_name_and_brackets_end_index = dimension_remaining + 1;

						not_instantiated_declared_array_dimension_type = Access_Kind.Collection_Element;
						return listElementType;
					}
				}
				else if (String_Utilities.Is_Next(statement, variable_name_and_brackets_end_index, ".get(", true, true, true))
				{ //if this variable has its .get( called on it
					int length_of_left_parenthesis_syntax = statement.IndexOf('(', variable_name_and_brackets_end_index);
					int dimension_remaining = Brackets.Matching_Close(statement, length_of_left_parenthesis_syntax);
					if (dimension_remaining > -1)
					{
						variable_name_and_brackets = variable_name_and_brackets + statement.Substring(variable_name_and_brackets_end_index, 1 + dimension_remaining - variable_name_and_brackets_end_index);
						variable_name_and_brackets_end_index = dimension_remaining + 1;

						not_instantiated_declared_array_dimension_type = Access_Kind.Collection_Element;
						return listElementType;
					}
				}
			}
		}

		return null;

	}

	/// <summary>
	/// The start and end indices are by reference and mark the reference text; they are updated to
	/// follow the rewritten reference and are restored around any parenthesis in the finally block.
	/// </summary>
	public void ConvertReference(ref string statement, ref int start_index, ref int end_index)
	{

		VariableDataType data_type = this;

		// For a parenthesized reference the range is widened by one on each side while converting.
		// With "(x)" at 0..3 and x at 1..2, conversion sees 0..3, and the finally block narrows it
		// back even on early returns.
		bool has_curly_brace = Expression_Helper.Is_Parenthesized(statement, start_index, end_index);
		if (has_curly_brace)
		{
			//include the bracket in the expression we return
			end_index = end_index + 1;
			start_index = start_index - 1;
		}

		try
		{

			// The original reference text is captured before any edits, so it can be searched for
			// again and wrapped in len( later.
			string variable_name_and_brackets = statement.Substring(start_index, end_index - start_index);

			int bracket_start, bracket_end;
			// An inner bracketed identifier is converted first by recursion. If the original text
			// is then no longer at start_index, the indices follow it to wherever it is found, and
			// conversion stops either way.
			if (Nested_Access.Find_Inner_Identifier(statement, start_index, end_index, out bracket_start, out bracket_end))
			{ //if the syntax is a bracketed expression
				if (App.Cancel_Requested)
				{
					return;
				}
				int remaining = bracket_end + 1;
				ConvertReference(ref statement, ref bracket_start, ref remaining);
				int found = String_Utilities.Find_Unqualified_Identifier(statement, variable_name_and_brackets, start_index, true);
				if (found != start_index)
				{
					if (found > -1)
					{
						start_index = found;
						end_index = start_index + variable_name_and_brackets.Length;
					}
					return;
				}
				//if found == start_index, fall through
			}

			bool run_once = true;
			// The first pass works on this type; later passes happen only while the current type
			// is indexable or an array, and each one descends one level.
			while (run_once || data_type._is_indexable || data_type._is_array) //while we're dealing with nested object types
			{
				if (run_once)
				{
					run_once = false;
				}
				else //for lower dimensions
				{
					Access_Kind temp;
					data_type = data_type.NextDimension(ref statement, ref variable_name_and_brackets, ref end_index, out temp);
					if (data_type == null)
					{
						return;
					}
				}
				data_type.typeConversion.Convert_Assignment(ref statement, ref start_index, ref end_index);

				if (data_type._is_array)
				{
					// At the end of the statement, continue leads to NextDimension, which returns
					// null here, ending the conversion.
					if (end_index >= statement.Length)
					{
						continue;
					}

					// "arr.length" starting at 0 becomes "len(arr)", leaving start at 4 and end at
					// 7, both pointing at arr.
					if (String_Utilities.Is_Next(statement, end_index, ".length", false, false, true))
					{
						statement = Ordinal_String.Replace_At(statement, start_index, variable_name_and_brackets.Length + ".length".Length, "len(" + variable_name_and_brackets + ")");
						start_index = start_index + "len(".Length;

						end_index = start_index + variable_name_and_brackets.Length;
						return;
					}
					else if (Member_Replacer.Replace_Method(ref statement, end_index, "clone", "copy", 0))
					{
						return;
					}

					// For multi-dimensional arrays, "arr[i].length" on rank 2 has one bracket
					// group, which is fewer than 2. The whole "arr[i]" is therefore wrapped,
					// giving "len(arr[i])", and start is found again from the name text.
					if (data_type._array_rank > 1 && statement.Contains(".length"))
					{
						char left_bracket = '[';
						char right_bracket = ']';
						Bracket_Kind side = Bracket_Kind.Square;
						if (statement.Contains(right_bracket.ToString() + ".length") && String_Utilities.Next_Char(statement, end_index) == left_bracket)
						{
							int main_start_index = statement.IndexOf(left_bracket, end_index);
							int main_end_index = Brackets.Last_Close_Of_Groups(statement, main_start_index);
							if (main_end_index > -1 && main_end_index + 1 < statement.Length && String_Utilities.Is_Next(statement, main_end_index + 1, ".length", false, false, true) && Brackets.Count_Groups(statement.Substring(main_start_index, 1 + main_end_index - main_start_index), side) < data_type._array_rank)
							{
								statement = Ordinal_String.Replace_At(statement, start_index, 1 + main_end_index + ".length".Length - start_index, "len(" + statement.Substring(start_index, 1 + main_end_index - start_index) + ")");
								start_index = Ordinal_String.Index_Of(statement, variable_name_and_brackets, start_index);
								end_index = start_index + variable_name_and_brackets.Length;

								return;
							}
						}
					}
					// Arrays skip all the type-specific usage conversion below; the loop moves
					// straight to the next dimension.
					continue;
				}

				// The primitive conversion is not exclusive; a primitive type can still match the
				// later checks.
				if (data_type.isPrimitive) //primitive data types
				{
					Object_Method_Converter.Convert(ref statement, variable_name_and_brackets, ref start_index, ref end_index);

				}

				if (data_type.isString) //Strings
				{

					Usage_Converter.Convert_String_Usage(ref statement, variable_name_and_brackets, ref start_index, ref end_index);

					if (end_index < statement.Length && String_Utilities.Is_Next(statement, end_index, '[', true))
					{
						int left_bracket_index = end_index;
						// An index starting with a double quote is left alone; any other index is
						// converted as a char assignment, and the end index is shifted by however
						// far the start moved.
						if (statement[left_bracket_index + 1] != '"')
						{
							int right_bracket_index = Brackets.Matching_Close(statement, left_bracket_index);
							if (right_bracket_index > -1)
							{
								int index_within_brackets = right_bracket_index + 1;
								int in_case_first_char_replacement_occurs_later = start_index;
								new Type_Info("char", "", "").Convert_Assignment(ref statement, ref start_index, ref index_within_brackets);
								if (in_case_first_char_replacement_occurs_later != start_index)
								{ //replacement occurred
									end_index = end_index + (start_index - in_case_first_char_replacement_occurs_later);
								}
							}
						}
					}
				}
				else if (data_type.isKnownType)
				{

					Usage_Converter.Convert_Boxed_Usage(ref statement, variable_name_and_brackets, ref start_index, ref end_index);

				}

				//ArrayList syntax:
				if (data_type.isDynamicList) //ArrayList<dynamic>
				{
					Usage_Converter.Convert_List_Usage(ref statement, variable_name_and_brackets, ref start_index, ref end_index);

					if (end_index < statement.Length && String_Utilities.Is_Next(statement, end_index, ".append(", false, true, true))
					{
						int left_parenthesis = statement.IndexOf('(', end_index);
						int right_parenthesis = Brackets.Matching_Close(statement, left_parenthesis);
						if (right_parenthesis > -1)
						{
							//having the whole value included, but not the parentheses
							string value = Brackets.Text_Between(statement, left_parenthesis, right_parenthesis);
							// Only a single-argument append is rewritten, and only its argument is
							// converted to the list element type.
							if (value.Length > 0 && String_Utilities.Split_Outside_Brackets(value, ',', false).Length == 1 && data_type.listElementType != null)
							{
								string value_copy = value;
								if (value_copy.Length > 0 && data_type.listElementType.typeConversion.Convert_Assigned_Value(ref value_copy, false))
								{
									statement = Ordinal_String.Replace_At(statement, left_parenthesis + 1, right_parenthesis - left_parenthesis - 1, value_copy);
								}
							}
						}

					}
					else if (end_index < statement.Length && String_Utilities.Is_Next(statement, end_index, ".insert(", false, true, true))
					{
						int left_parenthesis = statement.IndexOf('(', end_index);
						int right_parenthesis = Brackets.Matching_Close(statement, left_parenthesis);
						if (right_parenthesis > -1)
						{
							string value = Brackets.Text_Between(statement, left_parenthesis, right_parenthesis);
							if (value.Length > 0)
							{
								string[] index_directive = String_Utilities.Split_Outside_Brackets(value, ',', false);
								// An insert is rewritten only with exactly two arguments; only the
								// second is converted, and the call is rebuilt as "index, value"
								// with both parts trimmed.
								if (index_directive.Length == 2 && data_type.listElementType != null)
								{
									string value_trimmed = index_directive[1].Trim();
									if (value_trimmed.Length > 0 && data_type.listElementType.typeConversion.Convert_Assigned_Value(ref value_trimmed, false))
									{
										statement = Ordinal_String.Replace_At(statement, left_parenthesis + 1, right_parenthesis - left_parenthesis - 1, index_directive[0].Trim() + ", " + value_trimmed);
									}
								}
							}
						}
					}

				}
				else if (data_type.isObjectList) //ArrayList<Object>
				{
					Usage_Converter.Convert_Map_Usage(ref statement, variable_name_and_brackets, ref start_index, ref end_index);

				}
				else if (data_type.isCollection) //Collection<Object> (made concrete with ArrayList<Object>)
				{
					Usage_Converter.Convert_Collection_Usage(ref statement, variable_name_and_brackets, ref start_index, ref end_index);

				}
				else if (data_type.isAbstractList) //AbstractList<Object> (made concrete with ArrayList<Object>)
				{
					// The indices are passed by value here, so this conversion cannot move
					// start_index or end_index.
					Usage_Converter.Convert_AbstractList_Usage(ref statement, variable_name_and_brackets, start_index, end_index);

				}
				else if (data_type.isDate) //Date
				{
					Usage_Converter.Convert_Date_Usage(ref statement, variable_name_and_brackets, ref start_index, ref end_index);
				}
				else if (data_type.isCalendar) //Calendar
				{
					Usage_Converter.Convert_Calendar_Usage(ref statement, variable_name_and_brackets, ref start_index, ref end_index);
				}
				else if (data_type.isLocalDateTime) //LocalDateTime
				{
					Usage_Converter.Convert_LocalDateTime_Usage(ref statement, variable_name_and_brackets, ref start_index, ref end_index);
				}
			}
		}
		finally
		{
			if (has_curly_brace)
			{
				start_index = start_index + 1;
				end_index = end_index - 1;
			}
		}

	}

}
