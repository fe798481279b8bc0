/*
 * Drives one animated 3D model. Init instantiates the display prefab from the data object's entry.
 * GetDisplayObject, reached through LateInit or GetOrConstructAbiInstance, then enables the chosen
 * geometry and builds a SimpleAnimation on the prefab's first child, registering each clip under
 * its upper-case name, and Play or Blend start clips on it. Clip requests and node flags made
 * before that animator exists are stored and replayed when it is built. Frame-based callers are
 * served by converting between frames and seconds at FRAMERATE, and loop settings are also written
 * to the sequence manager so a rebuilt animator gets the same wrap modes.
 */
using System;
using System.Diagnostics;
using Unity.Mathematics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class CControladorAnimacion3d
{
    /// <summary>
    /// Frames per second for the frame/second conversions here and in the sequence manager: 25
    /// frames is 1 second, so a start frame of 10 becomes 0.4 s.
    /// </summary>
    public const float FRAMERATE = 25f;
    CDatosAnimacion3d m_animObject;
    /// <summary>
    /// Sequence index of the clip last started by Play or Blend, taken from the caller or, when
    /// that is negative, looked up by clip name; it changes only when the animator returned a
    /// state.
    /// </summary>
    public int m_lastClipIndex;
    /// <summary>
    /// A single instance reused by GetFrameData, so every caller receives the same object,
    /// overwritten on each call.
    /// </summary>
    TFrame3d m_frame = new TFrame3d();
    
    //animation playback data
    SimpleAnimation m_animator;
    /// <summary>
    /// State returned by the last Play or Blend; null until a clip has started and cleared when the
    /// animator is destroyed or rebuilt, and most queries below return a default while it is null.
    /// </summary>
    SimpleAnimation.State m_lastState;
    /// <summary>
    /// Direction of the last Play or Blend request; RefreshAnim uses it to choose which end of the
    /// clip to restart near.
    /// </summary>
    bool m_lastReverseFlag;
    /// <summary>
    /// Geometry index passed to EnableGeometry; SetGeometriaModelo may set it before any geometry
    /// exists, and GetDisplayObject then builds that geometry.
    /// </summary>
    int m_geomIndex;
    public AbiInstance m_abiPrefab;
    string m_abiName = "";
    /// <summary>
    /// Main loop update index at which Play last reached the animator; HasStartedNewAnim compares
    /// it with the current index, and Blend does not set it.
    /// </summary>
    uint m_animationStartedAt = UInt32.MaxValue;
    /// <summary>
    /// uint.MaxValue in both fields means no node flags are waiting; SetNodosVisibles stores flags
    /// here while there is no prefab, and GetDisplayObject applies them once the animator is built.
    /// </summary>
    uint m_pendingNodes0 = uint.MaxValue;
    uint m_pendingNodes1 = uint.MaxValue;

    //for initial animations being set
    string m_pendingAnimationName;
    /// <summary>
    /// A Play or Blend request stored while no animator exists; GetDisplayObject replays it through
    /// Play.
    /// </summary>
    bool m_pendingAnimationReverseFlag;
    float m_pendingAnimationFrame;

    /// <summary>
    /// Keeps the data object and instantiates its prefab but builds no geometry or animator; that
    /// happens in GetDisplayObject(true), reached through LateInit.
    /// </summary>
    public void Init(CDatosAnimacion3d pDatosAnimacion3d)
    {
        m_animObject = pDatosAnimacion3d;
        m_abiName = m_animObject.GetAbiEntry().m_name;
        CreateDisplayObject(m_animObject.GetAbiEntry());
    }

    //some instances may get finalized later, this is getting called at the end of LateInit
    public void LateInit()
    {
        //recreate if already destroyed
        if (m_abiPrefab == null)
            CreateDisplayObject(m_animObject.GetAbiEntry());
        // Enables geometry and builds the animator, which also replays any pending animation and
        // node flags.
        GetDisplayObject(true);

    }

    /// <summary>
    /// Afterwards IsOk is false; unlike RemoveModel, this drops the data object too, so
    /// GetOrConstructAbiInstance can no longer recreate the prefab.
    /// </summary>
    public void End()
    {
        m_animObject = null;
        if (m_abiPrefab)
        {
            GameObject.Destroy(m_abiPrefab.gameObject);
            m_abiPrefab = null;
        }
    }

    public bool IsOk()
    {
        return (m_animObject != null);
    }

    //uint uSentido: 0 hacia atrás, 1 hacia adelante
    public int SetSecuencia(string pszSeq, float fFotogramaInicial = -1, uint uSentido = 1)
    {
        // Any uSentido other than 1 plays in reverse, and the index -1 makes Play resolve the
        // sequence index from the name; the result is 0 whatever happens.
        Play(pszSeq, -1, uSentido != 1, fFotogramaInicial);
        return 0;
    }

    public int SetSecuencia(uint nSeq, float fFotogramaInicial = -1, uint uSentido = 1)
    {
        Play((int)nSeq, (uSentido != 1), fFotogramaInicial);
        return 0;
    }

    public void SetFotogramaActualNormalizado(float fPosAnim)
    {
        if (m_lastState != null)
        {
            m_lastState.SetNormalizedTime(fPosAnim);
        }
    }

    public void AvanzaAnimacion(float fFrames = 1)
    {
        if (m_lastState != null)
        {
            m_lastState.ChangePlaySpeed(fFrames);
        }
    }

    /// <summary>
    /// When the last state is no longer enabled, it is started again at normalized time 1 −
    /// aTimeStep (aTimeStep when reversed) and the Animator is advanced once by aTimeStep; with the
    /// default 1/60, a forward clip restarts at normalized 59/60. While the state is enabled, only
    /// a zero-length Refresh runs.
    /// </summary>
    public void RefreshAnim(float aTimeStep = 1.0f / 60)
    {
        if (m_lastState != null)
        {
            if (!m_lastState.m_enabled)
            {
                m_animator.Play(m_lastState);
                //advance the time in a single update and run a single eval tick
                m_lastState.SetNormalizedTime(m_lastReverseFlag ? aTimeStep : 1 - aTimeStep * 1);
                m_animator.animator.Update(aTimeStep);
            }
            else
			{
				m_animator.Refresh(0.0f); //not needed actually except to set local bounds.
			}
        }
    }

    public void Stop()
    {
        if(m_lastState != null)
        {
            m_lastState.Stop();
        }
    }

    /*** compat stuff ***/
    public int SetTransicion(string pszAnim, uint nTicks, uint mov = 0, float fFotogramaInicial = -1, uint uSentido = 1)
    {
        // nTicks are frames at FRAMERATE, so 10 ticks cross-fade over 0.4 s; the transition is
        // always requested forward.
        Blend(-1, pszAnim, false, nTicks / FRAMERATE, fFotogramaInicial);
        return 0;
    }
    public int SetTransicion(uint nSeq, uint nTicks, uint mov = 0, float fFotogramaInicial = -1, uint uSentido = 1)
    {
        Blend((int)nSeq, false, nTicks / FRAMERATE, fFotogramaInicial);
        return 0;
    }
    /// <summary>
    /// Returns 1 for forward play (speed of 0 or more) and 0 for reverse, matching SetSecuencia's
    /// uSentido; it also returns 0 when nothing has played.
    /// </summary>
    public uint GetSentido()
    {
        if (m_lastState != null)
        {
            return (m_lastState.m_playSpeed >= 0 ? 1u : 0u);
        }

        return 0;
    }
    public string GetSeqName()
    {
        string pszName = "";
        if (m_lastState != null)
        {
            // Upper-cased to match the names the clips are registered under.
            pszName = m_lastState.m_clip.name.ToUpperInvariant();
        }
        return pszName;
    }
    public uint GetSeqIdx()
    {
        // UInt32.MaxValue when no animator exists; otherwise the recorded index, which is still
        // the field default 0 if no clip has started.
        uint uSeq = UInt32.MaxValue;
        if (m_animator != null)
        {
            uSeq = (uint)m_lastClipIndex; 
        }
        return uSeq;
    }
    public uint GetFotogramas()
    {
        uint uFrames = 0;
        if(m_lastState != null)
        {
            // Truncated to whole frames: a 1.5 s clip gives 37.5, reported as 37.
            uFrames = (uint)(m_lastState.m_clipLength*FRAMERATE);
        }
        return uFrames;
    }
    /// <summary>
    /// Time wraps by the clip length and is floored to whole frames, so time 2.1 s in a 1.5 s clip
    /// gives floor(0.6 × 25) = 15; a disabled state reports its full length in frames.
    /// </summary>
    public float GetFotogramaActual()
    {
        float fFoto = 0;
        if(m_lastState != null)
        {
            //its rounded to full frames in original
            fFoto = math.floor((m_lastState.m_enabled ? (m_lastState.GetTime() % m_lastState.m_clipLength) : m_lastState.m_clipLength) * FRAMERATE);
        }
        return fFoto;
    }
    public float GetFotogramaActualNormalizado()
    {
        float fFoto = 0;
        if(m_lastState != null)
        {
            // While enabled, the remainder stays below 1, so SecuenciaIsAtEnd becomes true only
            // once the state is disabled.
            fFoto = m_lastState.m_enabled ? (m_lastState.GetNormalizedTime() % 1) : 1;
        }
        return fFoto;
    }
    public bool HayTransicionEnCurso()
    {
        // Works on whole frames from GetFotogramaActual, so it is also true while nothing has
        // played, since that case yields 0.
        return GetFotogramaActual() < 7;
    }
    public bool SecuenciaIsAtEnd()
    {
        return GetFotogramaActualNormalizado() >= 1.0f;
    }
    public bool SecuenciaIsAtBegin()
    {
        return false;
    }
    public bool SetNextSecuencia(uint uSec, uint uSecPosterior)
    {
        // Only the sequence manager's link changes; the animator is not touched.
        CGestorSecuencias pGestor = m_animObject.GetGestorSecuencias();
        return (pGestor.SetNextSecuencia(uSec, uSecPosterior));
    }
    public bool SetPrevSecuencia(uint uSec, uint uSecAnterior)
    {
        CGestorSecuencias pGestor = m_animObject.GetGestorSecuencias();
        return (pGestor.SetPrevSecuencia(uSec, uSecAnterior));
    }
    /// <summary>
    /// Updates both the live state's wrap mode, found through the name in the conversion table, and
    /// the sequence manager's loop flag, which a rebuilt animator reads when assigning wrap modes.
    /// While an animator exists, uSec must be a valid index into the conversion table.
    /// </summary>
    public bool SetLoopSecuencia(uint uSec, bool bLoop)
    {
        if (m_animator != null)
        {
            var state = m_animator.GetState(CInfoAnim.s_TablaConversionSecuencias[uSec]);
            if (state != null)
            {
                state.SetWrapMode(bLoop ? WrapMode.Loop : WrapMode.Once);
            }
        }

        CGestorSecuencias pGestor = m_animObject.GetGestorSecuencias();
        return (pGestor.SetLoopSecuencia(uSec, bLoop));
    }

    public bool SetNextSecuencia(string pszSeq, string pszSecPosterior)
    {
        CGestorSecuencias pGestor = m_animObject.GetGestorSecuencias();
        return (pGestor.SetNextSecuencia(pszSeq, pszSecPosterior));
    }
    public bool SetPrevSecuencia(string pszSeq, string pszSecAnterior)
    {
        CGestorSecuencias pGestor = m_animObject.GetGestorSecuencias();
        return (pGestor.SetPrevSecuencia(pszSeq, pszSecAnterior));
    }
    public bool SetLoopSecuencia(string pszSeq, bool bLoop)
    {
        if (m_animator != null)
        {
            var state = m_animator.GetState(pszSeq);
            if (state != null)
            {
                state.SetWrapMode(bLoop ? WrapMode.Loop : WrapMode.Once);
            }
        }

        CGestorSecuencias pGestor = m_animObject.GetGestorSecuencias();
        return (pGestor.SetLoopSecuencia(pszSeq, bLoop));
    }

    /// <summary>
    /// A change rebuilds only when geometry is already built, meaning the prefab has children;
    /// otherwise the new index is just stored for GetDisplayObject.
    /// </summary>
    public void SetGeometriaModelo(int iGeometria)
    {
        if (m_geomIndex != iGeometria)
        {
            m_geomIndex = iGeometria;
            if (m_abiPrefab != null)
            {
                if (m_abiPrefab.transform.childCount != 0)
                {
                    // Time is kept only while the animator is playing; -1 means the clip is
                    // restarted without setting its time.
                    var playTime = m_lastState != null ? (m_animator.isPlaying ? m_lastState.GetTime() : -1) : -1;
                    string playClip = m_lastState != null ? m_lastState.m_clip.name : null;

                    m_lastState = null;
                    // The old animator component is destroyed and a new one is built for the new
                    // geometry, so every clip is added again with its wrap mode from the sequence
                    // manager.
                    UnityEngine.Object.Destroy(m_animator);
                    m_animator = null;

                    GameObject geomInst = m_abiPrefab.EnableGeometry(m_geomIndex);
                    if (geomInst != null)
                    {
                        if (geomInst.transform.childCount > 0)
                        {
                            // Attached to the prefab's first child, as in GetDisplayObject; the
                            // clip registration below repeats the one there, and both must
                            // register clips the same way.
                            m_animator = m_abiPrefab.gameObject.transform.GetChild(0).gameObject.AddComponent<SimpleAnimation>();
                            m_animator.cullingMode = AnimatorCullingMode.CullCompletely;
                            m_animator.animatePhysics = false;
                            CGestorSecuencias pGestorSecuencias = m_animObject.GetGestorSecuencias();
                            for (int i = 0; i < m_abiPrefab.GetNumAnimations(); ++i)
                            {
                                AnimationClip clip = m_abiPrefab.GetAnimationClip(i);
                                var sec = pGestorSecuencias.GetSeqByName(clip.name);
                                // A clip with no matching sequence plays once.
                                var wrap = (sec != null ? (sec.IsLoop() ? WrapMode.Loop : WrapMode.Once) : WrapMode.Once);
                                m_animator.AddClip(clip, clip.name.ToUpperInvariant(), wrap);
                            }

                            //after geometry change animation, so that we don't just have uninitialized data after th switch
                            if (playClip != null)
                            {

                                // Restores the previous clip by its upper-case name and then its
                                // time.
                                m_lastState = m_animator.Play(playClip.ToUpperInvariant());
                                if (m_lastState != null && playTime >= 0)
                                {
                                    m_lastState.SetTime(playTime);
                                }
                                m_animator.Refresh(0);
                            }
                            
                        }
                        else
                        {
                            m_animator = null;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Destroys the prefab but keeps the data object, so GetOrConstructAbiInstance can recreate it;
    /// node flags set afterwards are stored as pending.
    /// </summary>
    public void RemoveModel()
    {
        if(m_abiPrefab != null)
        {
            GameObject.Destroy(m_abiPrefab.gameObject);
            m_abiPrefab = null;
            m_animator = null;
            m_lastState = null;
        }
    }

    public void SetNodosVisibles(uint aFlag1,uint aFlag2)
    {
        if(m_abiPrefab != null)
        {
            m_abiPrefab.EnableNodes(aFlag1, aFlag2);
        }
        else
        {
            m_pendingNodes0 = aFlag1;
            m_pendingNodes1 = aFlag2;
        }
    }

    public void SetTraduccionMateriales(uint[] pauTabla)
    {
    }

    public uint GetNSeqByName(string pszName)
    {
        if (m_animObject != null)
        {
            return m_animObject.GetNSeqByName(pszName);
        }

        return 0;
    }

    public CSecuenciaAnimacion GetSeqByIdx(uint nSeq)
    {
        if (m_animObject != null)
        {
            return m_animObject.GetGestorSecuencias().GetSeqByIdx(nSeq);
        }

        return null;
    }

    public uint GetNumJoints()
    {
        if (m_abiPrefab != null)
        {
            return (uint)m_abiPrefab.GetNodeCount();
        }

        return 0;
    }

    public int GetJointID(string szNombre)
    {
        if (m_abiPrefab != null)
        {
            return m_abiPrefab.GetNodeIndex(szNombre);
        }

        return 0;
    }

    public int GetGeometriaID(string szNombre)
    {
        return m_animObject.GetAbiEntry().FindGeometryIndex(szNombre);
    }

    public bool CalculaInfoRotAsincrona(CInfoRotacional_Objetos3d pInfoRot)
    {
        pInfoRot.SetGameObject(m_abiPrefab);
        return true;
    }

    /// <summary>
    /// The shared frame object is refreshed with the current model and this controller before it is
    /// returned.
    /// </summary>
    public TFrame3d GetFrameData()
    {
        m_frame.m_pModelo = m_animObject.GetModelo();
        m_frame.m_pAnimator = this;

        return m_frame;
    }

    public CDatosAnimacion3d GetDatosAnimacion()
    {
        return m_animObject;
    }

    /// <summary>
    /// A prefab with no children has no geometry yet. With aCreateFlag set, it enables geometry
    /// m_geomIndex, adds a SimpleAnimation to the prefab's first child (fully culled when
    /// off-screen, not stepped with physics), registers every clip with Loop or Once taken from the
    /// sequence manager, and then replays pending requests. Returns the prefab's GameObject whether
    /// or not anything was built, and null when there is no prefab.
    /// </summary>
    public GameObject GetDisplayObject(bool aCreateFlag)
    {
        if (m_abiPrefab != null)
        {
            if (m_abiPrefab.transform.childCount == 0 && aCreateFlag)
            {
                GameObject geomInst = m_abiPrefab.EnableGeometry(m_geomIndex);
                if (geomInst != null)
                {
                    if (geomInst.transform.childCount > 0)
                    {
                        m_animator = m_abiPrefab.gameObject.transform.GetChild(0).gameObject.AddComponent<SimpleAnimation>();
                        m_animator.cullingMode = AnimatorCullingMode.CullCompletely;
                        m_animator.animatePhysics = false;
                        CGestorSecuencias pGestorSecuencias = m_animObject.GetGestorSecuencias();
                        for (int i = 0; i < m_abiPrefab.GetNumAnimations(); ++i)
                        {
                            AnimationClip clip = m_abiPrefab.GetAnimationClip(i);
                            var sec = pGestorSecuencias.GetSeqByName(clip.name);
                            var wrap = (sec != null ? (sec.IsLoop() ? WrapMode.Loop : WrapMode.Once) : WrapMode.Once);
                            m_animator.AddClip(clip, clip.name.ToUpperInvariant(), wrap);
                        }
						
                        if(!string.IsNullOrEmpty(m_pendingAnimationName))
                        {
                            // A pending request runs once the animator exists; pending node flags
                            // are applied as well, with or without a pending animation.
                            Play(m_pendingAnimationName, -1, m_pendingAnimationReverseFlag, m_pendingAnimationFrame);
                        }

                        if (m_pendingNodes0 != uint.MaxValue || m_pendingNodes1 != uint.MaxValue)
                            m_abiPrefab.EnableNodes(m_pendingNodes0,m_pendingNodes1);
                    }
                    else
                    {
                        // Geometry without children gets no animator, so Play and Blend keep
                        // storing requests as pending.
                        m_animator = null;
                    }
                }
            }

            return m_abiPrefab.gameObject;
        }

        return null;
    }

    public void Update()
    {
        // Unity's object test, which is also false for a destroyed component.
        if (m_animator)
        {
            m_animator.Sample();
        }
    }
	

	void CreateDisplayObject(LevelData.AbiEntry anEntry)
	{
		// m_abiPrefab stays null if instantiation yields nothing; LateInit and
		// GetOrConstructAbiInstance try again.
		GameObject prefabDisplay = GameToUnity.InstantiateAbiInstancePrefab(anEntry);
		m_abiPrefab = prefabDisplay != null ? prefabDisplay.GetComponent<AbiInstance>() : null;
	}

	/*  Animation iteration logic */
	public void Play(string aName, int anIndex, bool aReverseFlag, float aStartFrame)
	{
        // Without an animator the request is stored for GetDisplayObject, and no other state
        // changes.
        if(m_animator == null)
        {
            m_pendingAnimationName = aName;
            m_pendingAnimationReverseFlag = aReverseFlag;
            m_pendingAnimationFrame = aStartFrame;
            return;
        }
        m_animationStartedAt = OriginalGame.s_mainLoopUpdateIndex;
		m_lastState = m_animator.Play(aName);
		m_lastReverseFlag = aReverseFlag;
		if (m_lastState != null)
		{
            float aDuration = m_lastState.m_clipLength;

            //clamp the start to just before the end of the clip
            float startTime = aStartFrame / FRAMERATE;
            // For example, frame 50 in a 1.5 s clip is 2.0 s, which is at least the length, so the
            // start becomes 1.5 − 1/60 ≈ 1.483 s.
            if (startTime >= aDuration)
                startTime = aDuration - (1f / 60);

            
            // Reverse play sets a negative speed and mirrors the start about the clip length, so
            // start frame 10 in a 1.5 s clip becomes 1.5 − 0.4 = 1.1 s. Forward play with a start
            // frame of 0 or less leaves the time where the animator's Play put it.
            if (aReverseFlag)
			{
                startTime = aDuration - startTime;

				m_lastState.SetPlaySpeed(-1);
				m_lastState.SetTime(startTime);
			}
			else if (aStartFrame > 0)
			{
				m_lastState.SetTime(startTime);
			}

			// A negative index means the caller gave only a name.
			if (anIndex < 0)
			{
				anIndex = (int)CInfoAnim.ENUMSEC_FindByName(aName, false);
			}

			m_lastClipIndex = anIndex;
        }
	}

	/// <summary>
	/// Maps the sequence index to its clip name through the conversion table and passes the index
	/// along, so no name lookup is needed; the index must lie within the table.
	/// </summary>
	public void Play(int anAnimIndex, bool aReverseFlag, float aStartFrame)
	{
		Play(CInfoAnim.s_TablaConversionSecuencias[anAnimIndex], anAnimIndex, aReverseFlag, aStartFrame);
	}

	//anAnimIndex=-1 is not a valid animation
	public void Blend(int anAnimIndex, string aName, bool aReverseFlag, float aTime, float aStartFrame)
	{
        // Without an animator the request is stored as pending, and GetDisplayObject later starts
        // it through Play instead of a cross-fade.
        if (m_animator == null)
        {
            m_pendingAnimationName = aName;
            m_pendingAnimationReverseFlag = aReverseFlag;
            m_pendingAnimationFrame = aTime;
            return;
        }

        // Cross-fades over aTime seconds; neither start time nor play speed is set here, so
        // aReverseFlag only affects a later RefreshAnim.
        m_lastState = m_animator.CrossFade(aName, aTime);
		m_lastReverseFlag = aReverseFlag;
        
		if (m_lastState != null)
		{
			if (anAnimIndex < 0)
			{
				anAnimIndex = (int)CInfoAnim.ENUMSEC_FindByName(aName, false);
			}

			m_lastClipIndex = anAnimIndex;
		}
	}//!Blend()

	/// <summary>
	/// Resolves the clip name through the conversion table, as Play does for an index.
	/// </summary>
	public void Blend(int anAnimIndex, bool aReverseFlag, float aTime, float aStartFrame)
	{
		Blend(anAnimIndex, CInfoAnim.s_TablaConversionSecuencias[anAnimIndex], aReverseFlag, aTime, aStartFrame);
	}

    public void ForceUpdate()
    {
        if (m_animator != null)
        {
            if (m_animator.m_Playable != null)
            {
                m_animator.m_Playable.m_runThisFrame = true;
            }
        }
    }

    //needed by some flows to check if an animation is still playing or done
    public bool IsPlaying()
    {
        if (m_animator != null && m_animator.isPlaying)
            return true;

        return false;
    }

    public bool HasStartedNewAnim()
	{
        // True only during the same main loop update index as the last Play that reached the
        // animator.
        return m_animationStartedAt == OriginalGame.s_mainLoopUpdateIndex;
	}

    public AbiInstance GetAbiInstance()
    {
        return m_abiPrefab;
    }

    //force instance creation when it does not exist anymore
    public AbiInstance GetOrConstructAbiInstance()
    {
        if (m_abiPrefab == null || m_abiPrefab.transform.childCount == 0)
        {
            if (m_abiPrefab == null && m_animObject != null)
                CreateDisplayObject(m_animObject.GetAbiEntry());
            this.GetDisplayObject(true);
        }
        return m_abiPrefab;
    }
}
