/*
 * Drives a boss ship: every 0.1 s it shows a random engine sprite, and each physics step it fades
 * its sound by distance to the Player object and stops the camera once it is near. Any hit ends
 * the game through the camera, then spawns 50 explosions and destroys the boss.
 */
using UnityEngine;

public class BossScript : MonoBehaviour
{
    private AudioSource audioSource;

    public Sprite[] engineSprites;
    public GameObject shipEngine;

    private float animationTimer;
    private float animationInterval = 0.1f;

    // Start is called before the first frame update
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    void Destruct()
    {
        int explosionCount = 50;
        for (int i = 0; i < explosionCount; i++)
        {
            GameObject explosion = Instantiate(Resources.Load<GameObject>("Prefabs/Explosion"));
            ExplosionScript explosionScript = explosion.GetComponent<ExplosionScript>();
            explosionScript.force = 200;
            // Explosions scatter within 8 units left or right and 3 units up or down of the boss
            // centre.
            float x = Random.Range(-8.0f, 8.0f);
            float y = Random.Range(-3.0f, 3.0f);
            float z = 0;
            Vector3 randomPosition = new Vector3(x, y, z);
            explosion.transform.position = transform.position + randomPosition;
            explosion.transform.rotation = transform.rotation;
        }
        Destroy(gameObject);
    }

    public void TakeDamage(float damage)
    {
        // One call ends the game whatever the damage amount.
        GameObject.Find("/Main Camera").GetComponent<CameraScript>().GameEnd();
        Destruct();
    }

    void UpdateSoundVolume()
    {
        float volume = 0;
        GameObject player = GameObject.Find("/Player");
        // Once the ship is destroyed the volume stays as it was.
        if (player == null)
        {
            return;
        }
        float distance = Vector3.Distance(player.transform.position, transform.position);
        float minDistance = 20;
        float maxDistance = 30;
        
        // Full volume under 20 units, silent from 30 on, and linear between them; at 25 units the
        // volume is 1 - 5/10 = 0.5.
        if (distance < maxDistance)
        {
            if (distance < minDistance)
            {
                volume = 1;
            }
            else
            {
                volume = 1 - (distance - minDistance) / (maxDistance - minDistance);
            }
        }

        audioSource.volume = volume;
    }

    void CheckIfCameraShouldStop()
    {
        float x = GameObject.Find("/Main Camera").transform.position.x;
        float distance = transform.position.x - x;
        // This also holds once the camera has passed the boss, when the distance is negative.
        if (distance < 5)
        {
            GameObject.Find("/Main Camera").GetComponent<CameraScript>().MoveCamera(false);
        }
    }

    void FixedUpdate()
    {
        UpdateSoundVolume();
        CheckIfCameraShouldStop();
    }

    void Update()
    {
        animationTimer += Time.deltaTime;
        if (animationTimer > animationInterval)
        {
            // The integer Random.Range excludes its upper bound, so any engine sprite can be
            // picked, including the one already shown.
            shipEngine.GetComponent<SpriteRenderer>().sprite = engineSprites[Random.Range(0, engineSprites.Length)];
            animationTimer = 0;
        }  
    }
}
