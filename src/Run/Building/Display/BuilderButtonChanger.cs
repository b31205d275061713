/*
 * Swaps a button's normal, hover and pressed sprites to builder variants while the town builder
 * has at least one assigned ticket, and restores the button's own sprites when it has none. Start
 * records the original sprites and subscribes to the builder's OnAssignedTicketsChanged event.
 * ChangeSprites then applies a change only when the has-tickets state differs from the state it
 * last applied. OnDestroy unsubscribes when the town manager still exists.
 */
using TPLib;
using Kingdom.Run.Town;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Building.Display
{
    [RequireComponent(typeof(Button))]
    public class BuilderButtonChanger : MonoBehaviour
    {

        [SerializeField]
        Sprite builderNormalSprite;

        [SerializeField]
        Sprite builderHoverSprite;

        [SerializeField]
        Sprite builderClicSprite;

        Button button;
        Image buttonTargetGraphic;

        /// <summary>
        /// Starts false, which matches the original sprites recorded in Start. Start does not call
        /// ChangeSprites, so the builder sprites appear only once the event fires.
        /// </summary>
        bool previousHasSomeAssignedTickets;

        Sprite initNormalSprite;
        Sprite initHoverSprite;
        Sprite initClicSprite;


        void ChangeSprites()
        {
            bool hasSomeAssignedTickets = TPSingleton<TownManager>.Instance.BuildingOwner.Builder.AssignedTickets > 0;

            if (hasSomeAssignedTickets != previousHasSomeAssignedTickets)
            {
                // SpriteState is a struct, so the code edits a copy and assigns it back to the
                // button below; editing the copy alone would not change the button.
                SpriteState buttonSpriteState = button.spriteState;
                buttonTargetGraphic.sprite = hasSomeAssignedTickets ? builderNormalSprite : initNormalSprite;

                buttonSpriteState.highlightedSprite = hasSomeAssignedTickets ? builderHoverSprite : initHoverSprite;
                buttonSpriteState.pressedSprite = hasSomeAssignedTickets ? builderClicSprite : initClicSprite;

                button.spriteState = buttonSpriteState;

                previousHasSomeAssignedTickets = hasSomeAssignedTickets;
            }
        }

        void OnDestroy()
        {
            // The check avoids reaching for the singleton once it no longer exists, such as while
            // the scene is being torn down.
            if (TPSingleton<TownManager>.Exist())
            {
                TPSingleton<TownManager>.Instance.BuildingOwner.Builder.OnAssignedTicketsChanged -= ChangeSprites;
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            button = GetComponent<Button>();
            // The cast expects the button's target graphic to be an Image.
            buttonTargetGraphic = (Image)button.targetGraphic;

            // These are read before subscribing so the restore values are the button's authored
            // sprites, not builder sprites.
            initNormalSprite = buttonTargetGraphic.sprite;
            initHoverSprite = button.spriteState.highlightedSprite;
            initClicSprite = button.spriteState.pressedSprite;

            TPSingleton<TownManager>.Instance.BuildingOwner.Builder.OnAssignedTicketsChanged += ChangeSprites;
        }
    }
}
