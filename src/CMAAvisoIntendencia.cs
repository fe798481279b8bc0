
/// <summary>
/// Holds one pending quartermaster notice (its kind and message) and, on a later frame, opens the
/// matching UI menu. The mission-complete setter also records the score breakdown in the global
/// info and, for MISIONCOMPLETA, ends the level breadcrumb. After the menu opens, the notice is
/// cleared to NULO, which matches no case, so the menu opens once per SetData call.
/// </summary>
public class CMAAvisoIntendencia : CModoAplicacion
{
	//Esta clase coopera para poner avisos de intendencia en el juego
	private IdAvisoIntendencia m_setting; //Informativo, Frcaso mision o exito mision

	private string m_message;
	private float m_delay;
	
	public int Init()
	{
		return 0;        
    }

	public void SetData(IdAvisoIntendencia Aviso, string pszMsg)
	{
		m_setting = Aviso;
		m_message = pszMsg;
		m_delay = 0;
	}

	public string GetMessage()
	{
		return m_message;
	}

	public void SetDataMisionCompleta(IdAvisoIntendencia Aviso, string pszMsg, int iPuntosGeneral, int iPuntosTiempo, int iPuntosObjSec, int iPuntosHerido, int iPuntosEnNeut, int iPuntosEnSinD, int iPuntosEnSinM, int iPuntosNoDete, int iPuntosEscVis)
	{
		m_setting = Aviso;
		m_message = pszMsg;
		m_delay = 0;

		if (Aviso == IdAvisoIntendencia.MISIONCOMPLETA) {
            GameToUnity.BreadcrumbEndLevel();
        }

        Globals.g_pGlobalInfo.MisionCompletada(iPuntosGeneral, iPuntosTiempo, iPuntosObjSec, iPuntosHerido, iPuntosEnNeut, iPuntosEnSinD, iPuntosEnSinM, iPuntosNoDete, iPuntosEscVis);
	}	

    public override void Run()
	{
        // The delay starts at 0, so the first call makes it -0.04 and returns, and the menu opens
        // on the second call.
        if (m_delay >= 0)
        {
            m_delay =  m_delay - 1.0f/25.0f;
            return;
        }

        switch (m_setting)
        {
            case IdAvisoIntendencia.INFORMATIVO:
                GameUIManager.ActivateMissionInfoMenu();
                break;
            case IdAvisoIntendencia.MISIONFRACASADA:
                GameUIManager.ActivateMissionFailedMenu();
                break;
            case IdAvisoIntendencia.SCORE:
            case IdAvisoIntendencia.MISIONCOMPLETA:
                GameUIManager.ActivateScoreMenu();
                break;
        }
        m_setting = IdAvisoIntendencia.NULO;
    }

	public override void Run_Update1()
	{
        Run();
    }

	public override void Run_Update2()
	{
    }
}
