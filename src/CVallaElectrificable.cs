/*
 * Models a fence between points POS_A and POS_B that can be cut and, if it is marked electric,
 * electrified. Init reads its shape and electric settings. PostInit derives two cutting positions
 * on either side, blinking sparks, a selection zone and an optional 2D animator, and Run animates
 * the sparks each frame. Switch messages turn electrification on or off and reply through the
 * message container. A cut attempt on a live fence sends the cutter an ELECTRICO impact and a
 * one-off spark burst, while MSG_ACTUASOBRE on a fence that is not live marks it cut and changes
 * its sector and selection flags.
 */
using System;

public class CVallaElectrificable : CCompor
{
    /// <summary>
    /// ALTO_VALLA is the height used for sparks, the selection zone and the render volume.
    /// GROSOR_VALLA is the half-thickness of the render volume and the lowest idle spark height.
    /// </summary>
    private const float ALTO_VALLA = 90.0f;
    private const float GROSOR_VALLA = 4.0f;

    /// <summary>
    /// Number of blinking sparks along the fence and number of particles in one electric burst.
    /// </summary>
    private const int NUM_CHORROS_PARTICULAS = 5;
    private const int NUM_CHORROS_PARTICULAS_CHISPAZO = 17;

    private const float RADIO_VOL_PARTICULAS = 30.0f;
    private const int TIEMPO_VIDA_CHISPA = 3;

    /// <summary>
    /// Burst lifetimes and lengths are drawn between these MENOR and MAYOR bounds; idle sparks use
    /// the fixed TIEMPO_VIDA_CHISPA and LONGITUD_CHISPA.
    /// </summary>
    private const int TIEMPO_VIDA_CHISPAZO_MENOR = 3;
    private const int TIEMPO_VIDA_CHISPAZO_MAYOR = 7;

    private const float LONGITUD_CHISPA = 3.5f;
    private const float LONGITUD_CHISPAZO_MENOR = 5.0f;
    private const float LONGITUD_CHISPAZO_MAYOR = 10.0f;

    /// <summary>
    /// Largest sideways offset of an idle spark from the fence line, on either side.
    /// </summary>
    private const float ANCHO_MITAD_VALLA = 5.0f;

    /// <summary>
    /// Distance from the fence midpoint, along its normal, at which the two cutting positions are
    /// probed.
    /// </summary>
    private const float DISTANCIA_CORTAR = 10.0f;

    /// <summary>
    /// Blink state of one idle spark. uID is its particle slot, uTick counts down to the next
    /// toggle, and uTiempoVida and uTiempoAparicion are the visible and hidden durations loaded
    /// into uTick.
    /// </summary>
    private class TChispa
    {
        public bool bVisible;
        public uint uID;
        public uint uTiempoVida;
        public uint uTiempoAparicion;
        public uint uTick;
    }

    /// <summary>
    /// Delayed start of one burst particle: slot uID is shown once after uTiempoAparicion frames.
    /// </summary>
    private class TChispazo
    {
        public uint uID;
        public uint uTiempoAparicion;
        public bool bVisible;
    }

    public CVallaElectrificable()
    {
        m_bOk = false;
    }

    // Metodos

    public override int Init(CMsb pMsb)
    {
        // Returns 0 on success. A base Init failure or an unknown ESC map gives 1, but the
        // remaining keys are read either way. End acts only when IsOk is true.
        int iRes;

        // Limpiamos todas las variables miembro
        BorraVars();

        // Hacemos un end de lo que quede por si acaso hubiera algo allocado...
        End();

        // Inicializamos la clase padre
        iRes = 0;
        if (iRes == 0)
        {
            iRes = base.Init(pMsb);
        }

        // Arreglar sectores
        int iIdMapaSectores = pMsb.FindKeyedInt("ESC", 0);
        // The map is only checked for existence; PostInit looks up its own map from the bicho's
        // scenario.
        CMapa pMap = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)iIdMapaSectores);
        if (iRes == 0)
        {
            iRes = (pMap != null) ? 0 : 1;
        }

        pMsb.FindKeyedVector3("POS_A", ref m_vPosA);
        pMsb.FindKeyedVector3("POS_B", ref m_vPosB);

        m_Info.bElectrica = pMsb.FindKeyedBool("ELECTRICA", false);

        // ELECTRIFICADA is read only for electric fences, so a non-electric fence loads here as
        // not electrified.
        if (m_Info.bElectrica == true)
            m_Info.bElectrificada = pMsb.FindKeyedBool("ELECTRIFICADA", false);


        m_fAncho = pMsb.FindKeyedFloat("ANCHO", 0.0f);

        // An empty ANIM value means PostInit creates no 2D animator.
        m_szAnim = pMsb.FindKeyedStr("ANIM", "");

        // Resultado
        return iRes;
    }

    public override void End()
    {
        if (IsOk() == true)
        {
            // Liberamos variables propias de la clase
            LiberaVars();

            // Terminamos con la clase padre
            base.End();
        }
    }

    public override int Attach(CBicho _pBicho)
    {
        // Type, info and selection flags are set even when the base Attach fails; the code
        // returned is the base result.
        int iRes = base.Attach(_pBicho);

        // Passing m_Info lets other code reach this fence's state through the bicho's type info.
        _pBicho.SetTipoBicho(TipoBicho.TPB_VALLA_ELECTRIFICABLE, m_Info);

        _pBicho.GetFlagsUsable().Set(TUser.TUSER_ALLOW_CUT);     // ||| Flags de selección
        _pBicho.GetFlagsCursor().Set(TCursor.TCURSOR_ALLOW_SEL_BICHO);

        return iRes;
    }

    public override void PostInit()
    {
        // A per-token modifier can force the fence to start electric and electrified, overriding
        // the values Init read.
        if (Globals.g_pMundo.GetModifDatPostInit().EmpiezaElectrificadaLaValla( m_pBicho.GetToken()))
        {
            m_Info.bElectrica = true;
            m_Info.bElectrificada = true;
        }

        // Arreglar sectores
        CCambiaSectores _pCS = Globals.g_pMundo.GetCambiaSectores();
        if (_pCS != null)
        {
            // Clears sector flag 1 on the fence's sector; MSG_ACTUASOBRE sets it again when the
            // fence is cut.
            _pCS.DesactivaFlags(m_pBicho.GetSector(), 1u);
        }

        CMapa _pMap = Globals.g_pMundo.GetMapaSectoresById(m_pBicho.m_nEscenario);
        if (_pMap != null)
        {
            TVector3 vMediaPos = TVector3.Zero;
            TVector3 vDir = TVector3.Zero;

            // Midpoint of A and B, from which the two cut positions are probed sideways.
            GlobalMembers.AddVector(ref vMediaPos, m_vPosA, m_vPosB);
            GlobalMembers.ScaleVector(ref vMediaPos, vMediaPos, 0.5f);

            GlobalMembers.SubVector(ref vDir, m_vPosB, m_vPosA);

            // Distancia para cortar hacia los lados
            TVector2 vDirDistanciaCortar = TVector2.Zero;

            // Rotating (dx, dy) by 90 degrees gives the fence normal. For A=(0,0) and B=(20,0)
            // this is (0,20), normalized and scaled to (0,10), so the probes lie at (10,10) and
            // (10,-10).
            vDirDistanciaCortar.x = -vDir.y;
            vDirDistanciaCortar.y = vDir.x;

            GlobalMembers.NormalizeVector(ref vDirDistanciaCortar);
            GlobalMembers.ScaleVector(ref vDirDistanciaCortar, vDirDistanciaCortar, DISTANCIA_CORTAR);

            // Slot 0 is probed on the normal's side and slot 1 on the opposite side;
            // calc_pos_cortar fills each slot's sector and position.
            calc_pos_cortar(_pMap, vMediaPos, vDirDistanciaCortar,
                            ref m_Info.avDescPosCortar[0].pSector, ref m_Info.avDescPosCortar[0].Posicion, false);
            calc_pos_cortar(_pMap, vMediaPos, vDirDistanciaCortar,
                            ref m_Info.avDescPosCortar[1].pSector, ref m_Info.avDescPosCortar[1].Posicion, true);
        }

        // Partículas
        if (m_Info.bElectrica == true)
            init_particulas();

        // Zona de comportamiento
        init_zona_seleccion();

        // The animator's render volume is the fence rectangle from init_vol_render, positioned at
        // A with angle zero, since the polygon already carries the rotation.
        if (m_szAnim.Length > 0)
        {
            CAnm2D auxAnm2D = new CAnm2D();
            {
                TVector2[] _apPolyPos = new TVector2[ConstantsMotor.NUM_VERTICES_VOL_RENDER];

                init_vol_render(_apPolyPos);

                auxAnm2D.Init(m_pBicho.m_nEscenario, ConstantsMotor.NUM_VERTICES_VOL_RENDER, _apPolyPos, ALTO_VALLA, m_szAnim);

                auxAnm2D.SetPosicion(m_vPosA);
                auxAnm2D.SetAngulo(TAngulo.c_ZeroAng);
                auxAnm2D.SetCustomizedPos(true);
            }
            m_pBicho.PonAnimador2D(auxAnm2D);
        }
    }

    public override void Run()
    {
        // Non-electric fences do no per-frame work.
        if (m_Info.bElectrica == true)
            run_fx_electricidad();
    }

    public override void RecibeMensaje(int iMensaje, object objParam)
    {
        // Enrutador
        MsgTypeContainer param = objParam as MsgTypeContainer;

        // param is null when the payload is not a MsgTypeContainer, such as the CBicho sent with
        // MSG_EMPIEZO_A_CORTARTE; the switch replies test for this.
        TMensaje iMsg = (TMensaje)iMensaje;

        switch (iMsg)
        {
            case TMensaje.MSG_ACTUASOBRE:
                // Cutting succeeds unless the fence is both electric and electrified. It marks the
                // fence cut, plays CORTADA, sets sector flag 1 and clears the cursor selection
                // flag set in Attach together with a usable flag.
                if (!m_Info.bElectrica || !m_Info.bElectrificada)
                {
                    // Cortamos
                    m_Info.bCortada = true;
                    m_Info.bSiendoCortada = false;

                    m_pBicho.Anim_SetSecLibre2D("CORTADA");

                    // Arreglar sectores
                    CCambiaSectores _pCS = Globals.g_pMundo.GetCambiaSectores();
                    if (_pCS != null)
                    {
                        _pCS.ActivaFlags(m_pBicho.GetSector(), 1u);
                    }

                    m_pBicho.GetFlagsUsable().Clear(268435456u);     // ||| Flags de selección
                    m_pBicho.GetFlagsCursor().Clear(TCursor.TCURSOR_ALLOW_SEL_BICHO);
                }
                break;

            case TMensaje.MSG_EMPIEZO_A_CORTARTE:
                // The payload must be the cutting bicho, which is electrocuted only if the fence
                // is live.
                electrocuta_manejador((CBicho)objParam);
                break;

            case TMensaje.MSG_VOY_A_CORTARTE:
                // Records from the container's m_bool whether a cut is in progress.
                m_Info.bSiendoCortada = param.m_bool;
                break;

            case TMensaje.MSG_ENCIENDETE:
                // Only electric fences can be switched on. The reply is true when the fence ends
                // up electrified, so a non-electric fence always answers false.
                if (m_Info.bElectrica == true)
                {
                    if (m_Info.bElectrificada == false)
                        m_Info.bElectrificada = true;
                }

                if (param != null)
                    param.m_bool = m_Info.bElectrificada;

                break;

            case TMensaje.MSG_APAGATE:
                // The reply is true when the fence ends up not electrified, which is always the
                // case for a non-electric fence.
                if (m_Info.bElectrica == true)
                {
                    if (m_Info.bElectrificada == true)
                        m_Info.bElectrificada = false;
                }

                if (param != null)
                    param.m_bool = !m_Info.bElectrificada;
                break;
        }
    }

    // Actualizar estructura TVallas: añado a punteros a null
    void BorraVars()
    {
        // Resets m_Info's flags, both cutting slots, the animation name, the points and the width;
        // it drops the particle managers but leaves the spark sets to LiberaVars.
        m_Info.bSiendoCortada = false;
        m_Info.bCortada = false;
        m_Info.bElectrica = false;
        m_Info.bElectrificada = false;

        m_Info.avDescPosCortar[0].Posicion.x = 0.0f;
        m_Info.avDescPosCortar[0].Posicion.y = 0.0f;
        m_Info.avDescPosCortar[0].Posicion.z = 0.0f;
        m_Info.avDescPosCortar[0].pSector = null;

        m_Info.avDescPosCortar[1].Posicion.x = 0.0f;
        m_Info.avDescPosCortar[1].Posicion.y = 0.0f;
        m_Info.avDescPosCortar[1].Posicion.z = 0.0f;
        m_Info.avDescPosCortar[1].pSector = null;

        // asigno a punteros a null
        m_pParticulasChispa = null;
        m_pParticulasChispazo = null;
        m_szAnim = "";

        m_vPosA = new TVector3(0.0f, 0.0f, 0.0f);
        m_vPosB = new TVector3(0.0f, 0.0f, 0.0f);
        m_fAncho = 0.0f;
    }

    void LiberaVars()
    {
        // Drops both particle managers and empties the idle and burst sets, so a later
        // init_particulas rebuilds the sparks from nothing.
        m_pParticulasChispa = null;
        m_pParticulasChispazo = null;
        m_Chispas.Reset();
        borra_chispazos();
    }

    void init_particulas()
    {
        if (m_Info.bElectrica == true)
        {
            // Chispas - Electricidad

            m_pParticulasChispa = new CGestorParticulas();
            if (m_pParticulasChispa != null)
            {
                // Seeding from the bicho's token ties the random spark layout to this fence.
                m_Randomizer.Init(m_pBicho.GetToken());

                m_pParticulasChispa.Init(
                    (uint)(m_pBicho.m_nEscenario),
                    m_pBicho.GetPos(),
                    m_pBicho.GetAngulo(),
                    NUM_CHORROS_PARTICULAS,
                    RADIO_VOL_PARTICULAS,
                    ALTO_VALLA);

                TVector3 vDist = new TVector3();
                // vDist is one fifth of A→B and is the step between spark bases. For A=(0,0,0) and
                // B=(50,0,0), the bases are at x=0, 10, 20, 30 and 40.
                GlobalMembers.SubVector(ref vDist, m_vPosB, m_vPosA);
                GlobalMembers.ScaleVector(ref vDist, vDist, 1 / (float)NUM_CHORROS_PARTICULAS);

                TVector3 vInitPos = m_vPosA;
                // vDir is the fence's horizontal normal; each spark is pushed along it by up to
                // ANCHO_MITAD_VALLA to either side.
                TVector3 vDir = new TVector3(-(m_vPosB.y - m_vPosA.y), m_vPosB.x - m_vPosA.x, 0.0f);

                GlobalMembers.NormalizeVector(ref vDir);

                // One random hidden time, drawn with the bounds 250 and 75, is shared by all
                // sparks; only their first ticks differ.
                uint uTiempoAparicion = m_Randomizer.GetRandUnsigned(250, 75);
                uint uOffsetTick = uTiempoAparicion;

                for (uint i = 0; i < NUM_CHORROS_PARTICULAS; ++i)
                {
                    // Pos
                    TVector3 vPos = new TVector3(0.0f, 0.0f, 0.0f);
                    // fLambda sets the sideways offset, and z is a random height between
                    // GROSOR_VALLA and ALTO_VALLA, added to the current base.
                    float fLambda = m_Randomizer.GetRandFloat(ANCHO_MITAD_VALLA, -ANCHO_MITAD_VALLA);

                    vPos.x = vDir.x * fLambda;
                    vPos.y = vDir.y * fLambda;
                    vPos.z = m_Randomizer.GetRandFloat(ALTO_VALLA, GROSOR_VALLA);

                    TVector3 vFinalPos = new TVector3();
                    GlobalMembers.AddVector(ref vFinalPos, vInitPos, vPos);

                    // Dir
                    GlobalMembers.SubVector(ref vPos, vFinalPos, vInitPos);
                    // The particle direction is the base-to-spark offset, rescaled to length
                    // LONGITUD_CHISPA.
                    GlobalMembers.NormalizeVector(ref vPos);

                    GlobalMembers.ScaleVector(ref vPos, vPos, LONGITUD_CHISPA);


                    // Con esto iria directamente a la posicion
                    m_pParticulasChispa.SetParticula((int)(i),
                                                    6,
                                                    vFinalPos,
                                                    vPos,
                                                    0,
                                                    -1);

                    // Preparo el siguiente

                    // Direccion
                    GlobalMembers.AddVector(ref vInitPos, vInitPos, vDist);

                    {
                        // Each spark starts hidden, with uID equal to its particle slot i.
                        TChispa pChispa = new TChispa();
                        if (pChispa != null)
                        {
                            pChispa.uID = i;
                            pChispa.bVisible = false;
                            pChispa.uTiempoVida = TIEMPO_VIDA_CHISPA;
                            pChispa.uTiempoAparicion = uTiempoAparicion;
                            pChispa.uTick = uOffsetTick;

                            m_Chispas.Inserta(pChispa);

                            // Staggers the first appearance: with a hidden time of 100, the five
                            // sparks first show after ticks of 100, 102, 104, 106 and 108.
                            uOffsetTick += 2;
                        }
                    }
                }
            }
        }
    }

    private void init_zona_seleccion()
    {
        CZonaSelMampara pZona = new CZonaSelMampara();
        if (pZona != null)
        {
            TVector2 vDir = TVector2.Zero;
            vDir.x = m_vPosB.x - m_vPosA.x;
            vDir.y = m_vPosB.y - m_vPosA.y;

            pZona.Init(m_vPosA, m_vPosB, ALTO_VALLA, true);

            m_pBicho.SetZonaSeleccion(pZona);

            Globals.g_pMundo.MeteBichoEnListas(m_pBicho, 1u, true);
        }
    }

    void run_fx_electricidad()
    {
        // Particulas
        if (m_Info.bElectrificada == true)
            run_chispas_electricidad();
        else
            DisableParticles();

        // Efecto de chispazo cuando te cortan la electricidad
        if (m_pParticulasChispazo != null)
        {
            // A running burst keeps playing after the fence is switched off. Once its manager
            // reports finished, its entries and manager are dropped so a later cut attempt can
            // start a new burst.
            run_chispas_chispazo();

            if (m_pParticulasChispazo.IsFinished())
            {
                borra_chispazos();
                m_pParticulasChispazo = null;
            }
        }
    }


    void run_chispas_electricidad()
    {
        // Parpadeo de las partículas
        TChispa[] paChispa = m_Chispas.m_paElementos;
        // Each spark toggles when uTick reaches 0 and then reloads uTick. A countdown of N takes
        // N+1 calls, so with TIEMPO_VIDA_CHISPA 3 a spark stays shown for 4 frames.
        int iCuenta = m_Chispas.Cuenta();

        for (int i = 0; i < iCuenta; ++i)
        {
            TChispa pChispa = paChispa[i];

            if (pChispa.uTick != 0)
            {
                pChispa.uTick--;
            }
            else
            {
                if (pChispa.bVisible)
                {
                    // Hiding a spark also moves it to a new random height, so its next appearance
                    // differs.
                    m_pParticulasChispa.DesactivaParticula((int)(pChispa.uID));
                    pChispa.uTick = pChispa.uTiempoAparicion;

                    TInfoParticula pInfoParticula = m_pParticulasChispa.GetInfoParticula(pChispa.uID);
                    if (pInfoParticula != null)
                    {
                        TVector3 _vPos = pInfoParticula.vPos;         // ||| ORDEN IMPORTANTE
                        _vPos.z = m_Randomizer.GetRandFloat(ALTO_VALLA, GROSOR_VALLA);    // ||| Aleatoriedad
                        m_pParticulasChispa.UpdatePosParticula((int)(pChispa.uID), _vPos); // ||| ORDEN IMPORTANTE
                    }
                }
                else
                {
                    m_pParticulasChispa.ActivaParticula((int)(pChispa.uID));
                    pChispa.uTick = pChispa.uTiempoVida;
                }

                pChispa.bVisible = !pChispa.bVisible;
            }
        }

        m_pParticulasChispa.Run();
    }

    void DisableParticles()
    {
        TChispa[] paChispa = m_Chispas.m_paElementos;
        // Hides every spark but keeps bVisible and uTick, so the countdowns resume where they
        // stopped once the fence is electrified again; the manager is not run here.
        int iCuenta = m_Chispas.Cuenta();

        for (int i = 0; i < iCuenta; ++i)
        {
            TChispa pChispa = paChispa[i];
            m_pParticulasChispa.DesactivaParticula((int)(pChispa.uID));
        }


    }

    void run_chispas_chispazo()
    {
        // Particle i waits i frames, so the burst unfolds one particle per frame. This loop shows
        // each particle only once, and the manager runs on every call.
        TChispazo[] paChispazo = m_Chispazos.m_paElementos;
        int iCuenta = m_Chispazos.Cuenta();

        for (int i = 0; i < iCuenta; ++i)
        {
            TChispazo pChispazo = paChispazo[i];

            if (pChispazo.uTiempoAparicion != 0)
            {
                pChispazo.uTiempoAparicion--;
            }
            else
            {
                if (pChispazo.bVisible == false)
                {
                    m_pParticulasChispazo.ActivaParticula((int)(pChispazo.uID));
                    pChispazo.bVisible = true;
                }
            }
        }

        m_pParticulasChispazo.Run();
    }


    private bool calc_pos_cortar(CMapa _pMap, TVector3 _vInitPos, TVector2 _vDir, ref TSector _pRetSec, ref TVector3 _vRetPos, bool _bDirOpuesta)
    {
        // Probes the point _vInitPos plus _vDir (reversed when _bDirOpuesta) at the same height;
        // on success the sector and point are written to the ref outputs.
        TSector pSec;
        TPared pTemp = null;
        TVector3 vPos = new TVector3();
        TVector2 _vDirTemp = new TVector2();

        _pRetSec = null;

        GlobalMembers.ScaleVector(ref _vDirTemp, _vDir, (_bDirOpuesta == true) ? -1.0f : 1.0f);

        vPos.x = _vInitPos.x + _vDirTemp.x;
        vPos.y = _vInitPos.y + _vDirTemp.y;
        vPos.z = _vInitPos.z;

        pSec = _pMap.FindSector3D(vPos);
        if (pSec != null)
        {
            // For a non-transitable sector, the point moves to where the line from _vInitPos
            // leaves it, into the sector across the crossed wall and at that sector's height. If
            // no wall is found, the blocked sector and the probe point are kept.
            if (!pSec.EsTransitable())
            {
                // Movimiento normal y no está el destino bloqueado/obstáculo
                float fLambda = _pMap.GetLambdaSalidaSector(pSec, _vInitPos, _vDirTemp, ref pTemp);
                if (pTemp != null)
                {
                    // La pared atravesada puede ser Sólida pero en esta modalidad de movimiento dejo 
                    //  atravesar la frontera entre 2 sectores para que las unidades puedan andar sobre
                    //   las paredes
                    pSec = pTemp.GetOtroSector();
                    // If the wall has no other sector, pSec becomes null, so the returned sector
                    // is null while the probe point is still written to _vRetPos.
                    if (pSec != null)
                    {
                        vPos.x = _vInitPos.x + (_vDirTemp.x * fLambda);
                        vPos.y = _vInitPos.y + (_vDirTemp.y * fLambda);
                        vPos.z = pSec.GetAltura(vPos.x, vPos.y);

                        // Procurar que el punto tenga altura de Sector
                        pSec.TiraHaciaCentroide(ref vPos);
                    }
                }
            }

            _pRetSec = pSec;
            _vRetPos = vPos;
        }
        else
        {
            // Fallo: posición fuera de los sectores
            if (m_pBicho != null)
            {
                string idBicho = m_pBicho.GetToken();
            }
        }

        // Returns false when no sector was found. For a probe outside every sector, both outputs
        // keep their incoming sector null and the position passed in.
        return (_pRetSec != null);
    }

    bool electrocuta_manejador(CBicho _pBicho)
    {
        bool bElectrocuta = false;

        // Only a live fence electrocutes. The cutter gets an ELECTRICO impact with this fence as
        // source, and a burst is started.
        if (m_Info.bElectrica && m_Info.bElectrificada)
        {
            // El "Impacto" cae dentro del ámbito del comportamiento, porque de lo que se trata realmente es de
            // producir el chispazo en el punto de contacto
            CImpacto pImpacto = new CImpacto();
            pImpacto.Set(CImpacto.TTipoImpacto.ELECTRICO);

            TMsgImpacto aMsgInf = new TMsgImpacto();
            aMsgInf.pBicho = m_pBicho;
            aMsgInf.DescPosOrigen.CopyFrom(m_pBicho.GetpDescPos());
            aMsgInf.pImpacto = pImpacto;

            _pBicho.RecibeMensaje((int)TMensaje.MSG_ERES_IMPACTADO, aMsgInf);

            bElectrocuta = true;

            // Efecto chispazo
            fx_chispazo(_pBicho);
        }

        return bElectrocuta;
    }
    void fx_chispazo(CBicho _pBicho)
    {
        // Only one burst exists at a time; while m_pParticulasChispazo is set, further
        // electrocutions still send impacts but add no particles.
        if (m_pParticulasChispazo == null)
        {
            m_pParticulasChispazo = new CGestorParticulas();
            if (m_pParticulasChispazo != null)
            {
                m_pParticulasChispazo.Init(
                    (uint)(_pBicho.m_nEscenario),
                    _pBicho.GetPos(),
                    _pBicho.GetAngulo(),
                    NUM_CHORROS_PARTICULAS_CHISPAZO,
                    RADIO_VOL_PARTICULAS + 2.0f,
                    55.0f);

                TVector3 vInitPos = new TVector3();
                // The burst centre is halfway between the cutter's position and the fence bicho's
                // position.
                GlobalMembers.AddVector(ref vInitPos, _pBicho.GetPos(), m_pBicho.GetPos());
                GlobalMembers.ScaleVector(ref vInitPos, vInitPos, 0.5f);

                for (uint i = 0; i < NUM_CHORROS_PARTICULAS_CHISPAZO; ++i)
                {
                    // Posición Final
                    TVector3 vFinalPos = vInitPos;
                    // Each particle is offset by up to 3 in x and y and by 0 to twice GROSOR_VALLA
                    // upward. Its direction is that offset normalized and scaled between 5 and 10,
                    // and its lifetime is drawn from the 7 and 3 bounds.
                    vFinalPos.x += m_Randomizer.GetRandFloat(3.0f, -3.0f);
                    vFinalPos.y += m_Randomizer.GetRandFloat(3.0f, -3.0f);
                    vFinalPos.z += m_Randomizer.GetRandFloat(GROSOR_VALLA * 2, 0);

                    // Direccion
                    TVector3 directaDir = new TVector3();

                    GlobalMembers.SubVector(ref directaDir, vFinalPos, vInitPos);
                    GlobalMembers.NormalizeVector(ref directaDir);
                    GlobalMembers.ScaleVector(ref directaDir, directaDir, m_Randomizer.GetRandFloat(LONGITUD_CHISPAZO_MAYOR, LONGITUD_CHISPAZO_MENOR));

                    m_pParticulasChispazo.SetParticula((int)(i),
                                                    5,
                                                    vFinalPos,
                                                    directaDir,
                                                    0,
                                                    (int)m_Randomizer.GetRandUnsigned(TIEMPO_VIDA_CHISPAZO_MAYOR, TIEMPO_VIDA_CHISPAZO_MENOR));

                    // Particles are set to play once and start hidden; run_chispas_chispazo shows
                    // particle i after i frames, so the last of 17 appears after 16.
                    m_pParticulasChispazo.ParticulaSetOnce((int)(i), true);
                    m_pParticulasChispazo.DesactivaParticula((int)(i));

                    {
                        TChispazo pChispazo = new TChispazo();
                        if (pChispazo != null)
                        {
                            pChispazo.uID = i;
                            pChispazo.uTiempoAparicion = i;
                            pChispazo.bVisible = false;

                            m_Chispazos.Inserta(pChispazo);
                        }
                    }
                }
            }
        }
    }

    void borra_chispazos()
    {
        // Borra todos los chispazos
        m_Chispazos.Reset();
    }

    void init_vol_render(TVector2[] _apPoly)
    {
        // Ahora el volumen de render esta rotado par ajustarse a la posicion
        float fDistance = GlobalMembers.DistVector(m_vPosA, m_vPosB);
        TAngulo cAngulo = new TAngulo();
        cAngulo.SetFromVector(m_vPosB.x - m_vPosA.x, m_vPosB.y - m_vPosA.y);
        float fSin, fCos;
        cAngulo.SinCos(out fSin, out fCos);

        TVector2[] _aPolyPoints = new TVector2[]
        {
            new TVector2() { x=0.0f, y=GROSOR_VALLA },
            new TVector2() { x=0.0f, y=-GROSOR_VALLA },
            new TVector2() { x=fDistance, y=-GROSOR_VALLA },
            new TVector2() { x=fDistance, y=GROSOR_VALLA },
        };

        // Calculamos la rotación
        for (uint i = 0; i < ConstantsMotor.NUM_VERTICES_VOL_RENDER; ++i)
        {
            // At angle zero, sin is 0 and cos is 1, so the corners stay (0,4), (0,-4), (L,-4) and
            // (L,4). At 90 degrees, (L,4) maps to (-4,L).
            _apPoly[i].x = _aPolyPoints[i].x * fCos - _aPolyPoints[i].y * fSin;
            _apPoly[i].y = _aPolyPoints[i].x * fSin + _aPolyPoints[i].y * fCos;
        }
    }

    // Persistencia

    public override int Serialise(ISavRW _pRW)
    {
        // On read, fields are cleared first; then m_Info, the two points and the width are read or
        // written in this order. Particle managers and spark sets are not saved.
        if (_pRW.IsReading())
            BorraVars();

        base.Serialise(_pRW);

        if (IsOk())
        {
            // Serializamos los datos de nuestro componente
            m_Info.Serialise(_pRW);
            m_vPosA = _pRW.savType(m_vPosA);
            m_vPosB = _pRW.savType(m_vPosB);
            m_fAncho = _pRW.savType(m_fAncho);

            // Hay que guardar el Info porque de lo contrario acaba de ser creado y no tiene asignado
            //  el tipo de bicho, lo cual genera problemas en posteriores comprobaciones como el SolUnMovimientoHabilPoder2
            //   ya que intenta acceder a la info por el tipo de bicho y ve que este es BNULO

            if (_pRW.IsReading())
            {
                // Posteriores comprobaciones, como SolUnMovimientoHabilPoder2, a acceden al comportamiento mediante el Bicho
                //  Tengo que protegerme de proceder en caso que no lo recupere al no estar asignado uno a cuestas
                m_pBicho.SetTipoBicho(TipoBicho.TPB_VALLA_ELECTRIFICABLE, m_Info);

                // The sparks are rebuilt from the loaded points and reseeded from the token.
                if (m_Info.bElectrica == true)
                    init_particulas();

            }
        }

        return 0;
    }

    // Variables
    TVector3 m_vPosA;       // ||| Dos puntos (inicial y final)
    TVector3 m_vPosB;
    float m_fAncho;
    /// <summary>
    /// Idle sparks, one per slot of m_pParticulasChispa, and burst entries for
    /// m_pParticulasChispazo, which are emptied when a burst finishes.
    /// </summary>
    CDynamicSet<TChispa> m_Chispas = new CDynamicSet<TChispa>();
    CDynamicSet<TChispazo> m_Chispazos = new CDynamicSet<TChispazo>();
    TInfoVallaElectrificable m_Info = new TInfoVallaElectrificable();
    CGestorParticulas m_pParticulasChispa;
    CGestorParticulas m_pParticulasChispazo;
    /// <summary>
    /// Random source for spark offsets, heights and burst values, seeded in init_particulas.
    /// </summary>
    CRandom m_Randomizer = new CRandom();

    string m_szAnim;
}
