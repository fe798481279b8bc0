/*
 * Builds a sequence table indexed like CInfoAnim's conversion table and answers lookups and link
 * or loop changes on it. Each clip of the entry with a non-negative sequence index fills that slot
 * with its upper-case name and frame count, and other slots stay null. Name lookups go through
 * CInfoAnim, and the Set methods check bounds and null slots before writing.
 */
using System;
using Unity.Mathematics;
using UnityEngine;

public class CGestorSecuencias
{
    string m_name = "<NOT SET>";
    CSecuenciaAnimacion[] m_animations;

    public CGestorSecuencias(LevelData.AbiEntry anEntry)
    {
        if (anEntry != null)
        {
            m_name = anEntry.m_name;
            // Sized to the whole conversion table, so slots without a clip remain null.
            m_animations = new CSecuenciaAnimacion[CInfoAnim.s_TablaConversionSecuencias.Length];

            for (int i = 0; i < anEntry.m_animations.Length; ++i)
            {
                int secIdx = anEntry.m_animationIndex[i];
                if (secIdx >= 0)
                {
                    AnimationClip clip = anEntry.m_animations[i];

                    string pszName = clip.name.ToUpperInvariant();
                    // Frames are floored at FRAMERATE, so a 2.0 s clip gives 50 and a 1.99 s clip
                    // gives 49.
                    uint uFotogramas = (uint)math.floor(clip.length * CControladorAnimacion3d.FRAMERATE);

                    //not set currently
                    uint uEnlazaCon = 0;
                    uint uEnlazadaPor = 0;
                    // Flags of 0 leave every sequence non-looping until SetLoopSecuencia, and the
                    // controller reads IsLoop when assigning wrap modes.
                    uint Flags = 0;

                    //this is not set either, nothing is using this data anyway
                    TVector3 v3Chao = TVector3.Zero;
                    m_animations[secIdx] = new CSecuenciaAnimacion();
                    m_animations[secIdx].Init(pszName, uEnlazaCon, uEnlazadaPor, uFotogramas, Flags, v3Chao);
                }
            }
        }
    }

    public CSecuenciaAnimacion GetSeqByIdx(uint nSeq)
    {
        // A null entry leaves the table null, so counts are 0 and lookups return null; unlike
        // GetSeqByName, an index past the table throws here.
        if (m_animations == null)
            return null;

        return m_animations[nSeq];
    }

    public CSecuenciaAnimacion GetSeqByName(string pszSeq)
    {
        if (m_animations != null)
        {
            uint seqIdx = GetNSeqByName(pszSeq);
            if (seqIdx < m_animations.Length)
                return m_animations[seqIdx];
        }

        return null;
    }

    public uint GetNSeqByName(string pszSeq)
    {
        return CInfoAnim.ENUMSEC_FindByName(pszSeq, false);
    }

    public uint GetSeqIdx(CSecuenciaAnimacion pSeq)
    {
        if (m_animations != null)
        {
            for (int i = 0; i < m_animations.Length; ++i)
            {
                if (pSeq == m_animations[i])
                    return (uint)i;
            }
        }

        // Also 0 when the sequence is not found, which cannot be told apart from slot 0.
        return 0;
    }

    public uint GetCantSecuencias()
    {
        if (m_animations == null)
            return 0;

        return (uint)m_animations.Length;
    }

    public bool SetNextSecuencia(uint uSec, uint uSecPosterior)
    {
        // An index past the table, like a null slot, is skipped.
        if (uSec < GetCantSecuencias() && m_animations[uSec] != null)
        {
            m_animations[uSec].SetNextSecuencia(uSecPosterior);
        }

        // The result is true whether or not a link was written.
        return true;
    }

    public bool SetPrevSecuencia(uint uSec, uint uSecAnterior)
    {
        if (uSec < GetCantSecuencias() && m_animations[uSec] != null)
        {
            m_animations[uSec].SetPrevSecuencia(uSecAnterior);
        }

        return true;
    }

    public bool SetLoopSecuencia(uint uSec, bool bLoop)
    {
        if (uSec < GetCantSecuencias())
        {
            if (m_animations[uSec] != null)
            {
                m_animations[uSec].SetLoop(bLoop);
            }
            // The change is logged for any index in range, even when its slot is null.
            Logging.AnimLoop(m_name, CInfoAnim.s_TablaConversionSecuencias[uSec], bLoop);
        }
        return true;
    }

    public bool SetNextSecuencia(string pszSeq, string pszSecPosterior)
    {
        uint uSec = GetNSeqByName(pszSeq);
        uint uSecPos = GetNSeqByName(pszSecPosterior);

        return SetNextSecuencia(uSec, uSecPos);
    }

    public bool SetPrevSecuencia(string pszSeq, string pszSecAnterior)
    {
        uint uSec = GetNSeqByName(pszSeq);
        uint uSecAnt = GetNSeqByName(pszSecAnterior);

        return SetPrevSecuencia(uSec, uSecAnt);
    }

    public bool SetLoopSecuencia(string pszSeq, bool bLoop)
    {
        uint uSec = GetNSeqByName(pszSeq);

        return SetLoopSecuencia(uSec, bLoop);
    }
}
