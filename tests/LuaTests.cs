/*
 * Exercises the SLua bindings and the Lua callbacks made from C#. Each test pushes components into
 * globals of the shared Lua state, runs Lua through doString, and reads globals or returned values
 * back. The state comes from the luaSvrManager singleton, so globals stay set between tests and
 * each test reassigns whatever it reads. Lua numbers come back as doubles, which is why the
 * expectations are written as 1.0, 6.0 and so on.
 */
using System;
using SLua;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LuaTests : EngineScene
{
    static LuaState Lua => Utils.Singleton<sluaAux.luaSvrManager>.getInstance().luaSvr.luaState;

    /// <summary>
    /// Builds a FlashLight wheel with six Image cells and adds each cell from Lua with
    /// AddTweenAlpha, so the cells go in through the binding.
    /// </summary>
    FlashLight MakeWheel()
    {
        var wheel = Make("wheel").AddComponent<FlashLight>();
        Lua["w"] = wheel;
        for (int i = 0; i < 6; i++)
        {
            var cell = Make("cell" + i, null, typeof(Image));
            Lua["img"] = cell.GetComponent<Image>();
            Lua["go"] = cell;
            Lua.doString("w:AddTweenAlpha(img, go)");
        }
        return wheel;
    }

    [Fact]
    public void FlashLightBindingDrivesTheWheelAndCallsLuaOnComplete()
    {
        var wheel = MakeWheel();
        Lua.doString(@"
            done = 0
            w.perCount = 6
            w.scaleValue = 1.5
            w:SetParam(0.05, 1)
            w.OnComplete = function() done = done + 1 end
            w:StartCircle(0, 3, 1)");
        Assert.Equal(1.5, Lua.doString("return w.scaleValue"));
        Assert.Equal(6.0, Lua.doString("return w.perCount"));
        // Two hundred steps of 0.05 s give ten seconds of simulated time, after which the circle
        // run is expected to have finished and fired OnComplete exactly once.
        Step(200, 0.05f);
        Assert.Equal(1.0, Lua["done"]);

        // Assigning the table {'+=', f} adds f to the existing delegate instead of replacing it,
        // so the next run increments both done and extra. The table {'-=', f} then removes f
        // again, so only done grows.
        Lua.doString("extra = 0; f = function() extra = extra + 1 end; w.OnComplete = {'+=', f}; w:StartCircle(0, 2, 1)");
        Step(200, 0.05f);
        Assert.Equal(2.0, Lua["done"]);
        Assert.Equal(1.0, Lua["extra"]);
        Lua.doString("w.OnComplete = {'-=', f}; w:StartCircle(0, 1, 1)");
        Step(200, 0.05f);
        Assert.Equal(3.0, Lua["done"]);
        Assert.Equal(1.0, Lua["extra"]);
    }

    [Fact]
    public void FollowMonoBindingReadsAndWritesAndTheObjectFollows()
    {
        var target = Make("target");
        target.transform.localPosition = new Vector3(3, 4, 0);
        var follower = Make("follower").AddComponent<FollowMono>();
        Lua["f"] = follower;
        Lua["t"] = target.transform;
        Lua.doString("f.tfTarget = t; f.bLocal = true");
        Assert.Same(target.transform, Lua.doString("return f.tfTarget"));
        Assert.Equal(true, Lua.doString("return f.bLocal"));
        Step();
        Near(new Vector3(3, 4, 0), follower.transform.localPosition);
    }

    [Fact]
    public void ABindingThatThrowsRaisesALuaErrorThatDoStringReports()
    {
        Lua["w"] = MakeWheel();
        // Passing a string where a number is expected, or the wheel where an Image is expected,
        // makes the binding raise a Lua error. doString rethrows it as an Exception carrying the
        // type message, and the last line shows the state is still usable after the error.
        var e = Assert.Throws<Exception>(() => Lua.doString("w:SetParam('fast', 1)"));
        Assert.Contains("number expected", e.Message);
        e = Assert.Throws<Exception>(() => Lua.doString("w:AddTweenAlpha(w, w)"));
        Assert.Contains("Image expected", e.Message);
        Assert.Equal(7.0, Lua.doString("w.perCount = 7 return w.perCount"));
    }

    [Fact]
    public void UIManagerCallsLuaMethodsWithTheTableAsSelf()
    {
        Lua.doString(@"
            AdManager = { got = nil }
            function AdManager:TopOnCallBack(text) self.got = text end
            BattleMainWin = {}
            function BattleMainWin:AudioUpdateComplete(go) self.go = go end");
        // The target is named as Table:Method, and the Lua method receives the table as self,
        // which is how self.got lands on AdManager.
        UI.Controller.UIManager.CallLuaFuncParam("AdManager:TopOnCallBack", "{\"func\":\"onLoaded\"}");
        Assert.Equal("{\"func\":\"onLoaded\"}", Lua.doString("return AdManager.got"));
        var bubble = Make("bubble");
        UI.Controller.UIManager.CallLuaFuncCall("BattleMainWin:AudioUpdateComplete", bubble);
        Assert.Same(bubble, Lua.doString("return BattleMainWin.go"));
    }

    [Fact]
    public void MouseEventMonoRunsLuaHandlersAndItsDelegates()
    {
        var button = Make("button").AddComponent<MouseEventMono>();
        Lua.doString("events = {} function OnMouse(go) events[#events + 1] = go end");
        var fired = new System.Collections.Generic.List<string>();
        button.onHover = go => fired.Add("hover");
        button.onMouseDown = go => fired.Add("down");
        button.onMouseUp = go => fired.Add("up");
        button.onClick = go => fired.Add("click");
        button.onDragOver = (dragged, to) => fired.Add("over " + dragged.name);
        button.onDragEnd = go => fired.Add("end");
        // Lua handlers are registered for event types 1 to 3. The seven messages below produce
        // exactly three Lua calls, each with the button object as its argument, while the six C#
        // delegates fire in order. OnHover(false) adds no entry to either list.
        for (int type = 1; type <= 3; type++) button.RegisterLuaHandler(type, "OnMouse");
        button.gameObject.SendMessage("OnHover", true);
        button.gameObject.SendMessage("OnHover", false);
        button.gameObject.SendMessage("OnPress", true);
        button.gameObject.SendMessage("OnPress", false);
        button.gameObject.SendMessage("OnClick");
        button.gameObject.SendMessage("OnDragOver", Make("card"));
        button.gameObject.SendMessage("OnDragEnd");
        Assert.Equal(3.0, Lua.doString("return #events"));
        Assert.Same(button.gameObject, Lua.doString("return events[3]"));
        Assert.Equal(new[] { "hover", "down", "up", "click", "over card", "end" }, fired);
        // An empty name clears the type 3 handler, so the click that follows adds no Lua event.
        button.RegisterLuaHandler(3, "");
        button.gameObject.SendMessage("OnClick");
        Assert.Equal(3.0, Lua.doString("return #events"));
    }
}
