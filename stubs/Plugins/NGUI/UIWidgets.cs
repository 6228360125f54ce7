// Stand-in for the NGUI interface kit (not NGUI itself): the widgets (UIRect, UIWidget, UISprite,
// UIFilledSprite, UILabel, UITexture), UIPanel, UIDrawCall, UIRoot and UIAnchor. Widgets keep their
// values (text, sprite name, colour, alpha, size, depth); nothing is drawn.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class UIRect : MonoBehaviour
{
    public virtual float alpha { get; set; } = 1.0f;

    /// <summary>The nearest rectangle among the object's parents.</summary>
    public UIRect parent
    {
        get
        {
            for (Transform t = transform.parent; t != null; t = t.parent)
            {
                UIRect rect = t.GetComponent<UIRect>();
                if (rect != null)
                {
                    return rect;
                }
            }
            return null;
        }
    }

    /// <summary>The stand-in keeps no anchors and draws nothing, so there is nothing to update.</summary>
    public void UpdateAnchors()
    {
    }

    public void Update()
    {
    }
}

public class UIWidget : UIRect
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    public Color color = Color.white;
    public int depth;
    public Pivot pivot = Pivot.Center;
    public float overbright;
    public bool isDraggable;
    public bool autoResizeBoxCollider;

    // Public (NGUI serializes them) so that Instantiate, which copies the public fields of scripts, copies them.
    public int mWidth = 100;
    public int mHeight = 100;

    public override float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    public int width
    {
        get { return mWidth; }
        set { mWidth = Mathf.Max(value, minWidth); }
    }

    public int height
    {
        get { return mHeight; }
        set { mHeight = Mathf.Max(value, minHeight); }
    }

    public virtual int minWidth { get { return 2; } }
    public virtual int minHeight { get { return 2; } }

    public virtual Material material { get; set; }
    public virtual Texture mainTexture { get; set; }

    /// <summary>The widget's rectangle in its own space (x0, y0, x1, y1), placed by its pivot.</summary>
    public Vector4 drawingDimensions
    {
        get
        {
            Vector2 offset = NGUIMath.GetPivotOffset(pivot);
            float x0 = -offset.x * mWidth;
            float y0 = -offset.y * mHeight;
            return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
        }
    }

    /// <summary>Nothing is drawn, so there is nothing to rebuild.</summary>
    public void MarkAsChanged()
    {
    }

    public void SetDirty()
    {
    }

    /// <summary>Fits the box collider of the widget's object to the widget's rectangle.</summary>
    public void ResizeCollider()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        if (box != null)
        {
            Vector4 d = drawingDimensions;
            box.center = new Vector3((d.x + d.z) * 0.5f, (d.y + d.w) * 0.5f, box.center.z);
            box.size = new Vector3(d.z - d.x, d.w - d.y, box.size.z);
        }
    }
}

public class UISprite : UIWidget
{
    public string spriteName;
}

public class UIFilledSprite : UISprite
{
}

public class UITexture : UIWidget
{
}

/// <summary>
/// A text label. The stand-in has no font: it measures text as if every character were half as wide
/// as the font size and every line as high as it, ignoring NGUI's colour tags ([rrggbb], [-]).
/// </summary>
public class UILabel : UIWidget
{
    private static readonly Regex ColourTags = new Regex(@"\[([0-9a-fA-F]{6}|-)\]");

    public string text = string.Empty;
    public int fontSize = 16;
    /// <summary>The extra space between lines.</summary>
    public int spacingY;

    public Vector2 printedSize
    {
        get { return CalculatePrintedSize(text); }
    }

    public Vector2 CalculatePrintedSize()
    {
        return CalculatePrintedSize(text);
    }

    public Vector2 CalculatePrintedSize(string value)
    {
        string[] lines = ColourTags.Replace(value ?? string.Empty, string.Empty).Split('\n');
        int longest = 0;
        foreach (string line in lines)
        {
            longest = Mathf.Max(longest, line.Length);
        }
        return new Vector2(longest * CharacterWidth, lines.Length * fontSize + (lines.Length - 1) * spacingY);
    }

    /// <summary>Breaks the text into the lines the label's width holds, wrapping between words.</summary>
    public string[] SplitToLines(string value)
    {
        int perLine = Mathf.Max(1, (int)(width / CharacterWidth));
        var lines = new List<string>();
        foreach (string paragraph in (value ?? string.Empty).Split('\n'))
        {
            string line = string.Empty;
            foreach (string word in paragraph.Split(' '))
            {
                string candidate = line.Length == 0 ? word : line + " " + word;
                if (line.Length > 0 && ColourTags.Replace(candidate, string.Empty).Length > perLine)
                {
                    lines.Add(line);
                    candidate = word;
                }
                line = candidate;
            }
            lines.Add(line);
        }
        return lines.ToArray();
    }

    private float CharacterWidth
    {
        get { return fontSize * 0.5f; }
    }
}

/// <summary>Draw-call settings; only the clipping kinds are used.</summary>
public class UIDrawCall : MonoBehaviour
{
    public enum Clipping
    {
        None,
        HardClip,
        AlphaClip,
        SoftClip,
    }
}

public class UIPanel : UIRect
{
    public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;

    /// <summary>The stand-in keeps no draw-call lists, so there is nothing to release.</summary>
    public static void ReleaseLists()
    {
    }
}

/// <summary>The root of the interface: it gives the height the interface is laid out for.</summary>
public class UIRoot : MonoBehaviour
{
    public enum Scaling
    {
        PixelPerfect,
        FixedSize,
    }

    public Scaling scalingStyle = Scaling.PixelPerfect;
    public int manualHeight = 720;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;

    public int activeHeight
    {
        get
        {
            if (scalingStyle == Scaling.FixedSize)
            {
                return manualHeight;
            }
            return Mathf.Clamp(Screen.height, minimumHeight, maximumHeight);
        }
    }
}

public class UIAnchor : MonoBehaviour
{
    public enum Side
    {
        BottomLeft,
        Left,
        TopLeft,
        Top,
        TopRight,
        Right,
        BottomRight,
        Bottom,
        Center,
    }

    public Side side = Side.Center;
}
