/*
 * Keeps a single static instance through Awake and lets other code start a screen tutorial by ID.
 * StartScenesTutorials hides the panel and hands the ID and callback to the TutorialForScenes
 * component on that panel. That component decides whether to show the popup or finish right away.
 */
using System;
using UnityEngine;

namespace Circle
{
    public class TutorialManager : MonoBehaviour
    {
        //シーン毎チュートリアル種類
        public enum ScenesTutorialType
        {
            /// <summary>
            /// The values match the tutorial IDs in the data and the save slots (value minus 1), so
            /// each one can be cast to int and passed as tutorID.
            /// </summary>
            Shop = 1,
            Team = 2,
            Avatar = 3,
            Gacha = 4,
            Mission = 5,
            Friend = 6,
            Announcement = 7,
            Present = 8,
            Revolution = 9,
            FriendLink = 10,
        }

        public GameObject ScenesTutorialPanel;

        private static TutorialManager instance;
        public static TutorialManager Instance
        {
            get
            {
                // Null until an instance has run Awake.
                return instance;
            }
        }
		
        /// <summary>
        /// チュートリアル開始処理
        /// </summary>
        /// <param name="tutorID">チュートリアル種類</param>
        public void StartScenesTutorials(int tutorID, Action onFinish = null) 
        {
            // The panel is hidden first. SetTutorialForScenes reactivates it and then either shows
            // the popup or hides it again on completion.
            ScenesTutorialPanel.SetActive(false);
            //チュートリアルデータをセット
            ScenesTutorialPanel.GetComponent<Common.TutorialForScenes>().SetTutorialForScenes(tutorID, onFinish);
        }

        private void Awake() {
            // The first instance to wake becomes the shared one. Any later instance destroys its
            // own GameObject, leaving the first in place.
            if (instance == null) {
                instance = this;
            }
            else {
                GameObject.Destroy(gameObject); //既にインスタンスが生成されている場合は自身を削除する
            }
        }
    }
}
