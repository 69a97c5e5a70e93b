/*
 * Serializable photo record; ToString renders its public fields as indented JSON through Unity's
 * JsonUtility.
 */
using Newtonsoft.Json;
using System;

namespace Models
{
    [Serializable]
    public class Photo
    {
        public int albumId;
        public int id;
        public String title;
        public string url;
        public string thumbnailUrl;

        public override string ToString()
        {
            return UnityEngine.JsonUtility.ToJson(this, true);
        }
    }

}
