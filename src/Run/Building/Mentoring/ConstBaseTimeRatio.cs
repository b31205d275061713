/*
 * Serializable min and max pairs for a base time and a constant ratio, used in mentoring.
 */
using System;

namespace Kingdom.Run.Building.Mentoring
{
    [Serializable]
    public struct ConstBaseTimeRatio
    {
        public float MinBaseTime;
        public float MaxBaseTime;

        public float MinConstRatio;
        public float MaxConstRatio;
    }
}
