/*
 * Serializable record pairing an origin transform with an image and a damage time; equality
 * compares only the origins' hash codes, so two null origins count as equal.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    [Serializable]
    public struct Attacker : IEquatable<Attacker>
    {
        public bool Equals(Attacker other)
        {
            return other.origin?.GetHashCode() == origin?.GetHashCode();
        }
        public Transform origin;
        public Image image;

        public float damageTime;
    }
}
