/*
 * Holds one entry of the open-block stack: its Java block kind, its parse status and the text to
 * write when it closes. The status starts as HeaderState unless one is given.
 * FinishedProcessingBlockInfo moves it to WaitingForClosingBrace, which BlockCloser.PopBlock can
 * require.
 */
using JavaToPythonConverter;

/// <summary>
///   Describes a class or block on the stack of open blocks and its closing state.
/// </summary>
internal class StackedClassOrBlockDescriptor
{
    public StackedClassOrBlockDescriptor(CodeBlockKind javaContextBlock)
    {
        JavaContext = javaContextBlock;
        Status = ParseState.HeaderState;
    }

    public StackedClassOrBlockDescriptor(CodeBlockKind javaContextBlock, ParseState pendingClassStatus)
    {
        JavaContext = javaContextBlock;
        Status = pendingClassStatus;
    }

    public ParseState Status { get; private set; }
    public CodeBlockKind JavaContext { get; private set; }
    public string PendingText { get; private set; } = "";

    public void SetPendingText(string pendingText) { PendingText = pendingText; }

    public void FinishedProcessingBlockInfo() { Status = ParseState.WaitingForClosingBrace; }

    /// <summary>
    /// Lets an else-if entry be treated as a plain else; other kinds are left unchanged.
    /// </summary>
    public void SetElseIfBlockContextToElseBlockIfNeeded()
    {
        if (JavaContext == CodeBlockKind.ElseIfBlock) JavaContext = CodeBlockKind.ElseBlock;
    }
}
