/*
 * Sets an animator float to Mathf.Lerp(from, to, t), with t clamped to 0..1.
 */
using UnityEngine;

namespace Talranex.Utils
{
    public static class AnimatorExtensions
    {
        public static void SetLerp(this Animator animator, string name, float from, float to, float t)
        {
            animator.SetFloat(name, Mathf.Lerp(from, to, t));
        }
    }
}
