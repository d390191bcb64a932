/*
 * Rocks a RectTransform about z on a sine wave with a period of Duration seconds and an amplitude
 * of Angle degrees, timed from level load and leaving x and y rotation unchanged.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class Wobble : MonoBehaviour
{
	[Range(1, 45)]
	public float Angle = 5f;
	[Range(1, 30)]
	public float Duration = 10f;

	private RectTransform rectTransform;
	private RectTransform RectTransform
	{
		get
		{
			if (rectTransform == null)
			{
				rectTransform = GetComponent<RectTransform>();
			}

			return rectTransform;
		}
	}

	void Update()
	{
		var el = RectTransform.localEulerAngles;
		el.z = Mathf.Sin(Time.timeSinceLevelLoad / Duration * Mathf.PI * 2f) * Angle;
		RectTransform.localEulerAngles = el;
	}
}
