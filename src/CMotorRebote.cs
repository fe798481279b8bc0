public class CMotorRebote : CMotor
{
    private TVector3 m_vecdirector;
    public CMotorRebote()
    {
        BorraVars();
    }
    public  int Init(CBicho _pbicho)
    {

	    int uRdo=Base.RET_FAIL;

	    // Any earlier state is released before initialising again.
	    End();

	    TParamsInitMotor   pParams = new TParamsInitMotor(_pbicho);

	    if (base.Init(pParams)==Base.RET_OK) 
	    {
		    BorraVars();
            uRdo = Base.RET_OK;
            SetEstadoPublico(TEstado.ST_EJECUTANDO);
	    }
	    else
	    {
		    LiberaVars();
		    base.End();
	    }

	    return uRdo;
    }

   public override void End()
   {
	    if (IsOk()) 
	    {
		    LiberaVars();
		    base.End();
	    }
   }

     public override void Run()
    {
	    if (GetEstado()==TEstado.ST_EJECUTANDO)
	    {
		    TVector3  vpos = m_pBicho.GetPos();
		    TSector  psec = m_pBicho.GetSector();
		    TVector3  vposdest = new TVector3();
            TSector psecdest = null;
		    // Gravity lowers the vertical component by 3 every frame before the step is traced.
		    m_vecdirector.z-=3.0f; // al principio de cada cuadro suponemos que los bichos
										 // se mueven siguiendo una trayectoria parabolica en la
										 // que la gravedad se encarga de atraer hacia el suelo.

		    GlobalMembers.AddVector(ref vposdest,vpos,m_vecdirector);

		    CMapa   pmap = psec.GetMapa();
            TPared ppared = null;
		    TVector3 vchoque = new TVector3();
		    bool   salir = false;
		    while (!salir && choca_con_algo(pmap,vpos,vposdest,psec,ref vchoque,ref psecdest,ref ppared))
		    {
			    if (ppared!=null) // ha chocado con una pared que es frontera entre sectores
			    {
				    if (ppared.GetOtroSector()!=null)
				    {
					    choca_con_pared(ppared,vchoque,ref vposdest);
					    psecdest = pmap.FindSectorCercano(vchoque,vposdest,psecdest);
					    // En este caso se sigue avanzando. Es casi igual que no chocar con nada.
					    ppared = null;   
					    vpos = vposdest;
					    psec = psecdest;
				    }
				    else // ha chocado con una pared de cierre del mapa
				    {
					    SetEstadoPublico(TEstado.ST_FALLADO);
					    salir = true;
				    }
			    }
			    else // ha impactado contra el suelo
			    {
				    // The second argument is the depth below the impact point, positive when the
				    // target is under the floor.
				    choca_con_suelo(ref vposdest,vchoque.z-vposdest.z);
				    psecdest = pmap.FindSectorCercano(vchoque,vposdest,psecdest); 
				    salir = (GetEstado()==TEstado.ST_CUMPLIDO);
			    }
		    }

		    // On failure or completion the body keeps its previous position and sector.
		    if (!salir) 
		    {
			    m_pBicho.SetPos(vposdest);
			    m_pBicho.SetSector(psecdest);
			    base.Run();
		    }	    
	    }
    }

    public void GotoRebotando(TVector3 _vdirector) 
    {
	    m_vecdirector=_vdirector;
    }
    public void BorraVars()
    {
    }
    public void LiberaVars()
    {
    }
    private void choca_con_suelo(ref TVector3 _vposdest,float _faltura) // recuerda el efecto del choque del agua o de una plancha, en el que se producen rebotes sucesivos pero van tendiendo a estabilizarse
    {
	    // The penetration depth below the floor is mirrored back up, damped by 0.65: 10 units
	    // under the floor lifts the target 13, leaving it 3 above.
	    _vposdest.z+=(2.0f*_faltura*0.65f);
	    m_vecdirector.x*=0.8f;
	    m_vecdirector.y*=0.8f;
	    // Vertical speed flips and keeps 65%, horizontal keeps 80%, so the bounces shrink like a
	    // skipping stone.
	    m_vecdirector.z*=-0.65f;
	    // Motion ends on horizontal speed alone. An XY speed of 5 drops to 4, 3.2, 2.56, 2.05,
	    // 1.64, 1.31, 1.05, so it ends on the seventh floor hit.
	    if (GlobalMembers.ModVectorXY(m_vecdirector)<=1.2f)
	    {
		    SetEstadoPublico(TEstado.ST_CUMPLIDO);
	    }
    }
    private void choca_con_pared(TPared _ppared, TVector3 _vposchoque,ref TVector3 _vposdest)
    {

	    // Reflejo de la posicion destino con respecto a la pared (como si estuviese chocando con la pared)
	    // El calculo se hace en la proyeccion XY

	    // https://en.wikipedia.org/wiki/Distance_from_a_point_to_a_line
	    TVector2         vip=_ppared.GetCoordInicial();
	    TVector2         vfp=_ppared.GetCoordFinal();
	    float         incx=vfp.x-vip.x;
	    float         incy=vfp.y-vip.y;
        float         distpared= Geometry.geom2d_signed_dist_point_to_segment(_vposdest.x,_vposdest.y,vip.x,vip.y,incx,incy);
	    // Se calcula el director con respecto a la recta de la pared

	    TVector2 vdirsubi;
        vdirsubi=new TVector2();
        TVector2 vdirector;
        vdirector=new TVector2();

	    GlobalMembers.SubVector(ref vdirsubi,vfp,vip);
	    vdirector.x=-vdirsubi.y;
	    vdirector.y=vdirsubi.x;
	    GlobalMembers.NormalizeVector(ref vdirector);
	    // Shifting by minus twice the signed distance along the unit normal mirrors the target
	    // across the wall line.
	    GlobalMembers.ScaleVector(ref vdirector,vdirector,2.0f*-distpared);
	    _vposdest.x+=vdirector.x;
	    _vposdest.y+=vdirector.y;

	    // Se calcula el vector director en la posicion del choque. Se sigue la fisica de la reflexion
	    TVector2  vdir1 = new TVector2(m_vecdirector.x,m_vecdirector.y);
	    // The speed must be read before vdir1 is overwritten with the post-reflection direction.
	    float   vmod = GlobalMembers.ModVector(vdir1);
	    vdir1.x=_vposdest.x - _vposchoque.x;
	    vdir1.y=_vposdest.y - _vposchoque.y;
	    GlobalMembers.NormalizeVector(ref vdir1);
	    GlobalMembers.ScaleVector(ref vdir1,vdir1,vmod); // Se mantiene el modulo
	    // The reflected horizontal speed is cut to 70% on each wall hit.
	    m_vecdirector.x=vdir1.x*0.7f; // Pero se va frenando
	    m_vecdirector.y=vdir1.y*0.7f; // Pero se va frenando

    }
    private bool choca_con_algo(CMapa _pmap, TVector3 _vposorig,TVector3 _vposdest,TSector _psecorig, ref TVector3 _vretchoque,ref TSector _pretsecdest,ref TPared _pretpared)
    {
	    // The trace reports a clear path, so its negation means something was hit.
	    return !_pmap.TraceLineMove3D(_vposorig,_vposdest,_psecorig,ref _pretsecdest,ref _vretchoque,ref _pretpared);
    }
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            // Variables are reset before loading so stale values never survive a read.
            BorraVars();
        }
        base.Serialise(_pRW);
        // The director is saved and loaded only when the base state is valid, keeping both paths
        // in the same order.
        if (IsOk())
        {
            m_vecdirector = _pRW.savType(m_vecdirector);
        }

	    return Base.RET_OK;
    }
};
