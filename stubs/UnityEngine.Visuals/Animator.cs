// Stand-in for the Unity engine (UnityEngine.Animator, RuntimeAnimatorController, ParticleSystem): an animator keeps its parameters and the state it was told to play, a particle system whether it plays; nothing moves or is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;

        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set => m_Controller = value;
        }

        public float speed { get; set; } = 1f;

        private string currentStateName;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => currentStateName = stateName;

        /// <summary>The state last given to <see cref="Play"/>.</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(currentStateName);

        public void SetTrigger(string name) => parameters[name] = true;
        public void ResetTrigger(string name) => parameters[name] = false;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object value) && value is bool set && set;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object value) && value is float number ? number : 0f;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out object value) && value is int number ? number : 0;
    }

    public struct AnimatorStateInfo
    {
        private readonly string stateName;

        public AnimatorStateInfo(string stateName) => this.stateName = stateName;

        public bool IsName(string name) => stateName == name;
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play(bool withChildren = true) => isPlaying = true;

        public void Stop(bool withChildren = true) => isPlaying = false;
    }
}
