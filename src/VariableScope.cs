/// <summary>
/// Three constants; Local is zero and the default, Global is two.
/// </summary>
internal enum VariableScope { Local, ClassLevel, Global }
