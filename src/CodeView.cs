/// <summary>
/// Two constants; a default CodeView is OriginalCode, value zero.
/// </summary>
internal enum CodeView
{
	OriginalCode, ConvertedCode
}
