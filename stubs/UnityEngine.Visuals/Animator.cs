// Stand-in for the Unity engine (UnityEngine.Animator, RuntimeAnimatorController, ParticleSystem): animation and particles are visual devices here; they are told to play, and nothing moves or is drawn.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set => m_Controller = value;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { }

        public void SetTrigger(string name) { }

        public void SetBool(string name, bool value) { }
    }

    public sealed class ParticleSystem : Component
    {
        public void Play() { }

        public void Stop() { }
    }
}
