/*
 * Abstract base for a shot aimed at a destination point in a sector. Init records the shooter and
 * the target and marks the object usable, Start arms it, and Run counts ticks of life. Subclasses
 * decide whom the shot can hit, how a hit is reported and when the effect ends. Damage is offered
 * on one tick only, through EsActiva. The ok flag gates End and the serialisation of the remaining
 * fields.
 */
using UnityEngine;

public abstract class CBala
{
	/// <summary>
	/// Flag bit checked on a target by the subclasses; a target carrying it is never sent an
	/// impact.
	/// </summary>
	protected const uint FLG_EXCLUIDO_DISPAROS = 0x40000000u;
	/// <summary>
	/// Message identifier passed to RecibeMensaje when an impact is delivered.
	/// </summary>
	protected const int MSG_IMPACTO = 5;

	protected CBicho m_pBichoDisparador;
	protected TVector3 m_vec3PosDestino;
	protected TSector m_pSectorDestino;

	private bool m_bOk;

	protected bool m_bStarted;
	protected bool m_bFinished;

	protected uint m_uTiempoDeVida;
	protected bool m_bHacenDanio;
	protected bool m_bYaHaImpactado;

	protected int m_iEscenario;

	protected bool m_bDisparaUnDummy;
	protected bool m_bDanioEspecifico;
	protected uint m_uCantidadDanio;

	// privadas
	void BorraVars()
	{
		m_pBichoDisparador = null;
		m_vec3PosDestino = TVector3.Zero;
		m_pSectorDestino = null;
		m_bStarted = false;
		// A cleared shot counts as finished until a subclass Start clears this.
		m_bFinished = true;
		m_uTiempoDeVida = 0;
		m_bHacenDanio = false;
		m_bYaHaImpactado = false;
		// -1 means no scenario; the subclasses then skip building the flash animation.
		m_iEscenario = -1;
		m_bDisparaUnDummy = false;
		m_bDanioEspecifico = false;
	}
	void LiberaVars()
	{ }

	//publicas
	public CBala()
	{  
		m_bOk = false;
	}

	public virtual int  Init(CBicho pBichoQueDispara, TVector3  pDestPos, TSector pSector, CImpacto.TTipoImpacto impacto, bool bDisparadoPorVentana = false, bool bAjustarAlSuelo = true, bool bFogonazo = true,
								bool bDanioEspecifico = false, uint uCantidadDanio =0 )
	{
		// Releasing any previous state first lets the same object be reused for a new shot; if the
		// checks below fail, IsOk stays false and 1 is returned.
		End();
		int iRetVal = 1;
		BorraVars();

		if (pBichoQueDispara != null && pSector != null)
		{
			// Si dispara desde una ventana, hace falta el dummy del disparador
			if (!bDisparadoPorVentana || pBichoQueDispara.GetDummy() != null)
			{
				m_pBichoDisparador = pBichoQueDispara;
				m_iEscenario = pSector.GetIndiceEscenario();
				m_vec3PosDestino = pDestPos;
				m_pSectorDestino = pSector;
				m_bDisparaUnDummy = bDisparadoPorVentana;
				m_bDanioEspecifico = bDanioEspecifico;
				m_uCantidadDanio = uCantidadDanio;
				m_bOk = true;
				iRetVal = 0;
			}
		}
		return iRetVal;
	}
	public virtual void End()
	{
		if (IsOk())
		{
			LiberaVars();
			m_bOk = false;
		}
	}

	public bool IsOk()
	{ return m_bOk; }

	public virtual void Start(bool bInofensivas = false)
	{
		m_uTiempoDeVida = 0;
		m_bHacenDanio = !bInofensivas;
	}
	public virtual void Run()
	{
		// Counts calls since Start; EsActiva looks only for the value 1.
		m_uTiempoDeVida++;
	}

	public bool IsFinished()
	{ return m_bFinished; }


	public bool EsActiva()
	{
		  // True only on the tick where Run has raised the life count from 0 to 1 after Start, so
		  // a harmful shot gets exactly one chance to hit; a harmless start or an earlier impact
		  // rules it out.
		  return m_bHacenDanio && m_uTiempoDeVida == 1 && !m_bYaHaImpactado;
	}


	public TVector3 GetPosDestino()
	{ return m_vec3PosDestino; }
	public TSector GetSectorDestino()
	{ return m_pSectorDestino; }
	public uint GetTiempoVida()
	{ return m_uTiempoDeVida; }

	public abstract bool EsSensible(CBicho pBicho);

	public abstract void NotificaChocaCon(CBicho pBicho);

	public abstract float GetRadio();

	public abstract float GetAltura();

	public abstract TipoBandoBala GetBandoBala();

	public virtual int Serialise(ISavRW _pRW )
	{
		if ( _pRW.IsReading() ) 
		{
			// Reading starts from cleared fields, so a shot stored as not ok comes back with
			// defaults.
			BorraVars();
		}
		// The ok flag is stored first so a reader knows whether the other fields follow; a not-ok
		// shot writes nothing else.
		m_bOk = _pRW.savType(m_bOk);
		if ( m_bOk ) 
		{
			m_pBichoDisparador = _pRW.savPtr( m_pBichoDisparador );
			m_vec3PosDestino = _pRW.savType(m_vec3PosDestino);
			m_pSectorDestino = _pRW.savPtr(m_pSectorDestino);
			m_bStarted = _pRW.savType(m_bStarted);

			m_bFinished = _pRW.savType(m_bFinished);
			m_uTiempoDeVida = _pRW.savType(m_uTiempoDeVida);

			m_bHacenDanio = _pRW.savType(m_bHacenDanio);
			m_bYaHaImpactado = _pRW.savType(m_bYaHaImpactado);

			m_iEscenario = _pRW.savType(m_iEscenario);	
			m_bDisparaUnDummy = _pRW.savType(m_bDisparaUnDummy);
			m_bDanioEspecifico = _pRW.savType(m_bDanioEspecifico);
			m_uCantidadDanio = _pRW.savType(m_uCantidadDanio);
		}	
		return 0;
	}
}
