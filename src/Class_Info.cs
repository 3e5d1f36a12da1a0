/*
 * Adds a handled flag and a use counter to the base type record; Is_Unhandled_Enum reports enum
 * kinds not yet marked, and Add_Use counts before calling the base Update.
 */
using System.Collections.Generic;

internal sealed class Class_Info : Class_Info_Base
{
	private bool _Handled;

	public int Use_Count { get; private set; }

	public Class_Info(string name, string package_name, Type_Kind kind, List<string> base_names, bool is_static, bool is_nested) : base(name, package_name, kind, base_names, is_static, is_nested)
	{
	}

	public void Mark_Handled()
	{
		_Handled = true;
	}

	public bool Handled => _Handled;

	public bool Is_Unhandled_Enum => _Kind == Type_Kind.EnumType && !_Handled;

	public void Add_Use()
	{
		Use_Count++;
		Update();
	}
}
