/*
 * Reacts when an object tagged Player enters this 2D trigger. For a friend avatar it stops the
 * parent's tweens, gives the parent a random timer and plays the Greeting animation. For any
 * avatar it then asks the parent's TownAvatarAction to set a comment.
 */
using DG.Tweening;
using UnityEngine;

namespace Circle
{
    public class TownAvatarOnTrigger : MonoBehaviour
    {
        /// <summary>
        /// Starts false, so there is no greeting until SetFriend(true) is called.
        /// </summary>
        private bool friendFlag = false;

        public void SetFriend(bool flag)
        {
            friendFlag = flag;
        }

        private void OnTriggerEnter2D(Collider2D coll)
        {
            if (coll.gameObject.tag == "Player")
            {
                if (friendFlag)
                {
                    this.gameObject.transform.parent.gameObject.transform.DOKill();
                    this.gameObject.transform.parent.gameObject.GetComponent<TownAvatarAction>().
                        SetTimer(UnityEngine.Random.Range(3, 10));
                    GameObject tmp = this.gameObject.transform.parent.gameObject.GetComponent<TownAvatarAction>().GetAvatar();
                    tmp.GetComponent<Animator>().SetTrigger("Greeting");
                }
                this.gameObject.transform.parent.gameObject.GetComponent<TownAvatarAction>().SetComment();
            }
        }
    }
}
