// Stand-in for the Google Play expansion-file (OBB) downloader plug-in (not the plug-in itself):
// it looks for the main and patch files in a folder and downloads nothing.
using System.IO;

public static class GooglePlayDownloader
{
    /// <summary>The folder of the expansion files; null (no external storage) until the host sets one.</summary>
    public static string ExpansionFolder;

    public static int FetchRequests { get; private set; }

    public static string GetExpansionFilePath()
    {
        return ExpansionFolder;
    }

    public static string GetMainOBBPath(string expansionFilePath)
    {
        return FindObb(expansionFilePath, "main.*.obb");
    }

    public static string GetPatchOBBPath(string expansionFilePath)
    {
        return FindObb(expansionFilePath, "patch.*.obb");
    }

    public static void FetchOBB()
    {
        FetchRequests++;
    }

    private static string FindObb(string folder, string pattern)
    {
        if (folder == null || !Directory.Exists(folder))
        {
            return null;
        }
        string[] files = Directory.GetFiles(folder, pattern);
        return files.Length > 0 ? files[0] : null;
    }
}
