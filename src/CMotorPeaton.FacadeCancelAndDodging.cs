/*
 * Handles two jobs for a pedestrian motor: it settles a facade change that is interrupted by a new
 * order, and it steers around vehicles, other creatures and barrels on the way to the current
 * target. Each cancel method acts only in the STIN_CAMBIANDO_DE_FACHADA state. It either puts the
 * creature back at the pose saved when the change began or finishes the move onto the destination
 * facade. The avoidance methods test the straight segment from the start to the last
 * sub-destination against dodgeable volumes, or against creatures and barrels in the hash grid
 * cells it covers. They insert detour points into the sub-destination lists and recompute
 * m_Destino and m_PasoPrecalculado. They share m_pBichoAIgnorar, m_pBichoAEsquivar and
 * m_pBichoEnColisionEnZonaChoque. DeboEsquivarBicho excludes whatever m_pBichoAIgnorar holds, so
 * that field must be settled before the searches run.
 */
using Unity.Mathematics;





public partial class CMotorPeaton : CMotor
{
    /// <summary>
    /// Resolves a half-done facade change by how far its animation has run. In any other state it
    /// does nothing. Both branches end with the creature standing on a facade (FST_ENFACHADA) with
    /// the free sequence removed.
    /// </summary>
    private void AnularOrdenPreviaFachada_Despegar()
    {
        TSector pSectorAux = default;
        TVector3 v3PosAux = new TVector3();

        switch ((EstadosMotorPeaton)m_uEstado)
        {
            case EstadosMotorPeaton.STIN_CAMBIANDO_DE_FACHADA:
                {


                    // Integer half of the change sequence length, used as the branch threshold.
                    // Example: length 25 gives 12, so a timer of 13 or more takes the first branch
                    // and 12 or less takes the second.
                    uint lMitad = m_uLongSecCambioFachada / 2;
                    if (m_uTimerAnim > lMitad)
                    {
                        // Past the midpoint, the angle, sector and position saved at the start of
                        // the change are copied back into the motor state and then pushed to the
                        // creature, so the motor and the creature agree on the pose.
                        m_EstadoEstaticoDinamico.Ang.Set(this.m_aAngInicialCambioFachada);
                        m_EstadoEstaticoDinamico.pSector = this.m_pSectorInicialCambioFachada;
                        m_EstadoEstaticoDinamico.Posicion = m_v3PosInicialCambioFachada;
                        m_pBicho.SetSector(m_EstadoEstaticoDinamico.pSector);
                        m_pBicho.SetPos(m_EstadoEstaticoDinamico.Posicion);
                        m_pBicho.SetAngulo(m_EstadoEstaticoDinamico.Ang);
                        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ENFACHADA);
                        // Releases the fixed visual, the fixed visual angle and the forced sorting
                        // position held during the change sequence; without this the creature
                        // would keep the sequence's frozen look.
                        this.m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
                        this.m_pBicho.Anim_QuitaFijarAnguloVisualDinamico_Ref();
                        this.m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
                        QuitaSecuenciaLibre();
                    }
                    else
                    {
                        //hay que descartarse de la fachada en la que estamos
                        QuitaSecuenciaLibre();
                        // Facade membership moves before the pose changes: the creature is removed
                        // from its current facade's list and added to the destination facade's
                        // list.
                        this.m_pFachada.DelBicho(this.m_pBicho);
                        this.m_pFachadaDestino.AddBicho(this.m_pBicho);
                        //calcular la posicion en la 2D de la otra fachada

                        v3PosAux = m_DestinoFinalEnLaOtraFachada;
                        // The sector search is done 15 units above the destination, while the
                        // stored position stays the unraised destination. Example: destination z =
                        // 100 is looked up at z = 115 but stored as 100.
                        v3PosAux.z += 15;
                        // The lookup uses the map of the sector where the change began, so this
                        // branch assumes the destination lies in that same map; the GotoBuscador
                        // variant picks the map by scenario instead.
                        pSectorAux = (m_pSectorInicialCambioFachada.GetMapa().FindSector3D(v3PosAux));
                        m_EstadoEstaticoDinamico.pSector = (pSectorAux);
                        m_EstadoEstaticoDinamico.Posicion = (m_DestinoFinalEnLaOtraFachada);
                        // The creature faces the destination facade's anti-normal, that is, into
                        // the new wall.
                        m_EstadoEstaticoDinamico.Ang.Set(this.m_pFachadaDestino.GetAntiNormal());
                        this.m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
                        this.m_pBicho.Anim_QuitaFijarAnguloVisualDinamico_Ref();
                        this.m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
                        this.m_pBicho.SetAngulo(m_EstadoEstaticoDinamico.Ang);
                        this.m_pBicho.SetPos(m_EstadoEstaticoDinamico.Posicion);
                        this.m_pBicho.SetSector(m_EstadoEstaticoDinamico.pSector);
                        this.m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ENFACHADA);

                        // Both the creature and the motor now point at the destination facade. The
                        // horizontal advance vector is rebuilt from that facade and normalised, so
                        // later sideways moves follow the new wall.
                        this.m_pBicho.SetFachadaEnLaQueEsta(this.m_pFachadaDestino);
                        this.m_pFachada = this.m_pFachadaDestino;
                        this.m_pFachada.CalcVectorBase(ref this.m_v3VecAvanceHorizontal);

                        GlobalMembers.NormalizeVector(ref this.m_v3VecAvanceHorizontal);

                        // Clears the last-movement flags and both facade orders, so the pending
                        // change or climb over the top is not resumed after the cancel.
                        this.m_bUltimoMovimientoVertical = false;
                        this.m_bUltimoMovimientoHorizontal = false;
                        m_bOrdenCambioDeFachada = false;
                        m_bOrdenSobrepasarFachadaPorArriba = false;
                    }




                    break;
                }

            default:
                break;
        }
    }

    /// <summary>
    /// Goto cancel: in the changing state it always reverts to the pose saved at the start,
    /// whatever the timer says. Unlike the Despegar cancel, it leaves facade membership, the forced
    /// sorting position and the order flags untouched.
    /// </summary>
    private void AnularOrdenPreviaFachada_Goto()
    {
        switch ((EstadosMotorPeaton)(m_uEstado))
        {
            case EstadosMotorPeaton.STIN_CAMBIANDO_DE_FACHADA:
                {
                    m_EstadoEstaticoDinamico.Ang.Set(this.m_aAngInicialCambioFachada);
                    m_EstadoEstaticoDinamico.pSector = (this.m_pSectorInicialCambioFachada);
                    m_EstadoEstaticoDinamico.Posicion = (m_v3PosInicialCambioFachada);
                    m_pBicho.SetSector(m_EstadoEstaticoDinamico.pSector);
                    m_pBicho.SetPos(m_EstadoEstaticoDinamico.Posicion);
                    m_pBicho.SetAngulo(m_EstadoEstaticoDinamico.Ang);
                    m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ENFACHADA);
                    this.m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
                    this.m_pBicho.Anim_QuitaFijarAnguloVisualDinamico_Ref();
                    QuitaSecuenciaLibre();


                    break;
                }

            default:
                break;
        }
    }

    /// <summary>
    /// GotoBuscador cancel: in the changing state it always finishes the move onto the destination
    /// facade, even across scenarios. Other states are left alone.
    /// </summary>
    private void AnularOrdenPreviaFachada_GotoBuscador()
    {
        TSector pSectorAux = default;
        CMapa pMapa;
        TVector3 v3PosAux;

        v3PosAux = new TVector3();
        switch ((EstadosMotorPeaton)(m_uEstado))
        {

            case EstadosMotorPeaton.STIN_CAMBIANDO_DE_FACHADA:
                //anular orden previa
                //hay que descartarse de la fachada en la que estamos
                QuitaSecuenciaLibre();
                // The scenario comparison picks which sector map to search: the destination
                // facade's scenario map when the two facades differ, otherwise the map of the
                // creature's own scenario.
                bool bDifEscenario = ((m_pFachada.GetEscenario()) != (m_pFachadaDestino.GetEscenario()));
                this.m_pFachada.DelBicho(this.m_pBicho);
                this.m_pFachadaDestino.AddBicho(this.m_pBicho);

                if (bDifEscenario)
                {
                    pMapa = Globals.g_pMundo.GetMapaSectoresById((int)this.m_pFachadaDestino.GetEscenario());
                }
                else
                {
                    pMapa = Globals.g_pMundo.GetMapaSectoresById(m_pBicho.m_nEscenario);
                }
                //calcular la posicion en la 2D de la otra fachada
                v3PosAux = m_DestinoFinalEnLaOtraFachada;
                // Same 15-unit raise as in the Despegar cancel; only the sector lookup uses the
                // raised point.
                v3PosAux.z += 15;

                pSectorAux = (pMapa.FindSector3D(v3PosAux));
                this.m_EstadoEstaticoDinamico.pSector = (pSectorAux);
                this.m_EstadoEstaticoDinamico.Posicion = (m_DestinoFinalEnLaOtraFachada);
                this.m_EstadoEstaticoDinamico.Ang.Set(this.m_pFachadaDestino.GetAntiNormal());
                this.m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
                this.m_pBicho.Anim_QuitaFijarAnguloVisualDinamico_Ref();
                // Position, sector and angle are applied in a single Transfer call, not through
                // the three separate setters used by the other cancels.
                this.m_pBicho.Transfer(this.m_EstadoEstaticoDinamico.Posicion, this.m_EstadoEstaticoDinamico.pSector, this.m_EstadoEstaticoDinamico.Ang);

                this.m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ENFACHADA);

                this.m_pBicho.SetFachadaEnLaQueEsta(this.m_pFachadaDestino);
                // From here on m_pFachada is the destination, and the advance vector and flags are
                // reset as in the Despegar cancel.
                this.m_pFachada = this.m_pFachadaDestino;
                this.m_pFachada.CalcVectorBase(ref this.m_v3VecAvanceHorizontal);

                GlobalMembers.NormalizeVector(ref this.m_v3VecAvanceHorizontal);

                this.m_bUltimoMovimientoVertical = false;
                this.m_bUltimoMovimientoHorizontal = false;
                this.m_bOrdenCambioDeFachada = false;
                this.m_bOrdenSobrepasarFachadaPorArriba = false;
                break;

            default:
                break;
        }
    }
    /// <summary>
    /// Saves the current render radius in m_fOldRadioVolRender and shrinks it to 40% of
    /// RADIO_CHARCO_PEATON_DEFECTO while the creature is on a facade. A second call before
    /// FinalizaEstanciaEnFachada would overwrite the saved value with the shrunken one.
    /// </summary>
    private void IniciaEstanciaEnFachada()
    {
        m_pBicho.Anim_GetRadioVolRender(ref m_fOldRadioVolRender);
        m_pBicho.Anim_SetRadioVolRender(RADIO_CHARCO_PEATON_DEFECTO * 0.40f);
    }
    /// <summary>
    /// Restores the radius saved by IniciaEstanciaEnFachada, so the two calls must pair up.
    /// </summary>
    private void FinalizaEstanciaEnFachada()
    {
        m_pBicho.Anim_SetRadioVolRender(m_fOldRadioVolRender);
    }

    /// <summary>
    /// Puts the collision-zone point ahead of a creature along its heading, at its motor's zone
    /// offset, keeping its height. Example: heading 90°, offset 10, position (0,0,5) gives about
    /// (0,10,5). The cast requires the creature's motor to be a CMotorPeaton.
    /// </summary>
    private void CalculaPosZonaChoque(CBicho pBicho, ref TVector3 pPosZona)
    {
        float fSin, fCos, fOffsetZonaChoque = ((CMotorPeaton)(pBicho.GetMotor())).GetOffsetZonaChoque();
        pBicho.GetAngulo().SinCos(out fSin, out fCos);
        pPosZona.x = fCos * fOffsetZonaChoque + pBicho.m_DescPos.Posicion.x;
        pPosZona.y = fSin * fOffsetZonaChoque + pBicho.m_DescPos.Posicion.y;
        pPosZona.z = pBicho.m_DescPos.Posicion.z;
    }
    /// <summary>
    /// Looks for the nearest dodgeable vehicle volume in the sector that cuts the segment from
    /// PosInicio to the last vehicle sub-destination, and sends the creature around it. bOK is
    /// never changed, so the method returns true in every case.
    /// </summary>
    private bool FindVehiculoEsquivableMasCercano(TSector pSector, TVector3 PosInicio)
    {


        bool bOK = true;
        bool bMirar;
        TVector3 SubDestino;
        int iEdgeAux1, iEdgeAux2;
        bool isClockwiseAux;
        TAlgoEsquivable masCercano;
        uint uIterRolBack;
        TCortePoly[] DatosCorte;
        TVector2 VecDirec;
        float[] fLambda;
        TParamFindDestinoBordeoPoligonal paramBordeo;


        // masCercano starts empty. If no volume is crossed twice it stays empty, and that empty
        // value is what gets remembered as the last dodged entity.
        masCercano = new TAlgoEsquivable();
        VecDirec = new TVector2();
        masCercano.Init();
        bMirar = false;
        // SubDestino is the end of the current vehicle-avoidance leg. Any detour found is inserted
        // in front of it later.
        SubDestino = m_SubDestinosEsquivarVehiculos.GetUltimo();
        iEdgeAux1 = iEdgeAux2 = -1;
        isClockwiseAux = false;
        // With no dodgeables in the sector, nothing runs: m_Destino, the sub-destinations and the
        // remembered edges are all left as they were.
        if (pSector.m_pEntesEsquivables != null && (pSector.m_pEntesEsquivables.Cuenta() > 0))
        {
            bool bHayEsquivablesQueAproximan;
            uIterRolBack = 0;
            // m_Destino starts at SubDestino and is moved by each successful bordering call. Later
            // entities and passes are tested against the segment toward the latest m_Destino.
            m_Destino = SubDestino;
            do
            {
                bHayEsquivablesQueAproximan = false;
                // The iterator is reset at the start of every pass and closed with End() after it,
                // so each pass walks the whole dodgeable set from the beginning.
                m_TAlgoEsquivable_Set_itter.Set(pSector.m_pEntesEsquivables, false);
                for (; !(m_TAlgoEsquivable_Set_itter.IsAtEnd) && !(bMirar); m_TAlgoEsquivable_Set_itter++)
                {
                    TAlgoEsquivable pEsquivable = (TAlgoEsquivable)m_TAlgoEsquivable_Set_itter;

                    if ((pEsquivable != null) && (pEsquivable.GetVolColision() != null))
                    {

                        CVolColision pVol = pEsquivable.GetVolColision();
                        // The direction is rebuilt for every entity from the current m_Destino, so
                        // a detour chosen for one entity changes the segment tested against the
                        // next one.
                        VecDirec = new TVector2(m_Destino.x - PosInicio.x, m_Destino.y - PosInicio.y);
                        DatosCorte = new TCortePoly[2];
                        DatosCorte[0] = new TCortePoly();
                        DatosCorte[1] = new TCortePoly();
                        fLambda = new float[2];
                        //en el caso de bordear un poligono hay que buscar la interseccion en la misma arista en la que se habia quedado 


                        if (pEsquivable.EsIgualQue(m_UltimoEsquivableEsquivado)
                            && pVol.GetFormaVolumen() == CVolColision.FormaVolumen.FORMAVOL_POLIGONAL
                            )
                        {
                            // Same polygon as last time: the search continues around it from the
                            // remembered edge instead of starting a new bordering.
                            int iNVert = (int)((CVolColisionPoligonal)pVol).GetPoly().GetNVertices() - 1;//-1 porque el ultimo es igual al primero
                            // Continuing around the same polygon moves one edge in the remembered
                            // direction. Indices below 0 wrap to iNVert - 1 and iNVert or above
                            // wrap to 0. Example: 5 stored vertices give iNVert = 4, so -1 becomes
                            // 3 and 4 becomes 0.
                            m_iUltimoEsquivableEdgeIni += (m_bUltimoEsquivableClockwise ? 1 : -1);
                            m_iUltimoEsquivableEdgeIni = (m_iUltimoEsquivableEdgeIni < 0 ? iNVert - 1 : (m_iUltimoEsquivableEdgeIni >= iNVert ? 0 : m_iUltimoEsquivableEdgeIni));
                            // Following stops when the stepped edge reaches the remembered end
                            // edge, or when the segment no longer crosses the polygon twice.
                            if (m_iUltimoEsquivableEdgeIni != m_iUltimoEsquivableEdgeEnd
                                   && 2 == CVolColision.CalcIntersecciones2DSegmentoConVolumen(new TVector2(PosInicio.x, PosInicio.y), VecDirec, pVol, pEsquivable.GetPosicion(), pEsquivable.GetAngulo(), fLambda, DatosCorte)
                                )
                            {
                                // bMirar becomes true when no bordering destination can be found;
                                // that ends the entity loop and later makes the code fall back to
                                // SubDestino.
                                bMirar = (!(CVolColision.FindDestinoBordeoPoligonal(pSector, (CVolColisionPoligonal)pVol, pEsquivable.GetPosicion(), pEsquivable.GetAngulo(),
                                    new TVector2(PosInicio.x, PosInicio.y), VecDirec, ref m_Destino, m_iUltimoEsquivableEdgeIni, m_iUltimoEsquivableEdgeEnd, m_bUltimoEsquivableClockwise)));

                                masCercano.ClonaDesdeOtro(m_UltimoEsquivableEsquivado);
                                isClockwiseAux = m_bUltimoEsquivableClockwise;
                                iEdgeAux1 = m_iUltimoEsquivableEdgeIni;
                                // The end edge comes from the farther crossing. Example: fLambda =
                                // {0.7, 0.3} picks DatosCorte[0], the crossing at 0.7.
                                iEdgeAux2 = (fLambda[1] < fLambda[0] ? DatosCorte[0].iEdge : DatosCorte[1].iEdge);
                                bHayEsquivablesQueAproximan = true;
                            }
                        }
                        else
                        {
                            uint uNCortes = CVolColision.CalcIntersecciones2DSegmentoConVolumen(new TVector2(PosInicio.x, PosInicio.y), VecDirec, pVol, pEsquivable.GetPosicion(), pEsquivable.GetAngulo(), fLambda, DatosCorte);
                            // A single crossing sets bMirar, which ends the search and later
                            // restores SubDestino as the only destination.
                            if (1 == uNCortes)
                            {
                                bMirar = true;
                            }
                            else if (2 == uNCortes)
                            {

                                //ordenar cortes lambda menor delantero
                                if (fLambda[1] < fLambda[0])
                                {
                                    // Only the crossing records are swapped, not fLambda, so
                                    // DatosCorte[0] becomes the nearer crossing while fLambda
                                    // keeps its original order.
                                    GlobalMembers.Swap(ref DatosCorte[0], ref DatosCorte[1]);
                                }
                                switch (pVol.GetFormaVolumen())
                                {
                                    case CVolColision.FormaVolumen.FORMAVOL_CILINDRICO:
                                        // Cylinder: its crossing edges are recorded, and m_Destino
                                        // is moved to a point on the way around the circle.
                                        masCercano.ClonaDesdeOtro(pEsquivable);
                                        iEdgeAux1 = DatosCorte[0].iEdge;
                                        iEdgeAux2 = DatosCorte[1].iEdge;
                                        bMirar = (!(CVolColision.FindDestinoBordeoCilindrico(pSector, pEsquivable.GetPosicion(), ((CVolColisionCilindro)pVol).GetRadio(),
                                                                                      new TVector2(PosInicio.x, PosInicio.y), VecDirec, ref this.m_Destino)));
                                        break;
                                    case CVolColision.FormaVolumen.FORMAVOL_POLIGONAL:
                                        masCercano.ClonaDesdeOtro(pEsquivable);
                                        iEdgeAux1 = DatosCorte[0].iEdge;
                                        iEdgeAux2 = DatosCorte[1].iEdge;
                                        paramBordeo = new TParamFindDestinoBordeoPoligonal();
                                        paramBordeo.iEdgeIni = iEdgeAux1;
                                        paramBordeo.iEdgeEnd = iEdgeAux2;
                                        // The current direction goes in, and the direction chosen
                                        // by the bordering is read back into isClockwiseAux so it
                                        // can be remembered after the loop.
                                        paramBordeo.pbClockwise = (isClockwiseAux);
                                        bMirar = (!(CVolColision.FindDestinoBordeoPoligonal(pSector, (CVolColisionPoligonal)pVol, pEsquivable.GetPosicion(), pEsquivable.GetAngulo(),
                                            new TVector2(PosInicio.x, PosInicio.y), VecDirec, ref this.m_Destino, paramBordeo)));
                                        isClockwiseAux = paramBordeo.pbClockwise;
                                        break;

                                }

                                // Any double crossing asks for another pass, because the new
                                // m_Destino may now cut some other entity.
                                bHayEsquivablesQueAproximan = true;
                            }
                        }

                    }
                }
                m_TAlgoEsquivable_Set_itter.End();

                // Up to 10 passes, repeated only while the previous pass found a double crossing.
                // Example: detours that keep hitting new volumes stop after the tenth pass.
                uIterRolBack++;
            } while (uIterRolBack < 10 & bHayEsquivablesQueAproximan);
            //una vez se termina el bucle quedaria guardar el esquivable mas cercano
            m_UltimoEsquivableEsquivado.ClonaDesdeOtro(masCercano);
            // The entity, edges and direction saved here let the next call continue around the
            // same polygon from where this one stopped.
            m_iUltimoEsquivableEdgeIni = iEdgeAux1;
            m_iUltimoEsquivableEdgeEnd = iEdgeAux2;
            m_bUltimoEsquivableClockwise = isClockwiseAux;



            //calcular destino en el borde del encontrado 
            //se calcula el destino en el barde hacia el lado nuevo y se genera un sub destino
            VaciaSubDestinosEsquivarVehiculos();

            // If the search was aborted, or nothing was found, the list is reduced to SubDestino
            // alone and m_Destino is reset to it.
            if ((bMirar) || (m_UltimoEsquivableEsquivado.EstaVacio()))
            {
                m_Destino = SubDestino;
                m_SubDestinosEsquivarVehiculos.InsPrimero(SubDestino);
            }
            else if (!(m_UltimoEsquivableEsquivado.EstaVacio()))
            {
                // Otherwise the detour point and the original sub-destination are inserted in that
                // order, detour first.
                m_SubDestinosEsquivarVehiculos.Inserta(m_Destino);
                m_SubDestinosEsquivarVehiculos.Inserta(SubDestino);
            }

            //recalcular m_PasoPrecalculado
            m_PasoPrecalculado.x = (m_Destino.x - PosInicio.x);
            // The step is the unit direction to m_Destino times the desired speed. Example:
            // destination 30,40 from the start with speed 2 gives a step of (1.2,1.6).
            m_PasoPrecalculado.y = (m_Destino.y - PosInicio.y);
            GlobalMembers.NormalizeVector(ref m_PasoPrecalculado);
            GlobalMembers.ScaleVector(ref m_PasoPrecalculado, m_PasoPrecalculado, this.m_fVelDeseada);
        }

        return bOK;
    }

    /// <summary>
    /// Finds the creature or barrel whose avoidance circle the segment to the last pedestrian
    /// sub-destination hits first, and puts a detour point around it at the front of the list. It
    /// runs only when both the global pedestrian-dodging switch and this motor's own flag are set;
    /// otherwise it returns false and changes nothing.
    /// </summary>
    private bool FindBichoEsquivableMasCercano(TSector pSector, TVector3 PosInicio)
    {

        bool bEncontrado = false;
        int i, j, iCuenta;
        TRect hLimites;
        TVector3 PosCil = default(TVector3);
        TVector3 SubDestino;
        TVector2 VecDirec;
        CDynamicSet<CBicho> pDynamicSet = default(CDynamicSet<CBicho>);
        CHashBicho pHashBichos;
        CBicho pBichoEnCelda, pBichoMasCercano;
        uint uIterRolback;
        float fMasCercanoLambda, fRadioAEsquivar;

        if (Globals.g_pParametrosGlobales.GetEsquivarPeatones() && m_bDeboEsquivarPeatones)
        {
            hLimites = new TRect();
            PosCil = new TVector3();
            VecDirec = new TVector2();
            SubDestino = m_SubDestinosEsquivarPeatones.GetUltimo();
            GlobalMembers.SetVector(ref VecDirec, SubDestino.x - PosInicio.x, SubDestino.y - PosInicio.y);
            // PosCil first holds the segment end at z = 0 so the grid rectangle covering the whole
            // segment can be computed. It is then reset and reused to hold the centre of the
            // chosen circle.
            GlobalMembers.SetVector(ref PosCil, PosInicio.x + VecDirec.x, PosInicio.y + VecDirec.y, 0);
            //bloques en rejilla que ocupa el cilindro de movimiento
            GetRectanguloBloquesEnRejillaHash(pSector, PosInicio, PosCil, ref hLimites);
            pHashBichos = pSector.GetMapa().GetHashBichos();
            pBichoMasCercano = null;
            // A very large starting lambda lets the first circle hit be accepted. Each accepted
            // hit lowers fMasCercanoLambda, so the last creature accepted is the nearest one.
            fMasCercanoLambda = 100000000;
            fRadioAEsquivar = 0;
            PosCil = new TVector3();
            for (i = hLimites.x; i <= hLimites.w; i++)
            {
                for (j = hLimites.y; j <= hLimites.h; j++)
                {
                    {
                        pDynamicSet = pHashBichos.GetBichosCelda(new TVectorI2(i,j));
                        if (pDynamicSet != null)
                        {
                            if (!(pDynamicSet.IsVacio()))
                            {
                                CBicho[] pElementosBichos = pDynamicSet.m_paElementos;
                                // Indexes the set's backing array up to Cuenta(). The counter is
                                // unsigned and compared with the int count.
                                for (iCuenta = pDynamicSet.Cuenta(),  uIterRolback=0; uIterRolback < iCuenta; uIterRolback++)
                                {
                                    pBichoEnCelda = pElementosBichos[uIterRolback];
                                    if ((DeboEsquivarBicho(pBichoEnCelda)) && (CalculaPosEsquivBicho(pBichoEnCelda, ref PosCil, ref fRadioAEsquivar, ref fMasCercanoLambda, PosInicio, VecDirec)))
                                    {
                                        pBichoMasCercano = pBichoEnCelda;
                                    }
                                }
                            }
                        }
                        // Barrels in the same cell follow. This loop does not run at all while
                        // m_pBichoAIgnorar is set, so in that case barrels are skipped for every
                        // cell.
                        pDynamicSet = (pHashBichos.GetBarrilesCelda(new TVectorI2(i,j)));
                        if ((pDynamicSet != null) && (pDynamicSet.Cuenta() > 0))
                        {
                            CBicho[] pElementosBarriles = pDynamicSet.m_paElementos;
                            for (iCuenta = pDynamicSet.Cuenta(),  uIterRolback = 0; uIterRolback < iCuenta && (m_pBichoAIgnorar == null); uIterRolback++)
                            {
                                pBichoEnCelda = pElementosBarriles[uIterRolback];
                                if ((DeboEsquivarBicho(pBichoEnCelda)) && (CalculaPosEsquivBicho(pBichoEnCelda, ref PosCil, ref fRadioAEsquivar, ref fMasCercanoLambda, PosInicio, VecDirec)))
                                {
                                    pBichoMasCercano = pBichoEnCelda;
                                }
                            }
                        }
                    }
                }
            }
            // The detour goes around the circle of the nearest hit and is written into SubDestino.
            // It is then inserted at the front of the list, so it is reached before the
            // sub-destinations already queued.
            if (pBichoMasCercano != null)
            {
                //existe uno a esquivar
                FindDestinoBordeoZonaChoqueValido(pSector, PosCil,
                    fRadioAEsquivar,
                    new TVector2(PosInicio.x, PosInicio.y), VecDirec, ref SubDestino);

                m_SubDestinosEsquivarPeatones.InsPrimero(SubDestino);
                if ((pBichoMasCercano.GetMotor()) != null)
                {
                    // Motor type 0 is the pedestrian motor, as the casts to CMotorPeaton show.
                    // That pedestrian is marked as being dodged.
                    if ((pBichoMasCercano.GetMotor().GetTipoMotor()) == 0)
                    {
                        ((CMotorPeaton)(pBichoMasCercano.GetMotor())).SetEstoySiendoEsquivado(true);
                    }
                }

                bEncontrado = true;
            }

            // Assigned even when nothing was found, which clears the previous target to dodge.
            m_pBichoAEsquivar = pBichoMasCercano;
            //recalcular m_PasoPrecalculado
            m_Destino = m_SubDestinosEsquivarPeatones.GetPrimero();
            // m_Destino is the first sub-destination, which is the new detour when one was found.
            // The step is then rebuilt as direction times desired speed.
            m_PasoPrecalculado.x = (m_Destino.x - PosInicio.x);
            m_PasoPrecalculado.y = (m_Destino.y - PosInicio.y);
            GlobalMembers.NormalizeVector(ref m_PasoPrecalculado);
            GlobalMembers.ScaleVector(ref m_PasoPrecalculado, m_PasoPrecalculado, this.m_fVelDeseada);
        }
        return bEncontrado;
    }

    /// <summary>
    /// Chooses a detour around a circle while keeping it inside pSector when it can. If the centre
    /// is in the sector, the sector-aware cylinder bordering is used. Otherwise the two tangent
    /// points are computed without the sector, and the first one inside the sector is taken; if
    /// neither is inside, pDestino keeps its incoming value.
    /// </summary>
    private void FindDestinoBordeoZonaChoqueValido(TSector pSector, TVector3 PosCil, float fRadio, TVector2 PosInicio, TVector2 VecDirec, ref TVector3 pDestino)
    {

        if (true == pSector.PuntoEnSector(PosCil))
        {
            CVolColision.FindDestinoBordeoCilindrico(pSector, PosCil, fRadio,
                                    PosInicio, VecDirec, ref pDestino);
        }
        else
        {
            //no esta en el sector o al menos su centro 
            TVector3[] DatosCorte = new TVector3[2];
            pSector.GetMapa().FindSectorCercano(new TVector3(PosInicio.x, PosInicio.y, 0), PosCil, pSector);
            // When this returns true, both entries of DatosCorte hold candidate points, checked
            // below in order.
            if (CVolColision.FindDestinoBordeoCilindricoSinSector(PosCil, fRadio, PosInicio, VecDirec, DatosCorte) == true)
            {
                //uno de los 2 puntos estara en el sector?
                if (pSector.PuntoEnSector(DatosCorte[0]))
                {
                    pDestino = DatosCorte[0];
                }
                else if (pSector.PuntoEnSector(DatosCorte[1]))
                {
                    pDestino = DatosCorte[1];
                }
            }

        }
    }

    /// <summary>
    /// Computes the inclusive cell range covering both points, sorted per axis and widened by one
    /// cell, clamped to the grid. w and h are the last column and row indices, not sizes. Example:
    /// cells (3,7) and (1,2) on a 10x10 grid give x 0..4 and y 1..8. A null sector leaves pRect
    /// unchanged.
    /// </summary>
    private void GetRectanguloBloquesEnRejillaHash(TSector pSector, TVector3 PosInicio, TVector3 PosDestino, ref TRect pRect)
    {
        TVectorI2 celdaInicial, celdaFinal;

        if (pSector != null)
        {
            CHashBicho pHashBichos = (pSector.GetMapa().GetHashBichos());
            celdaInicial = pHashBichos.GetIJCelda(PosInicio.x, PosInicio.y);
            celdaFinal = pHashBichos.GetIJCelda(PosDestino.x, PosDestino.y);

            if (celdaInicial.x > celdaFinal.x)
            {
                GlobalMembers.Swap(ref celdaInicial.x, ref celdaFinal.x);
            }
            if (celdaInicial.y > celdaFinal.y)
            {
                GlobalMembers.Swap(ref celdaInicial.y, ref celdaFinal.y);
            }
            //Ampliar el rectangulo con un bloque


            pRect.x = ((celdaInicial.x) > 0 ? (celdaInicial.x) - 1 : (celdaInicial.x));
            pRect.y = ((celdaInicial.y) > 0 ? (celdaInicial.y) - 1 : (celdaInicial.y));
            pRect.w = (celdaFinal.x) < (pHashBichos.GetDimX() - 1) ? (celdaFinal.x) + 1 : (celdaFinal.x);
            pRect.h = (celdaFinal.y) < (pHashBichos.GetDimY() - 1) ? (celdaFinal.y) + 1 : (celdaFinal.y);
        }
    }

    /// <summary>
    /// At the end of a GotoBuscador it looks in the 3x3 cells around m_DestinoOriginal for the
    /// first creature or barrel that blocks the wall to be climbed. If one is found, it replaces
    /// the last sub-destination with the avoidance point CalculaPosEsquivBichoEnParedARebasar
    /// returns. Every loop stops at the first match.
    /// </summary>
    private void RecalculaDestinoFinGotoBuscador(TSector pSector)
    {
        // Cleared first: DeboEsquivarBichoEnParedARebasar excludes the current ignored creature,
        // and the first match is stored here.
        m_pBichoAIgnorar = null;
        if (Globals.g_pParametrosGlobales.GetEsquivarPeatones() && m_bDeboEsquivarPeatones)
        {
            int iCuenta, i, j, pGetDimBlocksY, pGetDimBlocksX;

            TVector3 PosDestino = (m_DestinoOriginal);
            TVector3 PosDestinoAux = new TVector3();
            TVectorI2 celdaDestinoFinal;
            uint uIter;

            CDynamicSet<CBicho> pDynamicSet,pDynamicSetBarril;
            CHashBicho pHashBichos;
            CBicho pBichoEnCelda;

            pHashBichos = pSector.GetMapa().GetHashBichos();
            celdaDestinoFinal = pHashBichos.GetIJCelda(PosDestino.x, PosDestino.y);
            pGetDimBlocksY = pHashBichos.GetDimY();
            pGetDimBlocksX = pHashBichos.GetDimX();

            //Ampliar el rectangulo con un bloque

            int iMinX=((celdaDestinoFinal.x) > 0 ? celdaDestinoFinal.x - 1 : celdaDestinoFinal.x);
            // Same one-cell widening and clamping as in GetRectanguloBloquesEnRejillaHash, around
            // a single cell. Example: cell (0,5) with a grid 6 cells high gives x 0..1 and y 4..5.
            int iMinY=((celdaDestinoFinal.y) > 0 ? (celdaDestinoFinal.y) - 1 : (celdaDestinoFinal.y));
            int iMaxX=(celdaDestinoFinal.x) < (pGetDimBlocksX - 1) ? (celdaDestinoFinal.x) + 1 : (celdaDestinoFinal.x);
            int iMaxY=((celdaDestinoFinal.y) < (pGetDimBlocksY - 1) ? (celdaDestinoFinal.y) + 1 : (celdaDestinoFinal.y));

            //bloques en rejilla que ocupa el cilindro de movimiento

            for (i = iMinX; i <= iMaxX && (m_pBichoAIgnorar == null); i++)
            {
                for (j = iMinY; j <= iMaxY && (m_pBichoAIgnorar == null); j++)
                {

                    {
                        pDynamicSet = (pHashBichos.GetBichosCelda(new TVectorI2(i,j)));
                        if (pDynamicSet != null)
                        {
                            if (!(pDynamicSet.IsVacio()))
                            {
                                CBicho[] pElementos = pDynamicSet.m_paElementos;
                                for (iCuenta = pDynamicSet.Cuenta(),  uIter =0; uIter < iCuenta && (m_pBichoAIgnorar == null); uIter++)
                                {
                                    pBichoEnCelda = pElementos[uIter];
                                    if ((DeboEsquivarBichoEnParedARebasar(pBichoEnCelda)) && (CalculaPosEsquivBichoEnParedARebasar(pBichoEnCelda, ref PosDestinoAux)))
                                    {
                                        m_pBichoAIgnorar = pBichoEnCelda;
                                    }
                                }
                            }
                        }
                        pDynamicSetBarril = (pHashBichos.GetBarrilesCelda(new TVectorI2(i,j)));
                        if ((pDynamicSetBarril != null) && (pDynamicSetBarril.Cuenta() > 0))
                        {
                            CBicho[] pElementos = pDynamicSetBarril.m_paElementos;
                            for (iCuenta = pDynamicSetBarril.Cuenta(), uIter = 0; uIter < iCuenta && (m_pBichoAIgnorar == null); uIter++)
                            {
                                pBichoEnCelda = pElementos[uIter];
                                if ((DeboEsquivarBichoEnParedARebasar(pBichoEnCelda)) && (CalculaPosEsquivBichoEnParedARebasar(pBichoEnCelda, ref PosDestinoAux)))
                                {
                                    m_pBichoAIgnorar = pBichoEnCelda;
                                }
                            }
                        }
                    }
                }
            }

            if ((m_pBichoAIgnorar != null))
            {

                // The last sub-destination is replaced rather than added to, so the list length
                // stays the same.
                m_SubDestinosEsquivarPeatones.SacaUltimo();
                m_SubDestinosEsquivarPeatones.InsUltimo(PosDestinoAux);
                if ((m_pBichoAIgnorar.GetMotor()) != null)
                {
                    if ((m_pBichoAIgnorar.GetMotor().GetTipoMotor()) == 0)
                    {
                        ((CMotorPeaton)(m_pBichoAIgnorar.GetMotor())).SetEstoySiendoEsquivado(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// At the end of a velocity goto it marks as ignored the first creature or barrel sitting at
    /// the last pedestrian sub-destination. It only sets m_pBichoAIgnorar and the being-dodged
    /// mark; the sub-destinations are not changed.
    /// </summary>
    private void IgnoraBichoFinGotoVel(TSector pSector)
    {
        int iCuenta, i, j, pGetDimBlocksY, pGetDimBlocksX;

        m_pBichoAIgnorar = null;
        if (Globals.g_pParametrosGlobales.GetEsquivarPeatones() && m_bDeboEsquivarPeatones)
        {
            TVector3 PosDestino = m_SubDestinosEsquivarPeatones.GetUltimo();

            TVectorI2 celdaDestinoFinal;
            uint uIter;

            CDynamicSet<CBicho> pDynamicSet;
            CDynamicSet<CBicho> pDynamicSetBarril;
            float fRadioEspecial;
            CHashBicho pHashBichos;
            CBicho pBichoEnCelda;
            pHashBichos = (pSector.GetMapa().GetHashBichos());
            celdaDestinoFinal = pHashBichos.GetIJCelda(PosDestino.x,
                                                               PosDestino.y);
            pGetDimBlocksY = pHashBichos.GetDimY();
            pGetDimBlocksX = pHashBichos.GetDimX();

            //Ampliar el rectangulo con un bloque


            int iMinX=((celdaDestinoFinal.x) > 0 ? celdaDestinoFinal.x - 1 : celdaDestinoFinal.x);
            int iMinY=((celdaDestinoFinal.y) > 0 ? (celdaDestinoFinal.y) - 1 : (celdaDestinoFinal.y));
            int iMaxX=(celdaDestinoFinal.x) < (pGetDimBlocksX - 1) ? (celdaDestinoFinal.x) + 1 : (celdaDestinoFinal.x);
            int iMaxY=((celdaDestinoFinal.y) < (pGetDimBlocksY - 1) ? (celdaDestinoFinal.y) + 1 : (celdaDestinoFinal.y));

            //bloques en rejilla que ocupa el cilindro de movimiento

            for (i = iMinX; i <= iMaxX && (m_pBichoAIgnorar == null); i++)
            {
                for (j = iMinY; j <= iMaxY && (m_pBichoAIgnorar == null); j++)
                {

                    {
                        pDynamicSet = (pHashBichos.GetBichosCelda(new TVectorI2(i, j)));
                        if (pDynamicSet != null)
                        {
                            CBicho[] pElementos = pDynamicSet.m_paElementos;
                            for (iCuenta = pDynamicSet.Cuenta(), uIter = 0; uIter < iCuenta && (m_pBichoAIgnorar == null); uIter++)
                            {
                                pBichoEnCelda = pElementos[uIter];
                                if ((DeboEsquivarBicho(pBichoEnCelda)))
                                {
                                    fRadioEspecial =
                                         ((CMotorPeaton)(pBichoEnCelda.GetMotor())).GetRadioZonaChoque() + GetRadioZonaChoque();
                                    TVector3 posPeat=new TVector3();
                                    CalculaPosZonaChoque(pBichoEnCelda, ref posPeat);
                                    // Distances are compared squared. Example: zone radii 10 and 8
                                    // give a threshold of 18, so the test is squared distance <
                                    // 324, measured from the other pedestrian's collision-zone
                                    // point.
                                    if ((GlobalMembers.Dist2VectorXY(posPeat, PosDestino) < fRadioEspecial * fRadioEspecial))
                                    {
                                        m_pBichoAIgnorar = pBichoEnCelda;
                                    }
                                }
                            }
                        }
                        pDynamicSetBarril = (pHashBichos.GetBarrilesCelda(new TVectorI2(i, j)));
                        if ((pDynamicSetBarril != null) && (pDynamicSetBarril.Cuenta() > 0))
                        {
                            CBicho[] pElementos = pDynamicSetBarril.m_paElementos;
                            iCuenta = pDynamicSetBarril.Cuenta();
                            // Barrels use a fixed radius of 12 plus this pedestrian's zone radius,
                            // measured from the barrel's own position, the same 12 that
                            // CalculaPosEsquivBicho uses for non-pedestrians.
                            fRadioEspecial = 12 + GetRadioZonaChoque();
                            for (uIter = 0; uIter < iCuenta && (m_pBichoAIgnorar == null); uIter++)
                            {
                                pBichoEnCelda = pElementos[uIter];
                                if ((DeboEsquivarBicho(pBichoEnCelda)) && (GlobalMembers.Dist2VectorXY(pBichoEnCelda.GetPos(), PosDestino) < fRadioEspecial * fRadioEspecial))
                                {
                                    m_pBichoAIgnorar = pBichoEnCelda;
                                }
                            }
                        }
                    }
                }
            }

            if ((m_pBichoAIgnorar != null) && (m_pBichoAIgnorar.GetMotor() != null))
            {
                if ((m_pBichoAIgnorar.GetMotor().GetTipoMotor()) == 0)
                {
                    ((CMotorPeaton)(m_pBichoAIgnorar.GetMotor())).SetEstoySiendoEsquivado(true);
                }
            }
        }
    }
    /// <summary>
    /// Decides whether another creature should be dodged. Null creatures, the ignored one, this
    /// creature itself and creatures without a collision volume are never dodged. This creature's
    /// volume is cast to a cylinder, so it must be one.
    /// </summary>
    private bool DeboEsquivarBicho(CBicho pOtroBicho)
    {
        bool bOk = false;
        CVolColisionCilindro pBichoCil = (CVolColisionCilindro)this.m_pBicho.GetVolColision();

        if ((pOtroBicho != null) && (pOtroBicho != m_pBichoAIgnorar) && (pOtroBicho != m_pBicho) &&
            (pOtroBicho.GetVolColision() != null))
        {

            //es peaton?
            if ((pOtroBicho.GetMotor() != null) && ((pOtroBicho.GetMotor().GetTipoMotor()) == 0))
            {
                CVolColisionCilindro pPeaCil = (CVolColisionCilindro)pOtroBicho.GetVolColision();
                // Vertical overlap window runs from the other's z minus this creature's height to
                // the other's z plus its own height. Example: other at z 0, heights 180 and 170:
                // this creature overlaps when its z is inside (-180,170).
                float fZInfBici = pOtroBicho.GetPos().z - pBichoCil.GetAltura();
                float fZSupBici = pOtroBicho.GetPos().z + pPeaCil.GetAltura();
                bool bMismaAltura = ((this.m_pBicho.GetPos().z > fZInfBici) && (this.m_pBicho.GetPos().z < fZSupBici));
                // The checks continue when the heights overlap, or when the heights differ but
                // both creatures are in the same sector.
                if (false == bMismaAltura && this.m_pBicho.GetSector() == pOtroBicho.GetSector() || bMismaAltura)
                {
                    if ((pOtroBicho.GetMotor().GetEstado()) == CMotor.TEstado.ST_EJECUTANDO)
                    {
                        //si el otro esta corriendo y en la trayectoria lo debo esquivar
                        if ((EstaCorriendo()) && (!(pOtroBicho.GetMotor().EstaCorriendo())))
                        {
                            TAngulo pAngAux = new TAngulo();
                            //en el caso de que el otro este corriendo o tope cerca, solo lo esquivo si va en la region angular en la que me podria chocar en un parametro delta T
                            pAngAux.SetAtan2(pOtroBicho.GetPos().y - this.m_pBicho.GetPos().y,
                                    pOtroBicho.GetPos().x - this.m_pBicho.GetPos().x);
                            // A running pedestrian dodges a non-running one only if the direction
                            // to it is within 45° of the desired angle, or if the two desired
                            // angles differ by more than RADIO_CHARCO_PEATON_DEFECTO taken as
                            // degrees.
                            bOk = (this.m_AngDeseado.GetDistancia(pAngAux)).EsMenorQue(TAngulo.c_45_Ang) || this.m_AngDeseado.GetDistancia(pOtroBicho.GetMotor().GetAngDeseado()).EsMayorQue(TAngulo.MakeAnguloGrados(RADIO_CHARCO_PEATON_DEFECTO));
                        }
                        else if (m_pBichoEnColisionEnZonaChoque == null)
                        {
                            // In this case the method still returns false; it only records the
                            // first pedestrian found within this creature's radius plus the
                            // other's zone radius. The record is made only while none is already
                            // held.
                            float fZonaChoque = ((CMotorPeaton)(pOtroBicho.GetMotor())).GetRadioZonaChoque();
                            TVector3 posB2 = new TVector3();
                            CalculaPosZonaChoque(pOtroBicho, ref posB2);
                            if (GlobalMembers.DistVectorXY(this.m_pBicho.GetPos(), posB2) < (pBichoCil.GetRadio() + fZonaChoque))
                            {
                                m_pBichoEnColisionEnZonaChoque = pOtroBicho;
                            }
                        }
                    }
                    else
                    {
                        // A pedestrian whose motor is not executing is always dodged once the
                        // height and sector check passes.
                        bOk = true;
                    }
                }
            }
            else
            {

                //si es bicho me da igual si esta corriendo y si convergeremos en una zona del desplazamiento
                //si es gordo solo ver si esta al lado y no al lado si esta por debajo o por arriba
                float fZInfBici = pOtroBicho.GetPos().z - pBichoCil.GetAltura();
                const float FUDGE_FACTOR = 50;
                float fZSupBici = pOtroBicho.GetPos().z + FUDGE_FACTOR; //altura arbitraria porque los bichos no tienen que tener alturas excesivas para ocupar segun que espacios
                // Non-pedestrians are dodged when this creature's z falls inside the window from
                // the other's z minus this creature's height up to the other's z plus 50.
                bOk = ((this.m_pBicho.GetPos().z > fZInfBici) && (this.m_pBicho.GetPos().z < fZSupBici));
            }
        }

        return (bOk);
    }

    /// <summary>
    /// Works like DeboEsquivarBicho, with the height test made on the other creature's z against
    /// the z span of the wall being climbed, not against this creature's height.
    /// </summary>
    private bool DeboEsquivarBichoEnParedARebasar(CBicho pOtroBicho)
    {
        bool bOk = false;

        if ((pOtroBicho != null) && (pOtroBicho != m_pBichoAIgnorar) && (pOtroBicho != m_pBicho) &&
            (pOtroBicho.GetVolColision() != null))
        {

            //es peaton?
            if ((pOtroBicho.GetMotor() != null) && ((pOtroBicho.GetMotor().GetTipoMotor()) == 0))
            {
                CVolColisionCilindro pBichoCil = (CVolColisionCilindro)(pOtroBicho.GetVolColision());
                // The wall's z span is ordered and widened by the other pedestrian's height.
                // Example: wall z 300 to 100 with height 180 gives the window (-80,480).
                float fZInfPeaton = math.min(m_pParedARebasar.GetZInicial(), m_pParedARebasar.GetZFinal()) - pBichoCil.GetAltura();
                float fZSupPeaton = math.max(m_pParedARebasar.GetZInicial(), m_pParedARebasar.GetZFinal()) + pBichoCil.GetAltura();
                if ((pOtroBicho.GetPos().z > fZInfPeaton) && (pOtroBicho.GetPos().z < fZSupPeaton))
                {
                    if (pOtroBicho.GetMotor().GetEstado() == CMotor.TEstado.ST_EJECUTANDO)
                    {
                        //si el otro esta corriendo y en la trayectoria lo debo esquivar
                        if (EstaCorriendo() && (!(pOtroBicho.GetMotor().EstaCorriendo())))
                        {
                            TAngulo pAngAux = new TAngulo();
                            //en el caso de que el otro este corriendo o tope cerca, solo lo esquivo si va en la region angular en la que me podria chocar en un parametro delta T
                            pAngAux.SetAtan2(pOtroBicho.GetPos().y - this.m_pBicho.GetPos().y, pOtroBicho.GetPos().x - this.m_pBicho.GetPos().x);
                            if ((this.m_AngDeseado.GetDistancia(pAngAux).EsMenorQue(TAngulo.c_45_Ang)) || (this.m_AngDeseado.GetDistancia(pOtroBicho.GetMotor().GetAngDeseado()).EsMayorQue(TAngulo.MakeAnguloGrados(RADIO_CHARCO_PEATON_DEFECTO))))
                            {
                                bOk = true;
                            }
                        }
                        else if (m_pBichoEnColisionEnZonaChoque == null)
                        {
                            CVolColisionCilindro pBichoMioCil = (CVolColisionCilindro)(this.m_pBicho.GetVolColision());
                            float fZonaChoque = ((CMotorPeaton)(pOtroBicho.GetMotor())).GetRadioZonaChoque();
                            TVector3 posB2 = new TVector3();
                            CalculaPosZonaChoque(pOtroBicho, ref posB2);
                            if (GlobalMembers.DistVectorXY(this.m_pBicho.GetPos(), posB2) < (pBichoMioCil.GetRadio() + fZonaChoque))
                            {
                                m_pBichoEnColisionEnZonaChoque = pOtroBicho;
                            }
                        }
                    }
                    else
                    {
                        bOk = true;
                    }
                }
            }
            else
            {
                //si es bicho me da igual si esta corriendo y si convergeremos en una zona del desplazamiento
                //si es gordo solo ver si esta al lado y no al lado si esta por debajo o por arriba
                float FUDGE_FACTOR = 50;
                // Non-pedestrians use the wall span widened by 50 on both sides.
                float fZInfPeaton = math.min(m_pParedARebasar.GetZInicial(), m_pParedARebasar.GetZFinal()) - FUDGE_FACTOR;
                float fZSupPeaton = math.max(m_pParedARebasar.GetZInicial(), m_pParedARebasar.GetZFinal()) + FUDGE_FACTOR; //altura arbitraria porque los bichos no tienen que tener alturas excesivas para ocupar segun que espacios
                if ((pOtroBicho.GetPos().z > fZInfPeaton) && (pOtroBicho.GetPos().z < fZSupPeaton))
                {
                    bOk = true;
                }
            }
        }

        return (bOk);
    }



    /// <summary>
    /// Intersects the movement segment with a circle around another creature and keeps it if it is
    /// nearer than the best found so far. The centre is the creature's position, or its
    /// collision-zone point for pedestrians. The radius is the other cylinder's radius plus the
    /// zone radius (12 for non-pedestrians) plus 1. On success it updates the centre, radius and
    /// best lambda passed by reference.
    /// </summary>
    private bool CalculaPosEsquivBicho(CBicho pOtroBicho, ref TVector3 PosEsquiv, ref float fRadioAEsquivar, ref float fLambda, TVector3 vPosInicio, TVector2 vDirec)
    {
        bool bOk = false;


        CVolColisionCilindro pBichoCil = (CVolColisionCilindro)pOtroBicho.GetVolColision();
        float[] DatosCortes = new float[2];
        DatosCortes[0] = 100000000.0f;
        DatosCortes[1] = 100000000.0f;
        TVector3 PosB2 = pOtroBicho.GetPos();
        float fZonaChoque = 12f;
        if (pOtroBicho.GetMotor() != null && ((pOtroBicho.GetMotor().GetTipoMotor()) == 0))
        {
            fZonaChoque = ((CMotorPeaton)(pOtroBicho.GetMotor())).GetRadioZonaChoque();
            CalculaPosZonaChoque(pOtroBicho, ref PosB2);
        }
        float fRadioB2 = pBichoCil.GetRadio() + fZonaChoque + 1f;

        uint uNumIntersecciones = CVolColision.CalcIntersecciones2DSegmentoConCilindro(PosB2,
                                                                                    fRadioB2,
                                                                                    new TVector2(vPosInicio.x, vPosInicio.y),
                                                                                    vDirec,
                                                                                    DatosCortes);
        // One crossing: its lambda is the only candidate.
        if (uNumIntersecciones == 1)
        {
            //ha de ser mayor ya que no tiene sentido que el parametro de la recta de la interseccion sea 0 que es el punto inicial
            if ((DatosCortes[0] < fLambda - ((GetRadioZonaChoque() * 0.125f * 0.5f))))
            {
                fRadioAEsquivar = fRadioB2;
                PosEsquiv = (PosB2);
                fLambda = DatosCortes[0];
                bOk = true;
            }
        }
        else if (uNumIntersecciones == 2)
        {

            // Two crossings: the smaller lambda, the entry point, is the one compared.
            if ((DatosCortes[1] < DatosCortes[0]))
            {
                DatosCortes[0] = DatosCortes[1];
            }
            if ((DatosCortes[0] < fLambda - ((GetRadioZonaChoque() * 0.125f * 0.5f))))
            {

                fRadioAEsquivar = fRadioB2;
                PosEsquiv = (PosB2);
                fLambda = DatosCortes[0];
                bOk = true;
            }
        }


        return (bOk);
    }












}
