/// <summary>
/// Builds one particle manager per indexed entry of a CMsb description and runs them all each tick
/// while IsOk. Each entry needs ESC (a scenario name the scenario manager must resolve), POSVOL
/// with three floats, and a non-empty MANGUERAS list; ANGVOL defaults to 0. Each MANGUERAS item
/// needs POS with three floats and takes its type from TIPO, or CHAPOTEO_ESTELA_EMBARCACION when
/// TIPO is absent. Its direction is VEL (default 1) times the cosine and sine of ANGREL plus
/// ANGVOL, starting at tick 0 with no end. Loading stops at the first failing entry and leaves IsOk
/// false, while Init itself returns 0.
/// </summary>
public class CGestorParticulasIndependientes
{
  private bool m_bOk;
  private CGestorParticulas[] m_paGestoresParticulas;
  private uint m_uCantGestores;

  public CGestorParticulasIndependientes ()
  { 
    m_bOk = false;
  }

  public int Init( CMsb pMsb ) 
  { 
    int iResultado = 0;
    this.End();
    this.BorraVars();
    
    if (pMsb != null && pMsb.GetNumIndexed() > 0)
    {
      this.m_uCantGestores = (uint)pMsb.GetNumIndexed();
      this.m_paGestoresParticulas = Arrays.NewArray<CGestorParticulas>(m_uCantGestores);
      for( uint uiCont = 0; uiCont < this.m_uCantGestores && iResultado == 0; uiCont++ )
        iResultado = this.Init_Gestor( pMsb.GetByIndex( (int)uiCont ), (int)uiCont );
    }

    m_bOk = iResultado == 0 ? true : false;
    return 0;
  }

  public void End() 
  {
    if (this.IsOk())
    {
      this.LiberaVars();
      m_bOk = false;
    }
  }

  public bool IsOk() { return m_bOk; }
  public void Run()
  {
    if( this.IsOk() )
      for( uint uiCont = 0; uiCont < this.m_uCantGestores; uiCont++ )
        this.m_paGestoresParticulas[uiCont].Run();
  }

  private int Init_Gestor( CMsb pMsb, int iGest )
  {
    int iResultado = 0;
    int iEscenario = -1;
    TVector3 vPosVol = new TVector3();
    TAngulo Ang = new TAngulo();
    uint uiCantParticulas = 0;

    string pszLit = pMsb.FindKeyedStr_OBL("ESC", ref iResultado);
    if (iResultado == 0)
    {
      iEscenario = Globals.g_pMundo.GetGestorEscenarios().GetEscenario(pszLit);
      if (iEscenario == -1)
        iResultado = 1;
    }
    CMsb pMsbItem = pMsb.FindKey( "POSVOL" );
    if (pMsbItem != null && pMsbItem.GetNumIndexed() == 3)
    {
      vPosVol.x = pMsbItem.GetByIndex(0).GetFloat();
      vPosVol.y = pMsbItem.GetByIndex(1).GetFloat();
      vPosVol.z = pMsbItem.GetByIndex(2).GetFloat();
    }
    else
      iResultado = 1;

    Ang.SetGrados(pMsb.FindKeyedFloat("ANGVOL", 0.0f));

    pMsbItem = pMsb.FindKey("MANGUERAS");
    if (pMsbItem != null && pMsbItem.GetNumIndexed() > 0)
      uiCantParticulas = (uint)pMsbItem.GetNumIndexed();
    else
      iResultado = 1;
    
    if( iResultado == 0 )
      iResultado = this.m_paGestoresParticulas[iGest].Init( (uint)iEscenario, vPosVol, Ang, uiCantParticulas, 300.0f, 5.0f, true );

    for( uint uiCont = 0; uiCont < uiCantParticulas && iResultado == 0; uiCont++ )
    {
      CMsb pMsbManguera = pMsbItem.GetByIndex((int)uiCont);
      TVector3 vPosManguera = new TVector3();

      CMsb pMsbPos = pMsbManguera.FindKey("POS");
      if (pMsbPos != null && pMsbPos.GetNumIndexed() == 3)
      {
        vPosManguera.x = pMsbPos.GetByIndex(0).GetFloat();
        vPosManguera.y = pMsbPos.GetByIndex(1).GetFloat();
        vPosManguera.z = pMsbPos.GetByIndex(2).GetFloat();
      }
      else
        iResultado = 1;

      uint uiTipo = CGestorParticulas.GPS_CHAPOTEO_ESTELA_EMBARCACION; 
      CMsb pMsbTipo = pMsbManguera.FindKey("TIPO");
      if (pMsbTipo != null)
      {
        pszLit = pMsbTipo.GetStr();
        uiTipo = CGestorParticulas.GetTipoSistemaParticulas(pszLit);
      }

      if (iResultado == 0)
      {
        TAngulo AngManguera = new TAngulo();
        AngManguera.SetGrados(pMsbManguera.FindKeyedFloat("ANGREL", 0.0f));
        float fVelocidad = pMsbManguera.FindKeyedFloat("VEL", 1.0f);

        TAngulo AngAbsoluto = new TAngulo();
        AngAbsoluto.SetSuma(AngManguera, Ang);

        TVector3 vVelocidad = new TVector3();
        float fSin, fCos;
        AngAbsoluto.SinCos(out fSin, out fCos);

        vVelocidad.x = fCos * fVelocidad;
        vVelocidad.y = fSin * fVelocidad;
        vVelocidad.z = 0;
        this.m_paGestoresParticulas[iGest].SetParticula((int)uiCont, (int)uiTipo, vPosManguera, vVelocidad, 0, -1);
      }
    }

    return iResultado;
  }

  private void LiberaVars()
  {
    this.m_paGestoresParticulas = null;
  }

  private void BorraVars()
  {
    this.m_paGestoresParticulas = null;
    this.m_uCantGestores = 0;
  }
}
