/*
 * Checks the rules directly, without a scene: which clear dialog StageFinishCommand picks from the
 * area's clear count, the review flag, ad removal and the area; how each line type limits drawing
 * and how points are built from lines; how days since first boot are counted across 00:00 UTC; and
 * the bounds of the AppsFlyer event factories. Clears and flags are seeded straight into the
 * persistence singletons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Main.Common;
using Main.Data;
using Main.Game;
using UnityEngine;
using Xunit;
using Type = Main.Common.ClearDialogController.ClearDialogType;

/// <summary>
/// The rules that the jobs rest on.
/// </summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// Counted with this clear: 50 completes the level, 25 unlocks the next, 20 adds a hint point,
    /// 15 offers an incentive chance in area 0 only, 3 asks for a review only while one is left,
    /// and 24 offers the lucky chance video unless ads are removed.
    /// </summary>
    [Theory]
    [InlineData(49, true, false, 0, Type.ReviewRequestWithCompleteLevel)]
    [InlineData(49, false, false, 0, Type.CompleteLevel)]
    [InlineData(24, true, false, 0, Type.ReviewRequestWithUnlockNextLevel)]
    [InlineData(24, false, false, 0, Type.UnlockNextLevel)]
    [InlineData(19, true, false, 0, Type.ReviewRequestWithHintPointAdd)]
    [InlineData(14, true, false, 0, Type.ReviewRequestWithIncentiveChanceAtLevel2)]
    [InlineData(14, true, false, 1, Type.None)]
    [InlineData(2, true, false, 0, Type.ReviewRequest)]
    [InlineData(2, false, false, 0, Type.None)]
    [InlineData(23, false, false, 0, Type.HintPointByMovieAdsLuckyChance)]
    [InlineData(23, false, true, 0, Type.None)]
    public void StageFinishPicksTheFirstMatchingClearDialog(int clearsBefore, bool reviewLeft, bool adsRemoved, int area, Type expected)
    {
        // Stage numbers from 100 keep stage 0 uncleared, so it becomes clear number clearsBefore +
        // 1: 49 gives the 50th.
        for (var i = 0; i < clearsBefore; i++)
        {
            StageClearPersistanceInfo.Instance.AddClearStage(0, area, 100 + i);
        }
        ApplicationPersistanceInfo.Instance.StoreReviewDone = !reviewLeft;
        ItemPersistanceInfo.Instance.HasRemoveAdsItem = adsRemoved;
        Assert.Equal(expected, StageFinishCommand.Execute(0, area, 0));
        // Finishing the same stage again picks no dialog.
        Assert.Equal(Type.None, StageFinishCommand.Execute(0, area, 0));
        Restart();
        Assert.True(StageClearPersistanceInfo.Instance.IsClearStage(0, area, 0));
    }

    [Fact]
    public void LinesAreDrawableByTheirStrokesLeftAndDirection()
    {
        var begin = new PointInfo { position = new Vector2(0, 0) };
        var end = new PointInfo { position = new Vector2(100, 0) };
        Func<LineInfo.Type, LineController> line = type =>
        {
            var controller = new GameObject("line").AddComponent<LineController>();
            controller.lineInfo = new LineInfo { type = type, beginPosition = begin.position, endPosition = end.position };
            return controller;
        };
        var twice = line(LineInfo.Type.Twice);
        // A twice line stays drawable after one stroke and is closed after two.
        twice.drawLineCount = 1;
        Assert.True(twice.CanDraw(end));
        twice.drawLineCount = 2;
        Assert.False(twice.CanDraw(begin));
        var normal = line(LineInfo.Type.Normal);
        Assert.True(normal.CanDraw(end));
        normal.drawLineCount = 1;
        Assert.False(normal.CanDraw(begin));
        var oneWay = line(LineInfo.Type.OneWay);
        // For a one-way line, CanDraw accepts begin and refuses end.
        Assert.True(oneWay.CanDraw(begin));
        Assert.False(oneWay.CanDraw(end));

        // Two lines over the same two ends give one point per position, two in all.
        var points = PointManager.CreatePointsFromLines(new List<LineInfo> { oneWay.lineInfo, twice.lineInfo });
        Assert.Equal(2, points.Count);
        Assert.Same(oneWay.lineInfo, points[0].GetLine(end.position));
        Assert.Same(twice.lineInfo, points[1].GetLine(begin.position));
    }

    [Fact]
    public void DaysAreCountedIn0000UtcCrossingsAndOnlyYesterdayIsKept()
    {
        var metrics = new MetricsPersistanceInfo();
        var firstBoot = new DateTime(2026, 12, 1, 23, 59, 0, DateTimeKind.Utc);
        metrics.SaveFirstBootTimeIfNotExist(firstBoot);
        // The second save is ignored, since a first boot is already stored.
        metrics.SaveFirstBootTimeIfNotExist(firstBoot.AddDays(2));
        // 23:59 plus 30 s is still day 0; plus 2 min crosses 00:00 UTC and is day 1, though only 2
        // minutes passed.
        Assert.Equal(0, metrics.GetDayCountFromFirstBoot(firstBoot.AddSeconds(30)));
        Assert.Equal(1, metrics.GetDayCountFromFirstBoot(firstBoot.AddMinutes(2)));
        for (var day = 0; day < 4; day++)
        {
            metrics.AddUseHintRecord(firstBoot.AddDays(day), 1, 1, 1);
        }
        // With today as day 3, records older than yesterday (day 2) are deleted, so days 0 and 1
        // read 0.
        metrics.DeletePreviousDayRecord(3);
        Assert.Equal(new[] { 0, 0, 1, 1 }, new[] { 0, 1, 2, 3 }.Select(metrics.UseHintCountOfDay));
    }

    [Fact]
    public void AppsFlyerEventsExistOnlyWithinTheirBounds()
    {
        // Day events exist up to day 7; total clear events only at certain counts, 50 yes but 0,
        // 12 and 55 no; day-clear events also need a day up to 7.
        Assert.Equal("day7", AppsFlyerEvent.CreateDay(7).Value);
        Assert.Null(AppsFlyerEvent.CreateDay(8));
        Assert.Equal("total_clear50", AppsFlyerEvent.CreateTotalClear(50).Value);
        Assert.Null(AppsFlyerEvent.CreateTotalClear(55));
        Assert.Null(AppsFlyerEvent.CreateTotalClear(0));
        Assert.Null(AppsFlyerEvent.CreateTotalClear(12));
        Assert.Equal("day1_clear_stage5", AppsFlyerEvent.CreateDayClearStage(1, 5).Value);
        Assert.Null(AppsFlyerEvent.CreateDayClearStage(8, 5));
    }
}
