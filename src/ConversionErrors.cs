using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// The text, level and placement of one kind of conversion note.
/// </summary>
internal sealed class ErrorConfig
{
    public ErrorConfig(string message, NoteLevel level, bool supportsErrorComments)
    {
        Message = message;
        Level = level;
        SupportsErrorComments = supportsErrorComments;
    }

    public string Message { get; }
    public NoteLevel Level { get; }

    /// <summary>
    /// The note may stand above a line that was converted; the others go with code that was
    /// commented out.
    /// </summary>
    public bool SupportsErrorComments { get; }
}

/// <summary>
/// The conversion notes: the converters add notes while a line is converted, and the passes
/// write them as comments above that line, where the remaining-messages list finds them.
/// </summary>
internal static class ConversionErrors
{
    private static Dictionary<ConversionNoteType, ErrorConfig> _configs;
    private static readonly List<ConversionNoteType> _pending = new List<ConversionNoteType>();

    /// <summary>
    /// The notes written since the count was last reset.
    /// </summary>
    public static int NotesWritten { get; private set; }

    private static Dictionary<ConversionNoteType, ErrorConfig> Configs
    {
        get
        {
            if (_configs == null)
            {
                var configs = new Dictionary<ConversionNoteType, ErrorConfig>();
                ErrorMessages.ConfigureErrors(configs);
                _configs = configs;
            }
            return _configs;
        }
    }

    /// <summary>
    /// The notes that concern any conversion.
    /// </summary>
    public static void ConfigureErrors(Dictionary<ConversionNoteType, ErrorConfig> configs)
    {
        configs.Add(ConversionNoteType.InvalidSyntax, new ErrorConfig("The following line has invalid syntax and could not be converted:", NoteLevel.ToDo, false));
        configs.Add(ConversionNoteType.RecordsNotConverted, new ErrorConfig("Java records are not converted by " + App.ProductName + ":", NoteLevel.ToDo, false));
    }

    public static void ResetCount()
    {
        NotesWritten = 0;
    }

    /// <summary>
    /// Starts a new line: notes not yet written belong to the line before and are dropped.
    /// </summary>
    public static void BeginLine()
    {
        _pending.Clear();
    }

    public static void AddError(ConversionNoteType type)
    {
        if (!_pending.Contains(type))
            _pending.Add(type);
    }

    public static void Add(ConversionNoteType type)
    {
        AddError(type);
    }

    /// <summary>
    /// Writes the pending notes into the text being built.
    /// </summary>
    public static void AppendPending(StringBuilder output)
    {
        WriteNotes(output);
    }

    /// <summary>
    /// Inserts the pending notes as comment lines before the line at index.
    /// </summary>
    public static void InsertPending(List<string> lines, int index, out int insertedCount)
    {
        StringBuilder notes = new StringBuilder();
        WriteNotes(notes);
        string[] noteLines = notes.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        lines.InsertRange(index, noteLines);
        insertedCount = noteLines.Length;
    }

    /// <summary>
    /// Writes the pending notes as Java line comments, which the final pass turns into Python
    /// comments.
    /// </summary>
    public static void WriteNotes(StringBuilder output)
    {
        Write(output, Comments.LineComment);
    }

    /// <summary>
    /// Writes the pending notes as Python comments, for the final pass.
    /// </summary>
    public static void WritePythonNotes(StringBuilder output)
    {
        Write(output, "#");
    }

    private static void Write(StringBuilder output, string commentToken)
    {
        foreach (ConversionNoteType type in _pending)
        {
            ErrorConfig config = Configs.TryGetValue(type, out ErrorConfig found) ? found : new ErrorConfig(type.ToString(), NoteLevel.Note, true);
            AppendLine(output, TextUtilities.CurrentIndent + commentToken + TokenOf(config.Level) + " " + config.Message);
            NotesWritten++;
        }
        _pending.Clear();
    }

    public static string TokenOf(NoteLevel level)
    {
        return level == NoteLevel.ToDo ? Options.Tokens.TaskMessageToken : level == NoteLevel.Warning ? Options.Tokens.WarningMessageToken : Options.Tokens.NoteMessageToken;
    }

    /// <summary>
    /// A line that the main pass could not convert is kept, commented out, under a note that
    /// says why.
    /// </summary>
    public static void ReportException(StringBuilder output, bool isNested, Exception exception)
    {
        AppendLine(output, TextUtilities.CurrentIndent + Comments.LineComment + Options.Tokens.TaskMessageToken + " " + App.ProductName + " could not convert the following line (" + exception.Message + "):");
        AppendLine(output, TextUtilities.CurrentIndent + Comments.LineComment + (isNested ? App.CurrentLine : App.CurrentSourceLine).Trim());
        NotesWritten++;
    }

    /// <summary>
    /// The same for a line that the final pass could not finish.
    /// </summary>
    public static void ReportFailure(StringBuilder output)
    {
        AppendLine(output, TextUtilities.CurrentIndent + "#" + Options.Tokens.TaskMessageToken + " " + App.ProductName + " could not finish converting the following line:");
        AppendLine(output, TextUtilities.CurrentIndent + "#" + App.CurrentLine.Trim());
        NotesWritten++;
    }

    private static void AppendLine(StringBuilder output, string line)
    {
        if (output.Length > 0)
            output.Append(Environment.NewLine);
        output.Append(line);
    }
}

/// <summary>
/// The notes about statements that Python has no form for.
/// </summary>
internal static class StatementErrorMessages
{
    public static void AddErrorMessages(Dictionary<ConversionNoteType, ErrorConfig> configs)
    {
        configs.Add(ConversionNoteType.AssignmentsWithinExpressionsNotConverted, new ErrorConfig("Assignments within expressions are not converted by " + App.ProductName + ":", NoteLevel.ToDo, true));
        configs.Add(ConversionNoteType.ExtractedAssignmentWithinExpression, new ErrorConfig("An assignment within an expression was extracted from the following statement:", NoteLevel.Warning, true));
        configs.Add(ConversionNoteType.MultipleConstructors, new ErrorConfig("Python does not allow multiple constructors - the last __init__ of this class replaces the ones before it:", NoteLevel.ToDo, true));
        configs.Add(ConversionNoteType.MethodOverloads, new ErrorConfig("Python does not allow method overloads - this method was renamed:", NoteLevel.Note, true));
        configs.Add(ConversionNoteType.InstanceOfOperatorPatternVariable, new ErrorConfig("The pattern variable of this 'instanceof' test was assigned separately:", NoteLevel.Note, true));
        configs.Add(ConversionNoteType.SealedInterface, new ErrorConfig("Python has no sealed interfaces - 'sealed' and 'permits' were removed:", NoteLevel.Note, true));
        configs.Add(ConversionNoteType.NonSealedClass, new ErrorConfig("Python has no sealed classes - 'non-sealed' was removed:", NoteLevel.Note, true));
        configs.Add(ConversionNoteType.Strictfp, new ErrorConfig("There is no Python equivalent to Java's 'strictfp':", NoteLevel.Note, true));
        configs.Add(ConversionNoteType.AnonymousInnerClassCouldNotBeConverted, new ErrorConfig("The following anonymous inner class could not be converted:", NoteLevel.ToDo, false));
        configs.Add(ConversionNoteType.OriginalVariableMarkedFinal, new ErrorConfig("The original Java variable was marked 'final':", NoteLevel.Warning, true));
        configs.Add(ConversionNoteType.TypesWithinEnumsAreNotConverted, new ErrorConfig("Types within Java enums are not converted by " + App.ProductName + ":", NoteLevel.ToDo, false));
        configs.Add(ConversionNoteType.FinalCatchParameter, new ErrorConfig("There is no Python equivalent to a 'final' catch parameter:", NoteLevel.Note, true));
        configs.Add(ConversionNoteType.CasePatternVariable, new ErrorConfig("The pattern variable of this 'case' label was assigned separately:", NoteLevel.Note, true));
    }
}

/// <summary>
/// The notes about expressions whose Python meaning may differ.
/// </summary>
internal static class ExpressionErrorMessages
{
    public static void AddErrorMessages(Dictionary<ConversionNoteType, ErrorConfig> configs)
    {
        configs.Add(ConversionNoteType.PossibleIntegerDivision, new ErrorConfig("Java integer division truncates - check whether '//' is needed here:", NoteLevel.Warning, true));
        configs.Add(ConversionNoteType.ThisUsedInAnonymousInnerClass, new ErrorConfig("'this' in an anonymous inner class may refer to another object in the converted code:", NoteLevel.Warning, true));
        configs.Add(ConversionNoteType.GenericSuperConstraint, new ErrorConfig("Python type hints have no lower bound for a generic wildcard ('? super'):", NoteLevel.Note, true));
    }
}
