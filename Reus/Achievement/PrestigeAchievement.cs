/*
 * Sets a prestige achievement once every achievement with a lower enum value above 0 is set. It
 * checks when it is constructed and again after each unlock the manager reports.
 */
namespace Reus.Achievement;

internal class PrestigeAchievement
{
    private readonly IAchievementManager<Reus.Model.Achievements> achievementManager;
    private readonly IAchievement<Reus.Model.Achievements> prestigeAchievement;

    public PrestigeAchievement(IAchievementManager<Reus.Model.Achievements> achievementManager, Reus.Model.Achievements prestigeAchievement)
    {
        this.achievementManager = achievementManager;
        this.prestigeAchievement = achievementManager[prestigeAchievement];
        CheckUnlocked();
        achievementManager.AchievementUnlocked += OnAchievementUnlocked;
    }

    private void OnAchievementUnlocked(object sender, AchievementUnlockedEventArgs e)
    {
        CheckUnlocked();
    }

    private void CheckUnlocked()
    {
        if (prestigeAchievement.IsSet)
        {
            return;
        }

        // For a prestige value of 5, this checks values 4, 3, 2 and 1, and never value 0. The
        // first unset one ends the check.
        for (int index = (int)prestigeAchievement.Name - 1; index > 0; index--)
        {
            if (!achievementManager[(Reus.Model.Achievements)index].IsSet)
            {
                return;
            }
        }

        // With the managers shown, this raises another unlock event that re-enters CheckUnlocked.
        // That call returns at once because IsSet is already true.
        prestigeAchievement.IsSet = true;
    }
}
