using Unity.Profiling;
using UnityEngine;
using static CInvasion;


public partial class CAlemanScript : CCompor
{
    //-------------------------------------------------

    void SubRun_Iv_Invadiendo_EnganchadoAAlambrada()
    {        
        // The cast assumes the carrier's special info is always a wire info.
        TInfoAlambrada IAlambrada = (TInfoAlambrada) m_pBichoAlambradaIv.GetInfoEspecial();

        //-----------------------------------
        // Test si ya se ha cortado la alambrda, pasar a rodearla:
        if (IAlambrada.Cortada())
        {
            PonEnSubEstado_Iv_Invadiendo_YendoAPunto();
        }
        
        //-----------------------------------
        // Si no se ha cortado la alambrada, proceder a cortarla:
        else if (!IAlambrada.SiendoCortada())
        {
            PonEnSubEstado_Iv_Invadiendo_CortandoAlambrada();
        }
        
        //-----------------------------------
        // Estados a vigilar del gestor del movimiento actual, si es que hay uno en marcha:
        switch (m_pGMov.GetEstado())
        {
            case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
            case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:           break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:           PonEnSubEstado_Iv_Invadiendo_EsperandoGMovHaFallado(); break;
            default:            break;
        }
    }

    //-------------------------------------------------

    void SubRun_Iv_Invadiendo_EsperandoGMovHaFallado()
    {
        if (m_nTimer_Iv_EsperandoGMovHaFallado <= 0)
        {
            EjecutaSiguienteOperacion();
        }

        // The check comes before the decrement, so a timer of 2 advances on the third call. Once
        // the timer reaches zero, it advances on every call that stays in this substate.
        m_nTimer_Iv_EsperandoGMovHaFallado--;
    }

    //-------------------------------------------------

    void SubRun_Iv_Invadiendo_Agachandose()
    {
        //-----------------------------------
        if (m_pGMov.GetEstado() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
        {
            // Any state other than executing moves on, including a failed movement.
            EjecutaSiguienteOperacion();
        }
    }

    //-------------------------------------------------

    void SubRun_Iv_Invadiendo_Levantandose()
    {
        //-----------------------------------
        if (m_pGMov.GetEstado() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
        {
            EjecutaSiguienteOperacion();
        }
    }

    //-------------------------------------------------

    void EjecutaSiguienteOperacion(bool bAvanzaASiguienteOperacion = true)
    {
        //-------------------------------------------------

        if (bAvanzaASiguienteOperacion)
        {
            // This fills the current operation in place. Passing false re-runs the operation
            // already held.
            m_pInvasion.GetSiguienteOperacion(m_pOpeAtenIvInv);
        }

        //-------------------------------------------------

        switch(m_pOpeAtenIvInv.Tipo)
        {
            case TipoOperacion.ESCALA:                  PonEnSubEstado_Iv_Invadiendo_YendoAPunto();     break;

            case TipoOperacion.ESCALA_CON_TRANSFER:     PonEnSubEstado_Iv_Invadiendo_YendoATransfer();  break;

            // If there is no carrier, no substate is set and the soldier keeps its previous
            // substate. If the wire is already cut, the soldier goes to the climb point.
            case TipoOperacion.ESCALA_CON_ALAMBRADA:

                //-----------------------------------
                // El bicho de la operacion sera el portador de la alambrada, que sera destruible:
                m_pBichoAlambradaIv = m_pOpeAtenIvInv.pBicho;

                //-----------------------------------
                if (m_pBichoAlambradaIv != null)
                {
                    TInfoAlambrada IAlambrada = (TInfoAlambrada) m_pBichoAlambradaIv.GetInfoEspecial();

                    if (!IAlambrada.Cortada())
                    {
                        if (!IAlambrada.SiendoCortada())
                        {
                            PonEnSubEstado_Iv_Invadiendo_CortandoAlambrada();
                        }
                        else
                        {
                            // Another soldier is already cutting, so this one waits hooked until
                            // the wire is cut.
                            PonEnSubEstado_Iv_Invadiendo_EnganchadoAAlambrada();
                        }
                    }
                    else
                    {
                        PonEnSubEstado_Iv_Invadiendo_YendoAPunto();
                    }
                }

                break;

            // A null operation changes nothing, so the current substate stays as it is.
            case TipoOperacion.NULA:
                break;
        }
    }

    //-------------------------------------------------
    /*
        Programa la siguiente operacion, para dentro de 1 frame.
    */
    //-------------------------------------------------

    void EjecutaSiguienteOperacion_EnProximoRun()
    {
        // The flag only takes effect when the next run reads it.
        m_bEjecutaSiguienteOperacion_EnProximoRun = true;
    }

    //-------------------------------------------------

    bool TestSucedeAlgoEnVigilancia(bool _bNotifica = false)
    {
        return TestSucedeAlgoEnVigilancia_Script(_bNotifica);
    }
}
