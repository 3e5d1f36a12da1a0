/*
 * Edits the saved type replacements and, for each type, its member replacements, then writes them
 * back only on OK. The constructor loads both maps into _types and _members, and every add, edit
 * and delete button changes those maps in memory. After each change, FillTypes or FillMembers
 * rebuilds the lists and the button states. The type list shows the keys in sorted order, and
 * SelectedType finds the selected key by putting that same order in again. cmdOK_Click saves both
 * maps; Cancel or closing the window leaves the stored replacements untouched.
 */
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Dorbevo
{
    /// <summary>
    /// The list of type replacements and, for the selected type, its member replacements. Edits
    /// work on copies; OK saves them.
    /// </summary>
    internal partial class winTypeAndMemberReplacements : Window, IDialogWindow
    {
        /// <summary>
        /// Original type name to replacement name; an empty replacement shows the type without an
        /// arrow.
        /// </summary>
        private readonly Dictionary<string, string> _types;
        private readonly Dictionary<string, List<MemberReplacement>> _members;

        /// <summary>
        /// Stays Cancel unless cmdOK_Click runs, so a caller can tell whether anything was saved.
        /// </summary>
        public DialogResult DialogResult { get; set; } = DialogResult.Cancel;

        public winTypeAndMemberReplacements()
        {
            InitializeComponent();
            TypeAndMemberReplacements.Load(out _types, out _members);
            FillTypes(null);
        }

        /// <summary>
        /// Maps the list index back to a key by sorting the keys exactly as FillTypes does. If
        /// either ordering changes alone, the wrong type gets selected.
        /// </summary>
        private string SelectedType => lstTypes.SelectedIndex < 0 ? null : _types.Keys.OrderBy(k => k).ElementAt(lstTypes.SelectedIndex);

        private void FillTypes(string select)
        {
            List<string> names = _types.Keys.OrderBy(k => k).ToList();
            // Shows "Foo  ->  Bar" for a type with a replacement and just "Foo" when the
            // replacement is empty.
            lstTypes.ItemsSource = names.Select(n => _types[n].Length > 0 ? n + "  ->  " + _types[n] : n).ToList();
            // A null name clears the selection; IndexOf gives -1, which also means no selection,
            // when the name is absent.
            lstTypes.SelectedIndex = select == null ? -1 : names.IndexOf(select);
            // Called directly so the member list and the type buttons match the selection that was
            // just set.
            FillMembers();
        }

        private void FillMembers()
        {
            string type = SelectedType;
            // The member list's indexes match the stored list's indexes, which the member edit and
            // delete handlers rely on.
            lstMembers.ItemsSource = type != null && _members.TryGetValue(type, out List<MemberReplacement> list) ? list.Select(m => m.ToString()).ToList() : new List<string>();
            cmdEditType.IsEnabled = cmdDeleteType.IsEnabled = cmdAddMember.IsEnabled = type != null;
            cmdEditMember.IsEnabled = cmdDeleteMember.IsEnabled = lstMembers.SelectedIndex > -1;
        }

        private void lstTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FillMembers();
        }

        private void lstMembers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            cmdEditMember.IsEnabled = cmdDeleteMember.IsEnabled = lstMembers.SelectedIndex > -1;
        }

        private async void cmdAddType_Click(object sender, RoutedEventArgs e)
        {
            // The dialog gets a copy of the types, so nothing it does to that dictionary changes
            // the working set.
            var dialog = new winTypeReplacement("", "", new Dictionary<string, string>(_types));
            await dialog.ShowDialog(this);
            if (dialog.DialogResult == DialogResult.OK)
            {
                // If the type already exists, only its replacement is overwritten and its members
                // are kept.
                _types[dialog.NewOriginalType] = dialog.NewReplacementType;
                FillTypes(dialog.NewOriginalType);
            }
        }

        private async void cmdEditType_Click(object sender, RoutedEventArgs e)
        {
            string type = SelectedType;
            if (type == null)
                return;
            var dialog = new winTypeReplacement(type, _types[type], new Dictionary<string, string>(_types));
            await dialog.ShowDialog(this);
            if (dialog.DialogResult == DialogResult.OK)
            {
                // The old key is removed first so that a rename does not leave the old name
                // behind.
                _types.Remove(type);
                _types[dialog.NewOriginalType] = dialog.NewReplacementType;
                // The member replacements follow the type to its new name.
                if (_members.TryGetValue(type, out List<MemberReplacement> members))
                {
                    _members.Remove(type);
                    _members[dialog.NewOriginalType] = members;
                }
                FillTypes(dialog.NewOriginalType);
            }
        }

        private void cmdDeleteType_Click(object sender, RoutedEventArgs e)
        {
            string type = SelectedType;
            if (type == null)
                return;
            _types.Remove(type);
            // Deleting a type also drops its member replacements.
            _members.Remove(type);
            FillTypes(null);
        }

        private async void cmdAddMember_Click(object sender, RoutedEventArgs e)
        {
            string type = SelectedType;
            if (type == null)
                return;
            var dialog = new winMemberReplacement(true, null, type, CloneMembers());
            await dialog.ShowDialog(this);
            if (dialog.DialogResult == DialogResult.OK)
            {
                // A type gets its member list only when its first member is added.
                if (!_members.ContainsKey(type))
                    _members[type] = new List<MemberReplacement>();
                _members[type].Add(dialog.NewMemberReplacement);
                FillMembers();
            }
        }

        private async void cmdEditMember_Click(object sender, RoutedEventArgs e)
        {
            string type = SelectedType;
            int index = lstMembers.SelectedIndex;
            if (type == null || index < 0)
                return;
            var dialog = new winMemberReplacement(false, _members[type][index], type, CloneMembers());
            await dialog.ShowDialog(this);
            if (dialog.DialogResult == DialogResult.OK)
            {
                // Replaces the entry in place, so the member keeps its position in the list.
                _members[type][index] = dialog.NewMemberReplacement;
                FillMembers();
            }
        }

        private void cmdDeleteMember_Click(object sender, RoutedEventArgs e)
        {
            string type = SelectedType;
            if (type == null || lstMembers.SelectedIndex < 0)
                return;
            _members[type].RemoveAt(lstMembers.SelectedIndex);
            FillMembers();
        }

        private Dictionary<string, List<MemberReplacement>> CloneMembers()
        {
            // New lists hold the same MemberReplacement objects, so the dialog can add or remove
            // entries without changing _members.
            return _members.ToDictionary(p => p.Key, p => new List<MemberReplacement>(p.Value));
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is written until this point; every edit before it lives only in _types and
            // _members.
            TypeAndMemberReplacements.Save(_types, _members);
            DialogResult = DialogResult.OK;
            Close();
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void linkHelp_Click(object sender, RoutedEventArgs e)
        {
            AppCore.DisplayHelpViaWeb("type-and-member-replacements");
            linkHelp.IsVisited = true;
        }
    }
}
