using System;
using System.IO;
using UnityEngine;
using Xunit;

public class SceneScriptTests
{
    [Fact]
    public void TTTPrintsItsCountOnStart()
    {
        StandIn.Reset(Directory.CreateTempSubdirectory().FullName);
        new GameObject("ttt").AddComponent<TTT>();
        var log = new StringWriter();
        var stderr = Console.Error;
        Console.SetError(log);
        try { StandIn.Frame(); }
        finally { Console.SetError(stderr); }

        Assert.Equal("26336", log.ToString().Trim());
    }

    static float Yaw(Transform t)
    {
        var f = t.localRotation * Vector3.forward;
        return (float)(Math.Atan2(f.x, f.z) * 180 / Math.PI);
    }

    [Fact]
    public void TTT2SpaceFlipsBackThenForwardAndRCompletesAndResets()
    {
        StandIn.Reset(Directory.CreateTempSubdirectory().FullName);
        var card = new GameObject("card").AddComponent<TTT2>();
        card.back = new GameObject("back").AddComponent<RectTransform>();
        card.forward = new GameObject("forward").AddComponent<RectTransform>();
        StandIn.Key(KeyCode.R);
        StandIn.Frame(2);
        Assert.Equal(90f, Yaw(card.forward), 2);

        StandIn.Key(KeyCode.Space);
        StandIn.Frame();
        StandIn.Wait(0.2f);
        Assert.InRange(Yaw(card.back), 30f, 89f);
        Assert.Equal(90f, Yaw(card.forward), 2);
        StandIn.Wait(0.3f);
        Assert.Equal(90f, Yaw(card.back), 2);
        Assert.Equal(0f, Yaw(card.forward), 2);

        StandIn.Key(KeyCode.R);
        StandIn.Frame();
        StandIn.Key(KeyCode.Space);
        StandIn.Frame(2);
        StandIn.Key(KeyCode.R);
        StandIn.Frame();
        StandIn.Wait(0.5f);
        Assert.Equal(0f, Yaw(card.back), 2);
        Assert.Equal(90f, Yaw(card.forward), 2);
    }

    [Fact]
    public void MyTangramTestInsetsItsDefaultPolygon()
    {
        StandIn.Reset(Directory.CreateTempSubdirectory().FullName);
        var tangram = new GameObject("tangram").AddComponent<MyTangramTest>();
        StandIn.Frame();

        var expected = new[] { new Vector2(16.277f, 4.928f), new Vector2(351.029f, 4.801f), new Vector2(239.283f, 172.754f), new Vector2(182.153f, 117.373f) };
        Assert.Equal(4, tangram.resultPoints.Length);
        for (int i = 0; i < 4; i++)
        {
            Assert.Equal(expected[i].x, tangram.resultPoints[i].x, 0.01);
            Assert.Equal(expected[i].y, tangram.resultPoints[i].y, 0.01);
        }
    }
}
