/*
 * Base for UI components bound to one Resource. A display with a reference resource links itself
 * in Start by looking up the same Id in the town's resources owner; TrySwitchLinkedResource then
 * moves event subscriptions from the old resource to the new one and points the tooltip at it.
 * While a parent IFocusable is unfocused, refreshes are skipped and IsDirty is set, and the next
 * focus change replays them. A static, console-controlled switch can unregister and re-register
 * the events of every subscribed display at once.
 */
using System;
using Framework.Display;
using Kingdom.Application.Localisation;
using TPLib.Debugging.Console;
using Kingdom.Run.Town;
using TPLib;
using TPLib.UI.Tooltips;
using UnityEngine;
using UnityEngine.Serialization;

namespace Kingdom.Run.Resource.Display.ResourceDisplays
{
	public abstract class ResourceDisplay : DynamicLocalizedMonoBehaviour, ICanBeDirty
    {
        /// <summary>
        /// The empty default handler lets this static event be raised even when no display has
        /// subscribed.
        /// </summary>
        public static event Action OnDisableResourceDisplay = () => { };

        [SerializeField] Resource refResource;
        [FormerlySerializedAs("genericTooltipDisplayerNewGen")] [SerializeField] TPGenericTooltipDisplayer tpGenericTooltipDisplayer;

        /// <summary>
        /// Static and therefore shared by every display; while true, linking a resource does not
        /// subscribe to its events.
        /// </summary>
        public static bool ResourceDisplayDisabled { get; set; }

        /// <summary>
        /// A display with no focusable parent can always refresh.
        /// </summary>
        public virtual bool CanRefresh => FocusableContainer == null || FocusableContainer.IsFocused;

        /// <summary>
        /// Starts true, so the first focus change after linking triggers a refresh.
        /// </summary>
        public bool IsDirty { get; set; } = true;

        public virtual bool IsDisplayed => true;

        public Resource LinkedResource { get; protected set; }

        protected IFocusable FocusableContainer { get; set; }
        protected Resource RefResource => refResource;
        protected TPGenericTooltipDisplayer TpGenericTooltipDisplayer => tpGenericTooltipDisplayer;

        [DevConsoleCommand("OptiResourceDisplay", Options = DevConsoleCommandOptions.HideInConsole)]
        public static void DBG_OptiResourceDisplay(bool isDisabled = true)
        {
            // The event only fires on an actual change, so displays are not registered or
            // unregistered twice for the same state.
            if (isDisabled != ResourceDisplayDisabled)
            {
                ResourceDisplayDisabled = isDisabled;
                OnDisableResourceDisplay();
            }
        }

        public virtual void ChangeLinkedResource(ResourcesOwner newResourceOwner)
        {
            if (refResource == null)
            {
                UnityEngine.Debug.LogError($"The {nameof(ResourceDisplay)} should have a {nameof(refResource)} if you try to set it with a {nameof(ResourcesOwner)}.");
                return;
            }
            
            // A null owner gives a null resource, which unlinks the display.
            Resource result = newResourceOwner?.GetResourceById(refResource.Id);
            TrySwitchLinkedResource(result);
        }

        public virtual void ChangeLinkedResource(Resource newResource)
        {
            TrySwitchLinkedResource(newResource);
        }
        
        public bool CheckCanRefreshOrDirty()
        {
            if (CanRefresh == false)
            {
                // Marking the display dirty here is what lets CheckOnFocusedChanged replay the
                // missed refresh later.
                IsDirty = true;
                return false;
            }

            return true;
        }
        
        protected virtual void TriggerEventsOnRefresh()
        {
            if (CheckCanRefreshOrDirty() == false)
            {
                return;
            }

            // The dirty flag is cleared only once a refresh has been allowed.
            IsDirty = false;
            LogRefresh();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The event is static and outlives this component, so the handler has to be removed
            // here.
            OnDisableResourceDisplay -= CheckOnResourceDisplayDisabled;
            
            if (FocusableContainer != null)
            {
                FocusableContainer.OnFocusChanged -= CheckOnFocusedChanged;
            }
            
            // While displays are disabled, the events were already unregistered or never
            // registered, so they are not unregistered again.
            if (LinkedResource != null && !ResourceDisplayDisabled)
            {
                UnregisterEvents();
            }
        }

        /// <summary>
        /// Localization refreshes do nothing here; updates happen only through
        /// TriggerEventsOnRefresh.
        /// </summary>
        protected override void RefreshText()
        {
            // Trigger only manual refresh
        }

        protected virtual void Start()
        {
            // Displays without a reference resource neither link themselves nor follow the disable
            // switch; a parent has to link them.
            if (refResource != null)
            {
                OnDisableResourceDisplay += CheckOnResourceDisplayDisabled;
                ChangeLinkedResource(TownManager.Instance.ResourcesOwner);
            }
        }

        protected virtual bool TrySwitchLinkedResource(Resource newResource)
        {
            // Relinking the same resource returns early, which avoids subscribing the same
            // handlers twice.
            if (LinkedResource == newResource)
            {
                return false;
            }

            // The focusable parent is looked up lazily, on the first actual switch of resource.
            TryGetFocusableContainer();

            if (ResourceDisplayDisabled == false && LinkedResource != null)
            {
                UnregisterEvents();
            }

            LinkedResource = newResource;

            if (ResourceDisplayDisabled == false && newResource != null)
            {
                RegisterEvents(newResource);
            }

            // The tooltip follows the link even when it becomes null.
            tpGenericTooltipDisplayer?.SetTooltipClient(LinkedResource, true);
            
            return true;
        }
        
        protected virtual void RegisterEvents(Resource newResource)
        {
            LogRegister();
            // Registering refreshes at once, so a newly linked display shows current values.
            TriggerEventsOnRefresh();
        }

        protected abstract void UnregisterEvents();

        protected void LogRegister()
        {
        }
        
        protected void LogRefresh()
        {
        }
        
        protected void TryGetFocusableContainer()
        {
            if (FocusableContainer != null)
            {
                return;
            }

            FocusableContainer = GetComponentInParent<IFocusable>();
            if (FocusableContainer != null)
            {
                FocusableContainer.OnFocusChanged += CheckOnFocusedChanged;
            }
        }

        private void CheckOnResourceDisplayDisabled()
        {
            // Unfocused or unlinked displays are left unchanged by the switch.
            if ((FocusableContainer != null && FocusableContainer.IsFocused == false) || LinkedResource == null)
            {
                return;
            }

            if (ResourceDisplayDisabled)
            {
                UnregisterEvents();
            }
            else
            {
                RegisterEvents(LinkedResource);
            }
        }
        
        private void CheckOnFocusedChanged()
        {
            if (LinkedResource == null || ResourceDisplayDisabled)
            {
                return;
            }

            // Only a refreshable display with pending changes refreshes, so losing focus does
            // nothing.
            if (CanRefresh && IsDirty)
            {
                TriggerEventsOnRefresh();
            }
        }
    }
}
