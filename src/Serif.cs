/*
 * Shows a dialogue balloon. Open scales it in and reveals the text one character at a time through
 * a DOTween sequence timed by three game-setting durations, playing a voice sound effect at
 * intervals on each sequence update. Skip jumps the sequence to its end, and Kill stops it along
 * with the sound. White and Gray recolor the balloon for the current and the other speaker. Skip
 * and Kill act only while the shared sequence field is set.
 */
using Circle;
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Serif : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI text;
    [SerializeField]
    private Image panel;
    [SerializeField]
    private GameObject playerNamePanel;
    [SerializeField]
    private TextMeshProUGUI playerName;
    [SerializeField]
    private Color[] textColor;
    [SerializeField]
    private Color[] panelColor;
    [SerializeField]
    private int[] panelDirection;
    [SerializeField]
    private Vector2[] namePanelPos;
    [SerializeField]
    private GameObject[] serifPanelType;
    Vector2[] textPos = new Vector2[]
    { 
        new Vector2(0f, -10f),  
        new Vector2(10f, -10f),
        new Vector2(10f, -10f),  
        new Vector2(-15f, -10f),
        new Vector2(-15f, -10f)
    };


    private Sequence sequence;
    private float onPlay = 0.1f;// 前回SEを流してからの経過時間
    private const float PlaySEMessageSpeed = 0.1f;// SEを鳴らす間隔

    public void Open(int index, string text, string name, Action onComplete = null)
    {
        // 演出設定情報
        var gd = GameManager.Instance.GameSetting.SerifDuration;

        if (text == null) // textがnullならデフォルト文
        {
            text = "あいうえおかきくけこさしすせそ１\nたちつてとなにぬねのはひふへほ２";
        }
        // Any out-of-range index falls back to 4, so each per-speaker array must hold at least
        // five entries.
        if (index < 0 || index > 4) // indexが範囲外の値だったらデフォルト
        {
            index = 4;
        }

        // Resetting the timer means the first sound plays only after more than 0.1 s of updates.
        onPlay = 0.0f;
        // Starting at zero scale with a left-middle pivot makes the balloon grow out from its left
        // edge.
        GetComponent<RectTransform>().localScale = Vector3.zero;
        this.text.text = text;
        this.text.maxVisibleCharacters = 0;
        GetComponent<RectTransform>().pivot = new Vector2(0f, 0.5f);
        panel.transform.localScale = new Vector2(panelDirection[index], 1f);
        playerName.text = name;
        // Total length is gd[0] + text.Length * gd[1] + gd[2], and the newline counts as a
        // character. With 20 characters and gd[1] = 0.05, the reveal takes 1 s.
        sequence = DOTween.Sequence()
            .Append(GetComponent<RectTransform>().DOScale(Vector3.one, gd[0]).SetEase(Ease.OutBack))
            .Append(this.text.DOMaxVisibleCharacters(text.Length, text.Length * gd[1]))
            .AppendInterval(gd[2])
            .OnUpdate(() =>
            {
                PlaySEUpdate();//文字が出るSEを再生
            })
            .OnComplete(() =>
            {
                if (onComplete != null)
                {
                    onComplete();
                }
                // Clearing the field turns later Skip and Kill calls into no-ops.
                sequence = null;
            });
    }

    // ２重スキップを防止する
    public void Skip()
    {
        if (sequence != null)
        {
            // Jumps to the end so the full text shows at once, and clearing the field makes a
            // second Skip do nothing.
            sequence.Complete();
            sequence = null;
        }
    }

    public void White(int index)
    {
        if (index < 0 || index > 4) // indexが範囲外の値だったらデフォルト
        {
            index = 4;
        }

        panel.color = panelColor[index];
        text.color = textColor[index];
        playerNamePanel.GetComponent<Image>().color = Color.white;
        playerName.color = Color.white;
    }

    public void Gray(int index)
    {
        if (index < 0 || index > 4) // indexが範囲外の値だったらデフォルト
        {
            index = 4;
        }

        // Multiplying a Color also scales alpha, so alpha is reset to 1. For example, (1, 0.5, 0,
        // 1) becomes (0.66, 0.33, 0, 1).
        Color color = panelColor[index] * 0.66f;
        color.a = 1f;
        panel.color = color;
        Color color2 = textColor[index] * 0.66f;
        color2.a = 1f;
        text.color = color2;
        playerNamePanel.GetComponent<Image>().color = new Color32(171, 171, 171, 255);
        playerName.color = new Color32(171, 171, 171, 255);
    }
    /// <summary>
    /// セリフをしゃべるSEを指定時間ごとに再生します
    /// </summary>
    public void PlaySEUpdate()
    {
        // With 0.03 s frames, the fourth update reaches 0.12, passes 0.1, plays the sound and
        // restarts the count.
        onPlay += Time.deltaTime;
        if (onPlay > PlaySEMessageSpeed)
        {
            onPlay = 0.0f;
            SoundManager.Instance.Play("se_scenario_01");
        }
    }

    public void Kill()
    {
        if (sequence != null)
        {
            // Passing false kills the sequence without firing OnComplete, so the caller's
            // onComplete never runs.
            sequence.Kill(false);
            SoundManager.Instance.Stop("se_scenario_01", 0);
        }
    }
}
