/*
 * Plays the level through the engine's step loop under xUnit and checks the game's rules by
 * positions, colours, sprite names, counts of scripts and printed lines. The constructor reloads
 * the level, which empties the scene, so each test starts fresh. Run turns seconds into steps and
 * sets the held keys for that span. Spawn puts copies of prefabs into the scene, and CaptureOutput
 * catches the lines that sounds and the game print.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test loads the example's level and plays it through the stand-in's step loop.</summary>
public class GameTests
{
    /// <summary>
    /// Engine.Load does not touch the quit flag or the tilt, so they are reset here; each Run
    /// resets the held keys.
    /// </summary>
    public GameTests()
    {
        Engine.quitRequested = false;
        Input.acceleration = new Vector3();
        Level.Start();
    }

    /// <summary>
    /// Steps round(seconds / 0.02) times with exactly these keys held, so 1 s is 50 steps and 0.24
    /// s is 12. A call with no keys releases every key.
    /// </summary>
    private static void Run(float seconds, params string[] keys)
    {
        Input.heldKeys.Clear();
        Input.heldKeys.UnionWith(keys);
        for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++)
        {
            Engine.Step();
        }
    }

    private static T[] All<T>() => UnityEngine.Object.FindObjectsOfType<T>();

    /// <summary>
    /// This is the world position of the object at the path; a missing object throws
    /// NullReferenceException.
    /// </summary>
    private static Vector3 Position(string path) => GameObject.Find(path).transform.position;

    private static Color ShipColour() => GameObject.Find("/Player/ShipSprite").GetComponent<SpriteRenderer>().color;

    private static float ShipAngle() => Mathf.Atan2(GameObject.Find("/Player").transform.right.y, GameObject.Find("/Player").transform.right.x) * Mathf.Rad2Deg;

    /// <summary>How far the ship flies in 0.1 s.</summary>
    private static float ShipSpeed()
    {
        // Runs 0.1 s (5 steps) with all keys released and scales the distance by 10, so a ship
        // moving 1 unit reads as 10 units per second. The call advances play, so it counts toward
        // later timings.
        float x = Position("/Player").x;
        Run(0.1f);
        return (Position("/Player").x - x) * 10f;
    }

    private static T Spawn<T>(string prefab, Vector3 position)
    {
        // The copy is set in place after it exists, and its scripts' Start runs in the next step.
        // So a field set on the returned component before Run, such as playerBomb, is already in
        // place when Start runs.
        GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefab));
        gameObject.transform.position = position;
        return gameObject.GetComponent<T>();
    }

    private static StringWriter CaptureOutput()
    {
        var output = new StringWriter();
        // Sounds print through Console.WriteLine, so each played clip shows up in this writer.
        Console.SetOut(output);
        return output;
    }

    [Fact]
    public void CameraScrollsRight()
    {
        Run(1f);
        // 50 steps move the camera 1.4 units, a scroll of 1.4 units per second.
        Assert.Equal(1.4f, Position("/Main Camera").x, 3);
    }

    [Fact]
    public void QKeyQuits()
    {
        // A single step with q held must leave the quit flag set.
        Run(0.02f, "q");
        Assert.True(Engine.quitRequested);
    }

    [Fact]
    public void RKeyReloadsTheLevel()
    {
        Run(1f, "up");
        GameObject ship = GameObject.Find("/Player");
        // The reload happens at the end of this step through Level's builder. So a new Player
        // object stands at the start and the camera is back at x 0.
        Run(0.02f, "r");
        Assert.NotSame(ship, GameObject.Find("/Player"));
        Assert.Equal(-5f, Position("/Player").x);
        Assert.Equal(0f, Position("/Main Camera").x);
    }

    [Fact]
    public void ShipAcceleratesAndTurnsByKeysAndTilt()
    {
        Run(1f, "up");
        // One second of up reaches 10 units per second, the top speed.
        Assert.Equal(10f, ShipSpeed(), 1);
        Input.acceleration = new Vector3(-0.5f, 0f, 0f);
        Run(0.1f);
        Input.acceleration = new Vector3();
        Run(0.02f);
        // 0.1 s at tilt -0.5 must leave a 20 degree heading; one more step with no tilt runs
        // before the angle is read.
        Assert.Equal(20f, ShipAngle(), 1);
    }

    [Fact]
    public void SpeedStaysBetween3And10()
    {
        // Speed settles at 10 with up and at 3 with down, however long the key is held.
        Run(2f, "up");
        Assert.Equal(10f, ShipSpeed(), 1);
        Run(1f, "down");
        Assert.Equal(3f, ShipSpeed(), 1);
    }

    [Fact]
    public void SpaceDropsAPlayerBombAlongTheHeading()
    {
        // 12 steps of space give exactly one bomb, and its velocity x must be 0.8 × 3 = 2.4.
        Run(0.24f, "space");
        BombScript bomb = Assert.Single(All<BombScript>());
        Assert.Equal("player bomb", bomb.bombSprite.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(0.8f * 3f, bomb.GetComponent<Rigidbody2D>().velocity.x, 3);
    }

    [Fact]
    public void HeldSpaceDropsOneBombPerInterval()
    {
        Run(1f, "space");
        // A full second of held space yields 4 player bombs, not one per step.
        Assert.Equal(4, All<BombScript>().Count(b => b.playerBomb));
    }

    [Fact]
    public void PlayerBombDetonatesAfterFourSeconds()
    {
        Run(0.24f, "space");
        BombScript bomb = Assert.Single(All<BombScript>());
        // The bomb drops by 0.24 s, so 3.9 s later it must still exist. 0.2 s after that it is
        // past four seconds and must be gone, with a force 10 explosion within 0.5 of where it
        // last stood.
        Run(3.9f);
        Vector3 last = bomb.transform.position;
        Assert.Contains(bomb, All<BombScript>());
        Run(0.2f);
        Assert.DoesNotContain(bomb, All<BombScript>());
        Assert.Contains(All<ExplosionScript>(), e => e.force == 10f && Vector3.Distance(e.transform.position, last) < 0.5f);
    }

    [Fact]
    public void BombsHurtTheOtherSide()
    {
        // A player's bomb lands on the first turret and a turret's bomb on the ship. Both already
        // overlap, so the first step's collision pass delivers the hits.
        Spawn<BombScript>("Prefabs/Bomb", All<TurretScript>()[0].transform.position);
        Spawn<BombScript>("Prefabs/Bomb", Position("/Player")).playerBomb = false;
        Run(0.04f);
        // After 2 steps the 3 turrets must be 2, the ship red and both bombs gone.
        Assert.Equal(2, All<TurretScript>().Length);
        Assert.Equal(Color.red, ShipColour());
        Assert.Empty(All<BombScript>());
    }

    [Fact]
    public void BombsNeverHurtTheirOwnSide()
    {
        TurretScript turret = All<TurretScript>()[0];
        // Same setup with the sides swapped: nothing may be destroyed or flash red.
        Spawn<BombScript>("Prefabs/Bomb", turret.transform.position).playerBomb = false;
        Spawn<BombScript>("Prefabs/Bomb", Position("/Player"));
        Run(0.04f);
        Assert.Equal(3, All<TurretScript>().Length);
        Assert.Equal(Color.white, turret.turretSpriteGameObject.GetComponent<SpriteRenderer>().color);
        Assert.Equal(Color.white, ShipColour());
    }

    [Fact]
    public void DamageFlashesTheShipAndZeroHealthDestroysIt()
    {
        var player = GameObject.Find("/Player").GetComponent<PlayerScript>();
        // 50 damage must turn the ship red within one step and back to white 0.3 s later.
        player.TakeDamage(50f);
        Run(0.02f);
        Assert.Equal(Color.red, ShipColour());
        Run(0.3f);
        Assert.Equal(Color.white, ShipColour());
        // Another 100 destroys the ship and leaves a force 30 explosion.
        player.TakeDamage(100f);
        Run(0.02f);
        Assert.Null(GameObject.Find("/Player"));
        Assert.Contains(All<ExplosionScript>(), e => e.force == 30f);
        // With the ship gone the camera stops, so its x stays put for 0.5 s.
        float x = Position("/Main Camera").x;
        Run(0.5f);
        Assert.Equal(x, Position("/Main Camera").x);
    }

    [Fact]
    public void TouchingAWallDestroysTheShip()
    {
        var errors = new StringWriter();
        Console.SetError(errors);
        // At y 5.3 the ship's box overlaps the top wall: the gap of 0.7, doubled to 1.4, is under
        // the summed heights 1 + 0.5 = 1.5.
        GameObject.Find("/Player").transform.position = new Vector3(0f, 5.3f, 0f);
        Run(0.02f);
        Assert.Null(GameObject.Find("/Player"));
        Run(0.1f);
        // Script exceptions go to standard error, so an empty stream shows that no script fails
        // once the ship is gone.
        Assert.Empty(errors.ToString());
    }

    [Fact]
    public void TurretInRangeAimsFiresFlashesAndExplodes()
    {
        TurretScript turret = All<TurretScript>()[0];
        BombScript fired = null;
        // Waits up to 36 × 0.1 = 3.6 s for the first bomb that is not the player's.
        for (int i = 0; i < 36 && fired == null; i++)
        {
            Run(0.1f);
            fired = All<BombScript>().FirstOrDefault(b => !b.playerBomb);
        }
        Assert.Equal("turret bomb", fired.bombSprite.GetComponent<SpriteRenderer>().sprite.name);
        Vector3 toShip = Position("/Player") - turret.turretPipeGameObject.transform.position, pipe = turret.turretPipeGameObject.transform.up;
        // The pipe's up vector must point within 20 degrees of the line from the pipe to the ship.
        Assert.InRange((Mathf.Atan2(pipe.y, pipe.x) - Mathf.Atan2(toShip.y, toShip.x)) * Mathf.Rad2Deg, -20f, 20f);
        // Two hits of 50 destroy the turret with a force 20 explosion; the first only turns it
        // red, white again 0.3 s later.
        turret.TakeDamage(50f);
        Run(0.02f);
        Assert.Equal(Color.red, turret.turretSpriteGameObject.GetComponent<SpriteRenderer>().color);
        Run(0.3f);
        Assert.Equal(Color.white, turret.turretSpriteGameObject.GetComponent<SpriteRenderer>().color);
        turret.TakeDamage(50f);
        Run(0.02f);
        Assert.DoesNotContain(turret, All<TurretScript>());
        Assert.Contains(All<ExplosionScript>(), e => e.force == 20f);
    }

    [Fact]
    public void TurretOutOfRangeNeitherTurnsNorFires()
    {
        // With the ship at x -40, 4 s must pass with no bomb fired, and every pipe keeps the
        // identity rotation it was built with.
        GameObject.Find("/Player").transform.position = new Vector3(-40f, 0f, 0f);
        Run(4f);
        Assert.Empty(All<BombScript>());
        Assert.All(All<TurretScript>(), t => Assert.Equal(Quaternion.identity, t.turretPipeGameObject.transform.rotation));
    }

    [Fact]
    public void ExplosionSoundsEmitsShakesTheCameraAndGoes()
    {
        StringWriter output = CaptureOutput();
        var explosion = Spawn<ExplosionScript>("Prefabs/Explosion", new Vector3());
        explosion.force = 30f;
        Run(0.06f);
        // A force of 30 must give an emission rate of 300 and play one of the three explosion
        // clips.
        Assert.Equal(300f, explosion.GetComponent<ParticleSystem>().emissionRate);
        Assert.Contains(explosion.GetComponent<AudioSource>().clip, explosion.audioClipsExplosion);
        Assert.Contains("sound: Explosion plays explosion", output.ToString());
        // The shake moves the camera's y off 0 and must end within 0.26 s. The scroll goes on
        // meanwhile, so x is 1.4 × 0.26 = 0.364.
        Assert.NotEqual(0f, Position("/Main Camera").y);
        Run(0.2f);
        Assert.Equal(0f, Position("/Main Camera").y);
        Assert.Equal(1.4f * 0.26f, Position("/Main Camera").x, 3);
        // After 20 s the explosion must have removed itself.
        Run(20f);
        Assert.DoesNotContain(explosion, All<ExplosionScript>());
    }

    [Fact]
    public void BossEngineAnimatesAndTheCameraStopsShortOfTheBoss()
    {
        var engine = GameObject.Find("/Boss/Engine").GetComponent<SpriteRenderer>();
        var seen = new System.Collections.Generic.HashSet<string>();
        // 50 single steps must show more than one engine frame.
        for (int i = 0; i < 50; i++)
        {
            Run(0.02f);
            seen.Add(engine.sprite.name);
        }
        Assert.True(seen.Count > 1);
        // Left alone, the camera would scroll from 39.9 by 1.4 × 0.2 = 0.28 in each 0.2 s. It must
        // instead settle between 40 and 40.1 and stay there.
        GameObject.Find("/Main Camera").transform.position = new Vector3(39.9f, 0f, -10f);
        Run(0.2f);
        float x = Position("/Main Camera").x;
        Run(0.2f);
        Assert.Equal(x, Position("/Main Camera").x);
        Assert.InRange(x, 40f, 40.1f);
    }

    [Theory]
    [InlineData(15f, 1f)]
    [InlineData(25f, 0.5f)]
    [InlineData(35f, 0f)]
    public void BossVolumeFallsFrom20To30Units(float distance, float volume)
    {
        // 0.06 is one step at the ship's lowest speed, 3 × 0.02. The volume is 1 up to 20 units
        // from the boss and 0 from 30, so 25 gives 0.5.
        GameObject.Find("/Player").transform.position = new Vector3(45f - distance - 0.06f, 0f, 0f);
        Run(0.02f);
        Assert.Equal(volume, GameObject.Find("/Boss").GetComponent<AudioSource>().volume, 2);
    }

    [Fact]
    public void RammingTheBossEngineWins()
    {
        StringWriter output = CaptureOutput();
        // At x 40.2 the ship's box reaches the engine's: the gap of 0.8, doubled to 1.6, is under
        // the summed widths 1 + 1 = 2.
        GameObject.Find("/Player").transform.position = new Vector3(40.2f, 0f, 0f);
        Run(0.02f);
        Assert.Contains("win!", output.ToString());
        var camera = GameObject.Find("/Main Camera").GetComponent<CameraScript>();
        Assert.True(camera.creditsObject.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(camera.celebrationSound, camera.GetComponent<AudioSource>().clip);
        Assert.Contains("sound: Main Camera plays celebration", output.ToString());
        // The win must set off 50 explosions of force 200 and remove both the boss and the ship.
        Assert.Equal(50, All<ExplosionScript>().Count(e => e.force == 200f));
        Assert.Null(GameObject.Find("/Boss"));
        Assert.Null(GameObject.Find("/Player"));
    }

    [Fact]
    public void StarFieldScatters400ElementsAroundItself()
    {
        // One step runs the star field's Start. Its 400 children must all carry star art and lie
        // within 20 units in x and 10 in y of it.
        Run(0.02f);
        Transform starField = GameObject.Find("/StarField").transform;
        var stars = All<SpriteRenderer>().Where(s => s.transform.parent == starField).ToArray();
        Assert.Equal(400, stars.Length);
        Assert.All(stars, s => Assert.StartsWith("star", s.sprite.name));
        Assert.All(stars, s => Assert.InRange(s.transform.position.x - starField.position.x, -20f, 20f));
        Assert.All(stars, s => Assert.InRange(s.transform.position.y - starField.position.y, -10f, 10f));
    }
}
