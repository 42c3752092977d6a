/*
 * Describes one level: its display name, image and info text, locked state, number of laps and the
 * track id it runs on. Clone copies every field from this object into the one passed in.
 */
using UnityEngine;

public class BaseLevel 
{
    public class LevelData
    {
        public string levelId;
        public string levelName;
        public string levelImageId;
        public bool isLocked;
        public string levelInfo;
        public int trackId;
        public int laps;
        public LevelData()
        {

        }

        /// <summary>
        /// The argument order differs from the field order: laps and track id come second and
        /// third.
        /// </summary>
        public LevelData(string levelId, int laps, int trackId, string levelName, string levelImageId, string levelInfo, bool isLocked)
        {
            this.levelId = levelId;
            this.levelName = levelName;
            this.levelImageId = levelImageId;
            this.isLocked = isLocked;
            this.levelInfo = levelInfo;
            this.trackId = trackId;
            this.laps = laps;
        }

        public virtual void Clone(LevelData objToClone)
        {
            objToClone.levelId = levelId;
            objToClone.levelName = levelName;
            objToClone.levelImageId = levelImageId;
            objToClone.isLocked = isLocked;
            objToClone.levelInfo = levelInfo;
            objToClone.trackId = trackId;
            objToClone.laps = laps;
        }
    }
}
