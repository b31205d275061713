// Stand-in for Unity's Input System package (UnityEngine.InputSystem): actions in action maps that a caller triggers (there are no devices), raising started/performed/canceled while enabled; PlayerInput switches the enabled map.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class InputControl
    {
        public InputControl(string path) => this.path = path;

        public string path { get; }
    }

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
        public InputBinding(string path) => this.path = path;

        /// <summary>Control path, e.g. "&lt;Keyboard&gt;/space".</summary>
        public string path { get; set; }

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

        private readonly List<InputBinding> bindingList = new List<InputBinding>();
        private object value;

        public InputAction(string name = null, string binding = null)
        {
            this.name = name;
            if (binding != null)
                bindingList.Add(new InputBinding(binding));
        }

        public string name { get; }
        public bool enabled { get; private set; }
        public IReadOnlyList<InputBinding> bindings => bindingList;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void AddBinding(string path) => bindingList.Add(new InputBinding(path));

        public void Enable() => enabled = true;

        public void Disable()
        {
            if (enabled && value != null)
                Release();
            enabled = false;
        }

        public TValue ReadValue<TValue>() where TValue : struct => value is TValue typed ? typed : default;

        /// <summary>A control bound to this action is actuated: started then performed, with the given value (a button press if none).</summary>
        public void Trigger(object value = null)
        {
            if (!enabled)
                return;
            bool wasActuated = this.value != null;
            this.value = value ?? 1f;
            if (!wasActuated)
                started?.Invoke(new CallbackContext(this));
            performed?.Invoke(new CallbackContext(this));
        }

        /// <summary>The control goes back to rest: canceled, and the value is reset.</summary>
        public void Release()
        {
            if (!enabled || value == null)
                return;
            value = null;
            canceled?.Invoke(new CallbackContext(this));
        }
    }

    public class InputActionMap
    {
        private readonly List<InputAction> actionList = new List<InputAction>();

        public InputActionMap(string name = null) => this.name = name;

        public string name { get; }
        public IReadOnlyList<InputAction> actions => actionList;

        public InputAction AddAction(string name, string binding = null)
        {
            InputAction action = new InputAction(name, binding);
            actionList.Add(action);
            return action;
        }

        public void Enable() => actionList.ForEach(action => action.Enable());

        public void Disable() => actionList.ForEach(action => action.Disable());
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

    /// <summary>Enables the actions of its current action map only; the default map (or the first) is current once actions are given.</summary>
    public class PlayerInput : MonoBehaviour
    {
        [SerializeField] private InputActionAsset m_Actions;
        [SerializeField] private string m_DefaultActionMap;

        public InputActionAsset actions
        {
            get => m_Actions;
            set
            {
                m_Actions = value;
                SwitchToDefaultActionMap();
            }
        }

        public string defaultActionMap
        {
            get => m_DefaultActionMap;
            set => m_DefaultActionMap = value;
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
                SwitchCurrentActionMap(string.IsNullOrEmpty(m_DefaultActionMap) ? m_Actions.actionMaps[0].name : m_DefaultActionMap);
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
