// Stand-in for the StandaloneFileBrowser (SFB) Unity plug-in, for running the project without Unity:
// the panels hand on to System.Windows.Forms' OpenFileDialog / SaveFileDialog on an STA thread and
// call back once the dialog is closed, as the plug-in does on Windows. A test may give the answer
// instead (SetNextAnswer): the next call takes it and shows nothing.
// Also the Ookii.Dialogs namespace, which the project only imports.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace SFB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;
        public ExtensionFilter(string filterName, params string[] filterExtensions)
        {
            Name = filterName;
            Extensions = filterExtensions;
        }
    }

    public static class StandaloneFileBrowser
    {
        static readonly Queue<string[]> answers = new Queue<string[]>();

        // For tests: the next panel answers these paths (none: cancelled) without showing a dialog.
        public static void SetNextAnswer(params string[] paths) { lock (answers) answers.Enqueue(paths ?? new string[0]); }
        internal static void ClearAnswers() { lock (answers) answers.Clear(); }

        public static void OpenFilePanelAsync(string title, string directory, ExtensionFilter[] extensions, bool multiselect, Action<string[]> cb)
        {
            var paths = NextAnswer() ?? Show(() => new OpenFileDialog
            {
                Title = title, InitialDirectory = directory, Filter = Filter(extensions), Multiselect = multiselect,
            }, d => ((OpenFileDialog)d).FileNames);
            cb?.Invoke(paths);
        }

        public static void SaveFilePanelAsync(string title, string directory, string defaultName, string extension, Action<string> cb)
        {
            bool hasExtension = !string.IsNullOrEmpty(extension);
            var paths = NextAnswer() ?? Show(() => new SaveFileDialog
            {
                Title = title, InitialDirectory = directory, FileName = defaultName, DefaultExt = extension ?? "",
                Filter = Filter(hasExtension ? new[] { new ExtensionFilter(extension, extension) } : null),
            }, d => new[] { d.FileName });
            cb?.Invoke(paths.Length > 0 ? paths[0] : "");
        }

        static string[] NextAnswer()
        {
            lock (answers) return answers.Count > 0 ? answers.Dequeue() : null;
        }

        static string[] Show(Func<FileDialog> create, Func<FileDialog, string[]> result)
        {
            var paths = new string[0];
            var thread = new Thread(() =>
            {
                try
                {
                    using (var dialog = create())
                        if (dialog.ShowDialog() == DialogResult.OK) paths = result(dialog);
                }
                catch (Exception e) { UnityEngine.Debug.LogError("File dialog failed: " + e.Message); }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            return paths;
        }

        static string Filter(ExtensionFilter[] filters)
        {
            if (filters == null || filters.Length == 0) return "All Files|*.*";
            return string.Join("|", filters.Select(f =>
                f.Name + "|" + string.Join(";", (f.Extensions ?? new string[0]).Select(e => e == "*" ? "*.*" : "*." + e))));
        }
    }
}

namespace Ookii.Dialogs { internal static class NamespacePlaceholder { } }
