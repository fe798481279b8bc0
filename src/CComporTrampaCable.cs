/*
 * Implements a tripwire trap: a cable stretched between two stakes that sets off any attached
 * explosive when a non-allied entity trips it. Placement arrives as messages. The first position
 * update creates stake 1, a collision line and a line-shaped selection zone, later updates move
 * the line, and the end-of-placement message adds stake 2. A trip notifies the pending bomb placer
 * and the explosive and then only sets a flag; Run does the teardown on its next tick and restores
 * the cylinder selection zone. TInfoTrampaCable is registered as the entity's type data and is
 * saved with it.
 */
using System;

//---- Structs, Enums, Flags, Class & Delegates ----

public class TMsgPosicionesTrampaCable
{
	/// <summary>
	/// The cable's two endpoints; each carries a position and the sector used to find the ground
	/// height.
	/// </summary>
	public TDescriptorPosicion Pos1 = new TDescriptorPosicion();
	public TDescriptorPosicion Pos2 = new TDescriptorPosicion();

};

public class TInfoTrampaCable
{
	public bool bTendida;	//---- Esta var está mal cogida si guardamos
	/// <summary>
	/// Explosive attached to the cable; it is sent messages 190 and 191 when the trap fires.
	/// </summary>
	public CBicho pBichoExplosivo;
	/// <summary>
	/// Entity that has claimed the right to attach a bomb; only one claim is held at a time.
	/// </summary>
	public CBicho pBichoQueMeVaAPonerBomba;
	/// <summary>
	/// Only read in this class: if set, it is sent message 269 when the collision line is removed.
	/// </summary>
	public CBicho pBichoQueMeTiende;

	/// <summary>
	/// Fields are written and read in this order, and both directions must keep it.
	/// </summary>
	public int Serialise(ISavRW _pRW)
	{
		bTendida = _pRW.savType(bTendida);
		pBichoExplosivo = _pRW.savPtr(pBichoExplosivo);
		pBichoQueMeVaAPonerBomba = _pRW.savPtr(pBichoQueMeVaAPonerBomba);
		pBichoQueMeTiende = _pRW.savPtr(pBichoQueMeTiende);
		return 0;
	}
};

public class CComporTrampaCable : CCompor
{
	const float RADIO_PIQUETA = 10.0f;
	const float ALTURA_PIQUETA = 10.0f;
	/// <summary>
	/// Cylinder selection zone used while the cable is not stretched.
	/// </summary>
	const float RADIO_ZONA_SEL = 10.0f;
	const float ALTURA_ZONA_SEL = 20.0f;

	const string ANIM_PIQUETA = "PIQUETA.AN2";

	CChumi_Anim2d m_pPiqueta1;
	CChumi_Anim2d m_pPiqueta2;

	/// <summary>
	/// The world creates the line; this class keeps a reference and removes the line by its id.
	/// </summary>
	CLineaColision m_pLineaColision;

	bool m_bDeboDestruirLineaColision;	//---- Me cargo fuera del run la trampa, para evitar problemas

	TInfoTrampaCable m_InfoTrampaCable = new TInfoTrampaCable();

	//--------------------------------------------------------------------------------
	public CComporTrampaCable() : base()
	{
	}

	//--------------------------------------------------------------------------------
	public override int Init(CMsb pMsb)
	{
		End();		

		BorraVars();

		return base.Init(pMsb);
	}

	//--------------------------------------------------------------------------------
	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();

			base.End();
		}
	}

	//--------------------------------------------------------------------------------
	public override void Run()
	{	
		// Teardown requested by a trip or by a self-exploding bomb is done here, one tick later,
		// rather than inside the message handler.
		if (m_bDeboDestruirLineaColision)
		{	
			CambiaAZonaSeleccionCilindro();
			DestruyeLineaColision();
			DestruyePiquetas();
			// Makes the trap's own entity drawable again once the stakes and the line are gone.
			m_pBicho.SetPintable(true);
			m_bDeboDestruirLineaColision = false;
		}
	}

	//--------------------------------------------------------------------------------
	public override int Attach(CBicho pBicho)
	{
		int iRes = base.Attach(pBicho);

		if (iRes == 0)
		{
			m_pBicho.SetTipoBicho(TipoBicho.TPB_TRAMPACABLE, m_InfoTrampaCable);
			m_pBicho.GetFlagsCogible().Set(262144);
		}

		return iRes;
	}

	//--------------------------------------------------------------------------------
	public override void Detach()
	{
		m_pBicho = null;
	}

	//--------------------------------------------------------------------------------
	public void BorraVars()
	{
		// Back to unstretched, with no explosive, claimant or stretcher, and no stakes or line.
		m_InfoTrampaCable.bTendida = false;
		m_InfoTrampaCable.pBichoExplosivo = null;
		m_InfoTrampaCable.pBichoQueMeVaAPonerBomba = null;
		m_InfoTrampaCable.pBichoQueMeTiende = null;
		m_pPiqueta1 = null;
		m_pPiqueta2 = null;
		m_pLineaColision = null;
		m_bDeboDestruirLineaColision = false;
	}

	//--------------------------------------------------------------------------------
	public void LiberaVars()
	{
		// Stakes go first, then the line, whose removal may notify pBichoQueMeTiende.
		DestruyePiquetas();
		DestruyeLineaColision();
	}

	//--------------------------------------------------------------------------------
	public override void RecibeMensaje(int iMensaje, object objParam)
	{
		TMensaje iMsg = (TMensaje)iMensaje;
		
		switch (iMsg)
		{
		case TMensaje.MSG_MODIFICA_POSICIONES:
		{
			TMsgPosicionesTrampaCable Msg = (TMsgPosicionesTrampaCable)objParam;
			// The first update stretches the cable; later updates only move the existing line and
			// the end point of the selection zone.
			if (!m_InfoTrampaCable.bTendida)
			{
				m_pPiqueta1 = new CChumi_Anim2d();
				if (m_pPiqueta1 != null)
				{
					TVector3 PosPiqueta1 = Msg.Pos1.Posicion;
					// Stake height comes from the sector floor at the stake's x and y, so the
					// stake stands on the ground whatever z was sent.
					PosPiqueta1.z = Msg.Pos1.pSector.GetAltura(new TVector2(PosPiqueta1.x, PosPiqueta1.y));
					m_pPiqueta1.Init(m_pBicho.m_nEscenario, PosPiqueta1, m_pBicho.GetAngulo(), RADIO_PIQUETA, ALTURA_PIQUETA, 0, ANIM_PIQUETA);
				}
				// Gives the new stake the dropped-object cursor mode.
				SetRenderingOrder();

				CreaLineaColision(Msg.Pos1, Msg.Pos2);
				
				// The selection zone becomes a line ending at Pos2 and replaces the cylinder.
				CambiaAZonaSeleccionLinea(Msg.Pos2.Posicion);

				m_InfoTrampaCable.bTendida = true;
			}
			else	//---- Ya estaba tendida
			{
				// Relies on the branch above having created the line and the line zone; bTendida
				// is only set true there.
				m_pLineaColision.ModificaPosiciones(Msg.Pos1.Posicion, Msg.Pos2.Posicion, m_pBicho.m_nEscenario);
				ModificaPosicionesZonaSeleccionLinea(Msg.Pos2.Posicion);
			}			
		}
		break;

		case TMensaje.MSG_ALGUIEN_TROPEZO_CON_CABLE:
		{			
			CBicho pBicho = (CBicho)objParam;
			// A null or allied tripper is ignored.
			if (pBicho != null && !pBicho.EsAliado())
			{
				// A pending bomb placer is sent message 195 and its claim is dropped.
				if (m_InfoTrampaCable.pBichoQueMeVaAPonerBomba != null)
				{		
					m_InfoTrampaCable.pBichoQueMeVaAPonerBomba.RecibeMensaje(195, m_pBicho);
					m_InfoTrampaCable.pBichoQueMeVaAPonerBomba = null;
				}
				// The explosive gets 190 and then 191 with this entity, unless the tripper is the
				// explosive itself.
				if (m_InfoTrampaCable.pBichoExplosivo != null && m_InfoTrampaCable.pBichoExplosivo != (CBicho)objParam)
				{
					m_InfoTrampaCable.pBichoExplosivo.RecibeMensaje(190, null);
					m_InfoTrampaCable.pBichoExplosivo.RecibeMensaje(191, m_pBicho);
					m_InfoTrampaCable.pBichoExplosivo = null;
				}
				// The stakes and the line are removed in Run, not here.
				m_bDeboDestruirLineaColision = true;
			}
		}
		break;

		case TMensaje.MSG_ENTRADA_EN_CONTENEDOR:
			// Entering a container removes the stretched cable at once and goes back to the
			// cylinder zone.
			if (m_InfoTrampaCable.bTendida)
			{
				m_InfoTrampaCable.bTendida = false;
				CambiaAZonaSeleccionCilindro();
				DestruyeLineaColision();
				DestruyePiquetas();
			}			
			break;

		case TMensaje.MSG_TERMINADA_COLOCACION:
		{
			TDescriptorPosicion Pos = (TDescriptorPosicion)objParam;
			TVector3 PosPiqueta2 = Pos.Posicion;
			// Stake 2 is placed at the final position, also on the sector floor.
			PosPiqueta2.z = Pos.pSector.GetAltura(new TVector2(PosPiqueta2.x, PosPiqueta2.y));
			m_pPiqueta2 = new CChumi_Anim2d();
			if (m_pPiqueta2 != null)
			{
				m_pPiqueta2.Init(m_pBicho.m_nEscenario, PosPiqueta2, m_pBicho.GetAngulo(), RADIO_PIQUETA, ALTURA_PIQUETA, 0, ANIM_PIQUETA);
			}
			SetRenderingOrder();
		}
		break;

		case TMensaje.MSG_TE_PONGO_BOMBA:
		{
			CBicho pBicho = (CBicho)objParam;
			// Only bombs, active bombs, mines, anti-tank mines and grenades are accepted; any
			// other sender is ignored.
			if (pBicho != null && (pBicho.GetTipoBicho() == TipoBicho.TPB_BOMBA ||
				pBicho.GetTipoBicho() == TipoBicho.TPB_BOMBA_ACT ||
				pBicho.GetTipoBicho() == TipoBicho.TPB_MINA ||
				pBicho.GetTipoBicho() == TipoBicho.TPB_MINACONTRACARRO ||
				pBicho.GetTipoBicho() == TipoBicho.TPB_GRANADA))
			{

				// Replaces any explosive held before, then sends the new one message 189 with this
				// entity.
				m_InfoTrampaCable.pBichoExplosivo = pBicho;
				m_InfoTrampaCable.pBichoExplosivo.RecibeMensaje(189, m_pBicho);
			}
		}
		break;

		case TMensaje.MSG_TE_QUITO_BOMBA:
			if (m_InfoTrampaCable.pBichoExplosivo != null)
			{
				// Detaching sends 190 with this entity, where the trip path sends it with null.
				m_InfoTrampaCable.pBichoExplosivo.RecibeMensaje(190, m_pBicho);
				m_InfoTrampaCable.pBichoExplosivo = null;
			}
			break;

		case TMensaje.MSG_ERES_IMPACTADO:
		{
			TMsgImpacto MsgImpacto = (TMsgImpacto)objParam;
			// Only an explosion destroys the trap: SentenciaBicho is called on its entity, and the
			// claimant and the explosive are notified as on a trip.
			if (MsgImpacto.pImpacto.GetInfo().TipoImpacto == CImpacto.TTipoImpacto.EXPLOSION)
			{
				Globals.g_pMundo.SentenciaBicho(m_pBicho);
				if (m_InfoTrampaCable.pBichoQueMeVaAPonerBomba != null)
				{
					m_InfoTrampaCable.pBichoQueMeVaAPonerBomba.RecibeMensaje(195, m_pBicho);
				}
				if (m_InfoTrampaCable.pBichoExplosivo != null)
				{
					m_InfoTrampaCable.pBichoExplosivo.RecibeMensaje(190, null);
					m_InfoTrampaCable.pBichoExplosivo.RecibeMensaje(191, m_pBicho);
				}
			}
		}
		break;

		case TMensaje.MSG_EXPLOTO_SOLA:	//---- Cuando la bomba que me toca se activa sola, para evitar entradas y salidas del leche a posteriori
			// The explosive is dropped without a message, then the teardown is scheduled for Run.
			m_InfoTrampaCable.pBichoExplosivo = null;
			m_bDeboDestruirLineaColision = true;
			break;

		case TMensaje.MSG_TE_VOY_A_PONER_UNA_BOMBA:
		{	
			// A claim is granted when none is held or the same entity claims again; a different
			// claimant is ignored while a claim is held.
			if (m_InfoTrampaCable.pBichoQueMeVaAPonerBomba == null || m_InfoTrampaCable.pBichoQueMeVaAPonerBomba == (CBicho)objParam)	//---- Si nadie me va a poner una bomba, o es el que me va a poner una.
			{
				if (m_InfoTrampaCable.pBichoQueMeVaAPonerBomba != null && m_InfoTrampaCable.pBichoQueMeVaAPonerBomba != (CBicho)objParam)
				{
					m_InfoTrampaCable.pBichoQueMeVaAPonerBomba.RecibeMensaje(195, null);
					m_InfoTrampaCable.pBichoQueMeVaAPonerBomba = null;
				}
				m_InfoTrampaCable.pBichoQueMeVaAPonerBomba = (CBicho)objParam;
			}
		}
		break;

		case TMensaje.MSG_YA_NO_TE_VOY_A_PONER_NINGUNA_BOMBA:
		{	
			CBicho pBicho = (CBicho)objParam;
			// Only the current claimant can release the claim.
			if (pBicho == m_InfoTrampaCable.pBichoQueMeVaAPonerBomba)
			{
				m_InfoTrampaCable.pBichoQueMeVaAPonerBomba = null;
			}
		}
		break;
		}
	}

	//--------------------------------------------------------------------------------
	public int MiSav(ISavRW _pRW)
	{
		// Stakes are saved after the info, the line reference and the teardown flag from
		// Serialise; a load must keep that order.
		_pRW.savSerialiseInstance(ref m_pPiqueta1);
		_pRW.savSerialiseInstance(ref m_pPiqueta2);
		if (_pRW.IsReading())
		{
			// Re-registers the type data after a load.
			m_pBicho.SetTipoBicho(TipoBicho.TPB_TRAMPACABLE, m_InfoTrampaCable);
		}
		// Runs on save as well; it only reapplies the stakes' cursor mode.
		SetRenderingOrder();
		return 0;
	}

	//--------------------------------------------------------------------------------
	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			// Resetting first makes the loaded values start from a clean state.
			BorraVars();
		}

		base.Serialise(_pRW);

		if (IsOk())
		{
			m_InfoTrampaCable.Serialise(_pRW);
			// Saved through savPtr, like the entity references in TInfoTrampaCable.
			m_pLineaColision = _pRW.savPtr(m_pLineaColision);
			m_bDeboDestruirLineaColision = _pRW.savType(m_bDeboDestruirLineaColision);
			MiSav(_pRW);
		}

		return 0;
	}

	//--------------------------------------------------------------------------------
	private void CreaLineaColision(TDescriptorPosicion Pos1, TDescriptorPosicion Pos2)
	{
		// If the world returns null, the trap has no line and the setup steps below are skipped.
		m_pLineaColision = Globals.g_pMundo.InsertarLineaColisionEnMundoYDevolver();
		if (m_pLineaColision != null)
		{
			// This trap's entity is the one the line reports to.
			m_pLineaColision.SetBicho_A_Avisar(m_pBicho);
			m_pLineaColision.ModificaPosiciones(Pos1.Posicion, Pos2.Posicion, m_pBicho.m_nEscenario);
			m_pLineaColision.SetRepresentacion(1, true);
			m_pLineaColision.SetActiva(true, true);
		}
	}

	//--------------------------------------------------------------------------------
	private void DestruyePiquetas()
	{
		if (m_pPiqueta1 != null)
		{
			m_pPiqueta1.End();
			m_pPiqueta1 = null;
		}
		if (m_pPiqueta2 != null)
		{
			m_pPiqueta2.End();
			m_pPiqueta2 = null;
		}
	}
	
	//--------------------------------------------------------------------------------
	private void DestruyeLineaColision()
	{
		if (m_pLineaColision != null)
		{
			// The id is read before the reference is dropped, because the world removes lines by
			// id.
			uint IdLinea = m_pLineaColision.GetId();
			Globals.g_pMundo.EliminarLineaColisionDeMundo(IdLinea);
			m_pLineaColision = null;
			if (m_InfoTrampaCable.pBichoQueMeTiende != null)
			{
				m_InfoTrampaCable.pBichoQueMeTiende.RecibeMensaje(269, null);
			}
		}
	}

	//--------------------------------------------------------------------------------
	private void CambiaAZonaSeleccionLinea(TVector3 Posicion)
	{
		m_pBicho.CambiaZonaSeleccionLinea(Posicion);
	}

	//--------------------------------------------------------------------------------
	private void ModificaPosicionesZonaSeleccionLinea(TVector3 Posicion)
	{
		// The cast assumes the zone is already a line zone, which holds once
		// CambiaAZonaSeleccionLinea has run.
		CZonaSeleccionLinea pZSL = (CZonaSeleccionLinea)(object)m_pBicho.GetZonaSeleccion();
		pZSL.SetPosF(Posicion);
	}

	//--------------------------------------------------------------------------------
	private void CambiaAZonaSeleccionCilindro()
	{
		m_pBicho.CambiaZonaSeleccionCilindro(RADIO_ZONA_SEL, ALTURA_ZONA_SEL);
	}

	//--------------------------------------------------------------------------------
	private void SetRenderingOrder()
	{
		// A stake without an animator is skipped.
		if (m_pPiqueta1 != null && m_pPiqueta1.GetAnimador2d() != null)
			m_pPiqueta1.GetAnimador2d().GetSpriteInstance().ChangeCursorMode(SpriteInstance.CursorMode.DroppedObject);
		
		if (m_pPiqueta2 != null && m_pPiqueta2.GetAnimador2d() != null) 
			m_pPiqueta2.GetAnimador2d().GetSpriteInstance().ChangeCursorMode(SpriteInstance.CursorMode.DroppedObject);
	}
}
