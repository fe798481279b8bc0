/*
 * Holds the state of a 3D animated face object. Init can load animation data from a file under
 * DATA\CARAANIM\. When that load succeeds, Init builds a controller started on sequence 0. It then
 * looks up the normal and dead bitmaps by name in the terminal resource library. The setters
 * record the lit, pressed, hover, alive and life-percentage states. End drops the animation
 * objects, and a later Init rebuilds everything from defaults.
 */
using System.Globalization;
using TCaraEstilo = System.UInt32;

//------------------------------------------------------------------------------
public class CAnimacionObjectoCaras3d
{
	//------------------------------------------------------------------------------
	public CAnimacionObjectoCaras3d()
	{
		m_bOk = false;
	}
	//------------------------------------------------------------------------------
	// GLOBAL FUNCTIONS
	//------------------------------------------------------------------------------
	public int Init(string _pszBNormal, string _pszBMascara, string _pszBSel, string _szMuerto, string _pszAbi)
	{
		int iRes = 0;

		// Reinicializa
		End();
		// End runs before BorraVars so a repeated Init first drops the previous animation objects.
		// BorraVars then restores the defaults: not lit, not pressed, life 100, alive, and no
		// animation objects.
		BorraVars();

		// A null or empty ABI name skips animation completely, so both animation fields stay null.
		if (!string.IsNullOrEmpty(_pszAbi))
		{
			// For an ABI name of CARA.ABI the path becomes DATA\CARAANIM\CARA.ABI.
			string pszFichABI = string.Format(CultureInfo.InvariantCulture, "{0}{1}", "DATA\\CARAANIM\\", _pszAbi);

			m_pDatosAnimacion = new CDatosAnimacion3d();

			// Only a zero result counts as a successful load. On any other value no controller is
			// created, and Init still goes on to the bitmap lookups.
			if (m_pDatosAnimacion.Init(pszFichABI, false) == 0)
			{
				m_pControladorAnimacion3d = new CControladorAnimacion3d();
				m_pControladorAnimacion3d.Init(m_pDatosAnimacion);

				// The controller is given sequence 0, with the other two arguments at zero, before
				// the first advance.
				m_pControladorAnimacion3d.SetSecuencia(0u, 0.0f, 0u);

				AvanzaAnimacion(true);
			}
		}

		// A null name skips the lookup and leaves the bitmap null.
		m_pBNormal = _pszBNormal != null ?
			Globals.g_pJuego.GetTerminalResourceLibrary().GetBitmapByName(_pszBNormal) :
			null;

		m_pBMuerto = _szMuerto != null ?
			Globals.g_pJuego.GetTerminalResourceLibrary().GetBitmapByName(_szMuerto) :
			null;

		if (iRes == 0)
		{
			m_bOk = true;
		}
		else
		{
			LiberaVars();
		}

		// Returns 0 when IsOk reports success and 1 otherwise.
		if (!IsOk())
		{
			return (1);
		}

		return (0);
	}

	//------------------------------------------------------------------------------
	public void End()
	{
		// Guarded by m_bOk, so End on an object never initialised or already ended does nothing.
		if (m_bOk)
		{
			LiberaVars();
			m_bOk = false;
		}
	}

	//------------------------------------------------------------------------------
	public bool IsOk()
	{ return (m_bOk); }

	//------------------------------------------------------------------------------
	public void Draw(CRenderContext prc, TVectorI2 vOffset, int iAncho, int iAlto)
	{
	}

	//------------------------------------------------------------------------------
	public void AvanzaAnimacion(bool bRegenerarBitMap)
	{
	}

	//------------------------------------------------------------------------------
	public void SetIluminado(bool bIluminado)
	{
		m_bIluminado = bIluminado;
	}

	//------------------------------------------------------------------------------
	public void SetPulsado(bool bPulsado)
	{
		m_bPulsado = bPulsado;
	}

	//------------------------------------------------------------------------------
	public void SetCursorEncima(bool bCursorEncima)
	{
		m_bCursorEncima = bCursorEncima;
	}

	//------------------------------------------------------------------------------
	public void SetVivo(bool bVivo)
	{
		m_bVivo = bVivo;
	}

	//------------------------------------------------------------------------------
	public void SetPorcentajeVida(int iPorcentajeVida)
	{
		m_iPorcentajeVida = iPorcentajeVida;
	}

	//------------------------------------------------------------------------------
	// PRIVATE FUNCTIONS
	//------------------------------------------------------------------------------
	private void BorraVars()
	{
		m_bPulsado = false;
		m_bCursorEncima = false;

		m_pBNormal = null;
		m_bIluminado = false;
		// Each Init starts the object at 100 percent life and alive.
		m_iPorcentajeVida = 100;
		m_bVivo = true;

		m_pDatosAnimacion = null;
		m_pControladorAnimacion3d = null;
	}

	//------------------------------------------------------------------------------
	private void LiberaVars()
	{
		// Only the animation references are dropped here. The bitmaps and state flags keep their
		// values until the next BorraVars or Init.
		m_pControladorAnimacion3d = null;
		m_pDatosAnimacion = null;
	}

	//------------------------------------------------------------------------------
	// PRIVATE VARIABLES
	//------------------------------------------------------------------------------
	private bool m_bOk;     // Esta la animación correctamente inicializada?

	private bool m_bIluminado;       // Está iluminado (cursor debajo).
	private bool m_bPulsado;         // Se está pulsando!
	private bool m_bCursorEncima;    // El cursor del mouse se encuentra encima suyo.
	private bool m_bVivo;            // Está vivo?
	private int m_iPorcentajeVida;   // Porcentaje de vida que le queda al botón.

	// Punteros a los gráficos
	private CBitmap m_pBNormal;      // Bitmap normal del objeto.
	private CBitmap m_pBMuerto;      // Bitmap cuando está "muerto".

	// Parámetros de animación
	private CDatosAnimacion3d m_pDatosAnimacion;
	private CControladorAnimacion3d m_pControladorAnimacion3d;

}
