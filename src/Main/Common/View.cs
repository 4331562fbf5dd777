/*
 * Builds UI elements in code. Each helper makes a named GameObject under a parent, places it at a
 * local position with a size, and returns the added component; labels, buttons and panels are
 * presets of that.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Main.Common
{
    /// <summary>
    /// Makes in code the blank views of dialogs and headers (there are no prefabs).
    /// </summary>
    public static class View
    {
        public static T Add<T>(Transform parent, string name, float x, float y, float width, float height) where T : Component
        {
            var rect = (RectTransform)new GameObject(name).transform;
            rect.SetParent(parent, false);
            rect.localPosition = new Vector3(x, y, 0);
            rect.sizeDelta = new Vector2(width, height);
            return rect.gameObject.AddComponent<T>();
        }

        public static Text Label(Transform parent, string name, string text, float x, float y)
        {
            // Labels are 900 by 100 and ignore raycasts, so text laid over a button never takes
            // its clicks.
            var label = Add<Text>(parent, name, x, y, 900, 100);
            label.text = text;
            label.raycastTarget = false;
            return label;
        }

        public static Button Button(Transform parent, string name, float x, float y)
        {
            var button = Add<Button>(parent, name, x, y, 300, 120);
            // The Image gives the button a graphic that receives clicks.
            button.gameObject.AddComponent<Image>();
            return button;
        }

        /// <summary>
        /// A full-screen panel that takes every touch beneath it.
        /// </summary>
        public static Image Panel(Transform parent, string name)
        {
            var panel = Add<Image>(parent, name, 0, 0, CanvasHelper.Size.x, CanvasHelper.Size.y);
            // Sixty percent black dims whatever is beneath the panel.
            panel.color = new Color(0, 0, 0, 0.6f);
            return panel;
        }
    }
}
