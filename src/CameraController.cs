using UnityEngine;

/// <summary>
/// Sits on the camera and tells where hazards enter and leave: the world x just beyond the
/// camera's right and left edges.
/// </summary>
public class CameraController : MonoBehaviour {

    public static float outerRightPoint;
    public static float outerLeftPoint;

    public float margin = 1;

    private void Awake() {
        Camera cam = GetComponent<Camera>();
        float halfWidth = cam.orthographicSize * cam.aspect;
        outerRightPoint = transform.position.x + halfWidth + margin;
        outerLeftPoint = transform.position.x - halfWidth - margin;
    }
}
