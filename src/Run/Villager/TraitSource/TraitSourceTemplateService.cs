/*
 * Trait source template whose name key comes from the assigned service, or is empty when none is
 * assigned.
 */
using System;
using Kingdom.Run.Service;
using UnityEngine;

namespace Kingdom.Run.Villager.TraitSource
{
    [Serializable]
    public class TraitSourceTemplateService : TraitSourceTemplateClass
    {
        [SerializeField] Service.Service service = default;

        public override string NameLocaKey => service != null ? service.NameLocaKey : string.Empty;
    }
}
