using Xunit;

/// <summary>
/// One test a job, played through the example as a user plays it.
/// </summary>
public class JobTests
{
    [Fact]
    public void Job01_StartOpensTutorialOnFirstRunThenMenu()
    {
        var save = Game.NewSave();
        var first = Game.Play(save, "show;wait 2;show");
        Assert.Contains("ProgressBar", first.Substring(0, first.IndexOf("> wait")));
        Assert.Contains("scene 2", Game.LastShow(first));

        Game.Saved(save).TutorialProgress = 1;
        GameData.GetGameData().Save();
        Assert.Contains("scene 4", Game.LastShow(Game.Play(save, "wait 2;show")));
    }
}
