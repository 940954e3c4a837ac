/*
 * Tests view helper components against a scripted Unity host. Most tests build an inactive
 * GameObject, assign the component's fields and children, then activate it so its startup
 * callbacks run, and call Host.Frames when per-frame updates must run too. The assertions then
 * check transforms, sprite fill and size, material offsets, camera settings or banner text. The
 * last test instead starts the game, loads a level scene and drives the shared GameServiceManager
 * instance.
 */
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

public class ViewHelperTests : GameTest
{
  /// <summary>
  /// Starting inactive lets a test set every field before activation runs the added components'
  /// startup code.
  /// </summary>
  private static GameObject Inactive(string name)
  {
    var go = new GameObject(name);
    go.SetActive(false);
    return go;
  }

  [Fact]
  public void AnchorHandlerDropsItsAnchorsAndCameraAndPlacesByAnchorPoint()
  {
    var go = Inactive("Anchors");
    var handler = go.AddComponent<AnchorHandler>();
    handler.anchorCamera = GameScene.Add<Camera>(go, "AnchorCamera");
    handler.leftPoint = GameScene.Add<UIAnchor>(go, "Left").transform;
    handler.rightPoint = GameScene.Add<UIAnchor>(go, "Right").transform;
    handler.topPoint = GameScene.Add<UIAnchor>(go, "Top").transform;
    handler.bottomPoint = GameScene.Add<UIAnchor>(go, "Bottom").transform;
    handler.leftPoint.localPosition = new Vector3(-160, 0, 0);
    handler.rightPoint.localPosition = new Vector3(160, 0, 0);
    handler.topPoint.localPosition = new Vector3(0, 240, 0);
    handler.bottomPoint.localPosition = new Vector3(0, -240, 0);
    go.SetActive(true);
    // One frame runs startup, after which the child UIAnchor components and the anchorCamera
    // reference are expected to be gone.
    Host.Frames(1);

    Assert.Null(handler.leftPoint.GetComponent<UIAnchor>());
    Assert.True(handler.anchorCamera == null);
    // TopRight takes x from rightPoint (160) and y from topPoint (240) but keeps the input's z
    // (5); None returns the input unchanged. The resolutions 320 and 480 are the spans between
    // left/right (-160..160) and bottom/top (-240..240).
    Assert.Equal(new Vector3(160, 240, 5), handler.GetAnchorPoint(new Vector3(1, 2, 5), AnchorHandler.AnchorPoint.TopRight));
    Assert.Equal(new Vector3(-160, 0, 5), handler.GetAnchorPoint(new Vector3(1, 2, 5), AnchorHandler.AnchorPoint.Left));
    Assert.Equal(new Vector3(0, -240, 5), handler.GetAnchorPoint(new Vector3(1, 2, 5), AnchorHandler.AnchorPoint.Bottom));
    Assert.Equal(new Vector3(1, 2, 5), handler.GetAnchorPoint(new Vector3(1, 2, 5), AnchorHandler.AnchorPoint.None));
    Assert.Equal(320, handler.GetHorizontalResolution());
    Assert.Equal(480, handler.GetVerticalResolution());
  }

  [Fact]
  public void CenterIconAndLabelShiftsBothTowardTheNarrowerSide()
  {
    var go = Inactive("Button");
    var center = go.AddComponent<CenterIconAndLabel>();
    center.icon = GameScene.Add<UISprite>(go, "Icon");
    center.label = GameScene.Add<UILabel>(go, "Label");
    center.icon.SetDimensions(40, 40);
    center.label.SetDimensions(100, 40);
    center.icon.transform.localPosition = new Vector3(-30, 0, 0);
    center.label.transform.localPosition = new Vector3(30, 0, 0);
    // Centering runs on activation with no frame step: with widths 40 and 100, both items move by
    // -30, so the icon goes from -30 to -60 and the label from 30 to 0.
    go.SetActive(true);
    Assert.Equal(new Vector3(-60, 0, 0), center.icon.transform.localPosition);
    Assert.Equal(new Vector3(0, 0, 0), center.label.transform.localPosition);

    // After the label narrows to 40, an explicit CenterItems call is made, and with equal widths
    // the icon is expected back at -30.
    center.label.SetDimensions(40, 40);
    center.CenterItems();
    Assert.Equal(new Vector3(-30, 0, 0), center.icon.transform.localPosition);
  }

  [Fact]
  public void AnimateFillAndAnimateSizeDriveTheirSprite()
  {
    var go = Inactive("Bar");
    var sprite = go.AddComponent<UISprite>();
    var fill = go.AddComponent<AnimateFill>();
    var size = go.AddComponent<AnimateSize>();
    fill.fill = 0.7f;
    go.SetActive(true);
    Host.Frames(1);
    // After one frame the fill is still expected to be 0 even though 0.7 was requested.
    Assert.Equal(0f, sprite.fillAmount);

    fill.fill = 1.5f;
    size.size = new Vector2(30.7f, 12);
    Host.Frames(2);
    // A requested fill of 1.5 ends at 1, and a width of 30.7 ends as 30.
    Assert.Equal(1f, sprite.fillAmount);
    Assert.Equal(new Vector2(30, 12), sprite.localSize);
  }

  [Fact]
  public void AnimateUVOffsetsTheChosenMaterial()
  {
    var go = Inactive("Water");
    var renderer = go.AddComponent<Renderer>();
    renderer.sharedMaterials = new[] { new Material(), new Material() };
    var uv = go.AddComponent<AnimateUV>();
    uv.materialIndex = 1;
    // With index 1 and sharedMaterial set, only the second shared material receives the offset;
    // the first stays at zero.
    uv.sharedMaterial = true;
    uv.UVOffset = new Vector2(0.25f, 0.5f);
    go.SetActive(true);
    Host.Frames(1);
    Assert.Equal(new Vector2(0.25f, 0.5f), renderer.sharedMaterials[1].GetTextureOffset("_MainTex"));
    Assert.Equal(Vector2.zero, renderer.sharedMaterials[0].GetTextureOffset("_MainTex"));

    var own = Inactive("Sky");
    var ownRenderer = own.AddComponent<Renderer>();
    ownRenderer.sharedMaterials = new[] { new Material() };
    // With default settings, the offset is expected on the renderer's material and not on
    // sharedMaterial.
    own.AddComponent<AnimateUV>().UVOffset = new Vector2(1, 0);
    own.SetActive(true);
    Host.Frames(1);
    Assert.Equal(new Vector2(1, 0), ownRenderer.material.GetTextureOffset("_MainTex"));
    Assert.Equal(Vector2.zero, ownRenderer.sharedMaterial.GetTextureOffset("_MainTex"));
  }

  [Fact]
  public void CameraShadowAndBakeSettingsApplyOnAwake()
  {
    var go = Inactive("ShadowCamera");
    var camera = go.AddComponent<Camera>();
    var shadow = go.AddComponent<CameraShadow>();
    shadow.shadowShader = new Shader();
    var bake = go.AddComponent<BakeSettings>();
    bake.setPosition = true;
    bake.startPosition = new Vector3(3, 4, 5);
    // Activation alone, with no frame step, must apply the replacement shader and the start
    // position.
    go.SetActive(true);
    Assert.Same(shadow.shadowShader, camera.replacementShader);
    Assert.Equal(new Vector3(3, 4, 5), go.transform.localPosition);

    var unmoved = Inactive("Other");
    unmoved.transform.localPosition = new Vector3(1, 1, 1);
    // setPosition is left at its default here, and the expected result is that startPosition is
    // not applied.
    unmoved.AddComponent<BakeSettings>().startPosition = new Vector3(3, 4, 5);
    unmoved.SetActive(true);
    Assert.Equal(new Vector3(1, 1, 1), unmoved.transform.localPosition);
  }

  [Fact]
  public void AnimationEventsReachTheCharacterSoundAndTheAchievementBanner()
  {
    StartGame();
    LoadLevelScene();
    // Sending a sound event name to the character's animator events is expected to make that name
    // the last sound played.
    Object.FindObjectOfType<CharacterAnimatorEvents>().SendEvent("sfx_lick");
    Assert.Equal("sfx_lick", MasterAudio.soundsPlayed.Last());

    GameServiceManager services = GameServiceManager.Instance;
    services.UpdateAchievementProgress("ACHIEVEMENT_SOLUTION", true);
    services.UpdateAchievementProgress("ACHIEVEMENT_BONUSLEVEL", true);
    // With two achievements unlocked back to back, the banner shows the first one;
    // AchievementDisplayed then moves it on to the second, and progress for the first is reported
    // as 100.
    Assert.Equal("Used a solution", services.bannerLabel.text);
    Object.FindObjectOfType<AchievementShown>().AchievementDisplayed();
    Assert.Equal("Unlocked a bonus level", services.bannerLabel.text);
    Assert.Equal(100.0, Social.progress["ACHIEVEMENT_SOLUTION"]);
  }
}
