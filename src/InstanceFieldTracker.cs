using System.Collections.Generic;

internal static class InstanceFieldTracker
{

    #region Methods

    public static void Clear()
    {
        instanceFields.Clear();
    }

    /// <summary>
    /// Checks to see if l has instance fields. If so, the instance fields are added to the dictionary.
    /// </summary>
    /// <param name="l"></param>
    /// <param name="i"></param>
    /// <param name="b1"></param>
    /// <param name="b2"></param>
    /// <param name="found"></param>
    public static void AddInstanceFields(List<string> l, int i, bool b1, bool b2, out bool found)
    {

        // Either flag lets the detector treat line i as a field declaration.
        if (JavaSyntax.IsFieldDeclaration(l, i, b1 || b2))
        {

            found = true;

            // there is a field

            List<string> l2 = new List<string>();

            StatementReader.GetStatementLines(l, i, l2);

            string className = ConversionContext.Current.ClassName;

            foreach (string s in l2)
            {

                // A class gets an entry only once a field is found, so ContainsKey also answers
                // whether the class has any fields.
                if (!instanceFields.ContainsKey(className))
                    instanceFields.Add(className, new List<string>());

                // Brace-only lines of a multi-line statement are dropped; every other line is
                // stored trimmed, and duplicates are kept.
                if (s.Trim() != "{" && s.Trim() != "}")
                    instanceFields[className].Add(s.Trim());

            }

        }
        else
        {
            found = false;
        }

    }

    /// <summary>
    /// Inserts a comment block listing the instance fields of the current class into l after position i.
    /// </summary>
    /// <param name="l"></param>
    /// <param name="i"></param>
    /// <param name="comment_line"></param>
    public static void InsertInstanceFieldComments(List<string> l, ref int i, string comment_line)
    {

        string className = ConversionContext.Current.ClassName;

        if (instanceFields.ContainsKey(className))
        {

            // The index is moved onto each inserted line, so on return i points at the blank line
            // after the block.
            i++;
            l.Insert(i, "//instance fields found by Java to Python Converter:");

            foreach (string s in instanceFields[className])
            {
                i++;
                l.Insert(i, comment_line + s);
            }

            i++;
            l.Insert(i, "");

        }

    }

    public static bool IsInstanceField(string s)
    {

        string className = ConversionContext.Current.ClassName;

        if (instanceFields.ContainsKey(className) && instanceFields[className].Contains(s.Trim()))
            return true;
        else
            return false;

    }

    public static void AddInstanceField(string s)
    {

        string className = ConversionContext.Current.ClassName;

        if (!instanceFields.ContainsKey(className))
            instanceFields.Add(className, new List<string>());

        if (!instanceFields[className].Contains(s.Trim()))
            instanceFields[className].Add(s.Trim());

    }

    #endregion

    #region Properties

    public static bool CurrentClassHasInstanceFields
    {
        // An empty class name stands for top-level code, which HasTopLevelInstanceFields checks
        // instead.
        get { return ConversionContext.Current.ClassName.Length > 0 && instanceFields.ContainsKey(ConversionContext.Current.ClassName); }
    }

    public static bool HasTopLevelInstanceFields
    {
        get { return instanceFields.ContainsKey(""); }
    }

    #endregion

    #region CommonData

    // class_name, List<field names>
    // This dictionary contains the names of the instance fields for each class.
    private readonly static Dictionary<string, List<string>> instanceFields = new Dictionary<string, List<string>>();

    #endregion

}
