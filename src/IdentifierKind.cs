/// <summary>
/// Five constants; the zero default is PrivateField, and None is four.
/// </summary>
internal enum IdentifierKind { PrivateField, NonPrivateField, Method, Local, None }
