using System;
using UnityEngine;

/// <summary>
/// Interface to the old hardware sound device. Every method is a stub, and playback goes through
/// CGestorStatic and CGestorStream instead.
/// </summary>
public class CSoundDevice 
{
	
	 //-----------------------------------------------------------------------------
	//								PUBLIC
	//-----------------------------------------------------------------------------

	//--------------------------------------------------
	public CSoundDevice()
	{		
		m_bOk = false;
	}

	//--------------------------------------------------
	public int	Init(UInt32 hwnd, UInt32 uFreq=22050, UInt32 uBits=16, UInt32 uCanales=2)
	{
		m_bOk = true;
		return 0;
	}

	//--------------------------------------------------
	public void	End()
	{

		if(IsOk()){

			m_bOk = false;
		}
	}

	//Comprueba que está inicializado
	public bool	IsOk(){ return m_bOk; }

	public void SetVolumen(float fVol) {}
	public float GetVolumen() { return 1f; }
	public void InvertirAltavoces(bool bInvertirlos) { }

	public bool AltavocesEstanInvertidos() { return false; }


	//-----------------------------------------------------------------------------
	//							     TRAZAS
	//-----------------------------------------------------------------------------

	public int DrawTrazas(CRenderContext pRC) { return 0; }

	// [STREAM]
	public int DrawTrazas(CRenderContext pRC, int y){ return 0; }
	public void	AddYTrazas(int incy){}

	public void	SetYTrazas(int y){}


     //-----------------------------------------------------------------------------

  public uint PlayStatic(
		int				idCanalHardware, // id del "Canal Hardware" que queremos que use este sonido. Ver GestorStatic
		CWaveSound		pWave, 
		uint			idExterno, //  Identificador del objeto en el jeugo. Se supone que sirve para hacer un stop del mismo objeto sin tener que recordar el id interno. 
		float			fVol = 1.0f, // Volumen al que queremos que se reproduzca el sonido
		float			fPan = 0.0f, //  Balanceo entre un altavoz y otro. -1.0 -> Izq YA, 1.0 -> Dcha YA
		float			fFreq = 22050, //  Frecuencia del intercambio
		bool			bLoop = false,
		uint			offset = 0x0, // Posición inicial de reproducción. 
		object		pEst = null
    	) {

		return 0;
	}

  	public uint PlayStream(
              int			idCanalHardware,
              byte 			pDatos,
              uint			uTamBuffer,
              uint			idExterno,
              float			fVol
   	) { return 0; }

	public void Pausa(uint id) {}

	public void Reanuda(uint id) {}

  	public void SetPanSonido(uint id, float fPan) {}

  	public void SetVolSonido(uint id, float fVol) {}
	public void SetVolSonido(uint id, int nVol) {}

   	public void SetVolMinimoSonido(uint id) {}

	// Retorna el nivel de volumen
	public int GetVolSonido(uint id) { return 1; }
	// Retorna un valor normalizado entre 0 y 1
	public float GetVolSonidoPorcentaje(uint id) { return 1; }

	// retorna la frecuencia del intercambio
   	public float GetFrecuencia(uint id) { return 22050; 	}

	// Retorna la frec del intercambio de información
    public uint GetSamplesPerSec(uint id) {	return 22050; }

	public void SetFrecuencia(uint id, float fFreq) {}

  	public void ReleaseStatic(uint id) {}
  	public void ReleaseStream(uint id) {}

	public void ComprobarEventosStatic(
		uint[]			ppaIdSndFin,
		ref uint		puCantFin)
	{}

	public void ComprobarEventosStream(
		    uint[]			ppaIdSndIni,
		    uint[]			ppaIdSndMed,
		    uint[]			ppaIdSndFin,
		ref uint		puCantIni,
		ref uint		puCantMed,
		ref uint		puCantFin) {	}

	public void CopiarBytes(uint id, uint uDestino, ref byte pOrigen, uint uCantBytes) {}

 	public byte	LockYGetBuffer(uint id) { return 0; }
	public void	Unlock(uint id) {}
	public void	SetCurrentPosition(uint id, uint uPos) {}
	public uint	GetCurrentPosition(uint id) { return 0; }

	public bool IsSoundActive(uint id)
	{
		return false;
	}

	public void	GetLitInfoTestBuffer(ref string pszBuf, uint uTam, uint id) { pszBuf = ""; }

	/// <summary>
	/// Always returns 1, whatever the volume passed in.
	/// </summary>
	public int			Porcentaje2Cdb(float fVol) { return 1; }

	private bool m_bOk;
}
