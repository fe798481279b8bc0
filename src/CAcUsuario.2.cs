/*
 * Provides the base for user-order actions: virtual hooks with defaults for an inactive,
 * non-deactivatable action with no defined id. Attach binds the creature through the base class
 * and keeps the behaviour component that subclasses drive.
 */
using DataPIA.Common;

public class CAcUsuario: CAcBase
{
  // Destructors

  public virtual void End () {}

	public virtual int Init(CMsb pMsb)
	{
    int iRet = base.Init(pMsb);
    if(!IsOk())
      return iRet;

    return iRet;		
	}

	public virtual int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
	{
    int iRet = base.Attach(pBicho);
    if(!IsOk()) 
      return iRet;

    // CAUDispararMetralleta sends every weapon, facing and sequence request through this field.
    m_pComporUsuario = pComporUsuario;	
    if(!IsOk())
      return 1;
      
    return iRet;
	}

  public virtual void Run () { }

  public virtual bool RecibeOrdenUsuario (TOrdenUsuario pOrdenUsuario) { return false; }
  public virtual void IniciaActivacionPorOrdenUsuario (TOrdenUsuario pOrdenUsuario) { }
  public virtual void IniciaDesactivacion (CAcBase.TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION) { }

  public virtual bool CompruebaEstasActiva () { return false; }
  public virtual bool CompruebaPuedesSerDesactivada () { return false; }

	public virtual void RellenaInfoAliado(TInfoAliado pInfoAliado)
	{
		m_pBicho.RellenaFlagsLlevaInfoAliado(pInfoAliado);
	}
  public virtual bool CompruebaPermitesTeletransporte() { return true; }
  public virtual IdAU.Val GetId() { return IdAU.Val.ID_AU_NO_DEFINIDA; }

	// protected:

	public CComporUsuario m_pComporUsuario;
}
