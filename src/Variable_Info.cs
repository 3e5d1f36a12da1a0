/*
 * Describes a variable's type (name, generic arguments, array suffix) through flags for strings,
 * boxed system types, dates, enums, arrays and the list and map families, then rewrites each use
 * of that variable in statement text. The constructor sets the flags and walks a user class's base
 * classes and interfaces, so a class deriving from a list type is flagged as a list. It also
 * builds nested instances for an array's element type and a generic collection's element type.
 * Convert_Usage starts at the variable's own type and steps into an element for each index or get
 * call that follows. At each level it runs Type_Info's assignment conversion and then the usage
 * converter chosen by the flags, passing start and end by reference so the caller gets the
 * variable's span after the text moves.
 */
using System.Collections.Generic;

class Variable_Info : Variable_Info_Base
{
	private readonly Type_Info _type_info;
	private readonly bool _is_generic;
	private readonly bool _is_other_class;
	private readonly bool _is_string;
	private readonly bool _is_special_system_type;
	private readonly bool _is_Date;
	private readonly bool _is_Calendar;
	private readonly bool _is_LocalDateTime;
	private bool _is_List;
	private bool _is_Collection;
	private bool _is_Map;
	private bool _is_ConcurrentHashMap;
	private bool _is_HashMap;
	private bool _is_SortedMap;
	private bool _is_AbstractList;
	/// <summary>
	/// Same name and generics without the array suffix, built only for arrays, so all dimensions
	/// are stripped at once: int[][] gives int.
	/// </summary>
	private Variable_Info _element_type;
	/// <summary>
	/// Element type taken from the generic arguments of an indexable collection; null otherwise.
	/// </summary>
	private Variable_Info _value_type;
	public Variable_Info(string name, string generic_text, string array_text, Statement_Converter converter)
	{
		// An empty name returns before any field is set, leaving every flag false and _type_info
		// null.
		if (name.Length == 0)
			return;
		_type_name = name;
		_generic_text = generic_text;
		_converter = converter;

		_is_generic = generic_text.Length > 0;
		if (_is_generic)
			_generic_count = Generic_Helper.Argument_Count(_generic_text);

		if (array_text.Length > 0)
		{
			_is_array = true;
			// The rank counts '[' characters: "[][]" gives 2.
			_array_rank = String_Utilities.Count_Of(array_text, '[');
			_array_text = array_text;
		}

		Class_Info class_info;
		bool is_class;
		Get_Class_Info(out class_info, out is_class);
		Type_Reference base_type;
		if (is_class)
			base_type = class_info.Base_Type;
		else
			base_type = null;
		if (is_class && class_info.Kind == Class_Kind.EnumType)
			_is_enum = true;

		System_Type_Enum system_type = System_Types.System_Type_Of(_type_name);
		if (system_type != System_Type_Enum.None)
			_is_special_system_type = Type_Helper.Is_Special_Type(_type_name);
		// A string is never flagged as another class; a special type, or any non-builtin name
		// missing from the class map, is.
		if (system_type == System_Type_Enum.String)
			_is_string = true;
		else if (Type_Helper.Is_Special_Type(_type_name))
			_is_other_class = true;
		else if (!System_Types.Is_Builtin(system_type) && !Conversion_State.Class_Map.Contains(_type_name))
			_is_other_class = true;

		// Date, LocalDateTime, Calendar and all system types skip collection detection.
		if (_type_name == "java.util.Date" || _type_name == "Date")
			_is_Date = true;
		else if (_type_name == "java.time.LocalDateTime" || _type_name == "LocalDateTime")
			_is_LocalDateTime = true;
		else if (_type_name == "java.util.Calendar" || _type_name == "Calendar")
			_is_Calendar = true;
		else if (system_type == System_Type_Enum.None)
		{
			Set_Collection_Flags(_type_name, _generic_count);
			// Base classes and interfaces are walked only for names that do not start with
			// "java.".
			if (!Ordinal_String.Starts_With(_type_name, "java."))
				Check_Base_Types(base_type, _type_name, _generic_count, is_class);
		}

		_type_info = new Type_Info(_type_name, _generic_text, _array_text);
		// An array instance gets an element type, while a non-array, non-system type may get a
		// generic element type instead.
		if (_array_text.Length > 0)
			_element_type = new Variable_Info(_type_name, generic_text, "", _converter);
		else if (system_type == System_Type_Enum.None)
			Set_Value_Type();
		// A list counts as a collection even when Set_Value_Type did not mark it indexable.
		_is_collection = _is_indexable || _is_List;
	}
	/// <summary>
	/// True for arrays, strings, lists and indexable collections.
	/// </summary>
	public bool Has_Special_Handling
	{
		get { return _is_array || _is_string || _is_collection; }
	}
	/// <summary>
	/// Walks up the base chain, setting flags from each base type's name and the interfaces
	/// collected for it, then from the interfaces declared on the starting type. Flags are only
	/// ever set, never cleared, so the result is the union over all ancestors.
	/// </summary>
	private void Check_Base_Types(Type_Reference base_type, string type_name, int generic_count, bool is_class)
	{
		if (base_type != null)
		{
			Set_Collection_Flags(base_type.Name, base_type.Generic_Count);
			Class_Info base_class;
			// Only a base found in the class map is followed further; a "java." base ends the walk
			// once its own name has been checked.
			if (!Ordinal_String.Starts_With(base_type.Name, "java.") && Conversion_State.Class_Map.Try_Get_Class(base_type.Name, base_type.Generic_Count, out base_class))
			{
				HashSet<Type_Reference> base_interfaces = new HashSet<Type_Reference>();
				Conversion_State.Class_Map.Add_Interfaces(base_class.Name, base_class.Generic_Count, base_interfaces);
				foreach (Type_Reference interface_type in base_interfaces)
					Set_Collection_Flags(interface_type.Name, interface_type.Generic_Count);
				if (App.Cancel_Requested)
					return;
				// The recursive call passes is_class as true, so each ancestor's declared
				// interfaces are checked too.
				Check_Base_Types(base_class.Base_Type, base_class.Name, base_class.Generic_Count, true);
			}
		}
		if (is_class)
		{
			HashSet<Type_Reference> own_interfaces = new HashSet<Type_Reference>();
			Conversion_State.Class_Map.Add_Declared_Interfaces(type_name, generic_count, own_interfaces);
			foreach (Type_Reference interface_type in own_interfaces)
				Set_Collection_Flags(interface_type.Name, interface_type.Generic_Count);
		}
	}
	/// <summary>
	/// Sets at most one flag per call, for the first matching name; bare and java.util-qualified
	/// names match alike, Vector counts as a list and Hashtable as a HashMap.
	/// </summary>
	private void Set_Collection_Flags(string type_name, int generic_count)
	{
		if (type_name == "java.util.ArrayList" || type_name == "ArrayList" || type_name == "java.util.Vector" || type_name == "Vector")
		{
			_is_List = true;
			return;
		}
		if (type_name == "java.util.List" || type_name == "List")
		{
			_is_List = true;
			return;
		}
		if (type_name == "java.util.HashMap" || type_name == "HashMap" || type_name == "java.util.Hashtable" || type_name == "Hashtable")
		{
			_is_HashMap = true;
			return;
		}
		if (type_name == "java.util.Map" || type_name == "Map")
		{
			_is_Map = true;
			return;
		}
		if (type_name == "java.util.Collection" || type_name == "Collection")
		{
			_is_Collection = true;
			return;
		}
		if (type_name == "java.util.concurrent.ConcurrentHashMap" || type_name == "ConcurrentHashMap")
		{
			_is_ConcurrentHashMap = true;
			return;
		}
		if (type_name == "java.util.TreeMap" || type_name == "TreeMap" || type_name == "java.util.SortedMap" || type_name == "SortedMap")
		{
			_is_SortedMap = true;
			return;
		}
		if (type_name == "java.util.AbstractList" || type_name == "AbstractList")
			_is_AbstractList = true;
	}
	public bool Element_Is_Enum
	{
		get { return _value_type != null && _value_type._is_enum; }
	}
	/// <summary>
	/// Only generic types that Is_Indexable_Collection accepts get an element type, and the text is
	/// checked again through Element_Type_Text.
	/// </summary>
	private void Set_Value_Type()
	{
		if (_generic_text.Length > 0)
		{
			_is_indexable = Expression_Helper.Is_Indexable_Collection(_type_name);
			if (_is_indexable)
			{
				string element_text = Generic_Helper.Element_Type_Text(_generic_text);
				// An empty element text clears indexability, so the variable is treated as a plain
				// object.
				if (element_text.Length == 0)
				{
					_is_indexable = false;
					return;
				}
				_is_collection = true;
				string element_name, element_generic, element_array;
				Expression_Helper.Split_Type(element_text, out element_name, out element_generic, out element_array);
				// The element instance runs this same constructor, so nested generic arguments
				// give a chain of element instances, each with a fresh Statement_Converter.
				_value_type = new Variable_Info(element_name, element_generic, element_array, new Statement_Converter());
			}
		}
	}
	/// <summary>
	/// Checks the text right after end for one level of element access; if found, it extends
	/// accessed and end past it and returns the element's Variable_Info, while null means no
	/// further level.
	/// </summary>
	private Variable_Info Next_Accessed_Element(ref string text, ref string accessed, ref int end, out Access_Kind kind)
	{
		kind = Access_Kind.None;
		if (_is_array)
		{
			if (end < text.Length && String_Utilities.Next_Char(text, end) == '[')
			{
				int open = text.IndexOf('[', end);
				char after_open = String_Utilities.Next_Char(text, open + 1);
				// A bracket that is empty, starts with a comma or directly holds another '[' is
				// not an index, as in new int[] or a [][] suffix.
				if (after_open != ']' && after_open != ',' && after_open != '[')
				{
					int group_count;
					// Reads up to _array_rank adjacent index groups: for a rank-2 array,
					// grid[1][2] gives 2 groups.
					int close = Brackets.Close_Of_Index_Groups(text, open, _array_rank, out group_count);
					if (close > -1)
					{
						end = close + 1;
						// Only indexing every dimension reaches the element type; fewer groups
						// leave a sub-array, so its length member is renamed and the walk stops.
						if (group_count == _array_rank)
						{
							accessed = accessed + text.Substring(open, 1 + close - open);
							if (_element_type != null)
							{
								kind = Access_Kind.ArrayObjectType;
								return _element_type;
							}
							return null;
						}
						Member_Replacer.Replace_Member(ref text, end, "length", "Length");
						return null;
					}
				}
			}
		}
		else if (_is_indexable)
		{
			// An indexable collection whose element type was not built offers no further level.
			if (_value_type == null)
				return null;
			if (end < text.Length)
			{
				if (String_Utilities.Next_Char(text, end) == '[')
				{
					int open = text.IndexOf('[', end);
					int close = Brackets.Matching_Close(text, open);
					if (close > -1)
					{
						accessed = accessed + text.Substring(end, 1 + close - end);
						end = close + 1;
						kind = Access_Kind.Collection_Element;
						return _value_type;
					}
				}
				else if (String_Utilities.Is_Next(text, end, ".get(", true, true, true))
				{
					// The get call's argument list is added to accessed just as a bracket index
					// would be.
					int open = text.IndexOf('(', end);
					int close = Brackets.Matching_Close(text, open);
					if (close > -1)
					{
						accessed = accessed + text.Substring(end, 1 + close - end);
						end = close + 1;
						kind = Access_Kind.Collection_Element;
						return _value_type;
					}
				}
			}
		}
		return null;
	}
	public void Convert_Usage(ref string text, string identifier, ref int start, ref int end, string context)
	{
		string type_name = _type_name;
		string generic_text = _generic_text;
		string array_text = _array_text;
		Variable_Info current;
		// When Resolve_Actual_Type changes the type for this context, a fresh instance for the
		// resolved type is used instead of this one.
		if (Generic_Helper.Resolve_Actual_Type(context, _converter, identifier, ref type_name, ref generic_text, ref array_text, false))
			current = new Variable_Info(type_name, generic_text, array_text, new Statement_Converter());
		else
			current = this;

		bool parenthesized = Expression_Helper.Is_Parenthesized(text, start, end);
		// A parenthesized variable widens the span by one character on each side; the finally
		// block narrows it back on every exit, including early returns.
		if (parenthesized)
		{
			end = end + 1;
			start = start - 1;
		}
		try
		{
			string accessed = text.Substring(start, end - start);
			int inner_start, inner_end;
			// An identifier inside the access, such as in an index, is converted first through a
			// recursive call with an empty identifier, passing inner_end + 1 as its end.
			if (Nested_Access.Find_Inner_Identifier(text, start, end, out inner_start, out inner_end))
			{
				if (App.Cancel_Requested)
					return;
				int inner_end_after = inner_end + 1;
				Convert_Usage(ref text, "", ref inner_start, ref inner_end_after, context);
				// The inner rewrite can move the accessed text; if it is found elsewhere the span
				// is moved there and the method stops, and if it is gone the method stops with the
				// old span.
				int found = String_Utilities.Find_Word(text, accessed, start, true);
				if (found != start)
				{
					if (found > -1)
					{
						start = found;
						end = start + accessed.Length;
					}
					return;
				}
			}

			bool first = true;
			// The first pass handles the variable itself; each later pass steps into an element
			// after an index or get call and stops when none follows.
			while (first || current._is_indexable || current._is_array)
			{
				if (first)
					first = false;
				else
				{
					Access_Kind access_kind;
					current = current.Next_Accessed_Element(ref text, ref accessed, ref end, out access_kind);
					if (current == null)
						return;
				}
				// Each level converts nearby assignments against its own type, so in arr[i] =
				// value the value is matched to the element type on the second pass.
				current._type_info.Convert_Assignment(ref text, ref start, ref end);

				if (current._is_array)
				{
					// At the end of the text nothing follows, so continue goes to the next pass,
					// where no element is found and the method returns.
					if (end >= text.Length)
						continue;
					if (String_Utilities.Is_Next(text, end, ".length", false, false, true))
					{
						// arr.length becomes len(arr), and start and end are moved to cover arr
						// inside the call.
						text = String_Utilities.Replace_At(text, start, accessed.Length + ".length".Length, "len(" + accessed + ")");
						start = start + "len(".Length;
						end = start + accessed.Length;
						return;
					}
					if (Member_Replacer.Replace_Method(ref text, end, "clone", "copy", 0))
						return;
					// The remaining steps handle the length of a partly indexed multi-dimensional
					// array.
					if (current._array_rank <= 1 || !text.Contains(".length"))
						continue;
					char open_char = '[';
					char close_char = ']';
					Bracket_Kind bracket_kind = Bracket_Kind.Square;
					if (!text.Contains(close_char.ToString() + ".length") || String_Utilities.Next_Char(text, end) != open_char)
						continue;
					int open = text.IndexOf(open_char, end);
					int close = Brackets.Last_Close_Of_Groups(text, open);
					// Worked: for a rank-2 grid, grid[0].length has one group, fewer than 2, so it
					// becomes len(grid[0]) and the span is moved back onto grid.
					if (close <= -1 || close + 1 >= text.Length
						|| !String_Utilities.Is_Next(text, close + 1, ".length", false, false, true)
						|| Brackets.Count_Groups(text.Substring(open, 1 + close - open), bracket_kind) >= current._array_rank)
						continue;
					text = String_Utilities.Replace_At(text, start, 1 + close + ".length".Length - start, "len(" + text.Substring(start, 1 + close - start) + ")");
					start = Ordinal_String.Index_Of(text, accessed, start);
					end = start + accessed.Length;
					return;
				}

				if (current._is_other_class)
					Object_Method_Converter.Convert(ref text, accessed, ref start, ref end);

				if (current._is_string)
				{
					Usage_Converter.Convert_String_Usage(ref text, accessed, ref start, ref end);
					if (end < text.Length && String_Utilities.Is_Next(text, end, '[', true))
					{
						int bracket = end;
						// An index that begins with a quote is skipped; any other index is treated
						// as a char element, so an assignment next to s[i] is converted as a char.
						if (text[bracket + 1] != '"')
						{
							int bracket_close = Brackets.Matching_Close(text, bracket);
							if (bracket_close > -1)
							{
								int after_close = bracket_close + 1;
								int previous_start = start;
								new Type_Info("char", "", "").Convert_Assignment(ref text, ref start, ref after_close);
								// If the conversion replaced text before the variable, start has
								// moved and end is shifted by the same amount.
								if (previous_start != start)
									end = end + (start - previous_start);
							}
						}
					}
				}
				else if (current._is_special_system_type)
					Usage_Converter.Convert_Boxed_Usage(ref text, accessed, ref start, ref end);

				// The else-if chain means the list check wins, so at most one collection or date
				// converter runs for each level.
				if (current._is_List)
				{
					Usage_Converter.Convert_List_Usage(ref text, accessed, ref start, ref end);
					if (end < text.Length && String_Utilities.Is_Next(text, end, ".append(", false, true, true))
					{
						int open = text.IndexOf('(', end);
						int close = Brackets.Matching_Close(text, open);
						if (close > -1)
						{
							string arguments = Brackets.Inner_Text(text, open, close);
							// Only a single non-empty argument is converted against the element
							// type; for a char element, 65 becomes chr(65).
							if (arguments.Length > 0 && String_Utilities.Split(arguments, ',', false).Length == 1 && current._value_type != null)
							{
								string argument = arguments;
								if (argument.Length > 0 && current._value_type._type_info.Convert_Assigned_Value(ref argument, false))
									text = String_Utilities.Replace_At(text, open + 1, close - open - 1, argument);
							}
						}
					}
					else if (end < text.Length && String_Utilities.Is_Next(text, end, ".insert(", false, true, true))
					{
						int open = text.IndexOf('(', end);
						int close = Brackets.Matching_Close(text, open);
						if (close > -1)
						{
							string arguments = Brackets.Inner_Text(text, open, close);
							if (arguments.Length > 0)
							{
								string[] parts = String_Utilities.Split(arguments, ',', false);
								// With exactly two arguments, only the second one, the value, is
								// converted; the first is kept and the two are rejoined with ", ".
								if (parts.Length == 2 && current._value_type != null)
								{
									string value = parts[1].Trim();
									if (value.Length > 0 && current._value_type._type_info.Convert_Assigned_Value(ref value, false))
										text = String_Utilities.Replace_At(text, open + 1, close - open - 1, parts[0].Trim() + ", " + value);
								}
							}
						}
					}
				}
				else if (current._is_HashMap || current._is_Map || current._is_SortedMap || current._is_ConcurrentHashMap)
					Usage_Converter.Convert_Map_Usage(ref text, accessed, ref start, ref end);
				else if (current._is_Collection)
					Usage_Converter.Convert_Collection_Usage(ref text, accessed, ref start, ref end);
				else if (current._is_AbstractList)
					Usage_Converter.Convert_AbstractList_Usage(ref text, accessed, start, end);
				else if (current._is_Date)
					Usage_Converter.Convert_Date_Usage(ref text, accessed, ref start, ref end);
				else if (current._is_Calendar)
					Usage_Converter.Convert_Calendar_Usage(ref text, accessed, ref start, ref end);
				else if (current._is_LocalDateTime)
					Usage_Converter.Convert_LocalDateTime_Usage(ref text, accessed, ref start, ref end);
			}
		}
		finally
		{
			// Undoes the widening made for a parenthesized variable, so the caller gets back the
			// span without the parentheses.
			if (parenthesized)
			{
				start = start + 1;
				end = end - 1;
			}
		}
	}
}
