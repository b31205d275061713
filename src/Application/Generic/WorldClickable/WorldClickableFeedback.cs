/*
 * Base for feedback components. Awake caches the WorldClickable on the same GameObject, which is
 * null if there is none. Subclass overrides of Awake must call this one.
 */
using UnityEngine;

namespace Kingdom.Application.Generic.WorldClickable
{
    public abstract class WorldClickableFeedback : MonoBehaviour
    {
        protected WorldClickable WorldClickable { get; private set; }

        protected virtual void Awake()
        {
            WorldClickable = this.GetComponent<WorldClickable>();
        }
    }
}
