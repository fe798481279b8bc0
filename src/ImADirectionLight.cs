/*
 * Registers this transform with ShadowMaskingCamera as the directional light whenever enabled.
 */
using UnityEngine;

public class ImADirectionLight : MonoBehaviour {

    void OnEnable() {
        ShadowMaskingCamera.setDirectionalLight(this.transform);
    }
}
