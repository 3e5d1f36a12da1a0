/// <summary>
/// Thirty-five named values in one enum, grouped by suffix: InvalidSyntax with no suffix, then four
/// ending in _PythonTarget, ten in _JavaSource and twenty in _JavaToPython. No value is set
/// explicitly, so they number from zero in declaration order and InvalidSyntax is the default.
/// Adding a member anywhere but the end shifts the number of every member after it, which matters
/// wherever these values are stored or compared as integers.
/// </summary>
internal enum ConversionIssue
{
	InvalidSyntax,
	AssignmentsWithinExpressionsNotConverted_PythonTarget,
	ExtractedAssignmentWithinExpression_PythonTarget,
	PossibleIntegerDivision_PythonTarget,
	MultipleConstructors_PythonTarget,

	ThisUsedInAnonymousInnerClass_JavaSource,
	Strictfp_JavaSource,
	AnonymousInnerClassCouldNotBeConverted_JavaSource,
	OriginalVariableMarkedFinal_JavaSource,
	TypesWithinEnumsAreNotConverted_JavaSource,
	GenericSuperConstraint_JavaSource,
	StaticInitializerButNoClass_JavaSource,
	FinalCatchParameter_JavaSource,
	EnumMemberValueSpecificClassBody_JavaSource,
	EnumMemberLambdaInConstructorCall_JavaSource,

	JavaFormatSpecifierCannotBeConverted_JavaToPython,
	SettingFormatSpecifierMaximumStringWidth_JavaToPython,
	JavaIsLetterVsPythonIsAlpha_JavaToPython,
	JavaIsLetterOrDigitVsPythonIsAlnum_JavaToPython,
	FinalParameter_JavaToPython,
	UnsignedRightShift_JavaToPython,
	LabelsOrGotos_JavaToPython,
	JavaImportStaticCouldNotBeConverted_JavaToPython,
	SynchronizedMethod_JavaToPython,
	SynchronizedBlock_JavaToPython,
	JaggedArrays_JavaToPython,
	JavaNativeInterface_JavaToPython,
	BlockLambda_JavaToPython,
	ComplexEnum_JavaToPython,
	Annotations_JavaToPython,
	AnnotationInterface_JavaToPython,
	LocalClass_JavaToPython,
	MethodThrowsClause_JavaToPython,
	SwitchExpressionNotConverted_JavaToPython,
	ConstructorOutsideOfClass_JavaToPython
}
