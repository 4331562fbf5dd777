using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Main.Game
{
    /// <summary>
    /// The current point: the pulsing mark on the route's last point.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class CurrentPoint : MonoBehaviour
    {
        public Color Color
        {
            get { return GetComponent<Image>().color; }
            set { GetComponent<Image>().color = value; }
        }

        public void Play()
        {
            GetComponent<Image>().raycastTarget = false;
            transform.DOScale(1.3f, 0.5f).SetLoops(-1, LoopType.Yoyo);
        }
    }
}
