/*
 * Serializable user record holding an id, names and contact fields; ToString dumps its public
 * fields as indented JSON through Unity's JsonUtility.
 */
using Newtonsoft.Json;
using System;

namespace Models
{
    [Serializable]
    public class User
    {

        public int id;
        public string name;
        public string username;
        public String email;
        public String phone;
        public String website;

        public override string ToString()
        {
            return UnityEngine.JsonUtility.ToJson(this, true);
        }
    }
}
