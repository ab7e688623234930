using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class StartTests : GameTest
{
    [Fact]
    public void SystemMainSurvivesLoadsStartingItsSystemsAndMusicOnce()
    {
        SystemMain first = Find<SystemMain>();
        Constants constants = Find<Constants>();

        Assert.StartsWith("Level1", ToLevel());

        Assert.Same(first, Object.FindObjectsOfType<SystemMain>().Single());
        Assert.Single(Object.FindObjectsOfType<SystemAudio>());
        Assert.Same(constants, Find<Constants>());
        Assert.Equal(1, Count("[sound] music"));
        Assert.Equal(1, Count("[sound] ambient"));
    }

    [Fact]
    public void SplashPlaysItsEventsAndStartsOnJumpOnlyOnceItCan()
    {
        Assert.StartsWith("Splash", Run("Jump", "*30", "Jump"));

        Run("*120");
        foreach (string clip in new[] { "lannevex", "text-out", "title", "text-in" })
        {
            Assert.Equal(1, Count("[sound] " + clip));
        }
        Assert.StartsWith("Level1", Run("Jump"));
    }

    [Fact]
    public void SplashQuitsOnlyWhenEscIsHeldForOneAndAHalfSeconds()
    {
        Assert.Equal("on", Value(Run("Esc *30"), "esc-text"));
        Assert.Equal("off", Value(Run(""), "esc-text"));
        Run("Esc *30");
        Assert.False(Engine.QuitRequested);

        Run("", "Esc *100");
        Assert.True(Engine.QuitRequested);
        Assert.Equal(1, Count("[quit]"));
    }

    [Fact]
    public void HudFadesOutAtTheStartAndQuitsWhenEscIsHeld()
    {
        Assert.Equal("ToOut", Value(ToLevel(), "fade"));
        GameObject text = Find<HUD>().transform.FindChild("HoldEscToQuit").gameObject;

        Run("Esc *30");
        Assert.True(text.activeSelf);
        Assert.Equal(-9, text.GetComponent<MeshRenderer>().sortingOrder);
        Run("", "Esc *30");
        Assert.False(Engine.QuitRequested);
        Run("Esc *70");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void TimePassesOnlyAfterTheRangesRandomisedInterval()
    {
        MinMaxRange range = new MinMaxRange(0.5f, 0.5f);
        range.Randomise();

        Run("*25");
        Assert.False(SystemTime.TimePassed(range));
        Run("*6");
        Assert.True(SystemTime.TimePassed(range));
    }

    [Fact]
    public void CameraSnapsOntoTheBodyAndFollowsTheCentreOfItsBlocks()
    {
        Run("*150", "Jump", "");
        Transform camera = Camera.main.transform;
        Assert.InRange(camera.position.y, 56, 64);

        Run("*60");
        Assert.Equal(64, camera.position.y, 1);
        Run("Right *30", "*60");
        Assert.Equal(PlayerPosition.x, camera.position.x, 1);

        Run("ExpandRight", "*60");
        Assert.Equal(PlayerPosition.x + 16, camera.position.x, 1);
    }

    [Fact]
    public void SystemGameBlowsWindAtItsAngleAndSpawnsParticlesAroundTheView()
    {
        ToLevel();
        Vector2 wind = SystemGame.GetWindVelocity();
        Assert.Equal(81.92f, wind.x, 1);
        Assert.Equal(-57.36f, wind.y, 1);

        int before = Find<SystemGame>().transform.childCount;
        Run("*300");
        Transform particles = Find<SystemGame>().transform;
        Assert.InRange(particles.childCount, before + 2, before + 10);
        Vector3 view = Camera.main.transform.position;
        for (int i = 0; i < particles.childCount; i++)
        {
            Assert.InRange(particles.GetChild(i).position.x, view.x - 640, view.x + 640);
        }
    }
}
