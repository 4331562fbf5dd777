using UnityEngine;

namespace Belravio
{
  /// <summary>
  /// シングルトンパターン オブジェクト
  /// </summary>
  public class Singleton<T> : MonoBehaviour
    where T : MonoBehaviour
  {
    /// <summary>
    /// 永続オブジェクトであるか
    /// </summary>
    [Tooltip("永続オブジェクト化フラグ")]
    public bool Persistent = false;

    // 実体
    protected static T instance;

    /// <summary>
    /// インスタンス
    /// </summary>
    public static T Instance
    {
      get
      {
        // Found lazily, so the first object FindObjectOfType returns becomes the instance.
        if (instance == null)
        {
          // インスタンスを探す
          instance = (T)FindObjectOfType(typeof(T));
        }
        return instance;
      }
    }

    /// <summary>
    /// GameObjectが、MonoBehaviourオブジェクトが読み込まれた際に、
    /// Instanceを設定し、Setupメソッドを呼び出し後、
    /// Persistantフラグが立っていたら、
    /// GameObject.DontDestroyOnLoadを実行する
    /// </summary>
    protected void Awake()
    {
      // Every other copy destroys itself, and only the surviving copy runs Setup. Persistent must
      // be set before Awake, so it is set in the inspector.
      if (this != Instance)
      {
        Destroy(gameObject);
        return;
      }

      if (Persistent)
      {
        DontDestroyOnLoad(gameObject);
      }
      Setup();
    }

    /// <summary>
    /// Awakeの中で一度だけ呼び出される初期化メソッド
    /// </summary>
    protected virtual void Setup()
    {
    }
  }
}
