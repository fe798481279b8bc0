/*
 * Runs a hanging bamboo cage that drops into water and holds captive creatures. An impact
 * notification while hanging cuts the rope. Run then accelerates the cage down to the floor under
 * it, splashes, sinks slowly for a fixed number of ticks, transfers it to the dive destination
 * scenario and settles it on the floor there. While it moves, Run pushes nearby creatures aside.
 * Each tick it also hides contained creatures and, after a trigger or action has set m_iDano,
 * sends one round of savage impacts to those with life left. Acting on the sunk cage while it
 * holds creatures opens it and lets the living ones out.
 */
using System;
using UnityEngine;
using static Globals;

public class C_CarcelBambu : CCompor
{
    /// <summary>
    /// Run moves the cage through COLGADA, CAYENDO, HUNDIENDOSE_ARRIBA, HUNDIENDOSE_ABAJO and
    /// PARADA in that order. The value is saved as one byte.
    /// </summary>
    public enum TEstadoCarcel : int
    {
        COLGADA = 0,
        CAYENDO,
        ENSUELO,
        HUNDIENDOSE_ARRIBA,
        HUNDIENDOSE_ABAJO,
        PARADA
    }

    /// <summary>
    /// The check increments first and then compares, so the transfer happens on the 26th sinking
    /// tick, after about 26 × 0.70 = 18.2 units of descent.
    /// </summary>
    public const uint TICKS_ANTES_DE_HUNDIRSE = 25;

    // public:
    public C_CarcelBambu()
    {
        // A single iterator is built here and reused by Run on every tick.
        m_TInfoBichoContenido_Iter = new CLinkedListPtrIterator<TInfoBichoContenido>();
    }

    public override int Init(CMsb pMsb)
    {
        End();
        // BorraVars sets the impact handler to null, and Init creates a new one below.
        BorraVars();
        int iResultado = 0;

        iResultado = base.Init(pMsb);
        // POS_SAL is the exit point for released captives. If the key exists without an XYZ
        // subkey, the point becomes zero and Init returns 1. If the key is missing, the point
        // stays zero from BorraVars with no error. The block is skipped when the base Init failed.
        CMsb pSubMsbTemp = pMsb.FindKey("POS_SAL");
        if (pSubMsbTemp != null && iResultado == 0)
        {
            CMsb pSubMsbPos = pSubMsbTemp.FindKey("XYZ");
            if (pSubMsbPos != null)
            {
                pSubMsbPos.GetVector3(ref m_PosInicial);
            }
            else
            {
                m_PosInicial = TVector3.Zero;
            }
            if (pSubMsbPos == null)
            {
                iResultado = 1;
            }
        }
        // POS_SOM is the shadow start point and follows the same rules. It is not read once an
        // earlier step has set the result to 1.
        pSubMsbTemp = pMsb.FindKey("POS_SOM");
        if (pSubMsbTemp != null && iResultado == 0)
        {
            CMsb pSubMsbPos = pSubMsbTemp.FindKey("XYZ");
            if (pSubMsbPos != null)
            {
                pSubMsbPos.GetVector3(ref m_PosSombraInicio);
            }
            else
            {
                m_PosSombraInicio = TVector3.Zero;
            }
            if (pSubMsbPos == null)
            {
                iResultado = 1;
            }
        }

        // se encarga de la reaccion al impacto
        m_pGestorImpactos = new CGestorImpactosEnergia();
        // The handler is created even when RECEPTOR_IMPACTOS is absent, and in that case it is
        // never initialised. Attach and Detach call it without a null check.
        CMsb pSubMsg_ReceptorImpactos = pMsb.FindKey("RECEPTOR_IMPACTOS");
        if (pSubMsg_ReceptorImpactos != null)
        {
            m_pGestorImpactos.Init(pSubMsg_ReceptorImpactos);
        }

        string pszTemp;
        // Str2Fli turns each event name into a numeric code. The cage raises the rope-cut and
        // cage-open codes itself and registers for the kill code in PostInit.
        pszTemp = pMsb.FindKeyedStr("FLI_SE_CORTA_CUERDA", "");
        m_uEvento_CORTA_CUERDA = Base.Str2Fli(pszTemp);

        pszTemp = pMsb.FindKeyedStr("FLI_SE_ABRE_CARCEL", "");
        m_uEvento_ABRE_CARCEL = Base.Str2Fli(pszTemp);

        pszTemp = pMsb.FindKeyedStr("FLI_MATAR_OCUPANTES", "");
        m_uEvento_MATAR_OCUPANTES = Base.Str2Fli(pszTemp);

        return iResultado;
    }


    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }


    public override int Attach(CBicho pBicho)
    {
        int iResultado = base.Attach(pBicho);
        if (iResultado == 0)
        {
            m_pBicho.SetTipoBicho(TipoBicho.TPB_ASIENTO, null);
            m_pGestorImpactos.Attach(m_pBicho);
            // The height at attach time becomes the top of the fall, which Run uses for the shadow
            // ratio.
            m_fZInicial = m_pBicho.m_DescPos.Posicion.z;
        }
        return iResultado;
    }


    public override void Detach()
    {
        // The handler is detached while the creature reference is still set.
        m_pGestorImpactos.Detach();
        m_pBicho = null;
    }

    public override void RecibeMensaje(int iMensaje, object objParam)
    {
        TMensaje uMensaje = (TMensaje)(iMensaje);
        switch (uMensaje)
        {
            case TMensaje.MSG_ACTUASOBRE:
                {
                    // Acts only after the cage has reached the water, and only while it holds at
                    // least one creature.
                    if ((m_EstadoCarcel == C_CarcelBambu.TEstadoCarcel.HUNDIENDOSE_ARRIBA ||
                            m_EstadoCarcel == C_CarcelBambu.TEstadoCarcel.HUNDIENDOSE_ABAJO ||
                            m_EstadoCarcel == C_CarcelBambu.TEstadoCarcel.PARADA) &&
                        m_pBicho.GetContenedor().GetNumBichos() > 0)
                    {
                        // This makes the next Run send impacts to any creature still inside with
                        // life left.
                        m_iDano = 1;

                        // abrimos la jaula pues impactan sobre ella y ademas avisamos a interesados como la prision
                        g_pMundo.GetIntendencia().LanzarEvento(m_uEvento_ABRE_CARCEL);
                        m_pBicho.Anim_CargaFicheroAni("JaulaKwaiVacia.ani");

                        // Counts the released captives, which all appear 65 units above the cage.
                        // The first goes 17 units along x facing 195 degrees, the second 28 units
                        // along y facing 75 degrees, and later ones at the exit point itself with
                        // their angle unchanged.
                        int iPrimeroFuera = 0;
                        // The loop ends when no living captive is left. It takes the first
                        // living captive, which leaves the container on each pass, and stops
                        // early if none is found.
                        while (m_pBicho.GetContenedor().GetNumBichosVivos() > 0)
                        {
                            CBicho pBicho = null;
                            // The search restarts from the head of the list on each pass, because
                            // the previous release has changed the list.
                            CLinkedListPtrIterator<TInfoBichoContenido> Iter = new CLinkedListPtrIterator<TInfoBichoContenido>();
                            Iter.Set(m_pBicho.GetContenedor().GetListaBichosContenidos(), true);
                            while (!Iter.IsAtEnd)
                            {
                                TInfoBichoContenido pInfo = (TInfoBichoContenido)Iter;
                                // Captives on their way are neither counted alive nor let out.
                                if ((pInfo.uFlags & (uint)TInfoBichoContenido.TFlags.FL_ESTA_DE_VIAJE) == 0u &&
                                    !pInfo.pBicho.EstaMuertoOMuriendo())
                                {
                                    pBicho = pInfo.pBicho;
                                    break;
                                }
                                ++Iter;
                            }
                            Iter.End();
                            if (pBicho == null)
                            {
                                break;
                            }
                            if (!pBicho.EstaMuertoOMuriendo())
                            {
                                // sacamos el bicho en un punto rígido
                                TSector pSector = g_pMundo.GetMundoSectores().GetMapa((uint)m_pBicho.m_nEscenario).FindSector3D(m_PosInicial);
                                TVector3 Posicion = new TVector3(m_PosInicial.x, m_PosInicial.y, m_pBicho.m_DescPos.Posicion.z + 65);

                                if (iPrimeroFuera == 0)
                                {
                                    Posicion.x += 17;
                                    pBicho.SetAngulo(TAngulo.MakeAnguloGrados(195));
                                }
                                else if (iPrimeroFuera == 1)
                                {
                                    Posicion.y += 28;
                                    pBicho.SetAngulo(TAngulo.MakeAnguloGrados(75));
                                }
                                ++iPrimeroFuera;

                                m_pBicho.GetContenedor().SacaBichoEnPos(pBicho, Posicion, pSector, pBicho.m_nEscenario);
                                pBicho.SetPintable(true);
                                // Each released captive starts in dive mode at its exit position.
                                pBicho.GetMotor().SetModoBucear(Posicion, m_pBicho.m_nEscenario, 0);
                            }
                        }
                    }
                    break;
                }
            case TMensaje.MSG_TRIGGER: {
                    // A trigger only schedules damage. The impacts are sent in Run, which then
                    // clears m_iDano.
                    m_iDano = 1;
                    break;
                }
            case TMensaje.MSG_MENSAJE_DE_NOTIFICADOR_IMPACTO:
                {
                    // Only a notification received while hanging starts the fall. If the cage has
                    // no sector, it stays hanging and no event is raised.
                    if (m_EstadoCarcel == TEstadoCarcel.COLGADA)
                    {
                        TVector3 Posicion = m_pBicho.m_DescPos.Posicion;
                        if (m_pBicho.GetSector() != null)
                        {
                            g_pMundo.GetIntendencia().LanzarEvento(m_uEvento_CORTA_CUERDA);

                            m_EstadoCarcel = C_CarcelBambu.TEstadoCarcel.CAYENDO;
                            // The fall target is the sector's floor height under the cage's x and
                            // y.
                            m_fZFinal = m_pBicho.GetSector().GetAltura(Posicion.x, Posicion.y);
                        }
                    }
                    break;
                }
        }
    }


    public override void Run()
    {
        switch (m_EstadoCarcel)
        {
            case TEstadoCarcel.CAYENDO:
                {
                    // Acceleration itself grows each tick, so the downward steps are 0.035, 0.105
                    // and 0.21 units on the first three ticks.
                    m_fAcc += 0.035f;
                    m_fVel += m_fAcc;

                    TVector3 Ppos = m_pBicho.m_DescPos.Posicion;

                    float fNewZ = Ppos.z;
                    fNewZ -= m_fVel;

                    // si nos acercamos comprobamos si hay el suficiente agua para que descienda
                    if (fNewZ < m_fZFinal)
                    {
                        {
                            // Overshooting clamps the cage to the target, switches it to sinking
                            // and makes the splash once.
                            fNewZ = m_fZFinal;
                            m_EstadoCarcel = C_CarcelBambu.TEstadoCarcel.HUNDIENDOSE_ARRIBA;

                            // creamos un chapoteo
                            CreaChofAgua(m_pBicho.GetpDescPos().Posicion, m_pBicho.GetpDescPos().pSector);
                            m_pBicho.Anim_SetSecLibre(860, -1.0f, 1.0f);
                            m_pBicho.GetAnimador().Anim_SetVisualComoUltimo(true);
                        }
                    }
                    else if (fNewZ <= m_fZFinal + 20)
                    {
                        // Within 20 units above the target, the cage is drawn as last, as it is
                        // from the splash on.
                        m_pBicho.GetAnimador().Anim_SetVisualComoUltimo(true);
                    }

                    Ppos.z = fNewZ;

                    m_pBicho.SetPos(Ppos);

                    TVector3 NewPos = new TVector3();
                    NewPos.x = m_pBicho.m_DescPos.Posicion.x;
                    NewPos.y = m_pBicho.m_DescPos.Posicion.y;

                    // The floor under the cage's current x and y is the bottom of the height
                    // ratio.
                    NewPos.z = m_pBicho.GetSector().GetAltura(NewPos);

                    // calculamos un multiplicador entre 0 y 1 de la altura de la bola respecto a la de inicio y la de fin
                    float fRes = (m_pBicho.m_DescPos.Posicion.z - NewPos.z) / (m_fZInicial - NewPos.z);

                    // Example: with a start height of 100 and a floor of 0, a cage at z 25 gives
                    // fRes 0.25, so the offset from m_PosSombraInicio is weighted by 0.75.
                    GlobalMembers.AddScaledVector(ref NewPos, m_PosSombraInicio, new TVector3(NewPos.x - m_PosSombraInicio.x, NewPos.y - m_PosSombraInicio.y, 0), (1 - fRes));

                    break;
                }
            case TEstadoCarcel.HUNDIENDOSE_ARRIBA:
                {
                    TVector3 Posicion = m_pBicho.m_DescPos.Posicion;

                    float fNewZ = Posicion.z;
                    // Sinks by a fixed 0.70 units per tick while the ticks are counted.
                    fNewZ -= 0.70f;
                    Posicion.z = fNewZ;

                    m_pBicho.SetPos(Posicion);

                    float fDiffTrustvesAlt = Math.Abs(Posicion.z - m_pBicho.GetSector().GetAltura(Posicion));

                    if (++m_uTicksCayendo > TICKS_ANTES_DE_HUNDIRSE)
                    {
                        m_pBicho.GetAnimador().Anim_SetVisualComoNoPreferente();

                        // The cage moves to the scenario that diving from its sector leads to,
                        // keeping its position and angle. The floor there becomes the new target.
                        int iNumEscenarioDestino = g_pMundo.CalcEscenarioDestinoBuceo(m_pBicho.GetSector());
                        TSector pDestino = g_pMundo.GetMundoSectores().GetMapa((uint)iNumEscenarioDestino).FindSector3D(m_pBicho.m_DescPos.Posicion);
                        m_pBicho.Transfer(m_pBicho.m_DescPos.Posicion, pDestino, m_pBicho.GetAngulo());

                        m_fZFinal = m_pBicho.GetSector().GetAltura(m_pBicho.m_DescPos.Posicion);
                        m_EstadoCarcel = C_CarcelBambu.TEstadoCarcel.HUNDIENDOSE_ABAJO;
                    }

                    break;
                }
            case TEstadoCarcel.HUNDIENDOSE_ABAJO:
                {
                    TVector3 Posicion = m_pBicho.m_DescPos.Posicion;
                    float fNewZ = Posicion.z;

                    // Descends 0.25 units per tick until it reaches that floor. From PARADA on,
                    // Run no longer moves it.
                    fNewZ -= 0.25f;
                    if (fNewZ < m_fZFinal)
                    {
                        fNewZ = m_fZFinal;
                        m_EstadoCarcel = TEstadoCarcel.PARADA;
                    }

                    Posicion.z = fNewZ;
                    m_pBicho.SetPos(Posicion);
                    break;
                }
            case TEstadoCarcel.COLGADA:
            case TEstadoCarcel.PARADA:
                {
                    break;
                }
        }

        CBicho pBichoImpacto;
        uint uNumBichosDanables = 0;
        CBicho[] paBichosDanables = new CBicho[4];

        bool bEntraBichos = false;

        switch (m_EstadoCarcel)
        {
            case TEstadoCarcel.CAYENDO:
            case TEstadoCarcel.HUNDIENDOSE_ARRIBA:
            case TEstadoCarcel.HUNDIENDOSE_ABAJO:
                {
                    // comprobamos los bichos del sector a ver si entran
                    g_pMundo.ResetVisitaBichos();
                    if (m_pBicho.GetSector() != null)
                    {
                        CHashBicho pHashBichos = m_pBicho.GetSector().GetMapa().GetHashBichos();
                        if (pHashBichos != null)
                        {
                            // The square 32 units on each side of the cage is converted to hash
                            // cell indices. Indices outside the grid are skipped by the two bounds
                            // checks.
                            TVectorI2 LowEnd = pHashBichos.GetIJCeldaUnsafe(m_pBicho.m_DescPos.Posicion.x - 32.0f, m_pBicho.m_DescPos.Posicion.y - 32.0f);
                            TVectorI2 HighEnd = pHashBichos.GetIJCeldaUnsafe(m_pBicho.m_DescPos.Posicion.x + 32.0f, m_pBicho.m_DescPos.Posicion.y + 32.0f);

                            for (int j = LowEnd.y; j <= HighEnd.y; ++j)
                            {
                                if (j < 0 || j >= pHashBichos.GetDimY())
                                {
                                    continue;
                                }
                                for (int i = LowEnd.x; i <= HighEnd.x; ++i)
                                {
                                    if (i < 0 || i >= pHashBichos.GetDimX())
                                    {
                                        continue;
                                    }
                                    TCelda pCelda = pHashBichos.GetCelda(i, j);
                                    if (pCelda != null && !pCelda.ConjuntoBichos.IsVacio())
                                    {
                                        {
                                            CBicho[] ppElementos = pCelda.ConjuntoBichos.m_paElementos;
                                            int iNumEl = pCelda.ConjuntoBichos.Cuenta();
                                            for (int k = 0; k < iNumEl; ++k)
                                            {
                                                CBicho pBicho = ppElementos[k];
                                                if (pBicho != null && !pBicho.GetVisitado())
                                                {
                                                    // A creature qualifies when it is less than 32 units
                                                    // away horizontally (squared distance under 1024)
                                                    // and its height is from the cage's z up to, but not
                                                    // including, 70 units above it.
                                                    if (GlobalMembers.Dist2VectorXY(m_pBicho.m_DescPos.Posicion, pBicho.m_DescPos.Posicion) < (32 * 32))
                                                    {
                                                        if (pBicho.m_DescPos.Posicion.z >= m_pBicho.m_DescPos.Posicion.z && pBicho.m_DescPos.Posicion.z < m_pBicho.m_DescPos.Posicion.z + 70)
                                                        {
                                                            // The visited mark stops a creature listed in
                                                            // several cells from being pushed twice in one tick.
                                                            // ResetVisitaBichos above clears the marks.
                                                            pBicho.SetVisitado();

                                                            TVector3 Vec = default(TVector3);
                                                            // The push is horizontal, away from the cage centre,
                                                            // and 5 units long. A creature 3 units right and 4
                                                            // units up of the centre moves by (3, 4) more.
                                                            GlobalMembers.SubVector(ref Vec, pBicho.m_DescPos.Posicion, m_pBicho.m_DescPos.Posicion);
                                                            Vec.z = 0;
                                                            GlobalMembers.NormalizeVector(ref Vec);
                                                            GlobalMembers.ScaleVector(ref Vec, Vec, 5);

                                                            pBicho.SetPos(new TVector3(pBicho.m_DescPos.Posicion.x + Vec.x, pBicho.m_DescPos.Posicion.y + Vec.y, pBicho.m_DescPos.Posicion.z));

                                                            // If no sector contains the pushed point, the
                                                            // creature goes to the sector from
                                                            // FindSector3DPorEncima, 20 units above its floor,
                                                            // and is shifted by the push vector a second time.
                                                            TSector pNuevoSector = pBicho.GetSector().GetMapa().FindSector3D(pBicho.m_DescPos.Posicion);
                                                            if (pNuevoSector == null)
                                                            {
                                                                pNuevoSector = pBicho.GetSector().GetMapa().FindSector3DPorEncima(pBicho.m_DescPos.Posicion);
                                                                pBicho.SetPos(new TVector3(pBicho.m_DescPos.Posicion.x + Vec.x, pBicho.m_DescPos.Posicion.y + Vec.y, pNuevoSector.GetAltura(pBicho.m_DescPos.Posicion) + 20));
                                                            }
                                                            pBicho.SetSector(pNuevoSector);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Contained creatures are processed in every state. The moving states first
                    // push outsiders away.
                    bEntraBichos = true;
                    break;
                }
            case TEstadoCarcel.COLGADA:
            case TEstadoCarcel.PARADA:
                {
                    bEntraBichos = true;
                    break;
                }
        }

        // vemos si los que hay encerrados son dañables y les aplicamos impacto
        if (bEntraBichos == true)
        {
            // a los que estuviesen dentro y no tuviesen el flag
            uint iNumHijos = m_pBicho.GetContenedor().GetNumBichos();
            m_TInfoBichoContenido_Iter.Set(m_pBicho.GetContenedor().GetListaBichosContenidos(), true);
            while (!m_TInfoBichoContenido_Iter.IsAtEnd)
            {
                CBicho pBicho = ((TInfoBichoContenido)m_TInfoBichoContenido_Iter).pBicho;
                // Any contained creature whose list-state flags lack the bit value 64 is hidden on
                // every tick.
                if ((pBicho.GetEstadoListas().GetFlags() & 64) != 64)
                {
                    pBicho.SetPintable(false);
                }
                // A creature is collected only while damage is pending and it still has life.
                if (m_iDano > 0 && pBicho.GetVidaActual() > 0)
                {
                    paBichosDanables[uNumBichosDanables] = pBicho;
                    ++uNumBichosDanables;
                }
                ++m_TInfoBichoContenido_Iter;
                --iNumHijos;
            }
            m_TInfoBichoContenido_Iter.End();

            if (uNumBichosDanables > 0)
            {
                m_pBicho.Anim_SetSecLibre(863, -1.0f, 1.0f);

                // Impacts go out from the last collected creature to the first. Each message names
                // the receiving creature itself as pBicho.
                while (uNumBichosDanables > 0)
                {
                    pBichoImpacto = paBichosDanables[uNumBichosDanables - 1];

                    TMsgImpacto pMsgImpacto = new TMsgImpacto();
                    CImpacto pImpacto = new CImpacto();
                    pImpacto.Set(CImpacto.TTipoImpacto.IMPACTO_SALVAJE);
                    pMsgImpacto.pBicho = pBichoImpacto;
                    pMsgImpacto.pImpacto = pImpacto;

                    pBichoImpacto.RecibeMensaje((int)TMensaje.MSG_ERES_IMPACTADO, pMsgImpacto);

                    --uNumBichosDanables;
                }
            }

            // Clearing m_iDano after the sweep gives one round of impacts per trigger or action.
            if (m_iDano > 0)
            {
                m_iDano = 0;
            }
        }
    }



    public override void PostInit()
    {
        // The starting sequence depends on the state, so any state other than COLGADA shows the
        // fallen look. The cage is also registered for the kill-occupants event.
        if (m_EstadoCarcel == TEstadoCarcel.COLGADA)
        {
            m_pBicho.Anim_SetSecLibre(862, -1.0f, 1.0f);
        }
        else
        {
            m_pBicho.Anim_SetSecLibre(860, -1.0f, 1.0f);
        }

        g_pMundo.GetIntendencia().Registra(m_uEvento_MATAR_OCUPANTES, m_pBicho);
    }



    /// <summary>
    /// Plays a physical sound with a side value (1 when the cage's side is 0, otherwise 2) and a
    /// logical sound. It then starts a sprite effect and, only if that effect initialises, a large
    /// particle splash.
    /// </summary>
    public void CreaChofAgua(TVector3 Posicion, TSector pSector)
    {
        uint uTipoBando;

        if (m_pBicho.GetTipoBando() == 0)
        {
            uTipoBando = 1;
        }
        else
        {
            uTipoBando = 2;
        }

        PrimSonidos.Play_SonidoFisicoPos(Base.STR2FLI('Z', 'A', 'M', 'B'), Posicion, pSector.GetIndiceEscenario(), uTipoBando);

        PrimSonidos.PlaySonidoLogico(Base.STR2FLI('C', 'H', 'P', '2'), Posicion, pSector, m_pBicho);

        CEfectoVPSimple pEfecto = new CEfectoVPSimple();
        if (pEfecto.Init(
                m_pBicho,
                Posicion,
                pSector,
                g_RecursosEfectosEspeciales.GetGraphicsResourceLibrary(),
                30.0f,
                g_RecursosEfectosEspeciales.GetGraphicsResourceLibrary().GetBitmapIndex("JumpSplash01"),
                20,
                5,
                1.0f) == 0)
        {
            CPSystemChapoteo pChapoteo = new CPSystemChapoteo();
            // ActivarSistema is reached only when the particle Init does not return 1.
            if (pChapoteo.Init(GameToUnity.ParticleSystem.SplashLarge, GameToUnity.UpdateToBodgedPos(Posicion), TVector3.Zero, ChapoteoType.CHAPOTEO_SUAVE, pSector.GetIndiceEscenario()) != 1)
            {
                pChapoteo.ActivarSistema(false);
            }

            pEfecto.Start();
            g_pMundo.MeteEfectoEnMundo(pEfecto);
        }
        else
        {
            // If the effect fails to initialise, no particles or world effect are created, but
            // both sounds have already played.
            pEfecto = null;
        }
    }

    /// <summary>
    /// Field order fixes the save layout, with the state stored as one byte. On load, BorraVars
    /// nulls the impact handler first, and savSerialiseInstance then fills it by reference.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        base.Serialise(_pRW);
        if (IsOk())
        {
            m_fVel = _pRW.savType(m_fVel);
            m_EstadoCarcel = (C_CarcelBambu.TEstadoCarcel)_pRW.savType((byte)m_EstadoCarcel);
            m_fAcc = _pRW.savType(m_fAcc);
            m_PosInicial = _pRW.savType(m_PosInicial);
            m_PosSombraInicio = _pRW.savType(m_PosSombraInicio);
            m_uTicksCayendo = _pRW.savType(m_uTicksCayendo);
            m_iDano = _pRW.savType(m_iDano);
            m_uEvento_CORTA_CUERDA = _pRW.savType(m_uEvento_CORTA_CUERDA);
            m_uEvento_ABRE_CARCEL = _pRW.savType(m_uEvento_ABRE_CARCEL);
            m_uEvento_MATAR_OCUPANTES = _pRW.savType(m_uEvento_MATAR_OCUPANTES);
            m_fZInicial = _pRW.savType(m_fZInicial);
            m_fZFinal = _pRW.savType(m_fZFinal);
            _pRW.savSerialiseInstance(ref m_pGestorImpactos);
        }
        return 0;
    }


    // privados:
    private string GetStrEstado()
    {
        string szEstado = null;

        // Maps each state to its enum name. A value outside the enum gives null.
        switch (m_EstadoCarcel)
        {
            case TEstadoCarcel.COLGADA:
                szEstado = "COLGADA";
                break;
            case TEstadoCarcel.CAYENDO:
                szEstado = "CAYENDO";
                break;
            case TEstadoCarcel.ENSUELO:
                szEstado = "ENSUELO";
                break;
            case TEstadoCarcel.HUNDIENDOSE_ARRIBA:
                szEstado = "HUNDIENDOSE_ARRIBA";
                break;
            case TEstadoCarcel.HUNDIENDOSE_ABAJO:
                szEstado = "HUNDIENDOSE_ABAJO";
                break;
            case TEstadoCarcel.PARADA:
                szEstado = "PARADA";
                break;
        }

        return szEstado;
    }

    /// <summary>
    /// Fall speed in units per tick, subtracted from z while falling.
    /// </summary>
    private float m_fVel;
    private C_CarcelBambu.TEstadoCarcel m_EstadoCarcel;
    /// <summary>
    /// Grows by 0.035 on each falling tick.
    /// </summary>
    private float m_fAcc;
    /// <summary>
    /// Exit point for released captives, read from POS_SAL.
    /// </summary>
    private TVector3 m_PosInicial;
    /// <summary>
    /// Shadow start point, read from POS_SOM.
    /// </summary>
    private TVector3 m_PosSombraInicio;
    /// <summary>
    /// Counts ticks in HUNDIENDOSE_ARRIBA against TICKS_ANTES_DE_HUNDIRSE. Only BorraVars sets it
    /// back to zero.
    /// </summary>
    private uint m_uTicksCayendo;
    /// <summary>
    /// When above zero, the next Run impacts contained creatures that have life and then resets it
    /// to 0.
    /// </summary>
    private int m_iDano;
    private uint m_uEvento_CORTA_CUERDA;
    private uint m_uEvento_ABRE_CARCEL;
    private uint m_uEvento_MATAR_OCUPANTES;
    /// <summary>
    /// The cage's z at attach time, the top of the fall.
    /// </summary>
    private float m_fZInicial;
    /// <summary>
    /// The current target floor height: first under the cage when the rope is cut, then in the
    /// destination scenario after the transfer.
    /// </summary>
    private float m_fZFinal;
    private CGestorImpactosEnergia m_pGestorImpactos;
    private CLinkedListPtrIterator<TInfoBichoContenido> m_TInfoBichoContenido_Iter;


    public void BorraVars()
    {
        // Returns the cage to hanging with its motion cleared. m_PosSombraInicio and the event
        // codes keep their values.
        m_EstadoCarcel = TEstadoCarcel.COLGADA;
        m_fVel = 0;
        m_fAcc = 0;
        m_fZFinal = 0;
        m_fZInicial = 0;
        m_PosInicial = TVector3.Zero;
        m_pGestorImpactos = null;
        m_uTicksCayendo = 0;
        m_iDano = 0;
    }


    public void LiberaVars()
    {
        m_pGestorImpactos = null;
    }
}
