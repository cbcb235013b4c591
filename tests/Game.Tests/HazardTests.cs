/*
 * Tests map hazards on a built arena: springs that launch a player or throw a box, a hammer head
 * and fan leaves that shove players, swinging and spinning arms, a swing axis and a vibrator.
 * Helpers place components at positions, and private fields are set through Arena.Set and
 * Arena.Get before activation. Engine time is then advanced and positions, velocities and
 * rotations are checked.
 */
using UnityEngine;
using Xunit;

public class HazardTests : GameTest
{
    /// <summary>A spring pad (a trigger) on its base at the position.</summary>
    static Spring Spring(Vector3 at, Spring.SpringType type)
    {
        GameObject pad = new GameObject("Base");
        pad.transform.position = at;
        GameObject go = new GameObject("Spring");
        // The spring stays inactive until its trigger collider, parent and type are set, so it
        // wakes with its full setup.
        go.SetActive(false);
        go.transform.SetParent(pad.transform);
        // The pad is the spring's parent, and it is this parent that the tilted spring rotates.
        go.transform.localPosition = Vector3.zero;
        go.AddComponent<BoxCollider>().isTrigger = true;
        Spring spring = go.AddComponent<Spring>();
        spring.springType = type;
        go.SetActive(true);
        return spring;
    }

    static T Placed<T>(Vector3 at) where T : Component
    {
        T c = Engine.Placeholder<T>();
        c.transform.position = at;
        return c;
    }

    [Fact]
    public void ASpringLaunchesThePlayerStandingOnItAfterItsTakeOffTime()
    {
        Arena.Build();
        Spring spring = Spring(Vector3.zero, global::Spring.SpringType.Vertical);
        PlayerObject human = Arena.Spawn(1002, 1, Vector3.zero);

        // At 0.9 s the player still stands at Arena.Stand. By 1.2 s he is above y 2 with his agent
        // off, which fits a takeOffTimer of 1.
        Engine.Seconds(0.9f);
        Assert.Equal(Arena.Stand, human.playerRoot.transform.position.y, 2);
        Engine.Seconds(0.3f);
        Assert.True(human.playerRoot.transform.position.y > 2f);
        Assert.False(human.GetAgent().enabled);
        Assert.Equal(1f, spring.takeOffTimer);
    }

    [Fact]
    public void ATiltedSpringTipsItsBaseAndThrowsABoxAside()
    {
        Arena.Build();
        Props.Box();
        Spring spring = Spring(Vector3.zero, global::Spring.SpringType.ItalicZ);
        // Taken from the map object pool as a Pickable, using the box prefab registered by
        // Props.Box.
        MapObject box = SceneObjectPool<MapObjectPool, MapObject>.Instance.Get("Pickable", MapObject.MapObjectType.Pickable);
        box.transform.position = new Vector3(0f, 0.5f, 0f);

        Engine.Seconds(1.1f);
        Rigidbody body = box.GetComponent<Rigidbody>();
        Assert.True(body.velocity.x < 0f);
        Assert.True(body.velocity.y > 0f);
        Arena.Fly(body, 5);
        Assert.Equal(45f, GameUtility.GetInspectorRotationValue(spring.transform.parent).z, 0); // its italicZRotation, tilted the way the box goes
        Engine.Seconds(1.1f);
        // Another 1.1 s later the base has turned back to 0.
        Assert.Equal(0f, GameUtility.GetInspectorRotationValue(spring.transform.parent).z, 0);
    }

    [Fact]
    public void TheHammerHeadAndTheFanLeavesPushPlayersAwayFromThem()
    {
        Arena.Build();
        // The hammer head sits just short of the first player along z, and the fan sits between
        // its force origin at x 8 and the second player at x 10. Each push therefore points away
        // from its source.
        PlayerObject hit = Arena.Spawn(1002, 2, new Vector3(0f, 0f, 5f), true);
        PlayerObject blown = Arena.Spawn(1002, 3, new Vector3(10f, 0f, 0f), true);
        Engine.Frame();

        BoxCollider head = Placed<BoxCollider>(new Vector3(0f, Arena.Stand, 4.2f));
        head.isTrigger = true;
        head.gameObject.AddComponent<HammerHead>();
        FanLeaves fan = Placed<FanLeaves>(new Vector3(9.2f, Arena.Stand, 0f));
        fan.gameObject.AddComponent<BoxCollider>();
        Arena.Get<Transform>(fan, "forceOrigin").position = new Vector3(8f, Arena.Stand, 0f);
        Activate(head, fan);
        Engine.Frame();

        // Both players are stopped and pushed along the direction from the hazard toward them.
        Assert.True(hit.APRController.stopped);
        Assert.True(hit.playerRoot.rb.velocity.z > 0f);
        Assert.True(blown.APRController.stopped);
        Assert.True(blown.playerRoot.rb.velocity.x > 0f);
    }

    [Fact]
    public void ArmsSwingBackAndForthOrSpin()
    {
        SwingArm swing = Engine.Placeholder<SwingArm>();
        // With speed 90 and rate 1, the arm hangs 2 units below its axis at y 3. After 1 s it is
        // expected at x 2, y 3, which is a quarter turn around the axis.
        Arena.Set(swing, "speed", 90f);
        Arena.Set(swing, "rate", 1f);
        Transform swingAxis = Arena.Get<Transform>(swing, "axis");
        Transform swingArm = Arena.Get<Transform>(swing, "arm");
        swingAxis.position = new Vector3(0f, 3f, 0f);
        swingArm.position = new Vector3(0f, 1f, 0f);
        int performed = 0;
        // Perform is expected to fire once by 2.1 s, when the arm has reached the top at y 5.
        swing.Perform += () => performed++;
        SpinArm spin = Engine.Placeholder<SpinArm>();
        Arena.Set(spin, "speed", 90f);
        Transform spinArm = Arena.Get<Transform>(spin, "arm");
        // The spin arm at (2, 0, 0) turns 90 degrees in 1 s to (0, 0, -2).
        spinArm.position = new Vector3(2f, 0f, 0f);
        SwingAxis axis = Engine.Placeholder<SwingAxis>();
        Transform swung = Arena.Get<Transform>(axis, "swingAxis");
        Activate(swing, spin, axis);

        Engine.Seconds(1f);
        Assert.Equal(2f, swingArm.position.x, 1);
        Assert.Equal(3f, swingArm.position.y, 1);
        Assert.Equal(0f, spinArm.position.x, 1);
        Assert.Equal(-2f, spinArm.position.z, 1);

        Engine.Seconds(1.1f);
        Assert.Equal(5f, swingArm.position.y, 1);
        Assert.Equal(1, performed);
        // The swing axis is upside down at 2.1 s and upright again at 3.6 s.
        Assert.Equal(-1f, swung.up.y, 2);
        Engine.Seconds(0.8f);
        // The arm is still at y 5 at 2.9 s, so it holds at the top before swinging back.
        Assert.Equal(5f, swingArm.position.y, 1);
        Engine.Seconds(0.7f);
        Assert.Equal(1f, swung.up.y, 2);
        Engine.Seconds(0.5f);
        // By 4.1 s it is back between x 1.9 and 2 on its way down.
        Assert.InRange(swingArm.position.x, 1.9f, 2f);
    }

    [Fact]
    public void AVibratorShakesItsBodiesAlongTheGround()
    {
        Vibrator vibrator = Engine.Placeholder<Vibrator>();
        Rigidbody[] bodies = { new GameObject("A").AddComponent<Rigidbody>(), new GameObject("B").AddComponent<Rigidbody>() };
        Arena.Set(vibrator, "jointBodies", bodies);
        Activate(vibrator);

        Engine.Frames(10);
        foreach (Rigidbody body in bodies)
        {
            // Over 10 frames each body gains some x and z velocity, but no more than 10 × 5 × 0.02
            // = 1 per axis, and none in y. The two bodies also end with different velocities.
            Assert.InRange(body.velocity.x, 0.01f, 10 * 5f * 0.02f);
            Assert.InRange(body.velocity.z, 0.01f, 10 * 5f * 0.02f);
            Assert.Equal(0f, body.velocity.y);
        }
        Assert.NotEqual(bodies[0].velocity, bodies[1].velocity);
    }
}
