/// <summary>
/// Keeps up to six window configurations in insertion order: Inserta stores each one at the current
/// count and then increments it, and GetVentanaFormato passes the container size to the entry at
/// the given index.
/// </summary>
public class CListaConfiguracionVentanas
{
    public int m_iNumVentanas;
    public CWndConfiguracionInfo[] TablaWndConfiguracionInfo = new CWndConfiguracionInfo[6];


    public CListaConfiguracionVentanas() { m_iNumVentanas = 0; }

    public TRect GetVentanaFormato(int iNumVentana, int iSizeX, int iSizeY) {
        return (TablaWndConfiguracionInfo[iNumVentana].GetVentanaFormato(iSizeX, iSizeY));
    }
    public void Inserta(CWndConfiguracionInfo objConfiguracionInfo) {
        TablaWndConfiguracionInfo[m_iNumVentanas] = (objConfiguracionInfo);
        m_iNumVentanas++;
    }
}
