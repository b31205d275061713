// Replacement for the studio's TPLib library (TPLib.UI.Tooltips.ConstantTooltipClients): tooltip clients whose content is set in data.
using System;
using Sirenix.OdinInspector;
using TPLib.Localization;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace TPLib.UI.Tooltips.ConstantTooltipClients
{
    /// <summary>A client set in a displayer's data (see TPGenericTooltipDisplayer); Init runs when the displayer wakes.</summary>
    [Serializable]
    public abstract class ConstantTooltipClient : ITooltipClient, IClientUtilsRemoteEvent
    {
        public event Action OnRefreshTooltip;

        public virtual bool CanDisplayTooltip() => true;

        public virtual void Init()
        {
        }

        public void TriggerRefreshTooltip() => OnRefreshTooltip?.Invoke();
    }

    /// <summary>A constant client whose title is a localization key.</summary>
    [Serializable]
    public class ConstantTitleTooltipClient : ConstantTooltipClient, ITooltipTitleClient
    {
        [SerializeField] private string titleLocalizationKey;

        public string GetTitleTooltipText() => Localizer.Get(titleLocalizationKey);
    }

    /// <summary>A constant client kept as an asset.</summary>
    public abstract class TPScriptableConstantTooltipClient : SerializedScriptableObject, ITooltipClient
    {
        public virtual bool CanDisplayTooltip() => true;
    }
}
