/*
 * Switches its owner between off (0) and on (1) on MSG_APAGATE and MSG_ENCIENDETE. Turning on
 * restarts m_iLightLevel and builds a one-sprite dynamic visual at the owner's position from the
 * LUZALARMA.GRL library. It also puts the owner into the world lists selected by 64u, and turning
 * off reverses both. While on, Run steps m_iLightLevel through a repeating cycle. The state lives
 * in a TLuzAlarmaInfo handed to the owner in PostInit and is saved with m_iLightLevel. PostCarga
 * rebuilds the visual after a load when the saved state is on.
 */
using System;
using UnityEngine;
using Unity.Mathematics;
using Random = UnityEngine.Random;

public class TLuzAlarmaInfo
{
    /// <summary>
    /// Holds 0 or 1, matching LUZALARMA_APAGADA and LUZALARMA_ENCENDIDA. Run reads this public
    /// field directly instead of through GetEstado.
    /// </summary>
    public uint m_uEstado;

    public uint GetEstado()
    {
        return m_uEstado;
    }

    public void SetEstado(uint uEstado)
    {
        m_uEstado = uEstado;
    }

    public int Serialise(ISavRW _pRW)
    {
        m_uEstado = _pRW.savType(m_uEstado);

        return 0;
    }
} //class TLuzAlarmaInfo

public class CComporLuzAlarma : CCompor
{
    private const uint LUZALARMA_APAGADA = 0;
    private const uint LUZALARMA_ENCENDIDA = 1;
    /// <summary>
    /// Run_Encendida wraps m_iLightLevel back to -10 once it reaches this value.
    /// </summary>
    private const int NUM_FRAMES_VUELTA = 11;

    private TLuzAlarmaInfo m_Info = new TLuzAlarmaInfo();

    /// <summary>
    /// Runs from -10 up to 10 and wraps, a 21-step cycle.
    /// </summary>
    private int m_iLightLevel;
    private CBitmap m_pBitmapGlow;

    private CVisualGraficoSprite m_pVisualGrafico;
    private CVisualDinamico m_pVisualDinamico;



    //METODOS COMUNES
    public CComporLuzAlarma()
    {
        m_bOk = false;
    }

    /// <summary>
    /// End runs before BorraVars so any existing visual is removed while its reference is still
    /// set. BorraVars then nulls the references and forces the state off.
    /// </summary>
    public override Int32 Init(CMsb pMsb)
    {
        End();
        BorraVars();
        return (base.Init(pMsb));
    }

    public override void PostInit()
    {
        m_pBicho.SetTipoBicho(TipoBicho.TPB_LUZALARMA, m_Info);
    }

    /// <summary>
    /// Serialise's BorraVars dropped the visual reference, so a light saved as on gets a new visual
    /// here.
    /// </summary>
    public override void PostCarga()
    {
        if (m_Info.GetEstado() == LUZALARMA_ENCENDIDA)
            CreaVisualDinamico();
    }

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    public override void Run()
    {
        uint uEstado = m_Info.m_uEstado;
        if (uEstado == LUZALARMA_ENCENDIDA)
            Run_Encendida();
    }

    public override void RecibeMensaje(int iMensaje, System.Object objParam)
    {
        TMensaje msg = (TMensaje)iMensaje;

        if (msg == TMensaje.MSG_APAGATE)
        {
            m_Info.SetEstado(LUZALARMA_APAGADA);
            BorraVisualDinamico();
            // Removes the owner from the lists selected by 64u, the same mask MSG_ENCIENDETE uses
            // to add it.
            Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 64u, true);
        }
        else if (msg == TMensaje.MSG_ENCIENDETE)
        {
            m_Info.SetEstado(LUZALARMA_ENCENDIDA);
            // Restarts the cycle at its lowest value.
            m_iLightLevel = -10;
            CreaVisualDinamico();
            Globals.g_pMundo.MeteBichoEnListas(m_pBicho, 64u, true);
        }
    }

    public override int Attach(CBicho pBicho)
    {
        return base.Attach(pBicho);
    }

    public override void Detach() { }

    // Métodos PRIVADOS

    public void BorraVars()
    {
        m_Info.SetEstado(LUZALARMA_APAGADA);
        
        m_pBitmapGlow = null;

        m_pVisualGrafico = null;
        m_pVisualDinamico = null;
    }
    public void LiberaVars()
    {
        BorraVisualDinamico();
    }

    /// <summary>
    /// Does nothing when a visual already exists, so repeated MSG_ENCIENDETE messages do not stack
    /// visuals. If the library is not found, the sprite gets whatever m_pBitmapGlow already holds,
    /// which is null after BorraVars.
    /// </summary>
    private void CreaVisualDinamico()
    {
        if (m_pVisualDinamico == null)
        {
            CGraphicsResourceLibrary iniGRL = Globals.g_pJuego.GetGestorLibreriasGRL().GetLib("LUZALARMA.GRL");
            if (iniGRL != null)
                m_pBitmapGlow = iniGRL.GetBitmapByName("LUZALARMA");

            m_pVisualGrafico = new CVisualGraficoSprite("GLOW");
            m_pVisualGrafico.Init();
            m_pVisualGrafico.SetFrameData(m_pBitmapGlow, 0);

            // The scenario comes from the owner's current sector, and BorraVisualDinamico looks it
            // up the same way when deleting.
            CDescEscenario pDescEscenario = Globals.g_pMundo.GetDescEscenario(m_pBicho.GetSector().GetIndiceEscenario());

            m_pVisualDinamico = pDescEscenario.GetEmv().CrearVisualDinamico(ETipoVisualDinamico.TVD_NORMAL);

            m_pVisualDinamico.SetNumVisualesGraficos(1);

            m_pVisualDinamico.SetPos(m_pBicho.GetPos());
            m_pVisualDinamico.SetAngle(m_pBicho.GetAngulo());

            m_pVisualDinamico.SetVisualGrafico(m_pVisualGrafico, 0);
            m_pVisualDinamico.GetVolume().InitCylinder(20.0f, 20.0f);
        }
    }
    /// <summary>
    /// Does nothing without a visual. Nulling the field afterwards lets CreaVisualDinamico build a
    /// new one.
    /// </summary>
    private void BorraVisualDinamico()
    {
        if (m_pVisualDinamico != null)
        {
            CDescEscenario pDescEscenario = Globals.g_pMundo.GetDescEscenario(m_pBicho.GetSector().GetIndiceEscenario());
            pDescEscenario.GetEmv().BorrarVisualDinamico(m_pVisualDinamico);
            m_pVisualDinamico = null;
        }
    }

    private void CalculaPaletas()
    {
        CBitmap _ = m_pBitmapGlow;
    }

    /// <summary>
    /// Each tick adds one, and reaching 11 resets to -10. Starting from -10, the sequence is -9, -8
    /// … 10, then -10 again.
    /// </summary>
    private void Run_Encendida()
    {
        m_iLightLevel++;
        if (m_iLightLevel >= NUM_FRAMES_VUELTA)
            m_iLightLevel = -10;
    }

    /// <summary>
    /// Stores only the state and m_iLightLevel after the base data. The visual itself is rebuilt in
    /// PostCarga.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            BorraVars(); //por si nos meten de Save, y previamente hemos hecho un Load...

        base.Serialise(_pRW);

        if (IsOk())
        {
            m_Info.Serialise(_pRW);
            m_iLightLevel = _pRW.savType(m_iLightLevel);
        }

        return 0;
    }
}
