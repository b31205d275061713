/*
 * Base for UI components that show one Stat, which it resolves either directly or by looking up
 * refStat's id in a StatsOwner. It keeps a single OnCurrentValueChanged subscription on the linked
 * stat and passes that stat to the optional StatTooltipDisplayer and generic tooltip displayer.
 * Subclasses implement RefreshValue, which receives values pushed by the stat's event, while
 * Refresh pulls the final value on demand.
 */
namespace Kingdom.Run.Stat.Display
{
    using System;
    using Kingdom.Application.Localisation;
    using TPLib.Localization;
    using TPLib.UI.Tooltips;
    using UnityEngine;
    using UnityEngine.Serialization;

    public abstract class StatDisplay : DynamicLocalizedMonoBehaviour
    {
        [SerializeField]
        private Stat refStat;//only needed when assigning a new Villager

        [SerializeField]
        private StatTooltipDisplayer linkedDisplayer;

        [FormerlySerializedAs( "genericTooltipDisplayerNewGen" ),SerializeField]
        private TPGenericTooltipDisplayer tpGenericTooltipDisplayer;
        
        public Stat RefStat
        {
            get => refStat;
            set => refStat = value;
        }

        public Stat LinkedStat { get; private set; }

        public event Action<float> OnDisplayedValueChanged = ( a ) => { };

        public virtual void ChangeLinkedStat( StatsOwner newStatOwner )
        {
            if ( refStat == null )
            {
                Debug.LogError( "The StatDisplay should have a refStat if you try to set it with a StatsOwner." );
                return;
            }
            // A null owner, or an owner without this id, yields null, which unlinks the display.
            Stat newStat = newStatOwner?.GetStatById( refStat.Id );
            this.TrySwitchLinkedStat( newStat );
        }

        public virtual void ChangeLinkedStat( Stat newStat )
        {
            this.TrySwitchLinkedStat( newStat );
        }

        public virtual void Refresh()
        {
            if ( LinkedStat == null ) return;
            // Switching stats does not call RefreshValue itself; this is the path that shows a
            // newly linked stat's value before it next changes.
            this.RefreshValue( this.LinkedStat.GetFinalValue() );
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removing the handler stops the stat from calling back into a destroyed component.
            if ( LinkedStat != null)
            {
                LinkedStat.OnCurrentValueChanged -= RefreshValue;
            }
        }

        protected override void RefreshText() {}

        protected abstract void RefreshValue( float newValue );
        protected virtual bool TrySwitchLinkedStat(Stat newStat)
        {
            // Returning false for the same stat, including null to null, avoids a double
            // subscription; subclasses use the result to skip their own setup.
            if ( LinkedStat == newStat ) return false;
            if ( LinkedStat != null )
            {
                LinkedStat.OnCurrentValueChanged -= RefreshValue;
            }
            if( newStat != null )
            {
                newStat.OnCurrentValueChanged += RefreshValue;
            }
            LinkedStat = newStat;
            linkedDisplayer?.ChangeStat( newStat );
            tpGenericTooltipDisplayer?.SetTooltipClient( newStat, true );
            return true;
        }

        public static class Constants
        {
            public const string HealthIcon = "Health";
            public const string MoraleBadIcon = "MoraleBad";
            public const string MoraleGoodIcon = "MoraleGood";
            public const string HiddenString = "?";
        }
    }
}
