/// <summary>
/// Severity of a note attached to converted output.
/// </summary>
internal enum CommentType
{
	Note, Warning, ToDo
}
