using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using System;
using TPLib.UI.Tooltips.TooltipClassInterface;

namespace Kingdom.Application.Option
{
    /// <summary>
    /// Tooltip class showing a title and a given description associated to a tooltipped UI Element
    /// </summary>
    [Serializable]
    public class LanguageTooltip : ITooltipLanguageLabelTextClient
	{
		#region Properties
		/// <summary>
		/// Shown as given, with no localization lookup.
		/// </summary>
		public string TitleLanguage { get; protected set; } = null;
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public LanguageTooltip(string languageName)
		{
			TitleLanguage = languageName;
		}
		#endregion

		#region Tooltip Methods
		/// <summary>
		/// Always allows the tooltip, whatever the name is.
		/// </summary>
		public bool CanDisplayTooltip()
		{
			return true;
		}

        public string GetLanguageName()
        {
            return TitleLanguage;
        }

        public event Action OnRefreshTooltip = delegate { };
		#endregion
	}
}
