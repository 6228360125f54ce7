// Stand-in for the NGUI interface kit (not NGUI itself): NGUITools, NGUIMath and EventDelegate,
// NGUI's helpers for activation, children, sizes and handler lists.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class NGUITools
{
    /// <summary>
    /// Activates or deactivates go. As NGUI does, activating an object whose children are all
    /// inactive activates those children too, all the way down.
    /// </summary>
    public static void SetActive(GameObject go, bool state)
    {
        if (go == null)
        {
            return;
        }
        if (state)
        {
            Activate(go.transform);
        }
        else
        {
            go.SetActive(false);
        }
    }

    private static void Activate(Transform t)
    {
        t.gameObject.SetActive(true);
        for (int i = 0; i < t.childCount; ++i)
        {
            if (t.GetChild(i).gameObject.activeSelf)
            {
                return;
            }
        }
        for (int i = 0; i < t.childCount; ++i)
        {
            Activate(t.GetChild(i));
        }
    }

    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }

    /// <summary>A copy of prefab under parent, at the parent's origin, on the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)Object.Instantiate(prefab);
        if (parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>Destroys obj; a game object is taken out of its parent at once.</summary>
    public static void Destroy(Object obj)
    {
        GameObject go = obj as GameObject;
        if (go != null)
        {
            go.transform.parent = null;
        }
        if (obj != null)
        {
            Object.Destroy(obj);
        }
    }
}

public static class NGUIMath
{
    /// <summary>Where the pivot lies in the widget, from (0, 0) bottom left to (1, 1) top right.</summary>
    public static Vector2 GetPivotOffset(UIWidget.Pivot pivot)
    {
        Vector2 v = Vector2.zero;
        if (pivot == UIWidget.Pivot.Top || pivot == UIWidget.Pivot.Center || pivot == UIWidget.Pivot.Bottom) v.x = 0.5f;
        else if (pivot == UIWidget.Pivot.TopRight || pivot == UIWidget.Pivot.Right || pivot == UIWidget.Pivot.BottomRight) v.x = 1f;
        if (pivot == UIWidget.Pivot.Left || pivot == UIWidget.Pivot.Center || pivot == UIWidget.Pivot.Right) v.y = 0.5f;
        else if (pivot == UIWidget.Pivot.TopLeft || pivot == UIWidget.Pivot.Top || pivot == UIWidget.Pivot.TopRight) v.y = 1f;
        return v;
    }

    /// <summary>
    /// Moves the widget's side(s) at pivot by (x, y) and keeps it at least minWidth x minHeight;
    /// the widget's position is left where it is.
    /// </summary>
    public static void ResizeWidget(UIWidget w, UIWidget.Pivot pivot, float x, float y, int minWidth, int minHeight)
    {
        Vector2 side = GetPivotOffset(pivot);
        float dx = side.x == 1f ? x : side.x == 0f ? -x : 0f;
        float dy = side.y == 1f ? y : side.y == 0f ? -y : 0f;
        w.width = Mathf.Max(Mathf.RoundToInt(w.width + dx), minWidth);
        w.height = Mathf.Max(Mathf.RoundToInt(w.height + dy), minHeight);
    }
}

/// <summary>
/// A handler in a control's list (onClick, onChange): a callback, or a method named on a target. Serializable as in
/// NGUI, so that a copied control's handlers name the copy's components (a callback is not copied).
/// </summary>
[System.Serializable]
public class EventDelegate
{
    public delegate void Callback();

    public MonoBehaviour target;
    public string methodName;

    private readonly Callback mCallback;

    public EventDelegate()
    {
    }

    public EventDelegate(Callback call)
    {
        mCallback = call;
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
    }

    public void Execute()
    {
        if (mCallback != null)
        {
            mCallback();
        }
        else if (target != null && target.enabled && methodName != null)
        {
            MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
            method.Invoke(target, null);
        }
    }

    /// <summary>Adds the callback unless the list has it already.</summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        foreach (EventDelegate d in list)
        {
            if (d.mCallback == callback)
            {
                return d;
            }
        }
        var added = new EventDelegate(callback);
        list.Add(added);
        return added;
    }

    public static void Execute(List<EventDelegate> list)
    {
        // A copy, so that a handler may change the list.
        foreach (EventDelegate d in new List<EventDelegate>(list))
        {
            d.Execute();
        }
    }
}
