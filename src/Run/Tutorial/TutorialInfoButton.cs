/*
 * Click hook for tutorial info buttons that does nothing here; subclasses override it.
 */
using FMODUnity;
using TPLib.Localization;
using UnityEngine;
using UnityEngine.Events;

namespace Kingdom.Run.Tutorial
{
    public class TutorialInfoButton : MonoBehaviour
    {
        public virtual void OnTutorialInfoButtonClick() {}
    }
}
