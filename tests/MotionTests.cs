/*
 * Drives the movement and game-object behaviours through stepped frames and checks positions,
 * speeds and callbacks against worked numbers. MoveBySpeed, MoveCoinBySpeed, MyTree and Plane move
 * a little on each frame. GoldFlyEffect and GoldFishEffect fly along curves given by
 * GetPoint(start, two control points, end, t) and report the end of a flight through onFinish.
 * FollowMono copies a target's position, Monkey and Player react to forces, death and tagged
 * triggers, and MapDragEvent handles drag, drop and click rotation. Step defaults to 0.1 s a
 * frame, which the expected values assume.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MotionTests : EngineScene
{
    [Fact]
    public void MoveBySpeedMovesPerFrameAndWrapsPastLengthToRestar()
    {
        var mover = Make().AddComponent<MoveBySpeed>();
        mover.startPos = new Vector3(1, 2, 0);
        mover.speed = 2;
        mover.lengthToRestar = 10;
        // Forty-nine frames of 0.1 s at speed 2 move 9.8 along x, still below lengthToRestar 10.
        // One more frame of 0.25 s would make the distance 10.3, which wraps past 10 to 0.3 from
        // startPos, giving x = 1 + 0.3 = 1.3.
        Step(49);
        Near(new Vector3(1 + 9.8f, 2, 0), mover.transform.localPosition);
        Step(1, 0.25f);
        Near(new Vector3(1.3f, 2, 0), mover.transform.localPosition);
    }

    [Fact]
    public void MoveBySpeedPausesIgnoresNegativeSpeedAndChangesSpeedSmoothly()
    {
        var mover = Make().AddComponent<MoveBySpeed>();
        mover.direction = Vector3.up;
        mover.speed = 2;
        // One 0.1 s frame at speed 2 moves the object up by 0.2.
        Step();
        Near(new Vector3(0, 0.2f, 0), mover.transform.localPosition);
        mover.SetPause(true);
        Step();
        Near(0.2f, mover.transform.localPosition.y);
        mover.SetPause(false);
        // A negative speed is stored as 0, so the next frame leaves y at 0.2.
        mover.SetSpeed(-3);
        Assert.Equal(0f, mover.GetSpeed());
        Step();
        Near(0.2f, mover.transform.localPosition.y);
        mover.SetSpeed(2);
        // Going from speed 2 to 6 over 2 s, the speed is 4 after 1 s (ten frames), halfway there,
        // and it has settled exactly at 6 after 3 s in total.
        mover.SetSpeedSmoothly(6, 2);
        Step(10);
        Near(4, mover.speed);
        Step(20);
        Assert.Equal(6f, mover.speed);
    }

    [Fact]
    public void MoveCoinBySpeedMovesTowardEndAndCallsBackOnArrival()
    {
        var coin = MakeUI("coin").AddComponent<MoveCoinBySpeed>();
        coin.startPos = new Vector2(0, 0);
        coin.endPos = new Vector2(30, 40);
        coin.speed = 100;
        var arrived = new List<GameObject>();
        coin.callback = go => arrived.Add(go);
        // Speed 100 over four 0.1 s frames covers 40 of the 50-unit path to (30, 40), which is 0.8
        // of the way, or (24, 32). The fifth frame reaches the end and calls callback once with
        // the coin.
        Step(4);
        Near(new Vector3(24, 32, 0), coin.GetComponent<RectTransform>().anchoredPosition);
        Assert.Empty(arrived);
        Step();
        Assert.Equal(new[] { coin.gameObject }, arrived);
    }

    [Fact]
    public void MyTreeAndPlaneMoveLeftAndTheTreeGoesPastEndX()
    {
        var tree = Make("tree").AddComponent<MyTree>();
        tree.speed = 10;
        tree.endX = -2.5f;
        var plane = Make("plane").AddComponent<Plane>();
        plane.speed = 10;
        // Two frames at speed 10 move the tree 2 to the left. The third frame takes it to -3, past
        // endX -2.5, and its object is destroyed, so it tests false. The plane keeps moving and is
        // at -13 after thirteen frames.
        Step(2);
        Near(-2, tree.transform.localPosition.x);
        Assert.True(tree.gameObject);
        Step();
        Assert.False(tree.gameObject);
        Step(10);
        Near(-13, plane.transform.localPosition.x);
        for (int i = 0; i < 20; i++)
        {
            // RandomY stays within its inclusive bounds over repeated draws.
            var y = tree.RandomY(3, 4);
            Assert.InRange(y, 3, 4);
        }
    }

    [Fact]
    public void GoldFlyEffectFollowsTheCurveAndEndsOnTheEndPoint()
    {
        var coin = Make("coin").AddComponent<GoldFlyEffect>();
        var finished = new List<(GameObject, GameObject, int)>();
        coin.onFinish = (go, target, index) => finished.Add((go, target, index));
        coin.SetIndex(4);
        // play puts the coin at the local origin at once, with the z of 5 dropped. After two
        // frames its position matches GetPoint at t = 0.1 with both control points at (217, 191).
        // After 2.2 s it rests on the end point, and onFinish has run once with a null target and
        // index 4.
        coin.play(new Vector3(0, 0, 5), new Vector3(400, 300, 5), 1, 1);
        Assert.Equal(Vector3.zero, coin.transform.localPosition);
        Step(2);
        Near(coin.GetPoint(new Vector3(0, 0), new Vector3(217, 191), new Vector3(217, 191), new Vector3(400, 300), 0.1f), coin.transform.localPosition);
        Step(20);
        Near(new Vector3(400, 300, 0), coin.transform.localPosition);
        Assert.Equal(new[] { (coin.gameObject, (GameObject)null, 4) }, finished);

        // play2 flies back toward the origin with duration 0.5. After two frames the position
        // matches t = 0.2 on a curve with control points (138, -100), and after twelve frames it
        // sits at the origin, which adds the second onFinish entry.
        coin.play2(new Vector3(400, 300), new Vector3(0, 0), -1, 0.5f);
        Step(2);
        Near(coin.GetPoint(new Vector3(400, 300), new Vector3(138, -100), new Vector3(138, -100), Vector3.zero, 0.2f), coin.transform.localPosition);
        Step(10);
        Near(Vector3.zero, coin.transform.localPosition);
        Assert.Equal(2, finished.Count);
    }

    [Fact]
    public void GoldFishEffectEndsOnTheTargetUnderAMovedRotatedAndScaledParent()
    {
        var parent = Make("parent");
        parent.transform.localPosition = new Vector3(30, -20, 0);
        parent.transform.localScale = new Vector3(2, 2, 1);
        parent.transform.localEulerAngles = new Vector3(0, 0, 90);
        var fish = Make("fish", parent.transform).AddComponent<GoldFishEffect>();
        var start = Make("start");
        start.transform.position = new Vector3(100, 0, 0);
        var end = Make("end");
        end.transform.position = new Vector3(300, 200, 0);
        var finished = new List<(GameObject, GameObject, int)>();
        fish.onFinish = (go, target, index) => finished.Add((go, target, index));
        fish.SetIndex(2);

        // play4 puts the fish on start's world position at once. Twenty frames later it is on
        // end's world position, and onFinish has reported end as the target with index 2.
        fish.play4(start, end, 1, 600);
        Near(start.transform.position, fish.transform.position);
        Step(20);
        Near(end.transform.position, fish.transform.position);
        Assert.Equal(new[] { (fish.gameObject, end, 2) }, finished);

        fish.play2(new Vector3(300, 200, 0), new Vector3(100, 0, 0), 0, 0.5f);
        Step(10);
        Near(new Vector3(100, 0, 0), fish.transform.position);

        // play with zero control points still ends on world (10, 0, 0) within ten frames, and the
        // three flights give three onFinish calls.
        fish.play(Vector3.zero, new Vector3(10, 0, 0), Vector3.zero, Vector3.zero, 0.3f);
        Step(10);
        Near(new Vector3(10, 0, 0), fish.transform.position);
        Assert.Equal(3, finished.Count);
    }

    [Fact]
    public void GoldFishEffectPlayFliesAlongTheGivenPoints()
    {
        var parent = Make("parent");
        var fresh = Make("fresh", parent.transform).AddComponent<GoldFishEffect>();
        var flown = Make("flown", parent.transform).AddComponent<GoldFishEffect>();
        // flown completes an earlier play2 flight first, so the checks below compare a used effect
        // with a fresh one.
        flown.play2(new Vector3(-50, -50, 0), new Vector3(-200, 30, 0), 1, 0.2f);
        Step(10);
        var finished = new List<GameObject>();
        Vector3 start = new Vector3(40, 80, 0), end = new Vector3(400, 200, 0), param1 = new Vector3(0, 100, 0), param2 = new Vector3(0, 150, 0);
        foreach (var coin in new[] { fresh, flown })
        {
            coin.onFinish = (go, target, index) => finished.Add(go);
            coin.play(start, end, param1, param2, 0.3f);
        }
        Step(2);
        foreach (var coin in new[] { fresh, flown })
            Near(fresh.GetPoint(start, param1, param2, end, 0.1f / 0.3f), coin.transform.localPosition);
        Step(10);
        foreach (var coin in new[] { fresh, flown })
            Near(end, coin.transform.localPosition);
        // Both flights finish, fresh first and flown second.
        Assert.Equal(new[] { fresh.gameObject, flown.gameObject }, finished);
    }

    [Fact]
    public void FollowMonoTakesTheTargetsLocalOrWorldPosition()
    {
        var parent = Make("parent");
        parent.transform.localPosition = new Vector3(10, 0, 0);
        var target = Make("target", parent.transform);
        target.transform.localPosition = new Vector3(1, 2, 0);
        var follower = Make("follower").AddComponent<FollowMono>();
        follower.transform.localPosition = new Vector3(7, 7, 7);
        // With no target set, the follower keeps its own position of (7, 7, 7).
        Step();
        Near(new Vector3(7, 7, 7), follower.transform.localPosition);
        follower.tfTarget = target.transform;
        follower.bLocal = true;
        Step();
        Near(new Vector3(1, 2, 0), follower.transform.localPosition);
        // With bLocal false it copies the world position: the parent's 10 plus the local 1 gives x
        // = 11.
        follower.bLocal = false;
        Step();
        Near(new Vector3(11, 2, 0), follower.transform.position);
    }

    /// <summary>
    /// Creates a collider object whose name and tag are both the given tag, ready to be sent into
    /// trigger handlers.
    /// </summary>
    static BoxCollider2D Tagged(EngineScene scene, string tag)
    {
        var other = scene.Make(tag, null, typeof(BoxCollider2D));
        other.tag = tag;
        return other.GetComponent<BoxCollider2D>();
    }

    [Fact]
    public void MonkeyFliesDiesScoresAndTracksTheGround()
    {
        var monkey = Make("monkey", null, typeof(Rigidbody2D), typeof(BoxCollider2D)).AddComponent<Monkey>();
        var rb = monkey.GetComponent<Rigidbody2D>();
        // One frame is stepped first, so the monkey has run its start-up before any force is
        // applied.
        Step();
        float planeForce = -1;
        monkey.planeEvent = x => planeForce = x;
        rb.velocity = new Vector2(3, -5);
        // AddForce replaces the velocity entirely, so (3, -5) becomes (0, 10 × fixedDeltaTime). It
        // also restores gravityScale 0.12 and reports its first argument, 2, to planeEvent.
        monkey.AddForce(2, 10);
        Assert.Equal(0.12f, rb.gravityScale);
        Near(new Vector3(0, 10 * Time.fixedDeltaTime, 0), rb.velocity);
        Assert.Equal(2, planeForce);

        // OnDie stops the body, sets gravity to 0 and disables the collider. Four frames later
        // gravity is still 0. By six frames it is back at 0.12 with an upward velocity of 8 ×
        // fixedDeltaTime, and planeEvent has received 0.
        monkey.OnDie();
        Assert.Equal(Vector2.zero, rb.velocity);
        Assert.Equal(0, rb.gravityScale);
        Assert.False(monkey.GetComponent<BoxCollider2D>().enabled);
        Step(4);
        Assert.Equal(0, rb.gravityScale);
        Step(2);
        Assert.Equal(0.12f, rb.gravityScale);
        Near(new Vector3(0, 8 * Time.fixedDeltaTime, 0), rb.velocity);
        Assert.Equal(0, planeForce);

        int over = 0, scored = 0, ground = 0, air = 0;
        // With no events assigned, the first pipe trigger changes nothing, not even the score.
        // Once the events are set, a pipe scores 1 and the ground ends the game.
        monkey.gameObject.SendMessage("OnTriggerEnter2D", Tagged(this, "pipe"));
        Assert.Equal(0, monkey.score);
        monkey.gameOverEvent = () => over++;
        monkey.scoreEvent = () => scored++;
        monkey.gameObject.SendMessage("OnTriggerEnter2D", Tagged(this, "pipe"));
        monkey.gameObject.SendMessage("OnTriggerEnter2D", Tagged(this, "ground"));
        Assert.Equal((1, 1, 1), (monkey.score, scored, over));

        monkey.groundEvent = () => ground++;
        monkey.airEvent = () => air++;
        // Collisions are ignored until isGame is true. After that, enter marks ground, exit marks
        // air and clears isGround, and stay sets isGround again.
        monkey.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D());
        Assert.Equal(0, ground);
        monkey.isGame = true;
        monkey.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D());
        monkey.gameObject.SendMessage("OnCollisionExit2D", new Collision2D());
        Assert.Equal((1, 1, false), (ground, air, monkey.isGround));
        monkey.gameObject.SendMessage("OnCollisionStay2D", new Collision2D());
        Assert.True(monkey.isGround);
    }

    [Fact]
    public void PlayerFliesDiesAndScores()
    {
        var player = Make("player", null, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Player)).GetComponent<Player>();
        // Player.AddForce takes a single value: velocity becomes (0, 12 × fixedDeltaTime) and
        // gravity becomes 0.12.
        player.AddForce(12);
        Assert.Equal(0.12f, player.rb.gravityScale);
        Near(new Vector3(0, 12 * Time.fixedDeltaTime, 0), player.rb.velocity);
        player.SetRbSimulate(false);
        Assert.False(player.rb.simulated);

        player.OnDie();
        Assert.Equal((0f, false), (player.rb.gravityScale, player.GetComponent<BoxCollider2D>().enabled));
        // Six frames after death, gravity is back at 0.12, as it is for the monkey.
        Step(6);
        Assert.Equal(0.12f, player.rb.gravityScale);

        int over = 0, scored = 0;
        player.gameOverEvent = () => over++;
        player.scoreEvent = () => scored++;
        // A score-tagged trigger scores a point and a pipe ends the game.
        player.gameObject.SendMessage("OnTriggerEnter2D", Tagged(this, "score"));
        player.gameObject.SendMessage("OnTriggerEnter2D", Tagged(this, "pipe"));
        Assert.Equal((1, 1, 1), (player.score, scored, over));
    }

    [Fact]
    public void MapDragEventShowsMovesAndReportsTheDropAndTurnsOnClick()
    {
        var map = MakeUI("map");
        var piece = MakeUI("piece", map.transform, typeof(Button)).AddComponent<MapDragEvent>();
        piece.transform.position = new Vector3(4, 4, 0);
        var cellShow = MakeUI("show", map.transform, typeof(CanvasGroup));
        cellShow.SetActive(false);
        piece.cellShow = cellShow;
        piece.setAlpha = 0.6f;
        var cell = MakeUI("cell", map.transform);
        var cellImage = MakeUI("cellImage", cell.transform);
        Step();
        GameObject begun = null, dropped = null;
        piece.onBeginDrag = go => begun = go;
        piece.onEndDrag = (go, end) => dropped = end;

        // Beginning a drag shows cellShow at setAlpha and reports the piece. Dragging from (10,
        // 10) to (20, 30) moves cellShow by the same (10, 20), from the piece's (4, 4) to (14,
        // 24), while the piece itself stays where it is.
        piece.OnBeginDrag(new PointerEventData { position = new Vector2(10, 10) });
        Assert.True(cellShow.activeInHierarchy);
        Assert.Equal(0.6f, cellShow.GetComponent<CanvasGroup>().alpha);
        Assert.Same(piece.gameObject, begun);
        piece.OnDrag(new PointerEventData { position = new Vector2(20, 30) });
        Near(new Vector3(14, 24, 0), cellShow.transform.position);
        Near(new Vector3(4, 4, 0), piece.transform.position);

        // A click while the drag is still in progress leaves the rotation at 0; the click at the
        // end, after the drops, turns the piece to 90 degrees.
        piece.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(0f, piece.transform.localEulerAngles.z);
        var hit = new PointerEventData();
        hit.pointerCurrentRaycast.gameObject = cellImage;
        // With bFindParent true, the drop reports the hit object's parent, cell. With it false,
        // the drop reports the hit object itself, and with nothing hit it reports null.
        piece.OnEndDrag(hit);
        Assert.Same(cell, dropped);
        piece.bFindParent = false;
        piece.OnEndDrag(hit);
        Assert.Same(cellImage, dropped);
        piece.OnEndDrag(new PointerEventData());
        Assert.Null(dropped);

        piece.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(90f, piece.transform.localEulerAngles.z);
    }
}
