/*
 * Exercises a set of UI components by driving them frame by frame through the EngineScene helpers
 * (Make, Step, Near) and checking the visible result: which cell is lit and when, dial angles,
 * countdown text and callbacks, material colours, and hole mesh geometry. Each test builds its own
 * objects, changes a component's public fields or calls its methods, advances simulated time, and
 * then asserts on colours, scales, text, mesh vertices or callback counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UiTests : EngineScene
{
    [Fact]
    public void FlashLightLightsOneCellPerIntervalAndStopsOnTheTarget()
    {
        var wheel = Make("wheel").AddComponent<FlashLight>();
        var cells = new Image[6];
        for (int i = 0; i < 6; i++)
        {
            var go = Make("cell" + i, null, typeof(Image));
            cells[i] = go.GetComponent<Image>();
            // After AddTweenAlpha every cell is expected to start fully transparent, so a later
            // alpha of 1 means that cell is the lit one.
            wheel.AddTweenAlpha(cells[i], go);
        }
        Assert.All(cells, c => Assert.Equal(0, c.color.a));
        wheel.scaleValue = 1.2f;
        wheel.SetParam(0.1f, 2);
        int completed = 0;
        wheel.OnComplete = () => completed++;
        wheel.StartCircle(1, 4, 1);
        var changes = new List<(float time, int index)>();
        // With 1 ms frames the 20000-frame cap allows 20 simulated seconds for the spin to
        // complete.
        for (int f = 0; f < 20000 && completed == 0; f++)
        {
            Step(1, 0.001f);
            var lit = Enumerable.Range(0, 6).Where(i => cells[i].color.a == 1).ToList();
            if (lit.Count == 0) continue;
            Assert.Single(lit);
            // The lit cell is scaled to scaleValue and the other five stay at scale 1.
            Assert.Equal(1.2f, cells[lit[0]].transform.localScale.x);
            Assert.Equal(5, cells.Count(c => c.transform.localScale.x == 1));
            // A time is recorded only when the lit index changes, so changes holds one entry per
            // step, in order.
            if (changes.Count == 0 || changes.Last().index != lit[0]) changes.Add((Time.time, lit[0]));
        }
        Assert.Equal(1, completed);
        // The run starting at 1 and ending on 4 covers sixteen steps: 1,2,3,4,5,0 twice, then
        // 1,2,3,4, which is i % 6 for i = 1..16.
        Assert.Equal(Enumerable.Range(1, 16).Select(i => i % 6), changes.Select(c => c.index));
        var gaps = changes.Zip(changes.Skip(1), (a, b) => b.time - a.time).ToList();
        // Shrinking gaps at the start and growing gaps at the end show that stepping speeds up and
        // then slows down before it stops.
        Assert.True(gaps[2] < gaps[1] && gaps[1] < gaps[0], string.Join(",", gaps));
        Assert.True(gaps[14] > gaps[13] && gaps[13] > gaps[12], string.Join(",", gaps));
        // Another 100 frames must not fire OnComplete a second time.
        Step(100);
        Assert.Equal(1, completed);

        wheel.SetParam(0.1f, 0);
        wheel.StartCircle(4, 1, 0);
        Step(20, 0.1f);
        Assert.Equal((2, 1f), (completed, cells[1].color.a));
    }

    [Fact]
    public void ITweenDialSpinsToTheItemOverTheEasedNineSeconds()
    {
        var dial = Make("dial").AddComponent<ITweenDial>();
        dial.curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        dial.ItemIndex = 3;
        Step(1, 0.1f);
        Near(0, dial.transform.localEulerAngles.z, 1);
        Step(1, 2.175f);
        // total is the overall rotation the test expects for index 3; linear is the share of it
        // that a constant-speed spin would cover after 2.275 of 9 seconds.
        float total = 60 * 2 + 7 * 360 + 1, linear = (2.275f - 0.1f) / 9 * total;
        // Staying under 70% of the linear share shows that the eased spin starts slower than a
        // linear one.
        Assert.InRange(dial.transform.localEulerAngles.z, 1, linear * 0.7f);
        Step(100, 0.1f);
        Near(total % 360, dial.transform.localEulerAngles.z % 360);
        dial.ItemIndex = 5;
        float turned = 0, last = dial.transform.localEulerAngles.z;
        for (int i = 0; i < 100; i++)
        {
            Step(1, 0.1f);
            float z = dial.transform.localEulerAngles.z;
            // Each frame's delta is wrapped into 0..360, so turned keeps counting the full turns
            // that localEulerAngles hides.
            turned += ((z - last) % 360 + 360) % 360;
            last = z;
        }
        Near(60 * 4 + 1, last % 360);
        // The second spin turns from where the first stopped, so the expected total is the new
        // target's rotation minus total % 360.
        Near(60 * 4 + 7 * 360 + 1 - total % 360, turned, 0.1f);
    }

    MutiCooldownUpdate MakeCooldown(bool withText, List<Text> labels)
    {
        var go = withText ? Make("cd", null, typeof(Text)) : Make("cd");
        var cd = go.AddComponent<MutiCooldownUpdate>();
        cd.textLabel = labels;
        // stop_time far in the future keeps the stop path from firing, and one Step lets the
        // component run its first frame.
        cd.stop_time = UtilTools.GetServerTime() + 100000;
        Step();
        return cd;
    }

    [Fact]
    public void MutiCooldownUpdateShowsTheTimeLeftAsTextOrDigits()
    {
        var cd = MakeCooldown(true, new List<Text>());
        var text = cd.GetComponent<Text>();
        cd.end_time = UtilTools.GetServerTime() + 90061;
        Step();
        // 90061 s is 25 h 1 min 1 s; one second less is also accepted because server time can
        // advance between setting end_time and the update.
        Assert.Contains(text.text, new[] { "25:01:01", "25:01:00" });
        cd.end_time = UtilTools.GetServerTime() + 100 * 3600 + 125;
        Step();
        // 100 h 2 min 5 s is shown as 99:02:05, so hours are capped at 99 while minutes and
        // seconds still show.
        Assert.Contains(text.text, new[] { "99:02:05", "99:02:04" });

        var labels = Enumerable.Range(0, 6).Select(i => Make("digit" + i, null, typeof(Text)).GetComponent<Text>()).ToList();
        var digits = MakeCooldown(false, labels);
        digits.end_time = UtilTools.GetServerTime() + 3723;
        digits.UpdateTimeStr();
        // With labels, each of the six Text objects gets one digit: 3723 s is 1 h 2 min 3 s,
        // giving 0,1,0,2,0,3.
        Assert.Contains(string.Concat(labels.Select(l => l.text)), new[] { "010203", "010202" });
    }

    [Fact]
    public void MutiCooldownUpdateCompletesPausesOnStopAndRunsTheSpeedUp()
    {
        var cd = MakeCooldown(true, new List<Text>());
        var text = cd.GetComponent<Text>();
        var done = new List<(GameObject, int, string)>();
        cd.OnComplete = (go, i, s) => done.Add((go, i, s));
        cd.SetParams(7, "gift");
        cd.end_time = UtilTools.GetServerTime() - 1;
        // Calling UpdateTimeStr directly shows zeros for a past end time but does not fire
        // OnComplete; that happens only in a frame update.
        cd.UpdateTimeStr();
        Assert.Equal("00:00:00", text.text);
        Assert.Empty(done);
        cd.isPause = false;
        cd.stop_time = cd.end_time = UtilTools.GetServerTime() - 1;
        // Three frames still give exactly one completion, after which the component is paused.
        Step(3);
        Assert.Equal(new[] { (cd.gameObject, 7, "gift") }, done);
        Assert.True(cd.isPause);

        cd.isPause = false;
        cd.end_time = UtilTools.GetServerTime() + 1000;
        // A passed stop_time with time still left reports "stop" instead of the SetParams string.
        cd.stop_time = UtilTools.GetServerTime() - 1;
        Step();
        Assert.Equal((cd.gameObject, 7, "stop"), done.Last());
        Assert.True(cd.isPause);

        cd.isPause = false;
        cd.stop_time = UtilTools.GetServerTime() + 100000;
        int newEnd = cd.end_time - 60, actions = 0;
        text.color = new Color(1, 0, 0);
        cd.color = new Color(0, 1, 0);
        cd.OnActionComplete = (go, i, s) => actions++;
        // DoAction moves end_time to newEnd at the end of an animation that tints the text with
        // cd.color and scales it up.
        cd.DoAction(newEnd, 30);
        Step(1, 0.25f);
        Assert.Equal(new Color(0, 1, 0), text.color);
        Assert.True(text.transform.localScale.x > 1);
        Step(6, 0.25f);
        Assert.Equal(0, actions);
        // The eighth quarter-second frame finishes the action: OnActionComplete runs once,
        // end_time becomes newEnd, and colour and scale return to their earlier values.
        Step(1, 0.25f);
        Assert.Equal((1, newEnd), (actions, cd.end_time));
        Assert.Equal(new Color(1, 0, 0), text.color);
        Assert.Equal(Vector3.one, text.transform.localScale);

        cd.isPause = false;
        cd.end_time = UtilTools.GetServerTime() + 60;
        // The action target lies past the remaining time, so completing it also fires the normal
        // "gift" completion.
        cd.DoAction(cd.end_time - 90, 30);
        Step(10, 0.25f);
        Assert.Equal((2, (cd.gameObject, 7, "gift")), (actions, done.Last()));
        Assert.Equal((new Color(1, 0, 0), Vector3.one), (text.color, text.transform.localScale));

        cd.isPause = false;
        cd.limitTime = 2;
        cd.allTime = 4;
        cd.end_time = UtilTools.GetServerTime() + 3480;
        // With limitTime and allTime set, the action still completes within nine quarter-second
        // frames and fires the completion, and the text is restored.
        cd.DoAction(cd.end_time - 6960, 20);
        Step(9, 0.25f);
        Assert.Equal((3, 4, (cd.gameObject, 7, "gift")), (actions, done.Count, done.Last()));
        Assert.Equal((new Color(1, 0, 0), Vector3.one), (text.color, text.transform.localScale));
    }

    [Fact]
    public void HighLightMonoFadesInTicksAndClampsAtTheTarget()
    {
        var image = Make("img", null, typeof(Image)).GetComponent<Image>();
        var hl = image.gameObject.AddComponent<HighLightMono>();
        // The image's material after adding HighLightMono differs from that of a plain image.
        var shared = image.material;
        Assert.NotSame(shared, Make("plain", null, typeof(Image)).GetComponent<Image>().material);
        hl.ToHighLight(0.5f, 0.2f);
        Step(1, 0.05f);
        Near(0.2f, shared.color.r);
        Step(1, 0.03f);
        // A further 0.03 s leaves the value at 0.2, so the highlight advances in ticks rather than
        // continuously.
        Near(0.2f, shared.color.r);
        Step(5, 0.05f);
        // The fade ends exactly on the target 0.5 without overshoot.
        Assert.Equal(0.5f, shared.color.r);
        hl.FromTo(0.9f, 0.6f, 0.2f);
        // FromTo applies the start value at once, before any frame runs.
        Near(0.9f, shared.color.g);
        Step(1, 0.05f);
        Near(0.7f, shared.color.g);
        Step(1, 0.05f);
        Assert.Equal(0.6f, shared.color.g);
        hl.ToReverse(0);
        // A zero duration applies the value immediately, without stepping.
        Assert.Equal(1f, shared.color.b);
        hl.ToHighLight(0.3f, 0);
        Assert.Equal(0.3f, shared.color.b);

        var own = Make("own", null, typeof(Image));
        own.SetActive(false);
        // bUseCommonMat is cleared while the object is inactive, before the component's
        // activation, so it gets its own material.
        own.AddComponent<HighLightMono>().bUseCommonMat = false;
        own.SetActive(true);
        var ownMat = own.GetComponent<Image>().material;
        Assert.NotSame(shared, ownMat);
        HighLightMono.ToHighLight(own, 0.4f, 0);
        // Highlighting the object with its own material leaves the shared one at its last value.
        Assert.Equal((0.4f, 0.3f), (ownMat.color.r, shared.color.r));
    }

    [Fact]
    public void HighLightMonoStaticCallsSetReverseAndAddTheComponent()
    {
        var root = Make("root", null, typeof(Image));
        var child = Make("child", root.transform, typeof(RawImage));
        var hidden = Make("hidden", root.transform, typeof(Image));
        hidden.SetActive(false);
        // Set with true moves the root and its active RawImage child onto one shared material and
        // skips the inactive child.
        HighLightMono.Set(root, 0.25f, true);
        var shared = root.GetComponent<Image>().material;
        Assert.Same(shared, child.GetComponent<RawImage>().material);
        Assert.NotSame(shared, hidden.GetComponent<Image>().material);
        Assert.Equal(0.25f, shared.color.r);
        HighLightMono.Set(root, 0.75f, false);
        Assert.Equal(0.75f, shared.color.r);
        // Reverse takes both the root and the child off the shared material.
        HighLightMono.Reverse(root, true);
        Assert.NotSame(shared, root.GetComponent<Image>().material);
        Assert.NotSame(shared, child.GetComponent<RawImage>().material);

        var other = Make("other", null, typeof(Image));
        HighLightMono.FromTo(other, 0.1f, 0.3f, 0.1f);
        // The static FromTo adds a HighLightMono to an object that lacks one.
        Assert.NotNull(other.GetComponent<HighLightMono>());
        Step(2, 0.05f);
        Assert.Equal(0.3f, other.GetComponent<Image>().material.color.r);
        HighLightMono.ToReverse(other, 0.5f);
        Step(2, 0.05f);
        Assert.Equal(1f, other.GetComponent<Image>().material.color.r);
    }

    [Fact]
    public void ImageWithHoleBuildsEightQuadsAroundTheHole()
    {
        var ui = MakeUI("hole");
        ((RectTransform)ui.transform).sizeDelta = new Vector2(400, 300);
        var image = ui.AddComponent<ImageWithHole>();
        var mesh = image.Rebuild();
        // Eight quads around the hole, at four vertices and six indices each, give 32 vertices and
        // 48 indices.
        Assert.Equal((32, 48), (mesh.currentVertCount, mesh.indices.Count));
        Assert.Equal(new[] { -200f, -50, 50, 200 }, mesh.vertices.Select(v => v.position.x).Distinct().OrderBy(x => x));
        Assert.Equal(new[] { -150f, -100, 100, 150 }, mesh.vertices.Select(v => v.position.y).Distinct().OrderBy(y => y));
        // The default hole is 100 by 200 and centred, so no vertex falls inside it.
        Assert.DoesNotContain(mesh.vertices, v => Math.Abs(v.position.x) < 50 && Math.Abs(v.position.y) < 100);
        image.SetHeightWidth(50, 80);
        image.SetCenter(20, 10);
        mesh = image.Rebuild();
        // SetHeightWidth(50, 80) sets height 50 and width 80; centred at (20, 10) the hole spans x
        // -20..60 and y -15..35.
        Assert.Equal(new[] { -200f, -20, 60, 200 }, mesh.vertices.Select(v => v.position.x).Distinct().OrderBy(x => x));
        Assert.Equal(new[] { -150f, -15, 35, 150 }, mesh.vertices.Select(v => v.position.y).Distinct().OrderBy(y => y));
    }
}
