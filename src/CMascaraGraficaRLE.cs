/// <summary>
/// Init(rect) passes six per row of the rectangle as the data length (height 10 gives 60), but Init
/// ignores it. Apart from the inherited clipping in InicioRaster, every call returns 0 or null.
/// </summary>
public class CMascaraGraficaRLE : CMascaraGrafica
{
	private object[] m_pData;

	public CMascaraGraficaRLE()
	{
	}

	public int Init(TRect rRect)
	{
		Init(rRect, (uint)(rRect.h * 6));
		return 0;
	}

	public int Init(TRect rRegMapa, uint dataLen)
	{
		Init();
		if (!IsOk())
		{
			return 1;
		}
		return 0;
	}

	public override void End()
	{
	}

	public object GetDataBuffer()
	{
		return null;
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
		return 0;
	}
}
