/*
 * Keeps battle multipliers on an editable asset and looks up the element multiplier for a
 * BattleData type.
 */
namespace Circle.Data
{
    using UnityEngine;

    [CreateAssetMenu(menuName = "CreateScriptableObject/BattleSettings", fileName = "BattleSettings")]
    public class BattleSettings : ScriptableObject
    {
        [SerializeField]
        public float[] CriticalRate = { 1f, 1.1f, 1.3f };

        [SerializeField]
        private float[] ElementRate = { 0.5f, 1f, 1.5f };

        ///<summary>
        /// エレメント倍率を取得する
        ///</summary>
        public float GetElementRate(BattleData.Type type)
        {
			switch(type)
			{
			case BattleData.Type.Small:
			case BattleData.Type.Normal:
			case BattleData.Type.Large:
				// The type's integer value is used directly as the index into ElementRate, so each
				// of these three types must cast to a value from 0 to 2; any type not listed falls
				// through to the 1.0 default.
				return ElementRate[(int)type];
			}
			return 1.0f;
        }
    }
}
