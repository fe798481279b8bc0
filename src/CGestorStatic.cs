/*
 * Plays one-shot or looping effects chosen by Fli through the audio handles of OriginalGame,
 * taking each wave from the data manager passed to Init. Init must run first, because it stores
 * that manager. Most of the other members do nothing or return fixed values.
 */
using UnityEngine;

public class CGestorStatic
{
	//-----------------------------------------------------------------------------
	//								PUBLIC
	//-----------------------------------------------------------------------------

	public CGestorStatic()
	{
		m_bOk = false;
	}

	public int	Init(CSoundDevice pSoundDevice, CGestorDatosSonido pGestorDatosSonido, uint uCantCanales)
	{
		m_bOk = true;
		m_pGestorDatosSonido = pGestorDatosSonido;
		return 0;
	}


	public void End(){
		if(IsOk()){
			
			m_bOk = false;
		}
	}


	//Comprueba que está inicializado
	public bool	IsOk(){ return m_bOk; }


	/// <summary>
	/// Returns 0 and plays nothing unless the wave's clip has finished loading. Because GetSonido
	/// starts loads asynchronously, the first request for an id that was not preloaded gets 0. Bit
	/// 0 of Flags turns on looping. A handle is returned even when no AudioSource is found for it.
	/// </summary>
	public uint	PlaySonidoEstatico(uint Fli, uint uTipoSonidoFisico, uint Flags=0, float fPan= 0.0f,
						float fVol=1.0f, string pszId = null)
	{
		CWaveSound		pSonido = m_pGestorDatosSonido.GetSonido(Fli); // recogemos el sonido asociado al Fli obtenido.

		uint			uAudioHandle = 0;

		if (pSonido != null && pSonido.m_clip != null)
		{
			uAudioHandle = OriginalGame.AllocAudioHandle(OriginalGame.VolumeType.Sfx);
			AudioSource source = OriginalGame.AudioHandleToAudioSource(uAudioHandle);
			
			if (source != null)
			{
				source.clip = pSonido.m_clip;
				source.panStereo = fPan;
				source.loop = (Flags & 1) != 0;
				OriginalGame.AudioHandleSetVolume(uAudioHandle, fVol);
				source.Play();
			}
		}

		return uAudioHandle;
	}

	/// <summary>
	/// Stops playback through the handle's AudioSource, so a handle with no source is ignored here.
	/// Pausa and Reanuda go through OriginalGame instead.
	/// </summary>
	public void StopPlay(uint id)
	{
		AudioSource source = OriginalGame.AudioHandleToAudioSource(id);

		if (source != null)
			source.Stop();
	}

	public void	Pausa(uint id)
	{
		OriginalGame.AudioHandlePause(id, true);
	}

	public void	Reanuda(uint id)
	{
		OriginalGame.AudioHandlePause(id, false);
	}

	public void	SetPan(uint id, float fPan)
	{
		AudioSource source = OriginalGame.AudioHandleToAudioSource(id);

		if (source != null)
			source.panStereo = fPan;
	}

	public void SetVolumen(uint id, float fVol)
	{
		OriginalGame.AudioHandleSetVolume(id, fVol);
	}

	public void	SetFrecuencia(uint id, float fFreq)
	{

	}

	public uint GetCurrentPosition(uint id)
	{
		return 0;
	}

	public void SetCurrentPosition(uint id, uint offset)
	{
	}

	public bool	EstaPausado(uint id)
	{
		return false;
	}

	public bool	EstaSonando(uint id)
	{
		return OriginalGame.AudioHandleIsPlaying(id);
	}

	/// <summary>
	/// Always returns false, so callers cannot query playback by Fli.
	/// </summary>
	public bool	EstaSonandoByFli(uint Fli)
	{
		return false;
	}

	public bool	EstaSonandoRealmente(uint id)
	{
		return OriginalGame.AudioHandleIsPlaying(id);
	}

	public void PushEstadoGestor() {}
	public void PopEstadoGestor() {}
	public void Reset() {}
	public void ResetEstadoActual() {}
	public void NotificaAppWindowActivada() {}
   
	public void Run() { }

	//-----------------------------------------------------------------------------
	//							     TRAZAS
	//-----------------------------------------------------------------------------

	public int			DrawTrazas(CRenderContext pRC, int y, bool bTrazasDatos, TVectorI2 vPos)
	{
		return 0;
	}

	public void			AddYTrazas(int incy){}

	public void			SetYTrazas(int y){}

	public void ActivarEstadisticas() { }
	public void DesactivarEstadisticas() { }

	/// <summary>
	/// Returns a fixed count, whatever uCantCanales was passed to Init.
	/// </summary>
	public uint	GetCantCanales()
    {
		return 10;
	}

	private bool m_bOk;
	private CGestorDatosSonido m_pGestorDatosSonido;
}
