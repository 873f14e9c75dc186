/*
 * Receives asynchronous HTTP response callbacks but acts on none of them; its only state is the
 * static Instance, which Awake sets to the last instance that woke.
 */
using Melberex.Forms;
using UnityEngine;

public class GameHeadHttpUp : Utils.PellaViaGame_AsyncHttpResponseListner
{
    public static GameHeadHttpUp Instance;
    void Awake()
    {
        Instance = this;
    }


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public override void onStartAbstract()
    {

    }

    public override void onProgressAbstract(long currentSize, long totalSize)
    {

    }

    public override void onSuccessAbstract(string statusCode, string filePath, string msg)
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
}
