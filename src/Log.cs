/*
 * Thin wrappers over Unity's Debug logging for plain, formatted and comma-joined messages at info,
 * warning and error level. Every method carries Conditional attributes for DEVELOPMENT_BUILD and
 * UNITY_EDITOR. Where neither symbol is defined, the compiler drops the calls, including the
 * evaluation of their arguments.
 */
using System.Diagnostics;
using System.Text;
using UnityEngine;
using Debug = UnityEngine.Debug;

public static class Log
{
  /// <summary>Debug.LogFormat</summary>
  [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
  public static void D(string format, params object[] args)
  {
    // Arguments go straight to LogFormat, so a placeholder without a matching argument makes
    // formatting fail.
    Debug.LogFormat(format, args);
  }

  /// <summary>メッセージをカンマ区切りで連結します</summary>
  [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
  public static void T(params object[] messages)
  {
    // Messages are joined with ", " and no trailing separator: T(1, "a", null) logs "1, a, "
    // because StringBuilder appends nothing for null.
    var sb = new StringBuilder();
    for (var i = 0; i < messages.Length; i++)
    {
      sb.Append(messages[i]);
      if (i < messages.Length - 1)
      {
        sb.Append(", ");
      }
    }
    Debug.Log(sb.ToString());
  }

  /// <summary>Debug.LogWarning</summary>
  [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
  public static void W(object message)
  {
    // The object overload lets Unity turn the message into text itself.
    Debug.LogWarning(message);
  }

  /// <summary>Debug.LogWarning</summary>
  [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
  public static void W(string message)
  {
    Debug.LogWarning(message);
  }

  /// <summary>Debug.LogWarningFormat</summary>
  [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
  public static void W(string format, params object[] args)
  {
    Debug.LogWarningFormat(format, args);
  }

  /// <summary>Debug.LogError</summary>
  [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
  public static void E(object message)
  {
    Debug.LogError(message);
  }

  /// <summary>Debug.LogError</summary>
  [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
  public static void E(string message)
  {
    Debug.LogError(message);
  }

  /// <summary>Debug.LogErrorFormat</summary>
  [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
  public static void E(string format, params object[] args)
  {
    Debug.LogErrorFormat(format, args);
  }
}
