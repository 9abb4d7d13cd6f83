/*
 * Cycles random tips on a panel while something loads. DoStartTips, run as a coroutine, opens the
 * panel and loads the tips table through the asset bundle manager. It parses each line into a
 * title, a text and a face number, then shows tip after tip through ShowTips until DoStopTips sets
 * the end flag and closes the panel. Each tip lasts about switchTime seconds, or ends sooner on a
 * click, followed by delayTime. Start clears both texts and sets preNum to -1, so the first tip
 * may be any entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Circle.Common;

namespace Circle
{
    public class DownloadTipsPanel : MenuBase
    {
        public Image mascotFace;

        /// <summary>
        /// Indexed by face number minus one: face 1 picks faces[0], and 0 or anything above
        /// faces.Length hides the mascot face.
        /// </summary>
        public Sprite[] faces;

        public GameObject title;

        public GameObject text;

        //Tipsデータの読み込み
        private string[] tipsTitle;

        /// <summary>
        /// tipsTitle, tipsText and tipsFaceType are filled in parallel, with one entry per
        /// non-empty line of the tips table.
        /// </summary>
        private string[] tipsText;

        private int[] tipsFaceType;

        /// <summary>
        /// 前回表示したTips
        /// </summary>
        private int preNum;

        /// <summary>
        /// tipsの切り替え間隔
        /// 切り替えすぎると連打しているユーザーがTipsを全部通常タップで
        /// 見てしまう対策。
        /// </summary>
        public float switchTime = 4.0f;

        /// <summary>
        /// This pause follows every tip, whether it ended by time or by a click; the timed wait is
        /// shortened by it, so with 4.0 and 0.1 a tip lasts 3.9 s plus 0.1 s.
        /// </summary>
        public float delayTime = 0.1f;

        /// <summary>
        /// tips表示を止める
        /// </summary>
        private bool endFlg = true;

        /// <summary>
        /// 1行のデータ数
        /// </summary>
        private int collumNum = 3;

        /// <summary>
        /// Tipsの終了フラグプロパティ
        /// </summary>
        public bool DoShowTips { get { return endFlg; } }

        /// <summary>
        /// tipsの開始
        /// </summary>
        public IEnumerator DoStartTips()
        {
            // The flag is cleared before any yield, so DoShowTips already reads false while the
            // table is still loading.
            endFlg = false;

            PanelIn();
            TextAsset data = null;
            var abm = GameManager.Instance.GetComponent<AssetBundleManager>();
            bool isDone = false;
            yield return abm.LoadAssetAsync<TextAsset>("masterdata", "mst_tips", asset =>
             {
                 data = asset;
                 isDone = true;
             });

            // Waits until the load callback has set data, in case the callback runs after the load
            // enumerator finishes.
            yield return new WaitUntil(() =>
            {
                return isDone;
            });

            char[] sep = { '\r', '\n' };

            // Splitting on both CR and LF with empty entries removed treats CRLF, LF and blank
            // lines alike, so row indices count only non-empty lines.
            string[] tmpData = data.text.Split(sep, StringSplitOptions.RemoveEmptyEntries);

            sep = new char[1] { ','};

            tipsTitle = new string[tmpData.Length];
            tipsText = new string[tmpData.Length];
            tipsFaceType = new int[tmpData.Length];
            for (int i = 0; i < tmpData.Length; i++)
            {
                // A plain comma split: a comma inside a title or text becomes a column break, and
                // columns after the third are ignored.
                string[] tmp = tmpData[i].Split(sep, StringSplitOptions.None);
                if (tmp.Length >= collumNum)
                {
                    tipsTitle[i] = tmp[0];
                    tipsText[i] = tmp[1];
                    // A face column that is not a number falls back to 0, which hides the mascot
                    // face.
                    if (!int.TryParse(tmp[2], out tipsFaceType[i]))
                    {
                        tipsFaceType[i] = 0;
                    }
                }
                else
                {
                    // A row with fewer than three columns becomes an error tip naming its 1-based
                    // row; the fifth non-empty line reports 5.
                    tipsTitle[i] = "エラー";
                    tipsText[i] = "マスターデータの不備" + "\n" + (i + 1).ToString() + "行目";
                    tipsFaceType[i] = 0;
                }
            }

            // endFlg is only checked between tips, so after DoStopTips the current tip still runs
            // to the end of its wait.
            while (!endFlg)
            {
                yield return ShowTips();
            }
        }

        /// <summary>
        /// tipsを止める
        /// </summary>
        public void DoStopTips()
        {
            endFlg = true;

            PanelOut();
        }

        private IEnumerator ShowTips()
        {
            //乱数
            System.Random rnd = new System.Random();

            //表示するTips
            int showNum = rnd.Next(0, tipsTitle.Length);

            //前回表示したTipsと一緒だったら
            if (showNum == preNum)
            {
                // Steps to the next index to avoid repeating the last tip, wrapping at the end:
                // with 5 tips and preNum 4, a draw of 4 becomes 5, then 0. With a single tip the
                // wrap gives the same index again.
                showNum += 1;

                if (showNum >= tipsTitle.Length)
                {
                    showNum -= tipsTitle.Length;
                }
            }

            preNum = showNum;

            //タイトル表示
            title.GetComponent<TMPro.TextMeshProUGUI>().text = "" + tipsTitle[showNum] + "";

            //テキスト表示
            text.GetComponent<TMPro.TextMeshProUGUI>().text = tipsText[showNum].Replace("<r>", "\n");

            if (tipsFaceType[showNum] > 0 && tipsFaceType[showNum] <= this.faces.Length)
            {
                this.mascotFace.enabled = true;
                this.mascotFace.sprite = this.faces[tipsFaceType[showNum] - 1];
            }
            else
            {
                this.mascotFace.enabled = false;
            }

            //表示指定時間だけ待つ
            float time = 0;
            // Time is added frame by frame until it reaches switchTime minus delayTime, and a left
            // click or tap in any frame ends the wait early.
            while (!Input.GetMouseButtonDown(0) && time < switchTime - delayTime)
            {
                time += Time.deltaTime;
                yield return 0;
            }

            yield return new WaitForSeconds(delayTime);
        }

        // Use this for initialization
        void Start()
        {
            title.GetComponent<TMPro.TextMeshProUGUI>().text = "";
            text.GetComponent<TMPro.TextMeshProUGUI>().text = "";

            preNum = -1;
        }
    }
}
