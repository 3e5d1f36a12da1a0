/*
 * Dialog that creates or edits one member replacement rule: an original member's name, kind and
 * argument count, mapped to a replacement member with its class or instance source and a new
 * argument list. The constructor fills the controls either with defaults or from an existing rule.
 * Radio-button handlers then rerun the "perspective" helpers and
 * EnableArgumentBecomingInstanceObjectField, which enable or dim the dependent inputs and can
 * force a matching choice on the other side. On OK, cmdOK_Click validates the inputs and checks
 * for duplicates in the cloned replacement dictionary for the selected class. If all checks pass,
 * it builds the MemberReplacement exposed by NewMemberReplacement and sets DialogResult to OK
 * before closing; every other way of closing leaves Cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Interactivity;
using Avalonia.Media;

namespace Dorbevo
{
    internal partial class winMemberReplacement : Window, IDialogWindow
    {
        /// <summary>
        /// Starts as Cancel and is set to OK only at the end of a fully validated cmdOK_Click, so
        /// the Cancel button or the window's close box both report Cancel.
        /// </summary>
        public DialogResult DialogResult { get; set; } = DialogResult.Cancel;
        /// <summary>
        /// Fixed at construction; it decides whether the duplicate check always runs and whether
        /// the original "constructor" option can ever be enabled.
        /// </summary>
        private readonly bool _newMode;
        /// <summary>
        /// Stays null unless OK succeeds; callers should read NewMemberReplacement only when
        /// DialogResult is OK.
        /// </summary>
        private MemberReplacement _newMemberReplacement;
        /// <summary>
        /// The original name of the rule being edited, stored so that keeping the same name does
        /// not make the rule collide with itself in the duplicate check.
        /// </summary>
        private readonly string _editedMemberName = "";
        /// <summary>
        /// Used only for the duplicate lookup, together with _selectedClass; the dialog reads it
        /// and never adds the new rule to it.
        /// </summary>
        private readonly Dictionary<string, List<MemberReplacement>> _clonedMemberReplacements;
        private readonly string _selectedClass = "";
        public winMemberReplacement()
        {
            // The overloaded constructor chains here first, so every named control exists before
            // it is relabelled or filled.
            InitializeComponent();
        }

        /// <summary>
        /// For a source language without properties, the field options are relabelled "Instance
        /// field" and "Static field" here, replacing the XAML "field/property" text.
        /// </summary>
        public winMemberReplacement(bool newMode, MemberReplacement memberReplacement, string selectedClass, Dictionary<string, List<MemberReplacement>> clonedMemberReplacements) : this()
        {
            // Both fields are read later by cmdOK_Click and ModifyReplacementMemberPerspective.
            _newMode = newMode;
            _clonedMemberReplacements = clonedMemberReplacements;

            if (AppCore.SourceHasNoProperties)
            {
                optOriginalInstancePropertyOrField.Content = "Instance field";
                optOriginalStaticPropertyOrField.Content = "Static field";
                optReplacementInstancePropertyOrField.Content = "Instance field";
                optReplacementStaticPropertyOrField.Content = "Static field";
            }

            _selectedClass = selectedClass;

            // The lines are joined with "\r\n" so the tooltip on the argument-ordering box shows
            // one rule per line.
            string comment = "1. Use a comma-delimited list.";
            comment += "\r\n2. Use 'a' for original arguments + the original 1-based position.";
            comment += "\r\n3. For the original instance, use 'instance'.";
            comment += "\r\n4. All other tokens are included as literals.";
            comment += "\r\ne.g., a1, a3, a2, instance";

            ToolTip.SetTip(txtNewArgumentOrdering, comment);

            // New rules default to instance method on both sides. The helpers run once before the
            // defaults are checked and again afterwards, so the enabled and dimmed states match
            // the final selection.
            if (newMode)
            {
                ModifyOriginalMemberPerspective();
                ModifyReplacementMemberPerspective();
                EnableArgumentBecomingInstanceObjectField();
                optOriginalInstanceMethod.IsChecked = true;
                optReplacementInstanceMethod.IsChecked = true;

                ModifyOriginalMemberPerspective();
                ModifyReplacementMemberPerspective();
                EnableArgumentBecomingInstanceObjectField();
            }
            else
            {
                // The original name is locked in edit mode, which keeps the identity of the rule
                // fixed.
                _editedMemberName = memberReplacement.OriginalName;
                txtOriginalMemberName.IsEnabled = false;
                txtOriginalMemberName.Text = memberReplacement.OriginalName;

                optOriginalInstanceMethod.IsChecked = memberReplacement.OriginalIsInstance && memberReplacement.OriginalIsMethod;
                optOriginalInstancePropertyOrField.IsChecked = memberReplacement.OriginalIsInstance && !memberReplacement.OriginalIsMethod;
                optOriginalStaticMethod.IsChecked = !memberReplacement.OriginalIsInstance && memberReplacement.OriginalIsMethod;
                // The constructor flag is excluded here so that a constructor rule, which is
                // neither instance nor method, does not also check the static property/field
                // option.
                optOriginalStaticPropertyOrField.IsChecked = !memberReplacement.OriginalIsInstance && !memberReplacement.OriginalIsMethod && !memberReplacement.OriginalIsConstructor;
                optOriginalConstructor.IsChecked = memberReplacement.OriginalIsConstructor;
                numNumberArgs.Value = memberReplacement.ExpectedArgumentCount;
                chkIncludeCommentedOutMemberCall.IsChecked = memberReplacement.IncludeCommentedOutCall;

                txtReplacementMemberName.Text = memberReplacement.ReplacementName;
                optReplacementInstanceMethod.IsChecked = memberReplacement.ReplacementIsInstance && memberReplacement.ReplacementIsMethod;
                optReplacementInstancePropertyOrField.IsChecked = memberReplacement.ReplacementIsInstance && !memberReplacement.ReplacementIsMethod;
                optReplacementStaticMethod.IsChecked = !memberReplacement.ReplacementIsInstance && memberReplacement.ReplacementIsMethod;
                optReplacementStaticPropertyOrField.IsChecked = !memberReplacement.ReplacementIsInstance && !memberReplacement.ReplacementIsMethod && !memberReplacement.ReplacementIsConstructor;
                optReplacementConstructor.IsChecked = memberReplacement.ReplacementIsConstructor;
                txtNewArgumentOrdering.Text = memberReplacement.NewArgumentOrdering;
                // Only one of these inputs is meaningful: instance replacements take their object
                // from an argument position, while static ones need a class name.
                if (memberReplacement.ReplacementIsInstance)
                    numArgBecomingInstance.Value = memberReplacement.ArgumentBecomingInstance;
                else
                    txtNewStaticMemberClass.Text = memberReplacement.ReplacementClass;

                ModifyOriginalMemberPerspective();
                ModifyReplacementMemberPerspective();
                EnableArgumentBecomingInstanceObjectField();
                // An edited constructor rule keeps its kinds fixed: only the replacement static
                // method stays selectable. A non-constructor rule can never be turned into a
                // constructor rule.
                if (optOriginalConstructor.IsChecked.Value)
                {
                    optOriginalInstanceMethod.IsEnabled = false;
                    optOriginalInstancePropertyOrField.IsEnabled = false;
                    optOriginalStaticMethod.IsEnabled = false;
                    optOriginalStaticPropertyOrField.IsEnabled = false;
                    optReplacementConstructor.IsEnabled = false;
                    optReplacementInstanceMethod.IsEnabled = false;
                    optReplacementInstancePropertyOrField.IsEnabled = false;
                    optReplacementStaticPropertyOrField.IsEnabled = false;
                }
                else
                    optOriginalConstructor.IsEnabled = false;
            }
        }

        /// <summary>
        /// Null until OK passes every check below.
        /// </summary>
        public MemberReplacement NewMemberReplacement => _newMemberReplacement;

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private async void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            // The values are read once up front, and every check below uses them; an option counts
            // as instance when either its method or its property/field radio button is checked.
            string originalName = txtOriginalMemberName.Text.Trim();
            bool originalInstance = optOriginalInstanceMethod.IsChecked.Value || optOriginalInstancePropertyOrField.IsChecked.Value;
            bool originalMethod = optOriginalInstanceMethod.IsChecked.Value || optOriginalStaticMethod.IsChecked.Value;
            bool originalIsConstructor = optOriginalConstructor.IsChecked.Value;
            int expectedArgs = Convert.ToInt32(numNumberArgs.Value);
            string replacementMember = txtReplacementMemberName.Text.Trim();
            bool replacementInstance = optReplacementInstanceMethod.IsChecked.Value || optReplacementInstancePropertyOrField.IsChecked.Value;
            bool replacementIsConstructor = optReplacementConstructor.IsChecked.Value;

            // Constructors have no name, so an empty original name is allowed only when the
            // original is a constructor.
            if (originalName.Length == 0 && !originalIsConstructor)
            {
                await MessageDialogs.ShowMessage(this, "Enter the name of the original member to replace.");
                txtOriginalMemberName.Focus();
                return;
            }

            // The duplicate check is skipped when an existing rule keeps its name. For example,
            // editing "Foo" and leaving it as "Foo" does not report itself as a duplicate, but
            // renaming it to "Bar" checks "Bar".
            if (_newMode || originalName != _editedMemberName)
            {
                if (MemberReplacementLookup.ReplacementExists(_clonedMemberReplacements, _selectedClass, originalName, originalInstance, originalMethod, originalIsConstructor, expectedArgs))
                {
                    if (originalIsConstructor)
                        await MessageDialogs.ShowMessage(this, "A replacement for this constructor already exists.");
                    else
                        await MessageDialogs.ShowMessage(this, "A replacement for " + originalName + " already exists.");
                    txtOriginalMemberName.Focus();
                    return;
                }
            }

            if (replacementMember.Length == 0 && !replacementIsConstructor)
            {
                await MessageDialogs.ShowMessage(this, "Enter the name of the member replacing the original member.");
                txtReplacementMemberName.Focus();
                return;
            }

            // The argument-ordering text contains the "instance" token. This is only valid when
            // the original has an instance to pass and the replacement is static, so that the old
            // instance becomes an argument.
            if (TextUtilities.IndexOf(txtNewArgumentOrdering.Text, "instance", 0, true) > -1)
            {
                if (!originalInstance)
                {
                    await MessageDialogs.ShowMessage(this, "You've entered 'instance' in the new argument list, but the original member is static.");
                    txtNewArgumentOrdering.Focus();
                    return;
                }

                if (replacementInstance)
                {
                    await MessageDialogs.ShowMessage(this, "You've entered 'instance' in the new argument list, but the replacement method is an instance method.");
                    txtNewArgumentOrdering.Focus();
                    return;
                }
            }
            else if (originalInstance && !replacementInstance)
            {
                if (optReplacementStaticMethod.IsChecked.Value)
                {
                    if (!await MessageDialogs.AskYesNo(this, "You are converting an instance member reference to a static method reference, but not using the instance qualifier - are you sure?"))
                        return;
                }
                else if (replacementIsConstructor)
                {
                    if (!await MessageDialogs.AskYesNo(this, "You are converting an instance member reference to a constructor reference, but not using the instance qualifier - are you sure?"))
                        return;
                }
            }

            // An instance replacement needs an object. A static method original supplies it from
            // one of its arguments, so at least one argument is required and the chosen position
            // must fall within the count. For example, with 3 expected arguments, position 4 is
            // rejected.
            if (replacementInstance)
            {
                if (optOriginalStaticMethod.IsChecked.Value)
                {
                    if (expectedArgs == 0)
                    {
                        await MessageDialogs.ShowMessage(this, "The number of arguments must be greater than zero to convert from a static method to an instance member (one argument is used to qualify the member).");
                        numNumberArgs.Focus();
                        return;
                    }

                    if (Convert.ToInt32(numArgBecomingInstance.Value) > expectedArgs)
                    {
                        await MessageDialogs.ShowMessage(this, "The position of the argument becoming the instance variable must be less than or equal to the number of expected arguments.");
                        numArgBecomingInstance.Focus();
                        return;
                    }
                }
                else if (!originalMethod && !originalInstance)
                {
                    if (AppCore.SourceHasNoProperties)
                        await MessageDialogs.ShowMessage(this, "A static field cannot be converted to an instance member (there is nothing that can be used as the new instance object).");
                    else
                        await MessageDialogs.ShowMessage(this, "A static field or property cannot be converted to an instance member (there is nothing that can be used as the new instance object).");
                    return;
                }
            }
            else if (txtNewStaticMemberClass.Text.Trim().Length == 0)
            {
                if (replacementIsConstructor)
                    await MessageDialogs.ShowMessage(this, "Enter the name of the class containing the constructor.");
                else
                    await MessageDialogs.ShowMessage(this, "Enter the name of the class containing the static member " + replacementMember + ".");
                txtNewStaticMemberClass.Focus();
                return;
            }

            // The rule is built from the controls again rather than from the locals above, with
            // the same expressions. Both the static class text and the argument-becoming-instance
            // position are always passed, whichever one the replacement kind actually uses.
            _newMemberReplacement = new MemberReplacement(
                txtOriginalMemberName.Text.Trim(),
                optOriginalInstanceMethod.IsChecked.Value || optOriginalInstancePropertyOrField.IsChecked.Value,
                optOriginalInstanceMethod.IsChecked.Value || optOriginalStaticMethod.IsChecked.Value,
                optOriginalConstructor.IsChecked.Value,
                Convert.ToInt32(numNumberArgs.Value),
                txtReplacementMemberName.Text.Trim(),
                optReplacementInstanceMethod.IsChecked.Value || optReplacementInstancePropertyOrField.IsChecked.Value,
                optReplacementInstanceMethod.IsChecked.Value || optReplacementStaticMethod.IsChecked.Value,
                optReplacementConstructor.IsChecked.Value,
                txtNewStaticMemberClass.Text.Trim(), Convert.ToInt32(numArgBecomingInstance.Value), chkIncludeCommentedOutMemberCall.IsChecked.Value,
                txtNewArgumentOrdering.Text.Trim());

            // Setting OK before Close is what tells the caller to read NewMemberReplacement.
            DialogResult = DialogResult.OK;

            Close();
        }

        /// <summary>
        /// Keeps the original-side inputs consistent with the chosen original kind and limits the
        /// replacement kinds it allows. Only methods and constructors have an argument count. A
        /// constructor has no name and can only be replaced by a static method. A constructor
        /// replacement is offered only for a static method original.
        /// </summary>
        private void ModifyOriginalMemberPerspective()
        {
            bool flag = optOriginalStaticMethod.IsChecked.Value || optOriginalInstanceMethod.IsChecked.Value || optOriginalConstructor.IsChecked.Value;
            lblNumberArgs.IsEnabled = flag;
            if (flag)
                lblNumberArgs.FontWeight = FontWeight.Normal;
            else
                lblNumberArgs.FontWeight = FontWeight.ExtraLight;
            numNumberArgs.IsEnabled = flag;
            txtOriginalMemberName.IsEnabled = !optOriginalConstructor.IsChecked.Value;
            optReplacementConstructor.IsEnabled = optOriginalStaticMethod.IsChecked.Value;
            optReplacementInstanceMethod.IsEnabled = !optOriginalConstructor.IsChecked.Value;
            optReplacementInstancePropertyOrField.IsEnabled = !optOriginalConstructor.IsChecked.Value;
            optReplacementStaticPropertyOrField.IsEnabled = !optOriginalConstructor.IsChecked.Value;
            // This can change the replacement selection, so the caller still has to refresh the
            // replacement side afterwards.
            if (optOriginalConstructor.IsChecked.Value)
                optReplacementStaticMethod.IsChecked = true;
        }

        /// <summary>
        /// Acts only when the sender has become unchecked; the refresh then reads whichever
        /// original option is checked now. The replacement side is not refreshed here.
        /// </summary>
        private void OriginalMemberType_CheckedChanged(object sender, RoutedEventArgs e)
        {
            RadioButton optSource = sender as RadioButton;
            if (optSource != null)
            {
                if (!optSource.IsChecked.Value)
                {
                    ModifyOriginalMemberPerspective();
                    EnableArgumentBecomingInstanceObjectField();
                }
            }
        }

        private void ModifyTargetMethodOptions()
        {
        }

        /// <summary>
        /// Mirrors ModifyOriginalMemberPerspective for the replacement side. Instance kinds enable
        /// the argument-becoming-instance input; static kinds enable the class box. A constructor
        /// replacement hides the name and forces the original to be a static method. Only method
        /// and constructor replacements accept a new argument list.
        /// </summary>
        private void ModifyReplacementMemberPerspective()
        {
            bool isInstance = optReplacementInstanceMethod.IsChecked.Value || optReplacementInstancePropertyOrField.IsChecked.Value;
            txtNewStaticMemberClass.IsEnabled = !isInstance;
            lblNewStaticMemberClass.IsEnabled = !isInstance;
            if (!isInstance)
                lblNewStaticMemberClass.FontWeight = FontWeight.Normal;
            else
                lblNewStaticMemberClass.FontWeight = FontWeight.ExtraLight;
            // These two settings are overridden by EnableArgumentBecomingInstanceObjectField,
            // which is why every caller runs that method after this one.
            lblArgumentBecomingInstanceObject.IsEnabled = isInstance;
            if (isInstance)
                lblArgumentBecomingInstanceObject.FontWeight = FontWeight.Normal;
            else
                lblArgumentBecomingInstanceObject.FontWeight = FontWeight.ExtraLight;
            numArgBecomingInstance.IsEnabled = isInstance;
            lblNewMemberName.IsEnabled = !optReplacementConstructor.IsChecked.Value;
            if (!optReplacementConstructor.IsChecked.Value)
                lblNewMemberName.FontWeight = FontWeight.Normal;
            else
                lblNewMemberName.FontWeight = FontWeight.ExtraLight;
            txtReplacementMemberName.IsEnabled = !optReplacementConstructor.IsChecked.Value;
            // In edit mode the original constructor option stays disabled whatever is selected,
            // which matches the lock applied by the constructor.
            optOriginalConstructor.IsEnabled = _newMode && !optReplacementConstructor.IsChecked.Value;
            optOriginalInstanceMethod.IsEnabled = !optReplacementConstructor.IsChecked.Value;
            optOriginalInstancePropertyOrField.IsEnabled = !optReplacementConstructor.IsChecked.Value;
            optOriginalStaticPropertyOrField.IsEnabled = !optReplacementConstructor.IsChecked.Value;
            if (optReplacementConstructor.IsChecked.Value)
                optOriginalStaticMethod.IsChecked = true;
            bool state = optReplacementInstanceMethod.IsChecked.Value || optReplacementStaticMethod.IsChecked.Value || optReplacementConstructor.IsChecked.Value;
            lblNewArgumentList.IsEnabled = state;
            if (state)
                lblNewArgumentList.FontWeight = FontWeight.Normal;
            else
                lblNewArgumentList.FontWeight = FontWeight.ExtraLight;
            txtNewArgumentOrdering.IsEnabled = state;
        }

        /// <summary>
        /// Like OriginalMemberType_CheckedChanged: it responds to the button that lost the
        /// selection and refreshes only the replacement side, then the dependent argument input.
        /// </summary>
        private void ReplacementMemberType_CheckedChanged(object sender, RoutedEventArgs e)
        {
            RadioButton optSource = sender as RadioButton;
            if (optSource != null)
            {
                if (!optSource.IsChecked.Value)
                {
                    ModifyReplacementMemberPerspective();
                    EnableArgumentBecomingInstanceObjectField();
                }
            }
        }

        private void ShowOrHideCorePropertyNameLabel()
        {
        }

        /// <summary>
        /// The argument position that becomes the instance object makes sense only when a static
        /// method original is replaced by an instance method or property/field. In every other
        /// combination the input is disabled and its label dimmed.
        /// </summary>
        private void EnableArgumentBecomingInstanceObjectField()
        {
            bool state = false;
            if (optOriginalStaticMethod.IsChecked.Value)
            {
                if (optReplacementInstanceMethod.IsChecked.Value || optReplacementInstancePropertyOrField.IsChecked.Value)
                    state = true;
            }
            lblArgumentBecomingInstanceObject.IsEnabled = state;
            if (state)
                lblArgumentBecomingInstanceObject.FontWeight = FontWeight.Normal;
            else
                lblArgumentBecomingInstanceObject.FontWeight = FontWeight.ExtraLight;
            numArgBecomingInstance.IsEnabled = state;
        }

        /// <summary>
        /// Opens the replacement help topic and marks the link as visited.
        /// </summary>
        public void linkHelp_Click(object sender, RoutedEventArgs e)
        {
            AppCore.DisplayHelpViaWeb("type-and-member-replacements");
            linkHelp.IsVisited = true;
        }
    }
}
