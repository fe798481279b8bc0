public class CVolColisionPuntual : CVolColision {
    /// <summary>
    /// Clears any previous state first so a reused volume starts clean; on failure the base is torn
    /// down so IsOk() stays false.
    /// </summary>
    public override int Init (CMsb pMsb){
    	End();
        int iError = InitBase(pMsb,(uint)FormaVolumen.FORMAVOL_PUNTUAL);
        if (iError!=0)
            base.End();
        return iError;
    }

	//Aquí entra radios de cálculo independientes, para colocar un volumen puntual a pelo
	public int Init (float fAltura)
	{
		End ();
		int iError = Init ((uint) FormaVolumen.FORMAVOL_PUNTUAL, fAltura);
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

	/// <summary>
	/// The base class reads or writes the shared fields; a point volume adds nothing of its own to
	/// the stream.
	/// </summary>
	public override int Serialise (ISavRW _pRW)
	{
		if (_pRW.IsReading ())
			BorraVars ();
		base.Serialise (_pRW);

		return 0;
	}

	//Funciones de inicializacao
	private void BorraVars ()
	{}

	private void LiberaVars ()
	{}
}
