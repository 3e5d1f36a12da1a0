/*
 * Fills the map from each conversion note kind to its message, its note level and whether it
 * supports error comments. The shared, statement and expression entries go in first, then the
 * kinds added here. Messages that name the product or language read App at the moment of the call.
 */
using System.Collections.Generic;

internal static class ErrorMessages
{
    /// <summary>
    /// Dictionary.Add throws ArgumentException on a key already present. Calling this twice on one
    /// map, or an earlier call that already added one of these kinds, makes it throw.
    /// </summary>
    public static void ConfigureErrors(Dictionary<ConversionNoteType, ErrorConfig> errorConfigs)
    {
        ConversionErrors.ConfigureErrors(errorConfigs);
        StatementErrorMessages.AddErrorMessages(errorConfigs);
        ExpressionErrorMessages.AddErrorMessages(errorConfigs);
        // Here the third argument is given positionally; the entries below name it
        // supportsErrorComments.
        errorConfigs.Add(ConversionNoteType.JavaFormatSpecifierCannotBeConverted, new ErrorConfig(
            "The following line has a Java format specifier which cannot be directly translated to Python:",
            NoteLevel.ToDo,
            false));
        errorConfigs.Add(ConversionNoteType.SettingFormatSpecifierMaximumStringWidth, new ErrorConfig(
            "Python does not allow setting maximum string width in format specifiers:",
            NoteLevel.ToDo,
            supportsErrorComments: true));
        errorConfigs.Add(ConversionNoteType.JavaIsLetterVsPythonIsAlpha, new ErrorConfig(
            "Java 'isLetter' is not identical to Python 'isalpha' (review Java and Python documentation):",
            NoteLevel.Warning,
            supportsErrorComments: true));
        errorConfigs.Add(ConversionNoteType.JavaIsLetterOrDigitVsPythonIsAlnum, new ErrorConfig(
            "Java 'isLetterOrDigit' is not identical to Python 'isalnum' (review Java and Python documentation):",
            NoteLevel.Warning,
            supportsErrorComments: true));
        errorConfigs.Add(ConversionNoteType.FinalParameter, new ErrorConfig(
            "There is no Python equivalent to Java's 'final' parameters:",
            NoteLevel.ToDo,
            supportsErrorComments: true));
        errorConfigs.Add(ConversionNoteType.UnsignedRightShift, new ErrorConfig(
            "There is no Python equivalent to Java's unsigned right shift operator:",
            NoteLevel.ToDo,
            supportsErrorComments: false));
        errorConfigs.Add(ConversionNoteType.LabelsOrGotos, new ErrorConfig(
            "There is no Python equivalent to Java labels and gotos:",
            NoteLevel.ToDo,
            supportsErrorComments: false));
        errorConfigs.Add(ConversionNoteType.JavaImportStaticCouldNotBeConverted, new ErrorConfig(
            "Java 'import static' statements are not converted by " + App.ProductName + ":",
            NoteLevel.ToDo,
            supportsErrorComments: false));
        errorConfigs.Add(ConversionNoteType.SynchronizedMethod, new ErrorConfig(
            "Synchronized methods are not converted by " + App.ProductName + ":",
            NoteLevel.ToDo,
            supportsErrorComments: true));
        errorConfigs.Add(ConversionNoteType.SynchronizedBlock, new ErrorConfig(
            "Synchronized blocks are not converted by " + App.ProductName + ":",
            NoteLevel.ToDo,
            supportsErrorComments: false));
        errorConfigs.Add(ConversionNoteType.NativeInterface, new ErrorConfig(
            "Java Native Interface methods are not converted by " + App.ProductName + ":",
            NoteLevel.ToDo,
            supportsErrorComments: false));
        errorConfigs.Add(ConversionNoteType.BlockLambda, new ErrorConfig(
            "Only expression lambdas are converted by " + App.ProductName + ":",
            NoteLevel.ToDo,
            supportsErrorComments: false));
        // This is the note EnumConverter adds when it comments out a complex enum.
        errorConfigs.Add(ConversionNoteType.ComplexEnum, new ErrorConfig(
            "Complex Java enums are not converted by " + App.ProductName + ":",
            NoteLevel.ToDo,
            supportsErrorComments: false));
        errorConfigs.Add(ConversionNoteType.AnnotationInterface, new ErrorConfig(
            "There is no Python equivalent to Java annotation interfaces:",
            NoteLevel.ToDo,
            supportsErrorComments: false));
        errorConfigs.Add(ConversionNoteType.Annotations, new ErrorConfig(
            "Java annotations have no direct Python equivalent:",
            NoteLevel.ToDo,
            supportsErrorComments: true));
        // This message uses App.CurrentLanguageName rather than the product name, read when the
        // entry is built.
        errorConfigs.Add(ConversionNoteType.MethodThrowsClause, new ErrorConfig(
            "Method 'throws' clauses are not available in " + App.CurrentLanguageName + ":",
            NoteLevel.Warning,
            supportsErrorComments: true));
        errorConfigs.Add(ConversionNoteType.LocalClass, new ErrorConfig(
            "Local classes are not converted by " + App.ProductName + ":",
            NoteLevel.ToDo,
            supportsErrorComments: false));
        errorConfigs.Add(ConversionNoteType.SwitchExpressionNotConverted, new ErrorConfig(
            "The following 'switch expression' cannot be converted by " + App.ProductName + ":",
            NoteLevel.ToDo,
            supportsErrorComments: false));
        errorConfigs.Add(ConversionNoteType.ConstructorOutsideOfClass, new ErrorConfig(
            "The following constructor is declared outside of its associated class:",
            NoteLevel.Warning,
            supportsErrorComments: true));
    }
}
