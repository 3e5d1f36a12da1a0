/// <summary>
/// Fills a message table keyed by MessageType with the text, kind and flag for each conversion
/// message. The shared general messages and the Java and Python sets go in first, followed by
/// entries for Java constructs that have no direct Python counterpart, such as format specifiers,
/// final parameters, synchronized code and annotations.
/// </summary>
internal static class Utilities
{
    public static void AddMessages(System.Collections.Generic.Dictionary<MessageType, MessageInfo> messages)
    {
        CommonMessages.AddGeneralMessages(messages);
        JavaMessages.AddMessages(messages);
        PythonMessages.AddMessages(messages);

        // Dictionary.Add throws ArgumentException on a key that is already present. None of these
        // message types may therefore also be added by the three calls above, and a given
        // dictionary can be filled by this method only once.
        messages.Add(MessageType.JavaFormatSpecifierCannotBeConverted, new MessageInfo("The following line has a Java format specifier which cannot be directly translated to Python:", MessageKind.Task, false));
        messages.Add(MessageType.SettingFormatSpecifierMaximumStringWidth, new MessageInfo("Python does not allow setting maximum string width in format specifiers:", MessageKind.Task, true));
        // These two entries are warnings rather than tasks, as are the throws-clause and
        // constructor entries; every other entry added here uses MessageKind.Task.
        messages.Add(MessageType.JavaIsLetterVsPythonIsAlpha, new MessageInfo("Java \'isLetter\' is not identical to Python \'isalpha\' (review Java and Python documentation):", MessageKind.Warning, true));
        messages.Add(MessageType.JavaIsLetterOrDigitVsPythonIsAlnum, new MessageInfo("Java \'isLetterOrDigit\' is not identical to Python \'isalnum\' (review Java and Python documentation):", MessageKind.Warning, true));
        messages.Add(MessageType.FinalParameter, new MessageInfo("There is no Python equivalent to Java\'s \'final\' parameters:", MessageKind.Task, true));
        messages.Add(MessageType.UnsignedRightShift, new MessageInfo("There is no Python equivalent to Java\'s unsigned right shift operator:", MessageKind.Task, false));
        messages.Add(MessageType.LabelsOrGotos, new MessageInfo("There is no Python equivalent to Java labels and gotos:", MessageKind.Task, false));
        // App.ProductName is read when this method runs, so the stored text holds the name current
        // at that moment, and later changes to it do not update the entries.
        messages.Add(MessageType.JavaImportStaticCouldNotBeConverted, new MessageInfo("Java \'import static\' statements are not converted by " + App.ProductName + ":", MessageKind.Task, false));
        messages.Add(MessageType.SynchronizedMethod, new MessageInfo("Synchronized methods are not converted by " + App.ProductName + ":", MessageKind.Task, true));
        messages.Add(MessageType.SynchronizedBlock, new MessageInfo("Synchronized blocks are not converted by " + App.ProductName + ":", MessageKind.Task, false));
        messages.Add(MessageType.NativeInterface, new MessageInfo("Java Native Interface methods are not converted by " + App.ProductName + ":", MessageKind.Task, false));
        messages.Add(MessageType.ComplexEnum, new MessageInfo("Complex Java enums are not converted by " + App.ProductName + ":", MessageKind.Task, false));
        messages.Add(MessageType.AnnotationInterface, new MessageInfo("There is no Python equivalent to Java annotation interfaces:", MessageKind.Task, false));
        messages.Add(MessageType.Annotations, new MessageInfo("Java annotations have no direct Python equivalent:", MessageKind.Task, true));
        // Unlike the entries around it, this text names the target language through
        // App.TargetLanguageName instead of naming Python, and it too is fixed at the time of the
        // call.
        messages.Add(MessageType.MethodThrowsClause, new MessageInfo("Method \'throws\' clauses are not available in " + App.TargetLanguageName + ":", MessageKind.Warning, true));
        messages.Add(MessageType.LocalClass, new MessageInfo("Local classes are not converted by " + App.ProductName + ":", MessageKind.Task, false));
        messages.Add(MessageType.SwitchExpressionNotConverted, new MessageInfo("The following \'switch expression\' cannot be converted by " + App.ProductName + ":", MessageKind.Task, false));
        messages.Add(MessageType.ConstructorOutsideOfClass, new MessageInfo("The following constructor is declared outside of its associated class:", MessageKind.Warning, true));
    }
}
