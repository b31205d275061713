/*
 * Turns a set of renderers on while the sibling WorldClickable is hovered and off when hover ends.
 * Start subscribes and then calls TriggerOnExit.
 */
using UnityEngine;

namespace Kingdom.Application.Generic.WorldClickable
{
    public class ShowRenderersFeedback : WorldClickableFeedback
    {
        [SerializeField] Renderer[] renderers = null;

        void Start()
        {
            if (WorldClickable != null)
            {
                WorldClickable.OnEnter += ShowRenderers;
                WorldClickable.OnExit += HideRenderers;
                // Raises OnExit for every subscriber, not just this one, so the renderers start
                // hidden.
                WorldClickable.TriggerOnExit();
            }
        }

        void DisplayRenderers(bool show)
        {
            // A null array leaves the renderers as they are.
            if (renderers == null) return;
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].enabled = show;
            }
        }

        void HideRenderers()
        {
            DisplayRenderers(false);
        }

        void ShowRenderers()
        {
            DisplayRenderers(true);
        }
    }
}
