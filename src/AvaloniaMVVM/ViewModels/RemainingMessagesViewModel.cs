/*
 * Scans a list of files for comment lines carrying warning, note or task tokens, and lists each as
 * a Message with its file, one-based line number and labelled text. Each file is read and split
 * into lines in turn, and the out flag tells the caller whether anything was found.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Dorbevo;

namespace AvaloniaMVVM.ViewModels
{
    public class RemainingMessagesViewModel : ViewModelBase
    {
        public ObservableCollection<Message> _messageList { get; }

        public RemainingMessagesViewModel(List<string> messages, out bool cannot_list_remaining_messages)
        {
            _messageList = new ObservableCollection<Message>();

            for (int n = 0; n < messages.Count; n++)
            {
                FileIO.ReadOrImportTextFile(messages[n], out string inString);
                
                string[] lines = TextUtilities.ConvertToLinesArray(inString);
                for (int i = 0; i < lines.Length; ++i)
                {
                    // Generated comments start with '#' when the target uses hash comments,
                    // otherwise with the configured comment token; its length is used below to cut
                    // it off.
                    string created_comment_start = AppCore.UsesHashComments ? "#" : FormCustomCodeConversion.StartOfCommentToken;
                    if (TextUtilities.IsCommentStart(lines[i], 0, created_comment_start, true, true))
                    {
                        // A token anywhere in the comment qualifies the line, but only a token
                        // right after the comment start is swapped for a label below; otherwise
                        // the text stays as written.
                        if (TextUtilities.IndexOf(lines[i], Options.Tokens.WarningMessageToken) > -1
                            || TextUtilities.IndexOf(lines[i], Options.Tokens.NoteMessageToken) > -1
                            || TextUtilities.IndexOf(lines[i], Options.Tokens.TaskMessageToken) > -1)
                        {
                            int lineNumber = i + 1;
                            // Trailing carriage returns and surrounding spaces go first so the
                            // comment start sits at index 0 and can be sliced off by its length.
                            string strippedMessage = lines[i].TrimEnd('\r').Trim().Substring(created_comment_start.Length).TrimStart();
                            if (TextUtilities.StartsWith(strippedMessage, Options.Tokens.NoteMessageToken))
                                strippedMessage = "Note: " + strippedMessage.Substring(Options.Tokens.NoteMessageToken.Length);
                            else if (TextUtilities.StartsWith(strippedMessage, Options.Tokens.WarningMessageToken))
                                strippedMessage = "Warning: " + strippedMessage.Substring(Options.Tokens.WarningMessageToken.Length);
                            else if (TextUtilities.StartsWith(strippedMessage, Options.Tokens.TaskMessageToken))
                                strippedMessage = "Task: " + strippedMessage.Substring(Options.Tokens.TaskMessageToken.Length);
                            _messageList.Add(new Message(messages[n], lineNumber, strippedMessage));
                        }
                    }
                }
            }

            // True when no file produced a message, including when the input list is empty.
            cannot_list_remaining_messages = _messageList.Count == 0;
        }
    }

    public class Message
    {
        public string _file { get; }
        public int _lineNumber { get; }
        public string _lineText { get; }

        public Message(string file, int lineNumber, string lineText)
        {
            _file = file;
            _lineNumber = lineNumber;
            _lineText = lineText;
        }
    }
}
