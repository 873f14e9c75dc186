/*
 * Uploads a locally recorded voice file and, once the upload reports success, passes the stored
 * voice info to a chat object and to a Lua callback. UpdateAudioFile keeps the info string and
 * chat object in fields that onSuccessAbstract reads later. A new call therefore replaces what an
 * earlier, still-pending upload will report.
 */
using System;
using Melberex.Forms;
using UnityEngine;
using UI.Controller;

public class GameAudioUpdate : Utils.PellaViaGame_AsyncHttpResponseListner
{
    public static GameAudioUpdate Instance;

    private string sUpdateAudioInfo = "";

    GameObject chatGameObject;
    public override void onStartAbstract()
    {

    }

    public override void onProgressAbstract(long currentSize, long totalSize)
    {

    }

    public override void onFailureAbstract(string statusCode, string msg)
    {
    }

    public override void onFinishAbstract()
    {
    }

    
    public override void onRetryAbstract()
    {

    }

    // Use this for initialization
    void Awake()
    {
        // The last instance to wake is the one reachable through Instance.
        Instance = this;
        InitData();
    }

    void Start()
    {

    }
    void Update()
    {

    }

    void InitData()
    {

    }
    public override void onSuccessAbstract(string statusCode, string filePath, string msg)
    {
        if (chatGameObject != null)
        {
            ComponentData.Get(chatGameObject).Text = sUpdateAudioInfo;
            UIManager.CallLuaFuncCall("BattleMainWin:AudioUpdateComplete", chatGameObject);
        }
    }

    //上传游戏中本地录制的语音
    public void UpdateAudioFile(string sAudioInfo, GameObject chatGo)
    {
        // These are stored before the input check, so even a rejected call replaces the chat
        // object and text that a later success uses.
        sUpdateAudioInfo = sAudioInfo;
        chatGameObject = chatGo;

        //第一部分是文件名  第二部分是路径
        string[] strInfos = sAudioInfo.Split(',');

        //空串直接过滤掉
        if (strInfos.Length < 2 || string.IsNullOrEmpty(strInfos[1]))
        {
            return;
        }

        string sfilePath = Application.persistentDataPath;
        sfilePath = sfilePath.Replace("\\", "/");
        sfilePath = string.Format("{0}/Audio/{1}", sfilePath, strInfos[0]);

        sdk.SDKManager.RequestTaiJiDunLoginIpPort();
        JARUtilTools uTool = UtilTools.GetJARUtilTools();
        if (uTool != null)
        {
            uTool.asyncHttpUploadFile(sdk.SDKManager.GetSaveUrl(sdk.SDKManager.AudioUpUrl), false, strInfos[0], sfilePath, transform.name);
        }

    }
}
