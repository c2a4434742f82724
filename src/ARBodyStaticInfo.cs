/*
 * Static strings shared across the app: the album folder name, addresses of external web pages,
 * and identifiers for menu, scan, album and guide-comic buttons.
 */
using UnityEngine;

public class ARBodyStaticInfo
{
    /// <summary>
    /// Folder name for the album.
    /// </summary>
    public static string albumPath = "ARBody";
    /// <summary>
    /// 网站URL
    /// </summary>
    public static string childrensBooksURL = "http://shop.kidsbooks.example/vshop/index";
    public static string earlyEducationURL = "http://www.kidsbooks.example/";
    public static string treasureBoxURL = "http://www.kidsbooks.example/magicbox";
    public static string arMagicCardURL = "http://www.kidsbooks.example/magiccard/";
    //Menu
    public static string menu_More = "menu_More";
    public static string menu_Help = "menu_Help";
    public static string menu_WeChat = "menu_WeChat";
    public static string menu_Moments = "menu_Moments";
    //Scan
    public static string scan_Return = "backToMain";
    public static string scan_Camera = "scan_Camera";
    public static string scan_Album = "scan_Album";
    //Album
    public static string album_WeChat = "album_WeChat";
    public static string album_Moments = "album_Moments";
    //引导漫画-start
    public static string startBtn = "startBtn";
    /// <summary>
    /// Stored among the guide-comic button names, though its name does not follow their "Btn"
    /// pattern.
    /// </summary>
    public static string isAuthed = "isAuthed";
    //引导漫画-遥控器
    public static string quickPlayBtn = "quickPlayBtn";
    public static string selectbookBtn = "selectbookBtn";
    public static string selectTableBtn = "selectTableBtn";
    public static string clickTableURLBtn = "clickTableURLBtn";
    public static string downBrisaBexBtn = "downBrisaBexBtn";
    public static string closeDownBrisaBexBtn = "closeDownBrisaBexBtn";
}
