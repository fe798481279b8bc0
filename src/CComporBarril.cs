/*
 * Gives an object barrel behaviour. It explodes when hit by one of the listed weapon impact types,
 * or when it collides with a body of collision type 2 or 3 while nobody is carrying it. Carry and
 * drop messages switch it between being towed by another object and standing idle. Attach and
 * drops put it in the map's barrel hash grid, and carries and explosions take it out. The carrier
 * reference is the only state of its own, and it is saved with the object.
 */
using UnityEngine;

public class CComporBarril : CCompor
{
  private const float VOL_SONIDOS = 0.75f;

  /// <summary>
  /// Object currently carrying this barrel, or null when it stands free. While it is non-null,
  /// collision explosions and further carry requests are blocked.
  /// </summary>
  private CBicho m_pBichoQueMeLleva;

  public CComporBarril()
  {
  }

  public override int Init(CMsb pMsb)
  {
    // End runs first so that re-initialising a live object releases its earlier state before the
    // variables are cleared.
    End();
    BorraVars();
    return base.Init(pMsb);
  }

  public override void End()
  {
    if (IsOk())
    {
      LiberaVars();
      base.End();
    }
    // The clear runs even when the component was never OK, so End always leaves the carrier
    // reference null.
    BorraVars();
  }

  public override void Run()
  {
  }

  public override void RecibeMensaje(int _msg, object objParam)
  {
    switch ((TMensaje)_msg)
    {
      case TMensaje.MSG_ERES_IMPACTADO:
        if (!MeAfectaEseDisparo(objParam))
          break;
        Explota();
        break;
      case TMensaje.MSG_TE_COJO_PARA_LLEVARTE:
        // A second carry request while already carried is ignored, so the first carrier keeps the
        // barrel.
        if (m_pBichoQueMeLleva != null)
          break;
        m_pBichoQueMeLleva = (CBicho) objParam;
        m_pBicho.SetBichoRemolqueEnElQueEsta(m_pBichoQueMeLleva);
        m_pBicho.Anim_SetSecLibre(495U, 0.0f, 1f);
        m_pBicho.Anim_Quieto(false);
        // A carried barrel leaves the hash grid; MSG_DEJO_DE_LLEVARTE puts it back and restores
        // the idle animation.
        this.QuitaDeRejillaHash();
        break;
      case TMensaje.MSG_DEJO_DE_LLEVARTE:
        if (m_pBichoQueMeLleva == null)
          break;
        m_pBichoQueMeLleva = null;
        m_pBicho.SetBichoRemolqueEnElQueEsta(null);
        m_pBicho.Anim_SetSecLibre(4U, 0.0f, 1f);
        m_pBicho.Anim_Quieto(true);
        this.InsertaEnRejillaHash();
        break;
      case TMensaje.MSG_COLISION_DINAMICA:
        CBicho pOtroBicho = (CBicho) objParam;
        // Only bodies that have a motor count; collisions with motorless ones are ignored.
        if (pOtroBicho == null || pOtroBicho.GetMotor() == null)
          break;
        if (m_pBichoQueMeLleva == null && (pOtroBicho.GetTipoColision() == 3U || pOtroBicho.GetTipoColision() == 2U))
          Explota();
        break;
    }
  }

  public override int Attach(CBicho pBicho)
  {
    int result = base.Attach(pBicho);
    if (result == 0)
    {
      m_pBicho.SetTipoBicho(TipoBicho.TPB_BARRIL, null);
      m_pBicho.GetFlagsCogible().Set(65536U);
      m_pBicho.GetFlagsCursor().Set(2U);
      m_pBicho.Anim_Quieto(true);
      // A newly attached barrel starts idle and registered in the map's barrel hash grid.
      this.InsertaEnRejillaHash();
    }
    return result;
  }

  public override void Detach() => base.Detach();

  public void BorraVars() => m_pBichoQueMeLleva = null;

  public void LiberaVars()
  {
  }

  public override int Serialise(ISavRW _pRW)
  {
    if (_pRW.IsReading())
      this.BorraVars();
    base.Serialise(_pRW);
    // The carrier pointer is saved after the base data and only for an OK component, so reading
    // and writing must follow this same order.
    if (IsOk())
      m_pBichoQueMeLleva = _pRW.savPtr(m_pBichoQueMeLleva);
    return 0;
  }

  private void Explota()
  {
    // Leaving the grid first keeps the exploding barrel out of barrel lookups. The object is then
    // pulled from the world lists and made not drawable.
    this.QuitaDeRejillaHash();
    Globals.g_pMundo.InsertaExplosion(m_pBicho.GetPos(), m_pBicho.GetSector(), TTipoExplosion.EXPLO_GRANADA, m_pBicho);
    Globals.g_pMundo.GetDescEscenario(m_pBicho.m_nEscenario).GetEmv();
    TRegistroTiposExplosionGrafica.InsertaExplosionGraficaEnMundo(m_pBicho.GetPos(), m_pBicho.GetSector(), TTipoExplosionGrafica.EXPLO_GRA_SIMPLE, true);
    Globals.g_pMundo.SacaBichoDeListas(m_pBicho, m_pBicho.GetFlagsListas(), true);
    PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('E', 'X', 'B', '1'), m_pBicho.GetpPos(), m_pBicho.m_nEscenario, m_pBicho.GetToken(), 0.75f);
    PrimSonidos.PlaySonidoLogico(Base.STR2FLI('E', 'X', 'P', 'L'), m_pBicho.GetPos(), m_pBicho.GetSector(), m_pBicho);
    m_pBicho.SetPintable(false);
  }

  private bool MeAfectaEseDisparo(object uParam)
  {
    TMsgImpacto tmsgImpacto = (TMsgImpacto) uParam;
    bool afecta = false;
    // Any impact type not listed returns false and leaves the barrel intact.
    switch (tmsgImpacto.pImpacto.GetInfo().TipoImpacto)
    {
      case CImpacto.TTipoImpacto.PISTOLA:
      case CImpacto.TTipoImpacto.RIFLE:
      case CImpacto.TTipoImpacto.RIFLECORTO:
      case CImpacto.TTipoImpacto.METRALLETA:
      case CImpacto.TTipoImpacto.CANION:
      case CImpacto.TTipoImpacto.EXPLOSION:
      case CImpacto.TTipoImpacto.LANZALLAMAS:
        afecta = true;
        break;
    }
    return afecta;
  }

  private void InsertaEnRejillaHash()
  {
    // If the object has no sector or map yet, nothing happens, so calls made before placement are
    // skipped.
    if (m_pBicho == null || m_pBicho.GetSector() == null || m_pBicho.GetSector().GetMapa() == null)
      return;
    m_pBicho.GetSector().GetMapa().GetHashBichos().InsertaBarril(m_pBicho);
  }

  private void QuitaDeRejillaHash()
  {
    if (m_pBicho == null || m_pBicho.GetSector() == null || m_pBicho.GetSector().GetMapa() == null)
      return;
    m_pBicho.GetSector().GetMapa().GetHashBichos().QuitaBarril(m_pBicho);
  }
}
