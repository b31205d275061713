/*
 * Base for one effect that a satisfaction step enables on entry and removes on exit.
 */
using Sirenix.Serialization;
using System;

namespace Kingdom.Run.Building.Castle.Satisfaction
{
    [Serializable]
    public abstract class SatisfactionEffect
    {
        /// <summary>
        /// Built from the runtime subclass name, so a subclass Foo reads
        /// SatisfactionEffect_Description_Foo.
        /// </summary>
        protected string DescriptionKey => $"SatisfactionEffect_Description_{GetType().Name}";

        public abstract string DescriptionLoca { get; }

        public abstract void EnableEffect();
        public abstract void Init();
        public abstract void RemoveEffect();
    }
}
