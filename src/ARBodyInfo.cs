/// <summary>
/// The app's settings, set in the Inspector of ARBodyInfoManager.
/// </summary>
[System.Serializable]
public class ARBodyInfo
{
    /// <summary>
    /// Download page of the companion app.
    /// </summary>
    public static string BrisaBexPath = "http://www.brisabex.example/download";

    public string shareurl;
    public ARBodyInfoManager.BookType versionType = ARBodyInfoManager.BookType.Release;
    public string versionNumberANDROID;
    public string versionNumberiOS;
    public string shareIconName;
}
