/*
 * Plays whole jobs of the game on the example scenes built by Play: it drags along routes to trace
 * lines, taps buttons by name, runs the host clock, and checks the outcome in the captured log,
 * the scene printout and the persistence singletons. ClearWith seeds the save state (earlier
 * clears, the review flag, the one-way tutorial as seen) before it clears stage 0-0-2, so the
 * clear dialog a test sees follows from those counts. Tests that need saved data across launches
 * call Restart between plays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GeneralAds.Common;
using Main.Data;
using Main.Game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game jobs, played on the example's scene with the mouse and taps.
/// </summary>
public class GameTests : GameTest
{
    /// <summary>
    /// Drag points for stage 0-0-3: seven points trace six lines, pass the centre twice and end at
    /// the start.
    /// </summary>
    static readonly Vector2[] Route003 = { new Vector2(-250, 250), new Vector2(250, 250), new Vector2(0, 0), new Vector2(250, -250), new Vector2(-250, -250), new Vector2(0, 0), new Vector2(-250, 250) };

    static IEnumerable<string> RouteNumbers(GameRootController gameRoot)
    {
        // Each point's first child holds a Text with the hint numbers shown on it, such as "1,5"
        // for a point visited first and fifth, or an empty string when no hint has numbered it.
        return gameRoot.pointControllers.Select(point => point.transform.GetChild(0).GetComponent<Text>().text);
    }

    // Clears stage 0-0-2 with that many other stages of its area cleared before
    GameRootController ClearWith(int clearsBefore, bool reviewDone)
    {
        for (var i = 0; i < clearsBefore; i++)
        {
            // Stage numbers from 10 up only raise the area's clear count and leave stage 2
            // uncleared.
            StageClearPersistanceInfo.Instance.AddClearStage(0, 0, 10 + i);
        }
        ApplicationPersistanceInfo.Instance.StoreReviewDone = reviewDone;
        // Marks the one-way tutorial as seen, so no tutorial dialog blocks the drag on stage
        // 0-0-2.
        ApplicationPersistanceInfo.Instance.AddTutorialHistory(TutorialType.OneWay);
        var gameRoot = Play(0, 0, 2);
        Program.Drag(gameRoot, Route002);
        // 2.5 seconds lets the clear play out until its dialog shows.
        Host.Run(2.5f);
        return gameRoot;
    }

    [Fact]
    public void TracingTheWholeFigureClearsTheStage()
    {
        var gameRoot = Play();
        // The first stage shows its title 1-1 with its lines and points; OK then closes the
        // tutorial dialog before the drag.
        Assert.True(Shows("\"1-1\"") && Shows("line4") && Shows("Point (200, -200)"));
        Tap("OK");
        Program.Drag(gameRoot, Route000);
        Host.Run(2.5f);

        // Sound lines read like "sound: selectSE (volume 1)", so the second word names the effect:
        // one select for the first point, connectOne for each of the first four lines, and
        // connectAll for the fifth.
        Assert.Equal(new[] { "selectSE", "connectOneSE", "connectOneSE", "connectOneSE", "connectOneSE", "connectAllSE" },
            log.Where(line => line.EndsWith("SE (volume 1)")).Select(line => line.Split(' ')[1]));
        Assert.True(StageClearPersistanceInfo.Instance.IsClearStage(0, 0, 0));
        Assert.True(Logged("GA event category=day_000_stage_version_01 action=clear_stage label=lv_01_stage_001"));
        Assert.True(Logged("Social score 1 board=leaderboard_world0"));
        Assert.True(Logged("Social progress 2 achievement=achievement_world0_area1"));
        // The background music has stopped once the stage is cleared.
        Assert.False(SoundManager.Instance.GetComponent<AudioSource>().isPlaying);
        Assert.True(Shows("Next") && Shows("RectangleFrame") && Shows("Particle"));
    }

    [Fact]
    public void BackTakesTheLastLineBackAndClearsARouteOfTwoPoints()
    {
        var gameRoot = Play();
        Tap("OK");
        // Three points draw two lines, and each Back removes one; a route left with two points is
        // emptied by the next Back.
        Program.Drag(gameRoot, Route000.Take(3).ToArray());
        Tap("Back");
        Assert.Equal(2, gameRoot.playerRoute.Count);
        Assert.Equal(new[] { 1, 0, 0, 0, 0 }, gameRoot.lineControllers.Select(line => line.drawLineCount));
        Assert.True(Logged("action=undo_stage label=lv_01_stage_001"));

        Tap("Back");
        Assert.Empty(gameRoot.playerRoute);
        // With the route empty, a new drag may start at any point, here the third.
        Program.Drag(gameRoot, Route000[2], Route000[3]);
        Assert.Equal(Route000[2], gameRoot.playerRoute[0].pointInfo.position);
    }

    [Fact]
    public void ResetRebuildsTheStageAndKeepsTheHintNumbers()
    {
        var gameRoot = Play();
        Tap("OK");
        Tap("Hint");
        Host.Run(2);
        Program.Drag(gameRoot, Route000.Take(2).ToArray());
        Tap("Reset");
        Host.Run(1);

        Assert.Empty(gameRoot.playerRoute);
        Assert.All(gameRoot.lineControllers, line => Assert.Equal(0, line.drawLineCount));
        // The first hint numbered the route's first three points; the fourth point stays empty,
        // and Reset keeps all four numbers.
        Assert.Equal(new[] { "1", "2", "3", "" }, RouteNumbers(gameRoot));
        Assert.True(Logged("action=reset_stage"));
    }

    [Fact]
    public void EachHintNumbersThreeMoreRoutePoints()
    {
        var gameRoot = Play();
        Tap("OK");
        Tap("Hint");
        Host.Run(2);
        Tap("Hint");
        Host.Run(2.5f);

        // Two hints number six route positions; the route revisits its first and third points as
        // its fifth and sixth, giving "1,5" and "3,6".
        Assert.Equal(new[] { "1,5", "2", "3,6", "4" }, RouteNumbers(gameRoot));
        Assert.Equal(2, log.Count(line => line.Contains("action=use_hint")));
        Assert.Equal(1, log.Count(line => line.Contains("action=today_first_use_hint")));
        // One hint sound for each numbered position: six.
        Assert.Equal(6, log.Count(line => line.StartsWith("sound: hintSE")));
    }

    [Fact]
    public void PauseShowsThePlayTimeWithoutTheTimeInTheBackground()
    {
        Play();
        Tap("OK");
        Host.Run(2.5f);
        // Time spent paused in the background is not counted: 1 s from Play plus 2.5 s before
        // pausing give about 3.5 s, shown as 00:03.
        Host.Pause(true);
        Host.Run(120);
        Host.Pause(false);
        Tap("Pause");
        Assert.True(Shows("Pause 00:03"));
    }

    [Fact]
    public void EachTutorialIsShownOnce()
    {
        Play();
        Assert.True(Shows("Trace every line in one stroke."));
        Restart();
        Play(0, 0, 1);
        Assert.True(Shows("A twice line must be traced two times."));
        Tap("OK");
        // Tapping OK records the twice tutorial, and the saved record keeps the second play of
        // 0-0-1 free of any dialog.
        Restart();
        Play(0, 0, 1);
        Assert.False(Shows("MessageDialog"));
        Restart();
        Play(0, 0, 2);
        Assert.True(Shows("A one-way line can be traced in its direction only."));
    }

    [Fact]
    public void CheckpointClearGivesAHintThenTheRectangleAd()
    {
        // Nine earlier clears make this the area's tenth; with the review done, the checkpoint
        // adds one hint to the starting 10.
        ClearWith(9, true);
        Assert.True(Shows("Checkpoint! You got a hint."));
        Assert.False(Shows("Cancel"));
        Assert.Equal(11, ItemPersistanceInfo.Instance.HintItemCount);
        // Next can't be reached while the dialog is up; Review closes it and the rectangle ad
        // follows.
        Assert.False(Tap("Next"));
        Tap("Review");
        Host.Run(0.1f);
        Assert.True(Logged("ad show rectangle_clear"));
        AdSwitcherAd.TapShownAd();
        Assert.True(Logged("GA event category=rtg_clear action=admob label=level01_stage003"));
        Assert.True(Tap("Next"));
    }

    [Fact]
    public void ReviewRequestOpensTheStorePageAndIsSavedAsDone()
    {
        // Two earlier clears and a review not yet done make the third clear ask for a review, with
        // a Cancel button.
        ClearWith(2, false);
        Assert.True(Shows("Enjoying the game? Would you review it?") && Shows("Cancel"));
        Tap("Review");
        Assert.True(Logged("open URL market://details?id=com.taldanor.oneline"));
        Assert.True(Logged("GA event category=review_dialog action=request label=tap"));
        // Restart drops the cached singleton, so a true StoreReviewDone here shows the flag was
        // saved.
        Restart();
        Assert.True(ApplicationPersistanceInfo.Instance.StoreReviewDone);
    }

    [Theory]
    [InlineData("watch", 11, "You got a hint! Hints: 11")]
    [InlineData("no video", 10, "No video is available now.")]
    [InlineData("skip", 10, "\"Clear!\"")]
    public void LuckyChanceVideoGivesAHintOnlyWhenWatched(string outcome, int hints, string shown)
    {
        // Eleven earlier clears make this the twelfth clear, which offers the lucky chance video;
        // Review starts it in each case.
        ClearWith(11, true);
        Assert.True(Shows("Lucky chance!"));
        if (outcome == "no video")
        {
            // Loading the ad config with a null argument gives the no video case.
            AdSwitcherConfigLoader.Instance.StartLoad(null);
        }
        if (outcome == "skip")
        {
            AdSwitcherAd.SkipNextVideo();
        }
        Tap("Review");
        Host.Run(0.1f);
        Assert.True(Logged("ad show video_hint"));
        Assert.Equal(hints, ItemPersistanceInfo.Instance.HintItemCount);
        Assert.True(Shows(shown));
        // Only a skipped video goes on to the rectangle ad; a watched or missing video does not.
        Assert.Equal(outcome == "skip", Logged("ad show rectangle_clear"));
    }

    [Fact]
    public void NextPlaysTheFollowingStage()
    {
        var gameRoot = Play();
        Tap("OK");
        Program.Drag(gameRoot, Route000);
        Host.Run(2.5f);
        Tap("Next");
        Host.Run(1);
        // Stage 1-2 is shown with its twice lines.
        Assert.True(Shows("\"1-2\"") && Shows("\"twice\""));
        Assert.True(Logged("action=play_stage label=lv_01_stage_002"));
    }

    [Fact]
    public void NextAfterTheLastStageOfTheAreaStartsItOver()
    {
        // Stage 0-0-3 is the area's last, so Next goes back to 1-1.
        var gameRoot = Play(0, 0, 3);
        Program.Drag(gameRoot, Route003);
        Host.Run(2.5f);
        Tap("Next");
        Host.Run(1);
        Assert.True(Shows("\"1-1\""));
    }

    [Fact]
    public void ANewVersionGivesTheUpdateBonusOnce()
    {
        Play();
        // A fresh install starts with 10 hints; a new app version adds 3 on its first launch only,
        // giving 13 after two launches.
        Assert.Equal(10, ItemPersistanceInfo.Instance.HintItemCount);
        Environment.SetEnvironmentVariable("UNITY_APP_VERSION", "2.0.0");
        Restart();
        Play();
        Assert.True(Shows("Thank you for updating! You get 3 hints."));
        Restart();
        Play();
        Assert.False(Shows("Thank you for updating!"));
        Assert.Equal(13, ItemPersistanceInfo.Instance.HintItemCount);
    }
}
