// MasterAudio stand-in (an audio device; not the DarkTonic package): keeps the volume, the mutes and the sounds
// asked for, readable, and plays nothing.
using System.Collections.Generic;

namespace DarkTonic.MasterAudio
{
  public static class MasterAudio
  {
    public static float MasterVolumeLevel = 1f;
    public static bool PlaylistsMuted;
    public static bool EverythingMuted;
    public static readonly List<string> soundsPlayed = new List<string>();

    public static void MuteAllPlaylists() { PlaylistsMuted = true; }
    public static void UnmuteAllPlaylists() { PlaylistsMuted = false; }
    public static void MuteEverything() { EverythingMuted = true; }
    public static void UnmuteEverything() { EverythingMuted = false; }
    public static void PlaySound(string sType) { soundsPlayed.Add(sType); }

    internal static void Reset()
    {
      MasterVolumeLevel = 1f;
      PlaylistsMuted = false;
      EverythingMuted = false;
      soundsPlayed.Clear();
    }
  }
}
