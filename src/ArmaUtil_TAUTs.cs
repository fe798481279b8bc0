/*
 * Holds one shot's target, shooter origin and sound identifiers. Each Serialise method both reads
 * and writes through the same ISavRW and assigns each returned value back to its field. The order
 * of calls in each method fixes the saved layout, so reading and writing must visit the fields in
 * the same order.
 */
using UnityEngine;

public class TAUT_InfoDisparo
{

  public TAUT_TipoDisparo TipoDisparo;
  public TDescriptorPosicion DescPosObjetivo = new TDescriptorPosicion();
  public CBicho pBichoObjetivo;
  public CDummy pDummyObjetivo;
  public bool bHabitaculo;
  public int iEscenarioObjetivo;

  public int Serialise(ISavRW _pRW)
  {
    int iERR = Base.RET_OK;
    {
      // The enum is saved as a byte, so its values must fit in 0–255.
      TipoDisparo = (TAUT_TipoDisparo)_pRW.savType((byte)TipoDisparo);
      pBichoObjetivo = _pRW.savPtr( pBichoObjetivo );
      pDummyObjetivo = _pRW.savPtr( pDummyObjetivo );
      // Serialised in place rather than reassigned, so DescPosObjetivo must not be null.
      DescPosObjetivo.Serialise(_pRW);
      bHabitaculo = _pRW.savType( bHabitaculo );
      iEscenarioObjetivo =   _pRW.savType( iEscenarioObjetivo );
    }
    // iERR is never changed, so this always returns RET_OK.
    return iERR;
	}
	////

}
public class TAUT_InfoOrigen
{

  public CBicho pBichoOrigen;
  public TDescriptorPosicion DescPosOrigen = new TDescriptorPosicion();
  public bool bAsomadoOrigen;
  public int iEscenarioOrigen;

  public int Serialise(ISavRW _pRW)
  {
    int iERR = Base.RET_OK;
        
    pBichoOrigen = _pRW.savPtr( pBichoOrigen );
    bAsomadoOrigen = _pRW.savType( bAsomadoOrigen );
    DescPosOrigen.Serialise(_pRW);
    iEscenarioOrigen =   _pRW.savType( iEscenarioOrigen );

    return iERR;
	}
	////

}
public class TAUT_SonidosDisparo
{

  public uint uSonidoFisico_Disparo;
  public uint uSonidoLogico_Fogueo;
  public uint uSonidoLogico_Disparo;
  public uint uSonidoLogico_Ping;

  public int Serialise(ISavRW _pRW)
  {
    int iERR = Base.RET_OK;
    {
      // The save order puts Disparo before Fogueo, unlike the field declarations. The stored
      // layout follows these calls.
      uSonidoFisico_Disparo  = _pRW.savType (uSonidoFisico_Disparo);
      uSonidoLogico_Disparo = _pRW.savType (uSonidoLogico_Disparo);
      uSonidoLogico_Fogueo  = _pRW.savType (uSonidoLogico_Fogueo);
      uSonidoLogico_Ping    = _pRW.savType (uSonidoLogico_Ping);
    }
    return iERR;
	}
	////

}
