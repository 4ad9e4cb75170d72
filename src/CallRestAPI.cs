/*
 * Wraps HTTP requests as coroutines, so a MonoBehaviour has to run them with StartCoroutine; the
 * class keeps no state of its own. Two methods POST a fixed JSON body and one GETs a fixed page,
 * and these only log what happens. The others take a caller's URL and pass the outcome to a
 * callback. Text goes through OnResult, which also receives the action string back, and raw bytes
 * go through an Action<byte[]>. A failed request reaches the callback as null rather than as an
 * error string.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using System;



public class CallRestAPI
{
    /// <summary>
    /// action is the value the caller passed in; result is the response body, or null when the
    /// request failed or came back blank.
    /// </summary>
    public delegate void OnResult(string action, string result);

    public IEnumerator PostUserData()
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");

        var jsonString = "{\"Id\":3,\"Name\":\"Sample\"}";
        byte[] byteData = System.Text.Encoding.ASCII.GetBytes(jsonString.ToCharArray());

        // Giving WWW a body makes it send a POST, with the headers supplying the JSON content
        // type.
        WWW wwwPostRequest = new WWW("http://portal.example/portal/", byteData, headers);
        yield return wwwPostRequest;
        // WWW reports failure through a non-empty error string, not an exception.
        if (string.IsNullOrEmpty(wwwPostRequest.error))
        {
            Debug.Log("Form upload complete! " + wwwPostRequest.text);
        }
        else
        {
            Debug.Log(wwwPostRequest.error);
        }
    }

    public IEnumerator PostUsingUnityWebRequest()
    {
        string jsonString = "{\"Id\":3,\"Name\":\"Sample\"}";

        byte[] byteData = System.Text.Encoding.ASCII.GetBytes(jsonString.ToCharArray());

        UnityWebRequest www = new UnityWebRequest("https://www.google.com/", "POST");
        www.uploadHandler = new UploadHandlerRaw(byteData);
        www.SetRequestHeader("Content-Type", "application/json");

        // Response
        www.downloadHandler = new DownloadHandlerBuffer();

        // Wait for REST call to complete
        yield return www.SendWebRequest();

        // isNetworkError covers failing to reach the server; isHttpError covers replies with an
        // error status.
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
        }
        else
        {
            string result = www.downloadHandler.text;
        }

    }

    public IEnumerator PostDataUsingGetMethod(string url, string action, Dictionary<string, string> bundle, OnResult onResult)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(url);
        if (bundle != null)
        {
            sb.Append("json?");

            sb.Append("action");
            sb.Append("=");
            // EscapeDataString throws on null, so action and every value must be non-null whenever
            // a bundle is passed.
            sb.Append(Uri.EscapeDataString(action));

            foreach (string key in bundle.Keys)
            {
                string value;
                bundle.TryGetValue(key, out value);
                
                sb.Append("&");
                sb.Append(Uri.EscapeDataString(key));
                sb.Append("=");
                sb.Append(Uri.EscapeDataString(value));
            }
        }
        url = sb.ToString();
        WWW www = new WWW(url);
        // Polls once per frame until the request finishes, whether it succeeds or fails.
        while (!www.isDone)
        {
            yield return null;
        }
        string result = null;

        if (string.IsNullOrEmpty(www.error))
        {
            result = www.text;
            // A blank body is treated like a failure, so callers only have to check for null.
            if (result == null || result.Trim() == string.Empty)
            {
                result = null;
            }
        }
        if (onResult != null)
        {
            // The callback is held back two seconds of real time, unaffected by Time.timeScale.
            // Without a callback the request still runs, but its result is dropped.
            yield return new WaitForSecondsRealtime(2);
            onResult(action,result);
        }
    }

    /// <summary>
    /// Works like PostDataUsingGetMethod on a ready-made URL, but calls back as soon as the request
    /// finishes.
    /// </summary>
    public IEnumerator GetDataUsingGetMethod(string url, string action, OnResult onResult) 
    {
        WWW www = new WWW(url);
        while (!www.isDone)
        {
            yield return null;
        }

        string result = null;
        if (string.IsNullOrEmpty(www.error))
        {
            result = www.text;
            if (result == null || result.Trim() == string.Empty)
            {
                result = null;
            }
        }
        if (onResult != null)
        {
            onResult(action,result);
        }
    }

    /// <summary>
    /// Passes the raw response bytes, or null on error; unlike the text methods, an empty
    /// successful body is passed on as it is.
    /// </summary>
    public IEnumerator DownloadData(string url, Action<byte[]> onResult)
    {
        WWW www = new WWW(url);
        while (!www.isDone)
        {
            yield return null;
        }

        if (string.IsNullOrEmpty(www.error))
        {
            if (onResult != null)
            {
                onResult(www.bytes);
            }
        }
        else
        {
            if (onResult != null)
            {
                onResult(null);
            }
        }
    }

    public IEnumerator GetUsingUnityWebRequest()
    {
        UnityWebRequest www = UnityWebRequest.Get("https://www.google.com/");

        // Wait for REST call to complete
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
        }
        else
        {
            Debug.Log(www.downloadHandler.text);
        }
    }
}
