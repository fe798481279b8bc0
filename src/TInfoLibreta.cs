/// <summary>
/// Holds a bitmap name and six integer offsets and coordinates; Serialise passes each field through
/// _pRW in a fixed order and stores the returned value, while Reset clears them all.
/// </summary>
public class TInfoLibreta
{
	public string m_acBmp2;
	public int m_Xm1;
	public int m_xOffsetMapa;
	public int m_yOffsetMapa;
	public int m_Xl0,m_Yl0;
	public int m_Xl1,m_Yl1;
	
	
	public int Serialise(ISavRW _pRW)
	{
		// Every field is replaced by what _pRW returns, and the call order here sets the sequence
		// of reads or writes.
		m_acBmp2		=	_pRW.savStandardSerialise(m_acBmp2);
		m_Xm1			=	_pRW.savType(m_Xm1);
		m_xOffsetMapa	=	_pRW.savType(m_xOffsetMapa);
		m_yOffsetMapa	=	_pRW.savType(m_yOffsetMapa);
		m_Xl0			=	_pRW.savType(m_Xl0);
		m_Yl0			=	_pRW.savType(m_Yl0);
		m_Xl1			=	_pRW.savType(m_Xl1); 
		m_Yl1			=	_pRW.savType(m_Yl1);
		// Always returns 0.
		return 0;
	}
	
	public void Reset()
	{
		m_acBmp2="";
		m_Xm1=0;
		m_xOffsetMapa=0;
		m_yOffsetMapa=0;
		m_Xl0=m_Yl0=0; 
		m_Xl1=m_Yl1=0;
	}
}
