/*
 * Checks the lake surface from LakeScene.Build: items dropped in the lake float at the water line
 * or sink to the bottom, positions are kept inside the lake's slanted shape, items at the same
 * height get different sorting orders, containers sink only under certain rules, and an item
 * dragged out of the water returns to land. Screen-based drags first move the camera to x 10.24 so
 * the lake is in view.
 */
using UnityEngine;
using Xunit;

public class LakeTests {
    static LakeSurface BuildLake() {
        DragTests.BuildRoom(LakeScene.Build);
        return DragTests.Find<LakeSurface>("LakeSurface");
    }

    [Fact]
    public void ItemLetGoOverTheLakeFloatsAtTheWaterLineAndASinkingOneRestsOnTheBottom() {
        LakeSurface lake = BuildLake();
        DraggableItem stone = DragTests.Find<DraggableItem>("Stone");
        // A 1 by 0.8 ball on the floor to the left of the lake.
        DraggableItem ball = ParkScene.MakeItem<DraggableItem>("Ball", ParkScene.Floor, 8f, -4f, 1f, 0.8f);
        Camera.main.transform.position = new Vector3(10.24f, 0, -10);
        Host.RunFor(0.5f);

        DragTests.Drag(ball, new Vector3(13f, -4f, 0));
        DragTests.Drag(stone, new Vector3(16f, -4f, 0));

        Assert.Equal(lake.transform, ball.transform.parent);
        Assert.True(ball.IsInTheWater() && !ball.ItemIsOnBottomOfLake());
        // The water line is 0.3 of the ball's 0.8 height below its pivot plus 0.18: pivot -0.24
        // +0.18, that is 0.06 below the pivot.
        Assert.Equal(ball.transform.position.y - 0.3f * 0.8f + 0.18f, ball.GetWaterLine().transform.position.y, 3);
        float y = ball.transform.position.y;
        // After 0.3 s a floating item has moved in y.
        Host.RunFor(0.3f);
        Assert.NotEqual(y, ball.transform.position.y);
        Assert.Equal(lake.transform, stone.transform.parent);
        Assert.True(stone.ItemIsOnBottomOfLake());
        // The stone's bottom rests at -5.4, the top of the lake's bottom area.
        Assert.Equal(-5.4f, stone.GetBottomPos(), 3);
        Assert.Null(Host.LastException);
    }

    [Fact]
    public void ClosestPositionsStayWithinTheLake() {
        LakeSurface lake = BuildLake();
        // The lake spans y -6.4 to -2.2, its left edge runs from x 11.2 (top) to 11.5;
        // the top of its bottom area is at -5.4.
        Assert.Equal(-4f, lake.ClosestYPositionWithinSurface(15f, -4f, -4.5f, 1f), 3);
        Assert.Equal(-2.2f, lake.ClosestYPositionWithinSurface(15f, -1.5f, -2.7f, 1f), 3);
        Assert.Equal(-5.9f, lake.ClosestYPositionWithinSurface(15f, -7f, -7.5f, 1f), 3);
        // At y -2.5 the left edge is 11.2 + 0.3 × 0.3 / 4.2 ≈ 11.221, and half the width 1 gives
        // 11.721.
        Assert.Equal(11.721f, lake.ClosestXPositionWithinSurface(11f, -2.5f, 1f, 0f), 3);
        Assert.Equal(15f, lake.ClosestXPositionWithinSurface(15f, -4f, 1f, 1f), 3);
        // A point above the bottom area moves down to -5.4; one already inside it at -6 stays.
        Assert.Equal(-5.4f, lake.ClosestBottomPosition(new Vector2(15f, -3f)), 3);
        Assert.Equal(-6f, lake.ClosestBottomPosition(new Vector2(15f, -6f)), 3);
    }

    [Fact]
    public void ItemsAtTheSameHeightInTheLakeGetDifferentOrders() {
        DragTests.BuildRoom(room => {
            LakeScene.Build(room);
            Transform lake = GameObject.Find("LakeSurface").transform;
            ParkScene.MakeItem<DraggableItem>("Left", lake, 13f, -4f, 1f, 1f);
            ParkScene.MakeItem<DraggableItem>("Right", lake, 17f, -4f, 1f, 1f);
        });
        DraggableItem left = DragTests.Find<DraggableItem>("Left"), right = DragTests.Find<DraggableItem>("Right");
        // Two items at the same height -4 end two sorting orders apart, and sorting one again
        // keeps that gap.
        Assert.Equal(2, System.Math.Abs(left.GetSortingOrder() - right.GetSortingOrder()));
        DragTests.Find<LakeSurface>("LakeSurface").SortItemOnSurface(left);
        Assert.Equal(2, System.Math.Abs(left.GetSortingOrder() - right.GetSortingOrder()));
    }

    [Fact]
    public void ContainerSinksOnlyWithoutFloatingContents() {
        DragTests.BuildRoom(room => { });
        DraggableItem pot = ParkScene.MakeItem<DraggableItem>("Pot", ParkScene.LooseItems, 0, 0, 1f, 1f);
        pot.shouldSink = true;
        ContainerSurface inside = pot.gameObject.AddComponent<ContainerSurface>();
        // A pot marked shouldSink sinks while empty and still sinks with a plain pebble inside.
        Assert.True(pot.ItemShouldSink());
        inside.AddToSurface(ParkScene.MakeItem<DraggableItem>("Pebble", pot.transform, 0, 0, 0.2f, 0.2f), 0);
        Assert.True(pot.ItemShouldSink());
        DraggableItem cup = ParkScene.MakeItem<DraggableItem>("Cup", pot.transform, 0, 0, 0.4f, 0.4f);
        cup.gameObject.AddComponent<ContainerSurface>();
        inside.AddToSurface(cup, 0);
        // Adding a cup that is itself a container stops the pot from sinking.
        Assert.False(pot.ItemShouldSink());
        pot.shouldSink = false;
        inside.RemoveItemFromSurface(cup);
        // With shouldSink off, removing the cup leaves the pot floating.
        Assert.False(pot.ItemShouldSink());
    }

    [Fact]
    public void DraggedOutOfTheWaterItSplashesOutAndIsBackOnLand() {
        BuildLake();
        DraggableItem duck = DragTests.Find<DraggableItem>("Duck");
        Camera.main.transform.position = new Vector3(10.24f, 0, -10);

        DragTests.Drag(duck, new Vector3(14.5f, -3.5f, 0));
        Assert.True(duck.IsInTheWater());
        Assert.Equal("LakeSurface", duck.transform.parent.name);

        Vector2 start = Camera.main.WorldToScreenPoint(duck.transform.position);
        // Drag callbacks are called directly, with no touches, so the state can be checked while
        // the drag is still going on.
        duck.DragStarted(start, 0);
        duck.DragMoved(start + new Vector2(1, 0), 0.02f, 0);
        duck.DragMoved(Camera.main.WorldToScreenPoint(new Vector3(9f, -3.7f, 0)), 0.02f, 0);
        // While the drag continues, leaving the lake takes the duck out of the water, puts it
        // under LooseItems, removes its water line and makes a splash sound object.
        Assert.False(duck.IsInTheWater());
        Assert.Equal(ParkScene.LooseItems, duck.transform.parent);
        Assert.Null(duck.GetWaterLine());
        Assert.NotNull(GameObject.Find("Sound ObjectRemovedFromPond_2"));
        duck.DragEnded(Camera.main.WorldToScreenPoint(new Vector3(9f, -3.7f, 0)), start, 0.02f, 0);
        Host.RunFor(1f);
        // After release and one second, the duck rests on the floor, upright.
        Assert.Equal(ParkScene.Floor, duck.transform.parent);
        Assert.Equal(0f, Mathf.DeltaAngle(0f, duck.transform.eulerAngles.z), 2);
    }
}
