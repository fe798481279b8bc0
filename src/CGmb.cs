/// <summary>
/// Countdown that reports motion blur while nonzero: zoom or fast-scroll calls set it to 5,
/// Transfer to 8, and each Run subtracts one.
/// </summary>
public class CGmb
{
	private int m_iTimer;
	
	public CGmb()
	{
		m_iTimer = 0;
	}

	public bool DibujarConMotionBlur()
	{
		return m_iTimer != 0;
	}

	public void Run()
	{
		if (m_iTimer != 0)
			m_iTimer--;
	}

	public void ZoomCambiado()
	{
		m_iTimer = 5;
	}

	public void ScroleandoRapido()
	{
		m_iTimer = 5;
	}

	public void Transfer()
	{
		m_iTimer = 8;
	}

	public void Reset()
	{
		m_iTimer = 0;
	}
}
