/*
 * Wraps the global stream player Globals.g_pGestorStream: each public method forwards its
 * arguments to one call on it and returns that call's result. Play calls yield a uint id, which
 * the caller then passes to Stop, Pause, UnPause, SetVol, GetCurrentPosition or Sonando. The only
 * state of its own is m_bOk, set by Init and cleared by End, and the forwarding methods do not
 * check it.
 */
using static OriginalGame;

public class CGestorSonidosStream
{
	private bool m_bOk;

	public CGestorSonidosStream()
	{
		m_bOk = false;
	}

	/// <summary>
	/// Calls End first, so calling Init a second time releases before resetting; it always returns
	/// 0.
	/// </summary>
	public int Init()
	{
		End();
		BorraVars();
		m_bOk = true;
		return 0;
	}

	public void End()
	{
		if (IsOk())
		{
			LiberaVars();
			m_bOk = false;
		}
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	public uint Play(string pSoundFileName, VolumeType aVolumeType, float fVol = 1f, uint uOffset = 0u)
	{
		return Globals.g_pGestorStream.PlaySonido(pSoundFileName, aVolumeType, 0u, fVol, uOffset);
	}

	/// <summary>
	/// Same as Play except that it passes 1 instead of 0 as the third argument of PlaySonido.
	/// </summary>
	public uint PlayLoop(string pSoundFileName, VolumeType aVolumeType, float fVol = 1f, uint uOffset = 0u)
	{
		return Globals.g_pGestorStream.PlaySonido(pSoundFileName, aVolumeType, 1, fVol, uOffset);
	}

	public void Stop(uint uId)
	{
		Globals.g_pGestorStream.StopPlay(uId);
	}

	public void Pause(uint uId)
	{
		Globals.g_pGestorStream.Pausa(uId);
	}

	public void UnPause(uint uId)
	{
		Globals.g_pGestorStream.Reanuda(uId);
	}

	public void SetVol(uint uId, float fVol)
	{
		Globals.g_pGestorStream.SetVolumen(uId, fVol);
	}

	public uint GetCurrentPosition(uint uId)
	{
		return Globals.g_pGestorStream.GetCurrentPosition(uId);
	}

	public void Run()
	{
		Globals.g_pGestorStream.Run();
	}

	public void StopAll()
	{
		Globals.g_pGestorStream.Reset();
	}

	public void StopAllQueEstenSonando()
	{
		Globals.g_pGestorStream.ResetEstadoActual();
	}

	public bool Sonando(uint uId)
	{
		return Globals.g_pGestorStream.EstaSonando(uId);
	}

	public void DrawTrazas(CRenderContext pRc, int y)
	{
		Globals.g_pGestorStream.DrawTrazas(pRc, y);
	}

	private void BorraVars()
	{
	}

	private void LiberaVars()
	{
	}
}
