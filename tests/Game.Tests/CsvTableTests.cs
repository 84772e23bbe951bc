using UnityEngine;
using Xunit;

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
}
