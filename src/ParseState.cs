/// <summary>
/// Two constants; the zero default is HeaderState, then WaitingForClosingBrace.
/// </summary>
internal enum ParseState { HeaderState, WaitingForClosingBrace }
