/*
 * Slides, scales or toggles a set of UI objects into and out of view around a parent panel, using
 * DOTween tweens. Init records each object's layout position once, and PanelIn and PanelOut then
 * place every object relative to that position according to the chosen AnimMode and tween it there
 * or away. Each tween's completion callback raises a shared finishedCount, and only when it equals
 * the total object count does the end handling run, which sets the open/ready flags, raycast
 * blocking and the parent's position. Subclasses can override OnEndInAnim and OnEndOutAnim to
 * react when an animation finishes.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 単体アニメーションの親パネル
/// </summary>
public class MenuBase : MonoBehaviour
{
    public enum AnimMode
    {
        None        = 0,
        Up          = 1,
        Down        = 2,
        Left        = 3,
        Right       = 4,
        Active      = 5,
        Scale       = 6,
    }

    public AnimMode inAnimMode;
    public AnimMode outAnimMode;

    /// <summary>
    /// isMenuOpen turns true as soon as PanelIn starts and false only when the last out tween
    /// finishes; isMenuReady is true only from the end of an in animation until the next PanelIn or
    /// PanelOut.
    /// </summary>
    public bool isMenuOpen;
    public bool isMenuReady;

    /// <summary>
    /// Set by PanelIn and PanelOut, cleared by OnEndInAnim and OnEndOutAnim; IsAnimation exposes it
    /// read-only.
    /// </summary>
    volatile private bool isAnimation;
    public bool IsAnimation { get { return isAnimation; } }

    [SerializeField, Header("親パネル(入場時に座標0,0に移動します)")]
    public GameObject parentObj;
    /// <summary>
    /// Captured once by Init; PanelIn moves the parent to the origin and the final out callback
    /// puts it back at this position.
    /// </summary>
    protected Vector3 parentPos;            // デフォルト位置
    protected CanvasGroup parentCanvas;

    [SerializeField, Header("入場させるObjectをここに追加してください")]
    public GameObject[] objs;

    /// <summary>
    /// defaultX[i] and defaultY[i] hold objs[i]'s local position from Init, the rest point that
    /// every tween returns to or offsets from.
    /// </summary>
    protected int objNum;
    protected float[] defaultX;
    protected float[] defaultY;

    /// <summary>
    /// Stagger: object i starts after delay * i seconds, so with delay 0.1 and three objects the
    /// last one starts at 0.2 s and ends at 0.2 + inTime.
    /// </summary>
    [SerializeField, Header("複数のobjをずらしながら入退場するときの時間差")]
    public float delay;

    [Header("右(下)入場が必要なObjectはこちらへ")]
    [SerializeField]
    public GameObject[] rightDownSideObjs;

    /// <summary>
    /// Count and rest positions for rightDownSideObjs, filled by Init in the same way as objNum,
    /// defaultX and defaultY.
    /// </summary>
    protected int rdObjNum;
    protected float[] defaultRdX;
    protected float[] defaultRdY;

    protected bool isInit;

    /// <summary>
    /// Offset that places objects off-screen; for example, mode Left puts an object at x = defaultX
    /// - 1280 and slides it back to defaultX.
    /// </summary>
    protected float ScreenX = 1280f;                    // 標準の長さ（これ以上の大きさがあれば外の表示されない）
    protected float ScreenY = 1280f;                    // 標準の長さ（これ以上の大きさがあれば外の表示されない）

    [Header("入場のアニメーション時間を設定して下さい")]
    [SerializeField]
    public float inTime = 0.3f;         // 入場時のアニメーション時間
    [SerializeField, Header("退場のアニメーション時間を設定して下さい")]
    public float outTime = 0.3f;         // 退場のアニメーション時間

    [SerializeField, Header("InアニメーションのEase設定")]
    public Ease easeTypeIn = Ease.InOutQuint;
    [Header("OutアニメーションのEase設定")]
    [SerializeField]
    public Ease easeTypeOut = Ease.InOutQuint;      // 退場アニメーションタイプ

    protected bool isBusyAnim;

    /// <summary>
    /// Z given to objects when they are placed for an in animation; the move tweens target a
    /// Vector2, which converts to z = 0, so z goes from this value to 0 as the objects arrive.
    /// </summary>
    protected float priorityZ = -1f;                // パネルの優先度を指定

    /// <summary>
    /// Counts the completed tweens of the running in or out animation; the end handling fires when
    /// it reaches objNum + rdObjNum.
    /// </summary>
    private int finishedCount;

    protected System.Action allCloseCallback;

    /// <summary>
    /// Runs lazily on the first PanelIn or PanelOut and is skipped after that, so the objects must
    /// be at their layout positions at that moment, and later changes to objs or their positions
    /// are not picked up. The CanvasGroup is optional, and every use of it checks for null.
    /// </summary>
    protected void Init()
    {
        parentPos = parentObj.transform.localPosition;
        parentCanvas = parentObj.GetComponent<CanvasGroup>();

        objNum = objs.Length;
        defaultX = new float[objNum];
        defaultY = new float[objNum];

        for (int i = 0; i < objNum; ++i)
        {
            //// デフォルト位置を保存
            defaultX[i] = objs[i].transform.localPosition.x;
            defaultY[i] = objs[i].transform.localPosition.y;
        }

        rdObjNum = rightDownSideObjs.Length;
        defaultRdX = new float[rdObjNum];
        defaultRdY = new float[rdObjNum];

        for (int i = 0; i < rdObjNum; ++i)
        {
            //// デフォルト位置を保存
            defaultRdX[i] = rightDownSideObjs[i].transform.localPosition.x;
            defaultRdY[i] = rightDownSideObjs[i].transform.localPosition.y;
        }

        isInit = true;
    }

    public virtual void PanelIn()
    {
        // パネル情報が初期化されていない場合は初期化
        if (!isInit)
        {
            Init();
        }

        Debug.Log("PanelIn");

        // The flags are set before the mode switch so they are already in place when None or
        // Active finishes synchronously inside this call.
        isAnimation = true;
        isMenuOpen = true;
        isMenuReady = false;

        parentObj.transform.localPosition = Vector3.zero;

        // Input is blocked while objects move; the None and Active branches re-enable it directly,
        // and OnEndInAnimEach re-enables it once all tweens have finished.
        if (parentCanvas != null) parentCanvas.blocksRaycasts = false;

        isBusyAnim = true;
        // Resetting the count here stops a count left over from an earlier animation from
        // completing this one early.
        finishedCount = 0;

        switch (inAnimMode)
        {
            case AnimMode.None: // 位置移動をなしの場合はなし処理してアニメーション終了
                if (parentCanvas != null) parentCanvas.blocksRaycasts = true;
                OnEndInAnim();
                break;
            case AnimMode.Up:
                PanelInUp();
                break;
            case AnimMode.Down:
                PanelInDown();
                break;
            case AnimMode.Left:
                PanelInLeft();
                break;
            case AnimMode.Right:
                PanelInRight();
                break;
            case AnimMode.Active:
                PanelInActive();
                break;
            case AnimMode.Scale:
                PanelInScale();
                break;
        }
    }

    /// <summary>
    /// Up: objs start one ScreenY below their rest point and rise, while right/down objects start
    /// one ScreenY above theirs and fall, so the two groups arrive from opposite sides.
    /// </summary>
    private void PanelInUp()
    {
        for (int i = 0; i < objNum; ++i)
        {
            // 初期位置
            objs[i].transform.localPosition = new Vector3(defaultX[i], defaultY[i] - ScreenY, priorityZ);
        }
        for (int i = 0; i < rdObjNum; ++i)
        {
            // 初期位置
            rightDownSideObjs[i].transform.localPosition = new Vector3(defaultRdX[i], defaultRdY[i] + ScreenY, priorityZ);
        }

        PanelInMove();
    }
    /// <summary>
    /// Mirror of Up: objs come down from above and right/down objects rise from below.
    /// </summary>
    private void PanelInDown()
    {
        for (int i = 0; i < objNum; ++i)
        {
            // 初期位置
            objs[i].transform.localPosition = new Vector3(defaultX[i], defaultY[i] + ScreenY, priorityZ);
        }
        for (int i = 0; i < rdObjNum; ++i)
        {
            // 初期位置
            rightDownSideObjs[i].transform.localPosition = new Vector3(defaultRdX[i], defaultRdY[i] - ScreenY, priorityZ);
        }

        PanelInMove();
    }
    /// <summary>
    /// objs enter from the left and right/down objects from the right.
    /// </summary>
    private void PanelInLeft()
    {
        for (int i = 0; i < objNum; ++i)
        {
            // 初期位置
            objs[i].transform.localPosition = new Vector3(defaultX[i] - ScreenX, defaultY[i], priorityZ);
        }
        for (int i = 0; i < rdObjNum; ++i)
        {
            // 初期位置
            rightDownSideObjs[i].transform.localPosition = new Vector3(defaultRdX[i] + ScreenX, defaultRdY[i], priorityZ);
        }

        PanelInMove();
    }
    /// <summary>
    /// objs enter from the right and right/down objects from the left.
    /// </summary>
    private void PanelInRight()
    {
        for (int i = 0; i < objNum; ++i)
        {
            // 初期位置
            objs[i].transform.localPosition = new Vector3(defaultX[i] + ScreenX, defaultY[i], priorityZ);
        }
        for (int i = 0; i < rdObjNum; ++i)
        {
            // 初期位置
            rightDownSideObjs[i].transform.localPosition = new Vector3(defaultRdX[i] - ScreenX, defaultRdY[i], priorityZ);
        }

        PanelInMove();
    }

    /// <summary>
    /// Shows every object at once with no tween, so the in animation ends within this call.
    /// </summary>
    private void PanelInActive()
    {
        SetActiveAll(true);

        if (parentCanvas != null) parentCanvas.blocksRaycasts = true;

        OnEndInAnim();
    }

    private void PanelInMove()
    {
        // Scale is reset because a Scale-mode exit leaves objects at 0.01.
        for (int i = 0; i < objNum; ++i)
        {
            // 初期化
            objs[i].transform.localScale = Vector3.one;
        }

        for (int i = 0; i < objNum; ++i)
        {
            // スクロールアニメーション
            objs[i].transform.DOLocalMove(new Vector2(defaultX[i], defaultY[i]), inTime, false)
                .SetDelay(delay * i)
                .SetEase(easeTypeIn)
                .OnComplete(OnEndInAnimEach);
        }
        // Right/down objects use their own index for the delay, so objs[0] and
        // rightDownSideObjs[0] start together.
        for (int i = 0; i < rdObjNum; ++i)
        {
            // スクロールアニメーション
            rightDownSideObjs[i].transform.DOLocalMove(new Vector2(defaultRdX[i], defaultRdY[i]), inTime, false)
                .SetDelay(delay * i)
                .SetEase(easeTypeIn)
                .OnComplete(OnEndInAnimEach);
        }
    }

    private void PanelInScale()
    {
        // 右(下)のObjectは動かさないので終わった数に入れておく
        finishedCount = rdObjNum;
        for (int i = 0; i < objNum; ++i)
        {
            // 初期位置
            objs[i].transform.localPosition = new Vector3(defaultX[i], defaultY[i], priorityZ);
            objs[i].transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);

            // スケールアニメーション
            objs[i].transform.DOScale(new Vector3(1f, 1f, 1f), inTime)
                .SetDelay(delay * i)
                .SetEase(easeTypeIn)
                .OnComplete(OnEndInAnimEach);
        }
    }

    public virtual void PanelOut(System.Action allCloseCallback = null)
    {
        Debug.Log("PanelOut");

        // パネル情報が初期化されていない場合は初期化
        if (!isInit)
        {
            Init();
        }

        this.allCloseCallback = allCloseCallback;

        if (parentCanvas != null) parentCanvas.blocksRaycasts = false;
        isAnimation = true;
        isMenuReady = false;
        isBusyAnim = true;
        finishedCount = 0;

        switch (outAnimMode)
        {
            case AnimMode.None: // 位置移動をなしの場合はそのまま退場処理
                // 最後の1つが終わったのと同じ終了処理 (親位置の復帰、閉じた状態、コールバック)
                finishedCount = objNum + rdObjNum - 1;
                OnEndOutAnimEach();
                break;
            case AnimMode.Up:
                // Up moves objs up by ScreenY and right/down objects down by the same amount,
                // because PanelOutMove subtracts the offset for that group; the other directions
                // follow the same pattern.
                PanelOutMove(0f, ScreenY);
                break;
            case AnimMode.Down:
                PanelOutMove(0f, -ScreenY);
                break;
            case AnimMode.Left:
                PanelOutMove(-ScreenX, 0f);
                break;
            case AnimMode.Right:
                PanelOutMove(ScreenX, 0f);
                break;
            case AnimMode.Active:
                PanelOutActive();
                break;
            case AnimMode.Scale:
                PanelOutScale();
                break;
        }
    }

    private void PanelOutActive()
    {
        SetActiveAll(false);

        // 最後の1つが終わったのと同じ終了処理 (親位置の復帰、閉じた状態、コールバック)
        finishedCount = objNum + rdObjNum - 1;
        OnEndOutAnimEach();
    }

    // パネルを退出させるときにずらす座標
    private void PanelOutMove(float targetX, float targetY)
    {
        for (int i = 0; i < objNum; ++i)
        {
            // Targets are computed from the recorded rest point, not the current position, so an
            // exit started during an entry still ends exactly one offset away from rest.
            objs[i].transform.DOLocalMove(
                    new Vector2(defaultX[i] + targetX, defaultY[i] + targetY),
                    outTime,
                    false
                )
                .SetDelay(delay * i)
                .SetEase(easeTypeOut)
                .OnComplete(OnEndOutAnimEach);
        }

        for (int i = 0; i < rdObjNum; ++i)
        {
            // 右(下)入場パネルを退場
            rightDownSideObjs[i].transform.DOLocalMove(
                new Vector2(defaultRdX[i] - targetX, defaultRdY[i] - targetY),
                    outTime,
                    false
                )
                .SetDelay(delay * i)
                .SetEase(easeTypeOut)
                .OnComplete(OnEndOutAnimEach);
        }
    }

    /// <summary>
    /// Right/down objects stay where they are; only objs shrink to 0.01, a scale that PanelInMove
    /// or PanelInScale later resets.
    /// </summary>
    private void PanelOutScale()
    {
        // 右(下)のObjectは動かさないので終わった数に入れておく
        finishedCount = rdObjNum;
        for (int i = 0; i < objNum; ++i)
        {
            // スケールアニメーション
            objs[i].transform.DOScale(new Vector3(0.01f, 0.01f, 0.01f), outTime)
                .SetDelay(delay * i)
                .SetEase(easeTypeOut)
                .OnComplete(OnEndOutAnimEach);
        }
    }

    /// <summary>
    /// Callbacks that arrive when no animation is marked busy, such as late completions after the
    /// count was already reached, are ignored.
    /// </summary>
    protected virtual void OnEndInAnimEach()
    {
        // 登場アニメーション中でなければ何もしない
        if (!isBusyAnim) return;

        // アニメーション終了をカウント
        if (++finishedCount == objNum + rdObjNum)
        {
            isBusyAnim = false;
            if (parentCanvas != null) parentCanvas.blocksRaycasts = true;

            OnEndInAnim();
        }
    }

    protected virtual void OnEndInAnim()
    {
        isAnimation = false;        // アニメーション終了
        isMenuReady = true;         // メニュー入場アニメーション終了
    }

    protected virtual void OnEndOutAnimEach()
    {
        // 退場アニメーション中でなければ何もしない
        if (!isBusyAnim) return;

        // アニメーション終了をカウント
        if (++finishedCount == objNum + rdObjNum)
        {
            isBusyAnim = false;
            // 位置を親位置に戻す
            parentObj.transform.localPosition = parentPos;

            isMenuOpen = false;

            OnEndOutAnim();

            // 全て閉じた時のコールバックがあったら実行、なければcanvasを解放
            if (allCloseCallback != null)
            {
                allCloseCallback();
                allCloseCallback = null;
            }
            else
            {
                // Only this branch restores raycast blocking; when a callback was given, blocking
                // stays off after the exit.
                if (parentCanvas != null) parentCanvas.blocksRaycasts = true;
            }
        }
    }

    protected virtual void OnEndOutAnim()
    {
        isAnimation = false;        // アニメーション終了
    }

    /// <summary>
    /// Loops by objNum and rdObjNum, which stay 0 until Init has run, so before the first PanelIn
    /// or PanelOut this changes nothing.
    /// </summary>
    protected void SetActiveAll(bool flag)
    {
        for (int i = 0; i < objNum; ++i)
        {
            objs[i].SetActive(flag);
        }
        for (int i = 0; i < rdObjNum; ++i)
        {
            rightDownSideObjs[i].SetActive(flag);
        }
    }
}
