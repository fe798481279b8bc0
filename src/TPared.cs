using Unity.Mathematics;
using UnityEngine;
using Debug = UnityEngine.Debug;



/////////////////////////////////////////////////////////////////////////////////////////////////////////
//
//
// TPARED
//
//
/////////////////////////////////////////////////////////////////////////////////////////////////////////

public class TPared : ISavRWSerialise
{
    public const float c_fPrecision = 0.0000002f;      // Precision de los calculos con paredes (CTraceline la comprueba)
    public TVertice pV0;
    public TVertice pV1;														// Vertices del segmento
    public float Z0;
    public float Z1;
    public TVector2 VecPared;

    /// <summary>
    /// pSector is the sector that owns this wall. pOtroSector is the sector on the far side.
    /// </summary>
    public TSector pSector;
    public TSector pOtroSector;				//07/06/99: Los sectores a los que pertenece ella

    /// <summary>
    /// The matching wall seen from the other sector; ladder and hook checks test its flags rather
    /// than this wall's.
    /// </summary>
    public TPared pParedGemela;	//09/08/99: Pared en el SectorSecundario, a la que hace referencia = similar a un link de  la externa
    public CBicho pEscala;										// Si es una pared asociada a una escala
    public float fSaltoMaximo;
    public uint uFlags;

    public uint uNumVisitaEscala;			// Para recorridos de conectividad

    public short sGrupo;

    public CDynamicSet<TTramoPared> pConjuntoTramosPasables;										// 07/06/99: Enganche del CDynamicSet<TTramoPared>

    /// <summary>
    /// Only scalar fields are saved; vertices, sectors, the twin wall and the ladder reference have
    /// to be relinked after loading.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        Z0 = _pRW.savType(Z0);
        Z1 = _pRW.savType(Z1);
        VecPared = _pRW.savType(VecPared);
        fSaltoMaximo = _pRW.savType(fSaltoMaximo);
        uFlags = _pRW.savType(uFlags);
        uNumVisitaEscala = _pRW.savType(uNumVisitaEscala);

        sGrupo = _pRW.savType(sGrupo);

        return 0;
    }

    public void SetFlags(uint uNuevos) { uFlags = uNuevos; }
    public uint GetFlags() { return uFlags; }

    public void ActivaFlags(uint uNuevos) { uFlags |= uNuevos; }

    public void DesactivaFlags(uint uQuitar) { uFlags &= ~uQuitar; }

    /// <summary>
    /// Both visit tests share uNumVisitaEscala but compare it with different map counters, so a
    /// ladder visit and a wall visit overwrite each other.
    /// </summary>
    public void SetVisitadaEscala() { uNumVisitaEscala = pSector.GetMapa().GetNumVisita(); }

    public bool EstaVisitadaEscala() { return uNumVisitaEscala == pSector.GetMapa().GetNumVisita(); }
    public void SetVisitada() { uNumVisitaEscala = pSector.GetMapa().GetNumVisitaParedes(); }

    public bool EstaVisitada() { return uNumVisitaEscala == pSector.GetMapa().GetNumVisitaParedes(); }

    public void SetGrupo(short _sGrupo) { sGrupo = _sGrupo; }
    public short GetGrupo() { return sGrupo; }

    // del aVallado
    public bool AsociaEscala(CBicho _pEscala)
    {
	    bool bReturn = false;
	    TInfoEscala pInfoEscala = (_pEscala != null) ? (TInfoEscala)_pEscala.GetInfoEspecial() : null;
	    TPared pParedGemelaTuya = null;
        if (pInfoEscala != null)
        {
	        pParedGemelaTuya = (this == pInfoEscala.GetParedBajada()) ? pInfoEscala.GetParedSubida() : pInfoEscala.GetParedBajada();
        }

        if ((pInfoEscala != null) && (_pEscala != null) && (pEscala == null) && (pParedGemelaTuya != null) && (pParedGemelaTuya.pEscala == null)) {
	        TPared pParedGemelaPadre = pParedGemelaTuya;
	        ActivaFlags((uint)EntornoAPI.enum_FlagsPared.kParedUsableEscala);			// La activo como usable
	        pParedGemelaPadre.ActivaFlags((uint)EntornoAPI.enum_FlagsPared.kParedUsableEscala);			// La activo como usable (lo mismo con su gemela)

	        pEscala = _pEscala;
	        pParedGemelaPadre.pEscala = _pEscala;
	        bReturn = true;
        }
	    return bReturn;
    }

    public bool DesAsociaEscala()
    {
	    bool bReturn = false;
	    TInfoEscala pInfoEscalaZappeada = (pEscala != null) ? (TInfoEscala)pEscala.GetInfoEspecial() : null;
	    TPared pThatPared = null;

        if (pInfoEscalaZappeada != null)
        {
	        pThatPared = (this == pInfoEscalaZappeada.GetParedBajada()) ? pInfoEscalaZappeada.GetParedSubida() : pInfoEscalaZappeada.GetParedBajada();
        }

        // The paired release happens only when the other wall still holds a ladder; otherwise only
        // this wall is cleared. Both branches report success.
        if ((pEscala != null) && (pThatPared != null) && (pThatPared.pEscala != null))
        {
	        TPared pParedGemelaPadre = pThatPared;
	        DesactivaFlags((uint)EntornoAPI.enum_FlagsPared.kParedUsableEscala);							// Las desactiva (completamente)
	        pParedGemelaPadre.DesactivaFlags((uint)EntornoAPI.enum_FlagsPared.kParedUsableEscala);							// y su gemela!
	        pEscala = null;
	        pParedGemelaPadre.pEscala = null;
	        bReturn = true;
        }
        // Patch FASE-3D. 22/7/2002. OJOplasta. Introducido sólo para que las escaleras de mano de las paredes SALIENTES de las bastillas se puedan recoger, aunque vuelven a su ticket.
        else {
	        DesactivaFlags((uint)EntornoAPI.enum_FlagsPared.kParedUsableEscala);							// Las desactiva (completamente)
	        pEscala = null;
	        bReturn = true;
        }

	    return bReturn;
    }

    // 01/04/2004			Por culpa del Nodal mediático
    public bool AsociaGancho(CBicho pGancho)
    {
	    bool bReturn = false;

	    if (((pGancho != null) ? (TInfoGancho)pGancho.GetInfoEspecial() : null) != null && !TieneGanchoUsable())
	    {
		    ActivaFlags((uint)EntornoAPI.enum_FlagsPared.kParedUsableGancho);			// La activo como usable
		    bReturn = true;
	    }

	    return bReturn;
    }

    // 01/04/2004			Por culpa del Nodal mediático
    public bool DesAsociaGancho()
    {
	    bool bReturn = false;

	    if (TieneGanchoUsable())
	    {
		    DesactivaFlags((uint)EntornoAPI.enum_FlagsPared.kParedUsableGancho);							// Las desactiva (completamente)
		    bReturn = true;
	    }

	    return bReturn;
    }

    public bool EsEncaramable() { return ((uFlags & (uint)EntornoAPI.enum_FlagsPared.kParedEncaramable) != 0); }

    public bool EsEscalable() { return ((uFlags & (uint)EntornoAPI.enum_FlagsPared.kParedEscalable) != 0); }

    public bool EsParedBajada() { return ((uFlags & (uint)EntornoAPI.enum_FlagsPared.kParedBajada) != 0); }

    public bool EsParedPegable() { return ((uFlags & (uint)EntornoAPI.enum_FlagsPared.kParedNoPegable) == 0); }

    public bool EsParedSolida() { return ((uFlags & (uint)EntornoAPI.enum_FlagsPared.kParedNoDevuelveVelocidad) != 0); }	//02/03/2001
    public bool EsParedGolpeable() { return ((uFlags & (uint)EntornoAPI.enum_FlagsPared.kParedGolpeable) != 0); }		//01/04/2004 Para cosas del Nodal
    public bool EsParedEscalaDesplegable() { return ((uFlags & (uint)EntornoAPI.enum_FlagsPared.kParedEscalaDesplegable) != 0); }	// 01/04/2004. Cuando las paredes tienen usables, o escalables, tienen flags que no se reseteaban por culpa de las globjekts
    public bool EsParedGancho() { return ((uFlags & (uint)EntornoAPI.enum_FlagsPared.kParedGancho) != 0); }		// 01/04/2004
    public bool EsParedArrimable() { return ((uFlags & (uint)EntornoAPI.enum_FlagsPared.kParedArrimable) != 0); }	// 12/07/2004 kParedArrimable

    public bool TieneEscalaUsable() { return ((uFlags & (uint)EntornoAPI.enum_FlagsPared.kParedUsableEscala) != 0); }	// Esta pared es la que cuelga y mas llega
    public bool TieneGanchoUsable() { return ((uFlags & (uint)EntornoAPI.enum_FlagsPared.kParedUsableGancho) != 0); }	// Esta pared es la que cuelga y mas llega


    // Fase 2008. A raiz del Hack de la globjekt, en el montaña, las escaleras de mano no podían desplegarse permanentemente.
    public bool PuedeDesplegarEscala(TVector3 vPos, bool bExtricto = true)
    {
	    bool bReturn = false;
	    if (pParedGemela != null
	        // Primero necesito que sea "candidata"
	        && pParedGemela.EsParedEscalaDesplegable() && !pParedGemela.TieneEscalaUsable()
	        // Ahora necesita que se pueda, casi, teoricamente, ir al otro lado sin problemas
	        && pSector.EsTransitable() && (pSector.EsAlambrada() == false) && (pSector.SoloAptoParaCanijos() == false))
	    {
		    if (bExtricto)
		    {	// test de sector avanzado: debe quedar justo en un sector transitable
			    TVector2 vPoint;
			    vPoint = new TVector2(vPos.x, vPos.y);
			    TVector3 vPuntoMovido;
			    vPuntoMovido = new TVector3(); ;
			    TVector3 vPuntoSeparacion;
			    vPuntoSeparacion = new TVector3(); ;
			    DefsMotores.SeparaParedSinSalirseDelSector(pParedGemela, vPoint, 200.0f, ref vPuntoMovido);
                GlobalMembers.SubVector(ref vPuntoSeparacion, vPuntoMovido, vPos);
			    // En XY esta en la normal/perpendicular a la pared. Le empujo un poco más para asegurar.
			    float fRes = 1.02f;

				float fDistAteo;

                // The push scale is 1.02 plus 22.14 divided by the XY distance. For example, at a
                // distance of 100 the factor is 1.2414, so the offset gains about 22 units beyond
                // 2%. A zero distance keeps the factor at 1.02 and avoids dividing by zero.
                if ((fDistAteo = GlobalMembers.DistVectorXY(vPuntoMovido, vPos)) > 0.0f) { fRes += math.abs(-22.14f) / fDistAteo; }
			    // Z is dropped before scaling, so only the XY offset is extended.
			    vPuntoSeparacion.z = 0.0f;
			    GlobalMembers.ScaleVector(ref vPuntoSeparacion, vPuntoSeparacion, fRes);
			    GlobalMembers.AddVector(ref vPuntoMovido, vPuntoMovido, vPuntoSeparacion);

			    TSector pNewTeorico = GetSector().GetMapa().FindSector3D(vPuntoMovido);
			    if (pNewTeorico != null && pNewTeorico.EsTransitable())
			    {	// Use this wall
				    bReturn = true;
			    }
		    }
		    else
		    {	// solo supuesta
			    bReturn = true;
		    }
	    }
	    return bReturn;
    }

    public bool PuedeRecogerEscala() { return (pParedGemela != null && pParedGemela.EsParedEscalaDesplegable() && pParedGemela.TieneEscalaUsable()); }

    public bool PuedeColgarGancho(TVector3 vPos, bool bExtricto = true)
    {
	    bool bReturn = false;
	    if (pParedGemela != null
	        // Primero necesito que sea "candidata"
	        && pParedGemela.EsParedGancho() && !pParedGemela.TieneGanchoUsable()
	        && pSector.EsTransitable() && !pSector.EsAlambrada() && !pSector.SoloAptoParaCanijos())
	    {
		    float fAltura = pSector.GetAltura(vPos);
		    float fOtraAltura = pParedGemela.pSector.GetAltura(vPos);

		    // La altura es la del sector, no vPos.z
		    if (math.abs(fAltura - fOtraAltura) <= 314.0f
		   )
		    {
			    TVector3 vPuntoMovido;
			    vPuntoMovido = new TVector3(); ;
			    TSector pNewSector = null;
			    // pPos en Z está puesto al suelo
			    CalcPuntoParaDesenrollarGancho(vPos, ref vPuntoMovido, ref pNewSector);
			    // Dist2VectorXY is compared against 1600, which allows an XY distance of at most
			    // 40 units if it returns the squared distance.
			    if (pNewSector != null && GlobalMembers.Dist2VectorXY(vPos, vPuntoMovido) <= 1600.0f)
			    {
				    bReturn = true;
			    }
		    }

	    }

	    return bReturn;
    }

    /// <summary>
    /// Same as PuedeColgarGancho but without the height-difference limit. bExtricto is not used
    /// here.
    /// </summary>
    public bool PuedeDesenrollarGancho(TVector3 vPos, bool bExtricto = true)
    {
	    bool bReturn = false;
	    if (pParedGemela != null
	        // Primero necesito que sea "candidata"
	        && pParedGemela.EsParedGancho() && !pParedGemela.TieneGanchoUsable()
	        && pSector.EsTransitable() && !pSector.EsAlambrada() && !pSector.SoloAptoParaCanijos())
	    {
		    TVector3 vPuntoMovido;
		    vPuntoMovido = new TVector3(); ;
		    TSector pNewSector = null;
		    // pPos en Z está puesto al suelo
		    CalcPuntoParaDesenrollarGancho(vPos, ref vPuntoMovido, ref pNewSector);
		    if (pNewSector != null && GlobalMembers.Dist2VectorXY(vPos, vPuntoMovido) <= 1600.0f)
		    {
			    bReturn = true;
		    }
	    }

	    return bReturn;
    }

    /// <summary>
    /// ppSectorFinal is cleared first, so callers treat null as failure. pPosFinal is written only
    /// if the trace or the separation writes it.
    /// </summary>
    public void CalcPuntoParaDesenrollarGancho(TVector3 vPos, ref TVector3 pPosFinal, ref TSector ppSectorFinal)
    {
	    ppSectorFinal = null;
	    if (pParedGemela.pSector.EsTransitable())
	    {
		    TVector3 vPuntoLeivo;
		    vPuntoLeivo = new TVector3(); ;
		    TVector2 VectorNormal;
			VectorNormal = new TVector2();
            TVector3 vPosSector;
		    vPosSector =  new TVector3();
		    float fLambda = 0.0f;

		    // Halla punto de pared mas cercano
		    Geometry.geom2d_project_point_on_segment(vPos.x, vPos.y, pParedGemela.pV0.Coords.x, pParedGemela.pV0.Coords.y, pParedGemela.VecPared.x, pParedGemela.VecPared.y, ref fLambda);
		    // The point is projected onto the twin wall, clamped to its segment, pulled toward the
		    // sector centroid, and then dropped to the floor.
		    vPosSector.x = pParedGemela.pV0.Coords.x + pParedGemela.VecPared.x * fLambda;
		    vPosSector.y = pParedGemela.pV0.Coords.y + pParedGemela.VecPared.y * fLambda;
		    pParedGemela.GetSector().TiraHaciaCentroide(ref vPosSector);
		    vPosSector.z = pParedGemela.pSector.GetAltura(vPosSector);

		    // Halla punto por la normal y ajustalo a sector
		    MapaDefs.HallaNormal(ref VectorNormal, pParedGemela.VecPared);
		    GlobalMembers.NormalizeVector(ref VectorNormal);
		    vPuntoLeivo.x = vPosSector.x + VectorNormal.x * 10.0f;
		    vPuntoLeivo.y = vPosSector.y + VectorNormal.y * 10.0f;
		    vPuntoLeivo.z = vPosSector.z;

		    if (pParedGemela.pSector.GetMapa().TraceLineMoveConEsquivablesCriteria(vPosSector, vPuntoLeivo, pParedGemela.pSector, 10.0f, 10.0f, new FN_SECTOR_CRITERIA(CondicionesValidezSectorTransitable), ref ppSectorFinal, ref pPosFinal))
		    {
			    // On a successful trace the final position is the full 10-unit step along the
			    // normal.
			    pPosFinal = vPuntoLeivo;
		    }
	    }
	    else
	    {	// En caso de agua, devuelve el punto separado de la pared en un sector transitable.
		    DefsMotores.SeparaParedYDejaEnTransitable(pParedGemela, vPos, -22.14f, ref pPosFinal, ref ppSectorFinal);
	    }

    }

    public TPared GetGemela() { return pParedGemela; }

    public TVertice GetInicio() { return pV0; }
    public TVertice GetFinal() { return pV1; }

    public TVector2 GetCoordInicial() { return pV0.Coords; }
    public TVector2 GetCoordFinal() { return pV1.Coords; }

    public float GetVecParedX() { return (pV1.Coords.x - pV0.Coords.x); }
    public float GetVecParedY() { return (pV1.Coords.y - pV0.Coords.y); }
    public TVector2 GetVecPared() { return (new TVector2(GetVecParedX(), GetVecParedY())); }

    public void CalcNormal(ref TVector2 pVec)
    {
	    pVec.x = -GetVecParedY();
	    pVec.y = GetVecParedX();
    }

    public float GetZInicial() { return Z0; }
    public float GetZFinal() { return Z1; }

    public TSector GetOtroSector() { return pOtroSector; }
	public TSector GetSector() { return pSector; }

    public CBicho GetEscala() { return pEscala; }

    /// <summary>
    /// Computes the search point on this side, the dive start point, and the search point in the
    /// far sector. These are kept only where the traces succeed, and nothing is written unless both
    /// sectors are set.
    /// </summary>
    public void CalcDatosZambullirse(TVector3 PosPegadaPared, ref TVector3 pPosBuscador, ref TVector3 pInicioZambullirseMotor, ref TVector3 pPosSiguienteBuscador)
    {
	    TPared pParedSalida = null;
	    TVector2 vecNormal;
	    vecNormal = new TVector2();
	    float fLambdaD0, fLambdaD1, fLambdaSalida;
    	
	    TVector3 vCentroideSector;
	    vCentroideSector = new TVector3();
	    TVector3 vCentroideOSector;
	    vCentroideOSector = new TVector3();
	    TVector3 pPosFinal;
	    pPosFinal = new TVector3();
	    TVector2 vPuntoInicioInmersion;
	    vPuntoInicioInmersion = new TVector2();
    	
	    if ((pSector != null) && (pOtroSector != null))
	    {
		    MapaDefs.HallaNormal(ref vecNormal, VecPared);
		    GlobalMembers.NormalizeVector(ref vecNormal);
		    vCentroideSector = PosPegadaPared;
		    vCentroideOSector = PosPegadaPared;
		    pSector.TiraHaciaCentroide(ref vCentroideSector);
		    pOtroSector.TiraHaciaCentroide(ref vCentroideOSector);

		    fLambdaD0 = 25.0f;
		    fLambdaD1 = 25.0f;

		    // The dive starts 25 units along the normal from the point touching the wall.
		    pInicioZambullirseMotor.x = PosPegadaPared.x + vecNormal.x * fLambdaD0;
		    pInicioZambullirseMotor.y = PosPegadaPared.y + vecNormal.y * fLambdaD0;
		    pInicioZambullirseMotor.z = pSector.GetAltura(pInicioZambullirseMotor);

            TSector pSectorBlocker = null;
		    if (pSector.PuntoEnSector(pInicioZambullirseMotor)) {
			    // Punto de partida dentro de su sector
			    if (pSector.GetMapa().TraceLineMoveConEsquivablesCriteria(vCentroideSector, pInicioZambullirseMotor, pSector, 0.0f, 0.0f, new FN_SECTOR_CRITERIA(CondicionesValidezSectorZambullirsePre), ref pSectorBlocker, ref pPosFinal) == false)
			    {	// ERRORE: RAK. El Traceline ha colisionado con el rastrillo o similares (o volumenes especiales, en cuyo caso debemos gastarlos)
				    pPosBuscador = pPosFinal;
				    pInicioZambullirseMotor = pPosFinal;
			    } else { pPosBuscador = pInicioZambullirseMotor; }
		    }
		    else
		    {	// Punto de partida no esta en su sector, busca salida de sector
			    // If the start point is outside the sector, it is moved to where the normal leaves
			    // the sector.
			    fLambdaSalida = pSector.GetMapa().GetLambdaSalidaSector(pSector, new TVector2(PosPegadaPared.x, PosPegadaPared.y), vecNormal, ref pParedSalida);

			    pPosBuscador.x = PosPegadaPared.x + vecNormal.x * fLambdaSalida;
			    pPosBuscador.y = PosPegadaPared.y + vecNormal.y * fLambdaSalida;
			    pPosBuscador.z = pSector.GetAltura(pInicioZambullirseMotor);
			    pSector.TiraHaciaCentroide(ref pPosBuscador);
    							
			    if (pSector.GetMapa().TraceLineMoveConEsquivablesCriteria(vCentroideSector, pPosBuscador, pSector, 0.0f, 0.0f, new FN_SECTOR_CRITERIA(CondicionesValidezSectorZambullirsePre), ref pSectorBlocker, ref pPosFinal) == false)
			    {	// ERRORE: RAK.
				    pPosBuscador = pPosFinal;
				    pInicioZambullirseMotor = pPosFinal;
			    } else { pInicioZambullirseMotor = pPosBuscador; }
		    }

		    // Calculo de punto grafoso de inicio de coleman en sector de destino
		    vPuntoInicioInmersion.x = pInicioZambullirseMotor.x - vecNormal.x * (fLambdaD0 + fLambdaD1);
		    vPuntoInicioInmersion.y = pInicioZambullirseMotor.y - vecNormal.y * (fLambdaD0 + fLambdaD1);
		    if (pOtroSector.PuntoEnSector(vPuntoInicioInmersion))
		    {
			    pPosSiguienteBuscador.x = vPuntoInicioInmersion.x;
			    pPosSiguienteBuscador.y = vPuntoInicioInmersion.y;
		    }
		    else
		    {	// Busca colision con sector y obtenlo
			    fLambdaSalida = pSector.GetMapa().GetLambdaSalidaSector(pOtroSector, new TVector2(PosPegadaPared.x, PosPegadaPared.y), new TVector2(-vecNormal.x, -vecNormal.y), ref pParedSalida);

			    pPosSiguienteBuscador.x = PosPegadaPared.x - vecNormal.x * fLambdaSalida;
			    pPosSiguienteBuscador.y = PosPegadaPared.y - vecNormal.y * fLambdaSalida;
			    pOtroSector.TiraHaciaCentroide(ref pPosSiguienteBuscador);
		    }

		    if (pOtroSector.GetMapa().TraceLineMoveConEsquivablesCriteria(vCentroideOSector, pPosSiguienteBuscador, pOtroSector, 0.0f, 0.0f, new FN_SECTOR_CRITERIA(CondicionesValidezSectorZambullirsePost), ref pSectorBlocker, ref pPosFinal) == false)
		    {	// ERRORE: RAK. O alguna otra global que haya en la zona con el CROW
			    pPosSiguienteBuscador = pPosFinal;
		    }
		    pPosSiguienteBuscador.z = pOtroSector.GetAltura(pPosSiguienteBuscador);
	    }
    }

    // 23/05/2004		Ahora las ponemos en el centro del sector, y las metemos un palmo para atras por si acaso.
    public void CalcDatosEncaramarse(TVector3 PosPegadaPared, ref TVector3 pPosBuscador, ref TVector3 pInicioEncaramarseMotor, ref TVector3 pPosSiguienteBuscador)
    {
	    TPared pParedSalida = null;
	    TVector2 vecNormal;
	    vecNormal = new TVector2();
	    float fLambdaD0, fLambdaD1, fLambdaSalida;
	    MapaDefs.HallaNormal(ref vecNormal, VecPared);
	    GlobalMembers.NormalizeVector(ref vecNormal);

	    // Los pillo un poco en el borde, por si el algoritmo no casa muy bien
	    if (EsParedBajada())
	    {
		    fLambdaD0 = 5.0f;
		    fLambdaD1 = 19.7757f; // 0 es centro plano de sector, y 0.1 es la separacion habitual de una pared, y 0.05xy de coleman
	    }
	    else
	    {
		    fLambdaD0 = 12.0f;
		    fLambdaD1 = 10.0f; // 0 es centro plano de sector, y 0.1 es la separacion habitual de una pared, y 0.05xy de coleman
	    }
    		

	    pInicioEncaramarseMotor.x = PosPegadaPared.x + vecNormal.x * fLambdaD0;
	    pInicioEncaramarseMotor.y = PosPegadaPared.y + vecNormal.y * fLambdaD0;
	    pInicioEncaramarseMotor.z = pSector.GetAltura(pInicioEncaramarseMotor);
    	
        if (pSector.PuntoEnSector(pInicioEncaramarseMotor))
        {
		    pPosBuscador = pInicioEncaramarseMotor;
	    }
	    else
	    {	// Si no funciona como le da la gana, ponmelo mas al descarado
		    fLambdaSalida = pSector.GetMapa().GetLambdaSalidaSector(pSector, new TVector2(PosPegadaPared.x, PosPegadaPared.y), vecNormal, ref pParedSalida);
		    // The exit distance is pulled in 0.2 when it is larger than 0.2, otherwise halved, so
		    // the point stays inside the sector; for example, 3.0 becomes 2.8 and 0.1 becomes
		    // 0.05.
		    if (fLambdaSalida > 0.2f) { fLambdaSalida -= 0.2f; } else { fLambdaSalida *= 0.5f; }	// 16/7/2001 por si peta en filtro internamente, en Robin is lost

            pPosBuscador.x = PosPegadaPared.x + vecNormal.x * fLambdaSalida;
		    pPosBuscador.y = PosPegadaPared.y + vecNormal.y * fLambdaSalida;
		    pPosBuscador.z = pSector.GetAltura(pInicioEncaramarseMotor);
        }

	    TVector2 vIni = new TVector2();
	    vIni.x = pInicioEncaramarseMotor.x - vecNormal.x * (fLambdaD0 + fLambdaD1);
	    vIni.y = pInicioEncaramarseMotor.y - vecNormal.y * (fLambdaD0 + fLambdaD1);
	    if (pOtroSector.PuntoEnSector(vIni))
	    {
		    pPosSiguienteBuscador.x = vIni.x;
		    pPosSiguienteBuscador.y = vIni.y;
	    }
	    else
	    {	// Busca colision con sector y obtenlo
		    fLambdaSalida = pSector.GetMapa().GetLambdaSalidaSector(pOtroSector, new TVector2(PosPegadaPared.x, PosPegadaPared.y), new TVector2(-vecNormal.x, -vecNormal.y), ref pParedSalida);
		    if (fLambdaSalida > 0.2f) { fLambdaSalida -= 0.2f; } else { fLambdaSalida *= 0.5f; }	// 16/7/2001 por si peta en filtro internamente, en Robin is lost

            pPosSiguienteBuscador.x = PosPegadaPared.x - vecNormal.x * fLambdaSalida;
		    pPosSiguienteBuscador.y = PosPegadaPared.y - vecNormal.y * fLambdaSalida;
	    }
        pPosSiguienteBuscador.z = pOtroSector.GetAltura(pPosSiguienteBuscador);
    }

    // 23/05/2004		Ahora las ponemos en el centro del sector, y las metemos un palmo para atras por si acaso.
    public void CalcDatosAcantilado(TVector3 PosPegadaPared, ref TVector3 pPosBuscador, ref TVector3 pInicioEncaramarseMotor, ref TVector3 pPosSiguienteBuscador)
    {
	    TPared pParedSalida = null;
	    TVector2 vecNormal;
	    vecNormal = new TVector2();
	    float fLambdaD0, fLambdaD1, fLambdaSalida;
    	
	    MapaDefs.HallaNormal(ref vecNormal, VecPared);
	    GlobalMembers.NormalizeVector(ref vecNormal);

	    // Los pillo un poco en el borde, por si el algoritmo no casa muy bien
	    fLambdaD0 = 12.0f;
	    fLambdaD1 = 18.2f; // 0 es centro plano de sector, y 0.1 es la separacion habitual de una pared, y 0.05xy de coleman
    		

	    pInicioEncaramarseMotor.x = PosPegadaPared.x + vecNormal.x * fLambdaD0;
	    pInicioEncaramarseMotor.y = PosPegadaPared.y + vecNormal.y * fLambdaD0;
	    pInicioEncaramarseMotor.z = pSector.GetAltura(pInicioEncaramarseMotor);
    	
	    if (pSector.PuntoEnSector(pInicioEncaramarseMotor))
	    {
		    pPosBuscador = pInicioEncaramarseMotor;
	    }
	    else
	    {	// Si no funciona como le da la gana, ponmelo mas al descarado
		    fLambdaSalida = pSector.GetMapa().GetLambdaSalidaSector(pSector, new TVector2(PosPegadaPared.x, PosPegadaPared.y), vecNormal, ref pParedSalida);
		    if (fLambdaSalida > 0.2f) { fLambdaSalida -= 0.2f; } else { fLambdaSalida *= 0.5f; }	// 16/7/2001 por si peta en filtro internamente, en Robin is lost

            pPosBuscador.x = PosPegadaPared.x + vecNormal.x * fLambdaSalida;
		    pPosBuscador.y = PosPegadaPared.y + vecNormal.y * fLambdaSalida;
		    pPosBuscador.z = pSector.GetAltura(pInicioEncaramarseMotor);
        }

	    TVector2 vIni = new TVector2();
	    vIni.x = pInicioEncaramarseMotor.x - vecNormal.x * (fLambdaD0 + fLambdaD1);
	    vIni.y = pInicioEncaramarseMotor.y - vecNormal.y * (fLambdaD0 + fLambdaD1);
	    if (pOtroSector.PuntoEnSector(vIni))
	    {
		    pPosSiguienteBuscador.x = vIni.x;
		    pPosSiguienteBuscador.y = vIni.y;
	    }
	    else
	    {	// Busca colision con sector y obtenlo
		    fLambdaSalida = pSector.GetMapa().GetLambdaSalidaSector(pOtroSector, new TVector2(PosPegadaPared.x, PosPegadaPared.y), new TVector2(-vecNormal.x, -vecNormal.y), ref pParedSalida);
		    if (fLambdaSalida > 0.2f) { fLambdaSalida -= 0.2f; } else { fLambdaSalida *= 0.5f; }	// 16/7/2001 por si peta en filtro internamente, en Robin is lost

            pPosSiguienteBuscador.x = PosPegadaPared.x - vecNormal.x * fLambdaSalida;
		    pPosSiguienteBuscador.y = PosPegadaPared.y - vecNormal.y * fLambdaSalida;
	    }
        pPosSiguienteBuscador.z = pOtroSector.GetAltura(pPosSiguienteBuscador);
    }

    /// <summary>
    /// Group -1 means no group is assigned. The vertices, sectors and twin are not touched here.
    /// </summary>
    public void Init(uint _uFlags)
    {
	    pEscala = null;
	    uNumVisitaEscala = 0;
	    uFlags = _uFlags;
	    sGrupo = -1;
	    	
	    pConjuntoTramosPasables = null;
    }

    // estas condiciones se usan para averiguar si un punto esta de pie en la 
	// inmediacion de una pared zambullible.
    public static bool CondicionesValidezSectorZambullirsePre(TSector pSector)
    {
	    return ((pSector != null) && pSector.EsTransitable() && !pSector.EsTerrenoAguaProfunda() && !pSector.EsAlambrada());
    }

    // estas condiciones se usan para averiguar si un punto esta en la 
    // superficie de una lamina de agua.
    public static bool CondicionesValidezSectorZambullirsePost(TSector pSector)
    {
	    return ((pSector != null) && pSector.EsTransitable() && pSector.EsTerrenoAguaProfunda());
    }

    // estas condiciones se usan para encontrar una coordenada del sector de destino que coincida 
    // en xy con el final de la pared que acaba de atravesar.
    public static bool CondicionesValidezSectorTransitable(TSector pSector)
    {
	    return ((pSector != null) && pSector.EsTransitable());
    }

    // Devuelve el punto más cercano en sentido xy a la pared, limitado a sus extremos.
    public static void ProyectaPosSobrePared( TVector3 Pos, TPared pPared, ref TVector2 pPosFinal)
    {
	    float fLambda = 0;
    	
	    // Halla punto de pared mas cercano
	    Geometry.geom2d_project_point_on_line(Pos.x, Pos.y, pPared.GetCoordInicial().x, pPared.GetCoordInicial().y, pPared.VecPared.x, pPared.VecPared.y, ref fLambda);
    	
	    if (fLambda >= 1.0f)
	    {
            pPosFinal = pPared.GetCoordFinal();
	        return;
	    }
	    if (fLambda <= 0.0f)
	    {
            pPosFinal = pPared.GetCoordInicial();
	        return;
	    }
    	
	    GlobalMembers.AddScaledVector(ref pPosFinal, pPared.GetCoordInicial(), pPared.VecPared, fLambda);
    }
};
