using UnityEngine;

/// <summary>
/// One entry in the ignore list. It lasts 100 calls of RunVictimasAIgnorar after Init.
/// </summary>
public class TVictimaIgnorable : ISavRWSerialise
{
	private CBicho pVictima;

	private uint uTimerIgnorar;

	public void Clear()
	{
		pVictima = null;
		uTimerIgnorar = 0u;
	}

	public void Init(CBicho _Victima)
	{
		Clear();
		pVictima = _Victima;
		uTimerIgnorar = 100u;
	}

	/// <summary>
	/// No zero check here. The manager removes an entry as soon as it reaches zero, so it never
	/// goes below zero.
	/// </summary>
	public void DecTimer()
	{
		uTimerIgnorar--;
	}

	public bool IsTimerZero()
	{
		return uTimerIgnorar == 0;
	}

	public bool BichoEsVictima(CBicho pBicho)
	{
		// Compares object identity, so only this exact unit instance matches.
		return pBicho == pVictima;
	}

	public int Serialise(ISavRW _pRW)
	{
		pVictima = _pRW.savPtr(pVictima);
		uTimerIgnorar = _pRW.savType(uTimerIgnorar);
		return 0;
	}
}

/// <summary>
/// Holds units to ignore for a short time. The same unit can appear more than once, each entry with
/// its own timer.
/// </summary>
public class CGestorVictimasIgnorables
{
	private CLinkedList<TVictimaIgnorable> m_VictimasAIgnorar = new CLinkedList<TVictimaIgnorable>();

	public CGestorVictimasIgnorables()
	{
	}

	public void Init()
	{
		End();
	}

	/// <summary>
	/// Takes every entry off the list, one at a time, until it is empty.
	/// </summary>
	public void End()
	{
		TVictimaIgnorable pData = null;
		while (m_VictimasAIgnorar.Cuenta() > 0)
		{
			m_VictimasAIgnorar.SacaPrimero(ref pData);
		}
	}

	public void InsertaVictimaAIgnorar(CBicho pBichoAIgnorar)
	{
		TVictimaIgnorable tVictimaIgnorable = new TVictimaIgnorable();
		tVictimaIgnorable.Init(pBichoAIgnorar);
		m_VictimasAIgnorar.Inserta(tVictimaIgnorable);
	}

	public bool BichoEsVictimaAIgnorar(CBicho pBicho)
	{
		CLinkedListIterator<TVictimaIgnorable> cLinkedListIterator = new CLinkedListIterator<TVictimaIgnorable>(m_VictimasAIgnorar, true);
		bool esVictima = false;
		while (!cLinkedListIterator.IsAtEnd && !esVictima)
		{
			if (((TVictimaIgnorable)cLinkedListIterator).BichoEsVictima(pBicho))
			{
				esVictima = true;
			}
			cLinkedListIterator++;
		}
		return esVictima;
	}

	/// <summary>
	/// Call once per tick. Every entry loses one tick, and entries that reach zero are deleted
	/// while the list is being walked.
	/// </summary>
	public void RunVictimasAIgnorar()
	{
		CLinkedListIterator<TVictimaIgnorable> cLinkedListIterator = new CLinkedListIterator<TVictimaIgnorable>(m_VictimasAIgnorar, true);
		for (bool flag = false; !cLinkedListIterator.IsAtEnd && !flag; cLinkedListIterator++)
		{
			TVictimaIgnorable tVictimaIgnorable = (TVictimaIgnorable)cLinkedListIterator;
			tVictimaIgnorable.DecTimer();
			if (tVictimaIgnorable.IsTimerZero())
			{
				cLinkedListIterator.BorraAct();
			}
		}
	}

	public int Serialise(ISavRW _pRW)
	{
		_pRW.SavSerialiseList(m_VictimasAIgnorar);
		return 0;
	}
}

/// <summary>
/// Clase empleada para informar de qué bicho queremos que descienda. Normalmente queremos que un bicho descienda
/// ataviado como el bicho que desciende, pero no siempre. Un caso paradigmático sería cuando desciende un arma cualquiera
/// de poco valor al final de la misión, pero el observador quiere ver a un cañero o un Speaker ataviado según el bando
/// al que pertenece ese cañero o ese Speaker, de manera que queda una bonita imagen del efecto del barniz que impone
/// el bando; en estos casos se necesitaría el descenso de un arma cualquiera con atavío especial de cañero o Speaker.
///	Se realizó esta clase para que quedara un poco más definida la información que se le pasa al gestor de descensos,
///	y que, a la vez, le diera un poco más de flexibilidad.
/// </summary>
public class TDescApariencia
{
	public IdArma.Val IdArma; // Indica el IdArma del bicho a descender

	public uint uTipoBando;// Indica el tipo de bando según se define de TEnmTipoBando

	public TTiposUniformeCorrespondiente uTipoUniforme;// Indica el uniforme del bicho a descender

	public bool bEsDeNieve;

	public bool bEsJapo;

	public bool bEsGestapo;

	public bool bEsIgnifugo;// Indica si el bicho tiene que estar ataviado con el atavío de ignífugo

	public int RangoTraje;

	public uint FliToolTip;// Clave FLI del tooltip que puede tener el bicho a descender. Si no lo indicamos, 
	// el CCreadorDescensos se lo pondrá

	public int Serialise(ISavRW _pRW)
	{
		IdArma = (IdArma.Val)_pRW.savType((byte)IdArma);
		uTipoBando = _pRW.savType(uTipoBando);
		uTipoUniforme = (TTiposUniformeCorrespondiente)_pRW.savType((byte)uTipoUniforme);
		bEsDeNieve = _pRW.savType(bEsDeNieve);
		bEsJapo = _pRW.savType(bEsJapo);
		bEsGestapo = _pRW.savType(bEsGestapo);
		bEsIgnifugo = _pRW.savType(bEsIgnifugo);
		RangoTraje = _pRW.savType(RangoTraje);
		FliToolTip = _pRW.savType(FliToolTip);
		return 0;
	}

	public void CopyFrom(TDescApariencia aSrc)
	{
		IdArma = aSrc.IdArma;
		uTipoBando = aSrc.uTipoBando;
		uTipoUniforme = aSrc.uTipoUniforme;
		bEsDeNieve = aSrc.bEsDeNieve;
		bEsJapo = aSrc.bEsJapo;
		bEsGestapo = aSrc.bEsGestapo;
		bEsIgnifugo = aSrc.bEsIgnifugo;
		RangoTraje = aSrc.RangoTraje;
		FliToolTip = aSrc.FliToolTip;
	}
}
