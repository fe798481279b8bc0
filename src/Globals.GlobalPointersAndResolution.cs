using UnityEngine;

public static class Globals
{    
	/// <summary> A German's sequence time marks. </summary>
	public enum eSecAle
	{
		_FW07AB_TRAMPA_AVISAR_CON_QUEJIDO_ASQUEROSO_ULTIMO_FOTOGRAMA = 471,
	}
	/// <summary> The kinds of laser trace (CGestorTrazasLaser.ActivaTrazaLaser). </summary>
	public enum eTipoTrazaLaser
	{
		TL_PUNTERO_NARANJA = 7,
	}
	/// <summary> The lists a scenario's characters are put in. </summary>
	public enum MeteBichosParaEscenario
	{
		DINAMICOS = 197,
	}
	/// <summary>
	/// The events of interest on which a German counts as having seen an ally
	/// (CAlemanScript.NotificaAIntendenciaSiAliadoVisto, the score's times detected). No file raises
	/// events under these names: ARango is an ally in sight (CASSentidos.Veo_BichoAliado), HaciendoNada
	/// one standing still (Veo_BichoAliadoDetenido); the four dying ones carry the other events the
	/// senses raise on an ally (his group, his dummy, a collision, his vehicle).
	/// </summary>
	public static CASSentidos.TEvento g_tEvAlemanVeAliadoARango = CASSentidos.TEvento.EV_VEB_ALIADO;
	public static CASSentidos.TEvento g_tEvAlemanVeAliadoMuerto = CASSentidos.TEvento.EV_VEB_GRUPO_ALIADO;
	public static CASSentidos.TEvento g_tEvAlemanVeAliadoChillandoMuerto = CASSentidos.TEvento.EV_VED_ALIADO;
	public static CASSentidos.TEvento g_tEvAlemanVeAliadoGruñendoMuerto = CASSentidos.TEvento.EV_COL_ALIADO;
	public static CASSentidos.TEvento g_tEvAlemanVeAliadoCayendoMuerto = CASSentidos.TEvento.EV_VEB_HAB_ALIADO;
	public static CASSentidos.TEvento g_tEvAlemanVeAliadoHaciendoNada = CASSentidos.TEvento.EV_VEB_DETENIDO;
    public const string PATH_STATIC_SOUNDS = "DATA\\SONIDOS\\";
    public const string PATH_STREAM_SOUNDS = "DATA\\SONIDOS\\";
    public const int NUM_OF_CHANNELS_STATIC = 16;
    public const int NUM_OF_CHANNELS_STREAM = 8;
    // Turns radians into degrees (the vehicle filters' suspension angles).
    public const float RAD_TO_DEG = 180f / (float)System.Math.PI;
    public const uint UI32_ERROR = Constants.UINT32_MAX;


    public static CGestorDatosSonido g_pGestorDatosSonido;
    public static CGestorStatic g_pGestorStatic;
    public static CGestorStream g_pGestorStream;
    public static CGestorSonidosStream g_pGestorSonidosStream;
    public static CJuego g_pJuego = null;
    public static CInventario g_pInventario = null;
    public static CManual g_pManual = null;

    public static CGestorAplicacion g_pGestorAplicacion = null;

    public static CPerfiles g_pPerfiles;
    public static CPreferencias g_pPreferencias;
    public static CGlobalInfo g_pGlobalInfo;
    public static CSistemaFicheros g_pSistemaFicheros;
    public static CColaEventosInput g_pColaEventosInput;
    public static CParametrosGlobales g_pParametrosGlobales;
	public static CGeva g_pGestorEventos;
	public static CSoundDevice g_pSoundDevice;
	public static CGestorStr g_pGestorStrGlobal;
    public static CBarraProgreso g_pBarraProgreso;
	public static CRegistry g_pReg;
	public static CGestorCMsb g_pGestorCMsb;
	public static CGestionEspecialMouse g_pGestionEspecialMouse;
	public static CInfoJuegoParticular g_pInfoJuegoParticular;
	public static CMundo g_pMundo;
	public static CGestorSenyales g_pGestorSenyales = new CGestorSenyales();

    public static CGestorStr g_pGestorStrMision;
    public static CRecursosEfectosEspeciales g_RecursosEfectosEspeciales;

    /// <summary>
    /// These defaults are used until UpdateGameResolution runs.
    /// </summary>
    private static int s_gameResolutionX = 853;
    private static int s_gameResolutionY = 480;
    const float ORIGINAL_VIEW_SCALE = 0.071f;

    public static int GAME_RESOLUTION_X { get { return s_gameResolutionX; } }
    public static int GAME_RESOLUTION_Y { get { return s_gameResolutionY; } }

    public static void UpdateGameResolution()
    {
        UpdateGameResolution(Screen.width, Screen.height);
    }

    /// <summary>
    /// The height is fixed at 480 scaled by the view-scale ratio, and the width follows the aspect
    /// ratio. Example: with a 1920x1080 screen and no scale, the result is 853x480.
    /// </summary>
    public static void UpdateGameResolution(float w, float h)
    {
        float calcH = 480;
        if (OriginalGame.Instance() != null)
        {
            // If m_viewScale is zero, the result is infinite or NaN.
            calcH *= ORIGINAL_VIEW_SCALE / OriginalGame.Instance().m_viewScale;
        }

        // The cast truncates. If h is zero, the division has no finite result.
        s_gameResolutionX = (int)(w * calcH / h);
        s_gameResolutionY = (int)calcH;
    }

    /// <summary>
    /// Case-insensitive hash for ASCII letters only. Even positions feed the first accumulator and
    /// odd positions feed the second. A null string throws.
    /// </summary>
    public static int StringHash(string aString)
    {
        int hashTemp = 5381;
        int hashTemp2 = hashTemp;

        // Length & -2 rounds down to an even number, so each pass reads one pair of characters.
        for (int i = 0; i < (aString.Length & -2); i++)
        {
            int c = aString[i];
            // Only a to z are upper-cased. Other letters keep their case.
            if (c >= 'a' && c <= 'z') c -= 32;
            hashTemp = ((hashTemp << 5) + hashTemp) ^ c;
            i++;
            c = aString[i];
            if (c >= 'a' && c <= 'z') c -= 32;
            hashTemp2 = ((hashTemp2 << 5) + hashTemp2) ^ c;
        }

        // For an odd length, the last character goes into the first accumulator.
        if ((aString.Length & 1) != 0)
        {
            int c = aString[aString.Length - 1];
            if (c >= 'a' && c <= 'z') c -= 32;
            hashTemp = ((hashTemp << 5) + hashTemp) ^ c;
        }
        // Arithmetic wraps on overflow. Stored hashes depend on this exact formula.
        return hashTemp + hashTemp2 * 1566083941; // !! Don't change this hash algorithm unless you validate the changes
    }
}
