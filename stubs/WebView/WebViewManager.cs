// Stand-in for the in-app web view (a device feature: a browser view laid over the game screen).
// No device is here: it keeps whether a page is shown and prints the address and the rectangle
// it would show it in, and its release.
using System;

public class WebViewManager
{
    bool isWebView;

    public bool IsWebView()
    {
        return isWebView;
    }

    public void OpenUrl(string url, float x, float y, float width, float height)
    {
        isWebView = true;
        Console.WriteLine("[webview] open " + url + " at " + x + "," + y + " size " + width + "x" + height);
    }

    public void Release()
    {
        isWebView = false;
        Console.WriteLine("[webview] release");
    }
}
