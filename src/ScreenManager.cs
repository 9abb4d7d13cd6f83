/*
 * Checks the screen size every frame. Whenever it changes, it swaps the configured window size so
 * that its longer side matches the screen's orientation, then raises ChangeEvent with true for
 * landscape.
 */
using UnityEngine;
using System;

public class ScreenManager : SingletonMonoBehaviour<ScreenManager>
{
    private int screenWidth;
    private int screenHeight;
    /// <summary>
    /// Starts with a no-op handler, so raising the event never hits a null delegate when nothing
    /// has subscribed.
    /// </summary>
    public static event Action<bool> ChangeEvent = new Action<bool>((a) => { });

    private void Awake()
    {
        CheckScreen();
    }

    void Update()
    {
        CheckScreen();
    }

    public void CheckScreen()
    {
        // Both fields start at 0, so the call from Awake raises the event for any screen with a
        // nonzero size.
        if (screenWidth != Screen.width || screenHeight != Screen.height)
        {
            screenWidth = Screen.width;
            screenHeight = Screen.height;
            // A square screen counts as portrait.
            var isW = Screen.width > Screen.height;
            if (isW)
            {
                if (GameMaster.Config.windowSize.x < GameMaster.Config.windowSize.y)
                {
                    GameMaster.Config.windowSize = new Vector2(GameMaster.Config.windowSize.y, GameMaster.Config.windowSize.x);
                }
            }
            else
            {
                if (GameMaster.Config.windowSize.x > GameMaster.Config.windowSize.y)
                {
                    GameMaster.Config.windowSize = new Vector2(GameMaster.Config.windowSize.y, GameMaster.Config.windowSize.x);
                }
            }
            ChangeEvent(isW);
        }
    }
}
