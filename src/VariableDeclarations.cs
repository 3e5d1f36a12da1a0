/*
 * Turns Java declaration text into the pieces the converter writes Python from. Variable and field
 * declarations are stripped of modifiers and split into type parts by
 * CodeAnalysis.SplitDeclaration. They are then broken into parallel per-declarator lists of names,
 * initializer texts and array dimensions. Parameters get the same split, plus handling for varargs
 * and final. Default values map a Java type name to a Python literal, and the loop search walks
 * the open-block stack.
 */
using System;
using System.Collections.Generic;

/// <summary>
///   Parses Java variable and parameter declarations and supplies Python default values.
/// </summary>
static class VariableDeclarations
{
    /// <summary>
    /// Example: "double" gives "0", not "0.0", and "Boolean" gives "False". char gives the Python
    /// text '\0', and a type TargetData knows as an enum gives "0". Anything else, such as "List",
    /// gives "None".
    /// </summary>
    public static string GetDefaultValue(string typeName)
    {
        if (JavaTypes.IsIntegerType(typeName))
            return "0";

        switch (typeName)
        {
            case "String": return "None";
            case "boolean":
            case "Boolean": return "False";
            case "double":
            case "Double": return "0";
            case "BigDecimal": return "0";
            case "float":
            case "Float": return "0";
            case "char":
            case "Character": return "'\\0'";
            case "Object": return "None";
        }

        if (TargetData.Instance.IsEnumType(typeName))
            return "0";

        return "None";
    }

    /// <summary>
    /// Returns false if the conversion is cancelled or a declarator has no leading identifier.
    /// Otherwise names and initializers hold one entry per declarator in order, and so does
    /// arrayDimensions, except for var.
    /// </summary>
    public static bool ParseVariableDeclaration(string declaration, bool isField, out string modifiers, out string arraySuffix, out List<string> names, out bool hasInitializer, out List<string> initializers, out string genericArguments, out bool isTransient, out List<string> arrayDimensions, out bool hasArrayDimensions, out string typeName, out bool isVar)
    {
        modifiers = "";
        arraySuffix = "";
        names = new List<string>();
        initializers = new List<string>();
        arrayDimensions = new List<string>();
        hasArrayDimensions = false;
        hasInitializer = false;
        genericArguments = "";
        isTransient = false;
        typeName = "";
        isVar = false;
        declaration = declaration.Trim();

        string rest;
        string[] declarators;
        int spaceIndex;
        string word;
        bool isModifier;
        if (isField)
        {
            // Get modifiers
            while ((spaceIndex = TextUtilities.IndexOfCode(declaration, ' ', 0)) > -1)
            {
                if (App.IsCancelled) { return false; }
                word = declaration.Substring(0, spaceIndex);
                isModifier = false;
                // A word holding '<' is never a modifier, so a generic type at the front ends the
                // loop.
                if (word.IndexOf('<') == -1)
                    if (word == JavaKeywords.PROTECTED_KEYWORD || (word == JavaKeywords.PUBLIC_KEYWORD || word == JavaKeywords.PRIVATE_KEYWORD || word == JavaKeywords.STATIC_KEYWORD) || word == JavaKeywords.FINAL_KEYWORD || word == "volatile")
                        isModifier = true;
                if (isModifier)
                {
                    if (modifiers.Length == 0) modifiers = word; else modifiers = modifiers + " " + word;
                    declaration = declaration.Substring(word.Length + 1);
                }
                else if (word == "transient")
                {
                    // transient is recorded in its own flag and is not added to modifiers.
                    isTransient = true;
                    declaration = declaration.Substring(word.Length + 1);
                }
                else
                    break;
            }
        }
        else
        {
            // Parameters and locals take only final as a modifier; any other first word ends the
            // loop as the start of the type.
            while ((spaceIndex = TextUtilities.IndexOfCode(declaration, ' ', 0)) > -1)
            {
                if (App.IsCancelled) { return false; }
                word = declaration.Substring(0, spaceIndex);
                if (word == JavaKeywords.FINAL_KEYWORD)
                {
                    if (modifiers.Length == 0) modifiers = word; else modifiers = modifiers + " " + word;
                    declaration = declaration.Substring(word.Length + 1);
                }
                else
                    break;
            }
        }
        CodeAnalysis.SplitDeclaration(declaration, out typeName, out genericArguments, out arraySuffix, out rest);
        // var is honoured only outside fields; a field whose type reads var keeps it as its type
        // name.
        if (!isField && typeName == "var") isVar = true;

        // A var declaration is not split on commas: its whole rest is one declarator.
        if (isVar) declarators = new string[] { rest };
        else declarators = TextUtilities.SplitOutsideBrackets(rest, ',', false);

        for (int i = 0; i < declarators.Length; i++)
        {
            string declarator = declarators[i].Trim();
            string name = Identifiers.GetIdentifierAt(declarator, 0);
            // A nameless declarator makes the whole call return false, with earlier names already
            // in the list.
            if (name.Length == 0) return false;
            names.Add(name);
            string remainder = declarator.Trim().Substring(name.Length);

            if (isVar && !isField)
            {
                if (TextUtilities.ContainsUnquoted(remainder, 0, '=', true))
                {
                    int equalsIndex = remainder.IndexOf('=');
                    string newTypeName, newGenericArguments, newArraySuffix;
                    // Example: "var m = new HashMap<String, Integer>();" takes its type name,
                    // generic arguments and array suffix from the new expression when
                    // TryParseNewExpression accepts it. Otherwise typeName stays "var".
                    if (JavaTypes.TryParseNewExpression(remainder.Substring(equalsIndex + 1).Trim().TrimEnd(';'), out newTypeName, out newGenericArguments, out newArraySuffix, false, false))
                    {
                        typeName = newTypeName;
                        genericArguments = newGenericArguments;
                        arraySuffix = newArraySuffix;
                    }
                }
                // Initializer texts keep the '=' and everything after the name, minus trailing
                // semicolons.
                initializers.Add(remainder.TrimEnd(';'));
                hasInitializer = true;
            }
            else
            {
                string dimensions = "";
                // Example: "int[] a, b" gives both names the dimensions "[]". "int a[], b" gives
                // "[]" for a and "" for b, and a's brackets are cut from its remainder.
                if (arraySuffix.Length > 0)
                {
                    dimensions = arraySuffix;
                    arrayDimensions.Add(dimensions);
                    hasArrayDimensions = true;
                }
                else if (TextUtilities.ContainsUnquoted(remainder, 0, '[', true))
                {
                    remainder = remainder.TrimStart();
                    // If the end of the brackets is not found, the entry is "" and the remainder
                    // keeps its brackets.
                    int bracketsEnd = Brackets.FindEndOfArrayBrackets(remainder, 0);
                    if (bracketsEnd > -1)
                    {
                        dimensions = remainder.Substring(0, bracketsEnd + 1);
                        remainder = remainder.Substring(bracketsEnd + 1);
                        arrayDimensions.Add(dimensions);
                        hasArrayDimensions = true;
                    }
                    else
                        arrayDimensions.Add("");
                }
                else
                    arrayDimensions.Add("");

                if (TextUtilities.ContainsUnquoted(remainder, 0, '=', true))
                {
                    // A diamond takes the declared generic arguments: "List<String> x = new
                    // ArrayList<>()" gets "new ArrayList<String>()".
                    if (genericArguments.Length > 0)
                    {
                        remainder = TextUtilities.ReplaceCode(remainder, "<>", genericArguments, false, false, true);
                        remainder = TextUtilities.ReplaceCode(remainder, "< >", genericArguments, false, false, true);
                    }
                    int equalsIndex = remainder.IndexOf('=');
                    if (dimensions.Length > 0)
                    {
                        // An array brace initializer gets a new expression placed before its
                        // brace. "int[] a = {1, 2}" gets ReservedWords.New, "int[]" and a space
                        // ahead of "{1, 2}".
                        if (TextUtilities.NextNonSpaceChar(remainder, equalsIndex + 1) == '{')
                        {
                            int braceIndex = remainder.IndexOf('{', equalsIndex + 1);
                            remainder = remainder.Insert(braceIndex, ReservedWords.New + " " + typeName + genericArguments + dimensions + " ");
                        }
                    }
                    else
                    {
                        char nextChar = TextUtilities.NextNonSpaceChar(remainder, equalsIndex + 1);
                        if (nextChar == '[')
                        {
                            int openIndex = remainder.IndexOf('[');
                            int closeIndex = Brackets.FindClosing(remainder, openIndex);
                            if (closeIndex > -1)
                            {
                                remainder = TextUtilities.ReplaceAt(remainder, openIndex, 1, "[");
                                remainder = TextUtilities.ReplaceAt(remainder, closeIndex, 1, "]");
                            }
                        }
                    }
                    // Example: with a rest of "a = 1, b;", the initializers are " = 1" and "", and
                    // hasInitializer is true because at least one declarator has one.
                    initializers.Add(remainder.TrimEnd(';'));
                    hasInitializer = true;
                }
                else
                    initializers.Add("");
            }
        }
        return true;
    }

    /// <summary>
    /// Parses a method parameter declaration into its name, type, generic arguments and array suffix.
    /// </summary>
    public static bool ParseParameter(ref string parameter, out string name, out string arraySuffix, out string genericArguments, out string typeName, out bool isVarArgs, out bool isFinal)
    {
        genericArguments = "";
        isVarArgs = false;
        isFinal = false;

        // The parameter is passed by ref, so the caller gets it back with literals restored and
        // final removed.
        MultiLineParser.RestoreLiterals(ref parameter, out string _, out bool _, out bool _);
        if (TextUtilities.IndexOfWord(parameter, JavaKeywords.FINAL_KEYWORD, 0, true) > -1)
        {
            isFinal = true;
            parameter = TextUtilities.ReplaceWord(parameter, JavaKeywords.FINAL_KEYWORD, "", false, true);
        }
        parameter = parameter.Trim();
        // Example: "int[]... xs" gives typeName "int", arraySuffix "[][]" and name "xs";
        // "String... s" gives arraySuffix "[]".
        if (parameter.Contains("..."))
        {
            int ellipsisIndex = TextUtilities.IndexOf(parameter, "...");
            string typeText = parameter.Substring(0, ellipsisIndex).Trim();
            name = parameter.Substring(ellipsisIndex + "...".Length).Trim();
            isVarArgs = true;
            string baseType;
            if (Ordinal.EndsWith(typeText, ']'))
            {
                int bracketIndex = Brackets.FindOpening(typeText, typeText.Length - 1);
                string brackets = typeText.Substring(bracketIndex);
                baseType = typeText.Substring(0, bracketIndex).TrimEnd();
                arraySuffix = "[]" + brackets;
            }
            else
            {
                arraySuffix = "[]";
                baseType = typeText;
            }

            // For a generic varargs type, typeName is the text before '<', so "List<String>... ls"
            // gives "List" and "<String>".
            int angleIndex = typeText.IndexOf('<');
            if (angleIndex > -1)
            {
                typeName = typeText.Substring(0, angleIndex).TrimEnd();
                int angleEnd = Brackets.FindClosing(typeText, angleIndex);
                if (angleEnd > -1)
                    genericArguments = typeText.Substring(angleIndex, 1 + angleEnd - angleIndex);
            }
            else
                typeName = baseType;

            // The varargs path returns true even when no name follows the ellipsis.
            return true;
        }
        CodeAnalysis.SplitDeclaration(parameter, out typeName, out genericArguments, out arraySuffix, out string rest);
        rest = rest.Trim();
        name = Identifiers.GetIdentifierAt(rest, 0);
        if (name.Length == 0) return false;
        string remainder = rest.Trim().Substring(name.Length);
        // Brackets after the name, as in "int a[]", replace the array suffix taken from the type.
        if (TextUtilities.ContainsUnquoted(remainder, 0, '[', true))
        {
            remainder = remainder.TrimStart();
            int bracketsEnd = Brackets.FindEndOfArrayBrackets(remainder, 0);
            if (bracketsEnd > -1) arraySuffix = remainder.Substring(0, bracketsEnd + 1);
        }
        return true;
    }

    /// <summary>
    /// The innermost open loop (for, while or do), or null.
    /// </summary>
    public static StackedClassOrBlockDescriptor FindNearestLoopBlock(Stack<StackedClassOrBlockDescriptor> blocks)
    {
        // Stack<T> enumerates from the most recently pushed entry down, so the first loop found is
        // the innermost.
        foreach (StackedClassOrBlockDescriptor block in blocks)
        {
            if (block.JavaContext == JavaToPythonConverter.CodeBlockKind.ForBlock || block.JavaContext == JavaToPythonConverter.CodeBlockKind.WhileBlock || block.JavaContext == JavaToPythonConverter.CodeBlockKind.DoWhileBlock)
                return block;
        }
        return null;
    }
}
