/*
 * Four values in this namespace; the zero default is None.
 */
namespace JavaToPythonConverter
{
	internal enum HelperKind { None, ArrayHelper, MainFunction, CloseableInterface }
}
