/*
 * Runs small standalone scene components in the world. Each test resets it, adds a component to a
 * new GameObject and advances frames or time. It then checks console output, rotations, polygon
 * points or taps. Yaw turns a rotation into degrees about the vertical axis for the card flip
 * checks.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SceneScriptTests
{
    [Fact]
    public void TriangularNumberTestPrintsItsCountOnStart()
    {
        StandIn.Reset(Directory.CreateTempSubdirectory().FullName);
        new GameObject("triangular").AddComponent<TriangularNumberTest>();
        // The component prints to standard error, so the test swaps in a StringWriter for one
        // frame. The finally block restores the stream even if the frame throws.
        var log = new StringWriter();
        var stderr = Console.Error;
        Console.SetError(log);
        try { StandIn.Frame(); }
        finally { Console.SetError(stderr); }

        Assert.Equal("26336", log.ToString().Trim());
    }

    static float Yaw(Transform t)
    {
        // Rotates forward and takes atan2(x, z). A 90 degree turn about y maps forward to (1, 0,
        // 0), which gives 90; no turn gives 0.
        var f = t.localRotation * Vector3.forward;
        return (float)(Math.Atan2(f.x, f.z) * 180 / Math.PI);
    }

    [Fact]
    public void CardFlipTestSpaceFlipsBackThenForwardAndRCompletesAndResets()
    {
        StandIn.Reset(Directory.CreateTempSubdirectory().FullName);
        var card = new GameObject("card").AddComponent<CardFlipTest>();
        card.back = new GameObject("back").AddComponent<RectTransform>();
        card.forward = new GameObject("forward").AddComponent<RectTransform>();
        // R resets the card, standing forward edge-on at 90 degrees.
        StandIn.Key(KeyCode.R);
        StandIn.Frame(2);
        Assert.Equal(90f, Yaw(card.forward), 2);

        // Space flips in two halves. After 0.2 seconds, back is partway round, between 30 and 89,
        // while forward waits at 90. After 0.5 seconds in all, back is at 90 and forward at 0.
        StandIn.Key(KeyCode.Space);
        StandIn.Frame();
        StandIn.Wait(0.2f);
        Assert.InRange(Yaw(card.back), 30f, 89f);
        Assert.Equal(90f, Yaw(card.forward), 2);
        StandIn.Wait(0.3f);
        Assert.Equal(90f, Yaw(card.back), 2);
        Assert.Equal(0f, Yaw(card.forward), 2);

        // An R during a flip wins: half a second later the card is back in its reset pose, not
        // carried on by the flip.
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

        // each corner 10 inside both its edges, and so for the polygon moved wholly below y = -1
        var expected = new[] { new Vector2(33.028f, 10f), new Vector2(341.315f, 10f), new Vector2(238.446f, 164.304f), new Vector2(186.371f, 112.229f) };
        // The same inset, applied to the points moved 500 down, must give the same corners moved
        // 500 down.
        var low = tangram.DoTangramScale(Array.ConvertAll(tangram.points, p => p - new Vector2(0, 500)), tangram.ScaledValue);
        Assert.Equal(4, tangram.resultPoints.Length);
        for (int i = 0; i < 4; i++)
        {
            // Each coordinate is compared within 0.01.
            Assert.Equal(expected[i].x, tangram.resultPoints[i].x, 0.01);
            Assert.Equal(expected[i].y, tangram.resultPoints[i].y, 0.01);
            Assert.Equal(expected[i].x, low[i].x, 0.01);
            Assert.Equal(expected[i].y - 500, low[i].y, 0.01);
        }
    }

    [Fact]
    public void ImagePlusTakesTapsInsideItsOwnPolygonOnly()
    {
        StandIn.Reset(Directory.CreateTempSubdirectory().FullName);
        var canvas = new GameObject("canvas").AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = new GameObject("camera").AddComponent<Camera>();
        GameObject Shape(string name, params Vector2[] points)
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>().SetParent(canvas.transform, false);
            go.AddComponent<PolygonCollider2D>().points = points;
            return go;
        }
        // a 200 x 200 image at the screen's middle whose polygon is its lower left half; another shape over its upper right quarter
        var image = Shape("image", new Vector2(-100, -100), new Vector2(100, -100), new Vector2(-100, 100));
        image.AddComponent<ImagePlus>().rectTransform.sizeDelta = new Vector2(200, 200);
        int taps = 0;
        image.AddComponent<Button>().onClick.AddListener(() => taps++);
        Shape("other", new Vector2(0, 0), new Vector2(100, 0), new Vector2(100, 100), new Vector2(0, 100));

        // A tap inside the image's rectangle but outside its polygon, where the other shape lies,
        // must not click the button. A tap in the image's lower left half must click it.
        StandIn.Tap(new Vector2(420, 700));
        Assert.Equal(0, taps);
        StandIn.Tap(new Vector2(310, 590));
        Assert.Equal(1, taps);
    }
}
