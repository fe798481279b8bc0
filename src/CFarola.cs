/*
 * Models a breakable prop that stands in the world until a run-over or explosion impact topples
 * it. Init reads its placement, size, model and allowed fall-angle range from a CMsb record. It
 * then sets up a cylinder collision volume and an animator, and marks the sector under it as
 * colliding with humans and not walkable. The first qualifying impact passes through
 * NotificaImpacto to al_recibir_impacto, which swaps the model and turns it toward a fall angle
 * kept inside that range. That call also reverses the sector flags, spawns a pole entity and a
 * bouncing piece, and plays a sound pitched by the impact force. Serialise saves and restores this
 * state in one fixed order.
 */
using System;

using Newtonsoft.Json.Linq;
using UnityEngine;

public class CFarola : ISavRWSerialise
{
    /// <summary>
    /// Becomes true only at the end of Init; End checks it before releasing anything.
    /// </summary>
    private bool m_bOk;

    private TVector3 m_Posicion;
    private int m_iEscenario;
    /// <summary>
    /// Returned by GetToken and passed as the token of the sound played on breaking; BorraVars
    /// resets it.
    /// </summary>
    private string m_szToken = "";
    private CVolColisionCilindro m_VolColision = new CVolColisionCilindro();
    private CAnimChumis m_Animador = new CAnimChumis();
    /// <summary>
    /// Set once the prop has broken. It blocks every later impact in NotificaImpacto, so the break
    /// sequence runs at most once per Init, and both EstaRota and HaSidoImpactada report it.
    /// </summary>
    private bool m_bRota;
    /// <summary>
    /// Sector found at the Init position. It can be null, and then the sector flags are never
    /// changed and the falling piece is not spawned.
    /// </summary>
    private TSector m_pSector;
    /// <summary>
    /// Initial and final angles bound the range the fall direction is pulled into; the final angle
    /// is the initial angle plus OFFSET_ANG.
    /// </summary>
    private TAngulo m_AnguloInicial;
    private TAngulo m_AnguloFinal;

    public CFarola()
    {
        m_bOk = false;
    }

    public int Init(CMsb _pData)
    {

        // End and BorraVars come first so a second Init starts from a reset state, including
        // m_bRota back to false.
        End();
        BorraVars();
        // POSMUNDO, its XYZ and ESC children, and ABI are read without presence checks, so the
        // record is expected to contain them; only INIT_ANG and OFFSET_ANG are optional.
        CMsb lmsb_posmundo = _pData.FindKey("POSMUNDO");

        lmsb_posmundo.FindKey("XYZ").GetVector3(ref m_Posicion);

        String lszEsc = lmsb_posmundo.FindKey("ESC").GetStr();
        // The scene name becomes a numeric id, which is later used for the animator, the sector
        // map, spawned entities and sounds.
        m_iEscenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(lszEsc);

        // A missing ALTURA or RADIO gives 0.
        float alt = _pData.FindKeyedFloat("ALTURA", 0f);
        float r = _pData.FindKeyedFloat("RADIO", 0f);

        m_VolColision.Init(alt, r);

        string lAni = _pData.FindKey("ABI").GetStr();
        m_Animador.Init(m_iEscenario, lAni, null, null, ETipoVisualDinamico.TVD_NORMAL);
        // Same radius and height as the collision volume, but this call takes them in the order
        // (radius, height) while m_VolColision.Init takes (height, radius).
        m_Animador.InitVolCilindro(r, alt);
        m_Animador.SetPosicion(m_Posicion);
        m_Animador.SetAnimQuieto(true);

        // When OFFSET_ANG is absent this delta keeps its freshly constructed value. Example: with
        // INIT_ANG 30° and OFFSET_ANG 90°, the final angle becomes 120°.
        TAngulo lAngDelta = new TAngulo();

        if (_pData.FindKey("INIT_ANG") != null)
        {
            _pData.FindKey("INIT_ANG").GetAngulo(ref m_AnguloInicial);
        }

        if (_pData.FindKey("OFFSET_ANG") != null)
        {
            _pData.FindKey("OFFSET_ANG").GetAngulo(ref lAngDelta);
        }

        m_AnguloFinal.SetSuma(m_AnguloInicial, lAngDelta);

        CMapa lpMapa = Globals.g_pMundo.GetMapaSectoresById(m_iEscenario);
        m_pSector = lpMapa.FindSector3D(m_Posicion);

        // While the prop stands, its sector is marked as colliding with humans and not walkable;
        // al_recibir_impacto applies the reverse.
        if (m_pSector != null)
        {
            CCambiaSectores lCambiaSectores = Globals.g_pMundo.GetCambiaSectores();
            if (lCambiaSectores != null)
            {
                lCambiaSectores.ActivaFlags(m_pSector, (uint)TTipoSector.TS_ES_COLISIONABLE_CON_HUMANO);
                lCambiaSectores.DesactivaFlags(m_pSector, (uint)TTipoSector.TS_ES_TRANSITABLE);
            }
        }

        // Loads in advance the sound that al_recibir_impacto plays on breaking.
        PrimSonidos.PreloadSonido(Base.STR2FLI('S', 'C', 'H', 'Z'));

        m_bOk = true;

        if (m_bOk == false)
        {
            return Base.RET_FAIL;
        }

        return Base.RET_OK;
    }

    public void End()
    {
        if (m_bOk == true)
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    public string GetToken()
    {
        return m_szToken;
    }

    public CVolColision GetVolColision()
    {
        return m_VolColision;
    }

    public TSector GetSector()
    {
        return m_pSector;
    }

    public TVector3 GetPosicion()
    {
        return m_Posicion;
    }

    public int GetEscenario()
    {
        return m_iEscenario;
    }

    /// <summary>
    /// Only ATROPELLO and EXPLOSION impacts break the prop, and only while it is still standing;
    /// every other impact type is ignored. Explosions arrive at half force, so 16 becomes 8.
    /// </summary>
    public void NotificaImpacto(CImpacto.TInfoImpacto _tImpacto, TAngulo _tAng, float _ffuerzaimpacto)
    {
        if (m_bRota == false)
        {
            if (_tImpacto.TipoImpacto == CImpacto.TTipoImpacto.ATROPELLO ||
                _tImpacto.TipoImpacto == CImpacto.TTipoImpacto.EXPLOSION)
            {

                if (_tImpacto.TipoImpacto == CImpacto.TTipoImpacto.EXPLOSION)
                {
                    _ffuerzaimpacto *= 0.5f;
                }

                al_recibir_impacto(_tAng, _ffuerzaimpacto);
            }
        }


    }

    public bool EstaRota() { return m_bRota; }
    public bool HaSidoImpactada() { return m_bRota; }

    /// <summary>
    /// Resets identity, scene, broken state and angles. It does not touch position, sector,
    /// collision volume or animator.
    /// </summary>
    public void BorraVars()
    {
        m_szToken = null;
        m_iEscenario = -1;
        m_bOk = false;
        m_bRota = false;
        m_AnguloInicial.SetGrados(0);
        m_AnguloFinal.SetGrados(0);

    }

    public void LiberaVars()
    {

    }

    /// <summary>
    /// Break sequence run once per prop. It reconfigures the animator, frees the sector, spawns a
    /// pole entity and a bouncing piece, and plays the break sound.
    /// </summary>
    private void al_recibir_impacto(TAngulo _tang, float _ffuerzaimpacto)
    {
        // Replaces the standing model with a different animation file and a fixed cylinder of 8 by
        // 10, ignoring the ALTURA and RADIO read in Init.
        m_Animador.Init(m_iEscenario, "FAROLA_PIE.ABI", null, null, ETipoVisualDinamico.TVD_NORMAL);
        m_Animador.InitVolCilindro(8, 10f);

        m_Animador.SetPosicion(m_Posicion);
        m_Animador.SetAnimQuieto(true);


        m_Animador.SetTipoVisualDinamicos(ETipoVisualDinamico.TVD_FONDO);

        TAngulo lAngDestino = new TAngulo();

        // An impact angle inside the initial-to-final range (as tested by EstaEntreDosAngulos) is
        // used as is. Otherwise the nearer endpoint wins, with ties going to the final angle.
        // Example: range 30°–120° and impact 150° gives distances 120 and 30, so the result is
        // 120°.
        lAngDestino.Set(_tang.EstaEntreDosAngulos(m_AnguloInicial, m_AnguloFinal) ? _tang :
                _tang.GetDistancia(m_AnguloInicial).EsMenorQue(_tang.GetDistancia(m_AnguloFinal)) ? m_AnguloInicial : m_AnguloFinal);

        m_Animador.SetAngulo(lAngDestino);
        // The model stays still while it is being reconfigured and only starts animating after the
        // fall angle is set.
        m_Animador.SetAnimQuieto(false);
        m_bRota = true;

        if (m_pSector != null)
        {
            CCambiaSectores lCambiaSectores = Globals.g_pMundo.GetCambiaSectores();
            if (lCambiaSectores != null)
            {
                lCambiaSectores.DesactivaFlags(m_pSector, (uint)TTipoSector.TS_ES_COLISIONABLE_CON_HUMANO);
                lCambiaSectores.ActivaFlags(m_pSector, (uint)TTipoSector.TS_ES_TRANSITABLE);
            }
        }

        CCreadorNombresAutomatico pCreadorNombres = Globals.g_pMundo.GetCreadorNombresAutomatico();
        CToken lToken = new CToken();


        // pieza de farola
        float lfSenoAngulo, lfCosenoAngulo;
        // The push for the loose piece lies in the XY plane, has length equal to the impact force
        // and points along the fall angle. Force 10 at an angle whose sine is 1 gives (0, 10, 0).
        lAngDestino.SinCos(out lfSenoAngulo, out lfCosenoAngulo);
        TVector3 lfuerzaRebote = new TVector3();
        lfuerzaRebote.x = lfCosenoAngulo * _ffuerzaimpacto;
        lfuerzaRebote.y = lfSenoAngulo * _ffuerzaimpacto;
        lfuerzaRebote.z = 0;

        TVector3 lPos = m_Posicion;

        // poste
        CPegableYDesaparecible pPoste = (CPegableYDesaparecible)RegistroChumis.CreaChuminada("PEGABLE_Y_DESAPARECIBLE");
        if (pPoste != null)
        {

            if (pPoste.Init("FAROLA_POSTE.ABI", null, m_iEscenario, lPos, lAngDestino) != Base.RET_FAIL)
            {
                Globals.g_pMundo.Inserta_Chuminada(pPoste);
            }
            else
            {
                pPoste = null;
            }
        }

        // The loose piece gets an automatically generated name and starts 70 units above the base
        // position.
        pCreadorNombres.GetName(lToken, "farol");
        lPos.z += 70;
        if (m_pSector != null)
        {
            crea_pieza_farola(lToken.GetString(), "FAROLA_FAROL.ANI", lPos, m_pSector, lfuerzaRebote, lAngDestino);
        }

        // Forces below 10 lower the pitch linearly, so 4 gives 0.4; forces of 10 or more play at
        // pitch 1.
        float lffPitch = 1f;

        if (_ffuerzaimpacto < 10f)
        {
            lffPitch = _ffuerzaimpacto / 10f;
        }

        PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('S', 'C', 'H', 'Z'), m_Posicion, m_iEscenario,
            m_szToken, lffPitch);

    }

    /// <summary>
    /// Builds a neutral entity at the given position, sector and angle, attaches a rebound
    /// behaviour and a rebound motor, and starts the motor bouncing along _vdirector. The entity is
    /// added to the world and the dynamic lists only when every Init succeeds.
    /// </summary>
    private void crea_pieza_farola(string _ptoken, string _pszani, TVector3 _vpos, TSector _psec,
       TVector3 _vdirector, TAngulo _tAng)
    {
        CBicho lpBicho = new CBicho();

        if (lpBicho != null)
        {
            // A failed entity Init abandons the piece before anything is attached or inserted.
            if (lpBicho.Init(_ptoken, "NEUTRAL", null, null) != Base.RET_OK)
            {
                lpBicho = null;

                return;
            }
            else
            {


                lpBicho.SetEscenario(_psec.GetIndiceEscenario());
                lpBicho.SetPos(_vpos);
                lpBicho.SetSector(_psec);
                lpBicho.SetAngulo(_tAng);

                CComporRebote lpCompor = new CComporRebote();

                if (lpCompor != null)
                {
                    if (lpCompor.Init("FAROLA_FAROL.ABI") != Base.RET_OK)
                    {
                        lpCompor = null;

                        return;
                    }
                    else
                    {
                        lpBicho.PonCompor(lpCompor);

                        bool lbOk = true;

                        CMotorRebote lpMotor = new CMotorRebote();

                        if (lpMotor != null)
                        {
                            // A failing motor clears lbOk, so the entity is never post-initialised
                            // or inserted.
                            if (lpMotor.Init(lpBicho) != Base.RET_OK)
                            {
                                lpMotor = null;
                                lbOk = false;
                            }
                            else
                            {
                                lpBicho.PonMotor(lpMotor);

                                lpMotor.GotoRebotando(_vdirector);
                            }
                        }

                        if (lbOk)
                        {
                            // PostInit runs after the behaviour and motor are attached and before
                            // the entity enters the world.
                            lpBicho.PostInit();
                            Globals.g_pMundo.MeteBichoEnMundo(lpBicho);
                            Globals.g_pMundo.MeteBichoEnListas(lpBicho, (uint)Globals.MeteBichosParaEscenario.DINAMICOS,
                            true);
                        }
                    }
                }
            }
        }

    }





    /// <summary>
    /// Reading and writing go through the same sequence of calls. Any change in field order or
    /// count therefore breaks loading of existing saves. The sector goes through savPtr as a
    /// reference rather than by value, and the method returns 0 in every case.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        m_bOk = _pRW.savType(m_bOk);
        m_szToken = _pRW.savStandardSerialise(m_szToken);
        m_Posicion = _pRW.savType(m_Posicion);
        m_iEscenario = _pRW.savType(m_iEscenario);
        m_bRota = _pRW.savType(m_bRota);
        m_AnguloInicial = _pRW.savType(m_AnguloInicial);
        m_AnguloFinal = _pRW.savType(m_AnguloFinal);
        m_VolColision.Serialise(_pRW);
        m_Animador.Serialise(_pRW);
        m_pSector = _pRW.savPtr(m_pSector);
        return 0;
    }
}
