/*
 * Tests that drive GameManager commands for units, avatar accessories and facilities through Send,
 * then check what lands in GameManager.Instance.GameData and in the server's own state. Each test
 * reads back the objects that the manager replaces in GameData, and uses the game money balance
 * after each payment or reward to confirm the amount taken or given. A forced error code shows
 * that a failed reply leaves the earlier results in place.
 */
using System.Linq;
using Circle.Common.SCWeb;
using Circle.Data;
using Xunit;

namespace Game.Tests
{
    /// <summary>Units, avatar accessories and facilities through the manager and the server stand-in.</summary>
    public class UnitTests : Online
    {
        /// <summary>
        /// Goes back to GameManager.Instance on each access, so every assert reads the object the
        /// last command put in GameData, not a copy taken earlier.
        /// </summary>
        static GameData Data { get { return GameManager.Instance.GameData; } }

        [Fact]
        public void GrowLimitBreakAndRefreshLandTheServersUnitsInGameData()
        {
            // Levels 1..5 cost 100+200+300+400+500; a limit break costs 1000.
            Assert.Equal(NetworkSCWebError.NoError, Send(cb => Manager.UnitGrow(1, 5, 0, cb)).ErrorCode);
            var grown = Data.unitGrowResult.unitDetail;
            // Level 6 is the starting level 1 plus the 5 added levels, which addUnitLevel reports.
            Assert.Equal(new[] { 1, 6, 5, 150, 45 }, new[] { grown.mstUnitId, grown.level, grown.addUnitLevel, grown.life, grown.power });
            Assert.Equal((int)CollectionRewardTypeType.GameMoney, Data.unitGrowResult.payResult.type);
            Assert.Equal(1500, Data.unitGrowResult.payResult.rewardValue);
            // The balance of 8500 is 10000 less the 1500 growth cost, assuming the same 10000
            // start the accessory test implies.
            Assert.Equal(8500, Data.unitGrowResult.payResult.gameMoney.currentValue);

            Assert.Equal(NetworkSCWebError.NoError, Send(cb => Manager.UnitBreak(1, cb)).ErrorCode);
            var broken = Data.unitBreakResult;
            Assert.Equal(new[] { 1, 6, 25, 1, 5 }, new[] { broken.unitDetail.mstUnitId, broken.unitDetail.level, broken.unitDetail.levelMax, broken.unitDetail.cardLevelMaxExtend, broken.unitDetail.addBreakLevel });
            // 8500 less the 1000 limit break leaves 7500.
            Assert.Equal(7500, broken.payResultList.Single().gameMoney.currentValue);

            // Life and power come from the unit master; every unit is new until the flags are saved once.
            Assert.Equal(NetworkSCWebError.NoError, Send(Manager.UnitRefresh).ErrorCode);
            Assert.Equal(new[] { 1, 2, 3, 6, 7, 8 }, Data.userUnitList.Select(u => u.id));
            var unit = Data.userUnitList[0];
            // currentExp equals the 1500 game money spent on growth.
            Assert.Equal(new[] { 6, 25, 150, 45, 1500, 1 }, new[] { unit.unitLevel, unit.unitLevelMax, unit.life, unit.power, unit.currentExp, unit.newFlg });
            Assert.Equal(1, Data.userUnitList[2].unitBonusCounts);
            Assert.Equal(150, Data.unitBonusList[3].unitBonusDetail.Single().powerScale);

            // A second refresh comes after the first has saved the flags, so every unit now reads
            // as seen.
            Assert.Equal(NetworkSCWebError.NoError, Send(Manager.UnitRefresh).ErrorCode);
            Assert.All(Data.userUnitList, u => Assert.Equal(0, u.newFlg));
        }

        [Fact]
        public void AnErrorCodeLeavesTheUnitsInGameDataAsTheyWere()
        {
            Send(Manager.UnitRefresh);
            var growResult = Data.unitGrowResult;
            var units = Data.userUnitList;

            // From here on the server answers every request with ShortageValue.
            server.ErrorCode = (int)NetworkSCWebError.ShortageValue;
            Assert.Equal(NetworkSCWebError.ShortageValue, Send(cb => Manager.UnitGrow(1, 1, 0, cb)).ErrorCode);
            Assert.Equal(NetworkSCWebError.ShortageValue, Send(Manager.UnitRefresh).ErrorCode);
            // Assert.Same checks object identity, so neither failed command replaced the grow
            // result or the unit list.
            Assert.Same(growResult, Data.unitGrowResult);
            Assert.Same(units, Data.userUnitList);
            // The failed UnitGrow left the unit at level 1.
            Assert.Equal(1, units[0].unitLevel);
        }

        [Fact]
        public void FavoriteAndSellActOnTheAccessoriesHeld()
        {
            // What an avatar fetch would have left in GameData (no command of the build fills it).
            Data.avatarData.accessoryItem = server.Accessories.Select(a => new AvatarItem { orderNo = a.Key, itemId = a.Value.ItemId, name = a.Value.Name }).ToList();

            // Marks order 2 as a favorite, locally and on the server.
            Assert.Equal(NetworkSCWebError.NoError, Send(cb => Manager.AvatarAcceFavorite(2, 1, cb)).ErrorCode);
            Assert.Equal(new[] { 0, 1, 0 }, Data.avatarData.accessoryItem.Select(a => a.favoriteFlg));
            Assert.Equal(1, server.Accessories[2].FavoriteFlg);

            // Selling orders 1 and 2 leaves only order 3. The sell list still carries order 2's
            // favorite flag, and the single 250 reward raises 10000 to 10250.
            Assert.Equal(NetworkSCWebError.NoError, Send(cb => Manager.AvatarAcceSell(new[] { 1, 2 }, cb)).ErrorCode);
            Assert.Equal(new[] { 3 }, Data.avatarData.accessoryItem.Select(a => a.orderNo));
            Assert.Equal(new[] { 1, 2 }, Data.avatarSellList.Select(r => r.avatarItem.orderNo));
            Assert.Equal(new[] { 0, 1 }, Data.avatarSellList.Select(r => r.avatarItem.favoriteFlg));
            var got = Data.avatarGetList.Single();
            Assert.Equal(250, got.rewardValue);
            Assert.Equal(10250, got.gameMoney.currentValue);
            Assert.Equal(new[] { 3 }, server.Accessories.Keys);
        }

        [Fact]
        public void GenerateAndLevelUpFillTheFacilityResultsAndList()
        {
            // Moves the last update back two hours. The 200 reward agrees with two hours at the
            // level-1 generate value of 100.
            server.Facilities[1].LastUpdateUnixtime -= 2 * 3600;
            Assert.Equal(NetworkSCWebError.NoError, Send(cb => Manager.FacilityGenerate(1, cb)).ErrorCode);
            Assert.Equal(new[] { 1, 1, server.UserId }, new[] { Data.facilityResult.userFacility.id, Data.facilityResult.userFacility.level, Data.facilityResult.userFacility.trnUserId });
            Assert.Equal(200, Data.facilityResult.getResults.Single().rewardValue);
            var facility = Data.userFacilityList[1];
            Assert.Equal(new[] { 1, 1, 100, 500 }, new[] { facility.facilityDetail.id, facility.facilityDetail.level, facility.facilityDetail.generateVvalue, facility.facilityDetail.stock });
            Assert.Equal(new[] { 1, 2, 200 }, new[] { facility.nextFacilityDetail.id, facility.nextFacilityDetail.level, facility.nextFacilityDetail.generateVvalue });
            // payValue is the 1000 that the level up then charges.
            Assert.Equal(1000, facility.payValue);

            Assert.Equal(NetworkSCWebError.NoError, Send(cb => Manager.FacilityLevelUp(1, cb)).ErrorCode);
            var levelUp = Data.facilityLevelUpResult;
            // 10000 plus the 200 generated, less the 1000 level-up cost, gives 9200.
            Assert.Equal(new[] { (int)CollectionRewardTypeType.GameMoney, 1000, 9200 }, new[] { levelUp.payResult.type, levelUp.payResult.rewardValue, levelUp.payResult.gameMoney.currentValue });
            Assert.Equal(new[] { 1, 2 }, new[] { levelUp.getResult.mstFacilityId, levelUp.getResult.facilityLevel });
            // The entry read earlier is not rechecked. Reading it again shows level 2, with level
            // 3 as the next step.
            Assert.Equal(2, Data.userFacilityList[1].facilityDetail.level);
            Assert.Equal(3, Data.userFacilityList[1].nextFacilityDetail.level);
        }
    }
}
