using Xunit;

public class StartTests
{
    [Fact]
    public void GameBootsThroughTheNativeCoreAndConnects()
    {
        string output = Play.Run("game", "frames 30\nquit\n");
        Assert.Contains("CBCreateUnity End!", output);
        Assert.Contains("connecting.127.0.0.1", output);
    }
}
