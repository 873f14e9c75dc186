using UnityEngine;

namespace Utils
{
    /// <summary>
    /// Receives the steps of an HTTP request on the main thread.
    /// </summary>
    public abstract class PellaViaGame_AsyncHttpResponseListner : MonoBehaviour
    {
        public abstract void onStartAbstract();
        public abstract void onProgressAbstract(long currentSize, long totalSize);
        public abstract void onSuccessAbstract(string statusCode, string filePath, string msg);
        public abstract void onFailureAbstract(string statusCode, string msg);
        public abstract void onFinishAbstract();
        public abstract void onRetryAbstract();
    }
}
