/// <summary>
/// Tracks one block during parsing: its block type, its parse state and its header text, with
/// methods that move the state to waiting for a closing brace or turn an else-if block into an else
/// block.
/// </summary>
internal sealed class CodeBlock
{
    public BlockType Type { get; private set; }

    public ParseState State { get; private set; }

    public string HeaderText { get; private set; } = "";

    public CodeBlock(BlockType type)
    {
        Type = type;
        State = ParseState.HeaderState;
    }

    public CodeBlock(BlockType type, ParseState state)
    {
        Type = type;
        State = state;
    }

    public void SetHeaderText(string headerText)
    {
        HeaderText = headerText;
    }

    public void SetWaitingForClosingBrace()
    {
        State = ParseState.WaitingForClosingBrace;
    }

    public void ConvertElseIfToElse()
    {
        // Any other block type is left unchanged, so calling this on a block that is not an
        // else-if has no effect.
        if (Type == BlockType.ElseIfBlock)
        {
            Type = BlockType.ElseBlock;
        }
    }
}
