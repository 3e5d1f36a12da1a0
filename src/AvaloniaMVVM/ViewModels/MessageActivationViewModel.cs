/*
 * Builds a bindable list of every conversion message kind with its current activation state,
 * sorted by name, so a view can show and toggle each one.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace AvaloniaMVVM.ViewModels
{
    public class MessageActivationViewModel : ViewModelBase
    {
        public ObservableCollection<SingleMessage> _messages { get; }

        public MessageActivationViewModel()
        {
            List<SingleMessage> list = new List<SingleMessage>();

            foreach (KeyValuePair<Conversion_Status_Enum, Message_Expected_State_Enum> messages in Convert_Code_Main.Checks_For_Messages_Dictionary)
            {
                // The text shown is the message's own name, so each row can be told apart.
                list.Add(new SingleMessage(messages.Key, messages.Key.ToString(), Convert_Code_Main.Get_Message_Activation_State(messages.Key)));
            }

            // Sorting by the shown name gives an alphabetical order regardless of the dictionary's
            // enumeration order; string CompareTo is culture-sensitive.
            list.Sort(new System.Comparison<SingleMessage>((x, y) => {
                return x._text.CompareTo(y._text);
            }));

            _messages = new ObservableCollection<SingleMessage>(list);
        }
    }

    public class SingleMessage
    {
        public Conversion_Status_Enum _messageEnum { get; }
        public string _text { get; }
        /// <summary>
        /// Settable, unlike the other properties, so a bound view can change the activation choice
        /// for this message.
        /// </summary>
        public bool _selected { get; set; }

        public SingleMessage(Conversion_Status_Enum enum_message, string text, bool selected)
        {
            _messageEnum = enum_message;
            _text = text;
            _selected = selected;
        }
    }
}
