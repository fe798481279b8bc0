/*
 * Drives a test object from stick input, but only when the level's test-tank flag is set. Each
 * frame, f toggles map camera focus on this object. With a vehicle assigned, the stick turns and
 * moves it through playerWorldPos, which ResetPosition or holding r returns to the origin.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public class TestPlayer : MonoBehaviour {

	public Transform m_testSphere;
	public Transform m_transformer;
	public Transform myVehicle;
	private Camera vCamera;
	public Camera renderTextureCamera;
	private float vCameraSize;
	public Text debugText;
	public Mesh myMesh;
	public RenderTexture m_debugMaskLookupRenderTexture;

	private bool m_debugMaskingReady;
	private bool m_debugMaskListFirstSend;

	private void Start()
    {
		m_debugMaskingReady = false;
		// Without the flag the object deactivates itself, so Update never runs and the camera is
		// never cached.
		if(!LevelSelect.s_useTestTankFlag)
		{
			this.gameObject.SetActive( false );
			return;
		}
		vCamera = Camera.main;
		vCameraSize = vCamera.orthographicSize;
    }

	public Vector3 playerWorldPos = Vector3.zero;

	public void ResetPosition()
	{
		playerWorldPos = Vector3.zero;
	}

    void Update() {
		if(Input.GetKeyUp("f"))
		{		
			if(MapCamera.Instance().GetFocusObject() == null)
			{ 
				MapCamera.Instance().SetFocusObject(this.gameObject);
			}
			else
			{
				MapCamera.Instance().SetFocusObject(null);
			}
		}

		if( myVehicle )
		{
			// Axes scale to 80 degrees and 20 units per second; full forward for 0.5 s moves 10
			// units, or 20 with left shift.
			float rotationSpeed = InputManager.GetAxis( InputManager.InputAction.LeftStickX) * Time.deltaTime * 80;
			float moveSpeed = InputManager.GetAxis( InputManager.InputAction.LeftStickY) * Time.deltaTime * 20;
			if(Input.GetKey(KeyCode.LeftShift))
				moveSpeed *= 2;
			// rotate self to point
			transform.Rotate(new Vector3(0, rotationSpeed, 0), Space.Self );
	
			// move forward
			Vector3 translation = transform.localRotation * Vector3.forward;
			playerWorldPos += translation * moveSpeed;
			if(Input.GetKey("r"))
			{
				playerWorldPos = Vector3.zero;
			}
			// Position is set from the accumulated value rather than moved step by step, so a
			// reset takes effect this frame.
			transform.localPosition = playerWorldPos;
		}

		Vector3 worldPos = transform.position;

		List<MeshRenderer> meshes = new List<MeshRenderer>();
		if( myVehicle )
			myVehicle.GetComponentsInChildren<MeshRenderer>(meshes);
	}
}
