/*
 * Contract for step effects: a step creates and copies each effect, sets LinkedStep, calls Init,
 * then TriggerEffect.
 */
namespace Kingdom.Run.Couple.DatingScene
{
    public abstract class DatingSceneStepEffect
    {
        public DatingSceneStep LinkedStep { get; set; }

        public abstract void Copy(DatingSceneStepEffect effectToCopy);
        public abstract DatingSceneStepEffect CreateInstance();
        public abstract void Init();
        public abstract void TriggerEffect();

    }
}
