/*
 * Top-level gallery view that ties together the page holder, the full-size artwork displayer and
 * the completion and money labels. Awake shows or hides the view from SceneLoader's current state,
 * follows later OnMetaUnlockLoaded changes, opens page 0 and switches input to the Gallery map.
 * OnDestroy drops the subscription.
 */
using Kingdom.Application.Generic;
using Kingdom.Application.Input;
using TMPro;
using TPLib;
using UnityEngine;

namespace Kingdom.Application.MetaUnlock
{
    public class MetaUnlockView : View<MetaUnlockView>
    {
        [SerializeField] private MetaUnlockArtworkDisplayer artworkDisplayer;
        [SerializeField] private MetaUnlockPageHolder pageHolder;
        [SerializeField] private GameObject goUI;
        [SerializeField] private TextMeshProUGUI labelCompletion;
        [SerializeField] private TextMeshProUGUI labelMetaMoney;

        public MetaUnlockPageHolder PageHolder => pageHolder;

        public void RefreshUI()
        {
            // Completion is the unlocked ratio from MetaUnlock followed by a percent sign.
            labelCompletion.text = MetaUnlock.Instance.GetUnlockedMetaRatio().ToString() + "%";
            labelMetaMoney.text = "" + MetaUnlock.Instance.MetaMoney.ToString();
        }

        public void RefreshPage()
        {
            pageHolder.RefreshPage();
        }

        public void DisplayArtwork(Sprite sprite, string text, string id)
        {
            artworkDisplayer.DisplayArtwork(sprite, text, id);
            // The surrounding UI is hidden while an artwork is shown at full size; QuitArtwork
            // brings it back.
            goUI.SetActive(false);
        }

        public void QuitArtwork()
        {
            goUI.SetActive(true);
        }

        public void Quit()
        {
            SceneLoader.Instance.GoBackToMainMenu();
        }

        protected override void Awake()
        {
            base.Awake();
            // The current state is applied once here, because the subscription below only sees
            // later changes.
            Display(SceneLoader.Instance.IsMetaUnlockViewActive());
            SceneLoader.Instance.OnMetaUnlockLoaded += Display;

            pageHolder.DispayPage(0);
            RefreshUI();
            InputMapManager.Instance.ChangeActionMap(InputMapManager.Maps.Gallery);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The handler is removed only when SceneLoader.Exist() reports an instance, so
            // Instance is not accessed otherwise.
            if (SceneLoader.Exist())
            {
                SceneLoader.Instance.OnMetaUnlockLoaded -= Display;
            }
        }

        protected override void Refresh()
        {
        }
    }
}
