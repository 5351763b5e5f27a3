/*
 * Checks the game's opening state through script commands. After one second the screen dump must
 * start with the camera line and show full health, zero money and only the on-foot, unarmed
 * controls. A click on a name that matches nothing must be reported while play goes on.
 */
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void TheFirstScreenShowsHealthMoneyAndTheNoArmControls()
    {
        string screen = Play("wait 1", "screen");

        Assert.StartsWith("camera (0.6, 2.0, -3.5) rotation (0, 0, 0) fov 60.0", screen);
        Assert.Single(Lines(screen, "text", "HpText"));
        Assert.EndsWith("Health 100.0", Lines(screen, "text", "HpText")[0].TrimEnd());
        Assert.EndsWith("Money 0", Lines(screen, "text", "Money")[0].TrimEnd());
        foreach (string shown in new[] { "Turn", "Attack", "Move" })
            Assert.Single(Lines(screen, "image", shown));
        // None of the weapon or vehicle controls may show before anything is held or ridden.
        foreach (string hidden in new[] { "GetOff", "Aim", "Throw", "Fire", "Left", "Right", "Accel", "Back", "Stop", "TankFire" })
            Assert.Empty(Lines(screen, "image", hidden));
    }

    [Fact]
    public void ANameThatMatchesNothingIsSaidAndTheGameGoesOn()
    {
        string output = Play("wait 1", "click Nothing", "screen");

        Assert.StartsWith("no active object matches Nothing", output);
        Assert.Contains("Health 100.0", output);
    }
}
