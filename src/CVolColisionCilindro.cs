/// <summary>
/// Cylindrical collision volume: it adds a radius to the CVolColision base. The radius comes either
/// from the CMsb key "RADIO" or from an explicit height and radius. It answers the base's maximum
/// 2D extent queries with the radius and with its square (radius 2 gives 4). Both Init overloads
/// call End first, so re-initialising discards the previous state. Serialise lets the base read or
/// write first and touches the radius only if the base reports ok.
/// </summary>
public class CVolColisionCilindro : CVolColision {
    private float m_fRadio;

    public override int Init (CMsb pMsb){
    	End();
        int iError = 1;
        if (InitBase(pMsb,(uint)FormaVolumen.FORMAVOL_CILINDRICO)==0){
            CMsb pcMsb = pMsb.FindKey("RADIO");
            if (pcMsb!=null){
                m_fRadio = pcMsb.GetFloat();
                iError = 0;
            }
        }
        return iError;
    }

	//Aquí entra radios de cálculo independientes, para colocar un cilindro a pelo
	public int Init (float fAltura, float fRadio)
	{
		End ();
		int iError = base.Init ((uint)FormaVolumen.FORMAVOL_CILINDRICO, fAltura);
		if (iError == 0)
			m_fRadio = fRadio;

		if (iError != 0)
			base.End ();
		return iError;
	}

    public override void End ()
    {
        if (IsOk()){
            base.End ();
        }
    }

    public float GetRadio() {
		return m_fRadio;
	}

	public void SetRadio(float fR) {
		m_fRadio = fR;
	}

	public override float GetRadioMaximo2DVolumen() {
		return GetRadio();
	}

	public override float GetRadio2Maximo2DVolumen() {
		return GetRadio()*GetRadio();
	}

	public override int Serialise(ISavRW _pRW) {
		int iError = 0;
		if(_pRW.IsReading()) BorraVars();
		iError = base.Serialise(_pRW);
		if(IsOk() && iError == 0) {
			m_fRadio = _pRW.savType(m_fRadio);
			if(iError != 0) {
				LiberaVars();
				base.End();
			}
		}
		return iError;
	}

	//Funciones de inicializacao
	private void BorraVars ()
	{}

	private void LiberaVars ()
	{}
}
