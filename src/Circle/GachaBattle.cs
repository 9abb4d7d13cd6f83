/*
 * Runs a scripted boss-battle cutscene for one gacha result: a boss appears with a life gauge,
 * R/SR units pulled out of a book attack it in turn, each UR unit gets its own skill sequence, and
 * a win or escape result screen follows. Execute drives the whole thing: Setup switches the BGM
 * and background, BattleMain runs the battle phases as a separate coroutine, and Execute waits
 * until that coroutine sets finished or Skip sets skipped. Either way Execute then stops every
 * coroutine, hides the battle layers, fades out and plays the result phase. The shared
 * nextButtonClicked flag lets a tap cut short a timed wait or a unit's entrance, and one lazily
 * created fade panel is re-parented between canvases so it darkens the right layer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Circle
{
    public class GachaBattle : MonoBehaviour
    {

        //=====================================================
        // Inspector

        [SerializeField] private Transform bgCanvas;
        [SerializeField] private Transform bossCanvas;
        [SerializeField] private Transform bookCanvas;
        [SerializeField] private Transform unitCanvas;
        [SerializeField] private Transform skillCanvas;
        [SerializeField] private Transform uiCanvas;
        [SerializeField] private Transform bgStarrySky;

        [SerializeField] private Image bg;
        [SerializeField] private Button tapArea;
        [SerializeField] private Image tapNext;
        [SerializeField] private Button skipButton;
        [SerializeField] private Button nextButton;

        [SerializeField] private GameObject bookPrefab;
        [SerializeField] private GameObject urBookPrefab;
        [SerializeField] private GameObject bossPrefab;
        [SerializeField] private GameObject unitPrefab;
        [SerializeField] private GameObject urUnitPrefab;
        [SerializeField] private GameObject skillPrefab;
        [SerializeField] private GameObject gaugePrefab;
        [SerializeField] private GameObject text01Prefab;
        [SerializeField] private GameObject text02Prefab;
        [SerializeField] private GameObject text03Prefab;
        [SerializeField] private GameObject text04Prefab;
        [SerializeField] private GameObject text05Prefab;
        [SerializeField] private GameObject textSpeechPrefab;
        [SerializeField] private GameObject whatIsPrefab;
        [SerializeField] private GameObject fadePanelPrefab;

        //=====================================================

        // 台詞表示時間
        readonly static float textDisplayTime = 4.0f;

        // 戦闘シーンは、エンカウント背景で統一
        static int bgId = 11;

        /// <summary>
        /// Set by BattleMain once every phase has run; Setup resets it, and Execute ends the battle
        /// when this or skipped turns true.
        /// </summary>
        bool finished;
        /// <summary>
        /// Set by the public Skip method; Setup clears it so an earlier run's skip does not end the
        /// next battle at once.
        /// </summary>
        bool skipped;
        GameObject bgEffect;
        GachaBattleBoss boss;
        GachaBattleBossGauge gauge;
        string bgmName;
        /// <summary>
        /// Shared with OnNextButtonClicked: waits clear it and then poll it, and they set it back
        /// to true when they end so a late tap between waits plays no sound.
        /// </summary>
        bool nextButtonClicked;
        GachaBattleFadePanel fadePanel;

        /// <summary>
        /// Creates the fade panel on first use under this object and reuses it afterwards;
        /// SetParent moves it between canvases to decide which layer it darkens.
        /// </summary>
        GachaBattleFadePanel FadePanel {
            get {
                if (fadePanel == null) {
                    var fadePanelObj = Instantiate(fadePanelPrefab, transform, false);
                    fadePanel = fadePanelObj.GetComponent<GachaBattleFadePanel>();
                }
                return fadePanel;
            }
        }

        void Awake()
        {
        }

        //=====================================================

        public IEnumerator Execute(GachaRoot gachaSequence)
        {
            // Setup must finish first, because it resets the finished and skipped flags that the
            // wait below reads.
            yield return Setup(gachaSequence);

            // フェードイン＆ボスアピールまで

            StartCoroutine(BattleMain(gachaSequence.GachaResult.gachaResultDetail));

            // スキップ中は、スキップ、終了のいずれかを待つ
            yield return new WaitUntil(() => (finished || skipped));

            // Stops BattleMain and every coroutine started on this behaviour, such as unit
            // disappearances and the skill sequence, so whatever phase was running just stops
            // where it is.
            StopAllCoroutines();

            // Battleコルーチンを停止するのでコルーチン終了をキャッチしてくれない
            bookCanvas.gameObject.SetActive(false);
            // Because the phases were cut off, their own hide and cleanup steps may never run, so
            // every battle layer and input control is switched off here instead.
            unitCanvas.gameObject.SetActive(false);
            skillCanvas.gameObject.SetActive(false);
            EnableSkipButton(false);
            EnableNextButton(false);
            EnableTapArea(false);
            EnableTapNext(false);

            // Lets the gauge jump ahead to its final state when the battle was skipped partway.
            // The skip button is only shown after the gauge has been created in
            // BossAppearancePhase.
            gauge.Skip();

            // フェードアウトしてから
            yield return FadePanel.FadeIn(0.2f);

            // Stops the UR entrance sound, which can still be playing when the battle is skipped.
            StopSE();

            // リザルト画面
            yield return BattleResultPhase(gachaSequence.GachaResult.gachaResultDetail);

            // The boss layer stays visible through the result phase and is hidden only after it
            // ends.
            bossCanvas.gameObject.SetActive(false);

            // Cleanup puts back the BGM that Setup saved.
            yield return Cleanup();
        }

        /// <summary>
        /// Runs the phases in order and marks finished; Execute starts it with StartCoroutine and
        /// may stop it partway when the battle is skipped.
        /// </summary>
        IEnumerator BattleMain(Circle.Data.GachaResultDetail gachaResultDetail)
        {
            // ボス出現演出
            yield return BossAppearancePhase(gachaResultDetail);

            // 本と子キャラは本用のパネルの子ゲームオブジェクトにしておく
            // 本用のフェードパネルを使っているので
            FadePanel.SetParent(bookCanvas);

            // R/SR
            yield return CharaPhase_R_SR(gachaResultDetail);

            // URキャラ演出
            yield return CharaPhase_UR(gachaResultDetail);

            // Reached only when no skip stopped the coroutine first; Execute is waiting on this
            // flag.
            finished = true;
        }

        // ボス演出
        IEnumerator BossAppearancePhase(Circle.Data.GachaResultDetail gachaResultDetail)
        {
            // ボスを出現させる
            int unitID = gachaResultDetail.bossBattleAssetNo;
            // The boss component sits on the prefab's first child, and it is sorted 5 below the
            // boss canvas so the gauge and effects on that canvas draw over it.
            var go = Instantiate(bossPrefab, bossCanvas, false);
            boss = go.transform.GetChild(0).GetComponent<GachaBattleBoss>();
            boss.Setup(unitID, bossCanvas.GetComponent<Canvas>().sortingOrder - 5);
            yield return boss.Appear();

            // ゲージ表示
            var battleResult = gachaResultDetail.battleResults[0];
            // The gauge starts at the life recorded before this battle, out of the boss's maximum
            // life.
            yield return AppearGauge(unitID, battleResult.beforeData.life, gachaResultDetail.bossMaxLife);

            // SE再生
            SoundManager.Instance.Play("se_popup_03");

            // ボス登場テキスト
            yield return ShowText01(unitID);

            // 我が名はレグルス
            yield return ShowWhatIs();

            // ボスの台詞
            yield return ShowSpeech(gachaResultDetail.battleResults[0].beforeData.text);

            // ボス登場演出、かつ、バトルリザルト演出が終わると
            // ボスが登場したとしてスキップ可能になる
            EnableSkipButton(true);
        }

        /// <summary>
        /// Creates the gauge at once and stores it in the shared field that Attack, Execute and the
        /// result phases use later.
        /// </summary>
        IEnumerator AppearGauge(int unitID, int HP, int maxHP)
        {
            var go = Instantiate(gaugePrefab, bossCanvas, false);
            gauge = go.GetComponent<GachaBattleBossGauge>();
            gauge.Setup(unitID, HP, maxHP);
            yield break;
        }

        // =====================================================
        // R, SR演出

        class AttackInfo
        {
            /// <summary>
            /// damageRatio is the server's attack scale divided by 100, so a scale of 150 gives
            /// 1.5.
            /// </summary>
            public AttackInfo(int unitID, int damage, float damageRatio)
            {
                this.unitID = unitID;
                this.damage = damage;
                this.damageRatio = damageRatio;
            }

            public int unitID { get; private set; }
            public int damage { get; private set; }
            public float damageRatio { get; private set; }

        }

        /// <summary>
        /// Brings every R and SR unit out of one book, lines them up in two rows, throws them onto
        /// the battlefield, and then has them attack in UnitBehaviorInfo order. The gauge only
        /// moves at the end, through Apply.
        /// </summary>
        private IEnumerator CharaPhase_R_SR(Circle.Data.GachaResultDetail gachaResultDetail)
        {
            // attacks[i] is paired with unitInfos[i], so the i-th R/SR entry of the attack list
            // gets the i-th slot after sorting by attack order.
            var attacks = GetAttackInfo_R_SR(gachaResultDetail);
            int count = attacks.Count;

            // With no R or SR units this phase shows nothing, not even the book.
            if (count == 0) {
                yield break;
            }

            // The book is sorted one above the book canvas so it draws over other content on that
            // layer.
            var bookObj = Instantiate(bookPrefab, bookCanvas, false).GetComponent<GachaBattleBook>();
            SoundManager.Instance.Play("se_sale");
            yield return bookObj.Appear(bookCanvas.GetComponent<Canvas>().sortingOrder + 1);

            // 本投げ
            var unitInfos = UnitBehaviorInfo.Create(count);
            var units = new List<GachaBattleUnit>();
            for (int i = 0; i < count; i++) {
                var attack = attacks[i];

                var go = Instantiate(unitPrefab, unitCanvas, false);
                var unit = go.GetComponent<GachaBattleUnit>();
                // Each unit is given both its lined-up position and its battle position up front,
                // plus its damage and ratio for the hit later on.
                unit.Setup(attack.unitID, unitInfos[i].InitialPosition, unitInfos[i].BattlePosition, attack.damage, attack.damageRatio);
                unit.Appear();

                EnableTapArea(true);
                nextButtonClicked = false;
                // A tap cuts the entrance short: OnNextButtonClicked sets the flag and the wait
                // ends before the unit reports that it has appeared.
                yield return new WaitUntil(() => (unit.IsAppeared() || nextButtonClicked));

                // キャラがすべて中央に出たあと
                // 最初のキャラだけ走る
                yield return WaitForSecondsOrTap(0.1f);
                // A short run to the lined-up position, then a call with zero duration that sets
                // the unit straight onto that spot for the march.
                unit.Appear2();
                unit.MoveToInitialPosition(0.2f);
                yield return WaitForSecondsOrTap(0.2f);

                // その後、並んで行進
                unit.MoveToInitialPosition(0f);

                // Marks any tap as used so that a tap arriving before the next unit's wait resets
                // the flag plays no sound.
                nextButtonClicked = true;
                EnableTapArea(false);

                units.Add(unit);
            }

            // 休憩
            yield return new WaitForSeconds(0.4f);

            // ひょいと投げる
            SoundManager.Instance.Play("se_skill_05");
            // Every unit is thrown at once while the book walks out, all over the same 0.15
            // seconds.
            float duration = 0.15f;
            foreach (var unit in units) {
                unit.MoveToBattlePosition(duration);
            }
            bookObj.WalkOut(duration);

            yield return new WaitForSeconds(duration);

            // 背景暗転
            yield return FadePanel.FadeIn(0.2f);

            yield return new WaitForSeconds(1.0f);

            // Shows the damage expected from the R/SR units only; URs add their share later
            // through their own Apply.
            gauge.SetExpectedDamage(GetTotalDamage(attacks));

            // 順番に攻撃する（ランダムな座標から敵に向かって進んでくる）
            int attackUnitIndex = 0;

            // Create sorts upper-row units ahead of lower-row ones, so this loop attacks with the
            // upper row, stops at the first lower unit, and the loop after the pause carries on
            // from that index. With five or fewer units every unit is in the lower row and this
            // loop ends at once.
            while (attackUnitIndex < units.Count) {
                if (!unitInfos[attackUnitIndex].IsUpperStage) {
                    break;
                }
                var unit = units[attackUnitIndex];
                yield return Attack(unit);
                yield return new WaitForSeconds(0.05f);
                attackUnitIndex++;
            }

            yield return new WaitForSeconds(0.5f);

            // Attack returns right away, so units hit one after another 0.05 seconds apart,
            // without waiting for earlier hits to land.
            while (attackUnitIndex < units.Count) {
                var unit = units[attackUnitIndex];
                yield return Attack(unit);
                yield return new WaitForSeconds(0.05f);
                attackUnitIndex++;
            }

            // 「最後の」ユニットが見えている間待つ
            yield return new WaitWhile(() => units[units.Count - 1].IsVisible());

            // Waits until the last unit's hit has made it disappear, then commits the damage
            // gathered through AddDamage to the gauge.
            yield return gauge.Apply();
        }

        // =====================================================
        // URキャラ登場演出

        IEnumerator CharaPhase_UR(Circle.Data.GachaResultDetail gachaResultDetail)
        {
            // Each UR attack runs its whole sequence one after another, each with its own book,
            // skill animation and hit.
            var attacks = GetAttackInfo_UR(gachaResultDetail);
            int count = attacks.Count;

            if (count == 0) {
                yield break;
            }

            for (int i = 0; i < attacks.Count; i++) {
                yield return CharaPhase_UR(attacks[i]);
            }
        }

        /// <summary>
        /// The opening FadeOut undoes the darkening left by the previous phase before the UR book
        /// appears.
        /// </summary>
        IEnumerator CharaPhase_UR(AttackInfo attack)
        {
            // R/SRの出番が終わって1秒後
            yield return new WaitForSeconds(1.0f);

			// 本を持った出現準備
			yield return FadePanel.FadeOut(0.2f);
			var bookObj = Instantiate(urBookPrefab, bookCanvas, false).GetComponent<GachaBattleBook>();
			SoundManager.Instance.Play("se_new");
			yield return bookObj.Appear(bookCanvas.GetComponent<Canvas>().sortingOrder + 1);

            // ダメージは出さない
            var unit = Instantiate(urUnitPrefab, unitCanvas, false).GetComponent<GachaBattleUnitUR>();
            // UR units take only the damage value; the ratio in AttackInfo is not passed on here.
            unit.Setup(attack.unitID, attack.damage);
            unit.Appear();
            yield return new WaitUntil(() => unit.IsAppeared());

            // 必殺技演出
            bool skillEnd = false;
            var skill = Instantiate(skillPrefab, skillCanvas, false).GetComponent<GachaBattleSkill>();
            // The skill sequence runs as its own coroutine while the book walks out, and its
            // callback sets skillEnd so this coroutine can go on.
            StartCoroutine(skill.StartSkill(attack.unitID, () => skillEnd = true));

            // 本は退場
            float duration = 0.5f;
            bookObj.WalkOut(duration);

            yield return new WaitUntil(() => skillEnd);

            // 背景暗転
            yield return FadePanel.FadeIn(0.2f);

            // 攻撃後移動で出迎え
            yield return Attack(unit);

            // Applies the UR's damage before the next UR begins, so the gauge goes down once per
            // UR.
            yield return gauge.Apply();
        }

        /// <summary>
        /// Starts the attack and returns at once. When the hit lands, the callback damages the
        /// boss, adds to the gauge and starts the unit's disappearance on this behaviour, where
        /// StopAllCoroutines in Execute can stop it.
        /// </summary>
        IEnumerator Attack(GachaBattleUnit unit)
        {
            int sortingOffset = unitCanvas.GetComponent<Canvas>().sortingOrder + 1;

            // Units are sorted one above the unit canvas so they draw in front while they fly at
            // the boss.
            unit.Attack(GetAttackLocation(1.5f), sortingOffset, (damage) => {
                boss.Damage(damage);
                gauge.AddDamage(damage);
                StartCoroutine(unit.Disappear());
            });

            yield break;
        }

        /// <summary>
        /// Unlike the R/SR version, this waits for the hit and then for the disappearance, so the
        /// UR sequence ends only after the unit has gone.
        /// </summary>
        IEnumerator Attack(GachaBattleUnitUR unit)
        {
            bool attacked = false;
            int sortingOffset = unitCanvas.GetComponent<Canvas>().sortingOrder + 1;

            unit.Attack(bossCanvas.transform, sortingOffset, (damage) => {
                boss.Damage(damage);
                gauge.AddDamage(damage);
                attacked = true;
            });

            yield return new WaitUntil(() => attacked);

            yield return unit.Disappear();
        }

        /// <summary>
        /// Picks a random point in an ellipse around the boss's target point, half as tall as it is
        /// wide and moved up by 2. For example r = 1 and t = 0 give (center.x + 1, center.y + 2).
        /// </summary>
        Vector2 GetAttackLocation(float radius)
        {
            float r = UnityEngine.Random.Range(0f, radius);
            float t = UnityEngine.Random.Range(-Mathf.PI, Mathf.PI);
            float cos = Mathf.Cos(t);
            float sin = Mathf.Sin(t);

            var center = boss.GetTargetPosition();

            float x = center.x + (cos * r);
            // The vertical spread is halved, so with radius 1.5 points stay within 0.75 above or
            // below the raised center.
            float y = center.y + (sin * r * 0.5f) + 2f;

            return new Vector2(x, y);
        }

        // =====================================================
        // バトルリザルト
        //  - 勝利（レグルス退場、テキスト表示）
        //  - 勝利でない場合は一旦帰還

        IEnumerator BattleResultPhase(Circle.Data.GachaResultDetail gachaResultDetail)
        {
            // Only the first battle result is read; its winFlg picks the result sequence.
            var battleResult = gachaResultDetail.battleResults[0];

            if (battleResult.winFlg) {
                // 勝利時は次のボスが出現する
                yield return BattleResultPhase_Win(gachaResultDetail);
            }
            else {
                // 撤退時は次の出現を促す
                yield return BattleResultPhase_Escape(gachaResultDetail);
            }
        }

        /// <summary>
        /// On a win the gauge is set to empty, the boss dies and is redrawn from bossResultAssetNo,
        /// and then the boss-name text and the total damage with the carried-over damage are shown.
        /// </summary>
        IEnumerator BattleResultPhase_Win(Circle.Data.GachaResultDetail gachaResultDetail)
        {
            var battleResult = gachaResultDetail.battleResults[0];

            // Setting the gauge to 0 shows the boss as beaten whatever life the gauge showed
            // before.
            gauge.Finalize(0);

            // 撃破時セリフ
            yield return ShowSpeech(battleResult.afterData.text);

            gauge.Hide();

            // The new image is loaded only after the death animation, and Idle waits until the
            // load callback says it is done.
            yield return boss.Die();

            bool completed = false;
            boss.LoadImage(gachaResultDetail.bossResultAssetNo, () => {
                completed = true;
            });
            yield return new WaitUntil(() => completed);

            boss.Idle();

            // The total here sums the whole attack list, so UR damage is counted too.
            SoundManager.Instance.Play("se_popup_03");
            yield return ShowText04(boss.GetUnitID());
            yield return ShowText05(GetTotalDamage(gachaResultDetail), gachaResultDetail.carryOverDamage);
         }

        /// <summary>
        /// When the boss is not beaten, the gauge is set to the remaining life, the boss speaks and
        /// escapes under a slow fade, and the damage dealt and the damage still needed are shown.
        /// </summary>
        IEnumerator BattleResultPhase_Escape(Circle.Data.GachaResultDetail gachaResultDetail)
        {
            var battleResult = gachaResultDetail.battleResults[0];

            // Sets the gauge to the life the server reports after the battle, not to a value
            // worked out from the damage shown.
            gauge.Finalize(battleResult.afterData.life);

            // 撃破時セリフ
            yield return new WaitForSeconds(1.0f);

            yield return ShowSpeech(battleResult.afterData.text);

            // 座標を手前にするために新しく追加
            FadePanel.SetParent(bgCanvas);
            // The 3.2-second fade runs without being awaited, so it overlaps the boss's escape and
            // the text that follows.
            FadePanel.FadeOutWithoutWait(3.2f);

            yield return boss.Escape();

            yield return ShowText02();

            // The gauge stays on screen while the escape text shows and is hidden before the final
            // darkening.
            gauge.Hide();

            yield return FadePanel.FadeIn(0.2f);

            // The remaining-damage line shows the boss's life after this battle.
            yield return ShowText03(
                GetTotalDamage(gachaResultDetail),
                battleResult.afterData.life);
        }

        /// <summary>
        /// Sums damage over every entry in the attack list, of every rarity; an empty list gives 0.
        /// </summary>
        private int GetTotalDamage(Circle.Data.GachaResultDetail gachaResultDetail)
        {
            int totalDamage = 0;

            // 実際に戦闘したR, SR, URの総ダメージ
            foreach (var battleResult in gachaResultDetail.attackList) {
                totalDamage += battleResult.damage;
            }

            return totalDamage;
        }

        /// <summary>
        /// Sums only the given attacks, which is how the R/SR phase shows expected damage without
        /// the UR share.
        /// </summary>
        private int GetTotalDamage(List<AttackInfo> attacks)
        {
            int totalDamage = 0;

            // 実際に戦闘したR, SR, URの総ダメージ
            foreach (var battleResult in attacks) {
                totalDamage += battleResult.damage;
            }

            return totalDamage;
        }

        // =====================================================

        public void Hide()
        {
            // Only hides this object; none of the battle objects it created are destroyed here.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Only raises a flag: Execute notices it on its next WaitUntil check and takes care of
        /// stopping and cleanup.
        /// </summary>
        public void Skip()
        {
            skipped = true;
            SoundManager.Instance.Play("se_ok_03");
        }

        /// <summary>
        /// Third parameter is firstSibling, not Unity's worldPositionStays. The object is created
        /// unparented and then attached with its local position, rotation and scale kept as they
        /// are, so prefab layout values work in canvas space. firstSibling = true puts it first
        /// among the parent's children, so UI draws it behind its siblings.
        /// </summary>
        public static GameObject Instantiate(GameObject prefab, Transform parent, bool firstSibling = false)
        {
            var go = GameObject.Instantiate(prefab);
            go.transform.SetParent(parent, false);
            if (firstSibling) {
                go.transform.SetAsFirstSibling();
            }
            return go;
        }

        // =====================================================

        IEnumerator Setup(GachaRoot gachaSequence)
        {
            // The fade panel starts on the boss canvas, and a zero-length FadeOut sets its state
            // at once before anything is shown.
            FadePanel.SetParent(bossCanvas);
            yield return FadePanel.FadeOut(0.0f);

            SoundManager.Instance.Play("se_encounter_02");
            yield return new WaitForSeconds(1.0f);

            // Saves the current BGM name so Cleanup can play it again after the battle BGM.
            bgmName = SoundManager.Instance.GetCurrentBGMName();
            SoundManager.Instance.PauseCurrentBGM(0);
            SoundManager.Instance.PlayBGM("bgm006");

            // 画像が登録されていればマスク遷移を行う
            var maskTransition = gachaSequence.maskTransition;
            // The mask transition is optional: when it exists, this object is switched on while
            // the mask covers the screen, and the mask is opened afterwards.
            if (maskTransition != null) {
                bool masked = false;

                maskTransition.gameObject.SetActive(true);

                maskTransition.MaskIn(1.0f, () => {
                    masked = true;
                });
                yield return new WaitUntil(() => masked);
            }

            // The battle object is made visible only after the mask has fully covered the screen,
            // or at once when there is no mask.
            gameObject.SetActive(true);

            // BG, ボス画像、ゲージ表示
            LoadBG(bgId);

            if (maskTransition != null) {
                bool masked = true;

                maskTransition.MaskOut(1.0f, () => {
                    masked = false;
                });
                yield return new WaitUntil(() => !masked);

                maskTransition.gameObject.SetActive(false);
            }

            // Reset last, just before Execute starts BattleMain and begins waiting on these flags.
            finished = false;
            skipped = false;
        }

        /// <summary>
        /// Puts back the BGM saved in Setup and hides the tap area. Objects created during the
        /// battle are not destroyed here.
        /// </summary>
        IEnumerator Cleanup()
        {
            SoundManager.Instance.PlayBGM(bgmName);
            EnableTapArea(false);
            yield break;
        }

        void LoadBG(int bgId)
        {
            // BG
            Sprite image = GameManager.Instance.BgImageMaster.GetBattleBg(bgId);

            // Scales the sprite to a fixed width of 1136 and keeps its aspect ratio. For example a
            // 568x400 sprite gives zoom 2 and a size of 1136x800, so the width always comes out at
            // 1136.
            Rect r = image.rect;
            float DISP_W = 1136f;
            float zoom = DISP_W / r.width;
            float imgWidth = zoom * r.width;
            float imgHeight = zoom * r.height;

            bg.rectTransform.sizeDelta = new Vector2(imgWidth, imgHeight);
            bg.sprite = image;
            bg.gameObject.SetActive(true);

            // 盤面エフェクト
            CreateBGEffect(bgId);
        }

        // 盤面エフェクト
        void CreateBGEffect(int bgId)
        {
            // Nothing is created when the master has no effect for this background id.
            var originalEffect = GameManager.Instance.BgImageMaster.GetBattleBgEffect(bgId);
            if (originalEffect != null) {
                var obj = UnityEngine.Object.Instantiate(originalEffect);
                // The effect is reset to identity under this object so it sits at the object's
                // origin whatever transform the source prefab had.
                obj.transform.SetParent(transform);

                obj.transform.localScale = Vector2.one;
                obj.transform.localPosition = Vector2.zero;
                obj.transform.localRotation = Quaternion.identity;

                // Put on the background-effect layer, and the background canvas's sorting order is
                // added to its particles so they draw in line with that canvas.
                LayerHelper.SetLayer(obj, GameLayer.Name.BGEffect);
                int sortingOrder = bgCanvas.GetComponent<Canvas>().sortingOrder;
                OffsetEffectSortingOrder(obj, sortingOrder);

                obj.SetActive(true);

                bgEffect = obj;

                bgEffect.SetActive(true);
            }
        }

        /// <summary>
        /// Puts every particle renderer under go on the "Default" sorting layer and adds
        /// sortingOffset to its own order, so an effect set to order 2 under a canvas at order 10
        /// ends at 12. Calling it twice on one object adds the offset twice.
        /// </summary>
        public static void OffsetEffectSortingOrder(GameObject go, int sortingOffset)
        {
            var systems = go.GetComponentsInChildren<ParticleSystem>();
            foreach (var system in systems) {
                var renderer = system.GetComponent<Renderer>();
                // Going by the comment below, ordering only comes out right once the shader is
                // reassigned, here by looking it up again through its own name.
                renderer.sortingLayerName = "Default";
                renderer.sortingOrder += sortingOffset;

                // 【重要】
                // こうしないと前後関係がうまくいかない！
                renderer.material.shader = Shader.Find(renderer.material.shader.name);
            }
        }

        /// <summary>
        /// Sets up the starry-sky background: loads its image, always shows the twinkle effect,
        /// always hides the star root, and shows the aurora only when hasUR is true. It then adds
        /// the background canvas's sorting order to its particles.
        /// </summary>
        void SetupStarrySky(bool hasUR)
        {
            var loader = bgStarrySky.GetComponent<ImageLoader>();
            loader.Load();

            var effectsObj = bgStarrySky.FindChild("Effects");

            var twinkleObj = effectsObj.FindChild("ef_twinklestar");
            twinkleObj.gameObject.SetActive(true);

            var starObj = effectsObj.FindChild("ef_Star_Root");
            starObj.gameObject.SetActive(false);

            var auroraObj = effectsObj.FindChild("ef_Aurora");
            auroraObj.gameObject.SetActive(hasUR);

            bgStarrySky.gameObject.SetActive(true);

            int sortingOrder = bgCanvas.GetComponent<Canvas>().sortingOrder;
            OffsetEffectSortingOrder(bgStarrySky.gameObject, sortingOrder);
        }

        /// <summary>
        /// True when the highest rarity in the game data's gacha result is UR or above; it reads
        /// GameManager's stored result, not the detail passed to Execute.
        /// </summary>
        bool HasUR()
        {
            Circle.Data.GachaResult gachaResult = GameManager.Instance.GameData.gachaResult;
            var index = GachaShowAnimation.GetMaxRarityIndex(gachaResult);
            return (index >= GachaShowAnimation.RarityIndex.UR);
        }

        /// <summary>
        /// Builds attack entries for units below UR rarity, in attack list order. Each entry's id
        /// is a 1-based index into getResults, so id 1 reads getResults[0].
        /// </summary>
        List<AttackInfo> GetAttackInfo_R_SR(Circle.Data.GachaResultDetail gachaResultDetail)
        {
            var attacks = new List<AttackInfo>();

            // 出てくるキャラ3匹
            foreach (var battleResult in gachaResultDetail.attackList) {
                int index = battleResult.id - 1;
                var getResult = gachaResultDetail.getResults[index];
                int unitID = getResult.unitDetail.mstUnitId;
                var unit = GameManager.Instance.UnitMaster.GetUnit(unitID);
                var rarityIndex = GachaShowAnimation.GetRarityIndex(unit.Rarity);
                if (rarityIndex < GachaShowAnimation.RarityIndex.UR) {
                    // The attack scale is a percentage, so 80 gives a damage ratio of 0.8.
                    attacks.Add(new AttackInfo(unitID, battleResult.damage, 0.01f * battleResult.atackScale));
                }
            }

            return attacks;
        }

        /// <summary>
        /// Same lookup as GetAttackInfo_R_SR but keeps only UR-or-higher units. The two filters
        /// split the attack list between them with no entry in both.
        /// </summary>
        List<AttackInfo> GetAttackInfo_UR(Circle.Data.GachaResultDetail gachaResultDetail)
        {
            var attacks = new List<AttackInfo>();

            // 出てくるキャラ3匹
            foreach (var battleResult in gachaResultDetail.attackList) {
                int index = battleResult.id - 1;
                var getResult = gachaResultDetail.getResults[index];
                int unitID = getResult.unitDetail.mstUnitId;
                var unit = GameManager.Instance.UnitMaster.GetUnit(unitID);
                var rarityIndex = GachaShowAnimation.GetRarityIndex(unit.Rarity);
                if (rarityIndex >= GachaShowAnimation.RarityIndex.UR) {
                    attacks.Add(new AttackInfo(unitID, battleResult.damage, 0.01f * battleResult.atackScale));
                }
            }

            return attacks;
        }

        /// <summary>
        /// Gives each R/SR unit a row, an attack order, a lined-up position and a battle position,
        /// sorted by attack order.
        /// </summary>
        class UnitBehaviorInfo
        {
            public UnitBehaviorInfo(bool isUpperStage, int attackOrder, Vector2 initialPosition, Vector2 battlePosition)
            {
                IsUpperStage = isUpperStage;
                AttackOrder = attackOrder;
                InitialPosition = initialPosition;
                BattlePosition = battlePosition;
            }

            public bool IsUpperStage { get; private set; }
            public int AttackOrder { get; private set; }
            public Vector2 InitialPosition { get; private set; }
            public Vector2 BattlePosition { get; private set; }

            /// <summary>
            /// Returns null for zero or fewer units. Above five units they are split into an upper
            /// row of half, rounded down, and a lower row that takes the rest. For example 7 units
            /// give 3 above and 4 below; the upper orders are [1,0,2] and the lower [6,4,3,5], so
            /// after sorting the upper row attacks first: center, left, right.
            /// </summary>
            public static List<UnitBehaviorInfo> Create(int unitCount)
            {
                if (unitCount <= 0) {
                    return null;
                }

                var upperUnitCount = unitCount / 2;             // 上段・下段に並ぶキャラ
                var lowerUnitCount = unitCount / 2 + unitCount % 2;

                // 5匹以下は全て下段
                if (unitCount <= 5) {
                    // With five or fewer units every unit goes in the lower row, the upper arrays
                    // come back null, and the upper loop below never runs.
                    upperUnitCount = 0;
                    lowerUnitCount = unitCount;
                }

                // Lower-row orders start after the last upper order, so sorting by order keeps
                // every upper unit ahead of every lower one.
                int[] upperOrders = GetOrders(upperUnitCount, 0);
                int[] lowerOrders = GetOrders(lowerUnitCount, upperUnitCount);

                float upperSpace = 200f;
                float lowerSpace = 175f;

                // Upper units line up at y = -250 and lower at -450, then move to -500 and -600
                // for battle. The space passed to each call sets the gap between neighbours in
                // that row.
                Vector2[] upperInitialPositions = GetPositions(upperUnitCount, new Vector2(0f, -250f), upperSpace);
                Vector2[] lowerInitialPositions = GetPositions(lowerUnitCount, new Vector2(0f, -450f), upperSpace);
                Vector2[] upperBattlePositions = GetPositions(upperUnitCount, new Vector2(0f, -500f), lowerSpace);
                Vector2[] lowerBattlePositions = GetPositions(lowerUnitCount, new Vector2(0f, -600f), upperSpace);

                var info = new List<UnitBehaviorInfo>();

                for (int i = 0; i < upperUnitCount; i++) {
                    info.Add(new UnitBehaviorInfo(
                        isUpperStage: true,
                        attackOrder: upperOrders[i],
                        initialPosition: upperInitialPositions[i],
                        battlePosition: upperBattlePositions[i]
                    ));
                }

                for (int i = 0; i < lowerUnitCount; i++) {
                    info.Add(new UnitBehaviorInfo(
                        isUpperStage: false,
                        attackOrder: lowerOrders[i],
                        initialPosition: lowerInitialPositions[i],
                        battlePosition: lowerBattlePositions[i]
                    ));
                }

                // Sorting by AttackOrder makes list index equal to attack order, which
                // CharaPhase_R_SR relies on when it pairs units with infos by index.
                info.Sort((a, b) => (a.AttackOrder - b.AttackOrder));

                return info;
            }

            /// <summary>
            /// Spaces unitCount points evenly, centered on x = 0, then adds offset. For example 3
            /// units with space 175 give x = -175, 0 and 175. Zero units return null.
            /// </summary>
            static Vector2[] GetPositions(int unitCount, Vector2 offset, float space)
            {
                if (unitCount == 0) {
                    return null;
                }

                float centerX = -((unitCount - 1) / 2f) * space;
                var output = new Vector2[unitCount];
                for (int i = 0; i < unitCount; i++) {
                    output[i] = new Vector2(centerX, 0f) + offset;
                    centerX += space;
                }

                return output;
            }

            /// <summary>
            /// Numbers slots from the middle outwards, going right then left in turn, with every
            /// order shifted by topIndex. For example 3 slots give [1,0,2] and 4 give [3,1,0,2].
            /// </summary>
            static int[] GetOrders(int unitCount, int topIndex)
            {
                if (unitCount == 0) {
                    return null;
                }

                var output = new int[unitCount];
                int order = 0;

                // The middle slot is index unitCount / 2, so with an even count the first slot
                // taken is the one just right of center.
                int index = unitCount / 2;
                int indexA = index - 1;
                int indexB = index;
                bool isA = false;
                // Moving one step at a time fills the slots on both sides, and the loop stops once
                // the next index falls outside the array, by which time every slot has been
                // filled.
                while (0 <= index && index < unitCount) {
                    output[index] = order + topIndex;
                    order++;

                    if (isA) {
                        indexA--;
                    }
                    else {
                        indexB++;
                    }

                    isA = !isA;
                    index = (isA) ? indexA : indexB;
                }

                return output;
            }
        }

        /// <summary>
        /// A null or empty line shows nothing. Otherwise the bubble stays for the display time or
        /// until a tap, then closes and is destroyed once its close animation reports done.
        /// </summary>
        IEnumerator ShowSpeech(string text)
        {
            if (string.IsNullOrEmpty(text)) {
                yield break;
            }

            // Added as the first child of the UI canvas, so it draws behind the UI objects already
            // there.
            var go = Instantiate(textSpeechPrefab, uiCanvas, firstSibling: true);
            SetText(go, "Text", text);
            yield return WaitForSecondsOrTap(textDisplayTime);

            var speech = go.GetComponent<GachaBattleSpeech>();
            speech.Close();
            yield return new WaitUntil(() => speech.closed);

            go.SetActive(false);
            Destroy(go);
        }

        /// <summary>
        /// Skipped without showing anything when the unit master has no entry for the id. Otherwise
        /// the boss name goes on a nested child, and the text waits for a tap with no time limit.
        /// </summary>
        IEnumerator ShowText01(int unitID)
        {
            var unit = GameManager.Instance.UnitMaster.GetUnit(unitID);
            if (unit == null) {
                // ユニットマスターから引けなければ出さない（最終的に出さないための措置）
                yield break;
            }

            var go = Instantiate(text01Prefab, uiCanvas, firstSibling: true);
            var textObj = go.transform.FindChild("Text01_Animi").gameObject;
            SetText(textObj, "BossName", unit.Name);
            // No time is passed, so only a tap ends this wait, and the tap prompt is shown.
            yield return WaitForSecondsOrTap();

            go.SetActive(false);
            Destroy(go);
        }

        /// <summary>
        /// Shows the escape text for the standard display time or until a tap.
        /// </summary>
        IEnumerator ShowText02()
        {
            var go = Instantiate(text02Prefab, uiCanvas, firstSibling: true);
            yield return WaitForSecondsOrTap(textDisplayTime);

            go.SetActive(false);
            Destroy(go);
        }

        /// <summary>
        /// Both numbers use the "#,#0" format with a group separator, so 12345 shows as "12,345"
        /// and 0 shows as "0". Only a tap closes it.
        /// </summary>
        IEnumerator ShowText03(int damage, int remaining)
        {
            var go = Instantiate(text03Prefab, uiCanvas, firstSibling: true);
            SetText(go, "Text01_Damaged", $"今回与えたダメージ合計 <color=#FF931F>{damage.ToString("#,#0")}</color>");
            SetText(go, "Text03_Remianing", $"あと {remaining.ToString("#,#0")} ダメージ!");
            yield return WaitForSecondsOrTap();

            go.SetActive(false);
            Destroy(go);
        }

        /// <summary>
        /// Same as ShowText01 but on the win prefab, and it closes by itself after the display
        /// time.
        /// </summary>
        IEnumerator ShowText04(int unitID)
        {
            var unit = GameManager.Instance.UnitMaster.GetUnit(unitID);
            if (unit == null) {
                // ユニットマスターから引けなければ出さない（最終的に出さないための措置）
                yield break;
            }

            var go = Instantiate(text04Prefab, uiCanvas, firstSibling: true);
            var textObj = go.transform.FindChild("Text01_Animi").gameObject;
            SetText(textObj, "BossName", unit.Name);
            yield return WaitForSecondsOrTap(textDisplayTime);

            go.SetActive(false);
            Destroy(go);
        }

        /// <summary>
        /// Shows the damage total and the carried-over damage in the same number format as
        /// ShowText03, and waits for a tap.
        /// </summary>
        IEnumerator ShowText05(int damage, int remaining)
        {
            var go = Instantiate(text05Prefab, uiCanvas, firstSibling: true);
            SetText(go, "Text01_Damaged", $"今回与えたダメージ合計 <color=#FF931F>{damage.ToString("#,#0")}</color>");
            SetText(go, "Text02_Remaining", $"（今回余ったダメージ  <color=#FF4141>{remaining.ToString("#,#0")}</color>）");
            yield return WaitForSecondsOrTap();

            go.SetActive(false);
            Destroy(go);
        }

        /// <summary>
        /// Looks the text object up by name among go's direct children only, and writes the text to
        /// its TextMeshPro component.
        /// </summary>
        void SetText(GameObject go, string objName, string text)
        {
            // "<r>" in text is turned into a newline, so server text and the formatted strings can
            // both break lines.
            text = text.Replace("<r>", "\n");

            var textObj = go.transform.FindChild(objName);
            var textMesh = textObj.GetComponent<TMPro.TextMeshProUGUI>();
            textMesh.text = text;
        }

        void EnableSkipButton(bool enabled)
        {
            skipButton.gameObject.SetActive(enabled);
        }

        void EnableNextButton(bool enabled)
        {
            nextButton.gameObject.SetActive(enabled);
        }

        void EnableTapArea(bool enabled)
        {
            tapArea.gameObject.SetActive(enabled);
        }

        void EnableTapNext(bool enabled)
        {
            tapNext.gameObject.SetActive(enabled);
        }

        /// <summary>
        /// Waits for waitTime seconds or until a tap, whichever comes first. A negative time, the
        /// default, waits for a tap only and also shows the tap prompt.
        /// </summary>
        IEnumerator WaitForSecondsOrTap(float waitTime = -1)
        {
            EnableTapArea(true);
            // The tap prompt is shown only when there is no time limit, so timed waits end
            // silently while the tap area is still active.
            EnableTapNext(waitTime < 0);
            nextButtonClicked = false;

            var time = Time.time;
            while (true) {
                // A zero wait ends on the first check, before any frame passes.
                if (waitTime >= 0) {
                    if ((Time.time - time) >= waitTime) {
                        // 時間経過で抜ける
                        break;
                    }
                }
                
                if (nextButtonClicked) {
                    // ユーザー入力で抜ける
                    break;
                }

                yield return null;
            }

            // Setting the flag again marks the wait as done, so a tap before the next wait starts
            // plays no sound.
            nextButtonClicked = true;

            EnableTapNext(false);
            EnableTapArea(false);
        }

        /// <summary>
        /// Handles a tap only when a wait is taking taps: the flag is false only while a wait or a
        /// unit entrance is running, so taps at other times make no sound.
        /// </summary>
        public void OnNextButtonClicked()
        {
            if (!nextButtonClicked) {
                nextButtonClicked = true;
                SoundManager.Instance.Play("se_ok_03");
            }
        }

        /// <summary>
        /// Shows the explanation dialog only until it has been seen once: its title and body come
        /// from text assets in the gacha asset bundle, and after it closes the save flag is set and
        /// saved so later battles skip it.
        /// </summary>
        public IEnumerator ShowWhatIs()
        {
            var saveData = UserDataLoader.SaveData;
            if (!saveData.HasFirstBattleGahcaDone) {

                // アセットバンドルからデータ取得
                var abm = GameManager.Instance.GetComponent<AssetBundleManager>();

                // The bundle has to be loaded before LoadAsset can read the two text assets from
                // it.
                yield return abm.LoadAssetBundle(GachaRoot.assetBundleName);

                var title = abm.LoadAsset<TextAsset>(GachaRoot.assetBundleName, "GachaBattleWhatIs_Title");
                var contents = abm.LoadAsset<TextAsset>(GachaRoot.assetBundleName, "GachaBattleWhatIs_Contents");

                // 生成
                var go = Instantiate(whatIsPrefab, uiCanvas, false);
                var dialog = go.GetComponent<GachaBattleWhatIs>();
                dialog.Setup(title.text, contents.text);

                bool closed = false;
                dialog.Open(() => {
                    closed = true;
                });

                yield return new WaitUntil(() => closed);

                go.SetActive(false);
                Destroy(go);

                // 表示済みにして保存
                saveData.HasFirstBattleGahcaDone = true;
                UserDataLoader.Save(saveData);
            }
        }

        /// <summary>
        /// Stops the UR unit's entrance sound by its shared name; Execute calls this after a skip
        /// or a normal end.
        /// </summary>
        void StopSE()
        {
            // スキップ時、出現音を止める
            SoundManager.Instance.Stop(GachaBattleUnitUR.AppearSE);
        }
    }

}
