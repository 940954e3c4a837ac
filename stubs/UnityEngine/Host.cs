// The host's part, standing in for what Unity itself does around the game's scripts: it holds the scene,
// runs the frames (Start, Update, coroutines), presses keys, sends OnApplicationPause and serves registered
// Resources. Reset starts a new process: empty scene, time zero, and the stand-ins' in-memory state cleared.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
  public static class Host
  {
    public const float FrameTime = 0.05f;

    internal static readonly List<GameObject> roots = new List<GameObject>();
    internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
    internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
    private static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
    private static readonly List<(MonoBehaviour owner, IEnumerator routine, float resumeAt)> coroutines = new List<(MonoBehaviour, IEnumerator, float)>();
    private static readonly List<(float at, Action action)> pending = new List<(float, Action)>();

    public static void Reset()
    {
      foreach (GameObject go in roots.ToArray()) go.MarkDestroyed();
      roots.Clear();
      resources.Clear();
      keysPressed.Clear();
      coroutines.Clear();
      pending.Clear();
      Time.time = 0;
      Time.deltaTime = 0;
      Messenger.Reset();
      Unibiller.Reset();
      DarkTonic.MasterAudio.MasterAudio.Reset();
      Heyzap.HeyzapAds.Reset();
      NoodleNewsClient.calls.Clear();
      Social.Reset();
      iOS.NotificationServices.CancelAllLocalNotifications();
      Analytics.Analytics.events.Clear();
      SceneManagement.SceneManager.loadedScenes.Clear();
      Application.openedURLs.Clear();
    }

    public static void RegisterResource(string path, Object asset)
    {
      if (asset is GameObject go && go.transform.parent == null)
      {
        bool was = go.activeInHierarchy;
        roots.Remove(go);
        go.inScene = false;
        go.ActiveChanged(was);
      }
      resources[path] = asset;
    }

    public static void PressKey(KeyCode key) { keysPressed.Add(key); }

    public static void ApplicationPause(bool paused)
    {
      foreach (MonoBehaviour mb in Behaviours()) mb.SendMessage("OnApplicationPause", paused);
    }

    public static void Frames(int count)
    {
      for (int i = 0; i < count; i++) Frame();
    }

    private static void Frame()
    {
      // Every frame advances time by exactly FrameTime, whereas Unity's frame time varies with the
      // frame rate.
      Time.deltaTime = FrameTime;
      Time.time += FrameTime;
      keysDown.UnionWith(keysPressed);
      keysPressed.Clear();
      List<MonoBehaviour> behaviours = Behaviours();
      foreach (MonoBehaviour mb in behaviours)
      {
        if (mb.isActiveAndEnabled && !mb.started)
        {
          mb.started = true;
          mb.SendMessage("Start");
        }
      }
      foreach (MonoBehaviour mb in behaviours)
        if (mb.isActiveAndEnabled && mb.started) mb.SendMessage("Update");
      foreach (var c in coroutines.ToArray())
      {
        coroutines.Remove(c);
        if (!c.owner || !c.owner.gameObject.activeInHierarchy) continue;
        if (Time.time < c.resumeAt) coroutines.Add(c);
        else Step(c.owner, c.routine);
      }
      foreach (var p in pending.Where(p => p.at <= Time.time).ToArray())
      {
        pending.Remove(p);
        p.action();
      }
      keysDown.Clear();
    }

    internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine) { Step(owner, routine); }

    private static void Step(MonoBehaviour owner, IEnumerator routine)
    {
      if (!routine.MoveNext()) return;
      // Any yielded value other than WaitForSeconds, a nested coroutine included, resumes on the
      // next frame here, whereas Unity waits for a yielded coroutine to finish.
      float resumeAt = routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
      coroutines.Add((owner, routine, resumeAt));
    }

    // Lets a stand-in answer later in game time, as a store or ad network does.
    internal static void Later(float seconds, Action action) { pending.Add((Time.time + seconds, action)); }

    internal static IEnumerable<GameObject> ActiveObjects()
    {
      var stack = new Stack<GameObject>(roots.AsEnumerable().Reverse());
      while (stack.Count > 0)
      {
        GameObject go = stack.Pop();
        if (!go.activeInHierarchy) continue;
        yield return go;
        for (int i = go.transform.children.Count - 1; i >= 0; i--) stack.Push(go.transform.children[i].gameObject);
      }
    }

    private static List<MonoBehaviour> Behaviours()
    {
      return ActiveObjects().SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
    }
  }
}
