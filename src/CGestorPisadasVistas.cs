/*
 * Remembers the newest footprint that was seen, optionally only those left by one followed
 * creature. VeoPisada filters each footprint by owner and sequence number, and
 * GuardarComoMasReciente copies its data and position. Callers poll HayNuevaPisada, read the
 * footprint with GetPisadaMasReciente, and may drop it with IgnorarActual so that only later
 * footprints are taken.
 */
using UnityEngine;

public class CGestorPisadasVistas
{
	private bool m_bOk;

	private CBicho m_pPropietarioQueSigue;

	private bool m_bHaCambiado;

	private bool m_bHayPisadaReciente;

	/// <summary>
	/// Sequence number of the last footprint stored or ignored. While none is held, a footprint
	/// must beat it to be taken.
	/// </summary>
	private uint m_uPisadaMasReciente;

	private TPisadaInfo m_PisadaInfoReciente = new TPisadaInfo();

	private TDescriptorPosicion m_DescPosReciente = new TDescriptorPosicion();

	public CGestorPisadasVistas()
	{
		this.m_bOk = false;
	}

	public void Init()
	{
		// End runs first so that a repeated Init releases what the previous one held before the
		// fields are reset.
		this.End();
		this.BorraVars();
		this.m_bOk = true;
	}

	public void Run()
	{
	}

	public void End()
	{
		if (this.m_bOk)
		{
			this.LiberaVars();
			this.m_bOk = false;
		}
	}

	public void BorraVars()
	{
		this.m_PisadaInfoReciente.pBicho = null;
		this.m_pPropietarioQueSigue = null;
		this.m_DescPosReciente.pSector = null;
		this.m_bHaCambiado = false;
		this.m_bHayPisadaReciente = false;
		this.m_uPisadaMasReciente = 0u;
	}

	public void LiberaVars()
	{
	}

	public void VeoPisada(CBicho pBichoPisada)
	{
		// The owner and sequence number come from the footprint creature's special info, which is
		// expected to be a TPisadaInfo.
		TPisadaInfo tpisadaInfo = (TPisadaInfo)pBichoPisada.GetInfoEspecial();
		bool sinPropietario = this.m_pPropietarioQueSigue == null;
		// With no owner set, every footprint counts; otherwise only those whose owner is the
		// followed creature.
		if (sinPropietario || (!sinPropietario && tpisadaInfo.pBicho == this.m_pPropietarioQueSigue))
		{
			if (this.m_bHayPisadaReciente)
			{
				// While a footprint is held, only a strictly higher sequence replaces it, so
				// seeing the same footprint again does not raise the new flag.
				if (tpisadaInfo.uSecuencia > this.m_PisadaInfoReciente.uSecuencia)
				{
					this.GuardarComoMasReciente(pBichoPisada);
				}
			}
			else
			{
				// Sequence zero is always accepted. Example: ignoring footprint 5 stores 5, so 4
				// is then rejected while 6 and 0 are taken.
				if (tpisadaInfo.uSecuencia > this.m_uPisadaMasReciente || tpisadaInfo.uSecuencia == 0u)
				{
					this.GuardarComoMasReciente(pBichoPisada);
				}
			}
		}
	}

	public void GetPisadaMasReciente(TPisadaInfo pPisadaInfo, TDescriptorPosicion pDescPos)
	{
		pPisadaInfo.CopyFrom(this.m_PisadaInfoReciente);
		pDescPos.CopyFrom(this.m_DescPosReciente);
		// Reading the footprint consumes it, so HayNuevaPisada returns false until another one is
		// stored.
		this.m_bHaCambiado = false;
	}

	public bool HayPisadas()
	{
		return this.m_bHayPisadaReciente;
	}

	public void SetPropietarioQueSigo(CBicho pBicho)
	{
		this.m_pPropietarioQueSigue = pBicho;
	}

	public void GuardarComoMasReciente(CBicho pBichoPisada)
	{
		this.m_DescPosReciente.CopyFrom(pBichoPisada.GetDescPos_INSTANCE());
		this.m_PisadaInfoReciente.CopyFrom((TPisadaInfo)pBichoPisada.GetInfoEspecial());
		this.m_bHaCambiado = true;
		this.m_bHayPisadaReciente = true;
		this.m_uPisadaMasReciente = this.m_PisadaInfoReciente.uSecuencia;
	}

	public void IgnorarActual()
	{
		bool bHayPisadaReciente = this.m_bHayPisadaReciente;
		if (bHayPisadaReciente)
		{
			this.m_uPisadaMasReciente = this.m_PisadaInfoReciente.uSecuencia;
			this.m_bHayPisadaReciente = false;
			this.m_bHaCambiado = false;
		}
	}

	public bool HayNuevaPisada()
	{
		return this.m_bHaCambiado;
	}

	public int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			this.BorraVars();
		}
		// The flag read or written here decides whether the other fields follow, so both
		// directions must keep this field order.
		this.m_bOk = _pRW.savType(this.m_bOk);
		bool bOk = this.m_bOk;
		if (bOk)
		{
			this.m_PisadaInfoReciente.Serialise(_pRW);
			this.m_bHayPisadaReciente = _pRW.savType(this.m_bHayPisadaReciente);
			this.m_pPropietarioQueSigue = _pRW.savPtr(this.m_pPropietarioQueSigue);
			this.m_DescPosReciente.Serialise(_pRW);
			this.m_bHaCambiado = _pRW.savType(this.m_bHaCambiado);
			this.m_uPisadaMasReciente = _pRW.savType(this.m_uPisadaMasReciente);
		}
		return 0;
	}
}
