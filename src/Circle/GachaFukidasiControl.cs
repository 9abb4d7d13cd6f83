/*
 * Controls one Fukidasi sprite object. Setup picks its sprite from the inspector array by enum
 * value, and ShowPanel and HidePanel toggle the object. StartAppearAction and StartOutAction fire
 * the ToAppear and ToOut triggers on an Animator that is fetched lazily and cached. Unlike the
 * book and background controls, it keeps no completion callback. TextCenterPos gives the world
 * position of the textCenter marker, where text can be placed.
 */
using UnityEngine;

namespace Circle
{
    public class GachaFukidasiControl : MonoBehaviour
    {
        public Transform textCenter = null;

        Animator cachedAnimator = null;             // インスペクタで制御するだけだから遅延させたほうが良い

        public Sprite[] sprites = new Sprite[3];

        // インスペクタートリガー
        readonly int toOutHash = Animator.StringToHash("ToOut");
        readonly int toIdleHash = Animator.StringToHash("ToIdle");
        readonly int toAppearHash = Animator.StringToHash("ToAppear");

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

        public void Setup(GachaShowAnimation.Fukidashi type)
        {
            // The enum's integer value indexes sprites directly, so a value of 2 picks sprites[2];
            // a value past the array's length throws IndexOutOfRangeException. A SpriteRenderer
            // must be on this object.
            GetComponent<SpriteRenderer>().sprite = sprites[(int)type];
        }


        /// <summary>
        /// テキスト中央の位置を取得
        /// </summary>
        public Vector3 TextCenterPos
        {
            get
            {
                if (textCenter != null)
                {
                    // This is a world-space position, which fits SetTargetPos on
                    // GachaFukidasiTextControl.
                    return textCenter.position;
                }
                else
                {
                    // Falls back to the world origin when textCenter is not assigned.
                    return Vector3.zero;
                }
            }
        }

        /// <summary>
        /// 表示
        /// </summary>
        public void ShowPanel()
        {
            gameObject.SetActive(true);
            return;
        }

        /// <summary>
        /// 非表示
        /// </summary>
        public void HidePanel()
        {
            gameObject.SetActive(false);
            return;
        }

        /// <summary>
        /// アニメーションを開始する
        /// </summary>
        public void StartAppearAction()
        {
            Animator.SetTrigger(toAppearHash);
            return;
        }

        /// <summary>
        /// アニメーションを開始する
        /// </summary>
        public void StartOutAction()
        {
            Animator.SetTrigger(toOutHash);
            return;
        }
    }
}
