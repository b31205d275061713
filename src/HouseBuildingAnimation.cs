/*
 * Drives a two-sprite building reveal. LaunchAnimation makes both sprites transparent and
 * activates the object, ShowBuilding makes them opaque, and AnimationFinished deactivates the
 * object and clears the active flag. TryCancelingAnimation jumps straight to that end state, but
 * only while the flag is set.
 */
using UnityEngine;

public class HouseBuildingAnimation : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer[] spriteRendererbuilding;
    [SerializeField]
    private bool isAnimationActive;

    public bool IsAnimationActive { get => isAnimationActive; }

    public void LaunchAnimation()
    {
        // Only indices 0 and 1 are touched, so the array needs at least two renderers and any
        // extra ones are ignored.
        spriteRendererbuilding[0].color = Color.clear;
        spriteRendererbuilding[1].color = Color.clear;
        gameObject.SetActive(true);
        isAnimationActive = true;
    }

    public void ShowBuilding()
    {
        spriteRendererbuilding[0].color = Color.white;
        spriteRendererbuilding[1].color = Color.white;
    }

    public void AnimationFinished()
    {
        gameObject.SetActive(false);
        isAnimationActive = false;
    }

    public void TryCancelingAnimation()
    {
        if (isAnimationActive)
        {
            ShowBuilding();
            AnimationFinished();
        }
    }
}
