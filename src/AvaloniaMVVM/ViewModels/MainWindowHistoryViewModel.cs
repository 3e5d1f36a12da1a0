/*
 * Turns each stored conversion history entry into a HistoryItem in a bindable list. The list is
 * filled once in the constructor and does not follow later changes to the history.
 */
using System.Collections.ObjectModel;
using Dorbevo;

namespace AvaloniaMVVM.ViewModels
{
    public class MainWindowHistoryViewModel : ViewModelBase
    {
        public ObservableCollection<HistoryItem> _historyItemList { get; }

        public MainWindowHistoryViewModel()
        {
            _historyItemList = new ObservableCollection<HistoryItem>();
            foreach (string[] conversion in ConversionHistory.Entries)
            {
                // Each entry must hold at least four strings, in the order source location, target
                // location, date converted and original messages.
                HistoryItem historyItem = new HistoryItem(conversion[0], conversion[1], conversion[2], conversion[3]);

                _historyItemList.Add(historyItem);
            }
        }
    }

    public class HistoryItem
    {
        public string _sourceLocation { get; }
        public string _targetLocation { get; }
        public string _dateConverted { get; }
        public string _originalMessages { get; }

        public HistoryItem(string sourceLocation, string targetLocation, string dateConverted, string originalMessages)
        {
            _sourceLocation = sourceLocation;
            _targetLocation = targetLocation;
            _dateConverted = dateConverted;
            _originalMessages = originalMessages;
        }
    }
}
