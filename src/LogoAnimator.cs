/*
 * Feeds the global shader float _AnimationProgress, rising from 0 when enabled to 2 at twice
 * Duration; outside play mode it stays at 2.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LogoAnimator : MonoBehaviour
{
	[Range(0.1f, 5f)]
	public float Duration = 1.5f;
	private float timer = 0;

	void OnEnable()
	{
		timer = 0f;	
	}

	// Update is called once per frame
	void Update ()
	{
		timer += Time.deltaTime;
		float progress = Application.isPlaying ? Mathf.Clamp(timer / Duration, 0f, 2f) : 2f;
		Shader.SetGlobalFloat("_AnimationProgress", progress);
	}
}
