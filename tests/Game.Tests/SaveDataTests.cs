using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveDataTests
{
    // A fresh save folder and the global object as "01.Global" holds it, started by one frame.
    static N5Application StartGlobal(bool freshFolder = true)
    {
        if (freshFolder)
            Environment.SetEnvironmentVariable("N5_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
        PlayerLoop.Reset();
        var global = new GameObject("01.Global");
        global.AddComponent<N5Config>();
        global.AddComponent<N5Data>();
        global.AddComponent<N5Inven>();
        global.AddComponent<LsGPGS>();
        var app = global.AddComponent<N5Application>();
        PlayerLoop.Frame();
        return app;
    }

    [Fact]
    public void DataLoadsEveryTableAndAnswersWavesLevelsKnightsAndStrings()
    {
        StartGlobal();
        N5Data data = N5Data.Static;

        Assert.Equal(5, data.GetFinalWaveNumber());
        Assert.Equal(1, data.GetStartStageFromWave(1));
        Assert.Equal(3, data.GetWaveLength(1));
        Assert.Equal(N5CSVParserStage.Wave_Type.BONUS, data.GetWaveType(3));
        Assert.Equal(N5CSVParserStage.Wave_Type.BOSS, data.GetWaveType(5));
        Assert.True(data.IsThereBossStage(data.GetStartStageFromWave(5) + data.GetWaveLength(5) - 1));
        Assert.Equal(10, data.GetHpFromLevelTable(1));
        Assert.Equal(5, data.GetMaxKnightLevelTable(1));
        // Every level below the last has a next threshold; past the last there is none.
        Assert.All(Enumerable.Range(1, 10), level => Assert.True(data.GetHpFromLevelTable(level) > 0));
        Assert.Equal(-1, data.GetExpFromLevelTable(11));
        Assert.Equal(100, data.GetPriceGoldFromKnightTable(10001));
        Assert.Equal("Notice", data.GetString(20001));
        Assert.Equal("Use Neo as your nickname?", data.GetString(20007, "Neo"));

        // Texts the code and the knight table name exist; a missing one would throw.
        int[] ids = { 10011, 10033, 10034, 10052, 10054, 10060, 10061, 10072, 10106, 10107, 10108, 10112, 10113, 10120,
            10131, 10189, 10207, 20003, 20004, 20006, 20009, 20010, 20016, 20017, 20018, 20021, 20023, 20024, 20025,
            20026, 20027, 20028, eStringTable.ERROR_TITLE, eStringTable.ERROR_NETWORK_OR_AUTH, eStringTable.SHARE_DONE, UiGrid.TITLE_REVIEW };
        foreach (int id in ids.Concat(data.GetKeyColumnListFromKnightTable().Select(int.Parse).SelectMany(k => new[] {
            data.GetNameFromKnightTable(k), data.GetSkillDescFromKnightTable(k), data.GetSkillDescFromKnightTable2(k), data.GetSkillDescFromKnightTable3(k) })))
            Assert.NotEmpty(data.GetString(id));
        Assert.All(Enumerable.Range(1, 31), day => Assert.NotNull(data.GetAttendanceData(day)));
        Assert.Equal(2, data.GetAchieveTable().Values.Select(a => a.type).Distinct().Count());
    }

    [Fact]
    public void SavedInventoryAndCountersLoadBackIntoAFreshApplication()
    {
        N5Application app = StartGlobal();
        N5Inven inven = N5Inven.Static;
        // Nothing saved yet: the default knight alone.
        Assert.Equal(new[] { 10001 }, inven.GetUnitList().Select(u => u.tableID));

        inven.haveGold = 1234;
        inven.haveGem = 56;
        inven.princessLevel = 3;
        inven.waveRecent = 4;
        inven.AddUnitDirect(10002);
        inven.AddUnitReserveDirect(20031);
        app.saveData.maxWave = 7;
        app.Save();

        // Drops every object and reads the prefs back from their file.
        app = StartGlobal(freshFolder: false);
        inven = N5Inven.Static;
        Assert.Equal(1234, inven.haveGold);
        Assert.Equal(56, inven.haveGem);
        Assert.Equal(3, inven.princessLevel);
        Assert.Equal(4, inven.waveRecent);
        Assert.Equal(new[] { 10001, 10002 }, inven.GetUnitList().Select(u => u.tableID));
        Assert.Equal(new[] { 20031 }, inven.GetUnitListReserve().Select(u => u.tableID));
        Assert.Equal(7, app.saveData.maxWave);
    }
}
