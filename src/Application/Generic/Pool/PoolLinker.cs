/*
 * Singleton giving access to the three bubble pools assigned in the inspector; callers reach a
 * pool through PoolLinker.Instance.
 */
using Kingdom.Application.Generic.Feedback;
using Kingdom.Run.Resource.Display;
using Kingdom.Run.Villager.Trait.Display;
using TPLib;
using UnityEngine;

namespace Kingdom.Application.Generic.Pool
{
    public class PoolLinker : TPSingleton<PoolLinker>
    {
        // ---------------------- Serializable ---------------------- //
        [SerializeField]
        private GenericBubblePool genericBubblePool;
        [SerializeField]
        private ResourceBubblePool resourceBubblePool;
        [SerializeField]
        private TraitBubblePool traitBubblePool;
        // ---------------------------------------------------------- //

        public GenericBubblePool GenericBubblePool => genericBubblePool;
        public ResourceBubblePool ResourceBubblePool => resourceBubblePool;
        public TraitBubblePool TraitBubblePool => traitBubblePool;
    }
}
