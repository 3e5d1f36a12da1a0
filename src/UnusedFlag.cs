/// <summary>
/// A single constant, None, which is also its zero default.
/// </summary>
internal enum UnusedFlag
{
	None
}
