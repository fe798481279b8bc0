/// <summary>
/// Keeps creature trails in two lists. InsertaRastro and InsertaRastroBicho put each successfully
/// initialised trail into the new list. Each Run moves new trails that have not vanished into the
/// active list, drops vanished active ones and runs the rest, so an inserted trail first runs on
/// the next Run. Index and token lookups walk only the active list through one shared iterator, so
/// they must not be nested. FindIndiceRastro returns a zero-based position or -1. Serialise writes
/// or reads the Ok flag, then both lists when it is set.
/// </summary>
public class CGestorRastros : ISavRWSerialise
{
  protected bool m_bOk;

  protected CLinkedListPtr<CRastro>  m_RastrosActivos = new CLinkedListPtr<CRastro>();
  protected CLinkedListPtr<CRastro>  m_RastrosNuevos = new CLinkedListPtr<CRastro>();

  private CLinkedListPtrIterator<CRastro> m_CRastro_Iter = new CLinkedListPtrIterator<CRastro>();
  
  public CGestorRastros() { m_bOk = false; }

  public void      End() 
  { 
    if (IsOk())
    {
      LiberaVars();
      m_bOk = false;
    }
  }
  public int       Init() 
  { 
    this.m_bOk = true;
    this.BorraVars();
    return 0;
  }
  public bool      IsOk() { return m_bOk; }
  public void      Run()
  {
    this.ActualizaListaRastrosActivos();
  }

  public CLinkedListPtr<CRastro>  GetListaRastros() { return m_RastrosActivos; }
  public int                     FindIndiceRastro(CRastro pRastro)
  {
    this.m_CRastro_Iter.Set(this.m_RastrosActivos, true);

    int iRetorno = -1;
    while( !this.m_CRastro_Iter.IsAtEnd )
    {
      CRastro aux = (CRastro)m_CRastro_Iter;
      ++iRetorno;
      if (aux == pRastro)
        return iRetorno;
      else
        this.m_CRastro_Iter++;
    }

    this.m_CRastro_Iter.End();
    return -1;
  }
  public CRastro                 GetRastroPorIndice(uint uIndex)
  {
    uint uiContIndex = 0;
    this.m_CRastro_Iter.Set(this.m_RastrosActivos, true);
    while( !this.m_CRastro_Iter.IsAtEnd && uiContIndex < uIndex )
    {
      ++uiContIndex;
      this.m_CRastro_Iter++;
    }

    CRastro pRetorno = null;
    if (uiContIndex == uIndex)
      pRetorno = (CRastro)m_CRastro_Iter;

    this.m_CRastro_Iter.End();
    return pRetorno;
  }
  public CRastro                 GetRastroPorToken(string pszToken)
  {
    CRastro pRetorno = null;
    this.m_CRastro_Iter.Set(this.m_RastrosActivos, true);
    while( !this.m_CRastro_Iter.IsAtEnd && pRetorno == null )
    {
      CRastro pRastro = (CRastro)m_CRastro_Iter;
      if (Base.stricmp(pRastro.GetToken().GetString(), pszToken) == 0)
        pRetorno = pRastro;

      this.m_CRastro_Iter++;
    }

    this.m_CRastro_Iter.End();
    return pRetorno;
  }

  public bool                    InsertaRastro(CBicho pBicho, TVector3 Pos, TSector pSector, TVector2 Dir, int iTicksVida)
  {

    CRastro pRastroNuevo = this.CreaNuevoRastro(pBicho, Pos, pSector, Dir, iTicksVida);
    if (pRastroNuevo != null)
      m_RastrosNuevos.Inserta(pRastroNuevo);

    return pRastroNuevo != null;
  }
  public bool                    InsertaRastroBicho(CBicho pBicho, int iTicksVida)
  {
    bool bRetorno = false;
    if (pBicho != null && pBicho.GetMotor() != null)
      bRetorno = this.InsertaRastro(pBicho, pBicho.m_DescPos.Posicion, pBicho.GetSector(), pBicho.GetMotor().GetVecVel(), iTicksVida);

    return bRetorno;
  }

  public int miSav( ISavRW _pRW )
  {
    _pRW.SavSerialiseList<CRastro>(m_RastrosActivos);
    _pRW.SavSerialiseList<CRastro>(m_RastrosNuevos);
    return 0;
  }
  public int Serialise( ISavRW _pRW )
  {
    if( _pRW.IsReading() )
        BorraVars();
    m_bOk = _pRW.savType( m_bOk );
    if( m_bOk )
        miSav( _pRW );
    return 0;
  }

  protected void VaciaListaRastros(CLinkedListPtr<CRastro> ListaRastros)
  {
    m_CRastro_Iter.Set(ListaRastros, true);
    while (!this.m_CRastro_Iter.IsAtEnd)
    {
      CRastro pRastro = (CRastro)m_CRastro_Iter ;
      m_CRastro_Iter.BorraAct();
    }

    m_CRastro_Iter.End();
  }

  protected void ActualizaListaRastrosActivos()
  {
    m_CRastro_Iter.Set(m_RastrosNuevos, true);
    while (!m_CRastro_Iter.IsAtEnd)
    {
      CRastro pRastro = (CRastro)m_CRastro_Iter;
      if (pRastro != null)
        if( !pRastro.HaDesaparecido() )
          this.m_RastrosActivos.Inserta(pRastro);
        else
          pRastro = null;

      m_CRastro_Iter.BorraAct();
    }

    m_CRastro_Iter.End();

    m_CRastro_Iter.Set(m_RastrosActivos, true);
    while (!m_CRastro_Iter.IsAtEnd)
    {
      CRastro pRastro = (CRastro)m_CRastro_Iter;
      if (pRastro.HaDesaparecido())
      {
        pRastro = null;
        m_CRastro_Iter.BorraAct();
      }
      else
      {
        pRastro.Run();
        m_CRastro_Iter++;
      }
    }

    m_CRastro_Iter.End();
  }

  protected CRastro CreaNuevoRastro(CBicho pBicho, TVector3 Pos, TSector pSector, TVector2 Dir, int iTicksVida)
  {
    CRastro pRetorno = new CRastro();
    if (pRetorno == null || pRetorno.Init(pBicho, Pos, pSector, Dir, iTicksVida) != 0)
      pRetorno = null;

    return pRetorno;
  }
  protected void BorraVars()
  {
  }
	
  protected void LiberaVars()
  {
    this.VaciaListaRastros(m_RastrosActivos);
    this.VaciaListaRastros(m_RastrosNuevos);
  }
}
