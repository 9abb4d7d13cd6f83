// The battle around the quiz rounds in the `Quiz` scene (the deck, one attack column a seat, the
// enemy row, the combo counter, the critical marks, the 2x speed toggle and the multiplay log
// recorder) and the ranking popup scene `Ranking`. Blank placeholders, as the prefabs would hold them.
using Circle;
using Circle.Data;
using Circle.MainGame;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        static void Battle(MainGame main)
        {
            var root = main.gameObject;
            var data = ScriptableObject.CreateInstance<BattleImageData>();
            foreach (var field in new[] { "UnitTailEffect", "UnitAppearEffect" })
            {
                var effects = new GameObject[5];
                for (int i = 0; i < effects.Length; i++)
                    effects[i] = Engine.NewAsset(field + i);
                Set(data, field, effects);
            }
            data.SkillEffectComboPlus = Engine.NewAsset("SkillEffectComboPlus");
            main.BattleImageData = data;
            main.battleSettings = ScriptableObject.CreateInstance<BattleSettings>();

            var unitPrefab = Prefab("Unit", typeof(Circle.MainGame.Unit));
            main.deck = Child(root, "Deck", typeof(Deck)).GetComponent<Deck>();
            Set(main.deck, "unitPrefab", unitPrefab);
            Set(main.deck, "leaderFrame", Child(main.deck.gameObject, "leaderFrame", typeof(Image)));
            Set(main.deck, "topMarker", Child(main.deck.gameObject, "topMarker", typeof(Image)));
            for (int seat = 0; seat < main.deckAttacks.Length; seat++)
            {
                var column = Child(root, "DeckAttack" + seat, typeof(DeckAttack)).GetComponent<DeckAttack>();
                Set(column, "unitPrefab", unitPrefab);
                Set(column, "unitImagePrefab", Prefab("UnitImage", typeof(Image), typeof(UnitImage)));
                Set(column, "attackEffect", Prefab("AttackEffect", typeof(PlayerAttackEffect)));
                Set(column, "battleImageData", data);
                main.deckAttacks[seat] = column;
                main.criticalMarks[seat] = Child(root, "critical" + seat);
            }

            var enemy = Prefab("Enemy", typeof(Enemy)).GetComponent<Enemy>();
            var number = Prefab("DamageNumber", typeof(Text), typeof(DamageNumber));
            Set(number.GetComponent<DamageNumber>(), "font", new Font[5]);
            Set(number.GetComponent<DamageNumber>(), "material", new Material[5]);
            enemy.damageNumberPrefab = number;
            main.enemies = Child(root, "Enemies", typeof(Enemies)).GetComponent<Enemies>();
            Set(main.enemies, "enemyPrefab", enemy.gameObject);

            main.combo = Child(root, "Combo", typeof(Combo)).GetComponent<Combo>();
            Set(main.combo, "panel", Child(main.combo.gameObject, "panel", typeof(Image)));
            Set(main.combo, "number", Child(main.combo.gameObject, "number", typeof(TextMeshProUGUI)));
            main.logRecorder = Child(root, "MultiplayLogRecorder", typeof(MultiplayLogRecorder)).GetComponent<MultiplayLogRecorder>();
            Fill(Child(root, "QuestHighSpeedIndicator", typeof(QuestHighSpeedIndicator)).GetComponent<QuestHighSpeedIndicator>());
        }

        // ランキングのポップアップ: 10 行(各行の名前は行の孫)、チーム表示のプレハブ、ユニット詳細
        static void Ranking()
        {
            var ranker = Panel<PlayerRanker>("PlayerRanker", MenuBase.AnimMode.Scale);
            for (int i = 0; i < PlayerRanker.RankingRankerNum; i++)
            {
                var row = Child(ranker.objs[0], "row" + i);
                ranker.userRanks[i] = Child(row, "rank", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
                ranker.userNames[i] = Child(Child(row, "user"), "name", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
                ranker.userLevels[i] = Child(row, "level", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
                ranker.userPoints[i] = Child(row, "point", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
                ranker.userLeaders[i] = Child(row, "leader", typeof(Image)).GetComponent<Image>();
                ranker.userLeaderBonuses[i] = Child(row, "bonus");
            }
            ranker.teamInfoPrefab = Prefab("TeamInfo", typeof(TeamInfo));
            var info = ranker.teamInfoPrefab.GetComponent<TeamInfo>();
            for (int i = 0; i < info.units.Length; i++)
                info.units[i] = Child(ranker.teamInfoPrefab, "unit" + i, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            var detail = Root("UnitDetail", typeof(Circle.UnitDetail));
            Fill(detail.GetComponent<Circle.UnitDetail>());
            foreach (Transform text in detail.transform)
                text.gameObject.AddComponent<TextMeshProUGUI>();
        }
    }
}
