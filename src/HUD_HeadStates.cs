/*
 * Shows one allied soldier's head in the HUD by switching among head variant objects and driving
 * the active variant's Animator. Setting ActiveHeadState turns on only the HeadStates entry whose
 * index equals the appearance value and caches that entry's Animator. OnEnable reads the starting
 * appearance from GameHudFaces and registers for AppearanceChanged callbacks; OnDisable
 * unregisters. The IGameFace methods act only when the character id matches m_alliedSoldierId.
 * Update keeps an idle animation looping when m_playIdleLoop is set, and switches to the last head
 * variant once the soldier's health reads below zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class HUD_HeadStates : MonoBehaviour, IGameFace
{
    public IdAliado.Val m_alliedSoldierId;

    /// <summary>
    /// Play uses these as state-name hashes, so each must match a state on layer 0 of the head's
    /// Animator.
    /// </summary>
    private static readonly int AnimTriggerStill       = Animator.StringToHash( "Still" );
    private static readonly int AnimTriggerAffirmative = Animator.StringToHash( "Affirmative" );
    private static readonly int AnimTriggerEffort      = Animator.StringToHash( "Effort" );
    private static readonly int AnimTriggerInjured     = Animator.StringToHash( "Injured" );
    private static readonly int AnimTriggerNegative    = Animator.StringToHash( "Negative" );
    private static readonly int AnimTriggerRestless    = Animator.StringToHash( "Restless" );
    private static readonly int AnimTriggerTalk        = Animator.StringToHash( "Talk" );

    /// <summary>
    /// The order must match TAspectosCaras3D's values, because the setter casts the appearance to
    /// an index. Update treats the last entry as the dead head.
    /// </summary>
    [Tooltip("Normal, Drowned, Frozen, Injured, VeryInjured, Dead")]
    public List<GameObject> HeadStates;
    public TAspectosCaras3D ActiveHeadState
    {
        get => m_activeHeadState;
        set
        {
            m_activeHeadState = value;
            // For example, an appearance with value 2 turns on HeadStates[2] and turns off the
            // others; null entries are skipped.
            var stateIdx = (int) m_activeHeadState;
            for ( var i = 0; i < HeadStates.Count; ++i )
            {
                var state = HeadStates[i];
                if (state)
                {
                    state.SetActive(i == stateIdx);
                }
            }
            
            // An out-of-range value leaves every head off and keeps the previous Animator.
            if (stateIdx < HeadStates.Count)
            {
                m_activeHead = HeadStates[stateIdx];
                if (m_activeHead)
                {
                    ActiveAnimator = m_activeHead.GetComponent<Animator>();
                }
            }
        }
    }

    [HideInInspector]
    public Animator ActiveAnimator;
    
    private TAspectosCaras3D m_activeHeadState;
    private GameObject m_activeHead;
    private int m_activeAnimation;
    private bool m_isBillboard;

    [HideInInspector]
    public bool m_playIdleLoop;

    public void Awake()
    {
        // Only children active at Awake are affected, since GetComponentsInChildren without
        // includeInactive skips inactive objects.
        var children = GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (var child in children)
        {
            child.receiveShadows = false;
        }
    }

    private void OnEnable()
    {
        var hudFaces = GameHudFaces.Instance();
        if (hudFaces != null)
        {
            ActiveHeadState = hudFaces.GetFaceAppearance(m_alliedSoldierId);
        
            // Register to get appearances updates
            hudFaces.AddFaceHandler(this);
        }
        else
        {
            ActiveHeadState = TAspectosCaras3D.ASPECTO_CARA_NORMAL;
        }
        
        // Throws if HeadStates is empty.
        if (HeadStates[0] != null && !HeadStates[0].activeSelf)
        {
            // Always enable the first so we can start playing the animations constantly
            HeadStates[0].SetActive(true);
        }

        // This runs after ActiveHeadState was set, so the chosen head is applied again below.
        for (var i = 1; i < HeadStates.Count; ++i)
        {
            if (HeadStates[i] != null)
            {
                HeadStates[i].SetActive(false);
            }
        }

        ActiveHeadState = m_activeHeadState;
    }

    void OnDisable()
    {
        var hudFaces = GameHudFaces.Instance();
        if (hudFaces != null)
        {
            hudFaces.RemoveFaceHandler(this);
        }
    }

    public void AppearanceChanged( IdAliado.Val aCharacterId, TAspectosCaras3D anAppearance)
    {
        if(aCharacterId == m_alliedSoldierId)
        {
            // Skipping an unchanged appearance avoids toggling the same objects again.
            if (anAppearance != ActiveHeadState)
            {
                ActiveHeadState = anAppearance;
            }
        }
    }
    
    /// <summary>
    /// Searches the active controller's clips for the mapped state name. It returns 0 for another
    /// character or when no clip has that name.
    /// </summary>
    public float GetAnimationDuration(
        IdAliado.Val            aCharacterId, 
    FaceAnimationIndex anAnimationIndex)
    {
        if (aCharacterId == m_alliedSoldierId)
        {
            string animationName = GetAnimationString( anAnimationIndex );
            if (animationName != null)
            {
                AnimationClip[] clips = ActiveAnimator.runtimeAnimatorController.animationClips;
                if (clips != null)
                {
                    for (int i = 0; i < clips.Length; ++i)
                    {
                        if (clips[i].name == animationName)
                        {
                            return clips[i].length;
                        }
                    }
                }
            }
        }

        return 0;
    }

    public bool IsPlayingAnimation(IdAliado.Val aCharacterId)
    {
        if (aCharacterId == m_alliedSoldierId && ActiveAnimator != null)
        {
            var animStateInfo = ActiveAnimator.GetCurrentAnimatorStateInfo(0);
            // normalizedTime counts loops, so a looping state reads as finished after its first
            // pass.
            return animStateInfo.normalizedTime < 1;
        }

        return false;
    }
    
    public void PlayAnimation( 
        IdAliado.Val            aCharacterId, 
        FaceAnimationIndex anAnimationIndex)
    {
        if (aCharacterId == m_alliedSoldierId && ActiveAnimator != null)
        {
            m_activeAnimation = GetAnimationHash( anAnimationIndex );
            if (m_activeAnimation != 0)
            {
                // Restarts the state from time 0 on layer 0.
                ActiveAnimator.Play(m_activeAnimation, 0, 0f);
            }
        }
    }

    public void StopAnimation( IdAliado.Val aCharacterId)
    {
        if (aCharacterId == m_alliedSoldierId && ActiveAnimator != null)
        {
            ActiveAnimator.StopPlayback();
        }
    }

    /// <summary>
    /// Forces LOD 1 on every head variant that has an LODGroup; -1 returns it to automatic LOD
    /// selection.
    /// </summary>
    public void ShowBillboard( bool value)
    {
        foreach ( GameObject lod in HeadStates )
        {
            if (lod)
            {
                LODGroup lodGroup = lod.GetComponent<LODGroup>();
                if (lodGroup)
                    lodGroup.ForceLOD(value ? 1 : -1);
            }
        }
    }
    
    /// <summary>
    /// Unknown indices log a warning and fall back to Still. Keep this in step with
    /// GetAnimationString.
    /// </summary>
    private static int GetAnimationHash( FaceAnimationIndex anAnimationIndex )
	{
		switch( anAnimationIndex )
		{
		case FaceAnimationIndex.STILL:
			return AnimTriggerStill;
		case FaceAnimationIndex.RESTLESS:
			return AnimTriggerRestless;
		case FaceAnimationIndex.TALK:
			return AnimTriggerTalk;
		case FaceAnimationIndex.AFFIRMATIVE:
			return AnimTriggerAffirmative;
		case FaceAnimationIndex.EFFORT:
			return AnimTriggerEffort;
		case FaceAnimationIndex.INJURED:
			return AnimTriggerInjured;
		case FaceAnimationIndex.NEGATIVE:
			return AnimTriggerNegative;
		}
		Debug.LogWarning( "ERROR: Unknown animation index " + anAnimationIndex );
		return AnimTriggerStill;
	}
    
    /// <summary>
    /// Same mapping as GetAnimationHash, but it returns the names used to match clip names.
    /// </summary>
    private static string GetAnimationString( FaceAnimationIndex anAnimationIndex )
	{
		switch( anAnimationIndex )
		{
		case FaceAnimationIndex.STILL:
			return "Still";
		case FaceAnimationIndex.RESTLESS:
			return "Restless";
		case FaceAnimationIndex.TALK:
			return "Talk";
		case FaceAnimationIndex.AFFIRMATIVE:
			return "Affirmative";
		case FaceAnimationIndex.EFFORT:
			return "Effort";
		case FaceAnimationIndex.INJURED:
			return "Injured";
		case FaceAnimationIndex.NEGATIVE:
			return "Negative";
		}
		Debug.LogWarning( "ERROR: Unknown animation index " + anAnimationIndex );
		return "Still";
	}
    
    #region Update
    private void Update()
    {
        if (m_playIdleLoop && ActiveAnimator != null)
        {
            // Play idle if not already playing any
            if (!IsPlayingAnimation(m_alliedSoldierId))
            {
                PlayAnimation(m_alliedSoldierId, FaceAnimationIndex.STILL);
            }
        }

        // The death check runs only when a ConsoleInteractionHandler instance exists.
        if (ConsoleInteractionHandler.Instance != null)
        {
            // True only for a negative percentage: -5 gives -0.05, which counts as dead, while 0
            // does not.
            var isDead = UnityToGame.GetCharacterHealthPercentage(m_alliedSoldierId) * 0.01f < 0f;
            var dontUpdate = OriginalGame.IsLoading();
            if (isDead && !dontUpdate)
            {
                for (int i = 0; i < HeadStates.Count; i++)
                {
                    // Every head except the last is switched off on each frame. The last is
                    // switched on once, and the render cameras are refreshed only on that change.
                    if (i != (HeadStates.Count - 1))
                    {
                        HeadStates[i].SetActive(false);
                    }
                    else if (!HeadStates[i].activeSelf)
                    {
                        HeadStates[i].SetActive(true);
                        HUD_CharacterSelect.Instance().RefreshSmallRenderCameras();
                    }
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Sets the idle loop flag and starts Still right away instead of waiting for the next Update.
    /// </summary>
    public static void SetToPlayIdle(GameObject anObject)
    {
        var headStates = anObject.GetComponent<HUD_HeadStates>();
        if (headStates != null)
        {
            headStates.m_playIdleLoop = true;
        }
        

        if (headStates != null && headStates.ActiveAnimator != null)
        {
            // Play idle if not already playing any
            if (!headStates.IsPlayingAnimation(headStates.m_alliedSoldierId))
            {
                headStates.PlayAnimation(headStates.m_alliedSoldierId, FaceAnimationIndex.STILL);
            }
        }
    }
}
