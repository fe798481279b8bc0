/*
 * A terminal button built from several bitmap "sequences": Init loads each sequence's normal,
 * mask, selected and blocked bitmaps from a library, reads an optional letter offset from the
 * layout, and then initialises the base window. After that, the setters change the shared m_Info
 * record, which the size and hit-test overrides read back. Getting and setting the whole state
 * through TInfoVentanaControlTerminal lets a button's look be copied between windows. End and a
 * failed Init both drop the sequence table before the base window is ended.
 */
using System;
using UnityEngine;

public class CVentanaControlTerminalBoton : CVentanaControlTerminal
{
    /// <summary>
    /// The number offsets are constants, while GetDrawPosNum applies its own fixed shifts of -2/0
    /// or -1/-1.
    /// </summary>
    private const int OFFSET_NUMERO_X = -5;

    private const int OFFSET_NUMERO_Y = -5;

    private bool m_bMulti;

    private bool m_bHundido;

    private int m_iXLetra;

    private int m_iYLetra;

    /// <summary>
    /// Holds the button's whole visible state: number, colour, sequences, lock, highlight and
    /// element id; the Info get/set overrides exchange it.
    /// </summary>
    private TInfoVentanaControlTerminal m_Info = new TInfoVentanaControlTerminal();

    /// <summary>
    /// Resets every field to the empty button: no number (-1), no sequences, sequence 0, not locked
    /// or lit, and ELEM_NULO.
    /// </summary>
    private void BorraVars()
    {
        m_Info.iNumero = -1;
        m_Info.bNumRojo = false;
        m_Info.pTablaSecuencias = null;
        m_Info.iNumSecuencias = 0;
        m_Info.iSecuenciaActual = 0;
        m_Info.bBloqueado = false;
        m_Info.bIluminado = false;
        m_Info.IdElem = IdElem.Val.ELEM_NULO;
        m_bMulti = false;
        m_bHundido = false;
        m_iXLetra = 0;
        m_iYLetra = 0;
    }

    /// <summary>
    /// With flag 1 set, the anchor moves to the rectangle's centre; e.g. a 40x20 rect at (100,50)
    /// gives (120,60).
    /// </summary>
    private TVectorI2 GetDrawPos()
    {
        TRect rect = V_GetRect();
        int posX = rect.x;
        int posY = rect.y;
        if (m_Flags.IsSet(1u))
        {
            posX += rect.w >> 1;
            posY += rect.h >> 1;
        }
        return new TVectorI2(posX, posY);
    }

    /// <summary>
    /// Single buttons shift the number 2 pixels left; multi buttons shift it 1 left and 1 up. Both
    /// start from the rect origin.
    /// </summary>
    private TVectorI2 GetDrawPosNum(string pszNum)
    {
        TRect rect = V_GetRect();
        int x = rect.x;
        int y = rect.y;
        if (!m_bMulti)
        {
            x -= 2;
        }
        else
        {
            x--;
            y--;
        }
        return new TVectorI2(x, y);
    }

    /// <summary>
    /// Adds the letter offset read in Init to the rect origin. The optional displacement adds
    /// (1,2), for example on a pressed look.
    /// </summary>
    private TVectorI2 GetDrawPosTecla(string pszNum, bool bConDesplazamiento)
    {
        TRect rect = V_GetRect();
        int posX = rect.x + m_iXLetra;
        int posY = rect.y + m_iYLetra;
        if (bConDesplazamiento)
        {
            posX++;
            posY += 2;
        }
        return new TVectorI2(posX, posY);
    }

    /// <summary>
    /// Same as GetDrawPosTecla, but the displacement is (2,2).
    /// </summary>
    private TVectorI2 GetDrawPosTeclaGrupoGlobal(string pszNum, bool bConDesplazamiento)
    {
        TRect rect = V_GetRect();
        int posX = rect.x + m_iXLetra;
        int posY = rect.y + m_iYLetra;
        if (bConDesplazamiento)
        {
            posX += 2;
            posY += 2;
        }
        return new TVectorI2(posX, posY);
    }

    public CVentanaControlTerminalBoton()
    {
    }

    public int Init(CControlTerminal pControlTerminal, CMsb pMsbLayout, TInfoBmpsBotones pInfoBmps)
    {
        return Init(pControlTerminal, pMsbLayout, pInfoBmps, bMulti: false);
    }

    /// <summary>
    /// End and BorraVars come first, so calling Init again starts from an empty button. Only
    /// base.Init can make the result non-zero; a bitmap name that fails to resolve just leaves that
    /// slot null.
    /// </summary>
    public int Init(CControlTerminal pControlTerminal, CMsb pMsbLayout, TInfoBmpsBotones pInfoBmps, bool bMulti)
    {
        End();
        BorraVars();
        m_bMulti = bMulti;
        int result = 0;
        if (pInfoBmps != null)
        {
            // The library is inserted before any of the sequence bitmap names are looked up.
            InsertaGRL(pInfoBmps.pszLibreria);
            m_Info.JVKey = TJVKey.JVK_NINGUNA;
            m_Info.iNumSecuencias = pInfoBmps.iNumSecuencias;
            m_Info.pTablaSecuencias = Arrays.NewArray<TInfoSecuenciaVentanaControlTerminal>(m_Info.iNumSecuencias);
            TInfoSecuenciaBoton[] pTablaSecuencias = pInfoBmps.pTablaSecuencias;
            for (int i = 0; i < m_Info.iNumSecuencias; i++)
            {
                m_Info.pTablaSecuencias[i].pBNormal = FindBitmap(pTablaSecuencias[i].pszBmpNormal);
                m_Info.pTablaSecuencias[i].pBMascara = FindBitmap(pTablaSecuencias[i].pszBmpMascara);
                m_Info.pTablaSecuencias[i].pBSelec = FindBitmap(pTablaSecuencias[i].pszBmpSeleccionado);
                m_Info.pTablaSecuencias[i].pBBloqueado = FindBitmap(pTablaSecuencias[i].pszBmpBloqueado);
                _ = m_Info.pTablaSecuencias[i].pBNormal;
            }
        }
        if (result == 0)
        {
            // "TLE" names a letter position kept by the terminal. Entry 0 gives the x offset and
            // entry 1 the y offset, and any missing part leaves that offset at 0.
            string nombreLetra = pMsbLayout.FindKeyedStr("TLE", "");
            if (nombreLetra.Length > 0)
            {
                CMsb cMsb = pControlTerminal.GetTerminal().FindMsbOfPosLetra(nombreLetra);
                if (cMsb != null)
                {
                    CMsb cMsb2 = cMsb.GetByIndex(0);
                    if (cMsb2 != null)
                    {
                        m_iXLetra = cMsb2.GetInt();
                    }
                    cMsb2 = cMsb.GetByIndex(1);
                    if (cMsb2 != null)
                    {
                        m_iYLetra = cMsb2.GetInt();
                    }
                }
            }
        }
        if (result == 0)
        {
            result = base.Init(pControlTerminal, pMsbLayout);
        }
        // On failure the sequence table is released and the base ended, so the object is left
        // uninitialised.
        if (result != 0)
        {
            LiberaVars();
            base.End();
        }
        return result;
    }

    /// <summary>
    /// Only an initialised window is torn down, so End is safe to call before Init and more than
    /// once.
    /// </summary>
    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    public override void Draw(CRenderContext prc)
    {
    }

    public void SetIluminado(bool bIluminado)
    {
        // Keeps flag 0x20000, the FL_ILUMINADO value, in step with the lit state stored in m_Info.
        m_Flags.Actualizar(131072u, bIluminado);
        m_Info.bIluminado = bIluminado;
    }

    /// <summary>
    /// An index outside the table is ignored. With 3 sequences, 0 to 2 are accepted and 3 or -1
    /// leave the current one unchanged.
    /// </summary>
    public void SetSecuencia(int iSecuencia)
    {
        if (iSecuencia >= 0 && iSecuencia < m_Info.iNumSecuencias)
        {
            m_Info.iSecuenciaActual = iSecuencia;
        }
    }

    public void SetNumero(int iNumero)
    {
        m_Info.iNumero = iNumero;
    }

    public void SetRojo(bool bRojo)
    {
        m_Info.bNumRojo = bRojo;
    }

    public void SetTecla(TJVKey JVKey)
    {
        m_Info.JVKey = JVKey;
    }

    public override void SetIdElem(IdElem.Val IdElem)
    {
        m_Info.IdElem = IdElem;
    }

    /// <summary>
    /// The lock is stored both in m_Info and in the base class's m_bBloqueado field.
    /// </summary>
    public void SetBloqueado(bool bBloqueado)
    {
        m_Info.bBloqueado = bBloqueado;
        m_bBloqueado = bBloqueado;
    }

    public virtual void SetBotonHundido(bool bHundido)
    {
        m_bHundido = bHundido;
    }

    /// <summary>
    /// Copies into the caller's object and always reports success.
    /// </summary>
    public override bool GetInfoVentanaControlTerminal(TInfoVentanaControlTerminal pInfo)
    {
        pInfo.CopyFrom(m_Info);
        return true;
    }

    /// <summary>
    /// When the sequence count is unchanged, the existing table is kept; otherwise a table of the
    /// new size is made, or null for zero. After CopyFrom the table reference is put back to this
    /// local one, so entries are copied one by one rather than taking the caller's array. This
    /// assumes pInfo has at least iNumSecuencias entries.
    /// </summary>
    public override void SetInfoVentanaControlTerminal(TInfoVentanaControlTerminal pInfo)
    {
        TInfoSecuenciaVentanaControlTerminal[] tablaSecuencias = null;
        if (m_Info.iNumSecuencias != pInfo.iNumSecuencias)
        {
            m_Info.pTablaSecuencias = null;
            if (pInfo.iNumSecuencias != 0)
            {
                tablaSecuencias = Arrays.NewArray<TInfoSecuenciaVentanaControlTerminal>(pInfo.iNumSecuencias);
            }
        }
        else
        {
            tablaSecuencias = m_Info.pTablaSecuencias;
        }
        m_Info.CopyFrom(pInfo);
        m_Info.pTablaSecuencias = tablaSecuencias;
        if (m_Info.pTablaSecuencias != null && m_Info.iNumSecuencias != 0)
        {
            for (int i = 0; i < m_Info.iNumSecuencias; i++)
            {
                m_Info.pTablaSecuencias[i].CopyFrom(pInfo.pTablaSecuencias[i]);
            }
        }
    }

    /// <summary>
    /// The button's own element help takes priority, and the owning control's element is the
    /// fallback. If neither has help, szCadena is left as it was.
    /// </summary>
    public override void GetTextoAyuda(ref string szCadena)
    {
        if (AyudaBichos.ObtenerAyudaElem(m_Info.IdElem) != null)
        {
            szCadena = AyudaBichos.ObtenerAyudaElem(m_Info.IdElem);
        }
        else if (AyudaBichos.ObtenerAyudaElem(m_pControlTerminal.GetIdElem()) != null)
        {
            szCadena = AyudaBichos.ObtenerAyudaElem(m_pControlTerminal.GetIdElem());
        }
    }

    /// <summary>
    /// A hit needs a valid current sequence with a normal bitmap whose texel at (iX,iY) is not
    /// transparent.
    /// </summary>
    protected override bool BitmapActualContiene(int iX, int iY)
    {
        if (m_Info.iSecuenciaActual < m_Info.iNumSecuencias && m_Info.pTablaSecuencias[m_Info.iSecuenciaActual].pBNormal != null && !m_Info.pTablaSecuencias[m_Info.iSecuenciaActual].pBNormal.EsTexelTransparente((uint)iX, (uint)iY))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the widest normal, mask or selected bitmap across all sequences; blocked bitmaps are
    /// not counted. The unsigned post-decrement visits n-1 down to 0 and returns 0 for no
    /// sequences. Widths 32 and 40 give 40.
    /// </summary>
    protected override uint GetWidth()
    {
        uint width = 0u;
        uint iSecuencia = (uint)m_Info.iNumSecuencias;
        while (iSecuencia-- != 0)
        {
            if (m_Info.pTablaSecuencias[iSecuencia].pBNormal != null)
            {
                width = Math.Max(width, m_Info.pTablaSecuencias[iSecuencia].pBNormal.GetWidth());
            }
            if (m_Info.pTablaSecuencias[iSecuencia].pBMascara != null)
            {
                width = Math.Max(width, m_Info.pTablaSecuencias[iSecuencia].pBMascara.GetWidth());
            }
            if (m_Info.pTablaSecuencias[iSecuencia].pBSelec != null)
            {
                width = Math.Max(width, m_Info.pTablaSecuencias[iSecuencia].pBSelec.GetWidth());
            }
        }
        return width;
    }

    /// <summary>
    /// Same scan as GetWidth, using heights.
    /// </summary>
    protected override uint GetHeight()
    {
        uint height = 0u;
        uint iSecuencia = (uint)m_Info.iNumSecuencias;
        while (iSecuencia-- != 0)
        {
            if (m_Info.pTablaSecuencias[iSecuencia].pBNormal != null)
            {
                height = Math.Max(height, m_Info.pTablaSecuencias[iSecuencia].pBNormal.GetHeight());
            }
            if (m_Info.pTablaSecuencias[iSecuencia].pBMascara != null)
            {
                height = Math.Max(height, m_Info.pTablaSecuencias[iSecuencia].pBMascara.GetHeight());
            }
            if (m_Info.pTablaSecuencias[iSecuencia].pBSelec != null)
            {
                height = Math.Max(height, m_Info.pTablaSecuencias[iSecuencia].pBSelec.GetHeight());
            }
        }
        return height;
    }

    private void LiberaVars()
    {
        m_Info.pTablaSecuencias = null;
    }

    private enum AnonymousEnum
    {
        FL_ILUMINADO = 0x20000
    }
}
