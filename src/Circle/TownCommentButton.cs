/*
 * Turns a comment bubble on a town avatar into a tap target that opens that avatar's information,
 * while passing presses and single-finger drags through to the town's TownScrollRect six parents
 * up. A press arms the button only with a single touch, a release while armed calls
 * ButtonOpenInfomation on the parent's TownAvatarAction, and any drag disarms it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Circle;

namespace Circle
{
    public class TownCommentButton : MonoBehaviour,
                IEventSystemHandler,
                IBeginDragHandler,
                IDragHandler,
                IEndDragHandler,
                IPointerDownHandler,
                IPointerUpHandler
    {
        private bool buttonFlag = false;
        /// <summary>
        /// Set by a forwarded begin drag; OnDrag forwards only while it is true, so a drag whose
        /// start was skipped for multi-touch is not passed on.
        /// </summary>
        private bool dragFlag = false;

        public void OnPointerDown(PointerEventData eventData)
        {

            // A press that arrives while already armed is ignored; with more than one touch the
            // button is not armed and the scroll view gets no press.
            if (this.buttonFlag == false)
            {
                if (!TownPlayerMove.IsMultipleTouch())
                    this.buttonFlag = true;

                if (this.buttonFlag == true)
                {
                    // The ancestor six levels up must carry TownScrollRect; every handler here
                    // repeats the same hierarchy depth.
                    GameObject scroll_rect = transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject;
                    scroll_rect.GetComponent<TownScrollRect>().OnPointerDown(eventData);
                }
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (this.buttonFlag == true)
            {
                this.buttonFlag = false;
                // Release opens the information only while armed, so a release after a drag or a
                // multi-touch press does nothing.
                transform.parent.gameObject.GetComponent<TownAvatarAction>().ButtonOpenInfomation();
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (TownPlayerMove.IsMultipleTouch())
            {
                this.buttonFlag = false;
                return;
            }

            this.buttonFlag = false;
            this.dragFlag = true;

            GameObject scroll_rect = transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject;
            scroll_rect.GetComponent<TownScrollRect>().OnBeginDrag(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // End drag is always forwarded and clears both flags, even when the matching begin
            // drag was skipped for multi-touch.
            this.buttonFlag = false;
            this.dragFlag = false;

            GameObject scroll_rect = transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject;
            scroll_rect.GetComponent<TownScrollRect>().OnEndDrag(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (TownPlayerMove.IsMultipleTouch())
            {
                this.buttonFlag = false;
                return;
            }

            if (!this.dragFlag) return;

            this.buttonFlag = false;

            GameObject scroll_rect = transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject;
            scroll_rect.GetComponent<TownScrollRect>().OnDrag(eventData);
        }
    }
}
