/*
 * Holds a boss's life and line of dialogue; the text starts empty rather than null.
 */
namespace Circle.Data
{
	//バトルの変化前後のデータ/
	public class BattleAttack
	{
		public int life;                                                //ボスの体力/
		public string text = string.Empty;                              //ボスのセリフ/
	}
}
