// Heyzap stand-in (an ad network that can't be reached here): a fetched ad is available; showing one calls its
// display listener as the network would, over game time: an interstitial "show", then "hide" after 5 seconds;
// a rewarded video "show", then "incentivized_result_complete" and "hide" after 15 seconds.
// GetRemoteData gives RemoteData, what the host set, else "".
using System.Collections.Generic;
using UnityEngine;

namespace Heyzap
{
  public static class HeyzapAds
  {
    public static string RemoteData = "";
    public static string PublisherId;

    public static void Start(string publisherId, int options) { PublisherId = publisherId; }
    public static string GetRemoteData() { return RemoteData ?? ""; }

    internal static void Reset()
    {
      RemoteData = "";
      PublisherId = null;
      HZInterstitialAd.Reset();
      HZIncentivizedAd.Reset();
      HZBannerAd.Reset();
    }
  }

  public class HZShowOptions
  {
    public string Tag;
  }

  public class HZBannerShowOptions
  {
    public string Position;
  }

  public static class HZInterstitialAd
  {
    public delegate void AdDisplayListener(string state, string tag);

    private static AdDisplayListener listener;
    private static readonly HashSet<string> fetched = new HashSet<string>();
    public static readonly List<string> shown = new List<string>();

    public static void SetDisplayListener(AdDisplayListener displayListener) { listener = displayListener; }
    /// <summary>
    /// The ad is ready at once and no "available" state is sent, whereas Heyzap reports a finished
    /// fetch to the display listener as "available".
    /// </summary>
    public static void Fetch(string tag) { fetched.Add(tag); }
    public static bool IsAvailable(string tag) { return fetched.Contains(tag); }

    public static void ShowWithOptions(HZShowOptions options)
    {
      if (!fetched.Remove(options.Tag)) return;
      shown.Add(options.Tag);
      listener?.Invoke("show", options.Tag);
      Host.Later(5f, () => listener?.Invoke("hide", options.Tag));
    }

    internal static void Reset()
    {
      listener = null;
      fetched.Clear();
      shown.Clear();
    }
  }

  public static class HZIncentivizedAd
  {
    public delegate void AdDisplayListener(string state, string tag);

    private static AdDisplayListener listener;
    private static bool fetched;
    public static int shownCount;

    public static void SetDisplayListener(AdDisplayListener displayListener) { listener = displayListener; }
    /// <summary>
    /// As with interstitials, no "available" state reaches the listener here, unlike Heyzap.
    /// </summary>
    public static void Fetch() { fetched = true; }
    public static bool IsAvailable() { return fetched; }

    public static void Show()
    {
      if (!fetched) return;
      fetched = false;
      shownCount++;
      listener?.Invoke("show", "");
      Host.Later(15f, () =>
      {
        listener?.Invoke("incentivized_result_complete", "");
        listener?.Invoke("hide", "");
      });
    }

    internal static void Reset()
    {
      listener = null;
      fetched = false;
      shownCount = 0;
    }
  }

  public static class HZBannerAd
  {
    public delegate void AdDisplayListener(string state, string tag);

    private static AdDisplayListener listener;
    public static bool Showing;

    public static void SetDisplayListener(AdDisplayListener displayListener) { listener = displayListener; }

    public static void ShowWithOptions(HZBannerShowOptions options)
    {
      Showing = true;
      listener?.Invoke("show", "");
    }

    public static void Hide() { Showing = false; }
    public static void Destroy() { Showing = false; }

    internal static void Reset()
    {
      listener = null;
      Showing = false;
    }
  }
}
