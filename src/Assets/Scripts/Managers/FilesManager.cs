/*
 * Static helpers around System.IO for creating directories, listing file names, and reading,
 * writing, deleting and moving files. Results come back through out parameters, except for the two
 * checks, which return a CodeFile value or a bool. Success flags are derived by querying the file
 * system after the operation has run. Only WriteFile catches exceptions; the other operations let
 * them reach the caller.
 */
using System.IO;
using UnityEngine;

public class FilesManager
{
    public enum CodeFile
    {
        Success = 0,
        UnknownError = 1,
        FileFound = 2,
        FileNotFound = 3,
        ErrorRead = 4,
        ErrorWrite = 5,
        ErrorDelete = 6
    }

    public static void CreateDirectory(string path, out bool success)
    {
        DirectoryInfo directoryInfo = Directory.CreateDirectory(path);
        success = directoryInfo != null;
    }

    public static void GetDirectoryFileNames(string directory, out string[] filenames, string extension = null)
    {
        // filenames stays null when the directory is missing or no file matches, so callers get
        // null rather than an empty array.
        filenames = null;

        if (Directory.Exists(directory))
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(directory);
            FileInfo[] roFiles;

            if (extension != null)
            {
                // For example, extension "json" gives the pattern "*.json", so the extension is
                // expected without a leading dot.
                string pattern = $"*.{extension}";
                roFiles = directoryInfo.GetFiles(pattern);
            }
            else
            {
                roFiles = directoryInfo.GetFiles();
            }

            if (roFiles != null && roFiles.Length > 0)
            {
                filenames = new string[roFiles.Length];
                for(int i = 0; i < roFiles.Length; i++)
                {
                    // Only bare names are returned, so callers must re-add the directory and
                    // extension to build a full path again.
                    filenames[i] = Path.GetFileNameWithoutExtension(roFiles[i].Name);
                }
            }
        }
    }

    public static void ReadFile(string path, out byte[] data)
    {
        data = File.ReadAllBytes(path);
    }

    public static void WriteFile(string path, ref byte[] data, out bool success)
    {
        try
        {
            File.WriteAllBytes(path, data);
            success = File.Exists(path);
        }
        catch
        {
            success = false;
        }
    }

    public static void DeleteFile(string path, out bool success)
    {
        File.Delete(path);
        success = !File.Exists(path);
    }

    public static void MoveFile(string oldPath, string newPath, out bool success)
    {
        File.Move(oldPath, newPath);

        // Success needs both conditions: the source must be gone and the destination must exist.
        bool oldPathDeleted = !File.Exists(oldPath);
        bool newPathCreated = File.Exists(newPath); 

        success = oldPathDeleted && newPathCreated;
    }

    public static CodeFile CheckFileAtPath(string path)
    {
        if (string.IsNullOrEmpty(path) || !File.Exists(path))
        {
            return CodeFile.FileNotFound;
        }
        else
        {
            return CodeFile.FileFound;
        }
    }

    public static bool IsNameValidForFile(string name)
	{
		// Empty names and names containing any character the platform forbids in file names are
		// rejected.
		return !string.IsNullOrEmpty(name) &&
			name.IndexOfAny(Path.GetInvalidFileNameChars()) == -1;
	}
}
