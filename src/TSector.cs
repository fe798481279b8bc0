/*
 * Models one polygonal map sector: a ring of walls, an XY bounding box, a height plane, a 32-bit
 * flag word, terrain codes, zone membership, mine count, a packed current vector and visit marks.
 * Geometry queries such as PuntoEnSector, GetAltura and SiIntersecaOtroSector read m_paParedes,
 * MinX..MaxY and EcuacionPlano, so these must be filled in after Init and before any query. Visit
 * state is a number copied from the owning CMapa and compared with the map's current one.
 * CalcSectoresBajoSuperpuesto uses these marks as a shared exclusion set while it searches
 * neighbouring and overlaid sectors. Path groups and avoidable entities hang off dynamic sets that
 * BorraTramos and End drop.
 */
using Unity.Mathematics;
using UnityEngine;

public class TSector
{
    /// <summary> Bits of a sector's flags (GetFlags: EsSuperpuesto 0x8, EstaCubierto 0x100000). </summary>
    public enum TSECTOR_FLAG
    {
        FLAG_SECTOR_SUPERPUESTO = 0x8,
        FLAG_SECTOR_CUBIERTO = 0x100000,
    }
    /// <summary> Kinds of terrain (GetTipoTerreno) a character swims in. </summary>
    public enum TTerrenosVarios
    {
        T_TERRENO_AGUA_PROFUNDA = 2,
        T_TERRENO_SUBMARINO = 4,
    }
    // --- Private helpers ---
    private class _NombreFlagsSector
    {
        public readonly string pszLit;
        public uint uVal;
        public _NombreFlagsSector(string aName, uint someFlags) { pszLit = aName; uVal = someFlags; }
    }

    /// <summary>
    /// Only these five names resolve, and any other name yields 0 with error 1. The values match
    /// the bits tested by EsTransitable, EsOclusor, VistaDibujable (inverted), EsSoloAgachado and
    /// EsOclusorExplosiones.
    /// </summary>
    private static _NombreFlagsSector[] st_NombreFlagsSector = new _NombreFlagsSector[]
    {
        new _NombreFlagsSector("TRANSITABLE", 0x1u),
        new _NombreFlagsSector("OCLUSOR", 0x2u),
        new _NombreFlagsSector("NOVISTAS", 0x10u),
        new _NombreFlagsSector("SOLOAGACHADO", 0x20u),
        new _NombreFlagsSector("OCLUSOREXPLOS", 0x40u),
    };

    /// <summary>
    /// Quadrant successor tables for PuntoEnSector, indexed by GetCuadrante's numbering.
    /// SiguienteCuadranteClock steps 0→1→3→2→0, which is the order of increasing angle (+x+y, -x+y,
    /// -x-y, +x-y). SiguienteCuadranteAntiClock steps the reverse way.
    /// </summary>
    private static int[] SiguienteCuadranteClock = { 1, 3, 0, 2 };
    private static int[] SiguienteCuadranteAntiClock = { 2, 0, 3, 1 };

    // --- Member fields ---
    private TMapaZonas m_Zonas = new TMapaZonas();

    public CDynamicSet<TAlgoEsquivable> m_pEntesEsquivables;
    public CDynamicSet<TInfoGrupoTramos> m_pGruposTramos;
    public CDynamicSet<TConectividadValla> m_pConectividadesPorValla;
    private TVector3 m_vCentroide;
    /// <summary>
    /// Walls in ring order: wall i ends where wall i+1 starts, and the last wall closes onto wall
    /// 0. PuntoEnSector, RecalculaCentroide, SiIntersecaOtroSector and the next/previous helpers
    /// all depend on that order. Init sets this to null, so it must be assigned before any wall is
    /// read.
    /// </summary>
    public TPared[] m_paParedes;

    /// <summary>
    /// XY bounds, inclusive. PuntoEnSector and PuntoEnSectorExtricto reject any point outside them
    /// before walking the walls, so they must enclose every vertex or points inside the polygon are
    /// missed.
    /// </summary>
    public float MinX, MaxX, MinY, MaxY;

    private CBicho m_pTransfer;
    /// <summary>
    /// Visit numbers copied from the map's counters. A sector counts as visited only while its
    /// stored number equals the map's current one.
    /// </summary>
    public uint m_uNumeroVisita;
    public uint m_uNumeroVisitaExtra;
    private uint m_uFlags;
    public uint m_uIdentificador;
    private CMapa m_pMapa;

    private ushort m_uNumParedes;
    public ushort m_uNumMinas;

    /// <summary>
    /// Packed current: the low 6 bits hold the direction in 64 steps of 5.625 degrees, and the top
    /// 2 bits hold an intensity from 0 to 3. See GetVelCorriente and SetVelCorriente.
    /// </summary>
    private byte m_VelCorriente;

    /// <summary>
    /// Height plane coefficients, giving z = [0]*x + [1]*y + [2]. When the horizontal bit 0x4 is
    /// set, only [2] is read.
    /// </summary>
    public float[] EcuacionPlano = new float[3];

    private byte m_uTipoTerreno;
    private byte m_uTipoTerrenoGrafico;
    private bool m_bVisible;

    public bool m_waterBodgeFlag;

    public TSector() { }

    /// <summary>
    /// Resets counters, zones, the transfer creature, the current and visit marks, and stores the
    /// map, identifier and wall count. The wall array and the group, avoidable and fence sets are
    /// left null, so the caller must attach walls before using any geometry method.
    /// </summary>
    public int Init(uint uNumPar, CMapa pMapa, uint uIdent)
    {
        m_pTransfer = null;
        m_bVisible = false;
        m_Zonas.Bloque[0] = m_Zonas.Bloque[1] = m_Zonas.Bloque[2] = m_Zonas.Bloque[3] = 0;
        m_uNumeroVisita = 0;
        m_uNumeroVisitaExtra = 0;
        m_uNumMinas = 0;
        m_pMapa = pMapa;
        m_uIdentificador = uIdent;
        m_uNumParedes = (ushort)uNumPar;
        m_paParedes = null;
        m_pGruposTramos = null;
        m_pEntesEsquivables = null;
        m_pConectividadesPorValla = null;
        m_VelCorriente = 0;
        if (m_paParedes == null) return 1;
        return 0;
    }

    /// <summary>
    /// Drops the fence connectivity set, then the path groups, avoidable entities and per-wall
    /// passable segments via BorraTramos. Walls must still be attached, because BorraTramos indexes
    /// them.
    /// </summary>
    public void End()
    {
        m_pConectividadesPorValla = null;
        BorraTramos();
    }

    /// <summary>
    /// Makes the sector flat at fAltura. The plane becomes constant and both wall ends are set to
    /// that height. Each wall's fSaltoMaximo is then recomputed against its twin as the larger of
    /// the two end height gaps. For example, height 2 against a twin with Z0 = 1.5 and Z1 = 3 gives
    /// max(0.5, 1) = 1.
    /// </summary>
    public void ChangeAltura(float fAltura)
    {
        EcuacionPlano[0] = 0.0f;
        EcuacionPlano[1] = 0.0f;
        EcuacionPlano[2] = fAltura;
        int iNumPar = GetNumParedes();
        for (int i = 0; i < iNumPar; i++)
        {
            TPared pPar = GetPared((uint)i);
            pPar.Z0 = fAltura;
            pPar.Z1 = fAltura;
            TPared pPared = pPar.GetGemela();
            // The twin's heights are not changed here, but it receives the same jump value so both
            // sides of the shared edge agree.
            if (pPared != null)
            {
                float DeltaAlt0 = math.abs(pPar.Z0 - pPared.Z0);
                float DeltaAlt1 = math.abs(pPar.Z1 - pPared.Z1);
                pPar.fSaltoMaximo = math.max(DeltaAlt0, DeltaAlt1);
                pPared.fSaltoMaximo = pPar.fSaltoMaximo;
            }
            else
                pPar.fSaltoMaximo = 1e8f;
        }
    }

    public float GetMinX() { return MinX; }
    public float GetMaxX() { return MaxX; }
    public float GetMinY() { return MinY; }
    public float GetMaxY() { return MaxY; }

    public bool GetEstaEnZona(uint uZon) { return TMapaZonas.ZonaActivada(m_Zonas, uZon); }
    public bool GetEstaEnZona(uint uZon, int iEsc) { return (GetIndiceEscenario() == iEsc && GetEstaEnZona(uZon)); }
    public void SetEstaEnZona(uint uZon) { TMapaZonas.ActivaZona(m_Zonas, uZon); }

    public void SetZonaSiEstasEnPoly(int iZona, CPolygonRegion2 pPoly)
    {
        CPolygonRegion2 Actual = new CPolygonRegion2();
        Actual.Init(GetNumParedes());
        for (uint i = 0; i < GetNumParedes(); i++)
            Actual.SetVertex(i, GetPared(i).pV0.Coords);
        Actual.CalcNormals();
        if (Actual.Intersects(pPoly))
            SetEstaEnZona((uint)iZona);
    }

    public TMapaZonas GetpZonas() { return m_Zonas; }

    public CMapa GetMapa() { return m_pMapa; }
    public int GetIndiceEscenario() { return Globals.g_pMundo.GetMundoSectores().GetIndiceMapa(GetMapa()); }
    public TVector3 GetCentroide() { return m_vCentroide; }
    public void SetCentroide(TVector3 Centr) { m_vCentroide = Centr; }

    /// <summary>
    /// Averages the start vertex of every wall in XY. Z is the plane height at each vertex, so on a
    /// sloped sector the centroid lies on the plane. With zero walls, the final scale is 1/0 times
    /// a zero sum, which gives NaN components.
    /// </summary>
    public void RecalculaCentroide()
    {
        GlobalMembers.SetVector(ref m_vCentroide, 0, 0, 0);
        uint uNumVerts = GetNumVertices();
        TPared[] paParedes = GetParedes();
        int idx = 0;
        while (uNumVerts > 0)
        {
            float x = paParedes[idx].GetCoordInicial().x;
            float y = paParedes[idx].GetCoordInicial().y;
            m_vCentroide.x += x;
            m_vCentroide.y += y;
            m_vCentroide.z += GetAlturaUnsafe(x, y);
            idx++; uNumVerts--;
        }
        GlobalMembers.ScaleVector(ref m_vCentroide, m_vCentroide, 1.0f / GetNumVertices());
    }

    /// <summary>
    /// Moves pPos in XY toward the centroid, leaving z as it is. When the value from Dist2VectorXY
    /// is at least 0.2, the step length is 0.2. Otherwise the step is half that value: for example,
    /// 0.1 gives a step of 0.05, so repeated calls converge rather than overshoot.
    /// </summary>
    public void TiraHaciaCentroide(ref TVector3 pPos)
    {
        float fDist = GlobalMembers.Dist2VectorXY(pPos, this.m_vCentroide);
        TVector2 Dir = new TVector2();
        Dir.x = this.m_vCentroide.x - pPos.x;
        Dir.y = this.m_vCentroide.y - pPos.y;
        GlobalMembers.NormalizeVector(ref Dir);
        if (fDist >= 0.2f)
            GlobalMembers.ScaleVector(ref Dir, Dir, 0.2f);
        else
            GlobalMembers.ScaleVector(ref Dir, Dir, fDist * 0.5f);
        pPos.x += Dir.x;
        pPos.y += Dir.y;
    }

    /// <summary>
    /// Performs the same steps as TiraHaciaCentroide.
    /// </summary>
    public void TiraHaciaCentroideSafe(ref TVector3 pPos)
    {
        float fDist = GlobalMembers.Dist2VectorXY(pPos, this.m_vCentroide);
        TVector2 Dir = new TVector2();
        Dir.x = this.m_vCentroide.x - pPos.x;
        Dir.y = this.m_vCentroide.y - pPos.y;
        GlobalMembers.NormalizeVector(ref Dir);
        if (fDist >= 0.2f)
            GlobalMembers.ScaleVector(ref Dir, Dir, 0.2f);
        else
            GlobalMembers.ScaleVector(ref Dir, Dir, fDist * 0.5f);
        pPos.x += Dir.x;
        pPos.y += Dir.y;
    }

    public void SetTipoTerreno(uint utt) { m_uTipoTerreno = (byte)utt; }
    public uint GetTipoTerreno() { return m_uTipoTerreno; }
    public void SetTipoTerrenoGrafico(uint uttg) { m_uTipoTerrenoGrafico = (byte)uttg; }
    public uint GetTipoTerrenoGrafico() { return m_uTipoTerrenoGrafico; }
    public uint GetIdentificador() { return m_uIdentificador; }

    public int GetIdGrupo(TVector3 Pos) { return GetIdGrupo(new TVector2(Pos.x, Pos.y)); }
    /// <summary>
    /// Returns the id of the first path group whose restriction segments all have Pos strictly on
    /// their left side. A group with no restriction array matches any point. The result is -1 when
    /// no group matches or the group set is null.
    /// </summary>
    public int GetIdGrupo(TVector2 Pos)
    {
        int iRes = -1;
        if (this.m_pGruposTramos != null)
        {
            for (uint j = 0; j < this.m_pGruposTramos.Cuenta() && iRes == -1; ++j)
            {
                bool en = false;
                TInfoGrupoTramos Info = this.m_pGruposTramos.GetpElem((int)j);
                TSegmento2[] pRestricciones = Info.pRestricciones;
                if (pRestricciones != null)
                {
                    en = true; int idx = 0;
                    for (uint i = 0; i < Info.uNumRestricciones && en; ++i, ++idx)
                    {
                        TVector2 Dir1 = new TVector2();
                        GlobalMembers.SubVector(ref Dir1, pRestricciones[idx].P1, pRestricciones[idx].P0);
                        TVector2 Dir2 = new TVector2();
                        GlobalMembers.SubVector(ref Dir2, Pos, pRestricciones[idx].P0);
                        // This is the 2D cross product of (P1-P0) and (Pos-P0). With P0 = (0,0),
                        // P1 = (1,0) and Pos = (0.5,1) it is 1, so the point is inside. A point
                        // exactly on the segment gives 0 and fails, and the loop stops at the
                        // first failing restriction.
                        en = ((-Dir1.y * Dir2.x) + (Dir1.x * Dir2.y) > 0);
                    }
                }
                else
                    en = true;
                if (en)
                    iRes = (int)Info.uIdGrupo;
            }
        }
        return iRes;
    }

    public void SetVisible(bool bVis) { m_bVisible = bVis; }
    public bool GetVisible() { return m_bVisible; }

    public ushort GetNumParedes() { return m_uNumParedes; }
    public ushort GetNumVertices() { return m_uNumParedes; }
    public TPared GetPared(uint uIndice) { return m_paParedes[(int)uIndice]; }
    public TPared[] GetParedes() { return m_paParedes; }

    /// <summary>
    /// Finds a wall by reference. A wall that isn't in this sector also returns 0, which cannot be
    /// told apart from wall 0.
    /// </summary>
    public int GetNumPared(TPared pPared)
    {
        for (int i = 0; i < m_paParedes.Length; i++)
            if (pPared == m_paParedes[i]) return i;
        return 0;
    }

    /// <summary>
    /// Uses ring order: if Vertice is Pared's end vertex, the other wall at that vertex is the next
    /// one (wrapping to wall 0). Otherwise the previous one is returned, wrapping to the last wall.
    /// </summary>
    public TPared EncuentraOtraParedConVertice(TPared Pared, TVertice Vertice)
    {
        TPared retVal = null;
        ushort idxPar = (ushort)GetNumPared(Pared);
        if (Pared.GetFinal() == Vertice)
        {
            if (idxPar < GetNumParedes() - 1) retVal = GetPared((uint)(idxPar + 1));
            else retVal = GetPared(0);
        }
        else if (idxPar > 0) retVal = GetPared((uint)(idxPar - 1));
        else retVal = GetPared((uint)(GetNumParedes() - 1));
        return retVal;
    }

    /// <summary>
    /// Returns the first wall whose other side is pSector, or null if none is. EsAdyacenteA runs
    /// the same test but only reports whether such a wall exists.
    /// </summary>
    public TPared EncuentraParedAlSector(TSector pSector)
    {
        TPared pParRes = null;
        TPared[] paParedes = GetParedes();
        int i = 0;
        for (uint j = 0; j < GetNumParedes() && pParRes == null; ++j, ++i)
            if (paParedes[i].GetOtroSector() == pSector) pParRes = paParedes[i];
        return pParRes;
    }

    public bool EsAdyacenteA(TSector pSector)
    {
        bool Adyacente = false;
        TPared[] paParedes = GetParedes();
        int i = 0;
        for (uint j = 0; j < GetNumParedes() && !Adyacente; ++j, ++i)
            Adyacente = paParedes[i].GetOtroSector() == pSector;
        return Adyacente;
    }

    /// <summary>
    /// Wraps from the last wall back to wall 0. GetAnteriorPared wraps the other way, from wall 0
    /// to the last wall.
    /// </summary>
    public TPared GetSiguientePared(TPared pPared)
    {
        uint idxPar = (uint)GetNumPared(pPared);
        if (idxPar == (long)GetNumParedes() - 1) return GetPared(0);
        else return GetPared(idxPar + 1);
    }

    public TPared GetAnteriorPared(TPared pPared)
    {
        uint idxPar = (uint)GetNumPared(pPared);
        if (idxPar == 0) return GetPared((uint)(GetNumParedes() - 1));
        else return GetPared(idxPar - 1);
    }

    public void ActivaFlags(uint uActiv) { m_uFlags |= uActiv; }
    public void DesactivaFlags(uint uDesactiv) { m_uFlags &= ~uDesactiv; }
    public void SetFlags(uint uFlags) { m_uFlags = uFlags; }
    public uint GetFlags() { return m_uFlags; }

    public bool EsTransitable() { return (m_uFlags & 0x1u) != 0; }
    public bool EsProximamenteIntransitable() { return (m_uFlags & 0x20000000u) != 0; }
    public bool EstaFueraDeMundo() { return (m_uFlags & 0x200000u) != 0; }
    public bool EsSuperpuesto() { return (m_uFlags & 0x8u) != 0; }
    public bool EstaCubierto() { return (m_uFlags & 0x100000u) != 0; }
    public bool EsHorizontal() { return (m_uFlags & 0x4u) != 0; }
    public bool EsSoloAgachado() { return (m_uFlags & 0x20u) != 0; }
    public bool EsOclusor() { return (m_uFlags & 0x2u) != 0; }
    public bool EsOclusorExplosiones() { return (m_uFlags & 0x40u) != 0; }
    public bool EsEscalera() { return (m_uFlags & 0x200u) != 0; }
    public bool EsAlambrada() { return (m_uFlags & 0x800u) != 0; }
    public bool EsIntransitableVehiculos() { return (m_uFlags & 0x40000000u) != 0; }
    public bool EsSectorValla() { return (m_uFlags & 0x2000u) != 0; }
    public bool EsVallaOclusora() { return (m_uFlags & 0x4000u) != 0; }
    public bool EsSectorSombra() { return (m_uFlags & 0x8000u) != 0; }
    public bool EsAutoTransferPeatones() { return (m_uFlags & 0x800000u) != 0; }
    public bool EsAutoTransferVehiculos() { return (m_uFlags & 0x1000000u) != 0; }
    public bool EsIgnorableBusqueda() { return (m_uFlags & 0x4000000u) != 0; }
    public bool EsSectorPuertaInterior() { return (m_uFlags & 0x2000000u) != 0; }
    public bool TieneBichosEsquivables() { return (m_uFlags & 0x400000u) != 0; }
    public bool SoloAptoParaCanijos() { return (m_uFlags & 0x1000u) != 0; }
    public bool Ralentiza() { return (m_uFlags & 0x80u) != 0; }
    /// <summary>
    /// VistaDibujable and EsAcantiladoValido are inverted: they return true when their bit is
    /// clear.
    /// </summary>
    public bool VistaDibujable() { return (m_uFlags & 0x10u) == 0; }
    public bool DejanHuellas() { return (m_uFlags & 0x400u) != 0; }
    public bool EsEnterrable() { return (m_uFlags & 0x100u) != 0; }
    public bool EsHastaTecho() { return (m_uFlags & 0x10000u) != 0; }
    public bool EsCortina() { return (m_uFlags & 0x40000u) != 0; }
    public bool EsAcantiladoValido() { return (m_uFlags & 0x80000u) == 0; }
    public bool EstaFueraDelMapa() { return (m_uFlags & 0x20000u) != 0; }
    public bool TieneFarola() { return (m_uFlags & 0x8000000u) != 0; }
    public bool EsSectorColchoneta() { return (m_uFlags & 0x80000000u) != 0; }

    /// <summary>
    /// Terrain codes: 0 land, 1 snow, 2 deep water, 3 shore, 4 underwater. Shore counts as both
    /// aquatic and walkable.
    /// </summary>
    public bool EsTerrenoTierra() { return (GetTipoTerreno() == 0u); }
    public bool EsTerrenoNieve() { return (GetTipoTerreno() == 1u); }
    public bool EsTerrenoAguaProfunda() { return (GetTipoTerreno() == 2u); }
    public bool EsTerrenoOrilla() { return (GetTipoTerreno() == 3u); }
    public bool EsTerrenoSubmarino() { return (GetTipoTerreno() == 4u); }
    public bool EsTerrenoSeco() { return (EsTerrenoTierra() || EsTerrenoNieve()); }
    public bool EsTerrenoAcuatico() { return (EsTerrenoOrilla() || EsTerrenoSubmarino() || EsTerrenoAguaProfunda()); }
    public bool EsTerrenoExclusivamenteAcuatico() { return (EsTerrenoSubmarino() || EsTerrenoAguaProfunda()); }
    public bool EsTerrenoCaminable() { return (EsTerrenoOrilla() || EsTerrenoSeco()); }
    /// <summary>
    /// Matches codes 2 and 3 (deep water and shore). This is a different set from
    /// EsTerrenoExclusivamenteAcuatico, which matches 2 and 4.
    /// </summary>
    public bool IsWaterSector() { return m_uTipoTerreno == 2 || m_uTipoTerreno == 3; }

    public void SetVisitado() { m_uNumeroVisita = m_pMapa.GetNumVisita(); }
    public bool EstaVisitado() { return (m_uNumeroVisita == m_pMapa.GetNumVisita()); }

    /// <summary>
    /// Stamps the map's current visit number on the first group with this id and does nothing if no
    /// group has it. m_pGruposTramos must be non-null here, unlike in GetIdGrupo.
    /// </summary>
    public void SetVisitadoGrupo(int iIdGrupo)
    {
        bool Done = false;
        int idx = 0;
        for (int i = 0; i < m_pGruposTramos.Cuenta() && !Done; ++i, ++idx)
        {
            TInfoGrupoTramos Info = m_pGruposTramos.GetElem(i);
            if ((int)Info.uIdGrupo == iIdGrupo)
            {
                Done = true;
                Info.uNumVisita = m_pMapa.GetNumVisita();
            }
        }
    }

    /// <summary>
    /// True only when a group with this id exists and its stamp equals the map's current visit
    /// number. It needs the same non-null group set as SetVisitadoGrupo.
    /// </summary>
    public bool EstaVisitadoGrupo(int iIdGrupo)
    {
        bool res = false;
        bool Done = false;
        int idx = 0;
        for (int i = 0; i < m_pGruposTramos.Cuenta() && !Done; ++i, ++idx)
        {
            TInfoGrupoTramos Info = m_pGruposTramos.GetElem(i);
            if ((int)Info.uIdGrupo == iIdGrupo)
            {
                Done = true;
                res = (Info.uNumVisita == m_pMapa.GetNumVisita());
            }
        }
        return res;
    }

    public void SetVisitadoExtra() { m_uNumeroVisitaExtra = m_pMapa.GetNumVisitaExtra(); }
    public bool EstaVisitadoExtra() { return (m_uNumeroVisitaExtra == m_pMapa.GetNumVisitaExtra()); }

    /// <summary>
    /// Walls must be attached, since every wall is indexed to clear its passable segment set.
    /// </summary>
    public void BorraTramos()
    {
        m_pEntesEsquivables = null;
        m_pGruposTramos = null;
        for (uint i = 0; i < GetNumParedes(); i++)
        {
            TPared pPar = GetPared(i);
            if (pPar.pConjuntoTramosPasables != null)
                pPar.pConjuntoTramosPasables = null;
        }
    }

    /// <summary>
    /// Tests containment by collecting which quadrants, centred on Punto, the ring of vertices
    /// passes through. Each vertex vector sets bit (1 &lt;&lt; quadrant), and the point counts as
    /// inside once all four bits are set, giving 15. Walking stops as soon as 15 is reached.
    /// </summary>
    public bool PuntoEnSector(TVector2 Punto)
    {
        int iCuadrantes = 0;
        if (Punto.x >= MinX && Punto.x <= MaxX && Punto.y >= MinY && Punto.y <= MaxY)
        {
            TPared[] paParedes = GetParedes();
            int idxPar = 0;
            TVector2 VectActual = new TVector2(), VectSig = new TVector2();
            GlobalMembers.SubVector(ref VectActual, paParedes[idxPar].GetCoordInicial(), Punto);
            int iNumCuadrante = GetCuadrante(VectActual);
            iCuadrantes = (1 << iNumCuadrante);
            for (int i = GetNumParedes(); i > 0 && iCuadrantes != 15; --i)
            {
                GlobalMembers.SubVector(ref VectSig, paParedes[idxPar].GetCoordFinal(), Punto);
                if (VectSig.x == 0.0f && VectSig.y == 0.0f)
                { iCuadrantes = 15; break; } // PorqueEsIgualAlgunVertice
                int iCuadranteSig = GetCuadrante(VectSig);
                iCuadrantes |= (1 << iCuadranteSig);
                if (iCuadrantes != 15)
                {
                    // An XOR of 3 means the two vertices sit in diagonally opposite quadrants (0
                    // and 3, or 1 and 2). The edge between them must pass through one of the other
                    // two quadrants, and the sign of the cross product picks which one.
                    if ((iNumCuadrante ^ iCuadranteSig) == 3)
                    {
                        int iCuadranteForzado;
                        // A non-negative cross product means VectSig lies counter-clockwise of
                        // VectActual. For example, actual (2,1) in quadrant 0 and next (-1,-2) in
                        // quadrant 3 give -3, so SiguienteCuadranteAntiClock[0] = 2 is added. That
                        // edge does pass through +x,-y.
                        if (VectActual.x * VectSig.y >= VectSig.x * VectActual.y)
                            iCuadranteForzado = SiguienteCuadranteClock[iNumCuadrante];
                        else
                            iCuadranteForzado = SiguienteCuadranteAntiClock[iNumCuadrante];
                        iCuadrantes |= (1 << iCuadranteForzado);
                    }
                    if (iCuadrantes != 15)
                    {
                        // The end of this wall becomes the start of the next, following the ring
                        // order of m_paParedes.
                        VectActual = VectSig;
                        iNumCuadrante = iCuadranteSig;
                        idxPar++;
                    }
                }
            }
        }
        return (iCuadrantes == 15);
    }

    public bool PuntoEnSector(TVector3 vPunto)
    {
        TVector2 Punto = new TVector2(vPunto.x, vPunto.y);
        return PuntoEnSector(Punto);
    }

    public bool PuntoEnSector(float x, float y)
    {
        TVector2 Punto = new TVector2(x, y);
        return PuntoEnSector(Punto);
    }

    /// <summary>
    /// Like PuntoEnSector, but a point that lands exactly on a vertex does not count as inside by
    /// that fact alone.
    /// </summary>
    public bool PuntoEnSectorExtricto(TVector2 Punto)
    {
        int puCoinciden = 0;
        return PuntoEnSectorExtricto(Punto, ref puCoinciden);
    }

    /// <summary>
    /// A coincident vertex sets no quadrant bit and is counted in uCoincidencias instead.
    /// puCoinciden returns the vertex index only when exactly one vertex coincides, and -1
    /// otherwise, including for points outside the bounding box.
    /// </summary>
    public bool PuntoEnSectorExtricto(TVector2 Punto, ref int puCoinciden)
    {
        int iCuadrantes = 0;
        uint uCoincidencias = 0;
        if ((Punto.x >= MinX) && (Punto.x <= MaxX) && (Punto.y >= MinY) && (Punto.y <= MaxY))
        {
            TPared[] paParedes = GetParedes();
            int idxPar = 0;
            TVector2 VectActual = new TVector2(), VectSig = new TVector2();
            GlobalMembers.SubVector(ref VectActual, paParedes[idxPar].GetCoordInicial(), Punto);
            int iNumCuadrante = GetCuadrante(VectActual);
            iCuadrantes = (1 << iNumCuadrante);
            for (int i = GetNumParedes(); i > 0 && iCuadrantes != 15; --i)
            {
                GlobalMembers.SubVector(ref VectSig, paParedes[idxPar].GetCoordFinal(), Punto);
                int iCuadranteSig = 0;
                if (VectSig.x != 0.0f || VectSig.y != 0.0f)
                {
                    iCuadranteSig = GetCuadrante(VectSig);
                    iCuadrantes |= (1 << iCuadranteSig);
                    if (iCuadrantes != 15 && (iNumCuadrante ^ iCuadranteSig) == 3)
                    {
                        int iCuadranteForzado;
                        if (VectActual.x * VectSig.y >= VectSig.x * VectActual.y)
                            iCuadranteForzado = SiguienteCuadranteClock[iNumCuadrante];
                        else
                            iCuadranteForzado = SiguienteCuadranteAntiClock[iNumCuadrante];
                        iCuadrantes |= (1 << iCuadranteForzado);
                    }
                }
                else
                {
                    uCoincidencias++;
                    // i starts at the wall count and drops by one per wall, so a hit on wall k's
                    // end vertex stores k+1. That is the index of the next wall's start, except
                    // that the last wall gives the wall count itself.
                    puCoinciden = GetNumParedes() - i + 1;
                }
                if (iCuadrantes != 15)
                {
                    VectActual = VectSig;
                    // After a coincidence, VectSig is the zero vector and quadrant 0 becomes the
                    // start of the next edge.
                    iNumCuadrante = iCuadranteSig;
                }
                idxPar++;
            }
        }
        if (uCoincidencias != 1) puCoinciden = -1;
        return (iCuadrantes == 15);
    }

    /// <summary>
    /// Returns true only if the two sectors share at least one vertex with exactly equal
    /// coordinates, and no walk from a shared vertex decided orientation -1. The first decision is
    /// final: 1 ends all loops, while -1 stops every later inner walk, so the result stays false.
    /// </summary>
    public bool NoDescartadoExtrictamente(TSector pOtroSector)
    {
        TSector pSector = this;
        TSector pOtro = pOtroSector;
        uint n1 = pSector.GetNumParedes();
        uint n2 = pOtro.GetNumParedes();
        int orientacion = 0; bool tieneComunes = false;
        for (uint i = 0; i < n1 && orientacion != 1; ++i)
        {
            for (uint j = 0; j < n2 && orientacion != 1; ++j)
            {
                TPared Par1 = pSector.GetPared(i), Par2 = pOtro.GetPared(j);
                TVector2 Dif = new TVector2();
                GlobalMembers.SubVector(ref Dif, Par1.GetCoordInicial(), Par2.GetCoordInicial());
                // For a shared vertex, this sector is walked forward (ii) and the other backward
                // (jj) from the neighbours of that vertex.
                if ((Dif.x == 0) && (Dif.y == 0))
                {
                    tieneComunes = true;
                    uint ii = (i + 1) % n1;
                    uint jj = (j + n2 - 1) % n2;
                    uint jkont; uint ikont;
                    // The start is offset by n1 so that later subtractions such as (ikont - 1)
                    // stay positive before the modulo.
                    for (ikont = ii + n1; (ikont % n1) != i && orientacion == 0; ikont++)
                    {
                        TVector2 C1 = pSector.GetPared(ikont % n1).GetCoordInicial();
                        for (jkont = jj + n2; (jkont % n2) != j && orientacion == 0; jkont--)
                        {
                            TVector2 C2 = pOtro.GetPared(jkont % n2).GetCoordInicial();
                            // Only vertices that differ are compared. The direction of this
                            // sector's edge arriving at C1 is measured against directions from C2
                            // to the other sector's vertices.
                            if ((C1.x != C2.x) || (C1.y != C2.y))
                            {
                                TVector2 DifP1 = new TVector2();
                                GlobalMembers.SubVector(ref DifP1, C1, pSector.GetPared((ikont - 1) % n1).GetCoordInicial());
                                TAngulo a1 = new TAngulo();
                                a1.SetFromVector(DifP1.x, DifP1.y);
                                uint kkont;
                                for (kkont = (jkont + 1) % n2; kkont != jkont && orientacion == 0; ++kkont)
                                {
                                    TVector2 DifP2 = new TVector2();
                                    GlobalMembers.SubVector(ref DifP2, C2, pOtro.GetPared(kkont % n2).GetCoordInicial());
                                    TAngulo a2 = new TAngulo();
                                    a2.SetFromVector(DifP2.x, DifP2.y);
                                    if (!a2.EsIgual(a1))
                                    {
                                        // The first direction that differs decides the orientation
                                        // from the sign of the angular distance between them.
                                        if (a1.GetDistancia(a2).EsPositivo())
                                            orientacion = 1;
                                        else
                                            orientacion = -1;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return (tieneComunes && (orientacion != -1));
    }

    public float GetAltura(float x, float y) { return GetAlturaUnsafe(x, y); }
    public float GetAltura(TVector3 vPunto) { return GetAlturaUnsafe(vPunto.x, vPunto.y); }
    public float GetAltura(TVector2 vPunto) { return GetAlturaUnsafe(vPunto.x, vPunto.y); }

    /// <summary>
    /// With the horizontal bit 0x4 set, it returns the constant term. Otherwise it evaluates the
    /// plane: for coefficients (0.5, 0, 1), the point (2, 7) gives 0.5*2 + 1 = 2.
    /// </summary>
    public float GetAlturaUnsafe(float x, float y)
    {
        float fAlt;
        if ((m_uFlags & 0x4u) != 0)
            fAlt = EcuacionPlano[2];
        else
            fAlt = EcuacionPlano[0] * x + EcuacionPlano[1] * y + EcuacionPlano[2];
        return fAlt;
    }

    /// <summary>
    /// The ushort cast wraps 65535 + 1 to 0. QuitaUnaMina does not go below 0.
    /// </summary>
    public void PonUnaMina() { m_uNumMinas = (ushort)(m_uNumMinas + 1); }
    public void QuitaUnaMina() { if (m_uNumMinas > 0) m_uNumMinas = (ushort)(m_uNumMinas - 1); }
    public ushort GetNumMinas() { return m_uNumMinas; }
    public void SetTransfer(CBicho pTransfer) { m_pTransfer = pTransfer; }
    public CBicho GetpTransfer() { return m_pTransfer; }

    /// <summary>
    /// Three stages. Vertices of each sector are tested inside the other, then, if the sectors are
    /// not related by NoDescartadoExtrictamente, every edge pair is tested for crossing.
    /// NoDescartadoExtrictamente is evaluated at most once, on the first vertex that misses.
    /// </summary>
    public bool SiIntersecaOtroSector(TSector pOtroSector)
    {
        bool Retval = false;
        uint i;
        bool Puede = false; bool YaConsechado = false;
        for (i = 0; i < pOtroSector.GetNumParedes() && !Retval; ++i)
        {
            TPared Cut = pOtroSector.GetPared(i);
            // Once Puede is true, vertex containment no longer counts, and the edge stage below is
            // skipped. A hit on the very first vertex is accepted before Puede has been computed.
            Retval = (PuntoEnSector(Cut.GetCoordInicial()) && !Puede);
            if (!Retval && !YaConsechado) { Puede = NoDescartadoExtrictamente(pOtroSector); YaConsechado = true; }
        }
        for (i = 0; i < GetNumParedes() && !Retval; ++i)
        {
            TPared Cut = GetPared(i);
            Retval = (pOtroSector.PuntoEnSector(Cut.GetCoordInicial()) && !Puede);
            if (!Retval && !YaConsechado) { Puede = NoDescartadoExtrictamente(pOtroSector); YaConsechado = true; }
        }
        if (!Puede)
        {
            // Segments are passed as a start point plus a direction. Starting from the last wall's
            // vertex pairs vertex N-1 with 0, then 0 with 1, and so on, so every edge of both
            // rings is covered.
            float xPar0 = GetPared((uint)(GetNumParedes() - 1)).GetCoordInicial().x;
            float yPar0 = GetPared((uint)(GetNumParedes() - 1)).GetCoordInicial().y;
            uint j;
            for (i = 0; i < GetNumParedes() && !Retval; ++i)
            {
                TPared p1 = GetPared(i);
                float xIni = p1.GetCoordInicial().x, yIni = p1.GetCoordInicial().y;
                float x2 = pOtroSector.GetPared((uint)(pOtroSector.GetNumParedes() - 1)).GetCoordInicial().x;
                float y2 = pOtroSector.GetPared((uint)(pOtroSector.GetNumParedes() - 1)).GetCoordInicial().y;
                for (j = 0; j < pOtroSector.GetNumParedes() && !Retval; ++j)
                {
                    TPared p2 = pOtroSector.GetPared(j);
                    float xIni2 = p2.GetCoordInicial().x, yIni2 = p2.GetCoordInicial().y;
                    Retval = Geometry.geom2d_if_intersect_segment_segment(xPar0, yPar0, xIni - xPar0, yIni - yPar0, x2, y2, xIni2 - x2, yIni2 - y2) != 0;
                    x2 = xIni2; y2 = yIni2;
                }
                xPar0 = xIni; yPar0 = yIni;
            }
        }
        return Retval;
    }

    /// <summary>
    /// Appends to pConjunto the sectors that lie beneath this overlaid sector. Sectors bordering
    /// it, or sharing its vertices, are excluded. The search reuses the map-wide visit marks, which
    /// are set up fresh at the start with ResetVisitaSectores.
    /// </summary>
    public void CalcSectoresBajoSuperpuesto(CDynamicSet<TSector> pConjunto)
    {
        GetMapa().ResetVisitaSectores();
        for (uint i = 0; i < GetNumParedes(); ++i)
        {
            TPared pPared = GetPared(i);
            if (pPared.GetOtroSector() != null)
                pPared.GetOtroSector().SetVisitado();
        }
        TPared[] DameParedes = GetParedes();
        int idxPar = 0;
        uint j;
        for (uint k = 0; k < GetNumParedes(); k++)
        {
            // For each wall with a twin, this walks around the shared vertex. It takes the next
            // wall in the twin's sector, then that wall's twin, and repeats until a wall has no
            // twin or the sector is already marked. This marks every sector fanned around each of
            // this sector's vertices.
            TPared pParedActual = DameParedes[idxPar].GetGemela();
            if (pParedActual != null)
            {
                pParedActual = pParedActual.pSector.GetSiguientePared(pParedActual);
                pParedActual = pParedActual.GetGemela();
                for (; pParedActual != null && !pParedActual.pSector.EstaVisitado(); pParedActual = pParedActual.pSector.GetSiguientePared(pParedActual), pParedActual = pParedActual.GetGemela())
                    pParedActual.pSector.SetVisitado();
            }
            idxPar++;
        }
        // Flood fill from the non-overlaid sector under the centroid. It follows wall neighbours,
        // skips overlaid sectors, and keeps only those whose polygon intersects this one.
        // pConjunto doubles as the work queue, indexed by idx.
        TSector pSectorActual = GetMapa().FindSectorNormal(GetCentroide());
        if (pSectorActual != null)
        {
            pConjunto.Inserta(pSectorActual);
            int idx = 0; pSectorActual.SetVisitado();
            while (idx < pConjunto.Cuenta())
            {
                pSectorActual = pConjunto.GetElem(idx++);
                DameParedes = pSectorActual.GetParedes();
                idxPar = 0;
                for (j = pSectorActual.GetNumParedes(); j > 0; --j)
                {
                    TSector pSig = DameParedes[idxPar].GetOtroSector();
                    if (pSig != null && !pSig.EstaVisitado() && !pSig.EsSuperpuesto())
                    {
                        pSig.SetVisitado();
                        if (pSig.SiIntersecaOtroSector(this))
                            pConjunto.Inserta(pSig);
                    }
                    idxPar++;
                }
            }
        }
        // Overlaid sectors are never reached by the fill, so they are checked directly. The map's
        // list is scanned for unmarked ones whose centroid is lower in z and which intersect this
        // sector.
        for (j = 0; j < m_pMapa.GetNumSuperpuestos(); ++j)
        {
            TSector pSectorActual2 = m_pMapa.GetSectorSuperpuesto(j);
            if (pSectorActual2 != this && !pSectorActual2.EstaVisitado()
                && pSectorActual2.GetCentroide().z < this.GetCentroide().z
                && pSectorActual2.SiIntersecaOtroSector(this))
            {
                pConjunto.Inserta(pSectorActual2);
            }
        }
    }

    /// <summary>
    /// Only searched when the 0x400000 flag says the set exists. It returns the first entity in the
    /// same scenario whose collision volume, placed at its position and angle, contains pPos.
    /// Otherwise it returns null.
    /// </summary>
    public TAlgoEsquivable CalcAlgoEsquivableContenedorDePunto(TVector3 pPos)
    {
        int iEsc = GetIndiceEscenario();
        if (TieneBichosEsquivables())
        {
            TAlgoEsquivable[] paBichtos = m_pEntesEsquivables.m_paElementos;
            int iCuenta = m_pEntesEsquivables.Cuenta();
            for (int i = 0; i < iCuenta; ++i)
            {
                TAlgoEsquivable pEnt = paBichtos[i];
                if (pEnt.GetEscenario() == iEsc
                    && CVolColision.SiIntersecaPuntualConVolumen(pPos, pEnt.GetVolColision(),
                        pEnt.GetPosicion(), pEnt.GetAngulo()))
                {
                    return pEnt;
                }
            }
        }
        return null;
    }

    public bool EsSectorDeSombraAlternativa(CDescEscenario pEmv)
    {
        bool res = false;
        if (pEmv != null)
        {
            uint i;
            // The for-step runs after each pass, so i is bumped after reading zone i. The loop
            // ends at the first listed zone this sector belongs to, and a null description gives
            // false.
            for (i = 0; !res && i < pEmv.GetNumZonasConSombraAlternativa(); res = GetEstaEnZona((uint)pEmv.GetZonaConSombraAlternativa(i)), ++i) { }
        }
        return res;
    }

    /// <summary>
    /// Unpacks m_VelCorriente. For example, byte 144 has 144 &amp; 63 = 16, giving 16 * 5.625 = 90
    /// degrees, and 144 &gt;&gt; 6 = 2, so the vector is (0, 2).
    /// </summary>
    public void GetVelCorriente(ref TVector2 VelCorriente)
    {
        TAngulo Ang = new TAngulo();
        Ang.SetGrados((m_VelCorriente & 63) * 360f / 64f);
        float uIntensidad = (m_VelCorriente >> 6);
        VelCorriente.x = Ang.Cos() * uIntensidad;
        VelCorriente.y = Ang.Sin() * uIntensidad;
    }

    public void SetVelCorriente(uint uIntensidad, TAngulo Ang)
    {
        // Degrees are scaled to 64 steps and truncated, so 90 gives 16 and 359 gives 63. The mask
        // & 63 wraps any overflow, and intensity keeps only its low 2 bits, so 5 is stored as 1.
        uint Intens = (uint)(int)(Ang.GetGrados() * 64f / 360f);
        m_VelCorriente = (byte)(((uIntensidad & 3u) << 6) | (Intens & 63u));
    }

    public static uint GetFlagSectorPorNombre(string pszLit, bool bAvisarDeErrorConLOG = false)
    {
        int iError = 0;
        return GetFlagSectorPorNombre(pszLit, bAvisarDeErrorConLOG, ref iError);
    }

    /// <summary>
    /// Case-insensitive lookup in st_NombreFlagsSector. It returns the first matching bit with
    /// pError 0, or 0 with pError 1 when no name matches.
    /// </summary>
    public static uint GetFlagSectorPorNombre(string pszLit, bool bAvisarDeErrorConLOG, ref int pError)
    {
        uint uFlags = 0;
        bool bEncontrado = false;
        for (int i = 0; i < st_NombreFlagsSector.Length && !bEncontrado; ++i)
        {
            if (Base.EqualStringNoCase(pszLit, st_NombreFlagsSector[i].pszLit))
            { uFlags = st_NombreFlagsSector[i].uVal; bEncontrado = true; }
        }
        if (bEncontrado)
            pError = 0;
        else
            pError = 1;
        return uFlags;
    }

    /// <summary>
    /// Zero coordinates fall on the non-negative side: (0,0) is 0, (-1,0) is 1, (0,-1) is 2, and
    /// only both negative gives 3.
    /// </summary>
    public static int GetCuadrante(TVector2 Punto)
    {
        int iCuadrante;
        if (Punto.x < 0.0f)
        {
            if (Punto.y < 0.0f) iCuadrante = 3;
            else iCuadrante = 1;
        }
        else if (Punto.y < 0.0f) iCuadrante = 2;
        else iCuadrante = 0;
        return iCuadrante;
    }
}
