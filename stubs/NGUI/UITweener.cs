// Stand-in for NGUI's tweens: UITweener with TweenPosition, TweenScale and TweenAlpha, moved each frame.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    public float duration = 1f;
    public Style style = Style.Once;

    float factor;
    bool backwards;

    protected void Update()
    {
        float step = duration > 0f ? Time.deltaTime / duration : 1f;
        factor += backwards ? -step : step;
        if (style == Style.Once && factor >= 1f)
        {
            factor = 1f;
            enabled = false;
        }
        else if (style == Style.Loop && factor > 1f)
        {
            factor %= 1f;
        }
        else if (style == Style.PingPong && (factor > 1f || factor < 0f))
        {
            factor = System.Math.Clamp(factor > 1f ? 2f - factor : -factor, 0f, 1f);
            backwards = !backwards;
        }
        Apply(factor);
    }

    protected abstract void Apply(float factor);
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Apply(float factor)
    {
        transform.localPosition = Vector3.Lerp(from, to, factor);
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void Apply(float factor)
    {
        transform.localScale = Vector3.Lerp(from, to, factor);
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;
    public float value = 1f;

    protected override void Apply(float factor)
    {
        // Only the value field changes here; NGUI's TweenAlpha also applies the alpha to the
        // object's widget or panel.
        value = from + (to - from) * factor;
    }
}
