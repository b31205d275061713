/*
 * Drives the attic button in the town UI. On Start it looks up the town's live ResourceGroup that
 * has the same Id as the serialized group, subscribes to its change event and registers itself as
 * its own tooltip client. On each resource change the button switches between two skins, depending
 * on whether HasResourceFullStock reports true. The tooltip title and description come straight
 * from localization. The emphasis line and icon appear only while a resource is at full stock, and
 * the line lists every full-stocked resource.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using UnityEngine;
using UnityEngine.UI;
using ITooltipDescriptionClient = Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces.ITooltipDescriptionClient;
using ITooltipTitleClient = TPLib.UI.Tooltips.TooltipClassInterface.ITooltipTitleClient;

namespace Kingdom.Run.Attic
{
    public class AtticButton : MonoBehaviour, ITooltipTitleClient, ITooltipDescriptionClient, ITooltipEmphasisClient
    {
        /// <summary>
        /// One of the two looks the button can take, filled in the inspector and only read through
        /// the properties below.
        /// </summary>
        [Serializable]
        public class AtticButtonSkin
        {
            [SerializeField] Sprite normalSprite;
            [SerializeField] Sprite highlightSprite;
            [SerializeField] Sprite pressedSprite;
            [SerializeField] Sprite iconSprite;
            [SerializeField] Sprite bgSprite;

            public Sprite HighlightSprite => highlightSprite;
            public Sprite PressedSprite => pressedSprite;
            public Sprite IconSprite => iconSprite;
            public Sprite NormalSprite => normalSprite;
            public Sprite BgSprite => bgSprite;
        }

        /// <summary>
        /// The serialized group is used only for its Id; the group actually tracked is the live one
        /// looked up at Start into LinkedResourceGroup.
        /// </summary>
        [SerializeField] ResourceGroup resourceGroup;
        [SerializeField] Image icon, background;
        [SerializeField] Button button;
        [SerializeField] AtticButtonSkin noStockFullSkin;
        [SerializeField] AtticButtonSkin stockFullSkin;
        [SerializeField] TPGenericTooltipDisplayer tooltipDisplayer;

        public ResourceGroup LinkedResourceGroup { get; set; }
        public event Action OnRefreshTooltip = () => { };

        void Start()
        {
            // Precondition: TownManager must hold a ResourceGroup with this Id, since the as cast
            // gives null for anything else and the next line subscribes on the result.
            LinkedResourceGroup = TownManager.Instance.ResourcesOwner.GetResourceById(resourceGroup.Id) as ResourceGroup;
            // The skin only changes on these events; nothing calls RefreshButtonState at Start, so
            // the inspector sprites stay in place until the first resource change.
            LinkedResourceGroup.OnResourceChanged += RefreshButtonState;
            tooltipDisplayer.SetTooltipClient(this);
        }

        void RefreshButtonState()
        {
            AtticButtonSkin skin = LinkedResourceGroup.HasResourceFullStock() ? stockFullSkin : noStockFullSkin;
            // SpriteState is a struct, so it is copied, edited and assigned back at the end;
            // editing button.spriteState in place would not reach the button.
            SpriteState temporarySpriteState = button.spriteState;

            icon.sprite = skin.IconSprite;
            background.sprite = skin.BgSprite;

            temporarySpriteState.highlightedSprite = skin.HighlightSprite;
            temporarySpriteState.pressedSprite = skin.PressedSprite;

            button.image.sprite = skin.NormalSprite;
            button.spriteState = temporarySpriteState;
        }

        public bool CanDisplayTooltip() => true;

        public string GetTitleTooltipText() => Localizer.Get("Attic_Title");
        public StringCanDisplayTrait GetDescriptionTooltipText() => Localizer.Get("Attic_Description");

        /// <summary>
        /// Builds one entry per full-stocked resource: a sprite tag named after its Id, a space,
        /// then its bold localized name, then a comma if it is not the last entry, then a space.
        /// With three resources, commas follow only the first two. The joined text fills the
        /// Attic_Emphase format.
        /// </summary>
        public string GetEmphasisTooltipText()
        {
            // No emphasis text while no resource is at full stock.
            if (!LinkedResourceGroup.HasResourceFullStock()) return null;

            List<Resource.Resource> fullStockedResources = LinkedResourceGroup.GetFullStockedResources();
            StringBuilder res = new StringBuilder();
            for (int i = 0; i < fullStockedResources.Count; i++)
            {
                res.AppendFormat("<sprite name=\"{0}\">", fullStockedResources[i].Id);
                res.AppendSpace();
                res.AppendFormat("<b>{0}</b>", Localizer.Get(fullStockedResources[i].NameLocaKey));
                if (i != fullStockedResources.Count - 1)
                {
                    res.Append(",");
                }
                res.AppendSpace();
            }

            return Localizer.Format("Attic_Emphase", res.ToString());
        }

        public ScaledSprite GetEmphasisTooltipIcon()
        {
            // Same gate as the emphasis text, so the icon and the text appear and disappear
            // together.
            if (!LinkedResourceGroup.HasResourceFullStock()) return null;
            return new ScaledSprite(null, 0.75f);
        }
    }
}
