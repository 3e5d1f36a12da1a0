using System.IO;
using System.Text;

namespace Dorbevo
{
    /// <summary>
    /// Reads and writes the code files of the snippet and folder jobs.
    /// </summary>
    internal static class FileIO
    {
        /// <summary>
        /// Whether written files start with a UTF-8 byte-order mark.
        /// </summary>
        public static bool WriteByteOrderMark
        {
            get { return DorbevoSettings.GetBoolean("write_byte_order_mark", false); }
            set { DorbevoSettings.SetBoolean("write_byte_order_mark", value); }
        }

        /// <summary>
        /// The encoding of files that have no byte-order mark, chosen in the file encoding dialog.
        /// </summary>
        public static Encoding DefaultEncoding
        {
            get
            {
                try
                {
                    return Encoding.GetEncoding(DorbevoSettings.GetString("default_file_encoding", "utf-8"));
                }
                catch (System.ArgumentException)
                {
                    return Encoding.UTF8;
                }
            }
        }

        /// <summary>
        /// A byte-order mark decides the encoding; text without one is read in the default encoding.
        /// </summary>
        public static void ReadOrImportTextFile(string path, out string text)
        {
            using (var reader = new StreamReader(path, DefaultEncoding, true))
                text = reader.ReadToEnd();
        }

        public static void WriteFile(string path, string text, Encoding encoding)
        {
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            File.WriteAllText(path, text, encoding);
        }
    }
}
