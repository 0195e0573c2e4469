/*
 * Stores any object as a JSON string under an Easy Save 2 key and reads it back, so only the
 * fields JsonUtility serializes survive the round trip.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class SaveUtility
    {
        public Transform myTransform;

        public static void SaveData(object objectToStore, string key)
        {
            ES2.Save<string>(JsonUtility.ToJson(objectToStore), key);
        }

        public static T LoadData<T>(string key)
        {
            string objJson = ES2.Load<string>(key);
            return JsonUtility.FromJson<T>(objJson);
        }

    }
}
