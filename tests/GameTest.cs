using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test is a fresh process of the game on its own save folder, in the example's scene.
public abstract class GameTest : IDisposable
{
  protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), "pullmytongue-tests", Guid.NewGuid().ToString("N"));
  protected GameScene scene;

  protected GameTest()
  {
    Environment.SetEnvironmentVariable("PULLMYTONGUE_DATA", saveFolder);
    CultureInfo.CurrentUICulture = new CultureInfo("en-US");
    Host.Reset();
  }

  public void Dispose()
  {
    Host.Reset();
    if (Directory.Exists(saveFolder)) Directory.Delete(saveFolder, true);
  }

  protected static GameManager Game { get { return GameManager.Instance; } }

  // Unity loads the first scene; each run on the same save folder is a new session. inspector edits the scene.
  protected GameManager StartGame(Action<GameManager> inspector = null)
  {
    Host.Reset();
    scene = GameScene.Build();
    // The seasons of the example's scene are not on, whatever today is.
    DateTime yesterday = DateTime.Now.AddDays(-1);
    SeasonManager.Instance.seasons[0].startMonth = SeasonManager.Instance.seasons[0].endMonth = yesterday.Month;
    SeasonManager.Instance.seasons[0].startDay = SeasonManager.Instance.seasons[0].endDay = yesterday.Day;
    if (inspector != null) inspector(Game);
    Host.Frames(1);
    return Game;
  }

  protected static void Seconds(float seconds) { Host.Frames((int)Math.Ceiling(seconds / Host.FrameTime)); }

  protected static string[] ActivePopups() { return UnityEngine.Object.FindObjectsOfType<Popup>().Select(p => p.popupID).ToArray(); }

  protected static void PlayLevel(string worldID, string levelID)
  {
    Game.currentWorldID = worldID;
    Game.currentLevelID = levelID;
  }

  // What a level's scene holds: its gameplay and solution managers, the character and a zapper.
  protected static GameObject LoadLevelScene(int steps = 4)
  {
    var level = new GameObject("Level");
    level.SetActive(false);
    var manager = GameScene.Child(level, "_GameplayManager");
    manager.AddComponent<GameplayManager>().backgroundCamera = GameScene.Add<Camera>(level, "BackgroundCamera");
    var solutions = manager.AddComponent<SolutionManager>();
    solutions.solutionSteps = Enumerable.Range(1, steps).Select(i => GameScene.Child(level, "Step" + i)).ToList();
    solutions.medalSolution = GameScene.Child(level, "MedalSolution");
    foreach (GameObject step in solutions.solutionSteps.Append(solutions.medalSolution)) step.SetActive(false);
    var character = GameScene.Child(level, "Character");
    character.AddComponent<Character>();
    var customization = character.AddComponent<CharacterCustomization>();
    customization.headJoint = GameScene.Child(character, "Head").transform;
    customization.headJoint.localPosition = new Vector3(0, 1, 0);
    GameScene.Add<CharacterAnimatorEvents>(character, "Rig");
    var zapper = GameScene.Child(level, "Zapper");
    zapper.AddComponent<Animation>();
    GameScene.Add<ZapperLine>(zapper, "Line");
    zapper.AddComponent<ZapperOverride>();
    level.SetActive(true);
    Host.Frames(1);
    return level;
  }
}
