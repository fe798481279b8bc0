/*
 * Holds the data for one window object (pYo) and for its linked object on the other side
 * (pHermano). That data covers the flag bits in wFlags, target positions, sectors and angles for
 * passing, jumping, impulse jumps, ladders and hooks, and the CFachada entry and exit points. Most
 * members only read fields. The real work is done by four parts. Blocking mirrors bBloqueado onto
 * the sibling's TInfoVentana and takes both objects out of, or puts them back into, the world
 * lists. The CalcPuntoInicio methods derive jump start points, some of them through a map trace.
 * AsociaFachada projects the sibling's frame midpoint onto the CFachada base. Serialise reads and
 * writes every field in one fixed order.
 */
using System;
using UnityEngine;

public class TInfoVentana
{
	/// <summary>
	/// Replaces the list built by the field initializer with a new CLinkedListPtr, so each instance
	/// gets its own Visibles object.
	/// </summary>
	public TInfoVentana()
	{
		this.Visibles = new CLinkedListPtr<CBicho>();
	}

	public bool IsOk()
	{
		return this.bOk;
	}

	public uint GetFlags()
	{
		return this.wFlags;
	}

	public bool EsDeMirar()
	{
		// Tests bit FL_MIRAR (1). Serialise clears this bit on read when pDestSec is null.
		return (this.wFlags & 1U) != 0U;
	}

	public bool EsDePasar()
	{
		return (this.wFlags & 4U) > 0U;
	}

	public bool EsDeApuntar()
	{
		// Returns true for every instance and does not consult wFlags.
		return true;
	}

	public bool EsInterior()
	{
		return this.bInterior;
	}

	public bool EsDeSaltar()
	{
		return (this.wFlags & 2U) != 0U;
	}

	public bool EsDeSaltarConImpulso()
	{
		return (this.wFlags & 8U) != 0U;
	}

	public bool TieneQuePonerDummy()
	{
		return this.bTieneQuePonerDummy;
	}

	public bool TieneHermano()
	{
		return this.pHermano != null;
	}

	public CBicho GetHermano()
	{
		return this.pHermano;
	}

	public TVector3 GetPosDestino()
	{
		return this.DestPos;
	}

	public TSector GetSectorDestino()
	{
		return this.pDestSec;
	}

	public TAngulo GetAnguloDestino()
	{
		return this.Angulo;
	}

	public int GetEscenarioDestino()
	{
		return this.Escenario;
	}

	public TVector3 GetPosDestinoImpulsado()
	{
		return this.DestPosImpulsado;
	}

	public TSector GetSectorDestinoImpulsado()
	{
		return this.pDestSecImpulsado;
	}

	public bool HayAnguloCamara()
	{
		return this.bHayAnguloCamara;
	}

	public bool MejorAnguloForzado()
	{
		return this.bMejorAnguloForzado;
	}

	public TAngulo GetMejorAnguloCamara()
	{
		return this.MejorAnguloCamara;
	}

	public bool EstaBloqueado()
	{
		// True when this info or the sibling's info has bBloqueado or bSellada set. The sibling is
		// consulted only when it exists and has a special info, and that info is cast to
		// TInfoVentana.
		return (this.pHermano != null && this.pHermano.GetInfoEspecial() != null && (((TInfoVentana)this.pHermano.GetInfoEspecial()).bBloqueado || ((TInfoVentana)this.pHermano.GetInfoEspecial()).bSellada)) || (this.bBloqueado || this.bSellada);
	}

	public void TeEstoyBloqueando()
	{
		// Returning early when already blocked keeps repeated calls from removing the same objects
		// from the lists twice. Because a sealed window also counts as blocked, this method does
		// nothing for it.
		if (this.EstaBloqueado())
		{
			return;
		}
		this.bBloqueado = true;
		Globals.g_pMundo.SacaBichoDeListas(this.pYo, 1U, true);
		if (this.pHermano != null)
		{
			// The sibling gets the same flag and list removal, so both sides of the window change
			// state together.
			TInfoVentana tinfoVentana = (TInfoVentana)this.pHermano.GetInfoEspecial();
			if (tinfoVentana != null)
			{
				tinfoVentana.bBloqueado = true;
				Globals.g_pMundo.SacaBichoDeListas(this.pHermano, 1U, true);
			}
		}
	}

	public void DejoDeBloquearte()
	{
		// Proceeds whenever EstaBloqueado is true, whether bBloqueado or bSellada caused it.
		if (!this.EstaBloqueado())
		{
			return;
		}
		this.bBloqueado = false;
		// Puts the object back into the lists with the same arguments (1U, true) that
		// TeEstoyBloqueando used to remove it.
		Globals.g_pMundo.MeteBichoEnListas(this.pYo, 1U, true);
		if (this.pHermano != null)
		{
			TInfoVentana tinfoVentana = (TInfoVentana)this.pHermano.GetInfoEspecial();
			if (tinfoVentana != null)
			{
				tinfoVentana.bBloqueado = false;
				Globals.g_pMundo.MeteBichoEnListas(this.pHermano, 1U, true);
			}
		}
	}

	public bool EstaSellada()
	{
		return this.bSellada;
	}

	public bool TieneCristalesRotos()
	{
		return (this.wFlags & 16U) != 0U;
	}

	public void TeRompoLosCristales()
	{
		this.wFlags |= 16U;
	}

	public bool TieneSuelo()
	{
		return (this.wFlags & 32U) != 0U;
	}

	public bool EsDummysNoPintables()
	{
		return (this.wFlags & 64U) != 0U;
	}

	public bool TienePosRefAsomado()
	{
		return this.bHayPosRefAsomado;
	}

	public TVector3 GetPosRefAsomado()
	{
		return this.PosRefAsomadoVentana;
	}

	public bool PuedeAlguienColarse()
	{
		return this.bPuedeAlguienColarse;
	}

	public bool PuedeAlguienSaltar()
	{
		// Always the complement of bPuedeAlguienColarse, so exactly one of the two methods returns
		// true.
		return !this.bPuedeAlguienColarse;
	}

	public bool EsSoloParaCanijos()
	{
		return this.bSoloCanijos;
	}

	public bool PuedoTirarMuerto()
	{
		// True when FL_SALTARIMPULSO is set or when the window is not interior.
		return this.EsDeSaltarConImpulso() || !this.EsInterior();
	}

	public int GetTipoSalto()
	{
		// Every branch overwrites this 0, so TS_NINGUNO is never returned. A cable takes priority
		// over a gutter (canalón): with both pCable and pCanalon set, the result is 3.
		int result = 0;
		if (this.pCable != null)
		{
			result = 3;
		}
		else if (this.pCanalon != null)
		{
			result = 2;
		}
		else
		{
			result = 1;
		}
		return result;
	}

	public bool TieneInicioSalto()
	{
		return this.bHayInicioSalto;
	}

	public TVector3 GetPosInicioSalto()
	{
		return this.PosEmpiezaSalto;
	}

	public bool PuedeDesenrollarEscala()
	{
		// Requires the flag plus a transitable destination sector in the ladder's other scene.
		// DescPosEmpiezaDesenrollarEscala is not checked here.
		return this.bPuedeDesenrollarEscala && this.DescPosEscalaEnOtroEscenario.pSector != null && this.DescPosEscalaEnOtroEscenario.pSector.EsTransitable();
	}

	public TDescriptorPosicion GetDescPosInicioDesenrollarEscala()
	{
		return this.DescPosEmpiezaDesenrollarEscala;
	}

	public bool TieneEscalaDesenrollable()
	{
		return this.pEscala != null;
	}

	public CBicho GetEscalaDesenrollable()
	{
		return this.pEscala;
	}

	public TDescriptorPosicion GetDescPosEscalaEnOtroEscenario()
	{
		return this.DescPosEscalaEnOtroEscenario;
	}

	public TAngulo GetAnguloEscalaEnOtroEscenario()
	{
		return this.aAnguloEscalaEnOtroEscenario;
	}

	public TDescriptorPosicion GetDescPosDestinoEnEscala()
	{
		return this.DescPosEnEscala;
	}

	public TAngulo GetAnguloDestinoEnEscala()
	{
		return this.AnguloEnEscala;
	}

	public int GetIndiceTratamientoVisibilidad()
	{
		return this.iIndiceTratamientoVisibilidad;
	}

	public void SetIndiceTratamientoVisibilidad(int iInd)
	{
		this.iIndiceTratamientoVisibilidad = iInd;
	}

	public bool PuedeColgarGancho()
	{
		bool result = false;
		// Besides the flag and a transitable start sector, this needs pYo and a vertical gap below
		// 314 units. For example, a start z of 100 against a window z of 380 gives a gap of 280,
		// which passes; a window z of 500 gives 400, which fails.
		if (this.bPuedeColgarGancho && this.DescPosEmpiezaColgarGancho.pSector != null && this.DescPosEmpiezaColgarGancho.pSector.EsTransitable() && this.pYo != null && Math.Abs(this.DescPosEmpiezaColgarGancho.Posicion.z - this.pYo.GetPos().z) < 314f)
		{
			result = true;
		}
		return result;
	}

	public bool PuedeDescolgarGancho()
	{
		bool result = false;
		// Same test as PuedeColgarGancho, but without the pYo check and the height limit.
		if (this.bPuedeColgarGancho && this.DescPosEmpiezaColgarGancho.pSector != null && this.DescPosEmpiezaColgarGancho.pSector.EsTransitable())
		{
			result = true;
		}
		return result;
	}

	public TDescriptorPosicion GetDescPosInicioColgarGancho()
	{
		return this.DescPosEmpiezaColgarGancho;
	}

	public bool TieneGancho()
	{
		return this.pGancho != null;
	}

	public CBicho GetGancho()
	{
		return this.pGancho;
	}

	public TDescriptorPosicion GetDescPosGanchoYaColgado()
	{
		return this.DescPosGanchoYaColgado;
	}

	public TAngulo GetAnguloGanchoYaColgado()
	{
		return this.aAnguloGanchoYaColgado;
	}

	public TDescriptorPosicion GetDescPosDestinoEnGancho()
	{
		return this.DescPosEnGancho;
	}

	public TAngulo GetAnguloDestinoEnGancho()
	{
		return this.AnguloEnGancho;
	}

	public TVector3 GetPosDestinoSalto()
	{
		return this.DestPosSalto;
	}

	public TSector GetSectorDestinoSalto()
	{
		return this.pDestSecSalto;
	}

	public void CalcPuntoInicioSaltoACalle(CBicho pElQueSalta, ref TVector3 pDestPos, ref TSector pDestSector, ref TAngulo pDestAngulo)
	{
		// When pElQueSalta is null, the ref outputs are left as the caller passed them. Otherwise
		// they are the window's own position and sector, with its angle turned by c_180_Ang.
		if (pElQueSalta == null)
		{
			return;
		}
		pDestPos = this.pYo.GetPos();
		pDestSector = this.pYo.GetSector();
		pDestAngulo.SetSuma(this.pYo.GetAngulo(), TAngulo.c_180_Ang);
	}

	public void CalcPuntoInicioACanalon(CBicho pElQueSalta, ref TVector3 pDestPos, ref TSector pDestSector, ref TAngulo pDestAngulo)
	{
		TVectorCyl tvectorCyl;
		tvectorCyl.Dist = 0f;
		tvectorCyl.Ang = TAngulo.c_ZeroAng;
		tvectorCyl.Altura = 0f;
		TVector3 posTope;
		posTope.x = 0f;
		posTope.y = 0f;
		posTope.z = 0f;
		if (pElQueSalta == null)
		{
			return;
		}
		// Reads sequence 337 of the jumper's animation only for its horizontal distance. Ang and
		// Altura of the result are not used.
		pElQueSalta.Anim_GetPosRelGenSecuencia(337U, ref tvectorCyl);
		pDestAngulo.SetSuma(this.pYo.GetAngulo(), TAngulo.c_180_Ang);
		// Offsets PosEmpiezaSalto by Dist along the turned angle. With Dist 50, Cos 0.6 and Sin
		// 0.8, the offset is (30, 40).
		pDestPos.x = this.PosEmpiezaSalto.x + pDestAngulo.Cos() * tvectorCyl.Dist;
		pDestPos.y = this.PosEmpiezaSalto.y + pDestAngulo.Sin() * tvectorCyl.Dist;
		TPared tParedTope = null;
		// Traces from the window's position to the candidate point, and TraceLineMove fills
		// pDestSector. When the trace returns false, the point becomes the posTope it reported.
		if (!this.pYo.GetSector().GetMapa().TraceLineMove(this.pYo.GetPos(), pDestPos, this.pYo.GetSector(), 0f, 0f, ref pDestSector, ref posTope, ref tParedTope))
		{
			pDestPos = posTope;
		}
		// The height is taken from the floor of the sector the trace produced, not from
		// PosEmpiezaSalto.
		pDestPos.z = pDestSector.GetAltura(pDestPos);
	}

	public void CalcPuntoInicioACable(CBicho pElQueSalta, ref TVector3 pDestPos, ref TSector pDestSector, ref TAngulo pDestAngulo)
	{
		TVectorCyl tvectorCyl;
		tvectorCyl.Dist = 0f;
		tvectorCyl.Ang = TAngulo.c_ZeroAng;
		tvectorCyl.Altura = 0f;
		TVector3 posTope;
		posTope.x = 0f;
		posTope.y = 0f;
		posTope.z = 0f;
		if (pElQueSalta == null)
		{
			return;
		}
		// Dist is forced to 0, so pDestPos x and y equal PosEmpiezaSalto whatever the angle. Only
		// the trace can change the point.
		tvectorCyl.Dist = 0f;
		pDestAngulo.SetSuma(this.pYo.GetAngulo(), TAngulo.c_180_Ang);
		pDestPos.x = this.PosEmpiezaSalto.x - pDestAngulo.Cos() * tvectorCyl.Dist;
		pDestPos.y = this.PosEmpiezaSalto.y - pDestAngulo.Sin() * tvectorCyl.Dist;
		TPared tParedTope = null;
		if (!this.pYo.GetSector().GetMapa().TraceLineMove(this.pYo.GetPos(), pDestPos, this.pYo.GetSector(), 0f, 0f, ref pDestSector, ref posTope, ref tParedTope))
		{
			pDestPos = posTope;
		}
		pDestPos.z = pDestSector.GetAltura(pDestPos);
	}

	public void CalcPuntoInicioAEscala(CBicho pElQueSalta, ref TVector3 pDestPos, ref TSector pDestSector, ref TAngulo pDestAngulo)
	{
		// Same result as CalcPuntoInicioSaltoACalle: the window's position and sector, with the
		// angle turned by c_180_Ang.
		if (pElQueSalta == null)
		{
			return;
		}
		pDestPos = this.pYo.GetPos();
		pDestSector = this.pYo.GetSector();
		pDestAngulo.SetSuma(this.pYo.GetAngulo(), TAngulo.c_180_Ang);
	}

	public void CalcPuntoInicioAGancho(CBicho pElQueSalta, ref TVector3 pDestPos, ref TSector pDestSector, ref TAngulo pDestAngulo)
	{
		if (pElQueSalta == null)
		{
			return;
		}
		pDestPos = this.pYo.GetPos();
		pDestSector = this.pYo.GetSector();
		pDestAngulo.SetSuma(this.pYo.GetAngulo(), TAngulo.c_180_Ang);
	}

	public bool TieneCable()
	{
		return this.pCable != null;
	}

	public CCable GetCable()
	{
		return this.pCable;
	}

	public bool TieneCanalon()
	{
		return this.pCanalon != null;
	}

	public TVector3 GetPosAgarreCanalon()
	{
		return this.PosAgarreCanalon;
	}

	public TSector GetSectorCanalon()
	{
		return this.pSectorCanalon;
	}

	public CCable GetCanalon()
	{
		return this.pCanalon;
	}

	public bool TieneFachada()
	{
		// -1 marks no attached CFachada.
		return this.iIdFachadaAsociada != -1;
	}

	public CFachada GetFachadaAsociada()
	{
		// If called while TieneFachada is false, the -1 becomes 4294967295 when cast to uint.
		return Globals.g_pMundo.FindFachadaPorId((uint)this.iIdFachadaAsociada);
	}

	public bool HayMarcoVentana()
	{
		return this.bHayMarcoVentana;
	}

	public float GetAltoMarcoVentana()
	{
		return this.fAlturaMarcoVentana;
	}

	public TVector3[] GetpMarcoVentana()
	{
		return this.BaseMarcoVentana;
	}

	/// <summary>
	/// Requires pHermano to carry a TInfoVentana with both BaseMarcoVentana points filled, because
	/// both calc methods read the sibling's frame. The id is stored before the points are computed.
	/// </summary>
	public void AsociaFachada(CFachada _pfachada)
	{
		this.iIdFachadaAsociada = (int)_pfachada.GetId();
		this.vEntradaDesdeFachada = this.calc_entrada_fachada(_pfachada);
		this.vSalidaAFachada = this.calc_salida_a_fachada(_pfachada);
	}

	public TVector3 GetEntradaDesdeFachada()
	{
		return this.vEntradaDesdeFachada;
	}

	public TVector3 GetSalidaAFachada()
	{
		return this.vSalidaAFachada;
	}

	public TVector3 GetPosMirarDesdeFachada()
	{
		// Returns the same point as GetEntradaDesdeFachada.
		return this.vEntradaDesdeFachada;
	}

	public CLinkedListPtr<CBicho> GetListaVisibles()
	{
		return this.Visibles;
	}

	private TVector3 calc_entrada_fachada(CFachada _pfachada)
	{
		TVector3 v;
		v.x = 0f;
		v.y = 0f;
		v.z = 0f;
		TVector3 v2;
		v2.x = 0f;
		v2.y = 0f;
		v2.z = 0f;
		TVector3[] pMarcoVentana = ((TInfoVentana)this.pHermano.GetInfoEspecial()).GetpMarcoVentana();
		// Midpoint of the sibling's two frame base points, lowered by 29.9. Only x and y are
		// replaced by the projection below, so this z reaches SeparaPuntoDeFachada.
		GlobalMembers.AddVector(ref v, pMarcoVentana[0], pMarcoVentana[1]);
		GlobalMembers.ScaleVector(ref v, v, 0.5f);
		v.z += -29.9f;
		TVector2 a;
		a.x = 0f;
		a.y = 0f;
		TVector2 b;
		b.x = 0f;
		b.y = 0f;
		_pfachada.GetBaseFachada(ref a, ref b);
		TVector2 vSegmento;
		vSegmento.x = 0f;
		vSegmento.y = 0f;
		GlobalMembers.SubVector(ref vSegmento, b, a);
		float lambda = 0f;
		float distancia = 0f;
		// Projects the point onto the line from a to b and rebuilds it as a + lambda·(b − a). For
		// a = (0,5), b = (4,5) and a lambda of 0.25, the result is (1,5).
		Geometry.geom2d_project_point_on_line(v.x, v.y, a.x, a.y, vSegmento.x, vSegmento.y, ref lambda, ref distancia);
		v.x = a.x + lambda * vSegmento.x;
		v.y = a.y + lambda * vSegmento.y;
		// The returned point is whatever SeparaPuntoDeFachada derives from the projected point.
		_pfachada.SeparaPuntoDeFachada(v, ref v2);
		return v2;
	}

	private TVector3 calc_salida_a_fachada(CFachada _pfachada)
	{
		TVector3 v;
		v.x = 0f;
		v.y = 0f;
		v.z = 0f;
		TVector3 v2;
		v2.x = 0f;
		v2.y = 0f;
		v2.z = 0f;
		TVector3[] pMarcoVentana = ((TInfoVentana)this.pHermano.GetInfoEspecial()).GetpMarcoVentana();
		GlobalMembers.AddVector(ref v, pMarcoVentana[0], pMarcoVentana[1]);
		GlobalMembers.ScaleVector(ref v, v, 0.5f);
		// Same projection as calc_entrada_fachada, but lowered by 44.29 instead of 29.9.
		v.z += -44.29f;
		TVector2 a;
		a.x = 0f;
		a.y = 0f;
		TVector2 b;
		b.x = 0f;
		b.y = 0f;
		_pfachada.GetBaseFachada(ref a, ref b);
		TVector2 vSegmento;
		vSegmento.x = 0f;
		vSegmento.y = 0f;
		GlobalMembers.SubVector(ref vSegmento, b, a);
		float lambda = 0f;
		float distancia = 0f;
		Geometry.geom2d_project_point_on_line(v.x, v.y, a.x, a.y, vSegmento.x, vSegmento.y, ref lambda, ref distancia);
		v.x = a.x + lambda * vSegmento.x;
		v.y = a.y + lambda * vSegmento.y;
		_pfachada.SeparaPuntoDeFachada(v, ref v2);
		TSector tSectorSalida = this.pYo.GetSector().GetMapa().FindSector3D(v2);
		if (tSectorSalida == null)
		{
			// If no sector contains the point, the lookup falls back to searching above it.
			tSectorSalida = this.pYo.GetSector().GetMapa().FindSector3DPorEncima(v2);
		}
		if (tSectorSalida != null)
		{
			float altura = tSectorSalida.GetAltura(v2);
			// v.z - -44.29f equals v.z + 44.29, the original midpoint height. The floor height is
			// applied only when it lies strictly between the lowered and the original height. With
			// a midpoint z of 200, the band is 155.71 to 200: a floor at 180 is used, while floors
			// at 150 or 210 leave v2.z unchanged.
			if (altura > v.z && altura < v.z - -44.29f)
			{
				v2.z = altura;
			}
		}
		return v2;
	}

	public int Serialise(ISavRW _pRW)
	{
		// The same call both writes and reads, because each field is assigned the value savType
		// returns. The order of these lines is therefore the save format, and reordering, adding
		// or removing a line changes which bytes each field receives.
		this.bOk = _pRW.savType(this.bOk);
		this.wFlags = _pRW.savType(this.wFlags);
		this.bInterior = _pRW.savType(this.bInterior);
		this.bHayMarcoVentana = _pRW.savType(this.bHayMarcoVentana);
		this.fAlturaMarcoVentana = _pRW.savType(this.fAlturaMarcoVentana);
		// Writes into the two slots of the existing array, so BaseMarcoVentana must already hold
		// two elements before a read.
		this.BaseMarcoVentana[0] = _pRW.savType(this.BaseMarcoVentana[0]);
		this.BaseMarcoVentana[1] = _pRW.savType(this.BaseMarcoVentana[1]);
		this.bHayPosRefAsomado = _pRW.savType(this.bHayPosRefAsomado);
		this.PosRefAsomadoVentana = _pRW.savType(this.PosRefAsomadoVentana);
		this.PosAgarreCanalon = _pRW.savType(this.PosAgarreCanalon);
		this.pSectorCanalon = _pRW.savPtr(this.pSectorCanalon);
		this.bHayInicioSalto = _pRW.savType(this.bHayInicioSalto);
		this.PosEmpiezaSalto = _pRW.savType(this.PosEmpiezaSalto);
		this.DestPosSalto = _pRW.savType(this.DestPosSalto);
		this.pDestSecSalto = _pRW.savPtr(this.pDestSecSalto);
		this.DestPosImpulsado = _pRW.savType(this.DestPosImpulsado);
		this.pDestSecImpulsado = _pRW.savPtr(this.pDestSecImpulsado);
		this.pCable = _pRW.savPtr(this.pCable);
		this.pCanalon = _pRW.savPtr(this.pCanalon);
		this.bPuedeDesenrollarEscala = _pRW.savType(this.bPuedeDesenrollarEscala);
		// Each TDescriptorPosicion serialises itself in place at this point in the sequence.
		this.DescPosEmpiezaDesenrollarEscala.Serialise(_pRW);
		this.pEscala = _pRW.savPtr(this.pEscala);
		this.DescPosEscalaEnOtroEscenario.Serialise(_pRW);
		this.aAnguloEscalaEnOtroEscenario = _pRW.savType(this.aAnguloEscalaEnOtroEscenario);
		this.DescPosEnEscala.Serialise(_pRW);
		this.AnguloEnEscala = _pRW.savType(this.AnguloEnEscala);
		this.bPuedeColgarGancho = _pRW.savType(this.bPuedeColgarGancho);
		this.DescPosEmpiezaColgarGancho.Serialise(_pRW);
		this.pGancho = _pRW.savPtr(this.pGancho);
		this.DescPosGanchoYaColgado.Serialise(_pRW);
		this.aAnguloGanchoYaColgado = _pRW.savType(this.aAnguloGanchoYaColgado);
		this.iIndiceTratamientoVisibilidad = _pRW.savType(this.iIndiceTratamientoVisibilidad);
		this.DescPosEnGancho.Serialise(_pRW);
		this.AnguloEnGancho = _pRW.savType(this.AnguloEnGancho);
		this.pDestSec = _pRW.savPtr(this.pDestSec);
		this.DestPos = _pRW.savType(this.DestPos);
		this.Escenario = _pRW.savType(this.Escenario);
		this.Angulo = _pRW.savType(this.Angulo);
		this.bBloqueado = _pRW.savType(this.bBloqueado);
		this.bPuedeAlguienColarse = _pRW.savType(this.bPuedeAlguienColarse);
		this.bTieneQuePonerDummy = _pRW.savType(this.bTieneQuePonerDummy);
		this.bSoloCanijos = _pRW.savType(this.bSoloCanijos);
		this.bSellada = _pRW.savType(this.bSellada);
		this.bHayAnguloCamara = _pRW.savType(this.bHayAnguloCamara);
		this.bMejorAnguloForzado = _pRW.savType(this.bMejorAnguloForzado);
		this.MejorAnguloCamara = _pRW.savType(this.MejorAnguloCamara);
		this.vEntradaDesdeFachada = _pRW.savType(this.vEntradaDesdeFachada);
		this.vSalidaAFachada = _pRW.savType(this.vSalidaAFachada);
		this.iIndiceTratamientoVisibilidad = _pRW.savType(this.iIndiceTratamientoVisibilidad);
		this.iIdFachadaAsociada = _pRW.savType(this.iIdFachadaAsociada);
		this.pHermano = _pRW.savPtr(this.pHermano);
		this.pYo = _pRW.savPtr(this.pYo);
		_pRW.SavSerialisePtrList(this.Visibles);
		// These checks run only after loading, once pDestSec has been restored.
		if (_pRW.IsReading())
		{
			if (this.pDestSec == null)
			{
				// 4294967294 has every bit set except FL_MIRAR, so only that bit is cleared when
				// no destination sector exists.
				this.wFlags &= 4294967294U;
			}
			if (this.pDestSec == null || !this.pDestSec.EsTransitable())
			{
				// Slipping through is disabled when the destination sector is missing or not
				// transitable.
				this.bPuedeAlguienColarse = false;
			}
		}
		// Returns 0 on every path.
		return 0;
	}

	/// <summary>
	/// Bit values combined in wFlags.
	/// </summary>
	public const uint FL_MIRAR = 1U;

	public const uint FL_SALTAR = 2U;

	public const uint FL_PASAR = 4U;

	public const uint FL_SALTARIMPULSO = 8U;

	public const uint FL_CRISTALESROTOS = 16U;

	public const uint FL_TIENE_SUELO = 32U;

	public const uint FL_DUMMY_NO_PINTABLE = 64U;

	/// <summary>
	/// Values produced by GetTipoSalto. TS_NINGUNO is never returned by it.
	/// </summary>
	public const int TS_NINGUNO = 0;

	public const int TS_ALACALLE = 1;

	public const int TS_ACANALON = 2;

	public const int TS_ACABLE = 3;

	public bool bOk;

	public uint wFlags;

	public bool bInterior;

	public bool bHayMarcoVentana;

	public float fAlturaMarcoVentana;

	/// <summary>
	/// Two base points of the window frame. The sibling's calc_entrada_fachada and
	/// calc_salida_a_fachada read index 0 and index 1.
	/// </summary>
	public TVector3[] BaseMarcoVentana = new TVector3[2];

	public bool bHayPosRefAsomado;

	public TVector3 PosRefAsomadoVentana;

	public TVector3 PosAgarreCanalon;

	public TSector pSectorCanalon;

	public bool bHayInicioSalto;

	/// <summary>
	/// Jump start point. CalcPuntoInicioACanalon and CalcPuntoInicioACable offset from it.
	/// </summary>
	public TVector3 PosEmpiezaSalto;

	public TVector3 DestPosSalto;

	public TSector pDestSecSalto;

	public TVector3 DestPosImpulsado;

	public TSector pDestSecImpulsado;

	public CCable pCable;

	public CCable pCanalon;

	public bool bPuedeDesenrollarEscala;

	public TDescriptorPosicion DescPosEmpiezaDesenrollarEscala = new TDescriptorPosicion();

	public CBicho pEscala;

	public TDescriptorPosicion DescPosEscalaEnOtroEscenario = new TDescriptorPosicion();

	public TAngulo aAnguloEscalaEnOtroEscenario;

	public TDescriptorPosicion DescPosEnEscala = new TDescriptorPosicion();

	public TAngulo AnguloEnEscala;

	public bool bPuedeColgarGancho;

	public TDescriptorPosicion DescPosEmpiezaColgarGancho = new TDescriptorPosicion();

	public CBicho pGancho;

	public TDescriptorPosicion DescPosGanchoYaColgado = new TDescriptorPosicion();

	public TAngulo aAnguloGanchoYaColgado;

	public TDescriptorPosicion DescPosEnGancho = new TDescriptorPosicion();

	public TAngulo AnguloEnGancho;

	/// <summary>
	/// Destination sector for passing. Serialise uses it on read to clear FL_MIRAR and
	/// bPuedeAlguienColarse.
	/// </summary>
	public TSector pDestSec;

	public TVector3 DestPos;

	public int Escenario;

	public TAngulo Angulo;

	/// <summary>
	/// Set and cleared in step with the sibling's copy by TeEstoyBloqueando and DejoDeBloquearte.
	/// </summary>
	public bool bBloqueado;

	public bool bPuedeAlguienColarse;

	public bool bTieneQuePonerDummy;

	public bool bSoloCanijos;

	public bool bSellada;

	public bool bHayAnguloCamara;

	public bool bMejorAnguloForzado;

	public TAngulo MejorAnguloCamara;

	public TVector3 vEntradaDesdeFachada;

	public TVector3 vSalidaAFachada;

	public int iIndiceTratamientoVisibilidad;

	/// <summary>
	/// No initializer sets -1, so a new instance holds 0, and TieneFachada treats 0 as an attached
	/// id until AsociaFachada or Serialise assigns a value.
	/// </summary>
	public int iIdFachadaAsociada;

	/// <summary>
	/// Linked object whose special info is cast to TInfoVentana for blocking and for the CFachada
	/// frame points.
	/// </summary>
	public CBicho pHermano;

	/// <summary>
	/// The window's own object. Its position, sector and angle feed the jump and hook calculations.
	/// </summary>
	public CBicho pYo;

	public CLinkedListPtr<CBicho> Visibles = new CLinkedListPtr<CBicho>();
}
