/*
 * Holds one rail route read from a CMsb block: its name, a scenario id, a four-slot speed table, a
 * default speed type, its stops and a loop flag. Init fills these in and passes the scenario and
 * the default speed type to each CEscalaRail stop. Serialise writes and reads the same fields in
 * one fixed order.
 */
using System;

public class CRutaRail : ISavRWSerialise
{
    public enum TipoRuta
    {
        F_NULO = 0,
        F_LOOP = 1
    }

    public CRutaRail()
    {
        m_bOk = false;
    }

    /// <summary>
    /// Missing keys get defaults: a name from the automatic name creator with the prefix
    /// RUTA_RAIL_, scenario 0, and the derived speeds below. A null block only clears the fields.
    /// </summary>
    public void Init(CMsb pMsb)
    {
        BorraVars();
        if (pMsb != null)
        {
            m_sNombre = pMsb.FindKeyedStr("NOMBRE", "");
            if (m_sNombre.Length == 0)
            {
                CToken tNom = new CToken();
                Globals.g_pMundo.GetCreadorNombresAutomatico().GetName(tNom, "RUTA_RAIL_");
                m_sNombre = tNom.GetString();
            }
            var sEscenario = pMsb.FindKeyedStr("ESCENARIO", "");
            if (sEscenario.Length == 0)
            {
                m_iEscenario = 0;
            }
            else
            {
                // A named scenario is turned into an id by the world object.
                m_iEscenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(sEscenario);
            }

            m_fVelocidades[(int)CTipoVel.TTipo.VEL_NULA] = 0;
            // Each missing speed defaults to one more than the tier before it. With only
            // VEL_NORMAL = 3 given, VEL_RAPIDA becomes 4 and VEL_TURBO 5; with none given they are
            // 1, 2 and 3.
            m_fVelocidades[(int)CTipoVel.TTipo.VEL_NORMAL] = pMsb.FindKeyedFloat("VEL_NORMAL", 1.0f);
            m_fVelocidades[(int)CTipoVel.TTipo.VEL_RAPIDA] = pMsb.FindKeyedFloat("VEL_RAPIDA", m_fVelocidades[(int)CTipoVel.TTipo.VEL_NORMAL] + 1.0f);
            m_fVelocidades[(int)CTipoVel.TTipo.VEL_TURBO] = pMsb.FindKeyedFloat("VEL_TURBO", m_fVelocidades[(int)CTipoVel.TTipo.VEL_RAPIDA] + 1.0f);

            var sTipoVelDef = pMsb.FindKeyedStr("TIPO_VEL_DEFECTO", "");
            m_TipoVelDef = CTipoVel.GetTipoVelPorStr(sTipoVelDef);
            // If the lookup gives VEL_NULA it is replaced by VEL_NORMAL, so stops never receive
            // the null speed as their default.
            if (m_TipoVelDef == CTipoVel.TTipo.VEL_NULA) m_TipoVelDef = CTipoVel.TTipo.VEL_NORMAL;

            var pEscalas = pMsb.FindKey("ESCALAS");
            // Without ESCALAS the route has zero stops and a null array, yet it is still marked
            // OK.
            if (pEscalas != null && pEscalas.GetNumIndexed() > 0)
            {
                m_iCantEscalas = pEscalas.GetNumIndexed();
                m_paEscalas = Arrays.NewArray<CEscalaRail>(m_iCantEscalas);
                for (var i = 0; i < m_iCantEscalas; i++)
                {
                    m_paEscalas[i].Init(pEscalas.GetByIndex(i), m_iEscenario, m_TipoVelDef);
                }
            }

            bool bLoop = pMsb.FindKeyedBool("LOOP", false);
            // On a loop route, CRecPatrullaRail wraps back to stop 0 instead of finishing.
            if (bLoop) m_uFlags |= (uint)TipoRuta.F_LOOP;

            m_bOk = true;
        }
    }

    public void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    /// <summary>
    /// The speed table and m_bOk are not touched here.
    /// </summary>
    public void BorraVars()
    {
        m_paEscalas = null;
        m_sNombre = "";
        m_iEscenario = -1;
        m_TipoVelDef = CTipoVel.TTipo.VEL_NULA;
        m_iCantEscalas = 0;
        m_iEscenario = -1;
        m_uFlags = 0;
    }

    public void LiberaVars()
    {
        m_paEscalas = null;
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    #region Consultas

    public string GetNombreString()
    {
        return m_sNombre;
    }

    public int GetCantEscalas()
    {
        return m_iCantEscalas;
    }

    /// <summary>
    /// There is no range check, and with zero stops the array is null.
    /// </summary>
    public CEscalaRail GetEscala(int iNumEscala)
    {
        return m_paEscalas[iNumEscala];
    }

    /// <summary>
    /// The enum value is used directly as the index into the four-slot table.
    /// </summary>
    public float GetVel(CTipoVel.TTipo TipoVel)
    {
        return m_fVelocidades[(int)TipoVel];
    }
    #endregion

    #region Flags
    public bool TipoLoop()
    {
        return (m_uFlags & (uint)TipoRuta.F_LOOP) != 0;
    }
    #endregion

    #region Serializacion
    //----------------------------------------------------------------------
    public Int32 Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk)
        {
            // Reading and writing go through this same sequence, so the order of these calls is
            // the stored layout.
            m_sNombre = _pRW.savStandardSerialise(m_sNombre);
            m_iEscenario = _pRW.savType(m_iEscenario);
            m_iCantEscalas = _pRW.savType(m_iCantEscalas);
            m_fVelocidades = _pRW.savStandardSerialise(m_fVelocidades);
            // The default speed type is stored as a byte and cast back on load.
            m_TipoVelDef = (CTipoVel.TTipo)_pRW.savType((byte)m_TipoVelDef);

            // m_paEscalas
            m_paEscalas = _pRW.savSerialiseArray(m_paEscalas);
            m_uFlags = _pRW.savType(m_uFlags);
        }

        return 0;
    }
    #endregion

    bool m_bOk;
    string m_sNombre;
    int m_iEscenario;
    int m_iCantEscalas;
    CTipoVel.TTipo m_TipoVelDef;
    CEscalaRail[] m_paEscalas;
    UInt32 m_uFlags;
    float[] m_fVelocidades = new float[4];
}
