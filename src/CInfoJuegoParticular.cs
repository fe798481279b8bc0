
/// <summary>
/// Per-game limits on which side's units and which allies this player may control.
/// </summary>
public class CInfoJuegoParticular
{
	private bool m_bOk;

		
	// Control del control de bichos en particular
	private bool m_bHayLimitacionControlBichos;		// TRUE/FALSE: estoy controlando a unos bichos de un bando o soy el Master
	private uint m_BandoBichosPuedoControlar;		// Uso cuando bool es true
	private bool m_bNoPintarAliadosNoVistosPorAlemanes; // Para que los aliados controlados por un alemán no sean pintados en las ventanas de los aliados
    private bool m_bControlarChusmaSinLimiteDistancia;    // Es para controlar a chusma sin el limite de esta si soy Supremo. Resuelve un problema de la sala lejana de pensil 1

	// Control del control de Ali-bichos en particular
	private uint[] m_auIdJugControlaAli = new uint[100];		// Toma el valor del idparticular del player que controla el ali en cuestion; cuando bool es FALSE el miembro estará puesto a cero.
															// En game normal: permitido; se borra cada vez que yo me doy de baja. Se borra a su vez si en una cancelacion: yo me cancelo o  el me cancela.
	
	//////////////

	public CInfoJuegoParticular()
	{
		m_bOk = false;
	}
	/// <summary>
	/// End and BorraVars run first, so calling Init again resets all limits and ally controllers.
	/// </summary>
	public int Init()
	{
		int uRetVal = 0;
		End();
		BorraVars();		
		m_bOk = (0 == uRetVal);
		return uRetVal;
	}
	public void End()
	{

		if (IsOk())  // Padre e hijos OK
		{
			LiberaVars();
			m_bOk = false;
		}
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	public void SetDatosCuandoNoEsJuegoEnRed()
	{
		m_bHayLimitacionControlBichos = false;
		m_bNoPintarAliadosNoVistosPorAlemanes = false;
        m_bControlarChusmaSinLimiteDistancia = false;
    }
	/// <summary>
	/// With the default uint.MaxValue as side, no real side matches, so a limit set without a side
	/// blocks every side.
	/// </summary>
	public void SetLimitacionControlBichos(bool bLaHay, uint BandoBichosPuedoControlar = uint.MaxValue)
	{	
		m_bHayLimitacionControlBichos = bLaHay;
		m_BandoBichosPuedoControlar = BandoBichosPuedoControlar;
	}

	public void SetNoPintarAliadosNoVistosPorAlemanes(bool bSet)
	{
		m_bNoPintarAliadosNoVistosPorAlemanes = bSet;
	}
	public void SetControlarChusmaSinLimiteDistancia(bool bSet)
	{
		m_bControlarChusmaSinLimiteDistancia = bSet;
	}
	public void SetIdJugControlaAli(uint nAliRed, uint uIdJug)   // huid no valido = no controla nadie
	{
		// No range check, so nAliRed of 100 or more throws.
		m_auIdJugControlaAli[nAliRed] = uIdJug;
	}
	public void SetIdJugControlaAli(string pszTokenAli, uint uIdJug)
	{		
	}
	public bool HayLimitacionControlBichos()
	{
		return m_bHayLimitacionControlBichos;
	}
	public uint GetBandoBichosPuedoControlar()
	{
		return m_BandoBichosPuedoControlar;
	}
	public bool PuedoControlarBichosDeBando(uint uBando)
	{
		return ( ! HayLimitacionControlBichos() || GetBandoBichosPuedoControlar() == uBando );
	}
	public bool NoPintarAliadosNoVistosPorAlemanes()
	{
		return m_bNoPintarAliadosNoVistosPorAlemanes;
	}
	public bool PuedoControlarAli(uint nAliRed)
	{
		// GetMiIdParticular returns 0, so under a limit an ally is controllable only when its
		// entry is 0.
		return ( ! HayLimitacionControlBichos() || ( m_auIdJugControlaAli[nAliRed] == GetMiIdParticular() ) );
	}
	public bool PuedoControlarAli(string pszTokenAli)
	{		
		return true;
	}
	public uint GetIdJugControlaAli(uint nAliRed)   // uIdPart no valido = no controla nadie
	{
		return m_auIdJugControlaAli[nAliRed];
	}
	public uint GetIdJugControlaAli(string pszTokenAli)
	{
		return 0;
	}
	public bool ControlarChusmaSinLimiteDistancia()
	{
		return m_bControlarChusmaSinLimiteDistancia;
	}

	//////////////
    public uint GetMiIdParticular()
	{
		return 0;
	}

	public bool GetSoyElServer()
	{
		return false;
	}

	private void BorraVars()
	{
		m_BandoBichosPuedoControlar			    = uint.MaxValue;
		m_bHayLimitacionControlBichos		    = false;
		m_bNoPintarAliadosNoVistosPorAlemanes   = false;
        m_bControlarChusmaSinLimiteDistancia    = false;

        for (uint i = 0 ; i < m_auIdJugControlaAli.Length; i++)
		{
			m_auIdJugControlaAli[i]						= 0;
		}
	}
	private void LiberaVars()
	{
	}
}
