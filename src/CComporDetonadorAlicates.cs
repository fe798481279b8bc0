/*
 * Runs a detonator that the player can disarm with pliers. Init reads the event to launch on
 * disarming and an optional light position. Attach marks the creature as deactivatable and creates
 * a light animation at that position, or at the creature's own position when none is given. The
 * first MSG_ACTUASOBRE launches the event, clears the cursor flag and drops the light, and after
 * that further actions do nothing. The active flag, event, light position and light are saved.
 */
using UnityEngine;
using Point3 = UnityEngine.Vector3;
using System;

// ComporDetonadorAlicates
public class CComporDetonadorAlicates : CCompor
{

    /// <summary>
    /// Height and radius passed to the light animation's Init.
    /// </summary>
    private const float ALTURA_LUZ = 10.0f;
    private const float RADIO_LUZ = 10.0f;
    private const String ANIM_LUZ = "LuzDetonador.an2";

    private bool m_bActivo;
    private uint m_uEvento;
    private CChumi_Anim2d m_pLuz;
    private TDescriptorPosicion m_PosLuz = new TDescriptorPosicion();

    public CComporDetonadorAlicates()
    {
    }

    public override int Init(CMsb pMsb)
    {
        End();
        BorraVars();

        if (pMsb != null)
        {
            // An empty entry leaves the event at 0, and disarming then launches nothing.
            String szAux = pMsb.FindKeyedStr("EVENTO_AL_DESACTIVARSE", "");
            if (szAux.Length != 0)
            {
                m_uEvento = Base.Str2Fli(szAux);
            }
            CMsb pMsbPosLuz = pMsb.FindKey("POS_LUZ");
            if (pMsbPosLuz != null)
            {
                pMsbPosLuz.FindKeyedVector3("XYZ", ref m_PosLuz.Posicion);
                String szNomAux = pMsbPosLuz.FindKeyedStr("ESC", "");
                int iAux = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(szNomAux);
                // The light's sector is found by looking up the XYZ point in the map of the named
                // scenario.
                m_PosLuz.pSector = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)iAux).FindSector3D(m_PosLuz.Posicion);
            }
        }
        return base.Init(pMsb);
    }
    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    public override void RecibeMensaje(int iMensaje, System.Object objParam)
    {
        TMensaje iMsg = (TMensaje)iMensaje;
        switch (iMsg)
        {
            case TMensaje.MSG_ACTUASOBRE:
                {
                    // Runs once: m_bActivo is cleared here and only BorraVars sets it again.
                    if (m_bActivo)
                    {
                        if (m_uEvento != 0)
                        {
                            Globals.g_pMundo.GetIntendencia().LanzarEvento(m_uEvento);
                        }
                		m_bActivo = false;
                        m_pBicho.GetFlagsCursor().Clear(CBicho.TFlagsCursor.FL_CUR_DESACTIVABLE);

                        if (m_pLuz != null)
                        {
                            m_pLuz = null;
                        }
                    }
                }
                break;
        }
    }
    public override int Attach(CBicho pBicho)
    {
        int iSts = base.Attach(pBicho);
        if (iSts == 0)
        {
    		m_pBicho.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_DESACTIVABLE);

            if (m_PosLuz.pSector == null)
            {
                m_PosLuz.CopyFrom(m_pBicho.GetpDescPos());
            }
            m_pLuz = new CChumi_Anim2d();
            // If the light animation's Init returns nonzero, the light is dropped and the
            // detonator works without it.
            if ((m_pLuz != null) && (m_pLuz.Init(m_PosLuz.pSector.GetIndiceEscenario(), m_PosLuz.Posicion, TAngulo.c_ZeroAng,
                                                ALTURA_LUZ, RADIO_LUZ, 0.0f, ANIM_LUZ) != 0))
            {
                m_pLuz = null;
            }
        }
        return iSts;
    }
    public override void Detach()
    {
        m_pBicho = null;
    }

    public void BorraVars()
    {
        // Starts active, with no event and no light position.
        m_bActivo = true;
        m_uEvento = 0;
        m_pLuz = null;
        m_PosLuz.DP_NULL();
    }
    public void LiberaVars()
    {
        m_pLuz = null;
    }
    public int MiSav(ISavRW _pRW)
    {
        _pRW.savSerialiseInstance(ref m_pLuz);
        return 0;
    }
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        base.Serialise(_pRW);
        if (this.IsOk())
        {
            m_bActivo = _pRW.savType(m_bActivo);
            m_uEvento = _pRW.savType(m_uEvento);
            m_PosLuz.Serialise(_pRW);
            MiSav(_pRW);
        }
        return 0;
    }
}
