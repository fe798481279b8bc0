/*
 * Represents one character's face animation. Init turns an ABI file name into a sequence token
 * and, from that, a character id. Frame counts and appearance changes then go to the GameHudFaces
 * singleton for that character. Drawing and playback do nothing here, and the zoom given to
 * AvanzaAnimacion is only stored.
 */
using UnityEngine;
using System.Collections.Generic;

public class CSecuencia3D
{
    private CDatosAnimacion3d m_pDatosAnimacion;
    private IdAliado.Val m_characterId;

    /// <summary>
    /// Case-sensitive table from animation name to animation id, read by GetAnimationIdForName.
    /// </summary>
    private static readonly Dictionary<string, int> s_animationLookupList = new Dictionary<string, int>
    {
        { "QUIETO", (int)ANIM_CARACTER.QUIETO },
        { "INQUIETO", (int)ANIM_CARACTER.INQUIETO },
        { "HABLAR", (int)ANIM_CARACTER.HABLAR },
        { "AFIRMACION", (int)ANIM_CARACTER.AFIRMACION },
        { "ESFUERZO", (int)ANIM_CARACTER.ESFUERZO },
        { "HERIDO", (int)ANIM_CARACTER.HERIDO },
        { "NEGACION", (int)ANIM_CARACTER.NEGACION },
        { "SIGILO", (int)ANIM_CARACTER.SIGILO }
    };

    private float m_scale = 1f;

    private static readonly string[] TablaNombreAspectosCaras3D =
    {
        "Normal",
        "Ahogado",
        "Congelado",
        "Herido",
        "Muy_Herido"
    };

    // Métodos de la interfaz
    public int Init(string _pszAbi, string _pszAbiDir = null)
    {
        // With an empty name or with 3D faces off, nothing is set and m_characterId keeps its
        // default; the call still returns 0.
        if (!string.IsNullOrEmpty(_pszAbi) && Globals.g_pPreferencias.GetConCaras3D())
        {
            string pszPathAbiFile = "";
            if (_pszAbiDir != null)
            {
                pszPathAbiFile = string.Format(
                    System.Globalization.CultureInfo.InvariantCulture,
                    "{0}{1}", _pszAbiDir, _pszAbi
                );
            }
            else
            {
                pszPathAbiFile = string.Format(
                    System.Globalization.CultureInfo.InvariantCulture,
                    "{0}", _pszAbi
                );
            }

            // Only the bare file name, without directory or extension, is used as the sequence
            // token.
            string pszAbiTemp = System.IO.Path.GetFileNameWithoutExtension(pszPathAbiFile);
            TIdSecuencia3D idSecuencia = (TIdSecuencia3D)TablaSecuencias3D.GetIdSecuencia3DPorToken(pszAbiTemp);
            m_characterId = TablaAnimsCarasInterfaz.GetCharacterIdFromFaceId(idSecuencia);

            m_pDatosAnimacion = null;
        }
        return 0;
    }
    public void End()
    {
    }
    public bool IsOk()
    {
        return true;
    }
    public void Draw(CRenderContext prc, TVectorI2 vOffset, int iAncho, int iAlto)
    {
        return;
    }
    public void AvanzaAnimacion(float fZoom)
    {
        if (m_scale != fZoom)
        {
            m_scale = fZoom;
        }
    }
    public static int GetAnimationIdForName(string aName)
    {
        int value;
        if (s_animationLookupList.TryGetValue(aName, out value))
        {
            return value;
        }

        Debug.LogWarning("WARNING: Face animation not found " + aName);

        // Unknown names fall back to QUIETO after the warning, so callers always get a usable
        // animation id.
        return (int)ANIM_CARACTER.QUIETO;
    }

    public uint GetAnimationFrames(uint anIndex)
    {
        // Duration times 25, truncated toward zero: 2.0 gives 50 frames, and 1.99 gives 49.
        return (uint)(GameHudFaces.Instance().GetAnimationDuration(m_characterId, (FaceAnimationIndex)anIndex) * 25.0f);
    }

    public void Play(uint anIndex)
    {
        return;
    }
    public bool SetMaterial_Aspecto(string psName)
    {
        // A name matching the table at position i applies appearance i; for example, Herido is 3.
        // An unmatched name changes nothing and still returns true.
        for (int i = 0; i < TablaNombreAspectosCaras3D.Length; i++)
        {
            if (Base.stricmp(psName, TablaNombreAspectosCaras3D[i]) == 0)
            {
                return SetMaterial_Aspecto(i);
            }
        }
        bool bAspecto = true;
        return bAspecto;
    }

    public bool SetMaterial_Aspecto(int iIndice)
    {
        GameHudFaces.Instance().SetFaceAppearance(m_characterId, (TAspectosCaras3D)iIndice);
        return true;
    }
}
