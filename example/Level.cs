/*
 * Builds the level's scene and its prefabs in code, then plays it as a command-line loop. Each
 * input line gives a span of seconds and the keys or tilt held for it; the engine is stepped that
 * many times and one line is printed describing the camera, ship, bombs, explosions, turrets, boss
 * and credits. Start registers Build as the scene builder, so a reload asked for during play
 * rebuilds the same objects through Build. Prefabs are built first and handed to Resources, which
 * takes them out of the scene, so only their copies run. Play ends when the game quits or the
 * input runs out.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Does the engine's part: builds the scene "Level" and the prefabs in code, with blank placeholder
/// art and sounds that carry a name, and runs the steps on keys read from standard input.
/// </summary>
public static class Level
{
    public static void Main()
    {
        // The invariant culture makes float.Parse read "0.5" and "-0.5,0" with a dot as the
        // decimal mark, and makes the printed numbers use a dot too.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        Start();
        // steps counts every step since the start, across all lines, so the time printed is the
        // total played so far.
        int steps = 0;
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Blank lines are skipped; otherwise the first word is the number of seconds and the
            // rest are held keys or one tilt:x,y word.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            // Keys and tilt hold only for this line's span, so a line with only seconds plays on
            // with nothing held and no tilt.
            Input.heldKeys.Clear();
            Input.acceleration = new Vector3();
            foreach (string word in words.Skip(1))
            {
                if (word.StartsWith("tilt:"))
                {
                    // "tilt:-0.5,0" gives acceleration (-0.5, 0, 0); only the first two numbers
                    // are used.
                    float[] tilt = word.Substring(5).Split(',').Select(float.Parse).ToArray();
                    Input.acceleration = new Vector3(tilt[0], tilt[1], 0f);
                }
                else
                {
                    Input.heldKeys.Add(word);
                }
            }
            // The span becomes a whole number of 0.02 s steps: "1 up" gives 1 / 0.02 = 50 steps
            // with up held. The loop also stops as soon as a step asks the game to quit.
            for (int end = steps + (int)Math.Round(float.Parse(words[0]) / Time.deltaTime); steps < end && !Engine.quitRequested; steps++)
            {
                Engine.Step();
            }
            // The time is steps × 0.02, so after a quit it shows how far play got, not the span
            // that was asked for.
            Console.WriteLine(State(steps * Time.deltaTime));
            if (Engine.quitRequested)
            {
                Console.WriteLine("stopped: the game quit");
                return;
            }
        }
        Console.WriteLine("stopped: end of input");
    }

    /// <summary>Registers the builder and loads the level.</summary>
    public static void Start()
    {
        Engine.sceneBuilder = Build;
        Engine.Load("Level");
    }

    /// <summary>
    /// Reads the scene back by paths from the roots. The camera and a live ship's ShipSprite child
    /// must exist, while a missing ship or boss prints as destroyed.
    /// </summary>
    private static string State(float time)
    {
        GameObject camera = GameObject.Find("/Main Camera"), ship = GameObject.Find("/Player"), boss = GameObject.Find("/Boss");
        string shipState = "destroyed";
        if (ship != null)
        {
            Vector3 right = ship.transform.right;
            Color colour = GameObject.Find("/Player/ShipSprite").GetComponent<SpriteRenderer>().color;
            // The heading is the angle of transform.right in degrees, so right = (0, 1) prints 90.
            // The sprite counts as red when its green part is 0, which holds for Color.red and not
            // for white.
            shipState = $"{At(ship)} angle {Mathf.Atan2(right.y, right.x) * Mathf.Rad2Deg:F0} {(colour.g == 0f ? "red" : "white")}";
        }
        string bossState = boss == null ? "destroyed" : $"volume {boss.GetComponent<AudioSource>().volume:F2}";
        bool credits = camera.GetComponent<CameraScript>().creditsObject.GetComponent<SpriteRenderer>().enabled;
        return $"t={time:F2} camera {At(camera)} | ship {shipState} | bombs {Count<BombScript>()} explosions {Count<ExplosionScript>()}"
            + $" turrets {Count<TurretScript>()} | boss {bossState} | credits {(credits ? "shown" : "hidden")}";
    }

    /// <summary>
    /// Only objects in the scene are counted, so prefabs held by Resources never add to these
    /// numbers.
    /// </summary>
    private static int Count<T>() => UnityEngine.Object.FindObjectsOfType<T>().Length;

    private static string At(GameObject gameObject) => $"({gameObject.transform.position.x:F2}, {gameObject.transform.position.y:F2})";

    /// <summary>
    /// The parent is set before the position, so x and y are world coordinates that the position
    /// setter turns into a local offset. For example, ShipSprite at (-5, 0) under Player at (-5, 0)
    /// ends at local (0, 0).
    /// </summary>
    private static GameObject Make(string name, float x, float y, GameObject parent = null, string tag = "Untagged")
    {
        var gameObject = new GameObject(name) { tag = tag };
        gameObject.transform.parent = parent?.transform;
        gameObject.transform.position = new Vector3(x, y, 0f);
        return gameObject;
    }

    /// <summary>
    /// The sprite is blank and carries only the art's name, which State and the tests read.
    /// </summary>
    private static SpriteRenderer Show(GameObject gameObject, string art)
    {
        var renderer = gameObject.AddComponent<SpriteRenderer>();
        renderer.sprite = new Sprite { name = art };
        return renderer;
    }

    private static Sprite[] Art(params string[] names) => names.Select(name => new Sprite { name = name }).ToArray();

    /// <summary>
    /// The scene name is not used: the first load and every reload build this same set of objects.
    /// </summary>
    private static void Build(string sceneName)
    {
        GameObject explosion = Make("Explosion", 0f, 0f);
        explosion.AddComponent<ExplosionScript>().audioClipsExplosion = new[] { "explosion1", "explosion2", "explosion3" }
            .Select(name => new AudioClip { name = name }).ToArray();
        explosion.AddComponent<AudioSource>();
        explosion.AddComponent<ParticleSystem>();
        // Resources.Add takes the prefab out of the scene, so it is never stepped; the game runs
        // only copies made by Instantiate.
        Resources.Add("Prefabs/Explosion", explosion);

        GameObject bomb = Make("Bomb", 0f, 0f);
        var bombScript = bomb.AddComponent<BombScript>();
        bombScript.bombSprite = Make("BombSprite", 0f, 0f, bomb);
        bombScript.bombSprite.AddComponent<SpriteRenderer>();
        // The tests expect a player's bomb to show the first name and a turret's bomb the second.
        bombScript.sprites = Art("player bomb", "turret bomb");
        bomb.AddComponent<Rigidbody2D>();
        bomb.AddComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.4f);
        Resources.Add("Prefabs/Bomb", bomb);

        GameObject element = Make("StarFieldElement", 0f, 0f);
        element.AddComponent<SpriteRenderer>();
        Resources.Add("Prefabs/StarFieldElement", element);

        GameObject camera = Make("Main Camera", 0f, 0f);
        var cameraScript = camera.AddComponent<CameraScript>();
        camera.AddComponent<AudioSource>();
        cameraScript.creditsObject = Make("Credits", 0f, 0f, camera);
        Show(cameraScript.creditsObject, "credits").enabled = false;
        cameraScript.celebrationSound = new AudioClip { name = "celebration" };

        GameObject player = Make("Player", -5f, 0f, tag: "Player");
        player.AddComponent<PlayerScript>();
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<BoxCollider2D>().size = new Vector2(1f, 0.5f);
        Show(Make("ShipSprite", -5f, 0f, player), "ship");
        // The hatch is found by path and hangs under ShipSprite, 0.2 below it, so it follows the
        // sprite as the ship turns.
        Make("BombHatch", -5f, -0.2f, GameObject.Find("/Player/ShipSprite"));

        foreach (float y in new[] { -6f, 6f })
        {
            // The two walls are 140 wide and 1 high, centred at x 50 and y ±6, so they span x -20
            // to 120. The ship's 0.5-high box touches one once its centre is more than 5.25 from y
            // 0.
            Make("Wall", 50f, y, tag: "Wall").AddComponent<BoxCollider2D>().size = new Vector2(140f, 1f);
        }

        foreach (float x in new[] { 8f, 18f, 28f })
        {
            GameObject turret = Make("Turret", x, -5f, tag: "Enemy");
            var turretScript = turret.AddComponent<TurretScript>();
            turret.AddComponent<BoxCollider2D>();
            turretScript.turretSpriteGameObject = Make("TurretSprite", x, -5f, turret);
            Show(turretScript.turretSpriteGameObject, "turret");
            turretScript.turretPipeGameObject = Make("Pipe", x, -4.5f, turret);
            Show(turretScript.turretPipeGameObject, "turret pipe");
            // The pipe sits 0.5 above the turret's base and the pipe end 1 above the pipe. The
            // pipe end is a child of the pipe, so it moves when the pipe turns.
            turretScript.turretPipeEndPointGameObject = Make("PipeEnd", x, -3.5f, turretScript.turretPipeGameObject);
        }

        GameObject boss = Make("Boss", 45f, 0f);
        var bossScript = boss.AddComponent<BossScript>();
        var bossSound = boss.AddComponent<AudioSource>();
        bossSound.clip = new AudioClip { name = "boss engine" };
        bossSound.loop = true;
        Show(Make("BossSprite", 45f, 0f, boss), "boss");
        // The engine keeps the default 1 by 1 collider, so it covers x 40.5 to 41.5, 4 units left
        // of the boss's centre.
        bossScript.shipEngine = Make("Engine", 41f, 0f, boss, "BossEngine");
        bossScript.shipEngine.AddComponent<BoxCollider2D>();
        bossScript.engineSprites = Art("engine1", "engine2", "engine3");
        Show(bossScript.shipEngine, "engine1");

        GameObject starField = Make("StarField", 0f, 0f);
        var starFieldScript = starField.AddComponent<StarFieldScript>();
        starFieldScript.sprites = Art("star1", "star2", "star3");
        starFieldScript.planets = Art("planet1", "planet2");
    }
}
