/*
 * Seventeen named values in the JavaToPythonConverter namespace.
 */
namespace JavaToPythonConverter
{
	/// <summary>
	/// The zero default is UnknownBlock.
	/// </summary>
	internal enum CodeBlockKind
	{
		UnknownBlock, SynchronizedBlock, ClassBlock, InterfaceBlock, EnumBlock, MethodBlock, IfBlock, ElseIfBlock, ElseBlock, SwitchBlock, DoWhileBlock, WhileBlock, ForBlock, TryBlock, CatchBlock, FinallyBlock, TryWithResourceManagementBlock
	}
}
