/*
 * Plays the book animations on a sprite object and reports when they end. Setup chooses the sprite
 * by BookColor. StartBookAppearAction and StartBookOutAction each store a callback and fire the
 * ToBookAppear or ToBookOut trigger. OnBookAppearCompleted and OnBookOutCompleted both run
 * whatever callback is stored and then clear it. Appear and out share one callback slot, so
 * starting out before appear completes drops the appear callback.
 */
using System;
using UnityEngine;

namespace Circle
{
    public class GachaGacya004BookControl : MonoBehaviour
    {
        Animator cachedAnimator = null;             // インスペクタで制御するだけだから遅延させたほうが良い

        Action actionFinished = null;

        // インスペクタートリガー
        readonly int toBookAppearHash = Animator.StringToHash("ToBookAppear");
        readonly int toBookLoopHash = Animator.StringToHash("ToBookLoop");
        readonly int toBookOutHash = Animator.StringToHash("ToBookOut");

        public Sprite[] sprites = new Sprite[4];

        public Animator Animator
        {
            get
            {
                if (cachedAnimator == null)
                {
                    cachedAnimator = GetComponent<Animator>();
                }
                return cachedAnimator;
            }
        }

        public void Setup(GachaShowAnimation.BookColor bookColor)
        {
            // The BookColor value indexes sprites directly; with the default four entries, the
            // value 3 picks the last sprite. A SpriteRenderer must be on this object.
            GetComponent<SpriteRenderer>().sprite = sprites[(int)bookColor];
        }

        /// <summary>
        /// 表示
        /// </summary>
        public void ShowPanel()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// 非表示
        /// </summary>
        public void HidePanel()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Book登場アニメーション完了時に呼ばれるコールバック
        /// </summary>
        public void OnBookAppearCompleted()
        {
            DoActionFinished();
        }

        /// <summary>
        /// Bookアウトアニメーション完了時に呼ばれるコールバック
        /// </summary>
        public void OnBookOutCompleted()
        {
            DoActionFinished();
        }

        /// <summary>
        /// Book登場アニメーションを開始する
        /// </summary>
        public void StartBookAppearAction(Action onFinished)
        {
            this.actionFinished = onFinished;

            Animator.SetTrigger(toBookAppearHash);
        }

        /// <summary>
        /// Book OutAnimationを開始する
        /// </summary>
        public void StartBookOutAction(Action onFinished)
        {
            // This overwrites any appear callback that is still pending.
            this.actionFinished = onFinished;

            Animator.SetTrigger(toBookOutHash);
        }

        void DoActionFinished()
        {
            if (actionFinished != null)
            {
                // Cleared before running, so the appear callback can call StartBookOutAction and
                // keep the new out callback for OnBookOutCompleted.
                var action = actionFinished;
                actionFinished = null;
                action();
            }
        }
    }
}
