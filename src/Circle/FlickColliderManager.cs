/*
 * Tracks, in five boolean slots, whether this object's 2D trigger is overlapping something. On
 * trigger enter and exit, a collider tagged FlickDeck sets or clears slot 0 and one tagged
 * FlickUnit sets or clears slot 1. Slots 2 to 4 change only through the public setters or a reset.
 * ResetFlickPoint moves the object and clears every slot. Any index outside 0 to 4 throws.
 */
using UnityEngine;

namespace Circle
{
    public class FlickColliderManager : MonoBehaviour
    {
        private bool[] flickCollisionFlag = new bool[5];    //フリック地点の接触判定

        //地点加算当たったの状態
        public void SetOnFlickPoint(int index)
        {
            flickCollisionFlag[index] = true;
        }
        //地点加算外れの状態
        public void SetOffFlickPoint(int index)
        {
            flickCollisionFlag[index] = false;
        }
        //地点加算状態取得
        public bool CheckFlickPoint(int index)
        {
            return flickCollisionFlag[index];
        }


        //フリック座標初期化
        public void ResetFlickPoint(Vector3 pos)
        {
            // The object moves first, and then all flags are cleared so contacts from the old
            // position do not carry over.
            gameObject.transform.localPosition = pos;

            for (var i = 0; i < flickCollisionFlag.Length; i++)
            {
                flickCollisionFlag[i] = false;
            }
        }

        //当たる
        private void OnTriggerEnter2D(Collider2D coll)
        {
            // The tag decides the slot. A collider with any other tag is ignored.
            if (coll.gameObject.tag == "FlickDeck")
            {
                SetOnFlickPoint(0);
            }
            else if (coll.gameObject.tag == "FlickUnit")
            {
                SetOnFlickPoint(1);
            }
        }

        //当たっている
        private void OnTriggerStay2D(Collider2D coll)
        {
        }

        //外れる
        private void OnTriggerExit2D(Collider2D coll)
        {
            // Exit mirrors enter, clearing the same slot that the matching tag set.
            if (coll.gameObject.tag == "FlickDeck")
            {
                SetOffFlickPoint(0);
            }
            else if (coll.gameObject.tag == "FlickUnit")
            {
                SetOffFlickPoint(1);
            }
        }
    }
}
