/*
 * Gives read access to a CBicho's components, flags and state, and handles its flash flags, visit
 * stamps, path-segment regeneration checks, the handling-area test and a scan for nearby visible
 * enemies. It also manages five "transfer lookouts": window, door, ladder, hook and ladder access.
 * Each lookout is a stored reference to another bicho, set by a SetMirandoPor method and cleared
 * by a Quita method, and both toggle the dummy's visibility for the view. While a reference is
 * set, the matching getters cast that bicho's special info to the expected type and read the
 * destination sector, position, angle and scenario from it. Most of those getters read the
 * reference without a null check, so call them only between the Set and the Quita.
 */
using UnityEngine;

public partial class CBicho : CReceptorMensajes
{
    /// <summary>
    /// Two sources for the grid graphic: if m_bGfxEnCuadriculaDependeCompor is set, the behaviour
    /// component writes the name into the ref string and the stored id is ignored. Otherwise the
    /// name is looked up from the id in m_pInfoBichoEnCuadricula.
    /// </summary>
    public void GetGfxEnCuad(ref string pszGfxEnCuad,  uint uMaxCaracteres)
    {
        if(m_bGfxEnCuadriculaDependeCompor)
        {
            m_pCompor.GetGfxBichoEnCuadricula(ref pszGfxEnCuad);
            return;
        }

        pszGfxEnCuad = InfoCuadricula.FindNombreGFXEnCuadPorId(m_pInfoBichoEnCuadricula.IdGfxEnCuad);
    }

    /// <summary>
    /// The stored id is read only by the lookup branch of GetGfxEnCuad, so it has no visible effect
    /// while the graphic depends on the behaviour component.
    /// </summary>
    public void SetGfxEnCuad(IdGfxEnCuad.Val IdGfx)
    {
        m_pInfoBichoEnCuadricula.IdGfxEnCuad = IdGfx;
    }
    /// <summary>
    /// With no behaviour component this returns false and leaves pszNum as it was. Otherwise it
    /// returns the component's own answer.
    /// </summary>
    public bool GetFraseNumeritoEnCuad(ref string pszNum, int iLongSz)
    {
        bool bGet = false;
        if(m_pCompor != null)
        {
            bGet = m_pCompor.GetFraseNumeritoEnCuad(ref pszNum, iLongSz);
        }
        return bGet;
    }

    public uint GetTipoColision()
    {
        return m_uTipoColision;
    }

    public bool EstaEnMundo()
    {
        return m_EstadoEnMundo.EstaEnMundo();
    }

    public uint GetFlagsListas()
    {
        return m_EstadoListas.GetFlags();
    }

    public CVista GetVista()
    {
        return m_pVista;
    }

    /// <summary>
    /// Returns the view only if it exists, is active and has view type 1, and the bicho is neither
    /// dead nor flagged as having an internal view. In every other case it returns null. For
    /// example, a dead bicho with an active type-1 view gets null, so callers only need to test for
    /// null.
    /// </summary>
    public CVista GetVistaParaJugador()
    {
        CVista pVista = null;
        if(m_pVista!=null && 
            m_pVista.EstaActiva() && 
            m_pVista.GetTipoVista()==1 &&
            !GetFlags().IsSet(TFlags.FL_BICHO_CON_VISTA_INTERNA) &&
            !GetFlags().IsSet((uint)TFlags.FL_BICHO_MUERTO)) 
            pVista = m_pVista;

        return pVista;
    }

    public CMotor GetMotor()
    {
        return m_pMotor;
    }

    public COido GetOido()
    {
        return m_pOido;
    }

    public COlfato GetOlfato()
    {
        return m_pOlfato;
    }

    public CUsaHab GetUsaHab()
    {
        return m_pUsaHab;
    }

    public CCompor GetCompor()
    {
        return m_pCompor;
    }

    public CVolColision GetVolColision()
    {
        return m_pVolColision;
    }

    public CZonaSeleccion GetZonaSeleccion()
    {
        return m_pZonaSeleccion;
    }

    public CAnimador GetAnimador()
    {
        return m_pAnimador;
    }

    public CAnm2D GetAnimador2d()
    {
        return m_pAnimador2d;
    }

    public CAnm2D GetAnimadorSilueta()
    {
        return m_pAnimadorSilueta;
    }

    public CGestorAnimDisparoPeaton GetGestorAnimadorDisparoPeaton()
    {
        return m_pGestorAnimDisparo;
    }

    public CEncuesta GetEncuesta()
    {
        return m_pEncuesta;
    }

    public CContenedor GetContenedor()
    {
        return m_pContenedor;
    }

    public void SetActualizarPosicionEnContenedor(bool bAct)
    {
        m_bActualizaPosEnContenedor = bAct;
    }

    public bool ActualizaPosicionEnContenedor()
    {
        return m_bActualizaPosEnContenedor;
    }

    public CCuadriculaInv GetCuadricula()
    {
        return m_pCuadricula;
    }

    /// <summary>
    /// Having an inventory needs both the container and the grid. Either one alone counts as no
    /// inventory.
    /// </summary>
    public bool TengoInventario()
    {
        return m_pContenedor != null && m_pCuadricula != null;
    }

    public CDummy GetDummy()
    {
        return m_pDummy;
    }

    /// <summary>
    /// This is the sector from the position descriptor and can be null; other methods here check it
    /// before use.
    /// </summary>
    public TSector GetSector()
    {
        return m_DescPos.pSector;
    }

    public TRailArista GetAristaRailes()
    {
        return m_pAristaRailes;
    }

    public float GetAristaParam()
    {
        return m_fParamArista;
    }

    public CFachada GetFachadaEnLaQueEsta()
    {
        return m_pFachadaEnLaQueEsta;
    }

    public bool IsSentidoAristaDefecto()
    {
        return m_bSentidoDefecto;
    }

    public CFlags GetFlagsPuedeConducir()
    {
        return m_FlagsVehiculosQueConduce;
    }

    public bool FlagsFlash_IsSet(uint uFlag)  
    {
        return m_FlagsFlasheo.IsSet(uFlag);
    }

    /// <summary>
    /// FL_NUNCA_FLASHEABLE blocks every flag. Setting the selection flag also clears the click flag
    /// and resets the click timer, so selection flashing replaces click flashing.
    /// </summary>
    public void FlagsFlash_Set(uint uFlag)
    {
        if(!m_FlagsFlasheo.IsSet(CBicho.TFlagsFlasheo.FL_NUNCA_FLASHEABLE))
        {
            if((uFlag & CBicho.TFlagsFlasheo.FL_FLASHEABLE_SELECCION)!=0)
            {
                FlagsFlash_Clear(CBicho.TFlagsFlasheo.FL_FLASHEABLE_PORCLICK);
                m_iTiempoFlasheadoPorClick = 0;                
            }

            // The state is read before Set so the method can tell a change from all-clear to
            // some-set apart from adding another flag.
            bool bPreviousStateValue = m_FlagsFlasheo.GetVal()!=0;

            m_FlagsFlasheo.Set(uFlag);

            // Only that first change registers the bicho in the world's extra flashable list and
            // turns the silhouette off. Repeat calls while any flag is already set add no
            // duplicate entry.
            if(!bPreviousStateValue)
            {
                Globals.g_pMundo.MeteBichoEnListaFlasheableAdicional(this);

                Anim_SetUsaSilueta(false);
            }
        }
    }

    /// <summary>
    /// Clearing only changes the flags. It does not remove the bicho from the world's extra
    /// flashable list.
    /// </summary>
    public void FlagsFlash_Clear(uint uFlag) 
    {
        m_FlagsFlasheo.Clear(uFlag);
    }

    public bool FlagsFlash_IsAnySet() 
    {
        if(m_FlagsFlasheo.GetVal()==0)//Any Set es si alguna flag esta a 1, no es todo a 0s
        {
            return false;
        }
        return true;
    }

    public TInfoAliado GetInfoAliado()
    {
        return m_pInfoAliado;
    }

    public object GetInfoEspecial()
    {
        return m_pvInfoEspecial;
    }
    
    /// <summary>
    /// Returns 0 whenever the special info does not implement IInventoryItem, which includes a null
    /// special info.
    /// </summary>
    public uint GetNumberInInventory()
    {
        IInventoryItem asIInventoryItem = m_pvInfoEspecial as IInventoryItem;
        if (asIInventoryItem!=null)
        {
            return asIInventoryItem.GetInventoryCount();
        }
        else
        {
            return 0;
        }
    }
    public CGestorEstadosLogicos GetGEL()
    {
        return m_pGEL;
    }

    /*
     * BICHO EN ZONA INTENDENCIA:
     */ 
    public bool EstaEnZonaInt(uint nZonaInt)
    {
        // Delegates to the world's intendencia zones, so the answer depends on the zone set that
        // the world holds.
        return Globals.g_pMundo.GetIntendencia().GetZonas().EstaBichoEnZona(this, nZonaInt);
    }

    public bool RecienSumergido()
    {
        return m_bRecienSumergido;
    }

    public bool RecienEmergido()
    {
        return m_bRecienEmergido;
    }

    public void SetRecienSumergido(bool bSum)
    {
        m_bRecienSumergido = bSum;
    }

    public void SetRecienEmergido(bool bSum)
    {
        m_bRecienEmergido = bSum;
    }

    /// <summary>
    /// Each change recomputes the definitive paintable state. GetPintable returns this raw flag,
    /// not the definitive result.
    /// </summary>
    public void SetPintable(bool bPintable)
    {
        m_bPintable=bPintable;
        ActualizarPintableDefinitivo();
    }

    public bool GetPintable()
    {
        return m_bPintable;
    }

    /// <summary>
    /// Without a motor this does nothing.
    /// </summary>
    public void SetApartable(bool bApart)
    {
        if(m_pMotor!=null)
        {
            m_pMotor.SetApartable(bApart);
        }
    }

    public void SetVisibleEnLibreta(bool VisibleEnLibreta)
    {
        m_bVisibleEnLibreta = VisibleEnLibreta;
    }

    /// <summary>
    /// All of the following must hold. The flag must be set. The sector must be non-null and not
    /// outside the map, using the sector of the habitaculo bicho the creature is inside when there
    /// is one. Inside a habitaculo, only an animal, seat or hiding-seat habitaculo counts as
    /// visible. Outside one, the bicho must not be inside a container. For example, a bicho inside
    /// a habitaculo of any other type returns false even with the flag set.
    /// </summary>
    public bool GetVisibleEnLibreta()
    {
        bool bEnLIbreta = false;
        if(m_bVisibleEnLibreta)
        {
            TSector pSector = m_DescPos.pSector;
            if(m_pBichoHabitaculoEnElQueEsta!=null)
            {
                pSector = m_pBichoHabitaculoEnElQueEsta.m_DescPos.pSector;
            }
            if(pSector!=null && !pSector.EstaFueraDelMapa())
            {
                if(m_pBichoHabitaculoEnElQueEsta!=null)
                {
                    switch(m_pBichoHabitaculoEnElQueEsta.GetTipoBicho())
                    {
                    case TipoBicho.TPB_ANIMAL:
                    case TipoBicho.TPB_ASIENTO:
                    case TipoBicho.TPB_ASIENTOESCONDITE:
                        bEnLIbreta=true;
                        break;
                    }        
                }
                else if(m_pBichoContenedorEnElQueEsta==null)
                {
                    bEnLIbreta = true; //En el suelo, sin contenedores empotrados, fijo o teniendo.
                }
            }
        }
        return bEnLIbreta;
    }

    public void SetVisitado()
    {
        // Visit stamping: the world's current visit number is copied in, so GetVisitado stays true
        // until the world moves to a new number, and no per-bicho reset is needed between
        // traversals.
        m_uNumVisitado = Globals.g_pMundo.GetVisitaActualBichos();

    }

    public bool GetVisitado()
    {
        return m_uNumVisitado == Globals.g_pMundo.GetVisitaActualBichos();

    }

    /// <summary>
    /// Lets a caller store any number, for example one that differs from the world's current number
    /// so the bicho reads as unvisited.
    /// </summary>
    public void SetVisitaNum(uint uN)
    {
        m_uNumVisitado = uN;
    }

    /// <summary>
    /// This path-segment visit number is supplied by the caller and is kept apart from the world
    /// visit number used by SetVisitado.
    /// </summary>
    public void SetVisitadoTramos(uint uNumVisita)
    {
        m_uNumVisitaTramos = uNumVisita;
    }

    public bool EstaVisitadoTramos(uint uNumVisita)
    {
        return uNumVisita == m_uNumVisitaTramos;
    }

    public void FuerzaRegenaracionTramos()
    {
        // Shifting the stored x by 1 makes ProvocaRegenacionTramos report a mismatch until
        // SetTramoUbicacion stores a new position.
        m_PosTramosCreados.x += 1f;
    }

    public bool ProvocaRegenacionTramos()
    {
        // Uses exact float equality on x, y and z plus an angle comparison, so any movement or
        // turn, however small, asks for regeneration.
        return !(m_PosTramosCreados.x == m_DescPos.Posicion.x && m_PosTramosCreados.y == m_DescPos.Posicion.y && m_PosTramosCreados.z == m_DescPos.Posicion.z && m_Angulo.EsIgual(m_AnguloTramosCreados));
    }

    public CLinkedListPtr<TSector> GetpListaSectoresTrameados()
    {
        return m_SectoresTrameados;
    }

    public void SetTramoUbicacion(TVector3 Pos, TAngulo Ang)
    {
        // Call this after the segments are built so later checks compare against the position and
        // angle they were built from.
        m_PosTramosCreados = Pos;
        m_AnguloTramosCreados.Set(Ang);
    }

    /*
     * HABITACULO  
     */ 
    public CHabitaculo GetHabitaculo()
    {
        return m_pHabitaculo;
    }

    public CPuntoManejo GetPuntoManejo()
    {
        return m_pPuntoManejo;
    }

    public CBicho.TEstadoFisico GetEstadoFisico()
    {
        return m_nEstadoFisico;
    }

    /// <summary>
    /// The test runs only if this bicho has a cylindrical collision volume, both bichos are in the
    /// same scenario and the other bicho has a volume; otherwise the result is false.
    /// </summary>
    public bool EstaEnAreaDeManejo(CBicho pOtroBicho)
    {
        bool bEst = false;
        if(GetVolColision()!=null && GetVolColision().GetFormaVolumen()==CVolColision.FormaVolumen.FORMAVOL_CILINDRICO && m_nEscenario == pOtroBicho.m_nEscenario)
        {
            CVolColisionCilindro pThisColision = (CVolColisionCilindro) GetVolColision();
            if(pOtroBicho.GetVolColision()!=null)
            {
                float fDist = 0f;
                // The distance is picked by the other bicho's volume shape. A shape outside these
                // three leaves fDist at 0, which passes the distance test.
                switch(pOtroBicho.GetVolColision().GetFormaVolumen())
                {
                case CVolColision.FormaVolumen.FORMAVOL_PUNTUAL:
                    fDist = CVolColision.CalcDistanciaCilindricoAPuntual_2(pThisColision,m_DescPos.Posicion,(CVolColisionPuntual) pOtroBicho.GetVolColision(),pOtroBicho.m_DescPos.Posicion);
                    break;
                case CVolColision.FormaVolumen.FORMAVOL_CILINDRICO:
                    fDist = CVolColision.CalcDistanciaCilindricoACilindrico_2(pThisColision,m_DescPos.Posicion,(CVolColisionCilindro) pOtroBicho.GetVolColision(),pOtroBicho.m_DescPos.Posicion);
                    break;
                case CVolColision.FormaVolumen.FORMAVOL_POLIGONAL:
                    fDist = CVolColision.CalcDistanciaCilindricoAPoligonal_2(pThisColision,m_DescPos.Posicion,(CVolColisionPoligonal) pOtroBicho.GetVolColision(),pOtroBicho.m_DescPos.Posicion,pOtroBicho.GetAngulo());
                    break;
                }
                // The threshold is the squared extra handling radius, so the _2 distance is
                // compared squared. For example, a radius of 2 accepts values up to 4.
                bEst = fDist <= m_fRadioExtraManejo*m_fRadioExtraManejo;

                // The line trace only runs after the cheaper distance test passes. The path from
                // this bicho's position to the other's must get through using
                // Criteria_SectorTransitable.
                if (bEst)
                {
                    // Comprobamos la línea
                    bEst = m_DescPos.pSector.GetMapa().TraceLineMoveConEsquivablesCriteria(m_DescPos.Posicion, pOtroBicho.m_DescPos.Posicion, m_DescPos.pSector, 100f, 100f, Criteria_SectorTransitable, this, null);
                }
            }
        }
        return bEst;
    }


    /// <summary>
    /// A null sector counts as not passable, so a trace leaving known sectors fails.
    /// </summary>
    static bool Criteria_SectorTransitable(TSector pSector)
    {
        return pSector!=null && pSector.EsTransitable();
    }


    public int GetVidaInicial()
    {
        return m_iVidaInicial;
    }

    public int GetVidaActual()
    {
        return m_iVidaActual;
    }

    public float GetPorcentajeVida()
    {
        // Worked example: 30 current life out of 120 initial gives 25. The division is in float,
        // so an initial life of 0 gives infinity or NaN rather than an exception.
        return (float)(m_iVidaActual)/(float)(m_iVidaInicial)*100.0f;
    }

    public int GetRango()
    {
        return m_Rango;
    }

    /// <summary>
    /// The argument is stored as the rank unchanged.
    /// </summary>
    public void SetRango(int Uniforme)
    {
        m_Rango = Uniforme;
    }

    public CBicho GetBichoVentanaAsomado()
    {
        return m_pBichoTransferVentana;
    }

    public bool CompruebaEstaMirandoPorVentana()
    {
        return m_pBichoTransferVentana!=null;
    }

    /// <summary>
    /// Only call this while a window is set: the reference is used without a null check and its
    /// special info is cast to TInfoVentana. The scenario goes out through the ref int. The angle
    /// is copied into the caller's TAngulo, so pAngulo must already be an instance.
    /// </summary>
    public TDescriptorPosicion GetPosALaQueMiroPorVentana(ref int pEscenario, ref TAngulo pAngulo)
    {
        TInfoVentana pVentana = (TInfoVentana) GetBichoVentanaAsomado().GetInfoEspecial();
        pEscenario = pVentana.GetEscenarioDestino();
        pAngulo.CopyFrom( pVentana.GetAnguloDestino());
        TDescriptorPosicion Pos = new TDescriptorPosicion();
        Pos.pSector = pVentana.GetSectorDestino();
        Pos.Posicion = pVentana.GetPosDestino();
        return Pos;
    }

    public TDescriptorPosicion GetPosALaQueMiroPorVentana()
    {
        TInfoVentana pVentana = (TInfoVentana) GetBichoVentanaAsomado().GetInfoEspecial();
        TDescriptorPosicion Pos = new TDescriptorPosicion();
        Pos.pSector = pVentana.GetSectorDestino();
        Pos.Posicion = pVentana.GetPosDestino();
        return Pos;
    }

    public TAngulo GetAnguloMirandoPorVentana()
    {
        TInfoVentana pVentana = (TInfoVentana) GetBichoVentanaAsomado().GetInfoEspecial();
        return pVentana.GetAnguloDestino();
    }

    public int GetEscenarioAlQueMiroPorVentana()
    {
        TInfoVentana pVentana = (TInfoVentana) GetBichoVentanaAsomado().GetInfoEspecial();
        return pVentana.GetEscenarioDestino();
    }

    /// <summary>
    /// Only a non-null window-type bicho with special info is accepted, and anything else is
    /// ignored without a message. This does not clear the other lookouts.
    /// </summary>
    public void SetMirandoPorVentana(CBicho pTransfer, bool bConDummyVisible=true)
    {
        if(pTransfer!=null && pTransfer.GetInfoEspecial()!=null && pTransfer.GetTipoBicho() ==  TipoBicho.TPB_VENTANA)
        {
            if (bConDummyVisible) GetDummy().SetVisibleParaVista();
            m_pBichoTransferVentana = pTransfer;
        }
    }

    public void QuitaDeLaVentana()
    {
        // The dummy is hidden even if the lookout was set with bConDummyVisible false, or if
        // another lookout is still active.
        GetDummy().SetInvisibleParaVista();
        m_pBichoTransferVentana = null;
    }

    /*
     * PUERTA
     */
    public CBicho GetBichoPuertaAsomado()
    {
        return m_pBichoTransferPuerta;
    }

    public bool CompruebaEstaMirandoPorPuerta()
    {
        return m_pBichoTransferPuerta!=null;
    }


    /// <summary>
    /// Same pattern as the window: the door's special info is cast to TInfoPuerta, and this must
    /// only be called while a door lookout is set.
    /// </summary>
    public TDescriptorPosicion GetPosALaQueMiroPorPuerta(ref int pEscenario, ref TAngulo pAngulo)
    {
        TInfoPuerta pPuerta = (TInfoPuerta) GetBichoPuertaAsomado().GetInfoEspecial();
        pEscenario = pPuerta.GetEscenarioDestino();
        pAngulo.CopyFrom( pPuerta.GetAnguloDestino());
        TDescriptorPosicion Pos = new TDescriptorPosicion();
        Pos.pSector = pPuerta.GetSectorDestino();
        Pos.Posicion = pPuerta.GetPosDestino();
        return Pos;
    }

    public TDescriptorPosicion GetPosALaQueMiroPorPuerta()
    {
        TInfoPuerta pPuerta = (TInfoPuerta) GetBichoPuertaAsomado().GetInfoEspecial();
        TDescriptorPosicion Pos = new TDescriptorPosicion();
        Pos.pSector = pPuerta.GetSectorDestino();
        Pos.Posicion = pPuerta.GetPosDestino();
        return Pos;
    }

    public TAngulo GetAnguloMirandoPorPuerta()
    {
        TInfoPuerta pPuerta = (TInfoPuerta) GetBichoPuertaAsomado().GetInfoEspecial();
        return pPuerta.GetAnguloDestino();
    }

    public int GetEscenarioAlQueMiroPorPuerta()
    {
        TInfoPuerta pPuerta = (TInfoPuerta) GetBichoPuertaAsomado().GetInfoEspecial();
        return pPuerta.GetEscenarioDestino();
    }

    /// <summary>
    /// Only a non-null door-type bicho with special info is accepted; other arguments are ignored.
    /// </summary>
    public void SetMirandoPorPuerta(CBicho pTransfer, bool bConDummyVisible=true)
    {
        if(pTransfer!=null && pTransfer.GetInfoEspecial()!=null 
            && (pTransfer.GetTipoBicho() ==  TipoBicho.TPB_PUERTA))
        {
            if (bConDummyVisible) GetDummy().SetVisibleParaVista();
            m_pBichoTransferPuerta = pTransfer;
        }
    }

    public void QuitaDeLaPuerta()
    {
        // Hides the dummy regardless of how the lookout was set.
        GetDummy().SetInvisibleParaVista();
        m_pBichoTransferPuerta = null;
    }

    /*
     * ESCALA
     */
    public CBicho GetBichoEscalaAsomado()
    {
        return m_pBichoTransferEscala;
    }

    public bool CompruebaEstaMirandoPorEscala()
    {
        return m_pBichoTransferEscala!=null;
    }

    /// <summary>
    /// The scenario comes from GetEscenarioAlQueMiroPorEscala, which depends on the ladder type.
    /// The sector and point are the ladder info's climb data in the other scenario.
    /// </summary>
    public TDescriptorPosicion GetPosALaQueMiroPorEscala(ref int pEscenario, ref TAngulo pAngulo)
    {
        TInfoEscala pEscala = (TInfoEscala) GetBichoEscalaAsomado().GetInfoEspecial();
        pEscenario = GetEscenarioAlQueMiroPorEscala();
        pAngulo.CopyFrom( pEscala.GetAnguloSubida());
        TDescriptorPosicion Pos = new TDescriptorPosicion();
        Pos.pSector = pEscala.GetSectorSubidaOtroEscenario();
        Pos.Posicion = pEscala.GetPuntoSubida();
        return Pos;
    }

    public TDescriptorPosicion GetPosALaQueMiroPorEscala()
    {
        TInfoEscala pEscala = (TInfoEscala) GetBichoEscalaAsomado().GetInfoEspecial();
        TDescriptorPosicion Pos = new TDescriptorPosicion();
        Pos.pSector = pEscala.GetSectorSubidaOtroEscenario();
        Pos.Posicion = pEscala.GetPuntoSubida();
        return Pos;
    }

    public TAngulo GetAnguloMirandoPorEscala()
    {
        TInfoEscala pEscala = (TInfoEscala) GetBichoEscalaAsomado().GetInfoEspecial();
        return pEscala.GetAnguloSubida();
    }

    /// <summary>
    /// The scenario depends on the ladder type. A regular ladder uses the scenario index of its
    /// climb sector in the other scenario. A rollable or sheet ladder uses the sector scenario of
    /// the window it hangs from. Any other type, or a missing sector or window, gives 0.
    /// </summary>
    public int GetEscenarioAlQueMiroPorEscala()
    {
        TInfoEscala pEscala = (TInfoEscala) GetBichoEscalaAsomado().GetInfoEspecial();
        uint uEscenario = 0;

        switch (GetBichoEscalaAsomado().GetTipoBicho())
        {
        case TipoBicho.TPB_ESCALA:
            {
                if (pEscala.GetSectorSubidaOtroEscenario() != null)
                {
                    uEscenario = (uint) (pEscala.GetSectorSubidaOtroEscenario().GetIndiceEscenario());
                }
            }
            break;
        case TipoBicho.TPB_ESCALA_ENROLLABLE:
        case TipoBicho.TPB_ESCALA_SABANA:
            {
                if (pEscala.GetVentanaDesdeLaCualEstaDesplegada() != null)
                {
                    uEscenario = (uint) (pEscala.GetVentanaDesdeLaCualEstaDesplegada().m_DescPos.pSector.GetIndiceEscenario());
                }
            }
            break;
        }

        return (int) uEscenario ;
    }

    /// <summary>
    /// All three ladder types are accepted; any other type or missing special info is ignored.
    /// </summary>
    public void SetMirandoPorEscala(CBicho pTransfer, bool bConDummyVisible=true)
    {
        if (pTransfer != null && pTransfer.GetInfoEspecial() != null)
        {
            TipoBicho uTipo = pTransfer.GetTipoBicho();
            if (uTipo == TipoBicho.TPB_ESCALA || uTipo == TipoBicho.TPB_ESCALA_ENROLLABLE || uTipo == TipoBicho.TPB_ESCALA_SABANA)
            {
                if (bConDummyVisible) GetDummy().SetVisibleParaVista();
                m_pBichoTransferEscala = pTransfer;
            }
        }
    }

    public void QuitaDeLaEscala()
    {
        // Hides the dummy regardless of how the ladder lookout was set.
        GetDummy().SetInvisibleParaVista();
        m_pBichoTransferEscala = null;
    }


    /*
     * Gancho
     */
    public CBicho GetBichoGanchoAsomado()
    {
        return m_pBichoTransferGancho;
    }

    public bool CompruebaEstaMirandoPorGancho()
    {
        return m_pBichoTransferGancho!=null;
    }

    /// <summary>
    /// The position starts as DP_NULL. It is filled only if the hook hangs from a window whose
    /// special info has a sibling window. The result is then that sibling window's sector and
    /// position.
    /// </summary>
    public TDescriptorPosicion GetPosALaQueMiroPorGancho(ref int pEscenario, ref TAngulo pAngulo)
    {
        TInfoGancho pGancho = (TInfoGancho) GetBichoGanchoAsomado().GetInfoEspecial();
        pEscenario = GetEscenarioAlQueMiroPorGancho();
        pAngulo.CopyFrom(GetAnguloMirandoPorGancho());
        TDescriptorPosicion Pos = new TDescriptorPosicion();
        Pos.DP_NULL();
        if (pGancho != null && pGancho.EstaColgadoAVentana())
        {
            CBicho pVentana = ((TInfoVentana) pGancho.GetVentanaALaQueEstaColgado().GetInfoEspecial()).GetHermano();
            if (pVentana != null)
            {
                Pos.pSector = pVentana.m_DescPos.pSector;
                Pos.Posicion = pVentana.m_DescPos.Posicion;
            }
        }
        return Pos;
    }

    public TDescriptorPosicion GetPosALaQueMiroPorGancho()
    {
        TInfoGancho pGancho = (TInfoGancho) GetBichoGanchoAsomado().GetInfoEspecial();
        TDescriptorPosicion Pos = new TDescriptorPosicion();
        Pos.DP_NULL();
        if (pGancho != null && pGancho.EstaColgadoAVentana())
        {
            CBicho pVentana = ((TInfoVentana) pGancho.GetVentanaALaQueEstaColgado().GetInfoEspecial()).GetHermano();
            if (pVentana != null)
            {
                Pos.pSector = pVentana.m_DescPos.pSector;
                Pos.Posicion = pVentana.m_DescPos.Posicion;
            }
        }
        return Pos;
    }

    /// <summary>
    /// Starts from a zero angle and copies the sibling window's angle only under the same
    /// conditions as the position getters. Otherwise the zero angle is returned.
    /// </summary>
    public TAngulo GetAnguloMirandoPorGancho()
    {
        TInfoGancho pGancho = (TInfoGancho) GetBichoGanchoAsomado().GetInfoEspecial();
        TAngulo Ang;
        Ang = new TAngulo();
        Ang.SetZero();
        if (pGancho != null && pGancho.EstaColgadoAVentana())
        {
            CBicho pVentana = ((TInfoVentana) pGancho.GetVentanaALaQueEstaColgado().GetInfoEspecial()).GetHermano();
            if (pVentana != null)
            {
                Ang.CopyFrom(pVentana.GetAngulo());
            }
        }
        return Ang;
    }

    /// <summary>
    /// The scenario is that of the sibling window. It is 0 when the hook is not hanging from a
    /// window or the window info has no sibling. pGancho is used here without the null check that
    /// the other hook getters make.
    /// </summary>
    public int GetEscenarioAlQueMiroPorGancho()
    {
        TInfoGancho pGancho = (TInfoGancho) GetBichoGanchoAsomado().GetInfoEspecial();
        uint uEscenario = 0;
        if (pGancho.EstaColgadoAVentana())
        {
            TInfoVentana pHermanoVentana = (TInfoVentana) pGancho.GetVentanaALaQueEstaColgado().GetInfoEspecial();
            if (pHermanoVentana != null && pHermanoVentana.TieneHermano())
            {
                uEscenario = (uint) pHermanoVentana.GetHermano().m_nEscenario  ;
            }
        }

        return (int) uEscenario;
    }
    /// <summary>
    /// Unlike the other lookouts, no type check is made: any non-null bicho with special info is
    /// accepted as a hook.
    /// </summary>
    public void SetMirandoPorGancho(CBicho pTransfer, bool bConDummyVisible=true)
    {
        if (pTransfer != null && pTransfer.GetInfoEspecial() != null)
        {
            if (bConDummyVisible) GetDummy().SetVisibleParaVista();
            m_pBichoTransferGancho = pTransfer;
        }
    }

    public void QuitaDelGancho()
    {
        GetDummy().SetInvisibleParaVista();
        m_pBichoTransferGancho = null;
    }


    /*
     * ACCESO ESCALA
     */
    public CBicho GetBichoAccesoEscalaAsomado()
    {
        return m_pBichoTransferAccesoEscala;
    }

    public bool CompruebaEstaMirandoPorAccesoEscala()
    {
        return m_pBichoTransferAccesoEscala!=null;
    }

    /// <summary>
    /// The destination is the ladder linked to the access point. Position and sector come from that
    /// ladder bicho. The angle copied here is the ladder bicho's own angle.
    /// </summary>
    public TDescriptorPosicion GetPosALaQueMiroPorAccesoEscala(ref int pEscenario, ref TAngulo pAngulo)
    {
        TInfoAccesoEscala pAcceEscala = (TInfoAccesoEscala) GetBichoAccesoEscalaAsomado().GetInfoEspecial();
        pEscenario = GetEscenarioAlQueMiroPorAccesoEscala();
        TInfoAccesoEscala pDestino = (TInfoAccesoEscala) GetBichoAccesoEscalaAsomado().GetInfoEspecial();
        pAngulo.CopyFrom( pDestino.GetEscala().GetAngulo());
        TDescriptorPosicion Pos = new TDescriptorPosicion();
        Pos.pSector = pAcceEscala.GetEscala().m_DescPos.pSector;
        Pos.Posicion = pAcceEscala.GetEscala().m_DescPos.Posicion;
        return Pos;
    }

    public TDescriptorPosicion GetPosALaQueMiroPorAccesoEscala()
    {
        TInfoAccesoEscala pAcceEscala = (TInfoAccesoEscala) GetBichoAccesoEscalaAsomado().GetInfoEspecial();
        TDescriptorPosicion Pos = new TDescriptorPosicion();
        Pos.pSector = pAcceEscala.GetEscala().m_DescPos.pSector;
        Pos.Posicion = pAcceEscala.GetEscala().m_DescPos.Posicion;
        return Pos;
    }

    /// <summary>
    /// Returns the climb angle from the linked ladder's TInfoEscala, not the ladder bicho's own
    /// angle used by the ref overload.
    /// </summary>
    public TAngulo GetAnguloMirandoPorAccesoEscala()
    {
        TInfoAccesoEscala pAcceEscala = (TInfoAccesoEscala) GetBichoAccesoEscalaAsomado().GetInfoEspecial();
        TInfoEscala pEscala = (TInfoEscala) pAcceEscala.GetEscala().GetInfoEspecial();
        return pEscala.GetAnguloSubida();
    }

    /// <summary>
    /// The scenario index is read from the linked ladder's sector with no null checks, so the
    /// ladder and its sector must exist.
    /// </summary>
    public int GetEscenarioAlQueMiroPorAccesoEscala()
    {
        TInfoAccesoEscala pAcceEscala = (TInfoAccesoEscala) GetBichoAccesoEscalaAsomado().GetInfoEspecial();
        return pAcceEscala.GetEscala().m_DescPos.pSector.GetIndiceEscenario();
    }

    /// <summary>
    /// Only a non-null ladder-access bicho with special info is accepted.
    /// </summary>
    public void SetMirandoPorAccesoEscala(CBicho pTransfer, bool bConDummyVisible=true)
    {
        if(pTransfer!=null && pTransfer.GetInfoEspecial()!=null 
            && (pTransfer.GetTipoBicho() ==  TipoBicho.TPB_ACCESOESCALA))
        {
            if (bConDummyVisible) GetDummy().SetVisibleParaVista();
            m_pBichoTransferAccesoEscala = pTransfer;
        }
    }

    public void QuitaDelAccesoEscala()
    {
        // Hides the dummy regardless of how the access lookout was set.
        GetDummy().SetInvisibleParaVista();
        m_pBichoTransferAccesoEscala = null;
    }


    /*
     * PARA ANGULO DE VISOR
     */
    public TAngulo GetAnguloPreferenteParaCentrarVisor()
    {
        TAngulo Ang;
        Ang = new TAngulo();
        if (m_pBichoTransferVentana != null)
        {
            TInfoVentana pVentana= ( TInfoVentana) GetBichoVentanaAsomado().GetInfoEspecial();
            if (pVentana.HayAnguloCamara())
            {
                Ang.Set( Misc.AnguloDeVisorAAnguloDeMundo(pVentana.GetMejorAnguloCamara()));                
            }
            else
            {
                Ang.SetSuma(TAngulo.c_180_Ang,pVentana.GetAnguloDestino());//como realmente no miro en realidad.
                Ang.SetSuma(Ang,TAngulo.c_180_Ang);//porque nunca miro de frente.
            }
        }
        else if (m_pBichoTransferPuerta != null)
        {
            TInfoPuerta pPuerta= ( TInfoPuerta) GetBichoPuertaAsomado().GetInfoEspecial();
            if (pPuerta.HayAnguloCamara())
            {
                Ang.Set( Misc.AnguloDeVisorAAnguloDeMundo(pPuerta.GetMejorAnguloCamara()));                
            }
            else
            {
                Ang.SetSuma(TAngulo.c_180_Ang,pPuerta.GetAnguloDestino());//como realmente no miro en realidad.
                Ang.SetSuma(Ang,TAngulo.c_180_Ang);//porque nunca miro de frente.
            }
        }
        return Ang;
    }

    /// <summary>
    /// Each later check overwrites the earlier ones, so the precedence is hook, then window, door,
    /// ladder and ladder access. Null means no lookout is set.
    /// </summary>
    public CBicho GetTransferPorElQueMiro()
    {
        CBicho pTransfer = null;
        if(m_pBichoTransferAccesoEscala!=null)
        {
            pTransfer = m_pBichoTransferAccesoEscala;    
        }
        if (m_pBichoTransferEscala != null)
        {
            pTransfer = m_pBichoTransferEscala;
        }
        if (m_pBichoTransferPuerta != null)
        {
            pTransfer = m_pBichoTransferPuerta;    
        }
        if(m_pBichoTransferVentana!=null)
        {
            pTransfer = m_pBichoTransferVentana;
        }
        if(m_pBichoTransferGancho!=null)
        {
            pTransfer = m_pBichoTransferGancho;
        }        
        return pTransfer;
    }

    /// <summary>
    /// The last passed transfer element holds either an auto-transfer sector or a window or door,
    /// never both; setting one clears the other. A null argument, or no element allocated, leaves
    /// it unchanged.
    /// </summary>
    public void SetUltimoSectorAutoTransferPasado(TSector pSector)
    {
        if(pSector!=null && m_pElementoTransferPasado!=null)
        {
            m_pElementoTransferPasado.pSectorAutoTransfer = pSector;
            m_pElementoTransferPasado.pVentanaOPuerta = null;
        }
    }

    public void SetUltimaPuertaOVentanaPasada(CBicho pBicho)
    {
        if(pBicho!=null && m_pElementoTransferPasado!=null)
        {
            m_pElementoTransferPasado.pSectorAutoTransfer = null;
            m_pElementoTransferPasado.pVentanaOPuerta = pBicho;
        }
    }

    public TElementoTransfer GetUltimoElementoTransferPasado()
    {
        return m_pElementoTransferPasado;
    }

    /// <summary>
    /// Returns null both when no element exists and when the last item passed was a sector.
    /// </summary>
    public CBicho GetUltimaPuertaOVentanaPasada()
    {
        if(m_pElementoTransferPasado==null) return null;
        return m_pElementoTransferPasado.pVentanaOPuerta;
    }

    public bool EstoyMirandoPorTransfer()
    {
        return m_pBichoTransferAccesoEscala!=null || m_pBichoTransferEscala!=null
            || m_pBichoTransferPuerta!=null || m_pBichoTransferGancho!=null || m_pBichoTransferVentana!=null;
    }


    /// <summary>
    /// Scans an 11 by 11 block of hash cells around the bicho, clamped to the grid. For example,
    /// cell (3, 40) in a 64-wide grid scans i from 0 to 8 and j from 35 to 45. Candidates are other
    /// bichos of bando type 1 that are not dead, dying or gagged. The scan stops at the first one
    /// whose head passes the visibility test.
    /// </summary>
    public bool TengoUnAlemanCercaYALaVista()
    {
        bool bTengoAlemanCerca = false;
        if(m_DescPos.pSector!=null)
        {
            // A null sector skips the whole scan and returns false.
            CHashBicho pHashB = m_DescPos.pSector.GetMapa().GetHashBichos();
            TVectorI2 CoordI = pHashB.GetIJCelda(m_DescPos.Posicion.x,m_DescPos.Posicion.y);
            int iMinCoordI = CoordI.x-5<0?0:CoordI.x-5;
            int iMinCoordJ = CoordI.y-5<0?0:CoordI.y-5;
            int iMaxCoordI = CoordI.x+5>pHashB.GetDimX()-1?(int)pHashB.GetDimX()-1:CoordI.x+5;
            int iMaxCoordJ = CoordI.y+5>pHashB.GetDimY()-1?(int)pHashB.GetDimY()-1:CoordI.y+5;

            // These two objects are reused across candidates to avoid allocating one per bicho
            // tested.
            TVector3 PosCabezaBicho =  new TVector3();
            TDescriptorPosicion PosThis = new TDescriptorPosicion();
            for(int i=iMinCoordI;i<=iMaxCoordI && !bTengoAlemanCerca;i++)
            {
                for(int j=iMinCoordJ;j<=iMaxCoordJ && !bTengoAlemanCerca;j++)
                {
                    CDynamicSet<CBicho> pBichos = pHashB.GetBichosCelda(new TVectorI2(i,j));
                    if(pBichos!=null && !pBichos.IsVacio())
                    {
                        int iNum = pBichos.Cuenta();
                        CBicho[] pEleBichos = pBichos.m_paElementos;
                        for(int k=0;k<iNum && !bTengoAlemanCerca;k++)
                        {
                            CBicho pBicho = pEleBichos[k];
                            if(this!=pBicho && pBicho.GetTipoBando()==1 
                                && !pBicho.EstaMuertoOMuriendo() && !pBicho.EstaAmordazado())
                            {
                                TestVisibilidad.CalcPosCabeza(ref PosCabezaBicho,pBicho,0);
                                PosThis.Posicion = m_DescPos.Posicion;
                                PosThis.pSector = m_DescPos.pSector;
                                if (GetVolColision() != null)
                                {
                                    // The start point is raised by the collision volume height, so
                                    // the check runs from the top of this bicho's volume rather
                                    // than its feet.
                                    PosThis.Posicion.z += GetVolColision().GetAltura();
                                }
                                bTengoAlemanCerca = TestVisibilidad.TestVisibilidadPosicion(PosThis,PosCabezaBicho,pBicho,this);
                            }
                        }
                    }
                }
            }
        }
        return bTengoAlemanCerca;
    }   

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public  CFlags GetFlagsCursor()
    {
        return m_FlagsCursor;
    }


    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public  CFlags GetFlagsUsable()
    {
        return m_FlagsUsable;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public  CFlags GetFlagsCogible()
    {
        return m_FlagsCogible;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public  CBitArray GetFlagsVisibilidad()
    {
        return m_FlagsVisibilidad;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public  CFlags GetFlagsEspecialMision()
    {
        return m_FlagsEspecialMision;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public  CFlags GetFlagsTarget()
    {
        return m_FlagsTarget;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public  CFlags GetFlagsConducible()
    {
        return m_FlagsConducible;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public  CFlags GetFlags()
    {
        return m_Flags;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public  CFlags GetFlags2()
    {
        return m_Flags2;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public  void SetTipoColision(uint uTipo)
    {
        m_uTipoColision = uTipo;
    }


    /// <summary>
    /// Dead and dying are separate flags; EstaMuerto does not include the dying state.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public bool EstaMuerto()
    {
        return m_Flags.IsSet((uint)(TFlags.FL_BICHO_MUERTO));
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public bool EstaAmordazado()
    {
        return m_FlagsVisibilidad.IsSet((int)TFlagsVisibilidad.FL_VIS_ATADO_Y_AMORDAZADO);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public bool EstaAtontado()
    {
        // Either the cable-trap flag or the stunned visibility flag counts as stunned.
        return m_FlagsVisibilidad.IsSet((int)TFlagsVisibilidad.FL_VIS_CAIDO_EN_TRAMPA_CABLE) || m_FlagsVisibilidad.IsSet((int)TFlagsVisibilidad.FL_VIS_ATONTADO) ;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public bool EstaMuriendo()
    {
        return m_Flags.IsSet((uint)(TFlags.FL_BICHO_MURIENDO));    
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public bool EstaAgachado()
    {
        // Only the crouched physical state counts; any other state returns false.
        return GetEstadoFisico()==CBicho.TEstadoFisico.FST_AGACHADO;
    }
}
