// The start: does Unity's part of loading the first scene, then runs a few seconds of frames, taps the start
// button, and prints the worlds, the levels and what the UI shows.
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
  public static void Main()
  {
    GameScene scene = GameScene.Build();
    Host.Frames(20);
    scene.startButton.OnClick();
    Host.Frames(60);

    GameManager game = GameManager.Instance;
    Console.WriteLine("Session " + game.sessionCount + ", stars " + game.GetStarsCollected() + " of " + game.GetTotalStars()
      + ", medals " + game.GetMedalsCollected() + " of " + game.GetTotalMedals() + ", saves in " + Application.persistentDataPath);
    foreach (GameManager.World world in game.worlds)
    {
      Console.WriteLine(world.worldID + " \"" + world.worldName + "\" " + (world.unlocked ? "unlocked" : "locked, needs " + world.starsToUnlock + " stars"));
      foreach (GameManager.Level level in world.levels)
      {
        Console.WriteLine("  " + level.levelID + " \"" + Language.Get(level.levelID) + "\" " + (level.unlocked ? "unlocked" : "locked")
          + (level.unlocked && !game.IsLevelTimeUnlocked(level.levelID) ? " (time-locked until " + level.unlockTimeStamp + " UTC)" : "")
          + ", stars " + level.collectedStars);
      }
    }
    Console.WriteLine("Active menu: " + (UnityEngine.Object.FindObjectsOfType<Menu>().Select(m => m.menuID).FirstOrDefault() ?? "none"));
    Console.WriteLine("Active popup: " + (UnityEngine.Object.FindObjectsOfType<Popup>().Select(p => p.popupID).FirstOrDefault() ?? "none"));
    Console.WriteLine("Background at: " + scene.background.activePositionName);
  }
}
