/*
 * Holds the web server's address and fetches API replies from it over HTTP as coroutines. A
 * successful reply's text goes to the caller's callback; a failed fetch is logged and the callback
 * is not called.
 */
using System;
using System.Collections;
using UnityEngine;

public class ARDIServer : MonoBehaviour {
    public string WebServerURL = string.Empty;
    public string WebURL = string.Empty;
    public int WebPortNumber = 80;
    public bool ConnectionRequired = false;
    public bool Passive = true;

    /// <summary>
    /// Server is "host" or "host:port"; port 80 when none is given. The server is remembered for
    /// the next start.
    /// </summary>
    public void Connect(string Server)
    {
        string[] Parts = Server.Split(':');
        // "host:8080" gives port 8080 and WebURL "host:8080", while "host" gives "host:80". A
        // non-numeric port makes int.Parse throw before any field is changed.
        WebPortNumber = Parts.Length > 1 ? int.Parse(Parts[1]) : 80;

        WebServerURL = Parts[0] + ":" + WebPortNumber;
        WebURL = WebServerURL;
        Debug.Log("Connected to server " + WebURL);

        PlayerPrefs.SetString("VEServerName", Server);
    }

    public void CallAPI(string API, Action<string> Callback)
    {
        StartCoroutine(FetchAPI(API, Callback));
    }

    IEnumerator FetchAPI(string API, Action<string> Callback)
    {
        WWW Fetcher = new WWW("http://" + WebURL + "/api/" + API);

        yield return Fetcher;

        if (string.IsNullOrEmpty(Fetcher.error))
        {
            Callback(Fetcher.text);
        }
        else
        {
            Debug.LogError("API call " + API + " failed: " + Fetcher.error);
        }
    }
}
