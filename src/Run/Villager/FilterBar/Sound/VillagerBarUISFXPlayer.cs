/*
 * Plays the villager filter bar's open or close sound, but only when the linked selectable is
 * interactable. It picks the open emitter if the bar is folded or hidden and the close emitter if
 * it is unfolded, then plays it through the sound manager's UI player. Any other fold state throws
 * InvalidOperationException.
 */
using FMODUnity;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Sound;
using System;
using TPLib;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Villager.FilterBar.Sound
{
    [RequireComponent(typeof(Selectable))]
    public class VillagerBarUISFXPlayer : SelectableUISFXPlayer
    {
        [SerializeField] private StudioEventEmitter openEmitter;
        [SerializeField] private StudioEventEmitter closeEmitter;

        public void PlayOpenCloseSFX()
        {
            if (LinkedSelectable.IsInteractable())
            {
                StudioEventEmitter emitterToPlay = TPSingleton<UILinker>.Instance.VillagerFilterBar.CurrentFoldState switch
                {
                    FoldableObject.FoldState.Fold => openEmitter,
                    FoldableObject.FoldState.Hidden => openEmitter,
                    FoldableObject.FoldState.Unfold => closeEmitter,
                    _ => throw new InvalidOperationException(),
                };

                TPSingleton<SoundManager>.Instance.UISFXPlayer.PlayUISFX(emitterToPlay, null);
            }
        }
    }
}
