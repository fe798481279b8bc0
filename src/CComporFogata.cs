/*
 * Shows a campfire as one fire particle system bound to a cylindrical dynamic visual at the
 * bicho's position. PostInit records the position and builds the particles. The particle objects
 * are not saved: Serialise stores only m_nCantidad, m_nDuracion and the position, and PostCarga
 * rebuilds the particles from the restored position. Each Run keeps the system running and its
 * objects enabled while the bicho's scenario is visible, and deactivates and hides them otherwise.
 */
using System.Runtime.CompilerServices;

public class CComporFogata : CCompor
{
    private const string BITMAP_FUEGO = "Lanzallamas01";

    private const float RADIO_FOGATA = 20f;

    private const float ALTURA_FOGATA = 30f;

    private const int NUMERO_MANGUERAS = 1;

    private uint m_nCantidad;

    private uint m_nDuracion;

    private TVector3 m_vPosicion;

    private CVisualDinamico m_pVisualDinamico;

    private CPSystemLanzaLLamas[] m_pFuego;

    public CComporFogata()
    {
    }

    public override int Init(CMsb pMsb)
    {
        this.End();
        this.BorraVars();
        return base.Init(pMsb);
    }

    public override void PostInit()
    {
        this.m_pBicho.SetTipoBicho(TipoBicho.TPB_FOGATA, null);
        this.m_vPosicion = this.m_pBicho.GetPos();
        this.CreaParticulas();
    }

    public override void PostCarga()
    {
        this.CreaParticulas();
    }

    public override void End()
    {
        if (this.IsOk())
        {
            this.LiberaVars();
            base.End();
        }
    }

    public override void Run()
    {
        if (Globals.g_pMundo.EsVisibleEscenario(this.m_pBicho.m_nEscenario))
        {
            base.Run();
            // The loop bound of 1 matches the single-element arrays built in CreaParticulas.
            // m_pFuego is null until those arrays exist, hence the checks.
            for (int i = 0; i < 1; i++)
            {
                if (this.m_pFuego != null && this.m_pFuego[i] != null)
                {
                    this.m_pFuego[i].Run();
                    this.m_pFuego[i].ActivarSistema(false);
                    this.m_pFuego[i].EnableParticleObjects(true);
                }
            }
            return;
        }
        for (int j = 0; j < 1; j++)
        {
            if (this.m_pFuego != null && this.m_pFuego[j] != null)
            {
                this.m_pFuego[j].DesactivarSistema();
                this.m_pFuego[j].EnableParticleObjects(false);
            }
        }
    }

    public override int Attach(CBicho pBicho)
    {
        return base.Attach(pBicho);
    }

    public override void Detach()
    {
    }

    public void BorraVars()
    {
        this.m_pFuego = null;
    }

    public void LiberaVars()
    {
        // Drops the references to the particle systems; nothing is deactivated here.
        for (int i = 0; this.m_pFuego != null && i < 1; i++)
        {
            this.m_pFuego[i] = null;
        }
        this.m_pFuego = null;
    }

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            // m_pFuego is cleared on load and rebuilt later by PostCarga.
            this.BorraVars();
        }
        base.Serialise(_pRW);
        if (this.IsOk())
        {
            this.m_nCantidad = _pRW.savType(this.m_nCantidad);
            this.m_nDuracion = _pRW.savType(this.m_nDuracion);
            this.m_vPosicion = _pRW.savType(this.m_vPosicion);
        }
        return 0;
    }

    private void CreaParticulas()
    {
        CDescEscenario descEscenario = Globals.g_pMundo.GetDescEscenario(this.m_pBicho.m_nEscenario);
        // Without a scene descriptor or its Emv, nothing is built and m_pFuego stays null, which
        // Run tolerates.
        if (descEscenario != null && descEscenario.GetEmv() != null)
        {
            CBitmap[] bitmapsFuego = new CBitmap[1]
            {
                Globals.g_RecursosEfectosEspeciales.GetBitmapByName("Lanzallamas01")
            };
            this.m_pVisualDinamico = descEscenario.GetEmv().CrearVisualDinamico(ETipoVisualDinamico.TVD_NORMAL);
            this.m_pVisualDinamico.SetNumVisualesGraficos(1u);
            this.m_pVisualDinamico.SetPos(this.m_vPosicion);
            // Cylinder with radius RADIO_FOGATA (20) and height ALTURA_FOGATA (30).
            this.m_pVisualDinamico.GetVolume().InitCylinder(RADIO_FOGATA, ALTURA_FOGATA);
            this.m_pVisualDinamico.SetEsVolEspecial(true);
            this.m_pFuego = new CPSystemLanzaLLamas[1];
            TVector3[] offsetsFuego = new TVector3[1]
            {
                new TVector3
                {
                    x = 0f,
                    y = 0f,
                    z = 0f
                }
            };
            for (int i = 0; i < 1; i++)
            {
                CVisualParticulas3D cVisualParticulas3D = new CVisualParticulas3D();
                this.m_pFuego[i] = new CPSystemLanzaLLamas();
                // The visual is attached and the fire initialised only when this Init returns
                // something other than 1.
                if (cVisualParticulas3D.Init(this.m_pFuego[i]) != 1)
                {
                    TVector3 tVector = default(TVector3);
                    // With the single zero offset, the fire starts exactly at m_vPosicion.
                    GlobalMembers.AddVector(ref tVector, this.m_vPosicion, offsetsFuego[i]);
                    this.m_pVisualDinamico.SetVisualGrafico(cVisualParticulas3D, (uint)i);
                    this.m_pFuego[i].Init(GameToUnity.ParticleSystem.FireCamp, tVector, TVector3.Zero, this.m_pBicho.m_nEscenario);
                    this.m_pFuego[i].ActivarSistema(false);
                }
            }
        }
    }
}
