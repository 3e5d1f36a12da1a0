/// <summary>
/// Three constants; SameScope is the zero default value.
/// </summary>
internal enum ScopeRelation
{
	SameScope, SecondIsOutsideOfFirst, SecondIsNestedWithinFirst
}
