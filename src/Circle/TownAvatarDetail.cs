/*
 * Fills and drives a popup that shows another town player's avatar, name, level and ten equipment
 * slots, and lets the viewer send that player a friend request. OpenTownAvatarDetail clears
 * earlier state through Init and clones the given avatar under objAvatarParent. It then fills each
 * slot with SetPartsIcon, lets set parts claim other slots with SetPartsSetIcon, and shows the
 * popup through TownAvatarDetailBasePopUp. partsName and partsSetFlag, indexed by slot, are read
 * later by ButtonSetPartsName to float a label over a tapped slot. ButtonFriendApply sends the
 * request for the stored userId, and CallbackFriendApply turns the reply into a message popup or a
 * retry prompt.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using System;
using Circle;
using Circle.Common;
using Circle.Common.SCWeb;
using Circle.Data;

namespace Circle
{
    public class TownAvatarDetail : MonoBehaviour
    {
        public GameObject objPlayerName;
        public GameObject objPlayerLevel;
        public GameObject objAvatarParent;
        /// <summary>
        /// One Image per equipment slot. The slot index is the same one passed to SetPartsIcon,
        /// SetPartsSetIcon and ButtonSetPartsName, so the array needs at least ten entries to match
        /// partsName and PartsNamePos.
        /// </summary>
        public GameObject[] objPartsIcon;
        public GameObject objPartsNameBase;
        public Sprite noIcon;

        public GameObject objButtonFriend;

        /// <summary>
        /// Per-slot label text shown by ButtonSetPartsName; Init resets every entry to "None" and
        /// SetPartsIcon or SetPartsSetIcon replace it.
        /// </summary>
        private string[] partsName = new string[10];
        /// <summary>
        /// Per-slot flag that gates ButtonSetPartsName: true once a slot holds its own part or is
        /// claimed by a set part. Init does not clear it; the ten SetPartsIcon calls in
        /// OpenTownAvatarDetail rewrite every entry instead.
        /// </summary>
        private bool[] partsSetFlag = new bool[10];

        /// <summary>
        /// Clone of the avatar passed to OpenTownAvatarDetail, owned here and destroyed by the next
        /// Init.
        /// </summary>
        private GameObject objAvatar;
        /// <summary>
        /// At most one floating name label exists at a time; every path that shows a label or
        /// closes the popup destroys the previous one first.
        /// </summary>
        private GameObject objPartsName;
        /// <summary>
        /// Parent for name labels, supplied by the caller of OpenTownAvatarDetail and only
        /// referenced here, never destroyed.
        /// </summary>
        private GameObject objPartsNameParent;

        /// <summary>
        /// userId and userName are kept from the opened player's data so the friend button and its
        /// reply callback, which run later, know the target.
        /// </summary>
        private int userId;
        private string userName;

        /// <summary>
        /// Label position for each slot index: two rows of five, x stepping by 108 from -124 to
        /// 308, the first five slots at y 110 and the last five at y -50.
        /// </summary>
        public static readonly Vector3[] PartsNamePos =
            new Vector3[] { new Vector3(-124.0f, 110.0f, 0.0f),
            new Vector3(-16.0f, 110.0f, 0.0f),
            new Vector3(92.0f, 110.0f, 0.0f),
            new Vector3(200.0f, 110.0f, 0.0f),
            new Vector3(308.0f, 110.0f, 0.0f),
            new Vector3(-124.0f, -50.0f, 0.0f),
            new Vector3(-16.0f, -50.0f, 0.0f),
            new Vector3(92.0f, -50.0f, 0.0f),
            new Vector3(200.0f, -50.0f, 0.0f),
            new Vector3(308.0f, -50.0f, 0.0f) };

        /// <summary>
        /// Returns the popup to an empty state before reuse: drops the previous avatar clone and
        /// name label, names every slot "None" and shows the empty icon in white on every slot, so
        /// gray tint left by a previous player's set parts does not carry over.
        /// </summary>
        public void Init() {
            if (objAvatar != null) {
                Destroy(objAvatar);
                objAvatar = null;
            }

            if (objPartsName != null) {
                Destroy(objPartsName);
                objPartsName = null;
            }

            for (int i = 0; i < partsName.Length; i++) {
                partsName[i] = "None";
            }

            for (int i = 0; i < objPartsIcon.Length; i++) {
                objPartsIcon[i].GetComponent<Image>().sprite = this.noIcon;
                objPartsIcon[i].GetComponent<Image>().color = Color.white;
            }

        }

        public void OpenTownAvatarDetail(GameObject avatar, GameObject partsNameParent, TownAvatarData townData, int friend_type)
        {
            SoundManager.Instance.Play("se_popup_02");

            // Must run before the avatar and slots are filled, since it destroys the previous
            // clone and resets every slot icon and color.
            this.Init();

            //チュートリアルでないならばボタンを表示する
            bool viewButton = GameManager.Instance.GameData.progress[Progress.N_EvolutionTutorial];
            // The friend button appears only when the progress flag is set and friend_type is 0;
            // any other friend_type hides it.
            if(viewButton)
            {
                viewButton = (friend_type == 0) ? true : false;
            }
            this.objButtonFriend.SetActive(viewButton);

            // 画像のセット
            this.objAvatar = GameObject.Instantiate(avatar);
            // Passing false keeps the clone's local layout values instead of preserving its world
            // position under the new parent.
            this.objAvatar.transform.SetParent(this.objAvatarParent.transform, false);
            this.objAvatar.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            Vector2 avatarSize = this.objAvatar.GetComponent<RectTransform>().sizeDelta; 
            // Shifts the clone right by half its width, down by half its height and 2 units toward
            // negative z; for example a 200 by 300 rect moves by (100, -150, -2) from its copied
            // local position.
            this.objAvatar.transform.localPosition += new Vector3(avatarSize.x/2, -avatarSize.y/2, -2.0f);

            this.objPartsNameParent = partsNameParent;

            // プレイヤ名表示
            this.objPlayerName.GetComponent<TextMeshProUGUI>().text = townData.userName;
            // プレイヤレベル
            this.objPlayerLevel.GetComponent<TextMeshProUGUI>().text = "Lv." + townData.userLevel.ToString();

            // パーツ名表示
            SetPartsIcon(0, townData.parts.headStyle);
            SetPartsIcon(1, townData.parts.innerStyle);
            SetPartsIcon(2, townData.parts.outerStyle);
            SetPartsIcon(3, townData.parts.bottomsStyle);
            SetPartsIcon(4, townData.parts.shoesStyle);
            SetPartsIcon(5, townData.parts.headAccessory);
            SetPartsIcon(6, townData.parts.faceAccessory);
            SetPartsIcon(7, townData.parts.bodyAccessory);
            SetPartsIcon(8, townData.parts.handAccessory);
            SetPartsIcon(9, townData.parts.backAccessory);

            // Set parts are applied only after all ten own-slot fills, because SetPartsSetIcon
            // writes into other slots; in the reverse order a later SetPartsIcon would put an
            // empty or own icon back over the gray set-part icon.
            SetPartsSetIcon(0, townData.parts.headStyle);
            SetPartsSetIcon(1, townData.parts.innerStyle);
            SetPartsSetIcon(2, townData.parts.outerStyle);
            SetPartsSetIcon(3, townData.parts.bottomsStyle);
            SetPartsSetIcon(4, townData.parts.shoesStyle);
            SetPartsSetIcon(5, townData.parts.headAccessory);
            SetPartsSetIcon(6, townData.parts.faceAccessory);
            SetPartsSetIcon(7, townData.parts.bodyAccessory);
            SetPartsSetIcon(8, townData.parts.handAccessory);
            SetPartsSetIcon(9, townData.parts.backAccessory);

            userId = townData.userId;
            userName = townData.userName;

            // シーン起動
            this.gameObject.GetComponent<TownAvatarDetailBasePopUp>().ShowPopup(null);
        }

        /// <summary>
        /// Fills one slot from its own part. Id 0 means empty, giving "None", the noIcon sprite and
        /// a false flag; any other id takes its name from AvatarPartsMaster and its icon from
        /// AvatarPartsIconImageMaster. The color is left as Init set it.
        /// </summary>
        public void SetPartsIcon(int index, int partsId)
        {
            partsName[index] = (partsId != 0) ? GameManager.Instance.AvatarPartsMaster.GetAvatarParts(partsId).Name : "None";

            objPartsIcon[index].GetComponent<Image>().sprite = (partsId != 0) ? 
                GameManager.Instance.AvatarPartsIconImageMaster.GetImage(partsId) : noIcon;
            partsSetFlag[index] = (partsId != 0) ? true : false;
        }

        /// <summary>
        /// Lets a part that covers several slots mark the others. Each positive entry of
        /// SetPartsIds that differs from MainPartsId is a one-based slot number that receives this
        /// part's name and icon, tinted gray, with its flag set. For example SetPartsIds {1, 3}
        /// with MainPartsId 1 skips 1 and fills slot index 2. If the master returns null for the
        /// id, nothing changes.
        /// </summary>
        public void SetPartsSetIcon(int index, int partsId)
        {
            if (GameManager.Instance.AvatarPartsMaster.GetAvatarParts(partsId) != null)
            {
                for (int i = 0; i < GameManager.Instance.AvatarPartsMaster.GetAvatarParts(partsId).SetPartsIds.Length; i++)
                {
                    if (GameManager.Instance.AvatarPartsMaster.GetAvatarParts(partsId).MainPartsId == GameManager.Instance.AvatarPartsMaster.GetAvatarParts(partsId).SetPartsIds[i])
                    {
                        continue;
                    }
                    if (GameManager.Instance.AvatarPartsMaster.GetAvatarParts(partsId).SetPartsIds[i] > 0)
                    {
                        // Converts the one-based slot number to the array index.
                        int setPartsId = GameManager.Instance.AvatarPartsMaster.GetAvatarParts(partsId).SetPartsIds[i] - 1;
                        partsName[setPartsId] = GameManager.Instance.AvatarPartsMaster.GetAvatarParts(partsId).Name;
                        objPartsIcon[setPartsId].GetComponent<Image>().sprite =
                            GameManager.Instance.AvatarPartsIconImageMaster.GetImage(partsId);
                        objPartsIcon[setPartsId].GetComponent<Image>().color = Color.gray;
                        partsSetFlag[setPartsId] = true;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the name of a tapped slot as a label at PartsNamePos[index] under
        /// objPartsNameParent. The old label is destroyed first, so tapping a slot whose flag is
        /// false just hides any label that was showing.
        /// </summary>
        public void ButtonSetPartsName(int index)
        {
            if(objPartsName != null)
            {
                Destroy(objPartsName);
                objPartsName = null;
            }

            if(partsSetFlag[index] == true)
            {
                SoundManager.Instance.Play("se_ok_03");

                // The clone is activated explicitly, so the objPartsNameBase template can itself
                // be inactive and still yield visible labels.
                objPartsName = GameObject.Instantiate(this.objPartsNameBase);
                objPartsName.transform.SetParent(this.objPartsNameParent.transform, false);
                objPartsName.GetComponentInChildren<TextMeshProUGUI>().text = partsName[index];
                objPartsName.transform.localPosition = PartsNamePos[index];
                objPartsName.SetActive(true);
            }
        }

        public void CloseTownAvatarDetail()
        {
            SoundManager.Instance.Play("se_cancel_01");

            // The label lives under objPartsNameParent, which comes from the caller, so it is
            // destroyed here rather than relying on the popup closing.
            if (objPartsName != null)
            {
                Destroy(objPartsName);
                objPartsName = null;
            }

            // シーン終了
            this.gameObject.GetComponent<TownAvatarDetailBasePopUp>().ClosePopup(null);
        }

        // ボタン関連
        public void ButtonFriendApply()
        {
            // The loading overlay stays up until CallbackFriendApply clears it, on error and
            // success alike.
            PopupManager.ShowNowLoading(true);

            SoundManager.Instance.Play("se_ok_03");

            // フレンド申請
            NetworkSCWebManager.Instance.FriendRequest(this.userId, this.CallbackFriendApply);
        }

        void Start()
        {

        }

        void Update()
        {

        }

        /// <summary>
        /// Handles the reply to FriendRequest. An error opens a Yes/No retry prompt handled by
        /// CallbafckFriendApplyError; otherwise the outcome code is read from GameManager's
        /// GameData.friendRequestResult, not from req, and mapped to a message popup.
        /// </summary>
        private void CallbackFriendApply(NwSCWebRequestBase req)
        {
            // ロード解除
            PopupManager.ShowNowLoading(false);

            if (req.ErrorCode != NetworkSCWebError.NoError)
            {
                PopupManager.Instance.ShowPopup("エラー", req.ErrorMessage + "\nリトライしますか？",
                    PopupMode.YesNo, this.CallbafckFriendApplyError);
            }
            else
            {
                int result = GameManager.Instance.GameData.friendRequestResult;

                // 0 is the only success code; 1 and 2 show the same message, and codes outside 0
                // to 9 fall to a generic message that sends the player to the friend screen.
                switch(result)
                {
                    case 0:
                        // Each OK callback only plays a sound; no other state changes after the
                        // message.
                        PopupManager.Instance.ShowPopup("", userName + " さんに\nフレンド申請を送りました。",
                            PopupMode.OK, (int ret) => { SoundManager.Instance.Play("se_ok_03"); });
                        break;

                    case 1:
                        PopupManager.Instance.ShowPopup("", "指定されたユーザーIDは、\n既に登録済または、申請が届いております。",
                            PopupMode.OK, (int ret) => { SoundManager.Instance.Play("se_ok_03"); });
                        break;

                    case 2:
                        PopupManager.Instance.ShowPopup("", "指定されたユーザーIDは、\n既に登録済または、申請が届いております。", 
                            PopupMode.OK, (int ret) => { SoundManager.Instance.Play("se_ok_03"); });
                        break;

                    case 3:
                        PopupManager.Instance.ShowPopup("", "フレンド申請数が上限に達している為、\n申請できませんでした。", 
                            PopupMode.OK, (int ret) => { SoundManager.Instance.Play("se_ok_03"); });
                        break;

                    case 4:
                        PopupManager.Instance.ShowPopup("", "相手の申請枠が一杯の為、\nフレンド申請を送れませんでした。", 
                            PopupMode.OK, (int ret) => { SoundManager.Instance.Play("se_ok_03"); });
                        break;

                    case 5:
                        PopupManager.Instance.ShowPopup("", "既にフレンド解除されています。", 
                            PopupMode.OK, (int ret) => { SoundManager.Instance.Play("se_ok_03"); });
                        break;

                    case 6:
                        PopupManager.Instance.ShowPopup("", "フレンド申請が取り下げられました。",
                            PopupMode.OK, (int ret) => { SoundManager.Instance.Play("se_ok_03"); });
                        break;

                    case 7:
                        PopupManager.Instance.ShowPopup("", "相手のフレンド枠が一杯の為、\nフレンド申請を送れませんでした。", 
                            PopupMode.OK, (int ret) => { SoundManager.Instance.Play("se_ok_03"); });
                        break;

                    case 8:
                        PopupManager.Instance.ShowPopup("", "自分のフレンド枠が一杯の為、\nフレンド申請を送れませんでした。", 
                            PopupMode.OK, (int ret) => { SoundManager.Instance.Play("se_ok_03"); });
                        break;

                    case 9:
                        PopupManager.Instance.ShowPopup("", "既に相手へリアフレ申請を送っている為、\nフレンド申請を送れませんでした。", 
                            PopupMode.OK, (int ret) => { SoundManager.Instance.Play("se_ok_03"); });
                        break;

                    default:
                        PopupManager.Instance.ShowPopup("", "フレンド申請中にエラーがおきました、\nフレンド画面を確認してください。", 
                            PopupMode.OK, (int ret) => { SoundManager.Instance.Play("se_ok_03"); });
                        break;
                }
            }
        }

        /// <summary>
        /// Retry handler: result 1 re-runs ButtonFriendApply, which shows the loading overlay and
        /// sends the request again for the same userId, so retries repeat as long as errors come
        /// back and the player keeps answering 1; any other answer just plays the cancel sound.
        /// </summary>
        private void CallbafckFriendApplyError(int result)
        {
            if(result == 1)
            {
                this.ButtonFriendApply();
            }
            else {
                SoundManager.Instance.Play("se_cancel_01");
            }
        }
    }
}
