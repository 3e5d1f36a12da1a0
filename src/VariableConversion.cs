/*
 * Holds one variable's declared details and rewrites each reference to that variable inside a
 * statement string. TryConvertAt, ConvertClassLevelUses, ConvertUsesInClass and ConvertLocalUses
 * decide which occurrences qualify and for which scope. They pass the work to ConvertUses, which
 * walks every match and checks it is a real reference before calling ConvertUse. ConvertUse can
 * add a class or outer-reference qualifier, substitute generic arguments into the data type and
 * delegate type-specific rewriting to VariableDataType.ConvertReference. It can then rename the
 * variable or prefix it with the instance reference. Because the statement is edited in place,
 * position is shifted by every insertion so that it keeps pointing at the variable name.
 * RefreshDataType swaps a type-parameter data type for its bound.
 */
using System;

internal sealed class VariableConversion : Field_Info_Base
{
	public readonly bool IsConst;
	public VariableDataType DataType
	{
		get;
		private set;
	}
	public Type_Modifier RightBrackets
	{
		get;
		private set;
	}
	public string ReplacementName
	{
		get;
		private set;
	}

	public VariableConversion(string assignmentLHS, bool hasPostMinusMinus, string conversion, string argumentsClause, bool isFloat, bool isConst, Type_Modifier rightBrackets, string replacementName, int tabLevel, bool endConvertedLine, bool isAnonymousClass, string inferredObjectType, string arrayBrackets, string dataType) : base(assignmentLHS, hasPostMinusMinus, endConvertedLine, isAnonymousClass, isFloat, false, conversion, argumentsClause, tabLevel)
	{
		IsConst = isConst;
		RightBrackets = rightBrackets;
		ReplacementName = replacementName;
		// The type parameter info is built from the raw type text and its generic text, so
		// RefreshDataType can later tell whether the type is a type parameter.
		DataType = new VariableDataType(dataType, inferredObjectType, arrayBrackets, new Type_Params_Info(dataType, inferredObjectType));
	}

	/// <summary>
	/// The cast depends on base Copy producing a VariableConversion instance; if it produces
	/// anything else, an InvalidCastException is thrown.
	/// </summary>
	public new VariableConversion Copy
	{
		get
		{
			return (VariableConversion)base.Copy;
		}
	}

	/// <summary>
	/// Converts only the occurrence at index, and returns true only when it did so; index is passed
	/// by reference because ConvertUse moves it past any text it inserts.
	/// </summary>
	public bool TryConvertAt(ref string statement, string defaultSpaces, ref int index, bool checkObjectType, Range_And_Def_Container._Self_Obj_Ref_Info variables)
	{

		string leading_syntax;
		int variable_name_and_brackets_start_index, variable_name_and_brackets_end_index;
		// The checks short-circuit, so Extract_Name must succeed first; it fills leading_syntax
		// and the name bounds that Is_Field_Reference and ConvertUse then use.
		if (_Class_Key.Length > 0 && Identifier_Extraction.Extract_Name(statement, Name, index, out leading_syntax, out variable_name_and_brackets_start_index, out variable_name_and_brackets_end_index) && Identifier_Extraction.Is_Field_Reference(statement, Name, index, Scope.Global, _Static, _Class_Name, _Package_Name, _Outer_Class_Name, leading_syntax, defaultSpaces, checkObjectType, Code_Origin.UserCode, false))
		{
			ConvertUse(ref statement, ref leading_syntax, false, 0, ref variable_name_and_brackets_start_index, ref index, ref variable_name_and_brackets_end_index, variables);
			return true;
		}
		return false;

	}
	public void ConvertClassLevelUses(ref string statement, string defaultSpaces, bool checkObjectType, Range_And_Def_Container._Self_Obj_Ref_Info variables)
	{

		// Quick presence test so the full scan in ConvertUses runs only when the name occurs at
		// least once.
		if (String_Utilities.Find_Identifier(statement, Name, 0, false, true) > -1)
		{
			ConvertUses(ref statement, Scope.ClassLevel, defaultSpaces, checkObjectType, false, 0, variables);
		}

	}
	public void ConvertUsesInClass(ref string statement, string defaultSpaces, string dataType, int tabLevel, bool castingToAvoidCompileError, Range_And_Def_Container._Self_Obj_Ref_Info variables)
	{

		// A local variable or parameter with the same name shadows this variable, so the statement
		// is left untouched.
		if (Conversion_State._Current.Is_Local_Variable(Name))
		{
			return;
		}

		if (Conversion_State._Current.Is_Parameter(Name))
		{
			return;
		}

		if (_Static)
		{
			// Static variables get a single class-level pass with useDataType false, so no
			// outer-reference prefix is ever added for them.
			if (String_Utilities.Find_Identifier(statement, Name, 0, false, true) > -1)
			{
				ConvertUses(ref statement, Scope.ClassLevel, dataType, castingToAvoidCompileError, false, tabLevel, variables);
			}
		}
		else
		{
			// A non-static variable can get two passes: a global pass when it is visible globally,
			// then a class-level pass over unqualified occurrences only.
			if (_Visible_Globally && String_Utilities.Find_Identifier(statement, Name, 0, false, true) > -1)
			{
				ConvertUses(ref statement, Scope.Global, defaultSpaces, castingToAvoidCompileError, false, 0, variables);
			}
			// Names equal to the instance reference or the constructor name are excluded from this
			// pass; useDataType true here is what enables the outer-reference prefixing in
			// ConvertUse.
			if (Name != Python_Keywords._Instance_Ref && Name != Python_Keywords._Constructor_Name && String_Utilities.Find_Unqualified_Identifier(statement, Name, 0, true) > -1)
			{
				ConvertUses(ref statement, Scope.ClassLevel, dataType, castingToAvoidCompileError, true, tabLevel, variables);
			}
		}

	}
	public void ConvertLocalUses(ref string statement, string defaultSpaces, bool checkObjectType, Range_And_Def_Container._Self_Obj_Ref_Info variables)
	{

		if (String_Utilities.Find_Unqualified_Identifier(statement, Name, 0, true) > -1)
		{
			ConvertUses(ref statement, Scope.Local, defaultSpaces, checkObjectType, false, 0, variables);
		}

	}

	/// <summary>
	/// Position starts at -1 so the first search begins at 0, and each later search starts one past
	/// the current name; for "x + x" with name x, matches are found at 0 and then at 4, even after
	/// inserted prefixes have moved position.
	/// </summary>
	private void ConvertUses(ref string statement, Scope scope, string defaultSpaces, bool checkObjectType, bool useDataType, int tabLevel, Range_And_Def_Container._Self_Obj_Ref_Info variables)
	{
		int position = -1;
		if (scope == Scope.Local)
		{
			while ((position = String_Utilities.Find_Unqualified_Identifier(statement, Name, position + 1, true)) > -1)
			{
				// Cancellation is checked once per match and can leave the statement partly
				// converted.
				if (App.Cancel_Requested)
				{
					return;
				}

				int variable_name_and_brackets_start_index = position;
				int variable_name_and_brackets_end_index = position + Name.Length;

				// Local references are never qualified, so an empty leading syntax is passed, and
				// ConvertUse may fill it.
				string leadingLHSSyntax = "";
				if (Identifier_Extraction.Is_Local_Reference(statement, Name, position, checkObjectType, false))
				{
					ConvertUse(ref statement, ref leadingLHSSyntax, useDataType, tabLevel, ref variable_name_and_brackets_start_index, ref position, ref variable_name_and_brackets_end_index, variables);
				}
			}
		}
		else
		{
			while ((position = String_Utilities.Find_Identifier(statement, Name, position + 1, false, true)) > -1)
			{
				if (App.Cancel_Requested)
				{
					return;
				}

				string leading_syntax;
				int variable_name_and_brackets_start_index, variable_name_and_brackets_end_index;
				if (Identifier_Extraction.Extract_Name(statement, Name, position, out leading_syntax, out variable_name_and_brackets_start_index, out variable_name_and_brackets_end_index) && Identifier_Extraction.Is_Field_Reference(statement, Name, position, scope, _Static, _Class_Name, _Package_Name, _Outer_Class_Name, leading_syntax, defaultSpaces, checkObjectType, Code_Origin.UserCode, false))
				{
					ConvertUse(ref statement, ref leading_syntax, useDataType, tabLevel, ref variable_name_and_brackets_start_index, ref position, ref variable_name_and_brackets_end_index, variables);

					// After conversion, an unqualified class-level reference whose name still sits
					// at position gets a self prefix; "this" and "super" are never prefixed.
					if (leading_syntax.Length == 0 && scope == Scope.ClassLevel && Name != "this" && Name != "super" && position < statement.Length && String_Utilities.Is_Next(statement, position, Name, false, true, true))
					{
						Conversion_State._Current.Add_Self_Prefix(ref statement, position, defaultSpaces, checkObjectType, variables);
					}
				}
			}
		}
	}

	private void ConvertUse(ref string statement, ref string leading_syntax, bool append_data_type, int tab_level, ref int variable_name_and_brackets_start_index, ref int position, ref int variable_name_and_brackets_end_index, Range_And_Def_Container._Self_Obj_Ref_Info variables)
	{

		// A bare static member that needs an outer-class prefix gets "ClassName." inserted before
		// it. For class A with the name at index 10, the name moves to 12 and the end index grows
		// by 2. The start index stays at 10, so the range handed to ConvertReference includes
		// "A.".
		if (leading_syntax.Length == 0 && variables != null && variables._Outer_Class_Prefix_Needed && _Static && _Class_Name.Length > 0)
		{
			leading_syntax = _Class_Name;
			string member_prefix = _Class_Name + ".";
			statement = statement.Insert(position, member_prefix);
			position = position + member_prefix.Length;
			variable_name_and_brackets_end_index = variable_name_and_brackets_end_index + member_prefix.Length;
		}

		string first = this.DataType._type_name;
		string mod = this.DataType._generic_text;
		string last = this.DataType._array_text;

		VariableDataType declaration;
		// When the leading qualifier lets type arguments be substituted, a fresh data type with
		// empty type params is used for this one reference; otherwise the stored DataType is used
		// unchanged.
		if (Generic_Helper.Substitute_Type_Args("", this.DataType._Type_Params, leading_syntax, ref first, ref mod, ref last, false))
		{
			declaration = new VariableDataType(first, mod, last, new Type_Params_Info());
		}
		else
		{
			declaration = this.DataType;
		}

		// ConvertReference can move the start index, for example by 4 when "arr.length" becomes
		// "len(arr)", so position is shifted by the same amount.
		int start = variable_name_and_brackets_start_index;
		declaration.ConvertReference(ref statement, ref variable_name_and_brackets_start_index, ref variable_name_and_brackets_end_index);

		position = position + (variable_name_and_brackets_start_index - start);

		// Each later step first checks that the name is still at position, so steps are skipped
		// when ConvertReference rewrote the name away.
		if (_Static && leading_syntax.Length > 0 && position < statement.Length && String_Utilities.Is_Next(statement, position, Name, false, true, true))
		{
			Outer_Class_Access.Adjust_Static_Prefix(ref statement, this._Class_Name, ref leading_syntax, ref variable_name_and_brackets_start_index, ref position, ref variable_name_and_brackets_end_index);

		}

		if (position < statement.Length && String_Utilities.Is_Next(statement, position, Name, false, true, true))
		{
			// The repeated outer-reference text becomes the new leading syntax, minus its trailing
			// dot, so the instance prefix below is not added on top of it.
			if (append_data_type && Name != Outer_Class_Access._Outer_Ref && leading_syntax != Outer_Class_Access._Outer_Ref)
			{
				string at_start = String_Utilities.Repeat(tab_level, Outer_Class_Access._Outer_Ref + ".");
				statement = statement.Insert(position, at_start);
				position = position + at_start.Length;
				variable_name_and_brackets_end_index = variable_name_and_brackets_end_index + at_start.Length;

				leading_syntax = at_start.TrimEnd('.');
			}

		}

		// Renaming and instance prefixing share one rule: only a non-static, non-constant field
		// with no qualifier gets the instance reference. The prefix goes before the name whether
		// or not ReplacementName was substituted.
		if (Name != "this" && Name != "super" && position < statement.Length && String_Utilities.Is_Next(statement, position, Name, false, true, true))
		{
			string decl_prefix = "";
			if (ReplacementName.Length > 0)
			{
				if (_Is_Field && leading_syntax.Length == 0 && !_Static && !_Is_Constant)
				{
					decl_prefix = Python_Keywords._Instance_Ref;
				}
				statement = Ordinal_String.Replace_At(statement, position, Name.Length, ReplacementName);
			}
			else if (_Is_Field && leading_syntax.Length == 0 && !_Static && !_Is_Constant)
			{
				decl_prefix = Python_Keywords._Instance_Ref;
			}

			if (decl_prefix.Length > 0)
			{
				statement = statement.Insert(position, decl_prefix + ".");
				position = position + (decl_prefix + ".").Length;
			}
		}

	}

	/// <summary>
	/// Replaces DataType with the parsed bound only when DataType came from a type parameter and a
	/// non-empty bound is found; otherwise DataType is left as it is.
	/// </summary>
	public void RefreshDataType()
	{

		if (DataType._Type_Params._Type_Param_Index > -1)
		{
			string importChild = Class_Level_Statics._Current.Get_Type_Param_Bound(DataType._Type_Params._Type_Param_Index);
			if (importChild.Length > 0)
			{
				string data_type, left_syntax, right_syntax;
				Expression_Helper.Split_Type(importChild, out data_type, out left_syntax, out right_syntax);
				DataType = new VariableDataType(data_type, left_syntax, right_syntax, new Type_Params_Info());
			}
		}

	}

}
