/// <summary>
/// A behaviour component that, once attached to a CBicho, gives it the TPB_GANZUA type and sets bit
/// 262144 in its pickable flags. Init calls End first, so any earlier state is released before the
/// base class initialises. End releases variables and calls the base End only while IsOk reports
/// true. When reading, Serialise resets variables before the base class loads, and it returns 0
/// whatever the base call reports.
/// </summary>
public class CComporGanzua : CCompor
{
	public CComporGanzua( ) {
	}

	/***********************************************************************************************/
	//	COMPOR_INIT
	public override int Init( CMsb pMsb) {
		End();
		return base.Init( pMsb);
	}
	/***********************************************************************************************/
	//	COMPOR_END
	public override void End() {
		if( IsOk()) {
			LiberaVars();
			base.End();
		}
	}
	/***********************************************************************************************/
	//	ATTACH, DETACH
	public override int Attach( CBicho pBicho) {
		int nRes = base.Attach( pBicho);
		// The type and flag change only when the base attach returns 0; on any other result this
		// class alters nothing on the CBicho.
		if( nRes == 0) {
			m_pBicho.SetTipoBicho( TipoBicho.TPB_GANZUA, null );
	
			//Se activa el flag correcto
			m_pBicho.GetFlagsCogible().Set( 262144u);
		}
		return nRes;
	}
	/***********************************************************************************************/
	public override void Detach() {
		// Only the reference is dropped, so the type and flag set in Attach stay on the CBicho.
		m_pBicho = null;
	}
	/***********************************************************************************************/
	//	VARS
	public void BorraVars() {
	}
	/***********************************************************************************************/
	public void LiberaVars() {
	}

	/***********************************************************************************************/
	//	RECIBE MENSAJE
	public override void RecibeMensaje( int iMensaje, object objParam) {
	}

	/***********************************************************************************************/
	//	SERIALISE
	public override int Serialise( ISavRW _pRW) {
		if( _pRW.IsReading() ) {
			BorraVars();
	
		}		
		base.Serialise( _pRW);
		return 0;
	}		
}; //Fin clase CComporGanzua
