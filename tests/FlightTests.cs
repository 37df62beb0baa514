/*
 * Drives the flight scripts through FlightScene and checks positions, rolls, flame sizes, health
 * and projectile counts after each played line. Each step's count is frames of 0.02 s, so "50" is
 * one second. xUnit makes a new instance of this class per test, so every test starts from a
 * freshly loaded scene. Parallel runs are switched off because the scene lives in static state:
 * Host, Input and the singletons. Because of the one-frame input lag, many tests play two frames,
 * or an extra "1", before asserting.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test loads the example's scene and plays steps of 0.02 s frames; the first frame starts the scripts and
// creates InputManager, and from then on the ship reads the input that InputManager took in the frame before.
public class FlightTests
{
    readonly FlightScene _scene = FlightScene.Load();

    public FlightTests()
    {
        // This single frame starts the scripts and creates InputManager before any test reads it.
        _scene.Play("1");
    }

    /// <summary>
    /// Inside this class, Input means InputManager.Instance and hides UnityEngine.Input.
    /// </summary>
    static InputManager Input { get { return InputManager.Instance; } }

    static int Projectiles { get { return FlightScene.LiveProjectiles; } }

    // The ship's roll about z, in -180..180
    float Roll
    {
        get
        {
            float z = _scene.Ship.transform.localRotation.eulerAngles.z;
            // eulerAngles.z runs from 0 to 360. For example, 350 becomes -10.
            return z > 180f ? z - 360f : z;
        }
    }

    // The ship's heading about y
    float Yaw { get { return _scene.Ship.transform.localRotation.eulerAngles.y; } }

    /*------------------------------------------*/
    /* --------------- ONE TEST A JOB -----------*/
    /*------------------------------------------*/

    [Fact]
    public void GamepadInputGivesAxesAndHeldButtons()
    {
        _scene.Play("Horizontal=0.5 Vertical=-0.25 Break=0.5 Accel=-0.5 b0 b1 b2 b3 b4 b5");
        // Break reads 0.5 as 0 and Accel reads -0.5 as 0, while the second step below passes -0.5
        // and 0.75 through. So Break keeps only negative values and Accel only positive ones.
        Assert.Equal((0.5f, -0.25f, 0f, 0f), (Input.MoveHorizontal, Input.MoveVertical, Input.Break, Input.Accel));
        Assert.True(Input.Shoot && Input.Bomb && Input.Special && Input.Accept && Input.BankLeft && Input.BankRight);

        // Holding b2 alone raises only Shoot; the other flags drop because their buttons were
        // released.
        _scene.Play("Break=-0.5 Accel=0.75 b2");
        Assert.Equal((-0.5f, 0.75f), (Input.Break, Input.Accel));
        Assert.True(Input.Shoot);
        Assert.False(Input.Bomb || Input.Special || Input.Accept || Input.BankLeft || Input.BankRight);
    }

    [Fact]
    public void MenuStepsComeOncePerDpadPressAndStickTilt()
    {
        // Holding the D-pad gives one menu step per press, so the repeated same value yields
        // nothing.
        _scene.Play("DPadX=-1");
        Assert.True(Input.MenuLeft);
        _scene.Play("DPadX=-1");
        Assert.False(Input.MenuLeft);
        _scene.Play("DPadY=1");
        Assert.True(Input.MenuUp);
        _scene.Play("DPadY=1");
        Assert.False(Input.MenuUp);

        // The neutral frame lets the stick start a new tilt.
        _scene.Play("1");
        _scene.Play("Horizontal=1");
        Assert.True(Input.MenuRight);
        // 0.05 is not enough to count as returning to neutral, so the next full tilt gives no
        // step. The neutral "1" afterwards does reset it.
        _scene.Play("Horizontal=0.05");
        _scene.Play("Horizontal=1");
        Assert.False(Input.MenuRight);
        _scene.Play("1");
        _scene.Play("Horizontal=1");
        Assert.True(Input.MenuRight);
    }

    [Fact]
    public void StickMovesShipAndReticleInsideTheGuide()
    {
        _scene.Play("10 Horizontal=1 Vertical=-1");
        Vector3 ship = _scene.Ship.transform.localPosition;
        Vector3 reticle = _scene.Reticle.transform.position;
        Assert.True(ship.x > 0.1f && ship.y < -0.1f && reticle.x > 0.1f && reticle.y < -0.1f);

        // After 300 more frames the ship is held at the guide limits set in Load: x 3 and y -2.
        _scene.Play("300 Horizontal=1 Vertical=-1");
        ship = _scene.Ship.transform.localPosition;
        Assert.Equal(3f, ship.x, 3);
        Assert.Equal(-2f, ship.y, 3);
        Assert.True(_scene.Reticle.transform.position.x > 5f);
    }

    [Fact]
    public void HoldingBankRollsToNinetyAndLettingGoRollsBack()
    {
        _scene.Play("30");
        // 26 frames, about 0.5 s, of holding b4 put the roll partway, between 20 and 70 degrees.
        _scene.Play("26 b4");
        Assert.InRange(Roll, 20f, 70f);
        _scene.Play("30 b4");
        Assert.Equal(90f, Roll, 1);
        _scene.Play("60");
        Assert.InRange(Roll, -1f, 1f);

        // Letting go keeps the heading the stick gave
        _scene.Play("150 Horizontal=1");
        _scene.Play("60 b4 Horizontal=1");
        _scene.Play("52 Horizontal=1");
        Assert.InRange(Roll, -1f, 1f);
        Assert.True(Yaw > 15f);
    }

    [Fact]
    public void TwoQuickBankPressesBarrelRollForItsDuration()
    {
        _scene.Play("30");
        // The two presses are only one released frame apart.
        _scene.Play("b4");
        _scene.Play("1");
        _scene.Play("b4");
        // 4 full turns a second
        for (int frame = 0; frame < 70; frame++)
        {
            float before = Roll;
            _scene.Play("1");
            // 4 turns a second at 0.02 s a frame is 360 × 4 × 0.02 = 28.8 degrees per frame. The
            // expression wraps the change into -180..180: from 350 to 18.8, (18.8 - 350 + 540) %
            // 360 - 180 = 28.8.
            Assert.Equal(28.8f, (Roll - before + 540f) % 360f - 180f, 1);
        }
        _scene.Play("100");
        Assert.InRange(Roll, -1f, 1f);

        // The roll ends on the heading the stick gave
        _scene.Play("150 Horizontal=1");
        _scene.Play("b4 Horizontal=1");
        _scene.Play("1 Horizontal=1");
        _scene.Play("b4 Horizontal=1");
        _scene.Play("130 Horizontal=1");
        Assert.InRange(Roll, -1f, 1f);
        Assert.True(Yaw > 15f);
    }

    [Fact]
    public void AccelGrowsAndBreakShrinksTheRocketFlames()
    {
        // Two frames are needed because the ship reads the input InputManager took one frame
        // earlier.
        _scene.Play("2 Accel=1");
        Assert.Equal(3f, _scene.Flame.startSize, 4);
        _scene.Play("2 Break=-1");
        Assert.Equal(0.75f, _scene.Flame.startSize, 4);
        _scene.Play("2");
        Assert.Equal(1f, _scene.Flame.startSize, 4);
    }

    [Fact]
    public void EachBlasterShootsEveryTimeBetweenShots()
    {
        // The first b2 frame fires nothing; the second fires one shot from each of the two
        // blasters.
        _scene.Play("b2");
        Assert.Equal(0, Projectiles);
        _scene.Play("b2");
        Assert.Equal(2, Projectiles);
        _scene.Play("2 b2");
        Assert.Equal(2, Projectiles);
        _scene.Play("2 b2");
        Assert.Equal(4, Projectiles);
        _scene.Play("10");
        // Ten idle frames add no shots, and the four shots are still alive.
        Assert.Equal(4, Projectiles);
    }

    [Fact]
    public void ProjectileFliesTowardTheReticleUntilItsDuration()
    {
        _scene.Play("50 Horizontal=1 Vertical=1");
        _scene.Play("b2");
        _scene.Play("1");
        GameObject projectile = Host.Find("Projectile(Clone)");
        Vector3 start = projectile.transform.position;
        _scene.Play("10");
        Vector3 flown = projectile.transform.position - start;
        Vector3 aim = (_scene.Reticle.transform.position - _scene.Camera.transform.position).normalized;
        // The shot covers 80 × 0.2 = 16 units in 10 frames, along the camera-to-reticle direction.
        Assert.Equal(80f * 0.2f, Vector3.Distance(flown, Vector3.zero), 2);
        Assert.Equal(0f, Vector3.Distance(flown.normalized, aim), 3);

        // After 45 more frames the shot has expired.
        _scene.Play("45");
        Assert.Equal(0, Projectiles);
    }

    [Fact]
    public void ContactsDealCollisionDamageUntilDestroyed()
    {
        // The collider is on the child "Hull", so the contact names Hull while the rock's script
        // takes the damage.
        GameObject rock = FlightScene.Make("Rock", null, new Vector3(0f, 0f, 20f));
        FlightScene.Make("Hull", rock, Vector3.zero).AddComponent<Collider>();
        BasicCombatInteractionController unit = rock.AddComponent<BasicCombatInteractionController>();
        rock.SetActive(true);

        _scene.Play("hit:Hull:Enemy");
        // One contact costs each side 15 health: 100 becomes 85 for both.
        Assert.Equal((85, 85), (unit.health, _scene.EnemyCombat.health));
        _scene.EnemyCombat.collisionDamage = 85;
        _scene.Play("hit:Hull:Enemy");
        // With the enemy dealing 85, the rock's 85 health drops to 0 and the rock is removed.
        Assert.Equal(0, unit.health);
        Assert.DoesNotContain(rock, Host.Objects);

        // A collider set on the unit's own object reports each contact once
        GameObject crate = FlightScene.Make("Crate", null, new Vector3(0f, 0f, 20f));
        unit = crate.AddComponent<BasicCombatInteractionController>();
        Host.SetField(unit, "_associatedCollider", crate.AddComponent<Collider>());
        crate.SetActive(true);
        _scene.Play("hit:Crate:Enemy");
        // 100 - 85 leaves 15, so the contact was counted once, not twice.
        Assert.Equal(15, unit.health);
    }

    [Fact]
    public void PlayerTakesNoDamageWithinItsInvulnerabilityWindow()
    {
        _scene.Play("hit:Ship:Enemy");
        Assert.Equal(85, _scene.Player.health);
        // A contact 25 frames (0.5 s) after the first does no damage; one 55 frames later takes
        // another 15.
        _scene.Play("25 hit:Ship:Enemy");
        Assert.Equal(85, _scene.Player.health);
        _scene.Play("30");
        _scene.Play("hit:Ship:Enemy");
        Assert.Equal(70, _scene.Player.health);
    }

    [Fact]
    public void PlayerInTheZoneWakesTheEnemyForSevenSeconds()
    {
        _scene.Play("hit:Zone:Ship");
        Assert.True(Projectiles > 0 && _scene.Enemy.transform.position.z < 35f);
        // At 6.8 s the enemy still moves. By about 7.2 s it has stopped and its shots are gone.
        _scene.Play("340");
        Vector3 before = _scene.Enemy.transform.position;
        _scene.Play("2");
        Assert.NotEqual(before, _scene.Enemy.transform.position);
        _scene.Play("20");
        before = _scene.Enemy.transform.position;
        _scene.Play("100");
        Assert.Equal(before, _scene.Enemy.transform.position);
        Assert.Equal(0, Projectiles);
    }

    [Fact]
    public void AwakeEnemyShootsInBurstsAndChasesWhileFarAway()
    {
        // A 10 s shot duration keeps every enemy shot alive while they are counted.
        _scene.Prefab.GetComponent<SimpleProjectileCombatInteractionController>().duration = 10f;
        // 12 frames after waking, the enemy's single blaster has fired 3 shots.
        _scene.Play("12 hit:Zone:Ship");
        Assert.Equal(3, Projectiles);
        _scene.Play("60 Horizontal=1");
        Assert.Equal(3, Projectiles);
        Vector3 toPlayer = (PlayerPositionReporter.playerPosition - _scene.Enemy.transform.position).normalized;
        Assert.Equal(0f, Vector3.Distance(_scene.Enemy.transform.forward, toPlayer), 3);
        _scene.Play("20");
        Assert.True(Projectiles > 3);

        // Once within 25 units it flies straight on, past the player and away
        _scene.EnemyCombat.enemyShipSpeed = 20f;
        _scene.Play("25");
        Vector3 heading = _scene.Enemy.transform.forward;
        Vector3 before = _scene.Enemy.transform.position;
        _scene.Play("150");
        Assert.True(Vector3.Distance(_scene.Enemy.transform.position, PlayerPositionReporter.playerPosition) > 25f);
        Assert.Equal(0f, Vector3.Distance(_scene.Enemy.transform.forward, heading), 4);
        Assert.Equal(0f, Vector3.Distance((_scene.Enemy.transform.position - before).normalized, heading), 3);
    }

    /*------------------------------------------*/
    /* --------------- THE RULES ----------------*/
    /*------------------------------------------*/

    [Fact]
    public void MenuIgnoresDpadWithStickAndRejectsDiagonals()
    {
        // Any stick tilt suppresses D-pad menu steps.
        _scene.Play("DPadX=-1 Horizontal=0.5");
        Assert.False(Input.MenuLeft || Input.MenuRight || Input.MenuUp || Input.MenuDown);
        _scene.Play("1");
        // On a diagonal only the larger axis counts: 0.9 right beats 0.5 up.
        _scene.Play("Horizontal=0.9 Vertical=0.5");
        Assert.True(Input.MenuRight);
        Assert.False(Input.MenuUp);
    }

    [Fact]
    public void BankingBoostsSidewaysSpeedTowardTheBankAndLagsAgainstIt()
    {
        _scene.Play("30");
        _scene.Play("2 b4 Horizontal=-1");
        float x = _scene.Ship.transform.localPosition.x;
        _scene.Play("10 b4 Horizontal=-1");
        // Banking with b4, moving -x covers 0.4 units in 0.2 s (2 per second). Moving +x below
        // covers only 0.1 (0.5 per second), so the b4 bank favors -x.
        Assert.Equal(-0.4f, _scene.Ship.transform.localPosition.x - x, 3);
        _scene.Play("b4 Horizontal=1");
        x = _scene.Ship.transform.localPosition.x;
        _scene.Play("10 b4 Horizontal=1");
        Assert.Equal(0.1f, _scene.Ship.transform.localPosition.x - x, 3);
    }

    [Fact]
    public void BankPressesFurtherApartThanTheWindowStartNoRoll()
    {
        _scene.Play("30");
        // The presses are 31 frames apart, too far apart to start a barrel roll.
        _scene.Play("b4");
        _scene.Play("30");
        _scene.Play("b4");
        _scene.Play("40");
        Assert.InRange(Roll, -5f, 5f);
    }

    [Fact]
    public void ZoneWakesOnlyThePlayerLayerAndDealsNoDamage()
    {
        // The zone ignores the enemy's own collider: the enemy stays at z 35, and neither side
        // loses health.
        _scene.Play("hit:Zone:Enemy");
        _scene.Play("10");
        Assert.Equal(35f, _scene.Enemy.transform.position.z);
        Assert.Equal(100, _scene.EnemyCombat.health);
        _scene.Play("hit:Zone:Ship");
        Assert.Equal(100, _scene.Player.health);
    }
}
