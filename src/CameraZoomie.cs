/*
 * Animates a temporary zoom and random roll of the attached camera by multiplying its projection
 * matrix over a delayed transition, then hands the camera back its default projection when the
 * transition completes.
 */
using GardeVik;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraZoomie : MonoBehaviour
{
    private Camera attachedCamera;
    private TransitionInstance transitionInstance;

    public AnimationCurve ZoomCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    [Range(0.1f, 5f)]
    public float ZoomDuration = 3f;
    [Range(1, 10)]
    public float ZoomAmount = 2;
    [Range(0, 90)]
    public float AngleRange = 25;
    [Range(0, 2)]
    public float ZoomDelay = 1;

    /// <summary>
    /// Looks up the Camera once and caches it; RequireComponent makes sure the object has one.
    /// </summary>
    private Camera AttachedCamera
    {
        get
        {
            if(attachedCamera == null)
            {
                attachedCamera = GetComponent<Camera>();
            }
            return attachedCamera;
        }
    }

    public void DoRandomZoomie()
    {
        if(transitionInstance != null)
        {
            transitionInstance.CompleteNow();    
        }

        // Each call picks a new roll angle within plus or minus AngleRange degrees.
        float totalAngle = Random.Range(-AngleRange, AngleRange);
        float totalZoom = ZoomAmount;
        Matrix4x4 originalMatrix = AttachedCamera.projectionMatrix;

        this.BeginTransition(t =>
        {
            // Progress stays 0 during ZoomDelay, then rises to 1 over ZoomDuration; with delay 1,
            // duration 3 and 2.5 seconds elapsed it is 0.5.
            float progress = Mathf.Clamp01((t.Elapsed - ZoomDelay) / ZoomDuration);
            // Holds the running transition so the next call can complete it, and clears it once it
            // finishes.
            transitionInstance = t.IsComplete ? null : t;

            float evaluateProgress = ZoomCurve.Evaluate(progress);
            // Maps the curve value 0..1 onto a scale of 1..ZoomAmount; ZoomAmount 2 with curve
            // value 0.5 gives 1.5.
            float zoom = (totalZoom - 1.0f) * evaluateProgress + 1;
            float angle = totalAngle * evaluateProgress;

            AttachedCamera.projectionMatrix = originalMatrix * Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0, 0, angle), Vector3.one * zoom);

            if(t.IsComplete) {
                // On completion the camera goes back to its automatically computed projection, not
                // the captured matrix.
                AttachedCamera.ResetProjectionMatrix();
            }
        }, ZoomDelay + ZoomDuration);
    }
}
