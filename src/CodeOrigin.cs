/// <summary>
/// Three constants; the default value, zero, is UserCode.
/// </summary>
internal enum CodeOrigin { UserCode, CustomAssemblyCode, SystemAssemblyCode }
