/*
 * Runs a bomb from spawn to explosion. Start picks the sprite by owner. The bomb detonates when
 * its timer passes timeToLive, or when it hits a target on the other side. Detonating spawns an
 * explosion at the bomb's pose and then removes the bomb.
 */
using UnityEngine;

public class BombScript : MonoBehaviour
{
    private float timer;
    private bool detonated;

    public GameObject bombSprite;

    /// <summary>
    /// Index 0 is used for player bombs and index 1 for enemy bombs, so the array needs at least
    /// two entries.
    /// </summary>
    public Sprite[] sprites;

    public float timeToLive = 1f;

    /// <summary>
    /// Turrets set this to false right after Instantiate, before Start runs, so both the sprite and
    /// the tag the bomb can damage follow it.
    /// </summary>
    public bool playerBomb = true;

    // Use this for initialization
    void Start()
    {
        if (playerBomb)
        {
            bombSprite.GetComponent<SpriteRenderer>().sprite = sprites[0];
        }
        else
        {
            bombSprite.GetComponent<SpriteRenderer>().sprite = sprites[1];
        }
    }

    void Detonate()
    {
        // Destroy waits for the end of the frame, so the bomb explodes only once.
        if (this.detonated)
        {
            return;
        }
        this.detonated = true;

        GameObject explosion = Instantiate(Resources.Load<GameObject>("Prefabs/Explosion"));
        ExplosionScript explosionScript = explosion.GetComponent<ExplosionScript>();
        explosionScript.force = 10f;
        explosion.transform.position = transform.position;
        explosion.transform.rotation = transform.rotation;

        Destroy(gameObject: this.gameObject, t: 0f);
    }

    void FixedUpdate()
    {
        this.timer = this.timer + Time.deltaTime;

        if (timer > this.timeToLive)
        {
            Detonate();
        }
    }

    void Update()
    {
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Enemy" && this.playerBomb == true)
        {
            // Detonate runs first, but the bomb is only destroyed at frame end, so the damage call
            // on the hit object still happens.
            Detonate();
            collision.gameObject.GetComponent<TurretScript>().TakeDamage(100);
        }
        else if (collision.gameObject.tag == "Player" && this.playerBomb == false)
        {
            Detonate();
            collision.gameObject.GetComponent<PlayerScript>().TakeDamage(50);
        }
    }
}
