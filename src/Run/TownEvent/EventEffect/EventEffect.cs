/*
 * Abstract base for event effects. Each subclass builds a localized description, can create a
 * blank instance of its own type and copy another instance's settings into it, and applies its
 * change when TriggerEffect is called. Event links the effect to the event whose slots it reads.
 */
using System;
using Sirenix.OdinInspector;

namespace Kingdom.Run.TownEvent.EventEffect
{
	[Serializable]
	public abstract class EventEffect
	{
		public Event Event { get; set; }

		public abstract string DescriptionLoca { get; }

		/// <summary>
		/// Derived from the runtime type, so GrowRelationEventEffect gives
		/// "EventEffect_Description_GrowRelationEventEffect".
		/// </summary>
		protected string DescriptionKey => $"EventEffect_Description_{GetType().Name}";

		public virtual bool HasDescription => true;

		public virtual EventTooltipCategory TooltipCategory => EventTooltipCategory.General;

		public abstract void Copy(EventEffect effectToCopy);

		public abstract EventEffect CreateInstance();

		public abstract void Init();

		public abstract void TriggerEffect();
	}
}
