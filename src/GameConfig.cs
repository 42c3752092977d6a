/*
 * Holds fixed build settings for the game: feature flags, store and rating links, and the folder
 * screenshots are written to. Each link is built once during static initialization from the
 * identifier fields above it, so changing an identifier such as BUNDLE_ID changes every link that
 * uses it. A lazily created shared instance and a screenshot-folder property sit beside these
 * static fields.
 */
using System.IO;
using UnityEngine;

public class GameConfig
{


    public static readonly bool DEBUG_MODE = false;
    public static readonly bool BANNER_ENABLED = true;
    public static readonly bool MORE_GAMES_ENABLED = true;
    // WP8
    public static readonly string MOREGAMES_WP8 = "ms-windows-store:search?publisher=Pritavio";
    public static readonly string PRODUCT_ID_WP8 = string.Empty;
    /// <summary>
    /// Static fields are initialized in textual order, so any field used in a concatenation must be
    /// declared above the field that uses it. An unset string joins as an empty string.
    /// </summary>
    public static readonly string RATE_LINK_WP8 = "ms-windows-store:reviewapp?appid=" + PRODUCT_ID_WP8;

    //Set these variables according to your game
    public static readonly string GAME_NAME = "Monster Truck PC";
    public static readonly string BUNDLE_ID = "com.fps.TruckPC";
    public static readonly string GOOGLE_PLAY_ACCOUNT = "BraneLin";
    public static readonly string ITUNES_APPID = "[%ITUNES_APPID%]";
    public static readonly string GOOGLE_PLAY_URL = "https://play.google.com/store/apps/details?id=" + BUNDLE_ID;
    public static readonly string GOOGLE_PLAY_COMPANY_URL = "market://search?q=pub:\"" + GOOGLE_PLAY_ACCOUNT + "\"";
    public static readonly string RATE_LINK_ANDROID = "market://details?id=" + BUNDLE_ID + "&reviewId=0";
    public static readonly string ITUNES_URL = "https://itunes.apple.com/app/id" + ITUNES_APPID;
    public static readonly string ITUNES_COMPANY_URL = "http://appstore.com/gallevel";
    // Screenshot
    public static readonly string WINDOWS_IMAGES_DIR = @"e:\temp\";
    /// <summary>
    /// Built from GAME_NAME, so the folder is a subdirectory of /sdcard named after the game, with
    /// a trailing slash.
    /// </summary>
    public static readonly string ANDROID_IMAGES_DIR = "/sdcard/" + GAME_NAME + "/";

    private static GameConfig _instance;
    public static GameConfig Instance
    {
        get
        {
            // Created on first access and reused on every later access.
            if (_instance == null)
            {
                _instance = new GameConfig();
            }
            return _instance;
        }
    }

    public GameConfig()
    {

    }

    private static string _screenshotFolder;
    public static string ScreenshotFolder
    {
        get
        {
   
            // Check if directory exists andif not create it
            if (!Directory.Exists(ANDROID_IMAGES_DIR))
            {
                // CreateDirectory also creates any missing parent folders, so only the final path
                // has to be valid.
                Directory.CreateDirectory(ANDROID_IMAGES_DIR);
            }
            return ANDROID_IMAGES_DIR;
        }
    }
}
