/*
 * A test panel that plays sound effects and background music through the SoundManager singleton.
 * Each button passes an index into a fixed table of asset names. Starting the scene replaces
 * whatever background music is playing with a fixed track.
 */
using UnityEngine;

namespace Circle.SETestPanel
{
	public class SETestPanel : MonoBehaviour{

		private readonly string[] seTables = new string[] { //se
            "SE_BT_AB01_00", //通常攻撃
			"SE_BT_AB01_01", //魔法攻撃
			"SE_BT_AB01_02", //音
			"SE_BT_AB01_04", //光
			"SE_BT_AB01_05", //水
			"SE_BT_AB02_00", //魔法効果
			"SE_BT_AB03_01",  //カーソル－前
			"SE_BT_AB03_03",  //カーソル－OK
			"se_ok_01",　//UIタップ音－前
			"se_cancel_01",　//UIキャンセル音－前
			"se_encount_01",　//敵出現音
			"se_question_01",　//出題音
			"se_correct_02",　//正解音
			"se_incorrect_01",  //不正解音
			"se_damage_01",　//ダメージ音

            "se_skilleffect_01", //SE_QO_000
		};
		private readonly string[] bgmTables = new string[] { //bgm
			"bgm001",
			"bgm002",
			"bgm003",
			"bgm004",
			"bgm005",
		};

		public void OnClickSEButton(int buttonNo){
			// An index at or beyond the table length is ignored, so a button wired past the end
			// plays nothing.
			if( buttonNo < this.seTables.Length ){
                SoundManager.Instance.Play(this.seTables[buttonNo]);
			}
		}
		public void OnClickBGMButton(int buttonNo){
			if( buttonNo < this.bgmTables.Length ){
				// The current track is stopped immediately, before the selected track starts, so
				// tracks never overlap.
				SoundManager.Instance.StopCurrentBGM(0);
				SoundManager.Instance.PlayBGM(this.bgmTables[buttonNo], 200, true);
			}
		}
        private void Start()
        {
			SoundManager.Instance.StopCurrentBGM(0);
			// Passing 0 here instead of the 200 used by the buttons is the only difference from a
			// button press.
			SoundManager.Instance.PlayBGM("FF5Dungeon", 0, true);
		}
    }
}
