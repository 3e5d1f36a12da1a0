/// <summary>
/// Nine constants on an explicit int base; None_JavaToCSharp is zero.
/// </summary>
internal enum MemberLookupMode : int
{
	None_JavaToCSharp, FieldInitializers_JavaToCSharp, None_JavaToPython, FieldInitializers_JavaToPython, TypesAndStaticMembers, BaseClasses, Members, BaseInterfaceMembers, BaseClassMembers
}
