// Stands in for Unity's UI module (UnityEngine.UI, UnityEngine.Events): graphics, texts, images and buttons as plain state.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);

        public void Invoke()
        {
            foreach (var c in calls.ToArray()) c();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        [System.NonSerialized] Coroutine fade;

        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();

        // Fades the renderer's alpha over time; at once when there is no time or the object is inactive.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            var r = canvasRenderer;
            StopCoroutine(fade);
            if (duration <= 0 || !gameObject.activeInHierarchy) r.SetAlpha(alpha);
            else fade = StartCoroutine(Fade(r, r.GetAlpha(), alpha, duration, ignoreTimeScale));
        }

        IEnumerator Fade(CanvasRenderer r, float from, float to, float duration, bool unscaled)
        {
            for (float t = 0; t < duration;)
            {
                t += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                r.SetAlpha(Mathf.Lerp(from, to, t / duration));
                yield return null;
            }
        }
    }

    public class Image : Graphic { public Sprite sprite; }
    public class Text : Graphic { public string text = ""; }

    public class Button : MonoBehaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public bool interactable = true;
        public class ButtonClickedEvent : UnityEvent { }
    }
}
