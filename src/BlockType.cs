/// <summary>
/// Nine named constants; an unset BlockType field holds NoBlock, value zero.
/// </summary>
internal enum BlockType
{
	NoBlock, IfBlock, ElseIfBlock, ElseBlock, ForBlock, WhileBlock, DoWhileBlock, SwitchBlock, OtherBlock
}
