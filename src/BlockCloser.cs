/*
 * Pops entries off the conversion state's stack of open blocks and writes what a closed block
 * leaves in the output. PopBlock keeps the popped block in a static field and reports which kind
 * of declaration ended. AppendClosingLine then writes that block's pending text, the rest of the
 * closing line and any trailing comment, so PopBlock must have closed a block first.
 */
using System.Text;
using JavaToPythonConverter;

/// <summary>
///   Common methods for closing converted blocks.
/// </summary>
internal static class BlockCloser
{
    private static ClosedBlock _lastClosedBlock;

    public static void AppendClosingLine(string line, StringBuilder sb, ref string trailingComment, bool keepSemicolon)
    {
        _lastClosedBlock.AppendTo(line, sb, keepSemicolon);
        // The comment is cleared once written, so the caller cannot emit it twice.
        if (trailingComment.Length > 0)
        {
            sb.Append(" " + Comments.LineComment + trailingComment);
            trailingComment = "";
        }
    }

    public static void PopBlock(JavaToPythonPasses.ConversionState state,
        bool onlyIfWaitingForClosingBrace,
        out bool closedClass, out bool closedMethod, out bool closedInterface, out bool closedEnum)
    {
        closedClass = false;
        closedMethod = false;
        closedInterface = false;
        closedEnum = false;

        if (state.BlockStack.Count == 0) return;

        StackedClassOrBlockDescriptor block = state.BlockStack.Pop();
        // When onlyIfWaitingForClosingBrace is set, a popped block that is not yet waiting for its
        // brace is dropped; every flag stays false and the previous closed block is kept.
        if (!onlyIfWaitingForClosingBrace || block.Status == ParseState.WaitingForClosingBrace)
        {
            switch (block.JavaContext)
            {
                case CodeBlockKind.MethodBlock: closedMethod = true; break;
                case CodeBlockKind.EnumBlock: state.InEnum = false; closedEnum = true; break;
                case CodeBlockKind.InterfaceBlock: closedInterface = true; break;
                case CodeBlockKind.ClassBlock: closedClass = true; break;
                default: break;
            }
            _lastClosedBlock = new ClosedBlock(block);
        }
    }

    private class ClosedBlock
    {
        private readonly CodeBlockKind _javaContext;
        private readonly string _pendingText;

        public ClosedBlock(StackedClassOrBlockDescriptor block)
        {
            _javaContext = block.JavaContext;
            _pendingText = block.PendingText;
        }

        public void AppendTo(string line, StringBuilder sb, bool keepSemicolon)
        {
            if (_pendingText.Length > 0) sb.Append(_pendingText);
            // A bare "}" or "};" adds nothing. A line such as "} while (done);" goes on a new
            // line, and without keepSemicolon it becomes "} while (done)".
            if (line.Trim() != "}" && line.Trim() != "};")
            {
                if (keepSemicolon)
                    sb.Append("\r\n" + line);
                else
                    sb.Append("\r\n" + line.TrimEnd(';'));
            }
        }
    }
}
