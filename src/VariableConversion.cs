using System;

/// <summary>
/// Holds one declared variable and rewrites each of its uses in a statement, based on its declared
/// data type, member prefix and replacement name.
/// </summary>
internal sealed class VariableConversion : _g1943
{
	public readonly bool IsConst;
	public VariableDataType DataType
	{
		get;
		private set;
	}
	public _g3064 RightBrackets
	{
		get;
		private set;
	}
	public string ReplacementName
	{
		get;
		private set;
	}

	public VariableConversion(string assignmentLHS, bool hasPostMinusMinus, string conversion, string argumentsClause, bool isFloat, bool isConst, _g3064 rightBrackets, string replacementName, int tabLevel, bool endConvertedLine, bool isAnonymousClass, string inferredObjectType, string arrayBrackets, string dataType) : base(assignmentLHS, hasPostMinusMinus, endConvertedLine, isAnonymousClass, isFloat, false, conversion, argumentsClause, tabLevel)
	{
		IsConst = isConst;
		RightBrackets = rightBrackets;
		ReplacementName = replacementName;
		DataType = new VariableDataType(dataType, inferredObjectType, arrayBrackets, new Copyright_LorriVik_g601(dataType, inferredObjectType));
	}

	public new VariableConversion _g214
	{
		get
		{
			return (VariableConversion)base._g214;
		}
	}

	/// <summary>
	/// Converts a single use at index only if both checks pass. A true result means the statement
	/// may have changed and index was moved past the converted use.
	/// </summary>
	public bool TryConvertAt(ref string statement, string defaultSpaces, ref int index, bool checkObjectType, Copyright_LorriVik_g2966._g2967 variables)
	{

		string leading_syntax;
		int variable_name_and_brackets_start_index, variable_name_and_brackets_end_index;
		if (Copyright_LorriVik_g611.Length > 0 && _g1623._g1630(statement, _g132, index, out leading_syntax, out variable_name_and_brackets_start_index, out variable_name_and_brackets_end_index) && _g1623.Copyright_LorriVik_g1636(statement, _g132, index, Scope.Global, Copyright_LorriVik_g136, _g1904, _g1905, _g1903, leading_syntax, defaultSpaces, checkObjectType, Copyright_LorriVik_g216.UserCode, false))
		{
			ConvertUse(ref statement, ref leading_syntax, false, 0, ref variable_name_and_brackets_start_index, ref index, ref variable_name_and_brackets_end_index, variables);
			return true;
		}
		return false;

	}
	public void ConvertClassLevelUses(ref string statement, string defaultSpaces, bool checkObjectType, Copyright_LorriVik_g2966._g2967 variables)
	{

		// Skips the scan entirely when the variable name never occurs in the statement.
		if (_g1979._g2032(statement, _g132, 0, false, true) > -1)
		{
			ConvertUses(ref statement, Scope.ClassLevel, defaultSpaces, checkObjectType, false, 0, variables);
		}

	}
	public void ConvertUsesInClass(ref string statement, string defaultSpaces, string dataType, int tabLevel, bool castingToAvoidCompileError, Copyright_LorriVik_g2966._g2967 variables)
	{

		// These two early returns leave the statement untouched for names that the shared instance
		// reports on.
		if (_g3065.Copyright_LorriVik_g2931._g2103(_g132))
		{
			return;
		}

		if (_g3065.Copyright_LorriVik_g2931._g2109(_g132))
		{
			return;
		}

		if (Copyright_LorriVik_g136)
		{
			if (_g1979._g2032(statement, _g132, 0, false, true) > -1)
			{
				ConvertUses(ref statement, Scope.ClassLevel, dataType, castingToAvoidCompileError, false, tabLevel, variables);
			}
		}
		else
		{
			if (Copyright_LorriVik_g1901 && _g1979._g2032(statement, _g132, 0, false, true) > -1)
			{
				ConvertUses(ref statement, Scope.Global, defaultSpaces, castingToAvoidCompileError, false, 0, variables);
			}
			// Class-level rewriting with the data type prepended is skipped when the variable name
			// equals either of these two fixed names.
			if (_g132 != _g440._g488 && _g132 != _g440.Copyright_LorriVik_g486 && _g1979._g2033(statement, _g132, 0, true) > -1)
			{
				ConvertUses(ref statement, Scope.ClassLevel, dataType, castingToAvoidCompileError, true, tabLevel, variables);
			}
		}

	}
	public void ConvertLocalUses(ref string statement, string defaultSpaces, bool checkObjectType, Copyright_LorriVik_g2966._g2967 variables)
	{

		if (_g1979._g2033(statement, _g132, 0, true) > -1)
		{
			ConvertUses(ref statement, Scope.Local, defaultSpaces, checkObjectType, false, 0, variables);
		}

	}

	/// <summary>
	/// Scans every occurrence of the name. Each search restarts at position + 1, and ConvertUse
	/// moves position past any text it inserted, so an inserted prefix or len( is never matched
	/// again. The App flag is checked on every pass so a long scan can stop early.
	/// </summary>
	private void ConvertUses(ref string statement, Scope scope, string defaultSpaces, bool checkObjectType, bool useDataType, int tabLevel, Copyright_LorriVik_g2966._g2967 variables)
	{
		int position = -1;
		if (scope == Scope.Local)
		{
			while ((position = _g1979._g2033(statement, _g132, position + 1, true)) > -1)
			{
				if (App._g62)
				{
					return;
				}

				int variable_name_and_brackets_start_index = position;
				// A local occurrence is matched without brackets, so its span is only the name.
				// For example, a name of length 3 found at 10 spans 10 to 13.
				int variable_name_and_brackets_end_index = position + _g132.Length;

				// Local uses start with no leading syntax, so ConvertUse may still add a member
				// prefix to them.
				string leadingLHSSyntax = "";
				if (_g1623._g1637(statement, _g132, position, checkObjectType, false))
				{
					ConvertUse(ref statement, ref leadingLHSSyntax, useDataType, tabLevel, ref variable_name_and_brackets_start_index, ref position, ref variable_name_and_brackets_end_index, variables);
				}
			}
		}
		else
		{
			while ((position = _g1979._g2032(statement, _g132, position + 1, false, true)) > -1)
			{
				if (App._g62)
				{
					return;
				}

				string leading_syntax;
				int variable_name_and_brackets_start_index, variable_name_and_brackets_end_index;
				if (_g1623._g1630(statement, _g132, position, out leading_syntax, out variable_name_and_brackets_start_index, out variable_name_and_brackets_end_index) && _g1623.Copyright_LorriVik_g1636(statement, _g132, position, scope, Copyright_LorriVik_g136, _g1904, _g1905, _g1903, leading_syntax, defaultSpaces, checkObjectType, Copyright_LorriVik_g216.UserCode, false))
				{
					ConvertUse(ref statement, ref leading_syntax, useDataType, tabLevel, ref variable_name_and_brackets_start_index, ref position, ref variable_name_and_brackets_end_index, variables);

					// This applies only if the use stayed unqualified at class level, is not this
					// or super, and the name still sits at position after conversion. Such a use
					// is handed on for further qualification.
					if (leading_syntax.Length == 0 && scope == Scope.ClassLevel && _g132 != "this" && _g132 != "super" && position < statement.Length && _g1979._g2009(statement, position, _g132, false, true, true))
					{
						_g3065.Copyright_LorriVik_g2931._g3073(ref statement, position, defaultSpaces, checkObjectType, variables);
					}
				}
			}
		}
	}

	private void ConvertUse(ref string statement, ref string leading_syntax, bool append_data_type, int tab_level, ref int variable_name_and_brackets_start_index, ref int position, ref int variable_name_and_brackets_end_index, Copyright_LorriVik_g2966._g2967 variables)
	{

		// Adds the member prefix only to unqualified uses. Position and the end index are shifted
		// by the inserted length so they still bracket the name. For example, a four-character
		// prefix plus the dot shifts both by 5.
		if (leading_syntax.Length == 0 && variables != null && variables._g2980 && Copyright_LorriVik_g136 && _g1904.Length > 0)
		{
			leading_syntax = _g1904;
			string member_prefix = _g1904 + ".";
			statement = statement.Insert(position, member_prefix);
			position = position + member_prefix.Length;
			variable_name_and_brackets_end_index = variable_name_and_brackets_end_index + member_prefix.Length;
		}

		string first = this.DataType._g155;
		string mod = this.DataType._g2445;
		string last = this.DataType.Copyright_LorriVik_g156;

		VariableDataType declaration;
		// When this call succeeds, the use is converted with a type rebuilt from the adjusted
		// parts. Otherwise the declared type is used unchanged.
		if (Copyright_LorriVik_g1321._g1325("", this.DataType._g1818, leading_syntax, ref first, ref mod, ref last, false))
		{
			declaration = new VariableDataType(first, mod, last, new Copyright_LorriVik_g601());
		}
		else
		{
			declaration = this.DataType;
		}

		// ConvertReference can move the start, for example by inserting len( before the name.
		// Position is shifted by the same difference so it keeps pointing at the name.
		int start = variable_name_and_brackets_start_index;
		declaration.ConvertReference(ref statement, ref variable_name_and_brackets_start_index, ref variable_name_and_brackets_end_index);

		position = position + (variable_name_and_brackets_start_index - start);

		if (Copyright_LorriVik_g136 && leading_syntax.Length > 0 && position < statement.Length && _g1979._g2009(statement, position, _g132, false, true, true))
		{
			_g1377.Copyright_LorriVik_g1391(ref statement, this._g1904, ref leading_syntax, ref variable_name_and_brackets_start_index, ref position, ref variable_name_and_brackets_end_index);

		}

		// The data type prefix is added only when the name is still found at position and neither
		// the name nor its existing qualifier is already that prefix.
		if (position < statement.Length && _g1979._g2009(statement, position, _g132, false, true, true))
		{
			if (append_data_type && _g132 != _g1377.Copyright_LorriVik_g1386 && leading_syntax != _g1377.Copyright_LorriVik_g1386)
			{
				string at_start = _g1979.Copyright_LorriVik_g2056(tab_level, _g1377.Copyright_LorriVik_g1386 + ".");
				statement = statement.Insert(position, at_start);
				position = position + at_start.Length;
				variable_name_and_brackets_end_index = variable_name_and_brackets_end_index + at_start.Length;

				// The leading syntax becomes the inserted text without its trailing dot, so the
				// later checks see the use as qualified.
				leading_syntax = at_start.TrimEnd('.');
			}

		}

		// this and super are never renamed or prefixed.
		if (_g132 != "this" && _g132 != "super" && position < statement.Length && _g1979._g2009(statement, position, _g132, false, true, true))
		{
			string decl_prefix = "";
			// The rename happens at position before any prefix is inserted there, so the prefix
			// ends up in front of the new name.
			if (ReplacementName.Length > 0)
			{
				if (Copyright_LorriVik_g1946 && leading_syntax.Length == 0 && !Copyright_LorriVik_g136 && !_g1944)
				{
					decl_prefix = _g440._g488;
				}
				statement = _g1957._g1959(statement, position, _g132.Length, ReplacementName);
			}
			else if (Copyright_LorriVik_g1946 && leading_syntax.Length == 0 && !Copyright_LorriVik_g136 && !_g1944)
			{
				decl_prefix = _g440._g488;
			}

			if (decl_prefix.Length > 0)
			{
				statement = statement.Insert(position, decl_prefix + ".");
				// Position is moved past the prefix and dot so the next search starts after them.
				position = position + (decl_prefix + ".").Length;
			}
		}

	}

	/// <summary>
	/// Rebuilds the data type from the import entry at the stored index. The current type is kept
	/// when the index is negative or the entry is empty.
	/// </summary>
	public void RefreshDataType()
	{

		if (DataType._g1818._g604 > -1)
		{
			string importChild = _g2930.Copyright_LorriVik_g2931._g1890(DataType._g1818._g604);
			if (importChild.Length > 0)
			{
				string data_type, left_syntax, right_syntax;
				_g2158._g2198(importChild, out data_type, out left_syntax, out right_syntax);
				DataType = new VariableDataType(data_type, left_syntax, right_syntax, new Copyright_LorriVik_g601());
			}
		}

	}

}
