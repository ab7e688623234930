using UnityEngine;
using Xunit;

public class MovementTests : GameTest
{
    private Animator Feet => Find<Player>().transform.FindChild("Feet").GetComponent<Animator>();

    private string StepUntil(string line, System.Func<bool> done)
    {
        string status = Run(line);
        for (int frame = 0; frame < 120 && !done(); frame++)
        {
            status = Run(line);
        }
        return status;
    }

    [Fact]
    public void WalkMovesTheFeetAndPlaysTheWalkSoundThenJumpLeavesAndLands()
    {
        ToLevel();
        Run("Right *30");
        Assert.InRange(PlayerPosition.x, 60, 64);
        Assert.True(Feet.GetBool("Walking") && Feet.GetBool("Grounded"));
        Assert.Equal(1, Feet.transform.localScale.x);
        Assert.Equal(2, Count("[sound] walk"));

        Run("Left *30");
        Assert.Equal(-1, Feet.transform.localScale.x);
        Assert.InRange(PlayerPosition.x, -3, 3);
        Run("*10");
        Assert.False(Feet.GetBool("Walking"));
        Assert.Equal(1, Count("[sound stops] walk"));

        Assert.Equal("no", Value(Run("Jump"), "grounded"));
        Assert.Equal(1, Count("[sound] jump"));
        Run("*10");
        Assert.True(PlayerPosition.y > 50);
        Assert.Equal("yes", Value(Run("*40"), "grounded"));
        Assert.Equal(16, PlayerPosition.y);
        Assert.Equal(1, Count("[sound] land"));
    }

    [Fact]
    public void JumpInTheAirIsKeptOnlyWhenPressedJustBeforeLanding()
    {
        ToLevel();
        Run("Jump", "*10", "Jump", "*40");
        Assert.Equal(1, Count("[sound] jump"));
        Assert.Equal(1, Count("[sound] land"));

        Run("Jump", "*20");
        StepUntil("", () => PlayerPosition.y < 28);
        Run("Jump", "*5");
        Assert.Equal(3, Count("[sound] jump"));
        Assert.Equal(1, Count("[sound] land"));
    }

    [Fact]
    public void JumpJustAfterWalkingOffAnEdgeStillJumps()
    {
        ToLevel();
        Run("Left *60", "Left Jump *40", "");
        Assert.Equal(48, PlayerPosition.y, 0);

        StepUntil("Left", () => !Find<CharacterMovement>().GetGrounded());
        Run("Left Jump");
        Assert.Equal(2, Count("[sound] jump"));
    }

    [Fact]
    public void CrouchRaisesTheFeetStopsWalkingAndJumpingThenStandsSmoothly()
    {
        ToLevel();
        Assert.Equal("yes", Value(Run("Crouch", "*30"), "crouch"));
        Assert.Equal(16, Feet.transform.localPosition.y);
        Assert.Equal(0, PlayerPosition.y, 1);

        Run("Right *30", "Jump", "*10");
        Assert.Equal(0, PlayerPosition.x);
        Assert.Equal(0, Count("[sound] jump"));

        Assert.Equal("no", Value(Run("Crouch", "*14"), "crouch"));
        Assert.InRange(Feet.transform.localPosition.y, 6, 10);
        Run("*30");
        Assert.Equal(0, Feet.transform.localPosition.y);
        Assert.Equal(16, PlayerPosition.y, 1);
    }

    [Fact]
    public void UnderTheLowCeilingTheCrouchHoldsUntilThereIsStandingRoom()
    {
        ToLevel();
        Run("Left *60", "Left Jump *40", "Left *45", "Left *30", "*30");
        Assert.Equal(-272, PlayerPosition.x, 0);
        Assert.Equal("no", Value(Run("Left *30"), "crouch"));
        Assert.Equal(-272, PlayerPosition.x, 0);

        Run("Crouch", "*30", "ExpandLeft", "", "Contract", "", "ExpandLeft", "", "Contract", "*5");
        Assert.Equal(-336, PlayerPosition.x, 0);
        Assert.Equal("yes", Value(Run("Crouch", "*30"), "crouch"));

        Run("ExpandRight", "", "Contract", "");
        Assert.Equal("yes", Value(Run(""), "crouch"));
        Run("ExpandRight", "", "Contract", "");
        Assert.Equal("no", Value(Run(""), "crouch"));
    }
}
