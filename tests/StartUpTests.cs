using Xunit;

public class StartUpTests
{
    [Fact]
    public void StartUpReadsTheDatabaseAndDrawsTheCards()
    {
        var game = new Game();
        var screen = game.Look();
        Assert.Contains("[CardTitle] First Steps", screen);
        Assert.Contains("[CardTitle] get more...", screen);
        Assert.Contains("[Lives] 15/15", screen);
        Assert.True(game.Saw("[audio] play menu"));
    }
}
