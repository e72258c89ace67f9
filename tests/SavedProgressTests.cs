/*
 * Checks the saved-progress store: coins last across a reset on the same directory, the coin value
 * is not written in plain text to playerprefs.json, spending past the balance empties it,
 * non-numeric text reads as zero, and DeleteAll removes only the game's keys.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SavedProgressTests
{
    [Fact]
    public void CoinsSurviveASaveAndANewReadAndAreNotStoredAsPlainText()
    {
        string dir = TestData.NewDir();
        EngineHost.Reset(dir);
        // 12345 + 2000 − 1000 = 13345, read back after a reset on the same directory.
        CoinManager.Add(12345);
        CoinManager.Add(2000);
        CoinManager.Reduce(1000);

        EngineHost.Reset(dir);

        Assert.Equal(13345, CoinManager.Current());
        string file = File.ReadAllText(Path.Combine(dir, "playerprefs.json"));
        Assert.Contains(ResourcesManager.SaveKey.Coin, file);
        Assert.DoesNotContain("13345", file);
    }

    [Fact]
    public void SpendingMoreThanTheBalanceEmptiesIt()
    {
        EngineHost.Reset(TestData.NewDir());
        CoinManager.Add(300);
        // Spending 500 from 300 gives 0, not −200.
        Assert.Equal(0, CoinManager.Reduce(500));
    }

    [Fact]
    public void GetIntOfTextThatIsNotANumberReadsZero()
    {
        EngineHost.Reset(TestData.NewDir());
        Prefs.SetString("name", "not a number");
        Assert.Equal(0, Prefs.GetInt("name"));
    }

    [Fact]
    public void DeleteAllRemovesOnlyTheListedKeys()
    {
        EngineHost.Reset(TestData.NewDir());
        Prefs.SetInt(ResourcesManager.SaveKey.Coin, 5);
        Prefs.SetBool(ResourcesManager.SaveKey.BGMonoff, false);
        Prefs.SetInt("other key", 7);

        Prefs.DeleteAll();

        Assert.False(Prefs.HasKey(ResourcesManager.SaveKey.Coin));
        Assert.False(Prefs.HasKey(ResourcesManager.SaveKey.BGMonoff));
        // A key outside the game's list keeps its value.
        Assert.Equal(7, Prefs.GetInt("other key"));
    }
}
