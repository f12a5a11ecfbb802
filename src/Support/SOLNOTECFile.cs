/*
 * File helpers rooted at a fixed user data directory, covering directory creation, writing through
 * a temporary file, deleting, existence checks, flag files and listing. WriteAtomic and List share
 * the .tmp suffix, so List never returns an unfinished temporary file. SetFlag is built from
 * Exists, WriteAtomic and Delete. Each helper logs through the static onConsole when it is set.
 */
using System;
using System.IO;

namespace SOLNOTEC.Support
{
    public class SOLNOTECFile
    {
        public const string getSOLNOTECDirectory = "/user/Data/ThirdParty/SOLNOTEC/";
        public const string getSOLNOTECLogger = "/user/Data/ThirdParty/SOLNOTEC/logs/";

        public const string tempExtension = ".tmp";

        public static Action<string> onConsole;

        /// <summary>
        /// Returns at once when the base directory exists. Otherwise, creating the logs directory
        /// also creates its parent, the base directory.
        /// </summary>
        public static void checkDirectory()
        {
            onConsole?.Invoke("checkDirectory called");

            //	first make sure our solnotec directory exists
            DirectoryInfo di = new DirectoryInfo(getSOLNOTECDirectory);
            if (di.Exists)
                return;

            DirectoryInfo dr = new DirectoryInfo(getSOLNOTECLogger);

            if (!dr.Exists)
                dr.Create();

            if (!di.Exists)
                di.Create();
        }

        public static void EnsureDirectory(string directory)
        {
            onConsole?.Invoke("EnsureDirectory called: " + directory);

            checkDirectory();

            // this first ensures the directory exists
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }
        /// <summary>
        /// Writes the whole text to fileName.tmp first, then replaces or moves it onto the final
        /// name, so the final file is only swapped once the text is complete. If Replace reports a
        /// missing file, the code falls back to Move.
        /// </summary>
        public static void WriteAtomic(string directory, string fileName, string contents)
        {
            onConsole?.Invoke("WriteAtomic called: " + directory + fileName);

            EnsureDirectory(directory);

            // have the file write itself into a named tempfile and then move it to overwrite the file itself
            string tempPath = Path.Combine(directory, fileName + tempExtension);
            string finalPath = Path.Combine(directory, fileName);

            System.IO.File.WriteAllText(tempPath, contents);

            // can't move over an existing, throws IOException
            if (System.IO.File.Exists(finalPath))
            {
                try
                {
                    System.IO.File.Replace(tempPath, finalPath, null); // (string destinationBackupFileName)
                }
                catch (FileNotFoundException)
                {
                    System.IO.File.Move(tempPath, finalPath);
                }
            }
            else
            {
                System.IO.File.Move(tempPath, finalPath);
            }
        }

        /// <summary>
        /// A missing file is not an error.
        /// </summary>
        public static void Delete(string directory, string fileName)
        {
            onConsole?.Invoke("Delete called: " + directory + fileName);

            string path = Path.Combine(directory, fileName);
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
        }

        public static bool Exists(string directory, string fileName)
        {
            onConsole?.Invoke("Exists called: " + directory + fileName);

            return System.IO.File.Exists(Path.Combine(directory, fileName));
        }

        /// <summary>
        /// Turning a flag on leaves an existing file untouched, and only a new file gets a
        /// timestamp as its content. Turning it off deletes the file if present.
        /// </summary>
        public static void SetFlag(string directory, string fileName, bool on)
        {
            onConsole?.Invoke(string.Format("SetFlag called: `{0}`:`{1}`:`{2}`", directory, fileName, on));

            if (on)
            {
                if (Exists(directory, fileName))
                {
                    return;
                }
                WriteAtomic(directory, fileName, $"Touched: {System.DateTime.Now}");
            }
            else
            {
                Delete(directory, fileName);
            }
        }

        /// <summary>
        /// Returns bare file names in ordinal order, and a missing directory gives an empty array.
        /// The array is sized for all matches and then shrunk to the count kept.
        /// </summary>
        public static string[] List(string directory, string filter = "*")
        {
            onConsole?.Invoke("List called: " + directory + filter);

            if (!Directory.Exists(directory))
            {
                return new string[0];
            }
            var f = Directory.GetFiles(directory, filter);
            var count = 0;
            var results = new string[f.Length];
            foreach (var item in f)
            {
                if (!item.EndsWith(tempExtension, StringComparison.OrdinalIgnoreCase))
                {
                    results[count++] = Path.GetFileName(item);
                }
            }
            Array.Resize(ref results, count);
            Array.Sort(results, StringComparer.Ordinal);
            return results;
        }

        public SOLNOTECFile()
        {
        }
    }
}
