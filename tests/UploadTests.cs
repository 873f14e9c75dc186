/*
 * Checks voice and head-image uploads against a local FileServer: each test starts a listener
 * component, asks it to upload a seeded random file from the persistent Audio folder, steps frames
 * until it reports back, and compares the bytes the server received. For voice, success must also
 * update the bubble's ComponentData and call a Lua handler, while bad input and server errors must
 * not.
 */
using System;
using System.IO;
using System.Threading;
using Melberex.Forms;
using SLua;
using UnityEngine;
using Xunit;

public class UploadTests : EngineScene
{
    /// <summary>
    /// Records the status code of a failure and whether the upload finished, so tests can wait on
    /// and inspect the outcome.
    /// </summary>
    class RecordingAudioUpdate : GameAudioUpdate
    {
        public string failure;
        public bool finished;
        public override void onFailureAbstract(string statusCode, string msg) => failure = statusCode;
        public override void onFinishAbstract() => finished = true;
    }

    static LuaState Lua => Utils.Singleton<sluaAux.luaSvrManager>.getInstance().luaSvr.luaState;
    readonly FileServer server = new FileServer();
    readonly byte[] voice = new byte[50000];

    public UploadTests()
    {
        // A fixed seed gives the same 50000 bytes on each run, and the server's copy is compared
        // with them.
        new System.Random(7).NextBytes(voice);
        Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Audio"));
        File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "Audio", "voice.amr"), voice);
        sdk.SDKManager.AudioUpUrl = server.Url;
        // The Lua handler stores the object it receives, so tests can read BattleMainWin.go to see
        // whether the callback ran.
        Lua.doString("BattleMainWin = {} function BattleMainWin:AudioUpdateComplete(go) self.go = go end");
    }

    static void StepUntil(Func<bool> done)
    {
        // Up to 500 rounds of one frame plus 10 ms give a background upload about five seconds
        // before the assertion fails.
        for (int i = 0; i < 500 && !done(); i++) { Step(); Thread.Sleep(10); }
        Assert.True(done());
    }

    [Fact]
    public void RecordedVoiceIsUploadedWholeAndReachesTheBubbleAndLua()
    {
        var listener = Make("audio-listener").AddComponent<RecordingAudioUpdate>();
        Assert.Same(listener, GameAudioUpdate.Instance);
        var bubble = Make("bubble");
        // The configured URL points at a host that cannot resolve, so the upload only reaches the
        // server through the address answered for RequestTaiJiDunLoginIpPort.
        sdk.SDKManager.AudioUpUrl = "http://files.invalid:1/upload/";
        AndroidJavaClass.Answers["RequestTaiJiDunLoginIpPort"] = new Uri(server.Url).Authority;
        try
        {
            listener.UpdateAudioFile("voice.amr,12", bubble);
            StepUntil(() => listener.finished);
        }
        finally { AndroidJavaClass.Answers.Clear(); sdk.SDKManager.RequestTaiJiDunLoginIpPort(); }
        Assert.Null(listener.failure);
        Assert.Equal(voice, server.Files["voice.amr"]);
        Assert.Equal("voice.amr,12", ComponentData.Get(bubble).Text);
        Assert.Same(bubble, Lua.doString("return BattleMainWin.go"));
    }

    [Fact]
    public void NoSecondPartUploadsNothingAndAServerErrorLeavesTheBubbleAlone()
    {
        var listener = Make("audio-listener2").AddComponent<RecordingAudioUpdate>();
        var bubble = Make("bubble");
        // A missing or empty part after the comma must not start any upload.
        listener.UpdateAudioFile("voice.amr,", bubble);
        listener.UpdateAudioFile("voice.amr", bubble);
        Step(20);
        Assert.False(listener.finished);
        Assert.Empty(server.Files);

        server.StatusCode = 500;
        listener.UpdateAudioFile("voice.amr,12", bubble);
        StepUntil(() => listener.finished);
        Assert.Equal("500", listener.failure);
        // On a 500 response the bubble gets no ComponentData and the Lua handler is not called.
        Assert.Null(bubble.GetComponent<ComponentData>());
        Assert.Null(Lua.doString("return BattleMainWin.go"));
    }

    [Fact]
    public void GameHeadHttpUpIsAValidUploadListener()
    {
        var head = Make("head-listener").AddComponent<GameHeadHttpUp>();
        Assert.Same(head, GameHeadHttpUp.Instance);
        UtilTools.GetJARUtilTools().asyncHttpUploadFile(server.Url, false, "voice.amr",
            Path.Combine(Application.persistentDataPath, "Audio", "voice.amr"), "head-listener");
        // Upload completion is polled on the server side, and the extra frames give the listener
        // time to handle the result.
        for (int i = 0; i < 500 && server.Files.IsEmpty; i++) Thread.Sleep(10);
        Step(5);
        Assert.Equal(voice, server.Files["voice.amr"]);
    }

    public override void Dispose()
    {
        // The server is stopped before the base scene is torn down.
        server.Dispose();
        base.Dispose();
    }
}
