/*
 * Asset for one difficulty: an id, an icon and an optional font colour. The display name is
 * localized from a key built by appending the id, and can be wrapped in a rich-text colour tag. As
 * a single-word tooltip client, it supplies the plain localized name.
 */
using Kingdom.Application.Generic.ScriptableData;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Sirenix.OdinInspector;
using System;
using TPLib;
using UnityEngine;
using Localization = TPLib.Localization;

namespace Kingdom.Application.RunSettings
{
    [CreateAssetMenu(fileName = "Run Difficulty Settings", menuName = "Kingdom/Application/Run Settings/Run Difficulty Settings", order = 0)]
    public class RunDifficultySettings : SerializedScriptableObject, IIdentifiableScriptableObject, ITooltipSingleWordClient
    {
        #region Events

        /// <summary>
        /// Starts as an empty delegate, so invoking it needs no null check. Nothing in this class
        /// raises it.
        /// </summary>
        public event Action OnRefreshTooltip = delegate () { };

        #endregion

        #region Fields

        [SerializeField][Tooltip("The id is used as a suffix to find the localized text key of the difficulty")] private string id;
        [SerializeField] private Sprite iconSprite;
        [SerializeField] private bool hasFontColor;
        [SerializeField] private Color fontColor;

        #endregion

        #region Properties

        public Color FontColor { get { return fontColor; } }
        /// <summary>
        /// ColorUtility.ToHtmlStringRGBA returns eight hex digits without a leading '#', which is
        /// why NameWithColorLocalized adds one. The value is empty when no colour is set.
        /// </summary>
        public string FontHexColor { get { return HasFontColor ? ColorUtility.ToHtmlStringRGBA(fontColor) : string.Empty; } }
        public bool HasFontColor { get { return hasFontColor; } }
        public Sprite IconSprite { get { return iconSprite; } }
        public string Id { get { return id; } }
        public string IdentifierId { get { return Id; } }
        public bool IdentifierIdVisible { get { return true; } }
        /// <summary>
        /// For example, an id of "Hard" gives the key "MainMenu_RunSettings_Difficulty_Hard".
        /// </summary>
        public string NameLocaKey { get { return "MainMenu_RunSettings_Difficulty_" + Id; } }
        public string NameWithColorLocalized { get { return HasFontColor ? $"<color=#{FontHexColor}>{Localization.Localizer.Get(NameLocaKey)}</color>" : Localization.Localizer.Get(NameLocaKey); } }

        #endregion

        #region Methods

        #region Tooltip Methods

        public bool CanDisplayTooltip() { return true; }

        public string GetWord()
        {
            return Localization.Localizer.Get(NameLocaKey);
        }

        #endregion

        #endregion
    }
}
