/*
 * These members of the pedestrian motor place the body at the start of a ladder, hook or cable
 * climb, derive repeatable pseudo-random values from the entity token and position, test its
 * collision volume against other entities and special volumes, and turn collisions, run-overs and
 * explosions into impulses. The positioning methods write the pending state
 * m_EstadoEstaticoDinamico together with m_Destino and m_fTopEscalada, so the climb moves between
 * the start point and a target height. The collision handlers add escape vectors into m_Impulso
 * and count them in m_uNumImpulsos. AplicaImpulsosForzosos later turns those impulses into a move
 * and commits it only if the position is legal and unblocked. GestionIOHabitaculo follows the body
 * into and out of a cabin through m_bEnHabitaculo and m_uTipoActividad, which
 * LambdaEsquivableMasCercano and AplicaImpulsosForzosos check before doing any work.
 */
using System;
using System.Linq;

public partial class CMotorPeaton : CMotor
{
//------------------------------------------------------------------------
//------------------------------------------------------------------------

    void CumpleOrdenPasandoVallaHastaFachada()
    {
        // The free animation is dropped first (unless m_bPalmando is set), so the facade idle mode
        // set next is the one the animator uses; only then are the state and the order completion
        // updated.
        QuitaSecuenciaLibre();
        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
        m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_FACHADA);
        SetEstadoSTIN_QUIETO_FACHADA();
        DaOrdenPorCumplida();
    }

//------------------------------------------------------------------------
//------------------------------------------------------------------------

    void OrdenIncorrecta()
    {
        // If the current state's registry entry defers interruptions, the failure is only recorded
        // in m_bOrdenActualFallara and the state is kept; otherwise the state switches to failed
        // at once.
        if (RegistroEstados[m_uEstado].InterrupcionDiferida())
        {
            m_bOrdenActualFallara = true;
            return;
        }
        SetEstadoSTIN_FALLADO();
    }

//------------------------------------------------------------------------
//------------------------------------------------------------------------

    TAngulo GetAnguloPseudoAleatorio()		// Pensado para obtener simpre el mismo angulo para un mismo peatón
    {
        // The angle depends only on the token: each character code is multiplied by 13 and summed,
        // so the same token gives the same angle on every call. For example, the token "AB" gives
        // (65 + 66) * 13 = 1703, which is passed to SetGrados as it is.
        string sToken = m_pBicho.GetToken();
        int n = sToken.Length;
        uint dSumaPer = 0;
        for(int i = 0;i < n;i++)
        {
            uint c = sToken[i];
            dSumaPer += c * 13;
        }
        TAngulo Angulo = new TAngulo();

        Angulo.SetGrados(dSumaPer);

        return(Angulo);
    }

//------------------------------------------------------------------------
//------------------------------------------------------------------------

    void PonSecuenciaLibre(uint iSec, int iNumTicksTimerAnim = 0) // Si NumTicks>0 se usa ese valor, si es<0 se usa la longitud de la anim
    {
        // Zero leaves m_uTimerAnim unchanged. A positive value such as 30 sets the timer to 30
        // ticks, and any negative value sets it to the length of sequence iSec. The timer is set
        // even while m_bPalmando is on, although the animation itself is not.
        if (iNumTicksTimerAnim != 0)
        {
            if (iNumTicksTimerAnim > 0)
                m_uTimerAnim = (uint)iNumTicksTimerAnim;
            else
                m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(iSec);
        }

        // While m_bPalmando is set the animator is left alone, so the timer may change with no new
        // free sequence.
        if (!m_bPalmando)
            m_UsaAnim.SetModoAnimLibre(iSec);
    }

//------------------------------------------------------------------------
//------------------------------------------------------------------------

    void QuitaSecuenciaLibre()
    {
        if (!m_bPalmando)
            m_UsaAnim.QuitaSecLibre();
    }

//------------------------------------------------------------------------
//------------------------------------------------------------------------

    void PonEnPosicionInicioEscalada(bool bSubiendo)
    {
	// The window info is read only when the ladder info points to a window. A ladder deployed from
	// a window whose info does not resolve takes the same path as a missing ladder.
	CBicho pEscala = m_pEscala;
	TInfoEscala pInfoEscala = (pEscala != null) ? (TInfoEscala)pEscala.GetInfoEspecial() : null;
	TInfoVentana pInfoVentana = (pInfoEscala != null && pInfoEscala.pVentana != null) ? (TInfoVentana)pInfoEscala.pVentana.GetInfoEspecial() : null;
        TVectorCyl Desplazamiento = new TVectorCyl();

	// The ladder path needs ladder info and, for a window ladder, window info. Otherwise the body
	// is placed against m_pPared, as if gripping the wall.
	if (pInfoEscala != null && (!pInfoEscala.EstaDesplegadaDesdeVentana() || pInfoVentana != null))
	{
	    if (pInfoEscala.EstaDesplegadaDesdeVentana())
	    {
		// Escalera desplegada a partir de una ventana
		// El ultimo nodo de la uVentana es la referencia de la escalera
		// El ultimo nodo es la parte alta
		m_EstadoEstaticoDinamico.Posicion = pInfoEscala.GetPuntoBajo();
		// The top is the low point z plus the ladder height minus 50, so a low z of 100 and a
		// height of 300 give 350. The z where stepping off ends is that same top.
		m_fTopEscalada = pInfoEscala.GetPuntoBajo().z + pInfoEscala.GetAltura() - 50f;
		m_fZFinDesencaramandose = m_fTopEscalada;
	    }
	    else if (pInfoEscala.EstaDesplegadaSobreValla())
	    {
		// This choice reads the field m_bSubiendo, not the parameter. Only a plain deployable,
		// non-automatic ladder, neither sheet nor submarine, with m_bSubiendo false, starts at the
		// high point and has its sector looked up in 3D there.
		if (!m_bSubiendo && !pInfoEscala.EsSabana() && !pInfoEscala.EsDeSubmarino() && pInfoEscala.EsDesplegable() && !pInfoEscala.EsAutomatica())
		{
		    m_EstadoEstaticoDinamico.Posicion = pInfoEscala.GetPuntoAlto();
                    m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector().GetMapa().FindSector3D(m_EstadoEstaticoDinamico.Posicion);
		}
		else
		{
		    m_EstadoEstaticoDinamico.Posicion = pInfoEscala.GetPuntoBajo();
		}
		// Going down adds 180 degrees to the pending heading.
		if (!bSubiendo)
                    m_EstadoEstaticoDinamico.Ang.SetSuma(m_EstadoEstaticoDinamico.Ang, TAngulo.c_180_Ang);
                // The top of a fence ladder is 67.82 below its high point.
                m_fTopEscalada = pInfoEscala.GetPuntoAlto().z - 67.82f;
		m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ESCALANDO);
	        m_fZFinDesencaramandose = m_fTopEscalada;
	    }
	    else
	    {
		// The height of an animation sequence's relative displacement is subtracted from the
		// ladder top. A low z of 0, a height of 400 and a displacement of 120 give a top of 280.
		m_pBicho.Anim_GetPosRelGenSecuencia(219,ref Desplazamiento);
		if (!pInfoEscala.EsDeSubmarino())
		{
		    m_EstadoEstaticoDinamico.Posicion = pInfoEscala.GetPuntoBajo();
		    m_fTopEscalada = m_EstadoEstaticoDinamico.Posicion.z + pInfoEscala.GetAltura() - Desplazamiento.Altura;
		}
		else
		{
		    // A submarine ladder starts at its high point, and its top is 50 below it.
		    m_EstadoEstaticoDinamico.Posicion = pInfoEscala.GetPuntoAlto();
		    m_fTopEscalada = m_EstadoEstaticoDinamico.Posicion.z - 50f;
	        }
                m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ESCALANDO);
	    }
	    if (bSubiendo)
            {
		// Going up, the target z is the top, so the climb runs from the start z up to
		// m_fTopEscalada.
		m_Destino.z = m_fTopEscalada;
	    }
	    else
            {
                // Going down a window ladder, the target is fAlturaSabana for a sheet and
                // otherwise the floor of the lower sector at the low point. The start z is lifted
                // to the top.
                if (pInfoEscala.EstaDesplegadaDesdeVentana())
                {
		    if (pInfoEscala.EsSabana())
			m_Destino.z = pInfoEscala.fAlturaSabana;
		    else
		        m_Destino.z = pInfoEscala.GetSectorBajo(true).GetAltura(pInfoEscala.GetPuntoBajo());
		    m_EstadoEstaticoDinamico.Posicion.z = m_fTopEscalada;
		}
                else if (pInfoEscala.EsSabana() || pInfoEscala.EsDeSubmarino())
                {
		    m_Destino.z = pInfoEscala.fAlturaSabana;
		}
                else
                {
		    // Other ladders go down to the floor height of the wall's own sector below the start
		    // position.
		    m_Destino.z = m_pPared.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
		}
                if (!pInfoEscala.EstaDesplegadaDesdeVentana())
                {
                    // A non-window ladder keeps the body's current z as the start when the ladder
                    // and the body share m_nEscenario and the ladder is not a submarine one.
                    // Otherwise the start is the ladder's high point z.
                    if (m_pEscala.m_nEscenario == m_pBicho.m_nEscenario && !pInfoEscala.EsDeSubmarino())
                        m_EstadoEstaticoDinamico.Posicion.z = m_pBicho.m_DescPos.Posicion.z;
		    else
		        m_EstadoEstaticoDinamico.Posicion.z = pInfoEscala.GetPuntoAlto().z;
                }
	    }
	}
	else
        {
	    // Se ha caido la escalera, se va a freir esparragos.
            TVector2 Pos2D = new TVector2();
            // With no usable ladder, the current position is projected onto the wall and the start
            // point is placed 12 units off it without leaving the sector.
            TPared.ProyectaPosSobrePared(m_pBicho.m_DescPos.Posicion,m_pPared,ref Pos2D);
	    DefsMotores.SeparaParedSinSalirseDelSector(m_pPared,Pos2D,12f,ref m_EstadoEstaticoDinamico.Posicion);

	    if (m_bEscalandoHaciaValla)
		m_pBicho.Anim_GetPosRelGenSecuencia(280,ref Desplazamiento);
	    else
		m_pBicho.Anim_GetPosRelGenSecuencia(279,ref Desplazamiento);
	    // The top is the floor of the sector on the far side of the wall at the projected point,
	    // minus the displacement of one of two sequences chosen by m_bEscalandoHaciaValla.
	    m_fTopEscalada = m_pPared.GetOtroSector().GetAltura(Pos2D) - Desplazamiento.Altura;
            m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_COGIENDO_MURO);

	    if (bSubiendo)
            {
		m_Destino.z = m_fTopEscalada;
	    }
	    else
            {
		m_Destino.z = m_pPared.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
		m_EstadoEstaticoDinamico.Posicion.z = m_pBicho.m_DescPos.Posicion.z;
	    }
	}
	// Every path copies the start x and y into the target, so the climb only changes z.
	m_Destino.x = m_EstadoEstaticoDinamico.Posicion.x;
	m_Destino.y = m_EstadoEstaticoDinamico.Posicion.y;
	// Apart from the window case, the wall sector is set unless the ladder is plain, deployable
	// and non-automatic with m_bSubiendo false. In that case pSector keeps the value set earlier,
	// such as the 3D lookup from the high point on a fence.
	if (pInfoEscala != null && pInfoEscala.EstaDesplegadaDesdeVentana())
	{
	    m_EstadoEstaticoDinamico.pSector = pInfoEscala.GetSectorBajo(true);
	}
        else if (m_bSubiendo || pInfoEscala == null || pInfoEscala.EsSabana() || pInfoEscala.EsDeSubmarino() || !pInfoEscala.EsDesplegable() || pInfoEscala.EsAutomatica())
        {
	    m_EstadoEstaticoDinamico.pSector = m_pPared.pSector;
	}
    }

//------------------------------------------------------------------------
//------------------------------------------------------------------------

    void PonEnPosicionInicioEscaladaGancho(bool bSubiendo)
    {
	// This follows the ladder placement for a hook. A fence hook starts at its low point in both
	// directions, and the final sector is the wall sector whenever the hook is not hung from a
	// window, even when the hook info is null.
	CBicho pGancho = m_pGancho;
	TInfoGancho pInfoGancho = (pGancho != null) ? (TInfoGancho)pGancho.GetInfoEspecial() : null;
	TInfoVentana pInfoVentana = (pInfoGancho != null && pInfoGancho.pVentana != null) ? (TInfoVentana)pInfoGancho.pVentana.GetInfoEspecial() : null;
        TVectorCyl Desplazamiento = new TVectorCyl();

        if (pInfoGancho != null && (!pInfoGancho.EstaColgadoAVentana() || pInfoVentana != null))
	{
	    if (pInfoGancho.EstaColgadoAVentana())
	    {
		// Escalera desplegada a partir de una ventana
		// El ultimo nodo de la uVentana es la referencia de la escalera
		// El ultimo nodo es la parte alta
		m_EstadoEstaticoDinamico.Posicion = pInfoGancho.GetPuntoBajo();
		m_fTopEscalada = pInfoGancho.GetPuntoBajo().z + pInfoGancho.GetAltura() - 50f;
		m_fZFinDesencaramandose = m_fTopEscalada;
	    }
	    else if (pInfoGancho.EstaColgadoAValla())
	    {
		// Gancho desplegada sobre una valla
		m_EstadoEstaticoDinamico.Posicion = pInfoGancho.GetPuntoBajo();
		if (!bSubiendo)
                    m_EstadoEstaticoDinamico.Ang.SetSuma(m_EstadoEstaticoDinamico.Ang, TAngulo.c_180_Ang);
                m_fTopEscalada = pInfoGancho.GetPuntoAlto().z - 67.82f;
		m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO);
	        m_fZFinDesencaramandose = m_fTopEscalada;
	    }
	    else
            {
		m_pBicho.Anim_GetPosRelGenSecuencia(244,ref Desplazamiento);
		m_EstadoEstaticoDinamico.Posicion = pInfoGancho.GetPuntoBajo();
		m_fTopEscalada = m_EstadoEstaticoDinamico.Posicion.z + pInfoGancho.GetAltura() - Desplazamiento.Altura;
		m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO);
	    }
	    if (bSubiendo)
            {
		m_Destino.z = m_fTopEscalada;
	    }
	    else if (pInfoGancho.EstaColgadoAVentana())
            {
                // For a hook of fAltura 314 or more, going down ends at the window's hook
                // destination z minus fAltura plus 50. A destination of 500 and a height of 320
                // give 230. Shorter hooks go down to the floor of the lower sector.
                if (pInfoGancho.fAltura >= 314)
                    m_Destino.z = pInfoVentana.GetDescPosDestinoEnGancho().Posicion.z - pInfoGancho.fAltura + 50f;
                else
		    m_Destino.z = pInfoGancho.GetSectorBajo().GetAltura(pInfoGancho.GetPuntoBajo());
		m_EstadoEstaticoDinamico.Posicion.z = m_fTopEscalada;
	    }
	    else
            {
		m_Destino.z = m_pPared.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
    		// As with ladders, sharing m_nEscenario with the hook keeps the body's own z as the
    		// start; otherwise the hook's high point z is used.
    		if (m_pGancho.m_nEscenario == m_pBicho.m_nEscenario)
                    m_EstadoEstaticoDinamico.Posicion.z = m_pBicho.m_DescPos.Posicion.z;
		else
		    m_EstadoEstaticoDinamico.Posicion.z = pInfoGancho.GetPuntoAlto().z;
	    }
	}

	m_Destino.x = m_EstadoEstaticoDinamico.Posicion.x;
	m_Destino.y = m_EstadoEstaticoDinamico.Posicion.y;
	// The sector follows the hook's window when there is one and the wall otherwise, so the
	// null-hook fallback also ends in the wall sector.
	if (pInfoGancho != null && pInfoGancho.EstaColgadoAVentana())
	{
	    m_EstadoEstaticoDinamico.pSector = pInfoGancho.GetSectorBajo();
	}
        else
        {
	    m_EstadoEstaticoDinamico.pSector = m_pPared.pSector;
        }
    }

//------------------------------------------------------------------------
//------------------------------------------------------------------------

    void PonteEnPosicionDeCable()
    {
        // The body is projected onto the line from the cable start to its end. dProy is the
        // fraction along that span, 0 at the start and 1 at the end, and values outside that range
        // are clamped to an end. With a start of (0,0), an end of (100,0) and the body at (40,5),
        // dProy is 0.4 and the point is (40,0). A body at (130,5) gives 1.3 and is placed at the
        // end.
        TVector2 vCoordenada = new TVector2();
        vCoordenada.x=m_pCable.GetPosFin().x - m_pCable.GetPosIni().x;
        vCoordenada.y=m_pCable.GetPosFin().y - m_pCable.GetPosIni().y;
        float dProy = 0.0f;
        Geometry.geom2d_project_point_on_line(m_pBicho.m_DescPos.Posicion.x, m_pBicho.m_DescPos.Posicion.y, m_pCable.GetPosIni().x, m_pCable.GetPosIni().y, vCoordenada.x, vCoordenada.y, ref dProy);
        if (dProy>1.0f) {
            // Solo pongo la posición, la altura la pondré después en el primer tick
            m_EstadoEstaticoDinamico.Posicion.x=m_pCable.GetPosFin().x;
            m_EstadoEstaticoDinamico.Posicion.y=m_pCable.GetPosFin().y;
            m_EstadoEstaticoDinamico.pSector=m_pCable.GetSectorFin();
        }
        else if (dProy<0) {
            // Solo pongo la posición, la altura la pondré después en el primer tick
            m_EstadoEstaticoDinamico.Posicion.x=m_pCable.GetPosIni().x;
            m_EstadoEstaticoDinamico.Posicion.y=m_pCable.GetPosIni().y;
            m_EstadoEstaticoDinamico.pSector=m_pCable.GetSectorIni();
        } else {
            m_EstadoEstaticoDinamico.Posicion.x=m_pCable.GetPosIni().x+vCoordenada.x*dProy;
            m_EstadoEstaticoDinamico.Posicion.y=m_pCable.GetPosIni().y+vCoordenada.y*dProy;
            // Between the ends, the sector is found by walking from the current position to the
            // new point, starting in the current sector.
            m_EstadoEstaticoDinamico.pSector=m_pBicho.GetSector().GetMapa().FindSectorDirec(m_pBicho.m_DescPos.Posicion,m_EstadoEstaticoDinamico.Posicion,m_pBicho.GetSector());
        }
        TVectorCyl vDesPatas = new TVectorCyl();
        m_pBicho.GetAnimador().GetPosRelGenSecuencia(261,ref vDesPatas);
        // Nothing here sets z outright. The displacement height of an animation sequence is
        // subtracted from whatever z the pending state already holds.
        m_EstadoEstaticoDinamico.Posicion.z-=vDesPatas.Altura;
    }

//------------------------------------------------------------------------
//------------------------------------------------------------------------

    void AdhiereBichoAPared(TPared pPared)
    {
        // The position is projected onto the wall and moved 7 units off it within the wall's
        // sector. It is then committed with that sector.
        TVector2 CoordenadaPared = new TVector2();
        TVector3 PuntoPared = new TVector3();

        TPared.ProyectaPosSobrePared(m_pBicho.m_DescPos.Posicion, pPared, ref CoordenadaPared);
        DefsMotores.SeparaParedSinSalirseDelSector(pPared, CoordenadaPared, 7f, ref PuntoPared);

        m_EstadoEstaticoDinamico.pSector = pPared.pSector;
        ConfirmaEstadoEstaticoLineal(PuntoPared, m_EstadoEstaticoDinamico.pSector);
    }

//------------------------------------------------------------------------
//------------------------------------------------------------------------

    TAngulo CalculaInclinacionPorVelZ(float fVelZ)
    {
        // The vertical speed is clamped to [-2, 2] and mapped to 70 * sin(v * pi / 4) degrees.
        // Speed 2 gives 70, speed 1 about 49.5, and speed -5 clamps to -70.
        TAngulo AngInclinacion = new TAngulo();
        float fVelZHorz = fVelZ;

        if (fVelZ < -2)
            fVelZHorz = -2;
        else if (fVelZ > 2)
            fVelZHorz = 2;

        AngInclinacion.SetGrados(70 * (float)Math.Sin(fVelZHorz * (float)Math.PI/2 / 2));

        return(AngInclinacion);
    }

//------------------------------------------------------------------------
//------------------------------------------------------------------------

    uint CalcRandom(uint uLow,uint uHigh) // ojo, los dos son inclusivos
    {
	// The seed is the rounded sum x*3 + y*13 + z*19 of the position, plus each token character
	// times its index, so the first character adds nothing. It is then folded into [uLow, uHigh]
	// with both ends included. For example, low 1, high 3 and seed 10 give 1 + 10 % 3 = 2.
	uint dRandom = (uint)Math.Floor(m_pBicho.m_DescPos.Posicion.x*3+ m_pBicho.m_DescPos.Posicion.y*13 + m_pBicho.m_DescPos.Posicion.z*19 + 0.5f);
	string pToken = m_pBicho.GetToken();
	int n = pToken.Length;
	for(int i=0;i<n;i++)
        {
	    dRandom+=(uint)(pToken[i]*i);
	}
	dRandom = (uint)(uLow + (dRandom % (uHigh-uLow+1)));
	return dRandom;
    }

//------------------------------------------------------------------------
//------------------------------------------------------------------------

    bool PuntoDelantePared(TPared pPared,TVector3 m_Destino)
    {
	// The parameter named m_Destino hides the field of the same name inside this method. The wall
	// direction's normal is dotted with the vector from the wall start to the point, and a point
	// exactly on the line counts as in front.
	TVector2 vectorNormal = new TVector2();
        TVector2 vParedYPunto = new TVector2();

        vParedYPunto.x = pPared.GetCoordFinal().x - pPared.GetCoordInicial().x;
        vParedYPunto.y = pPared.GetCoordFinal().y - pPared.GetCoordInicial().y;
        MapaDefs.HallaNormal(ref vectorNormal, vParedYPunto);

        vParedYPunto.x = (m_Destino.x-pPared.GetCoordInicial().x);
        vParedYPunto.y = (m_Destino.y-pPared.GetCoordInicial().y);
        return(GlobalMembers.DotProdVector(vectorNormal,vParedYPunto)>=0);
    }

//------------------------------------------------------------------------
//------------------------------------------------------------------------

    bool SectorMeAutoTransfiere(TSector pSector)
    {
        bool bAutoTransferenciaMe = false;

        // The result is true only when the sector is flagged for pedestrian auto-transfer and the
        // world has transfer info for it with a destination sector.
        if (pSector != null && pSector.EsAutoTransferPeatones() == true)
        {
            CAutoTransfers.TATInfo ATInfo = (CAutoTransfers.TATInfo)Globals.g_pMundo.GetAutoTransferInfo(pSector);
            bAutoTransferenciaMe = ATInfo != null && ATInfo.GetSectorDestino() != null;
        }

        return(bAutoTransferenciaMe);
    }

//------------------------------------------------------------------------
//------------------------------------------------------------------------

    bool VolumenImpideMoverme(TEstadoEstaticoDinamico EstEstDin, CVolColision pVolOtro, TSector pSecOtro, TVector3 PosOtro, TAngulo AngOtro)
    {
        bool bChoqueConVolColOtro = false;
        // The other volume counts only if it is in the same map. After the point test of the
        // pending position against the other volume, the two vertical spans must overlap. With
        // mine at z 0 and height 180, another at z 150 blocks, while one at z 200 does not,
        // because 200 > 180. Touching spans count as overlapping.
        if (pSecOtro != null && m_pBicho.GetSector() != null && pVolOtro != null && pSecOtro.GetMapa() == m_pBicho.GetSector().GetMapa())
        {
            bChoqueConVolColOtro = CVolColision.SiIntersecaPuntualConVolumen(EstEstDin.Posicion, pVolOtro, PosOtro, AngOtro);
            if (bChoqueConVolColOtro)
            {
                float dAltVolPropio = EstEstDin.Posicion.z + m_pBicho.GetVolColision().GetAltura();
                float dAltVolOtro = PosOtro.z + pVolOtro.GetAltura();
                bChoqueConVolColOtro = ! (EstEstDin.Posicion.z > dAltVolOtro || PosOtro.z > dAltVolPropio);
            }
        }
	return(bChoqueConVolColOtro);
    }

//------------------------------------------------------------------------
//------------------------------------------------------------------------

    bool VolumenImpideMovermeSoloZ(TEstadoEstaticoDinamico EstEstDin, CVolColision pVolOtro, TSector pSecOtro, TVector3 PosOtro)
    {
        // This is the same map and vertical span test with no horizontal test, so any volume in
        // the same map whose height range overlaps passes.
        bool bChoqueConVolColOtro = m_pBicho.GetSector() != null && pVolOtro != null && pSecOtro != null && pSecOtro.GetMapa() == m_pBicho.GetSector().GetMapa();
        if (bChoqueConVolColOtro)
        {
            float dAltVolPropio = EstEstDin.Posicion.z + m_pBicho.GetVolColision().GetAltura();
            float dAltVolOtro = PosOtro.z + pVolOtro.GetAltura();
            bChoqueConVolColOtro = ! (EstEstDin.Posicion.z > dAltVolOtro || PosOtro.z > dAltVolPropio);
        }
	return(bChoqueConVolColOtro);
    }

//------------------------------------------------------------------------
//------------------------------------------------------------------------

    private float LambdaEsquivableMasCercano(TEstadoEstaticoDinamico EstEstDin, TVector2 pDireccion)
    {
        // The result starts at 1, so 1 is returned when there is no hit, inside a cabin, or with
        // no volume or sector. The segment starts at the field m_Destino, not at the pending
        // position, and runs along pDireccion. For each dodgeable entity or special volume that
        // overlaps vertically, the smallest intersection fraction is kept, so hits at 0.3 and 0.7
        // give 0.3.
        float LambdaMin = 1.0f;

        if (m_pBicho.GetVolColision() != null && m_pBicho.GetSector() != null && m_uTipoActividad != TPeato_MMT.MMT_EN_EXTERIOR_HABITACULO && m_uTipoActividad != TPeato_MMT.MMT_EN_HABITACULO)
        {
            foreach (CBicho pBicho in Globals.g_pMundo.GetListaBichosEsquivables().realList)
            {
                if (m_pBicho != pBicho && VolumenImpideMovermeSoloZ(EstEstDin, pBicho.GetVolColision(), pBicho.GetSector(), pBicho.m_DescPos.Posicion) == true)
                {
                    float[] pLambda = new float[2];
                    TCortePoly[] pSentido = Arrays.NewArray<TCortePoly>(2);
                    uint uNumCortes = CVolColision.CalcIntersecciones2DSegmentoConVolumen(new TVector2(m_Destino.x, m_Destino.y), pDireccion, pBicho.GetVolColision(), pBicho.m_DescPos.Posicion, pBicho.GetAngulo(), pLambda, pSentido);
		    // Only one or two crossings are used; any other count leaves the minimum unchanged.
		    switch(uNumCortes)
                    {
                        case 1:
                            if (pLambda[0] < LambdaMin)
                                LambdaMin = pLambda[0];
                       break;
                        case 2:
                            if (pLambda[0] < LambdaMin)
                                LambdaMin = pLambda[0];
                            if (pLambda[1] < LambdaMin)
                                LambdaMin = pLambda[1];
                        break;
		    }
                }
            }

            CLinkedList<TVolColEspecial> ListaVolColisionEspecial = Globals.g_pMundo.GetListaVolColisionEspecial();
	    // The iterator is a shared field: it is set here and closed with End after the loop. It
	    // moves forward at the end of every pass, including passes for volumes that are skipped.
	    m_TVolColEspecial_Iter.Set(ListaVolColisionEspecial, true);
	    while(m_TVolColEspecial_Iter.IsAtEnd == false)
            {
                TVolColEspecial pVolEspecial = (TVolColEspecial)m_TVolColEspecial_Iter;
                if (pVolEspecial.EsEsquivable() && VolumenImpideMovermeSoloZ(EstEstDin, pVolEspecial.pVolCol, pVolEspecial.pSector, pVolEspecial.vPos) == true)
                {
                    float[] pLambda = new float[2];
                    TCortePoly[] pSentido = Arrays.NewArray<TCortePoly>(2);
                    uint uNumCortes = CVolColision.CalcIntersecciones2DSegmentoConVolumen(new TVector2(m_Destino.x, m_Destino.y), pDireccion, pVolEspecial.pVolCol, pVolEspecial.vPos, pVolEspecial.tAng, pLambda, pSentido);

		    switch(uNumCortes)
                    {
                        case 1:
                            if (pLambda[0] < LambdaMin)
                                LambdaMin = pLambda[0];
                       break;
                        case 2:
                            if (pLambda[0] < LambdaMin)
                                LambdaMin = pLambda[0];
                            if (pLambda[1] < LambdaMin)
                                LambdaMin = pLambda[1];
                        break;
		    }
                }
	        m_TVolColEspecial_Iter++;
            }
	    m_TVolColEspecial_Iter.End();
        }
	return(LambdaMin);
    }

//------------------------------------------------------------------------
//------------------------------------------------------------------------

    void AplicaImpulsosForzosos()
    {
        // Nothing happens in state 1 or in either cabin mode. The impulse-only displacement is
        // written into the pending state and committed only if it is legal and no other entity
        // blocks it. After a commit, every state outside the listed set is switched to failed.
        if (m_uEstado != 1 && m_uTipoActividad != TPeato_MMT.MMT_EN_EXTERIOR_HABITACULO && m_uTipoActividad != TPeato_MMT.MMT_EN_HABITACULO)
	{
            if (AcumulaImpulsosForzosos())
            {
                CalculaDesplazamientoSoloImpulsos();
                if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
                {
                    m_bImpulsadoForzosamente = true;

                    ConfirmaEstaticoDinamicoLineal();
                    if (m_uEstado != 0 && m_uEstado != 140
     && m_uEstado != 1 && m_uEstado != 4 && m_uEstado != 5 && m_uEstado != 6 && m_uEstado != 7)
                        SetEstadoSTIN_FALLADO();
                }
            }
        }
    }

//------------------------------------------------------------------------
//------------------------------------------------------------------------

    void ActualizaZSegunCable(ref TVector3 pPos)
    {
	// i is the cable span holding the position. The code takes the square root of Dist2VectorXY
	// and divides it by the span length to get the fraction along the span, then interpolates
	// between the two node tops. With tops of 100 and 140, a length of 50 and a distance of 20,
	// the fraction is 0.4 and the height is 116.
	uint i = m_pCable.GetNodoPos(pPos);
	float pdist = GlobalMembers.Dist2VectorXY(pPos,m_pCable.GetPosNodo(i));
	float dAltPorcentaje = (float)(Math.Sqrt(pdist) / m_pCable.GetLongTramo(i));
	float dIncrAlt = (m_pCable.GetTopNodo(i+1) -  m_pCable.GetTopNodo(i)) * dAltPorcentaje;

	if (m_pCable.GetElasticidad() > 0)
        {
	    float pdist1 = GlobalMembers.Dist2VectorXY(pPos,m_pCable.GetPosNodo(i+1));
	    // The sag factor s is the distance to the nearer node divided by half the span, and 2s -
	    // s² is 0 at a node and 1 at mid-span. At mid-span the cable therefore sits (elasticity +
	    // offset) / 2 below the line, measured from GetTopIni rather than from node i.
	    float parabola = (float)Math.Sqrt(Math.Min(pdist,pdist1)) / (float)(m_pCable.GetLongTramo(i)/2.0f);
	    parabola = (2 * parabola - parabola * parabola) * ((m_pCable.GetElasticidad() + m_pCable.GetOffsetMedio())/2);
	    pPos.z = m_pCable.GetTopIni() + dIncrAlt - parabola;
	} else
        {
  	    pPos.z = m_pCable.GetTopNodo(i) + dIncrAlt;
	}
	// The standing height is subtracted so z ends up where the body stands, not at the cable
	// height.
	pPos.z-=m_fAlturaEnPie;
    }

//------------------------------------------------------------------------
//------------------------------------------------------------------------

    void CalculaParabola(float fDist, float fAlturaFin, float fAlturaMax, ref float pA, ref float pB)
    {
	// For y(t) = A t² + B t on [0, 1], these values give y(1) = fAlturaFin and a peak of
	// fAlturaMax. With a maximum of 100 and an end of 36, the root is 0.8, so B = 360 and A =
	// -324, which peaks at 129600 / 1296 = 100.
	pB = (float)(2.0f * fAlturaMax) * (float)(1 + Math.Sqrt((float)((fAlturaMax - fAlturaFin) / fAlturaMax)));
	pA = fAlturaFin - pB;
    }

//------------------------------------------------------------------------
//------------------------------------------------------------------------

    void RecuentaColisiones()
    {
 	// Recalcula las variables que apuntan a las diversas colisiones
        m_pBichoEnColisionEnZonaChoque = null;

        // Every special-volume collision counts as higher priority. Non-pedestrian entities count
        // only if they are not inside a cabin and their collision type is below this body's type.
        m_uNumColisionesPeatones = (uint)(GetColisionesPeatones().Cuenta());

        m_uNumColisionesMasPrioritarias = (uint)( GetColisionesVolsEspeciales().Cuenta());    // Más del cartón, pero de momento las fuerzo a priorotarias

	int iNumColisionesNoPeatones = GetColisionesNoPeatones().Cuenta();

	if (iNumColisionesNoPeatones > 0)
        {
	    CBicho[] paBichos = GetColisionesNoPeatones().m_paElementos;
	    for(int iCol=0;iCol<iNumColisionesNoPeatones;iCol++)
            {
	        CBicho pBich = paBichos[iCol];
		if (pBich != null && pBich.GetBichoHabitaculoEnElQueEsta() == null && pBich.GetTipoColision() < m_pBicho.GetTipoColision())
	     	    m_uNumColisionesMasPrioritarias++;
	    }
	}
    }

//------------------------------------------------------------------------
//------------------------------------------------------------------------

    void GestionaAtropellos(ref bool _pbImpactoMortal)
    {
	// A non-pedestrian collider is considered only if it has a motor and a collision type below
	// this body's type.
	CBicho[] paBichos = GetColisionesNoPeatones().m_paElementos;
	int iNumColisionesNoPeatones = GetColisionesNoPeatones().Cuenta();
	for(int iCol=0;iCol<iNumColisionesNoPeatones;iCol++)
        {
	    CBicho pBich = paBichos[iCol];
	    if (pBich != null && pBich.GetMotor() != null && pBich.GetTipoColision() < m_pBicho.GetTipoColision())
             {
                TVector2 VectorDistanciaMotor = new TVector2();
		VectorDistanciaMotor.x=( m_pBicho.m_DescPos.Posicion.x - pBich.m_DescPos.Posicion.x);
		VectorDistanciaMotor.y=( m_pBicho.m_DescPos.Posicion.y - pBich.m_DescPos.Posicion.y);
                TVector2 VelocidadEscapeConFriccion = new TVector2();
		float dMod;

                // If both positions coincide, the body is first moved 1 unit along its token angle
                // so that the escape direction is defined.
                if(GlobalMembers.Dist2Vector(m_pBicho.m_DescPos.Posicion,pBich.m_DescPos.Posicion)<=1.0000001e-6f)
                {
                    TAngulo AnguloSalida=GetAnguloPseudoAleatorio();
                    float cos, sen;
                    TVector3 PosSalida=m_pBicho.m_DescPos.Posicion;

                    AnguloSalida.SinCos(out sen,out cos);
                    PosSalida.x+=cos;
                    PosSalida.y+=sen;
                    ConfirmaEstadoEstaticoLineal(PosSalida, m_pBicho.GetSector().GetMapa().FindSectorDirec(m_pBicho.m_DescPos.Posicion, PosSalida, m_pBicho.GetSector()));
                }
		m_TUbicacionVolumenMundo_temp.Init(pBich.m_DescPos.Posicion, pBich.GetAngulo());
		CVolColision.CalcVelEscapeCilindroDeVolumen (ref VelocidadEscapeConFriccion, m_pBicho.m_DescPos.Posicion, ACELERACION_MAX_DEFECTO, pBich.GetVolColision (), m_TUbicacionVolumenMundo_temp, 0);
		dMod = GlobalMembers.Mod2Vector(VelocidadEscapeConFriccion);
		if (dMod > 0)
		{
		    // With && binding tighter than ||, a run-over needs one of three things: a value of at
		    // least 20.25 with the other's speed above 4, the same entity that already ran this
		    // one over, or an always-run-over motor moving faster than 1.6.
		    if (((dMod >= 20.25f) && (Math.Abs(pBich.GetMotor().GetVelDeseada()) > 4)) || (pBich == m_pBichoQueMeAtropella || pBich.GetMotor().GetAtropellaSiempre() && Math.Abs(pBich.GetMotor().GetVelDeseada()) > 1.6f))
            		{
			    // While m_bPalmando is set no new impact is sent, but the impulse below is still
			    // added.
			    if (!m_bPalmando)
			    {
			        TAngulo _Angulo = new TAngulo();
			        _Angulo.SetAtan2(VelocidadEscapeConFriccion.y,VelocidadEscapeConFriccion.x);
			        m_pBicho.SetAngulo(_Angulo);

			        TMsgImpacto Mensaje = new TMsgImpacto();
			        CImpacto pImpacto = new CImpacto();
			        pImpacto.Set(CImpacto.TTipoImpacto.ATROPELLO);
			        Mensaje.pBicho = pBich;
			        Mensaje.pImpacto = pImpacto;
			        Mensaje.DescPosOrigen.Posicion = pBich.m_DescPos.Posicion;
			        Mensaje.DescPosOrigen.pSector = pBich.GetSector();
			        // The body turns toward the escape direction, receives the impact message, and
			        // the vehicle's cabin, if any, is told. The collider is remembered so later
			        // contacts with it count as run-overs.
			        m_pBicho.RecibeMensaje(5, Mensaje);
			        CHabitaculo pHabitaculo = pBich.GetHabitaculo();
			        if (pHabitaculo != null)
				    pHabitaculo.TuVehiculoHaAtropelladoAUnPeaton(m_pBicho);

			        m_pBichoQueMeAtropella = pBich;

			        _pbImpactoMortal = true;
                            }
            		}
                    // The escape is kept only if adding it to the separation makes the separation
                    // longer. With a separation of (1,0), an escape of (0.5,0) gives (1.5,0) and
                    // is kept, while (-0.5,0) is dropped.
                    TVector2 VectorImpulsado = new TVector2();
		    GlobalMembers.AddVector(ref VectorImpulsado, VectorDistanciaMotor, VelocidadEscapeConFriccion);
		    // Solo aplica fuerzas que de enpeoramiento
		    if (GlobalMembers.Mod2Vector(VectorImpulsado) > GlobalMembers.Mod2Vector(VectorDistanciaMotor))
                    {
		        GlobalMembers.AddVector(ref m_Impulso, m_Impulso, VelocidadEscapeConFriccion);
		        m_uNumImpulsos++;
                    }
		}
	    }
	}

	// Miramos los impactos que me producen los volúmenes especiales
	m_TVolColEspecial_Set_Itter.Set(GetColisionesVolsEspeciales(), false); //Pongo el iterador en la posición inicial del conjunto
	// Special volumes marked as collidable get the same overlap nudge, escape and lengthening test
	// as entities, but never cause a run-over.
	while(!m_TVolColEspecial_Set_Itter.IsAtEnd)
        {
            TVolColEspecial pVolEspecial = (TVolColEspecial)m_TVolColEspecial_Set_Itter;
		if (pVolEspecial.EsChocable())
		{
            		TVector2 VectorDistanciaVolCilindrico = new TVector2();
			VectorDistanciaVolCilindrico.x = (float)( m_pBicho.m_DescPos.Posicion.x - pVolEspecial.vPos.x);
			VectorDistanciaVolCilindrico.y = (float)( m_pBicho.m_DescPos.Posicion.y - pVolEspecial.vPos.y);
                        TVector2 VelocidadEscapeConFriccion = new TVector2();
                        float dMod;

                        if(GlobalMembers.Dist2Vector(m_pBicho.m_DescPos.Posicion,pVolEspecial.vPos)<=1.0000001e-6f)
                        {
                            TAngulo AnguloSalida=GetAnguloPseudoAleatorio();
                            float cos, sen;
                            TVector3 PosSalida=m_pBicho.m_DescPos.Posicion;

                            AnguloSalida.SinCos(out sen,out cos);
                            PosSalida.x+=cos;
                            PosSalida.y+=sen;
                            ConfirmaEstadoEstaticoLineal(PosSalida, m_pBicho.GetSector().GetMapa().FindSectorDirec(m_pBicho.m_DescPos.Posicion, PosSalida, m_pBicho.GetSector()));
                        }
			CVolColision.CalcVelEscapeCilindroDeVolumen(ref VelocidadEscapeConFriccion, m_pBicho.m_DescPos.Posicion, ACELERACION_MAX_DEFECTO, pVolEspecial.pVolCol, new TUbicacionVolumenMundo(pVolEspecial.vPos, pVolEspecial.tAng), 0);
    	    		dMod = GlobalMembers.Mod2Vector(VelocidadEscapeConFriccion);
    	    		if (dMod > 0)
    	    		{
                    		TVector2 VectorImpulsado = new TVector2();
				GlobalMembers.AddVector(ref VectorImpulsado, VectorDistanciaVolCilindrico, VelocidadEscapeConFriccion);
				// Solo aplica fuerzas que de enpeoramiento
				if (GlobalMembers.Mod2Vector(VectorImpulsado) > GlobalMembers.Mod2Vector(VectorDistanciaVolCilindrico))
                    			{
					GlobalMembers.AddVector(ref m_Impulso, m_Impulso, VelocidadEscapeConFriccion);
                				m_uNumImpulsos++;
				}
                	}
                }
		m_TVolColEspecial_Set_Itter++;
	}
	m_TVolColEspecial_Set_Itter.End();
   }

//------------------------------------------------------------------------
//------------------------------------------------------------------------

    void GestionaExplosiones(ref bool _pbImpactoMortal)
    {
	// Caso especial, estoy muerto, me pongo guay w
	if (m_uEstado != 6 && m_uEstado != 7)
	{
	    // In states other than 6 and 7, each explosion entry adds to m_uNumImpulsos and marks the
	    // impact as mortal, even one flagged bDummyExplosionado, which only skips the push and the
	    // turn. In states 6 and 7, any entry only sets the mortal flag.
	    for(int i=0;i < m_Explosiones.Cuenta();i++) // No me gusta esto
	    {
		TExplosionAlMotor pExpAlMotor;
		pExpAlMotor = m_Explosiones.GetpElem(i);

		if (!pExpAlMotor.bDummyExplosionado)
                {
                    TVector2 vDistancia = new TVector2();
	            vDistancia.x = m_pBicho.m_DescPos.Posicion.x - pExpAlMotor.DatosExplosion.Posicion.x;
	   	    vDistancia.y = m_pBicho.m_DescPos.Posicion.y - pExpAlMotor.DatosExplosion.Posicion.y;

                    TAngulo vAnguloTiro = new TAngulo();
		    TAngulo ErrorAngulo = GetAnguloPseudoAleatorio();
		    float dMod;

		    dMod = GlobalMembers.ModVector(vDistancia);
		    // Closer than ACELERACION_MAX_DEFECTO, the push is a unit vector at the token angle
		    // scaled by the blast radius plus that constant, and the heading is the opposite
		    // angle.
		    if (dMod < ACELERACION_MAX_DEFECTO)
                    {
		        // Esto ocurre cuando la posición de la explosión es muy próxima a la del bicho.
			// vDistancia tenderá a tomar el signo de las velocidades deseadas de m_pBicho, lo que provocaría que el bicho se mueva en dirección a la explosión cuando debería hacerlo en dirección opuesta. Por ello se toma un sentido pseudoaleatorio para vDistancia
			float sen,cos;
			ErrorAngulo.SinCos(out sen,out cos);
			vDistancia.x=cos;
			vDistancia.y=sen;
			vAnguloTiro.SetSuma(ErrorAngulo,TAngulo.c_180_Ang);
		        GlobalMembers.AddScaledVector(ref m_Impulso,m_Impulso,vDistancia,pExpAlMotor.DatosExplosion.fRadio + ACELERACION_MAX_DEFECTO);
   		    } else
                    {
                        // Farther away, the distance vector is scaled by (R + C + r - d) / d, so
                        // the push has length R + C + r - d. If that sum is 120 and d is 40, the
                        // factor is 2 and the push is 80. Here r is the body radius, counted only
                        // for a cylindrical volume.
                        float dRadio=0;
		        vAnguloTiro.SetAtan2(-vDistancia.y, -vDistancia.x);
                        CVolColisionCilindro pVolCilindro=(CVolColisionCilindro)(m_pBicho.GetVolColision());
                        if(pVolCilindro.GetFormaVolumen()==CVolColision.FormaVolumen.FORMAVOL_CILINDRICO)
                        {
                            dRadio = pVolCilindro.GetRadio();
                        }
            			GlobalMembers.AddScaledVector(ref  m_Impulso, m_Impulso, vDistancia, (pExpAlMotor.DatosExplosion.fRadio +ACELERACION_MAX_DEFECTO+dRadio - dMod) / dMod);
                    }

		    // Añade una "desviación" en angulo, para que no listen todas las aplicaciones de explosiones.
		    ErrorAngulo.SetDivConSigno(18);
		    // The token angle, after SetDivConSigno(18), is added to the heading, so bodies with
		    // different tokens end up facing slightly different ways.
		    vAnguloTiro.SetSuma(vAnguloTiro, ErrorAngulo);
		    m_pBicho.SetAngulo(vAnguloTiro);
                }

		m_uNumImpulsos++;
          _pbImpactoMortal = true;

	    }
	} else
        {
	    if (m_Explosiones.Cuenta() > 0)
            {
                _pbImpactoMortal = true;
            }
    }
}

//------------------------------------------------------------------------
//------------------------------------------------------------------------

   void GestionIOHabitaculo()
   {
      // m_bEnHabitaculo is the state recorded by the last call, and GetBichoHabitaculoEnElQueEsta
      // is the current one; the two are compared to detect entry and exit.
      CBicho.TEstadoFisico Estado;

      if (m_bEnHabitaculo)
      {
	 // On leaving, impulses are cleared, the body stops being dodged and the flag is reset, so the
	 // next call goes through the outside branch.
	 if (m_pBicho.GetBichoHabitaculoEnElQueEsta() == null)
	 {
	    LimpiaImpulsos();
	    SetEstoySiendoEsquivado(false);

	    m_bEnHabitaculo = false;

	    return;
	 }

	 Estado = m_pBicho.GetEstadoFisico();

         // Inside, the activity mode follows the physical state. Any other state leaves
         // m_uTipoActividad as it was.
         if (Estado == CBicho.TEstadoFisico.FST_ENHABITACULO || Estado == CBicho.TEstadoFisico.FST_ENTRANDO_HABITACULO || Estado == CBicho.TEstadoFisico.FST_SALIENDO_HABITACULO)
         {
            m_uTipoActividad = TPeato_MMT.MMT_EN_HABITACULO;

            return;
         }

	    if (Estado == CBicho.TEstadoFisico.FST_EN_EXTERIOR_HABITACULO)
            {
            m_uTipoActividad = TPeato_MMT.MMT_EN_EXTERIOR_HABITACULO;
            m_bApartableInterno = false;

            return;
         }
      } else
      {
	 if (m_pBicho.GetBichoHabitaculoEnElQueEsta() != null) // Entra
	 {
            Estado = m_pBicho.GetEstadoFisico();

	    if (Estado == CBicho.TEstadoFisico.FST_ENHABITACULO || Estado == CBicho.TEstadoFisico.FST_ENTRANDO_HABITACULO || Estado == CBicho.TEstadoFisico.FST_SALIENDO_HABITACULO)
            {
               m_uTipoActividad = TPeato_MMT.MMT_EN_HABITACULO;
            }
            else if (Estado == CBicho.TEstadoFisico.FST_EN_EXTERIOR_HABITACULO)
            {
               m_uTipoActividad = TPeato_MMT.MMT_EN_EXTERIOR_HABITACULO;
               m_bApartableInterno = false;
            }

	    // On entry, the state goes to idle whatever the physical state is, and the flag is set so
	    // later calls go through the inside branch.
	    SetEstadoSTIN_SIN_HACER_NADA();

            m_bEnHabitaculo = true; // ahora estoy en un habitaculo
         }
      }
   }
}
