/*
 * Writes one JSON file for each values file by running TranslationJsonConverter on it, the shared
 * keys file, and the output file at the same index.
 */
using UnityEngine;

public class DevJSONConvertUtil : MonoBehaviour 
{

    public string workingPath;
    public string keysFileName;
    public string[] valuesFileName;
    public string[] outputFileName;

    public void ConvertToJSON()
    {
        // Paths are joined with no separator, so workingPath must already end with one.
        string keysFilePath = string.Format("{0}{1}", workingPath, keysFileName);
        for (int i = 0; i < valuesFileName.Length; i++)
        {
            string valuesFilePath = string.Format("{0}{1}", workingPath, valuesFileName[i]);
            // outputFileName is read at the same index as valuesFileName, so it needs at least as
            // many entries.
            string outputFilePath = string.Format("{0}{1}", workingPath, outputFileName[i]);

            TranslationJsonConverter converter = new TranslationJsonConverter(keysFilePath, valuesFilePath, outputFilePath);
            converter.CreateJSONFile();
        }
    }
}
