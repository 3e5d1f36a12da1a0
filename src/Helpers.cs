/*
 * Rewrites Java source text into Python-style code. Field and local declarations become name =
 * value assignments, and method and class headers lose Java-only modifiers and clauses. Other
 * steps turn instanceof into isinstance, narrow wildcard generics, hand casts to
 * MethodCastInformation, turn block comments into line comments, and make new-expressions into
 * list or dict literals or plain calls. Methods edit the text in place through ref string
 * parameters, and some insert extra lines into the caller's list while advancing the caller's
 * index. Declarations are recorded in SymbolTable.Current, dropped Java features are reported
 * through ConversionNotes, and the scanning loops stop early when App.IsCancelled is set.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal static class Helpers
{
	/// <summary>
	/// Turns a field declaration into a name = value form. Extra names in a comma-separated
	/// declaration get lines of their own. Static fields replace the line. Instance fields are
	/// queued as "this." initializers when kind is FieldInitializers. Members registers the field,
	/// and ClassOrInterfaceParent may rename it to an inherited field found in the symbol table.
	/// </summary>
	public static void ConvertFieldDeclaration(ref string line, string className, FieldOrParentKind kind, bool updateLine, List<string> lines, ref int lineIndex, out bool isComplexDeclaration, out bool isInstanceField)
	{
		bool isStatic = TextUtilities.IndexOfWord(line, JavaKeywords.STATIC_KEYWORD, 0, true) > -1;
		isInstanceField = !isStatic;
		bool hasFinal = TextUtilities.IndexOfWord(line, JavaKeywords.FINAL_KEYWORD, 0, true) > -1;
		// True only when the field is both static and final and the line contains '=' anywhere; it
		// is passed on to AddField as the self-referencing-dictionary flag.
		bool specialStaticFinal = isStatic & hasFinal && line.IndexOf('=') > -1;

		if (isStatic & hasFinal)
		{
			// Rewrites the word pair "final static" as "static final", so both Java orderings
			// leave the line in one form before it is parsed.
			line = TextUtilities.ReplaceWord(line, JavaKeywords.FINAL_KEYWORD + " " + JavaKeywords.STATIC_KEYWORD, JavaKeywords.STATIC_KEYWORD + " " + JavaKeywords.FINAL_KEYWORD, false, true);
		}

		string left;
		string right;
		List<string> initializationModifiers;
		bool isArray;
		List<string> initializationValues;
		string moreInitializationValues;
		List<string> constructorArguments;
		bool usesConstructor;
		string type;
		bool isArrayCreation;

		// When parsing fails, nothing below runs and the line keeps only the modifier reordering
		// above.
		if (DeclarationParser.TryParseDeclaration(line, true, out left, out right, out initializationModifiers, out isArray, out initializationValues, out moreInitializationValues, out isComplexDeclaration, out constructorArguments, out usesConstructor, out type, out isArrayCreation))
		{
			bool isInterface = TextUtilities.IndexOfWord(line, JavaKeywords.INTERFACE_KEYWORD + " ", 0, true) > -1;
			bool isEnum = !isInterface && TextUtilities.IndexOfWord(line, JavaKeywords.ENUM_KEYWORD + " ", 0, true) > -1;

			if (initializationModifiers.Count > 1)
			{
				// Shared text for every extra name: type, moreInitializationValues and the
				// right-hand text, placed after the left part and before each name.
				string repeatedModifiers = type + moreInitializationValues + right;
				string[] strings = TextUtilities.SplitOutsideBrackets(line, ',', false);
				// For "int a = 1, b = 2, c;" the loop runs for k = 1 and 2, inserting "int b = 2;"
				// and "int c;" (with indentation) after the current line. lineIndex is advanced
				// before each insert, so the new lines keep source order and the caller's index
				// ends on the last one. The current line keeps only the first name, through
				// equalsValue.
				for (int k = 1; k < strings.Length; k++)
				{
					lineIndex = lineIndex + 1;
					lines.Insert(lineIndex, TextUtilities.GetIndentation(line) + left + (left.Length > 0 ? " " : "") + repeatedModifiers + " " + initializationModifiers[k] + initializationValues[k] + ";");
				}
			}

			bool isSelfReferencingDictionary = specialStaticFinal;
			string initialValueForField;
			// For a constructor-style initializer, the first constructor argument becomes the
			// initial value instead of the right-hand text.
			if (usesConstructor)
			{
				initialValueForField = constructorArguments[0];
			}
			else
			{
				initialValueForField = right;
			}
			string equalsValue;

			// The value is chosen in this order: the array initializer text, the converted
			// initializer expression, a new empty collection for collection types, and otherwise
			// DefaultValue(type). For example, "int count;" becomes "count = " followed by
			// DefaultValue("int").
			if (isArray && initializationValues[0].Length > 0)
			{
				equalsValue = initializationModifiers[0] + " " + initializationValues[0].TrimStart();
			}
			else if (initialValueForField.Length > 0)
			{
				equalsValue = initializationModifiers[0] + " " + "=" + " " + ExpressionConverter.Convert(initialValueForField);
			}
			else if (JavaSyntax.IsCollectionType(type))
			{
				equalsValue = initializationModifiers[0] + " " + "=" + " " + "new" + " " + type + "()";
			}
			else
			{
				equalsValue = initializationModifiers[0] + " " + "=" + " " + DeclarationParser.DefaultValue(type);
			}

			// A static field's line is replaced by indentation plus the assignment, so its
			// modifiers and type are dropped. An instance field leaves the line as it is and, for
			// FieldInitializers only, queues "this.name = value" instead.
			if (isStatic)
			{
				line = TextUtilities.GetIndentation(line) + equalsValue;
			}
			else if (kind == FieldOrParentKind.FieldInitializers)
			{
				InstanceFieldInitializers.Add("this." + equalsValue);
			}

			// Members registers the field in the symbol table. Static fields are also added to the
			// current class's static field list, together with whether they had an initializer.
			if (kind == FieldOrParentKind.Members)
			{
				SymbolTable.Current.AddField(initializationModifiers[0], isInterface, isEnum, className, isSelfReferencingDictionary, isStatic, moreInitializationValues, initialValueForField, type, updateLine);
				if (isStatic)
				{
					ClassInfo classInfo = SymbolTable.Current.CurrentClass;
					if (null != classInfo)
					{
						classInfo.AddStaticField(initializationModifiers[0], initialValueForField.Length > 0, MemberOrigin.UserCode);
					}
				}
			}
			else
			{
				string superClassFieldName;
				InheritedFieldKind inheritedFieldKind;
				// Only for ClassOrInterfaceParent, and only when the symbol table reports an
				// inherited field of a kind other than None. The field is then registered as
				// inherited and, if updateLine is set, its name is replaced in the line by the
				// superclass field name.
				if (kind == FieldOrParentKind.ClassOrInterfaceParent && SymbolTable.Current.TryGetInheritedField(initializationModifiers[0], out superClassFieldName, out inheritedFieldKind) && inheritedFieldKind != InheritedFieldKind.None)
				{
					SymbolTable.Current.RegisterInheritedField(initializationModifiers[0], inheritedFieldKind);
					if (updateLine)
					{
						line = TextUtilities.ReplaceWord(line, initializationModifiers[0], superClassFieldName, false, true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Turns a local declaration into a name = value line and registers the variable at the given
	/// depth. It keeps final only when the initializer is a single literal; otherwise final is
	/// stripped and a note is added.
	/// </summary>
	public static void ConvertLocalDeclaration(ref string line, int depth, List<string> lines, ref int lineIndex)
	{
		bool hasFinal;
		string left;
		string right;
		List<string> initializationModifiers;
		bool isArray;
		List<string> initializationValues;
		string moreInitializationValues;
		bool isComplexDeclaration;
		List<string> constructorArguments;
		bool usesConstructor;
		string type;
		bool isArrayCreation;

		if (TextUtilities.IndexOfWord(line, JavaKeywords.FINAL_KEYWORD, 0, true) > -1)
		{
			hasFinal = true;
			int equalsSign = TextUtilities.IndexOfCode(line, '=', 0);
			if (equalsSign > -1)
			{
				// Takes the text after the first code-level '=' and strips surrounding spaces and
				// trailing ';'.
				string value = line.Substring(equalsSign + 1).Trim().TrimEnd(new char[]{';', ' '});
				// Final is dropped for a single non-literal value: "final int x = 5;" keeps it,
				// "final int x = compute();" loses it. With "final int a = 1, b = 2;" the value
				// "1, b = 2" splits into two parts, so the condition fails and hasFinal stays
				// true.
				if (TextUtilities.SplitOutsideBrackets(value, ',', false).Length == 1 && !CodeAnalysis.IsLiteral(value))
				{
					hasFinal = false;
				}
			}
			else
			{
				// A final local with no '=' is treated as not final and loses the keyword.
				hasFinal = false;
			}

			if (!hasFinal)
			{
				line = TextUtilities.ReplaceWord(line, JavaKeywords.FINAL_KEYWORD + " ", "", false, true);
				ConversionNotes.Add(ConversionNote.OriginalVariableMarkedFinal);
			}
		}
		else
		{
			hasFinal = false;
		}

		if (DeclarationParser.TryParseDeclaration(line, false, out left, out right, out initializationModifiers, out isArray, out initializationValues, out moreInitializationValues, out isComplexDeclaration, out constructorArguments, out usesConstructor, out type, out isArrayCreation))
		{
			// Extra names in a comma-separated declaration go onto following lines exactly as for
			// fields, advancing lineIndex once per inserted line.
			if (initializationModifiers.Count > 1)
			{
				string repeatedModifiers = type + moreInitializationValues + right;
				string[] strings = TextUtilities.SplitOutsideBrackets(line, ',', false);
				for (int j = 1; j < strings.Length; j++)
				{
					lineIndex = lineIndex + 1;
					lines.Insert(lineIndex, TextUtilities.GetIndentation(line) + left + (left.Length > 0 ? " " : "") + repeatedModifiers + " " + initializationModifiers[j] + initializationValues[j] + ";");
				}
			}

			string initialValueForField;
			if (usesConstructor)
			{
				initialValueForField = constructorArguments[0];
			}
			else
			{
				initialValueForField = right;
			}

			// A java.lang.Class local that has extra declaration text but no initializer is given
			// a typeof(...) value built from that text.
			bool isClass = type == "java.lang.Class" && moreInitializationValues.Length > 0 && initialValueForField.Length == 0;

			// Same order of choices as for fields, with two differences: the Class case is added,
			// and the fallback is "None" whatever the type, so "int n;" becomes "n = None".
			if (isArray && initializationValues[0].TrimStart().Length > 0)
			{
				line = TextUtilities.GetIndentation(line) + initializationModifiers[0] + " " + initializationValues[0].TrimStart();
			}
			else if (initialValueForField.Length > 0)
			{
				line = TextUtilities.GetIndentation(line) + initializationModifiers[0] + " " + "=" + " " + ExpressionConverter.Convert(initialValueForField);
			}
			else if (isClass)
			{
				line = TextUtilities.GetIndentation(line) + initializationModifiers[0] + " " + "=" + " " + "typeof(" + TypeNames.ToPython(moreInitializationValues) + ")";
			}
			else if (JavaSyntax.IsCollectionType(type))
			{
				line = TextUtilities.GetIndentation(line) + initializationModifiers[0] + " " + "=" + " " + "new" + " " + type + "()";
			}
			else
			{
				line = TextUtilities.GetIndentation(line) + initializationModifiers[0] + " " + "=" + " " + "None";
			}

			// The variable is recorded with the final flag as decided above, so a final local with
			// a single literal value is registered as final.
			SymbolTable.Current.AddLocalVariable(initializationModifiers[0], depth, hasFinal, moreInitializationValues, initialValueForField, type);
		}
	}

	/// <summary>
	/// Removes the modifier that GetLeadingModifier reports, together with its following space; the
	/// line is unchanged when no modifier is found.
	/// </summary>
	public static void RemoveLeadingModifier(ref string line)
	{
		string modifier = JavaSyntax.GetLeadingModifier(line);

		if (modifier.Length > 0)
		{
			line = TextUtilities.ReplaceWord(line, modifier + " ", "", false, true);
		}
	}

	/// <summary>
	/// Reduces a Java parameter list to bare names joined by ", ", with "*" in front of array
	/// parameters. For example, "int a" and an array parameter "xs" give "a, *xs". Parameters that
	/// fail to parse are copied through as written, and an empty list returns "".
	/// </summary>
	public static string ConvertParameters(string parameterList, bool registerVariables, bool useDepth, int depth)
	{
		if (parameterList.Length > 0)
		{
			string[] parameters = TextUtilities.SplitOutsideBrackets(parameterList, ',', false);
			string newParameters = "";

			for (int i = 0; i < parameters.Length; i++)
			{
				if (i > 0)
				{
					newParameters += ", ";
				}
				string parameter = parameters[i].Trim();

				string left;
				string right;
				string initializer;
				string type;
				bool isArray;
				bool hasFinal;
				if (DeclarationParser.TryParseParameter(ref parameter, out left, out right, out initializer, out type, out isArray, out hasFinal))
				{
					if (hasFinal && !App.SuppressFinalNotes)
					{
						ConversionNotes.Add(ConversionNote.FinalParameter);
					}
					// An initializer on a java.lang.Class parameter is cleared when there is no
					// right-hand part, so it is not registered with the variable.
					if (initializer.Length > 0 && type == "java.lang.Class" && right.Length == 0)
					{
						initializer = "";
					}

					if (registerVariables)
					{
						// The depth is 0 unless useDepth is set. If the symbol table gives the
						// variable a converted name, that name replaces the original in the
						// output.
						VariableInfo variable = SymbolTable.Current.AddLocalVariable(left, useDepth ? depth : 0, false, initializer, right, type);

						if (null != variable && variable.ConvertedName.Length > 0)
						{
							left = variable.ConvertedName;
						}
					}
				}
				else
				{
					left = parameter;
				}

				if (isArray)
				{
					newParameters = newParameters + "*" + left.Trim();
				}
				else
				{
					newParameters += left.Trim();
				}
			}

			return newParameters;
		}
		return "";
	}

	/// <summary>
	/// Strips strictfp, synchronized and the throws clause from a method header, adding a note for
	/// each. It then removes the return-type text, decides whether the method is a constructor, and
	/// rewrites the parameter list. Generic type parameters are moved to sit after the name, and
	/// the modifier and return type are removed. The return type is also reported through
	/// methodNameModifier, which stays null for constructors and void methods.
	/// </summary>
	public static void ConvertMethodHeader(ref string line, string className, bool keepModifier, out bool isSynchronized, out string methodName, out MethodNameModifier methodNameModifier, bool registerParameters, out int parameterCount, out bool isConstructor)
	{
		methodName = JavaSyntax.GetMethodName(line);
		methodNameModifier = null;
		parameterCount = 0;

		if (TextUtilities.IndexOfWord(line, "strictfp ", 0, true) > -1)
		{
			line = TextUtilities.ReplaceWord(line, "strictfp ", "", false, true);
			ConversionNotes.Add(ConversionNote.Strictfp);
		}

		if (TextUtilities.IndexOfWord(line, "synchronized", 0, true) > -1)
		{
			line = TextUtilities.ReplaceWord(line, "synchronized ", "", false, true);
			isSynchronized = true;
		}
		else
		{
			isSynchronized = false;
		}

		// Everything from the throws keyword to the end of the line is dropped.
		int throwsIndex = TextUtilities.IndexOfCode(line, JavaKeywords.THROWS_KEYWORD, 0, false, true);
		if (throwsIndex > -1)
		{
			line = line.Substring(0, throwsIndex).TrimEnd();
			ConversionNotes.Add(ConversionNote.MethodThrowsClause);
		}

		if (isSynchronized)
		{
			ConversionNotes.Add(ConversionNote.SynchronizedMethod);
		}

		string accessModifier;
		string declaration;
		// ExtractReturnType returns the text kept in accessModifier and reports through
		// declaration a part that is cut from the line.
		accessModifier = JavaSyntax.ExtractReturnType(line, out declaration);
		if (declaration.Length > 0)
		{
			line = TextUtilities.ReplaceCode(line, declaration, "", false, false, true);
		}

		// With className "Foo", "Foo(int a)" is a constructor but "void Foo()" is not: the name
		// must match the class and the line must not contain void.
		isConstructor = className.Length > 0 && className == methodName && TextUtilities.IndexOfWord(line, JavaKeywords.VOID_KEYWORD, 0, true) == -1;

		int leftParen = line.IndexOf('(');
		int leftAngle;

		//Get the parameters
		if (leftParen > -1)
		{
			int rightParen = Brackets.FindClosing(line, leftParen);
			if (rightParen > -1)
			{
				string parameters;
				// The parameters are registered at depth 0. Only a non-empty result is written
				// back between the parentheses, so an empty list leaves parameterCount at 0.
				parameters = ConvertParameters(Brackets.InnerText(line, leftParen, rightParen), registerParameters, false, -1);

				if (parameters.Length > 0)
				{
					line = TextUtilities.ReplaceAt(line, leftParen + 1, rightParen - leftParen - 1, parameters);
					parameterCount = TextUtilities.SplitOutsideBrackets(parameters, ',', false).Length;
				}
			}
		}

		leftAngle = line.IndexOf('<');
		// Generic type parameters written before the name are moved only when every word before
		// '<' is a modifier. For example, "public <T> get(x)" becomes "public get<T>(x)".
		if (leftAngle > -1 && leftAngle < leftParen)
		{
			int rightAngle = Brackets.FindClosingAngle(line, leftAngle);
			if (rightAngle > -1 && JavaSyntax.ConsistsOfModifiers(line.Substring(0, leftAngle).Trim()))
			{
				if (line[rightAngle + 1] == ' ')
				{
					// If '>' is followed by a space but '<' is not preceded by one, that space is
					// removed, and leftParen is moved back one place to keep pointing at '('.
					if (leftAngle <= 0 || line[leftAngle - 1] != ' ')
					{
						line = line.Remove(rightAngle + 1, 1);
						leftParen = leftParen - 1;
					}
				}
				string generic = line.Substring(leftAngle, 1 + rightAngle - leftAngle);
				// The copy is inserted at '(' before the original is removed. Because '(' lies
				// after '<', the insert leaves the removal position valid.
				line = line.Insert(leftParen, generic);
				line = line.Remove(leftAngle, generic.Length);
				if (line[leftAngle] == ' ')
				{
					line = line.Remove(leftAngle, 1);
				}
				if (leftAngle > 0 && line[leftAngle - 1] != ' ')
				{
					line = line.Insert(leftAngle, " ");
				}
				TextUtilities.RemoveDoubleSpaces(ref line); //remove double spaces
				// The edits above shift the text, so '(' is found again before the checks below.
				leftParen = line.IndexOf('(');
			}
		}

		if (leftParen > -1)
		{
			string beforeParen = line.Substring(0, leftParen).Trim();
			bool isConstructorError = false;
			int spaces = TextUtilities.SplitOutsideBrackets(beforeParen, ' ', false).Length;
			// Outside a class (empty className), a header with one word before '(' (just a name)
			// is treated as a constructor. So is one with two words where it starts with a
			// modifier or has static before '('. For example, "Foo(int a)" and "public Foo(" both
			// count, but "int foo(" does not.
			if (className.Length == 0 && spaces <= 2)
			{
				if (spaces == 2)
				{
					int addModIndex = TextUtilities.IndexOfWord(line, JavaKeywords.STATIC_KEYWORD, 0, true);
					if (JavaSyntax.StartsWithModifier(line) || (addModIndex > -1 && addModIndex < leftParen))
					{
						isConstructorError = true;
					}
				}
				else if (spaces == 1)
				{
					isConstructorError = true;
				}
				if (isConstructorError)
				{
					ConversionNotes.Add(ConversionNote.ConstructorOutsideOfClass);
					isConstructor = true;
				}
			}
		}

		if (!keepModifier)
		{ //remove modifier
			RemoveLeadingModifier(ref line);
		}

		// Only non-constructor, non-void methods get a MethodNameModifier, built from the parts
		// SplitType finds in the return type.
		if (!isConstructor && accessModifier != JavaKeywords.VOID_KEYWORD)
		{
			string accessToken;
			string memberName;
			string ignoredParameters;
			CodeAnalysis.SplitType(accessModifier, out accessToken, out memberName, out ignoredParameters);
			methodNameModifier = new MethodNameModifier(accessToken, memberName, ignoredParameters);
		}

		// The return-type word and its space are removed for non-constructors, and any double
		// space left behind is collapsed.
		if (!isConstructor && accessModifier.Length > 0)
		{
			line = TextUtilities.ReplaceWord(line, accessModifier + " ", "", false, true);
			TextUtilities.RemoveDoubleSpaces(ref line); //remove double spaces
		}
	}

	/// <summary>
	/// Rewrites "x instanceof T" as "isinstance(x, T)". A pattern form "x instanceof T v" inside a
	/// list of lines is handled differently. Two converted lines are inserted before it: a
	/// temporary boolean test, and "T v = tmp ? (T)x : null;". The whole pattern is then replaced
	/// by the temporary name, and v is registered at the current block depth.
	/// </summary>
	public static void ConvertInstanceof(ref string line, StringBuilder output, List<string> lines, int lineIndex, LineConverter.ConversionState state)
	{
		int instanceofPos = line.Length;
		// Occurrences are scanned from the end of the line backwards, so each rewrite changes only
		// text to the right of the occurrences still to be visited. The search stops when it
		// reaches position 0 or finds no more matches.
		while (instanceofPos > 0 && (instanceofPos = TextUtilities.LastIndexOfWord(line, "instanceof", instanceofPos - 1, true)) > -1)
		{
			if (App.IsCancelled)
			{
				break;
			}
			int typePos = instanceofPos + "instanceof".Length;
			string type = CodeAnalysis.GetRightOperand(line, typePos, OperandOptions.None);

			if (type.Length > 0)
			{
				if (App.TrackTypes)
				{
					TypeUsage.Record(type.Trim());
				}
				int variableDeclInitStart = TextSearch.IndexOfText(line, type, typePos);
				String left = CodeAnalysis.GetLeftOperand(line, instanceofPos, OperandOptions.None);
				bool convertOnOwnLine = false;
				int variableDeclInitEnd = variableDeclInitStart + type.Length;

				//detect pattern variable
				if (variableDeclInitEnd < line.Length)
				{
					// An identifier right after the type that is not a keyword marks a pattern
					// variable.
					string variable = Identifiers.GetIdentifierAt(line, variableDeclInitEnd);
					if (variable.Length > 0 && !JavaLanguage.IsKeyword(variable))
					{
						if (null != lines && lineIndex > -1)
						{
							string rightOp = CodeAnalysis.GetLeftOperand(line, instanceofPos, OperandOptions.None).Trim();
							// The pattern is split into separate lines only when there is a left
							// operand and the line does not start with while; otherwise a note is
							// added and isinstance is used.
							if (rightOp.Length > 0 && !TextUtilities.StartsWithAt(line, 0, JavaKeywords.WHILE_KEYWORD, true, true, true))
							{
								BlockKind blockKind = CodeAnalysis.GetBlockKind(line);
								String designator = TemporaryNames.Next;
								// The temporary test is written in Java syntax and passed through
								// LineConverter.ConvertLine, so it gets the same conversion as any
								// other line.
								String condition = LineConverter.ConvertLine("boolean" + " " + designator + " = " + left.Trim() + " " + "instanceof" + " " + type + ";", true, null, false);

								bool needBlockClosing = false;
								CodeAnalysis.InsertLineBefore(ref line, blockKind, output, condition, lines, lineIndex, ref needBlockClosing, "", "");
								// If inserting the line required a block to be closed, the current
								// block's header and body are ended, and a new if-block is pushed
								// so the block stack stays matched.
								if (needBlockClosing)
								{
									state.Blocks.Peek().EndHeader();
									state.Blocks.Peek().EndBody();
									state.Blocks.Push(new CodeBlock(BlockType.IfBlock));
								}
								// The second inserted line is given NoBlock, so the block handling
								// already done for the test line is not repeated for the
								// declaration.
								blockKind = BlockKind.NoBlock;
								string temporaryDesignatorDeclaration = type + " " + variable + " = " + designator + " ? (" + type.Trim() + ")" + rightOp + " : null;";

								temporaryDesignatorDeclaration = LineConverter.ConvertLine(temporaryDesignatorDeclaration, true, null, false);
								CodeAnalysis.InsertLineBefore(ref line, blockKind, output, temporaryDesignatorDeclaration, lines, lineIndex, ref needBlockClosing, "", "");

								int variableDeclInitOrigStart = TextSearch.LastIndexOfText(line, left.Trim(), instanceofPos);
								int variableDeclInitOrigEnd = TextSearch.IndexOfText(line, variable, variableDeclInitEnd) + variable.Length;
								// The text from the left operand through the variable name is
								// replaced by the temporary name. For example, "if (o instanceof
								// String s)" becomes "if (tmp)", where tmp is the generated name.
								line = TextUtilities.ReplaceAt(line, variableDeclInitOrigStart, variableDeclInitOrigEnd - variableDeclInitOrigStart, designator);

								String javaOnlyTypePart;
								String typeAfterCleanup;
								String genericPart;
								CodeAnalysis.SplitType(type, out javaOnlyTypePart, out typeAfterCleanup, out genericPart);
								// The block depth used is the number of blocks currently on the
								// stack.
								SymbolTable.Current.AddLocalVariable(variable, state.Blocks.Count, false, typeAfterCleanup, genericPart, javaOnlyTypePart);
								convertOnOwnLine = true;
							}
						}

						if (!convertOnOwnLine)
						{
							ConversionNotes.Add(ConversionNote.InstanceOfOperatorPatternVariable);
						}
					}
				}
				if (!convertOnOwnLine)
				{
					int instanceofSubExprStart = TextSearch.LastIndexOfText(line, left, instanceofPos);
					// The replacement covers the left operand through the end of the type, using
					// the last occurrence of the operand before instanceof.
					line = TextUtilities.ReplaceAt(line, instanceofSubExprStart, variableDeclInitEnd - instanceofSubExprStart, "isinstance(" + left.Trim() + ", " + type + ")");
				}
			}
		}
	}

	/// <summary>
	/// Simplifies the type arguments of each code-level '&lt;...&gt;'. A bare "?" is dropped, "?
	/// extends X" and "? super X" become X, and "T extends Bound" becomes T. For example, "&lt;?
	/// extends Number, ?&gt;" becomes "&lt;Number&gt;". When every argument is "?", nothing is
	/// written back, so "&lt;?&gt;" stays as it is.
	/// </summary>
	public static void ConvertGenericWildcards(ref string line)
	{
		int leftAngle = -1;
		while ((leftAngle = TextUtilities.IndexOfCode(line, '<', leftAngle + 1)) > -1)
		{
			if (App.IsCancelled)
			{
				break;
			}
			// A "<<" shift operator is skipped: the index is moved to the second '<', and the next
			// search starts after it.
			if (leftAngle + 1 < line.Length && line[leftAngle + 1] == '<')
			{
				leftAngle++;
			}
			else
			{
				int rightAngle;
				if ((rightAngle = Brackets.FindClosingAngle(line, leftAngle)) > -1)
				{
					//remove ? operator in: <?>, <? extends T>
					string genericParameters = Brackets.InnerText(line, leftAngle);
					string newGenericParameters = "";

					if (genericParameters.Trim().Length > 0)
					{
						bool invalidGeneric = false;
						rightAngle = Brackets.FindClosingAngle(line, leftAngle);
						string[] parameters = TextUtilities.SplitOutsideBrackets(genericParameters, ',', false);
						for (int i = 0; i < parameters.Length; i++)
						{
							if (parameters[i].Trim() == "?")
							{
								continue;
							}
							else if (TextSearch.StartsWithText(parameters[i].TrimStart(), "? extends "))
							{
								parameters[i] = parameters[i].TrimStart().Substring("? extends ".Length);
							}
							else if (TextSearch.StartsWithText(parameters[i].TrimStart(), "? super "))
							{
								// A super bound is dropped and a note is added, because only the
								// named type is kept.
								ConversionNotes.Add(ConversionNote.GenericSuperConstraint);
								parameters[i] = parameters[i].TrimStart().Substring("? super ".Length);
							}
							if (newGenericParameters.Length > 0)
							{
								newGenericParameters += ", ";
							}

							string leadingType = Identifiers.GetIdentifierAt(parameters[i], 0);

							// Any other " super" inside a parameter reduces it to its leading
							// identifier, with a note.
							if (TextSearch.IndexOfText(parameters[i], " " + JavaKeywords.SUPER_KEYWORD) > -1)
							{
								ConversionNotes.Add(ConversionNote.GenericSuperConstraint);
								parameters[i] = leadingType; //remove constraint
							}
							if (App.TrackTypes)
							{
								TypeUsage.Record(leadingType);
							}
							if (leadingType != parameters[i].Trim())
							{ //constraint given
								// An array constraint is accepted only when its last ']' ends the
								// parameter; otherwise this bracket is left unchanged.
								if (TextSearch.StartsWithText(TextSearch.RemoveWhitespace(parameters[i]), leadingType + "[")) //is it an array type constraint
								{
									int array = parameters[i].IndexOf('[');
									if (Brackets.FindClosingSquare(parameters[i], array) != parameters[i].TrimEnd().Length - 1)
									{ //array is not the last modifier
										invalidGeneric = true;
										break;
									}
								}
								else if (TextUtilities.StartsWithAt(parameters[i], 0, leadingType + " " + JavaKeywords.EXTENDS_KEYWORD, true, true, true)) //interface constraint
								{
									int ampIndex = TextUtilities.IndexOfWord(parameters[i], JavaKeywords.EXTENDS_KEYWORD, 0, true);
									// Only the text before extends is kept, so "T extends
									// Comparable<T>" becomes "T".
									parameters[i] = parameters[i].Substring(0, ampIndex).Trim(); //use base type only
								}
								else if (!TextSearch.StartsWithText(TextSearch.RemoveWhitespace(parameters[i]), leadingType + "<"))
								{
									// A constraint that is neither an array, an extends bound nor
									// a nested generic makes the whole bracket be skipped.
									invalidGeneric = true;
									break;
								}
							}
							newGenericParameters += parameters[i].Trim();
						}
						if (invalidGeneric)
						{
							// Skips the write-back for this bracket and goes on searching after
							// its '<'.
							continue;
						}
					}

					if (newGenericParameters.Length > 0)
					{
						line = TextUtilities.ReplaceAt(line, leftAngle, 1 + rightAngle - leftAngle, '<' + newGenericParameters + '>');
					}
				}
			}
		}
	}

	/// <summary>
	/// Finds each code-level "((" and, when CastExpressions.TryParse reads a cast starting at the
	/// inner '(' whose type begins with a type name, hands it to MethodCastInformation.Apply. The
	/// expression start passed on is the position just after the outer parenthesis closes. The
	/// method returns at once if the line has no '('.
	/// </summary>
	public static void ConvertDoubleParenCasts(ref string line)
	{
		if (line.IndexOf('(') == -1)
		{
			return;
		}
		int start = -1;
		while ((start = TextUtilities.IndexOfCode(line, "((", start + 1, false, true)) > -1)
		{
			if (App.IsCancelled)
			{
				break;
			}
			int firstEnd = Brackets.FindClosing(line, start);
			if (firstEnd == -1)
			{
				// An outer parenthesis without a match stops the scan of the rest of the line.
				break;
			}
			int typeStart;
			string type;
			string contentBeforeType;
			if (CastExpressions.TryParse(ref line, start + 1, out typeStart, out type, out contentBeforeType))
			{
				int expressionStart = firstEnd + 1;
				string left;
				string generic;
				string right;
				CodeAnalysis.SplitType(type, out left, out generic, out right);
				if (left.Length > 0 && Identifiers.IsTypeName(left))
				{
					MethodCastInformation methodInformation = new MethodCastInformation(left, generic, right, new SingleOrDualValuesResult());
					methodInformation.Apply(ref line, "", ref start, ref expressionStart, "");
				}
			}
		}
	}

	/// <summary>
	/// Finds each ".class" word and, when it is followed by an identifier and a call with
	/// arguments, applies a MethodCastInformation built from that identifier and any generic part.
	/// Occurrences followed directly by '(' or '=', or at the end of the line, are skipped.
	/// </summary>
	public static void ConvertClassLiteralCasts(ref string line)
	{
		if (line.IndexOf('.') == -1)
		{
			return;
		}
		int dotClassPos = -1;
		while ((dotClassPos = TextUtilities.IndexOfWord(line, JavaLanguage.DotClass, dotClassPos + 1, true)) > -1)
		{
			if (App.IsCancelled)
			{
				break;
			}
			int pastDotClass = dotClassPos + JavaLanguage.DotClass.Length;
			if (pastDotClass != line.Length)
			{
				char next = TextUtilities.NextNonSpaceChar(line, pastDotClass);
				if (next == '(')
				{
					continue;
				}
				else if (next == '=')
				{
					continue;
				}

				// The identifier is read one character past the end of ".class", skipping the
				// character that follows it.
				string beforeDotClass = Identifiers.GetIdentifierAt(line, pastDotClass + 1);
				if (beforeDotClass.Length > 0)
				{
					int start = line.IndexOf('(', dotClassPos);
					if (start != -1) //ensure there are args
					{
						String genericPart;
						int argsStart;
						int afterBeforeDotClass = TextSearch.IndexOfText(line, beforeDotClass, pastDotClass + 1) + beforeDotClass.Length;
						char nextChar = TextUtilities.NextNonSpaceChar(line, afterBeforeDotClass);
						if (nextChar == '<') //handle generic types
						{
							// As named here, rightAngle holds the position of '<' and leftAngle
							// the position of its matching '>'. The generic part is the text
							// between them, inclusive, and the arguments must start right after
							// it.
							int rightAngle = line.IndexOf('<', afterBeforeDotClass);
							int leftAngle = Brackets.FindClosingAngle(line, rightAngle);
							if (TextUtilities.NextNonSpaceChar(line, leftAngle + 1) != '(')
							{
								continue;
							}
							else
							{
								argsStart = line.IndexOf('(', leftAngle + 1);
								genericPart = line.Substring(rightAngle, 1 + leftAngle - rightAngle);
							}
						}
						else if (nextChar != '(')
						{
							continue;
						}
						else
						{
							argsStart = start;
							genericPart = "";
						}

						int callStart;
						int nonpartString;
						// The cast is applied only when TryGetCallBounds finds the call's extent.
						// The expression then starts just after the position it reports.
						if (CodeAnalysis.TryGetCallBounds(ref line, ref dotClassPos, ref argsStart, out callStart, out nonpartString))
						{
							MethodCastInformation methodInformation = new MethodCastInformation(beforeDotClass, genericPart, "", new SingleOrDualValuesResult());
							int expressionStart = nonpartString + 1;
							methodInformation.Apply(ref line, "", ref callStart, ref expressionStart, "");
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Reads a class header: static and final are reported and then removed along with strictfp and
	/// abstract. The implements list fills interfaces, the extends target fills superClass, and
	/// both clauses are cut from the line. For example, "public class A&lt;T extends B&gt;
	/// implements Serializable, Runnable" sets isSerializable, adds "Runnable", and leaves
	/// superClass empty because that extends is inside angle brackets.
	/// </summary>
	public static void ConvertClassHeader(ref string line, List<string> interfaces, out string superClass, out bool isSerializable, out bool isFinal, out bool isStatic)
	{
		superClass = "";
		isSerializable = false;
		isStatic = TextUtilities.IndexOfWord(line, JavaKeywords.STATIC_KEYWORD, 0, true) > -1;
		isFinal = TextUtilities.IndexOfWord(line, JavaKeywords.FINAL_KEYWORD, 0, true) > -1;

		line = TextUtilities.ReplaceWord(line, "strictfp ", "", false, true);
		line = TextUtilities.ReplaceWord(line, "abstract ", "", false, true);
		line = TextUtilities.ReplaceWord(line, "final ", "", false, true);
		if (isStatic)
		{
			line = TextUtilities.ReplaceWord(line, JavaKeywords.STATIC_KEYWORD + " ", "", false, true);
		}

		int implementsIndex = TextUtilities.IndexOfWord(line, JavaKeywords.IMPLEMENTS_KEYWORD, 0, true);
		// Implements is handled before extends because it follows extends in a header. Cutting at
		// extends first would throw the implements list away before it is read.
		if (implementsIndex > -1 && !Brackets.IsInside(line, implementsIndex, BracketKind.Angle))
		{
			string[] items = TextUtilities.SplitOutsideBrackets(line.Substring(implementsIndex + JavaKeywords.IMPLEMENTS_KEYWORD.Length).Trim(), ',', false);

			for (int k = 0; k < items.Length; k++)
			{
				// Serializable only sets the flag and is not added to interfaces. Closeable is
				// added under its short name and requires an import.
				if ((items[k].Trim() == "Serializable") || (items[k].Trim() == "java.io.Serializable"))
				{
					isSerializable = true;
				}
				else if ((items[k].Trim() == "Closeable") || (items[k].Trim() == "java.io.Closeable"))
				{
					interfaces.Add("Closeable");
					RequiredImports.Add(ImportKind.CloseableInterface);
				}
				else
				{
					interfaces.Add(items[k].Trim());
				}
			}

			line = line.Substring(0, implementsIndex).TrimEnd();
		}

		int extendsIndex = TextUtilities.IndexOfWord(line, JavaKeywords.EXTENDS_KEYWORD, 0, true);
		if (extendsIndex > -1 && !Brackets.IsInside(line, extendsIndex, BracketKind.Angle))
		{
			string after = line.Substring(extendsIndex + JavaKeywords.EXTENDS_KEYWORD.Length).Trim();
			// Only the first operand after extends is taken as the superclass.
			superClass = CodeAnalysis.GetRightOperand(after, -1, OperandOptions.None);
			line = line.Substring(0, extendsIndex).TrimEnd();
		}

		RemoveLeadingModifier(ref line); //remove leading modifier
	}

	/// <summary>
	/// Makes two passes over the lines. The first pass runs CastExpressions.Preprocess and handles
	/// tag-marked regions, keeps plain line comments, and turns block comments into line comments.
	/// It also inserts pending notes before each line. The second pass hands every line that starts
	/// with a line comment to CommentedCodeHandler.Process.
	/// </summary>
	public static void ConvertComments(List<string> lines)
	{
		CastExpressions.Preprocess(lines);

		bool isWithinJoined = false;
		bool isWithinJoinedTags = false, isWithinJavaOnlyTags = false, isWithinJavaOnlyNextLineTags = false, isWithinErrorTags = false;
		bool isWithinPairedTags = false;
		String javaOnlyBeginningTag = "<" + Options.Current.JavaOnlyTag + ">";
		String javaOnlyEndingTag = "</" + Options.Current.JavaOnlyTag + ">";
		String javaOnlyNextLineBeginningTag = "<" + Options.Current.JavaOnlyNextLineTag + ">";
		String javaOnlyNextLineEndingTag = "</" + Options.Current.JavaOnlyNextLineTag + ">";
		// i starts at -1 and is incremented at the top of the loop, so the continue statements
		// below still move to the next line.
		int i = -1;

		while (i < lines.Count - 1)
		{
			if (App.IsCancelled)
			{
				break;
			}

			ConversionNotes.BeginLine();

			i++;
			// A copy of the index is passed to ConvertBlockComment. Lines it inserts after the
			// current one are not skipped here, so they are processed on later passes of this
			// loop.
			int iteratorFor_i = i;
			String t = lines[i].TrimEnd('\r');

			if (isWithinJoined)
			{
				// Inside a next-line tag region, every line, including the one that closes the
				// region, is replaced by the text "ignore". Only a line comment containing the
				// closing next-line tag ends the region.
				if (TextUtilities.StartsWithAt(t, 0, Comments.LineComment, true, true, true) && TextUtilities.IndexOfCode(t, javaOnlyNextLineEndingTag, 0, false, true) > -1)
				{
					isWithinJoined = false;
				}

				lines[i] = "ignore";
			}
			else if (isWithinErrorTags)
			{
				// Inside a java-only tag region, the lines in between are commented out, and the
				// line-comment line with the closing tag becomes "ignore".
				if (TextUtilities.StartsWithAt(t, 0, Comments.LineComment, true, true, true) && TextUtilities.IndexOfCode(t, javaOnlyEndingTag, 0, false, true) > -1)
				{
					isWithinErrorTags = false;
					lines[i] = "ignore";
				}
				else
				{
					lines[i] = Comments.CommentOut(t);
				}
			}
			else
			{
				if (TextUtilities.StartsWithAt(t, 0, Comments.LineComment, true, true, true))
				{
					// Tags are looked for only when the matching option is non-empty and the line
					// starts with a line comment.
					if (Options.Current.JavaOnlyNextLineTag.Length > 0 && TextUtilities.IndexOfCode(t, javaOnlyNextLineBeginningTag, 0, false, true) > -1)
					{
						isWithinJoined = true;
						lines[i] = "ignore";
						continue;
					}
					else if (Options.Current.JavaOnlyTag.Length > 0 && !isWithinJoinedTags && TextUtilities.IndexOfCode(t, javaOnlyBeginningTag, 0, false, true) > -1)
					{
						int lineCommentIndex = TextSearch.IndexOfText(t, Comments.LineComment);
						// The java-only opening tag counts only when it comes right after the "//"
						// marker.
						if (TextUtilities.StartsWithAt(t, lineCommentIndex + Comments.LineComment.Length, javaOnlyBeginningTag, true, true, true))
						{
							isWithinErrorTags = true;
							lines[i] = "ignore";
							continue;
						}
					}
				}

				if (!isWithinJoinedTags)
				{
					if (TextUtilities.StartsWithAt(t, 0, Comments.LineComment, true, true, true))
					{
						continue;
					}
					else if (t.Trim() == "/**/")
					{
						lines[i] = "ignore";
						continue;
					}
				}

				ConvertBlockComment(ref t, lines, ref iteratorFor_i, ref isWithinJoinedTags, ref isWithinPairedTags, out isWithinJavaOnlyNextLineTags);

				int codeLinesAdded;
				// Notes inserted before the current line push it down, so i is advanced by the
				// number of inserted lines, which keeps the write-back on the right line.
				ConversionNotes.InsertPending(lines, i, out codeLinesAdded);
				i += codeLinesAdded;

				lines[i] = t;
			}
		}

		// The second pass runs over the list as the first pass left it. isWithinJavaOnlyTags
		// carries its state from one call to the next.
		i = -1;
		while (i < lines.Count - 1)
		{
			if (App.IsCancelled)
			{
				break;
			}

			i++;

			int iteratorFor_i = i;
			String t = lines[i].TrimEnd('\r');

			if (TextUtilities.StartsWithAt(t, 0, Comments.LineComment, true, true, true))
			{
				CommentedCodeHandler.Process(t, lines, i, ref iteratorFor_i, ref isWithinJavaOnlyTags);
			}
		}
	}

	private static void ConvertBlockComment(ref string t, List<string> lines, ref int i, ref bool isWithinBlockComment, ref bool isWithinPairedTags, out bool isLineCommented)
	{
		isLineCommented = false;

		if (isWithinBlockComment)
		{
			int lineEnd = TextSearch.IndexOfText(t, "*/");
			if (lineEnd > -1)
			{
				// Code after the comment's end goes on the next line.
				if (t.Substring(lineEnd + 2).Trim().Length > 0)
					lines.Insert(i + 1, TextUtilities.GetIndentation(t) + t.Substring(lineEnd + 2).Trim());
				t = TextUtilities.ReplaceAt(t, lineEnd, t.Length - lineEnd, "");
				t = "//" + t;

				isLineCommented = true;
				isWithinBlockComment = false;
				isWithinPairedTags = false;
			}
			else
			{
				t = "//" + t;
				isLineCommented = true;
			}
			return;
		}
		if (TextUtilities.IndexOfCode(t, "/*", 0, false, true) > -1)
		{ //a comment begins here
			int lineCommentIndex = Comments.IndexOfLineComment(t);

			int openCommentIndex = -1;
			while ((openCommentIndex = TextUtilities.IndexOfCode(t, "/*", openCommentIndex + 1, false, true)) > -1)
			{
				if (App.IsCancelled)
				{
					break;
				}

				if (lineCommentIndex <= -1 || lineCommentIndex >= openCommentIndex)
				{
					bool beginsLine;
					if (TextUtilities.StartsWithAt(t, 0, "/*", true, true, true))
					{
						beginsLine = true;
					}
					else
					{
						if (t[openCommentIndex - 1] == '/')
						{
							break;
						}
						beginsLine = false;
					}

					int closeCommentIndex = TextSearch.IndexOfText(t, "*/", openCommentIndex + 2);

					if (closeCommentIndex > -1 && closeCommentIndex + 2 < t.Length && TextUtilities.StartsWithAt(t, closeCommentIndex + 2, "/*", false, true, true))
					{
						closeCommentIndex = TextSearch.IndexOfText(t, "*/", closeCommentIndex + 2);
					}

					if (closeCommentIndex == -1)
					{ //multiple line comment
						isWithinBlockComment = true;

						if (beginsLine)
						{
							if (isWithinPairedTags)
							{
								t = "//" + t.Remove(openCommentIndex, 2);
							}
							else
							{
								t = "//" + t.Remove(openCommentIndex, 2);
								isWithinPairedTags = true;
							}
							isLineCommented = true;
						}
						else
						{
							if (TextUtilities.PreviousNonSpaceChar(t, openCommentIndex - 1) == '{')
							{
								int openBracketIndex = t.LastIndexOf('{', openCommentIndex);
								string lineAfterComment = t.Substring(openCommentIndex);
								i = i + 1;
								lines.Insert(i, TextUtilities.GetIndentation(t) + "{");
								i = i + 1;
								lines.Insert(i, TextUtilities.GetIndentation(t) + lineAfterComment);
								t = t.Substring(0, openBracketIndex).TrimEnd();
								isWithinBlockComment = false;
								return;
							}
							t = TextUtilities.ReplaceAt(t, openCommentIndex, 2, "//");
						}
					}
					else if (t.Length > closeCommentIndex + 2 && t.Substring(closeCommentIndex + 2).Trim().Length > 0)
					{ //there is content after the comment
						if (beginsLine)
						{
							t = TextUtilities.GetIndentation(t) + t.Substring(closeCommentIndex + 2).Trim();
						}
						else
						{
							t = t.Substring(0, openCommentIndex) + t.Substring(closeCommentIndex + 2);
							TextUtilities.RemoveDoubleSpaces(ref t); //remove double spaces
						}
					}
					else if (beginsLine)
					{
						t = TextUtilities.ReplaceAt(t, closeCommentIndex, 2, "");
						t = TextUtilities.ReplaceAt(t, openCommentIndex, 2, "//");
						isLineCommented = true;
					}
					else
					{
						t = TextUtilities.ReplaceAt(t, closeCommentIndex, 2, "");
						t = TextUtilities.ReplaceAt(t, openCommentIndex, 2, "//");
					}
				}
			}
		}
	}

	/// <summary>
	/// Rewrites each "new" expression. Generic arguments after the type are dropped, arrays become
	/// bracket lists, and wrapper-type construction is replaced by its argument. String becomes
	/// str; list and map types become [] and {} when empty, or list(...) and dict(...) otherwise.
	/// Any other constructor keeps its call with "new " removed.
	/// </summary>
	public static void ConvertNewExpressions(ref string line)
	{
		int newIndex = -1;
		while ((newIndex = TextUtilities.IndexOfWord(line, "new ", newIndex + 1, true)) > -1)
		{
			string fromNew = line.Substring(newIndex + "new ".Length);
			string type = Identifiers.GetIdentifierAt(fromNew, 0);
			// "new Foo <Bar> ()" loses its angle-bracket block, and the spaces on both sides are
			// trimmed away, giving "new Foo()".
			if (fromNew.StartsWith(type + "<") || fromNew.StartsWith(type + " <"))
			{
				int left = TextUtilities.IndexOfCode(line, '<', newIndex);
				int right = Brackets.FindClosingAngle(line, left);
				if (right > -1)
				{
					line = line.Substring(0, left).TrimEnd() + line.Substring(right + 1).TrimStart();
					fromNew = line.Substring(newIndex + "new ".Length);
				}
			}
			if (fromNew.StartsWith(type + "[") || fromNew.StartsWith(type + " ["))
			{
				int left = line.IndexOf("[", newIndex);
				int right = Brackets.FindClosingSquare(line, left);
				// Extends the end position across consecutive bracket pairs, so "[2][3]" is taken
				// as one dimension text.
				while (right > -1 && TextUtilities.NextNonSpaceChar(line, right + 1) == '[')
					right = Brackets.FindClosingSquare(line, line.IndexOf('[', right));
				string arrayText = line.Substring(left, 1 + right - left);
				// Each "][" adds a dimension, so "[2][3]" gives 2.
				int arrayDimension = 1 + TextUtilities.CountOccurrences(arrayText, "][");
				if (TextUtilities.NextNonSpaceChar(line, right + 1) == '{')
				{ //array initialization data
					int open = TextUtilities.IndexOfCode(line, '{', right + 1);
					int close = Brackets.FindClosing(line, open);
					if (close > -1)
					{
						string data = Brackets.InnerContent(line, open, close);
						if (data.Trim().Length > 0)
						{
							data = TextUtilities.ReplaceCode(data, "{", "[", true, false, true);
							data = TextUtilities.ReplaceCode(data, "}", "]", true, false, true);
							// Nested braces in the initializer become brackets. For example, "new
							// int[] {1, 2}" becomes "[1, 2]" once "new int[] " is removed below.
							line = TextUtilities.ReplaceAt(line, open, 1 + close - open, "[" + data.Trim() + "]");
						}
						else
						{
							line = TextUtilities.ReplaceAt(line, open, 1 + close - open, "[]");
						}
					}

					// open was found before the replacement, and the replacement starts at open,
					// so the text from new up to open is still in place to remove.
					line = line.Remove(newIndex, open - newIndex);
					TextUtilities.RemoveDoubleSpaces(ref line); //remove double spaces
					// Repairs spacing left by the removal: "=[" becomes "= [" and "( [" becomes
					// "([".
					line = TextUtilities.ReplaceCode(line, "=[", "= [", true, false, true);
					line = TextUtilities.ReplaceCode(line, "( [", "([", true, false, true);
				}
				else
				{ //empty array
					string arrayDimensionText = Brackets.InnerContent(line, left).Trim();
					String translationText;
					if (arrayDimensionText.Length > 0)
					{
						if (arrayDimension == 1)
						{
							// A one-dimensional sized array becomes a list of that size filled
							// with the type's default value. A multi-dimensional one becomes a
							// list of empty lists sized by its first dimension only, e.g. "new
							// int[2][3]" becomes "[[] for _ in range(2)]".
							translationText = ExpressionConverter.ListOfSize(arrayDimensionText, DeclarationParser.DefaultValue(type));
						}
						else
						{
							translationText = "[[] for _ in range(" + arrayDimensionText + ")]";
						}
					}
					else
					{
						translationText = "[]";
					}
					// The text from new through the last ']' is replaced, and "new int[]" with no
					// size becomes "[]".
					line = TextUtilities.ReplaceAt(line, newIndex, 1 + right - newIndex, translationText);
				}
			}
			else
			{
				int afterNew = newIndex + "new".Length;
				string oldType;
				string rightOper = CodeAnalysis.GetRightOperand(line, afterNew, OperandOptions.None);
				bool isEmptyDictorList = false;
				if (TextSearch.EndsWithChar(rightOper, ')'))
				{
					int parenIndex = Brackets.FindOpening(rightOper, rightOper.Length - 1);
					if (parenIndex > -1)
					{
						oldType = rightOper.Substring(0,parenIndex).TrimEnd();
						int paren = Brackets.FindClosing(rightOper, parenIndex);
						if (paren > -1)
						{
							int operStart = TextSearch.IndexOfText(line, rightOper, afterNew);
							int operEnd = operStart + rightOper.Length;

							// For a wrapper type, the whole "new Integer(5)" is replaced by its
							// argument "5". The continue skips the final "new " removal because
							// that text is already gone.
							if (JavaSyntax.IsWrapperType(oldType))
							{
								string argument = Brackets.InnerContent(rightOper, parenIndex, paren);

								int parenIndex2 = line.IndexOf('(', newIndex);
								int paren2 = Brackets.FindClosing(line, parenIndex2);

								if (paren2 > -1)
								{
									line = TextUtilities.ReplaceAt(line, newIndex, 1 + paren2 - newIndex, argument);
									continue;
								}
							}
							else if (oldType == "String")
							{
								// Only the type name is replaced here, so "new String(chars)" ends
								// as "str(chars)" once "new " is removed below.
								line = TextUtilities.ReplaceAt(line, operStart, oldType.Length, "str");
							}
							else if (oldType == "ArrayList" || oldType == "java.util.ArrayList" || oldType == "List" || oldType == "java.util.List" || oldType == "Vector" || oldType == "java.util.Vector")
							{
								// A list type with no arguments becomes the literal "[]". With
								// arguments only the type name changes, so "new ArrayList(other)"
								// ends as "list(other)".
								if (rightOper == oldType + "()")
								{
									isEmptyDictorList = true;
									line = TextUtilities.ReplaceAt(line, newIndex, operEnd - newIndex, "[]");
								}
								else
								{
									line = TextUtilities.ReplaceAt(line, operStart, oldType.Length, "list");
								}
							}
							else if (oldType == "HashMap" || oldType == "java.util.HashMap" || oldType == "Map" || oldType == "java.util.Map" || oldType == "Hashtable" || oldType == "java.util.Hashtable" || oldType == "TreeMap" || oldType == "java.util.TreeMap" || oldType == "SortedMap" || oldType == "java.util.SortedMap" || oldType == "ConcurrentHashMap" || oldType == "java.util.concurrent.ConcurrentHashMap")
							{
								if (rightOper == oldType + "()")
								{
									isEmptyDictorList = true;
									line = TextUtilities.ReplaceAt(line, newIndex, operEnd - newIndex, "{}");
								}
								else
								{
									line = TextUtilities.ReplaceAt(line, operStart, oldType.Length, "dict");
								}
							}
						}
					}
					else
					{
						oldType = rightOper;
					}
				}
				else
				{
					oldType = rightOper;
				}

				// Any expression not replaced by a literal loses a trailing generic argument
				// block, and then its "new " prefix, so "new Foo(x)" becomes "Foo(x)".
				if (!isEmptyDictorList)
				{
					if (TextSearch.EndsWithChar(oldType, '>'))
					{
						int index = line.IndexOf('<', afterNew);
						if (index > -1)
						{
							int genericCloseBracket = Brackets.FindClosingAngle(line, index);
							if (genericCloseBracket > -1)
							{
								line = line.Remove(index, 1 + genericCloseBracket - index);
							}
						}
					}

					line = line.Remove(newIndex, "new ".Length);
				}
			}
		}
	}
}
