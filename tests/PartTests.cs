/*
 * Every test starts a part from an absent preferences file, drives one hand's frames through Part
 * and checks the curls it returns or the menu's values. xUnit makes a new instance for each test,
 * so Dispose resets the hands and quits whichever part the field holds last.
 */
using Xunit;

/// <summary>
/// Each test loads its part as the example does and quits it at the end; the mods' state is static, so the
/// tests run one at a time (one class) and each puts back what it changes.
/// </summary>
public sealed class PartTests : IDisposable
{
    const string Preferences = "UserData/MelonPreferences.cfg";
    Part part;

    Part Start(string name)
    {
        // Loader reads this file when it is made, so deleting it first makes every entry take its
        // default.
        if (File.Exists(Preferences))
            File.Delete(Preferences);
        return part = Part.Load(name);
    }

    /// <summary>Puts back the hands: empty, middle finger not toggled, B released, open.</summary>
    public void Dispose()
    {
        foreach (var hand in "LR")
        {
            part.Hold(hand, true);
            part.Frame(hand, 0, 0, 0, 0, false, 0);
            part.Hold(hand, false);
        }
        part.Quit();
    }

    [Theory, InlineData("IndexFingersBW"), InlineData("IndexFingers")]
    public void BTogglesTheMiddleFingerOnAnEmptyHand(string name)
    {
        var part = Start(name);
        // The left hand with raw middle curl 0.64; returns only the patched middle.
        float Middle(bool b, float seconds = 0.1f) => part.Frame('L', 0.64f, 0, 0, 0, b, seconds)[0];

        // The first B press toggles the middle finger down to the 0.1 default curl, and it stays
        // there after release; the second press returns it to 0.8.
        Assert.Equal(0.1f, Middle(true));
        Assert.Equal(0.1f, Middle(false));
        Middle(true);
        Assert.Equal(0.8, Middle(false), 5);

        Middle(true);
        // While this hand holds an object, a B press leaves the middle at 0.8.
        part.Hold('L', true);
        Assert.Equal(0.8, Middle(false), 5);
        Assert.Equal(0.8, Middle(true), 5);
        Middle(false);
        part.Hold('L', false);

        // With half-second frames, keeping B held into the next frame brings the middle back to
        // 0.8.
        Assert.Equal(0.1f, Middle(true, 0.5f));
        Assert.Equal(0.8, Middle(true, 0.5f), 5);
        Middle(false);

        // Toggling is on by default, so selecting it turns it off and B no longer changes the
        // middle.
        part.Element("Middle Finger Toggling").Select();
        Assert.Equal(0.8, Middle(true), 5);
    }

    [Theory, InlineData("IndexFingersBW"), InlineData("IndexFingers")]
    public void MovingFingerOffsetCurvesMiddleAndPinkyWithinTheFloorAndOne(string name)
    {
        var part = Start(name);
        // With the offset on, raw middle 0.25 becomes 0.5, pinky 0.5 becomes 0.25, ring stays 0.5
        // and index 0 rises to the 0.1 floor.
        Assert.Equal([0.5f, 0.1f, 0.5f, 0.25f], part.Frame('L', 0.25f, 0, 0.5f, 0.5f, false, 0.1f));
        Assert.Equal([0.1f, 1f, 0.1f, 0.1f], part.Frame('L', 0, 1, 0, 0, false, 0.1f));
        part.Element("Moving Finger Offset").Select();
        Assert.Equal([0.25f, 0.1f, 0.5f, 0.5f], part.Frame('L', 0.25f, 0, 0.5f, 0.5f, false, 0.1f));
    }

    [Theory, InlineData("IndexFingersBW"), InlineData("IndexFingers")]
    public void ClosingTheFistCapsRingAndPinkyUntilTheNextClose(string name)
    {
        var part = Start(name);
        // Closing from a half-open hand caps ring and pinky near one, and a second closed frame
        // repeats those values exactly.
        part.Frame('R', 0.5f, 0, 0, 0, false, 0.1f);
        var closed = part.Frame('R', 1, 1, 1, 1, false, 0.1f);
        Assert.InRange(closed[2], 0.9f, 1f);
        Assert.InRange(closed[3], 0.8f, 1f);
        Assert.Equal(closed, part.Frame('R', 1, 1, 1, 1, false, 0.1f));

        part.Element("Grabbed Finger Offset").Select();
        part.Frame('R', 0.5f, 0, 0, 0, false, 0.1f);
        Assert.Equal([1f, 1f, 1f, 1f], part.Frame('R', 1, 1, 1, 1, false, 0.1f));
    }

    [Theory, InlineData("IndexFingersBW"), InlineData("IndexFingers")]
    public void LeftAndRightHandsKeepSeparateState(string name)
    {
        var part = Start(name);
        // The left hand is toggled, while the right hand holds an object.
        part.Frame('L', 0.64f, 0, 0, 0, true, 0.1f);
        part.Hold('R', true);
        Assert.Equal(0.8, part.Frame('R', 0.64f, 0, 0, 0, false, 0.1f)[0], 5);
        // B is still held from the earlier frame, so this is no new press and the left stays
        // toggled at 0.1.
        Assert.Equal(0.1f, part.Frame('L', 0.64f, 0, 0, 0, true, 0.1f)[0]);
    }

    [Theory, InlineData("IndexFingersBW"), InlineData("IndexFingers")]
    public void LoadingShowsTheFourSettingsAtTheirDefaults(string name)
    {
        dynamic category = Assert.Single(Start(name).Menu.Cast<object>());
        Assert.Equal("IndexFingers", category.name);
        var elements = (IEnumerable<dynamic>)category.elements;
        Assert.Equal(["Middle Finger Toggling", "Moving Finger Offset", "Grabbed Finger Offset", "Default Curl Amount"], elements.Select(e => (string)e.name));
        Assert.Equal([true, true, true, 0.1f], elements.Select(e => (object)e.value));
    }

    [Theory, InlineData("IndexFingersBW"), InlineData("IndexFingers")]
    public void DefaultCurlAmountStepsByHundredthsWithinZeroToOne(string name)
    {
        var part = Start(name);
        var curl = part.Element("Default Curl Amount");
        // Each step is 0.01: one step from 0.1 gives 0.11, and -100 or 200 are clamped to 0 or 1;
        // an all-zero frame then returns that floor for every finger.
        foreach (var (steps, floor) in new[] { (1, 0.11f), (-100, 0f), (200, 1f) })
        {
            curl.Step(steps);
            Assert.Equal(floor, (float)curl.value, 5);
            Assert.All(part.Frame('L', 0, 0, 0, 0, false, 0.1f), c => Assert.Equal(floor, c, 5));
        }
    }

    [Theory, InlineData("IndexFingersBW"), InlineData("IndexFingers")]
    public void SettingsAreSavedAtQuitAndInForceAtTheNextLoad(string name)
    {
        var part = Start(name);
        part.Element("Moving Finger Offset").Select();
        part.Quit();
        var saved = File.ReadAllText(Preferences);
        Assert.Contains("MovingOffset = False", saved);

        File.WriteAllText(Preferences, saved.Replace("DefaultCurl = 0.1", "DefaultCurl = 0.3"));
        // Kept in the field so that Dispose quits this second load; the saved 0.3 replaces the
        // default.
        part = this.part = Part.Load(name);
        Assert.Equal(0.3f, (float)part.Element("Default Curl Amount").value);
        // Pinky 0.5 passes through unchanged because the saved Moving Finger Offset is off.
        Assert.Equal([0.3f, 0.3f, 0.3f, 0.5f], part.Frame('L', 0, 0, 0, 0.5f, false, 0.1f));
    }
}
