/*
 * Describes one method or constructor and rewrites calls to it inside a code string. Entry points
 * find candidate occurrences, then Identifier_Extraction checks the name, prefix, call signature,
 * parameters and argument-name limits, so overloads are told apart. Convert_Match then makes the
 * edits. It qualifies static calls, strips explicit type arguments, converts the return expression
 * with substituted generics, converts each argument with its parameter's converter, renames the
 * method and adds an instance qualifier. Edits work on ref code and ref positions, and the class
 * key and name must be set before the matching calls can succeed.
 */
using System.Collections.Generic;

internal sealed class Method_Info : Member_Info_Base
{
	public readonly bool _Java_class_has_this_method;
	public readonly bool _Java_class_has_overload_method;
	public readonly bool _Is_Interface;
	public readonly string _source_class_name;

	public Type_Conversion Type_Info { get; private set; }
	public Type_Modifier Modifier { get; private set; }
	public string New_Name { get; private set; }

	public Method_Info(string declaration, string file_path, string code_before_name, bool has_implementation, bool is_interface, string type_name, string type_owner, bool static_method, bool abstract_method, bool auto_implements_equals, int pos_data, int pos_return_type, List<Parameter_Info> parameters, bool capitalize, string return_type, Type_Modifier type_modifier, string new_name, bool java_class_has_this_method, bool java_class_has_overload_method, bool is_implementation_initially_hidden) : base(declaration, auto_implements_equals, has_implementation, false, file_path, code_before_name, static_method, abstract_method, false, pos_data, pos_return_type, parameters, capitalize, is_implementation_initially_hidden)
	{
		_Java_class_has_this_method = java_class_has_this_method;
		_Java_class_has_overload_method = java_class_has_overload_method;
		// Captured once at construction; later reassignment of App.All_String does not affect this
		// method.
		_source_class_name = App.All_String.Trim();
		_Is_Interface = is_interface;
		Modifier = type_modifier;
		New_Name = new_name;

		// Without a return type, Type_Info stays null; _Has_Type_Info and the null check in
		// Convert_Match depend on that.
		if (_Has_Return_Type)
		{
			Type_Info = new Type_Conversion(return_type, type_name, type_owner, new Type_Params_Info(return_type, type_name));
		}
	}

	/// <summary>
	/// Hides the base Copy so callers get a Method_Info; the cast throws on any other runtime type.
	/// </summary>
	public new Method_Info Copy => (Method_Info)base.Copy;

	public override bool _Has_Type_Info => Type_Info != null;

	/// <summary>
	/// Copies the key from the current class context. Convert_Method_Reference and
	/// Convert_Named_Call do nothing while _Class_Key is empty.
	/// </summary>
	public void Set_Class_Key()
	{
		_Class_Key = Class_Level_Statics._Current.Get_Key();
	}

	public void Set_Class_Name()
	{
		_Class_Name = Class_Level_Statics._Current._Name;
	}

	/// <summary>
	/// Matches the occurrence at pos at global scope, and never for constructors. It returns
	/// Convert_Match's result, which is false when no argument list can be found after the name.
	/// </summary>
	public bool Convert_Method_Reference(ref string code, string context, ref int pos, bool in_static_method, Range_And_Def_Container._Self_Obj_Ref_Info var_info)
	{
		string prefix;
		int expression_start, match_end;
		string type_args;
		if (!_Is_Constructor && _Class_Key.Length > 0 && Identifier_Extraction.Extract_Method_Name(code, Name, pos, _Call_Signature, out prefix, out expression_start, out match_end, out type_args) && Identifier_Extraction.Is_Method_Reference(code, Name, pos, Scope.Global, _Static, _Class_Name, _Package_Name, _Outer_Class_Name, prefix, context, _Call_Signature, in_static_method, Code_Origin.UserCode, _Parameters, _Method_Call_Min_Arg_Names, _Method_Call_Max_Arg_Names, false, false) && Convert_Match(ref code, Name, ref prefix, type_args, false, 0, ref expression_start, ref pos, ref match_end, var_info))
		{
			return true;
		}
		return false;
	}

	public void Convert_All_Method_Refs(ref string code, string context, bool in_static_method, Range_And_Def_Container._Self_Obj_Ref_Info var_info)
	{
		if (Text_Processing.Find_Identifier(code, Name, 0, false, true) > -1)
		{
			Convert_Matches(ref code, Scope.ClassLevel, context, in_static_method, false, 0, var_info);
		}
	}

	/// <summary>
	/// Constructors are skipped, and any local name equal to the method name shadows it. Static
	/// methods get one class-level pass. Instance methods get a global pass when visible globally,
	/// plus a class-level pass that adds outer prefixes.
	/// </summary>
	public void Convert_All_Method_Refs_In_Scope(ref string code, string global_context, string class_context, int nesting_depth, bool in_static_method, Range_And_Def_Container._Self_Obj_Ref_Info var_info)
	{
		if (_Is_Constructor)
		{
			return;
		}
		if (Method_Level_Statics._Current.Has_Local_Name(Name))
		{
			return;
		}
		if (_Static)
		{
			if (Text_Processing.Find_Identifier(code, Name, 0, false, true) > -1)
			{
				Convert_Matches(ref code, Scope.ClassLevel, class_context, in_static_method, false, nesting_depth, var_info);
			}
		}
		else
		{
			if (_Visible_Globally && Text_Processing.Find_Identifier(code, Name, 0, false, true) > -1)
			{
				Convert_Matches(ref code, Scope.Global, global_context, in_static_method, false, 0, var_info);
			}
			if (Text_Processing.Find_Unqualified_Identifier(code, Name, 0, true) > -1)
			{
				Convert_Matches(ref code, Scope.ClassLevel, class_context, in_static_method, true, nesting_depth, var_info);
			}
		}
	}

	/// <summary>
	/// Matches a call made through the instance reference keyword at pos. That keyword is passed to
	/// Convert_Match as the name, so the name checks and renaming apply to it.
	/// </summary>
	public bool Convert_Self_Call(ref string code, int pos, string context, bool in_static_method, Range_And_Def_Container._Self_Obj_Ref_Info var_info)
	{
		string prefix;
		int expression_start, match_end;
		string type_args;
		if (Identifier_Extraction.Extract_Method_Name(code, Python_Keywords._Instance_Ref, pos, _Call_Signature, out prefix, out expression_start, out match_end, out type_args) && Identifier_Extraction.Is_Method_Reference(code, Python_Keywords._Instance_Ref, pos, Scope.ClassLevel, _Static, _Class_Name, _Package_Name, _Outer_Class_Name, prefix, context, _Call_Signature, in_static_method, Code_Origin.UserCode, _Parameters, _Method_Call_Min_Arg_Names, _Method_Call_Max_Arg_Names, false, false) && Convert_Match(ref code, Python_Keywords._Instance_Ref, ref prefix, type_args, false, 0, ref expression_start, ref pos, ref match_end, var_info))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Applies only when class_name equals this method's class. The call is recognised by the
	/// constructor-name keyword rather than by Name.
	/// </summary>
	public bool Convert_Constructor_Call(ref string code, string context, string class_name, bool in_static_method, int pos, Range_And_Def_Container._Self_Obj_Ref_Info var_info)
	{
		string prefix;
		int expression_start, match_end;
		string type_args;
		if (_Class_Name == class_name && Identifier_Extraction.Extract_Method_Name(code, Python_Keywords._Constructor_Name, pos, _Call_Signature, out prefix, out expression_start, out match_end, out type_args) && Identifier_Extraction.Is_Method_Reference(code, Python_Keywords._Constructor_Name, pos, Scope.ClassLevel, _Static, _Class_Name, _Package_Name, _Outer_Class_Name, prefix, context, _Call_Signature, in_static_method, Code_Origin.UserCode, _Parameters, _Method_Call_Min_Arg_Names, _Method_Call_Max_Arg_Names, false, false) && Convert_Match(ref code, Python_Keywords._Constructor_Name, ref prefix, type_args, false, 0, ref expression_start, ref pos, ref match_end, var_info))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// For constructors only, this takes the first occurrence of name at or after start and runs
	/// the full match on it.
	/// </summary>
	public bool Convert_Named_Call(ref string code, string context, string name, int start, bool in_static_method, Range_And_Def_Container._Self_Obj_Ref_Info var_info)
	{
		if (_Is_Constructor && _Class_Key.Length > 0)
		{
			int pos = Text_Processing.Find_Identifier(code, name, start, false, true);
			string prefix;
			int expression_start, match_end;
			string type_args;
			if (Identifier_Extraction.Extract_Method_Name(code, name, pos, _Call_Signature, out prefix, out expression_start, out match_end, out type_args) && Identifier_Extraction.Is_Method_Reference(code, name, pos, Scope.ClassLevel, _Static, _Class_Name, _Package_Name, _Outer_Class_Name, prefix, context, _Call_Signature, in_static_method, Code_Origin.UserCode, _Parameters, _Method_Call_Min_Arg_Names, _Method_Call_Max_Arg_Names, false, false) && Convert_Match(ref code, name, ref prefix, type_args, false, 0, ref expression_start, ref pos, ref match_end, var_info))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Uses the same rescan-from-pos + 1 scheme as the field version, with no separate local-scope
	/// branch.
	/// </summary>
	private void Convert_Matches(ref string code, Scope scope, string context, bool in_static_method, bool add_outer_prefix, int nesting_depth, Range_And_Def_Container._Self_Obj_Ref_Info var_info)
	{
		int pos = -1;
		while ((pos = Text_Processing.Find_Identifier(code, Name, pos + 1, false, true)) > -1)
		{
			if (App._Cancelled_Conversion0)
			{
				return;
			}
			string prefix;
			int expression_start, match_end;
			string type_args;
			if (Identifier_Extraction.Extract_Method_Name(code, Name, pos, _Call_Signature, out prefix, out expression_start, out match_end, out type_args) && Identifier_Extraction.Is_Method_Reference(code, Name, pos, scope, _Static, _Class_Name, _Package_Name, _Outer_Class_Name, prefix, context, _Call_Signature, in_static_method, Code_Origin.UserCode, _Parameters, _Method_Call_Min_Arg_Names, _Method_Call_Max_Arg_Names, false, false))
			{
				Convert_Match(ref code, Name, ref prefix, type_args, add_outer_prefix, nesting_depth, ref expression_start, ref pos, ref match_end, var_info);
				if (prefix.Length == 0 && scope == Scope.ClassLevel && pos < code.Length && Text_Processing.Is_At_Name(code, pos, Name, false, true, true))
				{
					Method_Level_Statics._Current.Add_Self_Prefix(ref code, pos, context, in_static_method, var_info);
				}
			}
		}
	}

	/// <summary>
	/// Returns false only when no argument list is found after the name; any prefix or type edits
	/// made before that point stay in code.
	/// </summary>
	private bool Convert_Match(ref string code, string name, ref string prefix, string type_args, bool add_outer_prefix, int nesting_depth, ref int expression_start, ref int name_pos, ref int match_end, Range_And_Def_Container._Self_Obj_Ref_Info var_info)
	{
		if (prefix.Length == 0 && var_info != null && var_info._Outer_Class_Prefix_Needed && _Static && _Class_Name.Length > 0)
		{
			prefix = _Class_Name;
			string text = _Class_Name + ".";
			code = code.Insert(name_pos, text);
			name_pos += text.Length;
			match_end += text.Length;
		}
		// Explicit type arguments right after the name are removed first. For example, with a
		// 3-character name at 10 and type_args "<T>", 3 characters are removed at 13 and match_end
		// drops by 3.
		if (type_args.Length > 0)
		{
			code = code.Remove(name_pos + name.Length, type_args.Length);
			match_end -= type_args.Length;
		}
		if (_Static && prefix.Length > 0)
		{
			Outer_Class_Access.Adjust_Static_Prefix(ref code, _Class_Name, ref prefix, ref expression_start, ref name_pos, ref match_end);
		}
		if (Type_Info != null)
		{
			// A generic method called without explicit type arguments gets them inferred from the
			// call text and the parameter list, so the return type can still be substituted.
			if (_Has_Return_Type && type_args.Length == 0 && _Type_Param_Count > 0)
			{
				type_args = Generics.Infer_Type_Args(code, name_pos, match_end, _Parameters);
			}
			string type_text = Type_Info._Type_Text;
			string type_name = Type_Info._Name;
			string type_owner = Type_Info._Owner;
			Type_Conversion conversion;
			if (Generics.Substitute_Type_Args(type_args, Type_Info._Type_Params, prefix, ref type_text, ref type_name, ref type_owner, false))
			{
				conversion = new Type_Conversion(type_text, type_name, type_owner, new Type_Params_Info());
			}
			else
			{
				conversion = Type_Info;
			}
			int old_start = expression_start;
			Type_Conversion.Convert_Expression(conversion, ref code, ref expression_start, ref match_end);
			name_pos += expression_start - old_start;
		}
		if (name_pos < code.Length && Text_Processing.Is_At_Name(code, name_pos, name, false, true, true))
		{
			if (add_outer_prefix && prefix != Outer_Class_Access._Outer_Ref)
			{
				string outer_prefix = Text_Processing.Repeat(nesting_depth, Outer_Class_Access._Outer_Ref + ".");
				code = code.Insert(name_pos, outer_prefix);
				name_pos += outer_prefix.Length;
				match_end += outer_prefix.Length;
				prefix = outer_prefix.TrimEnd('.');
			}
		}
		// Each argument is converted with its parameter's converter. The text between the
		// parentheses is replaced only when at least one converter reports a change, and the
		// arguments are then rejoined with ", ".
		if (_Parameters != null && name_pos < code.Length && Text_Processing.Is_At_Name(code, name_pos, name, false, true, true))
		{
			int args_open = Type_Parsing.Find_Arguments_Start(code, name_pos, name, out _);
			if (args_open == -1)
			{
				return false;
			}
			string args = Paren_Matching.Get_Arguments(code, args_open);
			if (args.Length > 0)
			{
				string[] arg_list = Text_Processing.Split_Outside_Brackets(args, ',', false);
				string new_args = "";
				bool changed = false;
				for (int i = 0; i < arg_list.Length; i++)
				{
					if (i > 0)
					{
						new_args += ", ";
					}
					string arg = arg_list[i].Trim();
					// Arguments from _Varargs_Index onward all use the varargs parameter's
					// converter. For example, with index 1 and arguments "a, b, c", a uses
					// parameter 0 and both b and c use parameter 1. A final array creation with an
					// initializer at that index is left as is.
					if (_Call_Signature._Has_Varargs)
					{
						bool passes_array = false;
						if (i == _Varargs_Index && i == arg_list.Length - 1 && Array_Creation.Parse(arg, out _, out _, out string initializer, false, false) && initializer.Length > 0)
						{
							passes_array = true;
						}
						if (i >= _Varargs_Index)
						{
							if (!passes_array)
							{
								Argument_Converter varargs_converter = new Argument_Converter(_Parameters[_Varargs_Index]._Type_Text, _Parameters[_Varargs_Index]._Type_Name, "");
								if (varargs_converter.Convert_Argument(ref arg, false))
								{
									changed = true;
								}
							}
							new_args += arg;
							continue;
						}
					}
					// _Parameters[i] needs an entry for every argument before the varargs index.
					// Type arguments are substituted into the parameter type when possible;
					// otherwise the parameter's own converter is used.
					string param_type_text = _Parameters[i]._Type_Text;
					string param_type_name = _Parameters[i]._Type_Name;
					string param_owner = _Parameters[i]._Owner;
					Argument_Converter converter;
					if (Generics.Substitute_Type_Args(type_args, _Parameters[i]._Type_Params, prefix, ref param_type_text, ref param_type_name, ref param_owner, false))
					{
						converter = new Argument_Converter(param_type_text, param_type_name, param_owner);
					}
					else
					{
						converter = _Parameters[i]._Converter;
					}
					if (converter != null && converter.Convert_Argument(ref arg, false))
					{
						changed = true;
					}
					new_args += arg;
				}
				if (changed)
				{
					int args_close = Paren_Matching.Close_Paren_Pos(code, args_open);
					if (args_close > -1)
					{
						code = String_Functions.Replace_Segment(code, args_open + 1, args_close - args_open - 1, new_args);
					}
				}
			}
		}
		// Constructors are never renamed or qualified. A non-static method with no prefix gets the
		// instance qualifier, whether or not New_Name is set.
		if (!_Is_Constructor && name_pos < code.Length && Text_Processing.Is_At_Name(code, name_pos, name, false, true, true))
		{
			string qualifier = "";
			if (New_Name.Length > 0)
			{
				if (prefix.Length == 0 && !_Static)
				{
					qualifier = Python_Keywords._Instance_Ref;
				}
				code = String_Functions.Replace_Segment(code, name_pos, name.Length, New_Name);
			}
			else if (prefix.Length == 0 && !_Static)
			{
				qualifier = Python_Keywords._Instance_Ref;
			}
			if (qualifier.Length > 0)
			{
				code = code.Insert(name_pos, qualifier + ".");
				name_pos += (qualifier + ".").Length;
			}
		}
		// The type-argument text is searched for again from expression_start and removed only when
		// it lies before match_end.
		if (type_args.Length > 0)
		{
			int type_args_pos = String_Functions.Find_From(code, type_args, expression_start);
			if (type_args_pos > -1 && type_args_pos < match_end)
			{
				code = code.Remove(type_args_pos, type_args.Length);
				match_end -= type_args.Length;
			}
		}
		return true;
	}

	/// <summary>
	/// Gives this method its own list of copied parameters, each with its conversion reset; a null
	/// or empty list is left as it is.
	/// </summary>
	public void Copy_Parameters()
	{
		if (_Parameters == null || _Parameters.Count == 0)
		{
			return;
		}
		List<Parameter_Info> copies = new List<Parameter_Info>();
		for (int i = 0; i < _Parameters.Count; i++)
		{
			Parameter_Info copy = _Parameters[i].Copy;
			copies.Add(copy);
			copy.Reset_Conversion();
		}
		_Parameters = copies;
	}

	/// <summary>
	/// Same bound lookup as for fields. Type_Info is dereferenced without a check, so this must
	/// only be called on methods that have a return type.
	/// </summary>
	public void Resolve_Type_Param()
	{
		if (Type_Info._Type_Params._Type_Param_Index > -1)
		{
			string bound = Class_Level_Statics._Current.Get_Type_Param_Bound(Type_Info._Type_Params._Type_Param_Index);
			if (bound.Length > 0)
			{
				string type_text, type_name, type_owner;
				Type_Parsing.Split_Type_Info(bound, out type_text, out type_name, out type_owner);
				Type_Info = new Type_Conversion(type_text, type_name, type_owner, new Type_Params_Info());
			}
		}
	}
}
