/*
 * Holds the scene references and settings of one maze: name, transform, gate, spawn point parent,
 * ambient light colour and reflection probe.
 */
namespace Ixnenor.MazeMilitia.Gameplaycode
{
    using UnityEngine;
    
    public class Maze : MonoBehaviour
    {
        public string mazeName;
        public Transform myTransform;

        public Transform gate;

        public Transform spawnPointsParent;

        public Color ambientLightColor;
        public ReflectionProbe reflectionProbe;

        void Awake()
        {
            
        }
        
    }
}
