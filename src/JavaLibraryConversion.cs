/*
 * Rewrites Java standard-library usage inside a piece of Java code text into Python: exception
 * names, enum calls, arrays, console output, Math, Character, wrappers, unboxing, Object methods,
 * dates, maps, lists and strings. The static constructor fills the Math, Character and exception
 * lookup tables once, and every method after that only reads them. Whole-text passes such as
 * ConvertMathMethods scan the code for a pattern, splice in the replacement and search again from
 * just after the last hit. Per-receiver handlers such as ConvertStringMethods take an identifier
 * spanning startIndex to endIndex, rewrite the call that follows it, and move both indices to the
 * identifier's new place so the caller can continue. Passes that need a Python module report it
 * through a ref flag, and the RequiredImports overloads turn that flag into an import.
 */
using JavaToPythonConverter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
/// <summary>
/// Holds no per-call state. Every method works on the string passed by ref, so the caller's
/// variable already holds each rewrite when the method returns.
/// </summary>
internal static class JavaLibraryConversion
{
	/// <summary>
	/// Maps a Java Math method name to the name of the Python math function that replaces it. Keys
	/// are matched as "Math." plus the key and, under a static import of Math, also as bare words.
	/// </summary>
	private static readonly Dictionary<string, string> mathMethods = new Dictionary<string, string>();
	/// <summary>
	/// Maps a Java Character static method name to a Python str method. The call is turned around
	/// onto its argument, so "Character.isDigit(c)" takes the form "c.isdigit()", which is the form
	/// the later ".isalpha()" check looks for.
	/// </summary>
	private static readonly Dictionary<string, string> characterMethods = new Dictionary<string, string>();
	/// <summary>
	/// Keyed by the fully qualified Java class name, such as "java.lang.IllegalArgumentException".
	/// </summary>
	private static readonly Dictionary<string, ExceptionMapping> exceptionMappings = new Dictionary<string, ExceptionMapping>();
	/// <summary>
	/// Maps a simple class name to its fully qualified name. It is the index that
	/// ConvertExceptionTypes walks, and it keeps the first full name registered for a given simple
	/// name.
	/// </summary>
	private static readonly Dictionary<string, string> exceptionClassNames = new Dictionary<string, string>();
	
	/// <summary>
	/// Runs once, before the class is first used. Dictionary.Add throws on a repeated key, so
	/// adding the same name twice here would make the type fail to initialize.
	/// </summary>
	static JavaLibraryConversion()
	{
		mathMethods.Add("acos", "acos");
		mathMethods.Add("asin", "asin");
		mathMethods.Add("atan", "atan");
		mathMethods.Add("atan2", "atan2");
		mathMethods.Add("ceil", "ceil");
		mathMethods.Add("copySign", "copysign");
		mathMethods.Add("cos", "cos");
		mathMethods.Add("cosh", "cosh");
		mathMethods.Add("exp", "exp");
		mathMethods.Add("expm1", "expm1");
		mathMethods.Add("floor", "floor");
		// ConvertMathMethods rewrites two-argument floorMod calls to % before it applies this
		// table.
		mathMethods.Add("floorMod", "fmod");
		mathMethods.Add("hypot", "hypot");
		mathMethods.Add("isfinite", "isfinite");
		mathMethods.Add("isinf", "isinf");
		mathMethods.Add("isnan", "isnan");
		mathMethods.Add("log", "log");
		mathMethods.Add("log10", "log10");
		mathMethods.Add("log1p", "log1p");
		mathMethods.Add("remainder", "remainder");
		mathMethods.Add("sin", "sin");
		mathMethods.Add("sinh", "sinh");
		mathMethods.Add("sqrt", "sqrt");
		mathMethods.Add("tan", "tan");
		mathMethods.Add("tanh", "tanh");
		
		// Each value is the Python str method called on the character argument.
		characterMethods.Add("isDigit", "isdigit");
		characterMethods.Add("isLowerCase", "islower");
		characterMethods.Add("isUpperCase", "isupper");
		characterMethods.Add("isWhitespace", "isspace");
		characterMethods.Add("toLowerCase", "casefold");
		characterMethods.Add("toUpperCase", "upper");
		characterMethods.Add("isLetter", "isalpha");
		characterMethods.Add("isLetterOrDigit", "isalnum");
		
		// Fills both exception tables together, so every simple name in exceptionClassNames has a
		// mapping under its full name.
		AddExceptionMappings();
	}
	
	/// <summary>
	/// The Java exception classes that Python has under another name are written with that name,
	/// in throw, catch and declarations: "new IllegalArgumentException(x)" becomes
	/// "ValueError(x)".
	/// </summary>
	public static void ConvertExceptionTypes(ref string code)
	{
		// Each entry pairs a simple name with its full name, for example
		// "IllegalArgumentException" with "java.lang.IllegalArgumentException".
		foreach (KeyValuePair<string, string> exceptionClass in exceptionClassNames)
		{
			// This lookup cannot miss, because AddExceptionMapping adds the class-name entry only
			// together with its mapping.
			ExceptionMapping mapping = exceptionMappings[exceptionClass.Value];
			// Starting at -1 makes the first search begin at position 0.
			int index = -1;
			// Finds each whole-word occurrence of the simple class name, qualified or not.
			while ((index = TextUtilities.IndexOfWord(code, exceptionClass.Key, index + 1, true)) > -1)
			{
				int start = index;
				// A dot before the name means it is the tail of a qualified name. It is rewritten
				// only when the text before the dot is this class's own package. Any other
				// qualifier, such as "other.IllegalArgumentException", is skipped.
				if (index > 0 && code[index - 1] == '.')
				{
					// The prefix is the full name minus the simple name, dot included. For
					// "java.lang.IllegalArgumentException" that is "java.lang.", and it must end
					// at the dot.
					if (!TextUtilities.MatchesBefore(code, index - 1, exceptionClass.Value.Substring(0, exceptionClass.Value.Length - exceptionClass.Key.Length), false, true, true))
						continue;
					// Moves start back over the package so that the whole qualified name is
					// replaced. The 10 characters of "java.lang." put start on the 'j'.
					start = index - (exceptionClass.Value.Length - exceptionClass.Key.Length);
				}
				// Receives either the bare name or the fully qualified text. An empty result means
				// the name must stay, for example because a user type has the same name.
				string pythonName = mapping.GetPythonName(code.Substring(start, index + exceptionClass.Key.Length - start));
				if (pythonName.Length == 0)
					continue;
				code = code.Substring(0, start) + pythonName + code.Substring(index + exceptionClass.Key.Length);
				// Resumes the search after the inserted name. The loop adds 1, so a replacement of
				// 10 characters starting at 4 makes the next search begin at 14. This matters
				// because "java.lang.Exception" maps to "Exception": without the skip, the same
				// word would be found again forever.
				index = start + pythonName.Length - 1;
			}
		}
	}

	/// <summary>
	/// Registration order matters only for exceptionClassNames, where the first full name
	/// registered for a simple name wins. Several Java classes can share one Python name, as the
	/// three that map to Exception show.
	/// </summary>
	private static void AddExceptionMappings()
	{
		AddExceptionMapping("java.lang.RuntimeException", "Exception");
		AddExceptionMapping("java.lang.Throwable", "Exception");
		AddExceptionMapping("java.lang.Exception", "Exception");
		
		AddExceptionMapping("java.lang.IllegalArgumentException", "ValueError");
		
		AddExceptionMapping("java.lang.IndexOutOfBoundsException", "IndexError");
		AddExceptionMapping("java.lang.ArrayIndexOutOfBoundsException", "IndexError");
	}
	
	/// <summary>
	/// Splits the full name at the first dot followed by an upper-case letter.
	/// "java.lang.IllegalArgumentException" gives the package "java.lang" and the class
	/// "IllegalArgumentException". A name with no such dot is not registered at all.
	/// </summary>
	private static void AddExceptionMapping(string javaException, string pythonException)
	{
		string _exceptionImport = "";
		string _exceptionClass = "";
		
		int _i = -1;
		while ((_i = javaException.IndexOf('.', _i + 1)) > -1)
		{
			// The class part runs from the first capitalised segment to the end, so a nested name
			// keeps its outer class in the class part.
			if (char.IsUpper(javaException[_i + 1]))
			{
				_exceptionImport = javaException.Substring(0, _i);
				_exceptionClass = javaException.Substring(_i + 1);
				break;
			}
		}
		
		if (_exceptionImport.Length > 0 && _exceptionClass.Length > 0)
		{
			// Registering the same full name again replaces its mapping.
			if (exceptionMappings.ContainsKey(javaException))
				exceptionMappings[javaException] = new ExceptionMapping(_exceptionImport, javaException, _exceptionClass, pythonException);
			else
				exceptionMappings.Add(javaException, new ExceptionMapping(_exceptionImport, javaException, _exceptionClass, pythonException));
			
			// An existing simple-name entry is kept, so ConvertExceptionTypes goes on using the
			// full name registered first.
			if (!exceptionClassNames.ContainsKey(_exceptionClass))
				exceptionClassNames.Add(_exceptionClass, javaException);
		}
	}
	
	/// <summary>
	/// Handles two enum forms, and only when TargetData reports that the receiver is an enum type:
	/// "Color.valueOf(s)" becomes "Color[s]", and "Color.values()" becomes a list comprehension
	/// over the enum's member names.
	/// </summary>
	public static void ConvertEnumMethods(ref string code)
	{
		//convert enum valueOf(...) to indexing by name
		int _valueOfIndex = -1;
		// IndexOfOutsideLiterals skips matches inside string and character literals, so quoted
		// text containing ".valueOf(" is left alone.
		while ((_valueOfIndex = TextUtilities.IndexOfOutsideLiterals(code, ".valueOf(", _valueOfIndex + 1, false, true)) > -1)
		{
			// Passing the index of the 'v' just after the dot makes IdentifierBefore read the name
			// that ends at that dot.
			string _identifier = Expressions.IdentifierBefore(code, _valueOfIndex + 1);
			if (_identifier.Length > 0 && TargetData.Instance.IsEnumType(_identifier))
			{
				int _openParenIndex = code.IndexOf('(', _valueOfIndex);
				int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
				if (_closingParenIndex > -1)
				{
					string _args = Brackets.TextBetween(code, _openParenIndex, _closingParenIndex);
					// Replaces the text from the dot through the closing parenthesis and keeps the
					// enum name, so "Color.valueOf(s)" becomes "Color[s]". The next search starts
					// inside the new text, which no longer contains ".valueOf(".
					code = TextUtilities.ReplaceRange(code, _valueOfIndex, _closingParenIndex + 1 - _valueOfIndex, "[" + _args + "]");
				}
			}
		}
		
		//convert enum values() to a list of the enum names
		int _valuesIndex = -1;
		while ((_valuesIndex = TextUtilities.IndexOfOutsideLiterals(code, ".values()", _valuesIndex + 1, false, true)) > -1)
		{
			string _identifier = Expressions.IdentifierBefore(code, _valuesIndex + 1);
			if (_identifier.Length > 0 && TargetData.Instance.IsEnumType(_identifier))
			{
				// Searches back from the dot for the start of the enum name, which marks where the
				// replaced text begins.
				int _startOfEnumInstance = Ordinal.LastIndexOf(code, _identifier, _valuesIndex);
				
				// Despite its name, this is the position just after "()", where a following
				// ".length" would start.
				int _nextParenIndex = _valuesIndex + ".values()".Length;
				
				// Traces the ".length" case for "n = Color.values().length". The dot is at 9 and
				// the name starts at 4. The span 4 to 25 becomes "len(Color.values())", and both
				// indices then move right by the four characters of "len(".
				if (_nextParenIndex < code.Length && TextUtilities.MatchesAt(code, _nextParenIndex, ".length", false, false, true))
				{
					int _lenEnd = _nextParenIndex + ".length".Length;
					string _enumInstance = code.Substring(_startOfEnumInstance, _nextParenIndex - _startOfEnumInstance);
					code = TextUtilities.ReplaceRange(code, _startOfEnumInstance, _lenEnd - _startOfEnumInstance, "len(" + _enumInstance + ")");
					_valuesIndex = _valuesIndex + "len(".Length;
					_startOfEnumInstance = _startOfEnumInstance + "len(".Length;
				}
				
				// values() takes no arguments, so the first ')' after the dot closes it. In the
				// example above this is the ')' at 21. Replacing from 8 through it gives "n =
				// len([e.name for e in Color])".
				int _closingParenIndex = code.IndexOf(')', _valuesIndex);
				code = TextUtilities.ReplaceRange(code, _startOfEnumInstance, _closingParenIndex + 1 - _startOfEnumInstance, "[e.name for e in " + _identifier + "]");
			}
		}
	}
	
	/// <summary>
	/// Each Arrays rewrite below looks only for the fully qualified "java.util.Arrays." form. That
	/// is why an imported short name is qualified first.
	/// </summary>
	public static void ConvertArrayMethods(ref string code)
	{
		//convert System.arraycopy
		if (Ordinal.StartsWith(code.TrimStart(), "System.arraycopy("))
		{
			int _systemIndex = Ordinal.IndexOf(code, "System.arraycopy(");
			int _openParenIndex = code.IndexOf('(', _systemIndex);
			int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
			if (_closingParenIndex > -1)
			{
				string _args = Brackets.TextBetween(code, _openParenIndex, _closingParenIndex);
				if (_args.Length > 0)
				{
					// SplitTopLevel splits only on commas that are not nested inside brackets, so
					// an argument like f(x, y) stays whole.
					string[] _argsArray = TextUtilities.SplitTopLevel(_args, ',', false);
					if (_argsArray.Length == 5 && _argsArray[1].Trim() == "0" && _argsArray[3].Trim() == "0")
					{
						string _srcArrayIdentifier = _argsArray[0].Trim();
						string _destArrayIdentifier = _argsArray[2].Trim();
						// The length may appear as ".length" or already as "len(...)", depending
						// on whether another pass has rewritten it.
						if (_argsArray[4].Trim() == _srcArrayIdentifier + ".length" || _argsArray[4].Trim() == "len(" + _srcArrayIdentifier + ")")
							code = TextUtilities.ReplaceRange(code, _systemIndex, _closingParenIndex + 1 - _systemIndex, _destArrayIdentifier + " = " + _srcArrayIdentifier + ".copy()");
					}
				}
			}
		}
		
		// Qualifies every "Arrays" word when the class is imported, so that the loops below need
		// to match only one spelling.
		if (TypeInference.IsImported("Arrays", "java.util.Arrays"))
			code = TextUtilities.ReplaceWord(code, "Arrays", "java.util.Arrays", true, true);
		
		int _fillIndex = -1;
		// Two arguments fill the whole array and four fill a range. Other counts are left as they
		// are.
		while ((_fillIndex = TextUtilities.IndexOfWord(code, "java.util.Arrays.fill(", _fillIndex + 1, true)) > -1)
		{
			int _openParenIndex = code.IndexOf('(', _fillIndex);
			int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
			if (_closingParenIndex > -1)
			{
				string _args = Brackets.TextBetween(code, _openParenIndex, _closingParenIndex);
				if (_args.Length > 0)
				{
					string[] _argsArray = TextUtilities.SplitTopLevel(_args, ',', false);
					if (_argsArray.Length == 2 || _argsArray.Length == 4)
					{
						// Only the method name is swapped for the helper's fill method. The
						// argument list stays as written.
						code = TextUtilities.ReplaceRange(code, _fillIndex, "java.util.Arrays.fill".Length, JavaToPythonHelperClasses.ArrayHelperClassName + ".fill");
						// Records that the array helper is used by the converted output.
						ConversionErrorManager.MarkErrorFileUsed(HelperKind.ArrayHelper);
					}
				}
			}
		}
		
		int _copyOfIndex = -1;
		// A copyOf whose new length equals the source length becomes src.copy(). Any other length
		// goes through the helper, which also needs a value for padding.
		while ((_copyOfIndex = TextUtilities.IndexOfWord(code, "java.util.Arrays.copyOf(", _copyOfIndex + 1, true)) > -1)
		{
			int _openParenIndex = code.IndexOf('(', _copyOfIndex);
			int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
			if (_closingParenIndex > -1)
			{
				string _args = Brackets.TextBetween(code, _openParenIndex, _closingParenIndex);
				if (_args.Length > 0)
				{
					string[] _argsArray = TextUtilities.SplitTopLevel(_args, ',', false);
					if (_argsArray.Length == 2)
					{
						string _srcArrayIdentifier = _argsArray[0].Trim();
						if (_argsArray[1].Trim() == _srcArrayIdentifier + ".length" || _argsArray[1].Trim() == "len(" + _srcArrayIdentifier + ")")
							code = TextUtilities.ReplaceRange(code, _copyOfIndex, _closingParenIndex + 1 - _copyOfIndex, _srcArrayIdentifier + ".copy()");
						else
						{
							string _arrayType;
							string _arrayIdentifierName;
							string _arrayBrackets;
							// The helper form is used only when the first argument parses to a
							// one-dimensional array type. Otherwise the call is left unconverted.
							if (TypeInference.TryParseVariable(_argsArray[0], out _arrayType, out _arrayIdentifierName, out _arrayBrackets, false, false))
							{
								if (_arrayBrackets == "[]")
								{
									PrimitiveType _dataType = TypeInference.GetDataType(_arrayType);
									
									// The padding value follows the element type: 0 for numeric
									// types, False for boolean, '\0' for char and None for
									// everything else. For an int array, "copyOf(nums, 10)"
									// becomes a helper call ending in "(nums, 10, 0)".
									string _defaultValue;
									if (TypeInference.IsNumeric(_dataType))
										_defaultValue = "0";
									else if (_dataType == PrimitiveType.Boolean)
										_defaultValue = "False";
									else if (_dataType == PrimitiveType.Char)
										_defaultValue = "'\\0'";
									else
										_defaultValue = "None";
									
									code = TextUtilities.ReplaceRange(code, _copyOfIndex, _closingParenIndex + 1 - _copyOfIndex, JavaToPythonHelperClasses.ArrayHelperClassName + "." + JavaToPythonHelperClasses.ArrayHelperCopyOfMethodName + "(" + _argsArray[0].Trim() + ", " + _argsArray[1].Trim() + ", " + _defaultValue + ")");
									ConversionErrorManager.MarkErrorFileUsed(HelperKind.ArrayHelper);
								}
							}
						}
					}
				}
			}
		}
		
		int _copyOfRangeIndex = -1;
		// Java's end index is exclusive, just as a Python slice end is, so
		// "java.util.Arrays.copyOfRange(a, 2, 5)" becomes "a[2:5]".
		while ((_copyOfRangeIndex = TextUtilities.IndexOfWord(code, "java.util.Arrays.copyOfRange(", _copyOfRangeIndex + 1, true)) > -1)
		{
			int _openParenIndex = code.IndexOf('(', _copyOfRangeIndex);
			int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
			if (_closingParenIndex > -1)
			{
				string _args = Brackets.TextBetween(code, _openParenIndex, _closingParenIndex);
				if (_args.Length > 0)
				{
					string[] _argsArray = TextUtilities.SplitTopLevel(_args, ',', false);
					if (_argsArray.Length == 3)
					{
						string _srcArrayIdentifier = _argsArray[0].Trim();
						string _start = _argsArray[1].Trim();
						string _end = _argsArray[2].Trim();
						code = TextUtilities.ReplaceRange(code, _copyOfRangeIndex, _closingParenIndex + 1 - _copyOfRangeIndex, _srcArrayIdentifier + "[" + _start + ":" + _end + "]");
					}
				}
			}
		}
		
		int _sortIndex = -1;
		// Only the one-argument form becomes "a.sort()". Calls with a range or a comparator are
		// left for other handling.
		while ((_sortIndex = TextUtilities.IndexOfWord(code, "java.util.Arrays.sort(", _sortIndex + 1, true)) > -1)
		{
			int _openParenIndex = code.IndexOf('(', _sortIndex);
			int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
			if (_closingParenIndex > -1)
			{
				string _args = Brackets.TextBetween(code, _openParenIndex, _closingParenIndex);
				if (_args.Length > 0)
				{
					string[] _argsArray = TextUtilities.SplitTopLevel(_args, ',', false);
					if (_argsArray.Length == 1)
						code = TextUtilities.ReplaceRange(code, _sortIndex, _closingParenIndex + 1 - _sortIndex, _argsArray[0].Trim() + ".sort()");
				}
			}
		}
	}
	
	/// <summary>
	/// The order of the steps matters. Short names from static imports are qualified first, println
	/// is handled before print, and printf is handled last.
	/// </summary>
	public static void ConvertConsoleMethods(ref string code, StaticImports imports)
	{
		// With System or System.out statically imported, bare "out.print" calls are requalified so
		// that the rules below match them.
		if (imports.ImportsSystem || imports.ImportsSystemOut)
		{
			code = TextUtilities.ReplaceWord(code, "out.print", "System.out.print", false, true);
			code = TextUtilities.ReplaceWord(code, "out.println", "System.out.println", false, true);
		}
		
		// Both the plain and the parenthesised forms are listed, with the qualified and simple
		// Scanner name. Each of the four spellings becomes input().
		code = TextUtilities.ReplaceWord(code, "new java.util.Scanner(System.in).nextLine()", "input()", true, true);
		code = TextUtilities.ReplaceWord(code, "(new java.util.Scanner(System.in)).nextLine()", "input()", true, true);
		code = TextUtilities.ReplaceWord(code, "new Scanner(System.in).nextLine()", "input()", true, true);
		code = TextUtilities.ReplaceWord(code, "(new Scanner(System.in)).nextLine()", "input()", true, true);
		
		// println goes first, so the print check below cannot match the start of a println call.
		code = TextUtilities.ReplaceWord(code, "System.out.println", "python_print", true, true);
		
		// print is handled only when the statement begins with it, because the first '(' in the
		// code is then that call's own parenthesis.
		if (Ordinal.StartsWith(code.TrimStart(), "System.out.print("))
		{
			int _systemIndex = code.IndexOf('(');
			int _closingParenIndex = Brackets.FindClosing(code, _systemIndex);
			if (_closingParenIndex > -1)
			{
				string _args = Brackets.TextBetween(code, _systemIndex, _closingParenIndex);
				// Only a single argument gets end = "". An empty or multi-argument print is left
				// as it is.
				if (_args.Length > 0 && TextUtilities.SplitTopLevel(_args, ',', false).Length == 1)
				{
					// Starts from the first "System", so any leading indentation stays in front of
					// the new call.
					int _startOfSystem = Ordinal.IndexOf(code, "System");
					code = TextUtilities.ReplaceRange(code, _startOfSystem, _closingParenIndex + 1 - _startOfSystem, "python_print(" + _args + ", end = \"\")");
				}
			}
		}
		
		// printf and format remain at this point and are converted last.
		ConvertPrintf(ref code, imports);
	}
	
	/// <summary>
	/// Converts at most the first printf in the code, and only when the statement begins with it or
	/// assigns its result. Returns true when it rewrote the call. ConvertConsoleMethods ignores the
	/// result.
	/// </summary>
	private static bool ConvertPrintf(ref string code, StaticImports imports)
	{
		// System.out.format is made into printf, so only one spelling is handled below.
		code = TextUtilities.ReplaceWord(code, "System.out.format", "System.out.printf", false, true);
		
		if (imports.ImportsSystem || imports.ImportsSystemOut)
			code = TextUtilities.ReplaceWord(code, "out.printf", "System.out.printf", false, true);
		
		int _printfIndex = TextUtilities.IndexOfWord(code, "System.out.printf", 0, true);
		if (_printfIndex > -1)
		{
			bool _startsWithPrintf = TextUtilities.MatchesAt(code, 0, "System.out.printf", true, false, true);
			
			bool _printfStatementAssigned = false;
			// The assignment case covers "x = System.out.printf(...)" and declarations such as
			// "PrintStream p = System.out.printf(...)".
			if (!_startsWithPrintf && TextUtilities.PreviousNonSpaceChar(code, _printfIndex - 1) == '=')
			{
				// Takes the text before the last '=' that precedes the call. For a declaration
				// that text is not a bare identifier, so IsDeclaration decides instead.
				string _assignedVariable = code.Substring(0, Ordinal.LastIndexOf(code, "=", _printfIndex)).Trim();
				if (Identifiers.IsIdentifier(_assignedVariable) || Expressions.IsDeclaration(code))
					_printfStatementAssigned = true;
			}
			
			if ((_startsWithPrintf || _printfStatementAssigned) && TextUtilities.NextNonSpaceChar(code, _printfIndex + "System.out.printf".Length) == '(')
			{
				int _openParenIndex = code.IndexOf('(', _printfIndex);
				int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
				if (_closingParenIndex == -1)
					return false;
				
				string _args = Brackets.TextBetween(code, _openParenIndex, _closingParenIndex);
				if (_args.Length == 0)
					return false;
				
				string[] _argsArray = TextUtilities.SplitTopLevel(_args, ',', false);
				if (_argsArray.Length == 1)
				{
					// Inserts end = "" before renaming. The closing index was measured on the
					// original text, and renaming first would shift it by the length difference
					// between the two names.
					code = code.Insert(_closingParenIndex, ", end = \"\"");
					code = TextUtilities.ReplaceRange(code, _printfIndex, "System.out.printf".Length, "python_print");
					// Drops the assignment and keeps only the indentation and the call: "    n =
					// System.out.printf(x)" becomes "    python_print(x, end = \"\")".
					if (_printfStatementAssigned)
						code = TextUtilities.GetIndentation(code) + code.Substring(_printfIndex);
				}
				else
				{
					string _formatString = _argsArray[0].Trim();
					if (_formatString.Length == 0)
						return false;
					
					//check whether argument is a string literal
					if (!Ordinal.StartsWith(_formatString, "\""))
						return false;
					
					// Turns the Java % specifiers into str.format placeholders. The remaining
					// arguments become the format arguments in their original order.
					string _formatStr = ConvertFormatString(_formatString);
					// The result has the form python_print("...".format(a, b), end = "").
					string _result = "python_print(" + _formatStr + ".format(";
					for (int _i = 1; _i < _argsArray.Length; _i++)
					{
						if (_i > 1)
							_result += ", ";
						_result += _argsArray[_i].Trim();
					}
					_result += "), end = \"\")";
					
					code = TextUtilities.ReplaceRange(code, _printfIndex, _closingParenIndex + 1 - _printfIndex, _result);
					if (_printfStatementAssigned)
						code = TextUtilities.GetIndentation(code) + code.Substring(_printfIndex);
				}
				return true;
			}
			return false;
		}
		return false;
	}
	
	/// <summary>
	/// importRandom is set only when random() is emitted, so the caller adds the import only then.
	/// The unqualified names (rint, PI, E, random() and the table methods) are rewritten only under
	/// a static import of Math.
	/// </summary>
	/// <summary>
	/// The forms that the main pass calls: the imports that a rewrite needs are added to the
	/// file's required imports.
	/// </summary>
	public static void ConvertMathMethods(ref string code, StaticImports imports, RequiredImports requiredImports)
	{
		// The worker sets this flag only when it emits random.random().
		bool importRandom = false;
		ConvertMathMethods(ref code, imports, ref importRandom);
		if (importRandom)
			requiredImports.AddRandom();
	}

	public static void ConvertObjectMethods(ref string code, RequiredImports requiredImports)
	{
		bool importCopy = false;
		// The worker sets this flag only when it emits copy.copy.
		ConvertObjectMethods(ref code, ref importCopy);
		if (importCopy)
			requiredImports.AddCopy();
	}

	public static void ConvertDateTimeTypes(ref string code, RequiredImports requiredImports)
	{
		bool importDateTime = false;
		// The worker sets this flag whenever it emits a datetime name.
		ConvertDateTimeTypes(ref code, ref importDateTime);
		if (importDateTime)
			requiredImports.AddDateTime();
	}

	/// <summary>
	/// Qualified names are handled before the bare names allowed under a static import. The table
	/// pass also runs before pow, because the "Math.pow(" loop needs its prefix, which the table
	/// does not list.
	/// </summary>
	public static void ConvertMathMethods(ref string code, StaticImports imports, ref bool importRandom)
	{
		code = TextUtilities.ReplaceWord(code, "Math.abs", "abs", true, true);
		code = TextUtilities.ReplaceWord(code, "Math.round", "round", true, true);
		code = TextUtilities.ReplaceWord(code, "Math.rint", "round", true, true);
		
		if (imports.ImportsMath)
			code = TextUtilities.ReplaceWord(code, "rint", "round", true, true);
		
		// The presence check looks for "Math.random" without parentheses, while the replacement
		// matches only the call "Math.random()".
		if (TextUtilities.IndexOfWord(code, "Math.random", 0, true) > -1)
		{
			importRandom = true;
			code = TextUtilities.ReplaceWord(code, "Math.random()", "random.random()", true, true);
		}
		else if (imports.ImportsMath && TextUtilities.IndexOfWord(code, "random()", 0, true) > -1)
		{
			importRandom = true;
			code = TextUtilities.ReplaceWord(code, "random()", "random.random()", true, true);
		}
		
		code = TextUtilities.ReplaceWord(code, "Double.NaN", "math.nan", true, true);
		code = TextUtilities.ReplaceWord(code, "Math.PI", "math.pi", true, true);
		
		// Under a static import of Math, every whole word PI is rewritten, and likewise every
		// whole word E below, whatever the word refers to.
		if (imports.ImportsMath && TextUtilities.IndexOfWord(code, "PI", 0, true) > -1)
			code = TextUtilities.ReplaceWord(code, "PI", "math.pi", true, true);
		
		code = TextUtilities.ReplaceWord(code, "Math.E", "math.e", true, true);
		
		if (imports.ImportsMath && TextUtilities.IndexOfWord(code, "E", 0, true) > -1)
			code = TextUtilities.ReplaceWord(code, "E", "math.e", true, true);
		
		// Python's % floors like floorMod (math.fmod keeps the dividend's sign): "Math.floorMod(a,
		// b)", or "floorMod(a, b)" under a static import, becomes "a % b".
		int _floorModIndex = -1;
		while ((_floorModIndex = TextUtilities.IndexOfWord(code, "floorMod(", _floorModIndex + 1, true)) > -1)
		{
			// True when "Math." sits directly before the name.
			bool _qualified = TextUtilities.MatchesBefore(code, _floorModIndex - 1, "Math.", false, false, true);
			// An unqualified call counts only under a static import of Math and only when it is
			// not a member of something else, so "other.floorMod(a, b)" is skipped.
			if (!_qualified && (!imports.ImportsMath || (_floorModIndex > 0 && code[_floorModIndex - 1] == '.')))
				continue;
			// With the qualifier, the replaced text begins five characters earlier at the 'M' of
			// "Math.".
			int _callStart = _qualified ? _floorModIndex - "Math.".Length : _floorModIndex;
			int _openParenIndex = code.IndexOf('(', _floorModIndex);
			int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
			// Without a closing parenthesis the argument list is empty, and the call is left as
			// written.
			string[] _argsArray = _closingParenIndex > -1 ? TextUtilities.SplitTopLevel(Brackets.TextBetween(code, _openParenIndex, _closingParenIndex), ',', false) : new string[0];
			// Operands that NeedsParentheses flags are wrapped, so "Math.floorMod(a + 1, n)"
			// becomes "(a + 1) % n" and keeps the Java grouping.
			if (_argsArray.Length == 2)
				code = TextUtilities.ReplaceRange(code, _callStart, _closingParenIndex + 1 - _callStart, (Expressions.NeedsParentheses(_argsArray[0].Trim()) ? "(" + _argsArray[0].Trim() + ")" : _argsArray[0].Trim()) + " % " + (Expressions.NeedsParentheses(_argsArray[1].Trim()) ? "(" + _argsArray[1].Trim() + ")" : _argsArray[1].Trim()));
		}

		// Each table entry maps a Java Math method to its Python math name. For example, copySign
		// becomes copysign.
		if (TextUtilities.IndexOfWord(code, "Math.", 0, true) > -1 || imports.ImportsMath)
		{
			foreach (string _mathMethod in mathMethods.Keys)
			{
				code = TextUtilities.ReplaceWord(code, "Math." + _mathMethod, "math." + mathMethods[_mathMethod], true, true);
				
				if (imports.ImportsMath)
					code = TextUtilities.ReplaceWord(code, _mathMethod, "math." + mathMethods[_mathMethod], true, true);
			}
		}
		
		// Requalifies bare pow calls, so the single loop below handles both forms.
		if (imports.ImportsMath)
			code = TextUtilities.ReplaceWord(code, "pow(", "Math.pow(", true, true);
		
		int _mathPowIndex = -1;
		// "Math.pow(x, 2)" becomes "x ** 2". Compound operands keep their parentheses, so
		// "Math.pow(a + b, 0.5)" becomes "(a + b) ** 0.5".
		while ((_mathPowIndex = TextUtilities.IndexOfWord(code, "Math.pow(", _mathPowIndex + 1, true)) > -1)
		{
			int _openParenIndex = code.IndexOf('(', _mathPowIndex);
			int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
			if (_closingParenIndex > -1)
			{
				string _args = Brackets.TextBetween(code, _openParenIndex, _closingParenIndex);
				if (_args.Length > 0)
				{
					string[] _argsArray = TextUtilities.SplitTopLevel(_args, ',', false);
					if (_argsArray.Length == 2)
					{
						bool _x = Expressions.NeedsParentheses(_argsArray[0].Trim());
						bool _y = Expressions.NeedsParentheses(_argsArray[1].Trim());
						code = TextUtilities.ReplaceRange(code, _mathPowIndex, _closingParenIndex + 1 - _mathPowIndex, (_x ? "(" + _argsArray[0].Trim() + ")" : _argsArray[0].Trim()) + " ** " + (_y ? "(" + _argsArray[1].Trim() + ")" : _argsArray[1].Trim()));
					}
				}
			}
		}
	}
	
	public static void ConvertCharacterMethods(ref string code, StaticImports imports)
	{
		// Runs only when a "Character." call appears or Character is statically imported.
		if (TextUtilities.IndexOfWord(code, "Character.", 0, true) > -1 || imports.ImportsCharacter)
		{
			foreach (string _characterMethod in characterMethods.Keys)
			{
				// Each table method is applied qualified first and then, under a static import, as
				// a bare name.
				MethodRewriter.ToInstanceMethod(ref code, "Character." + _characterMethod, characterMethods[_characterMethod]);
				
				if (imports.ImportsCharacter)
					MethodRewriter.ToInstanceMethod(ref code, _characterMethod, characterMethods[_characterMethod]);
			}
			
			// These notes are added whenever the rewritten code contains the calls, because the
			// two languages classify letters differently.
			if (TextUtilities.IndexOfWord(code, ".isalpha()", 0, true) > -1)
				ConversionErrors.AddError(ConversionNoteType.JavaIsLetterVsPythonIsAlpha);
			
			if (TextUtilities.IndexOfWord(code, ".isalnum()", 0, true) > -1)
				ConversionErrors.AddError(ConversionNoteType.JavaIsLetterOrDigitVsPythonIsAlnum);
		}
	}
	
	/// <summary>
	/// Maps wrapper-class parsing, toString and valueOf calls to the Python built-ins bool, int,
	/// float and str.
	/// </summary>
	public static void ConvertWrapperMethods(ref string code)
	{
		//conversion for "Type.valueOf"
		if (code.IndexOf('.') == -1)
			return;
		
		// Each rename applies only to calls with exactly one argument. All the integer parse
		// methods map to int and both floating-point ones map to float.
		MethodRewriter.RenameStaticCall(ref code, "Boolean.parseBoolean", "bool", 1);
		MethodRewriter.RenameStaticCall(ref code, "Float.parseFloat", "float", 1);
		MethodRewriter.RenameStaticCall(ref code, "Double.parseDouble", "float", 1);
		MethodRewriter.RenameStaticCall(ref code, "Integer.parseInt", "int", 1);
		MethodRewriter.RenameStaticCall(ref code, "Byte.parseByte", "int", 1);
		MethodRewriter.RenameStaticCall(ref code, "Short.parseShort", "int", 1);
		MethodRewriter.RenameStaticCall(ref code, "Long.parseLong", "int", 1);
		
		MethodRewriter.RenameStaticCall(ref code, "Boolean.toString", "str", 1);
		MethodRewriter.RenameStaticCall(ref code, "Float.toString", "str", 1);
		MethodRewriter.RenameStaticCall(ref code, "Double.toString", "str", 1);
		MethodRewriter.RenameStaticCall(ref code, "Integer.toString", "str", 1);
		MethodRewriter.RenameStaticCall(ref code, "Long.toString", "str", 1);
		MethodRewriter.RenameStaticCall(ref code, "Byte.toString", "str", 1);
		MethodRewriter.RenameStaticCall(ref code, "Short.toString", "str", 1);
		// A Python character is already a str, so Character.toString(c) is reduced to its
		// argument.
		MethodRewriter.RemoveStaticCall(ref code, "Character.toString", 1, true);
		
		int _valueOfMethodIndex = -1;
		while ((_valueOfMethodIndex = TextUtilities.IndexOfOutsideLiterals(code, ".valueOf(", _valueOfMethodIndex + 1, false, true)) > -1)
		{
			string _typeWrapper = Expressions.IdentifierBefore(code, _valueOfMethodIndex + 1);
			// The switch filters out non-wrapper receivers, so that the loop moves to the next
			// ".valueOf(" for any other type.
			switch (_typeWrapper)
			{
				case "Boolean":
				case "Float":
				case "Double":
				case "Integer":
				case "Long":
				case "Byte":
				case "Short":
				case "Character":
					break;
				default:
					continue;
			}
			
			int _openParenIndex = code.IndexOf('(', _valueOfMethodIndex);
			int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
			if (_closingParenIndex > -1)
			{
				string _args = Brackets.TextBetween(code, _openParenIndex);
				if (_args.Length > 0 && TextUtilities.SplitTopLevel(_args, ',', false).Length == 1)
				{
					// Searches back from the dot for the start of the wrapper name.
					int _startOfTypeWrapper = Ordinal.LastIndexOf(code, _typeWrapper, _valueOfMethodIndex);
					
					bool _foundPrimitiveType = false;
					string _arrayType;
					string _arrayIdentifierName;
					string _arrayBrackets;
					// When the single argument's parsed type is the same primitive as the
					// wrapper's unboxed type, boxing does nothing in Python. The whole call is
					// replaced by the argument.
					if (TypeInference.TryParseVariable(_args, out _arrayType, out _arrayIdentifierName, out _arrayBrackets, false, false) && _arrayBrackets.Length == 0)
					{
						PrimitiveType _dataType = TypeInference.GetDataType(_arrayType);
						if (_dataType == TypeInference.GetDataType(JavaTypes.UnboxedType(_typeWrapper)))
						{
							_foundPrimitiveType = true;
							code = TextUtilities.ReplaceRange(code, _startOfTypeWrapper, _closingParenIndex + 1 - _startOfTypeWrapper, _args);
						}
					}
					
					// Otherwise "Integer.valueOf" alone is renamed and the argument list is kept,
					// so "Integer.valueOf(s)" becomes "int(s)". Character has no case here, so its
					// valueOf stays unchanged.
					if (!_foundPrimitiveType)
					{
						switch (_typeWrapper)
						{
							case "Boolean":
								code = TextUtilities.ReplaceRange(code, _startOfTypeWrapper, _openParenIndex - _startOfTypeWrapper, "bool");
								break;
							case "Float":
							case "Double":
								code = TextUtilities.ReplaceRange(code, _startOfTypeWrapper, _openParenIndex - _startOfTypeWrapper, "float");
								break;
							case "Integer":
							case "Long":
							case "Byte":
							case "Short":
								code = TextUtilities.ReplaceRange(code, _startOfTypeWrapper, _openParenIndex - _startOfTypeWrapper, "int");
								break;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// After each rewrite, startIndex and endIndex are moved to the identifier inside the new
	/// wrapper call, so the checks that follow and the caller see correct positions. For example,
	/// "x.intValue()" becomes "int(x)", and startIndex advances by 4.
	/// </summary>
	/// <summary>
	/// The same for every "x.intValue()" and the other unboxing calls of the line.
	/// </summary>
	public static void ConvertUnboxingMethods(ref string code)
	{
		// Only the boolean, int, long, float and double forms are rewritten by the worker. For
		// short, byte and char it makes no change.
		foreach (string method in new[] { ".intValue()", ".longValue()", ".doubleValue()", ".floatValue()", ".shortValue()", ".byteValue()", ".booleanValue()", ".charValue()" })
		{
			int index = -1;
			while ((index = TextUtilities.IndexOfOutsideLiterals(code, method, index + 1, false, true)) > -1)
			{
				string identifier = Expressions.IdentifierBefore(code, index + 1);
				// Skips a match with no identifier before the dot, such as one following a closing
				// parenthesis.
				if (identifier.Length == 0)
					continue;
				// Assumes the identifier ends directly at the dot, so it spans the identifier's
				// length before it.
				int startIndex = index - identifier.Length;
				int endIndex = index;
				string before = code;
				ConvertUnboxingMethods(ref code, identifier, ref startIndex, ref endIndex);
				// A call that changes nothing ends the scan for this method name, and any later
				// occurrences of it are not visited.
				if (code == before)
					break;
			}
		}
	}

	public static void ConvertUnboxingMethods(ref string code, string identifier, ref int startIndex, ref int endIndex)
	{
		// Nothing follows the identifier, so there is no call to rewrite.
		if (endIndex == code.Length)
			return;
		
		if (TextUtilities.MatchesAt(code, endIndex, ".booleanValue()", false, true, true))
		{
			// These unboxing calls take no arguments, so the first ')' after endIndex closes the
			// call.
			int _closingSingleParenIndex = code.IndexOf(')', endIndex);
			code = TextUtilities.ReplaceRange(code, startIndex, _closingSingleParenIndex + 1 - startIndex, "bool(" + identifier + ")");
			startIndex = startIndex + "bool(".Length;
			endIndex = startIndex + identifier.Length;
		}
		
		if (TextUtilities.MatchesAt(code, endIndex, ".intValue()", false, true, true))
		{
			int _closingSingleParenIndex = code.IndexOf(')', endIndex);
			code = TextUtilities.ReplaceRange(code, startIndex, _closingSingleParenIndex + 1 - startIndex, "int(" + identifier + ")");
			startIndex = startIndex + "int(".Length;
			endIndex = startIndex + identifier.Length;
		}
		
		if (TextUtilities.MatchesAt(code, endIndex, ".longValue()", false, true, true))
		{
			int _closingSingleParenIndex = code.IndexOf(')', endIndex);
			code = TextUtilities.ReplaceRange(code, startIndex, _closingSingleParenIndex + 1 - startIndex, "int(" + identifier + ")");
			startIndex = startIndex + "int(".Length;
			endIndex = startIndex + identifier.Length;
		}
		
		if (TextUtilities.MatchesAt(code, endIndex, ".floatValue()", false, true, true))
		{
			int _closingSingleParenIndex = code.IndexOf(')', endIndex);
			code = TextUtilities.ReplaceRange(code, startIndex, _closingSingleParenIndex + 1 - startIndex, "float(" + identifier + ")");
			startIndex = startIndex + "float(".Length;
			endIndex = startIndex + identifier.Length;
		}
		
		if (TextUtilities.MatchesAt(code, endIndex, ".doubleValue()", false, true, true))
		{
			int _closingSingleParenIndex = code.IndexOf(')', endIndex);
			code = TextUtilities.ReplaceRange(code, startIndex, _closingSingleParenIndex + 1 - startIndex, "float(" + identifier + ")");
			startIndex = startIndex + "float(".Length;
			endIndex = startIndex + identifier.Length;
		}
	}
	
	/// <summary>
	/// Rewrites clone, equals, toString, hashCode and getClass on an identifier into Python
	/// built-ins or operators. A class whose own method is known to TargetData keeps its call.
	/// </summary>
	public static void ConvertObjectMethods(ref string code, ref bool importCopy)
	{
		int _cloneIndex = -1;
		while ((_cloneIndex = TextUtilities.IndexOfOutsideLiterals(code, ".clone()", _cloneIndex + 1, false, true)) > -1)
		{
			string _identifier = Expressions.IdentifierBefore(code, _cloneIndex + 1);
			// The rewrite happens only when FindMethod finds no matching method, so a user class
			// that defines clone keeps its own call.
			if (_identifier.Length > 0 && TargetData.Instance.FindMethod(_identifier + ".clone()", true) == null)
			{
				importCopy = true;
				int _startOfObj = Ordinal.LastIndexOf(code, _identifier, _cloneIndex);
				int _nextParenIndex = _cloneIndex + ".clone()".Length;
				// "b = a.clone()" becomes "b = copy.copy(a)". The caller must then import copy,
				// which is why the flag is set.
				code = TextUtilities.ReplaceRange(code, _startOfObj, _nextParenIndex - _startOfObj, "copy.copy(" + _identifier + ")");
			}
		}
		
		int _equalsIndex = -1;
		while ((_equalsIndex = TextUtilities.IndexOfOutsideLiterals(code, ".equals(", _equalsIndex + 1, false, true)) > -1)
		{
			string _objectToCompare = Expressions.IdentifierBefore(code, _equalsIndex + 1);
			if (_objectToCompare.Length > 0)
			{
				// For a primitive receiver, equals is value equality and becomes "==".
				if (TypeInference.IsPrimitiveVariable(_objectToCompare))
				{
					int _openParenIndex = code.IndexOf('(', _equalsIndex);
					int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
					if (_closingParenIndex > -1)
					{
						string _args = Brackets.TextBetween(code, _openParenIndex, _closingParenIndex);
						if (_args.Length > 0 && TextUtilities.SplitTopLevel(_args, ',', false).Length == 1)
						{
							int _startOfObj = Ordinal.LastIndexOf(code, _objectToCompare, _equalsIndex);
							
							// Checks for a "not" just before the receiver: "if not a.equals(b):"
							// becomes "if a != b:". The comparison is spliced in first, and then
							// the "not" before it is removed and the spaces are collapsed.
							if (TextUtilities.MatchesBefore(code, _startOfObj - 1, "not", true, false, true))
							{
								code = TextUtilities.ReplaceRange(code, _startOfObj, _closingParenIndex + 1 - _startOfObj, _objectToCompare + " != " + _args);
								// The "not" lies before the replaced range, so the splice did not
								// move it.
								int _startOfNot = Ordinal.LastIndexOf(code, "not", _startOfObj);
								code = code.Remove(_startOfNot, "not".Length);
								TextUtilities.CollapseSpaces(ref code);
							}
							else
								code = TextUtilities.ReplaceRange(code, _startOfObj, _closingParenIndex + 1 - _startOfObj, _objectToCompare + " == " + _args);
						}
					}
				}
				else if (TargetData.Instance.FindMethod(_objectToCompare + ".equals", false) == null)
				{
					int _openParenIndex = code.IndexOf('(', _equalsIndex);
					int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
					if (_closingParenIndex > -1)
					{
						string _args = Brackets.TextBetween(code, _openParenIndex, _closingParenIndex);
						if (_args.Length > 0 && TextUtilities.SplitTopLevel(_args, ',', false).Length == 1)
						{
							int _startOfObj = Ordinal.LastIndexOf(code, _objectToCompare, _equalsIndex);
							
							string _arrayType;
							string _arrayIdentifierName;
							string _arrayBrackets;
							if (TypeInference.TryParseVariable(_objectToCompare, out _arrayType, out _arrayIdentifierName, out _arrayBrackets, false, false))
							{
								// Only a bare value-type name, with no identifier or array
								// brackets, counts as a value comparison.
								if (_arrayIdentifierName.Length == 0 && _arrayBrackets.Length == 0 && JavaTypes.IsValueType(_arrayType))
									code = TextUtilities.ReplaceRange(code, _startOfObj, _closingParenIndex + 1 - _startOfObj, _objectToCompare + " == " + _args);
								else
									code = TextUtilities.ReplaceRange(code, _startOfObj, _closingParenIndex + 1 - _startOfObj, _objectToCompare + " is " + _args);
							}
							else
								code = TextUtilities.ReplaceRange(code, _startOfObj, _closingParenIndex + 1 - _startOfObj, _objectToCompare + " is " + _args);
						}
					}
				}
			}
		}
		
		int _toStringIndex = -1;
		while ((_toStringIndex = TextUtilities.IndexOfOutsideLiterals(code, ".toString()", _toStringIndex + 1, false, true)) > -1)
		{
			string _identifier = Expressions.IdentifierBefore(code, _toStringIndex + 1);
			// Skipped when the class defines its own toString, as for clone.
			if (_identifier.Length > 0 && TargetData.Instance.FindMethod(_identifier + ".toString()", true) == null)
			{
				int _startOfObj = Ordinal.LastIndexOf(code, _identifier, _toStringIndex);
				int _nextParenIndex = _toStringIndex + ".toString()".Length;
				code = TextUtilities.ReplaceRange(code, _startOfObj, _nextParenIndex - _startOfObj, "str(" + _identifier + ")");
			}
		}
		
		int _hashCodeIndex = -1;
		while ((_hashCodeIndex = TextUtilities.IndexOfOutsideLiterals(code, ".hashCode()", _hashCodeIndex + 1, false, true)) > -1)
		{
			string _identifier = Expressions.IdentifierBefore(code, _hashCodeIndex + 1);
			if (_identifier.Length > 0 && TargetData.Instance.FindMethod(_identifier + ".hashCode()", true) == null)
			{
				int _startOfObj = Ordinal.LastIndexOf(code, _identifier, _hashCodeIndex);
				int _nextParenIndex = _hashCodeIndex + ".hashCode()".Length;
				// "x.hashCode()" becomes "hash(x)".
				code = TextUtilities.ReplaceRange(code, _startOfObj, _nextParenIndex - _startOfObj, "hash(" + _identifier + ")");
			}
		}
		
		int _getClassIndex = -1;
		// getClass is rewritten without a method check: "x.getClass()" becomes "type(x)".
		while ((_getClassIndex = TextUtilities.IndexOfOutsideLiterals(code, ".getClass()", _getClassIndex + 1, false, true)) > -1)
		{
			string _identifier = Expressions.IdentifierBefore(code, _getClassIndex + 1);
			if (_identifier.Length > 0)
			{
				int _startOfObj = Ordinal.LastIndexOf(code, _identifier, _getClassIndex);
				int _nextParenIndex = _getClassIndex + ".getClass()".Length;
				code = TextUtilities.ReplaceRange(code, _startOfObj, _nextParenIndex - _startOfObj, "type(" + _identifier + ")");
			}
		}
	}
	
	/// <summary>
	/// The order is required. The first two steps leave marker-prefixed DateTimeFromDate() and
	/// DateTimeFromCalendar() names, and ConvertDateTimeMarkers converts the calls that follow them
	/// before removing the markers.
	/// </summary>
	public static void ConvertDateTimeTypes(ref string code, ref bool importDateTime)
	{
		ConvertDateConstructors(ref code, ref importDateTime);
		ConvertLocalDateTimeAndCalendar(ref code, ref importDateTime);
		ConvertDateTimeMarkers(ref code, ref importDateTime);
	}
	
	private static void ConvertDateConstructors(ref string code, ref bool importDateTime)
	{
		// A Date built from 0 becomes the text "new DateTimeFromDate()". Its presence makes the
		// marker step set the import flag.
		code = TextUtilities.ReplaceWord(code, "new java.util.Date(0)", "new DateTimeFromDate()", true, true);
		code = TextUtilities.ReplaceWord(code, "new Date(0)", "new DateTimeFromDate()", true, true);
		
		int _newDateIndex = -1;
		// Handles only the qualified constructor. No arguments gives now(), and three or more are
		// passed to datetime.datetime. One or two arguments are left unchanged.
		while ((_newDateIndex = TextUtilities.IndexOfWord(code, "new java.util.Date(", _newDateIndex + 1, true)) > -1)
		{
			int _openParenIndex = code.IndexOf('(', _newDateIndex);
			int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
			if (_closingParenIndex > -1)
			{
				string _args = Brackets.TextBetween(code, _openParenIndex);
				if (_args.Length == 0)
				{
					code = TextUtilities.ReplaceRange(code, _newDateIndex, _closingParenIndex + 1 - _newDateIndex, "datetime.datetime.now()");
					importDateTime = true;
				}
				else if (TextUtilities.SplitTopLevel(_args, ',', false).Length >= 3)
				{
					code = TextUtilities.ReplaceRange(code, _newDateIndex, _closingParenIndex + 1 - _newDateIndex, "datetime.datetime(" + _args + ")");
					importDateTime = true;
				}
			}
		}
	}
	
	private static void ConvertLocalDateTimeAndCalendar(ref string code, ref bool importDateTime)
	{
		// Every pattern here contains a dot.
		if (code.IndexOf('.') == -1)
			return;
		
		// MIN and MAX are checked outside literals before replacing, so that the import flag is
		// raised only for real uses.
		if (TextUtilities.IndexOfOutsideLiterals(code, "LocalDateTime.MIN", 0, false, true) > -1)
		{
			importDateTime = true;
			code = TextUtilities.ReplaceWord(code, "java.time.LocalDateTime.MIN", "datetime.min", true, true);
			code = TextUtilities.ReplaceWord(code, "LocalDateTime.MIN", "datetime.min", true, true);
		}
		
		if (TextUtilities.IndexOfOutsideLiterals(code, "LocalDateTime.MAX", 0, false, true) > -1)
		{
			importDateTime = true;
			code = TextUtilities.ReplaceWord(code, "java.time.LocalDateTime.MAX", "datetime.max", true, true);
			code = TextUtilities.ReplaceWord(code, "LocalDateTime.MAX", "datetime.max", true, true);
		}
		
		// The qualified form is shortened first, so the loop only needs to match
		// "LocalDateTime.of(".
		code = TextUtilities.ReplaceWord(code, "java.time.LocalDateTime.of(", "LocalDateTime.of(", true, true);
		
		int _localDateTimeOfIndex = -1;
		while ((_localDateTimeOfIndex = TextUtilities.IndexOfWord(code, "LocalDateTime.of(", _localDateTimeOfIndex + 1, true)) > -1)
		{
			int _openParenIndex = code.IndexOf('(', _localDateTimeOfIndex);
			int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
			if (_closingParenIndex > -1)
			{
				string _args = Brackets.TextBetween(code, _openParenIndex);
				if (_args.Length > 0)
				{
					int _len = TextUtilities.SplitTopLevel(_args, ',', false).Length;
					// Only five or six arguments are handled (year through minute, or through
					// second), and they are passed to datetime.datetime in the same order.
					if (_len == 5 || _len == 6)
					{
						code = TextUtilities.ReplaceRange(code, _localDateTimeOfIndex, _closingParenIndex + 1 - _localDateTimeOfIndex, "datetime.datetime(" + _args + ")");
						importDateTime = true;
					}
				}
			}
		}
		
		// As with of, the qualified name is shortened before the single replacement.
		code = TextUtilities.ReplaceWord(code, "java.time.LocalDateTime.now()", "LocalDateTime.now()", true, true);
		
		if (TextUtilities.IndexOfWord(code, "LocalDateTime.now()", 0, true) > -1)
		{
			importDateTime = true;
			code = TextUtilities.ReplaceWord(code, "LocalDateTime.now()", "datetime.datetime.now()", true, true);
		}
		
		// Month constants become the month numbers 1 to 12 that Python's datetime uses.
		if (Ordinal.IndexOf(code, "Month.") > -1)
		{
			code = TextUtilities.ReplaceWord(code, "java.time.Month", "Month", true, true);
			code = TextUtilities.ReplaceWord(code, "Month.JANUARY", "1", true, true);
			code = TextUtilities.ReplaceWord(code, "Month.FEBRUARY", "2", true, true);
			code = TextUtilities.ReplaceWord(code, "Month.MARCH", "3", true, true);
			code = TextUtilities.ReplaceWord(code, "Month.APRIL", "4", true, true);
			code = TextUtilities.ReplaceWord(code, "Month.MAY", "5", true, true);
			code = TextUtilities.ReplaceWord(code, "Month.JUNE", "6", true, true);
			code = TextUtilities.ReplaceWord(code, "Month.JULY", "7", true, true);
			code = TextUtilities.ReplaceWord(code, "Month.AUGUST", "8", true, true);
			code = TextUtilities.ReplaceWord(code, "Month.SEPTEMBER", "9", true, true);
			code = TextUtilities.ReplaceWord(code, "Month.OCTOBER", "10", true, true);
			code = TextUtilities.ReplaceWord(code, "Month.NOVEMBER", "11", true, true);
			code = TextUtilities.ReplaceWord(code, "Month.DECEMBER", "12", true, true);
		}
		
		// DayOfWeek constants become the numbers of Python's weekday(), which counts Monday as 0.
		if (Ordinal.IndexOf(code, "DayOfWeek.") > -1)
		{
			code = TextUtilities.ReplaceWord(code, "java.time.DayOfWeek", "DayOfWeek", true, true);
			code = TextUtilities.ReplaceWord(code, "DayOfWeek.MONDAY", "0", true, true);
			code = TextUtilities.ReplaceWord(code, "DayOfWeek.TUESDAY", "1", true, true);
			code = TextUtilities.ReplaceWord(code, "DayOfWeek.WEDNESDAY", "2", true, true);
			code = TextUtilities.ReplaceWord(code, "DayOfWeek.THURSDAY", "3", true, true);
			code = TextUtilities.ReplaceWord(code, "DayOfWeek.FRIDAY", "4", true, true);
			code = TextUtilities.ReplaceWord(code, "DayOfWeek.SATURDAY", "5", true, true);
			code = TextUtilities.ReplaceWord(code, "DayOfWeek.SUNDAY", "6", true, true);
		}
		
		if (Ordinal.IndexOf(code, "Calendar.") > -1)
		{
			// The getTime() forms come first and the qualified forms before the short ones, so a
			// shorter pattern cannot match inside a longer one and leave ".getTime()" or
			// "java.util." behind.
			code = TextUtilities.ReplaceWord(code, "java.util.Calendar.getInstance().getTime()", Placeholders.DateTimeMarker + " DateTimeFromDate()", true, true);
			code = TextUtilities.ReplaceWord(code, "Calendar.getInstance().getTime()", Placeholders.DateTimeMarker + " DateTimeFromDate()", true, true);
			code = TextUtilities.ReplaceWord(code, "java.util.Calendar.getInstance()", Placeholders.DateTimeMarker + " DateTimeFromCalendar()", true, true);
			code = TextUtilities.ReplaceWord(code, "Calendar.getInstance()", Placeholders.DateTimeMarker + " DateTimeFromCalendar()", true, true);
			
			// Calendar months and weekdays use the same numbering as the Month and DayOfWeek
			// rewrites above, with qualified names replaced before short ones.
			code = TextUtilities.ReplaceWord(code, "java.util.Calendar.JANUARY", "1", true, true);
			code = TextUtilities.ReplaceWord(code, "Calendar.JANUARY", "1", true, true);
			code = TextUtilities.ReplaceWord(code, "java.util.Calendar.FEBRUARY", "2", true, true);
			code = TextUtilities.ReplaceWord(code, "Calendar.FEBRUARY", "2", true, true);
			code = TextUtilities.ReplaceWord(code, "java.util.Calendar.MARCH", "3", true, true);
			code = TextUtilities.ReplaceWord(code, "Calendar.MARCH", "3", true, true);
			code = TextUtilities.ReplaceWord(code, "java.util.Calendar.APRIL", "4", true, true);
			code = TextUtilities.ReplaceWord(code, "Calendar.APRIL", "4", true, true);
			code = TextUtilities.ReplaceWord(code, "java.util.Calendar.MAY", "5", true, true);
			code = TextUtilities.ReplaceWord(code, "Calendar.MAY", "5", true, true);
			code = TextUtilities.ReplaceWord(code, "java.util.Calendar.JUNE", "6", true, true);
			code = TextUtilities.ReplaceWord(code, "Calendar.JUNE", "6", true, true);
			code = TextUtilities.ReplaceWord(code, "java.util.Calendar.JULY", "7", true, true);
			code = TextUtilities.ReplaceWord(code, "Calendar.JULY", "7", true, true);
			code = TextUtilities.ReplaceWord(code, "java.util.Calendar.AUGUST", "8", true, true);
			code = TextUtilities.ReplaceWord(code, "Calendar.AUGUST", "8", true, true);
			code = TextUtilities.ReplaceWord(code, "java.util.Calendar.SEPTEMBER", "9", true, true);
			code = TextUtilities.ReplaceWord(code, "Calendar.SEPTEMBER", "9", true, true);
			code = TextUtilities.ReplaceWord(code, "java.util.Calendar.OCTOBER", "10", true, true);
			code = TextUtilities.ReplaceWord(code, "Calendar.OCTOBER", "10", true, true);
			code = TextUtilities.ReplaceWord(code, "java.util.Calendar.NOVEMBER", "11", true, true);
			code = TextUtilities.ReplaceWord(code, "Calendar.NOVEMBER", "11", true, true);
			code = TextUtilities.ReplaceWord(code, "java.util.Calendar.DECEMBER", "12", true, true);
			code = TextUtilities.ReplaceWord(code, "Calendar.DECEMBER", "12", true, true);
			
			code = TextUtilities.ReplaceWord(code, "java.util.Calendar.MONDAY", "0", true, true);
			code = TextUtilities.ReplaceWord(code, "Calendar.MONDAY", "0", true, true);
			code = TextUtilities.ReplaceWord(code, "java.util.Calendar.TUESDAY", "1", true, true);
			code = TextUtilities.ReplaceWord(code, "Calendar.TUESDAY", "1", true, true);
			code = TextUtilities.ReplaceWord(code, "java.util.Calendar.WEDNESDAY", "2", true, true);
			code = TextUtilities.ReplaceWord(code, "Calendar.WEDNESDAY", "2", true, true);
			code = TextUtilities.ReplaceWord(code, "java.util.Calendar.THURSDAY", "3", true, true);
			code = TextUtilities.ReplaceWord(code, "Calendar.THURSDAY", "3", true, true);
			code = TextUtilities.ReplaceWord(code, "java.util.Calendar.FRIDAY", "4", true, true);
			code = TextUtilities.ReplaceWord(code, "Calendar.FRIDAY", "4", true, true);
			code = TextUtilities.ReplaceWord(code, "java.util.Calendar.SATURDAY", "5", true, true);
			code = TextUtilities.ReplaceWord(code, "Calendar.SATURDAY", "5", true, true);
			code = TextUtilities.ReplaceWord(code, "java.util.Calendar.SUNDAY", "6", true, true);
			code = TextUtilities.ReplaceWord(code, "Calendar.SUNDAY", "6", true, true);
		}
	}
	
	/// <summary>
	/// For each marker, converts the member calls that follow it as calls on a Date or Calendar
	/// value. Once that is done, every marker and its name become "datetime.datetime()".
	/// </summary>
	private static void ConvertDateTimeMarkers(ref string code, ref bool importDateTime)
	{
		if (TextUtilities.IndexOfWord(code, "DateTimeFromDate()", 0, true) > -1)
		{
			importDateTime = true;
			
			int _dateIndex = -1;
			while ((_dateIndex = TextUtilities.IndexOfWord(code, Placeholders.DateTimeMarker + " DateTimeFromDate()", _dateIndex + 1, true)) > -1)
			{
				// A cancelled run stops here with the markers still in the text.
				if (App.IsCancelled)
					return;
				
				// The search begins just after the marker and its space, at the name's empty
				// parentheses, so that the receiver ends at their closing ')'.
				ConvertFollowingMemberAccess(ref code, "java.util.Date", ref _dateIndex, _dateIndex + Placeholders.DateTimeMarker.Length + 1);
			}
			
			code = TextUtilities.ReplaceWord(code, Placeholders.DateTimeMarker + " DateTimeFromDate()", "datetime.datetime()", true, true);
		}
		
		if (TextUtilities.IndexOfWord(code, "DateTimeFromCalendar()", 0, true) > -1)
		{
			importDateTime = true;
			
			int _calendarIndex = -1;
			while ((_calendarIndex = TextUtilities.IndexOfWord(code, Placeholders.DateTimeMarker + " DateTimeFromCalendar()", _calendarIndex + 1, true)) > -1)
			{
				if (App.IsCancelled)
					return;
				
				ConvertFollowingMemberAccess(ref code, "java.util.Calendar", ref _calendarIndex, _calendarIndex + Placeholders.DateTimeMarker.Length + 1);
			}
			
			code = TextUtilities.ReplaceWord(code, Placeholders.DateTimeMarker + " DateTimeFromCalendar()", "datetime.datetime()", true, true);
		}
	}
	
	/// <summary>
	/// Finds the first '(' at or after searchFrom and its closing match. It then hands the text
	/// from startIndex to just past that ')' to VariableType.Convert as a value of typeName, so the
	/// calls chained after it are converted. Convert may move startIndex. If either parenthesis is
	/// missing, nothing happens.
	/// </summary>
	private static void ConvertFollowingMemberAccess(ref string code, string typeName, ref int startIndex, int searchFrom)
	{
		int _openParenIndex = code.IndexOf('(', searchFrom);
		if (_openParenIndex > -1)
		{
			int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
			if (_closingParenIndex > -1)
			{
				int _i = _closingParenIndex + 1;
				
				VariableType _convertedDateTime = new VariableType(typeName, "", "", new ConversionContext());
				_convertedDateTime.Convert(ref code, "", ref startIndex, ref _i, "");
			}
		}
	}
	
	/// <summary>
	/// Each getter becomes the matching datetime attribute, for example "d.getYear()" becomes
	/// "d.year". The first getter that matches at endIndex ends the method.
	/// </summary>
	public static void ConvertDateMethods(ref string code, string identifier, ref int startIndex, ref int endIndex)
	{
		if (endIndex == code.Length)
			return;
		
		if (MethodRewriter.ToProperty(ref code, endIndex, "getYear()", "year"))
			return;
		
		if (MethodRewriter.ToProperty(ref code, endIndex, "getDate()", "day"))
			return;
		
		if (MethodRewriter.ToProperty(ref code, endIndex, "getHours()", "hour"))
			return;
		
		if (MethodRewriter.ToProperty(ref code, endIndex, "getMinutes()", "minute"))
			return;
		
		if (MethodRewriter.ToProperty(ref code, endIndex, "getSeconds()", "second"))
			return;
	}
	
	public static void ConvertCalendarMethods(ref string code, string identifier, ref int startIndex, ref int endIndex)
	{
		if (endIndex == code.Length)
			return;
		
		if (TextUtilities.MatchesAt(code, endIndex, ".getTime()", false, true, true))
		{
			// The value is already a datetime, so ".getTime()" is dropped and the identifier alone
			// remains.
			code = code.Remove(endIndex, ".getTime()".Length);
			return;
		}
		
		if (TextUtilities.MatchesAt(code, endIndex, ".setTime(", false, true, true))
		{
			int _openParenIndex = code.IndexOf('(', endIndex);
			int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
			if (_closingParenIndex > -1)
			{
				string _args = Brackets.TextBetween(code, _openParenIndex, _closingParenIndex);
				if (_args.Length > 0)
				{
					string[] _argsArray = TextUtilities.SplitTopLevel(_args, ',', false);
					if (_argsArray.Length == 1)
						code = TextUtilities.ReplaceRange(code, startIndex, _closingParenIndex + 1 - startIndex, identifier + " = " + _argsArray[0].Trim());
				}
			}
			return;
		}
		
		if (TextUtilities.MatchesAt(code, endIndex, ".setTimeInMillis(System.currentTimeMillis())", false, true, true))
		{
			// Finds the "())" that ends the nested call, +2 points at its final ')'.
			// "c.setTimeInMillis(System.currentTimeMillis())" becomes "c =
			// datetime.datetime.now()".
			int _dotParenIndex = Ordinal.IndexOf(code, "())", endIndex) + 2;
			code = TextUtilities.ReplaceRange(code, endIndex, _dotParenIndex + 1 - endIndex, " = datetime.datetime.now()");
			return;
		}

		// add is handled only when the statement begins with the call, because the result is an
		// assignment to the identifier.
		if (TextUtilities.MatchesAt(code, 0, identifier + ".add(", true, false, true))
		{
			int _openParenIndex = code.IndexOf('(', endIndex);
			int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
			if (_closingParenIndex > -1)
			{
				string _args = Brackets.TextBetween(code, _openParenIndex, _closingParenIndex);
				if (_args.Length > 0)
				{
					string[] _argsArray = TextUtilities.SplitTopLevel(_args, ',', false);
					if (_argsArray.Length == 2)
					{
						string _timeAmt = "";
						// The field may be given as a Calendar constant or as the literal listed
						// with it. "c.add(Calendar.DATE, 3)" becomes "c = c.replace(day = c.day +
						// 3)". An unlisted field leaves the call unchanged.
						switch (_argsArray[0].Trim())
						{
							case "java.util.Calendar.YEAR":
							case "Calendar.YEAR":
							case "1":
								_timeAmt = "year = " + identifier + ".year + " + _argsArray[1].Trim();
								break;
							case "java.util.Calendar.MONTH":
							case "Calendar.MONTH":
							case "2":
								_timeAmt = "month = " + identifier + ".month + " + _argsArray[1].Trim();
								break;
							case "java.util.Calendar.DATE":
							case "Calendar.DATE":
							case "java.util.Calendar.DAY_OF_MONTH":
							case "Calendar.DAY_OF_MONTH":
							case "5":
								_timeAmt = "day = " + identifier + ".day + " + _argsArray[1].Trim();
								break;
							case "java.util.Calendar.HOUR_OF_DAY":
							case "Calendar.HOUR_OF_DAY":
							case "11":
								_timeAmt = "hour = " + identifier + ".hour + " + _argsArray[1].Trim();
								break;
							case "java.util.Calendar.MINUTE":
							case "Calendar.MINUTE":
							case "12":
								_timeAmt = "minute = " + identifier + ".minute + " + _argsArray[1].Trim();
								break;
							case "java.util.Calendar.SECOND":
							case "Calendar.SECOND":
							case "13":
								_timeAmt = "second = " + identifier + ".second + " + _argsArray[1].Trim();
								break;
						}
						
						if (_timeAmt.Length > 0)
							code = TextUtilities.ReplaceRange(code, startIndex, _closingParenIndex + 1 - startIndex, identifier + " = " + identifier + ".replace(" + _timeAmt + ")");
					}
				}
			}
			// Each matched method returns whether or not it was rewritten, so later patterns are
			// not tried on the same call.
			return;
		}
		
		if (TextUtilities.MatchesAt(code, endIndex, ".get(", false, true, true))
		{
			int _openParenIndex = code.IndexOf('(', endIndex);
			int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
			if (_closingParenIndex > -1)
			{
				string _args = Brackets.TextBetween(code, _openParenIndex, _closingParenIndex);
				if (_args.Length > 0 && TextUtilities.SplitTopLevel(_args, ',', false).Length == 1)
				{
					string _timeAmt = "";
					// The argument is compared untrimmed, so it must match a listed spelling
					// exactly. "c.get(Calendar.YEAR)" becomes "c.year".
					switch (_args)
					{
						case "java.util.Calendar.YEAR":
						case "Calendar.YEAR":
						case "1":
							_timeAmt = "year";
							break;
						case "java.util.Calendar.MONTH":
						case "Calendar.MONTH":
						case "2":
							_timeAmt = "month";
							break;
						case "java.util.Calendar.DATE":
						case "Calendar.DATE":
						case "java.util.Calendar.DAY_OF_MONTH":
						case "Calendar.DAY_OF_MONTH":
						case "5":
							_timeAmt = "day";
							break;
						case "java.util.Calendar.HOUR_OF_DAY":
						case "Calendar.HOUR_OF_DAY":
						case "11":
							_timeAmt = "hour";
							break;
						case "java.util.Calendar.MINUTE":
						case "Calendar.MINUTE":
						case "12":
							_timeAmt = "minute";
							break;
						case "java.util.Calendar.SECOND":
						case "Calendar.SECOND":
						case "13":
							_timeAmt = "second";
							break;
					}
					
					if (_timeAmt.Length > 0)
						code = TextUtilities.ReplaceRange(code, endIndex, _closingParenIndex + 1 - endIndex, "." + _timeAmt);
				}
			}
			return;
		}

		if (TextUtilities.MatchesAt(code, endIndex, ".set(", false, true, true))
		{
			int _openParenIndex = code.IndexOf('(', endIndex);
			int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
			if (_closingParenIndex > -1)
			{
				string _args = Brackets.TextBetween(code, _openParenIndex, _closingParenIndex);
				if (_args.Length > 0)
				{
					string[] _argsArray = TextUtilities.SplitTopLevel(_args, ',', false);
					// With three, five or six arguments, the call becomes an assignment from a new
					// datetime: "c.set(y, m, d)" becomes "c = datetime(y, m, d)".
					if (_argsArray.Length == 3 || _argsArray.Length == 5 || _argsArray.Length == 6)
						code = TextUtilities.ReplaceRange(code, endIndex, _closingParenIndex + 1 - endIndex, " = datetime(" + _args + ")");
				}
			}
			return;
		}
	}
	
	/// <summary>
	/// Getters become attributes, plus and minus calls become replace() calls, and compareTo
	/// against 0 becomes a direct comparison.
	/// </summary>
	public static void ConvertLocalDateTimeMethods(ref string code, string identifier, ref int startIndex, ref int endIndex)
	{
		if (endIndex == code.Length)
			return;
		
		if (MethodRewriter.ToProperty(ref code, endIndex, "getYear()", "year"))
			return;
		
		if (MethodRewriter.ToProperty(ref code, endIndex, "getMonthValue()", "month"))
			return;
		
		if (MethodRewriter.ToProperty(ref code, endIndex, "getDayOfMonth()", "day"))
			return;
		
		if (MethodRewriter.ToProperty(ref code, endIndex, "getHour()", "hour"))
			return;
		
		if (MethodRewriter.ToProperty(ref code, endIndex, "getMinute()", "minute"))
			return;
		
		if (MethodRewriter.ToProperty(ref code, endIndex, "getSecond()", "second"))
			return;
		
		// For each unit, the replace keyword is the lower-cased unit name in the singular. For
		// example, plusHours(2) on t builds ".replace(hour = t.hour + 2)".
		foreach (string _timeUnit in timeUnits)
		{
			// Each unit name is appended to "plus" or "minus", so "plusHours(" and the like are
			// matched exactly.
			if (TextUtilities.MatchesAt(code, endIndex, ".plus" + _timeUnit + "(", false, true, true))
			{
				int _openParenIndex = code.IndexOf('(', endIndex);
				int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
				if (_closingParenIndex > -1)
				{
					string _args = Brackets.TextBetween(code, _openParenIndex, _closingParenIndex);
					if (_args.Length > 0 && TextUtilities.SplitTopLevel(_args, ',', false).Length == 1)
					{
						// TrimEnd('s') lowers the unit to the keyword replace() expects, so "Days"
						// gives "day" and "Seconds" gives "second".
						string _hour = _timeUnit.ToLower().TrimEnd('s') + " = " + identifier + "." + _timeUnit.ToLower().TrimEnd('s') + " + " + _args;
						code = TextUtilities.ReplaceRange(code, endIndex, _closingParenIndex + 1 - endIndex, ".replace(" + _hour + ")");
						// The search starts at endIndex, so it finds the '(' of ".replace(" and
						// converts any calls chained after it, such as a getter.
						ConvertFollowingMemberAccess(ref code, "java.time.LocalDateTime", ref startIndex, endIndex);
					}
					// Returns only when the closing parenthesis was found. Otherwise the loop goes
					// on to the next unit.
					return;
				}
			}
			
			if (TextUtilities.MatchesAt(code, endIndex, ".minus" + _timeUnit + "(", false, true, true))
			{
				int _openParenIndex = code.IndexOf('(', endIndex);
				int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
				if (_closingParenIndex > -1)
				{
					string _args = Brackets.TextBetween(code, _openParenIndex, _closingParenIndex);
					if (_args.Length > 0 && TextUtilities.SplitTopLevel(_args, ',', false).Length == 1)
					{
						string _hour = _timeUnit.ToLower().TrimEnd('s') + " = " + identifier + "." + _timeUnit.ToLower().TrimEnd('s') + " - " + _args;
						code = TextUtilities.ReplaceRange(code, endIndex, _closingParenIndex + 1 - endIndex, ".replace(" + _hour + ")");
						ConvertFollowingMemberAccess(ref code, "java.time.LocalDateTime", ref startIndex, endIndex);
					}
					return;
				}
			}
		}

		if (TextUtilities.MatchesAt(code, endIndex, ".compareTo(", false, false, true))
		{
			int _openParenIndex = code.IndexOf('(', endIndex);
			int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
			// There must be text after the call for a comparison against 0 to follow.
			if (_closingParenIndex > -1 && _closingParenIndex + 1 < code.Length)
			{
				string _args = Brackets.TextBetween(code, _openParenIndex, _closingParenIndex);
				if (TextUtilities.SplitTopLevel(_args, ',', false).Length == 1)
				{
					string _restOfExp = code.Substring(_closingParenIndex + 1).TrimStart();
					
					string _comparator = "";
					char _comparatorChar = TextUtilities.NextNonSpaceChar(code, _closingParenIndex + 1);
					// Two-character operators are tested before their one-character prefixes, so
					// "<= 0" is not read as "<".
					if (_comparatorChar == '<')
					{
						if (Ordinal.StartsWith(_restOfExp, "<= 0") || Ordinal.StartsWith(_restOfExp, "<=0"))
							_comparator = "<=";
						else if (Ordinal.StartsWith(_restOfExp, "< 0") || Ordinal.StartsWith(_restOfExp, "<0"))
							_comparator = "<";
					}
					else if (_comparatorChar == '>')
					{
						if (Ordinal.StartsWith(_restOfExp, ">= 0") || Ordinal.StartsWith(_restOfExp, ">=0"))
							_comparator = ">=";
						else if (Ordinal.StartsWith(_restOfExp, "> 0") || Ordinal.StartsWith(_restOfExp, ">0"))
							_comparator = ">";
					}
					else if (_comparatorChar == '=')
					{
						if (Ordinal.StartsWith(_restOfExp, "== 0") || Ordinal.StartsWith(_restOfExp, "==0"))
							_comparator = "==";
					}
					
					if (_comparator.Length > 0)
					{
						// The end is the first '0' after the call. "a.compareTo(b) < 0" becomes "a
						// < b".
						int _endCompare = code.IndexOf('0', _closingParenIndex + 1) + 1;
						code = TextUtilities.ReplaceRange(code, startIndex, _endCompare - startIndex, identifier + " " + _comparator + " " + _args);
					}
				}
			}
			return;
		}
	}

	/// <summary>
	/// Rewrites a Map call that follows the identifier. Each branch returns once its method is
	/// recognised. The contains forms and size leave startIndex and endIndex on the identifier
	/// inside the new text.
	/// </summary>
	public static void ConvertMapMethods(ref string code, string identifier, ref int startIndex, ref int endIndex)
	{
		if (MethodRewriter.GetToIndexer(ref code, identifier, startIndex, "get"))
		{
			// A call on super becomes one on self. endIndex moves back by one, the length
			// difference between the two words.
			if (identifier == "super")
			{
				code = TextUtilities.ReplaceRange(code, startIndex, "super".Length, "self");
				endIndex = endIndex - ("super".Length - "self".Length);
			}
			return;
		}
		
		if (MethodRewriter.SetToIndexer(ref code, identifier, "put"))
		{
			if (identifier == "super")
			{
				code = TextUtilities.ReplaceRange(code, startIndex, "super".Length, "self");
				endIndex = endIndex - ("super".Length - "self".Length);
			}
			return;
		}
		
		if (endIndex < code.Length && TextUtilities.MatchesAt(code, endIndex, ".containsKey(", false, false, true))
		{
			int _openParenIndex = code.IndexOf('(', endIndex);
			int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
			if (_closingParenIndex > -1)
			{
				string _args = Brackets.TextBetween(code, _openParenIndex, _closingParenIndex);
				if (_args.Length > 0 && TextUtilities.SplitTopLevel(_args, ',', false).Length == 1)
				{
					// A preceding '!' becomes "not in". The '!' lies before startIndex, so it is
					// removed after the splice at its original index. "!m.containsKey(k)" becomes
					// "k not in m.keys()".
					if (startIndex > 0 && TextUtilities.PreviousNonSpaceChar(code, startIndex - 1) == '!')
					{
						int _index = code.LastIndexOf('!', startIndex);
						code = TextUtilities.ReplaceRange(code, startIndex, _closingParenIndex + 1 - startIndex, _args + " not in " + identifier + ".keys()");
						code = code.Remove(_index, 1);
					}
					else
						code = TextUtilities.ReplaceRange(code, startIndex, _closingParenIndex + 1 - startIndex, _args + " in " + identifier + ".keys()");
					
					// Finds the identifier again inside its new "m.keys()" text.
					startIndex = Ordinal.IndexOf(code, identifier + ".keys()", startIndex);
					endIndex = startIndex + identifier.Length;
				}
			}
			return;
		}
		
		if (endIndex < code.Length && TextUtilities.MatchesAt(code, endIndex, ".containsValue(", false, false, true))
		{
			int _openParenIndex = code.IndexOf('(', endIndex);
			int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
			if (_closingParenIndex > -1)
			{
				string _args = Brackets.TextBetween(code, _openParenIndex, _closingParenIndex);
				if (_args.Length > 0 && TextUtilities.SplitTopLevel(_args, ',', false).Length == 1)
				{
					// containsValue and contains both test membership in the values:
					// "m.containsValue(v)" becomes "v in m.values()".
					code = TextUtilities.ReplaceRange(code, startIndex, _closingParenIndex + 1 - startIndex, _args + " in " + identifier + ".values()");
					startIndex = Ordinal.IndexOf(code, identifier + ".values()", startIndex);
					endIndex = startIndex + identifier.Length;
				}
			}
			return;
		}
		
		if (endIndex < code.Length && TextUtilities.MatchesAt(code, endIndex, ".contains(", false, false, true))
		{
			int _openParenIndex = code.IndexOf('(', endIndex);
			int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
			if (_closingParenIndex > -1)
			{
				string _args = Brackets.TextBetween(code, _openParenIndex, _closingParenIndex);
				if (_args.Length > 0 && TextUtilities.SplitTopLevel(_args, ',', false).Length == 1)
				{
					code = TextUtilities.ReplaceRange(code, startIndex, _closingParenIndex + 1 - startIndex, _args + " in " + identifier + ".values()");
					startIndex = Ordinal.IndexOf(code, identifier + ".values()", startIndex);
					endIndex = startIndex + identifier.Length;
				}
			}
			return;
		}
		
		if (MethodRewriter.RenameMethod(ref code, endIndex, "remove", "pop", 1))
			return;
		
		if (MethodRewriter.RenameMethod(ref code, endIndex, "clone", "copy", 0))
			return;
		
		if (endIndex < code.Length && TextUtilities.MatchesAt(code, endIndex, ".size()", false, false, true))
		{
			// Assumes ".size()" follows the identifier directly, so the replaced length is the
			// identifier plus ".size()". "m.size()" becomes "len(m)".
			code = TextUtilities.ReplaceRange(code, startIndex, identifier.Length + ".size()".Length, "len(" + identifier + ")");
			startIndex = startIndex + "len(".Length;
			endIndex = startIndex + identifier.Length;
			return;
		}
		
		if (endIndex < code.Length && TextUtilities.MatchesAt(code, endIndex, ".isEmpty()", false, true, true))
		{
			// "!m.isEmpty()" becomes "m", replacing from the '!' on. Without the '!',
			// "m.isEmpty()" becomes "not m".
			if (startIndex > 0 && TextUtilities.PreviousNonSpaceChar(code, startIndex - 1) == '!')
			{
				int _index = code.LastIndexOf('!', startIndex);
				code = TextUtilities.ReplaceRange(code, _index, endIndex + ".isEmpty()".Length - _index, identifier);
				startIndex = _index;
				endIndex = _index + identifier.Length;
			}
			else
			{
				code = TextUtilities.ReplaceRange(code, startIndex, endIndex + ".isEmpty()".Length - startIndex, "not " + identifier);
				startIndex = startIndex + "not ".Length;
				endIndex = startIndex + identifier.Length;
			}
			return;
		}
		
		// After the rename, "m.values()" itself is the receiver for a following collection call,
		// so "m.keySet().size()" ends up as "len(m.keys())".
		if (MethodRewriter.RenameMethod(ref code, endIndex, "values", "values", 0))
		{
			string _arg = identifier + ".values()";
			int _i = endIndex + ".values()".Length;
			ConvertCollectionMethods(ref code, _arg, ref startIndex, ref _i);
			return;
		}
		
		if (MethodRewriter.RenameMethod(ref code, endIndex, "keySet", "keys", 0))
		{
			string _arg = identifier + ".keys()";
			int _i = endIndex + ".keys()".Length;
			ConvertCollectionMethods(ref code, _arg, ref startIndex, ref _i);
			return;
		}
	}
	
	/// <summary>
	/// The indices are passed by value, so moves made here do not reach the caller. Two-argument
	/// add is tried first, because it means insertion at an index.
	/// </summary>
	public static void ConvertIndexedListMethods(ref string code, string identifier, int startIndex, int endIndex)
	{
		if (MethodRewriter.RenameMethod(ref code, endIndex, "add", "insert", 2))
			return;
		
		if (ConvertListSpecificMethods(ref code, identifier, ref startIndex, ref endIndex))
			return;
		
		if (ConvertCollectionMethods(ref code, identifier, ref startIndex, ref endIndex))
			return;
		
		if (MethodRewriter.SetToIndexer(ref code, identifier, "set"))
		{
			if (identifier == "super")
			{
				code = TextUtilities.ReplaceRange(code, startIndex, "super".Length, "self");
				endIndex -= "super".Length - "self".Length;
			}
			return;
		}
		
		if (MethodRewriter.GetToIndexer(ref code, identifier, startIndex, "get"))
		{
			if (identifier == "super")
			{
				code = TextUtilities.ReplaceRange(code, startIndex, "super".Length, "self");
				endIndex -= "super".Length - "self".Length;
			}
			return;
		}
	}
	
	/// <summary>
	/// The list-specific and shared collection forms are tried first, then the indexers, then the
	/// renames. The first pattern that matches ends the method.
	/// </summary>
	public static void ConvertListMethods(ref string code, string identifier, ref int startIndex, ref int endIndex)
	{
		if (ConvertListSpecificMethods(ref code, identifier, ref startIndex, ref endIndex))
			return;
		
		if (ConvertCollectionMethods(ref code, identifier, ref startIndex, ref endIndex))
			return;
		
		if (MethodRewriter.SetToIndexer(ref code, identifier, "set"))
		{
			if (identifier == "super")
			{
				code = TextUtilities.ReplaceRange(code, startIndex, "super".Length, "self");
				endIndex = endIndex - ("super".Length - "self".Length);
			}
			return;
		}
		
		if (MethodRewriter.GetToIndexer(ref code, identifier, startIndex, "get"))
		{
			if (identifier == "super")
			{
				code = TextUtilities.ReplaceRange(code, startIndex, "super".Length, "self");
				endIndex = endIndex - ("super".Length - "self".Length);
			}
			return;
		}
		
		if (MethodRewriter.RenameMethod(ref code, endIndex, "addAll", "extend", 1))
			return;
		
		if (MethodRewriter.RenameMethod(ref code, endIndex, "clone", "copy", 0))
			return;
		
		if (endIndex < code.Length && TextUtilities.MatchesAt(code, endIndex, ".add(", false, true, true))
		{
			int _openParenIndex = code.IndexOf('(', endIndex);
			string _args = Brackets.InnerText(code, _openParenIndex);
			if (_args.Length > 0)
			{
				// One argument appends to the end. Two arguments (index, value) match the order of
				// Python's insert.
				string[] _argsArray = TextUtilities.SplitTopLevel(_args, ',', false);
				if (_argsArray.Length == 1)
				{
					code = TextUtilities.ReplaceRange(code, endIndex, ".add".Length, ".append");
					return;
				}
				else if (_argsArray.Length == 2)
					code = TextUtilities.ReplaceRange(code, endIndex, ".add".Length, ".insert");
			}
			return;
		}
	}
	
	/// <summary>
	/// Returns true when one of its patterns follows the identifier, even if the call was not
	/// rewritten, so that callers stop trying other patterns.
	/// </summary>
	public static bool ConvertCollectionMethods(ref string code, string identifier, ref int startIndex, ref int endIndex)
	{
		if (endIndex < code.Length && TextUtilities.MatchesAt(code, endIndex, ".isEmpty()", false, true, true))
		{
			if (startIndex > 0 && TextUtilities.PreviousNonSpaceChar(code, startIndex - 1) == '!')
			{
				int _index = code.LastIndexOf('!', startIndex);
				code = TextUtilities.ReplaceRange(code, _index, endIndex + ".isEmpty()".Length - _index, identifier);
				startIndex = _index;
				endIndex = _index + identifier.Length;
			}
			else
			{
				// "l.isEmpty()" becomes "not l", and startIndex moves past "not " onto the
				// identifier.
				code = TextUtilities.ReplaceRange(code, startIndex, endIndex + ".isEmpty()".Length - startIndex, "not " + identifier);
				startIndex = startIndex + "not ".Length;
				endIndex = startIndex + identifier.Length;
			}
			return true;
		}
		
		if (endIndex < code.Length && TextUtilities.MatchesAt(code, endIndex, ".size()", false, false, true))
		{
			code = TextUtilities.ReplaceRange(code, startIndex, identifier.Length + ".size()".Length, "len(" + identifier + ")");
			startIndex = startIndex + "len(".Length;
			endIndex = startIndex + identifier.Length;
			return true;
		}
		
		if (endIndex < code.Length && TextUtilities.MatchesAt(code, endIndex, ".contains(", false, true, true))
		{
			int _openParenIndex = code.IndexOf('(', endIndex);
			int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
			if (_closingParenIndex > -1)
			{
				string _args = Brackets.TextBetween(code, _openParenIndex, _closingParenIndex);
				if (_args.Length > 0 && TextUtilities.SplitTopLevel(_args, ',', false).Length == 1)
					code = TextUtilities.ReplaceRange(code, startIndex, _closingParenIndex + 1 - startIndex, _args + " in " + identifier);
			}
			return true;
		}
		
		return false;
	}
	
	private static bool ConvertListSpecificMethods(ref string code, string identifier, ref int startIndex, ref int endIndex)
	{
		if (endIndex < code.Length && TextUtilities.MatchesAt(code, endIndex, ".indexOf(", false, true, true))
		{
			int _openParenIndex = code.IndexOf('(', endIndex);
			int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
			if (_closingParenIndex > -1)
			{
				string _args = Brackets.TextBetween(code, _openParenIndex, _closingParenIndex);
				if (_args.Length > 0 && TextUtilities.SplitTopLevel(_args, ',', false).Length == 1)
					code = TextUtilities.ReplaceRange(code, startIndex, _closingParenIndex + 1 - startIndex, "(" + identifier + ".index(" + _args + ") if " + _args + " in " + identifier + " else -1)");
			}
			return true;
		}
		
		if (endIndex < code.Length && TextUtilities.MatchesAt(code, endIndex, ".remove(", false, true, true))
		{
			int _openParenIndex = code.IndexOf('(', endIndex);
			string _args = Brackets.TextBetween(code, _openParenIndex);
			if (_args.Length > 0 && TextUtilities.SplitTopLevel(_args, ',', false).Length == 1)
			{
				// An integral argument removes by position, like Java's remove(int), and becomes
				// pop. Any other argument removes by value and keeps the name remove.
				if (TypeInference.IsIntegral(_args))
					code = TextUtilities.ReplaceRange(code, endIndex, ".remove".Length, ".pop");
				else
					code = TextUtilities.ReplaceRange(code, endIndex, ".remove".Length, ".remove");
				// Returns only when there is a single argument. Otherwise the Collections checks
				// below are still tried.
				return true;
			}
		}
		
		// Handles a call that wraps the identifier, checking the text before startIndex. The list
		// must be the sole argument.
		if (startIndex > 0 && TextUtilities.MatchesBefore(code, startIndex - 1, "Collections.reverse(", false, true, true))
		{
			int _openParenIndex = code.LastIndexOf('(', startIndex);
			int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
			if (_closingParenIndex > -1 && Brackets.TextBetween(code, _openParenIndex, _closingParenIndex) == identifier)
			{
				int _startOfStatement;
				// The qualified form is checked so the replacement starts at "java" rather than at
				// "Collections".
				if (TextUtilities.MatchesBefore(code, startIndex - 1, "java.util.Collections.reverse(", false, true, true))
					_startOfStatement = Ordinal.LastIndexOf(code, "java", startIndex);
				else
					_startOfStatement = Ordinal.LastIndexOf(code, "Collections", startIndex);
				code = TextUtilities.ReplaceRange(code, _startOfStatement, _closingParenIndex + 1 - _startOfStatement, identifier + ".reverse()");
				// Finds the identifier again at the start of the new "l.reverse()" text.
				startIndex = TextUtilities.IndexOfWord(code, identifier, _startOfStatement, true);
				endIndex = startIndex + identifier.Length;
				return true;
			}
		}
		
		if (startIndex > 0 && TextUtilities.MatchesBefore(code, startIndex - 1, "Collections.sort(", false, true, true))
		{
			int _openParenIndex = code.LastIndexOf('(', startIndex);
			int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
			if (_closingParenIndex > -1)
			{
				string[] _args = TextUtilities.SplitTopLevel(Brackets.TextBetween(code, _openParenIndex, _closingParenIndex), ',', false);
				if (_args.Length == 1 && _args[0].Trim() == identifier)
				{
					int _startOfStatement;
					if (TextUtilities.MatchesBefore(code, startIndex - 1, "java.util.Collections.sort(", false, true, true))
						_startOfStatement = Ordinal.LastIndexOf(code, "java", startIndex);
					else
						_startOfStatement = Ordinal.LastIndexOf(code, "Collections", startIndex);
					code = TextUtilities.ReplaceRange(code, _startOfStatement, _closingParenIndex + 1 - _startOfStatement, identifier + ".sort()");
					startIndex = TextUtilities.IndexOfWord(code, identifier, _startOfStatement, true);
					endIndex = startIndex + identifier.Length;
					return true;
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// String.valueOf becomes str. String.format with a literal format becomes a str.format call,
	/// and with no other arguments the wrapper is removed.
	/// </summary>
	public static void ConvertStringStaticMethods(ref string code)
	{
		//conversion for "Type.valueOf"
		MethodRewriter.RenameStaticCall(ref code, "String.valueOf", "str", 1);
		
		int _stringFormatIndex = -1;
		while ((_stringFormatIndex = TextUtilities.IndexOfWord(code, "String.format(", _stringFormatIndex + 1, true)) > -1)
		{
			if (App.IsCancelled)
				return;
			
			int _openParenIndex = code.IndexOf('(', _stringFormatIndex);
			int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
			// A missing closing parenthesis ends the whole pass, not just this call.
			if (_closingParenIndex == -1)
				return;
			
			string _args = Brackets.TextBetween(code, _openParenIndex, _closingParenIndex);
			if (_args.Length == 0)
				continue;
			
			string[] _argsArray = TextUtilities.SplitTopLevel(_args, ',', false);
			
			if (_argsArray.Length == 1)
			{
				// The parts are removed from right to left, so the earlier indices are still
				// valid: "String.format(s)" becomes "s".
				code = code.Remove(_closingParenIndex, 1);
				code = code.Remove(_openParenIndex, 1);
				code = code.Remove(_stringFormatIndex, "String.format".Length);
			}
			else
			{
				string _formatString = _argsArray[0].Trim();
				
				//check whether argument is a string literal
				if (Ordinal.StartsWith(_formatString, "\""))
				{
					string _formatStr = ConvertFormatString(_formatString);
					
					string _result = _formatStr + ".format(";
					for (int _i = 1; _i < _argsArray.Length; _i++)
					{
						if (_i > 1)
							_result += ", ";
						_result += _argsArray[_i].Trim();
					}
					_result += ")";
					
					code = TextUtilities.ReplaceRange(code, _stringFormatIndex, _closingParenIndex + 1 - _stringFormatIndex, _result);
				}
			}
		}
	}
	
	/// <summary>
	/// Turns a quoted Java format string into a str.format template with numbered fields. Returns
	/// "" when the run is cancelled.
	/// </summary>
	private static string ConvertFormatString(string formatString)
	{
		string _result = formatString;
		
		// Literal braces are doubled first, so that str.format prints them and does not take them
		// as fields.
		_result = _result.Replace("{", "{{");
		_result = _result.Replace("}", "}}");
		
		int _placeholderIndex = 1;
		int _valueToFormatIndex = -1;
		// Each '%' is taken in turn. Replacements can change the length, so every search starts
		// just after the position last handled.
		while ((_valueToFormatIndex = _result.IndexOf('%', _valueToFormatIndex + 1)) > -1)
		{
			if (App.IsCancelled)
				return "";
			
			if (_valueToFormatIndex + 1 < _result.Length)
			{
				// "%%" becomes a single '%', which str.format prints as is. The next search starts
				// after it, so it is not read again.
				if (_result[_valueToFormatIndex + 1] == '%')
					_result = _result.Remove(_valueToFormatIndex + 1, 1);
				else
				{
					// The text as it stands before this specifier is parsed. An unsupported type
					// returns it, so earlier specifiers stay converted while this one and any
					// later ones stay in Java form.
					string _copyToCompareLater = _result;
					
					int _endIndex;
					bool _isLeftJustified;
					int _explicitArgIndex;
					string _minimumWidth;
					string _precision;
					bool _zeroPad;
					char _typeSpecifier;
					JavaTypes.ParseFormatSpecifier(ref _result, _valueToFormatIndex, _placeholderIndex, out _endIndex, out _isLeftJustified, out _explicitArgIndex, out _minimumWidth, out _precision, out _zeroPad, out _typeSpecifier);
					
					char _unmodifiedTypeSpecifier;
					bool _abortConversion = false;
					switch (_typeSpecifier)
					{
						case '\0':
							// new char() is '\0', so no type letter is appended.
							_unmodifiedTypeSpecifier = new char();
							break;
						case 's':
							_unmodifiedTypeSpecifier = new char();
							// An 's' gets no type letter. Its precision, which in Java limits the
							// string's width, is not carried over and only adds a note.
							_abortConversion = true;
							break;
						case 'E':
						case 'G':
						case 'X':
						case 'c':
						case 'd':
						case 'e':
						case 'f':
						case 'g':
						case 'o':
						case 'x':
							_unmodifiedTypeSpecifier = _typeSpecifier;
							break;
						default:
							ConversionErrors.AddError(ConversionNoteType.JavaFormatSpecifierCannotBeConverted);
							return _copyToCompareLater;
					}
					
					// Java argument indexes start at 1 and str.format fields at 0, so argument 2
					// becomes field {1}.
					string _format = "{" + (_explicitArgIndex - 1);
					if (_minimumWidth.Length > 0 || _unmodifiedTypeSpecifier != (char)0 || _precision.Length > 0)
					{
						_format += ":";
						
						if (_minimumWidth.Length > 0)
						{
							// The fill character comes before the alignment. A width of 5 with
							// zero padding gives "0>5", and left justification gives "<" instead.
							if (_zeroPad)
								_format += "0";
							
							if (_isLeftJustified)
								_format += "<";
							else
								_format += ">";
							
							// For example, width 5, precision 2 and type 'f', right-aligned, give
							// "{0:>5.2f}".
							_format += _minimumWidth;
						}
						
						if (_precision.Length > 0)
						{
							if (_abortConversion)
								ConversionErrors.AddError(ConversionNoteType.SettingFormatSpecifierMaximumStringWidth);
							else
								_format += "." + _precision;
						}
						
						if (_unmodifiedTypeSpecifier != (char)0)
							_format += _unmodifiedTypeSpecifier;
					}
					_format += "}";
					
					_result = TextUtilities.ReplaceRange(_result, _valueToFormatIndex, _endIndex + 1 - _valueToFormatIndex, _format);
					
					// Numbers the next specifier without an explicit index, for the parser.
					_placeholderIndex++;
				}
			}
		}
		
		return _result;
	}
	
	/// <summary>
	/// Concatenation is handled first, so numeric operands next to the string are wrapped in str()
	/// before the method patterns run. The first pattern that matches ends the method.
	/// </summary>
	public static void ConvertStringMethods(ref string code, string identifier, ref int startIndex, ref int endIndex)
	{
		ConvertStringConcatenation(ref code, identifier, ref startIndex, ref endIndex);
		
		if (endIndex < code.Length)
		{
			if (TextUtilities.MatchesAt(code, endIndex, "==", true, false, true))
			{
				int _startOfCompareOp = Ordinal.IndexOf(code, "==", endIndex);
				// The operator is padded on both sides and CollapseSpaces then reduces any doubled
				// spaces, so "s == t" becomes "s is t".
				code = TextUtilities.ReplaceRange(code, _startOfCompareOp, "==".Length, " is ");
				TextUtilities.CollapseSpaces(ref code);
				return;
			}
			
			if (TextUtilities.MatchesAt(code, endIndex, "!=", true, false, true))
			{
				int _startOfCompareOp = Ordinal.IndexOf(code, "!=", endIndex);
				code = TextUtilities.ReplaceRange(code, _startOfCompareOp, "!=".Length, " is not ");
				TextUtilities.CollapseSpaces(ref code);
				return;
			}
		}
		
		if (MethodRewriter.RenameMethod(ref code, endIndex, "toLowerCase", "casefold", 0))
			return;
		
		if (MethodRewriter.RenameMethod(ref code, endIndex, "toUpperCase", "upper", 0))
			return;
		
		if (MethodRewriter.RenameMethod(ref code, endIndex, "endsWith", "endswith", 1))
			return;
		
		if (MethodRewriter.RenameMethod(ref code, endIndex, "startsWith", "startswith", 1))
			return;
		
		if (MethodRewriter.GetToIndexer(ref code, identifier, startIndex, "charAt"))
			return;
		
		// find and rfind return -1 when the text is absent, as indexOf and lastIndexOf do. The
		// one-argument and two-argument forms are tried separately.
		if (MethodRewriter.RenameMethod(ref code, endIndex, "indexOf", "find", 1))
			return;
		
		if (MethodRewriter.RenameMethod(ref code, endIndex, "indexOf", "find", 2))
			return;
		
		if (MethodRewriter.RenameMethod(ref code, endIndex, "lastIndexOf", "rfind", 1))
			return;
		
		if (MethodRewriter.RenameMethod(ref code, endIndex, "lastIndexOf", "rfind", 2))
			return;
		
		if (endIndex < code.Length && TextUtilities.MatchesAt(code, endIndex, ".isEmpty()", false, true, true))
		{
			if (startIndex > 0 && TextUtilities.PreviousNonSpaceChar(code, startIndex - 1) == '!')
			{
				int _index = code.LastIndexOf('!', startIndex);
				code = TextUtilities.ReplaceRange(code, _index, endIndex + ".isEmpty()".Length - _index, identifier);
				startIndex = _index;
				endIndex = _index + identifier.Length;
			}
			else
			{
				// "s.isEmpty()" becomes "not s", and "!s.isEmpty()" becomes "s".
				code = TextUtilities.ReplaceRange(code, startIndex, endIndex + ".isEmpty()".Length - startIndex, "not " + identifier);
				startIndex = startIndex + "not ".Length;
				endIndex = startIndex + identifier.Length;
			}
			return;
		}
		
		if (endIndex < code.Length && TextUtilities.MatchesAt(code, endIndex, ".contains(", false, true, true))
		{
			int _openParenIndex = code.IndexOf('(', endIndex);
			int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
			if (_closingParenIndex > -1)
			{
				string _args = Brackets.TextBetween(code, _openParenIndex, _closingParenIndex);
				if (_args.Length > 0 && TextUtilities.SplitTopLevel(_args, ',', false).Length == 1)
					code = TextUtilities.ReplaceRange(code, startIndex, _closingParenIndex + 1 - startIndex, _args + " in " + identifier);
			}
			return;
		}
		
		if (MethodRewriter.RenameMethod(ref code, endIndex, "stripLeading", "lstrip", 0))
			return;
		
		if (MethodRewriter.RenameMethod(ref code, endIndex, "stripTrailing", "rstrip", 0))
			return;
		
		if (endIndex < code.Length && TextUtilities.MatchesAt(code, endIndex, ".length()", false, false, true))
		{
			// "s.length()" becomes "len(s)", assuming the call follows the identifier directly.
			code = TextUtilities.ReplaceRange(code, startIndex, identifier.Length + ".length()".Length, "len(" + identifier + ")");
			startIndex = startIndex + "len(".Length;
			endIndex = startIndex + identifier.Length;
			return;
		}
		
		if (endIndex < code.Length && TextUtilities.MatchesAt(code, endIndex, ".substring(", false, true, true))
		{
			int _openParenIndex = code.IndexOf('(', endIndex);
			int _closingParenIndex = Brackets.FindClosing(code, _openParenIndex);
			if (_closingParenIndex > -1)
			{
				string _args = Brackets.TextBetween(code, _openParenIndex);
				if (_args.Length > 0)
				{
					string[] _argsArray = TextUtilities.SplitTopLevel(_args, ',', false);
					// One argument slices to the end: "s.substring(i)" becomes "s[i:]". Two
					// arguments keep the same exclusive end: "s.substring(i, j)" becomes "s[i:j]".
					if (_argsArray.Length == 1)
						code = TextUtilities.ReplaceRange(code, endIndex, _closingParenIndex + 1 - endIndex, "[" + _args + ":]");
					else if (_argsArray.Length == 2)
						code = TextUtilities.ReplaceRange(code, endIndex, _closingParenIndex + 1 - endIndex, "[" + _argsArray[0].Trim() + ":" + _argsArray[1].Trim() + "]");
				}
			}
			return;
		}
	}
	
	/// <summary>
	/// Wraps the numeric operands joined to the string identifier by '+' in str(), because Python
	/// does not add numbers to strings: "n + s" with an int n becomes "str(n) + s".
	/// </summary>
	private static void ConvertStringConcatenation(ref string code, string identifier, ref int startIndex, ref int endIndex)
	{
		char _nextChar;
		if (endIndex < code.Length)
		{
			_nextChar = TextUtilities.NextNonSpaceChar(code, endIndex);
			// A dot after the identifier means a member call, not an operand, so nothing is
			// wrapped.
			if (_nextChar == '.')
				return;
		}
		else
			_nextChar = '\0';
		
		if (startIndex > 0 && TextUtilities.PreviousNonSpaceChar(code, startIndex - 1) == '+')
		{
			char _previousChar = '+';
			int _i = startIndex - 1;
			while (_previousChar == '+')
			{
				if (App.IsCancelled)
					return;
				
				int _index = code.LastIndexOf('+', _i);
				// A '+' at position 0 has no operand before it.
				if (_index == 0)
					break;
				
				string _identifier = Expressions.OperandBefore(code, _index, OperatorPrecedence.MultiplicativeOrHigher).Trim();
				// An operand that still contains '+' means the chain could not be split cleanly,
				// so the walk stops.
				if (_identifier.Length == 0 || Ordinal.Contains(_identifier, '+'))
					break;
				
				int _startIndex = Ordinal.LastIndexOf(code, _identifier, _index);
				
				// The walk stops at the first operand that is not numeric. Operands further left
				// stay as they are.
				if (!TypeInference.IsNumeric(TypeInference.GetExpressionDataType(_identifier)))
					break;
				
				int _origLen = _identifier.Length;
				// Outer parentheses are dropped, so "(a * b)" becomes "str(a * b)" rather than
				// "str((a * b))".
				_identifier = Expressions.StripParentheses(_identifier);
				code = TextUtilities.ReplaceRange(code, _startIndex, _origLen, "str(" + _identifier + ")");
				
				// The wrap shifted the string identifier right, so it is found again after the
				// inserted text.
				startIndex = Ordinal.IndexOf(code, identifier, _startIndex + ("str(" + _identifier + ")").Length);
				endIndex = startIndex + identifier.Length;
				
				if (_startIndex == 0)
					break;
				
				_i = _startIndex - 1;
				_previousChar = TextUtilities.PreviousNonSpaceChar(code, _i);
			}
		}
		
		// A "+=" after the identifier is a compound assignment, not a concatenation to the right.
		if (endIndex < code.Length && !TextUtilities.MatchesAt(code, endIndex, "+=", true, true, true))
		{
			int _startFrom = endIndex;

			while (_nextChar == '+')
			{
				if (App.IsCancelled)
					return;
				
				int _index = code.IndexOf('+', _startFrom);
				// A '+' that ends the code has no operand after it.
				if (_index == code.Length - 1)
					break;
				
				string _identifier = Expressions.OperandAfter(code, _index, OperatorPrecedence.MultiplicativeOrHigher).Trim();
				if (_identifier.Length == 0)
					break;
				
				int _startIndex = Ordinal.IndexOf(code, _identifier, _startFrom);
				int _endIndex = _startIndex + _identifier.Length;
				
				if (!TypeInference.IsNumeric(TypeInference.GetExpressionDataType(_identifier)))
					break;
				
				int _origLen = _identifier.Length;
				_identifier = Expressions.StripParentheses(_identifier);
				code = TextUtilities.ReplaceRange(code, _startIndex, _origLen, "str(" + _identifier + ")");
				// Moves past the wrapped operand: its old end plus the five characters that "str("
				// and ")" add.
				_startFrom = _endIndex + "str()".Length;
				
				if (_startFrom == code.Length)
					break;
				
				_nextChar = TextUtilities.NextNonSpaceChar(code, _startFrom);
			}
		}
	}
	
	/// <summary>
	/// Converts calls on String's static methods, then method calls on string literals and
	/// concatenations that contain one.
	/// </summary>
	public static void ConvertStringLiterals(ref string code)
	{
		foreach (string _stringMethod in StringMethods.StaticMethods)
		{
			int _stringMethodIndex = -1;
			while ((_stringMethodIndex = TextUtilities.IndexOfWord(code, _stringMethod, _stringMethodIndex + 1, true)) > -1)
			{
				if (App.IsCancelled)
					return;
				
				int _nextParenIndex = _stringMethodIndex + _stringMethod.Length;
				
				VariableType _convertedString = new VariableType("String", "", "", new ConversionContext());
				// Each static String call found is converted as a String value starting at that
				// name.
				_convertedString.Convert(ref code, _stringMethod, ref _stringMethodIndex, ref _nextParenIndex, "");
			}
		}
		
		int _stringIndex = -1;
		while ((_stringIndex = TextUtilities.IndexOfOutsideLiterals(code, "\"", _stringIndex + 1, false, true)) > -1)
		{
			if (App.IsCancelled)
				return;
			
			// An unmatched quote ends the pass.
			int _locationOfClosingDoubleQuote = TextUtilities.FindClosingQuote(code, _stringIndex);
			if (_locationOfClosingDoubleQuote == -1)
				return;
			
			string _stringCode = "";
			int _stringCodeStartIndex = -1;
			if (_locationOfClosingDoubleQuote + 1 < code.Length)
			{
				// A dot right after the closing quote means a method is called on the literal
				// itself.
				if (code[_locationOfClosingDoubleQuote + 1] == '.')
				{
					_stringCode = code.Substring(_stringIndex, 1 + _locationOfClosingDoubleQuote - _stringIndex);
					
					_stringCodeStartIndex = _stringIndex;
				}
				else if (TextUtilities.NextNonSpaceChar(code, _locationOfClosingDoubleQuote + 1) == '+' || (_stringIndex > 0 && TextUtilities.PreviousNonSpaceChar(code, _stringIndex - 1) == '+'))
				{
					// Inside a call's argument list, only the literal is taken. Inside a plain
					// grouping parenthesis, the whole group is taken.
					if (Brackets.IsInside(code, _stringIndex, BracketType.Round))
					{
						int _startIndexOfGroup = Brackets.FindOpening(code, _stringIndex, BracketType.Round);
						if (_startIndexOfGroup > 0 && TextUtilities.IsIdentifierChar(TextUtilities.PreviousNonSpaceChar(code, _startIndexOfGroup - 1)))
						{
							_stringCode = code.Substring(_stringIndex, 1 + _locationOfClosingDoubleQuote - _stringIndex); //found quoted string
							
							_stringCodeStartIndex = _stringIndex;
						}
						else
						{
							int _endIndexOfGroup = Brackets.FindClosing(code, _startIndexOfGroup);
							if (_endIndexOfGroup > -1 && _endIndexOfGroup + 1 < code.Length)
							{
								_stringCode = code.Substring(_startIndexOfGroup, 1 + _endIndexOfGroup - _startIndexOfGroup);
								
								_stringCodeStartIndex = _startIndexOfGroup;
							}
						}
					}
					else
					{
						_stringCode = code.Substring(_stringIndex, 1 + _locationOfClosingDoubleQuote - _stringIndex); //found quoted string
						
						_stringCodeStartIndex = _stringIndex;
					}
				}
			}
			
			if (_stringCode.Length > 0 && _stringCodeStartIndex > -1)
			{
				// The literal is swapped for a plain name so that the String conversion handles it
				// like a variable, and then the original text is restored. If that conversion
				// rewrites length() into len(...), "\"abc\".length()" becomes "len(\"abc\")".
				code = TextUtilities.ReplaceRange(code, _stringCodeStartIndex, _stringCode.Length, "uniquetempvar");
				int _endIndex = _stringCodeStartIndex + "uniquetempvar".Length;
				
				VariableType _convertedString = new VariableType("String", "", "", new ConversionContext());
				_convertedString.Convert(ref code, "uniquetempvar", ref _stringCodeStartIndex, ref _endIndex, "");
				
				code = TextUtilities.ReplaceWord(code, "uniquetempvar", _stringCode, true, true);
			}
			
			// Continues after the literal's closing quote, so its contents are not searched again.
			_stringIndex = _locationOfClosingDoubleQuote;
		}
	}
	
	/// <summary>
	/// Holds one Java exception class with its package and Python name, and decides whether a name
	/// found in code refers to that class.
	/// </summary>
	private class ExceptionMapping
	{
		private readonly string packageName;
		private readonly string fullName;
		public readonly string ClassName;
		public readonly string PythonName;
		
		public ExceptionMapping(string packageName, string fullName, string className, string pythonName)
		{
			this.packageName = packageName;
			this.fullName = fullName;
			ClassName = className;
			PythonName = pythonName;
		}

		/// <summary>
		/// A bare name is mapped only when it cannot mean a user type. java.lang classes are always
		/// visible in Java, java.util ones only when the option assumes that import, and any other
		/// class only when it is imported. A qualified name reaches here only after its package has
		/// matched, so it is always mapped.
		/// </summary>
		public string GetPythonName(string name)
		{
			if (name.IndexOf('.') == -1)
			{
				if (TargetData.Instance.IsUserDefinedType(name))
					return "";
				else if (packageName == "java.lang")
					return PythonName;
				else if (App.IsFullEdition && Options.JavaSourceOptions.AssumeJavaUtilImport && packageName == "java.util")
					return PythonName;
				else if (TypeInference.IsImported(name, fullName))
					return PythonName;
				else
					return "";
			}
			else
				return PythonName;
		}
	}
	
	/// <summary>
	/// Plural, capitalised unit names that are appended to "plus" and "minus" when matching
	/// LocalDateTime calls. C# runs static field initializers before the static constructor, so the
	/// list is ready before any method uses it.
	/// </summary>
	private static readonly List<string> timeUnits = new List<string>() { "Years", "Months", "Days", "Hours", "Minutes", "Seconds" };
}
