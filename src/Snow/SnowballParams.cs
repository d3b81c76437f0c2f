/*
 * Holds the launch settings for a snowball: units per second, travel distance, direction
 * (normalized when used) and snow deposited.
 */
using System;
using UnityEngine;

namespace Snow
{
    [Serializable]
    public struct SnowballParams
    {
        public float speed;
        public float range;
        public Vector2 direction;
        public float snowAmount;
    }
}
