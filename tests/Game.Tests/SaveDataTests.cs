using System.Linq;
using Xunit;
using static TestGame;

// The save: the inventory and counters N5Application keeps, read back by a new start of the game on the same
// save folder (offline, Play, up to the title screen of S2_Play).
public class SaveDataTests
{
    [Fact]
    public void SavedInventoryAndCountersLoadBackOnANewStart()
    {
        Start(null);
        N5Inven inven = N5Inven.Static;
        // Nothing saved yet: the default knight alone.
        Assert.Equal(new[] { 10001 }, inven.GetUnitList().Select(u => u.tableID));

        inven.haveGold = 1234;
        inven.haveGem = 56;
        inven.princessLevel = 3;
        inven.waveRecent = 4;
        inven.AddUnitDirect(10002);
        inven.AddUnitReserveDirect(20031);
        N5Application.Static.saveData.maxWave = 7;
        N5Application.Static.Save();

        Start(null, keepSave: true);
        inven = N5Inven.Static;
        Assert.Equal(1234, inven.haveGold);
        Assert.Equal(56, inven.haveGem);
        Assert.Equal(3, inven.princessLevel);
        Assert.Equal(4, inven.waveRecent);
        Assert.Equal(new[] { 10001, 10002 }, inven.GetUnitList().Select(u => u.tableID));
        Assert.Equal(new[] { 20031 }, inven.GetUnitListReserve().Select(u => u.tableID));
        Assert.Equal(7, N5Application.Static.saveData.maxWave);
    }
}
