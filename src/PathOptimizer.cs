/*
 * Turns an abstract path (a list of sector and other nodes) into a geometric path whose links
 * carry concrete 3D points, then marks nodes where the CBicho's movement mode changes.
 * POPT_Optimize chooses between two builders. One traces a straight line from the init point to
 * the end point when the source is a direct path. The other walks the nodes, resolving each
 * non-sector node through the GetContactPoint_* family and handing each run of sector nodes to
 * ProcessSecNodes. ProcessSecNodes narrows a CSectorAngular wedge (centre plus GetpVecIz and
 * GetpVecDer vectors) across successive openings, and AddPoints drops points where the chosen ray
 * meets each pending edge, shifted off corners by CalcMarginPoint. PostProceso runs only after a
 * successful build, and GottaSeparate keeps its search queue in the shared static apSectors array.
 */
using System.Collections.Generic;
using Unity.Mathematics;

public static class PathOptimizer
{
    #region Public Methods


    /// <summary>
    /// Returns 0 on success. Returns 1 when pBicho or pDestPath is null, when the non-direct
    /// builder cannot set up pDestPath, or when PostProceso fails. pSrcPath is used without a null
    /// check, so callers must pass one. pDestPath is filled in place and then post-processed
    /// against pBicho's current sector and physical state.
    /// </summary>
    public static int POPT_Optimize(
        CBicho pBicho, CGeometricPath pDestPath, CAbstractPath pSrcPath, float fSeparacion,
        TTipoMovilidad TipoMovilidad, bool bRuta3D)
    {
        int iResult = 1;
        if (pBicho != null && pDestPath != null)
        {
            // IsDirectPath selects the straight-trace builder, which ignores the source node list
            // and rediscovers the crossed sectors itself; otherwise the source nodes are converted
            // one by one.
            if (pSrcPath.IsDirectPath())
                iResult = OptimizeDirectPath(TipoMovilidad, pDestPath,
                    pSrcPath, fSeparacion, bRuta3D);
            else
                iResult = OptimizeNoDirectPath(TipoMovilidad, pDestPath,
                    pSrcPath, fSeparacion, bRuta3D);
            // PostProceso reads the link points the builder just wrote, so it must run after a
            // successful build; a nonzero build result skips it and is returned unchanged.
            if (iResult == 0)
                iResult = PostProceso(pBicho, pDestPath);
        }
        return iResult;
    }

    #endregion

    #region Private

    /// <summary>
    /// Terrain state that PostProceso carries from link to link. It starts as TTA_AGUA only when
    /// the bicho's sector is aquatic and it is in FST_NADANDO, TTA_TIERRA for any other sector, and
    /// TTA_UNDEFINED when it has no sector.
    /// </summary>
    enum TTerrenoActual { TTA_UNDEFINED, TTA_TIERRA, TTA_AGUA };

    /// <summary>
    /// Overload for callers that only need the edge and the copied tramo; the found-tramo flag is
    /// kept in a local and discarded.
    /// </summary>
    private static void GetContactSegment(TPathNode pSrcNode, TPathNode pDestNode,
        ref TPared ppDestPared, TTramoPared pDestTramo)
    {
        bool bInutil = false;
        GetContactSegment(pSrcNode, pDestNode, ref ppDestPared, pDestTramo, ref bInutil);
    }

    /// <summary>
    /// Resolves the opening between a source node and the next one. ppDestPared becomes the edge at
    /// index nLinkParam of pSrcNode's sector, and when nLinkSubParam is not -1 the TTramoPared at
    /// that index is copied into the caller-owned pDestTramo. pbHayTramo becomes true after a copy
    /// and false when nLinkSubParam is -1. It keeps its incoming value when a node is null, the
    /// edge is null, or the edge has no tramo set.
    /// </summary>
    private static void GetContactSegment(TPathNode pSrcNode, TPathNode pDestNode,
        ref TPared ppDestPared,
        TTramoPared pDestTramo, ref bool pbHayTramo)
    {
        if (pSrcNode != null && pDestNode != null)
        {
            TSector pSector = pSrcNode.pOwnerSector;
            ppDestPared = pSector.GetPared(pSrcNode.nLinkParam);
            if (ppDestPared != null)
            {
                if (pSrcNode.nLinkSubParam != -1)
                {
                    if (ppDestPared.pConjuntoTramosPasables != null)
                    {
                        TTramoPared pTramo =
                            ppDestPared.pConjuntoTramosPasables.GetElem(
                                pSrcNode.nLinkSubParam);
                        // CopyFrom writes into the instance the caller allocated, so pDestTramo
                        // must be non-null whenever nLinkSubParam is set.
                        pDestTramo.CopyFrom(pTramo);
                        pbHayTramo = true;
                    }
                }
                else
                    pbHayTramo = false;
            }
        }
    }

    /// <summary>
    /// Finds the 3D point, and the sector it lies in, where the path passes between a sector node
    /// and a non-sector node given in either order. bNaturalOrder is true when pSrcNode is the
    /// sector. The sector node becomes pReferenceNode and the other node's enmType selects the
    /// handler, each of which reads bNaturalOrder to pick which side of the other node to return.
    /// Node types without a case leave pPoint and ppSector exactly as passed in.
    /// </summary>
    private static void GetContactPoint(TTipoMovilidad TipoMovilidad, TPathNode pSrcNode,
        TPathNode pDestNode, ref TVector3 pPoint, ref TSector ppSector)
    {
        bool bNaturalOrder = pSrcNode.IsSector();
        TPathNode pReferenceNode = bNaturalOrder ? pSrcNode : pDestNode;
        TPathNode pOtherNode = bNaturalOrder ? pDestNode : pSrcNode;

        switch (pOtherNode.enmType)
        {
            case TPathNode.TTipoNodo.NODO_VALLA:
                GetContactPoint_Valla(TipoMovilidad, pReferenceNode, pOtherNode, bNaturalOrder,
                    ref pPoint, ref ppSector);
                break;

            case TPathNode.TTipoNodo.NODO_ESCALA:
                GetContactPoint_Escala(TipoMovilidad, pReferenceNode, pOtherNode,
                    bNaturalOrder, ref pPoint, ref ppSector);
                break;

            case TPathNode.TTipoNodo.NODO_ACCESO_ESCALA:
                GetContactPoint_AccesoEscala(TipoMovilidad, pReferenceNode, pOtherNode,
                    bNaturalOrder, ref pPoint, ref ppSector);
                break;

            case TPathNode.TTipoNodo.NODO_TRANSFER:
                GetContactPoint_Transfer(TipoMovilidad, pReferenceNode, pOtherNode,
                    bNaturalOrder, ref pPoint, ref ppSector);
                break;

            case TPathNode.TTipoNodo.NODO_PUERTA_SECTOR:
                GetContactPoint_PuertaSector(TipoMovilidad, pReferenceNode, pOtherNode,
                    bNaturalOrder, ref pPoint, ref ppSector);
                break;

            default:
                return;
        }
    }

    /// <summary>
    /// Overload that drops the sector result; used for link points and for section start and end
    /// points, where only the 3D position is stored.
    /// </summary>
    private static void GetContactPoint(TTipoMovilidad TipoMovilidad, TPathNode pSrcNode,
        TPathNode pDestNode, ref TVector3 pPoint)
    {
        TSector pSector = null;
        GetContactPoint(TipoMovilidad, pSrcNode, pDestNode, ref pPoint, ref pSector);
    }

    /// <summary>
    /// Point for a NODO_ESCALA node. The escala CBicho comes from the edge at index nParam of the
    /// other node. That edge is looked up in the reference sector in natural order, and in the
    /// other node's own sector otherwise. Its GetInfoEspecial result is cast to TInfoEscala, so
    /// that edge must carry an escala with that info type.
    /// </summary>
    private static void GetContactPoint_Escala(TTipoMovilidad TipoMovilidad,
        TPathNode pReferenceNode, TPathNode pOtherNode, bool bNaturalOrder,
        ref TVector3 pPoint, ref TSector ppSector)
    {
        if (pReferenceNode != null && pOtherNode != null)
        {
            CBicho pEscala;

            if (bNaturalOrder)
                pEscala = pReferenceNode.pOwnerSector.GetPared(pOtherNode.nParam).GetEscala();
            else
                pEscala = pOtherNode.pOwnerSector.GetPared(pOtherNode.nParam).GetEscala();

            TInfoEscala pInfoEscala = (TInfoEscala)pEscala.GetInfoEspecial();

            bool bSubeAOtroEscenario = pInfoEscala.SubeAOtroEscenario();
            bool bBajaAOtroEscenario = pInfoEscala.BajaAOtroEscenario();

            // An escala that neither SubeAOtroEscenario nor BajaAOtroEscenario picks its end by
            // comparing the reference sector with GetSectorAlto: a match gives GetPuntoAlto,
            // anything else GetPuntoBajo, and the sector returned is always the reference sector.
            if (!bSubeAOtroEscenario && !bBajaAOtroEscenario)
            {
                if (pReferenceNode.pOwnerSector == pInfoEscala.GetSectorAlto())
                    pPoint = pInfoEscala.GetPuntoAlto();
                else
                    pPoint = pInfoEscala.GetPuntoBajo();
                ppSector = pReferenceNode.pOwnerSector;
            }
            else
            {
                // An escala that leads to another escenario is handled by order. Natural order
                // gives GetPuntoBajo with GetSectorBajo(true) for a SubeAOtroEscenario escala, and
                // GetPuntoAlto with GetSectorAlto otherwise. Reverse order gives GetPuntoSubida or
                // GetPuntoBajada with the matching other-escenario sector.
                if (bNaturalOrder)
                {
                    if (bSubeAOtroEscenario)
                    {
                        pPoint = pInfoEscala.GetPuntoBajo();
                        ppSector = pInfoEscala.GetSectorBajo(true);
                    }
                    else
                    {
                        pPoint = pInfoEscala.GetPuntoAlto();
                        ppSector = pInfoEscala.GetSectorAlto();
                    }
                }
                else
                {
                    if (bSubeAOtroEscenario)
                    {
                        pPoint = pInfoEscala.GetPuntoSubida();
                        ppSector = pInfoEscala.GetSectorSubidaOtroEscenario();
                    }
                    else
                    {
                        pPoint = pInfoEscala.GetPuntoBajada();
                        ppSector = pInfoEscala.GetSectorBajadaOtroEscenario();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Overload that discards the sector result of the escala lookup.
    /// </summary>
    private static void GetContactPoint_Escala(TTipoMovilidad TipoMovilidad,
        TPathNode pReferenceNode, TPathNode pOtherNode, bool bNaturalOrder,
        ref TVector3 pPoint)
    {
        TSector pSector = null;
        GetContactPoint_Escala(TipoMovilidad, pReferenceNode, pOtherNode,
            bNaturalOrder, ref pPoint, ref pSector);
    }

    /// <summary>
    /// Point for a NODO_ACCESO_ESCALA node. GetAccesoEscalaYEscala finds the nParam-th access
    /// object listed for the other node's sector and the escala it belongs to. Natural order
    /// returns the access object's own position and sector. Reverse order needs all four objects
    /// and picks an escala end from SeEnganchaPorAbajo and the escala's other-escenario flags. A
    /// missing object leaves the outputs as passed.
    /// </summary>
    private static void GetContactPoint_AccesoEscala(TTipoMovilidad TipoMovilidad,
        TPathNode pReferenceNode, TPathNode pOtherNode, bool bNaturalOrder,
        ref TVector3 pPoint, ref TSector ppSector)
    {
        CBicho pAccesoEscala = null, pEscala = null;

        if (pReferenceNode != null && pOtherNode != null)
        {
            GetAccesoEscalaYEscala(pOtherNode.pOwnerSector, pOtherNode.nParam,
                ref pAccesoEscala, ref pEscala);
            TInfoEscala pInfoEscala = pEscala == null ?
                null : (TInfoEscala)pEscala.GetInfoEspecial();
            TInfoAccesoEscala pInfoAccesoEscala = pAccesoEscala == null ?
                null : (TInfoAccesoEscala)pAccesoEscala.GetInfoEspecial();

            if (bNaturalOrder)
            {
                if (pAccesoEscala != null)
                {
                    pPoint = pAccesoEscala.m_DescPos.Posicion;
                    ppSector = pAccesoEscala.GetSector();
                }
            }
            else
            {
                if (pEscala != null && pAccesoEscala != null
                                    && pInfoEscala != null && pInfoAccesoEscala != null)
                {
                    // A SeEnganchaPorAbajo access yields GetPuntoSubida (other escenario) or
                    // GetPuntoAlto; any other access yields GetPuntoBajada (other escenario) or
                    // GetPuntoBajo.
                    if (pInfoAccesoEscala.SeEnganchaPorAbajo())
                    {
                        if (pInfoEscala.SubeAOtroEscenario())
                        {
                            pPoint = pInfoEscala.GetPuntoSubida();
                            ppSector = pInfoEscala.GetSectorSubidaOtroEscenario();
                        }
                        else
                        {
                            pPoint = pInfoEscala.GetPuntoAlto();
                            ppSector = pInfoEscala.GetSectorAlto();
                        }
                    }
                    else
                    {
                        if (pInfoEscala.BajaAOtroEscenario())
                        {
                            pPoint = pInfoEscala.GetPuntoBajada();
                            ppSector = pInfoEscala.GetSectorBajadaOtroEscenario();
                        }
                        else
                        {
                            pPoint = pInfoEscala.GetPuntoBajo();
                            ppSector = pInfoEscala.GetSectorBajo(true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Point for a NODO_VALLA node, read from the TConectividadValla entry at index nParam. Natural
    /// order takes PosIni of the entry stored in the reference sector, and the sector stays the
    /// reference sector. Reverse order takes PosFin and pSectorFin of the entry stored in the other
    /// node's own sector.
    /// </summary>
    private static void GetContactPoint_Valla(TTipoMovilidad TipoMovilidad,
        TPathNode pReferenceNode, TPathNode pOtherNode, bool bNaturalOrder,
        ref TVector3 pPoint, ref TSector ppSector)
    {
        if (pReferenceNode != null && pOtherNode != null)
        {
            TConectividadValla pConnection;

            if (bNaturalOrder)
            {
                // GetpElem's result is used without a null check, so nParam must index an existing
                // entry of m_pConectividadesPorValla.
                pConnection = pReferenceNode.pOwnerSector.m_pConectividadesPorValla.GetpElem(
                    (int)pOtherNode.nParam);
                pPoint = pConnection.PosIni;
                ppSector = pReferenceNode.pOwnerSector;
            }
            else
            {
                pConnection = pOtherNode.pOwnerSector.m_pConectividadesPorValla.GetpElem(
                    (int)pOtherNode.nParam);
                pPoint = pConnection.PosFin;
                ppSector = pConnection.pSectorFin;
            }
        }
    }

    /// <summary>
    /// Point for a NODO_TRANSFER node, taken from the transfer object of the other node's sector.
    /// Natural order uses the object's own position and that sector. Reverse order uses the
    /// destination position and sector stored in its TInfoVentana or TInfoPuerta.
    /// </summary>
    private static void GetContactPoint_Transfer(TTipoMovilidad TipoMovilidad,
        TPathNode pReferenceNode, TPathNode pOtherNode, bool bNaturalOrder,
        ref TVector3 pPoint, ref TSector ppSector)
    {
        if (pReferenceNode != null && pOtherNode != null)
        {
            if (bNaturalOrder)
            {
                pPoint = pOtherNode.pOwnerSector.GetpTransfer().m_DescPos.Posicion;
                ppSector = pOtherNode.pOwnerSector;
            }
            else
            {
                TVector3 vec3;
                vec3 = default(TVector3);
                TSector pSectorDest = null;
                TipoBicho eBichoType = pOtherNode.pOwnerSector.GetpTransfer().GetTipoBicho();

                // Only TPB_VENTANA and TPB_PUERTA carry a destination. Any other TipoBicho leaves
                // vec3 at the zero vector and pSectorDest null, and those values are still written
                // to the outputs.
                switch (eBichoType)
                {
                    case TipoBicho.TPB_VENTANA:
                    {
                        TInfoVentana pInfoVentana =
                            (TInfoVentana)pOtherNode.pOwnerSector.GetpTransfer().GetInfoEspecial();
                        vec3 = pInfoVentana.GetPosDestino();
                        pSectorDest = pInfoVentana.GetSectorDestino();
                    }
                        break;
                    case TipoBicho.TPB_PUERTA:
                    {
                        TInfoPuerta pInfoPuerta =
                            (TInfoPuerta)pOtherNode.pOwnerSector.GetpTransfer().GetInfoEspecial();
                        vec3 = pInfoPuerta.GetPosDestino();
                        pSectorDest = pInfoPuerta.GetSectorDestino();
                    }
                        break;
                }

                pPoint = vec3;
                ppSector = pSectorDest;
            }
        }
    }

    /// <summary>
    /// Point for a NODO_PUERTA_SECTOR node, built from the door's two initial positions. The side
    /// is chosen by whichever of pos0 or pos1 lies in the reference sector. When the door, its info
    /// or either node is missing, or neither position matches, pPoint and ppSector are left
    /// unchanged.
    /// </summary>
    private static void GetContactPoint_PuertaSector(TTipoMovilidad TipoMovilidad,
        TPathNode pReferenceNode, TPathNode pOtherNode, bool bNaturalOrder,
        ref TVector3 pPoint, ref TSector ppSector)
    {
        CBicho pPuertaSector = Globals.g_pMundo.GetPuertaSector(pOtherNode.pOwnerSector);
        TInfoPuertaSector pInfoPuertaSector = pPuertaSector == null ?
            null : (TInfoPuertaSector)pPuertaSector.GetInfoEspecial();

        var pos0 = new TDescriptorPosicion();
        var pos1 = new TDescriptorPosicion();

        if (pReferenceNode != null && pOtherNode != null && pInfoPuertaSector != null)
        {
            pos0.CopyFrom(pInfoPuertaSector.GetPos0Inicial());
            pos1.CopyFrom(pInfoPuertaSector.GetPos1Inicial());

            if (pos0.pSector == pReferenceNode.pOwnerSector)
            {
                // TMOV_RATA pushes the point from pos0 toward pos1 by the factor fK returned by
                // GetLambdaSalidaSector, then pulls it back 3 units along the same line. Example:
                // pos0 (0,0), pos1 (10,0) and fK 0.5 give (5,0), then (2,0). If
                // CalcAlgoEsquivableContenedorDePunto finds something at that point, or the point
                // is outside the sector, pos0 is used instead. Either way z is re-sampled with
                // GetAltura.
                if (TipoMovilidad == TTipoMovilidad.TMOV_RATA)
                {
                    TVector2 vec2Vector;
                    vec2Vector =
                        new TVector2(
                            pos1.Posicion.x - pos0.Posicion.x, pos1.Posicion.y - pos0.Posicion.y);

                    TPared pPared = null;

                    float fK = pos0.pSector.GetMapa().GetLambdaSalidaSector(
                        pos0.pSector, pos0.Posicion, vec2Vector, ref pPared);

                    GlobalMembers.ScaleVector(ref vec2Vector, vec2Vector, fK);

                    pPoint.x = vec2Vector.x + pos0.Posicion.x;
                    pPoint.y = vec2Vector.y + pos0.Posicion.y;

                    GlobalMembers.NormalizeVector(ref vec2Vector);
                    GlobalMembers.ScaleVector(ref vec2Vector, vec2Vector, 3.0f);

                    pPoint.x -= vec2Vector.x;
                    pPoint.y -= vec2Vector.y;

                    if (pos0.pSector.CalcAlgoEsquivableContenedorDePunto(pPoint) != null
                        || !pos0.pSector.PuntoEnSector(pPoint))
                        pPoint = pos0.Posicion;
                    pPoint.z = pos0.pSector.GetAltura(pPoint);
                }
                else
                {
                    // Other movement types take pos0 unchanged, including its stored z.
                    pPoint = pos0.Posicion;
                }

                ppSector = pos0.pSector;
            }
            else if (pos1.pSector == pReferenceNode.pOwnerSector)
            {
                // Mirror of the pos0 branch, starting at pos1 and heading toward pos0.
                if (TipoMovilidad == TTipoMovilidad.TMOV_RATA)
                {
                    TVector2 vec2Vector;
                    vec2Vector =
                        new TVector2(
                            pos0.Posicion.x - pos1.Posicion.x, pos0.Posicion.y - pos1.Posicion.y);

                    TPared pPared = null;

                    float fK = pos1.pSector.GetMapa().GetLambdaSalidaSector(
                        pos1.pSector, pos1.Posicion, vec2Vector, ref pPared);

                    GlobalMembers.ScaleVector(ref vec2Vector, vec2Vector, fK);

                    pPoint.x = vec2Vector.x + pos1.Posicion.x;
                    pPoint.y = vec2Vector.y + pos1.Posicion.y;

                    GlobalMembers.NormalizeVector(ref vec2Vector);
                    GlobalMembers.ScaleVector(ref vec2Vector, vec2Vector, 3.0f);

                    pPoint.x -= vec2Vector.x;
                    pPoint.y -= vec2Vector.y;

                    if (pos1.pSector.CalcAlgoEsquivableContenedorDePunto(pPoint) != null
                        || !pos1.pSector.PuntoEnSector(pPoint))
                        pPoint = pos1.Posicion;
                    pPoint.z = pos1.pSector.GetAltura(pPoint);
                }
                else
                {
                    pPoint = pos1.Posicion;
                }

                ppSector = pos1.pSector;
            }
        }
    }

    /// <summary>
    /// Returns the edge only between two NODO_SECTOR nodes, as index nLinkParam of the source
    /// sector. Any other pairing gives null, so links next to other node kinds carry no edge.
    /// </summary>
    private static TPared GetpPared(TPathNode pSrcNode, TPathNode pDestNode)
    {
        TPared pPared;
        pPared = null;

        if (pSrcNode.enmType == TPathNode.TTipoNodo.NODO_SECTOR
            && pDestNode.enmType == TPathNode.TTipoNodo.NODO_SECTOR)
            pPared = pSrcNode.pOwnerSector.GetPared(pSrcNode.nLinkParam);

        return pPared;
    }

    /// <summary>
    /// Fills links nNodeInit up to but not including nNodeEnd. For each link, the line from the
    /// wedge centre along pDireccion is intersected with edge nLinkParam of that node's sector, and
    /// the hit is shifted by CalcMarginPoint. A height is then added, and the link stores the edge,
    /// the point and the tramo index. Before the shifts, all points of one call lie on that single
    /// line.
    /// </summary>
    private static void AddPoints(uint nNodeInit, uint nNodeEnd,
        CGeometricPath pDestPath, CSectorAngular pSecVision, TVector2 pDireccion,
        float fSeparacion, TTipoMovilidad TipoMovilidad, bool bRuta3D)
    {
        int i;
        float fDist, fIncTxt, fFloor, fIncFloor, fOtherFloor;
        TVector3 vec3Point;
        vec3Point = default(TVector3);
        TVector2 vec2Intersection;
        vec2Intersection = default(TVector2);

        for (i = (int)nNodeInit; i < nNodeEnd; i++)
        {
            TPathNode pNode = pDestPath.GetpNode((uint)i);
            TPared pCandidate = pNode.pOwnerSector.GetPared(pNode.nLinkParam);
            // The tramo is looked up only when nLinkSubParam is set and the edge has a tramo set;
            // otherwise null is passed and CalcMarginPoint searches the edge's tramos itself.
            TTramoPared pTramo = pNode.nLinkSubParam == -1 || pCandidate == null
                                                           || pCandidate.pConjuntoTramosPasables ==
                                                           null
                ? null
                : pCandidate.pConjuntoTramosPasables.GetpElem(pNode.nLinkSubParam);

            CalcIntersection(pCandidate, pSecVision.GetpCentro(),
                pDireccion, ref vec2Intersection);
            CalcMarginPoint(TipoMovilidad, pNode.pOwnerSector,
                pCandidate, pTramo, ref vec2Intersection, fSeparacion);

            vec3Point.x = vec2Intersection.x;
            vec3Point.y = vec2Intersection.y;

            // Floor height of the node's own sector at the shifted point; in 2D mode it is the
            // final z.
            fOtherFloor = pNode.pOwnerSector.GetAltura(vec3Point.x, vec3Point.y);

            // In 3D mode, the far sector's EcuacionPlano is evaluated as a·x + b·y + c and the
            // higher of that and the own floor is kept. Example: coefficients (0,0,5) with an own
            // floor of 3 give z 5.
            if (bRuta3D)
            {
                fDist = pCandidate.pOtroSector.EcuacionPlano[0];
                fIncTxt = pCandidate.pOtroSector.EcuacionPlano[1];
                fFloor = pCandidate.pOtroSector.EcuacionPlano[2];
                fIncFloor = fDist * vec3Point.x + fIncTxt * vec3Point.y + fFloor;

                vec3Point.z = fIncFloor > fOtherFloor ? fIncFloor : fOtherFloor;
            }
            else
            {
                vec3Point.z = fOtherFloor;
            }

            TNodeLink pTransition = pDestPath.GetpLink((uint)i);

            pTransition.pPared = pCandidate;
            pTransition.vec3Point = vec3Point;
            pTransition.iTramo = pNode.nLinkSubParam;
            // Any link with a tramo index marks the whole path through SetUsaTramos; nothing here
            // clears the flag.
            if (pTransition.iTramo != -1)
                pDestPath.SetUsaTramos(true);
        }
    }

    /// <summary>
    /// Intersects the infinite line through pV0 and pV1 with the line through pvec2Punto along
    /// pvec2Vector. It solves pV0 + k·B = P + t·d with 2D cross products, and k is not clamped, so
    /// the result can lie beyond the edge's ends. Example: edge (0,0)→(10,0), point (3,-5),
    /// direction (0,1) give fQPx 3, fDet 10, k 0.3 and the result (3,0).
    /// </summary>
    private static void CalcIntersection(TPared pPared, TVector2 pvec2Punto,
        TVector2 pvec2Vector,
        ref TVector2 pvec2Resultado)
    {
        float fBx = pPared.pV1.Coords.x - pPared.pV0.Coords.x;
        float fBy = pPared.pV1.Coords.y - pPared.pV0.Coords.y;
        float fQPx = pvec2Vector.y * (pvec2Punto.x - pPared.pV0.Coords.x)
                     + pvec2Vector.x * (pPared.pV0.Coords.y - pvec2Punto.y);
        float fDet = fBx * pvec2Vector.y - fBy * pvec2Vector.x;

        // Parallel lines (zero determinant) fall back to the edge midpoint.
        if (fDet == 0.0f)
        {
            pvec2Resultado.x = 0.5f * (pPared.pV0.Coords.x + pPared.pV1.Coords.x);
            pvec2Resultado.y = 0.5f * (pPared.pV0.Coords.y + pPared.pV1.Coords.y);
            return;
        }

        float fK = fQPx / fDet;

        pvec2Resultado.x = pPared.pV0.Coords.x + fK * fBx;
        pvec2Resultado.y = pPared.pV0.Coords.y + fK * fBy;

        return;
    }

    /// <summary>
    /// Shifts pPunto, a point on pPared, away from corners. An edge without tramos goes to
    /// CalcMarginPoint_ParedSinTramos. Otherwise the tramo used is the one passed in or, when none
    /// is, the first whose segment meets the line through pPunto perpendicular to the edge, or
    /// whose end is within 0.5f*0.5f by GEOM_CalcDistancia2PuntoPunto. When no tramo matches,
    /// pPunto is left untouched and false is returned.
    /// </summary>
    private static bool CalcMarginPoint(TTipoMovilidad TipoMovilidad, TSector pSector,
        TPared pPared, TTramoPared pTramo,
        ref TVector2 pPunto, float fSeparacion)
    {
        bool bResult = false; // Siempre deberia tener un valor antes de usarse.
        bool bFound;
        float fLen;
        TTramoPared pTramoTmp, pTramoBuffer;
        TVector2 vec2Temp;
        vec2Temp = default(TVector2);

        if (pSector != null && pPared != null)
        {
            if (pPared.pConjuntoTramosPasables == null
                || pPared.pConjuntoTramosPasables.Cuenta() == 0)
                bResult = CalcMarginPoint_ParedSinTramos(TipoMovilidad, pSector,
                    pPared, ref pPunto, fSeparacion);
            else
            {
                // vec2Temp becomes the edge vector turned by 90 degrees, (x, y) to (-y, x); fLen
                // only holds x during the swap.
                GlobalMembers.SubVector(ref vec2Temp, pPared.pV1.Coords, pPared.pV0.Coords);
                fLen = vec2Temp.x;
                vec2Temp.x = -vec2Temp.y;
                vec2Temp.y = fLen;

                if (pTramo == null)
                {
                    bFound = false;
                    pTramoBuffer = null;

                    // The loop stops at the first matching tramo, so tramo order decides ties.
                    for (int i = 0; !bFound && i < pPared.pConjuntoTramosPasables.Cuenta(); i++)
                    {
                        pTramoTmp = pPared.pConjuntoTramosPasables.GetpElem(i);

                        bFound = UtilGeometry.GEOM_CalculateSegmentLineIntersection(pTramoTmp.PosIni,
                                     pTramoTmp.PosFin, pPunto, vec2Temp)
                                 || UtilGeometry.GEOM_CalcDistancia2PuntoPunto(
                                     pTramoTmp.PosIni, pPunto) <= 0.5f * 0.5f
                                 || UtilGeometry.GEOM_CalcDistancia2PuntoPunto(
                                     pTramoTmp.PosFin, pPunto) <= 0.5f * 0.5f;

                        if (bFound)
                            pTramoBuffer = pTramoTmp;
                    }
                }
                else
                {
                    pTramoBuffer = pTramo;
                    bFound = true;
                }

                // With a tramo in hand, the true or false result comes from
                // CalcMarginPoint_ParedConTramos.
                if (bFound) // Puntos de union de pasillos!
                    bResult = CalcMarginPoint_ParedConTramos(TipoMovilidad,
                        pSector, pPared, ref pPunto, fSeparacion, pTramoBuffer);
            }
        }

        return bResult;
    }

    /// <summary>
    /// Straight-line length of the edge; the SinTramos margin halves it to cap how far a point may
    /// slide.
    /// </summary>
    private static float GetParedLen(TPared pPared)
    {
        return GlobalMembers.DistVector(pPared.pV0.Coords, pPared.pV1.Coords);
    }

    /// <summary>
    /// Length of a tramo; the ConTramos margin halves it to cap the slide.
    /// </summary>
    private static float GetTramoLen(TTramoPared pTramo)
    {
        return GlobalMembers.DistVector(pTramo.PosIni, pTramo.PosFin);
    }

    /// <summary>
    /// Builds pDestPath from the straight segment between the source init and end points, ignoring
    /// the source nodes. A first CTraceline pass only counts steps to size the path. The trace is
    /// then restarted, and a second pass writes one link per step: a margin-shifted crossing point,
    /// the destination sector, the edge, a tramo index and a height. Each step also stores the
    /// crossed edge's index on the preceding node. Always returns 0.
    /// </summary>
    private static int OptimizeDirectPath(TTipoMovilidad TipoMovilidad, CGeometricPath pDestPath,
        CAbstractPath pSrcPath, float fSeparacion, bool bRuta3D)
    {
        CTraceline pTrace = new CTraceline();
        TVector2 vec2Dir;
        vec2Dir = default(TVector2);
        TVector2 vec2Point;
        vec2Point = default(TVector2);

        vec2Dir.x = pSrcPath.GetpEndPoint().x - pSrcPath.GetpInitPoint().x;
        vec2Dir.y = pSrcPath.GetpEndPoint().y - pSrcPath.GetpInitPoint().y;

        TVector2 vec2Origen = new TVector2(pSrcPath.GetpInitPoint().x, pSrcPath.GetpInitPoint().y);

        pTrace.Init(pSrcPath.GetpInitPoint(), pSrcPath.GetpEndPoint(),
            pSrcPath.GetpInitSector());

        // nSectors starts at 2 and gains one per step. SetUp(nSectors - 1) therefore gives the
        // init node plus one DestNode per step, matching the links the second pass fills. Example:
        // a trace with 2 steps gives nSectors 4, SetUp(3) and links 0 and 1.
        uint nSectors = 2;

        while (pTrace.NoChoqueYDestinoNoAlcanzado())
        {
            nSectors++;
            // The null-sector test is fed to ChocaSi so the loop condition can stop once the trace
            // leaves every sector; the second pass repeats the same check.
            pTrace.ChocaSi(pTrace.GetSectorActual() == null);
        }

        // vpNode2 is a template. It is first copied into every link's DestNode with a null sector,
        // to be filled in by the second pass, then given the init sector and used as the init
        // node.
        TPathNode vpNode2 = new TPathNode();

        vpNode2.enmType = TPathNode.TTipoNodo.NODO_SECTOR;
        vpNode2.pOwnerSector = null;
        vpNode2.nParam = 0;
        vpNode2.nLinkParam = 0;
        pDestPath.SetUp(nSectors - 1);
        pDestPath.SetDirectPath(true);

        // i runs from 1 to nSectors - 2, so link indices 0 to nSectors - 3 cover every link that
        // SetUp created.
        for (uint i = 1; i < nSectors - 1; i++)
            pDestPath.GetpLink(i - 1).DestNode.CopyFrom(vpNode2);

        vpNode2.pOwnerSector = pSrcPath.GetpInitSector();
        pDestPath.SetInitNode(vpNode2);
        pDestPath.SetInitPoint(pSrcPath.GetpInitPoint());
        pDestPath.SetEndPoint(pSrcPath.GetpEndPoint());
        pDestPath.SetEndSector(pSrcPath.GetpEndSector());
        pDestPath.SetFlagParada(pSrcPath.GetFlagParada());

        // Ending and re-initialising with the same arguments replays exactly the counted steps,
        // which keeps j inside the links that were set up.
        pTrace.End();
        pTrace.Init(pSrcPath.GetpInitPoint(), pSrcPath.GetpEndPoint(),
            pSrcPath.GetpInitSector());

        // Recorrido
        uint j = 0;

        while (pTrace.NoChoqueYDestinoNoAlcanzado())
        {
            pTrace.GetLambdaPared();
            // The crossing point is init + λ·(end - init), with λ from GetLambdaPared. Example:
            // init (0,0), end (10,0) and λ 0.4 give (4,0).
            vec2Point.x = pSrcPath.GetpInitPoint().x + vec2Dir.x * pTrace.GetLambdaPared();
            vec2Point.y = pSrcPath.GetpInitPoint().y + vec2Dir.y * pTrace.GetLambdaPared();

            // The margin is computed against the crossed edge and that edge's own pSector.
            CalcMarginPoint(TipoMovilidad, pTrace.GetPared().pSector, pTrace.GetPared(),
                null, ref vec2Point, fSeparacion);

            TNodeLink pTransition = pDestPath.GetpLink(j);

            pTransition.DestNode.pOwnerSector = pTrace.GetSectorActual();
            pTransition.pPared = pTrace.GetPared();

            // The tramo index is computed from the full line init→end via CalcIndxTramoPared, not
            // from the shifted point above.
            pTransition.iTramo = CalcIndxTramoPared(pTransition.pPared,
                vec2Origen, vec2Dir);
            if (pTransition.iTramo != -1)
                pDestPath.SetUsaTramos(true);
            pTransition.vec3Point.x = vec2Point.x;
            pTransition.vec3Point.y = vec2Point.y;

            // Height uses the crossed edge's own sector; in 3D mode the far sector's plane may
            // raise it.
            float fOtherFloor = pTransition.pPared.pSector.GetAltura(vec2Point.x, vec2Point.y);

            if (bRuta3D)
            {
                float fDist = pTransition.pPared.pOtroSector.EcuacionPlano[0];
                float fIncTxt = pTransition.pPared.pOtroSector.EcuacionPlano[1];
                float fFloor = pTransition.pPared.pOtroSector.EcuacionPlano[2];
                float fIncFloor = fDist * pTransition.vec3Point.x
                                  + fIncTxt * pTransition.vec3Point.y + fFloor;

                pTransition.vec3Point.z = fIncFloor > fOtherFloor ? fIncFloor : fOtherFloor;
            }
            else
            {
                pTransition.vec3Point.z = fOtherFloor;
            }

            // The crossed edge's index goes onto the node before this crossing: the init node,
            // matched in its own sector, for the first step, and otherwise the previous link's
            // DestNode, matched in GetSectorAnterior.
            if (j == 0)
                CalcParedIndex(pDestPath.GetpInitNode().pOwnerSector, pTrace.GetPared(),
                    ref pDestPath.GetpInitNode().nLinkParam);
            else
                CalcParedIndex(pTrace.GetSectorAnterior(), pTrace.GetPared(),
                    ref pDestPath.GetpLink(j - 1).DestNode.nLinkParam);

            j++;
            pTrace.ChocaSi(pTrace.GetSectorActual() == null);
        }

        return 0;
    }

    /// <summary>
    /// Converts the source nodes one by one into pDestPath and returns 0. It returns 1 only when a
    /// path is null or SetUp fails. Non-sector nodes each get one contact-point link. Each run of
    /// sector-like nodes is bounded by the contact points with its neighbours and then filled by
    /// ProcessSecNodes.
    /// </summary>
    private static int OptimizeNoDirectPath(TTipoMovilidad TipoMovilidad, CGeometricPath pDestPath,
        CAbstractPath pSrcPath, float fSeparacion, bool bRuta3D)
    {
        int iRetVal = 1;
        uint i, nLimit, uSec, uIniSec;
        TVector3 vec3PuntoFinalSeccion;
        vec3PuntoFinalSeccion = default(TVector3);
        TVector3 vec3PuntoInicialSeccion;
        vec3PuntoInicialSeccion = default(TVector3);
        TVector3 vec3NextPoint;
        vec3NextPoint = default(TVector3);

        // SetUp sizes pDestPath to the source node count; a nonzero result leaves the path
        // untouched and the method returns 1.
        if (pDestPath != null && pSrcPath != null
                              && pDestPath.SetUp(pSrcPath.GetnNodes()) == 0)
        {
            pDestPath.SetDirectPath(false);
            // All node data is copied before any link is filled, because the handlers below read
            // destination nodes and earlier link points.
            CopiaInformacionComun(pSrcPath, pDestPath);

            // i moves one step past a non-sector node and jumps past a whole run otherwise, so
            // every node before the last starts at most one step. The last node only ever appears
            // inside a run.
            for (i = 0; i < pSrcPath.GetnNodes() - 1;)
            {
                TPathNode pSrcNode = pSrcPath.GetpNode(i);

                // A node for which IsSector, IsParedEncaramable and IsParedAcantilado are all
                // false gets a single link. The link holds the GetContactPoint result between it
                // and the next node, and an edge only when GetpPared finds two NODO_SECTOR nodes.
                if (!pSrcNode.IsSector() && !pSrcNode.IsParedEncaramable()
                                         && !pSrcNode.IsParedAcantilado())
                {
                    GetContactPoint(TipoMovilidad, pSrcNode,
                        pSrcPath.GetpNode(i + 1), ref vec3NextPoint);
                    TNodeLink pLink = pDestPath.GetpLink(i);
                    pLink.pPared = GetpPared(pSrcNode, pLink.DestNode);
                    pLink.vec3Point = vec3NextPoint;
                    i++;
                }
                else
                {
                    nLimit = pSrcPath.GetnNodes();
                    uIniSec = uSec = i;

                    // The run always takes node i and extends over following nodes that are
                    // IsSectorSimple, IsParedEncaramable or IsParedAcantilado. uSec stops on the
                    // first node that is not, or on the node count. Example: nodes S S S V S give
                    // uIniSec 0 and uSec 3, so nodes 0 to 2 form one section and node 3 is then
                    // handled as a single link.
                    do
                        uSec++;
                    while (uSec < nLimit && (pSrcPath.GetpNode(uSec).IsSectorSimple()
                                             || pSrcPath.GetpNode(uSec).IsParedEncaramable()
                                             || pSrcPath.GetpNode(uSec).IsParedAcantilado()));

                    // The run's start and end points come from the nodes just outside it, or from
                    // the path's own init and end points at either end of the path.
                    // ProcessSecNodes then places the links in between.
                    CalcPuntoInicialYFinal(TipoMovilidad,
                        pSrcPath, uIniSec, uSec,
                        ref vec3PuntoInicialSeccion, ref vec3PuntoFinalSeccion);

                    ProcessSecNodes(pDestPath, pSrcPath, uIniSec, uSec, fSeparacion,
                        vec3PuntoInicialSeccion, vec3PuntoFinalSeccion,
                        TipoMovilidad, bRuta3D);

                    i = uSec;
                }
            }

            iRetVal = 0;
        }

        return iRetVal;
    }

    /// <summary>
    /// Linear search for pPared among the sector's edges. The loop increments i once more after the
    /// match, hence i - 1. Example: a match at index 2 leaves i at 3 and stores 2. When there is no
    /// match, the edge count itself is stored.
    /// </summary>
    private static void CalcParedIndex(TSector pSector, TPared pPared, ref uint pDestIndex)
    {
        uint i;
        bool bFound = false;

        for (i = 0; !bFound && i < pSector.GetNumParedes(); i++)
            bFound = pSector.GetPared(i) == pPared;

        pDestIndex = bFound ? i - 1 : i;
    }

    /// <summary>
    /// Breadth-first search from pSector across every neighbour reached through an edge that
    /// GEOM_IsInsideOffsetSegment places within fDesiredDistance of pPunto. It returns true as soon
    /// as such an edge has no pOtroSector, or one that TEST_EsLegal rejects for TipoMovilidad. It
    /// returns false when the queue runs out.
    /// </summary>
    private static bool GottaSeparate(TTipoMovilidad TipoMovilidad, TSector pSector,
        TPared pPared, TVector2 pPunto,
        float fDesiredDistance)
    {
        bool bFound = false;
        TSector pSectorTmp;
        TPared pParedTmp;
        const uint undefinedFirstIndex = 0;
        const uint initialLastIndex = 1;
        uint i = undefinedFirstIndex, j = initialLastIndex;

        // apSectors is shared static scratch. Each call restarts the queue at index 0, and
        // ResetVisitaSectores clears the visit marks on the whole map, so two searches must not
        // overlap.
        apSectors[i] = pSector;
        pSector.GetMapa().ResetVisitaSectores();

        for (; i < j && !bFound; i++)
        {
            pSectorTmp = apSectors[i];
            pSectorTmp.SetVisitado();
            for (uint k = 0; !bFound && k < pSectorTmp.GetNumParedes(); k++)
            {
                pParedTmp = pSectorTmp.GetPared(k);
                if (UtilGeometry.GEOM_IsInsideOffsetSegment(pParedTmp.pV0.Coords, pParedTmp.pV1.Coords,
                        pPunto, fDesiredDistance))
                {
                    // A near edge with no neighbour, or with an illegal one, ends the search with
                    // true; a near edge to an unvisited legal sector only adds that sector to the
                    // queue.
                    if (pParedTmp.pOtroSector == null
                        || !PathTests.TEST_EsLegal(TipoMovilidad, pParedTmp.pOtroSector, null,
                            false,
                            false))
                    {
                        bFound = true;
                    }
                    else if (!pParedTmp.pOtroSector.EstaVisitado())
                    {
                        // The queue holds at most 1000 sectors. Past that, a neighbour is still
                        // marked visited but not queued, so it is never searched.
                        if (j < 1000)
                            apSectors[j++] = pParedTmp.pOtroSector;
                        pParedTmp.pOtroSector.SetVisitado();
                    }
                }
            }
        }

        return bFound;
    }

    /// <summary>
    /// Marks movement changes on the nodes of a finished path from the terrain flags of each link's
    /// two sectors. Returns 0 when the path was walked or has no links, and 1 when pBicho, its
    /// sector or pDestPath is missing. Change points sit about anchoCrouch away from the crossing
    /// or halfway when the neighbouring point is nearer. Some are clipped by a sector trace.
    /// </summary>
    private static int PostProceso(CBicho pBicho, CGeometricPath pDestPath)
    {
        int result = 1;

        TTerrenoActual pAcutalTerrain =
            
            (pBicho.GetSector() != null
                ? (pBicho.GetSector().EsTerrenoAcuatico() &&
                   pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_NADANDO
                    ? TTerrenoActual.TTA_AGUA
                    : TTerrenoActual.TTA_TIERRA)
                : TTerrenoActual.TTA_UNDEFINED);

        TPathNode pIntersection1, pIntersection2;
        TSector sec1, sec2;
        TVector3 vec3Dir, vec3Break0, vec3Break1;
        vec3Dir = default(TVector3);
        vec3Break0 = default(TVector3);
        vec3Break1 = default(TVector3);

        bool bTerrainChange12,
            bTerrainChange2Coming, bTerrainChange1Leaving, bTerrainChange1Squat;
        TSector pSectorVacio;
        // anchoCrouch, the distance used to place change points, defaults to 12 and becomes the
        // collision radius when the bicho's volume is cylindrical.
        float anchoCrouch = 12.0f;

        if (pBicho != null && pBicho.GetSector() != null && pDestPath != null)
        {
            if (pBicho.GetVolColision() != null
                && pBicho.GetVolColision().GetFormaVolumen() == CVolColision.FormaVolumen.FORMAVOL_CILINDRICO)
                anchoCrouch = ((CVolColisionCilindro)pBicho.GetVolColision()).GetRadio();

            if (pDestPath.GetnLinks() == 0)
                result = 0;
            else
            {
                for (uint i = 0; i < pDestPath.GetnLinks(); i++)
                {
                    // Link i runs from node i (the init node when i is 0, else the previous link's
                    // DestNode) to its own DestNode. Only NODO_SECTOR nodes yield a sector, so a
                    // link touching any other node kind is skipped.
                    pIntersection1 = i == 0 ? pDestPath.GetpInitNode() : pDestPath.GetpLink(i - 1).DestNode;
                    pIntersection2 = pDestPath.GetpLink(i).DestNode;
                    sec1 = pIntersection1.enmType == TPathNode.TTipoNodo.NODO_SECTOR
                        ? pIntersection1.pOwnerSector
                        : null;
                    sec2 = pIntersection2.enmType == TPathNode.TTipoNodo.NODO_SECTOR
                        ? pIntersection2.pOwnerSector
                        : null;

                    if (sec1 != null && sec2 != null)
                    {
                        // All four flags are computed from the terrain state at the start of this
                        // link, so state changes inside the blocks only affect later links. When
                        // several flags hold, the blocks run in the order written, and a later
                        // block overwrites a change stored on the same node by an earlier one.
                        bTerrainChange12 = sec1.EsTerrenoOrilla() &&
                                           (sec2.EsTerrenoAguaProfunda() ||
                                            sec2.EsTerrenoSubmarino());
                        bTerrainChange2Coming = pAcutalTerrain == TTerrenoActual.TTA_AGUA &&
                                                (sec1.EsTerrenoAguaProfunda() ||
                                                 sec1.EsTerrenoSubmarino()) &&
                                                sec2.EsTerrenoOrilla();
                        bTerrainChange1Leaving = pAcutalTerrain == TTerrenoActual.TTA_AGUA &&
                                                 sec1 == pBicho.GetSector() &&
                                                 sec1.EsTerrenoOrilla() &&
                                                 (sec2.EsTerrenoOrilla() ||
                                                  !sec2.EsTerrenoAcuatico());
                        bTerrainChange1Squat = !sec1.EsSoloAgachado() && sec2.EsSoloAgachado();

                        // The CHNG_ANDAR point lies from the bicho's position toward link i's
                        // point: halfway when the link is within anchoCrouch, else anchoCrouch
                        // along the way. Example: position (0,0), link (20,0), anchoCrouch 12 give
                        // (12,0); a link at (8,0) gives (4,0).
                        if (bTerrainChange1Leaving)
                        {
                            GlobalMembers.SubVector(ref vec3Dir, pDestPath.GetpLink(i).vec3Point,
                                pBicho.m_DescPos.Posicion);

                            if (GlobalMembers.ModVectorXY(vec3Dir) <= anchoCrouch)
                                GlobalMembers.ScaleVector(ref vec3Dir, vec3Dir, 0.5f);
                            else
                            {
                                GlobalMembers.NormalizeVector(ref vec3Dir);
                                GlobalMembers.ScaleVector(ref vec3Dir, vec3Dir, anchoCrouch);
                            }

                            GlobalMembers.AddVector(ref vec3Dir, vec3Dir, pBicho.m_DescPos.Posicion);

                            vec3Break0 = pBicho.m_DescPos.Posicion;
                            sec1 = pBicho.GetSector();
                            TSector pWaterSector = null;

                            // The move is traced inside the bicho's own sector with
                            // CondicionesValidezSectoresZambullirsePre; when the trace returns
                            // false, its stop point vec3Break1 replaces the target.
                            if (!sec1.GetMapa().TraceLineMoveConEsquivablesCriteria(vec3Break0,
                                    vec3Dir, sec1, 0.0f, 0.0f,
                                    new FN_SECTOR_CRITERIA(CondicionesValidezSectoresZambullirsePre),
                                    ref pWaterSector, ref vec3Break1))
                                vec3Dir = vec3Break1;

                            pAcutalTerrain = TTerrenoActual.TTA_TIERRA;
                            pIntersection1.bHayCambio = true;
                            pIntersection1.enmTipoCambio = TPathNode.TTipoCambio.CHNG_ANDAR;
                            pIntersection1.vec3PuntoCambioSrc = vec3Dir;
                        }

                        // The CHNG_ZAMBULLIMIENTO change uses link i's crossing point directly,
                        // with no offset and no trace.
                        if (bTerrainChange12)
                        {
                            pAcutalTerrain = TTerrenoActual.TTA_AGUA;
                            pIntersection1.bHayCambio = true;
                            pIntersection1.enmTipoCambio =
                                TPathNode.TTipoCambio.CHNG_ZAMBULLIMIENTO;
                            pIntersection1.vec3PuntoCambioSrc = pDestPath.GetpLink(i).vec3Point;
                        }

                        // The CHNG_ANDAR point goes on the node after the link. It is measured
                        // from link i's point toward the next point, which is the path end point
                        // for the last link: halfway when that point is within anchoCrouch, else
                        // anchoCrouch along the way. Example: link (0,0) and next (30,0) give
                        // (12,0); a next point at (10,0) gives (5,0).
                        if (bTerrainChange2Coming)
                        {
                            if (i == pDestPath.GetnLinks() - 1)
                                GlobalMembers.SubVector(ref vec3Dir, pDestPath.GetpEndPoint(),
                                    pDestPath.GetpLink(i).vec3Point);
                            else
                                GlobalMembers.SubVector(ref vec3Dir, pDestPath.GetpLink(i + 1).vec3Point,
                                    pDestPath.GetpLink(i).vec3Point);

                            if (GlobalMembers.ModVectorXY(vec3Dir) <= anchoCrouch)
                            {
                                if (i == pDestPath.GetnLinks() - 1)
                                    GlobalMembers.AddVector(ref vec3Dir, pDestPath.GetpEndPoint(),
                                        pDestPath.GetpLink(i).vec3Point);
                                else
                                    GlobalMembers.AddVector(ref vec3Dir,
                                        pDestPath.GetpLink(i + 1).vec3Point,
                                        pDestPath.GetpLink(i).vec3Point);

                                GlobalMembers.ScaleVector(ref vec3Dir, vec3Dir, 0.5f);
                            }
                            else
                            {
                                GlobalMembers.NormalizeVector(ref vec3Dir);
                                GlobalMembers.ScaleVector(ref vec3Dir, vec3Dir, anchoCrouch);
                                GlobalMembers.AddVector(ref vec3Dir, vec3Dir,
                                    pDestPath.GetpLink(i).vec3Point);
                            }

                            // The trace starts from link i's point pulled by TiraHaciaCentroide
                            // into the crossed edge's pOtroSector, so this link must carry its
                            // edge.
                            vec3Break0 = pDestPath.GetpLink(i).vec3Point;
                            sec1 = pDestPath.GetpLink(i).pPared.pOtroSector;
                            sec1.TiraHaciaCentroide(ref vec3Break0);
                            pSectorVacio = null;

                            if (!sec1.GetMapa().TraceLineMoveConEsquivablesCriteria(vec3Break0,
                                    vec3Dir, sec1, 0.0f, 0.0f,
                                    new FN_SECTOR_CRITERIA(CondicionesValidezSectoresZambullirsePre),
                                    ref pSectorVacio, ref vec3Break1))
                                vec3Dir = vec3Break1;

                            pAcutalTerrain = TTerrenoActual.TTA_TIERRA;
                            pIntersection2.bHayCambio = true;
                            pIntersection2.enmTipoCambio = TPathNode.TTipoCambio.CHNG_ANDAR;
                            pIntersection2.vec3PuntoCambioSrc = vec3Dir;
                        }

                        // The CHNG_AGACHA point goes on the node before the link. It is measured
                        // back from link i's point toward the previous point, which is the path
                        // init point for the first link: halfway when within anchoCrouch, else
                        // anchoCrouch back. Example: previous (0,0) and link (5,0) give (2.5,0).
                        // No trace clips it.
                        if (bTerrainChange1Squat)
                        {
                            if (i == 0)
                                GlobalMembers.SubVector(ref vec3Dir, pDestPath.GetpInitPoint(),
                                    pDestPath.GetpLink(i).vec3Point);
                            else
                                GlobalMembers.SubVector(ref vec3Dir, pDestPath.GetpLink(i - 1).vec3Point,
                                    pDestPath.GetpLink(i).vec3Point);

                            if (GlobalMembers.ModVectorXY(vec3Dir) <= anchoCrouch)
                            {
                                if (i == 0)
                                    GlobalMembers.AddVector(ref vec3Dir, pDestPath.GetpInitPoint(),
                                        pDestPath.GetpLink(i).vec3Point);
                                else
                                    GlobalMembers.AddVector(ref vec3Dir,
                                        pDestPath.GetpLink(i - 1).vec3Point,
                                        pDestPath.GetpLink(i).vec3Point);

                                GlobalMembers.ScaleVector(ref vec3Dir, vec3Dir, 0.5f);
                            }
                            else
                            {
                                GlobalMembers.NormalizeVector(ref vec3Dir);
                                GlobalMembers.ScaleVector(ref vec3Dir, vec3Dir, anchoCrouch);
                                GlobalMembers.AddVector(ref vec3Dir, vec3Dir,
                                    pDestPath.GetpLink(i).vec3Point);
                            }

                            pAcutalTerrain = TTerrenoActual.TTA_TIERRA;

                            pIntersection1.bHayCambio = true;
                            pIntersection1.enmTipoCambio = TPathNode.TTipoCambio.CHNG_AGACHA;
                            pIntersection1.vec3PuntoCambioSrc = vec3Dir;
                        }
                    }
                }

                result = 0;
            }
        }

        return result;
    }

    /// <summary>
    /// Copies node 0 into the init node and node i into link i-1's DestNode, plus the init and end
    /// points, the end sector and the FlagParada. Link points and edges are left for the caller to
    /// fill.
    /// </summary>
    private static void CopiaInformacionComun(CAbstractPath pSrcPath, CGeometricPath pDestPath)
    {
        if (pSrcPath != null && pDestPath != null)
        {
            pDestPath.SetInitNode(pSrcPath.GetpNode(0));
            for (uint i = 1; i < pSrcPath.GetnNodes(); i++)
                pDestPath.GetpLink(i - 1).DestNode.CopyFrom(pSrcPath.GetpNode(i));
            pDestPath.SetInitPoint(pSrcPath.GetpInitPoint());
            pDestPath.SetEndPoint(pSrcPath.GetpEndPoint());
            pDestPath.SetEndSector(pSrcPath.GetpEndSector());
            pDestPath.SetFlagParada(pSrcPath.GetFlagParada());
        }
    }

    /// <summary>
    /// Places the links of one run of sector nodes, nInit up to nEnd. A wedge with its apex at the
    /// last placed point is narrowed across each node's opening. When a node reports a direction,
    /// AddPoints fills the pending links [nInSubsection, nOutSubsection) along it, and the loop
    /// either drops the wedge and rewinds or carries on with pQuesoAuxiliar. Without an active
    /// wedge, the last node adds nothing.
    /// </summary>
    private static void ProcessSecNodes(CGeometricPath pDestPath, CAbstractPath pSrcPath,
        uint nInit, uint nEnd, float fSeparacion,
        TVector3 pvec3InitPoint, TVector3 pvec3EndPoint, TTipoMovilidad TipoMovilidad, bool bRuta3D)
    {
        uint nCount, nInSubsection = 0, nOutSubsection = 0;
        bool bQuesoActivo = false;
        CSectorAngular pQuesoActual = new CSectorAngular();
        CSectorAngular pQuesoAuxiliar = new CSectorAngular();
        CSectorAngular pQuesoInterseccion = new CSectorAngular();
        TVector2 pDireccion;
        pDireccion = default(TVector2);
        bool bHayDireccion;
        bool bSeguirSinQueso = false;
        TVector2 vec2PuntoFinal2D = new TVector2(pvec3EndPoint.x, pvec3EndPoint.y);

        for (nCount = nInit; nCount < nEnd; nCount++)
        {
            bHayDireccion = false;
            // The last node of the run compares the run's end point with the active wedge instead
            // of building a new one.
            if (nCount == nEnd - 1)
            {
                if (bQuesoActivo)
                    PSN_UltimoNodo(nCount, ref nInSubsection, ref nOutSubsection,
                        vec2PuntoFinal2D, pQuesoActual, ref bHayDireccion, ref bSeguirSinQueso, ref pDireccion);
            }
            else if (bQuesoActivo)
                PSN_NoUltimoNodo_ConSectorAngular(nCount, ref nInSubsection, ref nOutSubsection,
                    nInit, nEnd, pQuesoActual, pQuesoAuxiliar, pQuesoInterseccion,
                    ref bHayDireccion, ref bSeguirSinQueso, ref pDireccion,
                    pvec3InitPoint, pDestPath, pSrcPath);
            else
                PSN_NoUltimoNodo_SinSectorAngular(nCount, ref nInSubsection, ref nOutSubsection,
                    nInit, nEnd, pQuesoActual, pQuesoAuxiliar,
                    ref bHayDireccion, ref bSeguirSinQueso, ref pDireccion,
                    pvec3InitPoint, pDestPath, pSrcPath);

            // The wedge counts as active whenever the handler left pQuesoActual in an IsOk state;
            // the direction handling below can still cancel that.
            bQuesoActivo = pQuesoActual.IsOk();
            if (bHayDireccion)
            {
                AddPoints(nInSubsection, nOutSubsection, pDestPath,
                    pQuesoActual, pDireccion, fSeparacion, TipoMovilidad, bRuta3D);
                // Rewinds so the loop's increment resumes at nOutSubsection. Example: subsection
                // start 2, node 5 reports a direction with nOutSubsection 3. Link 2 is placed, and
                // the loop resumes at node 3 with no wedge, revisiting nodes 3 to 5 from link 2's
                // new point.
                nCount = nOutSubsection - 1;
                if (bSeguirSinQueso)
                    bQuesoActivo = false;
                else
                {
                    // Carrying on with the auxiliary wedge happens only when nOutSubsection equals
                    // the current node. The subsection restarts there and that node is skipped,
                    // because pQuesoAuxiliar was already built from its opening.
                    nInSubsection = nCount + 1;
                    nCount++;
                    pQuesoActual.CopyFrom(pQuesoAuxiliar);
                }
            }
        }

        // When the run ends before the last node of the path, its final link gets the section end
        // point from CalcPuntoInicialYFinal, and an edge only if both of its nodes are
        // NODO_SECTOR.
        if (nEnd < pDestPath.GetnNodes())
        {
            TPathNode pNode;
            TNodeLink pTrnsLink = pDestPath.GetpLink(nEnd - 1);
            pNode = pSrcPath.GetpNode(nEnd - 1);

            pTrnsLink.pPared = GetpPared(pNode, pTrnsLink.DestNode);
            pTrnsLink.vec3Point = pvec3EndPoint;
        }
    }

    /// <summary>
    /// Handles the run's last node with an active wedge and always reports a direction with
    /// pbSeguirSinQueso set. An end point inside the wedge places every pending link on the ray
    /// from the apex straight to it. Otherwise only one link is placed along the REL_DERECHA or
    /// REL_IZQUIERDA edge vector, and the caller's rewind rebuilds from there.
    /// </summary>
    private static void PSN_UltimoNodo(uint i, ref uint pnInitSubseccion, ref uint pnEndSubseccion,
        TVector2 pvec2EndPoint2D,
        CSectorAngular pQuesoActual, ref bool pbHayDireccion, ref bool pbSeguirSinQueso,
        ref TVector2 pDireccion)
    {
        CSectorAngular.TRelacion eRelacion = pQuesoActual.GetRelacionPunto(pvec2EndPoint2D);

        pbHayDireccion = true;
        pbSeguirSinQueso = true;

        if (eRelacion == CSectorAngular.TRelacion.REL_CONTENIDO)
        {
            GlobalMembers.SubVector(ref pDireccion, pvec2EndPoint2D, pQuesoActual.GetpCentro());
            // With the end point contained, the subsection closes at node i, so links nInit up to
            // i - 1 all lie on the apex-to-end ray.
            pnEndSubseccion = i;
        }
        else
        {
            pDireccion = eRelacion == CSectorAngular.TRelacion.REL_DERECHA
                ? pQuesoActual.GetpVecDer()
                : pQuesoActual.GetpVecIz();
            pnEndSubseccion = pnInitSubseccion + 1;
        }
    }

    /// <summary>
    /// Narrows the active wedge with node i's opening. pQuesoAuxiliar is built from the current
    /// apex to that opening, and the outcome decides the next step. An overlap shrinks pQuesoActual
    /// to the intersection. A REL_IZQUIERDA or REL_DERECHA result places one link along that side
    /// and restarts. A failed or behind-a-tramo build also fixes a direction.
    /// </summary>
    private static void PSN_NoUltimoNodo_ConSectorAngular(uint i,
        ref uint pnInitSubseccion, ref uint pnEndSubseccion,
        uint uInit, uint uEnd, CSectorAngular pQuesoActual,
        CSectorAngular pQuesoAuxiliar, CSectorAngular pQuesoInterseccion,
        ref bool pbHayDireccion, ref bool pbSeguirSinQueso, ref TVector2 pDireccion,
        TVector3 pvec3InitPoint,
        CGeometricPath pDestPath,
        CAbstractPath pSrcPath)
    {
        bool bMakeOk;
        bool bExistenSegs = false;
        var pLink = new TTramoPared();
        TPared pContactoSrc = null;
        CSectorAngular.TRelacion eRel = CSectorAngular.TRelacion.REL_ERROR;
        var infoMakeSectorAng = new TInfoMakeSecAng();
        var vec2EndPoint2D = new TVector2(pSrcPath.GetpEndPoint().x, pSrcPath.GetpEndPoint().y);

        // The opening is the edge, and tramo if any, between source nodes i and i+1, read from
        // node i's sector.
        GetContactSegment(pSrcPath.GetpNode(i), pSrcPath.GetpNode(i + 1), ref pContactoSrc,
            pLink, ref bExistenSegs);
        bMakeOk = CreaSectorAngular(pQuesoActual, pQuesoActual.GetpCentro(),
            pContactoSrc, bExistenSegs ? pLink : null,
            pQuesoAuxiliar, infoMakeSectorAng, vec2EndPoint2D);

        if (!bMakeOk)
        {
            // A failed build against a tramo fixes the direction at once; a failed build against a
            // bare edge is turned into REL_IZQUIERDA or REL_DERECHA and then treated like a
            // successful build for the switch below.
            if (bExistenSegs)
                CasoFalloCreaSectorAngular_Tramo(pQuesoActual, pQuesoAuxiliar,
                    i, ref pnInitSubseccion, ref pnEndSubseccion, ref pbHayDireccion,
                    ref pbSeguirSinQueso, ref pDireccion, infoMakeSectorAng,
                    pLink);
            else
            {
                CasoFalloCreaSectorAngular_Pared(pQuesoActual, pQuesoAuxiliar, ref eRel);
                bMakeOk = true;
            }
        }
        else
        {
            // The apex moved behind a tramo end. One link is placed along vec2DireccionAvance, and
            // the wedge continues only when that link is the one just before node i. eRel becomes
            // REL_ERROR so the switch does nothing.
            if (infoMakeSectorAng.bTrasAlgunTramo)
            {
                pbHayDireccion = true;

                pnEndSubseccion = pnInitSubseccion + 1;
                pbSeguirSinQueso = pnEndSubseccion != i;
                pDireccion = infoMakeSectorAng.vec2DireccionAvance;

                eRel = CSectorAngular.TRelacion.REL_ERROR;
            }
            else
                eRel = pQuesoActual.GetRelacionSector(pQuesoAuxiliar, pQuesoInterseccion);
        }

        if (bMakeOk)
        {
            // REL_IZQUIERDA and REL_DERECHA mean the new opening lies wholly to one side, so one
            // link goes along that edge vector of the current wedge; any overlap relation narrows
            // the wedge instead.
            switch (eRel)
            {
                default:
                    break;
                case CSectorAngular.TRelacion.REL_IZQUIERDA:
                case CSectorAngular.TRelacion.REL_DERECHA:
                {
                    pbHayDireccion = true;
                    pbSeguirSinQueso = true;
                    pnEndSubseccion = pnInitSubseccion + 1;
                    pDireccion = eRel == CSectorAngular.TRelacion.REL_DERECHA
                        ? pQuesoActual.GetpVecDer()
                        : pQuesoActual.GetpVecIz();
                }
                    break;

                case CSectorAngular.TRelacion.REL_INTERSECCION_IZ:
                case CSectorAngular.TRelacion.REL_INTERSECCION_DER:
                case CSectorAngular.TRelacion.REL_CONTENIDO:
                case CSectorAngular.TRelacion.REL_CONTENEDOR:
                    pQuesoActual.CopyFrom(pQuesoInterseccion);
                    break;
            }
        }
    }

    /// <summary>
    /// Starts a wedge at node i when none is active. Its apex is the section start point for the
    /// first node, or link i-1's point, which AddPoints placed before the rewind. Without a tramo,
    /// or when a tramo wedge builds normally, node i just opens a new subsection. With a tramo, a
    /// failed build or an apex behind a tramo end places link i alone and asks the caller to
    /// restart.
    /// </summary>
    private static void PSN_NoUltimoNodo_SinSectorAngular(uint i,
        ref uint pnInitSubseccion, ref uint pnEndSubseccion,
        uint uInit, uint uEnd, CSectorAngular pQuesoActual,
        CSectorAngular pQuesoAuxiliar,
        ref bool pbHayDireccion, ref bool pbSeguirSinQueso, ref TVector2 pDireccion,
        TVector3 pvec3InitPoint,
        CGeometricPath pDestPath,
        CAbstractPath pSrcPath)
    {
        bool bMake;
        bool bExistenSegs = false;
        TVector2 vec2RefPoint;
        vec2RefPoint = default(TVector2);
        TVector2 vec2Dir;
        vec2Dir = default(TVector2);
        TVector2 vec2EndPoint2D = new TVector2(pSrcPath.GetpEndPoint().x, pSrcPath.GetpEndPoint().y);
        TPared pContactSrc = null;
        var pContactTram = new TTramoPared();
        var infoMakeSectorAng = new TInfoMakeSecAng();

        GetContactSegment(pSrcPath.GetpNode(i), pSrcPath.GetpNode(i + 1),
            ref pContactSrc, pContactTram, ref bExistenSegs);

        if (i == uInit)
        {
            vec2RefPoint.x = pvec3InitPoint.x;
            vec2RefPoint.y = pvec3InitPoint.y;
        }
        else
        {
            vec2RefPoint.x = pDestPath.GetpLink(i - 1).vec3Point.x;
            vec2RefPoint.y = pDestPath.GetpLink(i - 1).vec3Point.y;
        }

        // No current wedge is passed, so the tramo helpers take their direction toward the path
        // end point rather than from an earlier wedge.
        bMake = CreaSectorAngular(null, vec2RefPoint,
            pContactSrc, bExistenSegs ? pContactTram : null,
            pQuesoActual, infoMakeSectorAng, vec2EndPoint2D);

        if (bExistenSegs)
        {
            if (!bMake)
            {
                // On a failed tramo build, an apex in front of the tramo reuses
                // vec2DireccionAvance. Behind a tramo end, the wedge is rebuilt from its current
                // centre onto PosFin and PosIni and asked for the direction toward the path end
                // point.
                if (!infoMakeSectorAng.bTrasAlgunTramo)
                    vec2Dir = infoMakeSectorAng.vec2DireccionAvance;
                else
                {
                    var vec2LeftEndPoint = new TVector2(pSrcPath.GetpEndPoint().x,
                        pSrcPath.GetpEndPoint().y);
                    pQuesoActual.SetPuntos(pQuesoActual.GetpCentro(), pContactTram.PosFin,
                        pContactTram.PosIni, false);
                    pQuesoActual.CalcDireccionAvance(vec2LeftEndPoint, ref vec2Dir);
                }

                // The link for node i is placed alone, and the caller drops the wedge and rebuilds
                // from that link's point.
                pbHayDireccion = true;
                pbSeguirSinQueso = true;
                pnInitSubseccion = i;
                pnEndSubseccion = pnInitSubseccion + 1;
                pDireccion = vec2Dir;
            }
            else if (infoMakeSectorAng.bTrasAlgunTramo)
            {
                pQuesoAuxiliar.CopyFrom(pQuesoActual);

                pbHayDireccion = true;
                pbSeguirSinQueso = true;
                pnInitSubseccion = i;
                pnEndSubseccion = pnInitSubseccion + 1;
                pDireccion = infoMakeSectorAng.vec2DireccionAvance;
            }
            else
                pnInitSubseccion = i;
        }
        else
            pnInitSubseccion = i;
    }

    /// <summary>
    /// Builds pDestSecAngular from pCentro to a tramo when one is given, else to the whole edge.
    /// Returns false without touching pDestInfo when pPared or pDestSecAngular is null.
    /// </summary>
    private static bool CreaSectorAngular(CSectorAngular pQuesoActual, TVector2 pCentro,
        TPared pPared, TTramoPared pTramo,
        CSectorAngular pDestSecAngular, TInfoMakeSecAng pDestInfo,
        TVector2 pPosFinal)
    {
        bool bResult = false;

        if (pPared != null && pDestSecAngular != null)
        {
            if (pTramo != null)
                bResult = CreaSectorAngular_Tramo(pQuesoActual, pCentro,
                    pTramo, pDestSecAngular, pDestInfo, pPosFinal);
            else
                bResult = CreaSectorAngular_Pared(pQuesoActual, pCentro,
                    pPared, pDestSecAngular, pDestInfo);
        }

        return bResult;
    }

    /// <summary>
    /// Builds a wedge from pCentro to the edge, passing pV1 before pV0 to SetPuntos, and clears
    /// bTrasAlgunTramo. When SetPuntos reports failure, the wedge is rebuilt across a neighbouring
    /// edge that shares the vertex nearer to the centre.
    /// </summary>
    private static bool CreaSectorAngular_Pared(CSectorAngular pQuesoActual, TVector2 pCentro,
        TPared pPared, CSectorAngular pDestSecAngular, TInfoMakeSecAng pDestInfo)
    {
        bool bResult = false;

        if (pDestInfo != null)
            pDestInfo.bTrasAlgunTramo = false;

        if (pPared != null && pDestSecAngular != null)
        {
            bResult = pDestSecAngular.SetPuntos(pCentro, pPared.pV1.Coords,
                pPared.pV0.Coords, false);
            if (!bResult)
            {
                TVector2 vec2PosFar;
                vec2PosFar = default(TVector2);
                // bV0V1 is true when pV1 is the nearer vertex by Dist2Vector. That vertex is kept,
                // in its own position in the argument order, and the other one is replaced.
                bool bV0V1 = GlobalMembers.Dist2Vector(pCentro, pPared.pV1.Coords)
                             < GlobalMembers.Dist2Vector(pCentro, pPared.pV0.Coords);
                TPared pOtroLado;
                TVertice pVCerca = bV0V1 ? pPared.pV1 : pPared.pV0;
                // The partner edge comes from the far sector through the nearer vertex, with
                // pParedGemela passed. Its result is used without a null check, so such an edge
                // must exist.
                pOtroLado = pPared.pOtroSector.EncuentraOtraParedConVertice(pPared.pParedGemela,
                    pVCerca);

                // The partner edge's vertex that is not the shared one becomes the replacement
                // end.
                vec2PosFar = pOtroLado.pV0 == pVCerca
                    ? pOtroLado.pV1.Coords
                    : pOtroLado.pV0.Coords;
                bResult = bV0V1
                    ? pDestSecAngular.SetPuntos(pCentro, pVCerca.Coords, vec2PosFar, false)
                    : pDestSecAngular.SetPuntos(pCentro, vec2PosFar, pVCerca.Coords, false);
            }
        }

        return bResult;
    }

    /// <summary>
    /// Builds the wedge for a tramo by first deciding where pCentro sits relative to the tramo's
    /// end segments. Behind the end segment of a valid ExtremoFinal or ExtremoInicial, the apex
    /// moves to that segment's interior point. Otherwise it stays in front. The chosen helper fills
    /// the new centre, ends and pDestInfo, and SetPuntos's success is the result.
    /// </summary>
    private static bool CreaSectorAngular_Tramo(CSectorAngular pQActual, TVector2 pCentro,
        TTramoPared pTramo, CSectorAngular pDestSecAngular, TInfoMakeSecAng pDestInfo,
        TVector2 pPosFinal)
    {
        bool bResult = false;
        TVector2 vec2NewCentro, vec2NewLeft, vec2NewRight;
        vec2NewCentro = default(TVector2);
        vec2NewLeft = default(TVector2);
        vec2NewRight = default(TVector2);

        if (pTramo != null && pDestSecAngular != null)
        {
            if (pDestInfo != null)
                pDestInfo.bTrasAlgunTramo = false;

            TCasoTrasSecAngular eCase;

            // The ExtremoFinal test requires pCentro to be left of interior→exterior, and the
            // ExtremoInicial test requires it not to be left; ExtremoFinal is checked first, so it
            // wins when both hold.
            if (pTramo.ExtremoFinal.IsOk()
                && PuntoALaIzquierdaDeSegmento(pTramo.vec2PuntoInteriorFin,
                    pTramo.vec2PuntoExteriorFin, pCentro))
                eCase = TCasoTrasSecAngular.CS_TRAS_SEG_IZ;
            else if (pTramo.ExtremoInicial.IsOk()
                     && !PuntoALaIzquierdaDeSegmento(pTramo.vec2PuntoInteriorInicio,
                         pTramo.vec2PuntoExteriorInicio, pCentro))
                eCase = TCasoTrasSecAngular.CS_TRAS_SEG_DER;
            else
                eCase = TCasoTrasSecAngular.CS_DELANTE_SEGS;

            switch (eCase)
            {
                case TCasoTrasSecAngular.CS_TRAS_SEG_IZ:
                    CreaSectorAngular_Tramo_DetrasDeSegmentoIz(pTramo.vec2PuntoInteriorFin,
                        pTramo.vec2PuntoExteriorFin,
                        ref vec2NewCentro, ref vec2NewLeft, ref vec2NewRight,
                        pTramo, pQActual, pDestInfo, pPosFinal);
                    break;

                case TCasoTrasSecAngular.CS_TRAS_SEG_DER:
                    CreaSectorAngular_Tramo_DetrasDeSegmentoDer(pTramo.vec2PuntoInteriorInicio,
                        pTramo.vec2PuntoExteriorInicio,
                        ref vec2NewCentro, ref vec2NewLeft, ref vec2NewRight,
                        pTramo, pQActual, pDestInfo, pPosFinal);

                    break;

                case TCasoTrasSecAngular.CS_DELANTE_SEGS:
                    CreaSectorAngular_Tramo_NoDetrasDeSegmentos(
                        pTramo.vec2PuntoInteriorFin, pTramo.vec2PuntoExteriorFin,
                        pTramo.vec2PuntoInteriorInicio, pTramo.vec2PuntoExteriorInicio,
                        pTramo.ExtremoFinal.IsOk(), pTramo.ExtremoInicial.IsOk(),
                        pQActual, pCentro,
                        ref vec2NewCentro, ref vec2NewLeft, ref vec2NewRight,
                        pTramo, pDestInfo);
                    break;
            } // switch

            bResult = pDestSecAngular.SetPuntos(vec2NewCentro, vec2NewLeft, vec2NewRight, false);
        }

        return bResult;
    }

    /// <summary>
    /// Sign of the 2D cross product of p0→p1 with p0→q; points on the line count as not left.
    /// Example: p0 (0,0), p1 (1,0), q (0,1) give 1·1 - 0·0 = 1, so true.
    /// </summary>
    private static bool PuntoALaIzquierdaDeSegmento(TVector2 p0, TVector2 p1, TVector2 q)
    {
        TVector2 v, w;
        v = default(TVector2);
        w = default(TVector2);
        GlobalMembers.SubVector(ref v, p1, p0);
        GlobalMembers.SubVector(ref w, q, p0);
        return v.x * w.y - v.y * w.x > 0;
    }

    /// <summary>
    /// Dispatches on the collision volume's shape; a null volume or any other shape leaves
    /// pDestPoint unchanged.
    /// </summary>
    private static void CalcPuntoDirTangente(TVector2 pPosRef, TAngulo pAngRef,
        CVolColision pVolColision, TVector2 pSrc, TVector2 pRef,
        bool bSubespacioIzquierdo, ref TVector2 pDestPoint)
    {
        if (pVolColision != null)
            switch (pVolColision.GetFormaVolumen())
            {
                case CVolColision.FormaVolumen.FORMAVOL_CILINDRICO:
                    CalcPuntoDirTangente_VolCilindrico(pPosRef, pAngRef,
                        (CVolColisionCilindro)pVolColision, pSrc, pRef,
                        bSubespacioIzquierdo, ref pDestPoint);
                    break;
                case CVolColision.FormaVolumen.FORMAVOL_POLIGONAL:
                    CalcPuntoDirTangente_VolPoligonal(pPosRef, pAngRef,
                        (CVolColisionPoligonal)pVolColision, pSrc, pRef,
                        bSubespacioIzquierdo, ref pDestPoint);
                    break;
                default:
                    return;
            }
    }

    /// <summary>
    /// Tangent point from pSrc to a circle of GetRadio around pPosRef. With distance d and radius
    /// r, the angle is asin(r/d) and the tangent length r/tan(angle). The unit vector toward the
    /// centre, scaled to that length, is rotated by the angle to the chosen side. Example: pSrc
    /// (0,0), centre (5,0), r 3 give length 4 and (3.2, 2.4) on the left, (3.2, -2.4) on the right.
    /// </summary>
    private static void CalcPuntoDirTangente_VolCilindrico(TVector2 pPosRef, TAngulo pAngRef,
        CVolColisionCilindro pVolColision, TVector2 pSrc, TVector2 pRef,
        bool bSubespacioIzquierdo, ref TVector2 pDestPoint)
    {
        float Racio, fHyp, fCat, fSin, fCos;
        TVector2 vec2WRef2Src;
        vec2WRef2Src = default(TVector2);

        if (pVolColision.GetRadio() > 0.0f)
        {
            Racio = GlobalMembers.DistVector(pSrc, pPosRef);

            if (Racio > 0.0f)
            {
                fSin = pVolColision.GetRadio() / Racio;
                fHyp = math.asin(fSin);
                fCat = math.tan(fHyp);
                Racio = pVolColision.GetRadio() / fCat;
                GlobalMembers.SubVector(ref vec2WRef2Src, pPosRef, pSrc);
                GlobalMembers.NormalizeVector(ref vec2WRef2Src);
                GlobalMembers.ScaleVector(ref vec2WRef2Src, vec2WRef2Src, Racio);
                fCos = math.cos(fHyp);
                if (!bSubespacioIzquierdo)
                    fSin = -fSin;
                pDestPoint.x = vec2WRef2Src.x * fCos - vec2WRef2Src.y * fSin + pSrc.x;
                pDestPoint.y = vec2WRef2Src.x * fSin + vec2WRef2Src.y * fCos + pSrc.y;
            }
        }
    }

    /// <summary>
    /// Picks the polygon vertex that bends the pSrc→pRef line furthest toward the chosen side. pSrc
    /// and pRef are moved into the volume's frame, the polygon's vertices are read in that frame,
    /// and the winner is mapped back to world coordinates.
    /// </summary>
    private static void CalcPuntoDirTangente_VolPoligonal(TVector2 pPosRef, TAngulo pAngRef,
        CVolColisionPoligonal pVolColision, TVector2 pSrc, TVector2 pRef,
        bool bSubespacioIzquierdo, ref TVector2 pDestPoint)
    {
        uint i, n;
        CPolygon2 pPolyChek;
        TVector2 v2Vertex;
        TVector2 v2Best;
        v2Best = TVector2.Invalid;
        TVector2 vec2Aux;
        vec2Aux = default(TVector2);
        TVector2 vec2Direction;
        vec2Direction = default(TVector2);
        // fRetVal starts at a tiny positive value, so only a vertex whose angle difference exceeds
        // it can replace the invalid v2Best.
        float fAngBetween, fRetVal = 1.1754944e-38f;
        bool bYou;
        TAngulo AngTmp;
        AngTmp = default(TAngulo);
        TAngulo AngAux;
        AngAux = default(TAngulo);
        TVector2 vec2Temp_1;
        vec2Temp_1 = default(TVector2);
        TVector2 vec2AuxRef;
        vec2AuxRef = default(TVector2);
        TVector2 vec2AuxSrc;
        vec2AuxSrc = default(TVector2);

        // Translates by -pPosRef and rotates by -pAngRef, putting pSrc and pRef in the polygon's
        // own frame.
        GlobalMembers.SubVector(ref vec2Temp_1, pSrc, pPosRef);
        vec2AuxSrc.x = vec2Temp_1.x * pAngRef.Cos() + vec2Temp_1.y * pAngRef.Sin();
        vec2AuxSrc.y = -vec2Temp_1.x * pAngRef.Sin() + vec2Temp_1.y * pAngRef.Cos();

        GlobalMembers.SubVector(ref vec2Temp_1, pRef, pPosRef);
        vec2AuxRef.x = vec2Temp_1.x * pAngRef.Cos() + vec2Temp_1.y * pAngRef.Sin();
        vec2AuxRef.y = -vec2Temp_1.x * pAngRef.Sin() + vec2Temp_1.y * pAngRef.Cos();

        GlobalMembers.SubVector(ref vec2Direction, vec2AuxRef, vec2AuxSrc);

        AngTmp.SetFromVector(vec2Direction.x, vec2Direction.y);

        pPolyChek = pVolColision.GetPoly();
        n = pPolyChek.GetNVertices();
        for (i = 0; i < n; i++)
        {
            v2Vertex = pPolyChek.GetVertex(i);
            GlobalMembers.SubVector(ref vec2Aux, v2Vertex, vec2AuxSrc);
            // Cross product of the direction with the vertex offset. The left side keeps f ≥ 0 and
            // the right side keeps f ≤ 0, so vertices exactly on the line pass for both sides.
            float f = vec2Direction.x * vec2Aux.y - vec2Direction.y * vec2Aux.x;
            bYou = bSubespacioIzquierdo ? f >= 0.0f : f <= 0.0f;
            if (bYou)
            {
                // Vertices whose Dist2Vector to pSrc is below 0.5f*(0.5f*1.0f) are skipped, so
                // pSrc touching a vertex does not choose it.
                if (GlobalMembers.Dist2Vector(vec2AuxSrc, v2Vertex)
                    < (0.5f * (0.5f * 1.0f)))
                    bYou = false;
            }
            if (bYou)
            {
                GlobalMembers.SubVector(ref vec2Temp_1, v2Vertex, vec2AuxSrc);
                AngAux.SetFromVector(vec2Temp_1.x, vec2Temp_1.y);
                fAngBetween = math.abs(AngTmp.GetDistancia(AngAux).GetGrados());
                if (fAngBetween > fRetVal)
                {
                    fRetVal = fAngBetween;
                    v2Best = v2Vertex;
                }
            }
        }

        // With no qualifying vertex, pRef is returned as given.
        if (!v2Best.IsValid())
        {
            pDestPoint.x = pRef.x;
            pDestPoint.y = pRef.y;
        }
        else
        {
            // Rotates by +pAngRef and adds pPosRef, the inverse of the mapping above.
            pDestPoint.x = v2Best.x * pAngRef.Cos() - v2Best.y * pAngRef.Sin() + pPosRef.x;
            pDestPoint.y = v2Best.x * pAngRef.Sin() + v2Best.y * pAngRef.Cos() + pPosRef.y;
        }
    }

    /// <summary>
    /// Apex behind the ExtremoFinal end segment. The new centre is that segment's interior point
    /// p0, the PosFin side stays, and the PosIni side becomes the tangent to ExtremoInicial's
    /// volume when valid. bTrasAlgunTramo is set. The direction comes from the current wedge toward
    /// the new apex, or from a temporary wedge toward pPosFinal when there is no current wedge.
    /// </summary>
    private static void CreaSectorAngular_Tramo_DetrasDeSegmentoIz(TVector2 p0, TVector2 p1,
        ref TVector2 pNewCentro, ref TVector2 pNewLeft, ref TVector2 pNewRight,
        TTramoPared pTramo, CSectorAngular pQuesoActual, TInfoMakeSecAng pDestInfo,
        TVector2 pPosFinal)
    {
        TVector2 vec2NewCoord;
        vec2NewCoord = default(TVector2);
        CSectorAngular pQuesoAux = new CSectorAngular();

        if (pTramo != null && pDestInfo != null)
        {
            pNewCentro = p0;
            pNewRight = pTramo.PosIni;
            pNewLeft = pTramo.PosFin;
            if (pTramo.ExtremoInicial.IsOk())
            {
                TAngulo vAngulo = pTramo.ExtremoInicial.GetAngulo();
                CalcPuntoDirTangente(
                    new TVector2(pTramo.ExtremoInicial.GetPosicion().x,
                        pTramo.ExtremoInicial.GetPosicion().y),
                    vAngulo, pTramo.ExtremoInicial.GetVolColision(), pNewCentro,
                    pTramo.PosIni, true, ref vec2NewCoord);
                pNewRight = vec2NewCoord;
            }

            pDestInfo.bTrasAlgunTramo = true;
            if (pQuesoActual != null)
            {
                // When the new apex matches the current wedge's centre per AreEquivalent, the
                // direction falls back to apex→pNewLeft.
                if (!AreEquivalent(pNewCentro, pQuesoActual.GetpCentro()))
                    pQuesoActual.CalcDireccionAvance(pNewCentro,
                        ref pDestInfo.vec2DireccionAvance);
                else
                    GlobalMembers.SubVector(ref pDestInfo.vec2DireccionAvance, pNewLeft, pNewCentro);
            }
            else
            {
                // A temporary wedge that fails IsOk leaves vec2DireccionAvance at whatever
                // pDestInfo already held.
                pQuesoAux.SetPuntos(p0, pTramo.PosFin, pTramo.PosIni, false);
                if (pQuesoAux.IsOk())
                    pQuesoAux.CalcDireccionAvance(pPosFinal, ref pDestInfo.vec2DireccionAvance);
            }
        }
    }

    /// <summary>
    /// Mirror of the ExtremoFinal case. The apex is the ExtremoInicial segment's interior point,
    /// and the PosFin side becomes the tangent to ExtremoFinal's volume when valid. The fallback
    /// direction for a matching centre is apex→pNewRight.
    /// </summary>
    private static void CreaSectorAngular_Tramo_DetrasDeSegmentoDer(TVector2 p0, TVector2 p1,
        ref TVector2 pNewCentro, ref TVector2 pNewLeft, ref TVector2 pNewRight,
        TTramoPared pTramo, CSectorAngular pQuesoActual, TInfoMakeSecAng pDestInfo,
        TVector2 pPosFinal)
    {
        TVector2 vec2NewCoord;
        vec2NewCoord = default(TVector2);
        CSectorAngular pQuesoAux = new CSectorAngular();

        if (pTramo != null && pDestInfo != null)
        {
            pNewCentro = p0;
            pNewRight = pTramo.PosIni;
            pNewLeft = pTramo.PosFin;
            if (pTramo.ExtremoFinal.IsOk())
            {
                TAngulo vAngulo = pTramo.ExtremoFinal.GetAngulo();
                CalcPuntoDirTangente(
                    new TVector2(pTramo.ExtremoFinal.GetPosicion().x,
                        pTramo.ExtremoFinal.GetPosicion().y), vAngulo,
                    pTramo.ExtremoFinal.GetVolColision(), pNewCentro, pTramo.PosFin,
                    false, ref vec2NewCoord);

                pNewLeft = vec2NewCoord;
            }

            pDestInfo.bTrasAlgunTramo = true;
            if (pQuesoActual != null)
            {
                if (!AreEquivalent(pNewCentro, pQuesoActual.GetpCentro()))
                    pQuesoActual.CalcDireccionAvance(pNewCentro,
                        ref pDestInfo.vec2DireccionAvance);
                else
                    GlobalMembers.SubVector(ref pDestInfo.vec2DireccionAvance, pNewRight, pNewCentro);
            }
            else
            {
                pQuesoAux.SetPuntos(p0, pTramo.PosFin, pTramo.PosIni, false);
                if (pQuesoAux.IsOk())
                    pQuesoAux.CalcDireccionAvance(pPosFinal, ref pDestInfo.vec2DireccionAvance);
            }
        }
    }

    /// <summary>
    /// Apex stays at pCentro in front of the tramo, and each valid extreme replaces its tramo end
    /// with the tangent to its collision volume. bTrasAlgunTramo is cleared. The direction comes
    /// from the new wedge when it is valid, else from the current wedge, else toward the tramo's
    /// midpoint.
    /// </summary>
    private static void CreaSectorAngular_Tramo_NoDetrasDeSegmentos(
        TVector2 p0Iz, TVector2 p1Iz, TVector2 p0Der, TVector2 p1Der,
        bool bIzValido, bool bDerValido,
        CSectorAngular pQActual, TVector2 pCentro,
        ref TVector2 pNewCentro, ref TVector2 pNewLeft, ref TVector2 pNewRight,
        TTramoPared pTramo, TInfoMakeSecAng pDestInfo)
    {
        TVector2 vec2NewCoord, vec2Aux;
        vec2NewCoord = default(TVector2);
        vec2Aux = default(TVector2);

        if (pTramo != null && pDestInfo != null)
        {
            pNewCentro = pCentro;
            pNewLeft = pTramo.PosFin;
            pNewRight = pTramo.PosIni;
            pDestInfo.bTrasAlgunTramo = false;
            TAngulo vAngulo;

            if (pTramo.ExtremoFinal.IsOk())
            {
                vAngulo = pTramo.ExtremoFinal.GetAngulo();
                vec2Aux = new TVector2(pTramo.ExtremoFinal.GetPosicion().x, pTramo.ExtremoFinal.GetPosicion().y);
                CalcPuntoDirTangente(vec2Aux, vAngulo, pTramo.ExtremoFinal.GetVolColision(),
                    pNewCentro, pTramo.PosFin, false, ref vec2NewCoord);
                pNewLeft = vec2NewCoord;
            }

            if (pTramo.ExtremoInicial.IsOk())
            {
                vec2Aux = new TVector2(pTramo.ExtremoInicial.GetPosicion().x, pTramo.ExtremoInicial.GetPosicion().y);
                vAngulo = pTramo.ExtremoInicial.GetAngulo();
                CalcPuntoDirTangente(vec2Aux, vAngulo,
                    pTramo.ExtremoInicial.GetVolColision(), pNewCentro, pTramo.PosIni,
                    true, ref vec2NewCoord);

                pNewRight = vec2NewCoord;
            }

            var pQuesoAux = new CSectorAngular();
            // The exterior point whose GEOM_CalcDistancia2LineaPunto to the tramo line is smaller
            // becomes the target for the direction. Invalid ends count as float.MaxValue, so with
            // both ends invalid p1Der is used.
            float fDist2LineIz = bIzValido
                ? UtilGeometry.GEOM_CalcDistancia2LineaPunto(pTramo.PosIni, pTramo.PosFin, p1Iz)
                : float.MaxValue;
            float fDist2LineDer = bDerValido
                ? UtilGeometry.GEOM_CalcDistancia2LineaPunto(pTramo.PosIni, pTramo.PosFin, p1Der)
                : float.MaxValue;
            TVector2 perpendicularRef = fDist2LineIz < fDist2LineDer ? p1Iz : p1Der;

            pQuesoAux.SetPuntos(pNewCentro, pNewLeft, pNewRight, false);
            if (pQuesoAux.IsOk())
                pQuesoAux.CalcDireccionAvance(perpendicularRef,
                    ref pDestInfo.vec2DireccionAvance);
            else if (pQActual != null)
            {
                // With the new wedge degenerate, the relation of pNewLeft to the current wedge
                // selects its GetpVecIz or GetpVecDer; any other relation aims the current wedge
                // at the tramo midpoint.
                switch (pQActual.GetRelacionPunto(pNewLeft))
                {
                    case CSectorAngular.TRelacion.REL_IZQUIERDA:
                        pDestInfo.vec2DireccionAvance = pQActual.GetpVecIz();
                        break;
                    case CSectorAngular.TRelacion.REL_DERECHA:
                        pDestInfo.vec2DireccionAvance = pQActual.GetpVecDer();
                        break;
                    default:
                    {
                        GlobalMembers.AddVector(ref vec2Aux, pTramo.PosFin, pTramo.PosIni);
                        GlobalMembers.ScaleVector(ref vec2Aux, vec2Aux, 0.5f);
                        pQActual.CalcDireccionAvance(vec2Aux,
                            ref pDestInfo.vec2DireccionAvance);
                    }
                        break;
                }
            }
            else
            {
                // Without any wedge, the direction is midpoint(PosIni, PosFin) - centre. Example:
                // PosIni (0,0), PosFin (4,0), centre (2,-3) give (0,3).
                GlobalMembers.AddVector(ref pDestInfo.vec2DireccionAvance,
                    pTramo.PosFin, pTramo.PosIni);
                GlobalMembers.ScaleVector(ref pDestInfo.vec2DireccionAvance,
                    pDestInfo.vec2DireccionAvance, 0.5f);

                GlobalMembers.SubVector(ref pDestInfo.vec2DireccionAvance,
                    pDestInfo.vec2DireccionAvance, pNewCentro);
            }
        }
    }

    /// <summary>
    /// Margin on a tramo. A point needing separation per GottaSeparate, or within fSeparacion of a
    /// tramo end backed by a valid extreme, slides inward from the nearer qualifying end by
    /// min(fSeparacion, half the tramo length), returning true. Otherwise the point is projected
    /// onto the tramo and nudged 0.01 inward if it lands on an end, returning false.
    /// </summary>
    private static bool CalcMarginPoint_ParedConTramos(TTipoMovilidad TipoMovilidad, TSector pSector,
        TPared pPared, ref TVector2 pPunto, float fSeparacion, TTramoPared pTramo)
    {
        bool bResult = false;
        TVector2 vec2V0SnV1;
        vec2V0SnV1 = default(TVector2);
        TVector2 vec2Punto;
        vec2Punto = default(TVector2);
        TVector2 vec2Perp;
        vec2Perp = default(TVector2);
        GlobalMembers.SubVector(ref vec2V0SnV1, pTramo.PosFin, pTramo.PosIni);
        float fDistO_Pi = GlobalMembers.DistVector(pPunto, pTramo.PosIni);
        float fDistO_Pf = GlobalMembers.DistVector(pPunto, pTramo.PosFin);
        float fSep, fStep;
        bool bGottaSep = GottaSeparate(TipoMovilidad, pSector, pPared, pPunto, fSeparacion);

        if (bGottaSep
            || (fDistO_Pi < fSeparacion && pTramo.ExtremoInicial.IsOk())
            || (fDistO_Pf < fSeparacion && pTramo.ExtremoFinal.IsOk()))
        {
            // The PosIni end is tested first. Example: a tramo 10 long with fSeparacion 3 puts the
            // point 3 from PosIni toward PosFin. A tramo 4 long caps the slide at 2, its midpoint.
            if (fDistO_Pi < fSeparacion
                && (bGottaSep || pTramo.ExtremoInicial.IsOk()))
            {
                fStep = GetTramoLen(pTramo) / 2.0f;
                fSep = fSeparacion > fStep ? fStep : fSeparacion;
                GlobalMembers.SubVector(ref vec2V0SnV1, pTramo.PosFin, pTramo.PosIni);
                GlobalMembers.NormalizeVector(ref vec2V0SnV1);
                GlobalMembers.ScaleVector(ref vec2V0SnV1, vec2V0SnV1, fSep);
                GlobalMembers.AddVector(ref pPunto, vec2V0SnV1, pTramo.PosIni);
                bResult = true;
            }
            else if (fDistO_Pf < fSeparacion
                     && (bGottaSep || pTramo.ExtremoFinal.IsOk()))
            {
                fStep = GetTramoLen(pTramo) / 2.0f;
                fSep = fSeparacion > fStep ? fStep : fSeparacion;
                GlobalMembers.SubVector(ref vec2V0SnV1, pTramo.PosIni, pTramo.PosFin);
                GlobalMembers.NormalizeVector(ref vec2V0SnV1);
                GlobalMembers.ScaleVector(ref vec2V0SnV1, vec2V0SnV1, fSep);
                GlobalMembers.AddVector(ref pPunto, vec2V0SnV1, pTramo.PosFin);

                bResult = true;
            }
        }
        else
        {
            UtilGeometry.GEOM_CalcProyeccionPuntoSobreSegmento(pPunto, pTramo.PosIni,
                pTramo.PosFin, ref vec2Punto, 0.0f);

            fDistO_Pi = GlobalMembers.DistVector(vec2Punto, pTramo.PosIni);
            fDistO_Pf = GlobalMembers.DistVector(vec2Punto, pTramo.PosFin);

            // A projection within 0.01 of an end is moved 0.01 along the unit tramo direction:
            // toward PosFin when nearer PosIni, toward PosIni otherwise.
            if (fDistO_Pi <= 0.01f || fDistO_Pf <= 0.01f)
            {
                GlobalMembers.NormalizeVector(ref vec2V0SnV1);
                GlobalMembers.ScaleVector(ref vec2Perp, vec2V0SnV1, 0.01f);

                if (fDistO_Pi < fDistO_Pf)
                    GlobalMembers.AddVector(ref pPunto, vec2Punto, vec2Perp);
                else
                    GlobalMembers.SubVector(ref pPunto, vec2Punto, vec2Perp);
            }
            else
                pPunto = vec2Punto;
        }

        return bResult;
    }

    /// <summary>
    /// Margin on an edge without tramos. When GottaSeparate reports a close boundary, a point
    /// within fSeparacion of a vertex slides inward from it by min(fSeparacion, half the edge
    /// length), returning true. Example: an edge 10 long with fSeparacion 3 and the point 1 from
    /// pV0 gives the point 3 from pV0. Otherwise false is returned.
    /// </summary>
    private static bool CalcMarginPoint_ParedSinTramos(TTipoMovilidad TipoMovilidad, TSector pSector,
        TPared pPared, ref TVector2 pPunto, float fSeparacion)
    {
        bool bResult = false;

        if (GottaSeparate(TipoMovilidad, pSector, pPared, pPunto, fSeparacion))
        {
            float fPonV0 = GlobalMembers.DistVector(pPunto, pPared.pV0.Coords);
            float fPonV1 = GlobalMembers.DistVector(pPunto, pPared.pV1.Coords);

            if (fPonV0 < fSeparacion)
            {
                float fStep = GetParedLen(pPared) / 2.0f;
                float fSep = fSeparacion > fStep ? fStep : fSeparacion;
                GlobalMembers.SubVector(ref pPunto, pPared.pV1.Coords, pPared.pV0.Coords);
                GlobalMembers.NormalizeVector(ref pPunto);
                GlobalMembers.ScaleVector(ref pPunto, pPunto, fSep);
                GlobalMembers.AddVector(ref pPunto, pPunto, pPared.pV0.Coords);
                bResult = true;
            }
            else if (fPonV1 < fSeparacion)
            {
                float fStep = GetParedLen(pPared) / 2.0f;
                float fSep = fSeparacion > fStep ? fStep : fSeparacion;
                GlobalMembers.SubVector(ref pPunto, pPared.pV0.Coords, pPared.pV1.Coords);
                GlobalMembers.NormalizeVector(ref pPunto);
                GlobalMembers.ScaleVector(ref pPunto, pPunto, fSep);
                GlobalMembers.AddVector(ref pPunto, pPunto, pPared.pV1.Coords);
                bResult = true;
            }
        }
        else
        {
            TVector2 vec2Temporal;
            vec2Temporal = default(TVector2);
            float pon_v0, pon_v1;
            GlobalMembers.ScaleVector(ref vec2Temporal, pPared.VecPared, 0.01f);
            pon_v0 = GlobalMembers.DistVector(pPunto, pPared.pV0.Coords);
            pon_v1 = GlobalMembers.DistVector(pPunto, pPared.pV1.Coords);
            // Without separation, a point within 0.01 of a vertex is nudged by 0.01·VecPared away
            // from the nearer vertex, so it never sits exactly on a corner.
            if (pon_v0 <= 0.01f || pon_v1 <= 0.01f)
            {
                if (pon_v0 < pon_v1)
                    GlobalMembers.AddVector(ref pPunto, pPunto, vec2Temporal);
                else
                    GlobalMembers.SubVector(ref pPunto, pPunto, vec2Temporal);
            }
        }

        return bResult;
    }

    /// <summary>
    /// Dist2Vector at most 0.1 counts as the same point; used to tell whether a new apex coincides
    /// with the current wedge's centre.
    /// </summary>
    private static bool AreEquivalent(TVector2 pA, TVector2 pB)
    {
        var f = GlobalMembers.Dist2Vector(pA, pB);
        return f <= 0.1f;
    }

    /// <summary>
    /// Fills the section's start and end points and returns 0, or 1 when pSrcPath is null, the
    /// range is empty, or an auto-transfer start has no info. The start is the path init point for
    /// section 0, else the contact point from the node before. The end is the path end point past
    /// the last node, else the contact point with the node after. The end is computed only after
    /// the start has succeeded.
    /// </summary>
    private static int CalcPuntoInicialYFinal(TTipoMovilidad TipoMovilidad, CAbstractPath pSrcPath,
        uint initSector, uint endSector,
        ref TVector3 pvec3PuntoInicialSeccion, ref TVector3 pvec3PuntoFinalSeccion)
    {
        int result = 1;

        if (pSrcPath != null && initSector < endSector)
        {
            TPathNode pSrcNode, pDestNode;

            if (initSector == 0)
            {
                pvec3PuntoInicialSeccion = pSrcPath.GetpInitPoint();
                result = 0;
            }
            else
            {
                pSrcNode = pSrcPath.GetpNode(initSector - 1);
                pDestNode = pSrcPath.GetpNode(initSector);

                // A section entered by auto-transfer starts at GetPosicionDestino of the previous
                // sector's auto-transfer info; without that info the result stays 1 and the end
                // point is not computed.
                if (pDestNode.IsSectorAutoTransfer())
                {
                    CAutoTransfers.TATInfo pATInfo =
                        Globals.g_pMundo.GetAutoTransferInfo(pSrcNode.pOwnerSector);
                    if (pATInfo != null)
                    {
                        pvec3PuntoInicialSeccion = pATInfo.GetPosicionDestino();
                        result = 0;
                    }
                }
                else
                {
                    GetContactPoint(TipoMovilidad, pSrcNode,
                        pDestNode, ref pvec3PuntoInicialSeccion);
                    result = 0;
                }
            }

            if (result == 0)
            {
                result = 1;
                if (endSector >= pSrcPath.GetnNodes())
                {
                    pvec3PuntoFinalSeccion = pSrcPath.GetpEndPoint();
                    result = 0;
                }
                else
                {
                    pDestNode = pSrcPath.GetpNode(endSector);
                    pSrcNode = pSrcPath.GetpNode(endSector - 1);

                    // A section left by auto-transfer ends at the centroid of its own last sector
                    // instead of at a contact point.
                    if (pDestNode.IsSectorAutoTransfer())
                    {
                        pvec3PuntoFinalSeccion = pSrcNode.pOwnerSector.GetCentroide();
                        result = 0;
                    }
                    else
                    {
                        GetContactPoint(TipoMovilidad, pSrcNode,
                            pDestNode, ref pvec3PuntoFinalSeccion);
                        result = 0;
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Sets ppAccesoEscala to the param-th entry, counted from zero, of the sector's access list,
    /// and ppEscala to the escala named in that entry's info. An index past the end or a missing
    /// list gives two nulls. A null sector leaves both outputs unchanged.
    /// </summary>
    private static void GetAccesoEscalaYEscala(TSector pSector, uint param,
        ref CBicho ppAccesoEscala, ref CBicho ppEscala)
    {
        if (pSector != null)
        {
            ppAccesoEscala = null;
            ppEscala = null;
            CLinkedListPtr<CBicho> pListaAccesosEscalaSector =
                Globals.g_pMundo.GetListaAccesosEscalaSector(pSector);
            if (pListaAccesosEscalaSector != null)
            {
                uint iCount = 0;
                for (LinkedListNode<CBicho> pTmp = pListaAccesosEscalaSector.realList.First;
                     pTmp != null && ppAccesoEscala == null; pTmp = pTmp.Next)
                {
                    if (iCount == param)
                        ppAccesoEscala = pTmp.Value;
                    iCount++;
                }

                ppEscala = ppAccesoEscala != null
                    ? ((TInfoAccesoEscala)ppAccesoEscala.GetInfoEspecial()).GetEscala()
                    : null;
            }
        }
    }

    /// <summary>
    /// Returns the first tramo of the edge that is not wholly on one side of the line through pOrg
    /// along the direction, or -1. Only edges whose sector TieneBichosEsquivables and that have
    /// tramos are checked. Example: with direction (1,0) from (0,0), the side test keeps y ≤ 0, so
    /// a tramo from y -1 to y 1 is chosen and one from -2 to -1 is skipped.
    /// </summary>
    private static int CalcIndxTramoPared(TPared pPared, TVector2 pOrg, TVector2 pvec2VectorDirector)
    {
        int result = -1;

        if (pPared != null && pPared.pSector.TieneBichosEsquivables()
                           && pPared.pConjuntoTramosPasables != null
                           && pPared.pConjuntoTramosPasables.Cuenta() > 0)
        {
            bool bGaCrss;
            TTramoPared pTramo;
            TVector2 vec2Aux;
            vec2Aux = default(TVector2);

            for (int i = 0; result == -1 && i < pPared.pConjuntoTramosPasables.Cuenta(); i++)
            {
                pTramo = pPared.pConjuntoTramosPasables.GetpElem(i);
                if (pTramo != null)
                {
                    GlobalMembers.SubVector(ref vec2Aux, pTramo.PosIni, pOrg);
                    bGaCrss = vec2Aux.x * pvec2VectorDirector.y
                              - pvec2VectorDirector.x * vec2Aux.y >= 0;
                    GlobalMembers.SubVector(ref vec2Aux, pTramo.PosFin, pOrg);
                    if (!(bGaCrss & vec2Aux.x * pvec2VectorDirector.y
                        - pvec2VectorDirector.x * vec2Aux.y >= 0))
                        result = i;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Sector test handed to the traces in PostProceso: non-null, EsTransitable, not
    /// EsTerrenoAguaProfunda and not EsAlambrada.
    /// </summary>
    private static bool CondicionesValidezSectoresZambullirsePre(TSector pSector)
    {
        return pSector != null && pSector.EsTransitable() && !pSector.EsTerrenoAguaProfunda()
               && !pSector.EsAlambrada();
    }

    /// <summary>
    /// Turns a failed wedge-to-edge build into REL_IZQUIERDA or REL_DERECHA. The auxiliary wedge's
    /// right vector is tried first against the current wedge, then its left vector. If neither
    /// decides, angles in degrees are compared: the aux left vector is matched to the nearer of the
    /// current left and right vectors.
    /// </summary>
    private static void CasoFalloCreaSectorAngular_Pared(CSectorAngular pQuesoActual,
        CSectorAngular pQuesoAuxiliar, ref CSectorAngular.TRelacion pRel)
    {
        pRel = pQuesoActual.GetRelacionVector(pQuesoAuxiliar.GetpVecDer());
        if (pRel != CSectorAngular.TRelacion.REL_IZQUIERDA
            && pRel != CSectorAngular.TRelacion.REL_DERECHA)
            pRel = pQuesoActual.GetRelacionVector(pQuesoAuxiliar.GetpVecIz());
        if (pRel != CSectorAngular.TRelacion.REL_IZQUIERDA
            && pRel != CSectorAngular.TRelacion.REL_DERECHA)
        {
            TAngulo vAngulo, vAngulo2, vAngulo3;
            vAngulo = default(TAngulo);
            vAngulo2 = default(TAngulo);
            vAngulo3 = default(TAngulo);


            vAngulo3.SetFromVector(pQuesoAuxiliar.GetpVecIz().x,
                pQuesoAuxiliar.GetpVecIz().y);

            vAngulo.SetFromVector(pQuesoActual.GetpVecIz().x, pQuesoActual.GetpVecIz().y);
            vAngulo2.SetFromVector(pQuesoActual.GetpVecDer().x, pQuesoActual.GetpVecDer().y);

            // Angles are shifted into 0 to 360. Example: current left 270, current right 10 and
            // aux left 300 give d 30 and d2 290, so REL_IZQUIERDA.
            float gradosVecActIz = vAngulo.GetGrados() < 0
                ? vAngulo.GetGrados() + 360.0f
                : vAngulo.GetGrados();
            float gradosVecActDer =
                vAngulo2.GetGrados() < 0 ? vAngulo2.GetGrados() + 360.0f : vAngulo2.GetGrados();
            float gradosVecAuxIz = vAngulo3.GetGrados() < 0
                ? vAngulo3.GetGrados() + 360.0f
                : vAngulo3.GetGrados();

            float d = math.abs(gradosVecActIz - gradosVecAuxIz);
            float d2 = math.abs(gradosVecActDer - gradosVecAuxIz);
            pRel = d < d2
                ? CSectorAngular.TRelacion.REL_IZQUIERDA
                : CSectorAngular.TRelacion.REL_DERECHA;
        }
    }

    /// <summary>
    /// Failure against a tramo: one link is placed along vec2DireccionAvance after the current
    /// wedge's single-argument CalcDireccionAvance adjusts it, and the caller restarts without a
    /// wedge.
    /// </summary>
    private static void CasoFalloCreaSectorAngular_Tramo(CSectorAngular pQuesoActual,
        CSectorAngular pQuesoAuxiliar,
        uint i, ref uint pnInitSubseccion, ref uint pnEndSubseccion,
        ref bool pbHayDireccion, ref bool pbSeguirSinQueso, ref TVector2 pDireccion,
        TInfoMakeSecAng pInfoMakeSectorAngular, TTramoPared pTramo)
    {
        pbHayDireccion = true;
        pbSeguirSinQueso = true;
        pnEndSubseccion = pnInitSubseccion + 1;
        pDireccion = pInfoMakeSectorAngular.vec2DireccionAvance;
        pQuesoActual.CalcDireccionAvance(ref pDireccion);
    }

    /// <summary>
    /// Where a wedge apex sits relative to a tramo, chosen in CreaSectorAngular_Tramo: in front of
    /// both end segments, or behind the ExtremoFinal or the ExtremoInicial one.
    /// </summary>
    private enum TCasoTrasSecAngular { CS_DELANTE_SEGS, CS_TRAS_SEG_IZ, CS_TRAS_SEG_DER };

    #endregion

    #region Private Members

    /// <summary>
    /// Breadth-first queue for GottaSeparate, shared by every call; its 1000 slots cap how many
    /// sectors one search can queue.
    /// </summary>
    private static TSector[] apSectors = new TSector[1000];

    #endregion
}
