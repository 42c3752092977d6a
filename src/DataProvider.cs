/*
 * Static source of game data: it records item-material pairs in PlayerPrefs and builds the fixed
 * level and track lists, returning new objects on each call.
 */
using System.Collections;
using UnityEngine;

public class DataProvider
{
    public static void SaveDataToPrefs(string itemId, string itemMaterialId)
    {
        // The key joins both ids with an underscore, so item 5 and material 2 give 5_2, and the
        // value is always the string True.
        PlayerPrefs.SetString(itemId + "_" + itemMaterialId, "True");
    }

    

    public static ArrayList GetLevelData()
    {
        // Arguments are id, laps, track id, name, image id, info text and locked flag, so level 3
        // runs 4 laps on track 3. Only level 1 starts unlocked, and track ids run from 1 to 4.
        return new ArrayList
        {
            new BaseLevel.LevelData("1",2,1, "Desert", "Level1", "Hey! Win the race and \n imrove your ranking.", false),
            new BaseLevel.LevelData("2",2,2, "Snow", "Level2", "Hey! Improve your driving skills.", true),
            new BaseLevel.LevelData("3",4,3, "Rain", "Level3", "You are the big challenger.", true),
            new BaseLevel.LevelData("4",3,4, "Dubai", "Level4", "Beware of dangerous road turns \n as it can smash you pretty bad.", true),
            new BaseLevel.LevelData("5",4,1, "Modern", "Level5", "Increase your rank \n and beat everyone in this crazy racing game..", true),
            new BaseLevel.LevelData("6",4,2, "Paris", "Level6", "You can learn to drive \n different kind of vehicles: cars, trucks and buses.", true),
            new BaseLevel.LevelData("7",2,3, "Shicago", "Level7", "Try to be one of the fastest drivers \n in the global leaderboards.", true),
            new BaseLevel.LevelData("8",3,4, "Las Vegas", "Level8", "Be a furious racer on a whole city for you.", true),
            new BaseLevel.LevelData("9",4,1, "Tronto", "Level9", "Travel as far and fast as possible \n through endless scenic winter environments.", true),
            new BaseLevel.LevelData("10",4,2, "Karachi", "Level10", "Crash the barriers and fly above bottomless chasms\n with Monster Trucks.", true),
            new BaseLevel.LevelData("11",4,4, "Karachi", "Level11", "Crash the barriers and fly above bottomless chasms\n with Monster Trucks.", true)
        };
    }

    public static ArrayList GetTrackData()
    {
        // Track ids are strings here, while LevelData stores its trackId as an int.
        return new ArrayList
        {
            new BaseTrack.TrackData("1", "Long", "Level1.png"),
            new BaseTrack.TrackData("2", "Country Side", "Level1.png"),
            new BaseTrack.TrackData("3", "Route", "Level1.png"),
            new BaseTrack.TrackData("4", "Destination", "Level4.png")
        };
    }
}
