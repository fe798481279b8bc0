/*
 * Moves the shared world so that a picture-in-picture camera renders it from the Pip's map view,
 * then puts it back. OnPreCull saves the pixel light count, the world transform, the active map
 * view and the interior state into the Pip, and only then repositions the world. OnPostRender
 * restores exactly those saved values. The restore therefore depends on the pre-cull half having
 * run earlier in the same frame.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class PipExternalCamera : MonoBehaviour {

    public Pip m_pip;

    public bool m_doPrecull = true;
    public bool m_doPostRender = true;

    void OnPreCull() {
        if (this.m_doPrecull) {
            m_pip.m_savePixelLightCount = QualitySettings.pixelLightCount;
            // Pixel lights stay off for this render only. The saved count is put back at the end
            // of OnPostRender.
            QualitySettings.pixelLightCount = 0;
            MapCamera.Instance().UnderwaterParticles(m_pip.GetScenario(), false);  

			Transform rotTransform = World.Instance().transform;
            m_pip.m_saveRotation = rotTransform.rotation;
            m_pip.m_savePosition = rotTransform.position;

            int cameraIndex = m_pip.GetCameraIndex();
            // SetSpecificView returns the previous view index. That index is kept so OnPostRender
            // can select it again.
            m_pip.m_saveViewIndex = MapManager.Instance().SetSpecificView(cameraIndex);
            // Publishes a one-bit mask for this camera index; for example, index 3 gives 8 (binary
            // 1000).
            VisualDinamicHelper.s_pipCameraViewFlag = 1u << cameraIndex;

            World.Instance().SetExteriorLighting(false);

            float giro = MapManager.Instance().GetView(cameraIndex).getGiro();
            Vector3 mapPos = MapManager.Instance().GetView(cameraIndex).getOriginWorldPos();

            // The world is turned about Y by the view's giro and moved to the view's origin, which
            // leaves the camera looking at that view.
            rotTransform.rotation = Quaternion.Euler(0f, giro, 0f);
            rotTransform.position = mapPos;

            // DisableInterior's return value is saved so that EnableInterior can restore the same
            // state afterwards.
            m_pip.m_saveInteriorEnabed = World.Instance().DisableInterior();

            LaserInstance.OnRender(false);
        }
    }

    void OnPostRender() {
        if (this.m_doPostRender) {
            World world = World.Instance();

			Transform rotTransform = world.transform;
            // The transform is restored first, and then the view index that SetSpecificView
            // returned in OnPreCull.
            rotTransform.rotation = m_pip.m_saveRotation;
            rotTransform.position = m_pip.m_savePosition;

            MapManager.Instance().SetSpecificView(m_pip.m_saveViewIndex);

            world.EnableInterior(m_pip.m_saveInteriorEnabed);

            // If no saved interior light settings can be restored, the exterior lighting is kept
            // instead.
            if (!world.RestoreInternalLightSettings()) {
                world.SetExteriorLighting(false);
            }

            // This is the count that OnPreCull saved before zeroing it.
            QualitySettings.pixelLightCount = m_pip.m_savePixelLightCount;
        }
    }
}
