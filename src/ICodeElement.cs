/// <summary>
/// Implementers expose two read-only values: an integer Index and a string Text.
/// </summary>
internal interface ICodeElement
{
	int Index
	{
		get;
	}

	string Text
	{
		get;
	}
}
