/*
 * Exercises the rules and edge cases beneath the example's scenes, save files and helpers, each
 * fact checking results traced by hand. Scene tests first call Play.Start, which resets the engine
 * and console capture and boots a scene, then feed clicks, moves and waited frames through Play
 * before reading components found in the scene. Helper tests only reset the engine, which fixes
 * the screen at 800 by 600 pixels as the rect numbers below show. All tests share Play's static
 * state, so test parallelization is turned off for the assembly.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LanreTec;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths the jobs rest on.</summary>
public class RuleTests
{
    /// <summary>
    /// Each call makes its own temp directory, so tests never touch each other's save files.
    /// </summary>
    static string TempFile(string name) { return Path.Combine(Directory.CreateTempSubdirectory().FullName, name); }

    /// <summary>
    /// Level i holds i + 1 apples and is unlocked, so Scores(2) gives level 1 two apples, as
    /// checked below.
    /// </summary>
    static ScoreManager.Datas Scores(int levels)
    {
        ScoreManager.Datas datas = new ScoreManager.Datas();
        for (int i = 0; i < levels; i++) datas.List.Add(new ScoreManager.ScoreData(i, i + 1, true));
        return datas;
    }

    [Fact]
    public void ArchiverBinaryRoundTripsAndReportsMissingDamagedAndForeignFiles()
    {
        bool ok;
        string error;
        string path = TempFile("apple.dat");
        Archiver.Save(Scores(2), path, out ok, out error);
        Assert.True(ok);
        ScoreManager.Datas back = Archiver.Load<ScoreManager.Datas>(path, out ok, out error);
        Assert.True(ok);
        Assert.Equal(2, back.FindByLevelIdx(1).nAppleGot);

        // A missing file is not an error: the load returns null but reports success.
        Assert.Null(Archiver.Load<ScoreManager.Datas>(path + ".missing", out ok, out error));
        Assert.True(ok);

        File.WriteAllText(path, "damaged");
        Assert.Null(Archiver.Load<ScoreManager.Datas>(path, out ok, out error));
        Assert.False(ok);
        Assert.NotEmpty(error);

        // A Version saved through the overload without out parameters is refused as "Type not
        // allowed" even when it is loaded back as Version.
        Archiver.Save(new System.Version(1, 2), path);
        Assert.Null(Archiver.Load<ScoreManager.Datas>(path, out ok, out error));
        Assert.False(ok);
        Assert.Contains("Type not allowed", error);
        Assert.Null(Archiver.Load<System.Version>(path, out ok, out error));
        Assert.Contains("Type not allowed", error);
    }

    [Fact]
    public void ArchiverXmlRoundTripsAndReportsMissingAndDamagedFiles()
    {
        bool ok;
        string error;
        string path = TempFile("sound.conf");
        Archiver.SaveXml(0.7f, path);
        Assert.Equal(0.7f, Archiver.LoadXml<float>(path, out ok, out error));
        Assert.True(ok);
        // As with the binary load, a missing XML file gives the type's default, 0 here, and
        // success.
        Assert.Equal(0f, Archiver.LoadXml<float>(path + ".missing", out ok, out error));
        Assert.True(ok);
        // An unclosed element must make the load fail and fill in the error text.
        File.WriteAllText(path, "<float>");
        Archiver.LoadXml<float>(path, out ok, out error);
        Assert.False(ok);
        Assert.NotEmpty(error);
    }

    [Fact]
    public void ScoreManagerKeepsTheBestRefusesUnknownLevelsAndDiscardsASaveOfAnotherLevelCount()
    {
        Play.Start(1);
        ScoreManager scores = Play.Find<ScoreManager>();
        // Score 2 followed by score 1 leaves 2, since only a better count replaces the stored one.
        scores.ChangeScore(0, 2);
        scores.ChangeScore(0, 1);
        Assert.Equal(2, scores.ScoreList.FindByLevelIdx(0).nAppleGot);
        // The scene has three levels, indexes 0 to 2, so index 3 is refused by both calls.
        Assert.False(scores.ChangeScore(3, 1));
        Assert.False(scores.UnlockLevel(3));

        // A two-level save is written to the folder the next boot reads; because the scene has
        // three levels, the saved list is dropped, leaving level 1 locked and level 0 at zero
        // apples, not the saved one apple.
        Archiver.Save(Scores(2), Path.Combine(Play.Data, "apple.dat"));
        Play.Start(1, Play.Data);
        ScoreManager.Datas fresh = Play.Find<ScoreManager>().ScoreList;
        Assert.Equal(3, fresh.List.Count);
        Assert.False(fresh.FindByLevelIdx(1).bUnlocked);
        Assert.Equal(0, fresh.FindByLevelIdx(0).nAppleGot);
    }

    [Fact]
    public void RequireCollectedItemNeedsEveryRequiredItem()
    {
        Play.Start(2);
        RequireCollectedItem door = Play.Named("Door").GetComponent<RequireCollectedItem>();
        // CheckRequirement is non-public and is reached by reflection, so renaming it or changing
        // its parameters breaks this test at run time.
        MethodInfo check = typeof(RequireCollectedItem).GetMethod("CheckRequirement", BindingFlags.Instance | BindingFlags.NonPublic);
        GameObject key = Play.Named("Key"), apple = Play.Named("Apple");
        Assert.False((bool)check.Invoke(door, new object[] { new List<GameObject> { apple } }));
        Assert.True((bool)check.Invoke(door, new object[] { new List<GameObject> { apple, key } }));
        // With no required items set, even an empty list of collected items passes.
        door.requiredItems = null;
        Assert.True((bool)check.Invoke(door, new object[] { new List<GameObject>() }));
    }

    /// <summary>Starts Level1 with an obstacle just right of the walker; returns its direction after a while.</summary>
    static int DirectionAfterObstacle(string tag, float bottom, bool moving)
    {
        Play.Start(2);
        GameObject block = new GameObject("Block") { tag = tag };
        // The top edge always sits at y = -1 and the bottom at the given value; for bottom -3 the
        // centre is (-3 - 1) / 2 = -2 and the height is -1 + 3 = 2.
        block.transform.position = new Vector3(-0.9f, (bottom - 1) / 2, 0);
        block.transform.localScale = new Vector3(0.5f, -1 - bottom, 1);
        block.AddComponent<BoxCollider>();
        // A moving block gets a rigidbody and Wall2, spanning x -0.65 to -0.15, right behind it,
        // so it cannot be pushed out of the way.
        if (moving)
        {
            block.AddComponent<Rigidbody>();
            GameObject wall = new GameObject("Wall2");
            wall.transform.position = new Vector3(-0.4f, -2, 0);
            wall.transform.localScale = new Vector3(0.5f, 2, 1);
            wall.AddComponent<BoxCollider>();
        }
        Play.Click(48, 48);
        Play.Wait(40);
        return Play.Named("Player").GetComponent<CharacterController2D>().GetMovingDirection();
    }

    [Fact]
    public void WalkerTurnsAtSteepContactsRespawnOnlyFromBelowAndWhenStuck()
    {
        // A plain wall turns the walker; a Respawn block reaching down to -3.2 leaves it heading
        // right, while one ending at -2.9 turns it like a wall; a blocked movable block turns it
        // too.
        Assert.Equal(-1, DirectionAfterObstacle("Untagged", -3f, false));
        Assert.Equal(1, DirectionAfterObstacle("Respawn", -3.2f, false));
        Assert.Equal(-1, DirectionAfterObstacle("Respawn", -2.9f, false));
        Assert.Equal(-1, DirectionAfterObstacle("Untagged", -3f, true));
    }

    [Fact]
    public void LeavingTheLevelLimitsResetsTheGame()
    {
        Play.Start(2);
        GameObject player = Play.Named("Player");
        Play.Click(48, 48);
        // Moving the player to x = 9 takes it past the level limits, so one frame later it is back
        // at its start and the start button is drawn again.
        player.transform.position = new Vector3(9, -2.5f, 0);
        Play.Wait(1);
        Assert.Equal(new Vector3(-2, -2.5f, 0), player.transform.position);
        Assert.NotNull(Play.Drawn("Button StartButton"));
    }

    [Fact]
    public void AInputClicksOnlyWithinTheToleranceAndRaisesEachEdgeOnce()
    {
        Play.Start(2);
        AInput input = Play.Find<AInput>();
        int clicks = 0, presses = 0, releases = 0;
        input.OnClick += () => clicks++;
        input.OnMainButtonPressed += () => presses++;
        input.OnMainButtonReleased += () => releases++;
        // A 10 pixel drag still counts as a click but a 40 pixel one does not, while both presses
        // and releases are raised once each: 1 click, 2 presses, 2 releases.
        Play.Press(300, 100);
        Play.Move(310, 100);
        Play.Move(310, 100);
        Play.Release();
        Play.Press(300, 100);
        Play.Move(340, 100);
        Play.Move(340, 100);
        Play.Release();
        Play.Wait(2);
        Assert.Equal(new[] { 1, 2, 2 }, new[] { clicks, presses, releases });
    }

    [Fact]
    public void InputScrollingReadsAndClearsTheDragAmount()
    {
        Play.Start(2);
        InputScrollingCtrl scrolling = Play.Find<InputScrollingCtrl>();
        Play.Press(300, 100);
        Play.Move(300, 150);
        Play.Move(300, 150);
        Assert.True(scrolling.isScrolling);
        // Dragging from y 100 to 150 gives -50, and reading the value again gives 0, because a
        // read clears it.
        Assert.Equal(-50f, scrolling.yScroll);
        Assert.Equal(0f, scrolling.yScroll);
    }

    [Fact]
    public void RaycastManagerCallsEachFrameAndDuringClickEntriesUntilRemoved()
    {
        Play.Start(2);
        // The manager is made through Play so its input and camera are set before it wakes.
        RaycastManager raycasts = Play.AddRaycastManager(Play.Find<AInput>());
        Collider plank = Play.Named("Plank").collider;
        int frames = 0, held = 0;
        // The handler is kept in a variable so that the same delegate can later be handed to
        // RemoveRaycastHit.
        RaycastManager.OnRaycastHitHandler eachFrame = (ref RaycastHit hit) => frames++;
        raycasts.AddRaycastHit(plank, (ref RaycastHit hit) => held++, RaycastManager.CheckType.EachFrameDuringClick);
        // Screen point (725, 330) lies over the plank's collider in this scene.
        Play.Press(725, 330);
        Play.Move(725, 330);
        Play.Release();
        Play.Wait(3);
        Assert.Equal(3, held);
        raycasts.AddRaycastHit(plank, eachFrame, RaycastManager.CheckType.EachFrame);
        Play.Wait(3);
        Assert.Equal(3, frames);
        Assert.Equal(6, held);
        // Once its entry is removed, the each-frame count stays at 3 over the next three frames.
        raycasts.RemoveRaycastHit(plank, eachFrame);
        Play.Wait(3);
        Assert.Equal(3, frames);
        Assert.Equal(6, held);
    }

    [Fact]
    public void AlarmWarnsOnceAfterItsTimeAndStaysOffOnceFired()
    {
        Alarm alarm = new Alarm();
        int warnings = 0;
        alarm.OnWarn += (s, e) => warnings++;
        alarm.Start(1f);
        // Paused time does not count, so 0.6 s plus the first 0.5 s reaches 1.1 s, past the 1 s
        // alarm; later updates and a second Resume raise no further warning.
        alarm.Update(0.6f);
        alarm.Pause();
        alarm.Update(1f);
        Assert.Equal(0, warnings);
        alarm.Resume();
        alarm.Update(0.5f);
        alarm.Update(0.5f);
        alarm.Resume();
        alarm.Update(5f);
        Assert.Equal(1, warnings);
        Assert.False(alarm.IsActivated);
    }

    static GUIElem Elem(float width, float height, Texture2D texture, GUIElem.RatioType ratio, bool keepRatio = true)
    {
        // keepRatioFromTexture is on exactly when a texture is given, and all limits start off.
        return new GUIElem
        {
            vSize = new Vector2(width, height), texture = texture, ratioLock = ratio, keepRatio = keepRatio, keepRatioFromTexture = texture != null,
            anchorData = new GUIElem.AnchorData(),
            min = new GUIElem.VectorLimit { x = new GUIElem.Limit(), y = new GUIElem.Limit() },
            max = new GUIElem.VectorLimit { x = new GUIElem.Limit(), y = new GUIElem.Limit() }
        };
    }

    [Fact]
    public void GUIElemAnchorsLocksRatiosAndAppliesLimits()
    {
        EngineHost.Reset();
        Texture2D wide = new Texture2D(64, 32);
        GUIElem corner = Elem(0.2f, 0.2f, null, GUIElem.RatioType.Width, false);
        corner.anchorData = new GUIElem.AnchorData { vAnchor = Vector2.one, horizontalAnchorType = GUIElem.AnchorTypeHor.Right, verticalAnchorType = GUIElem.AnchorTypeVer.Bottom };
        // Anchored bottom-right at (1, 1): x = 800 - 160 = 640 and y = 600 - 120 = 480.
        Assert.Equal("(640, 480, 160, 120)", corner.GetGUIRect().ToString());
        // The 64 by 32 texture keeps 2:1, so width 0.2 × 800 = 160 gives height 80, centred at
        // (400 - 80, 300 - 40).
        Assert.Equal("(320, 260, 160, 80)", Elem(0.2f, 0.5f, wide, GUIElem.RatioType.Width).GetGUIRect().ToString());
        // Locking height instead: 0.2 × 600 = 120 high, 240 wide, centred at (280, 240).
        Assert.Equal("(280, 240, 240, 120)", Elem(0.5f, 0.2f, wide, GUIElem.RatioType.Height).GetGUIRect().ToString());

        GUIElem small = Elem(0.01f, 0.01f, wide, GUIElem.RatioType.Width);
        // An 8 pixel width is raised to the texture's own 64 by 32, centred at (368, 284).
        small.min.x.useLimit = small.min.x.useTextureLimit = true;
        Assert.Equal("(368, 284, 64, 32)", small.GetGUIRect().ToString());
        GUIElem big = Elem(0.5f, 0.5f, wide, GUIElem.RatioType.Width);
        big.max.x.useLimit = true;
        big.max.x.pixelLimitValue = 100;
        Assert.Equal(100f, big.GetGUIRect().width, 3);

        GUIElem child = Elem(0.5f, 0.5f, null, GUIElem.RatioType.Width, false);
        child.Parent = corner;
        // Sizes are relative to the parent's 160 by 120 rect, so 80 by 60 centred in it: x = 640 +
        // 80 - 40 = 680 and y = 480 + 60 - 30 = 510.
        Assert.Equal("(680, 510, 80, 60)", child.GetGUIRect().ToString());
        child.max.x.useLimit = true;
        child.max.x.pixelLimitValue = 40;
        Assert.Equal(40f, child.GetGUIRect().width, 3);
    }

    [Fact]
    public void HSBColorConvertsBothWaysAndLerpsTheShortWayRound()
    {
        HSBColor orange = HSBColor.FromColor(new Color(1, 0.5f, 0));
        Assert.Equal(30f / 360f, orange.h, 4);
        Assert.Equal(1f, orange.s);
        Assert.Equal(0.5f, orange.ToColor().g, 4);
        // A hue outside 0 to 1 converts to opaque black.
        Assert.Equal(new Color(0, 0, 0, 1), new HSBColor(1.5f, 1, 1).ToColor());

        // Halfway from 350° to 10° must land near 0°, not 180°.
        HSBColor mid = HSBColor.Lerp(new HSBColor(350f / 360f, 1, 1), new HSBColor(10f / 360f, 1, 1), 0.5f);
        Assert.True(mid.h < 0.01f || mid.h > 0.99f);
        // From black, hue and saturation are taken from the other colour and only brightness is
        // blended, 0 to 1 giving 0.5.
        HSBColor fromBlack = HSBColor.Lerp(new HSBColor(0.5f, 0, 0), new HSBColor(0.25f, 0.8f, 1), 0.5f);
        Assert.Equal(0.25f, fromBlack.h);
        Assert.Equal(0.8f, fromBlack.s);
        Assert.Equal(0.5f, fromBlack.b);
    }

    [Fact]
    public void Texture2DToolsTintAndHighlightReadableTexturesOnly()
    {
        EngineHost.Reset();
        Texture2D texture = new Texture2D(8, 8) { name = "Art" };
        texture.SetPixel(4, 4, new Color(1, 0, 0, 1));
        // Tinting the red pixel blue yields opaque blue.
        Color tinted = texture.Tint(new Color(0, 0, 1)).GetPixel(4, 4);
        Assert.Equal(new Color(0, 0, 1, 1), tinted);
        Texture2D outlined = texture.Highlight(new Color(0, 1, 0), 1, 0, 0.2f);
        // A one pixel outline paints the neighbour (5, 5) green and leaves the pixel (4, 4) red.
        Assert.Equal(new Color(0, 1, 0, 1), outlined.GetPixel(5, 5));
        Assert.Equal(new Color(1, 0, 0, 1), outlined.GetPixel(4, 4));

        StringWriter log = new StringWriter();
        System.Console.SetOut(log);
        // Making the texture unreadable makes both tools return null and log a hint naming the
        // texture.
        texture.Apply(false, true);
        Assert.Null(texture.Tint(Color.white));
        Assert.Null(texture.Highlight(Color.white, 1, 0, 0));
        Assert.Contains("Enable 'Read/Write Enabled' for texture 'Art'", log.ToString());
    }

    [Fact]
    public void LanreTecMathConversionsAndWalksGiveTheirStatedResults()
    {
        EngineHost.Reset();
        // Each component of the first vector is moved by 360 to lie nearest the second: 10 to 370
        // near 350, 350 to -10 near 10, and 10 stays, being near 20.
        Assert.Equal(new Vector3(370, -10, 10), LanreTec.Math.GetNearestAngle(new Vector3(10, 350, 10), new Vector3(350, 10, 20)));
        // With 800 by 600: 0.1 × 800 = 80 and 0.2 × 600 = 120, with no vertical flip.
        Assert.Equal("(80, 120, 400, 300)", Conversions.ConvertViewportToScreenCoordinates(new Rect(0.1f, 0.2f, 0.5f, 0.5f)).ToString());
        Assert.Equal(new Vector2(0.5f, 0.5f), Conversions.ConvertScreenToViewportCoordinates(new Vector2(400, 300)));
        // Inside the rect: 100 + 0.5 × 400 = 300.
        Assert.Equal(300f, Conversions.ConvertViewportToScreenCoordinates(new Rect(0.5f, 0, 0, 0), new Rect(100, 0, 400, 300)).x);

        GameObject root = new GameObject("Root"), child = new GameObject("Child"), grandchild = new GameObject("Grandchild");
        child.transform.parent = root.transform;
        grandchild.transform.parent = child.transform;
        // Depth 1 reaches the root and its child only, so the grandchild stays active.
        LanreTec.Unity.EnableRecursivelyGameObject(root, 1, false);
        Assert.Equal(new[] { false, false, true }, new[] { root.active, child.active, grandchild.active });
        List<string> visited = new List<string>();
        // Passing true visits descendants deepest first and leaves out the root itself.
        LanreTec.Unity.OnEachChild(root.transform, t => visited.Add(t.name), true);
        Assert.Equal(new[] { "Grandchild", "Child" }, visited);

        root.transform.position = new Vector3(2, 4, 0);
        LanreTec.Unity.TransformDatas start = new LanreTec.Unity.TransformDatas(Vector3.zero, Quaternion.identity, Vector3.one);
        LanreTec.Unity.TransformDatas end = LanreTec.Unity.TransformDatas.CreateFromWorldTransform(root.transform);
        // Halfway from the origin to (2, 4, 0) is (1, 2, 0).
        Assert.Equal(new Vector3(1, 2, 0), LanreTec.Unity.TransformDatas.Lerp(start, end, 0.5f).position);
    }
}
