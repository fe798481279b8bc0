/*
 * Orbits this transform around the target's position with the left and right arrows, and zooms by
 * changing the main camera's field of view with the up and down arrows or the scroll wheel.
 */
using UnityEngine;

public class CameraOrbit : MonoBehaviour {
    public GameObject target;

    private Vector3 point;
    private float speedMod = 5f;

    private float minFov = 15f;
    private float maxFov = 90f;
    public float scrollSensitivity = 15f;
    public float zoomSensitivity = 1f;

    private void Start() {
        // The point is read once here, so later target movement is not followed.
        point = target.transform.position;
        transform.LookAt(point);
    }

    private void Update() {
        if (Input.GetKey(KeyCode.LeftArrow)) {
            // At speedMod 5 this turns 100 degrees per second about the world up axis.
            transform.RotateAround(point, new Vector3(0, 1f, 0), 20 * Time.deltaTime * speedMod);
        } else if (Input.GetKey(KeyCode.RightArrow)) {
            transform.RotateAround(point, new Vector3(0, 1f, 0), -20 * Time.deltaTime * speedMod);
        }
        float fov = Camera.main.fieldOfView;

        if (Input.GetKey(KeyCode.UpArrow)) {
            fov -= 1 * zoomSensitivity;
        } else if (Input.GetKey(KeyCode.DownArrow)) {
            fov += 1 * zoomSensitivity;
        }
        fov += Input.GetAxis("Mouse ScrollWheel") * scrollSensitivity;
        // Keeps the field of view between 15 and 90 degrees, whichever input moved it.
        fov = Mathf.Clamp(fov, minFov, maxFov);
        Camera.main.fieldOfView = fov;        
    }
}
