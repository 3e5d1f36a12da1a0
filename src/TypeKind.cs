/// <summary>
/// Six constants; ClassType is zero, and None, the last, is five.
/// </summary>
internal enum TypeKind { ClassType, DotNetStructType, InterfaceType, EnumType, DelegateType, None }
