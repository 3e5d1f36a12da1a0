using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Classifies a declared Java type once, so that every use of a variable of that type can be
/// rewritten. Arrays, lists, strings, primitives, dates and collections are each handled
/// differently.
/// </summary>
internal sealed class VariableDataType : _g1810
{
	private readonly _g3055 typeConversion;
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

	public VariableDataType(string dataType, string inferredObjectType, string brackets, Copyright_LorriVik_g601 openedCurlyBrace)
	{

		// An empty data type returns at once, so every classification flag stays false.
		if (dataType.Length == 0)
		{
			return;
		}

		_g155 = dataType;
		_g2445 = inferredObjectType;
		_g1818 = openedCurlyBrace;

		hasInferredObjectType = inferredObjectType.Length > 0;
		if (hasInferredObjectType)
		{
			_g367 = Copyright_LorriVik_g1321._g1330(_g2445);
		}

		if (brackets.Length > 0)
		{
			_g2444 = true;
			// The dimension count is the number of '[' in the brackets. For example, "[][]" gives
			// 2.
			_g2443 = _g1979.Copyright_LorriVik_g2046(brackets, '[');
			Copyright_LorriVik_g156 = brackets;
		}

		_g3024 explicit_object_type_symbol;
		bool has_explicit_object_type;
		_g1813(out explicit_object_type_symbol, out has_explicit_object_type);

		_g362 explicit_derivable_type_symbol;
		if (has_explicit_object_type)
		{
			explicit_derivable_type_symbol = explicit_object_type_symbol._g1930;
		}
		else
		{
			explicit_derivable_type_symbol = null;
		}
		if (has_explicit_object_type && explicit_object_type_symbol._g1837 == _g219.EnumType)
		{
			Copyright_LorriVik_g2446 = true;
		}

		_g218 type = _g2453._g2528(_g155);
		if (type != _g218.None)
		{
			isKnownType = _g130._g148(_g155);
		}

		// These cases are exclusive. A String is never marked primitive. A type counts as
		// primitive either directly or when neither of the two type lookups recognises it.
		if (type == _g218.String)
		{
			isString = true;
		}
		else if (_g130._g148(_g155))
		{
			isPrimitive = true;
		}
		else if (!_g2453.Copyright_LorriVik_g2526(type) && !_g3065.Copyright_LorriVik_g2931.Copyright_LorriVik_g2096(_g155))
		{

			isPrimitive = true;
		}

		// Both the fully qualified and the simple name are accepted for each date type.
		if (_g155 == "java.util.Date" || _g155 == "Date")
		{
			isDate = true;

		}
		else if (_g155 == "java.time.LocalDateTime" || _g155 == "LocalDateTime")
		{

			isLocalDateTime = true;

		}
		else if (_g155 == "java.util.Calendar" || _g155 == "Calendar")
		{

			isCalendar = true;

		}
		else if (type == _g218.None)
		{

			CheckListType(_g155);

			// Base classes are searched only for names outside java., which covers list-like types
			// defined in the converted project.
			if (!_g1957._g1963(_g155, "java."))
			{
				CheckBaseTypes(explicit_derivable_type_symbol, _g155, _g367, has_explicit_object_type);
			}

		}

		typeConversion = new _g3055(_g155, _g2445, Copyright_LorriVik_g156);

		if (Copyright_LorriVik_g156.Length > 0)
		{
			// The element is built with empty brackets, so the element type of an array is never
			// itself an array.
			elementType = new VariableDataType(_g155, inferredObjectType, "", openedCurlyBrace);
		}
		else if (type == _g218.None)
		{ //if we're declaring an ArrayList
			SetListElementType();
		}

		// A type is list-like when the list flag is set or it is a dynamic list.
		_g2447 = _g2442 || isDynamicList;

	}

	public bool IsIndexable
	{
		get
		{
			return _g2444 || isString || _g2447;
		}
	}

	/// <summary>
	/// Walks base classes recursively, setting the list flags from any list type found in the
	/// hierarchy. The walk stops when the App flag is set.
	/// </summary>
	private void CheckBaseTypes(_g362 explicit_derivable_type_symbol, string inferred_type, int num_brackets, bool is_from_variable_syntax)
	{ //check for ArrayList like data types created using inheritance

		if (explicit_derivable_type_symbol != null)
		{
			CheckListType(explicit_derivable_type_symbol._g365);

			_g3024 data_type;
			if (!_g1957._g1963(explicit_derivable_type_symbol._g365, "java.") && _g3065.Copyright_LorriVik_g2931._g2083(explicit_derivable_type_symbol._g365, explicit_derivable_type_symbol._g367, out data_type)) //a data type from this project
			{
				HashSet<_g362> base_classes = new HashSet<_g362>();

				_g3065.Copyright_LorriVik_g2931._g2089(data_type._g1918, data_type._g367, base_classes);

				// Each base class can set a different list flag. Those flags are only ever set to
				// true, never cleared.
				foreach (_g362 base_class in base_classes)
				{
					CheckListType(base_class._g365);
				}

				if (App._g62)
				{
					return;
				}

				CheckBaseTypes(data_type._g1930, data_type._g1918, data_type._g367, true);
			}
		}
		if (is_from_variable_syntax)
		{

			HashSet<_g362> base_classes = new HashSet<_g362>();
			_g3065.Copyright_LorriVik_g2931._g2088(inferred_type, num_brackets, base_classes);
			foreach (_g362 base_class in base_classes)
			{
				CheckListType(base_class._g365);
			}

		}

	}

	private void CheckListType(string data_type)
	{
		if (Copyright_LorriVik_g3081._g3083(data_type))
		{ //an ArrayList<dynamic>

			isDynamicList = true;

		}
		else if (Copyright_LorriVik_g3081._g3084(data_type))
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
			return listElementType != null && listElementType.Copyright_LorriVik_g2446;
		}
	}

	/// <summary>
	/// Only a type with an inferred object type can get a list element type. If the extracted
	/// element type is empty, the list flag is cleared again.
	/// </summary>
	private void SetListElementType()
	{

		if (_g2445.Length > 0)
		{
			_g2442 = _g2158._g2180(_g155);
			if (_g2442)
			{
				string element_type = Copyright_LorriVik_g1321.Copyright_LorriVik_g1336(_g2445);
				if (element_type.Length == 0)
				{
					_g2442 = false;
					return;
				}
				_g2447 = true;

				string data_type, left_syntax, right_syntax;

				_g2158._g2198(element_type, out data_type, out left_syntax, out right_syntax);

				listElementType = new VariableDataType(data_type, left_syntax, right_syntax, new Copyright_LorriVik_g601());
			}
		}

	}

	/// <summary>
	/// Steps from one indexed use to the type of the next lower dimension. It extends
	/// variable_name_and_brackets and the end index over the index that was consumed. It returns
	/// null when nothing is indexed or no lower type exists.
	/// </summary>
	private VariableDataType NextDimension(ref string statement, ref string variable_name_and_brackets, ref int variable_name_and_brackets_end_index, out _g2440 not_instantiated_declared_array_dimension_type)
	{

		not_instantiated_declared_array_dimension_type = _g2440.None;

		if (_g2444)
		{
			if (variable_name_and_brackets_end_index < statement.Length && _g1979._g2048(statement, variable_name_and_brackets_end_index) == '[')
			{
				int length_of_left_brackets_syntax = statement.IndexOf('[', variable_name_and_brackets_end_index);
				char brace_after_left_bracket = _g1979._g2048(statement, length_of_left_brackets_syntax + 1);
				// A '[' followed by ']', ',' or '[' is not an index expression, so it is not
				// treated as a dimension access.
				if (brace_after_left_bracket != ']' && brace_after_left_bracket != ',' && brace_after_left_bracket != '[')
				{
					int right_bracket_end;
					int dimension_remaining = Copyright_LorriVik_g171._g198(statement, length_of_left_brackets_syntax, _g2443, out right_bracket_end);
					if (dimension_remaining > -1)
					{
						variable_name_and_brackets_end_index = dimension_remaining + 1;
						// Only when every declared dimension is indexed does the element type
						// apply. A partial index instead has its following length renamed and
						// stops the walk.
						if (right_bracket_end == _g2443)
						{
							variable_name_and_brackets = variable_name_and_brackets + statement.Substring(length_of_left_brackets_syntax, 1 + dimension_remaining - length_of_left_brackets_syntax);
							if (elementType != null)
							{
								not_instantiated_declared_array_dimension_type = _g2440.ArrayObjectType;
								return elementType;
							}
							return null;
						}
						_g1710._g1712(ref statement, variable_name_and_brackets_end_index, "length", "Length");
						return null;
					}
				}
			}
		}
		else if (_g2442)
		{

			if (listElementType == null)
			{
				return null;
			}
			// Lists are indexed either with brackets or with .get(...). Both extend the span over
			// the closing bracket or parenthesis.
			if (variable_name_and_brackets_end_index < statement.Length)
			{
				if (_g1979._g2048(statement, variable_name_and_brackets_end_index) == '[')
				{ //if this variable is indexed
					int length_of_left_brackets_syntax = statement.IndexOf('[', variable_name_and_brackets_end_index);
					int dimension_remaining = Copyright_LorriVik_g171._g179(statement, length_of_left_brackets_syntax);
					if (dimension_remaining > -1)
					{
						variable_name_and_brackets = variable_name_and_brackets + statement.Substring(variable_name_and_brackets_end_index, 1 + dimension_remaining - variable_name_and_brackets_end_index);
						variable_name_and_brackets_end_index = dimension_remaining + 1;

						not_instantiated_declared_array_dimension_type = _g2440._g2168;
						return listElementType;
					}
				}
				else if (_g1979._g2009(statement, variable_name_and_brackets_end_index, ".get(", true, true, true))
				{ //if this variable has its .get( called on it
					int length_of_left_parenthesis_syntax = statement.IndexOf('(', variable_name_and_brackets_end_index);
					int dimension_remaining = Copyright_LorriVik_g171._g179(statement, length_of_left_parenthesis_syntax);
					if (dimension_remaining > -1)
					{
						variable_name_and_brackets = variable_name_and_brackets + statement.Substring(variable_name_and_brackets_end_index, 1 + dimension_remaining - variable_name_and_brackets_end_index);
						variable_name_and_brackets_end_index = dimension_remaining + 1;

						not_instantiated_declared_array_dimension_type = _g2440._g2168;
						return listElementType;
					}
				}
			}
		}

		return null;

	}

	/// <summary>
	/// Rewrites the use spanning start_index to end_index and updates both indexes to the span of
	/// the rewritten use.
	/// </summary>
	public void ConvertReference(ref string statement, ref int start_index, ref int end_index)
	{

		VariableDataType data_type = this;

		bool has_curly_brace = _g2158._g2193(statement, start_index, end_index);
		// A surrounding brace is taken into the span. The finally block narrows the span back even
		// on an early return.
		if (has_curly_brace)
		{
			//include the bracket in the expression we return
			end_index = end_index + 1;
			start_index = start_index - 1;
		}

		try
		{

			string variable_name_and_brackets = statement.Substring(start_index, end_index - start_index);

			int bracket_start, bracket_end;
			if (_g380._g409(statement, start_index, end_index, out bracket_start, out bracket_end))
			{ //if the syntax is a bracketed expression
				if (App._g62)
				{
					return;
				}
				int remaining = bracket_end + 1;
				ConvertReference(ref statement, ref bracket_start, ref remaining);
				// After the inner expression is converted, the original text is searched again. If
				// it moved or disappeared, the indexes follow it or are left as they are, and the
				// walk ends.
				int found = _g1979._g2033(statement, variable_name_and_brackets, start_index, true);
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
			// Runs once for the variable itself, then once per lower array or list dimension while
			// the current type is still an array or list.
			while (run_once || data_type._g2442 || data_type._g2444) //while we're dealing with nested object types
			{
				if (run_once)
				{
					run_once = false;
				}
				else //for lower dimensions
				{
					_g2440 temp;
					data_type = data_type.NextDimension(ref statement, ref variable_name_and_brackets, ref end_index, out temp);
					if (data_type == null)
					{
						return;
					}
				}
				data_type.typeConversion._g3063(ref statement, ref start_index, ref end_index);

				if (data_type._g2444)
				{
					// A use at the very end of the statement has nothing after it to rewrite.
					if (end_index >= statement.Length)
					{
						continue;
					}

					if (_g1979._g2009(statement, end_index, ".length", false, false, true))
					{
						// For example, "arr.length" becomes "len(arr)". start_index moves 4 to
						// stay on the name.
						statement = _g1957._g1959(statement, start_index, variable_name_and_brackets.Length + ".length".Length, "len(" + variable_name_and_brackets + ")");
						start_index = start_index + "len(".Length;

						end_index = start_index + variable_name_and_brackets.Length;
						return;
					}
					else if (_g1710._g1713(ref statement, end_index, "clone", "copy", 0))
					{
						return;
					}

					// For a multi-dimensional array, "m[i].length" becomes "len(m[i])". This
					// happens only when fewer indexes are given than the array has dimensions.
					if (data_type._g2443 > 1 && statement.Contains(".length"))
					{
						char left_bracket = '[';
						char right_bracket = ']';
						_g169 side = _g169.Square;
						if (statement.Contains(right_bracket.ToString() + ".length") && _g1979._g2048(statement, end_index) == left_bracket)
						{
							int main_start_index = statement.IndexOf(left_bracket, end_index);
							int main_end_index = Copyright_LorriVik_g171._g199(statement, main_start_index);
							if (main_end_index > -1 && main_end_index + 1 < statement.Length && _g1979._g2009(statement, main_end_index + 1, ".length", false, false, true) && Copyright_LorriVik_g171.Copyright_LorriVik_g191(statement.Substring(main_start_index, 1 + main_end_index - main_start_index), side) < data_type._g2443)
							{
								statement = _g1957._g1959(statement, start_index, 1 + main_end_index + ".length".Length - start_index, "len(" + statement.Substring(start_index, 1 + main_end_index - start_index) + ")");
								// start_index is found again by searching for the name, because
								// the replacement inserted text in front of it.
								start_index = _g1957._g1968(statement, variable_name_and_brackets, start_index);
								end_index = start_index + variable_name_and_brackets.Length;

								return;
							}
						}
					}
					continue;
				}

				if (data_type.isPrimitive) //primitive data types
				{
					Copyright_LorriVik_g1501._g1518(ref statement, variable_name_and_brackets, ref start_index, ref end_index);

				}

				if (data_type.isString) //Strings
				{

					_g2895._g2925(ref statement, variable_name_and_brackets, ref start_index, ref end_index);

					if (end_index < statement.Length && _g1979._g2009(statement, end_index, '[', true))
					{
						int left_bracket_index = end_index;
						// An index starting with a quote is left as it is.
						if (statement[left_bracket_index + 1] != '"')
						{
							int right_bracket_index = Copyright_LorriVik_g171._g179(statement, left_bracket_index);
							if (right_bracket_index > -1)
							{
								int index_within_brackets = right_bracket_index + 1;
								// Records start_index so the end index can be shifted by the same
								// amount if the char conversion inserts text in front.
								int in_case_first_char_replacement_occurs_later = start_index;
								new _g3055("char", "", "")._g3063(ref statement, ref start_index, ref index_within_brackets);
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

					_g2895.Copyright_LorriVik_g2906(ref statement, variable_name_and_brackets, ref start_index, ref end_index);

				}

				//ArrayList syntax:
				if (data_type.isDynamicList) //ArrayList<dynamic>
				{
					_g2895._g2920(ref statement, variable_name_and_brackets, ref start_index, ref end_index);

					if (end_index < statement.Length && _g1979._g2009(statement, end_index, ".append(", false, true, true))
					{
						int left_parenthesis = statement.IndexOf('(', end_index);
						int right_parenthesis = Copyright_LorriVik_g171._g179(statement, left_parenthesis);
						if (right_parenthesis > -1)
						{
							//having the whole value included, but not the parentheses
							string value = Copyright_LorriVik_g171._g177(statement, left_parenthesis, right_parenthesis);
							// Only a single-argument append has its value converted to the element
							// type.
							if (value.Length > 0 && _g1979._g2029(value, ',', false).Length == 1 && data_type.listElementType != null)
							{
								string value_copy = value;
								if (value_copy.Length > 0 && data_type.listElementType.typeConversion._g3059(ref value_copy, false))
								{
									statement = _g1957._g1959(statement, left_parenthesis + 1, right_parenthesis - left_parenthesis - 1, value_copy);
								}
							}
						}

					}
					else if (end_index < statement.Length && _g1979._g2009(statement, end_index, ".insert(", false, true, true))
					{
						int left_parenthesis = statement.IndexOf('(', end_index);
						int right_parenthesis = Copyright_LorriVik_g171._g179(statement, left_parenthesis);
						if (right_parenthesis > -1)
						{
							string value = Copyright_LorriVik_g171._g177(statement, left_parenthesis, right_parenthesis);
							if (value.Length > 0)
							{
								string[] index_directive = _g1979._g2029(value, ',', false);
								// Only a two-argument insert is converted. The call is rebuilt as
								// "index, value" with the converted value.
								if (index_directive.Length == 2 && data_type.listElementType != null)
								{
									string value_trimmed = index_directive[1].Trim();
									if (value_trimmed.Length > 0 && data_type.listElementType.typeConversion._g3059(ref value_trimmed, false))
									{
										statement = _g1957._g1959(statement, left_parenthesis + 1, right_parenthesis - left_parenthesis - 1, index_directive[0].Trim() + ", " + value_trimmed);
									}
								}
							}
						}
					}

				}
				else if (data_type.isObjectList) //ArrayList<Object>
				{
					_g2895._g2918(ref statement, variable_name_and_brackets, ref start_index, ref end_index);

				}
				else if (data_type.isCollection) //Collection<Object> (made concrete with ArrayList<Object>)
				{
					_g2895.Copyright_LorriVik_g2921(ref statement, variable_name_and_brackets, ref start_index, ref end_index);

				}
				else if (data_type.isAbstractList) //AbstractList<Object> (made concrete with ArrayList<Object>)
				{
					_g2895._g2919(ref statement, variable_name_and_brackets, start_index, end_index);

				}
				else if (data_type.isDate) //Date
				{
					_g2895._g2914(ref statement, variable_name_and_brackets, ref start_index, ref end_index);
				}
				else if (data_type.isCalendar) //Calendar
				{
					_g2895._g2915(ref statement, variable_name_and_brackets, ref start_index, ref end_index);
				}
				else if (data_type.isLocalDateTime) //LocalDateTime
				{
					_g2895._g2917(ref statement, variable_name_and_brackets, ref start_index, ref end_index);
				}
			}
		}
		finally
		{
			// Undoes the widening for the brace, so callers always get the span of the name
			// without the brace.
			if (has_curly_brace)
			{
				start_index = start_index + 1;
				end_index = end_index - 1;
			}
		}

	}

}
