/*
 * Pressing M snaps the assigned Animator into the state named MatchTargetTest through a
 * zero-length crossfade. The match, root-motion and physics fields are exposed in the inspector.
 */
using UnityEngine;

namespace GardeVik
{
    public class MatchTargetTest : MonoBehaviour
    {
        public Animator Animator;
        public AvatarTarget TargetLimb;
        public bool isKinematic = false;

        [Range(0, 1)]
        public float MatchProgress = 0;
        [Range(0, 1)]
        public float MatchStartTime = 0.1f;
        [Range(0, 1)]
        public float MatchEndTime = 0.9f;

        public Vector3 MatchPositionWeight = Vector3.one;
        public float MatchRotationWeight = 1;

        public bool applyRootMotion = true;
        public bool applyRootRotation = true;
        public bool useGravity = true;

        void Update()
        {
            // GetKeyDown is true only on the frame the key goes down, so holding M starts one
            // crossfade.
            if (Input.GetKeyDown(KeyCode.M))
            {
                Animator.CrossFade("MatchTargetTest", 0);
            }
        }
    }
}
