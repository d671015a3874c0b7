/*
 * Checks Dampen's timescale-scaled smoothing and RespawnPosScript's furthest-point pick on static
 * state, with no scene built.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The smoothing and the respawn choice, which need no scene.
/// </summary>
public class RuleTests
{
    [Fact]
    public void DampMovesItsShareOfTheWayAndDampAddReturnsTheStep()
    {
        RootScript.timescale = 2;
        // Share moved is 1 − exp(−rate × timescale), here 1 − e^−0.2 ≈ 0.181: Damp from 0 toward
        // 10 gives about 1.81, and DampAdd(10, 4) returns only the step, 6 × 0.181 ≈ 1.09.
        float share = 1 - MathF.Exp(-0.1f * 2);
        Assert.Equal(10 * share, Dampen.Damp(10f, 0f, 0.1f), 4);
        Vector3 damped = Dampen.Damp(new Vector3(2, 4, 6), new Vector3(0, 0, 0), 0.1f);
        Assert.True(Vector3.Distance(new Vector3(2, 4, 6) * share, damped) < 1e-4f);
        Assert.Equal(6 * share, Dampen.DampAdd(10f, 4f, 0.1f), 4);
        // timescale is static, so it is put back for the other tests.
        RootScript.timescale = 1;
    }

    [Fact]
    public void DampFallsBackToItsSourceOnNaN()
    {
        RootScript.timescale = 1;
        // A NaN target returns the source, and so does a vector with one NaN component.
        Assert.Equal(3f, Dampen.Damp(float.NaN, 3f, 0.1f));
        Vector3 source = new Vector3(1, 2, 3);
        Vector3 damped = Dampen.Damp(new Vector3(float.NaN, 0, 0), source, 0.1f);
        Assert.Equal((source.x, source.y, source.z), (damped.x, damped.y, damped.z));
    }

    [Fact]
    public void GetFurthestPointReturnsTheFurthestOrItsOwnPoint()
    {
        List<Vector3> points = RespawnPosScript.respawnPositions;
        points.Clear();
        Vector3 origin = new Vector3(1, 0, 1);
        // With an empty list the query point itself comes back.
        Assert.Equal(origin, RespawnPosScript.GetFurthestPoint(origin));
        points.Add(origin);
        Assert.Equal(origin, RespawnPosScript.GetFurthestPoint(origin));
        points.AddRange(new[] { new Vector3(4, 0, 5), new Vector3(-2, 0, 0) });
        // From (1, 0, 1), (4, 0, 5) is 5 away and (−2, 0, 0) about 3.16, so the first wins.
        Assert.Equal(new Vector3(4, 0, 5), RespawnPosScript.GetFurthestPoint(origin));
        points.Clear();
    }
}
