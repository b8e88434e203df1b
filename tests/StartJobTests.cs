/*
 * Smoke test: a newly registered account's battle loads the Battle scene.
 */
using Xunit;

public class StartJobTests
{
    [Fact]
    public void RegisterThenEnterABattle()
    {
        Play.Begin();
        Play.Register();
        Play.EnterBattle();
        Assert.Equal("Battle", Play.Scene);
    }
}
