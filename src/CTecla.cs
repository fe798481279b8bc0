/*
 * Describes a key binding: modifier and key codes, help text, a function to call, two integer
 * arguments defaulting to -1, whether a held key repeats, and whether the binding works outside
 * develop mode.
 */
using UnityEngine;
using UnityEngine.Assertions;
using static CJuego;

public class CTecla
{
    public int m_ModifKey;
    public int m_iTecla;
    public string m_pszHelp;
    public puntero_t m_pFuncion;
    public int m_iValor1;
    public int m_iValor2;
    public bool m_bRepeticion;
    public bool m_bFuncionaSinDevelop;

    public CTecla(int ModifKey, int iTecla, ref string pszHelp, puntero_t pFuncion = null, int iValor1 = -1, int iValor2 = -1, bool bRepeticion = false, bool bFuncionaSinDevelop = false)
    {
        m_iTecla = iTecla;
        m_pFuncion = pFuncion;
        m_iValor1 = iValor1;
        m_iValor2 = iValor2;
        m_pszHelp = pszHelp;
        m_ModifKey = ModifKey;
        m_bRepeticion = bRepeticion;
        m_bFuncionaSinDevelop = bFuncionaSinDevelop;
    }
    /// <summary>
    /// Static, so one instance is shared by every key binding and is created once with the class.
    /// </summary>
    private static CPoke ProcesaTeclaConvierteEventos_s_Poke = new CPoke("PYROFOREVER");
}
