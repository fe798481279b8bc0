using System.Collections.Generic;

/// <summary>
/// Smell sense of one character: each frame it rebuilds the list of scent trails within
/// m_fRadioOlfato on the same map.
/// </summary>
public class COlfato : ISavRWSerialise
{
    //------------ Flags privados ------------------------
  protected enum FlagsOlfato
  {
    FL_OLFATO_ACTIVO = 0x1
  }

  //-----------------------------------------------------
  // Variables

  protected bool m_bOk;
  protected float m_fRadioOlfato;
  /// <summary>
  /// Kept in step with m_fRadioOlfato by Init; both are saved, so a restored game keeps the pair as
  /// written.
  /// </summary>
  protected float m_fRadioOlfato2; // Para no hacer cálculos de sqr con cada rastro final
  protected CBicho m_pBicho;

  protected CFlags m_Flags = new CFlags();
  
  // Para una serie de Rastros
  protected CLinkedListPtr<CRastro> m_Rastros = new CLinkedListPtr<CRastro>();

  //-----------------------------------------------------
  // MÉTODOS PÚBLICOS

  public COlfato()
  {
    m_bOk = false;
  }

  /// End
  public virtual void End()
  {
    if (IsOk())
    {
      LiberaVars();
      m_bOk = false;
    }
  }

  /// Init
  ///- Si es el caso, esta función debería desinicializar los valores y luego inicializarlos.
  ///- Como mínimo, debe notificarse que es el padre de la secuencia (pBicho) y, en caso 
  /// de que hubiera subsecuencias, debe notificarse la preferencia.
  public int Init(CBicho pBicho, float fRadioOlfato)
  {
    End();
    // The active flag is cleared here, so smell does nothing until PermiteOlfato(true).
    BorraVars();

    m_fRadioOlfato = fRadioOlfato;
    m_fRadioOlfato2 = fRadioOlfato * fRadioOlfato;
    m_pBicho = pBicho;

    m_bOk = true;

    return 0;
  }
  
  /// IsOk
  public bool IsOk()
  {
    return m_bOk;
  }

  /// Run
  /// 
  /// Reseteo de rastros olfateados. Será el bicho el que tenga que comprobar si hay 
  /// rastros y actuar en consecuencia, para evitar malgastar recursos
  /// en asegurarse de que todos los OLFATOS que requiera el bicho han sido
  /// ejecutados previamente.
  public virtual void Run()
  {
    if (EstaActivo())
    {
      // Borrar la lista de rastros olfateados
      VaciaListaRastros();

      // Buscar rastros
      CalculaListaRastros();
    }
  }


  /// EstaActivo
  /// 
  /// Devuelve si el OLFATO está activo o no. 
  /// 
  /// El Olfato en principio está activo.
  public bool EstaActivo()
  {
    return m_Flags.IsSet((uint)FlagsOlfato.FL_OLFATO_ACTIVO);
  }

  /// PermiteOlfato
  public void PermiteOlfato(bool bPerm)
  {
    // Unlike hearing, switching off takes effect at once, and the last list of trails is kept
    // until re-enabled and rerun.
    if (bPerm)
      m_Flags.Set((uint)FlagsOlfato.FL_OLFATO_ACTIVO);
    else
      m_Flags.Clear((uint)FlagsOlfato.FL_OLFATO_ACTIVO);
  }

  /// GetListaRastro()
  /// 
  /// Devuelve una referencia a la lista de rastros olfateados por este bicho.
  public CLinkedListPtr<CRastro> GetListaRastros()
  {
    return m_Rastros;
  }

  /// GetRadioOlfato
  public float GetRadioOlfato()
  {
    return m_fRadioOlfato;
  }

  /// Serialise
  public virtual int Serialise(ISavRW _pRW)
  {

    if (_pRW.IsReading())
    {
      BorraVars();
    }


    // Controles
    m_bOk = _pRW.savType(m_bOk);

    // When reading, a saved m_bOk of false skips the rest, leaving the fields cleared by
    // BorraVars.
    if (m_bOk)
    {
      // Seguimos controles
      m_bOk = _pRW.savType(m_bOk);
      m_Flags.Serialise(_pRW);
      m_fRadioOlfato = _pRW.savType(m_fRadioOlfato);
      m_fRadioOlfato2 = _pRW.savType(m_fRadioOlfato2);
      m_pBicho = _pRW.savPtr(m_pBicho);
    }

    return 0;
  }
 

  ///////////////////////////////////////////////////////////
  /// VaciaListaRastros

  protected void VaciaListaRastros()
  {
    m_Rastros.Vaciar();
  }


  ///////////////////////////////////////////////////////////
  /// CalculaListaRastros
  /// 
  protected void CalculaListaRastros()
  {
    CBicho pBichoConSector = null;

    // A character without a sector smells from the vehicle or enclosure it is in; with neither,
    // the list stays empty.
    if (m_pBicho.GetSector() != null)
      pBichoConSector = m_pBicho;
    else if (m_pBicho.GetBichoHabitaculoEnElQueEsta() != null)
      pBichoConSector = m_pBicho.GetBichoHabitaculoEnElQueEsta();

    if (pBichoConSector != null && pBichoConSector.GetSector() != null)
    {
      LinkedListNode<CRastro> pNodo = Globals.g_pMundo.GetGestorRastros().GetListaRastros().realList.First;
      while (pNodo != null)
      {
        CRastro pRastro = pNodo.Value;
        // A character ignores its own trails.
        if (m_pBicho != pRastro.GetBicho())
          if (HueloRastro(pRastro, pBichoConSector)) m_Rastros.Inserta(pRastro);
        pNodo = pNodo.Next;
      }
    }
  }

  ///////////////////////////////////////////////////////////
  /// HueloRastro
  protected bool HueloRastro(CRastro pRastro, CBicho pBichoConSector)
  {
    // Compared squared: a radius of 3 accepts Dist2 up to 9.
    return (pBichoConSector.GetSector().GetMapa() == pRastro.GetSector().GetMapa() &&
      GlobalMembers.Dist2Vector(pBichoConSector.m_DescPos.Posicion, pRastro.GetPos()) <= m_fRadioOlfato2);
  }


  //-----------------------------------------------------
  // MÉTODOS PRIVADOS

  private void BorraVars()
  {
    m_pBicho = null;
    m_Flags.Clear((uint)FlagsOlfato.FL_OLFATO_ACTIVO);
  }

  private void LiberaVars()
  {
    // Vaciar lista de rastros olfateados
    VaciaListaRastros();
  }

  //-----------------------------------------------------
  // Registro CLASS a través de fábrica

  public static string RegistroName(COlfato pObj)
  {
    return RegistroOlfatos.GetTipoOlfato(pObj);
  }

  public static COlfato RegistroCreate(string pszNombre)
  {
    return RegistroOlfatos.CreaOlfato(pszNombre);
  }

}
