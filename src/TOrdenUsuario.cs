/*
 * Holds a user order's verb, mode and machine id, resets them to defaults or copies them from
 * another order, and picks a save/load delegate by verb.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
//abstraccion del concepto Orden
public partial class TOrdenUsuario
{
    
    public Verbo.Val m_Verbo;
    
    public Modo.Val m_Modo;
    
    public uint IdMaquina;
    
    public void CopyFrom(TOrdenUsuario aSrc)
    {
   
        this.m_Verbo = aSrc.m_Verbo;
        this.m_Modo = aSrc.m_Modo;
        this.IdMaquina = aSrc.IdMaquina;
        
        this.u.CopyFrom(aSrc.u);
    }
    public void RellenaValoresPorDefecto()
    {
        m_Modo = Modo.Val.ANDA;
        m_Verbo = Verbo.Val.V_NULO;
        IdMaquina = 0;
    }
    public static void FindFuncionGrabaCargaOrdenPorVerbo(
        Verbo.Val Verbo,
        ref FuncionDeGrabaCargaDelegate FuncionDeGrabaCarga)
    {
        // Callers get GrabaCargaOrden only for verbs VerboValido accepts; otherwise the ref
        // receives null and must be checked before invoking.
        FuncionDeGrabaCarga = TOrdenUsuario.VerboValido(Verbo) ? new FuncionDeGrabaCargaDelegate(TOrdenUsuario.GrabaCargaOrden) : null;
    }
}
