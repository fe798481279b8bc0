/// <summary>
/// Delta-coded graphic mask. RellenaTramosLinea splits a row of per-pixel codes (0 transparent, 1
/// alias, 2 opaque) into at most seven spans, each made of an optional alias edge, a run of opaque
/// pixels and another optional edge. A static count of initialized masks lets the last End release
/// the shared span decoder.
/// </summary>
public class CMascaraGraficaDelta : CMascaraGrafica
{
	private class TTramoDelta
	{
		public bool bAlfa0;

		public bool bAlfa1;

		public int iX0;

		public int iX1;

		public int iDeltaX0;

		public int iDeltaX1;

		public void Reset()
		{
			bAlfa0 = (bAlfa1 = false);
			iX0 = (iX1 = (iDeltaX0 = (iDeltaX1 = 0)));
		}
	}

	private enum AnonymousEnum
	{
		BLOQUE_VACIO,
		BLOQUE_ALIAS,
		BLOQUE_LLENO,
		BLOQUE_DATOS
	}

	private enum AnonymousEnum2
	{
		LINEA_CAMBIOS = 0,
		LINEA_REESCRIBO = 1,
		TRAMO_CAMBIOS = 0,
		TRAMO_REESCRIBO = 1
	}

	private const int MAX_TRAMOSLINEA = 7;

	private static CArrayDin<TTramoDelta> ms_adTramosDecoder = new CArrayDin<TTramoDelta>();

	private static uint ms_uNumMascaras = 0u;

	private uint[] m_paOffsets;

	private byte[] m_pData;

	private int RellenaTramosLinea(byte[] pData, uint uAncho, TTramoDelta[] aTramosLinea)
	{
		// For width 7 and the row 0 1 2 2 1 0 2, span 0 covers 1..5 with both edges and span 1
		// covers 6..7 with neither, so it returns 2. aTramosLinea needs a non-null entry for every
		// span reached.
		int iX = 0;
		uint uTramo = 0u;
		while (iX < uAncho && uTramo < MAX_TRAMOSLINEA)
		{
			aTramosLinea[uTramo].Reset();
			while (iX < uAncho && pData[iX] == 0)
			{
				iX++;
			}
			if (iX == uAncho)
			{
				break;
			}
			aTramosLinea[uTramo].iX0 = iX;
			if (iX < uAncho && pData[iX] == 1)
			{
				aTramosLinea[uTramo].bAlfa0 = true;
				if (iX < uAncho)
				{
					iX++;
				}
			}
			if (iX < uAncho && pData[iX] == 2)
			{
				while (iX < uAncho && pData[iX] == 2)
				{
					iX++;
				}
			}
			if (iX < uAncho && pData[iX] == 1)
			{
				aTramosLinea[uTramo].bAlfa1 = true;
				if (iX < uAncho)
				{
					iX++;
				}
			}
			aTramosLinea[uTramo].iX1 = iX;
			uTramo++;
		}
		return (int)uTramo;
	}

	public CMascaraGraficaDelta()
	{
	}

	/// <summary>
	/// dataLen is ignored; the offsets and data start as single-element zero arrays.
	/// </summary>
	public int Init(TRect rRegMapa, uint dataLen)
	{
		Init();
		if (IsOk())
		{
			m_paOffsets = new uint[1] { 0u };
			m_pData = new byte[1] { 0 };
			m_rRegEnMapa = rRegMapa;
			ms_uNumMascaras++;
		}
		if (!IsOk())
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// This mask is not counted in ms_uNumMascaras and gets no buffers; pMemoria is ignored.
	/// </summary>
	public int InitConMemoria(TRect rRegMapa, object pMemoria)
	{
		Init();
		m_rRegEnMapa = rRegMapa;
		return 0;
	}

	public override void End()
	{
		if (IsOk())
		{
			m_paOffsets = null;
			// The guard stops the counter from wrapping past zero, since InitConMemoria makes a
			// mask ok without counting it.
			if (ms_uNumMascaras != 0)
			{
				ms_uNumMascaras--;
				if (ms_uNumMascaras == 0)
				{
					ms_adTramosDecoder.End();
				}
			}
		}
	}

	public object GetDataBuffer()
	{
		return m_paOffsets;
	}

	public override int InicioRaster(uint uM, TRect rRect)
	{
		return base.InicioRaster(uM, rRect);
	}

	public override int EscribeMascara(uint uM, int iLinea, int iInicio, int iAncho, byte[] pBuffer)
	{
		return 0;
	}

	public override int MezclaMascara(uint uM, int iLinea, int iInicio, int iAncho, byte[] pBuffer)
	{
		if (!IsOk())
		{
			return 1;
		}
		return 0;
	}

	public bool Comprime(CMascaraGraficaRLE pMascara)
	{
		return true;
	}
}
