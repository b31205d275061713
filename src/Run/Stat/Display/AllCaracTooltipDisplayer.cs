/*
 * Shows a tooltip for a total-of-characteristics value by acting as its own tooltip client. On
 * Start it registers with the assigned generic tooltip displayer and subscribes to the referenced
 * StatDisplay's OnDisplayedValueChanged event. Each reported value is stored and OnRefreshTooltip
 * is raised. The tooltip system then pulls the fixed title, description and computation line,
 * along with the stored value, through the client interface methods.
 */
namespace Kingdom.Run.Stat.Display
{
    using System;
    using TPLib;
    using TPLib.UI.Tooltips;
    using TooltipClassInterface = TPLib.UI.Tooltips.TooltipClassInterface;
    using UnityEngine;
    using Kingdom.Application.Localisation;
    using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
    using TooltipClientInterfaces = Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;

    public class AllCaracTooltipDisplayer : MonoBehaviour, TooltipClassInterface.ITooltipTitleClient, TooltipClassInterface.ITooltipClient, TooltipClientInterfaces.ITooltipValueClient, TooltipClientInterfaces.ITooltipDescriptionClient, TooltipClientInterfaces.ITooltipComputationClient
    {
        [SerializeField]
        private TPGenericTooltipDisplayer tooltipDisplayer;
        [SerializeField]
        private StatDisplay refStat;

        /// <summary>
        /// Last value received from refStat; it stays 0 until the first OnDisplayedValueChanged
        /// notification.
        /// </summary>
        private float currentValue;

        public bool CanDisplayTooltip()
        {
            return true;
        }

        public string GetTotalValueTooltipText()
        {
            // The custom format forces no digits and keeps at most two decimals, so 7.5 becomes
            // "7.5" and 12.346 becomes "12.35".
            return currentValue.ToString( "##.##" );
        }

        public TooltipClientInterfaces.ImportanceString[] GetComputationDetailsTooltipTexts()
        {
            return new TooltipClientInterfaces.ImportanceString[] { new TooltipClientInterfaces.ImportanceString( "Total des Caracs : ", 0 ) };
        }

        public TooltipClientInterfaces.StringCanDisplayTrait GetDescriptionTooltipText()
        {
            return "Indication globale de la capacité du personnage à <b>produire</b> plus ou moins <b>rapidement</b>." +
                "La somme de toutes les caractéristiques diminue le temps de production des métiers suivants : <b>{0}</b>";
        }

        public string GetTitleTooltipText()
        {
            return "Moyenne des Caractéristiques";
        }

        // Start is called before the first frame update
        void Start()
        {
            tooltipDisplayer?.SetTooltipClient( this, true );
            refStat.OnDisplayedValueChanged += RefreshStoredValue;
        }

        private void RefreshStoredValue( float newValue )
        {
            currentValue = newValue;
            // The value is stored before the event fires, so listeners that read
            // GetTotalValueTooltipText get the new value.
            OnRefreshTooltip?.Invoke();
        }

        public event Action OnRefreshTooltip = () => { };
    }
}
