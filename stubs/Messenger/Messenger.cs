// Advanced C# Messenger replacement, not the original script: named broadcasts that reach every listener added
// under that name with the same argument types.
using System;
using System.Collections.Generic;

public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);

public static class Messenger
{
  private static readonly Dictionary<string, List<Delegate>> listeners = new Dictionary<string, List<Delegate>>();
  private static readonly HashSet<string> permanentMessages = new HashSet<string>();

  public static void MarkAsPermanent(string eventType) { permanentMessages.Add(eventType); }

  public static void AddListener<T>(string eventType, Callback<T> handler) { Add(eventType, handler); }
  public static void AddListener<T, U>(string eventType, Callback<T, U> handler) { Add(eventType, handler); }

  public static void Broadcast<T>(string eventType, T arg1)
  {
    foreach (Delegate d in Listeners(eventType)) (d as Callback<T>)?.Invoke(arg1);
  }

  public static void Broadcast<T, U>(string eventType, T arg1, U arg2)
  {
    foreach (Delegate d in Listeners(eventType)) (d as Callback<T, U>)?.Invoke(arg1, arg2);
  }

  /// <summary>
  /// Handlers with different signatures can share a name here, and a broadcast skips the
  /// non-matching ones, whereas Advanced C# Messenger throws on such a mismatch.
  /// </summary>
  private static void Add(string eventType, Delegate handler)
  {
    if (!listeners.ContainsKey(eventType)) listeners[eventType] = new List<Delegate>();
    listeners[eventType].Add(handler);
  }

  private static Delegate[] Listeners(string eventType)
  {
    return listeners.TryGetValue(eventType, out List<Delegate> list) ? list.ToArray() : new Delegate[0];
  }

  internal static void Reset()
  {
    listeners.Clear();
    permanentMessages.Clear();
  }
}
