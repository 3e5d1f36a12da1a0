/// <summary>
/// Describes one field and rewrites references to it inside a code string. Each public entry point
/// first runs a quick identifier search, then Convert_Matches walks the occurrences, asks
/// Identifier_Extraction whether each one really refers to this field in the given scope, and
/// passes confirmed ones to Convert_Match. Convert_Match can insert a class or outer-reference
/// prefix, apply the field's type conversion with generic arguments substituted, swap in New_Name
/// and add an instance qualifier. Every edit goes through ref code and ref positions, so indices
/// are shifted along with each insertion. Resolve_Type_Param can replace Type_Info with a bound
/// taken from the current class.
/// </summary>
internal sealed class Field_Info : Field_Info_Base
{
	public readonly bool _Is_Interface;

	public Type_Conversion Type_Info { get; private set; }
	public Type_Modifier Modifier { get; private set; }
	public string New_Name { get; private set; }

	public Field_Info(string declaration, bool static_field, string file_path, string code_before_name, bool final_field, bool is_interface, Type_Modifier type_modifier, string new_name, int pos_data, bool visible_globally, bool capitalize, string type_name, string type_owner, string type_text) : base(declaration, static_field, visible_globally, capitalize, final_field, false, file_path, code_before_name, pos_data)
	{
		_Is_Interface = is_interface;
		Modifier = type_modifier;
		New_Name = new_name;
		// Type_Info is built once from the declared type; Convert_Match and Resolve_Type_Param
		// later read its type-parameter details.
		Type_Info = new Type_Conversion(type_text, type_name, type_owner, new Type_Params_Info(type_text, type_name));
	}

	/// <summary>
	/// Hides the base Copy so callers get a Field_Info; the cast throws if base.Copy returns any
	/// other runtime type.
	/// </summary>
	public new Field_Info Copy => (Field_Info)base.Copy;

	/// <summary>
	/// Handles only the occurrence at pos, checked at global scope. It returns false and leaves
	/// code untouched when the field has no class key or the occurrence is not this field;
	/// otherwise Convert_Match moves pos to the name's new position.
	/// </summary>
	public bool Convert_Field_Reference(ref string code, string context, ref int pos, bool in_static_method, Range_And_Def_Container._Self_Obj_Ref_Info var_info)
	{
		string prefix;
		int expression_start, match_end;
		// Extract_Name must run first because its prefix output is an input to Is_Field_Reference.
		if (_Class_Key.Length > 0 && Identifier_Extraction.Extract_Name(code, Name, pos, out prefix, out expression_start, out match_end) && Identifier_Extraction.Is_Field_Reference(code, Name, pos, Scope.Global, _Static, _Class_Name, _Package_Name, _Outer_Class_Name, prefix, context, in_static_method, Code_Origin.UserCode, false))
		{
			Convert_Match(ref code, ref prefix, false, 0, ref expression_start, ref pos, ref match_end, var_info, in_static_method);
			return true;
		}
		return false;
	}

	/// <summary>
	/// When the name does not appear anywhere in code, the scan loop is skipped.
	/// </summary>
	public void Convert_All_Field_Refs(ref string code, string context, bool in_static_method, Range_And_Def_Container._Self_Obj_Ref_Info var_info)
	{
		if (Text_Processing.Find_Identifier(code, Name, 0, false, true) > -1)
		{
			Convert_Matches(ref code, Scope.ClassLevel, context, in_static_method, false, 0, var_info);
		}
	}

	/// <summary>
	/// A local variable or parameter with the same name shadows the field, so nothing is rewritten.
	/// Static fields get one class-level pass. Instance fields get a global pass when they are
	/// visible globally, plus a class-level pass that adds outer prefixes for nesting_depth.
	/// </summary>
	public void Convert_All_Field_Refs_In_Scope(ref string code, string global_context, string class_context, int nesting_depth, bool in_static_method, Range_And_Def_Container._Self_Obj_Ref_Info var_info)
	{
		if (Method_Level_Statics._Current.Is_Local_Variable(Name))
		{
			return;
		}
		if (Method_Level_Statics._Current.Is_Parameter(Name))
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
			// Names equal to the instance reference or the constructor name are excluded, so those
			// keywords are never prefixed as if they were fields.
			if (Name != Python_Keywords._Instance_Ref && Name != Python_Keywords._Constructor_Name && Text_Processing.Find_Unqualified_Identifier(code, Name, 0, true) > -1)
			{
				Convert_Matches(ref code, Scope.ClassLevel, class_context, in_static_method, true, nesting_depth, var_info);
			}
		}
	}

	/// <summary>
	/// Treats the name as a local, so only occurrences without a qualifier are considered.
	/// </summary>
	public void Convert_Local_Refs(ref string code, string context, bool in_static_method, Range_And_Def_Container._Self_Obj_Ref_Info var_info)
	{
		if (Text_Processing.Find_Unqualified_Identifier(code, Name, 0, true) > -1)
		{
			Convert_Matches(ref code, Scope.Local, context, in_static_method, false, 0, var_info);
		}
	}

	/// <summary>
	/// Each search starts at pos + 1, and Convert_Match leaves pos on the name's shifted position,
	/// so the next search begins after any inserted prefix and no match is handled twice. A set
	/// App._Cancelled_Conversion0 stops the loop and keeps the edits already made.
	/// </summary>
	private void Convert_Matches(ref string code, Scope scope, string context, bool in_static_method, bool add_outer_prefix, int nesting_depth, Range_And_Def_Container._Self_Obj_Ref_Info var_info)
	{
		int pos = -1;
		// Local matches have no prefix, so the expression is just the name itself.
		if (scope == Scope.Local)
		{
			while ((pos = Text_Processing.Find_Unqualified_Identifier(code, Name, pos + 1, true)) > -1)
			{
				if (App._Cancelled_Conversion0)
				{
					return;
				}
				int expression_start = pos;
				int match_end = pos + Name.Length;
				string no_prefix = "";
				if (Identifier_Extraction.Is_Local_Reference(code, Name, pos, in_static_method, false))
				{
					Convert_Match(ref code, ref no_prefix, add_outer_prefix, nesting_depth, ref expression_start, ref pos, ref match_end, var_info, in_static_method);
				}
			}
			return;
		}
		while ((pos = Text_Processing.Find_Identifier(code, Name, pos + 1, false, true)) > -1)
		{
			if (App._Cancelled_Conversion0)
			{
				return;
			}
			string prefix;
			int start, end;
			if (Identifier_Extraction.Extract_Name(code, Name, pos, out prefix, out start, out end) && Identifier_Extraction.Is_Field_Reference(code, Name, pos, scope, _Static, _Class_Name, _Package_Name, _Outer_Class_Name, prefix, context, in_static_method, Code_Origin.UserCode, false))
			{
				Convert_Match(ref code, ref prefix, add_outer_prefix, nesting_depth, ref start, ref pos, ref end, var_info, in_static_method);
				// If the name is still at pos with no prefix after conversion,
				// Method_Level_Statics adds the self prefix; this and super are skipped.
				if (prefix.Length == 0 && scope == Scope.ClassLevel && Name != "this" && Name != "super" && pos < code.Length && Text_Processing.Is_At_Name(code, pos, Name, false, true, true))
				{
					Method_Level_Statics._Current.Add_Self_Prefix(ref code, pos, context, in_static_method, var_info);
				}
			}
		}
	}

	private void Convert_Match(ref string code, ref string prefix, bool add_outer_prefix, int nesting_depth, ref int expression_start, ref int name_pos, ref int match_end, Range_And_Def_Container._Self_Obj_Ref_Info var_info, bool in_static_method)
	{
		string type_text, type_name, type_owner;
		Type_Conversion conversion;
		int old_start;
		// In a context that needs an outer class prefix, a bare static field becomes qualified.
		// For example, with _Class_Name "Cfg" and the name at 10, "Cfg." is inserted at 10,
		// name_pos becomes 14 and match_end grows by 4.
		if (prefix.Length == 0 && var_info != null && var_info._Outer_Class_Prefix_Needed && _Static && _Class_Name.Length > 0)
		{
			prefix = _Class_Name;
			string text = _Class_Name + ".";
			code = code.Insert(name_pos, text);
			name_pos += text.Length;
			match_end += text.Length;
		}
		type_text = Type_Info._Type_Text;
		type_name = Type_Info._Name;
		type_owner = Type_Info._Owner;
		// Fields pass no explicit type arguments, only the prefix. When a substitution happens, a
		// fresh conversion without type parameters is used; otherwise the stored Type_Info is
		// used.
		if (Generics.Substitute_Type_Args("", Type_Info._Type_Params, prefix, ref type_text, ref type_name, ref type_owner, false))
		{
			conversion = new Type_Conversion(type_text, type_name, type_owner, new Type_Params_Info());
		}
		else
		{
			conversion = Type_Info;
		}
		old_start = expression_start;
		Type_Conversion.Convert_Expression(conversion, ref code, ref expression_start, ref match_end);
		// Convert_Expression may rewrite text in front of the name and move expression_start.
		// name_pos moves by the same amount so it still points at the name: a start moving from 5
		// to 9 shifts name_pos from 12 to 16.
		name_pos += expression_start - old_start;
		if (_Static && prefix.Length > 0 && name_pos < code.Length && Text_Processing.Is_At_Name(code, name_pos, Name, false, true, true))
		{
			Outer_Class_Access.Adjust_Static_Prefix(ref code, _Class_Name, ref prefix, ref expression_start, ref name_pos, ref match_end);
		}
		// Each later step checks Is_At_Name again, because earlier rewrites may leave other text
		// at name_pos; in that case the step is skipped.
		if (name_pos < code.Length && Text_Processing.Is_At_Name(code, name_pos, Name, false, true, true))
		{
			if (add_outer_prefix && Name != Outer_Class_Access._Outer_Ref && prefix != Outer_Class_Access._Outer_Ref)
			{
				// The prefix is built from nesting_depth and the outer reference plus a dot.
				// Afterwards prefix holds that text without its final dot, so later steps treat
				// the name as qualified.
				string outer_prefix = Text_Processing.Repeat(nesting_depth, Outer_Class_Access._Outer_Ref + ".");
				code = code.Insert(name_pos, outer_prefix);
				name_pos += outer_prefix.Length;
				match_end += outer_prefix.Length;
				prefix = outer_prefix.TrimEnd('.');
			}
		}
		if (Name != "this" && Name != "super" && name_pos < code.Length && Text_Processing.Is_At_Name(code, name_pos, Name, false, true, true))
		{
			string qualifier = "";
			// A renamed member is replaced in place. A non-static, non-constant field with no
			// prefix also gets the instance qualifier, whether or not it was renamed, and name_pos
			// then moves past that qualifier.
			if (New_Name.Length > 0)
			{
				if (_Is_Field && prefix.Length == 0 && !_Static && !_Is_Constant)
				{
					qualifier = Python_Keywords._Instance_Ref;
				}
				code = String_Functions.Replace_Segment(code, name_pos, Name.Length, New_Name);
			}
			else if (_Is_Field && prefix.Length == 0 && !_Static && !_Is_Constant)
			{
				qualifier = Python_Keywords._Instance_Ref;
			}
			if (qualifier.Length > 0)
			{
				code = code.Insert(name_pos, qualifier + ".");
				name_pos += (qualifier + ".").Length;
			}
		}
	}

	/// <summary>
	/// When the field's type is a type parameter (index above -1), Type_Info is replaced by that
	/// parameter's bound and loses its type-parameter info. The bound is read from whatever class
	/// Class_Level_Statics._Current holds at call time, and an empty bound leaves Type_Info
	/// unchanged.
	/// </summary>
	public void Resolve_Type_Param()
	{
		if (Type_Info._Type_Params._Type_Param_Index > -1)
		{
			string bound = Class_Level_Statics._Current.Get_Type_Param_Bound(Type_Info._Type_Params._Type_Param_Index);
			if (bound.Length > 0)
			{
				string bound_type_text, bound_type_name, bound_type_owner;
				Type_Parsing.Split_Type_Info(bound, out bound_type_text, out bound_type_name, out bound_type_owner);
				Type_Info = new Type_Conversion(bound_type_text, bound_type_name, bound_type_owner, new Type_Params_Info());
			}
		}
	}
}
