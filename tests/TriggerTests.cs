using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class TriggerTests : GameTest
{
    private static Vector3[] Sparkles => Object.FindObjectsOfType<SpriteRenderer>()
        .Where(sprite => sprite.name == "Sparkle(Clone)").Select(sprite => sprite.transform.position).ToArray();

    [Fact]
    public void TheGoalWinsOnlyOnceEveryTargetIsFilledThenLoadsTheNextScene()
    {
        ToLevel();
        Assert.Equal("1/2", Value(Run("Right *180", "*30"), "targets"));
        Assert.Equal(0, Count("[sound] win"));
        Assert.Empty(Sparkles);

        Assert.StartsWith("Level1", Run("Left *65", "*2", "Left *30", "*5", "Right *90", "*15"));
        Assert.Equal(1, Count("[sound] win"));
        Assert.Equal(PlayerPosition + new Vector3(0, 16), Sparkles.Single());

        float x = PlayerPosition.x;
        Assert.Equal("ToIn", Value(Run("Left *60"), "fade"));
        Assert.Equal(x, PlayerPosition.x);
        Assert.StartsWith("Level2", Run("*60"));
    }

    [Fact]
    public void TheSpikesKillThePlayerAndTheSameSceneStartsAgain()
    {
        ToLevel();
        Run("Right *215", "*12");
        Transform camera = Camera.main.transform;
        float cameraY = camera.position.y;
        string status = Run("");
        Assert.Equal("on", Value(status, "popup"));
        Assert.NotEqual(cameraY, camera.position.y);
        Assert.Equal(1, Count("[sound] lose"));

        Assert.Equal("ToIn", Value(Run("*30"), "fade"));
        status = Run("*60");
        Assert.Equal(2, Count("[scene] Level1"));
        Assert.Equal("(0.0, 16.0)", Value(status, "pos"));
        Assert.Equal("0/2", Value(status, "targets"));
        Assert.Equal("off", Value(status, "popup"));
    }

    [Fact]
    public void TheLotionRaisesTheMaximumBlocksAndGoes()
    {
        ToLevel();
        string status = Run("Left *30");
        Assert.Equal(1, Count("[sound] lotion"));
        Assert.Equal("1/5", Value(status, "blocks"));
        Assert.Equal("4/4", Value(status, "hud"));
        Assert.Equal(new Vector3(-64, 16), Sparkles.Single());
        Assert.DoesNotContain(Object.FindObjectsOfType<TriggerTile>(), tile => tile.name == "Lotion");
    }
}
