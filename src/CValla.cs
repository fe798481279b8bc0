/*
 * Turns a segment taken from a CBicho's TInfoValla (start and end points, two side margins and a
 * height) into a four-vertex prism collision volume and an animator placed at the segment's
 * midpoint and turned along it, and records the sector found there. Init must run before the
 * getters return meaningful data. Run only advances the animation while the state is
 * EST_CAYENDOSE, and drops back to EST_NULO once the sequence ends. Serialise reads or writes
 * every field in one fixed order through an ISavRW.
 */
using UnityEngine;

public class CValla {
    private const int EST_NULO = 0;
    private const int EST_CAYENDOSE = 1;
    private string m_szToken = new string(new char[32]);
    private bool m_bOk;
    private TVector3 m_tPosicion;
    private int m_iEscenario;
    private TAngulo m_tAngulo;
    /// <summary>
    /// Holds EST_NULO (0) or EST_CAYENDOSE (1); Run acts only on the latter.
    /// </summary>
    private int m_iEstado;
    /// <summary>
    /// Degrees of the segment's perpendicular (-dy, dx), set in Init and otherwise only saved and
    /// loaded.
    /// </summary>
    private float m_fOrientacion;
    private TSector m_pSector;
    private CBicho m_pBicho;
    private CAnimChumis m_Animador = new CAnimChumis();
    private CVolColisionPoligonal m_VolColision = new CVolColisionPoligonal();
    public CValla()
    {
        m_szToken = "";
        m_iEstado = 0;
        m_iEscenario = -1;
        m_fOrientacion = 0.0f;
        m_bOk = false;
        m_pBicho = null;
    }
    public int Init(CMsb _pData)
    {
        return 1;
    }
    public int Init(CBicho _pBicho, string _pszAbiFile)
    {
        int i;
        TInfoValla tinfo = (TInfoValla)_pBicho.GetInfoEspecial();
        TVector3 ppos0, ppos1, ppos = default(TVector3), vec1 = default(TVector3);
        float longitud;
        ppos0 = tinfo.PosIni;
        ppos1 = tinfo.PosFin;
        // Midpoint and half-length: PosIni (0,0,0) and PosFin (10,0,0) give ppos (5,0,0), vec1
        // (10,0,0) and longitud 5.
        GlobalMembers.AddVector(ref ppos, ppos0, ppos1);
        GlobalMembers.ScaleVector(ref ppos, ppos, 0.5f);
        GlobalMembers.SubVector(ref vec1, ppos1, ppos0);
        longitud = GlobalMembers.ModVector(vec1) / 2;

        TVector2[] vertDefecto = { new TVector2(-1,1), new TVector2(1,1), new TVector2(1,-1), new TVector2(-1,-1) };
        TVector2[] vertice = new TVector2[4];
        // Builds a local rectangle whose x spans ±longitud along the segment. Vertices 0 and 1 sit
        // fHolguraDerecha to the positive-y side and vertices 2 and 3 sit fHolguraIzquierda to the
        // other side, so with longitud 5 the corners are (-5,+d), (5,+d), (5,-i), (-5,-i).
        for (i = 0; i < 4; i++)
        {
            vertice[i].x = vertDefecto[i].x * longitud;
        }
        vertice[0].y = vertDefecto[0].y * tinfo.fHolguraDerecha;
        vertice[1].y = vertDefecto[1].y * tinfo.fHolguraDerecha;
        vertice[2].y = vertDefecto[2].y * tinfo.fHolguraIzquierda;
        vertice[3].y = vertDefecto[3].y * tinfo.fHolguraIzquierda;

        CPolygon2 poly = new CPolygon2();
        poly.Init(4);
        for (i = 0; i < 4; i++) poly.SetVertex((uint)i, vertice[i]);

        m_VolColision.Init(tinfo.fAltura, poly);

        m_Animador.Init(tinfo.iEscenario, _pszAbiFile, null, null, ETipoVisualDinamico.TVD_NORMAL);
        m_Animador.InitVolPoligono(4, vertice, tinfo.fAltura);
        m_Animador.SetPosicion(ppos);

        // m_tAngulo follows PosIni→PosFin, which turns the local rectangle so its x axis lies
        // along the segment.
        m_tAngulo.SetFromVector(vec1.x, vec1.y);
        m_Animador.SetAngulo(m_tAngulo);
        m_Animador.SetAnimQuieto(true);

        m_iEscenario = tinfo.iEscenario;
        m_tPosicion = ppos;

        CMapa mapa = Globals.g_pMundo.GetMapaSectoresById(m_iEscenario);
        m_pSector = mapa.FindSector3D(ppos);

        m_pBicho = _pBicho;
        TAngulo anguloNormal = default(TAngulo);
        // Rotating vec1 by 90 degrees gives the normal; for vec1 (10,0) that is (0,10), or 90
        // degrees.
        anguloNormal.SetFromVector(-vec1.y, vec1.x);
        m_fOrientacion = anguloNormal.GetGrados();

        TVector2 dir2 = default(TVector2);
        dir2.x = tinfo.PosFin.x - tinfo.PosIni.x;
        dir2.y = tinfo.PosFin.y - tinfo.PosIni.y;
        TVector2 pNormal = default(TVector2);
        // The segment's 2D normal is normalized and scaled to length 22.14 with its sign flipped,
        // giving probe points on both sides of the midpoint for the two FindSectorDirec calls
        // below.
        MapaDefs.HallaNormal(ref pNormal, dir2);
        GlobalMembers.NormalizeVector(ref pNormal);
        GlobalMembers.ScaleVector(ref pNormal, pNormal, -22.14f);

        // Skipped when the midpoint lies in no sector, since both probes start from m_pSector.
        if (m_pSector != null)
        {
            TVector3 ppos2 = default(TVector3);
            ppos2.x = ppos.x + pNormal.x;
            ppos2.y = ppos.y + pNormal.y;
            m_pSector.GetMapa().FindSectorDirec(ppos, ppos2, m_pSector);

            ppos2.x = ppos.x - pNormal.x;
            ppos2.y = ppos.y - pNormal.y;
            m_pSector.GetMapa().FindSectorDirec(ppos, ppos2, m_pSector);
        }

        m_bOk = true;

        if (!m_bOk)
        {
            return 1;
        }
        return 0;
    }
    public void End()
    {
        if (m_bOk) m_bOk = false;
    }
    public bool IsOk()
    {
        return m_bOk;
    }
    public void Run()
    {
        int estado = m_iEstado;
        if (estado == EST_CAYENDOSE)
        {
            run_cayendose();
        }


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
        return m_tPosicion;
    }
    public int GetEscenario()
    {
        return m_iEscenario;
    }
    public TAngulo GetAngulo()
    {
        return m_tAngulo;
    }
    /// <summary>
    /// Plays the sequence frame by frame until it ends, then freezes it and returns to EST_NULO so
    /// Run stops calling here.
    /// </summary>
    private void run_cayendose()
    {
        if (!m_Animador.SecuenciaHaAcabado())
        {
            m_Animador.Run();
        }
        else
        {
            m_Animador.SetAnimQuieto(true);
            m_iEstado = EST_NULO;
        }

    }
    /// <summary>
    /// Each field passes through _pRW and is assigned back, so saving and loading both depend on
    /// this exact order. Always returns 0.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        m_bOk = _pRW.savType(m_bOk);
        m_szToken = _pRW.savStandardSerialise(m_szToken);
        m_tPosicion = _pRW.savType(m_tPosicion);
        m_iEscenario = _pRW.savType(m_iEscenario);
        m_tAngulo = _pRW.savType(m_tAngulo);
        m_iEstado = _pRW.savType(m_iEstado);
        m_fOrientacion = _pRW.savType(m_fOrientacion);
        m_Animador.Serialise(_pRW);
        m_VolColision.Serialise(_pRW);
        m_pSector = _pRW.savPtr(m_pSector);
        m_pBicho = _pRW.savPtr(m_pBicho);
        return 0;
    }
}
