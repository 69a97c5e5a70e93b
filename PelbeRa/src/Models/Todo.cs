/*
 * Serializable to-do record with a completed flag; ToString returns its fields as pretty-printed
 * Unity JSON.
 */
using Newtonsoft.Json;
using System;

namespace Models
{
    [Serializable]
    public class Todo
    {
        public int id;
        public int userId;
        public String title;
        public Boolean completed;

        public override string ToString()
        {
            return UnityEngine.JsonUtility.ToJson(this, true);
        }
    }

}
