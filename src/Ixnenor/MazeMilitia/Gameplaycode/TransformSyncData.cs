/*
 * Packs a position and a rotation into JSON with JsonUtility and back again. The static and
 * instance serializers give the same text.
 */
using UnityEngine;


namespace Ixnenor.MazeMilitia.Gameplaycode
{
    [System.Serializable]
    public class TransformSyncData
    {
        public Vector3 position;
        public Quaternion rotation;

        public static string SerializeTransformSyncData(TransformSyncData transformSyncData)
        {
            return JsonUtility.ToJson(transformSyncData);
        }

        public string SerializeTransformSyncData()
        {
            return JsonUtility.ToJson(this);
        }

        public static TransformSyncData DeserializeTransformSyncData(string transformSyncDataJsonString)
        {
            return JsonUtility.FromJson<TransformSyncData>(transformSyncDataJsonString);
        }




    }
}
