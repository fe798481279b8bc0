/*
 * Keeps creatures hidden inside an owner creature and brings them back out. Inserting one saves
 * its list-membership flags, removes it from the world lists except the execution list, stops it
 * being drawn and links it to the owner; taking it out reverses those steps at a given position
 * and angle. One member iterator is shared by the lookup, impact and cleanup walks, so those walks
 * must not nest. An incoming impact is divided among the living hidden creatures as new generic
 * impacts. A static helper finds where, and facing which way, a creature leaves by crossing the
 * line from the hideout sector's centroid to a map point with that sector's walls.
 */
using UnityEngine;

public class CEscondite
{
    /// <summary>
    /// Set to true by Init; End only empties the list when this is true, and Serialise only reads
    /// or writes the owner and list when it is true.
    /// </summary>
    private bool m_bOk;
    private CBicho m_pBichoPropietario;             //Bicho con escondite
    private CLinkedListPtr<TInfoBichoEscondido> m_ListaBichosEscondidos = new CLinkedListPtr<TInfoBichoEscondido>();
    /// <summary>
    /// Shared by BuscaInfoBichoEscondido, Msg_EresImpactado and LiberaVars, each doing Set, walk,
    /// End; starting one of these walks inside another would reset the iterator under the outer
    /// loop.
    /// </summary>
    private CLinkedListPtrIterator<TInfoBichoEscondido> m_TInfoBichoEscondido_Iter = new CLinkedListPtrIterator<TInfoBichoEscondido>();

    public CEscondite()
    {
        m_bOk = false;
    }
    public int Init(CBicho pBicho)
    {
        // BorraVars only clears the owner, so calling Init again keeps any entries already in the
        // hidden list.
        BorraVars();
        m_pBichoPropietario = pBicho;
        m_bOk = true;
        return 0;
    }
    public void End()
    {
        if (m_bOk)
        {
            LiberaVars();
        }
    }
    public bool IsOk()
    {
        return m_bOk;
    }
    public int InsertaBicho_Inm(CBicho pBicho)
    {
        return InsertaBicho(pBicho, true);
    }
    public int InsertaBicho_Ret(CBicho pBicho)
    {
        return InsertaBicho(pBicho, false);
    }
    /// <summary>
    /// The _Inm variant passes true, which reaches MeteBichoEnListas with false as its last
    /// argument; the _Ret variant below passes the opposite.
    /// </summary>
    public int SacaBichoEnPos_Inm(CBicho pBicho, TDescriptorPosicion DescPos, TAngulo Angulo)
    {
        return SacaBichoEnPos(pBicho, DescPos, Angulo, true);
    }
    public int SacaBichoEnPos_Ret(CBicho pBicho, TDescriptorPosicion DescPos, TAngulo Angulo)
    {
        return SacaBichoEnPos(pBicho, DescPos, Angulo, false);
    }
    public uint GetNumBichos()
    {
        return m_ListaBichosEscondidos.Cuenta();
    }
    public void Msg_EresImpactado(TMsgImpacto pMsgImpacto)
    {
        //Hacemos este lío con los bichos del escondite para que el daño se reparta igual entre todos los item3d de la caja.
        //Lo que pasaba era que, al recibir el impacto el contenedor, si este recibe el impacto con un % de daño, los item3d solo
        //recibían de timepo parcial ese daño, con lo que petaban antes los que recibían más tiempo de daño parcial.
        CDynamicSet<CBicho> ListaBichos = new CDynamicSet<CBicho>(8);
        // Living creatures are gathered first so that the divisor counts only them; dead hidden
        // creatures get no share and no message.
        ListaBichos.Init(10);
        int iNum = 0;

        m_TInfoBichoEscondido_Iter.Set(GetListaBichosEscondidos(), true);
        while (!m_TInfoBichoEscondido_Iter.IsAtEnd)
        {
            TInfoBichoEscondido pInfoBicho = (TInfoBichoEscondido)m_TInfoBichoEscondido_Iter;

            if (!pInfoBicho.pBicho.EstaMuerto())
            {
                ListaBichos.Inserta(pInfoBicho.pBicho);
                iNum++;
            }

            m_TInfoBichoEscondido_Iter++;
        }
        m_TInfoBichoEscondido_Iter.End();

        int iPowerNuevoImpacto = 0;

        // Guards the divisions against zero; with no living creatures the list is empty and the
        // send loop below does nothing.
        if (iNum > 0)
        {
            CImpacto.TTipoDano TipoDano = pMsgImpacto.pImpacto.GetInfo().TipoDano;
            switch(TipoDano)
            {
                case CImpacto.TTipoDano.TD_ENERGIA:
                    // Integer split with the remainder dropped: 90 damage across 4 living
                    // creatures gives 22 each, and 2 is lost.
                    iPowerNuevoImpacto = pMsgImpacto.pImpacto.GetInfo().iDano / iNum;
                    break;

                case CImpacto.TTipoDano.TD_MITAD_VIDA_INICIAL:
                    // A fixed 100 is split instead of the impact's damage, e.g. 3 creatures get 33
                    // each; types not listed in this switch leave the power at 0.
                    iPowerNuevoImpacto = 100 / iNum;
                    break;

                case CImpacto.TTipoDano.TD_UN_IMPACTO:
                case CImpacto.TTipoDano.TD_MUERTE_INSTANTANEA:
                    iPowerNuevoImpacto = 200 / iNum;
                    break;
            }
        }

        for (uint i = 0; i < ListaBichos.Cuenta(); i++)
        {
            // Each creature gets its own copy of the message carrying a fresh generic impact with
            // the split power, so the incoming impact object is passed on to none of them.
            TMsgImpacto pParamsNuevos = new TMsgImpacto();
            pParamsNuevos.CopyFrom(pMsgImpacto);
            //Creamos un impacto nuevo con el mismo sonido y partículas primero
            CImpacto pImpactoNuevo = new CImpacto();
            pImpactoNuevo.Set(CImpacto.TTipoImpacto.GENERICO);
            pImpactoNuevo.SetDano(iPowerNuevoImpacto);
            pParamsNuevos.pImpacto = pImpactoNuevo;

            ListaBichos.GetElem((int)i).RecibeMensaje((int)TMensaje.MSG_ERES_IMPACTADO, pParamsNuevos);
        }
    }
    public CLinkedListPtr<TInfoBichoEscondido> GetListaBichosEscondidos()
    {
        return m_ListaBichosEscondidos;
    }
    public int Serialise(ISavRW _pRW)
    {
        if(_pRW.IsReading())
        {
            BorraVars();
        }

        // The flag is read or written before the rest, and the owner and list travel only when it
        // is true, so reading and writing must keep this order.
        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk)
        {
            m_pBichoPropietario = _pRW.savPtr(m_pBichoPropietario);
            _pRW.SavSerialiseList(m_ListaBichosEscondidos);
        }
        return 0;
    }
    /// <summary>
    /// Returns 0 when the creature is added, 1 when it is already hidden here or the list insert
    /// fails.
    /// </summary>
    private int InsertaBicho(CBicho pBicho, bool bInmediato)
    {
        int iRetVal = 1;
        TInfoBichoEscondido pInfoBicho = BuscaInfoBichoEscondido(pBicho);
        if (pInfoBicho == null)
        {
            TInfoBichoEscondido pNewInfoBichoEscondido = new TInfoBichoEscondido();
            pNewInfoBichoEscondido.pBicho = pBicho;
            // The flags are saved before removal so that SacaBichoEnPos can put the creature back
            // into the same lists.
            pNewInfoBichoEscondido.EstadoActualEnListas.CopyFrom(pBicho.GetEstadoListas());
            // FL_LISTA_TODAS_MENOS_EJEC is 0x1FF with FL_LISTA_EJEC (0x040) cleared, so the
            // creature stays in the execution list while hidden.
            Globals.g_pMundo.SacaBichoDeListas(pBicho, (ushort)(CEstadoListas.FlagsListasBichos.FL_LISTA_TODAS_MENOS_EJEC), true);
            pBicho.SetPintable(false);
            pBicho.SetBichoEsconditeEnElQueEsta(m_pBichoPropietario);

            if (m_ListaBichosEscondidos.Inserta(pNewInfoBichoEscondido))
            {
                iRetVal = 0;
            }
        }
        return iRetVal;
    }
    /// <summary>
    /// Returns 0 when the creature was hidden here and has been taken out, 1 when it is not in the
    /// list.
    /// </summary>
    private int SacaBichoEnPos(CBicho pBicho, TDescriptorPosicion DescPos, TAngulo Angulo, bool bInmediato)
    {
        int iRetVal = 1;
        TInfoBichoEscondido pInfoBicho = BuscaInfoBichoEscondido(pBicho);
        if (pInfoBicho != null)
        {
            m_ListaBichosEscondidos.Saca(pInfoBicho);

            pInfoBicho.pBicho.SetBichoEsconditeEnElQueEsta(null);
            pInfoBicho.pBicho.SetAngulo(Angulo);
            // Moves the creature to the scenario of the target sector at the given position; the
            // angle is set first.
            pInfoBicho.pBicho.Transfer(DescPos.pSector.GetIndiceEscenario(), DescPos.Posicion, DescPos.pSector);
            pInfoBicho.pBicho.SetPintable(true);

            if(bInmediato)
            {
                // Only the saved flags are restored, masked to leave out FL_LISTA_EJEC: saved
                // 0x04D (SELE, VISI, CHOC, EJEC) becomes 0x00D.
                Globals.g_pMundo.MeteBichoEnListas(pInfoBicho.pBicho, pInfoBicho.EstadoActualEnListas.GetFlags() & (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_TODAS_MENOS_EJEC, false);
            }
            else
            {
                Globals.g_pMundo.MeteBichoEnListas(pInfoBicho.pBicho, pInfoBicho.EstadoActualEnListas.GetFlags() & (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_TODAS_MENOS_EJEC, true);
            }
            pInfoBicho = null;

            iRetVal = 0;
        }
        return iRetVal;
    }
    /// <summary>
    /// Linear search by reference; a break leaves the iterator on the match, so the result is read
    /// before End resets it.
    /// </summary>
    private TInfoBichoEscondido BuscaInfoBichoEscondido(CBicho pBicho)
    {
        // Busca el Info del CBicho del parámetro dentro de
        // la lista de bichos del escondite
        m_TInfoBichoEscondido_Iter.Set(m_ListaBichosEscondidos, true);
        while (!m_TInfoBichoEscondido_Iter.IsAtEnd)
        {
            TInfoBichoEscondido pInfoBicho = (TInfoBichoEscondido)m_TInfoBichoEscondido_Iter;

            if (pInfoBicho.pBicho == pBicho)
            {
                break;
            }
            m_TInfoBichoEscondido_Iter++;
        }

        TInfoBichoEscondido pRetVal = (m_TInfoBichoEscondido_Iter.IsAtEnd ? null : (TInfoBichoEscondido)m_TInfoBichoEscondido_Iter);
        m_TInfoBichoEscondido_Iter.End();
        return pRetVal;
    }
    private void LiberaVars()
    {
        m_TInfoBichoEscondido_Iter.Set(m_ListaBichosEscondidos, true);
        while (!m_TInfoBichoEscondido_Iter.IsAtEnd)
        {
            // The loop has no ++, so each pass depends on BorraAct leaving the iterator on the
            // following entry until the list is empty.
            m_TInfoBichoEscondido_Iter.BorraAct();
        }
        m_TInfoBichoEscondido_Iter.End();
    }
    private void BorraVars()
    {
        m_pBichoPropietario = null;
    }

    /// <summary>
    /// Returns false unless the selected world viewer shows the hideout's scenario, the line toward
    /// the map point crosses a wall of the hideout's sector, and the sector beyond that wall is
    /// valid for allied movement; DescPosSalida is filled in place.
    /// </summary>
    public static bool CalculaPosDeSalidaDeEscondite(TDescriptorPosicion DescPosSalida, ref TAngulo pAngSalida, CBicho pEscondite, CBicho pBichoASacar, TVector2 vPosMapaDest)
    {
        //Tenemos que calcular la posición de salida y el ángulo de salida que va a tener el CBicho cuando salga del pEscondite.
        bool bPuedesalir = false;

        CVentanaVisorMundo pVisor = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();
        if (pVisor.GetEscenario() == pEscondite.m_nEscenario)
        {
            TVector3 vPosDest = new TVector3();
            CTransformacionMundo pTM = pVisor.GetTransformacionMundo();
            TPared pParedQueCruza = null;

            //Cogemos la posición seleccionada para sacarlo en el Visor del mapa y la hacemos pasar a coordenadas de Mundo.
            pTM.MapaAMundo(ref vPosDest, vPosMapaDest, 0.0f);

            //Sacamos la posición del sector del escondite.
            TVector3 vPosEsc = pEscondite.GetSector().GetCentroide();

            //Calculamos la línea que cruza entre esas posiciones.
            TVector2 Posicion2dCruza = new TVector2();
            // The ground plane uses x and y of the vectors, with y standing in the local names
            // ending in Z.
            float fPX1 = vPosEsc.x; float fPZ1 = vPosEsc.y;
            // Direction from the centroid to the destination, not normalised; its length sets the
            // span that the segment test checks against the walls.
            float fPD1tX = (vPosDest.x - vPosEsc.x); float fPD1tZ = (vPosDest.y - vPosEsc.y);

            //Calculamos las paredes que cruza y la posición en la que la cruza.
            for (uint i = 0; i < pEscondite.GetSector().GetNumParedes() && bPuedesalir == false; i++)
            {
                pParedQueCruza = pEscondite.GetSector().GetPared(i);
                float fLambda = 0.0f;

                float fX0 = pParedQueCruza.pV0.Coords.x;
                float fZ0 = pParedQueCruza.pV0.Coords.y;
                float fD0tX = pParedQueCruza.VecPared.x;
                float fD0tZ = pParedQueCruza.VecPared.y;
                if (Geometry.geom2d_point_intersect_segment_segment_only_lambda(fX0, fZ0, fD0tX, fD0tZ, fPX1, fPZ1, fPD1tX, fPD1tZ, ref fLambda) != 0)
                {
                    // The crossing point is taken along the wall: a wall from (0,0) with vector
                    // (10,0) and lambda 0.3 gives (3,0).
                    Posicion2dCruza.x = fX0 + (fLambda * fD0tX);
                    Posicion2dCruza.y = fZ0 + (fLambda * fD0tZ);
                    bPuedesalir = true;
                }
            }


            if (bPuedesalir == true)
            {
                //Sacar de la lista de paredes que cruza una valida por la que salir.
                TSector pSectorAc = pParedQueCruza.GetOtroSector();
                TPared pParedGemela = pParedQueCruza.GetGemela();

                if (pSectorAc != null && (CSEC.SectorEsValido(pSectorAc, pBichoASacar, TTipoMovilidad.TMOV_ALIADO, 0u) == true))
                {
                    DescPosSalida.pSector = pSectorAc;
                    DescPosSalida.Posicion.x = Posicion2dCruza.x;
                    DescPosSalida.Posicion.y = Posicion2dCruza.y;

                    // A flat twin wall gives the height directly; otherwise the sector's plane z =
                    // a*x + b*y + c is used, e.g. {0.5, 0, 2} at x = 4 gives 4.
                    if (pParedGemela.Z0 == pParedGemela.Z1)
                    {
                        DescPosSalida.Posicion.z = pParedGemela.Z0;
                    }
                    else
                    {
                        float[] fEq = pSectorAc.EcuacionPlano;
                        DescPosSalida.Posicion.z = (fEq[0] * Posicion2dCruza.x) + (fEq[1] * Posicion2dCruza.y) + fEq[2];
                    }

                    // A point on the wall may fall outside the sector, so it is moved 0.1% toward
                    // the centroid: (3,0,0) with centroid (13,10,0) becomes (3.01,0.01,0).
                    if (!DescPosSalida.pSector.PuntoEnSector(DescPosSalida.Posicion))
                    {
                        TVector3 vCentroideSector = DescPosSalida.pSector.GetCentroide();
                        DescPosSalida.Posicion.x = DescPosSalida.Posicion.x + ((vCentroideSector.x - DescPosSalida.Posicion.x) * 0.001f);
                        DescPosSalida.Posicion.y = DescPosSalida.Posicion.y + ((vCentroideSector.y - DescPosSalida.Posicion.y) * 0.001f);
                        DescPosSalida.Posicion.z = DescPosSalida.Posicion.z + ((vCentroideSector.z - DescPosSalida.Posicion.z) * 0.001f);
                    }

                    //Calculamos el ángulo al que debe salir el CBicho.
                    pAngSalida.SetFromVector(fPD1tX, fPD1tZ);
                }
                else
                {
                    //No se puede salir por donde ha querido o la posición de salida no está en un un sector.
                    bPuedesalir = false;
                }
            }
        }

        return bPuedesalir;
    }

}
