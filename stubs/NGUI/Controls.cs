// Stand-in for NGUI's controls and their inspector-wired callbacks: EventDelegate (a target script
// and a method name, with parameters that hold an object or a value, called by reflection),
// UIButton, UIToggle (with radio groups) and UIInput. Clicks reach UIButton and UIToggle as the
// "OnClick" message (UICamera.Notify).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    [Serializable]
    public class Parameter
    {
        public UnityEngine.Object obj;
        public object value;

        public Parameter()
        {
        }

        public Parameter(UnityEngine.Object obj)
        {
            this.obj = obj;
        }

        public Parameter(object value)
        {
            this.value = value;
        }

        /// <summary>
        /// The argument for a parameter of this type: an object reference, or the component of
        /// that type on the referenced object; else the value, converted when it is text.
        /// </summary>
        internal object Resolve(Type type)
        {
            if (obj != null)
            {
                if (type.IsInstanceOfType(obj))
                    return obj;
                var go = obj as GameObject ?? (obj as Component)?.gameObject;
                if (go != null && type == typeof(GameObject))
                    return go;
                if (go != null && typeof(Component).IsAssignableFrom(type))
                    return go.GetComponent(type);
                return obj;
            }
            if (value == null || type.IsInstanceOfType(value))
                return value == null && type.IsValueType ? Activator.CreateInstance(type) : value;
            if (type.IsEnum)
                return Enum.Parse(type, Convert.ToString(value), true);
            return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public MonoBehaviour target;
    public string methodName;
    public Parameter[] parameters = new Parameter[0];

    public EventDelegate()
    {
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
    }

    /// <summary>
    /// Calls the target's method that has this name and as many parameters; false when the
    /// target is gone or has no such method.
    /// </summary>
    public bool Execute()
    {
        if (target == null || string.IsNullOrEmpty(methodName))
            return false;
        var count = parameters == null ? 0 : parameters.Length;
        MethodInfo method = null;
        for (var type = target.GetType(); type != null && method == null; type = type.BaseType)
        {
            method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == count);
        }
        if (method == null)
        {
            Debug.LogError("EventDelegate: " + target.GetType().Name + " has no method " + methodName + " taking " + count + " parameters");
            return false;
        }
        var args = method.GetParameters().Select((p, i) => parameters[i].Resolve(p.ParameterType)).ToArray();
        try
        {
            method.Invoke(target, args);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        return true;
    }

    public override string ToString()
    {
        return (target != null ? target.GetType().Name : "null") + "." + methodName;
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
            return;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null)
                list[i].Execute();
        }
    }

    /// <summary>
    /// Adds the delegate unless one with the same target and method is there.
    /// </summary>
    public static EventDelegate Add(List<EventDelegate> list, EventDelegate ev)
    {
        var same = list.FirstOrDefault(d => d != null && d.target == ev.target && d.methodName == ev.methodName);
        if (same != null)
            return same;
        list.Add(ev);
        return ev;
    }
}

public class UIButton : MonoBehaviour
{
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    [SerializeField]
    bool _isEnabled = true;
    [SerializeField]
    string _normalSprite;
    [SerializeField]
    string _disabledSprite;

    /// <summary>
    /// A disabled button (or one whose collider is off) runs no onClick; its collider follows.
    /// </summary>
    public bool isEnabled
    {
        get
        {
            var c = GetComponent<Collider>();
            return enabled && _isEnabled && (c == null || c.enabled);
        }
        set
        {
            _isEnabled = value;
            var c = GetComponent<Collider>();
            if (c != null)
                c.enabled = value;
            UpdateSprite();
        }
    }

    public string normalSprite
    {
        get { return _normalSprite; }
        set
        {
            _normalSprite = value;
            UpdateSprite();
        }
    }

    public string disabledSprite
    {
        get { return _disabledSprite; }
        set
        {
            _disabledSprite = value;
            UpdateSprite();
        }
    }

    void Awake()
    {
        var sprite = GetComponent<UISprite>();
        if (string.IsNullOrEmpty(_normalSprite) && sprite != null)
            _normalSprite = sprite.spriteName;
    }

    /// <summary>
    /// The button's sprite shows the normal or the disabled sprite name.
    /// </summary>
    void UpdateSprite()
    {
        var sprite = GetComponent<UISprite>();
        if (sprite == null)
            return;
        var shown = isEnabled || string.IsNullOrEmpty(_disabledSprite) ? _normalSprite : _disabledSprite;
        if (!string.IsNullOrEmpty(shown))
            sprite.spriteName = shown;
    }

    void OnClick()
    {
        if (!isEnabled)
            return;
        var previous = current;
        current = this;
        try
        {
            EventDelegate.Execute(onClick);
        }
        finally
        {
            current = previous;
        }
    }
}

public class UIToggle : MonoBehaviour
{
    static readonly List<UIToggle> s_active = new List<UIToggle>();

    public static UIToggle current;

    /// <summary>
    /// Toggles of active objects with the same non-zero group are radio buttons.
    /// </summary>
    public int group;

    /// <summary>
    /// The check mark: fully shown when on, hidden when off.
    /// </summary>
    public UIWidget activeSprite;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField]
    bool _value;

    public bool value
    {
        get { return _value; }
        set { Set(value); }
    }

    /// <summary>
    /// Changes the state; turning a grouped toggle on turns the others of its group off first.
    /// Each change runs onChange with UIToggle.current set to the toggle that changed.
    /// </summary>
    public void Set(bool state)
    {
        if (_value == state)
            return;
        if (state && group != 0)
        {
            foreach (var other in s_active.Where(t => t != this && t.group == group && t._value).ToList())
                other.Set(false);
        }
        _value = state;
        ShowState();
        var previous = current;
        current = this;
        try
        {
            EventDelegate.Execute(onChange);
        }
        finally
        {
            current = previous;
        }
    }

    void ShowState()
    {
        if (activeSprite != null)
            activeSprite.alpha = _value ? 1 : 0;
    }

    void OnEnable()
    {
        s_active.Add(this);
        ShowState();
    }

    void OnDisable()
    {
        s_active.Remove(this);
    }

    /// <summary>
    /// A click turns a grouped toggle on and flips a free one.
    /// </summary>
    void OnClick()
    {
        if (!enabled)
            return;
        var c = GetComponent<Collider>();
        if (c != null && !c.enabled)
            return;
        Set(group != 0 || !_value);
    }
}

public class UIInput : MonoBehaviour
{
    public static UIInput current;

    /// <summary>
    /// The label that shows the typed text.
    /// </summary>
    public UILabel label;

    public List<EventDelegate> onChange = new List<EventDelegate>();
    public List<EventDelegate> onSubmit = new List<EventDelegate>();

    [SerializeField]
    string _value = string.Empty;

    /// <summary>
    /// Setting a different text shows it and runs onChange with UIInput.current set.
    /// </summary>
    public string value
    {
        get { return _value; }
        set
        {
            value = value ?? string.Empty;
            if (_value == value)
                return;
            _value = value;
            if (label != null)
                label.text = value;
            Run(onChange);
        }
    }

    /// <summary>
    /// The host's Enter key: runs onSubmit with UIInput.current set.
    /// </summary>
    public void Submit()
    {
        Run(onSubmit);
    }

    void Run(List<EventDelegate> list)
    {
        var previous = current;
        current = this;
        try
        {
            EventDelegate.Execute(list);
        }
        finally
        {
            current = previous;
        }
    }
}
