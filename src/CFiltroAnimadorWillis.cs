/*
 * Feeds pose values for a body and four wheels to a CFiltroWillis filter, and keeps a copy of each
 * so the pose can be rebuilt after a load. Init clears the state, starts the base animator,
 * creates the filter, looks up the five joints by name and passes them on. Setters forward a
 * value, store it and set a bit in m_FlagsModificadoresFiltro, while QuitaEjeGiroEnZ clears one.
 * Serialise writes or reads the stored copy. On reading, miSav makes a new filter and replays the
 * marked values in a fixed order.
 */
using UnityEngine;


public class CFiltroAnimadorWillis : CFiltroAnimador
{
	/// <summary>
	/// The values are powers of two, so several can be held in one CFlags mask. miSav checks each
	/// bit to decide what to replay.
	/// </summary>
	private enum TFlagsModificadoresFiltro
	{
		FMF_GIRASUSPENSION			= 1,
		FMF_GIRARUEDASLATERAL		= 2,
		FMF_RUEDASAVANCE			= 4,
		FMF_RUEDASAVANCECADAUNA		= 8,
		FMF_ELEVASUSPENSION			= 16,
		FMF_ELEVADELTARUEDAFR		= 32,
		FMF_ELEVADELTARUEDAFL		= 64,
		FMF_ELEVADELTARUEDARR		= 128,
		FMF_ELEVADELTARUEDARL		= 256,
		FMF_SETEJEGIROZ				= 512
	};

	/// <summary>
	/// These hold joint IDs from CInfoAnim.GetJointID and are -1 after BorraVars. They are saved so
	/// miSav can rewire a new filter.
	/// </summary>
	protected int m_jointCarroceria;
	protected int m_JointRuedaFL;
	protected int m_JointRuedaFR;
	protected int m_JointRuedaRL;
	protected int m_JointRuedaRR;
	/// <summary>
	/// This stays null until Init or miSav creates it. The setters use it without a check, so they
	/// assume Init has succeeded.
	/// </summary>
	private CFiltroWillis	m_pFiltroWillis;
	/// <summary>
	/// These hold the Z rotation point and its angle. Both are replayed together, and only when
	/// FMF_SETEJEGIROZ is set.
	/// </summary>
	private TVector3		m_v3EjeZ;
	private TAngulo			m_AnguloGiroEjeZ;
	private TAngulo			m_GiraSuspensionLongitudinal;
	private TAngulo			m_GiraSuspensionTransversal;
	private TAngulo			m_GiraRuedasLateral;
	private TAngulo			m_RuedasAvance;
	private TAngulo			m_RuedasAvanceFR;
	private TAngulo			m_RuedasAvanceFL;
	private TAngulo			m_RuedasAvanceRR;
	private TAngulo			m_RuedasAvanceRL;
	private float			m_fElevaSuspension;
	private float			m_fElevaDeltaRuedaFR;
	private float			m_fElevaDeltaRuedaFL;
	private float			m_fElevaDeltaRuedaRR;
	private float			m_fElevaDeltaRuedaRL;
	private CFlags			m_FlagsModificadoresFiltro = new CFlags();
	
	public CFiltroAnimadorWillis()
	{
		
	}
	
	/// <summary>
	/// Returns 0 if IsOk holds afterwards and 1 otherwise. The filter is created before
	/// UpdateFiltroJointsID, because that method writes the IDs into it.
	/// </summary>
	public override int Init( CInfoAnim pInfoAnim )
	{
		int errAcum = 0;
		
		End();
		
		BorraVars();
		
		if ( base.Init( pInfoAnim ) == 0 )
		{
			m_pFiltroWillis = new CFiltroWillis();
			GetJointsID( pInfoAnim );
			UpdateFiltroJointsID();
			
			if ( errAcum != 0 )
			{
				LiberaVars();
				base.End();
			}
		}
		
		if (!IsOk())
		{
			return(1);
		}
		
		return(0);
	}
	
	public override void End()
	{
		if ( IsOk() )
		{
			LiberaVars();
			
			base.End();
		}
	}
	
	/// <summary>
	/// The rear wheel fields take the joints named RuedaBL and RuedaBR.
	/// </summary>
	public virtual void GetJointsID( CInfoAnim pInfoAnim )
	{
		m_jointCarroceria = pInfoAnim.GetJointID( "CARROCERIA", true );
		m_JointRuedaFL = pInfoAnim.GetJointID( "RuedaFL", true );
		m_JointRuedaFR = pInfoAnim.GetJointID( "RuedaFR", true );
		m_JointRuedaRL = pInfoAnim.GetJointID( "RuedaBL", true );
		m_JointRuedaRR = pInfoAnim.GetJointID( "RuedaBR", true );	
	}
	
	/// <summary>
	/// Casts each ID to uint, so a -1 left by BorraVars becomes uint.MaxValue under the default
	/// unchecked conversion. The filter must already exist.
	/// </summary>
	public void UpdateFiltroJointsID()
	{
		m_pFiltroWillis.SetJointCarroceria( (uint)m_jointCarroceria );
		m_pFiltroWillis.SetJointRuedaFL( (uint)m_JointRuedaFL );
		m_pFiltroWillis.SetJointRuedaFR( (uint)m_JointRuedaFR );
		m_pFiltroWillis.SetJointRuedaRL( (uint)m_JointRuedaRL );
		m_pFiltroWillis.SetJointRuedaRR( (uint)m_JointRuedaRR );
	}
	
	public override CFiltroInfoRotacional GetFiltro()
	{
		return m_pFiltroWillis;
	}
	
	/// <summary>
	/// Stores the point and sets the flag, so a later load restores the axis.
	/// </summary>
	public override void SetEjeGiroEnZ( TVector3 pPosRefGiroEnZ )
	{
		m_v3EjeZ = pPosRefGiroEnZ;
		m_pFiltroWillis.SetEjeGiroEnZ( pPosRefGiroEnZ );
		m_FlagsModificadoresFiltro.Set( (uint)TFlagsModificadoresFiltro.FMF_SETEJEGIROZ );
	}
	
	/// <summary>
	/// Sets no flag of its own. On load, the angle is reapplied only when FMF_SETEJEGIROZ is set,
	/// right after the axis point.
	/// </summary>
	public override void SetAnguloEjeGiroEnZ( TAngulo Ang )
	{
		m_AnguloGiroEjeZ.CopyFrom( Ang );
		m_pFiltroWillis.SetAnguloEjeGiroEnZ( Ang );
	}
	
	/// <summary>
	/// Clearing the bit stops miSav from restoring both the axis and its angle. The stored vector
	/// itself is kept and is still saved.
	/// </summary>
	public override void QuitaEjeGiroEnZ()
	{
		m_pFiltroWillis.QuitaEjeGiroEnZ();
		m_FlagsModificadoresFiltro.Clear( (uint)TFlagsModificadoresFiltro.FMF_SETEJEGIROZ );
	}

	public override void SetGiraSuspension( TAngulo angLongitudinal, TAngulo angTransversal )
	{
		m_pFiltroWillis.SetSuspension( angLongitudinal.GetRadianes(), angTransversal.GetRadianes() );
		m_FlagsModificadoresFiltro.Set( (uint)TFlagsModificadoresFiltro.FMF_GIRASUSPENSION );
		m_GiraSuspensionLongitudinal.CopyFrom( angLongitudinal );
		m_GiraSuspensionTransversal.CopyFrom( angTransversal );
	}

	/// <summary>
	/// Here the flag and copy are set before the filter call; the result is the same as in the
	/// other setters.
	/// </summary>
	public override void SetGiraRuedasLateral(TAngulo Ang)
	{
		m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_GIRARUEDASLATERAL);
		m_GiraRuedasLateral.CopyFrom(Ang);
		m_pFiltroWillis.SetGiroRuedas(Ang.GetRadianes());
	}
	
	public override void SetGiraRuedasAvance(TAngulo Ang)
	{
		m_pFiltroWillis.SetAvanceRuedas( Ang.GetRadianes() );
		m_FlagsModificadoresFiltro.Set( (uint)TFlagsModificadoresFiltro.FMF_RUEDASAVANCE );
		m_RuedasAvance.CopyFrom( Ang );
	}
	
	/// <summary>
	/// This uses its own flag, separate from the single-angle overload. If both bits are set, miSav
	/// applies the shared angle first and then the four individual ones.
	/// </summary>
	public override void SetGiraRuedasAvance(TAngulo AngFR,TAngulo AngFL,TAngulo AngRR,TAngulo AngRL)
	{
		m_pFiltroWillis.SetAvanceRuedaFR( AngFR.GetRadianes() );
		m_pFiltroWillis.SetAvanceRuedaFL( AngFL.GetRadianes() );
		m_pFiltroWillis.SetAvanceRuedaRR( AngRR.GetRadianes() );
		m_pFiltroWillis.SetAvanceRuedaRL( AngRL.GetRadianes() );
		m_FlagsModificadoresFiltro.Set( (uint)TFlagsModificadoresFiltro.FMF_RUEDASAVANCECADAUNA );
		m_RuedasAvanceFR.CopyFrom( AngFR );
		m_RuedasAvanceFL.CopyFrom( AngFL );
		m_RuedasAvanceRR.CopyFrom( AngRR );
		m_RuedasAvanceRL.CopyFrom( AngRL );
	}
	
	public override void SetElevaSuspension( float fValorElevacion )
	{
		m_pFiltroWillis.SetPlataforma( fValorElevacion );
		m_FlagsModificadoresFiltro.Set( (uint)TFlagsModificadoresFiltro.FMF_ELEVASUSPENSION );
		m_fElevaSuspension = fValorElevacion;
		
	}
	
	/// <summary>
	/// Only wheels whose bool is true are changed, and the rest keep their earlier delta and flag.
	/// For example, (true, false, false, false, 0.2, ...) updates FR to 0.2 and leaves FL, RR and
	/// RL alone.
	/// </summary>
	public override void SetElevaRuedas( bool bElevaRuedaFR, bool bElevaRuedaFL, 
		bool bElevaRuedaRR, bool bElevaRuedaRL,
		float fDeltaRuedaFR, float fDeltaRuedaFL, 
		float fDeltaRuedaRR, float fDeltaRuedaRL )
	{
		if ( bElevaRuedaFR ) 
		{
			m_pFiltroWillis.SetDeltaRuedaFR( fDeltaRuedaFR );
			m_FlagsModificadoresFiltro.Set( (uint)TFlagsModificadoresFiltro.FMF_ELEVADELTARUEDAFR );
			m_fElevaDeltaRuedaFR = fDeltaRuedaFR;
		}
		if ( bElevaRuedaFL ) 
		{
			m_pFiltroWillis.SetDeltaRuedaFL( fDeltaRuedaFL );
			m_FlagsModificadoresFiltro.Set( (uint)TFlagsModificadoresFiltro.FMF_ELEVADELTARUEDAFL );
			m_fElevaDeltaRuedaFL = fDeltaRuedaFL;
		}
		if ( bElevaRuedaRR ) 
		{
			m_pFiltroWillis.SetDeltaRuedaRR( fDeltaRuedaRR );
			m_FlagsModificadoresFiltro.Set( (uint)TFlagsModificadoresFiltro.FMF_ELEVADELTARUEDARR );
			m_fElevaDeltaRuedaRR = fDeltaRuedaRR;
		}
		if ( bElevaRuedaRL ) 
		{
			m_pFiltroWillis.SetDeltaRuedaRL( fDeltaRuedaRL );
			m_FlagsModificadoresFiltro.Set( (uint)TFlagsModificadoresFiltro.FMF_ELEVADELTARUEDARL );
			m_fElevaDeltaRuedaRL = fDeltaRuedaRL;
		}
	}

	/// <summary>
	/// Zeroes the stored angles, axis point and heights, sets the joints to -1 and drops the
	/// filter. The flag mask is left as it was.
	/// </summary>
	private void BorraVars()
	{
		m_v3EjeZ = TVector3.Zero;
		m_AnguloGiroEjeZ =  TAngulo.c_ZeroAng;
		m_GiraSuspensionLongitudinal.SetZero();
		m_GiraSuspensionTransversal.SetZero();
		m_GiraRuedasLateral.SetZero();
		m_RuedasAvance.SetZero();
		m_RuedasAvanceFR.SetZero();
		m_RuedasAvanceFL.SetZero();
		m_RuedasAvanceRR.SetZero();
		m_RuedasAvanceRL.SetZero();
		
		m_fElevaSuspension = 
		m_fElevaDeltaRuedaFR = 
		m_fElevaDeltaRuedaFL = 
		m_fElevaDeltaRuedaRR = 
		m_fElevaDeltaRuedaRL = 0.0f;

		m_jointCarroceria = -1;
		m_JointRuedaFL = -1;
		m_JointRuedaFR = -1;
		m_JointRuedaRL = -1;
		m_JointRuedaRR = -1;

		m_pFiltroWillis = null;
	}
	
	private void LiberaVars()
	{
		m_pFiltroWillis = null;
	}

	/// <summary>
	/// Reading clears the state first. The same call order is used to write and to read, so the two
	/// must stay in step. Every field is saved whether or not its flag is set.
	/// </summary>
	public override int Serialise(ISavRW _pRW)
	{
		if ( _pRW.IsReading() == true )
			BorraVars();

		base.Serialise( _pRW );

		if ( IsOk() )
		{
			m_FlagsModificadoresFiltro.Serialise( _pRW );
			m_v3EjeZ = _pRW.savType( m_v3EjeZ );
			m_AnguloGiroEjeZ = _pRW.savType( m_AnguloGiroEjeZ );
			m_GiraSuspensionLongitudinal = _pRW.savType( m_GiraSuspensionLongitudinal );
			m_GiraSuspensionTransversal = _pRW.savType( m_GiraSuspensionTransversal );
			m_GiraRuedasLateral = _pRW.savType( m_GiraRuedasLateral );
			m_RuedasAvance = _pRW.savType( m_RuedasAvance );
			m_RuedasAvanceFR = _pRW.savType( m_RuedasAvanceFR );
			m_RuedasAvanceFL = _pRW.savType( m_RuedasAvanceFL );
			m_RuedasAvanceRR = _pRW.savType( m_RuedasAvanceRR );
			m_RuedasAvanceRL = _pRW.savType( m_RuedasAvanceRL );
			m_fElevaSuspension = _pRW.savType( m_fElevaSuspension );
			m_fElevaDeltaRuedaFR = _pRW.savType( m_fElevaDeltaRuedaFR );
			m_fElevaDeltaRuedaFL = _pRW.savType( m_fElevaDeltaRuedaFL );
			m_fElevaDeltaRuedaRR = _pRW.savType( m_fElevaDeltaRuedaRR );
			m_fElevaDeltaRuedaRL = _pRW.savType( m_fElevaDeltaRuedaRL );
			m_jointCarroceria = _pRW.savType( m_jointCarroceria );
			m_JointRuedaFL = _pRW.savType( m_JointRuedaFL );
			m_JointRuedaFR = _pRW.savType( m_JointRuedaFR );
			m_JointRuedaRL = _pRW.savType( m_JointRuedaRL );
			m_JointRuedaRR = _pRW.savType( m_JointRuedaRR );
			
			// This runs last, because it rebuilds the filter from the fields just read.
			miSav( _pRW );
		}
		
		return(0);
	}

	/// <summary>
	/// Does nothing when writing. On reading, it builds a new filter, restores the joints and
	/// replays the flagged values in order: suspension tilt, Z axis with its angle, lateral turn,
	/// shared forward turn, per-wheel forward turns, platform height, then each wheel delta.
	/// </summary>
	private int miSav(ISavRW _pRW)
	{
		if ( _pRW.IsReading() == true )
		{
			// Recupera el filtro tras serializacion (construir primero)
			m_pFiltroWillis = new CFiltroWillis();
			// The joint IDs were read in Serialise before this call, so the new filter receives
			// the saved IDs.
			UpdateFiltroJointsID();
			
			// Actualiza el filtro
			if ( m_FlagsModificadoresFiltro.IsSet( (uint)TFlagsModificadoresFiltro.FMF_GIRASUSPENSION ) )
			{
				m_pFiltroWillis.SetSuspension( m_GiraSuspensionLongitudinal.GetRadianes(), m_GiraSuspensionTransversal.GetRadianes() );
			}
			
			if ( m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_SETEJEGIROZ) )
			{
				m_pFiltroWillis.SetEjeGiroEnZ( m_v3EjeZ );
				m_pFiltroWillis.SetAnguloEjeGiroEnZ( m_AnguloGiroEjeZ );
			}
			
			if ( m_FlagsModificadoresFiltro.IsSet( (uint)TFlagsModificadoresFiltro.FMF_GIRARUEDASLATERAL ) )
			{
				m_pFiltroWillis.SetGiroRuedas( m_GiraRuedasLateral.GetRadianes() );
			}
			
			if ( m_FlagsModificadoresFiltro.IsSet( (uint)TFlagsModificadoresFiltro.FMF_RUEDASAVANCE ) )
			{
				m_pFiltroWillis.SetAvanceRuedas( m_RuedasAvance.GetRadianes() );
			}
			
			if ( m_FlagsModificadoresFiltro.IsSet( (uint)TFlagsModificadoresFiltro.FMF_RUEDASAVANCECADAUNA ) )
			{
				m_pFiltroWillis.SetAvanceRuedaFR( m_RuedasAvanceFR.GetRadianes() );
				m_pFiltroWillis.SetAvanceRuedaFL( m_RuedasAvanceFL.GetRadianes() );
				m_pFiltroWillis.SetAvanceRuedaRR( m_RuedasAvanceRR.GetRadianes() );
				m_pFiltroWillis.SetAvanceRuedaRL( m_RuedasAvanceRL.GetRadianes() );
			}
			
			if ( m_FlagsModificadoresFiltro.IsSet( (uint)TFlagsModificadoresFiltro.FMF_ELEVASUSPENSION ) )
			{
				m_pFiltroWillis.SetPlataforma( m_fElevaSuspension );
			}
			
			// Each wheel delta has its own bit, so only the wheels that SetElevaRuedas actually
			// changed are replayed.
			if ( m_FlagsModificadoresFiltro.IsSet( (uint)TFlagsModificadoresFiltro.FMF_ELEVADELTARUEDAFR ) )
			{
				m_pFiltroWillis.SetDeltaRuedaFR( m_fElevaDeltaRuedaFR );
			}

			if ( m_FlagsModificadoresFiltro.IsSet( (uint)TFlagsModificadoresFiltro.FMF_ELEVADELTARUEDAFL ) )
			{
				m_pFiltroWillis.SetDeltaRuedaFL( m_fElevaDeltaRuedaFL );
			}

			if ( m_FlagsModificadoresFiltro.IsSet( (uint)TFlagsModificadoresFiltro.FMF_ELEVADELTARUEDARR ) )
			{
				m_pFiltroWillis.SetDeltaRuedaRR( m_fElevaDeltaRuedaRR );
			}

			if ( m_FlagsModificadoresFiltro.IsSet( (uint)TFlagsModificadoresFiltro.FMF_ELEVADELTARUEDARL ) )
			{
				m_pFiltroWillis.SetDeltaRuedaRL( m_fElevaDeltaRuedaRL );
			}
		}

		return(0);
	}
}
