// Stand-in for the NGUI interface kit (not NGUI itself): the layout and drag parts (UIGrid,
// UIScrollView, UICenterOnChild, UIDragDropItem). Grids place their children in cells; scroll views
// keep their scroll bars; nothing is drawn.
using UnityEngine;

/// <summary>Places its active children in cells of cellWidth x cellHeight, maxPerLine to a line.</summary>
public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;

    /// <summary>Children go left to right and top to bottom (or the other way round for Vertical).</summary>
    public void Reposition()
    {
        int x = 0;
        int y = 0;
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform child = transform.GetChild(i);
            if (hideInactive && !NGUITools.GetActive(child.gameObject))
            {
                continue;
            }
            float depth = child.localPosition.z;
            child.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, depth)
                : new Vector3(cellWidth * y, -cellHeight * x, depth);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    public UIProgressBar horizontalScrollBar;
    public UIProgressBar verticalScrollBar;

    public UIPanel panel
    {
        get { return GetComponent<UIPanel>(); }
    }

    public bool RestrictWithinBounds(bool instant)
    {
        return RestrictWithinBounds(instant, true, true);
    }

    /// <summary>The stand-in knows no content bounds, so nothing is ever out of them.</summary>
    public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
    {
        return false;
    }

    /// <summary>The bars keep the values last set; without content bounds there is nothing to recompute.</summary>
    public void UpdateScrollbars(bool recalculateBounds)
    {
    }

    public void UpdatePosition()
    {
    }

    /// <summary>Scrolls back to the start: both bars to 0.</summary>
    public void ResetPosition()
    {
        if (horizontalScrollBar != null)
        {
            horizontalScrollBar.value = 0f;
        }
        if (verticalScrollBar != null)
        {
            verticalScrollBar.value = 0f;
        }
    }
}

public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback();

    /// <summary>Called when CenterOn moves the centre to another child.</summary>
    public OnCenterCallback onCenterItemChanged;

    public GameObject centeredObject { get; private set; }

    public void CenterOn(Transform target, bool immediate)
    {
        GameObject previous = centeredObject;
        centeredObject = target != null ? target.gameObject : null;
        if (centeredObject != previous && onCenterItemChanged != null)
        {
            onCenterItemChanged();
        }
    }
}

/// <summary>
/// An item that can be dragged, on the drag messages (OnDragStart, OnDrag, OnDragEnd) that
/// UICamera.Notify delivers. With cloneOnDrag a copy is dragged (given this item's data by CopyData)
/// and removed on release; otherwise the item itself moves and goes back to its place on release.
/// </summary>
public class UIDragDropItem : MonoBehaviour
{
    public bool cloneOnDrag;

    private UIDragDropItem mDragged;
    private Vector3 mStartPosition;

    protected virtual void CopyData(UIDragDropItem clone)
    {
    }

    protected virtual void OnDragDropStart()
    {
        mStartPosition = transform.localPosition;
    }

    protected virtual void OnDragDropMove(Vector3 delta)
    {
        transform.localPosition += delta;
    }

    protected virtual void OnDragDropRelease(GameObject surface)
    {
        if (cloneOnDrag)
        {
            NGUITools.Destroy(gameObject);
        }
        else
        {
            transform.localPosition = mStartPosition;
        }
    }

    protected void OnDragStart()
    {
        if (!enabled || mDragged != null)
        {
            return;
        }
        mDragged = this;
        if (cloneOnDrag)
        {
            GameObject clone = NGUITools.AddChild(transform.parent.gameObject, gameObject);
            clone.transform.localPosition = transform.localPosition;
            mDragged = clone.GetComponent<UIDragDropItem>();
            CopyData(mDragged);
        }
        mDragged.OnDragDropStart();
    }

    protected void OnDrag(Vector2 delta)
    {
        if (mDragged != null)
        {
            mDragged.OnDragDropMove(delta);
        }
    }

    protected void OnDragEnd()
    {
        if (mDragged != null)
        {
            UIDragDropItem dragged = mDragged;
            mDragged = null;
            dragged.OnDragDropRelease(UICamera.hoveredObject);
        }
    }
}
