/*
 * Slides a UI element from the right edge of its parent to past the left edge, moving at half
 * speed through the middle of the screen, then destroys it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MovingText : MonoBehaviour
{
    [Range(1f, 3f)]
    public float startSpeedInPercentOfScreen = 1.5f;
    private float startSpeedInPixel;
    private float currentSpeed;
    private float halfSpeed;
    private float centerX;
    private float slowBeginAt;
    private float slowEndAt;

    RectTransform uiRectTr;

    private void Start() {
        // A RectTransform parent is needed to measure the width; otherwise the object logs an
        // error and removes itself. Being first sibling draws it behind its siblings.
        if (transform.parent.GetType() == typeof(RectTransform)) {
            transform.SetAsFirstSibling();
            uiRectTr = (RectTransform)transform.parent;
            float worldScreenWidth = uiRectTr.rect.width * uiRectTr.transform.localScale.x;
            // Speed is a percent of the width per frame. Width 1000 at 1.5 gives 15 units per
            // frame, slowing to 7.5 between x 700 and x 300.
            startSpeedInPixel = (worldScreenWidth / 100) * startSpeedInPercentOfScreen;
            currentSpeed = startSpeedInPixel;
            halfSpeed = startSpeedInPixel / 2;
            transform.position = new Vector3(worldScreenWidth, transform.position.y);
            slowBeginAt = worldScreenWidth * 0.7f;
            slowEndAt = worldScreenWidth * 0.3f;
        } else {
            Debug.LogError("Parent of MovingText is not RectTransform");
            Destroy(gameObject);
        }
    }

    void Update() {
        // The text stays frozen while timeScale is 0, as in the pause menu.
        if (Time.timeScale != 0) {
            if (currentSpeed == startSpeedInPixel) {
                if ((transform.position.x < slowBeginAt) && (transform.position.x > slowEndAt)) {
                    currentSpeed = halfSpeed;
                }
            }
            if (currentSpeed == halfSpeed) {
                if (transform.position.x < slowEndAt) {
                    currentSpeed = startSpeedInPixel;
                }
            }
            transform.position += Vector3.left * currentSpeed;
            if (transform.position.x < -2000) {
                Destroy(gameObject);
            }
        }
    }
}
