/*
 * Runs a modal Avalonia dialog that edits one type-replacement rule: an original fully qualified
 * type name and, if the checkbox is ticked, a replacement name. The constructor fills the boxes
 * from an existing rule and keeps the dictionary of rules already entered for duplicate checks. OK
 * trims and normalizes both names, then checks them in a fixed order: non-empty, not a duplicate,
 * generic syntax matching the source or target language, and legal '?' wildcard placement. The
 * first failing check shows a message, focuses the offending box and leaves the window open. If
 * every check passes, the handler stores the names, sets DialogResult to OK and closes, so callers
 * read NewOriginalType and NewReplacementType only after an OK result.
 */
using System;
using System.Collections.Generic;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Dorbevo;

internal partial class winTypeReplacement : Window
{
    /// <summary>
    /// Rules already entered, keyed by original type name; this class only calls ContainsKey on it
    /// to reject duplicate names.
    /// </summary>
    private readonly Dictionary<string, string> _clonedTypesWithReplacements;
    /// <summary>
    /// Name of the rule being edited, so keeping that same name is not reported as a duplicate of
    /// itself.
    /// </summary>
    private readonly string _oldOriginalType = "";
    /// <summary>
    /// Set only on the success path of cmdOK_Click and read back through NewOriginalType.
    /// </summary>
    private string _newOriginalType = "";
    private string _newReplacementType = "";
    /// <summary>
    /// Starts as Cancel, so closing by Cancel or the window frame reports Cancel; only the full OK
    /// path changes it.
    /// </summary>
    public DialogResult DialogResult { get; set; } = DialogResult.Cancel;
    
    // Special for Avalonia for use with XAML
    public winTypeReplacement()
    {
        InitializeComponent();
    }

    /// <summary>
    /// replacementType must be non-null because its Length is read; an empty string leaves the
    /// replacement checkbox unticked.
    /// </summary>
    public winTypeReplacement(string originalType, string replacementType, Dictionary<string, string> clonedTypesWithReplacements) : this()
    {
        _oldOriginalType = (originalType);
        _clonedTypesWithReplacements = (clonedTypesWithReplacements);
        txtOriginalType.Text = originalType;
        txtOriginalType.SelectionStart = 0;
        if (replacementType.Length > 0)
        {
            chkReplaceTypeName.IsChecked = (true);
            txtReplacementType.Text = replacementType;
        }
        else
        {
            chkReplaceTypeName.IsChecked = (false);
        }
        // Called directly so the label and replacement box match the checkbox state set just
        // above.
        EnableReplacementType();
    }

    protected override void OnOpened(EventArgs e)
    {
        base.OnOpened(e);
        
        // Focus is given once the window has opened rather than in the constructor.
        txtOriginalType.Focus();
    }

    public string NewOriginalType => _newOriginalType;

    public string NewReplacementType => _newReplacementType;

    private void cmdCancel_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void chkReplaceTypeName_CheckedChanged(object sender, RoutedEventArgs e)
    {
        EnableReplacementType();
    }

    /// <summary>
    /// Keeps the replacement label and box in step with the checkbox; IsChecked is assumed
    /// non-null, so the checkbox must not be left indeterminate.
    /// </summary>
    private void EnableReplacementType()
    {
        lblReplacementType.IsEnabled = chkReplaceTypeName.IsChecked!.Value;
        if (chkReplaceTypeName.IsChecked.Value)
        {
            lblReplacementType.FontWeight = Avalonia.Media.FontWeight.Normal;
        }
        else
        {
            lblReplacementType.FontWeight = Avalonia.Media.FontWeight.ExtraLight;
        }
        if (chkReplaceTypeName.IsChecked.Value)
        {
            txtReplacementType.IsEnabled = true;
        }
        else
        {
            txtReplacementType.IsEnabled = false;
            // Clearing the box on untick means OK sees an empty replacement, which is allowed when
            // the checkbox is off, so stale text is never saved.
            txtReplacementType.Text = "";
        }
    }

    /// <summary>
    /// Each rejection returns control to the user with the window still open; nothing is stored
    /// until the final branch.
    /// </summary>
    private async void cmdOK_Click(object sender, RoutedEventArgs e)
    {
        string originalType = txtOriginalType.Text.Trim();
        string replacementType = txtReplacementType.Text.Trim();

        if (originalType.Length == 0)
        {
            await MessageDialogs.ShowMessage(this, 
                "Enter an original fully qualified type name.");
            txtOriginalType.Focus();
        }
        else if (chkReplaceTypeName.IsChecked!.Value && replacementType.Length == 0)
        {
            await MessageDialogs.ShowMessage(this, 
                "Enter a replacement type name.");
            txtReplacementType.Focus();
        }
        else
        {
            // Auto-trim double spaces
            Dorbevo_Software_Solutions_Utility.RemoveDoubleSpaces(ref originalType, ref replacementType);
            
            // Checked after double spaces are removed, so names differing only in spacing count as
            // the same key.
            if (_clonedTypesWithReplacements.ContainsKey(originalType) && originalType != _oldOriginalType)
            {
                await MessageDialogs.ShowMessage(this, 
                    "You have already entered a type with this name.");
                txtOriginalType.Focus();
            }
            else if (AppCore.IsVBInput && originalType.IndexOf('<') > -1)   // VB native generics
            {
                await MessageDialogs.ShowMessage(this, 
                    "Specify the original type with a VB-format generic.");
                txtOriginalType.Focus();
            }
            else if (!AppCore.IsVBInput && originalType.IndexOf('(') > -1)  // Java or C# native generics
            {
                await MessageDialogs.ShowMessage(this, 
                    "Specify the original type with a "
                    + AppCore.SourceLanguageName
                    + "-format generic.");
                txtOriginalType.Focus();
            }
            else if (AppCore.IsVBOutput && replacementType.IndexOf('<') > -1)   // VB native generics
            {
                await MessageDialogs.ShowMessage(this, 
                    "Specify the replacement type with a VB-format generic.");
                txtReplacementType.Focus();
            }
            else if (!AppCore.IsVBOutput && replacementType.IndexOf('(') > -1)  // Java or C# native generics
            {
                await MessageDialogs.ShowMessage(this, 
                    "Specify the replacement type with a "
                    + AppCore.TargetLanguageName
                    + "-format generic.");
                txtReplacementType.Focus();
            }
            else
            {
                // Spacing around '?' is closed up so equivalent inputs give the same key; for
                // example C# "List < ?>" becomes "List <?>" and then "List<?>", and VB "List
                // (Of?)" becomes "List (Of ?)" and then "List(Of ?)".
                int genericWildcard = originalType.IndexOf('?');
                if (genericWildcard > -1)
                {
                    originalType = originalType.Replace("? ,", "?,");
                    if (AppCore.IsVBInput)
                    {
                        originalType = originalType.Replace("(Of?", "(Of ?"); // Fix relaxed VB format
                        originalType = originalType.Replace(" (Of ?", "(Of ?"); // Fix relaxed VB format
                        originalType = originalType.Replace("? )", "?)");
                        originalType = originalType.Replace("?) ", "?)");
                    }
                    else
                    {
                        originalType = originalType.Replace("< ?", "<?");    // Fix relaxed C#/Java
                        originalType = originalType.Replace(" <?", "<?");    // Fix relaxed C#/Java
                        originalType = originalType.Replace("? >", "?>");
                        originalType = originalType.Replace("?> ", "?>");
                    }
                    // Re-read because the replacements above can move the first '?'.
                    genericWildcard = originalType.IndexOf('?');
                    // A true result from IsWildcardGeneric is treated as a misplaced wildcard and
                    // rejects the original name.
                    if (Dorbevo_Software_Solutions_Utility.IsWildcardGeneric(originalType, genericWildcard))
                    {
                        await MessageDialogs.ShowMessage(this, 
                            "The wildcard character '?' can only be used to indicate a type in a generic type specifier.");
                        txtOriginalType.Focus();
                        return;
                    }

                    // The replacement's wildcards are checked only here, inside the branch where
                    // the original also has one.
                    genericWildcard = replacementType.IndexOf('?');
                    if (genericWildcard > -1)
                    {
                        replacementType = replacementType.Replace("? ,", "?,");
                        // Uses the output language rather than the input language, because the
                        // replacement name is written in the target syntax.
                        if (AppCore.IsVBOutput)
                        {
                            replacementType = replacementType.Replace("(Of?", "(Of ?"); //  Fix relaxed VB format
                            replacementType = replacementType.Replace(" (Of ?", "(Of ?"); //  Fix relaxed VB format
                            replacementType = replacementType.Replace("? )", "?)");
                            replacementType = replacementType.Replace("?) ", "?)");
                        }
                        else
                        {
                            replacementType = replacementType.Replace("< ?", "<?");    //  Fix relaxed C#/Java
                            replacementType = replacementType.Replace(" <?", "<?");    //  Fix relaxed C#/Java
                            replacementType = replacementType.Replace("? >", "?>");
                            replacementType = replacementType.Replace("?> ", "?>");
                        }
                        genericWildcard = replacementType.IndexOf('?');
                        if (Dorbevo_Software_Solutions_Utility.IsWildcardGeneric(replacementType, genericWildcard))
                        {
                            await MessageDialogs.ShowMessage(this, 
                                "The wildcard character '?' can only be used to indicate a type in a generic type specifier.");
                            txtReplacementType.Focus();
                            return;
                        }

                        string originalGenericType = null, originalGenericArguments = null;
                        string[] originalSubClasses = null;
                        string replacementGenericType = null, replacementGenericArguments = null;
                        string[] replacementSubClasses = null;
                        // Both names are split by the same parser so their per-position parts can
                        // be compared by index below.
                        Dorbevo_Software_Solutions_Utility.ParseGenericAndReplacementTypes(originalType, ref originalGenericType, ref originalGenericArguments, ref originalSubClasses);
                        Dorbevo_Software_Solutions_Utility.ParseGenericAndReplacementTypes(replacementType, ref replacementGenericType, ref replacementGenericArguments, ref replacementSubClasses);
                        
                        // If either parse yields no parts, the position check is skipped.
                        if (replacementSubClasses != null && originalSubClasses != null)
                        {
                            for (int index = 0; index < replacementSubClasses.Length; index++)
                            {
                                // Each '?' in the replacement must face a '?' at the same index in
                                // the original. For example, if the replacement's second part is
                                // "?" but the original has only one part, or its second part is
                                // not "?", the entry is rejected.
                                if (replacementSubClasses[index].Trim() == "?" && (index >= originalSubClasses.Length || originalSubClasses[index].Trim() != "?"))
                                {
                                    await MessageDialogs.ShowMessage(this, 
                                        "The wildcard character '?' can only be used in the replacement generic type specifier in the same position as an original generic type specifier wildcard.");
                                    txtReplacementType.Focus();
                                    return;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without a wildcard in the original there is nothing for a replacement
                    // wildcard to map to, so any '?' there is refused.
                    if (replacementType.IndexOf('?') > -1)
                    {
                        await MessageDialogs.ShowMessage(this, 
                            "The wildcard character '?' can only be used in the replacement type if it is specified in the original type.");
                        txtReplacementType.Focus();
                        return;
                    }
                }

                // Closing up the spaces around '?' can give the name of a rule that already exists.
                if (_clonedTypesWithReplacements.ContainsKey(originalType) && originalType != _oldOriginalType)
                {
                    await MessageDialogs.ShowMessage(this, "You have already entered a type with this name.");
                    txtOriginalType.Focus();
                    return;
                }

                // Reached only after every check passes; the stored values are the trimmed,
                // space-normalized forms.
                _newOriginalType = originalType;
                _newReplacementType = replacementType;
                DialogResult = DialogResult.OK;
                Close();
            }
        }
    }
}
