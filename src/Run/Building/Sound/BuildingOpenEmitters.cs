/*
 * Inspector-serialized asset that maps building Ids to the FMOD emitters BuildingPopupSFXPlayer
 * plays when that building's popup opens.
 */
using FMODUnity;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

namespace Kingdom.Run.Building.Sound
{
    [CreateAssetMenu(fileName = "Building Open Emitters", menuName = "Kingdom/Building/Open Emitters", order = 0)]
    public class BuildingOpenEmitters : SerializedScriptableObject
    {
        [SerializeField]
        Dictionary<string, StudioEventEmitter> emitters = default;
        public Dictionary<string, StudioEventEmitter> Emitters { get => emitters; }
    }
}
