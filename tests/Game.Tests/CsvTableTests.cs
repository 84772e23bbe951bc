using System.Globalization;
using UnityEngine;
using Xunit;
using static TestGame;

public class CsvTableTests
{
    [Fact]
    public void AchievementTableLoadsFromTextAssetSkippingBadRows()
    {
        var asset = Resources.Load<TextAsset>("Test/achievement");
        var parser = new N5CSVParserAchieve();
        parser.Load(asset.text);

        var rows = parser.GetDictionary();
        Assert.Equal(new[] { 1, 3 }, rows.Keys);
        Assert.Equal("Clear, first", rows[1].title);
        Assert.Equal(N5CSVParserAchieve.Type.stage, rows[1].type);
        Assert.Equal(10, rows[1].progress);
        Assert.Equal(Reward_Type.GEM, rows[1].reward_type1);
        Assert.Equal(5, rows[1].reward_value1);
        Assert.Equal(Reward_Type.KNIGHT, rows[3].reward_type2);
    }

    // The tables write decimals with a dot; a device whose locale writes a comma reads them the same.
    [Fact]
    public void DecimalsOfTheTablesReadTheSameUnderACommaLocale()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            var stage = new N5CSVParserStage();
            stage.Load();
            for (var compose = stage.Compose(); compose.MoveNext();) { }
            Assert.Equal(1.0f, stage.GetData(1).lineDuration);

            var knight = new N5CSVParserKnight();
            knight.Load("id,gc_value\n10001,0.5\n");
            Assert.Equal(0.5f, knight.GetKnightGC()[10001]);
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    // Jump gold comes from the stage itself or the nearest one below it; there is none below stage 1.
    [Fact]
    public void JumpGoldStopsAtTheFirstStage()
    {
        Boot(null);
        PlayerLoop.Frame();
        Assert.Equal(100, N5Data.Static.CalculateGold(1));
        Assert.Equal(0, N5Data.Static.CalculateGold(0));
    }
}
