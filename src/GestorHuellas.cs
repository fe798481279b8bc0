/** Módulo HUELLAS: Creación y gestión de las figuras que desprenden algunos sprites
  *  al destruirse: fuegos, humos, ramos de chispas...
  *
  * Cada uno de estos módulos debe de derivar de CHuella
  *
  */


public abstract class CHuella
{
    protected int m_iTicksRestantes;
    protected TVector3 m_vPosMundo;
    protected TAngulo m_Angulo;
    protected CGestorHuellas m_pGestorHuellas;

    public virtual int Init(CGestorHuellas pGestorHuellas, TVector3 vPosMundo, TAngulo Angulo, int iDuracion)
    {
        // Detaches from any previous manager before reuse.
        End();

        m_vPosMundo = vPosMundo;
        // The angle is copied in, so the caller's instance can be changed afterwards.
        m_Angulo.CopyFrom(Angulo);

        m_pGestorHuellas = pGestorHuellas;
        m_iTicksRestantes = iDuracion;
        return Base.RET_OK;
    }

    public virtual void End()
    {
        // Only the manager link is cleared. Position, angle and remaining ticks stay as they were.
        m_pGestorHuellas = null;
    }

    public bool IsOk()
    {
        return (m_pGestorHuellas != null);
    }

    public TAngulo GetAng()
    {
        // Returns the stored instance itself, so changes to it affect this effect.
        return m_Angulo;
    }
    public TVector3 GetPos()
    {
        return m_vPosMundo;
    }

    public void SetPos(TVector3 vPos)
    {
        m_vPosMundo = vPos;
    }
    public void SetAng(TAngulo Angulo)
    {
        m_Angulo.CopyFrom(Angulo);
    }
    public void SetPosAng(TVector3 vPos, TAngulo Angulo)
    {
        m_vPosMundo = vPos;
        m_Angulo.CopyFrom(Angulo);
    }

    public void AvanzaTiempo(int iTiempo = 1)
    {
        // There is no lower clamp. The count can go negative, and callers should test for <= 0 to
        // expire the effect.
        m_iTicksRestantes -= iTiempo;
    }

    public int GetTicksRestantes()
    {
        return m_iTicksRestantes;
    }

    //--------------------------------------------
    // La clase es abstracta. Nadie lo crea, así que... protegidos/privados
    protected CHuella() { }
}


public class CHuellaParticulas : CHuella
{
    int m_color;

    public int Init(CGestorHuellas pGestorHuellas, TVector3 vPosMundo, TAngulo Angulo, int color, int iDuracion)
    {
        // The colour is set even if the base Init fails.
        int loRetorno = base.Init(pGestorHuellas, vPosMundo, Angulo, iDuracion);

        m_color = color;

        return loRetorno;
    }

    public int GetColor()
    {
        return m_color;
    }
}
