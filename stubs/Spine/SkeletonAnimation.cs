// Stand-in for Spine's Unity runtime (SkeletonAnimation, SkeletonDataAsset, Spine.SkeletonData,
// Spine.Animation): nothing is drawn; the component keeps its animation name, loop flag and play
// time. The skeleton art is missing, so its data asset is a blank placeholder whose animations are
// made, with no length, on first look-up.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public string name;
        public float duration;
    }

    public class SkeletonData
    {
        readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();

        public Animation FindAnimation(string animationName)
        {
            if (animationName == null) return null;
            if (!animations.TryGetValue(animationName, out Animation a))
                animations[animationName] = a = new Animation { name = animationName };
            return a;
        }
    }
}

public class SkeletonDataAsset : UnityEngine.Object
{
    Spine.SkeletonData data;

    public Spine.SkeletonData GetSkeletonData(bool quiet) { return data ?? (data = new Spine.SkeletonData()); }
}

public class SkeletonAnimation : MonoBehaviour
{
    public SkeletonDataAsset skeletonDataAsset = new SkeletonDataAsset();
    public string AnimationName = "";
    public bool loop;
    public float time;

    // Restarts the animation from its first frame.
    public void Reset() { time = 0f; }

    void Update() { time += Time.deltaTime; }
}
