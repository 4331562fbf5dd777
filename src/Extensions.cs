/*
 * Extension methods that shorten common Unity calls in the UI code, for text, components, lists,
 * transforms and rect transforms.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class TextExtensions
{
    public static void Clear(this Text text)
    {
        text.text = string.Empty;
    }
}

public static class ComponentExtensions
{
    public static void SetActive(this Component component, bool value)
    {
        component.gameObject.SetActive(value);
    }
}

public static class ListExtensions
{
    public static T Random<T>(this IList<T> list)
    {
        // Random.Range with ints excludes its maximum, so the index runs from 0 to Count - 1.
        return list[UnityEngine.Random.Range(0, list.Count)];
    }
}

public static class TransformExtensions
{
    public static void DestroyChildren(this Transform transform)
    {
        foreach (Transform child in transform)
        {
            // Destroy takes effect at the end of the frame, so removing children does not disturb
            // this loop.
            Object.Destroy(child.gameObject);
        }
    }
}

public static class RectTransformExtensions
{
    public static void Position(this RectTransform rectTransform, float x, float y)
    {
        rectTransform.localPosition = new Vector3(x, y, rectTransform.localPosition.z);
    }

    public static bool IsContainsMousePoint(this RectTransform rectTransform)
    {
        return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, Input.mousePosition, Camera.main);
    }
}
