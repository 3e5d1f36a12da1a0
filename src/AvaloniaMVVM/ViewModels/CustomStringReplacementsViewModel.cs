/*
 * Wraps the shared custom string replacement list in a bindable observable collection, copied once
 * at construction so later changes to the source list are not reflected.
 */
using System.Collections.ObjectModel;
using Dorbevo;

namespace AvaloniaMVVM.ViewModels
{
    public class CustomStringReplacementsViewModel : ViewModelBase
    {
        public ObservableCollection<StringReplacement> _stringReplacementList { get; }

        public CustomStringReplacementsViewModel()
        {
            _stringReplacementList = new ObservableCollection<StringReplacement>(FormCustomStringReplacements.StringReplacements);
        }
    }
}
