/*
 * Base for effects aimed at one event actor: the serialized actor id picks a slot from the event,
 * and TriggerEffect resolves it into TargetSlot so that subclasses which call base first can read
 * it.
 */
using UnityEngine;

namespace Kingdom.Run.TownEvent.EventEffect
{
  public abstract class ActorTargetEventEffect : EventEffect
  {
    [SerializeField]
    private ActorId actorTargetId;

    protected EventSlot TargetSlot { get; private set; }

    public ActorId ActorTargetId => this.actorTargetId;

    public override void Copy(EventEffect effectToCopy)
    {
      ActorTargetEventEffect actorTargetEventEffect = effectToCopy as ActorTargetEventEffect;
      this.actorTargetId = actorTargetEventEffect.actorTargetId;
    }

    public override void Init()
    {
    }

    public override void TriggerEffect() => this.FindTargetSlot();

    private void FindTargetSlot() => this.TargetSlot = this.Event.Slots[this.actorTargetId];
  }
}
