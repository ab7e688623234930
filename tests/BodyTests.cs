using System.Linq;
using UnityEngine;
using Xunit;

public class BodyTests : GameTest
{
    private static string SpriteAt(float x, float y)
    {
        Vector3 root = Find<Player>().GetComponentsInChildren<BodyBlock>()[0].transform.position;
        BodyBlock block = Find<Player>().GetComponentsInChildren<BodyBlock>()
            .Single(b => b.transform.position == root + new Vector3(x * 32, y * 32));
        return block.GetComponentInChildren<SpriteRenderer>().sprite.name;
    }

    private static bool Active(string arm) => Find<Player>().transform.FindChild("Body").FindChild(arm).gameObject.activeSelf;

    [Fact]
    public void ExpandAddsBlocksUpToTheMaximumAndTheBodyTakesItsShape()
    {
        ToLevel();
        Assert.Equal("HeadSmall", SpriteAt(0, 0));
        Assert.True(Active("ArmLeftShort") && !Active("ArmLeft"));

        string status = Run("ExpandUp", "");
        Assert.Equal("BodySmallU", SpriteAt(0, 0));
        Assert.Equal("Head", SpriteAt(0, 1));
        Assert.True(Active("ArmLeft") && !Active("ArmLeftShort"));
        Assert.Equal("2/4", Value(status, "blocks"));
        Assert.Equal("2/3", Value(status, "hud"));

        status = Run("ExpandUp", "", "ExpandRight", "");
        Assert.Equal(new[] { "PantsU", "Body", "Neck", "Head" }, new[] { SpriteAt(0, 0), SpriteAt(0, 1), SpriteAt(0, 2), SpriteAt(1, 2) });
        Assert.Equal("(1,2)", Value(status, "sel"));
        Assert.Equal("0/3", Value(status, "hud"));
        Assert.Equal(3, Count("[sound] expand"));

        Assert.Equal("4/4", Value(Run("ExpandUp *30"), "blocks"));
        Assert.Equal(1, Count("[sound] overstretch"));
    }

    [Fact]
    public void ExpandIsStoppedByGroundTheBodyAndACarriedItem()
    {
        ToLevel();
        Assert.Equal("1/4", Value(Run("ExpandDown", ""), "blocks"));

        Run("Left *30", "*2", "ExpandUp", "", "ExpandRight", "", "ExpandDown", "");
        string status = Run("ExpandLeft", "");
        Assert.Equal("4/5", Value(status, "blocks"));
        Assert.Equal("(1,0)", Value(status, "sel"));

        Run("Contract *30", "*40", "Right *64", "*2", "ExpandRight", "", "ExpandUp", "");
        status = Run("ExpandLeft", "");
        Assert.Equal("A", Value(status, "carry"));
        Assert.Equal("3/5", Value(status, "blocks"));
        Assert.Equal("(1,1)", Value(status, "sel"));
        Assert.Equal(0, Count("[sound] overstretch"));
    }

    [Fact]
    public void HoldingExpandRepeatsAndPressingBackTakesTheBlockBack()
    {
        ToLevel();
        Assert.Equal("3/4", Value(Run("ExpandRight *12"), "blocks"));

        string status = Run("", "ExpandLeft", "");
        Assert.Equal("2/4", Value(status, "blocks"));
        Assert.Equal("(1,0)", Value(status, "sel"));
        Assert.Equal(1, Count("[sound] contract"));
    }

    [Fact]
    public void ContractPullsTheBodyTowardItsFirstSiblingAndRelinksIt()
    {
        ToLevel();
        Run("ExpandRight", "", "ExpandRight", "", "ExpandUp", "");

        string status = Run("Contract", "");
        Assert.Equal("3/4", Value(status, "blocks"));
        Assert.Equal(32, PlayerPosition.x, 1);
        Assert.Equal("(1,1)", Value(status, "sel"));
        Assert.Equal(new[] { "PantsLR", "Neck", "Head" }, new[] { SpriteAt(0, 0), SpriteAt(1, 0), SpriteAt(1, 1) });
        Assert.Equal(1, Count("[sound] contract"));

        Assert.Equal("1/4", Value(Run("Contract *12"), "blocks"));
        Assert.Equal(3, Count("[sound] contract"));
        Assert.Equal("(0,0)", Value(Run("", "Contract", ""), "sel"));
        Assert.Equal(3, Count("[sound] contract"));
    }

    [Fact]
    public void MultilimbSelectsTheBlockPressedBackTowardAndContractsOnlyALeaf()
    {
        ToLevel();
        FillTargets();
        Assert.StartsWith("Level2", Run("Right *90", "*200"));

        Run("ExpandUp", "", "ExpandRight", "", "ExpandLeft", "");
        string status = Run("");
        Assert.Equal("3/4", Value(status, "blocks"));
        Assert.Equal("(0,1)", Value(status, "sel"));

        Assert.Equal("3/4", Value(Run("Contract", ""), "blocks"));
        Run("ExpandRight", "", "Contract", "");
        Assert.Equal("(0,1)", Value(Run(""), "sel"));
        Assert.Equal("2/4", Value(Run(""), "blocks"));
    }
}
