// Stand-in for Unity's Input System package (UnityEngine.InputSystem): actions in action maps, enabled or not; there are no devices, so an action is performed only through Perform, standing for a control actuated; PlayerInput switches the enabled map.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class InputControl { }

    /// <summary>The controls a path matched; released by Dispose.</summary>
    public struct InputControlList<TControl> : IDisposable where TControl : InputControl
    {
        private List<TControl> controls;

        public InputControlList(IEnumerable<TControl> controls) => this.controls = controls.ToList();

        public int Count => controls?.Count ?? 0;
        public TControl this[int index] => controls[index];
        public void Dispose() => controls = null;
    }

    public struct InputBinding
    {
        /// <summary>Control path, e.g. "&lt;Keyboard&gt;/space".</summary>
        public string path { get; }

        public enum DisplayStringOptions { }

        /// <summary>The control's name from the path, with a capital: "&lt;Keyboard&gt;/space" gives "Space".</summary>
        public string ToDisplayString(DisplayStringOptions options = default, InputControl control = null)
        {
            string controlName = path?.Substring(path.LastIndexOf('/') + 1) ?? string.Empty;
            return controlName.Length == 0 ? controlName : char.ToUpperInvariant(controlName[0]) + controlName.Substring(1);
        }
    }

    public class InputAction
    {
        public struct CallbackContext
        {
            internal CallbackContext(InputAction action) => this.action = action;

            public InputAction action { get; }
        }

        public string name { get; }

        /// <summary>No control is bound here.</summary>
        public IReadOnlyList<InputBinding> bindings => Array.Empty<InputBinding>();

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable() { }

        public void Disable() { }

        /// <summary>As a bound control actuated to the end of its interaction: raises performed with a context naming this action.</summary>
        public void Perform() => performed?.Invoke(new CallbackContext(this));

        /// <summary>No control is ever actuated: the value at rest.</summary>
        public TValue ReadValue<TValue>() where TValue : struct => default;
    }

    public class InputActionMap
    {
        public InputActionMap(string name = null) => this.name = name;

        public string name { get; }

        public void Enable() { }

        public void Disable() { }
    }

    public class InputActionAsset : ScriptableObject
    {
        private readonly List<InputActionMap> maps = new List<InputActionMap>();

        public IReadOnlyList<InputActionMap> actionMaps => maps;

        public InputActionMap AddActionMap(string name)
        {
            InputActionMap map = new InputActionMap(name);
            maps.Add(map);
            return map;
        }

        public InputActionMap FindActionMap(string nameOrId) => maps.FirstOrDefault(map => map.name == nameOrId);
    }

    public class InputActionReference : ScriptableObject
    {
        public InputAction action { get; private set; }

        public static InputActionReference Create(InputAction action)
        {
            InputActionReference reference = CreateInstance<InputActionReference>();
            reference.action = action;
            return reference;
        }
    }

    /// <summary>Enables the actions of its current action map only; the first map is current once actions are given.</summary>
    public class PlayerInput : MonoBehaviour
    {
        [SerializeField] private InputActionAsset m_Actions;

        public InputActionAsset actions
        {
            get => m_Actions;
            set
            {
                m_Actions = value;
                SwitchToDefaultActionMap();
            }
        }

        public InputActionMap currentActionMap { get; private set; }

        public void SwitchCurrentActionMap(string mapNameOrId)
        {
            InputActionMap map = m_Actions != null ? m_Actions.FindActionMap(mapNameOrId) : null;
            if (map == null)
                throw new ArgumentException($"Cannot find action map '{mapNameOrId}' in actions '{m_Actions}'");
            currentActionMap?.Disable();
            currentActionMap = map;
            map.Enable();
        }

        private void SwitchToDefaultActionMap()
        {
            if (m_Actions != null && m_Actions.actionMaps.Count > 0)
                SwitchCurrentActionMap(m_Actions.actionMaps[0].name);
        }

        private void OnEnable()
        {
            if (currentActionMap == null)
                SwitchToDefaultActionMap();
        }
    }

    public static class InputSystem
    {
        /// <summary>The controls of the connected devices matching the path: there are no devices here.</summary>
        public static InputControlList<InputControl> FindControls(string path) => new InputControlList<InputControl>(Enumerable.Empty<InputControl>());
    }
}
