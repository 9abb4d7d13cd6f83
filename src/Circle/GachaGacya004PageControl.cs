/*
 * Turns the pages of a ten-page animation by firing one of twenty Animator triggers.
 * StartMoveupAction and StartMovecenterAction each map a zero-based page number to the matching
 * ToPageNNMoveup or ToPageNNMovecenter trigger. The Page enum gives that numbering, from P1 = 0 to
 * P10 = 9, with Max = 10 as the exclusive upper bound. Neither start method takes a completion
 * callback, and the component keeps no record of the current page. The Animator is fetched with
 * GetComponent on first use and then cached.
 */
using UnityEngine;

namespace Circle
{
    public class GachaGacya004PageControl : MonoBehaviour
    {
        Animator cachedAnimator = null;             // インスペクタで制御するだけだから遅延させたほうが良い

        /// <summary>
        /// The values are zero-based page indices: Page.P3 cast to int gives 2, which selects the
        /// third trigger. Max is the page count and the bound, not a page.
        /// </summary>
        public enum Page
        {
            P1 = 0,
            P2 = 1,
            P3 = 2,
            P4 = 3,
            P5 = 4,
            P6 = 5,
            P7 = 6,
            P8 = 7,
            P9 = 8,
            P10 = 9,
            Max = 10,
        }

        // インスペクタートリガー
        readonly int toPage01MoveupHash = Animator.StringToHash("ToPage01Moveup");
        readonly int toPage02MoveupHash = Animator.StringToHash("ToPage02Moveup");
        readonly int toPage03MoveupHash = Animator.StringToHash("ToPage03Moveup");
        readonly int toPage04MoveupHash = Animator.StringToHash("ToPage04Moveup");
        readonly int toPage05MoveupHash = Animator.StringToHash("ToPage05Moveup");
        readonly int toPage06MoveupHash = Animator.StringToHash("ToPage06Moveup");
        readonly int toPage07MoveupHash = Animator.StringToHash("ToPage07Moveup");
        readonly int toPage08MoveupHash = Animator.StringToHash("ToPage08Moveup");
        readonly int toPage09MoveupHash = Animator.StringToHash("ToPage09Moveup");
        readonly int toPage10MoveupHash = Animator.StringToHash("ToPage10Moveup");

        /// <summary>
        /// This set runs parallel to the Moveup hashes, so the same index selects the same page in
        /// both.
        /// </summary>
        readonly int toPage01MovecenterHash = Animator.StringToHash("ToPage01Movecenter");
        readonly int toPage02MovecenterHash = Animator.StringToHash("ToPage02Movecenter");
        readonly int toPage03MovecenterHash = Animator.StringToHash("ToPage03Movecenter");
        readonly int toPage04MovecenterHash = Animator.StringToHash("ToPage04Movecenter");
        readonly int toPage05MovecenterHash = Animator.StringToHash("ToPage05Movecenter");
        readonly int toPage06MovecenterHash = Animator.StringToHash("ToPage06Movecenter");
        readonly int toPage07MovecenterHash = Animator.StringToHash("ToPage07Movecenter");
        readonly int toPage08MovecenterHash = Animator.StringToHash("ToPage08Movecenter");
        readonly int toPage09MovecenterHash = Animator.StringToHash("ToPage09Movecenter");
        readonly int toPage10MovecenterHash = Animator.StringToHash("ToPage10Movecenter");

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
        /// ページめくり Frame 2完了時に呼ばれるコールバック
        /// </summary>
        public void OnMoveupFrame2Timing()
        {
        }

        /// <summary>
        /// Moveup完了時に呼ばれるコールバック
        /// </summary>
        public void OnMoveupCompleted()
        {
        }

        /// <summary>
        /// Movecenter完了時に呼ばれるコールバック
        /// </summary>
        public void OnMovecenterCompleted()
        {
        }

        /// <summary>
        /// ページめくり Moveupアニメーションを開始する
        /// </summary>
        public void StartMoveupAction(int pageNo)
        {
            // Only the upper bound is checked; a pageNo of 10 or more logs a warning and returns
            // without firing any trigger.
            if (pageNo >= (int)Page.Max)
            {
                Debug.LogWarningFormat("Illegal pageNo:{0}", pageNo);
                return;
            }

            // The array is built in page order on each call, so index pageNo selects page pageNo +
            // 1: 0 gives ToPage01Moveup and 9 gives ToPage10Moveup. This order must match the Page
            // enum.
            int[] hashArr = new int[]{  toPage01MoveupHash,
                                        toPage02MoveupHash,
                                        toPage03MoveupHash,
                                        toPage04MoveupHash,
                                        toPage05MoveupHash,
                                        toPage06MoveupHash,
                                        toPage07MoveupHash,
                                        toPage08MoveupHash,
                                        toPage09MoveupHash,
                                        toPage10MoveupHash};

            var pageMovecenterHash = hashArr[pageNo];

            Animator.SetTrigger(pageMovecenterHash);
        }

        /// <summary>
        /// ページめくり Movecenterアニメーションを開始する
        /// </summary>
        public void StartMovecenterAction(int pageNo)
        {
            // This is the same bound as StartMoveupAction: 10 or more is logged and ignored.
            if (pageNo >= (int)Page.Max)
            {
                Debug.LogWarningFormat("Illegal pageNo:{0}", pageNo);
                return;
            }

            // The same index mapping applies here, so a pageNo of 4 fires ToPage05Movecenter.
            int[] hashArr = new int[]{  toPage01MovecenterHash,
                                        toPage02MovecenterHash,
                                        toPage03MovecenterHash,
                                        toPage04MovecenterHash,
                                        toPage05MovecenterHash,
                                        toPage06MovecenterHash,
                                        toPage07MovecenterHash,
                                        toPage08MovecenterHash,
                                        toPage09MovecenterHash,
                                        toPage10MovecenterHash};

            var pageMovecenterHash = hashArr[pageNo];

            // The trigger stays set until the controller uses it in a transition, so the next
            // state is chosen by the controller and not by this call.
            Animator.SetTrigger(pageMovecenterHash);
        }
    }
}
