/*
 * Queues short-lived debug strings in a static list and draws them with IMGUI at given screen
 * coordinates. Print adds an entry with a frame count, LateUpdate counts each entry down and
 * removes it once the count falls below zero, and OnGUI draws the entries that remain.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public  class DebugPrintData
{
    public int x;
    public int y;
    public string str;
    public int count;

    public DebugPrintData(int x, int y, string str, int count)
    {
        this.x = x;
        this.y = y;
        this.str = str;
        this.count = count;
    }
}

public class DebugPrint : MonoBehaviour
{
    static List<DebugPrintData> printList = new List<DebugPrintData>();

    GUIStyle style;
    GUIStyleState styleState;

    int fontSize;

	void Awake ()
    {
        // The list is static, so this Awake discards any entries queued before it ran.
        printList.Clear();
    }

	void Start()
    {
        style = new GUIStyle();
        styleState = new GUIStyleState();

        CulcFontSize();
	}

    void LateUpdate()
    {
        // Removing at i and stepping i back keeps the next entry from being skipped. Example: an
        // entry printed during Update with count 1 drops to 0 and is drawn that frame, then
        // reaches -1 and is removed on the next frame, so count n shows for n frames.
        for (int i = 0; i < printList.Count; i++)
        {
            var printData = printList[i];

            printData.count--;
            if(printData.count < 0){
                printList.RemoveAt(i);
                i--;
            }
        }
    }

    void CulcFontSize()
    {
        // The size is computed once, in Start. A height below the width uses a 320 baseline and
        // any other shape uses 480: a portrait screen 1920 high gives 80, and a landscape screen
        // 1080 high gives 67.
        float ratio = (float)Screen.height / (float)Screen.width;
        if (ratio < 1.0f)
        {
            // スマホ横画面用
            fontSize = (int)(((float)Screen.height / 320.0f) * 20.0f);
        }
        else
        {
            // スマホ縦画面用
            fontSize = (int)(((float)Screen.height / 480.0f) * 20.0f);
        }

        style.fontSize = fontSize;
        styleState.textColor = Color.white;

        style.normal = styleState;
    }

    public static void Print(int x, int y, string str, int count = 1)
    {
        DebugPrintData printData = new DebugPrintData(x, y, str, count);
        printList.Add(printData);
    }

    void OnGUI()
    {
        foreach (var printData in printList)
        {
            GUI.Label(new Rect(printData.x, printData.y, Screen.width, Screen.height), printData.str, style);
        }
    }
}
