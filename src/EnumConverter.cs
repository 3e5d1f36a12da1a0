/*
 * Turns a Java enum into a Python Enum class whose members get explicit values. ConvertEnumHeader
 * either comments out an enum that TargetData lists as complex, adding a note, or rewrites the
 * header to "class Name(Enum):" and pushes an EnumBlock. ConvertEnumConstants then writes one
 * "NAME = value" line per constant. The two flags and the last member value persist across the
 * lines of one enum, so Reset must run before the next enum starts.
 */
using JavaToPythonConverter;
using System.Collections.Generic;
using System.Text;

/// <summary>
///   Converts Java enum declarations and their constants to Python enums.
/// </summary>
internal class EnumConverter
{
    /// <summary>
    /// Set once a constant, or a line holding a brace, ends with ';'. Until then, a line with an
    /// unquoted '{' or "-&gt;" is left untouched here.
    /// </summary>
    private bool _terminalSemicolonFound;
    private bool _isComplexEnum;

    public void Reset()
    {
        _isComplexEnum = false;
        _terminalSemicolonFound = false;
        _lastEnumValue = "-1";
    }

    public void ConvertEnumHeader(ref string line, JavaToPythonPasses.ConversionState state, ref SectionType syntaxType, List<string> allLines, int lineIndex, out bool lineConsumed)
    {
        string typeName = JavaSyntax.GetDeclaredTypeName(line);
        string packageName = ConversionContext.Current.PackageName;
        string fullName;
        // TargetData is asked about the full name, e.g. "shapes.Color" for Color in package
        // shapes.
        if (packageName.Length > 0)
            fullName = packageName + "." + typeName;
        else
            fullName = typeName;
        _isComplexEnum = TargetData.Instance.IsComplexEnum(fullName);
        if (_isComplexEnum)
        {
            ConversionErrors.AddError(ConversionNoteType.ComplexEnum);
            StatementReader.CommentOutBlock(ref line, allLines, lineIndex);
            lineConsumed = true;
        }
        else
        {
            lineConsumed = false;
            line = TextUtilities.ReplaceWord(line, JavaKeywords.STATIC_KEYWORD + " ", "", false, true);
            JavaSyntax.RemoveAccessModifiers(ref line);
            // The whole header line is replaced, including any opening brace; only its indentation
            // survives.
            line = TextUtilities.GetIndentation(line) + "class " + typeName + "(Enum):";
            state.BlockStack.Push(new StackedClassOrBlockDescriptor(CodeBlockKind.EnumBlock));
            syntaxType = SectionType.ClassHeader;
        }
    }

    public void ConvertEnumConstants(
        ref string line,
        JavaToPythonPasses.ConversionState state,
        List<string> allLines,
        int lineIndex,
        StringBuilder sb,
        ref string trailingComment,
        out bool lineConsumed,
        out bool lineHandled)
    {
        lineConsumed = false;
        lineHandled = false;

        // Inside a method body of the enum nothing here applies, and both flags stay false.
        if (state.InMethodBody)
        {
            return;
        }

        if (line.Trim().Length != 0 && line.Trim() != "{" && line.Trim() != "}")
        {
            if (!_terminalSemicolonFound)
            {
                if (TextUtilities.IndexOfUnquoted(line, '{', 0) > -1 || TextUtilities.IndexOfUnquoted(line, "->", 0, true, true) > -1)
                {
                    if (TextUtilities.EndsWith(line, ';')) _terminalSemicolonFound = true;
                    return;
                }
            }

            SectionType syntaxType;
            MultiLineParser.ConsumeEnumConstants(ref line, allLines, lineIndex, out string[] enumValues, out bool includesBrace, out syntaxType, _terminalSemicolonFound);
            // A constant that brings in a brace is reported as handled, with no output written.
            if (includesBrace)
            {
                lineHandled = true;
                return;
            }
            if (syntaxType == SectionType.Other && _terminalSemicolonFound)
                return;

            if (syntaxType == SectionType.RecordHeader)
            {
                ConversionErrors.AddError(ConversionNoteType.RecordsNotConverted);
                StatementReader.CommentOutBlock(ref line, allLines, lineIndex);
                lineHandled = true;
                return;
            }

            string indent = TextUtilities.GetIndentation(line);
            // Every constant from one line gets that line's indentation, so "A, B" becomes two
            // member lines.
            for (int j = 0; j < enumValues.Length; j++)
            {
                if (TextUtilities.EndsWith(enumValues[j], ';')) _terminalSemicolonFound = true;
                string enumValue = enumValues[j].Trim().TrimEnd(';', ' ');
                if (enumValue.Length == 0) continue;

                string memberName;
                if (TextUtilities.Contains(enumValue, "@@")) MultiLineParser.RestoreLiterals(ref enumValue, out string _, out bool _, out bool _);
                memberName = Identifiers.GetIdentifierAt(enumValue, 0);
                if (Options.PythonTargetOptions.AllCapsEnumItemNames) memberName = memberName.ToUpper();

                // Example: "RED(3)" gives "RED = 3" and stores "3" for the next implicit value.
                // "RED(3, 4)" gives "RED = 3, 4", a tuple value, and leaves the stored value as it
                // was.
                if (TextUtilities.EndsWith(enumValue, ')')) // Setup initialization constructors
                {
                    int openIndex = Brackets.FindOpening(enumValue, enumValue.Length - 1);
                    if (openIndex > -1)
                    {
                        string arguments = Brackets.TextBetween(enumValue, openIndex, enumValue.Length - 1);
                        if (int.TryParse(arguments, out int number)) _lastEnumValue = number.ToString();
                        enumValue = memberName + " = " + arguments;
                    }
                }
                else
                {
                    // Example: after Reset, "A" gets Increment of "-1". "B = 5" stores "5", so a
                    // following "C" gets Increment of "5".
                    int equalsIndex = enumValue.IndexOf("=");
                    if (equalsIndex == -1)
                    {
                        string nextValue = NumericLiterals.Increment(_lastEnumValue);
                        enumValue = memberName + " = " + nextValue;
                        _lastEnumValue = nextValue;
                    }
                    else
                    {
                        _lastEnumValue = enumValue.Substring(equalsIndex + 1).Trim();
                        enumValue = memberName + " = " + _lastEnumValue;
                    }
                }
                sb.Append("\r\n" + indent + enumValue);
            }
            // The trailing comment follows the last member line only and is then cleared.
            if (trailingComment.Length > 0)
            {
                sb.Append(" " + PyFormatting.HashStr + trailingComment);
                trailingComment = "";
            }
            // The line counts as consumed only once members were written; blank lines and lone
            // brace lines leave both flags false.
            lineConsumed = true;
        }
    }

    /// <summary>
    /// Kept as text so a non-numeric explicit value can still be stored; it is passed to
    /// NumericLiterals.Increment for the next member.
    /// </summary>
    private string _lastEnumValue = "-1";
}
