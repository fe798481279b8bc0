
/// <summary>
/// Static helpers for transition tables. Each EsFinalDeLaTabla overload recognises the end marker
/// for one kind of entry, either uint.MaxValue or a NINGUNO enum value. CompruebaTransicion looks
/// up the row for an Origen and Destino pair.
/// </summary>
public class Infotransiciones
{
	public static bool EsFinalDeLaTabla(uint uSec)
	{
		return uSec == uint.MaxValue;
	}

	public static bool EsFinalDeLaTabla(TModoGiro mg)
	{
		return mg == TModoGiro.MG_NINGUNO;
	}

	public static bool EsFinalDeLaTabla(TModoAvance ma)
	{
		return ma == TModoAvance.MA_NINGUNO;
	}

	public static bool EsFinalDeLaTabla(TModoQuieto mq)
	{
		return mq == TModoQuieto.MQ_NINGUNO;
	}

	public static bool EsFinalDeLaTabla(TModoGiroAnimal mga)
	{
		return mga == TModoGiroAnimal.MGA_NINGUNO;
	}

	public static bool EsFinalDeLaTabla(TModoAvanceAnimal maa)
	{
		return maa == TModoAvanceAnimal.MAA_NINGUNO;
	}

	public static bool EsFinalDeLaTabla(TModoQuietoAnimal mqa)
	{
		return mqa == TModoQuietoAnimal.MQA_NINGUNO;
	}

	public static bool CompruebaTransicion(ref bool bTransicion, ref int iTicks, ref bool bSincronizada, uint Origen, uint Destino, TTablaTransiciones[] pTablaTransiciones)
	{
		bool bEncontrada = false;
		for (int i = 0; i < pTablaTransiciones.Length; i++)
		{
			// The first matching row wins, and bEncontrada skips later matches even though the
			// loop scans the whole array.
			if (!bEncontrada && pTablaTransiciones[i].Origen == Origen && pTablaTransiciones[i].Destino == Destino)
			{
				iTicks = pTablaTransiciones[i].iTicks;
				// A matching row with 0 ticks still makes the method return true, but it reports
				// no transition.
				bTransicion = pTablaTransiciones[i].iTicks != 0;
				bSincronizada = pTablaTransiciones[i].bSincronizada;
				bEncontrada = true;
			}
		}
		if (!bEncontrada)
		{
			// With no match, all outputs are zeroed, so callers need not preset them.
			iTicks = 0;
			bTransicion = false;
			bSincronizada = false;
		}
		return bEncontrada;
	}
}
