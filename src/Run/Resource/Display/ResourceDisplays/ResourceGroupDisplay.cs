/*
 * Links a resource group and forwards the same linking to child resource displays. When the
 * group's produced state changes, it swaps the background material and, on becoming produced,
 * plays a scale punch on a target transform.
 */
using DG.Tweening;
using TPLib;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Resource.Display.ResourceDisplays
{
	public class ResourceGroupDisplay : ResourceDisplay, Interfaces.IResourceProducedListener
    {
        /// <summary>
        /// When false, produced changes leave the background and punch untouched.
        /// </summary>
        [SerializeField] bool adaptOnProducedChanged;
        [SerializeField, Range(0, 3)] private float unlockTweenPunchScalePower = 0.3f;
        [SerializeField, Range(0, 3)] private float unlockTweenPunchScaleDuration = .5f;
        [SerializeField] private Material notProducedMaterial;
        [SerializeField] private Material producedMaterial;
        [SerializeField] private Transform punchedTarget;
        [SerializeField] private Image resourceBG;
        [SerializeField] private ResourceDisplay[] resourceDisplays;
        
        /// <summary>
        /// Kept so that a running punch can be stopped before a new one starts.
        /// </summary>
        private DG.Tweening.Tween onProducedTween;

        public Resource GetRefResource()
        {
            return RefResource;
        }

        public override void ChangeLinkedResource(ResourcesOwner newResourceOwner)
        {
            // The group links itself only if it has a reference resource, which avoids the base
            // error log; the children are linked either way.
            if (RefResource != null)
            {
                base.ChangeLinkedResource(newResourceOwner);
            }
            
            for (int i = 0; i < resourceDisplays.Length; i++)
            {
                resourceDisplays[i].ChangeLinkedResource(newResourceOwner);
            }
        }

        public override void ChangeLinkedResource(Resource newResource)
        {
            // Every child receives the same resource as the group.
            base.ChangeLinkedResource(newResource);
            
            for (int i = 0; i < resourceDisplays.Length; i++)
            {
                resourceDisplays[i].ChangeLinkedResource(newResource);
            }
        }
        
        public virtual void RefreshOnProducedChanged(bool produced)
        {
            if(!adaptOnProducedChanged)
                return;
            
            if (CheckCanRefreshOrDirty() == false)
            {
                return;
            }

            resourceBG.material = produced ? producedMaterial : notProducedMaterial;

            if (produced)
            {
                // Killing the previous punch stops overlapping tweens from stacking their scale
                // changes.
                onProducedTween?.Kill();
                // With a power of 0.3 the punch vector is (0.3, 0.3, 0.3), played over 0.5 seconds
                // with vibrato 1 and elasticity 0.1 at the defaults.
                onProducedTween = punchedTarget.DOPunchScale(Vector3.one * unlockTweenPunchScalePower, unlockTweenPunchScaleDuration, 1, 0.1f);
            }
            
            LogRefresh();
        }
        
        protected override void RegisterEvents(Resource newResource)
        {
            base.RegisterEvents(newResource);
            newResource.OnProducedChanged += RefreshOnProducedChanged;
        }

        protected override void TriggerEventsOnRefresh()
        {
            base.TriggerEventsOnRefresh();
            if (CanRefresh == false)
            {
                return;
            }

            // A refresh replays the current produced state through the same handler.
            RefreshOnProducedChanged(LinkedResource.IsProduced);
        }

        protected override void UnregisterEvents()
        {
            if (LinkedResource == null)
            {
                return;
            }

            LinkedResource.OnProducedChanged -= RefreshOnProducedChanged;
        }
    }
}
