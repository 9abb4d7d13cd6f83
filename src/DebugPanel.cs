/*
 * A debug menu that sets game-wide debug flags and offers a few developer actions. OK turns debug
 * parameters on and copies the speed-up toggle into GameData before closing, while Cancel turns
 * them off. Reset clears the registration flag and saved user data, stops the music and fades out
 * before loading the Init scene. Other handlers send a progress value chosen from a dropdown, show
 * build information text and open the platform achievements screen.
 */
using Circle;
using Circle.Common;
using Circle.Common.SCWeb;
using Circle.Data;
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class DebugPanel : MenuBase
{
    public Dropdown serverUrlDropDown;
    public Dropdown townDropDown;
    public Dropdown userPhaseDropDown;

    public Text uuidText;
    public Text savedUuidText;

    public Circle.Init.DebugInputUUID debugInputUuid;

    public Toggle speedUp;
    public Toggle movieSkip;

    public GameObject jenkinsBuildVersion;

    static TweenCallback ces;

    // Use this for initialization
    void Awake()
    {
    }


    // Use this for initialization
    void Start()
    {

    }


    public void OnSelectTownPhase(int id)
    {
    }


    public void OnClickOK()
    {
        GameData.isEnableDebugParam = true;

        GameData.isSpeedUp = speedUp.isOn;

        PanelOut();
    }

    public void OnClickCancel()
    {
        GameData.isEnableDebugParam = false;

        PanelOut();
    }

    public void OnClickShowDetail()
    {

    }

    public void OnClickResetButton()
    {
        NetworkSCWebManager.SetRegistaered(false);
        UserDataLoader.Delete();
        PopupManager.ShowNowLoading(false);

        SoundManager.Instance.StopCurrentBGM(200);

        // The front panel is tinted black first, so the fade that follows covers the screen in
        // black.
        SequenceManager.Instance.frontPanel.GetComponent<Image>().color = Color.black;
        // The scene change sits in the tween's OnComplete, so it only happens after the fade
        // started here has finished.
        SequenceManager.Instance.Fade(1, 0.25f).OnComplete(() =>
        {
            SequenceManager.Instance.ChangeScene(SequenceManager.Scene.Init);
        }).SetEase(DG.Tweening.Ease.Linear);
    }

    public void UUIDInit()
    {
    }

    public void OnClickSaveUUID()
    {
    }

    public void OnClickSpellUUID()
    {
    }


    public void SetUserProgressList()
    {
    }

    public void OnClickApplyProgressButton()
    {
        // Dropdown indices start at 0 and Progress values start one higher, so index 0 sends
        // (Progress)1; the same value is logged when the request returns.
        NetworkSCWebManager.Instance.ProgressSet(
            (Progress)(userPhaseDropDown.value + 1),
            (req) =>
            {
                Debug.LogWarning("進行度:" + (userPhaseDropDown.value + 1).ToString());
            });
    }

    public void JenkinsBuildVersionInit()
    {
        TextAsset jenkinsText = Resources.Load("JenkinsBuild") as TextAsset;
        string jenkinsString = "<color=#CCCCCC>JenkinsBuild";

        // \r、\n 改行で分割して配列に入れる
        string[] jenkinsList = jenkinsText.text.Split('\r', '\n');

        // 分割した配列を一個ずつ足す
        foreach (string j in jenkinsList)
        {
            // The split keeps empty entries, so a CRLF line break also yields an empty entry, and
            // every entry, empty or not, gets two line breaks in front of it.
            jenkinsString += "\n\n";
            jenkinsString += j;
        }
        jenkinsString += "</color>";

        jenkinsBuildVersion.GetComponent<TMPro.TextMeshProUGUI>().text = jenkinsString;
    }


    public void OnClickJisseki()
    {
        UnityEngine.Social.ShowAchievementsUI();
    }
}
