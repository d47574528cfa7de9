/*
 * Plays the game's scenes through the Play helper and EngineHost. Each test starts a scene by
 * index with Play.Start and drives the pointer with clicks, presses, moves and releases, advancing
 * frames with Play.Wait. It then checks the lines recorded in EngineHost.DrawList (found by prefix
 * with Play.Drawn), the log, the loaded level, object state and the files under Play.Data. Passing
 * Play.Data back to Play.Start lets a later start read what an earlier run saved, which the score,
 * unlock and volume checks depend on.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One test a job of the game, played through the example's scenes (0 MainMenu, 1 LevelChoice, 2-4 Level1-3, 5 Credits, 6 End).</summary>
public class JobTests
{
    /// <summary>
    /// Presses the button at 48,48 (the start/stop toggle in the run tests), then moves the Player
    /// straight to (5.5, -1.4, 0) and waits 30 frames, so the house is reached without playing the
    /// whole run.
    /// </summary>
    static void ReachHouse()
    {
        Play.Click(48, 48);
        Play.Named("Player").transform.position = new Vector3(5.5f, -1.4f, 0);
        Play.Wait(30);
    }

    [Fact]
    public void MainMenuPlayLoadsLevelChoiceAndExitQuits()
    {
        Play.Start(0);
        // A click at 400,262 leaves the menu: the loading screen is drawn in place of the menu
        // background, and LevelChoice is loaded.
        Play.Click(400, 262);
        Assert.NotNull(Play.Drawn("DrawTexture LoadingScreen"));
        Assert.Null(Play.Drawn("DrawTexture MenuBackground"));
        Assert.Equal("LevelChoice", Application.loadedLevelName);

        Play.Start(0);
        // The button at 400,360 quits, and quitting leaves a sound.conf in the data folder.
        Play.Click(400, 360);
        Assert.True(EngineHost.HasQuit);
        Assert.True(File.Exists(Path.Combine(Play.Data, "sound.conf")));
    }

    [Fact]
    public void LevelChoiceShowsUnlockedLevelsAndLoadsThem()
    {
        Play.Start(1);
        Assert.NotNull(Play.Drawn("Button Button:Level1Button"));
        // Three AppleEmpty draws are counted by prefix, and Level2's texture carries a gray tint.
        Assert.Equal(3, EngineHost.DrawList.Count(l => l.StartsWith("DrawTexture AppleEmpty")));
        Assert.Contains("color RGBA(0.300, 0.300, 0.300", Play.Drawn("DrawTexture Level2Button"));
        // A click on the tinted Level2 at 400,240 keeps LevelChoice loaded, while Level1 at
        // 200,240 logs the load and opens Level1.
        Play.Click(400, 240);
        Assert.Equal("LevelChoice", Application.loadedLevelName);
        Play.Click(200, 240);
        Assert.Contains("Load level : Level1", Play.Log);
        Assert.Equal("Level1", Application.loadedLevelName);

        Play.Start(1);
        // The bottom corners lead elsewhere: 80,540 opens MainMenu and 720,540 opens Credits.
        Play.Click(80, 540);
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Play.Start(1);
        Play.Click(720, 540);
        Assert.Equal("Credits", Application.loadedLevelName);
    }

    [Fact]
    public void CreditsDrawNamesInTheirRectAndGoBack()
    {
        Play.Start(5);
        // Name1 and Name3 share their x, width and height and lie 180 pixels apart vertically.
        Assert.NotNull(Play.Drawn("DrawTexture Name1 (208, 144, 384, 72)"));
        Assert.NotNull(Play.Drawn("DrawTexture Name3 (208, 324, 384, 72)"));
        Play.Click(80, 540);
        Assert.Equal("LevelChoice", Application.loadedLevelName);
    }

    [Fact]
    public void ItemBandFoldsScrollsAndCreatesItems()
    {
        Play.Start(2);
        // While folded, the band draws its first item's label at x 810. A click on its tab at
        // 780,300 plus 10 frames slides the background to x 600.
        Assert.NotNull(Play.Drawn("Label SweetbandContentText (810, 141.25, 150, 112.5) \"Box\""));
        Play.Click(780, 300);
        Play.Wait(10);
        Assert.NotNull(Play.Drawn("DrawTexture SweetbandBackground (600,"));
        // A click outside the band at 400,100 folds it back to x 760. Dragging the tab left from
        // 780 to 700 unfolds it again.
        Play.Click(400, 100);
        Play.Wait(10);
        Assert.NotNull(Play.Drawn("DrawTexture SweetbandBackground (760,"));
        Play.Press(780, 300);
        Play.Move(740, 300);
        Play.Move(700, 300);
        Play.Release();
        Play.Wait(10);
        Assert.NotNull(Play.Drawn("DrawTexture SweetbandBackground (600,"));

        // Dragging up by 100 pixels inside the open band scrolls its buttons, so BoxButtonOut ends
        // up at y 8.75.
        Play.Press(700, 400);
        Play.Move(700, 300);
        Play.Release();
        Play.Wait(1);
        Assert.NotNull(Play.Drawn("Button Button:BoxButtonOut (650, 8.75,"));

        // Dragging from the Box button into the scene makes a Box(Clone) before release. The clone
        // carries an iTween, is the ItemModifier's selection, and the counter shows "1".
        Play.Press(700, 80);
        Play.Move(500, 200);
        Play.Move(300, 200);
        GameObject box = Play.Named("Box(Clone)");
        Assert.NotNull(box);
        Assert.NotEmpty(box.GetComponents<iTween>());
        Assert.Same(box, Play.Find<ItemModifier>().GetSelectedItem());
        Assert.Contains("\"1\"", Play.Drawn("Box SweetbandContentCounter"));
        Play.Release();
        Play.Wait(10);

        // After folding and unfolding, another click on the Box button at 700,80 makes a second
        // clone.
        Play.Click(400, 100);
        Play.Click(780, 300);
        Play.Wait(10);
        Play.Click(700, 80);
        Assert.Equal(2, UnityEngine.Object.FindSceneObjectsOfType(typeof(GameObject)).Count(g => g.name == "Box(Clone)"));

        // Five kinds in a band shorter than the screen: a click inside keeps it open, the fifth
        // scrolls into view, and a press on a button places nothing while the pointer is on the band.
        Play.Start(2);
        // Three more kinds reuse the third kind's textures. The band is then copied with the
        // five-kind list and the original switched off, so only the copy runs. The 800x900 screen
        // makes the band shorter than the screen.
        Sweetband band = Play.Find<Sweetband>();
        foreach (string name in new[] { "Third", "Fourth", "Fifth" })
        {
            ItemDefLinks kind = new GameObject(name).AddComponent<ItemDefLinks>();
            kind.inGameName = name;
            kind.btTextureOn = kind.btTextureOut = band.itemToPlace[2].btTextureOn;
            band.itemToPlace = band.itemToPlace.Concat(new[] { kind }).ToArray();
        }
        UnityEngine.Object.Instantiate(band.gameObject, band.transform.position, Quaternion.identity);
        band.gameObject.active = false;
        EngineHost.SetScreen(800, 900);
        Play.Click(780, 300);
        Play.Wait(10);
        Play.Click(700, 160);
        Play.Wait(10);
        Assert.NotNull(Play.Drawn("DrawTexture SweetbandBackground (600,"));
        // Dragging up by 300 pixels brings the fifth kind's label into view at y 571.25.
        Play.Press(700, 500);
        Play.Move(700, 200);
        Play.Release();
        Play.Wait(1);
        Assert.NotNull(Play.Drawn("Label SweetbandContentText (650, 571.25, 150, 112.5) \"Fifth\""));
        Play.Press(700, 60);
        Play.Wait(1);
        Assert.Null(Play.Named("Plank(Clone)"));
    }

    [Fact]
    public void PlacingMovesTurnsSendsBackAndRemovesItems()
    {
        Play.Start(2);
        GameObject plank = Play.Named("Plank");
        ItemModifier modifier = Play.Find<ItemModifier>();
        // A press on the plank at 725,330 selects it and tints it green. Moving it to 650,455
        // tints it red and shows a Plank(Clone). After release it is back at (6.5, 0, 0).
        Play.Press(725, 330);
        Play.Wait(2);
        Assert.Same(plank, modifier.GetSelectedItem());
        Assert.Contains("color RGBA(0.000, 1.000, 0.000", Play.Drawn("DrawTexture Plank"));
        Play.Move(650, 455);
        Play.Wait(2);
        Assert.Contains("color RGBA(1.000, 0.000, 0.000", Play.Drawn("DrawTexture Plank"));
        Assert.NotNull(Play.Named("Plank(Clone)"));
        Play.Release();
        Play.Wait(30);
        Assert.Equal(new Vector3(6.5f, 0, 0), plank.transform.position);

        // A press 40 pixels above the first, then a move to the right, turns the plank to 270
        // degrees about z, checked to one decimal place.
        Play.Press(725, 290);
        Play.Move(800, 330);
        Assert.Equal(270f, plank.transform.rotation.eulerAngles.z, 1);
        Play.Release();

        Play.Click(400, 100);
        Play.Click(780, 300);
        Play.Wait(10);
        Play.Press(700, 80);
        Play.Move(500, 200);
        Play.Move(300, 200);
        Play.Release();
        Play.Wait(60);
        Assert.Contains("\"1\"", Play.Drawn("Box SweetbandContentCounter"));
        // Dragging the placed box back onto the band at 790,300 raises the counter from "1" to "2"
        // at release. Within 30 frames the clone is logged as destroyed and is gone.
        Play.Press(300, 215);
        Play.Move(790, 300);
        Play.Wait(10);
        Play.Release();
        Assert.Contains("\"2\"", Play.Drawn("Box SweetbandContentCounter"));
        Play.Wait(30);
        Assert.Contains("destroying:Box(Clone)", Play.Log);
        Assert.Null(Play.Named("Box(Clone)"));

        // In Level2 the plank's sprite sheet is named something other than "Plank".
        Play.Start(3);
        Play.Press(725, 330);
        Assert.NotEqual("Plank", Play.Named("Plank").GetComponent<Sprite>().spriteSheet.name);
    }

    [Fact]
    public void StartRunsTheLevelAndStopPutsItBack()
    {
        Play.Start(2);
        GameObject player = Play.Named("Player"), apple = Play.Named("Apple"), plank = Play.Named("Plank");
        Vector3 start = player.transform.position;
        // The apple's own reset must give back the scale its collection took.
        UnityEngine.Object.Destroy(apple.GetComponent<ItemGameCtrl>());
        // Starting the run swaps in the StopButton, hides the band and plays the Player's
        // animation. After 90 frames the apple is caught and the plank has fallen below y -1.
        Play.Click(48, 48);
        Assert.NotNull(Play.Drawn("Button StopButton"));
        Assert.Null(Play.Drawn("DrawTexture SweetbandBackground"));
        Assert.True(Play.Named("Player").GetComponent<Sprite>().IsPlaying);
        Play.Wait(90);
        Assert.True(apple.GetComponent<CollectibleItem>().catched);
        Assert.True(plank.transform.position.y < -1);
        // Stopping restores the player's start position, the plank's (6.5, 0, 0), the apple's
        // scale, its enabled collider and its uncaught state, and draws the band again.
        Play.Click(48, 48);
        Assert.NotNull(Play.Drawn("Button StartButton"));
        Assert.Equal(start, player.transform.position);
        Assert.Equal(new Vector3(6.5f, 0, 0), plank.transform.position);
        Assert.Equal(new Vector3(0.5f, 0.5f, 1), apple.transform.localScale);
        Assert.True(apple.collider.enabled);
        Assert.False(apple.GetComponent<CollectibleItem>().catched);
        Assert.NotNull(Play.Drawn("DrawTexture SweetbandBackground"));
    }

    [Fact]
    public void TheRunTurnsCollectsOpensJumpsAndReachesTheHouse()
    {
        Play.Start(2);
        Play.Click(48, 48);
        // The loop runs at most 660 frames and ends as soon as "House reached" is logged.
        for (int frame = 0; frame < 660 && !Play.Log.Contains("House reached"); frame++)
            Play.Wait(1);
        string log = Play.Log;
        // Each message must appear, and their first positions in the log must already be
        // ascending, which proves the order: apple, key, door, collision, house.
        int[] steps = new[] { "Collected: Apple", "Collected: Key", "Approved: Door", "COllision with : Player", "House reached" }.Select(s => log.IndexOf(s)).ToArray();
        Assert.DoesNotContain(-1, steps);
        Assert.Equal(steps.OrderBy(i => i), steps);
        Assert.Equal(new Vector3(-2, -2.5f, 0), Play.Named("Player").transform.position);
    }

    [Fact]
    public void HouseSavesScoresUnlocksAndShowsTheEndMenu()
    {
        Play.Start(2);
        Play.Click(48, 48);
        // After 60 frames the apple counts as full. After 600 more frames apple.dat exists and the
        // end menu replaces StartButton with RepeatButton. Its button at 520,300 opens Level2.
        Play.Wait(60);
        Assert.NotNull(Play.Drawn("DrawTexture AppleFull"));
        Play.Wait(600);
        Assert.True(File.Exists(Path.Combine(Play.Data, "apple.dat")));
        Assert.Null(Play.Drawn("Button StartButton"));
        Assert.NotNull(Play.Drawn("Button RepeatButton"));
        Play.Click(520, 300);
        Assert.Equal("Level2", Application.loadedLevelName);

        // With the saved data, LevelChoice draws exactly one full apple and Level2 as a real
        // button.
        Play.Start(1, Play.Data);
        Assert.Single(EngineHost.DrawList, l => l.StartsWith("DrawTexture AppleFull"));
        Assert.NotNull(Play.Drawn("Button Button:Level2Button"));

        Play.Start(2, Play.Data);
        ReachHouse();
        // From the end menu, 400,300 restarts scene 2 with a StartButton again, and 280,300
        // returns to scene 1.
        Play.Click(400, 300);
        Play.Wait(1);
        Assert.Equal(2, Application.loadedLevel);
        Assert.NotNull(Play.Drawn("Button StartButton"));
        ReachHouse();
        Play.Click(280, 300);
        Assert.Equal(1, Application.loadedLevel);

        // An unreadable apple.dat logs an error, and Level2 is drawn tinted again.
        File.WriteAllText(Path.Combine(Play.Data, "apple.dat"), "damaged");
        Play.Start(1, Play.Data);
        Assert.Contains("Error : ", Play.Log);
        Assert.Contains("color", Play.Drawn("DrawTexture Level2Button"));
    }

    [Fact]
    public void PauseStopsTimeAndItsButtonsContinueResetAndExit()
    {
        Play.Start(2);
        GameObject player = Play.Named("Player");
        Play.Click(48, 48);
        // The pause button at 48,132 shows the pause screen and sets timeScale to 0. The player
        // stays put over 30 frames until 400,210 restores timeScale 1.
        Play.Click(48, 132);
        Assert.NotNull(Play.Drawn("DrawTexture PauseBackground"));
        Assert.Equal(0f, Time.timeScale);
        Vector3 paused = player.transform.position;
        Play.Wait(30);
        Assert.Equal(paused, player.transform.position);
        Play.Click(400, 210);
        Assert.Equal(1f, Time.timeScale);
        Play.Wait(30);
        Assert.NotEqual(paused, player.transform.position);

        Play.Click(48, 132);
        // The pause menu's 400,300 reloads scene 2 with a new Player object and timeScale 1. Its
        // 400,390 opens LevelChoice.
        Play.Click(400, 300);
        Assert.Equal(2, Application.loadedLevel);
        Assert.NotSame(player, Play.Named("Player"));
        Assert.Equal(1f, Time.timeScale);
        Play.Click(48, 132);
        Play.Click(400, 390);
        Assert.Equal("LevelChoice", Application.loadedLevelName);
    }

    [Fact]
    public void LevelMenuButtonsLoadBackCurrentAndNextScenes()
    {
        Play.Start(6);
        // The level menu is drawn 500 by 200 at (150, 200). Its buttons at x 262, 400 and 538 open
        // LevelChoice, End again (with a new LevelMenu) and Credits.
        Assert.NotNull(Play.Drawn("DrawTexture LevelMenuBackground (150, 200, 500, 200)"));
        Play.Click(262, 300);
        Assert.Equal("LevelChoice", Application.loadedLevelName);
        Play.Start(6);
        LevelMenu menu = Play.Find<LevelMenu>();
        Play.Click(400, 300);
        Assert.Equal("End", Application.loadedLevelName);
        Assert.NotSame(menu, Play.Find<LevelMenu>());
        Play.Click(538, 300);
        Assert.Equal("Credits", Application.loadedLevelName);
    }

    [Fact]
    public void OneMusicPlayerLivesAcrossLoadsWithTheSavedVolume()
    {
        Play.Start(0);
        // Quitting saves a volume of 0.1. Overwriting it with 0.5 and restarting gives the music
        // that volume and the MenuMusic clip.
        Play.Click(400, 360);
        Assert.Equal(0.1f, LanreTec.Archiver.LoadXml<float>(Path.Combine(Play.Data, "sound.conf")));
        LanreTec.Archiver.SaveXml(0.5f, Path.Combine(Play.Data, "sound.conf"));
        Play.Start(0, Play.Data);
        Play.Wait(1);
        AudioSource music = Play.Find<AudioSource>();
        Assert.Equal(0.5f, music.volume);
        Assert.Equal("MenuMusic", music.clip.name);
        // Loading LevelChoice and then Level1 keeps the same AudioSource with a single
        // SoundController, and only switches the clip to LevelMusic.
        Play.Click(400, 262);
        Play.Click(200, 240);
        Play.Wait(1);
        Assert.Same(music, Play.Find<AudioSource>());
        Assert.Single(UnityEngine.Object.FindSceneObjectsOfType(typeof(SoundController)));
        Assert.Equal("LevelMusic", music.clip.name);

        // A sound.conf whose float won't parse falls back to a volume of 0.1.
        File.WriteAllText(Path.Combine(Play.Data, "sound.conf"), "<float>loud</float>");
        Play.Start(0, Play.Data);
        Play.Wait(1);
        Assert.Equal(0.1f, Play.Find<AudioSource>().volume);
    }

    [Fact]
    public void SpritesFollowTheirObjectsFramesFacingAndTurn()
    {
        Play.Start(2);
        // The Player's first frame is the left quarter of its sheet. The cursor's negative width
        // of -0.25 draws it mirrored, and after 16 frames its frame advances from u 0.25 to 0.5.
        Assert.NotNull(Play.Drawn("DrawTexture Player (275, 430, 50, 50) uv (0, 0, 0.25, 1)"));
        Assert.NotNull(Play.Drawn("DrawTexture CursorArrow (90, 20, 48, 32) uv (0.25, 0, -0.25, 1)"));
        Play.Wait(16);
        Assert.NotNull(Play.Drawn("DrawTexture CursorArrow (90, 20, 48, 32) uv (0.5, 0, -0.25, 1)"));
        // Turning the plank 30 degrees about z makes it draw with "rotated -30".
        Play.Named("Plank").transform.rotation = Quaternion.Euler(0, 0, 30);
        Play.Wait(1);
        Assert.Contains("rotated -30", Play.Drawn("DrawTexture Plank"));

        // 14 frames into the run the Player shows its second frame unmirrored. 100 frames later
        // the width is negative, so it faces the other way.
        Play.Click(48, 48);
        Play.Wait(14);
        Assert.Contains("uv (0.25, 0, 0.25, 1)", Play.Drawn("DrawTexture Player"));
        Play.Wait(100);
        Assert.Contains(", -0.25, 1)", Play.Drawn("DrawTexture Player"));
    }

    [Fact]
    public void PointerInputRaisesClicksAndRaycastsReachRegisteredColliders()
    {
        Play.Start(2);
        AInput input = Play.Find<AInput>();
        int clicks = 0, hits = 0;
        // OnClick counts every click, while the raycast callback fires only when a click's ray
        // hits the plank's collider. That is why the click at 300,100 raises clicks to 2 but
        // leaves hits at 1.
        input.OnClick += () => clicks++;
        RaycastManager raycasts = Play.AddRaycastManager(input);
        raycasts.AddRaycastHit(Play.Named("Plank").collider, (ref RaycastHit hit) => hits++);
        Play.Click(725, 330);
        Assert.Equal(1, clicks);
        Assert.Equal(1, hits);
        Play.Click(300, 100);
        Assert.Equal(2, clicks);
        Assert.Equal(1, hits);
    }

    [Fact]
    public void CameraFollowsTheTargetAspectAndSetsItsMask()
    {
        Play.Start(2);
        // In Level1 the main camera has an orthographic size of 6, a y of 0.6 and a culling mask
        // of 1, compared to three decimal places where floats are involved.
        Assert.Equal(6f, Camera.main.orthographicSize, 3);
        Assert.Equal(0.6f, Camera.main.transform.position.y, 3);
        Assert.Equal(1, Camera.main.cullingMask);
    }
}
