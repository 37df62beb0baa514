/*
 * Builds the flight scene in code and plays one text line of gamepad input against it at a time.
 * Load clears Host and the ShipController singleton, then lays out the scene under two inactive
 * roots: a guide holding the ship, reticle and camera, and an enemy with its blaster and trigger
 * zone. Protected fields are filled through Host.SetField before either root is switched on. Play
 * sets the stub Input from one line, reports the line's collider pairs through Host.Contact, steps
 * Host the given number of frames and returns State's one-line summary.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The scene the scripts expect, built in code as the scene loader would lay it out, and the playing of
/// one step of gamepad input: `[N] [Axis=value ...] [bK ...] [hit:A:B ...]`.
/// </summary>
public class FlightScene
{
    /// <summary>
    /// Seconds per stepped frame, so 50 frames make one second: a line starting "10" plays 0.2 s.
    /// </summary>
    public const float FrameTime = 0.02f;
    /// <summary>
    /// Only these names are accepted in Name=value words; any other name falls through to "not
    /// understood".
    /// </summary>
    static readonly string[] AxisNames = { "Horizontal", "Vertical", "Break", "Accel", "DPadX", "DPadY" };

    public GameObject Ship;
    public GameObject Reticle;
    public GameObject Camera;
    public GameObject Enemy;
    public GameObject Prefab;
    public ShipController Controller;
    public PlayerCombatInteractionController Player;
    public EnemyShipCombatInteractionController EnemyCombat;
    public ParticleSystem Flame;

    public static int LiveProjectiles
    {
        // Counts only objects named "Projectile(Clone)", so the prefab itself, named "Projectile",
        // is never counted.
        get { return Host.Objects.Count(o => o.name == "Projectile(Clone)"); }
    }

    /*------------------------------------------*/
    /* --------------- LOADING -----------------*/
    /*------------------------------------------*/

    public static FlightScene Load()
    {
        // Both resets come first, so no object or registered ship controller from an earlier Load
        // is still around.
        Host.Reset();
        ShipController.Instance = null;
        FlightScene scene = new FlightScene();

        GameObject guide = Make("ShipGuide", null, Vector3.zero);
        ShipGuide shipGuide = guide.AddComponent<ShipGuide>();
        Host.SetField(shipGuide, "_maxXDist", 3f);
        Host.SetField(shipGuide, "_maxYDist", 2f);

        scene.Ship = Make("Ship", guide, Vector3.zero);
        // The layer index comes from TagManager.asset, and is -1 if that file has no "Player"
        // layer.
        scene.Ship.layer = LayerMask.NameToLayer("Player");
        scene.Ship.AddComponent<Collider>();
        scene.Reticle = Make("Reticle", guide, new Vector3(0f, 0f, 10f));
        scene.Camera = Make("Camera", guide, new Vector3(0f, 0f, -5f));

        ParticleSystem[] flames = new ParticleSystem[2];
        for (int i = 0; i < flames.Length; i++)
        {
            // For i = 0 and 1, x is -0.5 and 0.5: one flame on each side, 1 unit behind the ship.
            // A startSize of 1 is the baseline the flame sizes return to.
            flames[i] = Make("RocketFlame", scene.Ship, new Vector3(i - 0.5f, 0f, -1f)).AddComponent<ParticleSystem>();
            flames[i].startSize = 1f;
        }
        // Only the first flame is exposed; State and the tests read its size.
        scene.Flame = flames[0];
        scene.Controller = scene.Ship.AddComponent<ShipController>();
        Host.SetField(scene.Controller, "_reticle", scene.Reticle.transform);
        Host.SetField(scene.Controller, "_camera", scene.Camera.transform);
        Host.SetField(scene.Controller, "_rocketFlames", flames);

        // The prefab is a root and is never activated here, so it stays inactive and serves only
        // as the object both sides fire.
        scene.Prefab = Make("Projectile", null, Vector3.zero);
        scene.Prefab.AddComponent<Collider>();
        scene.Prefab.AddComponent<Rigidbody>();
        scene.Prefab.AddComponent<SimpleProjectileCombatInteractionController>();

        scene.Player = scene.Ship.AddComponent<PlayerCombatInteractionController>();
        // The player and the enemy share this prefab, so LiveProjectiles counts shots from both.
        scene.Player.mainWeaponProjectilePrefab = scene.Prefab;
        // The player has two blasters, one on each side of the ship.
        scene.Player.blasterPositions = new List<Transform>
        {
            Make("Blaster", scene.Ship, new Vector3(-1f, 0f, 0.5f)).transform,
            Make("Blaster", scene.Ship, new Vector3(1f, 0f, 0.5f)).transform
        };
        Host.SetField(scene.Player, "_blasterNoise", scene.Ship.AddComponent<AudioSource>());
        scene.Ship.AddComponent<PlayerPositionReporter>();

        // The enemy starts 35 units ahead of the ship's guide.
        scene.Enemy = Make("Enemy", null, new Vector3(0f, 0f, 35f));
        scene.Enemy.AddComponent<Collider>();
        scene.EnemyCombat = scene.Enemy.AddComponent<EnemyShipCombatInteractionController>();
        scene.EnemyCombat.mainWeaponProjectilePrefab = scene.Prefab;
        scene.EnemyCombat.blasterPositions = new List<Transform> { Make("Blaster", scene.Enemy, new Vector3(0f, 0f, 1f)).transform };
        GameObject zone = Make("Zone", scene.Enemy, Vector3.zero);
        // The trigger zone sits at the enemy's center, as a child of the enemy, so it moves with
        // it.
        zone.AddComponent<Collider>().isTrigger = true;
        zone.AddComponent<ActivateEnemyZone>();

        // Both roots are switched on only after every component and field is in place.
        guide.SetActive(true);
        scene.Enemy.SetActive(true);
        return scene;
    }

    // A root waits inactive until the scene is laid out; a child follows its parent
    public static GameObject Make(string name, GameObject parent, Vector3 localPosition)
    {
        GameObject made = new GameObject(name);
        if (parent == null)
        {
            made.SetActive(false);
        }
        else
        {
            // The parent is set before localPosition, so the position is taken relative to the
            // parent.
            made.transform.parent = parent.transform;
        }
        made.transform.localPosition = localPosition;
        return made;
    }

    /*------------------------------------------*/
    /* --------------- PLAYING -----------------*/
    /*------------------------------------------*/

    public string Play(string line)
    {
        // A line without a leading count plays one frame, so an empty line steps once with no
        // input.
        int frames = 1;
        List<Collider[]> hits = new List<Collider[]>();
        // Input is rebuilt from each line. Any axis or button not named again is released, even if
        // it was held on the line before.
        Input.Axes.Clear();
        Input.Held.Clear();
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < words.Length; i++)
        {
            // Splitting on both separators gives two parts for "Horizontal=0.5" and three for
            // "hit:Zone:Ship".
            string[] parts = words[i].Split('=', ':');
            // Only the first word can be a count, and it must be zero or more. A negative first
            // number, or a number in a later position, is reported as not understood.
            if (i == 0 && int.TryParse(words[i], out int n) && n >= 0)
            {
                frames = n;
            }
            else if (parts.Length == 2 && AxisNames.Contains(parts[0]) && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
            {
                // Parsing uses the invariant culture, so "0.5" is read the same on any machine. A
                // repeated axis keeps its last value.
                Input.Axes[parts[0]] = value;
            }
            else if (words[i].StartsWith("b") && int.TryParse(words[i].Substring(1), out int button))
            {
                // For example, "b4" holds "joystick button 4".
                Input.Held.Add("joystick button " + button);
            }
            else if (parts.Length == 3 && parts[0] == "hit")
            {
                // If no object has that name, or it has no collider, the pair is skipped with a
                // message and the rest of the line still plays.
                Collider a = Host.Find(parts[1])?.GetComponent<Collider>();
                Collider b = Host.Find(parts[2])?.GetComponent<Collider>();
                if (a != null && b != null)
                {
                    hits.Add(new[] { a, b });
                }
                else
                {
                    Console.Error.WriteLine("no live object with a collider: " + words[i]);
                }
            }
            else
            {
                Console.Error.WriteLine("not understood: " + words[i]);
            }
        }

        // Physics reports its contacts before the frame's updates
        foreach (Collider[] hit in hits)
        {
            Host.Contact(hit[0], hit[1]);
        }
        // A count of 0 delivers the contacts without stepping any frame.
        for (int frame = 0; frame < frames; frame++)
        {
            Host.Step(FrameTime);
        }
        return State();
    }

    public string State()
    {
        InputManager input = InputManager.Instance;
        // Once Host no longer lists the enemy, "destroyed" replaces its health and position.
        string enemy = Host.Objects.Contains(Enemy) ? EnemyCombat.health + " at " + Enemy.transform.position : "destroyed";
        // Unset flags become null and are filtered out below, so only true flags appear between
        // the brackets.
        string[] flags =
        {
            input.Shoot ? "Shoot" : null, input.Bomb ? "Bomb" : null, input.Special ? "Special" : null, input.Accept ? "Accept" : null,
            input.BankLeft ? "BankLeft" : null, input.BankRight ? "BankRight" : null,
            input.MenuLeft ? "MenuLeft" : null, input.MenuRight ? "MenuRight" : null, input.MenuUp ? "MenuUp" : null, input.MenuDown ? "MenuDown" : null
        };
        // Both halves are formatted with the invariant culture, so decimals always print with a
        // dot.
        return FormattableString.Invariant(
            $"t={Host.Time:F2} ship={Ship.transform.localPosition} angles={Ship.transform.localRotation.eulerAngles} reticle={Reticle.transform.position} flame={Flame.startSize:F2} ") +
            FormattableString.Invariant(
            $"player={Player.health} enemy={enemy} projectiles={LiveProjectiles} Break={input.Break:F2} Accel={input.Accel:F2} [{string.Join(" ", flags.Where(f => f != null))}]");
    }
}
