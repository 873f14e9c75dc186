/*
 * Runs the whole demo in one process. It loads GameScript into the shared Lua state, then builds a
 * TopOnAdManager object and a wheel with six Image cells. It then drives a rewarded video by
 * calling the ad SDK's listener by hand, and spins the wheel from Lua. Time passes only through
 * Engine.Step, in steps of 1/30 second.
 */
using System;
using AnyThinkAds.Api;
using SLua;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part: starts Lua, builds a small scene in code, runs a rewarded video and spins the prize wheel.
/// </summary>
public static class Program
{
    /// <summary>
    /// The OnComplete handler sets the Lua global wheelStopped, which Main reads to end its frame
    /// loop.
    /// </summary>
    const string GameScript = @"
io.stdout:setvbuf('no')
AdManager = {}
function AdManager:TopOnCallBack(msg) print('Lua AdManager got: ' .. msg) end

function SpinWheel(wheel, target)
  wheel.perCount = 6
  wheel:SetParam(0.05, 2)
  wheel.OnComplete = function()
    wheelStopped = true
    print('Lua: the wheel stopped on cell ' .. target)
  end
  wheel:StartCircle(0, target, 1)
end";

    public static int Main()
    {
        LuaState lua = Utils.Singleton<sluaAux.luaSvrManager>.getInstance().luaSvr.luaState;
        lua.doString(GameScript);

        new GameObject("AdManager").AddComponent<TopOnAdManager>();
        FlashLight wheel = new GameObject("Wheel").AddComponent<FlashLight>();
        Image[] cells = new Image[6];
        for (int i = 0; i < cells.Length; i++)
        {
            GameObject cell = new GameObject("Cell" + i, typeof(RectTransform), typeof(Image));
            cells[i] = cell.GetComponent<Image>();
            wheel.AddTweenAlpha(cells[i], cell);
        }

        Console.WriteLine("Rewarded video: init, load, and the ad network answers.");
        TopOnAdManager.initVideo("reward_placement", "");
        TopOnAdManager.setParam("player-1", "level=3");
        TopOnAdManager.loadVideo();
        // Nothing loads ads here, so the load answer is played by calling the listener directly.
        // Adding the placement to Loaded is what lets the SDK's ready checks answer true.
        ATRewardedVideo.Instance.listener.onRewardedVideoAdLoaded("reward_placement");
        ATRewardedVideo.Instance.Loaded.Add("reward_placement");
        Console.WriteLine("Video ready: " + TopOnAdManager.isVideoReady());
        TopOnAdManager.showVideo();
        ATRewardedVideo.Instance.listener.onReward("reward_placement", new ATCallbackInfo { network_firm_id = 22, network_placement_id = "net-7" });
        for (int i = 0; i < 3; i++) Engine.Step(1 / 30f);

        Console.WriteLine("Prize wheel: spun from Lua.");
        lua["wheel"] = wheel;
        lua.doString("SpinWheel(wheel, 4)");
        // The cap of 3000 steps at 1/30 s allows 100 seconds of game time before the loop gives up
        // without a stop.
        for (int frame = 0; frame < 3000 && lua["wheelStopped"] == null; frame++) Engine.Step(1 / 30f);
        // Prints the index of the first cell whose alpha is exactly 1, or -1 when no cell is fully
        // lit.
        Console.WriteLine("Lit cell: " + Array.FindIndex(cells, c => c.color.a == 1));
        return 0;
    }
}
