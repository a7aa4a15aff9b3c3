/*
 * Runs an enemy turret that is active only while the player is within 20 units. When active, it
 * turns its pipe toward the player and fires an enemy bomb from the pipe end each time its timer
 * passes a randomized interval. TakeDamage flashes the sprite red for 0.3 seconds. Once health
 * reaches zero, it spawns an explosion and destroys the turret.
 */
using UnityEngine;

public class TurretScript : MonoBehaviour
{
    public GameObject turretSpriteGameObject;
    public GameObject turretPipeGameObject;
    public GameObject turretPipeEndPointGameObject;

    private float fireTimer;
    private float rotationSpeed = 1f;
    private float fireInterval = 3.0f;
    private float health = 100f;
    private float rangeLimit = 20f;
    private bool turretActive = true;

    // Use this for initialization
    void Start()
    {
        // Each turret draws its own interval between 2.5 and 3.5 seconds, so several turrets do
        // not fire in step.
        this.fireInterval = Random.Range(minValue: 2.5f, maxValue: 3.5f);
    }

    public void TakeDamage(float damage)
    {
        // Destroy waits for the end of the frame, so a later hit in the same frame is ignored.
        if (this.health <= 0f)
        {
            return;
        }

        // A player bomb deals 100, equal to the starting health, so one hit destroys the turret.
        this.health -= damage;

        this.showDamageTimer = 0.3f;
        this.showDamageState = true;

        if (this.health <= 0f)
        {
            //explode and remove
            GameObject explosion = Instantiate(Resources.Load<GameObject>("Prefabs/Explosion"));
            ExplosionScript explosionScript = explosion.GetComponent<ExplosionScript>();
            explosionScript.force = 20f;
            explosion.transform.position = transform.position;
            explosion.transform.rotation = transform.rotation;

            Destroy(gameObject: this.gameObject, t: 0f);
        }
    }

    private void PointTurretAtPlayer()
    {
        //Find the vector and point turret to it
        var dir = GameObject.Find("/Player").transform.position - this.turretPipeGameObject.transform.position;

        // Subtracting 90 degrees turns the pipe's up axis, not its right axis, toward the player.
        // For example, with the player straight to the right, Atan2 gives 0 and the target angle
        // is -90.
        var angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;

        var q = Quaternion.AngleAxis(angle, Vector3.forward);
        // Slerp by step time times rotationSpeed covers only part of the gap each step, so the
        // pipe eases toward the target and lags a moving player.
        this.turretPipeGameObject.transform.rotation = Quaternion.Slerp(this.turretPipeGameObject.transform.rotation, q, Time.deltaTime * this.rotationSpeed);
    }

    private void Fire()
    {
        GameObject prefab = Resources.Load<GameObject>("Prefabs/Bomb");

        GameObject bomb = Instantiate(original: prefab);
        Rigidbody2D rigidBody2D = bomb.GetComponent<Rigidbody2D>();
        BombScript bombScript = bomb.GetComponent<BombScript>();

        bombScript.playerBomb = false;

        bomb.transform.position = this.turretPipeEndPointGameObject.transform.position;
        bomb.transform.rotation = this.turretPipeEndPointGameObject.transform.rotation;
        bomb.transform.Rotate(xAngle: 0, yAngle: 0, zAngle: 90);
        // The extra 90 degree turn only changes the bomb's facing; the push follows the pipe end's
        // up axis, the axis aimed at the player.
        rigidBody2D.AddForce(force: this.turretPipeEndPointGameObject.transform.up * Time.deltaTime * 20000f);
    }

    private bool showDamageState = false;
    private float showDamageTimer;

    private void ShowDamage(bool showDamageState)
    {
        if (showDamageState == true)
        {
            this.turretSpriteGameObject.GetComponent<SpriteRenderer>().color = Color.red;
        }
        else
        {
            this.turretSpriteGameObject.GetComponent<SpriteRenderer>().color = Color.white;
        }
    }

    void FixedUpdate()
    {
        if (this.showDamageState == true)
        {
            ShowDamage(true);
            this.showDamageTimer = this.showDamageTimer - Time.deltaTime;

            if (this.showDamageTimer <= 0f)
            {
                this.showDamageState = false;
                ShowDamage(this.showDamageState);
            }
        }

        this.turretActive = true;

        //Turret is only valid when close to the player's field of influence
        GameObject player = GameObject.Find("/Player");
        // A missing player, as after its destruction, also deactivates the turret, so the null
        // Find result is never used.
        if (player == null || Vector3.Distance(a: player.transform.position, b: transform.position) > this.rangeLimit)
        {
            this.turretActive = false;
        }

        if (this.turretActive == true)
        {
            PointTurretAtPlayer();

            // The fire timer only advances while active, so a turret that leaves range keeps its
            // partial count.
            this.fireTimer += Time.deltaTime;

            if (this.fireTimer > this.fireInterval)
            {
                Fire();

                this.fireTimer = 0f;
            }
        }
    }

    void Update()
    {
    }
}
