/*
 * Exercises the unit scene's power-up, resonance and deck-edit screens, and the collection scene,
 * against the Online base's server object. OpenUnitScene fetches progress, units and money before
 * loading the Unit scene, so every screen starts from server data. OpenPowerUp and OpenCustom then
 * press the scene's button and take the screen's component from objUnitScene by its SceneMode
 * index. Each test acts through the screens' button methods and checks both GameData and the
 * server's units, materials, money or decks.
 */
using System.Linq;
using Circle;
using Circle.Common;
using Circle.Common.SCWeb;
using Circle.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The unit screens and the collection, from the scene table with the server stand-in.</summary>
    public class UnitScreenTests : Online
    {
        static GameData Data { get { return GameManager.Instance.GameData; } }

        Unit OpenUnitScene()
        {
            // All three refreshes come before the scene loads, so the scene reads a filled
            // GameData. The half-second run gives the scene time to start before FindObjectOfType.
            Send(Manager.ProgressGet);
            Send(Manager.UnitRefresh);
            Send(Manager.MoneyRefresh);
            SceneManager.LoadScene("Unit");
            Run(0.5f);
            return Object.FindObjectOfType<Unit>();
        }

        UnitScenePowerUp OpenPowerUp()
        {
            var unit = OpenUnitScene();
            unit.ButtonPowerUp();
            Run(1f);
            return unit.objUnitScene[(int)Unit.SceneMode.PowerUp].GetComponent<UnitScenePowerUp>();
        }

        UnitSceneCustom OpenCustom()
        {
            var unit = OpenUnitScene();
            unit.ButtonCustom();
            Run(1f);
            return unit.objUnitScene[(int)Unit.SceneMode.Custom].GetComponent<UnitSceneCustom>();
        }

        // チームの6枠のユニットID（空きは 0）
        static int[] Team(Unit unit, int deck)
        {
            // Six slots are read; an empty slot has a null param and shows as 0.
            return Enumerable.Range(0, 6).Select(slot => unit.GetUnitListParam(deck, slot)).Select(p => p == null ? 0 : p.ListID).ToArray();
        }

        static GameObject Cell<T>(GameObject list, int id) where T : Component
        {
            Run(0.1f);
            // A short run lets the list's buttons be created. Reflection then reads each button's
            // public listID and compares the boxed value with id. First throws if no button
            // matches.
            return list.GetComponentsInChildren<T>().First(b => typeof(T).GetField("listID").GetValue(b).Equals(id)).gameObject;
        }

        [Fact]
        public void PowerUpPaysTheClampedStepAndRaisesTheLevel()
        {
            var powerUp = OpenPowerUp();
            powerUp.UnitListSelect(Cell<UnitPowerUpSelectButton>(powerUp.objUnitListParent, 1), 1);
            powerUp.ButtonSetPowerUpType(UnitScenePowerUp.PowerUpTypeLevel5);
            // With the default points, the full step of 5 is affordable.
            Assert.Equal(5, powerUp.GetUpLevel(1));
            // 強化Pt が 1000 なら 1→5 (100+200+300+400) までしか払えない
            Data.userGameMoneyList["5"].currentValue = 1000;
            // With 1000 points, four levels cost exactly 1000, so the step shrinks to 4.
            Assert.Equal(4, powerUp.GetUpLevel(1));
            Data.userGameMoneyList["5"].currentValue = 10000;
            powerUp.ButtonPowerUp();
            Assert.True(RunUntil(() => Data.userUnitList[0].unitLevel == 6));
            // Five levels cost 100+200+300+400+500 = 1500, and 10000 − 1500 = 8500.
            Assert.Equal(8500, Data.userGameMoneyList["5"].currentValue);
            // The server holds the same level and money, so the screen and the server agree.
            Assert.Equal(6, server.Units[1].Level);
            Assert.Equal(8500, server.GameMoney);
        }

        [Fact]
        public void PowerUpToMaxLeavesTheServerWithTheLevelAndPointsTheScreenShowed()
        {
            var powerUp = OpenPowerUp();
            // 騎士 (SR, 1レベル 150×レベル) を最大へ: 強化Pt 10000 で払えるのは 1→12 (9900)
            powerUp.UnitListSelect(Cell<UnitPowerUpSelectButton>(powerUp.objUnitListParent, 3), 3);
            powerUp.ButtonSetPowerUpType(UnitScenePowerUp.PowerUpTypeLevelMax);
            powerUp.ButtonPowerUp();
            // 150 × (1+2+…+11) = 150 × 66 = 9900 reaches level 12. The next level would cost 1800,
            // more than the 100 left.
            Assert.True(RunUntil(() => Data.userUnitList[2].unitLevel == 12));
            Assert.Equal(100, Data.userGameMoneyList["5"].currentValue);
            // Refreshing from the server and reading again shows the same level and points as the
            // screen.
            Send(Manager.UnitRefresh);
            Send(Manager.MoneyRefresh);
            Assert.Equal(12, Data.userUnitList[2].unitLevel);
            Assert.Equal(100, Data.userGameMoneyList["5"].currentValue);
        }

        [Fact]
        public void ResonanceOpensAgainAfterTheResultsOkAndAfterAClose()
        {
            var unit = OpenUnitScene();
            var resonance = unit.objUnitScene[(int)Unit.SceneMode.Resonance].GetComponent<UnitResonance>();
            unit.ButtonResonance(3);
            Run(1f);
            resonance.ButtonResonance();
            // The results popup's OK is pressed through its Button, and the test waits until the
            // popup is hidden.
            Press(resonance.objButtonResonancePopUpOK.GetComponent<UnityEngine.UI.Button>());
            Assert.True(RunUntil(() => !resonance.objResonancePopUp.activeSelf));
            unit.ButtonResonance(3);
            Run(1f);
            // Closing without acting must also allow the screen to open again.
            resonance.ButtonCloseResonance();
            Run(1f);
            unit.ButtonResonance(3);
            Run(1f);
            resonance.ButtonResonance();
            // The third opening still acts, and the server's count reaches 2.
            Assert.True(RunUntil(() => server.Units[3].Reinforce == 2));
        }

        [Fact]
        public void ResonanceUsesTheRarityMaterialAndIsRefusedBelowSR()
        {
            var unit = OpenUnitScene();
            var resonance = unit.objUnitScene[(int)Unit.SceneMode.Resonance].GetComponent<UnitResonance>();
            unit.ButtonResonance(1);
            // Unit 1 is below SR, so the action button is disabled; for unit 3, an SR, it is
            // enabled.
            Assert.False(resonance.objButtonResonanceAction.GetComponent<UnityEngine.UI.Button>().enabled);
            unit.ButtonResonance(3);
            Assert.True(resonance.objButtonResonanceAction.GetComponent<UnityEngine.UI.Button>().enabled);
            Run(1f);
            resonance.ButtonResonance();
            Assert.True(RunUntil(() => Data.userUnitList[2].reinforceCount == 1));
            Assert.Equal(1, Data.userGameMoneyList["55"].currentValue);
            // One resonance adds 30 life: 150 + 30 × 1 = 180. One SR material is used, leaving 1
            // on the client and on the server.
            Assert.Equal(180, Data.userUnitList[2].life);
            Assert.Equal(1, server.Units[3].Reinforce);
            Assert.Equal(1, server.Materials[GameServer.Server.MaterialSR]);
        }

        [Fact]
        public void PowerUpStepStopsAtTheLevelCapAndACappedUnitCannotBePicked()
        {
            server.Units[1].Level = 18;
            server.Units[2].Level = 20;
            var powerUp = OpenPowerUp();
            powerUp.UnitListSelect(Cell<UnitPowerUpSelectButton>(powerUp.objUnitListParent, 1), 1);
            powerUp.ButtonSetPowerUpType(UnitScenePowerUp.PowerUpTypeLevel5);
            // From level 18, only 2 levels remain below 20, so both step types give 2.
            Assert.Equal(2, powerUp.GetUpLevel(1));
            powerUp.ButtonSetPowerUpType(UnitScenePowerUp.PowerUpTypeLevelMax);
            Assert.Equal(2, powerUp.GetUpLevel(1));
            powerUp.UnitListSelect(Cell<UnitPowerUpSelectButton>(powerUp.objUnitListParent, 2), 2);
            // Unit 2 is already at 20, so picking it is refused and the selection stays on unit 1.
            Assert.Equal(1, powerUp.listId);
        }

        [Fact]
        public void ResonanceIsRefusedWithNoMaterialAndAtMax()
        {
            server.Materials[GameServer.Server.MaterialSR] = 0;
            server.Units[3].Reinforce = 1;
            var unit = OpenUnitScene();
            var resonance = unit.objUnitScene[(int)Unit.SceneMode.Resonance].GetComponent<UnitResonance>();
            var error = resonance.objAfterError.GetComponentInChildren<TMPro.TextMeshProUGUI>();
            unit.ButtonResonance(3);
            Assert.False(resonance.objButtonResonanceAction.GetComponent<UnityEngine.UI.Button>().enabled);
            // With no material, the button is disabled and the error text begins with the item
            // message.
            Assert.StartsWith(UnitResonance.MessageResonanceErrorItem, error.text);
            // 騎士の共鳴上限は 2
            server.Units[3].Reinforce = 2;
            Send(Manager.UnitRefresh);
            // SceneInit(false) reloads the screen from the refreshed data before the unit is
            // opened again.
            unit.SceneInit(false);
            unit.ButtonResonance(3);
            Assert.Equal(UnitResonance.MessageResonanceErrorMax, error.text);
            // The UR material key is 56.
            Assert.Equal(56, resonance.GetResonanceItemKey(Circle.Data.UnitMaster.Rarity.UR));
        }

        [Fact]
        public void SlotsTakeAndSwapUnitsAndAFullTeamSavesToUserDeckList()
        {
            var custom = OpenCustom();
            var unit = custom.sceneManager;
            var slots = custom.objUnitDecks[0].GetComponentsInChildren<UnitListSelectButton>();
            // 枠→一覧、一覧→枠のどちらの順でも入り、枠どうしは入れ替わる
            custom.UnitDeckSelect(slots[0].gameObject);
            custom.UnitListSelect(Cell<UnitListSelectButton>(custom.objUnitListParent, 3), 3);
            custom.UnitListSelect(Cell<UnitListSelectButton>(custom.objUnitListParent, 8), 8);
            custom.UnitDeckSelect(slots[1].gameObject);
            Assert.Equal(new[] { 3, 8, 0, 0, 0, 0 }, Team(unit, 0));
            // Selecting two filled slots in turn swaps their units.
            custom.UnitDeckSelect(slots[0].gameObject);
            custom.UnitDeckSelect(slots[1].gameObject);
            Assert.Equal(new[] { 8, 3, 0, 0, 0, 0 }, Team(unit, 0));
            custom.ButtonDeckSave();
            Run(1f);
            // Saving a team of two leaves the server deck all zeros.
            Assert.Equal(new int[6], server.Decks[0]);

            custom.SetAutoDeckSort(0);
            custom.AutoSetDeck();
            custom.ButtonDeckSave();
            // deckUpdateFlag clears once the save has finished.
            Assert.True(RunUntil(() => !custom.deckUpdateFlag));
            Assert.Equal(new[] { 8, 3, 2, 6, 1, 7 }, Data.userDeckList[0].mstCardIds);
            Assert.Equal(new[] { 8, 3, 2, 6, 1, 7 }, server.Decks[0]);
            // チュートリアルの外で保存してもチュートリアルにはならない
            Assert.False(unit.classTutorialProcess.GetIsTutorialProcess());
        }

        [Fact]
        public void PagingWithUnsavedEditsAsksFirstAndYesRevertsThenMoves()
        {
            var custom = OpenCustom();
            var unit = custom.sceneManager;
            // AutoSetDeck leaves unsaved edits, so paging asks first, and deckIndex stays 0 while
            // the popup is open.
            custom.AutoSetDeck();
            custom.ButtonDeckNext();
            Run(1f);
            Assert.True(PopupManager.Instance.IsOpen);
            Assert.Equal(0, unit.deckIndex);
            PopupManager.Instance.OnPushButton1();
            Assert.True(RunUntil(() => unit.deckIndex == 1));
            // The yes button reverts deck 0 to empty, clears the edit flag and moves to deck 1.
            Assert.Equal(new int[6], Team(unit, 0));
            Assert.False(custom.deckUpdateFlag);
            custom.ButtonDeckReview();
            custom.ButtonDeckReview();
            // Going back twice from 1 lands on 7, so the index wraps from 0 to 7.
            Assert.Equal(7, unit.deckIndex);
        }

        [Fact]
        public void AutoFillRanksByAttackLifeOrBothWithUnchosenElementsLastAndResetEmptiesTheTeam()
        {
            var custom = OpenCustom();
            var unit = custom.sceneManager;
            custom.SetAutoDeckSort(0);
            custom.AutoSetDeck();
            // 攻撃力: 盗賊50 騎士45 魔法使い40 弓兵35 剣士30 僧侶20
            Assert.Equal(new[] { 8, 3, 2, 6, 1, 7 }, Team(unit, 0));
            custom.SetAutoDeckSort(1);
            custom.AutoSetDeck();
            // 体力: 騎士150 弓兵110 剣士100 僧侶90 魔法使い80 盗賊75
            Assert.Equal(new[] { 3, 6, 1, 7, 2, 8 }, Team(unit, 0));
            // 火を外すと火の弓兵・剣士は後ろに回る。体力+攻撃力: 195 125 120 110 | 145 130
            custom.SetAutoDeckAttribute(0);
            custom.SetAutoDeckSort(2);
            custom.AutoSetDeck();
            Assert.Equal(new[] { 3, 8, 2, 7, 6, 1 }, Team(unit, 0));
            // Resetting empties all six slots and marks the deck as edited.
            custom.CallbackResetPopup(1);
            Assert.Equal(new int[6], Team(unit, 0));
            Assert.True(custom.deckUpdateFlag);
        }

        [Fact]
        public void CollectionCountsOwnedOfTheOpenedUnitsAndAHalfSecondPressOpensTheDetailAtMaxLevel()
        {
            Send(Manager.ProgressGet);
            SceneManager.LoadScene("Collection");
            // Six of seven opened units are owned: 6 / 7 = 85.7%.
            Assert.True(RunUntil(() => console.ToString().Contains("objTextUnitAvarage: 85.7%")));
            Assert.Contains("objTextUnitNum: 006/007", console.ToString());
            Assert.Equal(new[] { 1, 2, 3, 6, 7, 8 }, Data.collectionList);

            var collection = Object.FindObjectOfType<Collection>();
            var scroll = Object.FindObjectOfType<UnityEngine.UI.ScrollRect>();
            var knight = Cell<CollectionListButton>(collection.objUnitListParent, 3);
            // A press released after 0.3 does not open the detail.
            PointerInput.Press(knight);
            Run(0.3f);
            PointerInput.Release(knight);
            Assert.False(collection.objUnitDetail.activeSelf);
            PointerInput.Press(knight);
            // A press that is held opens the detail within the 1 limit.
            Assert.True(RunUntil(() => collection.objUnitDetail.activeSelf, 1f));
            // 騎士 (SR) の最大: Lv30、共鳴2、体力 150+15×29+30×2
            Assert.Contains("objTextLevel: 30/", console.ToString());
            // Level 30 with 2 resonances: 150 + 15 × 29 + 30 × 2 = 150 + 435 + 60 = 645.
            Assert.Contains("objTextHp: 645", console.ToString());
            // Scrolling is turned off while the detail is open and back on once it closes.
            Assert.False(scroll.enabled);
            collection.objUnitDetail.GetComponent<Circle.UnitDetail>().ButtonClose();
            Assert.True(scroll.enabled);

            collection.ButtonTown();
            Assert.True(RunUntil(() => Object.FindObjectOfType<Town>() != null));
        }
    }
}
