/*
 * These tests run the gacha screen end to end: the draw show's state machine, the swipe gesture,
 * skipping, the boss battle, its gauge, attack effects and result cells. Tests load the Gacha
 * scene and advance game time with Run and RunUntil. They read the show's private state machine
 * and fields by reflection to see where it stands. The server's lot units and random source are
 * replaced, so draws are predictable. Most checks read the console log the test host collects,
 * counting sound lines and printed texts. A check made before enough frames have run can see an
 * earlier state.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Circle;
using Circle.Data;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;
using UnitDetail = Circle.Data.UnitDetail;

namespace Game.Tests
{
    public class GachaTests : Online
    {
        /// <summary>Draws the lot's units in turn, so a draw of 3 from {2, 3, 4} gives R, SR and UR.</summary>
        class InTurn : System.Random
        {
            /// <summary>
            /// The counter lives on the instance, and Draw installs a new InTurn, so each draw
            /// starts again from the lot's first unit.
            /// </summary>
            int next;
            /// <summary>
            /// Only Next(int) is overridden; the other Random methods keep their normal behaviour.
            /// </summary>
            public override int Next(int maxValue) { return next++ % maxValue; }
        }

        /// <summary>
        /// The root is looked up on each access, because loading the scene again replaces it.
        /// </summary>
        static GachaRoot Root { get { return Object.FindObjectOfType<GachaRoot>(); } }

        static string State(GachaShowAnimation show)
        {
            // Reads the private stateMachine field and then its CurrentState property. If that
            // field is renamed, GetField gives null and the following call throws.
            var machine = typeof(GachaShowAnimation).GetField("stateMachine", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(show);
            return machine.GetType().GetProperty("CurrentState").GetValue(machine).ToString();
        }

        static T Field<T>(object owner, string name)
        {
            // Reads a private instance field by name and casts it; a wrong name or type throws
            // instead of returning a default.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>Opens the gacha and draws R, SR and UR from the lot; an UR show with a silver book, so it shakes for real.</summary>
        GachaShowAnimation Draw(int lot)
        {
            // Fixing the units to 2, 3 and 4 together with the in-turn random makes a draw of 3
            // give those units in that order.
            server.GachaLots[lot].UnitIds = new[] { 2, 3, 4 };
            server.GachaRandom = new InTurn();
            UnityEngine.SceneManagement.SceneManager.LoadScene("Gacha");
            Run(0.5f);
            var show = Root.showAnimation;
            // Putting all the weight on one entry makes the UR page always use the first costume
            // and the second book colour.
            show.costumeProbs_UR = new[] { 1f, 0f, 0f };
            show.bookColorProbs_UR_A = new[] { 0f, 1f, 0f, 0f };
            // Draws 3 from the lot; the returned show only moves on as the caller runs frames.
            Root.OnClickDrawButton(lot, 3);
            return show;
        }

        /// <summary>
        /// The line is escaped, so brackets or dots in it match literally when occurrences in the
        /// whole log are counted.
        /// </summary>
        int Count(string line) { return Regex.Matches(console.ToString(), Regex.Escape(line)).Count; }

        [Fact]
        public void DrawShowWaitsForALeftSwipeThenRanksUpRevealsEachUnitAndListsThem()
        {
            var show = Draw(1);
            Assert.True(RunUntil(() => State(show) == "Gacya003Swipe", 30f));
            Assert.Contains("[sound] play se_gacha_08\n", console.ToString());

            // Rejected: rightwards, too steep (37°), short and slow; the show waits at the swipe.
            PointerInput.Drag(show.gameObject, 400f);
            PointerInput.Drag(show.gameObject, -400f, 300f);
            PointerInput.Drag(show.gameObject, -12f);
            Run(1f);
            Assert.Equal("Gacya003Swipe", State(show));
            // No se_gacha_03 line shows that none of the rejected drags was taken as a swipe.
            Assert.Equal(0, Count("play se_gacha_03"));
            // A short fast flick (last step 5) passes.
            PointerInput.Drag(show.gameObject, -20f);
            Assert.True(RunUntil(() => State(show) == "Gacya006Existchara", 30f));

            // One page per unit; the R and SR pages show their own colour, the UR page the drawn gold
            Assert.Equal(3, Count("play se_trade_01"));
            // Reads each page's circle sprite: R uses index 1, and SR and UR both use index 2,
            // because the UR's rank-up has not happened yet.
            var circles = Enumerable.Range(0, 3).Select(i => show.pageForwardRoot.Gacya005PageControl(i).magicCircleSprite.sprite).ToArray();
            Assert.Equal(new[] { show.magicCircles[1], show.magicCircles[2], show.magicCircles[2] }, circles);

            // The UR page ranks up from gold to rainbow before its unit is revealed
            Assert.True(RunUntil(() => show.rankupFox.gameObject.activeSelf, 30f));
            // During the rank-up the effect shows the gold circle (index 2) while the UR page
            // switches to index 3.
            Assert.Same(show.magicCircles[2], show.rankupFox.magicCircleSprite.sprite);
            Assert.Same(show.magicCircles[3], show.pageForwardRoot.Gacya005PageControl(2).magicCircleSprite.sprite);

            Assert.True(RunUntil(() => Root.resultListRoot.gameObject.activeSelf, 30f));
            // Collects every charaNameText line in the log in reveal order, which must match units
            // 2, 3 and 4.
            var names = Regex.Matches(console.ToString(), "charaNameText: (.*)").Cast<Match>().Select(m => m.Groups[1].Value.Trim());
            Assert.Equal(new[] { "見習い魔法使い", "騎士", "竜騎士" }, names);
            Assert.Equal(3, Root.resultListRoot.childCount);
            // Exactly one stop-all-se line shows the sounds are cut once over the whole show.
            Assert.Equal(1, Count("stop all se"));
        }

        [Fact]
        public void SkipJumpsToTheResultFromEachStageThatAllowsIt()
        {
            var show = Draw(1);
            Assert.True(RunUntil(() => State(show) == "Gacya003Swipe", 30f));
            // A skip from the swipe state goes straight to the result list.
            show.OnClickSkipButton();
            Assert.True(RunUntil(() => Root.resultListRoot.gameObject.activeSelf));

            // Idle refuses the skip
            show.OnClickSkipButton();
            Assert.Equal(1, Count("play se_ok_03"));

            // Each named state is one the skip must work from; every one is reached from a fresh
            // start of the show.
            var stages = new[] { "Gacya001Avatar", "Gacya001FukidasiAppear", "Gacya001Grimoire", "Gacya001FukidasiOut", "Gacya002Shock",
                "Gacya002AvatarOut", "Gacya003", "Gacya003Swipe", "Gacya004BookOpen", "Gacya004PageMoveup",
                "Gacya004BGMove", "Gacya005Twinkle", "Gacya005Page", "Gacya006Rankup", "Gacya006Existchara", "Gacya006Pageforward" };
            foreach (var stage in stages)
            {
                int done = 0;
                // done counts completion callbacks; a skip must fire it exactly once, and no later
                // frame may fire it again.
                show.StartShowAnimation(() => done++);
                Assert.True(RunUntil(() =>
                {
                    // The swipe state waits for input, so the wait swipes left for every later
                    // stage; stopping at the swipe itself needs no drag.
                    if (State(show) == "Gacya003Swipe" && stage != "Gacya003Swipe")
                        PointerInput.Drag(show.gameObject, -400f);
                    return State(show) == stage;
                }, 40f), stage);
                show.OnClickSkipButton();
                Assert.Equal("Result", State(show));
                Assert.Equal(1, done);
                // No late callback of a hidden control moves it on
                Run(3f);
                Assert.Equal("Result", State(show));
                Assert.Equal(1, done);
                Assert.False(show.rankupFox.gameObject.activeSelf);
                // Result refuses the skip
                show.OnClickSkipButton();
                // Ends the show so that the next iteration can start it again.
                show.EndShowAnimation();
            }
            // The sound plays once from the first part of the test and once per stage, 1 + 16 =
            // 17, so only one skip of each accepted and refused pair plays it.
            Assert.Equal(1 + stages.Length, Count("play se_ok_03"));
        }

        /// <summary>Taps through the battle (and closes the explanation) until the result list shows.</summary>
        void TapThroughBattle()
        {
            // On every frame this presses next and closes any explanation window that is open, for
            // up to 200 seconds of game time.
            Assert.True(RunUntil(() =>
            {
                Root.battle.OnNextButtonClicked();
                var whatIs = Object.FindObjectOfType<GachaBattleWhatIs>();
                if (whatIs != null)
                    whatIs.OnClickCloseButton();
                return Root.resultListRoot.gameObject.activeSelf;
            }, 200f));
        }

        [Fact]
        public void BossBattleWinsThenEscapesExplainsOnceAndRestoresTheMusic()
        {
            // bgm003 plays before the draw, so the test can check that it comes back after the
            // battle music.
            SoundManager.Instance.PlayBGM("bgm003");
            // With a boss life of 1000, the leftover damage is the sum of the three hits minus
            // 1000.
            server.BossLife = 1000;
            var show = Draw(2);
            Assert.True(RunUntil(() => State(show) == "Gacya001Grimoire", 30f));
            show.OnClickSkipButton();
            TapThroughBattle();
            var log = console.ToString();
            Assert.Contains("[sound] bgm bgm006", log);
            Assert.Contains("BossName: 闇の魔王", log);
            Assert.Equal(1, Count("titleText: ガチャバトルとは？"));
            // The first-battle flag is saved under persistentDataPath: reading it from another
            // path gives false, and restoring the path gives true again.
            Assert.True(UserDataLoader.SaveData.HasFirstBattleGahcaDone);
            var path = Application.persistentDataPath;
            Application.persistentDataPath = path + "-elsewhere";
            Assert.False(UserDataLoader.SaveData.HasFirstBattleGahcaDone);
            Application.persistentDataPath = path;
            Assert.True(UserDataLoader.SaveData.HasFirstBattleGahcaDone);
            // R and SR attack, the UR uses its skill; the win names the next boss and the leftover damage
            var damages = Regex.Matches(log, "DamageNumber\\(Clone\\)/text: (\\d+)").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToList();
            Assert.Equal(3, damages.Count);
            Assert.Contains("URUnit(Clone)/AttackEffect", log);
            Assert.Contains("Speech(Clone)/Text: ぐああ…", log);
            Assert.Contains("BossName: 氷の女王", log);
            // The leftover is formatted with the pattern #,#0, so for example a sum of 2500 prints
            // as 1,500.
            Assert.Contains(string.Format("（今回余ったダメージ  <color=#FF4141>{0:#,#0}</color>）", damages.Sum() - 1000), log);
            // Cuts the log just after the last bgm line and checks that this line is bgm003, so
            // the music set last is the one from before the draw.
            Assert.EndsWith("[sound] bgm bgm003", log.Substring(0, log.LastIndexOf("[sound] bgm ") + "[sound] bgm bgm003".Length));

            // Back on the gacha screen the next boss takes the draw and escapes; no explanation this
            // time, and Skip jumps to the result
            show = Draw(2);
            Assert.True(RunUntil(() => State(show) == "Gacya001Avatar"));
            show.OnClickSkipButton();
            // Only the log written after the first battle is searched, so the greeting must come
            // from this second battle.
            Assert.True(RunUntil(() => { Root.battle.OnNextButtonClicked(); return console.ToString().Substring(log.Length).Contains("よくぞ来たな！"); }, 60f));
            Run(1f);
            Root.battle.Skip();
            TapThroughBattle();
            // The count is still 1 because the saved flag stops the explanation from showing
            // again.
            Assert.Equal(1, Count("titleText: ガチャバトルとは？"));
            Assert.Contains("BossName: 氷の女王", console.ToString().Substring(log.Length));
            Assert.Matches("Text03_Remianing: あと [0-9,]+ ダメージ!", console.ToString());
            Assert.Equal(3, Count("DamageNumber(Clone)/text"));
        }

        [Fact]
        public void GaugeDrainsToTheHitsAndPutsTheLastStarAtTheBarsEnd()
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("Gacha");
            Run(0.5f);
            // Builds the gauge from the battle's private prefab and fixes the frame at 600 wide,
            // so the bar lengths follow from that width.
            var gauge = GachaBattle.Instantiate(Field<GameObject>(Root.battle, "gaugePrefab"), Root.transform).GetComponent<GachaBattleBossGauge>();
            Field<RectTransform>(gauge, "frame").sizeDelta = new Vector2(600f, 40f);
            gauge.Setup(101, 5000, 5000);
            gauge.AddDamage(1200);
            gauge.AddDamage(800);
            // 5000 − 1200 − 800 = 3000 is already in HP before Apply animates the bar.
            Assert.Equal(3000f, gauge.HP);
            bool applied = false;
            // Apply runs as a coroutine, so it is wrapped to raise a flag on completion, and
            // frames are run until the flag is set.
            gauge.StartCoroutine(Apply(gauge, () => applied = true));
            Assert.True(RunUntil(() => applied));
            var end = Field<RectTransform>(gauge, "mask1").sizeDelta.x;
            // Both masks end at the same width within two decimals, and the last star must sit at
            // that same x.
            Assert.Equal(end, Field<RectTransform>(gauge, "mask2").sizeDelta.x, 2);
            var lastStar = Field<Transform>(gauge, "effectRoot").Cast<Transform>().Single(t => t.name.StartsWith("lastStarPrefab"));
            Assert.Equal(end, lastStar.localPosition.x, 2);
        }

        static System.Collections.IEnumerator Apply(GachaBattleBossGauge gauge, Action done)
        {
            // Yielding the gauge's enumerator makes Unity run it as a nested coroutine before done
            // is called.
            yield return gauge.Apply();
            done();
        }

        [Fact]
        public void AttackEffectHitsWithDamageAndMissesWithNone()
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("Gacha");
            Run(0.5f);
            // The battle object is activated so that the units placed on its canvas can run.
            Root.battle.gameObject.SetActive(true);
            var canvas = Root.battle.transform.Find("unitCanvas");
            var hits = new System.Collections.Generic.List<int>();
            // Damage 0 is a miss and 480 is a hit; the callback adds only hits to the list.
            foreach (var damage in new[] { 0, 480 })
            {
                var unit = GachaBattle.Instantiate(Field<GameObject>(Root.battle, "unitPrefab"), canvas).GetComponent<GachaBattleUnit>();
                unit.Setup(2, Vector2.zero, Vector2.zero, damage, 1f);
                unit.Attack(new Vector2(0f, 3f), 0, hits.Add);
                Run(0.5f);
            }
            Assert.Equal(new[] { 480 }, hits);
            // Only the hit plays se_damage, while both attacks play se_attack_02 and leave an
            // effect.
            Assert.Equal(1, Count("play se_damage"));
            Assert.Equal(2, Count("play se_attack_02"));
            Assert.Contains("AttackEffect(Clone)/DamageNumber(Clone)/text: 480", console.ToString());
            var effects = Object.FindObjectsOfType<GachaBattleAttackEffect>();
            Assert.Equal(2, effects.Length);
            Run(2f);
            // After two more seconds, both effects have removed themselves.
            Assert.Empty(Object.FindObjectsOfType<GachaBattleAttackEffect>());
        }

        [Fact]
        public void ResultCellShowsNewLockResonatedAndSold()
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("Gacha");
            Run(0.5f);
            var cell = Object.Instantiate(Root.resultUnitFramePrefab).GetComponent<SimpleGachaResultUnitFrame>();
            // A null status means no reinforce label and a white icon; any status means a grey
            // icon showing that label.
            var cases = new[]
            {
                new { detail = new UnitDetail { mstUnitId = 4, firstFlg = true }, sold = false, status = (string)null },
                new { detail = new UnitDetail { mstUnitId = 2, favoriteFlg = 1, addReinforceCount = 1 }, sold = false, status = "共鳴済み" },
                new { detail = new UnitDetail { mstUnitId = 2, addReinforceCount = 1 }, sold = true, status = "売却済み" },
            };
            foreach (var c in cases)
            {
                // The same cell is reused, so each Setup must reset every indicator the previous
                // case turned on.
                cell.Setup(c.detail, c.sold, null);
                Assert.Equal(GameManager.Instance.UnitMaster.GetUnit(c.detail.mstUnitId).Name, cell.nameLabelText.text);
                Assert.Equal(c.detail.firstFlg, cell.newImage.gameObject.activeSelf);
                Assert.Equal(c.detail.favoriteFlg != 0, cell.lockImage.gameObject.activeSelf);
                Assert.Equal(c.status != null, cell.reinforceLabelText.gameObject.activeSelf);
                Assert.Equal(c.status != null ? Color.gray : Color.white, cell.iconImage.color);
                if (c.status != null)
                    Assert.Equal(c.status, cell.reinforceLabelText.text);
            }
        }
    }
}
