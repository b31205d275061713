/*
 * Serializable picker that yields a TraitSource from either a shared general asset or an inline
 * SerializeReference object, chosen by isGeneralSource, which defaults to the general asset.
 */
using System;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Villager.TraitSource
{
    [Serializable]
    public class TraitSourceTemplate
    {
        [SerializeField] 
        private bool isGeneralSource = true;
        
        [SerializeField] 
        private TraitSourceTemplateScriptable generalSource;
        
        [SerializeReference]
        private TraitSourceTemplateClass specificSource;

        /// <summary>
        /// Checks only the source that the flag selects, so a filled but unselected source still
        /// reports false.
        /// </summary>
        public bool HasTraitSource => this.isGeneralSource ? this.generalSource != null : this.specificSource != null;

        public TraitSource GetTraitSourceInstance()
        {
            if (this.isGeneralSource)
            {
                return this.generalSource != null ? this.generalSource.GetTraitSourceInstance() : null;
            }
            else
            {
                return this.specificSource?.GetTraitSourceInstance();
            }
        }
    }
}
