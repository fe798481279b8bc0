/// <summary>
/// Models a selectable zone shaped as an upright rectangle. The rectangle is pushed back from the
/// zone position along its angle, has separate right and left half-widths, a height and a vertical
/// offset. Each Init overload clears the state, fills the fields and hands the truncated length
/// from CalcularRadio to the integer Init. GetPoly2dMapa projects the four corners to the map. The
/// point test, the rectangle test and GetTraza all work from that quad; the two tests use the
/// shared static s_Poly_Temp1 and end it before returning. Serialise moves the same fields in a
/// fixed order, and GenerateOutline rebuilds the corners around the origin in Unity axes.
/// </summary>
public class CZonaSelLinExtru : CZonaSeleccion
{
    
    
    /// <summary>
    /// When true, the point test reports no hit while projected corner 0 lies at a larger map x
    /// than projected corner 2.
    /// </summary>
    private bool m_bOcultarCuandoInvertido;
    
    
    /// <summary>
    /// Half-width measured from the set-back centre toward the angle minus 90 degrees.
    /// </summary>
    private float m_fAnchDer;
    
    
    /// <summary>
    /// Half-width measured from the set-back centre toward the angle plus 90 degrees.
    /// </summary>
    private float m_fAnchIzq;
    
    
    /// <summary>
    /// Vertical extent added on top of the bottom edge placed by m_fDespZ.
    /// </summary>
    private float m_fAltura;
    
    
    /// <summary>
    /// Height of the bottom edge above the zone position.
    /// </summary>
    private float m_fDespZ;
    
    
    /// <summary>
    /// Distance the rectangle is moved from m_Pos against the direction of m_Angulo.
    /// </summary>
    private float m_fDespAtras;
    
    
    /// <summary>
    /// Init(CMsb) never reads an angle, so there it stays at the zero set by BorraVars; the other
    /// overloads, SetAng and Serialise assign it.
    /// </summary>
    private TAngulo m_Angulo;
    
    
    public CZonaSelLinExtru()
    {
    }
    
    
    /// <summary>
    /// Reads the zone from message keys; every key but ALTURA falls back to 0 when absent. A
    /// missing ALTURA sets result 1, which skips the remaining key reads and the integer Init.
    /// </summary>
    public override int Init(CMsb pMsb)
    {
        
        int result = 0;
        
        // End then BorraVars make a repeated Init start from zeroed fields, so keys absent from
        // this message never keep earlier values.
        this.End();
        
        this.BorraVars();
        
        float fAnchura = 0f;
        
        if (result == 0)
        {
            CMsb msbAltura = pMsb.FindKey("ALTURA");
            
            if (msbAltura != null)
            {
                this.m_fAltura = msbAltura.GetFloat();
            }
            else
            {
                this.m_fAltura = 0f;
            }
            if (msbAltura == null)
            {
                result = 1;
            }
        }
        if (result == 0)
        {
            CMsb msbAnchDer = pMsb.FindKey("ANCHDER");
            
            if (msbAnchDer != null)
            {
                this.m_fAnchDer = msbAnchDer.GetFloat();
            }
            else
            {
                this.m_fAnchDer = 0f;
            }
        }
        if (result == 0)
        {
            CMsb msbAnchIzq = pMsb.FindKey("ANCHIZQ");
            
            if (msbAnchIzq != null)
            {
                this.m_fAnchIzq = msbAnchIzq.GetFloat();
            }
            else
            {
                this.m_fAnchIzq = 0f;
            }
        }
        if (result == 0)
        {
            CMsb msbAnchura = pMsb.FindKey("ANCHURA");
            
            if (msbAnchura != null)
            {
                fAnchura = msbAnchura.GetFloat();
            }
            else
            {
                fAnchura = 0f;
            }
        }
        if (result == 0)
        {
            CMsb msbDespZ = pMsb.FindKey("DESP_Z");
            
            if (msbDespZ != null)
            {
                this.m_fDespZ = msbDespZ.GetFloat();
            }
            else
            {
                this.m_fDespZ = 0f;
            }
        }
        if (result == 0)
        {
            CMsb msbDespAtras = pMsb.FindKey("DESP_ATRAS");
            
            if (msbDespAtras != null)
            {
                this.m_fDespAtras = msbDespAtras.GetFloat();
            }
            else
            {
                this.m_fDespAtras = 0f;
            }
        }
        if (result == 0)
        {
            CMsb msbOcultarInvertido = pMsb.FindKey("OCULTAR_INVERTIDO");
            
            if (msbOcultarInvertido != null)
            {
                this.m_bOcultarCuandoInvertido = msbOcultarInvertido.GetBool();
            }
            else
            {
                this.m_bOcultarCuandoInvertido = false;
            }
        }
        // Only when both side widths are 0 is ANCHURA used, and each side then gets the whole
        // value, e.g. ANCHURA 40 gives 40 right and 40 left; with ANCHURA also 0 the result is 1.
        // If just one side is given, the other side stays 0 and ANCHURA is ignored.
        if (this.m_fAnchDer == 0f && this.m_fAnchIzq == 0f)
        {
            if (fAnchura == 0f)
            {
                result = 1;
            }
            else
            {
                this.m_fAnchDer = this.m_fAnchIzq = fAnchura;
            }
        }
        if (result == 0)
        {
            // Reached only with result 0; the integer Init's return value becomes the result.
            result = this.Init(this.CalcularRadio());
        }
        return result;
    }
    
    
    /// <summary>
    /// Symmetric form: the full width is split evenly, so 60 gives 30 on each side.
    /// </summary>
    public virtual int Init(float _faltura, float _fanchura, float _fdesp_z, float _fdesp_atras, TAngulo _ang, bool _bocultarsiinvertido)
    {
        
        this.End();
        
        this.BorraVars();
        
        this.m_fAltura = _faltura;
        
        this.m_fAnchDer = _fanchura * 0.5f;
        
        this.m_fAnchIzq = _fanchura * 0.5f;
        
        this.m_fDespZ = _fdesp_z;
        
        this.m_fDespAtras = _fdesp_atras;
        
        this.m_Angulo = _ang;
        
        this.m_bOcultarCuandoInvertido = _bocultarsiinvertido;
        
        return this.Init(this.CalcularRadio());
    }
    
    
    /// <summary>
    /// Asymmetric form taking each half-width directly; it resets and finishes through
    /// CalcularRadio exactly like the other overloads.
    /// </summary>
    public virtual int Init(float _faltura, float _fanchoder, float _fanchoizq, float _fdesp_z, float _fdesp_atras, TAngulo _ang, bool _bocultarsiinvertido)
    {
        
        this.End();
        
        this.BorraVars();
        
        this.m_fAltura = _faltura;
        
        this.m_fAnchDer = _fanchoder;
        
        this.m_fAnchIzq = _fanchoizq;
        
        this.m_fDespZ = _fdesp_z;
        
        this.m_fDespAtras = _fdesp_atras;
        
        this.m_Angulo = _ang;
        
        this.m_bOcultarCuandoInvertido = _bocultarsiinvertido;
        
        return this.Init(this.CalcularRadio());
    }
    
    
    /// <summary>
    /// Calls base.End only when IsOk is true; every Init calls End first, so this guard decides
    /// whether an earlier setup is torn down.
    /// </summary>
    public override void End()
    {
        
        if (this.IsOk())
        {
            base.End();
        }
    }
    
    
    /// <summary>
    /// Fixed type code for this class; the other two zone classes here return 5 and 3.
    /// </summary>
    public override int GetTipoZonaSeleccion()
    {
        
        return 4;
    }
    
    
    public void GetAnchoLinExtru(ref float fDer, ref float fIzq)
    {
        
        fDer = this.m_fAnchDer;
        
        fIzq = this.m_fAnchIzq;
    }
    
    
    public float GetAltura()
    {
        return this.m_fAltura;
    }
    
    
    public float GetDespZ()
    {
        return this.m_fDespZ;
    }
    
    
    public float GetDespAtras()
    {
        return this.m_fDespAtras;
    }
    
    
    public TAngulo GetAng()
    {
        return this.m_Angulo;
    }
    
    
    /// <summary>
    /// An inverted view or a failed projection reports no hit. Inverted means hiding is enabled and
    /// projected corner 0 (bottom right) lies at a larger map x than corner 2 (top left).
    /// </summary>
    protected override bool ContieneAlPunto(CTransformacionMundo pTrans, TVectorI2 _PosMapaPunto, TVectorI2 PosMapaSel)
    {
        
        bool bPolyOk = this.GetPoly2dMapa(pTrans, CZonaSeleccion.s_Poly_Temp1);
        
        bool bInvertido = this.m_bOcultarCuandoInvertido && CZonaSeleccion.s_Poly_Temp1.GetVertex(0u).x > CZonaSeleccion.s_Poly_Temp1.GetVertex(2u).x;
        
        TVector2 u = new TVector2(_PosMapaPunto.x, _PosMapaPunto.y);
        
        // Precedence makes this (!bInvertido & bPolyOk) && IsInside, so IsInside runs only when
        // both flags allow it.
        bool result = !bInvertido & bPolyOk && CZonaSeleccion.s_Poly_Temp1.IsInside(u);
        
        // s_Poly_Temp1 is shared by every zone, so it is ended here before the result is returned.
        CZonaSeleccion.s_Poly_Temp1.End();
        
        return result;
    }
    
    
    /// <summary>
    /// Rectangle selection skips the hide-when-inverted check; any overlap of the box with the
    /// projected quad counts.
    /// </summary>
    protected override bool ContieneAlPunto(CTransformacionMundo pTrans, TRect RectSeleccion, TVectorI2 PosMapaSel)
    {
        
        bool result = this.GetPoly2dMapa(pTrans, CZonaSeleccion.s_Poly_Temp1) && Intersecciones.IntersecaBoxPoly(RectSeleccion, CZonaSeleccion.s_Poly_Temp1);
        
        CZonaSeleccion.s_Poly_Temp1.End();
        
        return result;
    }
    
    
    public override bool GetTraza(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
    {
        return this.GetPoly2dMapa(pTrans, pPoly);
    }
    
    
    public override void SetAng(TAngulo ang)
    {
        this.m_Angulo = ang;
    }
    
    
    /// <summary>
    /// Builds the quad in world space and projects each corner into pPoly through
    /// PuntoDelanteNearPlane. The corner order is bottom right, top right, top left, bottom left,
    /// so consecutive vertices trace the outline. It always returns true.
    /// </summary>
    public bool GetPoly2dMapa(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
    {
        
        pPoly.Init(4u);
        
        TVector3[] puntosMundo = new TVector3[4];
        
        TVector2 u = default(TVector2);
        
        TAngulo tAngulo = default(TAngulo);
        
        TVector3 tVector = default(TVector3);
        
        float fSin;
        
        float fCos;
        
        this.m_Angulo.SinCos(out fSin, out fCos);
        
        // Centre of the bottom edge: m_Pos moved back by m_fDespAtras along the angle. At angle 0
        // with DespAtras 10, this is m_Pos minus (10,0,0).
        GlobalMembers.SubVector(ref tVector, this.m_Pos, new TVector3(fCos * this.m_fDespAtras, fSin * this.m_fDespAtras, 0f));
        
        // Angle minus 90 degrees gives the right-hand direction; at angle 0 that is (0,-1), so a
        // right half-width of 30 puts corner 0 at y minus 30.
        tAngulo.SetResta(this.m_Angulo, TAngulo.c_90_Ang);
        
        tAngulo.SinCos(out fSin, out fCos);
        
        puntosMundo[0].x = fCos * this.m_fAnchDer + tVector.x;
        
        puntosMundo[0].y = fSin * this.m_fAnchDer + tVector.y;
        
        puntosMundo[0].z = tVector.z + this.m_fDespZ;
        
        puntosMundo[1].x = puntosMundo[0].x;
        
        puntosMundo[1].y = puntosMundo[0].y;
        
        puntosMundo[1].z = puntosMundo[0].z + this.m_fAltura;
        
        // Angle plus 90 degrees gives the left-hand direction used for corners 3 and 2.
        tAngulo.SetSuma(this.m_Angulo, TAngulo.c_90_Ang);
        
        tAngulo.SinCos(out fSin, out fCos);
        
        puntosMundo[3].x = fCos * this.m_fAnchIzq + tVector.x;
        
        puntosMundo[3].y = fSin * this.m_fAnchIzq + tVector.y;
        
        puntosMundo[3].z = puntosMundo[0].z;
        
        puntosMundo[2].x = puntosMundo[3].x;
        
        puntosMundo[2].y = puntosMundo[3].y;
        
        puntosMundo[2].z = puntosMundo[1].z;
        
        for (uint uVertice = 0u; uVertice < 4u; uVertice += 1u)
        {
            this.PuntoDelanteNearPlane(pTrans, puntosMundo[(int)uVertice], ref u);
            
            pPoly.SetVertex(uVertice, u);
        }
        return true;
    }
    
    
    /// <summary>
    /// Four corners plus one centre point, matching the five entries
    /// RellenaListaPuntosOcluiblesPorSectores writes.
    /// </summary>
    protected uint GetCantPuntosOcluiblesPorSectores()
    {
        return 5u;
    }
    
    
    /// <summary>
    /// Fills pTabla, which must hold at least five entries, with the same world corners as
    /// GetPoly2dMapa and the set-back centre at half height. The corner order here is bottom right,
    /// top right, bottom left, top left. pTrans is not used.
    /// </summary>
    protected override void RellenaListaPuntosOcluiblesPorSectores(TVector3[] pTabla, CTransformacionMundo pTrans)
    {
        
        TAngulo tAngulo = default(TAngulo);
        
        float fSin;
        
        float fCos;
        
        TVector3 tVector = default(TVector3);
        
        GlobalMembers.SubVector(ref tVector, this.m_Pos, new TVector3(this.m_Angulo.Cos() * this.m_fDespAtras, this.m_Angulo.Sin() * this.m_fDespAtras, 0f));
        
        tAngulo.SetResta(this.m_Angulo, TAngulo.c_90_Ang);
        
        tAngulo.SinCos(out fSin, out fCos);
        
        pTabla[0].x = tVector.x + fCos * this.m_fAnchDer;
        
        pTabla[0].y = tVector.y + fSin * this.m_fAnchDer;
        
        pTabla[0].z = tVector.z + this.m_fDespZ;
        
        pTabla[1].x = pTabla[0].x;
        
        pTabla[1].y = pTabla[0].y;
        
        pTabla[1].z = pTabla[0].z + this.m_fAltura;
        
        tAngulo.SetSuma(this.m_Angulo, TAngulo.c_90_Ang);
        
        tAngulo.SinCos(out fSin, out fCos);
        
        pTabla[2].x = tVector.x + fCos * this.m_fAnchIzq;
        
        pTabla[2].y = tVector.y + fSin * this.m_fAnchIzq;
        
        pTabla[2].z = tVector.z + this.m_fDespZ;
        
        pTabla[3].x = tVector.x + fCos * this.m_fAnchIzq;
        
        pTabla[3].y = tVector.y + fSin * this.m_fAnchIzq;
        
        pTabla[3].z = pTabla[2].z + this.m_fAltura;
        
        pTabla[4].x = tVector.x;
        
        pTabla[4].y = tVector.y;
        
        pTabla[4].z = tVector.z + this.m_fDespZ + this.m_fAltura * 0.5f;
    }
    
    
    protected float GetFactorSalvarZonasSelTrasPared()
    {
        return 35f;
    }
    
    
    /// <summary>
    /// On reading, the fields are cleared before the base reads its part. The own fields are then
    /// read or written in this exact order, which loading depends on. Returns 0 whatever the base
    /// returned.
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
            this.m_bOcultarCuandoInvertido = _pRW.savType(this.m_bOcultarCuandoInvertido);
            
            this.m_fAnchDer = _pRW.savType(this.m_fAnchDer);
            
            this.m_fAnchIzq = _pRW.savType(this.m_fAnchIzq);
            
            this.m_fAltura = _pRW.savType(this.m_fAltura);
            
            this.m_fDespZ = _pRW.savType(this.m_fDespZ);
            
            this.m_fDespAtras = _pRW.savType(this.m_fDespAtras);
            
            this.m_Angulo = _pRW.savType(this.m_Angulo);
        }
        return 0;
    }
    
    
    private void BorraVars()
    {
        this.m_bOcultarCuandoInvertido = false;
        
        this.m_fAltura = 0f;
        
        this.m_fDespZ = 0f;
        
        this.m_fAnchDer = 0f;
        
        this.m_fAnchIzq = 0f;
        
        this.m_fDespAtras = 0f;
        
        this.m_Angulo.SetZero();
    }
    
    
    private void LiberaVars()
    {
    }
    
    
    /// <summary>
    /// Length of (larger half-width, DespAtras, Altura), truncated to int; DespZ is left out.
    /// Half-widths 30 and 40 with DespAtras 0 and Altura 30 give sqrt(1600+900) = 50.
    /// </summary>
    private int CalcularRadio()
    {
        
        float x;
        
        if (this.m_fAnchDer > this.m_fAnchIzq)
        {
            x = this.m_fAnchDer;
        }
        else
        {
            x = this.m_fAnchIzq;
        }
        return (int)GlobalMembers.ModVector(new TVector3(x, this.m_fDespAtras, this.m_fAltura));
    }
    
    
    /// <summary>
    /// Middle height of the rectangle: DespZ 10 and Altura 40 give 30.
    /// </summary>
    protected override float GetDespZPosSel()
    {
        return this.m_fDespZ + this.m_fAltura * 0.5f;
    }
    
    
    /// <summary>
    /// Repeats the corner construction around TVector3.Zero instead of m_Pos, then swaps y and z
    /// into Unity order and scales by worldScale times outlineScale. The base centre passed
    /// alongside is m_Pos in the same axis order, scaled by worldScale alone.
    /// </summary>
    public override void GenerateOutline(ZoneOutlineInstance anOutline)
    {
        TVector3[] puntosMundo = new TVector3[4];
        TAngulo tAngulo = default(TAngulo);
        TVector3 tVector = default(TVector3);
        float fSin;
        float fCos;
        this.m_Angulo.SinCos(out fSin, out fCos);
        GlobalMembers.SubVector(ref tVector, TVector3.Zero, new TVector3(fCos * this.m_fDespAtras, fSin * this.m_fDespAtras, 0f));
        tAngulo.SetResta(this.m_Angulo, TAngulo.c_90_Ang);
        tAngulo.SinCos(out fSin, out fCos);
        puntosMundo[0].x = fCos * this.m_fAnchDer + tVector.x;
        puntosMundo[0].y = fSin * this.m_fAnchDer + tVector.y;
        puntosMundo[0].z = tVector.z + this.m_fDespZ;
        puntosMundo[1].x = puntosMundo[0].x;
        puntosMundo[1].y = puntosMundo[0].y;
        puntosMundo[1].z = puntosMundo[0].z + this.m_fAltura;
        tAngulo.SetSuma(this.m_Angulo, TAngulo.c_90_Ang);
        tAngulo.SinCos(out fSin, out fCos);
        puntosMundo[3].x = fCos * this.m_fAnchIzq + tVector.x;
        puntosMundo[3].y = fSin * this.m_fAnchIzq + tVector.y;
        puntosMundo[3].z = puntosMundo[0].z;
        puntosMundo[2].x = puntosMundo[3].x;
        puntosMundo[2].y = puntosMundo[3].y;
        puntosMundo[2].z = puntosMundo[1].z;
        UnityEngine.Vector3[] puntosOutline = new UnityEngine.Vector3[4];
        float worldScale = OriginalGame.Instance().m_worldScale;
        float outlineScale = OriginalGame.Instance().m_outlineScale;
        for (int i = 0; i < 4; i++)
        {
            puntosOutline[i].Set(puntosMundo[i].x, puntosMundo[i].z, puntosMundo[i].y);
            puntosOutline[i] *= worldScale * outlineScale;
        }
        UnityEngine.Vector3 btmCenterPos = new UnityEngine.Vector3(this.m_Pos.x, this.m_Pos.z, this.m_Pos.y) * worldScale;
        anOutline.Init(btmCenterPos, puntosOutline, 0.75f);
    }
}
