/*
 * A recommendation list cell that shows a title, a subtitle and an icon downloaded from a URL. It
 * reports taps through OnClickEvent, passing itself as the argument. It starts fully transparent
 * and fades in over 0.4 seconds in Start. SetIcon stores the URL and starts a download, and each
 * call also registers its own cleanup for when the object is destroyed.
 */
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable CheckNamespace
/// <summary>
/// おすすめボタンセル
/// </summary>
public class RecommendCellButton : MonoBehaviour
{
    [SerializeField] private Text titleText;
    [SerializeField] private Text subTitleText;
 
    [SerializeField] private RawImage IconImage;

    [SerializeField] private CanvasGroup canvasGroup;

    /// <summary>
    /// ストアURL
    /// </summary>
    public string StoreUrl { get; set; }

    /// <summary>
    /// アイコンURL
    /// </summary>
    private string iconUrl;

    /// <summary>
    /// トラッキングID
    /// </summary>
    public string TrackindId { get; set; }

    /// <summary>
    /// アイコンをフェッチしたか
    /// </summary>
    private bool isFetchIconComplete;

    public event System.Action<RecommendCellButton> OnClickEvent;

    private void Awake()
    {
        // Texts are cleared and the cell is made transparent in Awake, so it stays blank until it
        // is filled and faded in.
        titleText.Clear();
        subTitleText.Clear();
        
        canvasGroup.alpha = 0;
    }

    private void Start()
    {
        canvasGroup.DOFade(1, 0.4f);
    }

    private void OnEnable()
    {
    }

    /// <summary>
    /// ボタンクリックイベント通知
    /// </summary>
    public void OnClick()
    {
        // The cell passes itself so that one handler can serve many cells and read StoreUrl or
        // TrackindId from the sender.
        if (OnClickEvent != null)
        {
            OnClickEvent(this);
        }
    }

    public void SetTitleText(string text)
    {
        titleText.text = text;
    }

    public void SetSubTitlteText(string text)
    {
        subTitleText.text = text;
    }

    public void SetIcon(string url)
    {
        iconUrl = url;
        FetchIcon();
    }

    /// <summary>
    /// アイコンフェッチ処理
    /// </summary>
    private void FetchIcon()
    {
        var observableWWW = ObservableWWW.GetWWW(iconUrl)
            .CatchIgnore((WWWErrorException exception) =>
            {
                // A download error is sent as an exception log and then swallowed, so the icon
                // stays as it was.
                GAWrapper.LogException(exception.Message);
            })
            .Subscribe(www =>
            {
                // Only textures this cell downloaded are destroyed before being replaced; the
                // texture the image started with is left alone.
                if (isFetchIconComplete)
                {
                    Destroy(IconImage.texture);
                }
                isFetchIconComplete = true;
                IconImage.texture = www.textureNonReadable;
                www.Dispose();
            });

        // On destruction the pending download is cancelled, listeners are dropped and any
        // downloaded texture is destroyed, since textures created at run time are not freed with
        // the object.
        this.OnDestroyAsObservable()
            .CatchIgnore((WWWErrorException exception) =>
            {
            })
            .Subscribe(_ =>
            {
                observableWWW.Dispose();
                OnClickEvent = null;
                if (isFetchIconComplete)
                {
                    Destroy(IconImage.texture);
                }
            });
    }
}
