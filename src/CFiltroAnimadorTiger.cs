/*
 * Feeds pose values for a jointed model to a CFiltroTiger filter and keeps its own copy of each
 * value, so the pose can be rebuilt after a save and load. Init clears the stored state, starts
 * the base animator, creates the filter, looks up the joint IDs by name and hands them to the
 * filter. Each pose setter pushes a value to the filter, stores it and marks it, either as a bit
 * in a flag mask or in a per-wheel bool array. Serialise writes or reads that stored copy. On
 * reading, miSav builds a fresh filter and replays only the marked values.
 */
using UnityEngine;



public class CFiltroAnimadorTiger : CFiltroAnimador
{
	/// <summary>
	/// The bit values are powers of two, so several modifiers can be marked at once in
	/// m_FlagsModificadoresFiltro. Each bit records that its setter has run, and miSav uses the
	/// bits to decide what to replay after loading.
	/// </summary>
	private enum TFlagsModificadoresFiltro
	{
		FMF_GIRASUSPENSION			= 1,
		FMF_ELEVASUSPENSION			= 2,
		FMF_AVANCECADENAL			= 4,
		FMF_AVANCECADENAR			= 8,
		FMF_GIROTORRETA				= 16,
		FMF_RETROCESOTUBO			= 32,
		FMF_APERTURATAPA			= 64,
		FMF_GIROARBITRARIO			= 128
	};

	/// <summary>
	/// This is the size of each per-side wheel array. GetJointsID builds wheel names numbered 01 up
	/// to this count, and any wheel index passed to the suspension setters must stay below it.
	/// </summary>
	private const int	NUMRUEDASTANQUE				= 4;

	/// <summary>
	/// These hold joint IDs as returned by CInfoAnim.GetJointID, and BorraVars sets them to -1
	/// before lookup. They are saved, so a loaded filter can be rewired without the CInfoAnim.
	/// </summary>
	protected int[]		m_JointRuedaR = new int[NUMRUEDASTANQUE];
	protected int[]		m_JointRuedaL = new int[NUMRUEDASTANQUE];
	protected int		m_JointCarroceria;
	protected int		m_JointTorreta;
	protected int		m_JointCanon;
	protected int		m_JointTractoraFL;
	protected int		m_JointTractoraFR;
	protected int		m_JointTractoraRL;
	protected int		m_JointTractoraRR;
	protected int		m_JointTubo;
	protected int		m_JointTapa;
	protected int		m_JointRaiz;

	/// <summary>
	/// This is created by Init or by miSav on load, and dropped by LiberaVars or BorraVars. Most
	/// setters dereference it without a check, so they assume Init has succeeded.
	/// </summary>
	private CFiltroTiger	m_pFiltroTiger;

	private TAngulo		m_GiraSuspensionLongitudinal;
	private TAngulo		m_GiraSuspensionTransversal;
	private CFlags		m_FlagsModificadoresFiltro = new CFlags();
	private float		m_fElevaSuspension;
	private float		m_fAvanceCadenaL;
	private float		m_fAvanceCadenaR;
	private float		m_fGiroTorreta;
	private float		m_fRetrocesoTubo;
	private float		m_fAperturaTapa;
	/// <summary>
	/// These hold per-wheel suspension heights and whether each one was set. The bool arrays take
	/// the place of flag bits, so each of the eight wheels is replayed on its own.
	/// </summary>
	private float[]		m_afSuspensionRuedaL = new float[NUMRUEDASTANQUE];
	private float[]		m_afSuspensionRuedaR = new float[NUMRUEDASTANQUE];
	private bool[]		m_abSuspensionRuedaL = new bool[NUMRUEDASTANQUE];
	private bool[]		m_abSuspensionRuedaR = new bool[NUMRUEDASTANQUE];
	private float		m_fGiroArbitrarioX;
	private float		m_fGiroArbitrarioY;
	private float		m_fGiroArbitrarioZ;

	/// <summary>
	/// The track material values are kept so they can be pushed into a new filter after loading.
	/// BorraVars does not reset them.
	/// </summary>
	private uint		m_uMatCadenaIz;
	private uint		m_uMatCadenaDer;

	public CFiltroAnimadorTiger()
	{

	}

	/// <summary>
	/// Returns 0 when IsOk holds afterwards and 1 otherwise. End and BorraVars run first, so a
	/// repeated Init starts from cleared values and -1 joints. The filter must exist before
	/// UpdateFiltroJointsID, because that method writes into it.
	/// </summary>
	public override int Init( CInfoAnim pInfoAnim )
	{
		int errAcum = 0;

		End();

		BorraVars();

		if ( base.Init( pInfoAnim ) == 0 )
		{
			m_pFiltroTiger = new CFiltroTiger();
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

	/// <summary>
	/// Acts only while IsOk holds, so calling it twice or before Init does nothing.
	/// </summary>
	public override void End()
	{
		if ( IsOk() )
		{
			LiberaVars();

			base.End();
		}
	}

	/// <summary>
	/// Virtual, so a subclass can look up other names. It fills every joint field that
	/// UpdateFiltroJointsID later passes to the filter.
	/// </summary>
	public virtual void GetJointsID( CInfoAnim pInfoAnim )
	{
		string pcName = "";

		m_JointCarroceria = pInfoAnim.GetJointID( "carroceria", true );
		m_JointTorreta = pInfoAnim.GetJointID( "torreta", true );
		m_JointCanon = pInfoAnim.GetJointID( "cannon_base", true );

		for ( int i = 0 ; i < NUMRUEDASTANQUE ; i++ )
		{
			// The D2 format pads the 1-based index: i = 0 gives rueda_drh01, and i = 3 gives
			// rueda_drh04.
			pcName = string.Format( System.Globalization.CultureInfo.InvariantCulture, "{0}{1:D2}", "rueda_drh", (i+1) );
			m_JointRuedaR[i] = pInfoAnim.GetJointID( pcName, true );

			pcName = string.Format( System.Globalization.CultureInfo.InvariantCulture, "{0}{1:D2}", "rueda_izq", (i+1) );
			m_JointRuedaL[i] = pInfoAnim.GetJointID( pcName, true );
		}


		m_JointTractoraFL = pInfoAnim.GetJointID( "tractora_izq01", true );
		m_JointTractoraFR = pInfoAnim.GetJointID( "tractora_drh01", true );
		m_JointTractoraRL = pInfoAnim.GetJointID( "tractora_izq02", true );
		m_JointTractoraRR = pInfoAnim.GetJointID( "tractora_drh02", true );

		m_JointTubo = pInfoAnim.GetJointID( "cannon_tubo", true );
		m_JointTapa = pInfoAnim.GetJointID( "trampilla", true );
		m_JointRaiz = pInfoAnim.GetJointID( "Dummy01", true );
	}

	/// <summary>
	/// Copies the stored joint IDs into the filter, casting each one to uint. A -1 left by
	/// BorraVars becomes uint.MaxValue under C#'s default unchecked conversion. This needs
	/// m_pFiltroTiger to exist, so Init and miSav create the filter just before calling it.
	/// </summary>
	public void UpdateFiltroJointsID()
	{
		m_pFiltroTiger.SetJointCarroceria( (uint)m_JointCarroceria );
		m_pFiltroTiger.SetJointTorreta( (uint)m_JointTorreta );
		m_pFiltroTiger.SetJointCanon( (uint)m_JointCanon );
		
		for ( int i = 0 ; i < NUMRUEDASTANQUE ; i++ )
		{
			m_pFiltroTiger.SetJointRuedaR( (uint)i, (uint)m_JointRuedaR[i] );
			m_pFiltroTiger.SetJointRuedaL( (uint)i, (uint)m_JointRuedaL[i] );
		}
		
		m_pFiltroTiger.SetJointTractoraFL( (uint)m_JointTractoraFL );
		m_pFiltroTiger.SetJointTractoraFR( (uint)m_JointTractoraFR );
		m_pFiltroTiger.SetJointTractoraRL( (uint)m_JointTractoraRL );
		m_pFiltroTiger.SetJointTractoraRR( (uint)m_JointTractoraRR );
		
		m_pFiltroTiger.SetJointTubo( (uint)m_JointTubo );
		m_pFiltroTiger.SetJointTapa( (uint)m_JointTapa );
		m_pFiltroTiger.SetJointRaiz( (uint)m_JointRaiz );
	}
	
	public override CFiltroInfoRotacional GetFiltro()
	{
		return m_pFiltroTiger;
	}

	/// <summary>
	/// The setters below share a pattern: push the value to the filter, set the flag bit, then keep
	/// a copy for Serialise. The filter receives radians, while the stored copy keeps the TAngulo
	/// itself.
	/// </summary>
	public override void SetGiraSuspension( TAngulo angLongitudinal, TAngulo angTransversal )
	{
		m_pFiltroTiger.SetSuspension( angLongitudinal.GetRadianes(), angTransversal.GetRadianes() );
		m_FlagsModificadoresFiltro.Set( (uint)TFlagsModificadoresFiltro.FMF_GIRASUSPENSION );
		m_GiraSuspensionLongitudinal.CopyFrom( angLongitudinal );
		m_GiraSuspensionTransversal.CopyFrom( angTransversal );
	}
	
	public override void SetElevaSuspension( float fValorElevacion )
	{
		m_pFiltroTiger.SetPlataforma( fValorElevacion );
		m_FlagsModificadoresFiltro.Set( (uint)TFlagsModificadoresFiltro.FMF_ELEVASUSPENSION );
		m_fElevaSuspension = fValorElevacion;
		
	}

	public override void SetAvanceCadenaL( float fAvance )
	{
		m_pFiltroTiger.SetAvanceCadenaL( fAvance );
		m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_AVANCECADENAL);
		m_fAvanceCadenaL = fAvance;
	}

	public override void SetAvanceCadenaR( float fAvance )
	{
		m_pFiltroTiger.SetAvanceCadenaR( fAvance );
		m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_AVANCECADENAR);
		m_fAvanceCadenaR = fAvance;
	}

	public override void SetGiroTorreta( float fAngle )
	{
		m_pFiltroTiger.SetGiroTorreta( fAngle );
		m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_GIROTORRETA);
		m_fGiroTorreta = fAngle;
	}

	public override void SetRetrocesoTubo( float fAngle )
	{
		m_pFiltroTiger.SetRetrocesoTubo( fAngle );
		m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_RETROCESOTUBO);
		m_fRetrocesoTubo = fAngle;
	}

	public override void SetAperturaTapa( float fAngle )
	{
		m_pFiltroTiger.SetAperturaTapa( fAngle );
		m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_APERTURATAPA);
		m_fAperturaTapa = fAngle;
	}

	/// <summary>
	/// The wheel is marked in the bool array rather than in the flag mask. For example, nRueda 2
	/// with 0.1 stores 0.1 at index 2 and marks only that wheel for replay. An index of 4 or more
	/// throws at the array access, after the filter call has already run.
	/// </summary>
	public override void SetSuspensionRuedaL( uint nRueda, float fAltura )
	{
		m_pFiltroTiger.SetSuspensionRuedaL( nRueda, fAltura );
		m_afSuspensionRuedaL[nRueda] = fAltura;
		m_abSuspensionRuedaL[nRueda] = true;
	}
	
	public override void SetSuspensionRuedaR( uint nRueda, float fAltura )
	{
		m_pFiltroTiger.SetSuspensionRuedaR( nRueda, fAltura );
		m_afSuspensionRuedaR[nRueda] = fAltura;
		m_abSuspensionRuedaR[nRueda] = true;
	}

	public override void SetGiroArbitrario( float fX, float fY, float fZ )
	{
		m_pFiltroTiger.SetGiroArbitrario( fX, fY, fZ );
		m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_GIROARBITRARIO);
		m_fGiroArbitrarioX = fX;
		m_fGiroArbitrarioY = fY;
		m_fGiroArbitrarioZ = fZ;
	}

	/// <summary>
	/// Unlike the other setters, this one checks for a filter, so it can be called when none
	/// exists. The stored value is still applied by miSav after a load.
	/// </summary>
	public override void SetMatCadenaL( uint uMatCadenaIz )
	{
		m_uMatCadenaIz = uMatCadenaIz;
		
		if ( m_pFiltroTiger != null )
		{
			m_pFiltroTiger.SetMaterialCadenaL( m_uMatCadenaIz );
		}
	}
	
	public override void SetMatCadenaR( uint uMatCadenaDer )
	{
		m_uMatCadenaDer = uMatCadenaDer;

		if ( m_pFiltroTiger != null )
		{
			m_pFiltroTiger.SetMaterialCadenaR( m_uMatCadenaDer );
		}
	}

	/// <summary>
	/// Resets every stored value, the wheel arrays and all joint IDs (joints to -1), then drops the
	/// filter. It leaves m_FlagsModificadoresFiltro and the track materials as they were.
	/// </summary>
	private void BorraVars()
	{
		m_GiraSuspensionLongitudinal.SetZero();
		m_GiraSuspensionTransversal.SetZero();
		m_fElevaSuspension =
		m_fAvanceCadenaL =
		m_fAvanceCadenaR =
		m_fGiroTorreta =
		m_fRetrocesoTubo =
		m_fAperturaTapa = 0;
		
		for ( int i = 0 ; i < NUMRUEDASTANQUE ; i++ )
		{
			m_afSuspensionRuedaL[i] = 0.0f;
			m_afSuspensionRuedaR[i] = 0.0f;
			m_abSuspensionRuedaL[i] = false;
			m_abSuspensionRuedaR[i] = false;
		}
		
		m_fGiroArbitrarioX = 
		m_fGiroArbitrarioY = 
		m_fGiroArbitrarioZ = 0.0f;

		m_JointCarroceria = -1;
		m_JointTorreta = -1;
		m_JointCanon = -1;

		for ( int i = 0 ; i < NUMRUEDASTANQUE ; i++ )
		{
			m_JointRuedaR[i] = -1;
			m_JointRuedaL[i] = -1;
		}

		m_JointTractoraFL = -1;
		m_JointTractoraFR = -1;
		m_JointTractoraRL = -1;
		m_JointTractoraRR = -1;
		m_JointTubo = -1;
		m_JointTapa = -1;
		m_JointRaiz = -1;

		m_pFiltroTiger = null;
	}

	private void LiberaVars()
	{
		m_pFiltroTiger = null;
	}

	/// <summary>
	/// On reading, BorraVars clears the current state before the base class reads its part. The
	/// same statement sequence serves both writing and reading, so the field order here must stay
	/// identical in both directions. The fields are handled only when IsOk holds after the base
	/// call.
	/// </summary>
	public override int Serialise ( ISavRW _pRW )
	{
		if ( _pRW.IsReading() == true )
			BorraVars();

		base.Serialise( _pRW );

		if ( IsOk() == true )
		{
			m_FlagsModificadoresFiltro.Serialise( _pRW );  
			m_GiraSuspensionLongitudinal = _pRW.savType( m_GiraSuspensionLongitudinal ); 
			m_GiraSuspensionTransversal = _pRW.savType( m_GiraSuspensionTransversal );
			m_fElevaSuspension  = _pRW.savType( m_fElevaSuspension );
			m_fAvanceCadenaL  = _pRW.savType( m_fAvanceCadenaL );
			m_fAvanceCadenaR  = _pRW.savType( m_fAvanceCadenaR );
			m_fGiroTorreta  = _pRW.savType( m_fGiroTorreta );
			m_fRetrocesoTubo  = _pRW.savType( m_fRetrocesoTubo );
			m_fAperturaTapa  = _pRW.savType( m_fAperturaTapa );
			m_afSuspensionRuedaL = _pRW.savStandardSerialise( m_afSuspensionRuedaL );
			m_afSuspensionRuedaR = _pRW.savStandardSerialise( m_afSuspensionRuedaR );
			m_abSuspensionRuedaL = _pRW.savStandardSerialise( m_abSuspensionRuedaL );
			m_abSuspensionRuedaR = _pRW.savStandardSerialise( m_abSuspensionRuedaR );
			m_fGiroArbitrarioX  = _pRW.savType( m_fGiroArbitrarioX );
			m_fGiroArbitrarioY  = _pRW.savType( m_fGiroArbitrarioY );
			m_fGiroArbitrarioZ  = _pRW.savType( m_fGiroArbitrarioZ );
			m_JointCarroceria = _pRW.savType( m_JointCarroceria );
			m_JointTorreta = _pRW.savType( m_JointTorreta );
			m_JointCanon = _pRW.savType( m_JointCanon );
			m_JointRuedaR = _pRW.savStandardSerialise( m_JointRuedaR );
			m_JointRuedaL = _pRW.savStandardSerialise( m_JointRuedaL );
			m_JointTractoraFL = _pRW.savType( m_JointTractoraFL );
			m_JointTractoraFR = _pRW.savType( m_JointTractoraFR );
			m_JointTractoraRL = _pRW.savType( m_JointTractoraRL );
			m_JointTractoraRR = _pRW.savType( m_JointTractoraRR );
			m_JointTubo = _pRW.savType( m_JointTubo );
			m_JointTapa = _pRW.savType( m_JointTapa );
			m_JointRaiz = _pRW.savType( m_JointRaiz );

			// This runs after every field is in place, because it rebuilds the filter from those
			// fields.
			miSav( _pRW );
		}

		return(0);
	}

	/// <summary>
	/// Does nothing when writing. On reading, it constructs a new filter, rewires the joints and
	/// reapplies each modifier whose flag bit is set, so modifiers that were never set are not
	/// pushed.
	/// </summary>
	private int miSav ( ISavRW _pRW )
	{
		if ( _pRW.IsReading() == true )
		{
			// Recupera el filtro tras serializacion (construir primero)
			m_pFiltroTiger = new CFiltroTiger();
			// The joint IDs were read in Serialise before this call, so the new filter gets the
			// saved IDs.
			UpdateFiltroJointsID();

			// Actualiza el filtro
			if ( m_FlagsModificadoresFiltro.IsSet( (uint)TFlagsModificadoresFiltro.FMF_GIRASUSPENSION ) )
			{
				m_pFiltroTiger.SetSuspension( m_GiraSuspensionLongitudinal.GetRadianes(), m_GiraSuspensionTransversal.GetRadianes() );
			}

			if ( m_FlagsModificadoresFiltro.IsSet( (uint)TFlagsModificadoresFiltro.FMF_ELEVASUSPENSION ) )
			{
				m_pFiltroTiger.SetPlataforma( m_fElevaSuspension );
			}

			if ( m_FlagsModificadoresFiltro.IsSet( (uint)TFlagsModificadoresFiltro.FMF_AVANCECADENAL ) )
			{
				m_pFiltroTiger.SetAvanceCadenaL( m_fAvanceCadenaL );
			}

			if ( m_FlagsModificadoresFiltro.IsSet( (uint)TFlagsModificadoresFiltro.FMF_AVANCECADENAR ) )
			{
				m_pFiltroTiger.SetAvanceCadenaR( m_fAvanceCadenaR );
			}

			if ( m_FlagsModificadoresFiltro.IsSet( (uint)TFlagsModificadoresFiltro.FMF_GIROTORRETA ) )
			{
				m_pFiltroTiger.SetGiroTorreta( m_fGiroTorreta );
			}

			if ( m_FlagsModificadoresFiltro.IsSet( (uint)TFlagsModificadoresFiltro.FMF_RETROCESOTUBO ) )
			{
				m_pFiltroTiger.SetRetrocesoTubo( m_fRetrocesoTubo );
			}

			if ( m_FlagsModificadoresFiltro.IsSet( (uint)TFlagsModificadoresFiltro.FMF_APERTURATAPA ) )
			{
				m_pFiltroTiger.SetAperturaTapa( m_fAperturaTapa );
			}

			if ( m_FlagsModificadoresFiltro.IsSet( (uint)TFlagsModificadoresFiltro.FMF_GIROARBITRARIO ) )
			{
				m_pFiltroTiger.SetGiroArbitrario( m_fGiroArbitrarioX, m_fGiroArbitrarioY, m_fGiroArbitrarioZ );
			}

			// Wheel heights are replayed per side and per index, only where the matching bool was
			// saved as true.
			for ( int i = 0 ; i < NUMRUEDASTANQUE ; i++ )
			{
				if ( m_abSuspensionRuedaL[i] == true )
				{
					m_pFiltroTiger.SetSuspensionRuedaL( (uint)i, m_afSuspensionRuedaL[i] );
				}
				
				if ( m_abSuspensionRuedaR[i] == true )
				{
					m_pFiltroTiger.SetSuspensionRuedaR( (uint)i, m_afSuspensionRuedaR[i] );
				}
			}

			// The materials have no flag bit and are always pushed with whatever values the fields
			// hold.
			if ( m_pFiltroTiger != null )
			{
				m_pFiltroTiger.SetMaterialCadenaL( m_uMatCadenaIz );
				m_pFiltroTiger.SetMaterialCadenaR( m_uMatCadenaDer );
			}
		}

		return(0);
	}
}
