/// <summary>
/// Data records for events. TRegistroEvento ties an event code to a handler and a name, TEvento
/// holds one event's parameters, and TScriptEventos holds a script's progress flags and its event
/// list. TEvento and TScriptEventos each use one Serialise for both saving and loading, with every
/// field passing through the reader/writer and back. Their field order there defines the save
/// layout and must stay identical in both directions. TRegistroEvento is not serialised.
/// </summary>
public class TRegistroEvento
{
  public uint uEvento;
  public TFuncionEvento pFunc;
  public string pszNombre = "";
}

public class TEvento : ISavRWSerialise
{
  public uint uTipo;
  public uint uTick;
  public uint uLen;
  public uint uEscenario;
  public uint uFli;
  public uint uId;
  public bool bActivar;
  public TVector3 vPos;
  public bool bExplosionConSonido;
  public TSector pSector;
  public TVector3 vPosFijarCamara;
  public uint uCamaraFijada;
  public float fZoomFijarCamara;
  public bool bConTembleque;

  public int Serialise( ISavRW _pRW )
  {
    uTipo = _pRW.savType( uTipo );
    uTick = _pRW.savType( uTick );
    uLen = _pRW.savType( uLen );
    uEscenario = _pRW.savType( uEscenario );
    uFli = _pRW.savType( uFli );
    uId = _pRW.savType( uId );
    bActivar = _pRW.savType( bActivar );
    vPos = _pRW.savType( vPos );
    bExplosionConSonido = _pRW.savType( bExplosionConSonido );
    pSector = _pRW.savPtr(pSector);
    vPosFijarCamara = _pRW.savType( vPosFijarCamara );
    uCamaraFijada = _pRW.savType( uCamaraFijada );
    fZoomFijarCamara = _pRW.savType( fZoomFijarCamara );
    bConTembleque = _pRW.savType( bConTembleque );
    return 0;
  }
};

public class TScriptEventos : ISavRWSerialise
{
  public uint uFli = 0;
  public uint uTickActual = 0;
  public bool bActivado = false;
  public bool bTerminado = false;
  public CLinkedListPtr<TEvento> ListaEventos = new CLinkedListPtr<TEvento>();

  public int Serialise( ISavRW _pRW )
  {
    uFli = _pRW.savType( uFli );
    uTickActual = _pRW.savType( uTickActual );
    bActivado = _pRW.savType( bActivado );
    bTerminado = _pRW.savType( bTerminado );
    _pRW.SavSerialiseList<TEvento>(ListaEventos);
    return 0;
  }
};
