using UnityEngine;
/// <summary>
/// Save-game movement state; Serialise both writes and reads it, so the field list and the call
/// order must stay in step.
/// </summary>
public class TMovimiento : ISavRWSerialise
{
	//==========================================================
	// INPUTS
	//==========================================================
	public int iNumIntervalosADar;
	//aceleración final de las tracciónes
	public float fTraslacionAceleracion;
	/// <summary>
	/// Reordering, adding or removing fields here changes the saved layout, so older saves would
	/// load into the wrong fields.
	/// </summary>
	public float fAlturaAceleracion;
	public float fGiroAceleracionXY;
	public float fGiroAceleracionXZ;
	public float fGiroAceleracionYZ;
	//rozamiento de las distintras aceleraciones.
	public float fRozAce;
	public float fRozGiro;
	public float fRozAlabeo;
	public float fRozCabeceo;
	public float fRozTrepada;
	//Tick en el que se termina de alcanzar
	//la aceleración.
	public int iTransAcelTras;
	public int iTransAcelGiroXY;
	public int iTransAcelGiroXZ;
	public int iTransAcelGiroYZ;
	public int iTransAcelTrepada;
	//frecuencias
	public bool bHayCambioFreq;
	public float fFreqOrig;
	public float fFreqDest;
	public uint uTicksCambioFreq;//en ticks
															
	// lanzamiento de wavs
	public bool bHayQueLanzarWav;
	public uint uFliWav;//guarda la capa a la que hay que lanzar estos wavs, si es sonido.
	public uint uEvento;//guarda el evento, y si es 0 no hay
	//==========================================================

	//----------------------------------------------------------
	public int Serialise(ISavRW _pRW)
	{
		// Each savType call returns the value to keep: when reading it is the loaded value, so
		// every field must be assigned its result.
		iNumIntervalosADar = _pRW.savType(iNumIntervalosADar);
		//aceleración final de las tracciónes
		fTraslacionAceleracion = _pRW.savType(fTraslacionAceleracion);
		fAlturaAceleracion = _pRW.savType(fAlturaAceleracion);
		fGiroAceleracionXY = _pRW.savType(fGiroAceleracionXY);
		fGiroAceleracionXZ = _pRW.savType(fGiroAceleracionXZ);
		fGiroAceleracionYZ = _pRW.savType(fGiroAceleracionYZ);
		//rozamiento de las distintras aceleraciones.
		fRozAce = _pRW.savType(fRozAce);
		fRozGiro = _pRW.savType(fRozGiro);
		fRozAlabeo = _pRW.savType(fRozAlabeo);
		fRozCabeceo = _pRW.savType(fRozCabeceo);
		fRozTrepada = _pRW.savType(fRozTrepada);
		//Tick en el que se termina de alcanzar
		//la aceleración.
		iTransAcelTras = _pRW.savType(iTransAcelTras);
		iTransAcelGiroXY = _pRW.savType(iTransAcelGiroXY);
		iTransAcelGiroXZ = _pRW.savType(iTransAcelGiroXZ);
		iTransAcelGiroYZ = _pRW.savType(iTransAcelGiroYZ);
		iTransAcelTrepada = _pRW.savType(iTransAcelTrepada);
		//frecuencias
		bHayCambioFreq = _pRW.savType(bHayCambioFreq);
		// The origin and target frequencies are stored even when bHayCambioFreq is false, so the
		// layout stays the same.
		fFreqOrig = _pRW.savType(fFreqOrig);
		fFreqDest = _pRW.savType(fFreqDest);
		uTicksCambioFreq = _pRW.savType(uTicksCambioFreq);//en ticks
															
		// lanzamiento de wavs
		bHayQueLanzarWav = _pRW.savType(bHayQueLanzarWav);
		uFliWav = _pRW.savType(uFliWav);//guarda la capa a la que hay que lanzar estos wavs, si es sonido.
		// Zero means there is no pending event.
		uEvento = _pRW.savType(uEvento);//guarda el evento, y si es 0 no hay
		// This routine always returns 0.
		return 0;
	}

}
