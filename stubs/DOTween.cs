// Stand-in for DOTween (DG.Tweening): only the rotation that the game's scripts call, with duration 0.
using UnityEngine;

namespace DG.Tweening
{
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public static class ShortcutExtensions
    {
        // Only duration 0 is called: the transform turns at once
        public static void DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            target.eulerAngles = endValue;
        }
    }
}
