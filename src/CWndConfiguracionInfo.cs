/// <summary>
/// Computes a window rectangle for a container of the given size from stored position and size
/// values scaled by multipliers, then moves edges that end near the border onto it.
/// </summary>
public class CWndConfiguracionInfo
{
    private int m_iX;
    private int m_iY;
    private int m_iCX;
    private int m_iCY;
    private int m_iMulX;
    private int m_iMulY;
    private int m_iMulCX;
    private int m_iMulCY;

    public CWndConfiguracionInfo() { m_iX = m_iY = m_iCX = m_iCY = 0; m_iMulX = m_iMulY = m_iMulCX = m_iMulCY = 1; }
    public CWndConfiguracionInfo(int iX, int iY, int iCX, int iCY, int iMulX = 1, int iMulY = 1, int iMulCX = 1, int iMulCY = 1) {
        m_iX = iX;
        m_iY = iY;
        m_iCX = iCX;
        m_iCY = iCY;
        m_iMulX = iMulX;
        m_iMulY = iMulY;
        m_iMulCX = iMulCX;
        m_iMulCY = iMulCY;
    }

    public TRect GetVentanaFormato(int iSizeX, int iSizeY) {
        TRect aux = default(TRect);
        // A negative value -n means the container size divided by n before the multiplier is
        // applied, so m_iX of -2 with width 801 gives 400.
        int iX = (m_iX >= 0 ? m_iX * m_iMulX : iSizeX / (-m_iX) * m_iMulX);
        int iY = (m_iY >= 0 ? m_iY * m_iMulY : iSizeY / (-m_iY) * m_iMulY);
        int iCX = (m_iCX >= 0 ? m_iCX * m_iMulCX : iSizeX / (-m_iCX) * m_iMulCX);
        int iCY = (m_iCY >= 0 ? m_iCY * m_iMulCY : iSizeY / (-m_iCY) * m_iMulCY);
        if (m_iY < -1) iCY++;
        // An edge beyond size minus three, but not exactly on it, is moved onto the border: with
        // width 800, iX 400 and iCX 398, iCX becomes 400.
        if ((iX + iCX > iSizeX - 3) && (iX + iCX != iSizeX))
            iCX = iSizeX - iX;
        if ((iY + iCY > iSizeY - 3) && (iY + iCY != iSizeY))
            iCY = iSizeY - iY;
        GlobalMembers.SetRect(ref (aux), iX, iY, iCX, iCY);
        return aux;
    }
}
