/*
 * Singleton that sets the frame rate and initializes text handling in Awake, then marks itself
 * ready in Start; WaitForReady yields each frame until that happens.
 */
using System.Collections;
using UnityEngine;

public class GameController : SingletonMonoBehaviour<GameController>
{
    public static bool IsReady { get; private set; }

    private void Awake()
    {
        Application.targetFrameRate = GameMaster.Config.frameRate;

        VELBEVEX.TextManager.Initialize();
    }

    private void Start()
    {
        IsReady = true;
    }

    public static IEnumerator WaitForReady()
    {
        while (IsReady == false)
            yield return null;
    }
}
