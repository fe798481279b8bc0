/*
 * Renders head models to PNG files. For each listed head that was active at start, it points this
 * object's camera at the head, steps through its face states and animation frames, and writes each
 * frame into the Captures folder; all heads end hidden.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class HUD_HeadBillboardRender : MonoBehaviour 
{
	public Vector2Int RenderSize = new Vector2Int(80,128);
    public string FileSuffix = "";
	public bool RenderStates = true;
	public bool RenderAnims = true;
	public List<HUD_HeadStates> RenderHeads = new List<HUD_HeadStates>();

    public HUD_CharacterSelect CharSelect; // Should be null if rendering out on its own.

    void Start () 
	{
		GameObject RenderCam = this.gameObject;
		Camera cam = RenderCam.GetComponent<Camera>();
		if (!cam)
		{
			Debug.LogError("No camera component found");
			return;
		}
		Vector3 StartCamPos = RenderCam.transform.position;

		// Records which heads were active, since only those get rendered, then hides all so each
		// is captured alone.
		List<bool> HadActive = new List<bool>(RenderHeads.Count);
		for (int i=0;i<RenderHeads.Count;i++)
		{
			HadActive.Add(RenderHeads[i].isActiveAndEnabled);
			RenderHeads[i].gameObject.SetActive(false);
		}

		// Frames captured per face state, indexed by state number; there must be an entry for
		// every state rendered.
		int[] StatesAnims =
		{
			31, 
			1, 
			1,
			31, 
			31, 
			1
		};

		RenderTexture Tex = new RenderTexture(RenderSize.x,RenderSize.y, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB);
		string StillState = "Still";

		Directory.CreateDirectory("Captures");
		for (int i=0;i<RenderHeads.Count;i++)
		{
			HUD_HeadStates Head = RenderHeads[i];
			if (HadActive[i])
			{
				Head.gameObject.SetActive(true);

                // With CharSelect set, the camera copies the small-head camera data at index i;
                // otherwise it keeps its starting offset from the head.
                if (CharSelect)
                {
                    RenderCam.transform.SetParent(Head.transform);
                    RenderCam.transform.localPosition = CharSelect.GetSmallHeadPos(i);
                    RenderCam.transform.localEulerAngles = CharSelect.GetSmallHeadRot(i);
                }
                else
                {
                    RenderCam.transform.position = StartCamPos + Head.transform.position;
                }

                for (int s = 0; s < (RenderStates ? Head.HeadStates.Count : 1); s++)
				{
					Head.ActiveHeadState = (TAspectosCaras3D)s;

					Tex.Create();

					cam.targetTexture = Tex;
					// ReadPixels copies from RenderTexture.active, so the target must be active
					// before reading.
					RenderTexture.active = Tex;
					Texture2D CapturedFrame = new Texture2D(RenderSize.x, RenderSize.y, TextureFormat.ARGB32, false, false);

					// Forced recalculation makes each manual Render draw the pose just set by the
					// Animator.
					var Skinned = Head.GetComponentsInChildren<SkinnedMeshRenderer>();
					foreach (var skin in Skinned)
						skin.forceMatrixRecalculationPerRender = true;

					Animator HeadAnims = Head.ActiveAnimator;
					for (int a=0; a< (RenderAnims?StatesAnims[s]:1); a++)
					{
						if (HeadAnims && HeadAnims.isActiveAndEnabled)
						{
							// Normalized time is a divided by the frame count, e.g. frame 15 of 31
							// samples 15/31 ≈ 0.48 of the Still clip.
							HeadAnims.Play(StillState, 0, a / (float)StatesAnims[s]);
							HeadAnims.Update(0);
						}

						cam.Render();

						CapturedFrame.ReadPixels(new Rect(0, 0, RenderSize.x, RenderSize.y), 0, 0);
						byte[] bytes = CapturedFrame.EncodeToPNG ();
						// Names look like Captures/<head><suffix>_<state>_<two-digit frame>.png,
						// e.g. ending _0_07.
						File.WriteAllBytes ("Captures/" + Head.name + FileSuffix + (RenderStates?"_"+s:"") + (RenderAnims?"_"+string.Format("{0:00}", a):"")+".png", bytes);
					}

					foreach (var skin in Skinned)
						skin.forceMatrixRecalculationPerRender = false;
				}
				Head.ActiveHeadState = TAspectosCaras3D.ASPECTO_CARA_NORMAL;
				Head.gameObject.SetActive(false);
			}
		}
		RenderTexture.active = null;
	}
}
