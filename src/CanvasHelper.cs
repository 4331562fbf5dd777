/*
 * Stores the Canvas and CanvasScaler of its object in static fields during Awake and exposes the
 * scaler's reference resolution as Size. Size can only be read after such an Awake has run, and it
 * reflects the instance that woke last.
 */
using UnityEngine.UI;
using UnityEngine;

public class CanvasHelper : MonoBehaviour
{
    private static Canvas canvas;
    private static CanvasScaler scaler;


    public void Awake()
    {
        canvas = GetComponent<Canvas>();
        scaler = GetComponent<CanvasScaler>();
    }

    public static Vector2 Size
    {
        get
        {
            return scaler.referenceResolution;
        }
    }
}
