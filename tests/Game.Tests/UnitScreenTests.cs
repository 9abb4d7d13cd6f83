using System.Linq;
using Circle;
using Circle.Common.SCWeb;
using Circle.Data;
using UnityEngine;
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
            Send(Manager.ProgressGet);
            Send(Manager.UnitRefresh);
            Send(Manager.MoneyRefresh);
            SceneManager.LoadScene("Unit");
            Run(0.5f);
            return Object.FindObjectOfType<Unit>();
        }

        [Fact]
        public void PowerUpPaysTheClampedStepAndRaisesTheLevel()
        {
            var unit = OpenUnitScene();
            unit.ButtonPowerUp();
            var powerUp = unit.objUnitScene[(int)Unit.SceneMode.PowerUp].GetComponent<UnitScenePowerUp>();
            Run(1f);
            var cell = powerUp.objUnitListParent.GetComponentsInChildren<UnitPowerUpSelectButton>().First(b => b.listID == 1);
            powerUp.UnitListSelect(cell.gameObject, 1);
            powerUp.ButtonSetPowerUpType(UnitScenePowerUp.PowerUpTypeLevel5);
            Assert.Equal(5, powerUp.GetUpLevel(1));
            // 強化Pt が 1000 なら 1→5 (100+200+300+400) までしか払えない
            Data.userGameMoneyList["5"].currentValue = 1000;
            Assert.Equal(4, powerUp.GetUpLevel(1));
            Data.userGameMoneyList["5"].currentValue = 10000;
            powerUp.ButtonPowerUp();
            Assert.True(RunUntil(() => Data.userUnitList[0].unitLevel == 6));
            Assert.Equal(8500, Data.userGameMoneyList["5"].currentValue);
            Assert.Equal(6, server.Units[1].Level);
            Assert.Equal(8500, server.GameMoney);
        }

        [Fact]
        public void ResonanceUsesTheRarityMaterialAndIsRefusedBelowSR()
        {
            var unit = OpenUnitScene();
            var resonance = unit.objUnitScene[(int)Unit.SceneMode.Resonance].GetComponent<UnitResonance>();
            unit.ButtonResonance(1);
            Assert.False(resonance.objButtonResonanceAction.GetComponent<UnityEngine.UI.Button>().enabled);
            unit.ButtonResonance(3);
            Assert.True(resonance.objButtonResonanceAction.GetComponent<UnityEngine.UI.Button>().enabled);
            Run(1f);
            resonance.ButtonResonance();
            Assert.True(RunUntil(() => Data.userUnitList[2].reinforceCount == 1));
            Assert.Equal(1, Data.userGameMoneyList["55"].currentValue);
            Assert.Equal(180, Data.userUnitList[2].life);
            Assert.Equal(1, server.Units[3].Reinforce);
            Assert.Equal(1, server.Materials[GameServer.Server.MaterialSR]);
        }

        [Fact]
        public void TeamAutoFillSortsByAttackAndAnEmptySlotIsNotSaved()
        {
            var unit = OpenUnitScene();
            unit.ButtonCustom();
            var custom = unit.objUnitScene[(int)Unit.SceneMode.Custom].GetComponent<UnitSceneCustom>();
            Run(1f);
            custom.SetAutoDeckSort(0);
            custom.AutoSetDeck();
            // 攻撃力の高い順: 騎士(45)、見習い魔法使い(40)、見習い剣士(30)
            Assert.Equal(new[] { 3, 2, 1 }, Enumerable.Range(0, 3).Select(slot => unit.GetUnitListParam(0, slot).ListID));
            custom.ButtonDeckSave();
            Run(1f);
            Assert.Equal(new int[6], server.Decks[0]);
            Assert.True(custom.deckUpdateFlag);
        }

        [Fact]
        public void CollectionCountsOwnedOfTheOpenedUnits()
        {
            SceneManager.LoadScene("Collection");
            Assert.True(RunUntil(() => console.ToString().Contains("objTextUnitAvarage: 75.0%")));
            Assert.Contains("objTextUnitNum: 003/004", console.ToString());
            Assert.Equal(new[] { 1, 2, 3 }, Data.collectionList);
        }
    }
}
