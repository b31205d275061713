/*
 * Serializable pairing of a number of students with a chance given in percent.
 */
using System;

namespace Kingdom.Run.Building.Mentoring
{
    [Serializable]
    public struct StudentsChances
    {
        public int   StudentsNb;
        public float ChancesPercent;
    }
}
