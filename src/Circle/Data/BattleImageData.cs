/*
 * Holds references to the prefabs and sprites used to draw battles, kept in a ScriptableObject
 * asset made from the Create menu entry below. Every field starts as null and takes its value from
 * the serialized asset, so a slot left empty in the Inspector stays null at run time. Callers read
 * the public fields and arrays directly. The enemy HP gauge and bar sprites stay private and are
 * reached only through the two lookup methods, which pick a sprite by element.
 */
namespace Circle.Data
{
    using UnityEngine;

    [CreateAssetMenu(menuName = "CreateScriptableObject/BattleImageData", fileName = "BattleImageData")]
    public class BattleImageData : ScriptableObject
    {
        /// <summary>
        /// Single prefabs for skill effects, one field per effect kind; the Friend and Enemy groups
        /// below repeat some of these kinds as separate fields, so each group can be given its own
        /// prefab.
        /// </summary>
        [SerializeField]
        public GameObject SkillEffectAttackUp = null;

        [SerializeField]
        public GameObject SkillEffectPoison = null;

        [SerializeField]
        public GameObject SkillEffectParalysis = null;

        [SerializeField]
        public GameObject SkillEffectDrain = null;

        [SerializeField]
        public GameObject SkillEffectBlind = null;

        [SerializeField]
        public GameObject SkillEffectSeal = null;

        [SerializeField]
        public GameObject SkillEffectHpRecovery = null;

        [SerializeField]
        public GameObject SkillEffectDamage = null;

        [SerializeField]
        public GameObject SkillEffectDelay = null;

        [SerializeField]
        public GameObject SkillEffectComboPlus = null;

        [SerializeField]
        public GameObject SkillEffectShield = null;

        [SerializeField]
        public GameObject SkillEffectDispel = null;

        [SerializeField]
        public GameObject FriendSkillEffectAttackUp = null;

        [SerializeField]
        public GameObject FriendSkillEffectDrain = null;

        [SerializeField]
        public GameObject EnemySkillEffectAttackUp = null;

        [SerializeField]
        public GameObject EnemySkillEffectPoison = null;

        [SerializeField]
        public GameObject EnemySkillEffectParalysis = null;

        [SerializeField]
        public GameObject EnemySkillEffectDrain = null;

        [SerializeField]
        public GameObject EnemySkillEffectBlind = null;

        [SerializeField]
        public GameObject EnemySkillEffectSeal = null;

        [SerializeField]
        public GameObject EnemySkillEffectHpRecovery = null;

        [SerializeField]
        public GameObject EnemySkillEffectShield = null;

        [SerializeField]
        public GameObject EnemySkillEffectRecovery = null;

        [SerializeField]
        public GameObject EnemySkillEffectDispel = null;

        /// <summary>
        /// Per-element HP gauge sprites, read only by GetEnemyHpGauge; slot 0 belongs to the
        /// element whose integer value is 1, so the array needs one entry for each element value
        /// from 1 upward.
        /// </summary>
        [SerializeField]
        private Sprite[] enemyHpGauge = null;

        /// <summary>
        /// Per-element HP bar sprites with the same element-minus-one layout as enemyHpGauge, read
        /// only by GetEnemyHpBar.
        /// </summary>
        [SerializeField]
        private Sprite[] enemyHpBar = null;

        /// <summary>標的マークの画像テーブル</summary>
        [SerializeField]
        public Sprite[] TargetMarkSpriteTable = null;
        /// <summary>
        /// Further target mark tables kept apart from TargetMarkSpriteTable; nothing in this class
        /// reads them, so their layout is set by the code that uses them.
        /// </summary>
        [SerializeField]
        public Sprite[] TargetMarkSpriteTableM = null;
        [SerializeField]
        public Sprite[] TargetMarkSpriteTableS = null;

        /// <summary>攻撃時のエフェクト(白オブジェクトあり)</summary>
        [SerializeField]
        public GameObject[] AttackEffectSmall = null;
        /// <summary>攻撃時のエフェクト(白オブジェクトあり)</summary>
        [SerializeField]
        public GameObject[] AttackEffectBig = null;
        /// <summary>攻撃時のエフェクト(白オブジェクトあり)</summary>
        [SerializeField]
        public GameObject[] AttackEffectBoss = null;
        /// <summary>被弾時のエフェクト(白オブジェクトあり)</summary>
        [SerializeField]
        public GameObject[] HitEffectSmall = null;
        /// <summary>被弾時のエフェクト(白オブジェクトあり)</summary>
        [SerializeField]
        public GameObject[] HitEffectBig = null;
        /// <summary>被弾時のエフェクト(白オブジェクトあり)</summary>
        [SerializeField]
        public GameObject[] HitEffectBoss = null;
        /// <summary>プレイヤー攻撃時のエフェクト(白オブジェクトなし)</summary>
        [SerializeField]
        public GameObject[] PlayerAttackEffectS = null;
        /// <summary>プレイヤー攻撃時のエフェクト(白オブジェクトなし)</summary>
        [SerializeField]
        public GameObject[] PlayerAttackEffectM = null;
        /// <summary>プレイヤー攻撃時のエフェクト(白オブジェクトなし)</summary>
        [SerializeField]
        public GameObject[] PlayerAttackEffectL = null;
        /// <summary>プレイヤー被弾時のエフェクト(白オブジェクトなし)</summary>
        [SerializeField]
        public GameObject[] PlayerHitEffectS = null;
        /// <summary>プレイヤー被弾時のエフェクト(白オブジェクトなし)</summary>
        [SerializeField]
        public GameObject[] PlayerHitEffectM = null;
        /// <summary>プレイヤー被弾時のエフェクト(白オブジェクトなし)</summary>
        [SerializeField]
        public GameObject[] PlayerHitEffectL = null;
        /// <summary>プレイヤー攻撃時に敵が避けた演出</summary>
        [SerializeField]
        public Sprite[] PlayerHitMiss = null;

        /// <summary>ユニット再生演出</summary>
        [SerializeField]
        public GameObject[] UnitAppearEffect = null;
        /// <summary>ユニット再生演出</summary>
        [SerializeField]
        public GameObject[] BossAppearEffect = null;

        /// <summary>アクティブスキルダメージエフェクト</summary>
        [SerializeField]
        public GameObject[] ActiveSkillDamageEffect = null;

        /// <summary>エネミースキルダメージエフェクト</summary>
        [SerializeField]
        public GameObject[] EnemySkillDamageEffect = null;

        /// <summary>
        /// Three separate cut-in prefab arrays, one per level in the field name; this class only
        /// stores them.
        /// </summary>
        [SerializeField]
        public GameObject[] SkillCutInLow = null;

        [SerializeField]
        public GameObject[] SkillCutInNormal = null;

        [SerializeField]
        public GameObject[] SkillCutInHigh = null;

        /// <summary>ユニット足元エフェクト</summary>
        [SerializeField]
        public GameObject[] UnitTailEffect = null;

#region PublicMethod
        /// <summary>
        /// Returns the gauge sprite for an element by subtracting one from its integer value,
        /// because the array is zero-based while element values start at 1; for example, an element
        /// whose value is 3 reads enemyHpGauge[2].
        /// </summary>
        public Sprite GetEnemyHpGauge(UnitMaster.Element element)
        {
            // An element value of 0, a value past the end of the array, or an array left null in
            // the asset makes this line throw instead of returning null.
            return this.enemyHpGauge[(int)element - 1];
        }

        public Sprite GetEnemyHpBar(UnitMaster.Element element)
        {
            // Uses the same minus-one mapping as GetEnemyHpGauge, so both arrays must list
            // elements in the same order.
            return this.enemyHpBar[(int)element - 1];
        }
#endregion
    }
}
