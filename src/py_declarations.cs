/*
 * Declares the enums and the one interface that the rest of the program uses to tag functional
 * interface kinds, operator precedence, conversion notes, doc tags, search scopes, section kinds,
 * note levels and code versions. Every enum here uses implicit values, so each member's number is
 * its position counted from 0, and the default value of each enum is its first member.
 * IIndexedText pairs a read-only Index with its Text.
 */
using System;

//This file contains declarations of the enums
//that are used in the program

//the Java functional interface types
internal enum FunctionalInterfaceType
{
    /// <summary>
    /// None is 0, so an unset field of this type reads as None; the remaining members follow the
    /// java.util.function interface names.
    /// </summary>
    None,
    Consumer,
    BiConsumer,
    IntConsumer,
    DoubleConsumer,
    LongConsumer,
    ObjIntConsumer,
    ObjDoubleConsumer,
    ObjLongConsumer,
    Predicate,
    BiPredicate,
    IntPredicate,
    DoublePredicate,
    LongPredicate,
    Supplier,
    LongSupplier,
    DoubleSupplier,
    BooleanSupplier,
    IntSupplier,
    BinaryOperator,
    UnaryOperator,
    DoubleBinaryOperator,
    DoubleUnaryOperator,
    IntBinaryOperator,
    IntUnaryOperator,
    LongBinaryOperator,
    LongUnaryOperator,
    Function,
    BiFunction,
    IntFunction,
    DoubleFunction,
    LongFunction,
    DoubleToIntFunction,
    DoubleToLongFunction,
    IntToDoubleFunction,
    IntToLongFunction,
    LongToDoubleFunction,
    LongToIntFunction,
    ToDoubleBiFunction,
    ToDoubleFunction,
    ToIntBiFunction,
    ToIntFunction,
    ToLongBiFunction,
    ToLongFunction
}

//operator precedence values
internal enum OperatorPrecedence
{
    /// <summary>
    /// Implicit values run from UnaryOps at 0 to None at 10, so inserting or reordering members
    /// shifts every later value.
    /// </summary>
    UnaryOps,
    MultiplicativeOrHigher,
    VBIntegerDivisionOrHigher,
    VBModulusOrHigher,
    AdditiveOrHigher,
    BitShiftsOrHigher,
    RelationalOrHigher,
    EqualityOrHigher,
    BitwiseOrHigher,
    LogicalOrHigher,
    None
};

internal enum ConversionNoteType
{
    InvalidSyntax,
    AssignmentsWithinExpressionsNotConverted,
    ExtractedAssignmentWithinExpression,
    PossibleIntegerDivision,
    MultipleConstructors,
    InstanceOfOperatorPatternVariable,
    SealedInterface,
    NonSealedClass,
    ThisUsedInAnonymousInnerClass,
    Strictfp,
    AnonymousInnerClassCouldNotBeConverted,
    OriginalVariableMarkedFinal,
    TypesWithinEnumsAreNotConverted,
    GenericSuperConstraint,
    FinalCatchParameter,
    CasePatternVariable,
    RecordsNotConverted,
    JavaFormatSpecifierCannotBeConverted,
    SettingFormatSpecifierMaximumStringWidth,
    JavaIsLetterVsPythonIsAlpha,
    JavaIsLetterOrDigitVsPythonIsAlnum,
    FinalParameter,
    UnsignedRightShift,
    LabelsOrGotos,
    JavaImportStaticCouldNotBeConverted,
    SynchronizedMethod,
    SynchronizedBlock,
    NativeInterface,
    BlockLambda,
    ComplexEnum,
    Annotations,
    AnnotationInterface,
    LocalClass,
    MethodThrowsClause,
    SwitchExpressionNotConverted,
    ConstructorOutsideOfClass,
    MethodOverloads
}

internal enum DocTagType
{
    DocNone,
    DocSummary,
    DocParameter,
    DocException,
    DocThrows,
    DocReturns,
    DocSeeAlso,
    DocDeprecated
}

internal enum MemberSearchScope { None, TypesAndStaticMembers, BaseClasses, Members, BaseInterfaceMembers, BaseClassMembers, FieldInitializers, Methods };

//tag used to identify what kind of section each one is
internal enum SectionType
{
    Other, //a section that isn't one of the others
    AbstractMethodHeader, //abstract method in an interface declaration
    APIDeclaration,
    MethodHeader,
    ClassHeader,
    InterfaceHeader,
    EnumHeader,
    RecordHeader,
    AnnotationType,
    FieldDeclaration,
    ImportStatement,
    PackageStatement
}

internal enum NoteLevel { Note, Warning, ToDo };

internal enum MemberKind { None, Fields, Methods, Properties };

internal enum IndexerTargetType
{
    /// <summary>
    /// ArrayObjectType is 0, so it, not None, is this enum's default value; None sits last at 3.
    /// </summary>
    ArrayObjectType,
    MemberSetType,
    NonGenericTypeWithIndexer,
    None
};

//Which kind of code to put the replacement inside - original or converted
internal enum CodeVersion { OriginalCode, ConvertedCode };

/// <summary>
/// Both members are get-only, so implementers expose a position and its text, and this interface
/// offers no way to change them.
/// </summary>
internal interface IIndexedText
{
    Int32 Index { get; }
    String Text { get; }
}

/// <summary>
/// Declares only None, which is 0.
/// </summary>
internal enum ReservedOption { None }

