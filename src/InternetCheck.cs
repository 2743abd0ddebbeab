/*
 * Runs a connectivity probe on a ThreadedJob: ThreadFunction fetches the start of a web page
 * through GetHtmlFromUri and sets internetAvailable from whether any text came back.
 * isCheckingConnection starts true, so a caller polling before the thread runs still reads it as
 * checking, and ThreadFunction clears it once the result is set.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;

public class InternetCheck : ThreadedJob {
    public bool internetAvailable;
    public bool isCheckingConnection = true;

    public InternetCheck() {}

    protected override void ThreadFunction()
    {
        isCheckingConnection = true;
        string webContent = GetHtmlFromUri("http://google.com");

        // An empty result means the request threw or got no 2xx status; any other text counts as
        // online.
        if (webContent == string.Empty) {
            internetAvailable = false;
        } else if (!webContent.Contains("schema.org/WebPage")) {
            internetAvailable = true;
        } else {
            internetAvailable = true;
        }

        isCheckingConnection = false;
    }

    protected override void OnFinished() {}
    
    /// <summary>
    /// Returns an empty string when the request throws, including on the 8000 ms timeout, or when
    /// the status is outside 200–298.
    /// </summary>
    public string GetHtmlFromUri(string resource)
    {        
        string html = string.Empty;
        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(resource);
        req.Timeout = 8000;

        try
        {
            using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
            {
                bool isSuccess = (int)resp.StatusCode < 299 && (int)resp.StatusCode >= 200;
                if (isSuccess)
                {
                    using (StreamReader reader = new StreamReader(resp.GetResponseStream()))
                    {
                        //We are limiting the array to 80 so we don't have
                        //to parse the entire html document
                        char[] cs = new char[80];
                        // The whole 80-slot buffer is appended, so any 2xx response yields an
                        // 80-character string, with unread slots left as '\0'.
                        reader.Read(cs, 0, cs.Length);
                        foreach (char ch in cs)
                        {
                            html += ch;
                        }
                    }
                }
            }
        }
        catch
        {
            return string.Empty;
        }

        return html;
    }
}
