/*
 * Holds a female and a male variant of one body part and returns the one matching the requested
 * sex.
 */
using System;

using UnityEngine;

namespace Kingdom.Run.Villager.Identity {
    [Serializable]
    public class GenderedBodyPart {
        [SerializeField] private BodyPart  femaleBodyPart;
        [SerializeField] private BodyPart  maleBodyPart;

        public BodyPart GetBodyPart(bool isFemale) { return isFemale ? femaleBodyPart : maleBodyPart; }
    }
}
