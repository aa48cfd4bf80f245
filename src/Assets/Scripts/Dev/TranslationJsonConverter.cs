/*
 * Builds a JSON document from two parallel text files, pairing line i of the keys file with line i
 * of the values file as {"items": [{"key":...,"value":...}, ...]}. It writes the result to the
 * output path, and File.CreateText replaces any existing file there.
 */
using System.IO;
using System.Text;

public class TranslationJsonConverter
{
    private string keysFilePath;
    private string valuesFilePath;
    private string outputFilePath;

    public TranslationJsonConverter(string keysFilePath, string valuesFilePath, string outputFilePath)
    {
        this.keysFilePath = keysFilePath;
        this.valuesFilePath = valuesFilePath;
        this.outputFilePath = outputFilePath;
    }

    public void CreateJSONFile()
    {
        string[] lineKeysArray = File.ReadAllLines(keysFilePath);
        string[] lineValuesArray = File.ReadAllLines(valuesFilePath);

        StringBuilder jsonBuilder = new StringBuilder();
        jsonBuilder.Append("{\"items\": [");

        // Only the shorter file's line count is used: 5 keys and 3 values give 3 items, and two
        // empty files give {"items": []}.
        int count = System.Math.Min(lineKeysArray.Length, lineValuesArray.Length);
        for (int i = 0; i < count; i++)
        {
            string item = string.Format("{{\"key\":\"{0}\",\"value\":\"{1}\"}}", Escape(lineKeysArray[i]), Escape(lineValuesArray[i]));
            jsonBuilder.Append(item);
            // A comma goes between items only, never after the last one.
            if(i < count - 1)
            {
                jsonBuilder.Append(",");
            }
        }

        jsonBuilder.Append("]}");
        StreamWriter writer = File.CreateText(outputFilePath);
        writer.Write(jsonBuilder.ToString());
        writer.Dispose();
    }

    /// <summary>
    /// Only backslash and double quote are escaped. Backslashes are doubled first so the ones added
    /// for quotes are not doubled again; for example, a"b\c becomes a\"b\\c.
    /// </summary>
    private static string Escape(string text)
    {
        return text.Replace("\\", "\\\\").Replace("\"", "\\\"");
    }
}
