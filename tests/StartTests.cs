/*
 * Boots a bare Player and checks that tree lists the mobile canvas and event system, and that quit
 * sets Quit.
 */
using PlayerHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    [Fact]
    public void BootShowsMobileCanvasAndQuitEnds()
    {
        var player = Player.Boot();
        var tree = player.Run("tree");
        Assert.Contains("MobileCanvas  Canvas  CanvasScaler(1920x1080)", tree);
        Assert.Contains("EventSystem  EventSystem", tree);
        player.Run("quit");
        Assert.True(player.Quit);
    }
}
