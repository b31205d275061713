/*
 * One visibility option: when its element selects it, it activates or deactivates each target's
 * game object according to the stored state.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Application.Generic.ExtendedToggle.ConditionalsBehaviour
{
    [Serializable]
    public class ExtendedToggleConditionalDisplay : ExtendedToggleConditionalObject<MonoBehaviour>
    {
        [SerializeField] private bool state;
        public override void ApplyBehaviour(MonoBehaviour target)
        {
             target.gameObject.SetActive(state);
        }
    }
}
