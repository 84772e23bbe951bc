using UnityEngine;

public static class LsUtil
{
    /// <summary>
    /// The point where the camera ray through a world position's screen point meets the plane of
    /// planeRoot (through its position, facing its forward axis): where a canvas element overlays it.
    /// </summary>
    public static Vector3 CameraRayIntersectFromWorld(Camera cam, Transform planeRoot, Vector3 worldPos)
    {
        return CameraRayIntersectFromScreen(cam, planeRoot, cam.WorldToScreenPoint(worldPos));
    }

    /// <summary>
    /// The point where the camera ray through a screen point meets the plane of planeRoot.
    /// </summary>
    public static Vector3 CameraRayIntersectFromScreen(Camera cam, Transform planeRoot, Vector3 screenPos)
    {
        return RayIntersectPlane(cam.ScreenPointToRay(screenPos), planeRoot.position, planeRoot.forward);
    }

    /// <summary>
    /// The world point under a screen point on the plane z = 0.
    /// </summary>
    public static Vector3 GetWorldFromScreen(Vector2 screenPos, Camera cam)
    {
        return RayIntersectPlane(cam.ScreenPointToRay(screenPos), Vector3.zero, Vector3.forward);
    }

    public static Vector2 GetScreenFromWorld(Vector3 worldPos, Camera cam)
    {
        return cam.WorldToScreenPoint(worldPos);
    }

    /// <summary>
    /// Plays a clip once on a temporary audio source that is destroyed when the clip ends.
    /// </summary>
    public static void PlaySound(AudioClip clip, float volume, float pitch)
    {
        if (clip == null)
        {
            return;
        }

        GameObject objectSound = new GameObject("LsUtil.PlaySound");
        AudioSource source = objectSound.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = volume;
        source.pitch = pitch;
        source.Play();
        Object.Destroy(objectSound, clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch)));
    }

    public static void SetLayerRecursively(GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform child in go.transform)
        {
            SetLayerRecursively(child.gameObject, layer);
        }
    }

    public static string StringFormat(string format, params object[] args)
    {
        return string.Format(format, args);
    }

    /// <summary>
    /// A ray parallel to the plane gives the ray's origin.
    /// </summary>
    static Vector3 RayIntersectPlane(Ray ray, Vector3 point, Vector3 normal)
    {
        float dot = Vector3.Dot(ray.direction, normal);
        float distance = Mathf.Abs(dot) < 1e-6f ? 0f : Vector3.Dot(point - ray.origin, normal) / dot;
        return ray.origin + ray.direction * distance;
    }
}
