/*
 * A debug panel for entering a UUID and handing it back through a callback. DoInputName fills the
 * input field, stores the value and the callback, and opens the panel, while OnEndEdit keeps the
 * latest edited text. The callback runs in OnEndOutAnim after the closing animation, with the
 * stored value: the edited text after OK, or an empty string after Back.
 */
using System.CodeDom;
using UnityEngine.UI;
using UnityEngine;
using Circle.Data;

namespace Circle.Init
{
    /// <summary>
    /// デバッグ用確認画面
    /// </summary>
    public class DebugInputUUID : MenuBase
    {
        public InputField inputField;
        public Color enableColor;
        public Color disableColor;

        public Button   button;
        public TMPro.TextMeshProUGUI buttonText;

        System.Action<string> onEndInputName;

        bool isSuccess = false;

        string uuid = string.Empty;

        public void Awake()
        {

        }

        public void Start()
        {

        }

        /// <summary>
        /// uuid入力用パネルを表示し、uuid入力を開始する。但し、デバッグ用
        /// </summary>
        /// <param name="onEndInputName">入力完了したあとで呼ばれるアクション</param>
        public void DoInputName(string uuid, System.Action<string> onEndInputName)
        {

            this.inputField.text = uuid;
            this.uuid = uuid;
            this.onEndInputName = onEndInputName;
            OnEndEdit(this.inputField.text);
            this.PanelIn();
        }

        public void OnEndEdit(string uuid)
        {
            this.uuid = uuid;
        }

        /// <summary>
        /// OKボタンを押した場合
        /// </summary>

        public void OnClickOK()
        {
            this.PanelOut(null);
        }

        protected override void OnEndOutAnim()
        {
            base.OnEndOutAnim();
            // onEndInputName stays null until DoInputName has run, so the panel has to be opened
            // through that method before it closes.
            this.onEndInputName(uuid);
        }

        /// <summary>
        /// 戻るボタンを押したら
        /// uuidをクリアし、
        /// PanelOutする。
        /// </summary>
        public void OnClickBack()
        {
            Debug.Log("OnClickBack");
            this.uuid = string.Empty;
            this.PanelOut(null);
        }
    }
}
