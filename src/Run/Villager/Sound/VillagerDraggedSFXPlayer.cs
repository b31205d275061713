/*
 * Plays drag and drop UI sounds for the villager portrait being dragged. Start subscribes to the
 * shared dragged portrait's villager-changed event. A change to a villager plays the drag sound. A
 * change to null counts as a drop, judged against the portrait's target slot and the villager
 * remembered from the previous change. OnDestroy unsubscribes only while the UI linker singleton
 * and its portrait still exist.
 */
using FMODUnity;
using Kingdom.Application.Generic.Sound;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Villager.Sound
{
    public class VillagerDraggedSFXPlayer : MonoBehaviour
    {
        [SerializeField, Tooltip("When we start dragging the villager.")]
        private StudioEventEmitter dragEmitter = default;
        [SerializeField, Tooltip("When we drop the villager in a slot, and this slot can receive the villager.")]
        private StudioEventEmitter dropEmitter = default;
        [SerializeField, Tooltip("When we drop the villager in the void (outside a slot).")]
        private StudioEventEmitter cancelDropEmitter = default;
        [SerializeField, Tooltip("When we drop the villager in a slot, but this slot can not receive the villager.")]
        private StudioEventEmitter failedDropEmitter = default;

        /// <summary>
        /// Villager held at the last change. When a drop sets the portrait to null, this is the
        /// villager just released, and it is used to ask the target slot whether it accepts it.
        /// </summary>
        private Run.Villager.Villager previousVillager;

        private void OnDestroy()
        {
            if (TPSingleton<Kingdom.Application.Generic.UILinker>.Exist())
            {
                if (TPSingleton<Kingdom.Application.Generic.UILinker>.Instance.DraggedPortrait != null)
                {
                    TPSingleton<Kingdom.Application.Generic.UILinker>.Instance.DraggedPortrait.OnPortraitVillagerChanged -= PlayDragAndDropSFX;
                }
            }
        }

        /// <summary>
        /// Receives the newly dragged villager, or null once the portrait has been emptied by a
        /// drop.
        /// </summary>
        private void PlayDragAndDropSFX(Run.Villager.Villager villagerDragged)
        {
            if (villagerDragged != null)
            {
                if (dragEmitter != null)
                {
                    TPSingleton<SoundManager>.Instance.UISFXPlayer.PlayUISFX(dragEmitter);
                }
            }

            if (villagerDragged == null)
            {
                // The player just dropped the dragged villager, no other villager dragged anymore.

                // Player is trying to drop the villager into a slot:
                if (TPSingleton<Kingdom.Application.Generic.UILinker>.Instance.DraggedPortrait.TargetSlot != null)
                {
                    // Player can drop the villager in the slot.
                    if (dropEmitter != null
                        && previousVillager != null
                        && TPSingleton<Kingdom.Application.Generic.UILinker>.Instance.DraggedPortrait.TargetSlot.CanDrop(previousVillager))
                    {
                        TPSingleton<SoundManager>.Instance.UISFXPlayer.PlayUISFX(dropEmitter);
                    }
                    // Player can not drop the villager in the slot.
                    else if (failedDropEmitter != null)
                    {
                        // Also reached when dropEmitter is unassigned or no villager was
                        // remembered, not only when the slot's CanDrop refuses the villager.
                        TPSingleton<SoundManager>.Instance.UISFXPlayer.PlayUISFX(failedDropEmitter);
                    }
                }
                // Player is not trying to drop the villager into a slot:
                else if (cancelDropEmitter != null
                    && TPSingleton<Kingdom.Application.Generic.UILinker>.Instance.DraggedPortrait.TargetSlot == null)
                {
                    // A drop with no target slot is treated as a cancel.
                    TPSingleton<SoundManager>.Instance.UISFXPlayer.PlayUISFX(cancelDropEmitter);
                }
            }

            // Stored after the sounds so that the drop branch above still sees the villager from
            // the previous change rather than the null just received.
            previousVillager = villagerDragged;
        }

        private void Start()
        {
            // Requires UILinker and its DraggedPortrait to exist by Start; the handler then stays
            // subscribed until OnDestroy.
            TPSingleton<Kingdom.Application.Generic.UILinker>.Instance.DraggedPortrait.OnPortraitVillagerChanged += PlayDragAndDropSFX;
        }
    }
}
