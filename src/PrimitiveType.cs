/// <summary>
/// Nineteen constants; the zero default is None, and Object is eighteen.
/// </summary>
internal enum PrimitiveType
{
	None, Int, Long, Short, Byte, SByte, Double, Float, Decimal, Char, String, Boolean, UnsignedInt, UnsignedLong, UnsignedShort, IntPtr, UIntPtr, Date, Object
}
