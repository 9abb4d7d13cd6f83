/*
 * Turns a collection slot into a long-press button that works only after SetSelectButton arms it.
 * Holding for more than 0.5 seconds opens the unit detail through the owning Collection, and
 * releasing earlier cancels the press.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Circle
{
    public class CollectionListButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {

        public int listID;

        Collection classCollection;

        /// <summary>
        /// buttonFlag is true while an armed press is held; Update adds frame time to onTapTime
        /// until it passes 0.5 seconds.
        /// </summary>
        bool buttonFlag;
        float onTapTime;

        private bool clickOnFlag = false;

        public void SetSelectButton(Collection classCollection, int listId)
        {
            this.classCollection = classCollection;

            this.listID = listId;
            // Slots that are never given a unit stay unarmed and ignore presses.
            clickOnFlag = true;
        }

        public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // タッチモーションしていい
            if (clickOnFlag)
            {
                buttonFlag = true;
                onTapTime = 0;
            }
        }

        public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // タッチモーションしていたら
            if (buttonFlag)
            {
                buttonFlag = false;
                onTapTime = 0;
            }

        }

        // Update is called once per frame
        void Update()
        {
            // タッチ中 長押ししたら詳細表示
            if (buttonFlag)
            {
                this.onTapTime += Time.deltaTime;

                // 0.5秒のロングタップ
                if (this.onTapTime > 0.5f)
                {
                    buttonFlag = false;
                    // The timer is reset before the detail opens, so a single hold fires only
                    // once.
                    this.onTapTime = 0;

                    // The ScrollRect three parents up is disabled while the detail is open, and
                    // the close callback turns it back on.
                    var scrollGame = this.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.GetComponent<ScrollRect>();
                    scrollGame.enabled = false;

                    this.classCollection.OpenUnitDetail(listID, (id) => {
                        scrollGame.enabled = true;
                    });
                }
            }
        }
    }
}
