using System;
/// <summary>
/// Base class for a creature's behaviour parts. A part is bound to at most one CBicho at a time.
/// </summary>
public class CCompor
{
	// vars
	protected CBicho m_pBicho;
	// stuff
	protected bool m_bOk;
	public CCompor()
	{
		m_bOk=false;
	}
	public virtual void End()
	{
		if (IsOk())
		{
			LiberaVars();
			m_bOk=false;
		}
	}
	public virtual bool IsOk() { return m_bOk; }
	public virtual void Run()
	{
	}
	public virtual void RecibeMensaje(int iMensaje,System.Object objParam)
	{
	}
	/// <summary>
	/// Resets the part, marks it as working and leaves it detached. The CMsb is not read here.
	/// </summary>
	public virtual int Init ( CMsb pMsb)
	{
		End();
		BorraVars();
		m_bOk=true;
		m_pBicho=null;
		// OK!
		return 0;
	}
	public virtual int InitBase()
	{
		End();
		BorraVars();
		m_bOk=true;
		return (m_bOk)?(0):(1);
	}
	/// <summary>
	/// Attaching a part that already has a CBicho fails and keeps the first one. Detach must come
	/// before attaching it again.
	/// </summary>
	public virtual int Attach (CBicho pBicho)
	{
		int iRet=0;
		if (m_pBicho!=null)
			iRet=Base.RET_FAIL_TRAP();
		else
			m_pBicho=pBicho;
		return iRet;
	}
	public virtual void Detach ()
	{
		m_pBicho=null;
	}
	public virtual void PostCarga()
	{
	}
	public virtual void PostInit()
	{
	}
	// esto es para avisar a los componentes q tengan que hacer cosas specificas cuando los teletransporte.
	public virtual void HasSidoTeletransportado()
	{

	}
	// esto es para avisar a los componentes q tengan que hacer cosas cuando un bicho que lleva carga en sus hombros ve q ese peso ha aumentado
	public virtual void IncrementaPesoAcarreado(uint uPesoEnGramos)
	{

	}
	// esto es para avisar a los componentes q tengan que hacer cosas cuando un bicho que lleva carga en sus hombros ve q ese peso ha disminuido (por soltar un objeto)
	public virtual void DecrementaPesoAcarreado(uint uPesoEnGramos)
	{

	}
	// esto es para avisar a los componentes q tengan que hacer cosas antes de realizar una fusion, como coger un arma, por ejemplo
	public virtual void PreparaFusion()
	{

	}
	// cositas destinadas a bichos equipados
	public virtual bool GetStrNodoArmaQueLLevas( ref string szStringArma )
	{
		szStringArma="";
		return false;
	}
	public virtual string GetToolTip()
	{
		return null;
	}
	// esto es para los disfrazados, q son bichos
	public virtual void GetGfxBichoEnCuadricula( ref string pszGfx)
	{
		pszGfx=null;
	}
	public virtual bool GetFraseNumeritoEnCuad (ref string pszNum , int iLongSz)
	{
		return false;	
	}
	public virtual int GetTiposReconoceDisfrazados()
	{
		return -1; 
	}
	/// <summary>
	/// When reading, the fields are cleared first because the object may not have been built yet.
	/// The owning CBicho is saved and loaded only when m_bOk is true, so a part that is not working
	/// comes back with no owner.
	/// </summary>
	public virtual int Serialise(ISavRW _pRW)
	{
		if(_pRW.IsReading())		// NOTA....		no asume que esté construido
			BorraVars();
		m_bOk=_pRW.savType(m_bOk);
		if (m_bOk)
		{
		// Carga el Bicho propietario
		m_pBicho=_pRW.savPtr(m_pBicho);
		}
		return 0;
	}
	private void BorraVars()
	{
		m_pBicho=null;
	}
	private void LiberaVars()
	{
	}
	public static string RegistroName( CCompor pObj)
	{
		return RegistroCompor.GetTipoCompor(pObj);
	}
	public static CCompor RegistroCreate ( string pszNombre)
	{
		return RegistroCompor.CreaCompor(pszNombre);
	}
	/// <summary>
	/// Saves the registered type name ahead of the data. An empty name stands for a null part. When
	/// reading, the part is created from that name, and its own Serialise then reads its fields.
	/// </summary>
	public static CCompor sav_registro(ISavRW _pRW, CCompor aThis)
	{
		string szNombreCompor=_pRW.savStandardSerialise((aThis!=null)?RegistroName(aThis):"");
		if (_pRW.IsReading())
		{
			aThis= (szNombreCompor.Length>0)? RegistroCreate(szNombreCompor) : null;
		}
		if (aThis!=null)
			aThis.Serialise(_pRW);
		return aThis;
	}
}
