/*
 * Serializable record of a Use flag with Min and Max floats.
 */
using System;
using UnityEngine;

namespace Galnenix
{
    [Serializable]
    public class RandomFloat
    {
        public bool Use = false;
        public float Min = 0.0f;
        public float Max = 0.0f;
    }
}
