/*
 * Describes an upright wall polygon read from a CMsb description. It holds two base corners, the
 * top of each side and optional intermediate points, and the edges from point 2 onward are treated
 * as roof edges that can carry a VALLA, CANALON or SALIDA element. Init parses points, side
 * connections, roof elements and flags, builds a CFachadaMap that defines a local 2D frame, and
 * then reads rectangles into that map. PostInit and TerminaDeRelacionar then link this wall to its
 * neighbours, and Serialise/MiSav followed by PostCarga rebuild the same state from a save.
 * Movement queries convert world positions to the map's local frame, let the map clamp or correct
 * them, convert back and lower the height according to the roof element on the edge that was
 * reached. A visit number compared against the world's counter supports graph walks, and one
 * iterator shared by DelBicho and HayAlgunaPuerta walks CBicho lists.
 */
using System;
using System.Runtime.CompilerServices;
using Unity.Mathematics;

public class CFachada : ISavRWSerialise
{
    /// <summary>
    /// Bit values kept in m_uFlags. ReadFlags sets the first three from the strings in FLAGS.
    /// FL_TRANSITABLE (bit 16) is only changed through SetTransitable, which Init calls after
    /// ReadFlags has cleared the mask.
    /// </summary>
    public const uint FL_BASE_INACCESIBLE = 1;
    public const uint FL_ESCALABLE = 2;
    public const uint FL_CRAMPEABLE = 4;
    public const uint FL_TRANSITABLE = 65536;
    /// <summary>
    /// Set only by a successful Init or read from a save by Serialise. End releases data only while
    /// it is true, so calling End twice does nothing the second time.
    /// </summary>
    private bool m_bOk;
    private uint m_uFlags;
    private uint m_uId;
    private uint m_uIdGrupo;
    private uint m_uEscenario;
    /// <summary>
    /// Point count n. ReadPuntosFachada always makes it at least 4: base corners, two side tops,
    /// plus any intermediate points.
    /// </summary>
    private uint m_uNumPuntos;
    /// <summary>
    /// Layout: [0] BASEIZQ, [1] BASEDER, [2] above [1] by the LADODER height, [3..n-2] intermediate
    /// points in file order, [n-1] above [0] by the LADOIZQ height. Roof edge k runs from point k+2
    /// to point k+3.
    /// </summary>
    private TVector3[] m_paPuntos;
    /// <summary>
    /// Arithmetic mean of all n points, computed by CalculaCentroide.
    /// </summary>
    private TVector3 m_vec3Centroide;
    /// <summary>
    /// Unit XY vectors perpendicular to the base. The normal is (dy, -dx) of the normalised base
    /// direction and the antinormal is its opposite. CalculaNormal fills them together with the
    /// matching angles below.
    /// </summary>
    private TVector2 m_v2VectorNormal;
    private TVector2 m_v2VectorAntiNormal;
    private TAngulo m_aNormal;
    private TAngulo m_aAntiNormal;
    /// <summary>
    /// 3D distance between the two base corners.
    /// </summary>
    private float m_fWidth;
    /// <summary>
    /// Counts and arrays of side connections read by ReadConexiones. Each entry stores the
    /// neighbour's id, and pDestFachada is resolved later by id.
    /// </summary>
    private uint m_uNumParedesIzquierdas;
    private uint m_uNumParedesDerechas;
    private TParedFachada[] m_aListaParedesIz;
    private TParedFachada[] m_aListaParedesDer;
    /// <summary>
    /// Owns the local 2D frame and the rectangles. It is created in Init after the points exist and
    /// is reattached after loading by MiSav.
    /// </summary>
    private CFachadaMap m_pFachadaMap;
    private CLinkedListPtr<CBicho> m_ListaBichosQuePoseo = new CLinkedListPtr<CBicho>();
    /// <summary>
    /// Tokens whose CBicho could not be found while reading rectangles. Each entry keeps the id of
    /// the rectangle already created for it, and PostInit drains the list.
    /// </summary>
    private CLinkedList<CFachada.TRegPostInit> m_ListaPostInit = new CLinkedList<CFachada.TRegPostInit>();
    /// <summary>
    /// A visit number. The wall counts as visited only while this equals the world's current
    /// number.
    /// </summary>
    private uint m_uNumeroVisita;
    /// <summary>
    /// Roof elements. uAristaTejadoEnLaQueEsta holds the roof edge index, which is the polygon edge
    /// index minus 2.
    /// </summary>
    private uint m_uNumElementosTejado;
    private CFachada.TElementoTejado[] m_paElementosTejado;
    private bool m_bAmpliarAlturaZonaSel;
    private bool m_bEsFachadaTxiki;
    /// <summary>
    /// Shared by DelBicho and HayAlgunaPuerta, so neither may run while the other is iterating.
    /// </summary>
    private CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();

    /// <summary>
    /// Deferred link between a CBicho token and a rectangle id in m_pFachadaMap. It is created by
    /// AsociaBichoARectangulo and resolved by PostInit.
    /// </summary>
    public class TRegPostInit
    {
        public string pToken;
        public int iIdRectanguloAAsociar;

        public TRegPostInit(){}
    }

    /// <summary>
    /// One roof element. pElementoDelTejado holds a CBicho for VALLA, a CCable for CANALON and null
    /// for SALIDA, which matches the pointer types MiSav writes and reads.
    /// </summary>
    public class TElementoTejado
    {
        public uint uAristaTejadoEnLaQueEsta;
        public TTipoElementoEnTejado enmTipoElementoEnTejado;
        public object pElementoDelTejado;

        public TElementoTejado()
        {
            pElementoDelTejado = null;
            uAristaTejadoEnLaQueEsta = 0;
        }
    }

    public CFachada() { m_bOk = false; }
    /// <summary>
    /// Returns 0 on success and 1 on failure. The steps must run in this order: resolve the
    /// scenario, then points, connections, roof elements and flags, then the map, and rectangles
    /// last, because rectangles are created inside the map.
    /// </summary>
    public int Init(CMsb pMsb)
    {
        // End releases the previous data only if the wall was valid. BorraVars then resets every
        // count and ends both lists so the Inits below start from empty lists.
        End();
        BorraVars();
        if ((pMsb != null) && (m_ListaBichosQuePoseo.Init() == 0) && (m_ListaPostInit.Init() == 0))
        {
            // A missing ID reads as 0.
            m_uId = (uint)pMsb.FindKeyedInt("ID", 0);
            int idEscenario;
            string key = pMsb.FindKeyedStr("ESC", "");
            // An empty ESC string leaves m_bOk false, and Init returns 1 without reading anything
            // else.
            if (key.Length > 0)
            {
                m_bOk = false;
                // A negative id means the scenario name was not found.
                idEscenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(key);
                if (idEscenario >= 0)
                {
                    m_uEscenario = (uint)idEscenario;
                    m_bOk = true;
                }
            }
            if (m_bOk)
            {
                // The && chain stops at the first reader that fails. ReadPuntosFachada runs first
                // and requires LADOIZQ and LADODER, so ReadConexiones can chain FindKey on those
                // keys afterwards.
                m_bOk = ReadPuntosFachada(pMsb) && ReadConexiones(pMsb) && ReadElementosTejado(pMsb) && ReadFlags(pMsb);
                if (m_bOk)
                {
                    m_pFachadaMap = new CFachadaMap();
                    if (m_pFachadaMap != null)
                    {
                        // The map's Init returns 0 on success.
                        m_bOk = m_pFachadaMap.Init(this) == 0;
                    }
                }
                if (m_bOk)
                {
                    m_bOk = ReadRectangulos(pMsb);
                }
                // Must come after ReadFlags, which zeroes m_uFlags. It runs whenever the scenario
                // was resolved, even when a later read failed.
                SetTransitable(true);
            }
        }
        if (!m_bOk)
        {
            return 1;
        }
        return 0;
    }
    public void End()
    {
        // LiberaVars keeps the counts. A new Init or a Serialise read resets them through
        // BorraVars.
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }
    public bool IsOk() { return m_bOk; }
    public uint GetFlags() { return m_uFlags; }
    public uint GetId() { return m_uId; }
    public uint GetIdGrupo() { return m_uIdGrupo; }
    public uint GetEscenario() { return m_uEscenario; }
    public uint GetNumPuntos() { return m_uNumPuntos; }
    public TVector3 GetPunto(uint i) { return m_paPuntos[i]; }
    public TAngulo GetNormal() { return m_aNormal; }
    public TAngulo GetAntiNormal() { return m_aAntiNormal; }
    public float GetWidth() { return m_fWidth; }
    public TVector2 GetVectorNormal() { return m_v2VectorNormal; }
    public TVector2 GetVectorAntiNormal() { return m_v2VectorAntiNormal; }
    
    /// <summary>
    /// Points 0 and 1 are the two base corners.
    /// </summary>
    public void GetBaseFachada(ref TVector3 pIz, ref TVector3 pDer)
    {
        pIz = m_paPuntos[0];
        pDer = m_paPuntos[1];
    }
    
    /// <summary>
    /// Same corners reduced to their XY components.
    /// </summary>
    public void GetBaseFachada(ref TVector2 pIz, ref TVector2 pDer)
    {
        pIz.x = m_paPuntos[0].x;
        pIz.y = m_paPuntos[0].y;
        pDer.x = m_paPuntos[1].x;
        pDer.y = m_paPuntos[1].y;
    }
    /// <summary>
    /// Unnormalised base direction from corner 0 to corner 1 in XY. TerminaDeRelacionar and
    /// CalcUltimaPosValidaHorizontal use it to tell which way along the base a move goes.
    /// </summary>
    public void CalcVectorBase(ref TVector2 pVec)
    {
        pVec.x = m_paPuntos[1].x - m_paPuntos[0].x;
        pVec.y = m_paPuntos[1].y - m_paPuntos[0].y;
    }
    
    public void CalcVectorBase(ref TVector3 pVec)
    {
        GlobalMembers.SubVector(ref pVec, m_paPuntos[1], m_paPuntos[0]);
    }
    
    public void CalcVectorBaseNormalizado(ref TVector2 pVec)
    {
        pVec.x = m_paPuntos[1].x - m_paPuntos[0].x;
        pVec.y = m_paPuntos[1].y - m_paPuntos[0].y;
        GlobalMembers.NormalizeVector(ref pVec);
    }
    
    public void CalcVectorBaseNormalizado(ref TVector3 pVec)
    {
        GlobalMembers.SubVector(ref pVec, m_paPuntos[1], m_paPuntos[0]);
        GlobalMembers.NormalizeVector(ref pVec);
    }
    
    /// <summary>
    /// Interpolates the base height linearly. For example, z0 = 10, z1 = 30 and fLambdaBase = 0.25
    /// give 10 + 20 * 0.25 = 15. Values outside 0..1 extrapolate past the corners.
    /// </summary>
    public float CalcZSobreBase(float fLambdaBase)
    {
        return (m_paPuntos[0].z + ((m_paPuntos[1].z - m_paPuntos[0].z) * fLambdaBase));
    }
    public uint GetNumParedesIzquierdas() { return m_uNumParedesIzquierdas; }
    public uint GetNumParedesDerechas() { return m_uNumParedesDerechas; }
    public TParedFachada GetParedIz(uint i) { return m_aListaParedesIz[i]; }
    public TParedFachada GetParedDer(uint i) { return m_aListaParedesDer[i]; }
    public CLinkedListPtr<CBicho> GetpListaBichos() { return m_ListaBichosQuePoseo; }
    public TVector3 GetCentroide() { return m_vec3Centroide; }
    /// <summary>
    /// Converts the CBicho position to the local frame, lets the map find the vertical exit with
    /// the flag set to true, and maps the result back to world space. The roof edge index the map
    /// reports is discarded.
    /// </summary>
    public void CalcPuntoSalidaSuperior(CBicho pBicho, ref TVector3 pDestPos)
    {
        TVector2 vPosLocal;
        TVector2 vSalidaLocal;
        vPosLocal = new TVector2();
        vSalidaLocal = new TVector2();
        int iAristaTejado = 0;
        m_pFachadaMap.Mundo3D2Local2D(pBicho.m_DescPos.Posicion, ref vPosLocal);
        m_pFachadaMap.CalcPuntoSalidaVertical(vPosLocal, true, ref vSalidaLocal, ref iAristaTejado);
        m_pFachadaMap.Local2D2Mundo3D(vSalidaLocal, ref pDestPos);
    }
    /// <summary>
    /// Samples the map position at depths 100 and -100 to form a line in world XY and intersects it
    /// with the base segment. Only a hit inside the segment (lambda in 0..1) is checked against the
    /// map. pDestPosMundo is written only when the map confirms the point is above the wall.
    /// </summary>
    public bool PuntoPorEncimaDeFachada(TVector2 vPosMapa, CTransformacionMundo Transform, ref TVector3 pDestPosMundo)
    {
        bool resultado = false;
        TVector3 v3MundoMenosZ;
        TVector3 v3MundoMasZ;
        TVector3 pos;
        TVector2 p1Fachada;
        TVector2 p2Fachada;
        float pfLambdaP1P2;
        float fLambdaRecta;
        TVector2 vInterseccion;
        TVector2 vSegmentoRectaVertical;
        v3MundoMenosZ = new TVector3();
        v3MundoMasZ = new TVector3();
        pos = new TVector3();
        p1Fachada = new TVector2();
        p2Fachada = new TVector2();
        pfLambdaP1P2 = 0;
        fLambdaRecta = 0;
        vInterseccion = new TVector2();
        Transform.MapaAMundo(ref v3MundoMenosZ, vPosMapa, 100f);
        Transform.MapaAMundo(ref v3MundoMasZ, vPosMapa, -100f);
        vSegmentoRectaVertical = new TVector2((v3MundoMasZ.x - v3MundoMenosZ.x), (v3MundoMasZ.y - v3MundoMenosZ.y));
        TVector2 vOrigenRecta = new TVector2(v3MundoMenosZ.x, v3MundoMenosZ.y);
        GetBaseFachada(ref p1Fachada, ref p2Fachada);
        UtilGeometry.GEOM_CalculateSegmentLineIntersection(p1Fachada, p2Fachada, vOrigenRecta, vSegmentoRectaVertical, ref vInterseccion, ref pfLambdaP1P2, ref fLambdaRecta);
        if ((pfLambdaP1P2 >= 0) && (pfLambdaP1P2 <= 1))
        {
            pos.x = vInterseccion.x;
            pos.y = vInterseccion.y;
            // Height is taken along the 200-unit span between the two samples. For example,
            // fLambdaRecta = 0.25 gives the near sample's z minus 50.
            pos.z = (v3MundoMenosZ.z - (fLambdaRecta * 200));
            resultado = m_pFachadaMap.PuntoPorEncimaDeFachada(pos);
            if (resultado)
            {
                pDestPosMundo = pos;
            }
        }
        return resultado;
    }
    /// <summary>
    /// Builds the same vertical line as PuntoPorEncimaDeFachada. It returns false when there are no
    /// roof elements, and otherwise reports whether the first roof edge the line crosses holds a
    /// VALLA.
    /// </summary>
    public bool HayVallaBajoElPunto(TVector2 vPosMapa, CTransformacionMundo Transform)
    {
        bool result = false;
        TVector3 v3MundoMenosZ;
        TVector3 v3MundoMasZ;
        TVector2 p1Arista;
        TVector2 p2Arista;
        float pfLambdaP1P2;
        TVector2 vInterseccion;
        uint uPunto;
        bool ok;
        TElementoTejado telemtejado = null;
        v3MundoMenosZ = new TVector3();
        v3MundoMasZ = new TVector3();
        p1Arista = new TVector2();
        p2Arista = new TVector2();
        pfLambdaP1P2 = 0;
        vInterseccion = new TVector2();
        if (HayElementosEnElTejado())
        {
            Transform.MapaAMundo(ref v3MundoMenosZ, vPosMapa, 100f);
            Transform.MapaAMundo(ref v3MundoMasZ, vPosMapa, -100f);
            TVector2 vSegmentoRectaVertical = new TVector2((v3MundoMasZ.x - v3MundoMenosZ.x), (v3MundoMasZ.y - v3MundoMenosZ.y));
            TVector2 vOrigenRecta = new TVector2(v3MundoMenosZ.x, v3MundoMenosZ.y);
            ok = false;
            // The loop only walks roof edges, from point 2 up to point n-1, so a hit on edge uPunto
            // maps to roof index uPunto-2. It stops at the first edge the vertical line crosses.
            for (uPunto = 2; !ok && (uPunto < (GetNumPuntos() - 1)); uPunto++)
            {
                // The two sample vectors are reused as edge endpoints. This is only possible
                // because the line origin and direction were already copied into their own
                // variables.
                v3MundoMenosZ = GetPunto(uPunto);
                v3MundoMasZ = GetPunto((uPunto + 1));
                p1Arista.x = v3MundoMenosZ.x;
                p1Arista.y = v3MundoMenosZ.y;
                p2Arista.x = v3MundoMasZ.x;
                p2Arista.y = v3MundoMasZ.y;
                if (UtilGeometry.GEOM_CalculateSegmentLineIntersection(p1Arista, p2Arista, vOrigenRecta, vSegmentoRectaVertical, ref vInterseccion, ref pfLambdaP1P2))
                {
                    ok = true;
                    // CalcElementoSobreFachadaByArista returns the last element registered on that
                    // edge, or null.
                    telemtejado = CalcElementoSobreFachadaByArista((uPunto - 2));
                    result = ((telemtejado != null) && (telemtejado.enmTipoElementoEnTejado == TTipoElementoEnTejado.ELEMENTO_VALLA));
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Mirrors HayVallaBajoElPunto but tests for a SALIDA element on the first roof edge crossed.
    /// </summary>
    public bool HaySalidaBajoElPunto(TVector2 vPosMapa, CTransformacionMundo Transform)
    {
        bool result = false;
        TVector3 v3MundoMenosZ;
        TVector3 v3MundoMasZ;
        float pfLambdaP1P2;
        TVector2 vInterseccion;
        uint uPunto;
        bool ok;
        TElementoTejado telemtejado = null;
        v3MundoMenosZ = new TVector3();
        v3MundoMasZ = new TVector3();
        pfLambdaP1P2 = 0;
        vInterseccion = new TVector2();
        if (HayElementosEnElTejado())
        {
            Transform.MapaAMundo(ref v3MundoMenosZ, vPosMapa, 100f);
            Transform.MapaAMundo(ref v3MundoMasZ, vPosMapa, -100f);
            TVector2 vSegmentoRectaVertical = new TVector2((v3MundoMasZ.x - v3MundoMenosZ.x), (v3MundoMasZ.y - v3MundoMenosZ.y));
            TVector2 vOrigenRecta = new TVector2(v3MundoMenosZ.x, v3MundoMenosZ.y);
            ok = false;
            for (uPunto = 2; !ok && (uPunto < (GetNumPuntos() - 1)); uPunto++)
            {
                v3MundoMenosZ = GetPunto(uPunto);
                v3MundoMasZ = GetPunto((uPunto + 1));
                TVector2 p1Arista = new TVector2(v3MundoMenosZ.x, v3MundoMenosZ.y);
                TVector2 p2Arista = new TVector2(v3MundoMasZ.x, v3MundoMasZ.y);
                if (UtilGeometry.GEOM_CalculateSegmentLineIntersection(p1Arista, p2Arista, vOrigenRecta, vSegmentoRectaVertical, ref vInterseccion, ref pfLambdaP1P2))
                {
                    ok = true;
                    telemtejado = CalcElementoSobreFachadaByArista(uPunto - 2);
                    result = ((telemtejado != null) && (telemtejado.enmTipoElementoEnTejado == TTipoElementoEnTejado.ELEMENTO_SALIDA));
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Only answers for a CBicho whose current wall is this one. The map's descending search, with
    /// the ascending flag false, writes its answer into the last ref argument, and any other case
    /// returns false.
    /// </summary>
    public bool HayLineaDirectaDeBajada(CBicho pBicho)
    {
        bool result = false;
        TVector2 v2PosBicho;
        TVector2 v2PosDestino;
        int iIdArista;
        v2PosBicho = new TVector2();
        v2PosDestino = new TVector2();
        iIdArista = 0;
        if (pBicho != null)
        {
            if (pBicho.GetFachadaEnLaQueEsta() == this)
            {
                CalcPos2DBicho(pBicho, ref v2PosBicho);
                m_pFachadaMap.CalcUltimaPosValidaVertical(v2PosBicho, false, ref v2PosDestino, ref iIdArista, ref result);
            }
        }
        return result;
    }
    /// <summary>
    /// Returns 0 if the list accepted the insertion. It does not check the CBicho's own wall
    /// reference or look for duplicates.
    /// </summary>
    public int AddBicho(CBicho pBicho)
    {
        var resultado = 1;

        if (pBicho != null)
        {
            resultado = (m_ListaBichosQuePoseo.Inserta(pBicho) ? 0 : 1);
        }

        return resultado;
    }
    /// <summary>
    /// Returns 0 only when the CBicho reports this wall as its own and is found in the list. The
    /// iterator is set and ended on every path, including a null argument.
    /// </summary>
    public int DelBicho(CBicho pBicho)
    {
        var resultado = 1;

        m_CBicho_Iter.Set(m_ListaBichosQuePoseo, true);
        if (pBicho != null)
        {
            if (pBicho.GetFachadaEnLaQueEsta() == this)
            {
                var pos = false;
                while (!pos && !m_CBicho_Iter.IsAtEnd)
                {
                    pos = ((CBicho)m_CBicho_Iter == pBicho);
                    if (pos)
                    {
                        // After the removal, continue skips the advance, and the loop exits
                        // because pos is now true.
                        m_CBicho_Iter.BorraAct();
                        continue;
                    }
                    m_CBicho_Iter++;
                }
                resultado = (pos ? 0 : 1);
            }
        }
        m_CBicho_Iter.End();

        return resultado;
    }
    /// <summary>
    /// Returns 0 after converting the CBicho's world position into the map's local frame, or 1 for
    /// a null CBicho with pDestPos unchanged.
    /// </summary>
    public int CalcPos2DBicho(CBicho pBicho, ref TVector2 pDestPos)
    {
        var resultado = 1;
        if (pBicho != null)
        {
            m_pFachadaMap.Mundo3D2Local2D(pBicho.m_DescPos.Posicion, ref pDestPos);
            resultado = 0;
        }
        return resultado;
    }
    /// <summary>
    /// Copies the world's current visit number. Changing that world number makes every wall count
    /// as unvisited at once, without touching each wall.
    /// </summary>
    public void SetVisitada()
    {
        m_uNumeroVisita = Globals.g_pMundo.GetNumVisitaFachadas();
    }
    public bool EstaVisitada()
    {
        return (m_uNumeroVisita == Globals.g_pMundo.GetNumVisitaFachadas());
    }
    public bool EsTransitable()
    {
        bool result;
        if ((m_uFlags & CFachada.FL_TRANSITABLE) == 0u)
        {
            result = false;
        }
        else
        {
            result = true;
        }
        return result;
    }
    /// <summary>
    /// true sets only the FL_TRANSITABLE bit. false clears it with the mask 4294901759
    /// (0xFFFEFFFF), which is every bit except 65536.
    /// </summary>
    public void SetTransitable(bool b)
    {
        if (b)
        {
            m_uFlags |= CFachada.FL_TRANSITABLE;
            return;
        }
        m_uFlags &= 4294901759u;
    }
    
    /// <summary>
    /// Second half of the save format, called by Serialise once the scalar fields are done. Writing
    /// and reading must visit fields in the same order. The roof loops rely on
    /// m_uNumElementosTejado, which Serialise has already read.
    /// </summary>
    public int MiSav(ISavRW _pRW)
    {
        _pRW.savSerialiseInstance<CFachadaMap>(ref m_pFachadaMap);
        m_aListaParedesIz = _pRW.savSerialiseArray<TParedFachada>(m_aListaParedesIz);
        m_aListaParedesDer = _pRW.savSerialiseArray<TParedFachada>(m_aListaParedesDer);
        if (_pRW.IsWriting())
        {
            // Per element: edge index, type as one byte, then a pointer only for VALLA (CBicho) or
            // CANALON (CCable). SALIDA and NINGUNO write nothing more, and the read branch skips
            // them the same way.
            for (uint i = 0; i < m_uNumElementosTejado; i += 1)
            {
                _pRW.savType(m_paElementosTejado[i].uAristaTejadoEnLaQueEsta);
                _pRW.savType((byte)m_paElementosTejado[i].enmTipoElementoEnTejado);
                TTipoElementoEnTejado tfachada = m_paElementosTejado[i].enmTipoElementoEnTejado;
                if (tfachada != TTipoElementoEnTejado.ELEMENTO_SALIDA)
                {
                    if (tfachada == TTipoElementoEnTejado.ELEMENTO_VALLA)
                    {
                        _pRW.savPtr((CBicho)m_paElementosTejado[i].pElementoDelTejado);
                        continue;
                    }
                    if (tfachada != TTipoElementoEnTejado.ELEMENTO_CANALON)
                    {
                        continue;
                    }
                    _pRW.savPtr((CCable)m_paElementosTejado[i].pElementoDelTejado);
                    continue;
                }
            }
        }
        else
        {
            if (m_uNumElementosTejado != 0)
            {
                // With a count of 0 no array is allocated, so m_paElementosTejado stays null after
                // BorraVars.
                m_paElementosTejado = Arrays.NewArray<CFachada.TElementoTejado>(m_uNumElementosTejado);
                if (m_paElementosTejado != null)
                {
                    for (uint j = 0; j < m_uNumElementosTejado; j += 1)
                    {
                        m_paElementosTejado[j].uAristaTejadoEnLaQueEsta = _pRW.savType(0u);
                        m_paElementosTejado[j].enmTipoElementoEnTejado = (TTipoElementoEnTejado)_pRW.savType((byte)0);
                        TTipoElementoEnTejado enmTipoElementoEnTejado = m_paElementosTejado[j].enmTipoElementoEnTejado;
                        if (enmTipoElementoEnTejado != TTipoElementoEnTejado.ELEMENTO_SALIDA)
                        {
                            if (enmTipoElementoEnTejado != TTipoElementoEnTejado.ELEMENTO_VALLA)
                            {
                                if (enmTipoElementoEnTejado != TTipoElementoEnTejado.ELEMENTO_CANALON)
                                {
                                    continue;
                                }
                                CCable cCable = _pRW.savPtr((CCable)null);
                                m_paElementosTejado[j].pElementoDelTejado = cCable;
                                continue;
                            }
                            else
                            {
                                CBicho cBicho = _pRW.savPtr((CBicho)null);
                                m_paElementosTejado[j].pElementoDelTejado = cBicho;
                                continue;
                            }
                        }
                        else
                        {
                            // SALIDA has no object, matching RellenaEntradaElementoTejado.
                            m_paElementosTejado[j].pElementoDelTejado = null;
                        }
                    }
                }
            }
            // Reconnects the loaded map to this wall. The CBicho list starts empty after a load,
            // and the side walls' pDestFachada links are looked up again by PostCarga.
            m_pFachadaMap.AttachFachada(this);
            m_ListaBichosQuePoseo.Init();
        }
        return 0;
    }
    
    /// <summary>
    /// When reading, BorraVars clears all counts first. The saved m_bOk decides whether any other
    /// field follows, so an invalid wall saves only that flag. The deferred token list and the
    /// visit number are not stored.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk)
        {
            m_uFlags = _pRW.savType(m_uFlags);
            m_uId = _pRW.savType(m_uId);
            m_uIdGrupo = _pRW.savType(m_uIdGrupo);
            m_uEscenario = _pRW.savType(m_uEscenario);
            m_uNumPuntos = _pRW.savType(m_uNumPuntos);
            // The point array must be read before anything uses m_uNumPuntos to index it.
            m_paPuntos = _pRW.savStandardSerialise(m_paPuntos);
            m_vec3Centroide = _pRW.savType(m_vec3Centroide);
            m_v2VectorNormal = _pRW.savType(m_v2VectorNormal);
            m_v2VectorAntiNormal = _pRW.savType(m_v2VectorAntiNormal);
            m_aNormal = _pRW.savType(m_aNormal);
            m_aAntiNormal = _pRW.savType(m_aAntiNormal);
            m_fWidth = _pRW.savType(m_fWidth);
            m_uNumParedesIzquierdas = _pRW.savType(m_uNumParedesIzquierdas);
            m_uNumParedesDerechas = _pRW.savType(m_uNumParedesDerechas);
            m_uNumElementosTejado = _pRW.savType(m_uNumElementosTejado);
            m_bAmpliarAlturaZonaSel = _pRW.savType(m_bAmpliarAlturaZonaSel);
            m_bEsFachadaTxiki = _pRW.savType(m_bEsFachadaTxiki);
            MiSav(_pRW);
        }
        return 0;
    }
    public CFachadaMap GetMapaFachada()
    {
        return m_pFachadaMap;
    }
    /// <summary>
    /// Moves pSrc 12 units off the wall along (dy, -dx) of the base, the same direction as
    /// m_v2VectorNormal, and leaves z unchanged. For example, a base from (0,0) to (10,0) turns
    /// (5,0,3) into (5,-12,3).
    /// </summary>
    public void SeparaPuntoDeFachada(TVector3 pSrc, ref TVector3 pDest)
    {
        TVector3 vector;
        
        vector = new TVector3((m_paPuntos[1].y - m_paPuntos[0].y), -(m_paPuntos[1].x - m_paPuntos[0].x), 0f);
        GlobalMembers.NormalizeVector(ref vector);
        GlobalMembers.ScaleVector(ref vector, vector, 12f);
        GlobalMembers.AddVector(ref pDest, pSrc, vector);
    }
    public bool EstaPuntoEnZonaValida(TVector3 pPunto)
    {
        return m_pFachadaMap.EstaPuntoEnZonaCorrecta(pPunto);
    }
    private bool PerteneceALaFachada(TVector3 pPunto)
    {
        return m_pFachadaMap.PerteneceALaFachada(pPunto);
    }
    /// <summary>
    /// If the token resolves now (second argument false), the CBicho goes into the caller's
    /// temporary list and the result is the insertion result. Otherwise a rectangle is created
    /// immediately and a TRegPostInit is queued. That path returns true only if both steps succeed,
    /// and pbBichoAPostInicializar is set to tell the caller a rectangle already exists.
    /// </summary>
    private bool AsociaBichoARectangulo(string szString, ref bool pbBichoAPostInicializar, CLinkedListPtr<CBicho> pListaTempBichos, bool bBajo, TVector3 pLeftUp, TVector3 pRightDown)
    {
        bool resultado = true;
        CBicho cBicho = Globals.g_pMundo.GetBichoPorToken(szString, false);
        pbBichoAPostInicializar = false;
        if (cBicho != null)
        {
            resultado = pListaTempBichos.Inserta(cBicho);
        }
        else
        {
            TRegPostInit tRegPostInit = new TRegPostInit();
            resultado = false;
            pbBichoAPostInicializar = true;
            tRegPostInit.pToken = szString;
            if (bBajo)
            {
                // bBajo selects the map's low rectangle variant, the same choice ReadRectangulos
                // makes.
                tRegPostInit.iIdRectanguloAAsociar = m_pFachadaMap.CreaRectanguloBajo(pLeftUp, pRightDown);
            }
            else
            {
                tRegPostInit.iIdRectanguloAAsociar = m_pFachadaMap.CreaRectangulo(pLeftUp, pRightDown);
            }
            if (tRegPostInit.iIdRectanguloAAsociar != -1 && m_ListaPostInit.Inserta(tRegPostInit))
            {
                resultado = true;
            }
        }
        return resultado;
    }
    public bool AmpliarAlturaZonaSel()
    {
        return m_bAmpliarAlturaZonaSel;
    }
    public bool EsFachadaTxiki()
    {
        return m_bEsFachadaTxiki;
    }
    /// <summary>
    /// Lets the map correct the point and report the edge it lies on, where -1 means none. On a
    /// roof edge, the point is lowered according to that edge's element and corrected again. When
    /// IsOk is false, none of the outputs are touched.
    /// </summary>
    public void CorrigePunto3D(CBicho pBichoQueSeVaAMover, TVector3 pSrc, ref TVector3 pDest, ref TTipoElementoEnTejado pEnmTipoElementoEnTejado, ref object ppElementoEnTejado, bool bCorrigePosHaciaPecho = false)
    {
        TVector3 pv3DestCorregido;
        int piIdAriestaEnLaQueEsta;
        pv3DestCorregido = new TVector3();
        piIdAriestaEnLaQueEsta = 0;
        if (IsOk())
        {   
            // Reset before the map call, so callers see NINGUNO and null whenever no element is
            // found.
            pEnmTipoElementoEnTejado = TTipoElementoEnTejado.ELEMENTO_NINGUNO;
            ppElementoEnTejado = null;
            m_pFachadaMap.CorrigePunto3D(pSrc, ref pDest, ref piIdAriestaEnLaQueEsta, bCorrigePosHaciaPecho);
            if (piIdAriestaEnLaQueEsta != -1)
            {
                CalcElementoAristaTejado((uint)piIdAriestaEnLaQueEsta, ref pEnmTipoElementoEnTejado, ref ppElementoEnTejado);
                switch (pEnmTipoElementoEnTejado)
                {
                    case TTipoElementoEnTejado.ELEMENTO_VALLA:
                        CBicho bichoVallaDestino = (CBicho)ppElementoEnTejado;
                        // The choice depends on which animation sequences the moving CBicho has.
                        // One branch lowers z by a fixed 66.44. The other places z 24.42 below the
                        // VALLA CBicho's own position.
                        if (!pBichoQueSeVaAMover.Anim_TieneSecuencia(688) && pBichoQueSeVaAMover.Anim_TieneSecuencia(280))
                        {
                            pDest.z -= 66.44f;
                        }
                        else
                        {
                            pDest.z = bichoVallaDestino.m_DescPos.Posicion.z - math.abs(24.42f);
                        }
                        // The second correction overwrites the edge id, and that new value is no
                        // longer used here.
                        m_pFachadaMap.CorrigePunto3D(pDest, ref pv3DestCorregido, ref piIdAriestaEnLaQueEsta, bCorrigePosHaciaPecho);
                        pDest = pv3DestCorregido;
                        break;
                    case TTipoElementoEnTejado.ELEMENTO_CANALON:
                        // CANALON lowers the point by the moving CBicho's collision height.
                        pDest.z -= pBichoQueSeVaAMover.GetVolColision().GetAltura();
                        m_pFachadaMap.CorrigePunto3D(pDest, ref pv3DestCorregido, ref piIdAriestaEnLaQueEsta, bCorrigePosHaciaPecho);
                        pDest = pv3DestCorregido;
                        break;
                    case TTipoElementoEnTejado.ELEMENTO_SALIDA:
                        // SALIDA lowers the point by a fixed 44.29.
                        pDest.z -= (math.abs(-44.29f));
                        m_pFachadaMap.CorrigePunto3D(pDest, ref pv3DestCorregido, ref piIdAriestaEnLaQueEsta, bCorrigePosHaciaPecho);
                        pDest = pv3DestCorregido;
                        break;
                }
            }
        }
    }
    /// <summary>
    /// Must run after every CBicho and wall exists. It resolves queued tokens (second argument
    /// true) into their rectangles and drops unresolved ones. It then links side walls through
    /// RelacionaConOtrasFachadas, notifies windows, and finally gives each VALLA's TInfoValla a
    /// reference to this wall.
    /// </summary>
    public void PostInit()
    {
        CLinkedListIterator<TRegPostInit> iterador = new CLinkedListIterator<TRegPostInit>(m_ListaPostInit, true);
        TRegPostInit iterado = new TRegPostInit();
        while (!iterador.IsAtEnd)
        {
            iterado = (TRegPostInit)iterador;
            CBicho bichoPorToken = Globals.g_pMundo.GetBichoPorToken(iterado.pToken, true);
            if (bichoPorToken != null)
            {
                m_pFachadaMap.AddBicho((uint)iterado.iIdRectanguloAAsociar, bichoPorToken);
            }
            // Every entry is removed whether or not its CBicho was found, so the list is always
            // empty when m_ListaPostInit.End runs.
            iterado.pToken = null;
            iterador.BorraAct();
        }
        m_ListaPostInit.End();
        RelacionaConOtrasFachadas();
        m_pFachadaMap.AvisaVentanasDeLaFachadaEnLaQueEstan();

        {
            CBicho bichoPorElemento;
            for (uint i = 0; i < m_uNumElementosTejado; i += 1)
            {
                if (m_paElementosTejado[i].enmTipoElementoEnTejado == TTipoElementoEnTejado.ELEMENTO_VALLA)
                {
                    bichoPorElemento = (CBicho)m_paElementosTejado[i].pElementoDelTejado;
                    // GetInfoEspecial is cast to TInfoValla for every VALLA element. A null CBicho
                    // or null info is skipped.
                    TInfoValla tinfovalla = ((bichoPorElemento != null) ? ((TInfoValla)bichoPorElemento.GetInfoEspecial()) : null);
                    if (tinfovalla != null)
                    {
                        tinfovalla.pFachadaDestino = this;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Load-time counterpart of the linking in RelacionaConOtrasFachadas. It restores pDestFachada
    /// from the saved ids but does not recompute wall segments or twins.
    /// </summary>
    public void PostCarga()
    {
        for (uint i = 0; i < m_uNumParedesIzquierdas; i += 1)
        {
            m_aListaParedesIz[i].pDestFachada = Globals.g_pMundo.FindFachadaPorId(m_aListaParedesIz[i].uIdDestFachada);
        }
        for (uint j = 0; j < m_uNumParedesDerechas; j += 1)
        {
            m_aListaParedesDer[j].pDestFachada = Globals.g_pMundo.FindFachadaPorId(m_aListaParedesDer[j].uIdDestFachada);
        }
    }
    public void SetNumVisita(uint uVal)
    {
        m_uNumeroVisita = uVal;
    }
    /// <summary>
    /// Depth-first walk over both side lists that stamps uId on every wall reachable through
    /// connections. Each neighbour is marked visited before the recursive call, so cycles end. The
    /// walk expects every connection's pDestFachada to be linked, and recursion depth grows with
    /// the length of the connected chain.
    /// </summary>
    public void AsociaIdGrupoAJerarquia(uint uId)
    {
        if (IsOk())
        {
            m_uIdGrupo = uId;
            for (uint i = 0; i < m_uNumParedesIzquierdas; i += 1)
            {
                if (!m_aListaParedesIz[i].pDestFachada.EstaVisitada())
                {
                    m_aListaParedesIz[i].pDestFachada.SetVisitada();
                    m_aListaParedesIz[i].pDestFachada.AsociaIdGrupoAJerarquia(uId);
                }
            }
            for (uint j = 0; j < m_uNumParedesDerechas; j += 1)
            {
                if (!m_aListaParedesDer[j].pDestFachada.EstaVisitada())
                {
                    m_aListaParedesDer[j].pDestFachada.SetVisitada();
                    m_aListaParedesDer[j].pDestFachada.AsociaIdGrupoAJerarquia(uId);
                }
            }
        }
    }
    /// <summary>
    /// Converts pSrc to the local frame and lets the map pull it onto the base. A corrected point
    /// goes back with separation if bSeparaDeBase is true and without it otherwise. An uncorrected
    /// point returns pSrc itself unless separation is requested. Without a map, pDest is untouched.
    /// </summary>
    public void CorrigePosBase(TVector3 pSrc, ref TVector3 pDest, bool bSeparaDeBase = false)
    {
        if (m_pFachadaMap != null)
        {
            TVector2 pv2Dest;
            pv2Dest = new TVector2();
            m_pFachadaMap.Mundo3D2Local2D(pSrc, ref pv2Dest);
            if (m_pFachadaMap.CorrigePuntoSobreBase(ref pv2Dest))
            {
                if (bSeparaDeBase)
                {
                    m_pFachadaMap.Local2D2Mundo3D(pv2Dest, ref pDest);
                    return;
                }
                m_pFachadaMap.Local2D2Mundo3DSinSeparar(pv2Dest, ref pDest);
                return;
            }
            else
            {
                if (!bSeparaDeBase)
                {
                    pDest = pSrc;
                    return;
                }
                m_pFachadaMap.Local2D2Mundo3D(pv2Dest, ref pDest);
            }
        }
    }
    /// <summary>
    /// Linear scan that returns the last element registered on roof edge i, or null.
    /// CalcElementoAristaTejado instead stops at the first match.
    /// </summary>
    public TElementoTejado CalcElementoSobreFachadaByArista(uint i)
    {
        TElementoTejado result;
        TElementoTejado tElementoTejado;
        uint j;

        tElementoTejado = null;
        for (j = 0; j < m_uNumElementosTejado; j += 1)
        {
            if (m_paElementosTejado[j].uAristaTejadoEnLaQueEsta == i)
            {
                tElementoTejado = m_paElementosTejado[j];
            }
        }
        result = tElementoTejado;

        return result;
    }
    /// <summary>
    /// Matches by reference against pElementoDelTejado. A null argument always gives null.
    /// </summary>
    public TElementoTejado CalcElementoSobreFachadaByElemento(object pElem)
    {
        TElementoTejado resultado;
        TElementoTejado cElem;
        uint i;

        cElem = null;
        if (pElem != null)
        {
            for (i = 0; i < m_uNumElementosTejado; i += 1)
            {
                if (m_paElementosTejado[i].pElementoDelTejado == pElem)
                {
                    cElem = m_paElementosTejado[i];
                }
            }
        }
        resultado = cElem;
        return resultado;
    }
    /// <summary>
    /// The search has two phases. The first casts a line from the position along the wall normal
    /// and takes the first roof edge it crosses, with the hit point rebuilt in 3D from that edge's
    /// lambda. If that edge carries no element, the second phase snaps to the closest endpoint of
    /// any edge that does. With no edge crossed, the result is null.
    /// </summary>
    public TElementoTejado CalcElementoSobreFachadaByPos(TVector3 pPos, ref TVector3 pDestPosSobreTejado)
    {
        bool ok;
        uint i;
        TElementoTejado resultado = null;
        TElementoTejado tejElem;
        TVector3 p0arista;
        TVector3 p1arista;
        TVector3 pto;
        TVector3 difarista;
        TVector2 norm;
        TVector2 pint = new TVector2();
        float lambda;
        float len01;
        float lendist;
        var q = new TVector2(pPos.x, pPos.y);

        p0arista = new TVector3();
        p1arista = new TVector3();
        pto = new TVector3();
        difarista = new TVector3();
        norm = GetVectorNormal();
        pint = new TVector2();
        lambda = 0.0f;

        // Primero buscamos correspondencia por la perpendicular del punto a la linea fachada, despues,
        // si hace falta, buscamos correspondencia de arista mas cercana.
        ok = false;
        for (i = 2; (!ok && (i < (GetNumPuntos() - 1))); i++) // Ignoramos la operacion sobre las primeras aristas verticales de la pseudociudad.
        {
            p0arista = GetPunto(i);
            p1arista = GetPunto((i + 1));
            var p0 = new TVector2(p0arista.x, p0arista.y);
            var p1 = new TVector2(p1arista.x, p1arista.y);
            if (UtilGeometry.GEOM_CalculateSegmentLineIntersection(p0, p1, q, norm, ref pint, ref lambda))
            {
                ok = true;
                resultado = CalcElementoSobreFachadaByArista(i - 2);
                GlobalMembers.SubVector(ref difarista, p1arista, p0arista);
                GlobalMembers.ScaleVector(ref difarista, difarista, lambda);
                // The 3D point is p0 + lambda * (p1 - p0). For example, an edge from (0,0,100) to
                // (10,0,120) with lambda 0.5 gives (5,0,110).
                GlobalMembers.AddVector(ref pto, p0arista, difarista);
            }
        }
        if ((ok) && (resultado == null))
        {
            ok = false;
            len01 = float.MaxValue;
            for (i = 2; (i < (GetNumPuntos() - 1)); i++) // Ignoramos la operacion sobre las primeras aristas verticales de la pseudociudad.
            {
                tejElem = CalcElementoSobreFachadaByArista(i - 2);
                if (tejElem != null)
                {
                    p0arista = GetPunto(i);
                    p1arista = GetPunto((i + 1));
                    // lambda is reused here as the squared distance to p0. Both endpoints of each
                    // element-bearing edge compete for the smallest distance.
                    lambda = GlobalMembers.Dist2Vector(p0arista, pto);
                    lendist = GlobalMembers.Dist2Vector(p1arista, pto);
                    if (lambda < len01)
                    {
                        len01 = lambda;
                        difarista = p0arista;
                        ok = true;
                        resultado = tejElem;
                    }
                    if (lendist < len01)
                    {
                        len01 = lendist;
                        difarista = p1arista;
                        ok = true;
                        resultado = tejElem;
                    }
                }
            }
            pto = difarista;
        }
        if ((ok) && (resultado != null))
        {
            // Written only when an element was found. On a null result the caller's value is left
            // as it was.
            pDestPosSobreTejado = pto;
        }
        return resultado;
    }
    public bool HayElementosEnElTejado()
    {
        return (m_uNumElementosTejado != 0);
    }
    /// <summary>
    /// Returns the map's result, or 1 without touching pParcial when no map exists. Both points go
    /// through the local frame and the partial point comes back with separation.
    /// </summary>
    public int CalcPuntoParcial(TVector3 pSrc, TVector3 pDest, ref TVector3 pParcial)
    {
        var pf1lambdadespl = 1;
        if (m_pFachadaMap != null)
        {
            TVector2 tsrc;
            TVector2 tdest;
            TVector2 tparcial;
            tsrc = new TVector2();
            tdest = new TVector2();
            tparcial = new TVector2();
            m_pFachadaMap.Mundo3D2Local2D(pSrc, ref tsrc);
            m_pFachadaMap.Mundo3D2Local2D(pDest, ref tdest);
            pf1lambdadespl = m_pFachadaMap.CalcPuntoParcial(tsrc, tdest, ref tparcial);
            m_pFachadaMap.Local2D2Mundo3D(tparcial, ref pParcial);
        }
        return pf1lambdadespl;
    }
    /// <summary>
    /// The two flag outputs share one dummy variable and are discarded.
    /// </summary>
    public int CalcUltimaPosValidaVertical(CBicho pBichoQueSeVaAMover, TVector3 pSrc, bool bAscendiente, ref TVector3 pDest, ref TTipoElementoEnTejado pEnmTipoElementoEnTejado, ref object ppElementoEnTejado)
    {
        var pbDummy = false;

        return CalcUltimaPosValidaVertical(pBichoQueSeVaAMover, pSrc, bAscendiente, ref pDest, ref pEnmTipoElementoEnTejado, ref ppElementoEnTejado, ref pbDummy, ref pbDummy);
    }
    /// <summary>
    /// Element type, element object and both flags are discarded, leaving only the clamped position
    /// and the map's result.
    /// </summary>
    public int CalcUltimaPosValidaVertical(CBicho pBichoQueSeVaAMover, TVector3 pSrc, bool bAscendiente, ref TVector3 pDest)
    {
        var enmtipoelem = TTipoElementoEnTejado.ELEMENTO_NINGUNO;
        object dummyptr = null;
        var pbDummy = false;

        return CalcUltimaPosValidaVertical(pBichoQueSeVaAMover, pSrc, bAscendiente, ref pDest, ref enmtipoelem, ref dummyptr, ref pbDummy, ref pbDummy);
    }
    /// <summary>
    /// Returns the map's result, or 1 without touching outputs when no map exists. Element outputs
    /// are reset only when ascending, so a descending call leaves the caller's values. pbHitBase
    /// comes straight from the map.
    /// </summary>
    public int CalcUltimaPosValidaVertical(CBicho pBichoQueSeVaAMover, TVector3 pSrc, bool bAscendiente, ref TVector3 pDest, ref TTipoElementoEnTejado pEnmTipoElementoEnTejado, ref object ppElementoEnTejado, ref bool pbHitBase, ref bool pbSalidaPrecipitada)
    {
        var resultado = 1;
        TVector2 tvect2src;
        TVector2 tvect2dest;
        int ptiidariestatejado;

        tvect2src = new TVector2();
        tvect2dest = new TVector2();
        ptiidariestatejado = 0;
        if (m_pFachadaMap != null)
        {
            pbSalidaPrecipitada = false;
            if (bAscendiente)
            {
                pEnmTipoElementoEnTejado = TTipoElementoEnTejado.ELEMENTO_NINGUNO;
                ppElementoEnTejado = null;
            }
            m_pFachadaMap.Mundo3D2Local2D(pSrc, ref tvect2src);
            resultado = m_pFachadaMap.CalcUltimaPosValidaVertical(tvect2src, bAscendiente, ref tvect2dest, ref ptiidariestatejado, ref pbHitBase);
            m_pFachadaMap.Local2D2Mundo3D(tvect2dest, ref pDest);
            if (bAscendiente)
            {
                if (ptiidariestatejado != -1)
                {
                    CalcElementoAristaTejado((uint)ptiidariestatejado, ref pEnmTipoElementoEnTejado, ref ppElementoEnTejado);
                    switch (pEnmTipoElementoEnTejado)
                    {
                    case TTipoElementoEnTejado.ELEMENTO_VALLA:
                        if (!pBichoQueSeVaAMover.Anim_TieneSecuencia(688) && pBichoQueSeVaAMover.Anim_TieneSecuencia(280))
                        {
                            pDest.z -= 66.44f;
                        }
                        else
                        {
                            // Unlike CorrigePunto3D, the VALLA case here subtracts 24.42 from the
                            // clamped height instead of measuring from the VALLA CBicho.
                            pDest.z -= math.abs(24.42f);
                        }
                        break;
                    case TTipoElementoEnTejado.ELEMENTO_CANALON:
                        pDest.z -= (pBichoQueSeVaAMover.GetVolColision().GetAltura());
                        break;
                    case TTipoElementoEnTejado.ELEMENTO_SALIDA:
                        pDest.z -= (math.abs(-44.29f));
                        break;
                    }
                    // True when the lowered destination is at or below the start. For example,
                    // start z 200 and lowered destination 190 gives true.
                    pbSalidaPrecipitada = (pSrc.z >= pDest.z);
                }
            }
        }
        return resultado;
    }
    /// <summary>
    /// Clamps a sideways move in the local frame. When the map reports that the move starts inside
    /// and would leave the wall, the method looks for a connected wall across that side. It returns
    /// the map's result, or 1 with outputs untouched for a null CBicho.
    /// </summary>
    public int CalcUltimaPosValidaHorizontal(CBicho pBichoQueSeVaAMover, TVector3 pSrc, bool bHaciaLaDerecha, ref TVector3 pDest, ref TVector3 pDestEnOtraFachada, ref CFachada ppDestFachada, ref bool pbCambioConAnimacion, ref bool pbSalidaPrecipitada)
    {
        var resultado = 1;
        TVector2 tvect2src;
        TVector2 tvect2dest;
        var fdesdedentro = false;
        var fhaciafuera = false;
        CFachada cFachadaDest;
        TVector3 pv3DestNueva;
        uint numparedes;
        TParedFachada[] paradesp;
        TParedFachada pFachadEnComun;
        TAngulo aCompDes;

        tvect2src = new TVector2();
        tvect2dest = new TVector2();
        pv3DestNueva = new TVector3();
        aCompDes = new TAngulo();
        if (pBichoQueSeVaAMover != null)
        {
            ppDestFachada = null;
            pbCambioConAnimacion = false;
            pbSalidaPrecipitada = false;
            m_pFachadaMap.Mundo3D2Local2D(pSrc, ref tvect2src);
            resultado = m_pFachadaMap.CalcUltimaPosValidaHorizontal(tvect2src, bHaciaLaDerecha, ref tvect2dest, ref fdesdedentro, ref fhaciafuera);
            // Only a move that both starts inside and ends outside can change walls. Any other
            // result just converts the clamped point back with separation.
            if (fdesdedentro & fhaciafuera)
            {
                m_pFachadaMap.Local2D2Mundo3DSinSeparar(tvect2dest, ref pv3DestNueva);
                paradesp = (bHaciaLaDerecha ? m_aListaParedesDer : m_aListaParedesIz);
                numparedes = (bHaciaLaDerecha ? m_uNumParedesDerechas : m_uNumParedesIzquierdas);
                cFachadaDest = null;
                // intentamos ver si hay conexión entre fachadas
                for (uint i = 0; (cFachadaDest == null) && (i < numparedes); i += 1)
                {
                    // Picks the first connection on the travel side whose shared segment's z range
                    // contains the destination height and whose neighbour is linked.
                    if (Base.BETWEENi(pv3DestNueva.z, paradesp[i].p0.z, paradesp[i].p1.z) && (paradesp[i].pDestFachada != null))
                    {
                        cFachadaDest = paradesp[i].pDestFachada;
                    }
                }
                // si existe conexión, completamos el proceso de cambio de fachada.
                pFachadEnComun = ((cFachadaDest != null) ? CFachada.GetParedComun(this, cFachadaDest) : null);
                if (pFachadEnComun != null)
                {
                    // se comprueba si el cambio de fachada va a tener animación.
                    ppDestFachada = cFachadaDest;
                    // The change is animated when the wall angle, or zero minus that angle,
                    // compares below 45 degrees by TAngulo.EsMenorQue. Otherwise the CBicho stays
                    // on this wall at the clamped point.
                    aCompDes.SetResta(TAngulo.c_ZeroAng, pFachadEnComun.aAnguloQueForman);
                    pbCambioConAnimacion = (pFachadEnComun.aAnguloQueForman.EsMenorQue(TAngulo.c_45_Ang) || (aCompDes.EsMenorQue(TAngulo.c_45_Ang)));
                    if (pbCambioConAnimacion)
                    {
                        pDest = pv3DestNueva;
                        // Writes the destination on this wall and the matching start point on the
                        // neighbour. pDestEnOtraFachada is only written on this animated path.
                        CorrigePuntoEnParedSiHayCambioDeFachada(ref pDest, this, ref pDestEnOtraFachada, cFachadaDest, bHaciaLaDerecha);
                        TVector2 cVect = new TVector2();
                        TVector2 cVectDelta = new TVector2();
                        cVect.x = (pDest.x - pSrc.x);
                        cVect.y = (pDest.y - pSrc.y);
                        CalcVectorBase(ref cVectDelta);
                        if (!bHaciaLaDerecha)
                        {
                            cVectDelta.x = -cVectDelta.x;
                            cVectDelta.y = -cVectDelta.y;
                        }
                        // The base direction is flipped for leftward moves. A negative dot product
                        // means the corrected destination lies behind the start in the direction
                        // of travel.
                        pbSalidaPrecipitada = (GlobalMembers.DotProdVector(cVectDelta, cVect) < 0.0f);
                    }
                    else
                    {
                        m_pFachadaMap.Local2D2Mundo3D(tvect2dest, ref pDest);
                    }
                }
                else
                {
                    m_pFachadaMap.Local2D2Mundo3D(tvect2dest, ref pDest);
                }
            }
            else
            {
                m_pFachadaMap.Local2D2Mundo3D(tvect2dest, ref pDest);
            }
        }
        return resultado;
    }
    /// <summary>
    /// Compares neighbours by id and stops at the first match. It expects every right connection to
    /// be linked.
    /// </summary>
    public bool FachadaContiguaALaDer(CFachada pFachada)
    {
        uint resultado;
        bool cResultado = false;

        if ((IsOk() && (pFachada != null)))
        {
            for (resultado = 0; !(cResultado) && (resultado < GetNumParedesDerechas()); resultado += 1)
            {
                cResultado = (GetParedDer(resultado).pDestFachada.GetId() == pFachada.GetId());
            }
        }
        return cResultado;
    }
    private bool FachadaContiguaALaIz(CFachada pFachada)
    {
        uint resultado;
        bool cResultado = false;
        if ((IsOk() && (pFachada != null)))
        {
            for (resultado = 0; (!(cResultado) && (resultado < GetNumParedesIzquierdas())); resultado += 1)
            {
                cResultado = (GetParedIz(resultado).pDestFachada.GetId() == pFachada.GetId());
            }
        }
        return cResultado;
    }
    /// <summary>
    /// uint.MaxValue marks unset ids. m_bOk, centroid, normals and width are left alone, so callers
    /// rely on Init or Serialise to set them again.
    /// </summary>
    private void BorraVars()
    {
        m_uFlags = 0;
        m_uId = uint.MaxValue;
        m_uIdGrupo = uint.MaxValue;
        m_uEscenario = 0;
        m_uNumPuntos = 0;
        m_paPuntos = null;
        m_uNumParedesIzquierdas = 0;
        m_uNumParedesDerechas = 0;
        m_aListaParedesIz = null;
        m_aListaParedesDer = null;
        m_pFachadaMap = null;
        m_ListaBichosQuePoseo.End();
        m_ListaPostInit.End();
        m_uNumeroVisita = 0;
        m_uNumElementosTejado = 0;
        m_paElementosTejado = null;
        m_bAmpliarAlturaZonaSel = false;
        m_bEsFachadaTxiki = false;
    }
    /// <summary>
    /// Drops the references and empties the owned CBicho list but keeps counts. End pairs it with
    /// clearing m_bOk.
    /// </summary>
    private void LiberaVars()
    {
        m_paPuntos = null;
        m_aListaParedesIz = null;
        m_aListaParedesDer = null;
        m_pFachadaMap = null;
        m_paElementosTejado = null;
        m_ListaBichosQuePoseo.End();
    }
    /// <summary>
    /// A side without CONEXIONES, or with an empty one, counts as success. The right side is only
    /// read if the left side succeeded. Missing FACHADA ids default to -1, which becomes
    /// uint.MaxValue. Links stay null until PostInit or PostCarga resolves them.
    /// </summary>
    private bool ReadConexiones(CMsb pMsb)
    {
        var resultado = false;
        CMsb cMsbIz;
        CMsb cMsbDer;
        uint numparedesiz;
        uint i;
        uint numparedesder;
        uint j;

        if (pMsb != null)
        {
            cMsbIz = pMsb.FindKey("LADOIZQ").FindKey("CONEXIONES");
            cMsbDer = pMsb.FindKey("LADODER").FindKey("CONEXIONES");
            if (cMsbIz != null)
            {
                numparedesiz = (uint)cMsbIz.GetNumIndexed();
                if (numparedesiz != 0)
                {
                    m_aListaParedesIz = Arrays.NewArray<TParedFachada>(numparedesiz);
                    if (m_aListaParedesIz != null)
                    {
                        m_uNumParedesIzquierdas = numparedesiz;
                        for (i = 0; (i < m_uNumParedesIzquierdas); i += 1)
                        {
                            m_aListaParedesIz[i].uIdDestFachada = (uint)(cMsbIz.GetByIndex((int)i)).FindKeyedInt("FACHADA", -1);
                            m_aListaParedesIz[i].pDestFachada = null;
                        }
                        resultado = true;
                    }
                }
                else
                {
                    resultado = true;
                }
            }
            else
            {
                resultado = true;
            }
            if (resultado)
            {
                if (cMsbDer != null)
                {
                    resultado = false;
                    numparedesder = (uint)(cMsbDer.GetNumIndexed());
                    if (numparedesder != 0)
                    {
                        m_aListaParedesDer = Arrays.NewArray<TParedFachada>(numparedesder);
                        if (m_aListaParedesDer != null)
                        {
                            m_uNumParedesDerechas = numparedesder;
                            for (j = 0; j < (m_uNumParedesDerechas); j += 1)
                            {
                                m_aListaParedesDer[j].uIdDestFachada = (uint)cMsbDer.GetByIndex((int)j).FindKeyedInt("FACHADA", -1);
                                m_aListaParedesDer[j].pDestFachada = null;
                            }
                            resultado = true;
                        }
                    }
                    else
                    {
                        resultado = true;
                    }
                }
            }
        }

        return resultado;
    }
    /// <summary>
    /// Fails unless LADOIZQ, LADODER and BASE all exist. For example, BASEIZQ (0,0,0), BASEDER
    /// (10,0,0), heights 5 and 8 and one intermediate point (5,0,12) give n = 5: (0,0,0), (10,0,0),
    /// (10,0,8), (5,0,12), (0,0,5), with width 10.
    /// </summary>
    private bool ReadPuntosFachada(CMsb pMsb)
    {
        var resultado = false;
        CMsb cMsbIz;
        CMsb cMsbDer;
        CMsb cMsbBase;
        CMsb cMsbArr;
        float numh;
        float numhder;
        uint numpuntos = 0;
        uint i;

        if (pMsb != null)
        {
            cMsbIz = pMsb.FindKey("LADOIZQ");
            cMsbDer = pMsb.FindKey("LADODER");
            cMsbBase = pMsb.FindKey("BASE");
            cMsbArr = pMsb.FindKey("PUNTOS_INTERMEDIOS");
            if (((cMsbIz != null) && (cMsbDer != null)) && (cMsbBase != null))
            {
                // Side heights default to 0, which makes that side's top coincide with its base
                // corner.
                numh = cMsbIz.FindKeyedFloat("ALTURAREAL", 0f);
                numhder = cMsbDer.FindKeyedFloat("ALTURAREAL", 0f);
                numpuntos = 4;
                if (cMsbArr != null)
                {
                    numpuntos += (uint)cMsbArr.GetNumIndexed();
                }
                m_paPuntos = new TVector3[numpuntos];
                if (m_paPuntos != null)
                {
                    m_uNumPuntos = numpuntos;
                    cMsbBase.FindKeyedVector3("BASEIZQ", ref m_paPuntos[0], TVector3.Zero);
                    cMsbBase.FindKeyedVector3("BASEDER", ref m_paPuntos[1], TVector3.Zero);
                    m_paPuntos[(int)(m_uNumPuntos - 1)].x = m_paPuntos[0].x;
                    m_paPuntos[(int)(m_uNumPuntos - 1)].y = m_paPuntos[0].y;
                    m_paPuntos[(int)(m_uNumPuntos - 1)].z = m_paPuntos[0].z + numh;
                    m_paPuntos[2].x = m_paPuntos[1].x;
                    m_paPuntos[2].y = m_paPuntos[1].y;
                    m_paPuntos[2].z = m_paPuntos[1].z + numhder;
                    if (cMsbArr != null)
                    {
                        // Intermediate entry k fills point k + 3. With no PUNTOS_INTERMEDIOS, n is
                        // 4 and the loop is empty.
                        for (i = 3; (i < (m_uNumPuntos - 1)); i += 1)
                        {
                            cMsbArr.GetByIndex((int)i - 3).GetVector3(ref m_paPuntos[i]);
                        }
                    }
                    // Width, centroid and normal all read the finished array, so they must follow
                    // the point fill.
                    m_fWidth = GlobalMembers.DistVector(m_paPuntos[0], m_paPuntos[1]);
                    CalculaCentroide();
                    CalculaNormal();
                    resultado = true;
                }
            }
        }
        return resultado;
    }
    /// <summary>
    /// A missing or empty ELEMENTOS_SOBRE_FACHADA succeeds with no elements. If any entry cannot be
    /// filled, the whole array is discarded and the count reset. VALLA and CANALON entities must
    /// already be findable when Init runs.
    /// </summary>
    private bool ReadElementosTejado(CMsb pMsb)
    {
        var resultado = false;
        CMsb msbElems;
        CMsb msbElem;
        uint j;
        string pElemento;
        string pTipo;
        uint uarista;

        if (pMsb != null)
        {
            msbElems = pMsb.FindKey("ELEMENTOS_SOBRE_FACHADA");
            if ((msbElems != null) && (msbElems.GetNumIndexed() > 0))
            {
                m_paElementosTejado = Arrays.NewArray<CFachada.TElementoTejado>(msbElems.GetNumIndexed());
                if (m_paElementosTejado != null)
                {
                    resultado = true;
                    m_uNumElementosTejado = (uint)(msbElems.GetNumIndexed());
                    for (j = 0; (resultado && (j < m_uNumElementosTejado)); j += 1)
                    {
                        msbElem = msbElems.GetByIndex((int)j);
                        // A null entry is skipped and keeps the overall result true.
                        if (msbElem != null)
                        {
                            pElemento = msbElem.FindKeyedStr("ELEMENTO", "");
                            pTipo = msbElem.FindKeyedStr("TIPO", "");
                            uarista = (uint)msbElem.FindKeyedInt("ARISTA", 0);
                            if (RellenaEntradaElementoTejado(m_paElementosTejado[j], pTipo, pElemento, uarista) != 0)
                            {
                                resultado = false;
                            }
                        }
                    }
                    if (!resultado)
                    {
                        m_paElementosTejado = null;
                        m_uNumElementosTejado = 0;
                    }
                }
            }
            else
            {
                resultado = true;
            }
        }
        return resultado;
    }
    
    /// <summary>
    /// Each rectangle reads its corners, its BAJO flag and its associated tokens. If every token
    /// resolved now, the rectangle is created here, reaching the floor when any CBicho is a
    /// TPB_PUERTA. A deferred token already created its rectangle, so none is created here. A
    /// missing RECTANGULOS key leaves the result false, while an empty list succeeds.
    /// </summary>
    private bool ReadRectangulos(CMsb pMsb)
    {
        bool resultado = false;
        CMsb cMsbRects;
        CMsb cMsbRect;
        uint numrects;
        uint r;
        CMsb cMsbBichosAsociados;
        uint numbichos;
        uint bb;
        TVector3 lup;
        TVector3 rdown;

        lup = new TVector3();
        rdown = new TVector3();
        CLinkedListPtr<CBicho> cListaTemp = new CLinkedListPtr<CBicho>();
        var bajo = false;
        var bichoAPostInicializar = false;
        var pidrectapi = -1;

        if ((pMsb != null) && ((cMsbRects = pMsb?.FindKey("RECTANGULOS")) != null))
        {
            numrects = (uint)(cMsbRects.GetNumIndexed());
            if (numrects > 0)
            {
                for (r = 0; r < numrects; r += 1)
                {
                    pidrectapi = -1;
                    // A fresh list per rectangle, because AddListaBichos receives it for that
                    // rectangle's id.
                    cListaTemp = new CLinkedListPtr<CBicho>();
                    cMsbRect = cMsbRects.GetByIndex((int)r);
                    cMsbRect.FindKeyedVector3("SUPERIOR_IZQUIERDA", ref lup, TVector3.Zero);
                    cMsbRect.FindKeyedVector3("INFERIOR_DERECHA", ref rdown, TVector3.Zero);
                    bajo = cMsbRect.FindKeyedBool("BAJO", false);
                    cMsbBichosAsociados = cMsbRect.FindKey("BICHOS_ASOCIADOS");
                    if ((cMsbBichosAsociados != null) && (cMsbBichosAsociados.GetNumIndexed() > 0))
                    {
                        numbichos = (uint)(cMsbBichosAsociados).GetNumIndexed();
                        resultado = true;
                        for (bb = 0; (resultado && (bb < numbichos)); bb += 1)
                        {
                            var token = cMsbBichosAsociados.GetByIndex((int)bb).GetStr();
                            resultado = AsociaBichoARectangulo(token, ref bichoAPostInicializar, cListaTemp, bajo, lup, rdown);
                        }
                        // bichoAPostInicializar only reflects the last token processed in the loop
                        // above.
                        if (resultado && !bichoAPostInicializar)
                        {
                            if (HayAlgunaPuerta(cListaTemp))
                            {
                                pidrectapi = (m_pFachadaMap.CreaRectanguloHastaSuelo(lup, rdown));
                            }
                            else
                            {
                                if (bajo)
                                {
                                    pidrectapi = (m_pFachadaMap.CreaRectanguloBajo(lup, rdown));
                                }
                                else
                                {
                                    pidrectapi = (m_pFachadaMap.CreaRectangulo(lup, rdown));
                                }
                            }
                        }
                    }
                    else
                    {
                        if (bajo)
                        {
                            pidrectapi = (m_pFachadaMap.CreaRectanguloBajo(lup, rdown));
                        }
                        else
                        {
                            pidrectapi = (m_pFachadaMap.CreaRectangulo(lup, rdown));
                        }
                    }
                    if (pidrectapi != -1)
                    {
                        // The result is reassigned for each rectangle that gets a valid id.
                        resultado = m_pFachadaMap.AddListaBichos((uint)pidrectapi, cListaTemp);
                    }
                }
                // For one scenario name and two wall ids, a fixed set of extra tokens is
                // associated. These reuse the corners and BAJO flag left from the last rectangle
                // read, and they stop at the first failure.
                if (Base.strcmp((Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario((int)GetEscenario())).GetNombre(), "CZP01") == 0)
                {
                    if (GetId() == 100012)
                    {
                        if (resultado)
                        {
                            resultado = AsociaBichoARectangulo("C_VE_CZM06_04", ref bichoAPostInicializar, cListaTemp, bajo, lup, rdown);
                        }
                        if (resultado)
                        {
                            resultado = AsociaBichoARectangulo("C_VE_CZM06_03", ref bichoAPostInicializar, cListaTemp, bajo, lup, rdown);
                        }
                        if (resultado)
                        {
                            resultado = AsociaBichoARectangulo("C_VE_CZM05_02", ref bichoAPostInicializar, cListaTemp, bajo, lup, rdown);
                        }
                        if (resultado)
                        {
                            resultado = AsociaBichoARectangulo("C_VE_CZM05_01", ref bichoAPostInicializar, cListaTemp, bajo, lup, rdown);
                        }
                    }
                    else if (GetId() == 10)
                    {
                        if (resultado)
                        {
                            resultado = AsociaBichoARectangulo("C_VE_CZM00_01_1", ref bichoAPostInicializar, cListaTemp, bajo, lup, rdown);
                        }
                        if (resultado)
                        {
                            resultado = AsociaBichoARectangulo("C_VE_CZM03_01", ref bichoAPostInicializar, cListaTemp, bajo, lup, rdown);
                        }
                    }
                }
            }
            else
            {
                resultado = true;
            }
        }
        return resultado;
    }
    /// <summary>
    /// Returns true for any non-null CMsb. It clears the mask, reads the two boolean options, and
    /// ORs in a bit for each recognised FLAGS string. Unknown and empty strings are ignored.
    /// </summary>
    private bool ReadFlags(CMsb pMsb)
    {
        CMsb flags;
        uint j;
        string flag;

        var resultado = false;
        if (pMsb != null)
        {
            m_uFlags = 0;
            resultado = true;
            m_bAmpliarAlturaZonaSel = pMsb.FindKeyedBool("ZONASELCRECE", false);
            m_bEsFachadaTxiki = pMsb.FindKeyedBool("FACHADAPEQUENIA", false);
            flags = pMsb.FindKey("FLAGS");
            if (flags != null)
            {
                for (j = 0; (j < (uint)flags.GetNumIndexed()); j += 1)
                {
                    flag = flags.GetByIndex((int)j).GetStr();
                    if (flag.Length != 0)
                    {
                        if (Base.strcmp(flag, "BASE_INACCESIBLE") == 0)
                        {
                            m_uFlags |= FL_BASE_INACCESIBLE;
                        }
                        else if (Base.strcmp(flag, "ESCALABLE") == 0)
                        {
                            m_uFlags |= FL_ESCALABLE;
                        }
                        else if (Base.strcmp(flag, "CRAMPEABLE") == 0)
                        {
                            m_uFlags |= CFachada.FL_CRAMPEABLE;
                        }
                    }
                }
            }
        }

        return resultado;
    }
    /// <summary>
    /// For each linked connection, the shared wall segment is stored at this wall's corner as the
    /// overlap of both touching sides' height ranges. For example, an own side spanning z 0..50 and
    /// a neighbour side spanning 10..40 gives p0.z 10 and p1.z 40. Local 2D copies come from the
    /// map, and CreaEstructuraEstatica runs once all segments are set.
    /// </summary>
    private void RelacionaConOtrasFachadas()
    {
        CFachada pFachada;
        uint i,numpuntos;
        TVector2 basisq;
        TVector2 basder;
        TVector2 trib0;
        TVector2 trib;

        basisq = new TVector2();
        basder = new TVector2();
        trib0 = new TVector2();
        trib = new TVector2();

        GetBaseFachada(ref basisq, ref basder);
        for (i = 0; (i < m_uNumParedesIzquierdas); i += 1)
        {
            m_aListaParedesIz[i].pDestFachada = Globals.g_pMundo.FindFachadaPorId(m_aListaParedesIz[i].uIdDestFachada);
            if (m_aListaParedesIz[i].pDestFachada != null)
            {
                m_aListaParedesIz[i].pDestFachada.GetBaseFachada(ref trib0, ref trib);
                pFachada = m_aListaParedesIz[i].pDestFachada;
                // A left connection uses own points 0 and n-1 against the neighbour's points 1 and
                // 2, which form the neighbour's right side.
                m_aListaParedesIz[i].p0 = new TVector3(m_paPuntos[0].x, m_paPuntos[0].y, math.max(pFachada.GetPunto(1).z, m_paPuntos[0].z));
                m_pFachadaMap.Mundo3D2Local2D(m_aListaParedesIz[i].p0, ref m_aListaParedesIz[i].v2p0);
                numpuntos = (GetNumPuntos() - 1);

                m_aListaParedesIz[i].p1 = new TVector3(m_paPuntos[numpuntos].x, m_paPuntos[numpuntos].y, math.min(pFachada.GetPunto(2).z, m_paPuntos[numpuntos].z));
                m_pFachadaMap.Mundo3D2Local2D(m_aListaParedesIz[i].p1, ref m_aListaParedesIz[i].v2p1);
                // The twin search needs the neighbour's own pDestFachada, which the neighbour only
                // sets in its own pass. The twin can therefore be null here, and
                // TerminaDeRelacionar recomputes it.
                m_aListaParedesIz[i].pParedGemela = CalculaParedGemela(this, m_aListaParedesIz[i], true);
            }
        }
        for (i = 0; (i < m_uNumParedesDerechas); i += 1)
        {
            m_aListaParedesDer[i].pDestFachada = Globals.g_pMundo.FindFachadaPorId(m_aListaParedesDer[i].uIdDestFachada);
            if (m_aListaParedesDer[i].pDestFachada != null)
            {
                m_aListaParedesDer[i].pDestFachada.GetBaseFachada(ref trib0, ref trib);
                pFachada = m_aListaParedesDer[i].pDestFachada;
                // A right connection uses own points 1 and 2 against the neighbour's points 0 and
                // n-1, which form the neighbour's left side.
                m_aListaParedesDer[i].p0 = new TVector3(m_paPuntos[1].x, m_paPuntos[1].y, math.max(pFachada.GetPunto(0).z, m_paPuntos[1].z));
                m_pFachadaMap.Mundo3D2Local2D(m_aListaParedesDer[i].p0, ref m_aListaParedesDer[i].v2p0);
                pFachada.GetPunto((pFachada.GetNumPuntos() - 1));
                m_aListaParedesDer[i].p1 = new TVector3(m_paPuntos[2].x, m_paPuntos[2].y, math.min(pFachada.GetPunto((pFachada.GetNumPuntos() - 1)).z, m_paPuntos[2].z));
                m_pFachadaMap.Mundo3D2Local2D(m_aListaParedesDer[i].p1, ref m_aListaParedesDer[i].v2p1);
                m_aListaParedesDer[i].pParedGemela = CalculaParedGemela(this, m_aListaParedesDer[i], false);
            }
        }
        m_pFachadaMap.CreaEstructuraEstatica();
    }
    /// <summary>
    /// Must run after every wall has done RelacionaConOtrasFachadas, because it reads the twin
    /// wall's p0. pParedPropia refers to the wall object stored in the array, so the three values
    /// computed here are written into that array entry.
    /// </summary>
    public void TerminaDeRelacionar()
    {
        CFachada pFachada;
        TParedFachada pParedPropia;
        TParedFachada pParedOtra;
        uint i;
        float pfcos0;
        float pfsin0;
        float pfcos1;
        float pfsin1;
        float pfXprodvect;
        float pffproducto;
        TVector2 v2DifX;
        TVector2 v2DifZ;
        TVector2 v2LocalOtra;
        TVector3 pvbase0;
        TVector3 pvbase1;
        TVector3 pvbaseOtra0;
        TVector3 pvbaseOtra1;
        TVector2 v2vec0;
        TVector2 v2vec1;
        TVector2 v2basePropia;
        TVector2 v2baseOtra;
        TVector2 v2baseAux;

        v2DifX = new TVector2();
        v2DifZ = new TVector2();
        v2LocalOtra = new TVector2();
        pvbase0 = new TVector3();
        pvbase1 = new TVector3();
        pvbaseOtra0 = new TVector3();
        pvbaseOtra1 = new TVector3();
        v2vec0 = new TVector2();
        v2vec1 = new TVector2();
        v2basePropia = new TVector2();
        v2baseOtra = new TVector2();
        v2baseAux = new TVector2();

        for (i = 0; (i < GetNumParedesIzquierdas()); i += 1)
        {
            pParedPropia = GetParedIz(i);
            m_aListaParedesIz[i].pParedGemela = CalculaParedGemela(this, m_aListaParedesIz[i], true);
            pParedOtra = m_aListaParedesIz[i].pParedGemela;
            pFachada = pParedPropia.pDestFachada;
            if ((pFachada != null) && (pParedOtra != null))
            {
                GetBaseFachada(ref pvbase0, ref pvbase1);
                pFachada.GetBaseFachada(ref pvbaseOtra0, ref pvbaseOtra1);
                pFachada.GetMapaFachada().Mundo3D2Local2D(pvbaseOtra1, ref v2LocalOtra);
                // For a left connection the x offset is the negated local x of the neighbour's
                // base right corner. The z offset adds this segment's height above its own base to
                // the neighbour's base height minus the twin's segment start.
                v2DifX = new TVector2(-(v2LocalOtra.x), 0);
                v2DifZ = new TVector2(0, ((pParedPropia.p0.z - pvbase0.z) + (pvbaseOtra0.z - pParedOtra.p0.z)));
                GlobalMembers.AddVector(ref pParedPropia.v2DifSisRef, v2DifX, v2DifZ);
                pFachada.GetNormal().SinCos(out pfcos0, out pfsin0);
                GetNormal().SinCos(out pfcos1, out pfsin1);
                v2vec0 = new TVector2(pfsin0, pfcos0);
                v2vec1 = new TVector2(pfsin1, pfcos1);
                // The sign of the 2D cross product of the two normal vectors decides concavity. A
                // left connection counts as concave when it is positive, and a right connection
                // when it is negative.
                pfXprodvect = ((v2vec1.x * v2vec0.y) - (v2vec0.x * v2vec1.y));
                pParedPropia.bConexionConcava = (pfXprodvect > 0);
                CalcVectorBaseNormalizado(ref v2basePropia);
                pFachada.CalcVectorBaseNormalizado(ref v2baseAux);
                v2baseOtra.x = -(v2baseAux.x);
                v2baseOtra.y = -(v2baseAux.y);
                pffproducto = ((v2basePropia.x * v2baseOtra.x) + (v2basePropia.y * v2baseOtra.y));
                // The angle is the acos of the dot product of the two base directions, with the
                // neighbour's direction reversed. Straight continuation gives a dot of -1, so 180
                // degrees, and a perpendicular join gives 90 degrees.
                pParedPropia.aAnguloQueForman.SetRadianes((float)Math.Acos((double)pffproducto));
            }
        }
        for (i = 0; (i < GetNumParedesDerechas()); i += 1)
        {
            pParedPropia = GetParedDer(i);
            m_aListaParedesDer[i].pParedGemela = CalculaParedGemela(this, m_aListaParedesDer[i], false);
            pParedOtra = m_aListaParedesDer[i].pParedGemela;
            pFachada = pParedPropia.pDestFachada;
            if ((pFachada != null) && (pParedOtra != null))
            {
                GetBaseFachada(ref pvbase0, ref pvbase1);
                pFachada.GetBaseFachada(ref pvbaseOtra0, ref pvbaseOtra1);
                // For a right connection the x offset is this wall's own base right corner in its
                // local frame, with y cleared.
                GetMapaFachada().Mundo3D2Local2D(pvbase1, ref v2DifX);
                v2DifX.y = 0;
                v2DifZ = new TVector2(0, ((pParedPropia.p0.z - pvbase0.z) + (pvbaseOtra0.z - pParedOtra.p0.z)));
                GlobalMembers.AddVector(ref pParedPropia.v2DifSisRef, v2DifX, v2DifZ);
                pFachada.GetNormal().SinCos(out pfcos0, out pfsin0);
                GetNormal().SinCos(out pfcos1, out pfsin1);
                v2vec0 = new TVector2(pfsin0, pfcos0);
                v2vec1 = new TVector2(pfsin1, pfcos1);
                pfXprodvect = ((v2vec1.x * v2vec0.y) - (v2vec0.x * v2vec1.y));
                pParedPropia.bConexionConcava = (pfXprodvect < 0);
                CalcVectorBaseNormalizado(ref v2baseAux);
                pFachada.CalcVectorBaseNormalizado(ref v2baseOtra);
                v2basePropia.x = -(v2baseAux.x);
                v2basePropia.y = -(v2baseAux.y);
                pffproducto = ((v2basePropia.x * v2baseOtra.x) + (v2basePropia.y * v2baseOtra.y));
                pParedPropia.aAnguloQueForman.SetRadianes((math.acos(pffproducto)));
            }
        }
    }
    /// <summary>
    /// For example, points (0,0,0), (10,0,0), (10,0,8) and (0,0,8) give the centroid (5,0,4).
    /// </summary>
    private void CalculaCentroide()
    {
        uint i;

        if (m_paPuntos != null)
        {
            m_vec3Centroide = TVector3.Zero;
            for (i = 0; (i < m_uNumPuntos); i += 1)
            {
                GlobalMembers.AddVector(ref m_vec3Centroide, m_vec3Centroide, m_paPuntos[i]);
            }
            GlobalMembers.ScaleVector(ref m_vec3Centroide, m_vec3Centroide, (1.0f / m_uNumPuntos));
        }
    }
    /// <summary>
    /// The base angle is taken from the raw XY base vector. The normal is (dy, -dx) of the
    /// normalised XY base, at the base angle minus 90 degrees, and the antinormal is its opposite
    /// at plus 90 degrees. For example, a base of (10,0) gives a normal of (0,-1).
    /// </summary>
    private void CalculaNormal()
    {
        TAngulo angulatribase;
        TVector3 trib;

        angulatribase = new TAngulo();
        trib = new TVector3();

        if (m_paPuntos != null)
        {
            GlobalMembers.SubVector(ref trib, m_paPuntos[1], m_paPuntos[0]);
            angulatribase.SetFromVector(trib.x, trib.y);
            trib.z = 0;
            GlobalMembers.NormalizeVector(ref trib);
            m_v2VectorNormal = new TVector2(trib.y, -trib.x);
            m_v2VectorAntiNormal = new TVector2(-trib.y, trib.x);
            m_aAntiNormal.SetSuma(angulatribase, TAngulo.c_90_Ang);
            m_aNormal.SetResta(angulatribase, TAngulo.c_90_Ang);
        }
    }
    /// <summary>
    /// Returns 0 when the entry is filled. VALLA needs a CBicho found by token and CANALON a cable
    /// found by token, while SALIDA needs nothing. An unknown type is stored as NINGUNO and returns
    /// 1. The file's ARISTA is a polygon edge index stored minus 2, so ARISTA 3 becomes roof edge
    /// 1, from point 3 to point 4.
    /// </summary>
    private int RellenaEntradaElementoTejado(CFachada.TElementoTejado pDestElementoTejado, string pTipoElemento, string pElemento, uint uArista)
    {
        var resultado = 1;
        CBicho poElementoBicho;
        CCable poElementoCable;

        if ((pDestElementoTejado != null) && (pTipoElemento != null) && (pElemento != null))
        {
            if (Base.EqualString(pTipoElemento, "VALLA"))
            {
                pDestElementoTejado.enmTipoElementoEnTejado = TTipoElementoEnTejado.ELEMENTO_VALLA;
            }
            else if (Base.EqualString(pTipoElemento, "CANALON"))
            {
                pDestElementoTejado.enmTipoElementoEnTejado = TTipoElementoEnTejado.ELEMENTO_CANALON;
            }
            else if (Base.EqualString(pTipoElemento, "SALIDA"))
            {
                pDestElementoTejado.enmTipoElementoEnTejado = TTipoElementoEnTejado.ELEMENTO_SALIDA;
            }
            else
            {
                pDestElementoTejado.enmTipoElementoEnTejado = TTipoElementoEnTejado.ELEMENTO_NINGUNO;
            }
            switch (pDestElementoTejado.enmTipoElementoEnTejado)
            {
                case TTipoElementoEnTejado.ELEMENTO_VALLA:
                    poElementoBicho = Globals.g_pMundo.GetBichoPorToken(pElemento, true);
                    if (poElementoBicho != null)
                    {
                        pDestElementoTejado.uAristaTejadoEnLaQueEsta = (uArista - 2u);
                        pDestElementoTejado.pElementoDelTejado = poElementoBicho;
                        resultado = 0;
                    }
                    break;
                case TTipoElementoEnTejado.ELEMENTO_CANALON:
                    poElementoCable = Globals.g_pMundo.FindCablePorToken(pElemento);
                    if (poElementoCable != null)
                    {
                        pDestElementoTejado.uAristaTejadoEnLaQueEsta = (uArista - 2u);
                        pDestElementoTejado.pElementoDelTejado = poElementoCable;
                        resultado = 0;
                    }
                    break;
                case TTipoElementoEnTejado.ELEMENTO_SALIDA:
                    pDestElementoTejado.uAristaTejadoEnLaQueEsta = (uArista - 2u);
                    pDestElementoTejado.pElementoDelTejado = null;
                    resultado = 0;
                    break;
            }
        }
        return resultado;
    }
    /// <summary>
    /// Roof edges run from point 2 to point n-1, which makes n-3 of them, so only indices below n-3
    /// are searched. The first match wins, and the outputs stay unchanged when nothing matches.
    /// </summary>
    private void CalcElementoAristaTejado(uint i, ref TTipoElementoEnTejado pEnmTipoElementoEnTejado, ref object ppElementoEnTejado)
    {
        uint j;
        var encontrado = false;
        if (i < (m_uNumPuntos - 3))
        {
            for (j = 0; (!encontrado && (j < m_uNumElementosTejado)); j += 1)
            {
                if (m_paElementosTejado[j].uAristaTejadoEnLaQueEsta == i)
                {
                    pEnmTipoElementoEnTejado = m_paElementosTejado[j].enmTipoElementoEnTejado;
                    ppElementoEnTejado = m_paElementosTejado[j].pElementoDelTejado;
                    encontrado = true;
                }
            }
        }
    }
    /// <summary>
    /// Trusts the CBicho's own wall reference rather than searching m_ListaBichosQuePoseo.
    /// </summary>
    private bool TengoAlBicho(CBicho pBicho)
    {
        var resultado = false;
        if (pBicho != null)
        {
            resultado = (pBicho.GetFachadaEnLaQueEsta() == this);
        }
        return resultado;
    }
    /// <summary>
    /// Stops at the first TPB_PUERTA. It reuses the shared iterator and ends it before returning.
    /// </summary>
    private bool HayAlgunaPuerta(CLinkedListPtr<CBicho> pListaBichos)
    {
        var resultado = false;
        if (pListaBichos != null)
        {
            m_CBicho_Iter.Init(pListaBichos, true);
            while (!resultado && !m_CBicho_Iter.IsAtEnd)
            {
                CBicho cBicho = (CBicho)m_CBicho_Iter;
                resultado = ((cBicho != null) && (cBicho.GetTipoBicho() == TipoBicho.TPB_PUERTA));
                if (!resultado)
                {
                    m_CBicho_Iter++;
                }
            }
            m_CBicho_Iter.End();
        }
        return resultado;
    }
    /// <summary>
    /// Searches right connections before left ones, comparing neighbours by id. It returns null
    /// when no connection points to pDestFachada.
    /// </summary>
    public static TParedFachada GetParedComun(CFachada pSrcFachada, CFachada pDestFachada)
    {
        TParedFachada resultado = null;
        if (pSrcFachada != null && pDestFachada != null)
        {
            for (uint i = 0; resultado == null && i < pSrcFachada.GetNumParedesDerechas(); i += 1)
            {
                if (pSrcFachada.GetParedDer(i).pDestFachada.GetId() == pDestFachada.GetId())
                {
                    resultado = pSrcFachada.GetParedDer(i);
                }
            }
            for (uint j = 0; resultado == null && j < pSrcFachada.GetNumParedesIzquierdas(); j += 1)
            {
                if (pSrcFachada.GetParedIz(j).pDestFachada.GetId() == pDestFachada.GetId())
                {
                    resultado = pSrcFachada.GetParedIz(j);
                }
            }
        }
        return resultado;
    }
    /// <summary>
    /// pDestOtro starts as a copy of the original pDest. pDest is pulled 12 units back along this
    /// wall's base, away from the connected side, and 12 units off the wall. pDestOtro is pushed 12
    /// units into the neighbour and 12 units off it. For example, a base from (0,0,0) to (10,0,0)
    /// with a right connection moves (10,0,5) to (-2,-12,5).
    /// </summary>
    private static void CorrigePuntoEnParedSiHayCambioDeFachada(ref TVector3 pDest, CFachada pSrcFachada, ref TVector3 pDestOtro, CFachada pDestFachada, bool bConexionDerecha)
    {
        TVector3 sp0;
        TVector3 sp1;
        TVector3 v;
        sp0 = default;
        sp1 = default;
        v = default;
        pDestOtro = pDest;
        pSrcFachada.GetBaseFachada(ref sp0, ref sp1);
        if (bConexionDerecha)
        {
            GlobalMembers.SubVector(ref v, sp0, sp1);
        }
        else
        {
            GlobalMembers.SubVector(ref v, sp1, sp0);
        }
        GlobalMembers.NormalizeVector(ref v);
        GlobalMembers.ScaleVector(ref v, v, 12f);
        var v2 = new TVector2((sp1.y - sp0.y), -(sp1.x - sp0.x));
        GlobalMembers.NormalizeVector(ref v2);
        GlobalMembers.ScaleVector(ref v2, v2, 12f);
        pDest.x += v.x + v2.x;
        pDest.y += v.y + v2.y;
        pDest.z = pDest.z + v.z;
        pDestFachada.GetBaseFachada(ref sp0, ref sp1);
        if (bConexionDerecha)
        {
            GlobalMembers.SubVector(ref v, sp1, sp0);
        }
        else
        {
            GlobalMembers.SubVector(ref v, sp0, sp1);
        }
        GlobalMembers.NormalizeVector(ref v);
        GlobalMembers.ScaleVector(ref v, v, 12f);
        v2 = new TVector2((sp1.y - sp0.y), -(sp1.x - sp0.x));
        GlobalMembers.NormalizeVector(ref v2);
        GlobalMembers.ScaleVector(ref v2, v2, 12f);
        pDestOtro.x += v.x + v2.x;
        pDestOtro.y += v.y + v2.y;
        pDestOtro.z = pDestOtro.z + v.z;
    }
    /// <summary>
    /// For a left wall, looks through the neighbour's right walls for the one whose pDestFachada is
    /// the source wall (by reference), and the other way round for a right wall. It returns null
    /// until the neighbour's links are resolved.
    /// </summary>
    private static TParedFachada CalculaParedGemela(CFachada pFachadaFuente, TParedFachada pParedFuente, bool bEsLaIzquierda)
    {
        uint i;
        TParedFachada pSalida = null;
        if (pFachadaFuente != null && pParedFuente != null && pParedFuente.pDestFachada != null)
        {
            if (bEsLaIzquierda)
            {
                for (i = 0; (pSalida == null && i < pParedFuente.pDestFachada.GetNumParedesDerechas()); i += 1)
                {
                    if (pParedFuente.pDestFachada.GetParedDer(i) != null && pParedFuente.pDestFachada.GetParedDer(i).pDestFachada == pFachadaFuente)
                    {
                        pSalida = pParedFuente.pDestFachada.GetParedDer(i);
                    }
                }
            }
            else
            {
                for (i = 0; (pSalida == null && i < pParedFuente.pDestFachada.GetNumParedesIzquierdas()); i += 1)
                {
                    if (pParedFuente.pDestFachada.GetParedIz(i) != null && pParedFuente.pDestFachada.GetParedIz(i).pDestFachada == pFachadaFuente)
                    {
                        pSalida = pParedFuente.pDestFachada.GetParedIz(i);
                    }
                }
            }
        }
        return pSalida;
    }
}
