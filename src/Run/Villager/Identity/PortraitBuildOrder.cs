/*
 * Asset listing the ordered color palette ids and body part ids of a portrait; PortraitIdentity's
 * dev-console converters offer these arrays as the valid argument values.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Run.Villager.Identity
{
    [CreateAssetMenu(fileName = "PortraitBuildOrder 01", menuName = "Kingdom/Villager/Identity/New PortraitBuildOrder")]
    public class PortraitBuildOrder : SerializedScriptableObject
    {
        #region Members
        [SerializeField] string[] colorPalettesOrder = null;
        [SerializeField] string[] bodyPartsOrder = null;
        #endregion

        #region Properties
        public string[] BodyPartsOrder { get { return this.bodyPartsOrder; } }
        public string[] ColorPalettesOrder { get { return this.colorPalettesOrder; } }
        #endregion
    }
}
