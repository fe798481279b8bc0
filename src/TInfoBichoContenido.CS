using System;

public class TInfoBichoContenido : ISavRWSerialise
{
	public CBicho pBicho;

	//	<remarks>
	//	cast to <c>TInfoBichoContenido.TFlags</c>
	//	</remarks>
	public uint uFlags;

	public enum TFlags
	{
		FL_NULO = 0x0,

		//		Flags

		FL_ESTA_DE_VIAJE = 0x1
	}

	public int Serialise(ISavRW _pRW)
	{
		pBicho = _pRW.savPtr(_pBicho: pBicho);
		EstadoActualEnListas.Serialise(_pRW: _pRW);

		if (_pRW.IsReading())
		{
			uFlags = 0u;
		}

		return 0;
	}

	public TInfoBichoContenido()
	{
		EstadoActualEnListas = new CEstadoListas();
	}

	//		Propiedades

	public CEstadoListas EstadoActualEnListas;
}
