/*
 * A hazard that spawns at the right camera edge, slides left at the world's scroll speed and is
 * destroyed past the left edge. Touching the player deals one damage, flashes the mace and knocks
 * the player away.
 */
using UnityEngine;

public class Mace : MonoBehaviour {

    public LayerMask groundLayerMask;
    public LayerMask collectableLayerMask;
    public LayerMask boosterLayerMask;
    // Start is called before the first frame update
    void Start() {
        transform.position = new Vector2(CameraController.outerRightPoint, Random.Range(0.5f, 3));
        float size = GetComponent<SpriteRenderer>().bounds.size.x;
        float radius = size / 2;
        // Nudges the spawn point until it is clear. It moves up 0.4 while it overlaps ground,
        // otherwise right 0.4 while it overlaps a collectable or booster, testing a circle half
        // the sprite's width.
        while (Physics2D.OverlapCircle(transform.position, radius, groundLayerMask) || (Physics2D.OverlapCircle(transform.position, radius, collectableLayerMask) || Physics2D.OverlapCircle(transform.position, radius, boosterLayerMask))) {
            if (Physics2D.OverlapCircle(transform.position, radius, groundLayerMask)) {
                transform.position += new Vector3(0,0.4f,0) ;
            } else {
                transform.position += new Vector3(0.4f, 0, 0);
            }
        }
    }

    // Update is called once per frame
    void Update() {
        if (GameController.instance.gameOver == false) {
            transform.position += Player.deltaSpeedVector;
        }
        if (transform.position.x <= CameraController.outerLeftPoint) {
            Destroy(transform.gameObject);
        }
    }

    private void OnCollisionEnter2D(Collision2D other) {
        if(other.gameObject.tag == "Player") {
            LevelController.instance.DamagePlayer(1);
            StartCoroutine(LevelController.instance.FlashSprite(GetComponent<SpriteRenderer>(), 3));
            // The knock vector points from the mace to the player, so a player above the mace is
            // pushed up.
            LevelController.instance.KnockPlayer(other.transform.position - gameObject.transform.position);
        }
    }
}
