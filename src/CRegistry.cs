/// <summary>
/// Holds the extra-mission, CD and install directory strings that the getters return; Init ends the
/// object and resets all three to empty strings.
/// </summary>
public class CRegistry
{
    private bool m_bOk = false;
    public bool IsOk() { return m_bOk; }
    private string m_pszExtraMision;

    private string m_pszDirCd = "";
    private string m_pszDirIns = "";
    
    public CRegistry()
    {
        m_bOk = false;
    }
    
    public int Init()
    {
        End();

        m_pszDirCd = "";
        m_pszDirIns = "";
        m_pszExtraMision = "";

        return 0;
    }
    public void End()
    {
        if (m_bOk == true)
        {
            m_bOk = false;
        }
    }
    public string GetExtraMision()
    {
        return m_pszExtraMision;
    }
    public string GetDirCdRom()
    {
        return m_pszDirCd;
    }
    public string GetDirIns()
    {
        return m_pszDirIns;
    }
}
