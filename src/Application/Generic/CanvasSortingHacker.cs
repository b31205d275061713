/*
 * Toggles each listed Canvas off and on again every time this component is enabled.
 */
using UnityEngine;

namespace Kingdom.Application.Generic
{
    public class CanvasSortingHacker : MonoBehaviour
    {
        #region Fields.

        [SerializeField]
        private Canvas[] canvas;

        #endregion



        #region Methods.

        private void OnEnable()
        {
            for (int i = 0; i < canvas.Length; i++)
            {
                // Disabling and then re-enabling leaves each canvas enabled afterwards, whatever
                // its state was before.
                canvas[i].enabled = false;
                canvas[i].enabled = true;
            }
        }

        #endregion
    }
}
