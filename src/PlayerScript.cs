/*
 * Flies the player ship. Each physics step updates the damage tint, spawns any queued bomb, clamps
 * speed and rotation, moves the ship along its facing, and then reads keyboard or tilt input.
 * Input only changes speed, rotation and a bomb flag, so its effect shows one step later. Health
 * falls through TakeDamage from enemy bombs and collisions. At zero the ship explodes, stops the
 * camera scroll and is destroyed.
 */
using UnityEngine;

public class PlayerScript : MonoBehaviour
{

    private Transform theTransform;

    private float acceleration = 10f;
    private float speed = 3f;
    private float minspeed = 3f;
    private float maxspeed = 10f;

    /// <summary>
    /// With 150 health, three enemy bomb hits of 50 destroy the ship, while a 500-point collision
    /// does so at once.
    /// </summary>
    private float health = 150f;

    private float bombInterval = 0.2f;
    private bool dropbomb;
    private float timeSinceLastBomb;
    private float rotateSpeed = 200f;
    private float rotation = 0f;

    private bool showDamageState = false;
    private float showDamageTimer;

    // Use this for initialization
    void Start()
    {
        theTransform = GetComponent<Transform>();
    }

    private void AccelerateShip(float amount)
    {
        // Speed changes by the rate times the step time; the result is only clamped to the 3 to 10
        // range at the start of the next FixedUpdate.
        this.speed = this.speed + (amount * Time.deltaTime);
    }

    private void RotateShip(float amount)
    {
        this.rotation = this.rotation + (amount * Time.deltaTime);
    }

    public void TakeDamage(float damage)
    {
        // Destroy waits for the end of the frame, so a later hit in the same frame is ignored.
        if (this.health <= 0f)
        {
            return;
        }

        this.health -= damage;

        // Starts a 0.3 second red tint that FixedUpdate counts down.
        this.showDamageTimer = 0.3f;
        this.showDamageState = true;

        if (this.health <= 0f)
        {
            //explode and remove
            GameObject explosion = Instantiate(Resources.Load<GameObject>("Prefabs/Explosion"));
            ExplosionScript explosionScript = explosion.GetComponent<ExplosionScript>();
            explosionScript.force = 30f;
            explosion.transform.position = transform.position;
            explosion.transform.rotation = transform.rotation;

            GameObject cameraGameObject = GameObject.Find(name: "/Main Camera");

            CameraScript cameraScript = cameraGameObject.GetComponent<CameraScript>();
            cameraScript.MoveCamera(status: false);

            Destroy(gameObject: this.gameObject, t: 0f);
        }
    }

    private void ShowDamage(bool showDamageState)
    {
        if (showDamageState == true)
        {
            // The tint goes on the ShipSprite child found by its scene path, not on this object's
            // own renderer.
            GameObject.Find("/Player/ShipSprite").GetComponent<SpriteRenderer>().color = Color.red;
        }
        else
        {
            GameObject.Find("/Player/ShipSprite").GetComponent<SpriteRenderer>().color = Color.white;
        }        
    }

    private void DropBomb()
    {
        this.dropbomb = true;
    }

    private void CreateBomb()
    {
        GameObject bomb = Instantiate(Resources.Load<GameObject>("Prefabs/Bomb"));
        Rigidbody2D rigidBody2D = bomb.GetComponent<Rigidbody2D>();
        BombScript bombScript = bomb.GetComponent<BombScript>();

        bombScript.timeToLive = 4f;
        bomb.transform.position = GameObject.Find("/Player/ShipSprite/BombHatch").transform.position;
        bomb.transform.rotation = GameObject.Find("/Player/ShipSprite/BombHatch").transform.rotation;

        // The push grows with current speed: at speed 3 the force is the ship's right vector times
        // the step time times 6000.
        rigidBody2D.AddForce(transform.right * Time.deltaTime * this.speed * 2000f);

        this.dropbomb = false;
        this.timeSinceLastBomb = 0;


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

        this.timeSinceLastBomb = this.timeSinceLastBomb + Time.deltaTime;

        if (this.dropbomb == true)
        {
            CreateBomb();
        }

        if (this.speed > this.maxspeed)
        {
            this.speed = this.maxspeed;
        }

        if (this.speed < this.minspeed)
        {
            this.speed = this.minspeed;
        }

        // Wrapping by 360 keeps the angle within about one turn either way, so 361 becomes 1 and
        // gives the same rotation.
        if(this.rotation > 360f)
        {
            this.rotation = this.rotation - 360f;
        }

        if (this.rotation < -360f)
        {
            this.rotation = this.rotation + 360f;
        }

        theTransform.rotation = Quaternion.Euler(x: 0f,y: 0f,z: this.rotation);
        theTransform.position = theTransform.position + transform.right * Time.deltaTime * this.speed;

        //Controls
        float ay; float ax;

        ay = Input.acceleration.y;
        ax = Input.acceleration.x;


        // Tilt counts once past 0.1 in either direction; up wins over down and right over left
        // when both are active.
        if (Input.GetKey("up") || ay > 0.1f)
        {
            AccelerateShip(acceleration);
        }
        else
        if (Input.GetKey("down") || ay < -0.1f)
        {
            // Braking is three times stronger than accelerating, at 30 per second, so slowing from
            // 10 to 3 takes about 0.23 seconds.
            AccelerateShip(-acceleration * 3f);
        }

        if (Input.GetKey("right") || ax > 0.1f)
        {
            RotateShip(-this.rotateSpeed);
        }
        else
        if (Input.GetKey("left") || ax < -0.1f)
        {
            RotateShip(this.rotateSpeed);
        }

        // A bomb is queued only when more than 0.2 seconds have passed since the last one;
        // CreateBomb resets that timer.
        if (Input.GetKey("space") && this.timeSinceLastBomb > this.bombInterval)
        {
            DropBomb();
        }
    }

    void Update()
    {
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Wall")
        {
            TakeDamage(500);
        }
        else
        if (collision.gameObject.tag == "BossEngine")
        {
            Debug.Log(message: "win!");
            // Hitting the boss engine deals heavy damage to the boss and then destroys the ship
            // with 500 damage.
            GameObject.Find("/Boss").GetComponent<BossScript>().TakeDamage(50000);
            TakeDamage(500);
        }
    }
}
