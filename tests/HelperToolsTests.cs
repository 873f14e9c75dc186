/*
 * Checks the static HelperTools utilities inside a stepped engine scene: string pixel widths,
 * counting of colour rich-text pairs, canvas sorting orders, move and fade tweens, text and
 * outline colouring, animation control and QuickOutline toggling. Each test builds its objects
 * through EngineScene.Make so that Dispose destroys them afterwards. The tween and animation
 * checks advance time with Step before they read any value.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HelperToolsTests : EngineScene
{
    [Fact]
    public void StringWidthsUseRequestedGlyphsOfTheRightSizeAndStyle()
    {
        Assert.Equal(0, HelperTools.GetStrFontlen(""));
        // With no Text given, the expected widths are 9 pixels for each ASCII character and 18 for
        // a CJK one, so "ab中" totals 9 + 9 + 18 = 36, and an empty string measures 0.
        Assert.Equal(9 + 9 + 18, HelperTools.GetStrFontlen("ab中"));
        var text = Make("label", null, typeof(Text)).GetComponent<Text>();
        text.font = new Font("Arial");
        text.fontSize = 20;
        text.fontStyle = FontStyle.Bold;
        // With a 20-point bold font, an ASCII character is expected to take half the font size and
        // a CJK one the full size, so "xy好" gives 10 + 10 + 20 = 40.
        Assert.Equal(10 + 10 + 20, HelperTools.GetStrFontlenByText(text, "xy好"));
    }

    [Fact]
    public void RemoveStringRichCountsCompleteColourPairs()
    {
        const string red = "<color=#ff0000>ab</color>";
        // Pins the sample at 25 characters; the counts below depend only on whole open and close
        // colour pairs, not on how long the text is.
        Assert.Equal(25, red.Length);
        Assert.Equal(1, HelperTools.RemoveStringRich(red));
        // Two complete red pairs inside surrounding plain text count as 2; the prefix and the tail
        // add nothing to the count.
        Assert.Equal(2, HelperTools.RemoveStringRich("xy" + red + red + "tail of text"));
        Assert.Equal(2, HelperTools.RemoveStringRich("<color=red>abcd</color><color=red>efgh</color>"));
        // Tags other than colour, such as <b>, are not counted, and an opening colour tag with no
        // closing tag counts 0.
        Assert.Equal(0, HelperTools.RemoveStringRich("plain words <b>x</b>"));
        Assert.Equal(0, HelperTools.RemoveStringRich("<color=#ff0000>abcdefghijk"));
        Assert.Equal(0, HelperTools.RemoveStringRich("no tags in here at all"));
    }

    [Fact]
    public void CanvasOrderIsAddedSetAndRead()
    {
        var go = Make("panel", null, typeof(Canvas));
        go.GetComponent<Canvas>().sortingOrder = 5;
        // SetCanvas adds its value to the existing order: 5 + 3 = 8.
        HelperTools.SetCanvas(go, 3);
        Assert.Equal(8, go.GetComponent<Canvas>().sortingOrder);
        HelperTools.SetCanvasByValue(go, 2);
        Assert.Equal(3, HelperTools.GetCanvasSort(go, 1));
        // A null object is accepted without throwing, and GetCanvasSort returns 0 both for null
        // and for an object that has no Canvas.
        HelperTools.SetCanvas(null, 1);
        Assert.Equal(0, HelperTools.GetCanvasSort(null, 1));
        Assert.Equal(0, HelperTools.GetCanvasSort(Make("plain"), 1));
    }

    [Fact]
    public void TweenHelpersMoveAndFade()
    {
        var rect = (RectTransform)MakeUI("moving").transform;
        // The move runs over 0.5 s of stepped time: after 0.25 s the anchored position is halfway
        // at (50, 25), and after 0.5 s it reaches (100, 50).
        HelperTools.DoMoveByRectTransform(rect, new Vector2(100, 50));
        Step(1, 0.25f);
        Near(new Vector3(50, 25, 0), rect.anchoredPosition);
        Step(1, 0.25f);
        Near(new Vector3(100, 50, 0), rect.anchoredPosition);

        var image = Make("fading", null, typeof(Image)).GetComponent<Image>();
        image.color = new Color(1, 1, 1, 0.2f);
        // The fade swings alpha between the starting 0.2 and 1 with a one-second half period: 1 at
        // t = 1, 0.6 at 1.5, back to 0.2 at 2, then 0.6 again at 2.5. The tween is still active
        // afterwards, and DoFacade returns null for an object without an Image.
        var tween = HelperTools.DoFacade(image.gameObject);
        Step(1, 1);
        Near(1, image.color.a);
        Step(1, 0.5f);
        Near(0.6f, image.color.a);
        Step(1, 0.5f);
        Near(0.2f, image.color.a);
        Step(1, 0.5f);
        Near(0.6f, image.color.a);
        Assert.True(tween.active);
        Assert.Null(HelperTools.DoFacade(Make("bare")));
    }

    [Fact]
    public void SetTextColorColoursTextAndEveryOutline()
    {
        // Covers both outline kinds: one object holds a Text with Outline and OutLineEx, and the
        // other holds only an Outline8 and has no Text at all.
        var go = Make("label", null, typeof(Text), typeof(Outline), typeof(OutLineEx));
        var other = Make("label8", null, typeof(Outline8));
        Color main = new Color(1, 0, 0), edge = new Color(0, 0, 1);
        HelperTools.SetTextColor(go, main, edge);
        HelperTools.SetTextColor(other, main, edge);
        Assert.Equal(main, go.GetComponent<Text>().color);
        Assert.Equal(edge, go.GetComponent<Outline>().effectColor);
        Assert.Equal(edge, go.GetComponent<OutLineEx>().OutlineColor);
        Assert.Equal(edge, other.GetComponent<Outline8>().effectColor);
    }

    [Fact]
    public void AnimationHelpersLoopStopAndSetTheAnimator()
    {
        // An Animation with no clips is left alone, so its wrap mode never becomes Loop.
        var empty = Make("empty").AddComponent<Animation>();
        HelperTools.PlayAnimationLoop(empty, "run");
        Assert.NotEqual(WrapMode.Loop, empty.wrapMode);

        var ani = Make("ani").AddComponent<Animation>();
        ani.AddClip(new AnimationClip("idle"), "idle");
        ani.AddClip(new AnimationClip("run"), "run");
        // The component is disabled before the call, and the assertions below still expect run to
        // be playing afterwards.
        ani.enabled = false;
        HelperTools.PlayAnimationLoop(ani, "run");
        Assert.Equal(WrapMode.Loop, ani.wrapMode);
        Assert.True(ani.IsPlaying("run"));
        // An empty clip name falls back to idle and stops run.
        HelperTools.PlayAnimationLoop(ani, "");
        Assert.True(ani.IsPlaying("idle"));
        Assert.False(ani.IsPlaying("run"));

        ani["run"].time = 0.7f;
        // Stopping at the first frame rewinds the state's time from 0.7 to 0 and disables the
        // state.
        HelperTools.StopAnimationAtFirstFrame(ani, "run");
        Assert.Equal((0f, false), (ani["run"].time, ani["run"].enabled));

        var animator = Make("animator").AddComponent<Animator>();
        // Normalised time 2.25 on layer 0 is read back unchanged by AnimatorPlayPercent, so it is
        // not clamped to the range 0 to 1.
        HelperTools.SetAnimatorNormalizedTime(animator, "jump", 0, 2.25f);
        Assert.Equal(2.25f, HelperTools.AnimatorPlayPercent(animator));
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("jump"));
    }

    [Fact]
    public void SetQuickOutlineChangesActiveChildrenOnly()
    {
        var root = Make("model", null, typeof(QuickOutline));
        var child = Make("arm", root.transform, typeof(QuickOutline));
        var hidden = Make("hat", root.transform, typeof(QuickOutline));
        hidden.SetActive(false);
        // Disabling with width 4 reaches the root and its active child, but the inactive hat keeps
        // its outline enabled.
        HelperTools.SetQuickOutline(root, false, 4);
        Assert.Equal((false, 4f), (root.GetComponent<QuickOutline>().enabled, root.GetComponent<QuickOutline>().OutlineWidth));
        Assert.Equal((false, 4f), (child.GetComponent<QuickOutline>().enabled, child.GetComponent<QuickOutline>().OutlineWidth));
        Assert.True(hidden.GetComponent<QuickOutline>().enabled);
    }
}
