using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class CarryTests : GameTest
{
    private static Carryable Item(string type) => Object.FindObjectsOfType<Carryable>()[type == "A" ? 0 : 1];

    [Fact]
    public void ABlockPicksUpAnItemAndPassesItUpAndDownTheBody()
    {
        ToLevel();
        BodyBlock root = Find<Player>().GetComponentsInChildren<BodyBlock>()[0];
        Assert.Equal("A", Value(Run("Right *34", "*2"), "carry"));
        Assert.Same(root, Item("A").transform.parent.GetComponent<BodyBlock>());
        Assert.Equal(root.transform.position.y + 24, Item("A").transform.position.y);

        Run("ExpandUp", "");
        Assert.False(root.IsCarrying());
        Assert.Equal(root.transform.position.y + 56, Item("A").transform.position.y);

        Run("ExpandDown", "");
        Assert.True(root.IsCarrying());
        Assert.Equal(1, Count("[sound] pickup"));
    }

    [Fact]
    public void AnItemWhoseBlockGoesWithNothingBelowFallsWithXFrozenAndLands()
    {
        ToLevel();
        Run("Right *34", "*2", "ExpandRight", "");
        float x = Item("A").transform.position.x;

        string status = Run("Contract", "*40");
        Assert.Equal("-", Value(status, "carry"));
        Assert.Equal(new Vector3(x, 8), Item("A").transform.position);
        Rigidbody2D body = Item("A").GetComponent<Rigidbody2D>();
        Assert.Equal(RigidbodyConstraints2D.FreezePositionX, body.constraints & RigidbodyConstraints2D.FreezePositionX);
    }

    [Fact]
    public void TargetsTakeOnlyTheirOwnKindAndTheExitOpensWhenAllAreFilled()
    {
        ToLevel();
        Carryable itemA = Item("A"), itemB = Item("B");
        Transform targetA = Object.FindObjectsOfType<CarryTarget>()[1].transform;
        string status = Run("Right *80", "*2");
        Assert.Equal("A", Value(status, "carry"));
        Assert.Equal("0/2", Value(status, "targets"));

        status = Run("Right *56", "*2");
        Assert.Equal("1/2", Value(status, "targets"));
        Assert.Null(itemB.transform.parent);
        Assert.Equal("closed", Value(status, "exit"));
        Assert.Equal(1, Count("[sound] drop"));
        Assert.False(itemA);
        Assert.True(targetA.FindChild("Filled").gameObject.activeSelf);
        Assert.False(targetA.FindChild("Empty").gameObject.activeSelf);

        status = Run("Left *22", "*2", "Left *30", "*5");
        Assert.Equal("2/2", Value(status, "targets"));
        Assert.Equal("open", Value(status, "exit"));
        Run("*60");
        Assert.Equal(1, Count("[sound] door"));
    }
}
