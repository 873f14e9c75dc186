/*
 * Uploads one file as a multipart POST without blocking the game. The HTTP work runs as a task,
 * and a coroutine on the listener component polls it each frame, so every listener callback runs
 * on Unity's main thread. The listener is found by GameObject name.
 */
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Uploads files over HTTP and reports to the listener component on the GameObject named by the caller.
/// </summary>
public class JARUtilTools
{
    private static readonly HttpClient client = new HttpClient();

    /// <summary>
    /// POSTs the file as multipart form data. The listener is told on the main thread: onStartAbstract, then
    /// onSuccessAbstract or onFailureAbstract, then onFinishAbstract.
    /// </summary>
    public void asyncHttpUploadFile(string url, bool bFlag, string fileName, string filePath, string listenerName)
    {
        // With no such object or no listener component, the error is only logged and no callback
        // is sent, not even onStartAbstract.
        GameObject listenerGo = GameObject.Find(listenerName);
        Utils.PellaViaGame_AsyncHttpResponseListner listener = listenerGo != null ? listenerGo.GetComponent<Utils.PellaViaGame_AsyncHttpResponseListner>() : null;
        if (listener == null)
        {
            Debug.LogError("asyncHttpUploadFile: no listener on " + listenerName);
            return;
        }
        listener.StartCoroutine(Upload(listener, url, fileName, filePath));
    }

    private static IEnumerator Upload(Utils.PellaViaGame_AsyncHttpResponseListner listener, string url, string fileName, string filePath)
    {
        listener.onStartAbstract();
        Task<(int status, string body)> task = Post(url, fileName, filePath);
        // Yields one frame per check. The coroutine stops if the listener's object is destroyed or
        // disabled, and then no result is reported.
        while (!task.IsCompleted)
        {
            yield return null;
        }
        if (task.IsFaulted)
        {
            // Failures with no HTTP answer, such as an unreadable file or a network error, report
            // status "0".
            listener.onFailureAbstract("0", task.Exception.GetBaseException().Message);
        }
        else if (task.Result.status >= 200 && task.Result.status < 300)
        {
            listener.onSuccessAbstract(task.Result.status.ToString(), filePath, task.Result.body);
        }
        else
        {
            listener.onFailureAbstract(task.Result.status.ToString(), task.Result.body);
        }
        listener.onFinishAbstract();
    }

    private static async Task<(int, string)> Post(string url, string fileName, string filePath)
    {
        using (MultipartFormDataContent form = new MultipartFormDataContent())
        {
            // The whole file is read into memory and sent in a form field named "file" under the
            // given fileName.
            form.Add(new ByteArrayContent(await File.ReadAllBytesAsync(filePath)), "file", fileName);
            using (HttpResponseMessage response = await client.PostAsync(url, form))
            {
                return ((int)response.StatusCode, await response.Content.ReadAsStringAsync());
            }
        }
    }
}
