/*
 * Plays the town movement tutorial while the town tutorial progress flag is unset. It sets up and
 * shows the move demo with CallbackDemoEnd, makes the front panel transparent, sets the Town's
 * move demo flag and hides both loading screens. Once the tutorial is done, the stored callback
 * runs immediately instead.
 */
using Circle.Common;
using Circle.Data;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Circle
{
    public class TownCheckStartMoveDemo : MonoBehaviour
    {
        private Action callbackDemoEnd;

        //移動方法のチュートリアル
        public void CheckMoveDemo(Action callback)
        {
            Debug.Log("CheckMoveDemo");

            this.callbackDemoEnd = callback;

            bool tmpCheck = false;

            if (GameManager.Instance.GameData.progress[Progress.N_TownTutorial] == false)
            {
                tmpCheck = true;
            }
            //条件に当てはらばデモVを表示する
            if (tmpCheck)
            {
                this.gameObject.GetComponent<Town>().objMoveDemo.GetComponent<ScenarioMoveDemo>().Setup("初めての街", this.CallbackDemoEnd);
                this.gameObject.GetComponent<Town>().objMoveDemo.GetComponent<ScenarioMoveDemo>().Show();

				SequenceManager.Instance.frontPanel.GetComponent<Image>().color = Color.clear;

                // While this flag is set, TownCheckStartDemo.CheckDemo skips its area demo search.
                this.gameObject.GetComponent<Town>().SetMoveDemoFlag(true);
                PopupManager.ShowNowLoading(false);
                PopupManager.ShowSceneLoading(false);
            }
            else
            {
                this.CallbackDemoEnd();
            }
        }

        public void CallbackDemoEnd()
        {
            if (this.callbackDemoEnd != null)
            {
                this.callbackDemoEnd();
            }
        }
    }
}
