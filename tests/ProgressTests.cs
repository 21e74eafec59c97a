/*
 * Checks the progress that CEGameManager keeps across a restart. Values set before a second Boot
 * read back unchanged after it, and a fresh save starts with level 1 open and no results. The
 * other tests pin down how best positions spread over difficulties, how a missing item stock is
 * seeded, and how the last unlocked level is clamped while Plus progress stays separate.
 */
using Xunit;

public class ProgressTests : GameTest
{
  [Fact]
  public void ProgressSurvivesARestart()
  {
    Boot();
    CEGameManager.AddMoney(1500.0f);
    CEGameManager.SetLevelLocked(2, false);
    CEGameManager.SetLevelBestTime(1, 83450);
    CEGameManager.SetLevelBestPositionPerDifficulty(1, 2, 1);
    CEGameManager.SetTurboCnt(4);
    CEGameManager.SetLastUnlockedLevel(2);

    Boot();
    Assert.Equal(1500.0f, CEGameManager.GetMoney());
    Assert.False(CEGameManager.IsLevelLocked(2));
    Assert.Equal(83450, CEGameManager.GetLevelBestTime(1));
    Assert.Equal(2, CEGameManager.GetLevelBestPositionPerDifficulty(1, 1));
    Assert.Equal(4, CEGameManager.GetTurboCnt());
    Assert.Equal(2, CEGameManager.GetLastUnlockedLevel());
  }

  [Fact]
  public void ANewSaveHasLevelOneOpenAndNoResults()
  {
    Boot();
    Assert.False(CEGameManager.IsLevelLocked(1));
    Assert.True(CEGameManager.IsLevelLocked(2));
    // On a level never finished, the best time reads int.MaxValue and the completion reads -1.
    Assert.Equal(int.MaxValue, CEGameManager.GetLevelBestTime(1));
    Assert.Equal(-1, CEGameManager.GetLevelCompletion(1));
    Assert.Equal(0.0f, CEGameManager.GetMoney());
    Assert.Equal(1, CEGameManager.GetLastUnlockedLevel());
  }

  [Fact]
  public void ABestPositionFillsEasierDifficultiesOnlyWhenBetter()
  {
    Boot();
    // Place 1 is set on difficulty 0 first, so the place 2 on difficulty 2 fills difficulty 1 but
    // leaves difficulty 0 at its better 1.
    CEGameManager.SetLevelBestPositionPerDifficulty(3, 1, 0);
    CEGameManager.SetLevelBestPositionPerDifficulty(3, 2, 2);
    Assert.Equal(1, CEGameManager.GetLevelBestPositionPerDifficulty(3, 0));
    Assert.Equal(2, CEGameManager.GetLevelBestPositionPerDifficulty(3, 1));
    Assert.Equal(2, CEGameManager.GetLevelBestPositionPerDifficulty(3, 2));
    // Completion is 4 less the place.
    Assert.Equal(3, CEGameManager.GetTrackResults(3).levelCompletionEasy);
    Assert.True(CEGameManager.GetTrackResults(3).isLevelCompleted);
  }

  [Fact]
  public void AMissingItemKeyIsSeededWithAFullStockAndTheTurbosSpentStay()
  {
    Boot();
    CEGameManager.SetTurboCnt(2);
    // Item 1 was never stored: reading it gives a full stock; the two turbos stay.
    Assert.Equal(CEGameManager.C_MAX_TURBO_COUNT, CEGameManager.GetItemCnt(1));
    Assert.Equal(2, CEGameManager.GetTurboCnt());
  }

  [Fact]
  public void TheLastUnlockedLevelIsClampedAndPlusProgressIsKeptApart()
  {
    Boot();
    CEGameManager.SetLastUnlockedLevel(50);
    Assert.Equal(Example.Settings.C_LEVELS_COUNT - 1, CEGameManager.GetLastUnlockedLevel());
    CEGameManager.TryUpdateLastUnlockedLevel(2);
    Assert.Equal(Example.Settings.C_LEVELS_COUNT - 1, CEGameManager.GetLastUnlockedLevel());

    // The Plus setters leave the normal track alone: level 2 stays locked and level 1 keeps best
    // position -1. Place 1 gives Plus completion 3 (4 - 1), and the Plus last unlocked level stays
    // 1.
    CEGameManager.SetLevelLockedPlus(2, false);
    CEGameManager.SetLevelBestPositionPlus(1, 1);
    Assert.True(CEGameManager.IsLevelLocked(2));
    Assert.Equal(-1, CEGameManager.GetLevelBestPosition(1));
    Assert.Equal(3, CEGameManager.GetLevelCompletionPlus(1));
    Assert.Equal(1, CEGameManager.GetLastUnlockedLevelPlus());
  }
}
