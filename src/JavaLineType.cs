/// <summary>
/// Eleven constants; the default, zero, is Other, and PackageStatement is ten.
/// </summary>
internal enum JavaLineType
{
	Other, AbstractMethodHeader, APIDeclaration, MethodHeader, ClassHeader, InterfaceHeader, EnumHeader, AnnotationType, FieldDeclaration, ImportStatement, PackageStatement
}
