/*
 * Fills and animates a popup that shows one unit's result after a reinforcement step: its name,
 * icon, bonus-element message, and the new HP and power with their increases. Open writes these
 * values by walking the child hierarchy under objAfterParam by exact object name, plays a sound,
 * and runs the UIAnimationBase entry animation. The OK button stays disabled until that animation
 * finishes. ButtonCloceResonancePopUp disables the button again, runs the exit animation, and then
 * invokes the callback that the last Open call stored in callbackEnd.
 */
using System;
using Circle;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Circle.UI;
using TMPro;

namespace Circle
{
    //「強化」に成功したときにポップアップするUI
    //名前は紛らわしいかもしれないが、強化成功系のポップアップはUnitSitUpPopUp、ランクアップのポップアップはRankingUpPopUpである。
    public class UnitResonancePopUp : MonoBehaviour
    {
        //強化テキストオブジェクト
        public GameObject objTextAfterUnitName = null;
        //ユニットアイコンイメージオブジェクト
        public GameObject objAfterUnitIcon = null;
        //特効情報のオブジェクト
        public GameObject objAfterTokkouMsg = null;
        //OKボタンのオブジェクト
        public GameObject objButtonResonancePopUpOK = null;
        //右側の共鳴上昇量を表示するエリアのオブジェクト
        public GameObject objAfterParam = null;

        /// <summary>
        /// Open sets this and only the exit-animation completion reads it. Each Open overwrites the
        /// previous value, and when it is null, closing just animates out.
        /// </summary>
        private Action callbackEnd = null; //OKボタンを押した時のコールバック

        // 強化画面入った時の演出
        // アニメーションの一覧：PX_UnitSitUpPopUp
        public void Open(int unitId, int level, int reinforce, Action callback = null)
        {
            Debug.Log("UnitResonancePopUp");
            Debug.Log("unitId = " + unitId);
            Debug.Log("level = " + level);
            Debug.Log("reinforce = " + reinforce);

            callbackEnd = callback;

            //強化後のユニット名表示
            this.objTextAfterUnitName.GetComponent<TextMeshProUGUI>().text = GameManager.Instance.UnitMaster.GetUnit(unitId).Name;
            //強化後のユニットアイコン設定
            this.objAfterUnitIcon.GetComponent<Image>().sprite = GameManager.Instance.UnitIconImageMaster.GetImage(unitId);
            //強化後のキャラの特色表示
            SetTokkouMessage(this.objAfterTokkouMsg, unitId, level, reinforce - 1, reinforce);

            //共鳴上昇表示エリア左側に配置しているオブジェクトの表示
            foreach (Transform childTransform in this.objAfterParam.transform) //AtkHpArea
            {
                //共鳴
                if (childTransform.name == "KyomeiArea")
                {
                    // Matching is by exact GameObject name, three levels deep: objAfterParam, then
                    // KyomeiArea, then PanelKyomei, then TextKyomeiPlus. If an object is renamed,
                    // its text is silently left unchanged and no error is raised.
                    foreach (Transform childChildTransform in childTransform)
                    {
                        if (childChildTransform.name == "PanelKyomei")
                        {
                            foreach (Transform childChildChildTransform in childChildTransform)
                            {
                                if (childChildChildTransform.name == "TextKyomeiPlus")
                                {
                                    // This shows the reinforce count itself, not a difference.
                                    // Reinforce 3 displays "(+3)".
                                    childChildChildTransform.gameObject.SetActive(true);
                                    //共鳴
                                    childChildChildTransform.GetComponent<TextMeshProUGUI>().text = "(+" + reinforce.ToString() + ")";
                                }
                            }
                        }
                    }
                }
                //ヒットポイント
                else if (childTransform.name == "HpArea")
                {
                    foreach (Transform childChildTransform in childTransform)
                    {
                        if (childChildTransform.name == "TextHp")
                        {
                            // TextHp gets the total life that UnitMaster.GetLife computes for this
                            // level and reinforce count, not the increase.
                            childChildTransform.gameObject.SetActive(true);
                            //強化後のhpを反映
                            int curHp = GameManager.Instance.UnitMaster.GetLife(unitId, level, reinforce);
                            childChildTransform.GetComponent<TextMeshProUGUI>().text = curHp.ToString();
                        }
                        else if (childChildTransform.name == "PanelHp")
                        {
                            foreach (Transform childChildChildTransform in childChildTransform)
                            {
                                if (childChildChildTransform.name == "TextHpPlus")
                                {
                                    // The label is activated first, and after its text is set it
                                    // is hidden again when the increase is zero or below. An
                                    // increase of 0 leaves "(+0)" in the text, but the label is
                                    // not shown.
                                    childChildChildTransform.gameObject.SetActive(true);
                                    //強化後のhp上昇量を反映
                                    int baseHpUpValue = GameManager.Instance.UnitMaster.GetUnit(unitId).ReinforceLife;
                                    // The displayed increase comes only from CalcReinforceLife for
                                    // the new reinforce count.
                                    int updatedHpUpValue = GameManager.Instance.UnitMaster.CalcReinforceLife(unitId, reinforce);
                                    childChildChildTransform.GetComponent<TextMeshProUGUI>().text = "(+" + updatedHpUpValue.ToString() + ")";
                                    //0上昇分は非表示
                                    childChildChildTransform.gameObject.SetActive(updatedHpUpValue <= 0 ? false : true);
                                }
                            }
                        }
                    }
                }
                //パワー
                else if (childTransform.name == "AtkArea")
                {
                    foreach (Transform childChildTransform in childTransform)
                    {
                        if (childChildTransform.name == "TextAtk")
                        {
                            // TextAtk gets the total power that GetPower computes for this level
                            // and reinforce count.
                            childChildTransform.gameObject.SetActive(true);
                            //強化後のパワーを反映
                            int curPower = GameManager.Instance.UnitMaster.GetPower(unitId, level, reinforce);
                            childChildTransform.GetComponent<TextMeshProUGUI>().text = curPower.ToString();
                        }
                        else if (childChildTransform.name == "PanelAtk")
                        {
                            foreach (Transform childChildChildTransform in childChildTransform)
                            {
                                if (childChildChildTransform.name == "TextAtkPlus")
                                {
                                    // This works like the HP increase: the text comes from
                                    // CalcReinforcePower, and the label is hidden when the result
                                    // is zero or below.
                                    childChildChildTransform.gameObject.SetActive(true);
                                    //強化後のパワー上昇量を反映
                                    int baseAtkUpValue = GameManager.Instance.UnitMaster.GetUnit(unitId).ReinforcePower;
                                    int updatedAtkUpValue = GameManager.Instance.UnitMaster.CalcReinforcePower(unitId, reinforce);
                                    childChildChildTransform.GetComponent<TextMeshProUGUI>().text = "(+" + updatedAtkUpValue.ToString() + ")";
                                    //0上昇分は非表示
                                    childChildChildTransform.gameObject.SetActive(updatedAtkUpValue <= 0 ? false : true);
                                }
                            }
                        }
                    }
                }
            }
            //音再生 → パネル表示 → ウインドウ演出 (UnitSitUpPopUp.csと同様) 
            SoundManager.Instance.Play("se_overlap_2");
            // The button is disabled while the entry animation plays and is re-enabled only in the
            // AnimationIn completion callback. This stops the exit animation and callback from
            // starting mid-entry.
            objButtonResonancePopUpOK.GetComponent<Button>().enabled = false;
            this.gameObject.GetComponent<UIAnimationBase>().AnimationIn(() => {
                objButtonResonancePopUpOK.GetComponent<Button>().enabled = true;
            });
        }

        //ユニットの特効情報を設定
        public void SetTokkouMessage(GameObject obj, int unitId, int level, int beforeReinforce,int afterReinforce)
        {
            // The message object's visibility follows IsBonusUnit. For a non-bonus unit it is
            // hidden and its text is not touched.
            var bonus = GameManager.Instance.UnitMaster.IsBonusUnit(unitId);
            //ボーナスユニットならメッセージを表示
            obj.SetActive(bonus);
            Debug.Log("beforeReinforce = " + beforeReinforce);
            Debug.Log("afterReinforce = " + afterReinforce);
            if (bonus) {
                var element = GameManager.Instance.UnitMaster.GetUnit(unitId).Element;
                // Each displayed multiplier is GetBonusPowerRate plus 0.5. Open passes reinforce-1
                // and reinforce, so reinforce 1 compares reinforce 0 with reinforce 1. If the
                // rates returned 1.0 and 1.2, the message would read 1.5 and 1.7.
                float beforePowerUp = GameManager.Instance.UnitMaster.GetBonusPowerRate(unitId, level, beforeReinforce) + 0.5f;
                float afterPowerUp = GameManager.Instance.UnitMaster.GetBonusPowerRate(unitId, level, afterReinforce) + 0.5f;
                Debug.Log("beforePowerUp = " + beforePowerUp);
                Debug.Log("afterPowerUp = " + afterPowerUp);
                // The element name is looked up in UnitDetail.UnitTokkouElement at element value
                // minus one, so element value 1 maps to the first entry. The multipliers use
                // float.ToString with the current culture. The size tag is TextMeshPro rich text
                // that enlarges "UP!!".
                string msgUpdated =
                    string.Format("{0}に対して{1}倍→{2}倍に効果<size=40>UP!!</size>",
                                    UnitDetail.UnitTokkouElement[(int)element - 1],
                                    beforePowerUp.ToString(),
                                    afterPowerUp.ToString());
                        // GetComponentInChildren returns the first TextMeshProUGUI found on obj or
                        // its descendants. obj has just been activated above when this runs.
                        obj.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = msgUpdated;
            }
        }

        //強化アニメーションウインドウのOKボタン
        public void ButtonCloceResonancePopUp()
        {
            // Disabling the button before AnimationOut stops repeated presses from starting the
            // exit animation again while it runs.
            SoundManager.Instance.Play("se_cancel_01");
            objButtonResonancePopUpOK.GetComponent<Button>().enabled = false;
            this.gameObject.GetComponent<UIAnimationBase>().AnimationOut(() => {
                // The stored callback runs only after the exit animation completes, so the caller
                // resumes once the popup is gone.
                if(null != callbackEnd)
                    callbackEnd();
            });
        }
    }
}
