/*
 * Models a segment between two 3D points in one scenario that reports creatures crossing it. Init
 * stores the ends, ID and drawing type. SetRepresentacion and SetActiva create or drop the cable
 * graphic, and ModificaPosiciones moves both the ends and that graphic. While the line is active,
 * TesteaLineaConPeatones gathers creatures near a 24-unit-wide strip around the segment and keeps
 * those standing within 12 units whose height range contains the segment's height at the nearest
 * point. It then messages each such creature and an optional creature to notify. Serialise writes
 * or reads the state in a fixed order, ending with the cable graphic.
 */
using UnityEngine;
using Unity.Mathematics;

public class CLineaColision : ISavRWSerialise
{
	/// <summary>
	/// How the line is drawn (m_iTipoRepresentacion). Only LC_REPR_GANCHO_GARFIO (1, what the cable
	/// trap and the grappling hook pass to SetRepresentacion) owns a cable graphic between the ends.
	/// </summary>
	public enum TRepresentacionLineaColision { LC_REPR_CABLE = 0, LC_REPR_GANCHO_GARFIO = 1 }
	private bool m_bOk;
	private bool m_bSeleccionable;
	/// <summary>
	/// BorraVars and Init never touch this flag, so activation survives re-initialisation;
	/// SetActiva compares against it to detect the off-to-on and on-to-off transitions.
	/// </summary>
	private bool m_bActiva;
	private TVector3 m_PosI;
	private TVector3 m_PosF;
	private int m_iEscenario;
	private int m_iTipoRepresentacion;
	private uint m_uID;
	/// <summary>
	/// Optional creature that gets message 254, with the hit creature as argument, each time a hit
	/// is found.
	/// </summary>
	private CBicho m_Bicho_a_Avisar;
	/// <summary>
	/// Exists only for representation 1; SetRepresentacion builds it, and LiberaVars, SetActiva or
	/// a representation change releases it.
	/// </summary>
	private CCableGrafico m_CableGrafico;
	/// <summary>
	/// Reused by every test and not serialised.
	/// </summary>
	private CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();

	public CLineaColision()
	{
		this.m_bOk = false;
	}

	/// <summary>
	/// Calls End first so any previous cable graphic is released, then BorraVars; this overload
	/// returns 0 in every case.
	/// </summary>
	public int Init(uint uId, TVector3 PosI, TVector3 PosF, int iEscenario, int iTipoRepresentacion)
	{
		this.End();
		this.BorraVars();
		this.m_iEscenario = iEscenario;
		this.m_PosI = PosI;
		this.m_PosF = PosF;
		this.m_uID = uId;
		this.m_iTipoRepresentacion = iTipoRepresentacion;
		this.m_bOk = true;
		if (!this.m_bOk)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Keeps the previous ends, which BorraVars does not clear, while the scenario becomes -1 and
	/// the type 0, so no cable graphic exists.
	/// </summary>
	public int Init(uint uId)
	{
		this.End();
		this.BorraVars();
		this.m_uID = uId;
		this.m_bOk = true;
		this.m_iTipoRepresentacion = 0;
		if (!this.m_bOk)
		{
			return 1;
		}
		return 0;
	}

	public void End()
	{
		if (this.m_bOk)
		{
			this.LiberaVars();
			this.m_bOk = false;
		}
	}

	public bool IsOk()
	{
		return this.m_bOk;
	}

	/// <summary>
	/// Resets only these fields; positions, ID and m_bActiva keep their values.
	/// </summary>
	public void BorraVars()
	{
		this.m_bOk = false;
		this.m_iEscenario = -1;
		this.m_CableGrafico = null;
		this.m_iTipoRepresentacion = 0;
		this.m_Bicho_a_Avisar = null;
		this.m_bSeleccionable = true;
	}

	public void LiberaVars()
	{
		if (this.m_CableGrafico != null)
		{
			this.m_CableGrafico.End();
			this.m_CableGrafico = null;
			this.m_CableGrafico = null;
		}
	}

	/// <summary>
	/// Returns true if at least one creature was hit in this call; an inactive line returns false
	/// without querying the world.
	/// </summary>
	public bool TesteaLineaConPeatones()
	{
		bool result = false;
		if (this.m_bActiva)
		{
            TVector2 ini2D = new TVector2(this.m_PosI.x, this.m_PosI.y);
            TVector2 fin2D = new TVector2(this.m_PosF.x, this.m_PosF.y);
			TVector3 esquinaIniA = default(TVector3);
			TVector3 esquinaIniB = default(TVector3);
			TVector3 esquinaFinA = default(TVector3);
			TVector3 esquinaFinB = default(TVector3);
			TVector3 dirLinea = default(TVector3);
			GlobalMembers.SubVector(ref dirLinea, this.m_PosF, this.m_PosI);
			// Dropping z makes the normal horizontal, so the strip corners stay at the ends' own
			// heights.
			dirLinea.z = 0f;
			GlobalMembers.NormalizeVector(ref dirLinea);
            TVector2 dir2D = new TVector2(dirLinea.x, dirLinea.y);
			TVector2 normal2D = default(TVector2);
			MapaDefs.HallaNormal(ref normal2D, dir2D);
			TVector3 normalLinea = new TVector3(normal2D.x, normal2D.y, 0f);
			// Each end is pushed 12 units along both sides of the normal; for example, ends (0,0)
			// and (100,0) with normal (0,1) give corners (0,12), (0,-12), (100,12) and (100,-12).
			GlobalMembers.AddScaledVector(ref esquinaIniA, this.m_PosI, normalLinea, 12f);
			GlobalMembers.AddScaledVector(ref esquinaIniB, this.m_PosI, normalLinea, -12f);
			GlobalMembers.AddScaledVector(ref esquinaFinA, this.m_PosF, normalLinea, 12f);
			GlobalMembers.AddScaledVector(ref esquinaFinB, this.m_PosF, normalLinea, -12f);
			// Clears per-creature visit state before the four queries fill the same list.
			Globals.g_pMundo.ResetVisitaBichos();
			CLinkedListPtr<CBicho> plista = new CLinkedListPtr<CBicho>();
			// The four calls cover the start edge, both long sides and the end edge of that
			// rectangle.
			Globals.g_pMundo.GetListaBichosCercaDeLinea(esquinaIniA, esquinaIniB, (uint)this.m_iEscenario, plista);
			Globals.g_pMundo.GetListaBichosCercaDeLinea(esquinaIniA, esquinaFinA, (uint)this.m_iEscenario, plista);
			Globals.g_pMundo.GetListaBichosCercaDeLinea(esquinaFinB, esquinaIniB, (uint)this.m_iEscenario, plista);
			Globals.g_pMundo.GetListaBichosCercaDeLinea(esquinaFinB, esquinaFinA, (uint)this.m_iEscenario, plista);
			this.m_CBicho_Iter.Set(plista, true);
			while (!this.m_CBicho_Iter.IsAtEnd)
			{
				CBicho cbicho = (CBicho)this.m_CBicho_Iter;
				TVector2 puntoCercano = default(TVector2);
				bool bInVisible = false;
                TVector2 posBicho = new TVector2(cbicho.GetPos().x, cbicho.GetPos().y);
				float distancia = UtilGeometry.GEOM_CalcDistanciaSegmentoPunto(ini2D, fin2D, posBicho, ref puntoCercano, ref bInVisible);
				// The 12-unit radius matches the corner offset. Crouching creatures pass under,
				// and points the distance routine flags are skipped.
				if (!bInVisible && distancia < 12f && !cbicho.EstaAgachado())
				{
					// The fraction is measured in 2D but applied to the full 3D vector, so it also
					// interpolates height. With ends at z 0 and 40 and the nearest point a quarter
					// of the way along, the line is at z 10; a creature at z 5 with height 6
					// accepts 5 to 11.1 and is hit.
					float fraccion = GlobalMembers.DistVector(ini2D, puntoCercano) / GlobalMembers.DistVector(ini2D, fin2D);
					TVector3 puntoEnLinea = default(TVector3);
					TVector3 linea = default(TVector3);
					GlobalMembers.SubVector(ref linea, this.m_PosF, this.m_PosI);
					GlobalMembers.AddScaledVector(ref puntoEnLinea, this.m_PosI, linea, fraccion);
					if (puntoEnLinea.z >= cbicho.GetPos().z && puntoEnLinea.z <= cbicho.GetPos().z + cbicho.GetVolColision().GetAltura() + 0.1f)
					{
						result = true;
						// The hit creature always gets 253; the notified creature gets 254 only if
						// one is set.
						cbicho.RecibeMensaje(253, null);
						if (this.m_Bicho_a_Avisar != null)
						{
							this.m_Bicho_a_Avisar.RecibeMensaje(254, cbicho);
						}
					}
				}
				this.m_CBicho_Iter++;
			}
			this.m_CBicho_Iter.End();
		}
		return result;
	}

	/// <summary>
	/// Stores the new ends and scenario. Only a type-1 line with a graphic redraws the cable, using
	/// the sector at the start point in the new scenario's map.
	/// </summary>
	public void ModificaPosiciones(TVector3 PosI, TVector3 PosF, int iEscenario)
	{
		this.m_PosI = PosI;
		this.m_PosF = PosF;
		this.m_iEscenario = iEscenario;
		if (this.m_CableGrafico != null)
		{
			TRepresentacionLineaColision trepresentacionLineaColision = (TRepresentacionLineaColision)this.m_iTipoRepresentacion;
			if (trepresentacionLineaColision != TRepresentacionLineaColision.LC_REPR_CABLE && trepresentacionLineaColision == TRepresentacionLineaColision.LC_REPR_GANCHO_GARFIO)
			{
				this.m_CableGrafico.SetLineaCable(Globals.g_pMundo.GetMundoSectores().GetMapa(iEscenario).FindSector3D(PosI), PosI, PosF);
			}
		}
	}

	/// <summary>
	/// On off-to-on, a type-1 graphic is dropped and rebuilt through SetRepresentacion, which
	/// builds one when none exists, and then repositioned. On on-to-off, a type-1 line ends the
	/// graphic that activation built. Repeating the current state changes nothing but the flag, and
	/// bIsCable is only passed on to the graphic.
	/// </summary>
	public void SetActiva(bool bAct, bool bIsCable)
	{
		if (!this.m_bActiva & bAct)
		{
			if (this.m_CableGrafico != null)
			{
				TRepresentacionLineaColision trepresentacionLineaColision = (TRepresentacionLineaColision)this.m_iTipoRepresentacion;
				if (trepresentacionLineaColision != TRepresentacionLineaColision.LC_REPR_CABLE && trepresentacionLineaColision == TRepresentacionLineaColision.LC_REPR_GANCHO_GARFIO)
				{
					this.m_CableGrafico.End();
					this.m_CableGrafico = null;
				}
			}
			this.SetRepresentacion(this.m_iTipoRepresentacion, bIsCable);
			this.ModificaPosiciones(this.m_PosI, this.m_PosF, this.m_iEscenario);
		}
		else if (this.m_bActiva && !bAct)
		{
			TRepresentacionLineaColision trepresentacionLineaColision = (TRepresentacionLineaColision)this.m_iTipoRepresentacion;
			if (trepresentacionLineaColision != TRepresentacionLineaColision.LC_REPR_CABLE && trepresentacionLineaColision == TRepresentacionLineaColision.LC_REPR_GANCHO_GARFIO)
			{
				this.m_CableGrafico.End();
				this.m_CableGrafico = null;
			}
		}
		this.m_bActiva = bAct;
	}

	/// <summary>
	/// Rebuilds only when the type changes or no graphic exists; for type 0 it just records the
	/// type and leaves no graphic. The graphic is placed in the map of m_iEscenario at the sector
	/// containing PosI, so the scenario must be set first.
	/// </summary>
	public void SetRepresentacion(int iRepr, bool bIsCable)
	{
		if (iRepr != this.m_iTipoRepresentacion || this.m_CableGrafico == null)
		{
			this.m_iTipoRepresentacion = iRepr;
			if (this.m_CableGrafico != null)
			{
				this.m_CableGrafico.End();
				this.m_CableGrafico = null;
				this.m_CableGrafico = null;
			}
			TRepresentacionLineaColision trepresentacionLineaColision = (TRepresentacionLineaColision)this.m_iTipoRepresentacion;
			if (trepresentacionLineaColision != TRepresentacionLineaColision.LC_REPR_CABLE && trepresentacionLineaColision == TRepresentacionLineaColision.LC_REPR_GANCHO_GARFIO)
			{
				this.m_CableGrafico = new CCableGrafico();
				this.m_CableGrafico.Init(Globals.g_pMundo.GetMundoSectores().GetMapa(this.m_iEscenario).FindSector3D(this.m_PosI), this.m_PosI, this.m_PosF, this.m_iEscenario, 55, 55, 55, true, bIsCable);
			}
		}
	}

	public void SetBicho_A_Avisar(CBicho pBicho)
	{
		this.m_Bicho_a_Avisar = pBicho;
	}

	public CBicho GetBicho_A_Avisar()
	{
		return this.m_Bicho_a_Avisar;
	}

	public bool GetActiva()
	{
		return this.m_bActiva;
	}

	public uint GetId()
	{
		return this.m_uID;
	}

	public TVector3 GetPosI()
	{
		return this.m_PosI;
	}

	public TVector3 GetPosF()
	{
		return this.m_PosF;
	}

	public uint GetEscenario()
	{
		return (uint)this.m_iEscenario;
	}

	public void SetSeleccionable(bool bSel)
	{
		this.m_bSeleccionable = bSel;
	}

	public bool GetSeleccionable()
	{
		return this.m_bSeleccionable;
	}

	/// <summary>
	/// Handles only the cable graphic instance, after the plain fields.
	/// </summary>
	public int miSav(ISavRW _pRW)
	{
		_pRW.savSerialiseInstance<CCableGrafico>(ref this.m_CableGrafico);
		return 0;
	}

	/// <summary>
	/// Reads and writes share this order, so a new field must be added at the same place for both.
	/// </summary>
	public int Serialise(ISavRW _pRW)
	{
		this.m_bOk = _pRW.savType(this.m_bOk);
		this.m_bSeleccionable = _pRW.savType(this.m_bSeleccionable);
		this.m_bActiva = _pRW.savType(this.m_bActiva);
		this.m_PosI = _pRW.savType(this.m_PosI);
		this.m_PosF = _pRW.savType(this.m_PosF);
		this.m_iEscenario = _pRW.savType(this.m_iEscenario);
		this.m_iTipoRepresentacion = _pRW.savType(this.m_iTipoRepresentacion);
		this.m_uID = _pRW.savType(this.m_uID);
		this.m_Bicho_a_Avisar = _pRW.savPtr(this.m_Bicho_a_Avisar);
		this.miSav(_pRW);
		return 0;
	}
}
