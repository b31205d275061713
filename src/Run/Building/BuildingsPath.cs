/*
 * Editor asset listing an ordered run of building templates; BuildingsTimeline concatenates
 * several of these paths and resolves each entry by Id.
 */
using Sirenix.OdinInspector;
using Framework.Save;
using TPLib;
using Kingdom.Run.Town;
using Sirenix.Serialization;
using UnityEngine;

namespace Kingdom.Run.Building
{
    [CreateAssetMenu(fileName = "New Buildings Path", menuName = "Kingdom/Building/New BuildingsPath", order = 0)]
    public class BuildingsPath : SerializedScriptableObject
    {
        [SerializeField] private Building[] buildings;

        public Building[] Buildings => buildings;
    }
}
