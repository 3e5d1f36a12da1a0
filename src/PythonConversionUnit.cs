class PythonConversionUnit: ConversionUnit
{
	public JavaToPythonConverter.ConversionCodeData CodeData { get; private set; }

	public PythonConversionUnit(string name, string sourceText, string convertedText, string commentText, ConversionScope scope, bool isPrimary) :
		base(name, isPrimary, sourceText, convertedText, commentText, scope)
	{
		// Execute derived-class initialization.
		UpdateCodeData();
	}

	public new PythonConversionUnit Parent
	{
		get
		{
			return (PythonConversionUnit)base.Parent;
		}
	}

	private void UpdateCodeData()
	{
		// Disallow conversion code data to be derived for
		// solution-level conversions.
		if (Scope.IsSolution || Scope.IsFolder)
		{
			CodeData = null;
		}
		else
		{
			CodeData = new JavaToPythonConverter.ConversionCodeData(SourceText, ConvertedText, CommentText);
		}
	}

	public void Reassign(string sourceText, string convertedText, string commentText)
	{
		// Ensure the instance is of the appropriate scope.
		Scope.EnsureSnippetScope();

		// Reassign the converted fields.
		SourceText = sourceText;
		ConvertedText = convertedText;
		CommentText = commentText;

		// Update the reference to the conversion code data.
		UpdateCodeData();
	}

	public JavaToPythonConverter.ConversionCodeData GetCodeData(string sectionName, string text)
	{
		string v0 = SourceText, v1 = ConvertedText, v2 = CommentText;

		// When the section cannot be extracted, the whole-unit CodeData is returned instead, and
		// for solution or folder scope that may be null.
		if (CodeSectionExtractor.TryGetSection(text, Scope, sectionName, ref v0, ref v1, ref v2, false))
			return new JavaToPythonConverter.ConversionCodeData(v0, v1, v2);

		return CodeData;
	}
}
