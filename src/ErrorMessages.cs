using System.Collections.Generic;

internal static class ErrorMessages
{
    /// <summary>
    /// Fills the map of error kinds to their message, level and whether the error may be emitted as
    /// a comment. Dictionary.Add throws on a duplicate key, so each ConversionError may be
    /// registered only once across this method and the three helpers it calls first.
    /// </summary>
    public static void ConfigureErrors(Dictionary<ConversionError, ErrorConfig> errorConfigs)
    {
        // The shared and statement/expression messages are registered before the Python-specific
        // ones; any key repeated below would throw at this point of setup.
        ConversionErrors.ConfigureErrors(errorConfigs);
        StatementErrorMessages.AddErrorMessages(errorConfigs);
        ExpressionErrorMessages.AddErrorMessages(errorConfigs);
        errorConfigs.Add(ConversionError.JavaFormatSpecifierCannotBeConverted, new ErrorConfig(
            "The following line has a Java format specifier which cannot be directly translated to Python:",
            ConversionErrorLevel.ToDo,
            false));
        errorConfigs.Add(ConversionError.SettingFormatSpecifierMaximumStringWidth, new ErrorConfig(
            "Python does not allow setting maximum string width in format specifiers:",
            ConversionErrorLevel.ToDo,
            supportsErrorComments: true));
        errorConfigs.Add(ConversionError.JavaIsLetterVsPythonIsAlpha, new ErrorConfig(
            "Java 'isLetter' is not identical to Python 'isalpha' (review Java and Python documentation):",
            ConversionErrorLevel.Warning,
            supportsErrorComments: true));
        errorConfigs.Add(ConversionError.JavaIsLetterOrDigitVsPythonIsAlnum, new ErrorConfig(
            "Java 'isLetterOrDigit' is not identical to Python 'isalnum' (review Java and Python documentation):",
            ConversionErrorLevel.Warning,
            supportsErrorComments: true));
        errorConfigs.Add(ConversionError.FinalParameter, new ErrorConfig(
            "There is no Python equivalent to Java's 'final' parameters:",
            ConversionErrorLevel.ToDo,
            supportsErrorComments: true));
        errorConfigs.Add(ConversionError.UnsignedRightShift, new ErrorConfig(
            "There is no Python equivalent to Java's unsigned right shift operator:",
            ConversionErrorLevel.ToDo,
            supportsErrorComments: false));
        errorConfigs.Add(ConversionError.LabelsOrGotos, new ErrorConfig(
            "There is no Python equivalent to Java labels and gotos:",
            ConversionErrorLevel.ToDo,
            supportsErrorComments: false));
        errorConfigs.Add(ConversionError.JavaImportStaticCouldNotBeConverted, new ErrorConfig(
            "Java 'import static' statements are not converted by " + App.ProductName + ":",
            ConversionErrorLevel.ToDo,
            supportsErrorComments: false));
        errorConfigs.Add(ConversionError.SynchronizedMethod, new ErrorConfig(
            "Synchronized methods are not converted by " + App.ProductName + ":",
            ConversionErrorLevel.ToDo,
            supportsErrorComments: true));
        errorConfigs.Add(ConversionError.SynchronizedBlock, new ErrorConfig(
            "Synchronized blocks are not converted by " + App.ProductName + ":",
            ConversionErrorLevel.ToDo,
            supportsErrorComments: false));
        errorConfigs.Add(ConversionError.NativeInterface, new ErrorConfig(
            "Java Native Interface methods are not converted by " + App.ProductName + ":",
            ConversionErrorLevel.ToDo,
            supportsErrorComments: false));
        errorConfigs.Add(ConversionError.BlockLambda, new ErrorConfig(
            "Only expression lambdas are converted by " + App.ProductName + ":",
            ConversionErrorLevel.ToDo,
            supportsErrorComments: false));
        errorConfigs.Add(ConversionError.ComplexEnum, new ErrorConfig(
            "Complex Java enums are not converted by " + App.ProductName + ":",
            ConversionErrorLevel.ToDo,
            supportsErrorComments: false));
        errorConfigs.Add(ConversionError.AnnotationInterface, new ErrorConfig(
            "There is no Python equivalent to Java annotation interfaces:",
            ConversionErrorLevel.ToDo,
            supportsErrorComments: false));
        errorConfigs.Add(ConversionError.Annotations, new ErrorConfig(
            "Java annotations have no direct Python equivalent:",
            ConversionErrorLevel.ToDo,
            supportsErrorComments: true));
        // Uses the current target language name rather than the product name, because the message
        // is about the language and not the tool.
        errorConfigs.Add(ConversionError.MethodThrowsClause, new ErrorConfig(
            "Method 'throws' clauses are not available in " + App.CurrentLanguageName + ":",
            ConversionErrorLevel.Warning,
            supportsErrorComments: true));
        errorConfigs.Add(ConversionError.LocalClass, new ErrorConfig(
            "Local classes are not converted by " + App.ProductName + ":",
            ConversionErrorLevel.ToDo,
            supportsErrorComments: false));
        errorConfigs.Add(ConversionError.SwitchExpressionNotConverted, new ErrorConfig(
            "The following 'switch expression' cannot be converted by " + App.ProductName + ":",
            ConversionErrorLevel.ToDo,
            supportsErrorComments: false));
        // Only a warning: the constructor is still converted, just away from its class.
        errorConfigs.Add(ConversionError.ConstructorOutsideOfClass, new ErrorConfig(
            "The following constructor is declared outside of its associated class:",
            ConversionErrorLevel.Warning,
            supportsErrorComments: true));
    }
}
