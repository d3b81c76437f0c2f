using UnityEngine;
using Utils;

namespace Snow
{
    public interface ISnowballHittable
    {
        public bool SnowballHit(Snowball snowball);
    }


    [System.Serializable]
    public struct SnowballParams
    {
        public float snowAmount;
        public float speed;
        public Vector2 direction;
        public float range;
    }
}
