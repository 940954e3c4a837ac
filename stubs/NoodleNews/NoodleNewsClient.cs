// NoodleNews stand-in (a news and cross-promotion service that can't be reached here): records the calls;
// it has no push campaign to show.
using System.Collections.Generic;

public static class NoodleNewsClient
{
  public static readonly List<string> calls = new List<string>();

  public static void StartSession(string platform) { calls.Add("StartSession " + platform); }

  public static bool ShowPushCampaign()
  {
    calls.Add("ShowPushCampaign");
    return false;
  }

  public static void ShowCreative() { calls.Add("ShowCreative"); }
}
