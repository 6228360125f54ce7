// Stand-in for the NGUI interface kit (not NGUI itself): UICamera, the event source of the
// interface. It does no ray casting: the host (or a test) says which object was touched, and
// Notify delivers NGUI's messages (OnPress, OnClick, OnDrag...) to that object's components, as the
// engine's SendMessage does. It keeps the touch state that the code reads (following the engine's
// Input each frame) and the visible and input layer masks.
using System.Reflection;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public enum ControlScheme
    {
        Mouse,
        Touch,
        Controller,
    }

    public static ControlScheme currentScheme = ControlScheme.Mouse;
    /// <summary>-1 is the left mouse button; touches count from 0.</summary>
    public static int currentTouchID = -1;
    public static Vector2 lastTouchPosition;
    public static Camera currentCamera;
    /// <summary>Gets the events that hit no object.</summary>
    public static GameObject fallThrough;
    /// <summary>The object under the touch (where a drag is dropped).</summary>
    public static GameObject hoveredObject;

    /// <summary>The layers the interface cameras show and take input from.</summary>
    public static int visibleLayerMask;
    public static int inputLayerMask;

    /// <summary>Shows only the named layer.</summary>
    public static string VisibleLayer
    {
        set { visibleLayerMask = 1 << LayerMask.NameToLayer(value); }
    }

    /// <summary>Takes input only from the named layer.</summary>
    public static string InputLayer
    {
        set { inputLayerMask = 1 << LayerMask.NameToLayer(value); }
    }

    public static void AddVisibleLayer(string layerName)
    {
        visibleLayerMask |= 1 << LayerMask.NameToLayer(layerName);
    }

    public static void RemoveVisibleLayer(string layerName)
    {
        visibleLayerMask &= ~(1 << LayerMask.NameToLayer(layerName));
    }

    public void Awake()
    {
        if (currentCamera == null)
        {
            currentCamera = GetComponent<Camera>();
        }
    }

    /// <summary>Follows the first touch, or else the mouse, as NGUI does each frame.</summary>
    public void Update()
    {
        if (Input.touchCount > 0)
        {
            currentScheme = ControlScheme.Touch;
            currentTouchID = 0;
            lastTouchPosition = Input.GetTouch(0).position;
        }
        else
        {
            currentScheme = ControlScheme.Mouse;
            currentTouchID = -1;
            lastTouchPosition = Input.mousePosition;
        }
    }

    /// <summary>
    /// Calls the method funcName (with no parameter, or with arg) on every enabled component of go
    /// that has one; an object missing (or inactive) is ignored, and an event that hits nothing
    /// goes to fallThrough.
    /// </summary>
    public static void Notify(GameObject go, string funcName, object arg)
    {
        if (go == null)
        {
            go = fallThrough;
        }
        if (go == null || !go.activeInHierarchy)
        {
            return;
        }
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>())
        {
            if (!behaviour.enabled)
            {
                continue;
            }
            for (System.Type type = behaviour.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo method = FindMessage(type, funcName, arg, flags | BindingFlags.DeclaredOnly);
                if (method != null)
                {
                    method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new object[] { arg });
                    break;
                }
            }
        }
    }

    private static MethodInfo FindMessage(System.Type type, string funcName, object arg, BindingFlags flags)
    {
        foreach (MethodInfo method in type.GetMethods(flags))
        {
            if (method.Name != funcName)
            {
                continue;
            }
            ParameterInfo[] parameters = method.GetParameters();
            if (parameters.Length == 0 || (parameters.Length == 1 && arg != null && parameters[0].ParameterType.IsInstanceOfType(arg)))
            {
                return method;
            }
        }
        return null;
    }
}
