/*
 * Builds a record from one method signature: its name, a formatted parameter string and, when the
 * name passes three checks, a category stored as ParameterType; Clone copies it with separate
 * lists.
 */
using System.Collections.Generic;

class OverloadGroup {
    public string Name;
    public bool IsHandled;
    public string FirstParameterType;
    public List<string> ModifierKeywords = new List<string>();
    public List<string> Parameters = new List<string>();
    public string ParameterType {
        get;
        private set;
    } = "";
    public OverloadGroup(string signature) {
        int parenthesisIndex = signature.IndexOf('(');
        Name = General.GetName(signature, parenthesisIndex);
        FirstParameterType = Types.GetFormattedParametersString(signature);
        IsHandled = false;

        string category, parameters, type;
        // ParameterType is set only when all three checks pass; otherwise it keeps its initial
        // empty string.
        if (NameChecks.IsCandidate(Name) && Methods.EndsWithTypesMethodParametersType(Name, out category, out parameters, out type, false, false) && TypeTables.PythonCompatibleTypeIdentifiers.Contains(category))
            ParameterType = category;
    }
    public OverloadGroup Clone {
        get {
            // MemberwiseClone shares the list references, so both lists are replaced with
            // ListUtilities.Clone results below.
            OverloadGroup clone = (OverloadGroup)MemberwiseClone();
            clone.ModifierKeywords = ListUtilities.Clone(ModifierKeywords);
            clone.Parameters = ListUtilities.Clone(Parameters);
            return clone;
        }
    }
}
