/*
 * A wave supplied by subclasses is turned into vertices of a SquelchLine on this object. Each
 * LateUpdate, unless the line type is Hidden, touch drags are routed to OnDrag, CheckNeedsRefresh
 * decides whether the wave is dirty, and only then UpdatePoints samples and repositions the
 * vertices. Subclasses override SampleWave, MultisampleWave, Difference and OnDrag. Slide tweens
 * narrow or widen the part of the wave that is drawn. FadeOut tweens the style colour. Style is
 * fetched lazily from the current stage style, and replacing it makes the next redraw reapply it.
 */
using System.Linq;
using GardeVik;
using UnityEngine;
using UnityEngine.UI;

namespace Galsafen
{
	public class Waveform : MonoBehaviour
	{
		#region [rgba(0,0,0,0.3)] Styling [/rgba]
		private LineStyle style;

		/// <summary>
		/// A null style is refetched from GalsafenGameManager.CurrentStyle for StyleType on the
		/// next read. Assigning a style clears styleApplied, so UpdatePoints reapplies it.
		/// </summary>
		public LineStyle Style
		{
			get
			{
				if (style == null)
				{
					style = GalsafenGameManager.CurrentStyle.GetLineStyle(this.StyleType);
				}

				return style;
			}
			set
			{
				style = value;
				styleApplied = false;
			}
		}
		public StageStyle.LineTypes StyleType;
		#endregion

		public bool Editable;
		// Changes to forcing landscape or portrait only change the orientation of the line, and nothing about the space it inhabits
		public bool ForcePortrait;

		#region [rgba(0,0,0,0.3)] Internal Properties [/rgba]
		private Canvas parentCanvas;
		public Canvas ParentCanvas
		{
			get
			{
				if (this.parentCanvas == null)
				{
					parentCanvas = GetComponentInParent<Canvas>();
				}

				return this.parentCanvas;
			}
		}

		private RectTransform rectTransform;
		public RectTransform RectTransform
		{
			get
			{
				if (this.rectTransform == null)
				{
					rectTransform = GetComponent<RectTransform>();
				}

				return this.rectTransform;
			}
		}

		private SquelchLine lineRenderer;
		/// <summary>
		/// Adds a SquelchLine to the object when none is found.
		/// </summary>
		private SquelchLine LineRenderer
		{
			get
			{
				if (lineRenderer == null)
				{
					lineRenderer = GetComponent<SquelchLine>();
				}
				if (lineRenderer == null)
				{
					lineRenderer = this.gameObject.AddComponent<SquelchLine>();
				}
				return lineRenderer;
			}
		}

		/// <summary>
		/// Vertex positions and, for Blobs, per-vertex widths; both are reallocated together when
		/// LineVertices changes.
		/// </summary>
		private Vector3[] pointData;
		private float[] pointWidths;
		#endregion

		#region [rgba(0,0,0,0.3)] Actions [/rgba]
		#region [rgba(0,0,0,0.3)] Comparisons [/rgba]
		/// <summary>
		/// The base class has no way to compare waves and answers with a fixed large difference.
		/// </summary>
		public virtual float Difference(Waveform other, bool scaled)
		{
			return 999;
		}
		/// <summary>
		/// Measures the average difference between the values of both waves
		/// </summary>
		public float CalculateDeviation(Waveform other, int sampleCount = 100)
		{
			float deviation = 0;
			float totalDifference = 0;
			// Samples lie between 0.1 and 0.9 but never reach 0.9, since i / sampleCount stays
			// below 1; 100 samples step by 0.008 up to 0.892. A sampleCount of 0 divides 0 by 0
			// and gives NaN.
			for (int i = 0; i < sampleCount; i++)
			{
				float progress = Mathf.Lerp(0.1f, 0.9f, i / (float)sampleCount);
				float otherValue = other.SampleWave(progress);
				float difference = Mathf.Abs(this.SampleWave(progress) - otherValue);

				deviation = Mathf.Max(deviation, difference);
				totalDifference += difference;
			}

			return ((totalDifference / sampleCount));
		}
		#endregion
		#region [rgba(0,0,0,0.3)] Wave Sampling [/rgba]
		/// <summary>
		/// The base implementation leaves the buffer untouched, and SampleWave returns a flat 0.
		/// </summary>
		public virtual void MultisampleWave(float startProgress, float endProgress, float[] buffer)
		{

		}
		public virtual float SampleWave(float progress)
		{
			return 0;
		}
		#endregion

		#region [rgba(0,0,0,0.3)] Buffer ops [/rgba]
		/// <summary>
		/// The old buffer is reused, contents and all, when its length matches. Otherwise a new
		/// zeroed array is made. A length of 0 means the current LineVertices.
		/// </summary>
		public static float[] GetBuffer(float[] oldBuffer, int length = 0)
		{
			if (length == 0)
			{
				length = GalsafenGameManager.Instance.LineVertices;
			}
			float[] buffer = oldBuffer;
			if (buffer == null || buffer.Length != length)
			{
				buffer = new float[length];
			}

			return buffer;
		}

		public static void ZeroBuffer(float[] buffer)
		{
			for (int i = buffer.Length - 1; i >= 0; i--)
			{
				buffer[i] = 0;
			}
		}

		public static void ScaleBuffer(float[] buffer, float multiplier)
		{
			for (int i = buffer.Length - 1; i >= 0; i--)
			{
				buffer[i] *= multiplier;
			}
		}

		/// <summary>
		/// Both this loop and CopyBuffer index by the destination's length, so the source must be
		/// at least that long.
		/// </summary>
		public static void AddBuffer(float[] buffer, float[] addFromBuffer)
		{
			for (int i = buffer.Length - 1; i >= 0; i--)
			{
				buffer[i] += addFromBuffer[i];
			}
		}

		public static void CopyBuffer(float[] buffer, float[] copyFromBuffer)
		{
			for (int i = buffer.Length - 1; i >= 0; i--)
			{
				buffer[i] = copyFromBuffer[i];
			}
		}
		#endregion
		#endregion

		#region [rgba(0,0,0,0.3)] Animations [/rgba]
		#region [rgba(0,0,0,0.3)] Wave Animation [/rgba]
		private bool tweenActive;
		/// <summary>
		/// While tweenActive is set, only progress tweenWaveStart..tweenWaveEnd of the wave is
		/// drawn; otherwise the full 0..1 is drawn.
		/// </summary>
		private float tweenWaveStart;
		private float tweenWaveEnd = 1f;
		public void Slide(bool slideIn, bool direction = false, float duration = 2f, float startDelay = 0)
		{
			if (slideIn)
			{
				SlideIn(direction, duration, startDelay);
			}
			else
			{
				SlideOut(direction, duration, startDelay);
			}
		}
		/// <summary>
		/// With direction false the end grows from the start, drawing the wave in. With direction
		/// true the start moves back from 1. Before startDelay has elapsed, progress is clamped to
		/// 0.
		/// </summary>
		public void SlideIn(bool direction = false, float duration = 2f, float startDelay = 0)
		{
			tweenActive = true;

			this.BeginTransition(_t =>
			{
				float progress = Mathf.Clamp01((_t.Elapsed - startDelay) / duration);
				float easedProgress = GalsafenGameManager.Instance.DrawWaveformCurve.Evaluate(progress);
				tweenWaveStart = direction ? 1f - easedProgress : 0f;
				tweenWaveEnd = direction ? 1f : easedProgress;
				if (_t.IsComplete)
				{
					tweenActive = false;
				}
			}, duration + startDelay);
		}

		/// <summary>
		/// With direction false the start moves forward, erasing from the beginning. With direction
		/// true the end retreats toward 0.
		/// </summary>
		public void SlideOut(bool direction = false, float duration = 2f, float startDelay = 0)
		{
			tweenActive = true;

			this.BeginTransition(_t =>
			{
				float progress = Mathf.Clamp01((_t.Elapsed - startDelay) / duration);
				float easedProgress = GalsafenGameManager.Instance.DrawWaveformCurve.Evaluate(progress);
				tweenWaveStart = direction ? 0f : easedProgress;
				tweenWaveEnd = direction ? 1f - easedProgress : 1;
				if (_t.IsComplete)
				{
					tweenActive = false;
				}
			}, duration + startDelay);
		}

		/// <summary>
		/// fade is 0 at the outer edge and 1 at the inner boundary of the edge zone. For Lines the
		/// amplitude is scaled by 1 - (1 - fade)^2, so fade 0.5 keeps 0.75. For Blobs the value is
		/// pulled toward -1, which UpdatePoints draws as zero width.
		/// </summary>
		private float fadeOut(float amount, float fade)
		{
			float fade01 = 1 - fade;
			switch (Style.Visualization)
			{
				case StageStyle.Visualizations.Lines: return amount * (1 - fade01 * fade01);
				case StageStyle.Visualizations.Blobs: return Mathf.Lerp(amount, -1, fade01 * fade01);
			}

			return amount;
		}
		#endregion

		#region [rgba(0,0,0,0.3)] Color Animation [/rgba]
		/// <summary>
		/// Non-null while a fade runs, so repeated FadeOut calls are ignored; OnDisable completes
		/// it early.
		/// </summary>
		public TransitionInstance _FadeOutT { get; private set; }
		public void FadeOut(float duration, float delay = 0f, bool useGreyscale = false)
		{
			if (_FadeOutT != null)
			{
				return;
			}
			Color fromColor = Style.Color;

			this.BeginTransition(_t =>
			{
				// The colour is blended from fromColor each tick rather than from the current
				// style, so it does not compound. It ends at the camera background, or at zero
				// alpha when there is no main camera.
				float easedProgress = GalsafenGameManager.Instance.CorrectWaveformCurve.Evaluate(Mathf.Clamp01((_t.Elapsed - delay) / duration));
				LineStyle s = this.Style;
				Color toColor = fromColor;
				if (useGreyscale)
				{
					float gs = toColor.grayscale;
					toColor = new Color(gs, gs, gs, toColor.a);
				}

				Camera cam = Camera.main;
				if (cam != null)
				{
					toColor = Color.Lerp(toColor, cam.backgroundColor, easedProgress);
				}
				else
				{
					toColor.a = toColor.a * (1 - easedProgress);
				}
				s.Color = toColor;
				this.Style = s;
				ApplyStyle();
				SetWaveDirty();
				_FadeOutT = _t.IsComplete ? null : _t;
			}, delay + duration);
		}
		#endregion
		#endregion

		#region [rgba(0,0,0,0.3)] Redraw [/rgba]
		private void UpdatePoints()
		{
			if (!styleApplied)
			{
				ApplyStyle();
			}
			int lineVertices = GalsafenGameManager.Instance.LineVertices;
			if (LineRenderer == null || lineVertices < 2)
			{
				return;
			}

			// ForcePortrait only flips the drawing axis. In landscape, progress runs along the
			// rect's height and amplitude along its width; otherwise these swap.
			bool isLandscape = GalsafenGameManager.IsLandscape && !ForcePortrait;
			LineRenderer.forcePortrait = ForcePortrait;
			if (pointData == null || pointData.Length != lineVertices)
			{
				this.pointData = new Vector3[lineVertices];
				this.pointWidths = new float[lineVertices];
				LineRenderer.SetVertexCount(lineVertices);
			}
			if (Style.Visualization == StageStyle.Visualizations.Lines)
			{
				LineRenderer.SetWidth(Style.LineWidth, Style.LineWidth);
			}

			Rect rectSize = RectTransform.rect;
			Vector2 min = rectSize.min;
			Vector2 max = rectSize.max;
			Vector2 size = max - min;
			float width = isLandscape ? size.x : size.y;

			float zPos = this.transform.position.z;
			// Spacing covers n - 1 gaps, so the last vertex lands on progress 1; for example 5
			// vertices give 0, .25, .5, .75 and 1.
			float spacing = 1f / (lineVertices - 1);

			Vector2 delta = isLandscape ? new Vector2(0, size.y) : new Vector2(size.x, 0);
			Vector2 offset = isLandscape ? new Vector2(size.x, 0) : new Vector2(0, size.y);

			Vector2 heightOffset = offset * .5f;

			this.buffer = GetBuffer(buffer, GalsafenGameManager.Instance.LineVertices);

			float sampleStart = tweenActive ? tweenWaveStart : 0;
			float sampleEnd = tweenActive ? tweenWaveEnd : 1;

			MultisampleWave(sampleStart, sampleEnd, buffer);

			for (int i = 0; i < lineVertices; i++)
			{
				float progress = i * spacing;
				float waveHeight = buffer[i];

				// Remapping into the drawn window makes the edge fades follow the wave's real
				// position. With window 0.5..1, the middle vertex sits at 0.75.
				progress = Mathf.Lerp(sampleStart, sampleEnd, progress);

				// The first and last tenth fade toward the edges. Progress 0.05 gives fade 0.5,
				// and progress 0.95 also gives 1 - 0.05 * 10 = 0.5.
				if (progress < .1f)
				{
					waveHeight = fadeOut(waveHeight, progress * 10);
				}
				if (progress > .9f)
				{
					waveHeight = fadeOut(waveHeight, 1f - (progress - .9f) * 10);
				}

				Vector2 target;
				// Lines map height -1..1 onto the far side of the rect across the amplitude axis.
				// Blobs keep points on the centre line and carry the height in the widths, from 0
				// at -1 up to the full rect width at +1.
				if (Style.Visualization == StageStyle.Visualizations.Lines)
				{
					target = min + delta * progress + offset * (waveHeight * .5f + .5f);
				}
				else
				{
					target = min + delta * progress + heightOffset;
				}

				pointData[i] = new Vector3(target.x, target.y, zPos);
				if (Style.Visualization == StageStyle.Visualizations.Blobs)
				{
					pointWidths[i] = ((waveHeight * .5f + .5f) * width);
				}
			}

			// Positions come from the RectTransform's local rect, so the line is drawn in local
			// space.
			LineRenderer.useWorldSpace = false;
			LineRenderer.SetPositions(pointData, SquelchLine.Techniques.Original);
			if (Style.Visualization == StageStyle.Visualizations.Blobs)
			{
				LineRenderer.SetWidths(pointWidths);
			}
			isDirty = false;
		}
		/// <summary>
		/// Blobs get no width here; their widths are set per vertex in UpdatePoints.
		/// </summary>
		public void ApplyStyle()
		{
			LineRenderer.sharedMaterial = Style.Material;
			LineRenderer.SetColors(Style.Color, Style.Color);
			switch (Style.Visualization)
			{
				case StageStyle.Visualizations.Lines:
					LineRenderer.SetWidth(Style.LineWidth, Style.LineWidth);
					break;
			}
			styleApplied = true;
		}

		#region [rgba(0,0,0,0.3)] Refreshing redraw [/rgba]
		/// <summary>
		/// isDirty requests a redraw. wasDirty records that this frame's LateUpdate redrew, so
		/// IsOrWasDirty still reports it after UpdatePoints clears isDirty.
		/// </summary>
		private bool isDirty = true;

		/// <summary>
		/// Initial value of the last seen rect; any rect that differs from it marks the wave dirty
		/// on the first check.
		/// </summary>
		private Rect lastRect = Rect.MinMaxRect(0, 0, 1, 1);
		private bool wasDirty;
		public bool IsOrWasDirty
		{
			get
			{
				return this.isDirty || this.wasDirty;
			}
		}
		public void SetWaveDirty()
		{
			this.isDirty = true;
		}
		public void ClearDirty()
		{
			this.isDirty = wasDirty = false;
		}
		#endregion

		#region [rgba(0,0,0,0.3)] Redraw triggers [/rgba]
		private float[] buffer;
		/// <summary>
		/// A changed rect marks the wave dirty. So does each frame of a game transition or slide
		/// tween, because the tween moves the window without changing the wave itself.
		/// </summary>
		public virtual void CheckNeedsRefresh()
		{
			var newRect = RectTransform.rect;
			//Check if changed
			if (newRect != lastRect)
			{
				this.SetWaveDirty();
				lastRect = newRect;
			}
			// While transitioning or tweening, make sure we're redrawn
			else if (GalsafenGameManager.Instance.IsTransitioning || tweenActive)
			{
				this.SetWaveDirty();
			}
		}
		#endregion

		private bool styleApplied;
		/// <summary>
		/// Input runs before the refresh check, so a drag that changes Phase this frame is drawn
		/// this frame. wasDirty is reset before a possible redraw so that it reflects only this
		/// frame.
		/// </summary>
		void LateUpdate()
		{
			if (StyleType == StageStyle.LineTypes.Hidden)
			{
				return;
			}
			ProcessInput();
			CheckNeedsRefresh();
			wasDirty = false;

			if (isDirty)
			{
				UpdatePoints();
				wasDirty = true;
			}
		}
		#endregion

		#region [rgba(0,0,0,0.3)] Input Handling [/rgba]
		private bool isDragging = false;
		private Vector2 lastDragPosition = Vector2.zero;
		private int dragFingerID = -1;

		/// <summary>
		/// Only one finger can drag at a time, and it must start inside the rect as seen by
		/// Camera.main.
		/// </summary>
		private void BeginDrag(Vector2 screenPos, int fingerID = 0)
		{
			if (isDragging)
			{
				return;
			}

			if (RectTransformUtility.RectangleContainsScreenPoint(this.RectTransform, screenPos, Camera.main))
			{
				isDragging = true;
				lastDragPosition = screenPos;
				dragFingerID = fingerID;
			}
		}
		public virtual void OnDrag(Vector2 deltaScreen)
		{
			// Base class does nothing
		}
		private void Drag(Vector2 screenPos, int fingerID = 0)
		{
			// Touches from other fingers are ignored; the delta is measured from this finger's
			// previous position.
			if (fingerID != dragFingerID || !isDragging)
			{
				return;
			}
			Vector2 delta = screenPos - lastDragPosition;
			OnDrag(delta);
			lastDragPosition = screenPos;
		}
		// Without a finger, ends the drag whichever finger holds it.
		public void EndDrag(int fingerID = -1)
		{
			if (fingerID >= 0 && fingerID != dragFingerID)
			{
				return;
			}
			isDragging = false;
			dragFingerID = -1;
		}

		/// <summary>
		/// Only touches are read, and only for Editable waves outside game transitions; stationary
		/// touches do nothing.
		/// </summary>
		public void ProcessInput()
		{
			if (GalsafenGameManager.Instance.IsTransitioning)
			{
				return;
			}

			if (this.Editable)
			{
				if (Input.touchCount > 0)
				{
					for (int i = 0; i < Input.touchCount; i++)
					{
						Touch touch = Input.GetTouch(i);
						switch (touch.phase)
						{
							case TouchPhase.Began:
								BeginDrag(touch.position, touch.fingerId);
								break;
							case TouchPhase.Moved:
								Drag(touch.position, touch.fingerId);
								break;
							case TouchPhase.Ended:
							case TouchPhase.Canceled:
								EndDrag(touch.fingerId);
								break;
						}
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Finishes any running fade, drops any drag, and clears Style so that enabling the
		/// component again refetches it.
		/// </summary>
		public virtual void OnDisable()
		{
			if (_FadeOutT != null)
			{
				_FadeOutT.CompleteNow();
			}
			EndDrag();
			this.Style = null;
		}
	}
}
