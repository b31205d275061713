/*
 * Runs an endless blink loop for a portrait's eyes, swapping the open-eye body part for one of
 * four closed-eye sprites chosen by sex and a one-eyed trait. Refresh, OnEnable and a change to
 * the skin setting all pass through EnableBlinking, which stops any running loop and restarts it
 * only for a living villager while skins are enabled. Dead villagers keep the closed sprite shown
 * with materialDead. Refresh also moves the OnDied subscription from the previous identity to the
 * new one, and the death event stops the blinking.
 */
using Kingdom.Run.Town;
using System.Collections;
using TPLib;
using UnityEngine;


namespace Kingdom.Run.Villager.Identity.Portrait
{
    public class EyeParent : BodyPartParent
    {
        /// <summary>
        /// Bounds in seconds for how long the eyes stay closed on each blink; only Blink reads
        /// them.
        /// </summary>
        [SerializeField] private Vector2 blinkDurationRange = new(0.3f, 0.5f);
        /// <summary>
        /// Bounds in seconds for the wait between blinks, 3 to 6 by default.
        /// </summary>
        [SerializeField] private Vector2 delayDurationRange = new(3, 6);
        [Space]
        [SerializeField] private SpriteRenderer femaleEyesClosedRenderer;
        [SerializeField] private SpriteRenderer femaleOneEyeClosedRenderer;
        [SerializeField] private SpriteRenderer maleEyesClosedRenderer;
        [SerializeField] private SpriteRenderer maleOneEyeClosedRenderer;
        [SerializeField] private Material materialAlive;
        [SerializeField] private Material materialDead;

        /// <summary>
        /// Handle of the running blink loop, or null when none runs, so EnableBlinking can stop it
        /// before starting another.
        /// </summary>
        private Coroutine blinkCoroutine;

        /// <summary>
        /// Closed-eye renderer picked by RefreshCurrentClosedEyes; Blink, EnableBlinking and
        /// Refresh toggle only this one.
        /// </summary>
        private SpriteRenderer currentClosedEyesRenderer;
        protected override void Awake()
        {
            base.Awake();

            blinkCoroutine = StartCoroutine(Blink());
        }

        protected override void Refresh(Identity newIdentity)
        {
            // The death subscription moves only when the identity changes, and it is done before
            // base.Refresh so the removal targets the identity held before the call.
            if (newIdentity != Identity)
            {
                if (Identity != null)
                {
                    Identity.Villager.OnDied -= StopBlinking;
                }

                if (newIdentity != null)
                {
                    newIdentity.Villager.OnDied += StopBlinking;
                }
            }

            base.Refresh(newIdentity);

            // The renderer has to be chosen before EnableBlinking and the material line below,
            // because both act on it.
            RefreshCurrentClosedEyes();

            EnableBlinking(!VillagersOwner.SkinDisabled && Identity != null && !Identity.Villager.IsDead);

            currentClosedEyesRenderer.sharedMaterial = Identity.Villager.IsDead ? materialDead : materialAlive;
        }

        private IEnumerator Blink()
        {
            while (true)
            {
                // Open phase: waits for a delay that RandomFloatInRange takes from
                // delayDurationRange, then closes the eyes.
                yield return new WaitForSeconds(delayDurationRange.RandomFloatInRange());

                currentClosedEyesRenderer.enabled = true;

                // The open eyes are hidden while the closed sprite shows; the null-conditional
                // skips this step when there is no body part.
                BodyPart?.gameObject.SetActive(false);

                yield return new WaitForSeconds(blinkDurationRange.RandomFloatInRange());

                currentClosedEyesRenderer.enabled = false;

                BodyPart?.gameObject.SetActive(true);
            }
        }

        private void EnableBlinking(bool enable)
        {
            // Resets the still pose first: open eyes unless dead, and the closed sprite only if
            // dead.
            BodyPart?.gameObject.SetActive(Identity == null || !Identity.Villager.IsDead);

            currentClosedEyesRenderer.enabled = Identity != null && Identity.Villager.IsDead;

            if (blinkCoroutine != null)
            {
                StopCoroutine(blinkCoroutine);
                blinkCoroutine = null;
            }

            // When blinking is off, the closed sprite is forced on. A dead villager shows only
            // closed eyes, while a living one with skins disabled keeps both the open eyes and the
            // closed sprite on.
            if (!enable)
            {
                currentClosedEyesRenderer.enabled = true;
                return;
            }

            // Unity cannot start a coroutine on an inactive object, and deactivation stops
            // coroutines, so OnEnable restarts the loop later.
            if (gameObject.activeInHierarchy)
            {
                blinkCoroutine = StartCoroutine(Blink());
            }
        }

        private void RefreshCurrentClosedEyes()
        {
            femaleEyesClosedRenderer.enabled = false;
            femaleOneEyeClosedRenderer.enabled = false;
            maleEyesClosedRenderer.enabled = false;
            maleOneEyeClosedRenderer.enabled = false;

            if (Identity == null)
            {
                currentClosedEyesRenderer = femaleEyesClosedRenderer;
                return;
            }

            bool isOneEyed = false;

            // The one-eyed check needs a TownManager; when none exists, the plain closed-eyes
            // sprite for the villager's sex is used.
            if(TPSingleton<TownManager>.Exist())
            {
                isOneEyed = Identity.Villager.TraitsOwner.HasTrait(TPSingleton<TownManager>.Instance.TraitItems.OneEyedTrait.Id);
            }

            if (Identity.PhysicalIdentity.Female)
            {
                currentClosedEyesRenderer = femaleEyesClosedRenderer;

                if (isOneEyed)
                {
                    currentClosedEyesRenderer = femaleOneEyeClosedRenderer;
                }
            }
            else
            {
                currentClosedEyesRenderer = maleEyesClosedRenderer;

                if (isOneEyed)
                {
                    currentClosedEyesRenderer = maleOneEyeClosedRenderer;
                }
            }
        }

        /// <summary>
        /// Runs again on every reactivation because deactivation stopped the blink coroutine.
        /// </summary>
        private void OnEnable()
        {
            RefreshCurrentClosedEyes();

            EnableBlinking(!VillagersOwner.SkinDisabled && Identity != null && !Identity.Villager.IsDead);
        }

        private void Start()
        {
            // Subscribed here and removed in OnDestroy, so toggling skins re-evaluates blinking
            // for every living portrait.
            VillagersOwner.OnDisableSkinsChanged += CheckDisableOnSkinsChanged;
        }

        private void OnDestroy()
        {
            if (Identity != null)
            {
                Identity.Villager.OnDied -= StopBlinking;
            }

            VillagersOwner.OnDisableSkinsChanged -= CheckDisableOnSkinsChanged;
        }

        private void CheckDisableOnSkinsChanged()
        {
            EnableBlinking(!VillagersOwner.SkinDisabled && Identity != null && !Identity.Villager.IsDead);
        }

        /// <summary>
        /// OnDied handler: leaves the eyes shut for good.
        /// </summary>
        private void StopBlinking()
        {
            EnableBlinking(false);
        }
    }
}
