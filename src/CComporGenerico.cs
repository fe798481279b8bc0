/// <summary>
/// A behaviour component that, once attached, sets bit 262144 in its CBicho's pickable flags
/// without changing the CBicho's type. Init ends any previous state, resets variables, then defers
/// to the base Init. End releases variables and calls the base End only while IsOk reports true. On
/// load, Serialise resets variables before the base class reads, and it returns 0 whatever the base
/// call reports.
/// </summary>
public class CComporGenerico : CCompor
{
	public CComporGenerico( ) {
	}

	/***********************************************************************************************/
	//	COMPOR_INIT
	public override int Init( CMsb pMsb) {
		End();
		BorraVars();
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
		if( nRes == 0) {
			//Se activa el flag correcto
			m_pBicho.GetFlagsCogible().Set( 262144u);
		}
		return nRes;
	}
	/***********************************************************************************************/
	public override void Detach() {
		// Clearing only the reference leaves the flag set in Attach on the CBicho.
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
	//	SERIALISE
	public override int Serialise( ISavRW _pRW) {
		if( _pRW.IsReading() ) {
			BorraVars();
	
		}		
		base.Serialise( _pRW);
		return 0;
	}		


}; //Fin clase CComporGenerico
