/*
 * Holds a footprint's owner, angle, life in ticks and sequence in TPisadaInfo, filled from data
 * keys or copied from another info. Attach registers that info as the host's type data. Run adds
 * the host to the world lists on its first tick, then counts life down and sentences the host at
 * zero. Serialise saves both the info and the first-tick flag.
 */
using System;

public class TPisadaInfo
{
	public CBicho pBicho;
	public float fAng;
	public uint uVida;
	public uint uSecuencia;

	public int Serialise( ISavRW _pRW )
	{
		pBicho = _pRW.savPtr( pBicho );
		fAng = _pRW.savType( fAng );
		uVida = _pRW.savType( uVida );
		uSecuencia = _pRW.savType( uSecuencia );
		return 0;
	}

	public void CopyFrom( TPisadaInfo aSrc )
	{
		pBicho  = aSrc.pBicho;
		fAng    = aSrc.fAng;
		uVida   = aSrc.uVida;
		uSecuencia = aSrc.uSecuencia;
	}
};

public class CComporPisada : CCompor
{

	public CComporPisada()
	{
	}

	// INITS -------------------------------------	
	public override int Init(CMsb _data)
	{
		m_bInit = false;

		int iRes = base.Init(_data);

		if (Base.RET_FAIL != iRes )
		{		
			// info de la pisada
			string strDuenyo = _data.FindKeyedStr( "DUENOPISADA", "" );
			m_Info.pBicho = Globals.g_pMundo.GetBichoPorToken( strDuenyo, true );
			m_Info.uVida  = (UInt32)_data.FindKeyedInt( "TIEMPOVIDA", 0 );
			m_Info.fAng   = _data.FindKeyedFloat( "ANGULO", 0.0f );
		}

		return iRes;
	}
	
	/// <summary>
	/// Unlike the data-driven Init, this copies uSecuencia too. Base Init gets null data, and
	/// m_bInit is cleared so the first Run still inserts the host.
	/// </summary>
	public int Init( TPisadaInfo _info )
	{
		m_bInit = false;

		int iRes = base.Init( null );

		m_Info.pBicho = _info.pBicho;
		m_Info.fAng = _info.fAng;
		m_Info.uVida = _info.uVida;
		m_Info.uSecuencia = _info.uSecuencia;

		return iRes;
	}

	public override int Attach( CBicho _pb )
	{
		base.Attach( _pb );

		_pb.GetFlagsVisibilidad().Set( 7 );

		_pb.SetTipoBicho( TipoBicho.TPB_PISADA, m_Info );
		_pb.SetEstadoFisico( CBicho.TEstadoFisico.FST_AGACHADO );

		return 0;
	}

	public override void Detach()
	{
		m_pBicho.SetTipoBicho(
			TipoBicho.TPB_NULL,
			0);

		base.Detach();
	}
	
	public override void Run()
	{
		// hace que exista 1 tick a la hora de añadirla al mundo,
		// si no Z order y animacion no cuadran
		if( !m_bInit )
		{
			Globals.g_pMundo.MeteBichoEnListas(
				m_pBicho,
				4u,
				true );
			m_bInit = true;
		}

		// Life counts runs after insertion: with uVida 3, runs leave 2, 1 and 0, and the fourth
		// run sentences the host.
		if( 0u == m_Info.uVida )
		{
			Globals.g_pMundo.SentenciaBicho( m_pBicho );
		}
		else
		{
			m_Info.uVida--;
		}
	}

	// VARS --------------------------------------------
	void BorraVars()
	{
		m_bInit = false;
	}

	void LiberaVars()
	{
	}

	public override int Serialise( ISavRW _pRW )
	{
		if( _pRW.IsReading() )
		{
			BorraVars();
		}

		base.Serialise( _pRW );

		if( IsOk() )
		{
			m_Info.Serialise( _pRW );
			// Saving m_bInit keeps a loaded footprint that is already in the lists from being
			// inserted again.
			m_bInit = _pRW.savType( m_bInit );

			if( _pRW.IsReading() )
			{
				m_pBicho.SetTipoBicho( TipoBicho.TPB_PISADA, m_Info );
			}
		}

		return 0;
	}

	TPisadaInfo m_Info = new TPisadaInfo();
	bool m_bInit;
};
