/// <summary>
/// Represents a selectable vertical panel standing between two world base points, with a height and
/// an option to be picked from either side. Init stores the points, derives a centre and a
/// truncated radius for the integer Init, then sets the position. GetPoly2dMapa projects the four
/// corners to the map. The point test and GetTraza use that quad but reject a non-reversible panel
/// seen from behind; the rectangle test only checks overlap. Serialise persists the fields in a
/// fixed order, and GenerateOutline defers to the base class.
/// </summary>
public class CZonaSelMampara : CZonaSeleccion
{
    
    
    private TVector3 m_vecBaseIzquierda;
    
    
    private TVector3 m_vecBaseDerecha;
    
    
    private float m_fAltura;
    
    
    private bool m_bReversible;
    
    
    public CZonaSelMampara()
    {
    }
    
    
    /// <summary>
    /// The centre is the midpoint of the bases raised by half the height. Bases (0,0,0) and
    /// (100,0,0) with height 50 give (50,0,25); the distance to the left base, about 55.9,
    /// truncates to radius 55.
    /// </summary>
    public virtual int Init(TVector3 _BaseIzquierda, TVector3 _BaseDerecha, float _fAltura, bool _bReversible)
    {
        
        this.End();
        
        this.BorraVars();
        
        this.m_vecBaseIzquierda = _BaseIzquierda;
        
        this.m_vecBaseDerecha = _BaseDerecha;
        
        this.m_fAltura = _fAltura;
        
        this.m_bReversible = _bReversible;
        
        TVector3 v = default(TVector3);
        
        GlobalMembers.AddVector(ref v, _BaseIzquierda, _BaseDerecha);
        
        v.z += _fAltura;
        
        GlobalMembers.ScaleVector(ref v, v, 0.5f);
        
        int iRadio = (int)GlobalMembers.DistVector(v, _BaseIzquierda);
        
        int result = this.Init(iRadio);
        
        // SetPos runs after the integer Init, and the integer Init's result is what gets returned.
        this.SetPos(v, 0f);
        
        return result;
    }
    
    
    public override void End()
    {
        
        if (this.IsOk())
        {
            base.End();
        }
    }
    
    
    public override int GetTipoZonaSeleccion()
    {
        
        return 5;
    }
    
    
    public void GetVectorMampara(ref TVector3 vBaseIzq, ref TVector3 vBaseDer)
    {
        
        vBaseIzq = this.m_vecBaseIzquierda;
        
        vBaseDer = this.m_vecBaseDerecha;
    }
    
    
    public float GetAltura()
    {
        return this.m_fAltura;
    }
    
    
    /// <summary>
    /// Seen from behind means the panel is not reversible and the projected left base lies at a
    /// larger map x than the right base; no point hits then, while equal x still counts as front.
    /// </summary>
    protected override bool ContieneAlPunto(CTransformacionMundo pTrans, TVectorI2 _PosMapaPunto, TVectorI2 PosMapaSel)
    {
        
        this.GetPoly2dMapa(pTrans, CZonaSeleccion.s_Poly_Temp1);
        
        bool vistaDeEspaldas = !this.m_bReversible && CZonaSeleccion.s_Poly_Temp1.GetVertex(0u).x > CZonaSeleccion.s_Poly_Temp1.GetVertex(1u).x;
        
        TVector2 u = new TVector2(_PosMapaPunto.x, _PosMapaPunto.y);
        
        bool result = !vistaDeEspaldas && CZonaSeleccion.s_Poly_Temp1.IsInside(u);
        
        CZonaSeleccion.s_Poly_Temp1.End();
        
        return result;
    }
    
    
    /// <summary>
    /// Facing is ignored here: a box overlapping the projected quad selects even a non-reversible
    /// panel seen from behind.
    /// </summary>
    protected override bool ContieneAlPunto(CTransformacionMundo pTrans, TRect RectSeleccion, TVectorI2 PosMapaSel)
    {
        
        this.GetPoly2dMapa(pTrans, CZonaSeleccion.s_Poly_Temp1);
        
        bool interseca = Intersecciones.IntersecaBoxPoly(RectSeleccion, CZonaSeleccion.s_Poly_Temp1);
        
        CZonaSeleccion.s_Poly_Temp1.End();
        
        return interseca;
    }
    
    
    /// <summary>
    /// For a non-reversible panel, both bases are projected with MundoAMapa, and the quad is
    /// produced only when left x is strictly less than right x. Otherwise false is returned and
    /// pPoly is left untouched.
    /// </summary>
    public override bool GetTraza(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
    {
        
        bool result = false;
        
        if (this.m_bReversible)
        {
            result = this.GetPoly2dMapa(pTrans, pPoly);
        }
        else
        {
            TVector2 tVector = default(TVector2);
            
            TVector2 tVector2 = default(TVector2);
            
            pTrans.MundoAMapa(ref tVector, this.m_vecBaseIzquierda);
            
            pTrans.MundoAMapa(ref tVector2, this.m_vecBaseDerecha);
            
            if (tVector.x < tVector2.x)
            {
                result = this.GetPoly2dMapa(pTrans, pPoly);
            }
        }
        return result;
    }
    
    
    /// <summary>
    /// Corners run left base, right base, right top, left top, the tops raised by the same height,
    /// and each is projected through PuntoDelanteNearPlane; it always returns true.
    /// </summary>
    public bool GetPoly2dMapa(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
    {
        
        pPoly.Init(4u);
        
        TVector3[] esquinas = new TVector3[4];
        
        TVector2 u = default(TVector2);
        
        esquinas[0].x = this.m_vecBaseIzquierda.x;
        
        esquinas[0].y = this.m_vecBaseIzquierda.y;
        
        esquinas[0].z = this.m_vecBaseIzquierda.z;
        
        esquinas[1].x = this.m_vecBaseDerecha.x;
        
        esquinas[1].y = this.m_vecBaseDerecha.y;
        
        esquinas[1].z = this.m_vecBaseDerecha.z;
        
        esquinas[2] = esquinas[1];
        
        esquinas[2].z += this.m_fAltura;
        
        esquinas[3] = esquinas[0];
        
        esquinas[3].z += this.m_fAltura;
        
        for (uint i = 0u; i < 4u; i += 1u)
        {
            this.PuntoDelanteNearPlane(pTrans, esquinas[(int)i], ref u);
            
            pPoly.SetVertex(i, u);
        }
        return true;
    }
    
    
    protected uint GetCantPuntosOcluiblesPorSectores()
    {
        return 4u;
    }
    
    
    /// <summary>
    /// Writes the bases first and then the tops, each pair ordered left then right, unlike the
    /// looped order of GetPoly2dMapa; pTabla needs at least four slots.
    /// </summary>
    protected override void RellenaListaPuntosOcluiblesPorSectores(TVector3[] pTabla, CTransformacionMundo pTrans)
    {
        pTabla[0].x = this.m_vecBaseIzquierda.x;
        
        pTabla[0].y = this.m_vecBaseIzquierda.y;
        
        pTabla[0].z = this.m_vecBaseIzquierda.z;
        
        pTabla[1].x = this.m_vecBaseDerecha.x;
        
        pTabla[1].y = this.m_vecBaseDerecha.y;
        
        pTabla[1].z = this.m_vecBaseDerecha.z;
        
        pTabla[2].x = this.m_vecBaseIzquierda.x;
        
        pTabla[2].y = this.m_vecBaseIzquierda.y;
        
        pTabla[2].z = this.m_vecBaseIzquierda.z + this.m_fAltura;
        
        pTabla[3].x = this.m_vecBaseDerecha.x;
        
        pTabla[3].y = this.m_vecBaseDerecha.y;
        
        pTabla[3].z = this.m_vecBaseDerecha.z + this.m_fAltura;
    }
    
    
    /// <summary>
    /// The same field order applies to reading and writing; returns 0 whatever the base returned.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        
        if (_pRW.IsReading())
        {
            this.BorraVars();
        }
        base.Serialise(_pRW);
        
        if (this.IsOk())
        {
            this.m_vecBaseIzquierda = _pRW.savType(this.m_vecBaseIzquierda);
            
            this.m_vecBaseDerecha = _pRW.savType(this.m_vecBaseDerecha);
            
            this.m_fAltura = _pRW.savType(this.m_fAltura);
            
            this.m_bReversible = _pRW.savType(this.m_bReversible);
        }
        return 0;
    }
    
    
    private void BorraVars()
    {
        GlobalMembers.SetVector(ref this.m_vecBaseIzquierda, 0f, 0f, 0f);
        
        GlobalMembers.SetVector(ref this.m_vecBaseDerecha, 0f, 0f, 0f);
        
        this.m_fAltura = 0f;
        
        this.m_bReversible = false;
    }
    
    
    private void LiberaVars()
    {
    }
    
    
    /// <summary>
    /// No panel outline is built here; an error is logged and the base behaviour runs instead.
    /// </summary>
    public override void GenerateOutline(ZoneOutlineInstance anOutline)
    {
        UnityEngine.Debug.LogError("OUTLINE NOT IMPLEMENTED");
        base.GenerateOutline(anOutline);
    }
}
