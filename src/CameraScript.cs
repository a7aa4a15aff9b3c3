/*
 * Moves the camera steadily right, adds short random shakes on request, and handles quit, restart
 * and the end-of-game celebration. Shake offsets go onto the live position. Meanwhile
 * positionWithoutShakes follows the same scrolling, so ending a shake snaps back onto the scrolled
 * path, not the spot where shaking began.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CameraScript : MonoBehaviour
{
    private Transform theTransform;
    private bool moveRight = true;
    private float moveSpeed = 1.4f;

    public GameObject creditsObject;
    public AudioClip celebrationSound;

    private float shakeTimer;
    private float shakeDuration;
    private float shakeIntensity;
    private bool shakeCamera;
    private Vector3 positionWithoutShakes;

    private AudioSource audioSource;

    /// <summary>
    /// Passing false stops the scrolling; the player calls this with false when it is destroyed.
    /// </summary>
    public void MoveCamera(bool status)
    {
        this.moveRight = status;
    }

    public void TriggerShakeCamera(float amount, float duration)
    {
        this.shakeIntensity = amount;
        this.shakeDuration = duration;
        this.shakeTimer = 0f;
        this.shakeCamera = true;
    }

    public void ShakeCamera()
    {
        // Each step nudges the camera on each axis by a random amount up to shakeIntensity times
        // the step time. The offsets add up, so the camera wanders until the shake ends and the
        // position is restored.
        this.theTransform.position = this.theTransform.position + (transform.right * Time.deltaTime * UnityEngine.Random.Range(-shakeIntensity, shakeIntensity));
        this.theTransform.position = this.theTransform.position + (transform.up * Time.deltaTime * UnityEngine.Random.Range(-shakeIntensity, shakeIntensity));
    }

    public void GameEnd()
    {
        audioSource.clip = this.celebrationSound;
        audioSource.loop = false;
        audioSource.Play();

        this.creditsObject.GetComponent<SpriteRenderer>().enabled = true;
    }

    // Use this for initialization
    void Start()
    {
        theTransform = GetComponent<Transform>();
        audioSource = GetComponent<AudioSource>();
        this.positionWithoutShakes = transform.position;
    }

    void FixedUpdate()
    {
        // Keys are polled in FixedUpdate, so a press is acted on at the next physics step.
        if (Input.GetKey(KeyCode.Escape) || Input.GetKey("q"))
        {
            Application.Quit();
        }

        if (Input.GetKey("r") || Input.GetKey("enter") || Input.GetKey(KeyCode.Return))
        {
            // Reloading the active scene by its name restarts the level from its initial state.
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        if (this.shakeCamera == true)
        {
            ShakeCamera();
            this.shakeTimer = this.shakeTimer + Time.deltaTime;
            if (this.shakeTimer > this.shakeDuration)
            {
                this.shakeCamera = false;
                this.transform.position = this.positionWithoutShakes;
            }
        }

        if (this.moveRight == true)
        {
            this.theTransform.position = this.theTransform.position + transform.right * Time.deltaTime * this.moveSpeed;
            this.positionWithoutShakes = this.positionWithoutShakes + transform.right * Time.deltaTime * this.moveSpeed;
        }
    }

    void Update()
    {
    }
}
