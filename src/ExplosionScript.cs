/*
 * When it starts, plays a random explosion sound, sets particle emission from force and briefly
 * shakes the main camera. It then destroys itself once more than timeToLive seconds have passed.
 */
using UnityEngine;

public class ExplosionScript : MonoBehaviour
{
    private float timer;
    public float timeToLive = 20f;
    private ParticleSystem particleSystem;

    public float force = 10f;

    public AudioClip[] audioClipsExplosion;
    private AudioSource audioSource;

    // Use this for initialization
    void Start()
    {
        audioSource = GetComponent<AudioSource>();

        // The integer Range excludes its upper bound, so every clip index can be picked and none
        // is past the end.
        audioSource.clip = audioClipsExplosion[Random.Range(0,audioClipsExplosion.Length)];
        audioSource.Play();

        particleSystem = GetComponent<ParticleSystem>();
        // For example, a force of 30 from a destroyed player gives an emission rate of 300.
        particleSystem.emissionRate = this.force * 10;

        GameObject cameraGameObject = GameObject.Find(name: "/Main Camera");

        CameraScript cameraScript = cameraGameObject.GetComponent<CameraScript>();
        cameraScript.TriggerShakeCamera(1f, 0.1f);
    }

    void Remove()
    {
        Destroy(gameObject: this.gameObject, t: 0f);
    }

    void FixedUpdate()
    {
        this.timer = this.timer + Time.deltaTime;

        if (timer > this.timeToLive)
        {
            Remove();
        }
    }

    void Update()
    {
    }
}
