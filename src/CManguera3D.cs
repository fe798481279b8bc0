/*
 * Holds the settings record for a particle emitter, along with an emitter class. Every lifecycle,
 * emission, drawing and open/close method of the emitter does nothing, and IsOk always returns
 * true.
 */
using UnityEngine;

public class CManguera3D
{
    public class TDatosManguera3D
    {
        /// <summary>
        /// Assigns each plain field from aSrc. The nested particle data goes through its own
        /// CopyFrom, so this record keeps its own DatosParticula object instead of taking aSrc's.
        /// </summary>
        public void CopyFrom(TDatosManguera3D aSrc)
        {
            vPosicion = aSrc.vPosicion;
            vVelInicial = aSrc.vVelInicial;
            vVelJitter = aSrc.vVelJitter;
            uRadio = aSrc.uRadio;
            nParticulas = aSrc.nParticulas;
            nParticulasFrame = aSrc.nParticulasFrame;
            lEsperaCreacion = aSrc.lEsperaCreacion;
            DatosParticula.CopyFrom(aSrc.DatosParticula);
        }

		public TVector3 vPosicion;
		public TVector3 vVelInicial;
		public TVector3 vVelJitter;
		public uint uRadio;
		public uint nParticulas;
		public uint nParticulasFrame;
		public int  lEsperaCreacion;
		public CParticula3D.TDatosRunParticula3D DatosParticula = new CParticula3D.TDatosRunParticula3D();
	}

	public void Init(TDatosManguera3D pDatosManguera)
	{
	}

    public void End()
    {
    }

    public bool IsOk()
    {
        return true;
    }

    public virtual void CreaParticulas(uint nParticulas)
    {
    }

    public virtual void Run()
    {
    }

    public virtual void DrawSetup(uint uCamara, GE_TInfoCamaraEscenarioVisual info, TRect Caja)
    {
    }

    public virtual void Draw(uint uCamara, CTransformacionVisor trVisor, GE_TSurfaceAccessInfo pAcceso, TRect CajaVisor, TRect CajaMapa, CContenedorMascarasGraficas pListaMascaras, TRect RectVisor)
    {
    }

	public void CerrarManguera()
	{
	}

	public void AbrirManguera()
	{
	}

	public void ApagarParticulas()
    {
    }
}
