/*
 * Drives the background move animation and reports when it ends. ShowPanel activates the
 * BG_libary_move child, the object itself and the Animator. StartMoveAction stores one callback
 * and fires the ToMove trigger, and OnBgMoveCompleted runs that callback once and clears it.
 * HidePanel switches the Animator and the MoveEffects child off before deactivating the object.
 */
using System;
using UnityEngine;

namespace Circle
{
    /// <summary>
    /// ガチャ004の背景用アニメーション制御スクリプト
    /// </summary>
    public class GachaBgMoveControl : MonoBehaviour
    {
        Animator cachedAnimator = null;             // インスペクタで制御するだけだから遅延させたほうが良い

        Action actionFinished = null;

        // インスペクタートリガー
        readonly int toMoveHash = Animator.StringToHash("ToMove");
        readonly int toIdleHash = Animator.StringToHash("ToIdle");

        /// <summary>
        /// Fetched with GetComponent on first access and cached; while no Animator is found the
        /// field stays null, so the lookup repeats on every access.
        /// </summary>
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

        /// <summary>
        /// 表示
        /// </summary>
        public void ShowPanel()
        {
            // A child named BG_libary_move must exist directly under this transform.
            transform.FindChild("BG_libary_move").gameObject.SetActive(true);
            gameObject.SetActive(true);
            Animator.enabled = true;
        }

        /// <summary>
        /// 非表示
        /// </summary>
        public void HidePanel()
        {
            Animator.enabled = false;
            // Hiding turns off MoveEffects, but ShowPanel never turns it back on.
            transform.FindChild("MoveEffects").gameObject.SetActive(false);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// アニメーション完了時に呼ばれるコールバック
        /// </summary>
        public void OnBgMoveCompleted()
        {
            DoActionFinished();
        }



        /// <summary>
        /// 移動アニメーションを開始する
        /// </summary>
        public void StartMoveAction(Action onFinished)
        {
            // Only one callback is held, so a second call before completion replaces the first.
            this.actionFinished = onFinished;

            Animator.SetTrigger(toMoveHash);
        }

        void DoActionFinished()
        {
            if (actionFinished != null)
            {
                // Cleared before running, so a repeated completion call does not run it twice.
                Action action = actionFinished;
                actionFinished = null;
                action();
            }
        }

    }
}
