/*
 * Holds a track's id, name and image id, and can copy them into a level record's id, name and
 * image fields, leaving that record's other fields unchanged.
 */
using UnityEngine;

public class BaseTrack 
{
    public class TrackData
    {
        public string trackId;
        public string trackName;
        public string trackImageId;

        public TrackData()
        {

        }

        public TrackData(string trackId, string trackName, string trackImageId)
        {
            this.trackId = trackId;
            this.trackName = trackName;
            this.trackImageId = trackImageId;
        }

        public virtual void Clone(BaseLevel.LevelData objToClone)
        {
            objToClone.levelId = trackId;
            objToClone.levelName = trackName;
            objToClone.levelImageId = trackImageId;
        }
    }
}
