/*
 * Fills the background once at start with 400 star sprites at random positions. Each star is made
 * from a prefab and parented under this object.
 */
using UnityEngine;

public class StarFieldScript : MonoBehaviour
{
    public Sprite[] sprites;
    public Sprite[] planets;
    public float timeToLive = 2f;

    private float miny = -10f;
    private float maxy = 10f;

    private float minx = -20f;
    private float maxx = 20f;

    private int elementsCreated = 0;
    private int elementsToCreate = 400;

    private void CreateElement(Sprite sprite, Vector3 targetPosition)
    {
        GameObject element = Instantiate(Resources.Load<GameObject>("Prefabs/StarFieldElement"));
        SpriteRenderer spriteRenderer = element.GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = sprite;
        element.transform.parent = transform;

        // Position here is world space, so the random box is centred on the world origin, not on
        // this object.
        element.transform.position = targetPosition;
    }

    // Use this for initialization
    void Start()
    {
        while (this.elementsCreated < this.elementsToCreate)
        {
            Vector3 targetPosition;

            // Float Range includes both ends, so x spans -20 to 20 and y spans -10 to 10. The
            // integer Range used for the sprite index excludes Length.
            targetPosition.x = Random.Range(minValue: this.minx, maxValue: this.maxx);
            targetPosition.y = Random.Range(minValue: this.miny, maxValue: this.maxy);
            targetPosition.z = 0;

            CreateElement(sprite: this.sprites[Random.Range(0, this.sprites.Length)], targetPosition: targetPosition);
            this.elementsCreated++;

        }
    }

    void FixedUpdate()
    {
    }

    void Update()
    {
    }
}
