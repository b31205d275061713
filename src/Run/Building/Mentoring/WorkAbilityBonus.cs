/*
 * Serializable ability range, from MinAbility to MaxAbility, with the bonus tied to it.
 */
using System;

namespace Kingdom.Run.Building.Mentoring
{
    [Serializable]
    public struct WorkAbilityBonus
    {
        public float MinAbility;
        public float MaxAbility;
        public float AbilityBonus;
    }
}
