// Stand-in for Unity UI (UnityEngine.UI): graphics that keep their colour, buttons with their
// selection states, a dropdown's options, layout groups laid out each frame, canvases and canvas
// groups. Nothing is drawn. Plain own code, the members src/ calls.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Graphic : MonoBehaviour
	{
		Color m_color = Color.white;
		Color m_tint = Color.white, m_tintFrom = Color.white;
		float m_fadeStart, m_fadeDuration;
		bool m_fadeUnscaled;

		public virtual Color color { get { return m_color; } set { m_color = value; } }
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
		/// <summary>The colour shown: the colour times the tint a CrossFadeColor has reached so far.</summary>
		public Color canvasRenderColor { get { return m_color * CurrentTint; } }

		Color CurrentTint
		{
			get
			{
				float now = m_fadeUnscaled ? Time.realtimeSinceStartup : Time.time;
				return m_fadeDuration > 0 ? Color.Lerp(m_tintFrom, m_tint, (now - m_fadeStart) / m_fadeDuration) : m_tint;
			}
		}

		/// <summary>Fades the tint from where it is to the target over the duration, at once for zero.</summary>
		public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			m_tintFrom = CurrentTint;
			m_tint = useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, m_tintFrom.a);
			m_fadeUnscaled = ignoreTimeScale;
			m_fadeStart = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
			m_fadeDuration = duration;
		}
	}

	public class Image : Graphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

		public Sprite sprite;
		public Type type;
		public FillMethod fillMethod;
		public int fillOrigin;
		public bool fillClockwise = true;
		float m_fillAmount = 1;
		public float fillAmount { get { return m_fillAmount; } set { m_fillAmount = Mathf.Clamp01(value); } }
	}

	public class Text : Graphic
	{
		public virtual string text { get; set; } = "";
		public TextAnchor alignment;
	}

	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor, highlightedColor, pressedColor, disabledColor;
		public float colorMultiplier, fadeDuration;

		public static ColorBlock defaultColorBlock
		{
			get
			{
				return new ColorBlock
				{
					normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f), pressedColor = new Color(0.78f, 0.78f, 0.78f),
					disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f), colorMultiplier = 1, fadeDuration = 0.1f
				};
			}
		}
	}

	public class Selectable : MonoBehaviour
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }
		protected enum SelectionState { Normal, Highlighted, Pressed, Disabled }

		public ColorBlock colors = ColorBlock.defaultColorBlock;
		public Transition transition = Transition.ColorTint;
		public Graphic targetGraphic;
		bool m_interactable = true;
		bool m_pressed;

		public bool interactable
		{
			get { return m_interactable; }
			set { if (m_interactable == value) return; m_interactable = value; DoStateTransition(currentSelectionState, false); }
		}

		protected SelectionState currentSelectionState
		{
			// Never Highlighted here, as nothing tracks the pointer hovering, unlike Unity UI,
			// which highlights on pointer enter.
			get { return !m_interactable ? SelectionState.Disabled : m_pressed ? SelectionState.Pressed : SelectionState.Normal; }
		}

		protected virtual void OnEnable() { Refresh(true); }
		protected virtual void OnDisable() { m_pressed = false; }

		void Refresh(bool instant) { if (isActiveAndEnabled) DoStateTransition(currentSelectionState, instant); }

		/// <summary>A finger goes down on it (the host's press).</summary>
		public virtual void OnPointerDown() { if (!m_interactable) return; m_pressed = true; Refresh(false); }
		/// <summary>The finger lifts.</summary>
		public virtual void OnPointerUp() { m_pressed = false; Refresh(false); }

		protected virtual void DoStateTransition(SelectionState state, bool instant)
		{
			// Only the colour tint is shown here; SpriteSwap and Animation do nothing, unlike
			// Unity UI, which swaps the sprite or fires an animator trigger.
			if (!gameObject.activeInHierarchy || transition != Transition.ColorTint || targetGraphic == null) return;
			Color c;
			switch (state)
			{
				case SelectionState.Highlighted: c = colors.highlightedColor; break;
				case SelectionState.Pressed: c = colors.pressedColor; break;
				case SelectionState.Disabled: c = colors.disabledColor; break;
				default: c = colors.normalColor; break;
			}
			targetGraphic.CrossFadeColor(c * colors.colorMultiplier, instant ? 0 : colors.fadeDuration, true, true);
		}
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		/// <summary>Pressed and released: passes through Pressed and back, and clicks when interactable.</summary>
		public void Press()
		{
			if (!isActiveAndEnabled || !interactable) return;
			OnPointerDown();
			OnPointerUp();
			onClick.Invoke();
		}
	}

	public class Dropdown : Selectable
	{
		public class OptionData
		{
			public string text;
			public OptionData(string text) { this.text = text; }
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int> { }

		public List<OptionData> options = new List<OptionData>();
		public DropdownEvent onValueChanged = new DropdownEvent();
		int m_value;

		public int value
		{
			get { return m_value; }
			set
			{
				// Any int is stored and reported, unlike Unity UI, which clamps it to the indices
				// of the options.
				if (value == m_value) return;
				m_value = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : MonoBehaviour
	{
		readonly List<RectTransform> m_rectChildren = new List<RectTransform>();

		protected List<RectTransform> rectChildren { get { return m_rectChildren; } }
		protected RectTransform rectTransform { get { return (RectTransform)transform; } }

		public virtual void CalculateLayoutInputHorizontal()
		{
			m_rectChildren.Clear();
			foreach (Transform child in transform)
			{
				var rt = child as RectTransform;
				if (rt != null && child.gameObject.activeInHierarchy) m_rectChildren.Add(rt);
			}
		}
		public abstract void CalculateLayoutInputVertical();
		public abstract void SetLayoutHorizontal();
		public abstract void SetLayoutVertical();

		/// <summary>Places the child from the top left along the axis, anchored there, with that size.</summary>
		protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
		{
			if (rect == null) return;
			Vector2 anchor = rect.anchorMin;
			anchor[axis] = axis == 0 ? 0 : 1;
			rect.anchorMin = anchor;
			anchor = rect.anchorMax;
			anchor[axis] = axis == 0 ? 0 : 1;
			rect.anchorMax = anchor;
			Vector2 sizeDelta = rect.sizeDelta;
			sizeDelta[axis] = size;
			rect.sizeDelta = sizeDelta;
			Vector2 position = rect.anchoredPosition;
			position[axis] = axis == 0 ? pos + size * rect.pivot[axis] : -pos - size * (1 - rect.pivot[axis]);
			rect.anchoredPosition = position;
		}
	}

	public class VerticalLayoutGroup : LayoutGroup
	{
		public float spacing;

		public override void CalculateLayoutInputVertical() { }
		public override void SetLayoutHorizontal() { }
		/// <summary>
		/// Stacks the children top down by their own heights, with the spacing between them; there
		/// is no padding, child alignment or size control, which Unity UI's group has, and the
		/// width is left alone.
		/// </summary>
		public override void SetLayoutVertical()
		{
			float pos = 0;
			foreach (RectTransform child in rectChildren)
			{
				float size = child.rect.height;
				SetChildAlongAxis(child, 1, pos, size);
				pos += size + spacing;
			}
		}
	}

	public static class RectTransformUtility
	{
		/// <summary>Whether the screen point falls in the rect's screen-space rectangle, seen through the camera (or none for an overlay canvas).</summary>
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			// The camera is ignored and the world corners are taken as screen points, unlike Unity
			// UI, which projects them through the camera.
			var corners = new Vector3[4];
			rect.GetWorldCorners(corners);
			Vector2 a = corners[0], b = corners[2];
			return screenPoint.x >= Math.Min(a.x, b.x) && screenPoint.x <= Math.Max(a.x, b.x) && screenPoint.y >= Math.Min(a.y, b.y) && screenPoint.y <= Math.Max(a.y, b.y);
		}
	}
}

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class Canvas : Behaviour
	{
		public float scaleFactor = 1;
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1;
		public bool interactable = true;
	}

	public static partial class Host
	{
		/// <summary>After LateUpdate: the canvases take the screen's size, then the layout groups lay out their children.</summary>
		static partial void UpdateLayout()
		{
			foreach (Canvas canvas in Object.FindObjectsOfType<Canvas>())
			{
				var rt = canvas.transform as RectTransform;
				if (rt == null || rt.parent != null) continue;
				rt.anchorMin = rt.anchorMax = Vector2.zero;
				rt.pivot = new Vector2(0.5f, 0.5f);
				rt.sizeDelta = new Vector2(Screen.width, Screen.height) / canvas.scaleFactor;
				rt.localScale = new Vector3(canvas.scaleFactor, canvas.scaleFactor, canvas.scaleFactor);
				rt.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
			}
			foreach (UI.LayoutGroup group in Object.FindObjectsOfType<UI.LayoutGroup>())
			{
				if (!group.isActiveAndEnabled) continue;
				group.CalculateLayoutInputHorizontal();
				group.CalculateLayoutInputVertical();
				group.SetLayoutHorizontal();
				group.SetLayoutVertical();
			}
		}
	}
}
