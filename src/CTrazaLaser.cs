/*
 * Creates laser traces on each Run from the views of living creatures in the list returned by
 * GetListaBichosBandoAleman. A creature qualifies when its initial side type and its view type are
 * both 1 and its view is active. For each creature or dummy that view currently sees, the view
 * supplies an RGB colour, and a non-zero colour makes the world's trace manager build a trace from
 * the view origin. Nothing is drawn unless that origin's scenario visual, or its parent, is shown
 * by some viewer.
 */
using System.Collections.Generic;

public class CTrazaLaser
{
    private bool m_bOk;

    public CTrazaLaser()
    {
        m_bOk = false;
    }

    /// <summary>
    /// result starts at 0 and nothing changes it, so after ending any previous state the object is
    /// marked ok and 0 is returned; 1 would mean IsOk stayed false.
    /// </summary>
    public int Init()
    {
        int result = 0;
        End();
        BorraVars();
        if (result == 0)
            m_bOk = true;
        else
            LiberaVars();
        return (IsOk() == false) ? 1 : 0;
    }

    /// <summary>
    /// Finaliza el objeto 
    /// </summary>
    public void End()
    {
        // The guard makes End idempotent: a second call, or a call before Init, frees nothing.
        if (m_bOk == true)
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    /// <summary>
    /// Devuelve un valor que nos indica si el estado actual del objeto es correcto o no, es decir,
    /// si hay algún problema
    /// </summary>
    public bool IsOk()
    {
        return m_bOk;
    }

    /// <summary>
    /// Realiza la trazas láser
    /// </summary>
    public void Run()
    {
        ProcesaVistasAlemanes();
    }

    private void BorraVars()
    {
    }

    private void LiberaVars()
    {
    }

    private void ProcesaVistasAlemanes()
    {
        // Reads a copy of the underlying list; numBichos is taken once, so the list may change while
        // traces are created.
        List<CBicho> blist = new List<CBicho>(Globals.g_pMundo.GetListaBichosBandoAleman().realList);
        int numBichos = blist.Count;

        // Por cada Bicho
        for (int i = 0; i < numBichos; i++)
        {
            CBicho pBicho = blist[i];
            if (pBicho != null && pBicho.EstaMuerto() == false && pBicho.GetTipoBandoInicial() == 1)
            {
                CVista pVista = pBicho.GetVista();
                if (pVista != null && pVista.EstaActiva() == true && pVista.GetTipoVista() == 1)
                {
                    CDynamicSet<TBichoViendose> conjuntoBichosViendose = pVista.GetConjuntoBichosViendose();
                    CDynamicSet<TDummyViendose> conjuntoDummysViendose = pVista.GetConjuntoDummysViendose();
                    int cuenta = conjuntoBichosViendose.Cuenta();
                    int cuenta2;
                    // Both counts are read once here and reused as loop bounds below; with neither
                    // a seen creature nor a seen dummy, the view origin is never computed.
                    if ((cuenta2 = conjuntoDummysViendose.Cuenta()) != 0 || cuenta != 0)
                    {
                        TOrigenVista pOrigenVista = new TOrigenVista();
                        pVista.CalcSourceVista(pOrigenVista);
                        // Without a sector the scenario index can't be looked up, so this creature
                        // makes no traces.
                        if (pOrigenVista.DescPos.pSector != null)
                        {
                            int indiceEscenario = pOrigenVista.DescPos.pSector.GetIndiceEscenario();
                            CEscenarioMundoVisual emv = Globals.g_pMundo.GetDescEscenario(indiceEscenario).GetEmv();
                            // Traces are only built when the origin's scenario visual, or its
                            // parent visual, is on screen in some viewer; a null visual skips the
                            // creature.
                            if (emv != null && (emv.TeEstaVisualizandoAlgunVisor() || (emv.GetEMVPadre() != null && emv.GetEMVPadre().TeEstaVisualizandoAlgunVisor() == true)))
                            {
                                byte uRojo = 0;
                                byte uVerde = 0;
                                byte uAzul = 0;
                                TAngulo aSource = pVista.GetAngCabeza();
                                TAngulo tAngulo = default(TAngulo);
                                tAngulo.SetSuma(aSource, pOrigenVista.AngVidente);
                                for (int j = 0; j < cuenta; j++)
                                {
                                    CBicho pBichoVisto = conjuntoBichosViendose.GetpElem(j).pBicho;
                                    pVista.GetRGBTrazaLaser(pBichoVisto, ref uRojo, ref uVerde, ref uAzul);
                                    // The colour comes back through the ref bytes, and OR-ing them
                                    // is non-zero when any channel is set: (0, 0, 5) gives 5 and a
                                    // trace, while (0, 0, 0) gives none. A seen creature also
                                    // needs initial side type 0 or current side type 0.
                                    if ((uRojo | uVerde | uAzul) != 0 && pBichoVisto != null && (pBichoVisto.GetTipoBandoInicial() == 0 || pBichoVisto.GetTipoBando() == 0))
                                    {
                                        Globals.g_pMundo.GetGestorTrazasLaser().CreateTrazaLaser(pBichoVisto, pOrigenVista.DescPos, uRojo, uVerde, uAzul);
                                    }
                                }
                                int k;
                                for (k = 0; k < cuenta2; k++)
                                {
                                    CDummy pDummy = conjuntoDummysViendose.GetpElem(k).pDummy;
                                    if (pDummy != null)
                                    {
                                        // Dummies take their colour from their own creature and
                                        // skip the side check that seen creatures get.
                                        pVista.GetRGBTrazaLaser(pDummy.GetBicho(), ref uRojo, ref uVerde, ref uAzul);
                                        if ((uRojo | uVerde | uAzul) != 0)
                                        {
                                            Globals.g_pMundo.GetGestorTrazasLaser().CreateTrazaLaser(pDummy, pOrigenVista.DescPos, uRojo, uVerde, uAzul);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
