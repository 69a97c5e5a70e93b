/*
 * Serializable post record whose ToString renders its four public fields as pretty-printed JSON
 * via JsonUtility.
 */
using Newtonsoft.Json;
using System;

namespace Models
{
    [Serializable]
    public class Post
    {
        public int id;
        public int userId;
        public String title;
        public string body;

        public override string ToString()
        {
            return UnityEngine.JsonUtility.ToJson(this, true);
        }
    }
}  
