// Engine stand-in, not Unity: scene loading (records the scene's name; scenes are not written), the game
// services sign-in (Social: records each report), the device's local notifications (records them), Analytics
// (records the events), and the ads package's MiniJSON, which hands on to System.Text.Json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.SceneManagement
{
  public struct Scene
  {
    public string name;
  }

  public static class SceneManager
  {
    public static readonly List<string> loadedScenes = new List<string>();

    public static void LoadScene(string sceneName) { loadedScenes.Add(sceneName); }
    public static Scene GetActiveScene() { return new Scene { name = loadedScenes.LastOrDefault() ?? "" }; }
  }
}

namespace UnityEngine
{
  public static class Social
  {
    public static readonly Dictionary<string, double> progress = new Dictionary<string, double>();
    public static readonly Dictionary<string, long> scores = new Dictionary<string, long>();

    public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
    {
      Social.progress[achievementID] = progress;
      callback?.Invoke(true);
    }

    public static void ReportScore(long score, string board, Action<bool> callback)
    {
      scores[board] = score;
      callback?.Invoke(true);
    }

    internal static void Reset()
    {
      progress.Clear();
      scores.Clear();
    }
  }
}

namespace UnityEngine.iOS
{
  public class LocalNotification
  {
    public DateTime fireDate;
    public string alertBody;
  }

  public static class NotificationServices
  {
    private static readonly List<LocalNotification> scheduled = new List<LocalNotification>();

    public static LocalNotification[] scheduledLocalNotifications { get { return scheduled.ToArray(); } }
    public static void ScheduleLocalNotification(LocalNotification notification) { scheduled.Add(notification); }
    public static void CancelAllLocalNotifications() { scheduled.Clear(); }
  }
}

namespace UnityEngine.Analytics
{
  public static class Analytics
  {
    public static readonly List<KeyValuePair<string, IDictionary<string, object>>> events = new List<KeyValuePair<string, IDictionary<string, object>>>();

    /// <summary>
    /// Here the call returns nothing, whereas Unity's CustomEvent returns an AnalyticsResult.
    /// </summary>
    public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
    {
      events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
    }
  }
}

namespace UnityEngine.Advertisements.MiniJSON
{
  public static class Json
  {
    // Objects become Dictionary<string, object>, arrays List<object>, whole numbers long, other numbers double.
    public static object Deserialize(string json)
    {
      // A null string makes JsonDocument.Parse throw here, whereas MiniJSON's Deserialize returns
      // null for null input.
      using (JsonDocument document = JsonDocument.Parse(json)) return Convert(document.RootElement);
    }

    private static object Convert(JsonElement e)
    {
      switch (e.ValueKind)
      {
        case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
        case JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
        case JsonValueKind.Number: return e.TryGetInt64(out long whole) ? whole : (object)e.GetDouble();
        case JsonValueKind.String: return e.GetString();
        case JsonValueKind.True: return true;
        case JsonValueKind.False: return false;
        default: return null;
      }
    }
  }
}
