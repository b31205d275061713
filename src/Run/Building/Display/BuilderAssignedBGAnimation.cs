/*
 * Loops a background "shine" animation while the component is enabled. OnEnable starts a coroutine
 * that waits a random delay within shineDelayRange and then fires the Shine trigger on the
 * assigned animator, repeating until OnDisable stops it. The two spark methods play their particle
 * systems whenever something calls them.
 */
using System.Collections;
using UnityEngine;

namespace Kingdom.Run.Building.Display
{
    [RequireComponent(typeof(Animator))]
    public class BuilderAssignedBGAnimation : MonoBehaviour
    {
        public static class Constants
        {
            public const string ShineTrigger = "Shine";
        }

        [SerializeField] Vector2 shineDelayRange = new Vector2(3f, 5f);
        [SerializeField] Animator assignedBgAnimator;
        [SerializeField] ParticleSystem leftSparkParticleSystem;
        [SerializeField] ParticleSystem rightSparkParticleSystem;

        Coroutine shineCoroutine = null;

        public void PlayLeftSpark()
        {
            leftSparkParticleSystem?.Play();
        }

        public void PlayRightSpark()
        {
            rightSparkParticleSystem?.Play();
        }

        void OnDisable()
        {
            // Clearing the handle as well as stopping the coroutine lets the next OnEnable start a
            // fresh loop.
            if (shineCoroutine != null)
            {
                StopCoroutine(shineCoroutine);
                shineCoroutine = null;
            }
        }

        void OnEnable()
        {
            if (shineCoroutine == null)
            {
                shineCoroutine = StartCoroutine(PlayShineAnim());
            }
        }

        IEnumerator PlayShineAnim()
        {
            while (true)
            {
                // The delay is redrawn on every pass, so with the default range each shine comes 3
                // to 5 seconds after the previous one.
                yield return new WaitForSeconds(Random.Range(shineDelayRange.x, shineDelayRange.y));
                assignedBgAnimator.SetTrigger(Constants.ShineTrigger);
            }
        }
    }
}
