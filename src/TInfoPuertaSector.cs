using UnityEngine;

/// Clase interna que almacena informacion sobre puertas de sector
public class TInfoPuertaSector
{
	/// <summary>
	/// GetTipoPuerta's numbers under the names the cursors switch on, as TInfoPuerta.TTipoPuerta has
	/// them.
	/// </summary>
	public static class TTipoPuerta
	{
		public const int TIPO_NORMAL = TInfoPuerta.TTipoPuerta.TIPO_NORMAL;
		public const int TIPO_AUTOTRANS = TInfoPuerta.TTipoPuerta.TIPO_AUTOTRANS;
		public const int TIPO_PORTILLOVENT = TInfoPuerta.TTipoPuerta.TIPO_PORTILLOVENT;
		public const int TIPO_PORTILLOVENTABJO = TInfoPuerta.TTipoPuerta.TIPO_PORTILLOVENTABJO;
		public const int TIPO_ESCOTILLA = TInfoPuerta.TTipoPuerta.TIPO_ESCOTILLA;
		public const int TIPO_COMPUERTA = TInfoPuerta.TTipoPuerta.TIPO_COMPUERTA;
	}

	// Estados p?blicos
    public bool babierta;
    public bool bbloqueada;
    public bool bforzable;
    public bool bNoPasaNiDios;
    public bool bElectrificable;
    public bool bElectrificada;
    public bool bCandada;

    public uint uEstadoPublico;
    public int iTipoPuerta;

    public const uint E_ABRIENDOSE = 0;
    public const uint E_CERRANDOSE = 1;
    public const uint E_ABIERTA = 2;
    public const uint E_CERRADA = 3;

	// Logica de la puerta
	public TDescriptorPosicion vp0 = new TDescriptorPosicion();		// Posicion "delante" de la puerta
	public TDescriptorPosicion vp1 = new TDescriptorPosicion();		// Posicion "detr?s" de la puerta
	public TDescriptorPosicion vPuntoDetras = new TDescriptorPosicion();		// Posicion "detr?s" de la puerta (generada si no esta definida en el edt)
    public TDescriptorPosicion vPuntoDelante = new TDescriptorPosicion();        // Posicion "delante" de la puerta (generada si no esta definida en el edt)
    //
    public const float DIST_DETRAS_PUERTA = 10.0f;
    public CBicho pBichoPadre;
    //
    // Vars calculadas en cada Run1() para las puertas giratorias
    public TVolColEspecial pVolColEspecial;					// Volumen actualmente desplegado
    public TVector3 vPosRotacion;							// Posicion del punto de articulación
    public TVector3 vPosMedia;								// Posicion por defecto de la puerta

    // Vars calculadas en cada Run1(), dependen del tiempo
    public TAngulo angAnguloGirado;		// Angulo que ha girado hasta el momento
    /// <summary>
    /// Returns the front point for the opener: the opener's own position if it is on the same map
    /// and closer to the door than vp0, otherwise vp0. The result is stored in shared state and
    /// overwritten on each call.
    /// </summary>
    public TDescriptorPosicion CalcP0(CBicho pAbridor)
    {
        if (pAbridor.GetSector().GetMapa() == vp0.pSector.GetMapa())
        {
            float dist2pAbridor = GlobalMembers.Dist2Vector(pAbridor.GetPos(), pBichoPadre.GetPos());
            float dist2P0 = GlobalMembers.Dist2Vector(vp0.Posicion, pBichoPadre.GetPos());
            if (dist2pAbridor < dist2P0)
            {
                vPuntoDelante.CopyFrom(pAbridor.GetpDescPos());
            }
            else
            {
                vPuntoDelante.CopyFrom(vp0);
            }
        }
        else
        {
            vPuntoDelante.CopyFrom(vp0);
        }
        return vPuntoDelante;
    }
    /// <summary>
    /// Returns the point behind the door. When the door is open and the opener stands on the swing
    /// side, the point is found by stepping DIST_DETRAS_PUERTA along the door's normal from the
    /// rotated door point.
    /// </summary>
    public TDescriptorPosicion CalcP1(CBicho pAbridor)
    {
        TAlgoEsquivable algoEsquivable = new TAlgoEsquivable();
        TVector3 vPosGiro = new TVector3(), vDir = new TVector3();
        TSector pSectorIni;
        TSector pSectorFin = null;
        TVector3 v3DirAbridor = new TVector3();
        TVector3 v3DirDelante = new TVector3();
        TVector3 v3PosBusqueda = new TVector3();
        //
        vPuntoDetras.CopyFrom(vp1);
        //
        // Si esta abierta, calculo vPuntoDetras
        if (babierta)
        {
            angAnguloGirado.SinCos(out float fSinGiro, out float fCosGiro);
            //
            {
                // The opener's position relative to the hinge; its dot product with the swing
                // normal tells which side the opener is on.
                TVector2 vDirPuertaDelante = new TVector2(pAbridor.GetPos().x - (vPosRotacion.x),
                                             pAbridor.GetPos().y - (vPosRotacion.y));
                GlobalMembers.SubVector(ref v3DirDelante, vPosMedia, vPosRotacion);
                //
                // Apunto hacia delante sin rotar, y giro ese vector para que apunte justo a donde debe volver
                vPosGiro.x = v3DirDelante.x * fCosGiro - v3DirDelante.y * fSinGiro;
                vPosGiro.y = v3DirDelante.x * fSinGiro + v3DirDelante.y * fCosGiro;
                //
                vDir.x = -vPosGiro.y;
                vDir.y = vPosGiro.x;
                TVector2 vNormalGiro = new TVector2(-vPosGiro.y, vPosGiro.x);
                if (GlobalMembers.DotProdVector(vDirPuertaDelante, vNormalGiro) > 0)
                {
                    vPosGiro.x += vPosRotacion.x;
                    vPosGiro.y += vPosRotacion.y;
                    vPosGiro.z = vPosMedia.z;
                    // The height is taken from the sector nearest vp1 at the rotated point, and
                    // that sector becomes the start of the trace.
                    vPosGiro.z = (pSectorIni = vp1.pSector.GetMapa().FindSectorCercano(vp1.Posicion, vPosGiro, vp1.pSector)).GetAltura(vPosGiro);
                    // Genero volumen de prueba para permitir el giro
                    GlobalMembers.NormalizeVector(ref vDir);
                    GlobalMembers.ScaleVector(ref vDir, vDir, DIST_DETRAS_PUERTA);
                    GlobalMembers.AddVector(ref v3PosBusqueda, vDir, vPosGiro);
                    // The door's own collision volume is passed as dodgeable so the trace is not
                    // stopped by the door itself.
                    algoEsquivable.Init(pVolColEspecial);
                    // Trace de un pto a otro
                    TPared pParedContacto = null;
                    if (pSectorIni.GetMapa().TraceLineMoveConEsquivablesCriteriaAlgoEsquivable(vPosGiro, v3PosBusqueda, pSectorIni, 0, 0,
                                                                     Criteria_TraceLinePuertasSector, ref pSectorFin, ref v3DirAbridor, ref pParedContacto, algoEsquivable) == false)
                    {
                        // If the trace hits something, the point reached by the trace replaces the
                        // full-distance target.
                        v3PosBusqueda = v3DirAbridor;
                    }
                    v3PosBusqueda.z = pSectorFin.GetAltura(v3PosBusqueda);
                    vPuntoDetras.Posicion = v3PosBusqueda;
                    vPuntoDetras.pSector = pSectorFin;
                }
            }
        }
        //
        //
        // Cogemos el mas cercano si estamos en el mismo escenario
        bool bMismoMapa = pAbridor.GetSector().GetMapa() == vPuntoDetras.pSector.GetMapa();
        if (bMismoMapa && GlobalMembers.Dist2Vector(pAbridor.GetPos(), pBichoPadre.GetPos()) < GlobalMembers.Dist2Vector(vPuntoDetras.Posicion, pBichoPadre.GetPos()))
        {
            vPuntoDetras.CopyFrom(pAbridor.GetpDescPos());
        }
        else if (CVolColision.SiIntersecaPuntualConVolumen(vPuntoDetras.Posicion, pVolColEspecial.pVolCol, pVolColEspecial.vPos, pVolColEspecial.tAng))
        {
            vPuntoDetras.CopyFrom(vp1);
        }
        //
        return vPuntoDetras;
    }
    public TDescriptorPosicion GetPos0Inicial()
    {
        return vp0;
    }

    public TDescriptorPosicion GetPos1Inicial()
    {
        return vp1;
    }

    public bool EstaAbierta()
    {
        return babierta;
    }

    public bool EstaBloqueada()
    {
		// NoPasaNiDios overrides everything: the door reports locked and not forceable whatever
		// the other flags say.
		return bNoPasaNiDios || bbloqueada;
    }

    public bool EsForzable()
    {
		return !bNoPasaNiDios && bforzable;
	}

    public bool EstaCandada()
    {
        return bCandada;
    }

    public bool EsElectrificable()
    {
        return bElectrificable;
    }

    public bool EstaElectrificada()
    {
        return bElectrificada;
    }

    public uint GetEstado()
    {
        return uEstadoPublico;
    }

    public int GetTipoPuerta()
    {
        return iTipoPuerta;
    }

    /// <summary>
    /// Field order is the save format and must match between reading and writing.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
    	babierta = _pRW.savType(babierta);
    	bbloqueada = _pRW.savType(bbloqueada);
        bforzable = _pRW.savType(bforzable);
        bNoPasaNiDios = _pRW.savType(bNoPasaNiDios);
        bElectrificable = _pRW.savType(bElectrificable);
        bElectrificada = _pRW.savType(bElectrificada);
        bCandada = _pRW.savType(bCandada);
        uEstadoPublico = _pRW.savType(uEstadoPublico);
        iTipoPuerta = _pRW.savType(iTipoPuerta);
        vp0.Serialise(_pRW);
        vp1.Serialise(_pRW);
        vPosRotacion = _pRW.savType(vPosRotacion);
        vPosMedia = _pRW.savType(vPosMedia);
        vPuntoDetras.Serialise(_pRW);
        vPuntoDelante.Serialise(_pRW);
        angAnguloGirado = _pRW.savType(angAnguloGirado);
    	return 0;
    }


    /// <summary>
    /// Traces stop at auto-transfer sectors and at null sectors, so the behind point never ends up
    /// in one.
    /// </summary>
    static bool Criteria_TraceLinePuertasSector(TSector _pSector)
    {
        return _pSector != null && _pSector.EsAutoTransferPeatones() == false && _pSector.EsAutoTransferVehiculos() == false;
    }
};
