/// <summary>
/// Moves a thrown object under simple gravity. Init turns the direction into a velocity of the
/// given force. Each Run steps the position, lowers the vertical speed, bounces when the object's
/// volume meets the sector that contains it, and places the dynamic visual. HaTerminado always
/// returns false. The caller supplies the visual and collision volume, which survive loads, while
/// the map is looked up again from the scene id.
/// </summary>
public class CChumi_LanzaCosa : CChuminada
{
    private int m_iEscenario;
    private TVector3 m_UltPos;
    private TVector3 m_Posicion;
    private TVector3 m_VectDir;
    private float m_fFuerza;
    private CMapa m_pMapa;
    private CVisualDinamico m_pVDin;
    private CVolColision m_pVolCol;

    public CChumi_LanzaCosa()
    {
        BorraVars();
    }

    public virtual int Init(int _iEscenario,
                            TVector3 _tPosOrigen,
                            TVector3 _tVectDir,
                            CVisualDinamico _pVD,
                            CVolColision _pVolCol,
                            float _fFuerza)
    {
        // End clears the previous state, so Init can be repeated.
        End();
        m_iEscenario = _iEscenario;
        m_Posicion = _tPosOrigen;
        m_UltPos = _tPosOrigen;
        m_pVDin = _pVD;
        m_pVolCol = _pVolCol;
        m_fFuerza = _fFuerza;
        m_VectDir = _tVectDir;

        GlobalMembers.NormalizeVector(ref m_VectDir);
        // Velocity is the unit direction times the force; for example, (3,0,4) with a force of 10
        // becomes (6,0,8).
        GlobalMembers.ScaleVector(ref m_VectDir, m_VectDir, _fFuerza);

        m_pMapa = Globals.g_pMundo.GetMapaSectoresById(_iEscenario);

        m_bOk = true;

        if (m_bOk == false)
            return 1;
        return 0;
    }

    public override void End()
    {
        if (m_bOk)
        {
            BorraVars();
            m_bOk = false;
        }
    }

    public override void Run()
    {
        m_UltPos = m_Posicion;
        GlobalMembers.AddVector(ref m_Posicion, m_Posicion, m_VectDir);
        // Gravity: the z speed drops by 0.5 per tick; for example, 8 becomes 7.5 and then 7.
        m_VectDir.z -= 0.5f;

        comprueba_colisiones();

        m_pVDin.SetPos(m_Posicion);
    }

    public override bool HaTerminado()
    {
        return false;
    }

    public void LiberaVars()
    {
    }

    public void BorraVars()
    {
        m_iEscenario = 0;
        m_fFuerza = 0.0f;

        m_pVDin = null;
        m_pVolCol = null;
        m_pMapa = null;
    }

    private void comprueba_colisiones()
    {
        TSector pSec = m_pMapa.FindSector3D(m_Posicion);
        if (pSec != null)
        {
            CVolColisionPoligonal volCol = new CVolColisionPoligonal();

            volcol_from_sector(volCol, pSec);
            if (CVolColision.SiIntersecanVolumenes(volCol, pSec.GetCentroide(), default(TAngulo),
                                                   m_pVolCol, m_Posicion, default(TAngulo)))
            {
                // Flipping only z makes the object bounce vertically while keeping its horizontal
                // speed.
                m_VectDir.z *= -1.0f;
            }
        }
    }

    /// <summary>
    /// Vertices are the wall start points relative to the sector centroid in x and y, which is why
    /// the intersection test places this volume at the centroid.
    /// </summary>
    private void volcol_from_sector(CVolColisionPoligonal _tVolCol, TSector _pSec)
    {
        uint iNumPuntosYLineas = _pSec.GetNumParedes();

        var pPoly = new CPolygon2();
        pPoly.Init(iNumPuntosYLineas);

        TVector3 tCentroide = _pSec.GetCentroide();
        var vCentroide = new TVector2(tCentroide.x, tCentroide.y);

        for (uint i = 0; i < iNumPuntosYLineas; i++)
        {
            TVector2 tPos = _pSec.GetPared(i).GetInicio().Coords;
            GlobalMembers.SubVector(ref tPos, tPos, vCentroide);
            pPoly.SetVertex(i, tPos);
        }

        _tVolCol.Init(2.0f, pPoly);
    }

    public override int Serialise(ISavRW _pRW)
    {
        int iRet = 0;

        if (_pRW.IsReading())
        {
            // The visual and collision volume are not in the stream, so they are kept across
            // BorraVars and restored.
            CVisualDinamico pVDin = m_pVDin;
            CVolColision pVolCol = m_pVolCol;
            BorraVars();
            m_pVDin = pVDin;
            m_pVolCol = pVolCol;
        }

        iRet = base.Serialise(_pRW);

        if (IsOk() && iRet == 0)
        {
            m_iEscenario = _pRW.savType(m_iEscenario);
            m_UltPos = _pRW.savType(m_UltPos);
            m_Posicion = _pRW.savType(m_Posicion);
            m_VectDir = _pRW.savType(m_VectDir);
            m_fFuerza = _pRW.savType(m_fFuerza);

            if (_pRW.IsReading())
            {
                // The map is looked up again from the loaded scene id instead of being stored.
                m_pMapa = Globals.g_pMundo.GetMapaSectoresById(m_iEscenario);
            }
        }

        return iRet;
    }
}
