/*
 * A Button that tints every Graphic under its target graphic, not just the target itself.
 * DoStateTransition maps the selection state to a color from the colors block, and ColorTween
 * cross-fades each of those Graphics toward that color times colorMultiplier. Only the ColorTint
 * transition is handled.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiImageButton : Button
{
    protected Graphic[] Graphics
    {
        get
        {
            // Gathered on first access and then cached; GetComponentsInChildren includes the
            // target's own Graphic.
            if (m_graphics == null)
            {
                m_graphics = targetGraphic.transform.GetComponentsInChildren<Graphic>();
            }
            return m_graphics;
        }
    }
    Graphic[] m_graphics = null;

    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        Color tintColor;
        switch (state)
        {
            case SelectionState.Normal:
                tintColor = colors.normalColor;
                break;
            case SelectionState.Highlighted:
                tintColor = colors.highlightedColor;
                break;
            case SelectionState.Pressed:
                tintColor = colors.pressedColor;
                break;
            case SelectionState.Disabled:
                tintColor = colors.disabledColor;
                break;
            default:
                tintColor = Color.black;
                break;
        }
        // Objects that are not active in the hierarchy skip tinting, so no fade starts while
        // hidden.
        if (gameObject.activeInHierarchy)
        {
            switch (transition)
            {
                case Transition.ColorTint:
                    ColorTween(tintColor * colors.colorMultiplier, instant);
                    break;
                default:
                    throw new System.NotSupportedException();
            }
        }
    }

    private void ColorTween(Color targetColor, bool instant)
    {
        if (targetGraphic == null) return;

        foreach (var graphic in Graphics)
        {
            // An instant change uses a zero duration; the two true flags ignore time scale and
            // fade alpha too.
            graphic.CrossFadeColor(targetColor, instant ? 0.0f : colors.fadeDuration, true, true);
        }
    }
}
