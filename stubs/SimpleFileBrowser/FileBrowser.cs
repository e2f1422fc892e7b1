/*
 * Stand-in for the file dialog add-on. The dialog prints its title and waits for the host's
 * answer: a path to an existing file confirms it, any other answer cancels.
 */
using System;
using System.Collections;
using System.IO;

namespace SimpleFileBrowser
{
    public static class FileBrowser
    {
        public enum PickMode
        {
            Files,
            Folders,
            FilesAndFolders,
        }

        public static bool IsOpen { get; private set; }
        public static bool Success { get; private set; }
        public static string[] Result { get; private set; } = new string[0];

        public static IEnumerator WaitForLoadDialog(PickMode pickMode, bool allowMultiSelection, string initialPath, string initialFilename, string title, string loadButtonText)
        {
            IsOpen = true;
            Success = false;
            Console.WriteLine(title + " (" + loadButtonText + "): type the file's path");
            while (IsOpen)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Answers the open dialog with a line the user typed.
        /// </summary>
        public static void Answer(string line)
        {
            string path = line.Trim();
            Success = path.Length > 0 && File.Exists(path);
            Result = Success ? new[] { Path.GetFullPath(path) } : new string[0];
            IsOpen = false;
        }
    }
}
