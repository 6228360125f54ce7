// Stand-in for the NGUI interface kit (not NGUI itself): the controls (UIButtonColor, UIButton,
// UIToggle, UIProgressBar, UISlider, UIScrollBar, UIInput). They keep their values and call their
// handlers on the NGUI messages (OnPress, OnClick) that UICamera.Notify delivers; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Colours its target widget by state: normal, hovered, pressed or disabled.</summary>
public class UIButtonColor : MonoBehaviour
{
    public GameObject tweenTarget;
    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = Color.grey;
    /// <summary>Colours the widgets of the target's children too.</summary>
    public bool recursiveChildColorTweening;

    private Color mDefaultColor;
    private bool mInitDone;

    public bool IsPressed { get; private set; }

    public Color defaultColor
    {
        get
        {
            Init();
            return mDefaultColor;
        }
        set
        {
            Init();
            mDefaultColor = value;
        }
    }

    public virtual bool isEnabled
    {
        get { return enabled; }
        set { enabled = value; }
    }

    /// <summary>Takes the target (its own object unless set) and its colour as the normal state, as NGUI does on Awake.</summary>
    protected void Awake()
    {
        Init();
    }

    protected virtual void OnPress(bool isPressed)
    {
        if (!isEnabled)
        {
            return;
        }
        IsPressed = isPressed;
        SetColor(isPressed ? pressed : defaultColor);
    }

    /// <summary>A drag entering or leaving the pressed button shows or drops its pressed colour.</summary>
    protected virtual void OnDragOver()
    {
        if (isEnabled && IsPressed)
        {
            SetColor(pressed);
        }
    }

    protected virtual void OnDragOut()
    {
        if (isEnabled && IsPressed)
        {
            SetColor(defaultColor);
        }
    }

    protected void SetColor(Color color)
    {
        Init();
        if (tweenTarget == null)
        {
            return;
        }
        UIWidget[] widgets = recursiveChildColorTweening ? tweenTarget.GetComponentsInChildren<UIWidget>(true) : tweenTarget.GetComponents<UIWidget>();
        foreach (UIWidget widget in widgets)
        {
            widget.color = color;
        }
    }

    private void Init()
    {
        if (mInitDone)
        {
            return;
        }
        mInitDone = true;
        if (tweenTarget == null)
        {
            tweenTarget = gameObject;
        }
        UIWidget widget = tweenTarget.GetComponent<UIWidget>();
        mDefaultColor = widget != null ? widget.color : Color.white;
    }
}

public class UIButton : UIButtonColor
{
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    /// <summary>A button is enabled while it and its collider are; disabling it greys its target.</summary>
    public override bool isEnabled
    {
        get
        {
            Collider col = GetComponent<Collider>();
            return enabled && (col == null || col.enabled);
        }
        set
        {
            Collider col = GetComponent<Collider>();
            if (col != null)
            {
                col.enabled = value;
            }
            else
            {
                enabled = value;
            }
            SetColor(value ? defaultColor : disabledColor);
        }
    }

    protected virtual void OnClick()
    {
        if (current == null && isEnabled)
        {
            current = this;
            EventDelegate.Execute(onClick);
            current = null;
        }
    }
}

public class UIToggle : MonoBehaviour
{
    public static UIToggle current;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    private bool mValue;

    /// <summary>Setting a new value calls onChange, with current set to this toggle meanwhile.</summary>
    public bool value
    {
        get { return mValue; }
        set
        {
            if (mValue == value)
            {
                return;
            }
            mValue = value;
            UIToggle previous = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = previous;
        }
    }

    protected void OnClick()
    {
        if (enabled)
        {
            value = !value;
        }
    }
}

public class UIProgressBar : MonoBehaviour
{
    public static UIProgressBar current;

    public UIWidget foregroundWidget;
    public UIWidget backgroundWidget;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    // Public (NGUI serializes it) so that Instantiate, which copies the public fields of scripts, copies it.
    public float mValue = 1.0f;

    /// <summary>Kept within 0..1; a new value calls onChange, with current set to this bar meanwhile.</summary>
    public float value
    {
        get { return mValue; }
        set
        {
            float clamped = Mathf.Clamp01(value);
            if (mValue == clamped)
            {
                return;
            }
            mValue = clamped;
            ForceUpdate();
            if (current == null)
            {
                current = this;
                EventDelegate.Execute(onChange);
                current = null;
            }
        }
    }

    /// <summary>Nothing is drawn, so there is no visual to bring up to date.</summary>
    public virtual void ForceUpdate()
    {
    }
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UISlider
{
    // Public (NGUI serializes it) so that Instantiate, which copies the public fields of scripts, copies it.
    public float mSize = 1.0f;

    public float barSize
    {
        get { return mSize; }
        set { mSize = Mathf.Clamp01(value); }
    }
}

public class UIInput : MonoBehaviour
{
    /// <summary>The input that has the keyboard focus.</summary>
    public static UIInput selection;

    public UILabel label;
    public int characterLimit;

    // Public (NGUI serializes it) so that Instantiate, which copies the public fields of scripts, copies it.
    public string mValue = string.Empty;

    /// <summary>Cut to characterLimit (when above 0) and shown on the label.</summary>
    public string value
    {
        get { return mValue; }
        set
        {
            mValue = value ?? string.Empty;
            if (characterLimit > 0 && mValue.Length > characterLimit)
            {
                mValue = mValue.Substring(0, characterLimit);
            }
            if (label != null)
            {
                label.text = mValue;
            }
        }
    }

    public bool isSelected
    {
        get { return selection == this; }
        set
        {
            if (value)
            {
                selection = this;
            }
            else if (selection == this)
            {
                selection = null;
            }
        }
    }
}
