/*
 * Ten constants; AnonymousInnerClasses is zero and EOF, the last, is nine.
 */
namespace JavaToPythonConverter
{
	internal enum Sample
	{
		AnonymousInnerClasses,
		Arrays,
		Collections,
		Enums,
		ExceptionHandling,
		Inheritance,
		Loops,
		Strings,
		Switch,
		EOF
	}
}
