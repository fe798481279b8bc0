/*
 * Produces the smoke and flash of a tank shot in one of two ways. The first Init builds sprite
 * dynamics: slot 0 is a still flash, slots 1–15 spread in a ring, and slots 16–31 shoot forward,
 * all turned by a rotation built from giro and inclinacion. Run then damps their velocities and
 * moves each one every cycle until its vida or the 40-cycle m_time runs out. The other Init only
 * spawns and plays a Unity bazooka system and leaves m_pEmv unset, so Run returns at once; End
 * releases whichever is present.
 */
using System;
using UnityEngine;

public class CVPSHumoDisparoTanque : CVisualParticleSystem
{
    private const uint MAX_PARTICULAS = 32;
    private const uint GEFX_SMOKE_N_LIGHTLEVELS = 32;
    private const uint GEFX_SHOCK_N_LIGHTLEVELS = 16;
    /// <summary>
    /// Evaluates to 32, the larger of the two counts; Run scales vida into levels 0..31 with it.
    /// </summary>
    private const uint N_LIGHTLEVELS = GEFX_SMOKE_N_LIGHTLEVELS > GEFX_SHOCK_N_LIGHTLEVELS ? GEFX_SMOKE_N_LIGHTLEVELS : GEFX_SHOCK_N_LIGHTLEVELS;
    private const uint N_PARTRADIALES = 16;
    private const uint N_PARTLINEALES = 16;

    /// <summary>
    /// Smoke lives BASE_VIDA plus 0–9 cycles and the flash lives FLARE_VIDA; RFAC and LFAC are the
    /// per-cycle damping for ring and forward particles.
    /// </summary>
    private const uint BASE_VIDA = 30;
    private const uint TIEMPO_VIDA = 40;
    private const uint FLARE_VIDA = 10;
    private const float RVEL = 3.0f;
    private const float LVEL = 25.0f;
    private const float RFAC = 0.95f;
    private const float LFAC = 0.9f;

    protected TVector3 m_vPos;

    protected TAngulo m_giro;
    protected TAngulo m_inclinacion;
    protected TVisualParticle[] m_aParticulas = Arrays.NewArray<TVisualParticle>(MAX_PARTICULAS);

    public CVPSHumoDisparoTanque() { }

    public int Init(CEscenarioMundoVisual pEmv, TVector3 vPos,
                                               TAngulo giro, TAngulo inclinacion)
    {
        End();

        // Without the smoke bitmap Init returns 1 before setting any state; a missing flash bitmap
        // only leaves slot 0 uncreated.
        CBitmap pBitmapHumo = Globals.g_RecursosEfectosEspeciales.GetBitmapByName("Smoke");

        if (pBitmapHumo == null)
        {
            return 1;
        }

        CBitmap pYelCircleFrame = Globals.g_RecursosEfectosEspeciales.GetBitmapByName("RadRays95");

        Init(pEmv);

        m_vPos = vPos;
        m_giro.CopyFrom(giro);
        m_inclinacion.CopyFrom(inclinacion);
        m_time = TIEMPO_VIDA;
        // Crea partículas

        // Primero crea la matriz de rotación
        float fSinGiro, fCosGiro;
        giro.SinCos(out fSinGiro, out fCosGiro);
        float fSinInc, fCosInc;
        inclinacion.SinCos(out fSinInc, out fCosInc);

        // The first column (cosG·cosI, sinG·cosI, sinI) is where local x goes, so local x is the
        // firing direction and the y,z parts spread across it.
        TMatrix3 mRotacion = new TMatrix3();
        mRotacion.m[0][0] = fCosGiro * fCosInc;
        mRotacion.m[0][1] = -fSinGiro;
        mRotacion.m[0][2] = -fCosGiro * fSinInc;
        mRotacion.m[1][0] = fSinGiro * fCosInc;
        mRotacion.m[1][1] = fCosGiro;
        mRotacion.m[1][2] = -fSinGiro * fSinInc;
        mRotacion.m[2][0] = fSinInc;
        mRotacion.m[2][1] = 0.0f;
        mRotacion.m[2][2] = fCosInc;

        for (uint j = 0; j < MAX_PARTICULAS; ++j)
        {

            CVisualGraficoSprite pGraf;
            pGraf = new CVisualGraficoSprite("");
            bool bCreado = false;

            if (pGraf != null && pGraf.Init() == 0)
            {
                if (j == 0)   // la primera es la luz
                {             // "RadRays95" en sprite.srx (incluído)
                    if (pYelCircleFrame != null)
                    {
                        pGraf.SetFrameData(pYelCircleFrame, 0u);
                        // Radius 20 and zero velocity keep the flash fixed at the muzzle for 10
                        // cycles.
                        if (InitParticle(m_aParticulas[j], m_vPos, 20.0F, FLARE_VIDA, pGraf) == 0)
                        {
                            GlobalMembers.SetVector(ref m_aParticulas[j].vVel, 0.0f, 0.0f, 0.0f);
                            m_aParticulas[j].pDinamico.SetEsVolEspecial(true);
                            bCreado = true;
                        }
                    }
                }
                else if (pBitmapHumo != null)
                {
                    pGraf.SetFrameData(pBitmapHumo, 0u);

                    if (InitParticle(m_aParticulas[j], m_vPos, 10.0F,
                                                 (uint)(BASE_VIDA + RandomNumbers.NextNumber() % 10), pGraf) == 0)
                    {
                        // Ring slots (j below 16) get a sideways ring velocity. The others get a
                        // forward speed from 25 down to 0.25 along local x, plus small random
                        // sideways parts. Either velocity is then rotated into world space.
                        TVector3 vVel = new TVector3();

                        if (j < N_PARTRADIALES)
                        {
                            // Necesita un posterior giro para llevar su vel a la dirección de disparo
                            float fRadX = (float)(j) * 2 * (float)Math.PI / N_PARTRADIALES +
                                                    (RandomNumbers.NextNumber() % 100) / 100.0f -
                                                    0.5f;

                            // Forward drift from 0 to 2.97, plus speed RVEL in the ring plane.
                            vVel.x = RVEL * ((RandomNumbers.NextNumber() % 100) / 100.0f);
                            vVel.y = RVEL * (float)Math.Cos(fRadX);
                            vVel.z = RVEL * (float)Math.Sin(fRadX);

                            // A starting vida of 30–39 becomes 25–34.
                            m_aParticulas[j].vida -= 5; // Más rápido que el resto
                        }
                        else
                        {
                            // Necesita un posterior giro para llevar su vel a la dirección de disparo
                            GlobalMembers.SetVector(ref vVel, LVEL * (1.0f - (RandomNumbers.NextNumber() % 100) / 100.0f),
                            (((RandomNumbers.NextNumber() % 100) - 50) / 100.0f),
                            (((RandomNumbers.NextNumber() % 100) - 50) / 100.0f));
                        }

                        // Ahora giro
                        GlobalMembers.RotateVector(ref m_aParticulas[j].vVel, vVel, mRotacion);

                        bCreado = true;
                    }
                }
            }

            if (!bCreado)
            {
                pGraf = null;
            }
        }

        return 0;
    }

    /// <summary>
    /// Only the Unity object is created here; Play is skipped if instantiation returns null.
    /// </summary>
    public int Init(TVector3 vPos, TVector3 aDir, int aScenario)
    {
        End();

        m_particleObject = GameToUnity.InstantiateParticleSystem(GameToUnity.ParticleSystem.BazookaParticles, vPos, aDir, aScenario);
        if (m_particleObject != null)
        {
            m_particleObject.Play(1f);
        }

        return 0;
    }

    public override void End()
    {
        if (m_particleObject != null)
        {
            // Lets the Unity effect run for 0.2 before removal, and clears the reference so
            // base.End does not destroy it at once.
            m_particleObject.SelfDestruct(0.2f);
            m_particleObject = null;
        }

        // Sprite particles exist only after the first Init, which is what IsOk checks.
        if (IsOk())
        {
            for (uint j = 0; j < MAX_PARTICULAS; ++j)
            {
                DestroyParticle(m_aParticulas[j]);
            }

            base.End();
        }
    }

    public override void Run()
    {
        if (!IsOk())
        {
            return;
        }

        // base.Run lowers m_time from 40, so this branch is reached on the 40th call and frees
        // every particle at once.
        if (m_time == 1)    // Se acabó el tiempo...
        {
            for (uint j = 0; j < MAX_PARTICULAS; ++j)
            {
                DestroyParticle(m_aParticulas[j]);
            }
        }
        else
        {
            for (uint j = 0; j < MAX_PARTICULAS; ++j)
            {
                if (m_aParticulas[j].vida > 0)
                {
                    if (j < N_PARTRADIALES)
                    {
                        // Slot 0 also falls here, but its velocity is zero.
                        m_aParticulas[j].vVel.x *= RFAC;
                        m_aParticulas[j].vVel.y *= RFAC;
                        m_aParticulas[j].vVel.z *= RFAC;
                    }
                    else
                    {
                        m_aParticulas[j].vVel.x *= LFAC;
                        m_aParticulas[j].vVel.y *= LFAC;
                        m_aParticulas[j].vVel.z *= LFAC;
                    }
                    TVector3 vPos = new TVector3();
                    // Moves the dynamic from its reference position by the damped velocity.
                    GlobalMembers.AddVector(ref vPos,
                                               m_aParticulas[j].pDinamico.GetPosReferencia(),
                                               m_aParticulas[j].vVel);
                    m_aParticulas[j].pDinamico.SetPos(vPos);

                    uint uSprite;

                    if (j == 0)
                    {
                        // Maps the remaining life to a level from 0 to 31: a smoke vida of 15
                        // gives 15·31/30 = 15, and results above 31 are clamped.
                        uSprite = m_aParticulas[j].vida * (N_LIGHTLEVELS - 1) / FLARE_VIDA;
                    }
                    else
                    {
                        uSprite = m_aParticulas[j].vida * (N_LIGHTLEVELS - 1) / BASE_VIDA;
                    }
                    if (uSprite >= N_LIGHTLEVELS) uSprite = N_LIGHTLEVELS - 1;
                    else if (uSprite < 0) uSprite = 0;
                    // A particle that reaches 0 here is freed on the next Run.
                    m_aParticulas[j].vida--;
                }
                else
                {
                    DestroyParticle(m_aParticulas[j]);
                }
            }
        }

        base.Run();
    }
};
