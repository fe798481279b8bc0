/*
 * Each frame, adds SkySpeed to the skybox's _Rotation, wrapped at 360, on a copy of the skybox
 * material so the asset itself is not modified.
 */
using UnityEngine;

public class SkyScroll : MonoBehaviour
{
	[Range(-0.1f, 0.1f)]
	public float SkySpeed;

	private Material aSky;

	private float aSkyRotation;

	private void Start()
	{
		if ((bool)RenderSettings.skybox && RenderSettings.skybox.HasProperty("_Rotation"))
		{
			// Runs only when the skybox has a _Rotation property; otherwise aSky stays null and
			// Update does nothing.
			aSky = Object.Instantiate(RenderSettings.skybox);
			RenderSettings.skybox = aSky;
		}
	}

	private void Update()
	{
		if ((bool)aSky)
		{
			// Added once per frame without scaling by time.
			aSkyRotation += SkySpeed;
			aSkyRotation %= 360f;
			aSky.SetFloat("_Rotation", aSkyRotation);
		}
	}
}
