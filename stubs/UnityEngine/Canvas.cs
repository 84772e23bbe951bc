// Stands in for the engine's UI layout pieces (RectTransform, CanvasGroup, Font): nothing is laid out or drawn.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        // The anchors are not modelled: the anchored position is the local position.
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public class Font : Object { }
}
